using System.Drawing;
using System.Windows.Forms;

namespace Bindings
{
	/// <summary>
	/// Text measuring for the controls that centre their text (CenteredTextPanel).
	/// </summary>
	public class H
	{
		private H()
		{
		}

		/// <summary>
		/// The size of text in font on g: one line, no padding (as GDI's DrawText with
		/// DT_CALCRECT | DT_SINGLELINE measures it).
		/// </summary>
		public static Size A(Graphics g, string text, Font font)
		{
			return TextRenderer.MeasureText(g, text, font, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
		}
	}
}

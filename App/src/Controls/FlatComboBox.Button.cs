// The part of FlatComboBox that draws the arrow of its drop-down button (DrawButton).
using System.Drawing;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
	public partial class FlatComboBox
	{
		/// <summary>True when the combo box was made for a toolbar (ToolBarMode).</summary>
		protected bool ToolBarUse { get { return ToolBarMode; } }

		/// <summary>Draws the drop arrow in the button area GetEditBox gives, in the button text
		/// colour (grey when disabled). insideBorder shifts the glyph one pixel right when the
		/// button face was drawn inside the border.</summary>
		private void DrawButton(Graphics g, bool disable, int insideBorder)
		{
			int left, top, width, height;
			GetEditBox(out left, out top, out width, out height);
			Rectangle glyph = new Rectangle(left + insideBorder, top, width, height);
			using (Brush b = new SolidBrush(disable || !Enabled ? SystemColors.GrayText : buttonTextColor))
				BitmapUtility.A(g, glyph, largeFont ? GlyphHelper.Down : GlyphHelper.a, b);
		}
	}
}

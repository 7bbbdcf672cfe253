// GdiTextHelper.DrawText for callers that pass WinForms' TextFormatFlags (TreeViewEx): the DT_*
// values are the same, so the flags are passed on as they are.
using System.Drawing;

namespace Imaging
{
	public partial class GdiTextHelper
	{
		public static void DrawText(Graphics g, string text, Font font, Rectangle rect, Color textColor, System.Windows.Forms.TextFormatFlags flags)
		{
			DrawText(g, text, font, rect, textColor, (k.TextFormatFlags)(int)flags);
		}
	}
}

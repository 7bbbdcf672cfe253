// The other half of PopupForm: its frame (PaintFrame) and, when the grip shows, the strip under the
// content with a separator line and the owner's caption next to the grip.
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
	internal partial class PopupForm
	{
		private void PaintFrame(Graphics g)
		{
			Rectangle rect = ClientRectangle;
			using (Pen border = new Pen(m_Popup.BorderColor()))
			{
				g.DrawRectangle(border, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
				if (m_Popup.ArrowVisible())
				{
					int y = rect.Bottom - GripAreaHeight;
					g.DrawLine(border, rect.Left, y, rect.Right - 1, y);
					if (m_Popup.GetShowCaption() && ParentControl != null && ParentControl.Text.Length > 0)
					{
						Rectangle caption = new Rectangle(Grip.Right + 4, y + 1, rect.Width - Grip.Right - 8, GripAreaHeight - 2);
						TextRenderer.DrawText(g, ParentControl.Text, Font, caption, m_Popup.GetTextColor(),
							TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
					}
				}
			}
		}
	}
}

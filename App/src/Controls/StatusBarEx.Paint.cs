// The other half of StatusBarEx: painting the bar (its panels, the border and the size grip).
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
    public partial class StatusBarEx
    {
        /// <summary>
        /// Panels left to right, then the border when ShowBorder is on, then the size grip in the
        /// bottom right corner when resizing is allowed and the bar isn't collapsed; the grip's
        /// bounds are kept for the mouse and for clipping the panel text.
        /// </summary>
        private void PaintStatusBar(Graphics g)
        {
            Rectangle rc = ClientRectangle;
            if (allowResize && !collapsed)
            {
                gripBounds = new Rectangle(rc.Right - GripSize, rc.Bottom - GripSize, GripSize, GripSize);
            }
            else
            {
                gripBounds = Rectangle.Empty;
            }
            PaintPanels(g);
            if (showBorder)
            {
                using (Pen pen = new Pen(borderColor))
                {
                    g.DrawRectangle(pen, rc.Left, rc.Top, rc.Width - 1, rc.Height - 1);
                }
            }
            if (!gripBounds.IsEmpty)
            {
                ControlPaint.DrawSizeGrip(g, BackColor, gripBounds);
            }
        }
    }
}

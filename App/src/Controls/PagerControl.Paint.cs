// PagerControl's paint half (DrawPager): the first / previous buttons at the left, next / last
// at the right (the left icons mirrored), and the page text between them. Each button shows its
// state: hot and pressed get a face and a frame, disabled ones a greyed icon. The button bounds
// set here (hcLeft first, hcTop previous, hcBottom next, hcRight last) are what the mouse
// handlers test.
using System;
using System.Drawing;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
    public partial class PagerControl
    {
        private void DrawPager(Graphics g)
        {
            // The states and the text are brought in line with the current page before drawing.
            this.UpdatePageButtons();
            Rectangle rc = base.ClientRectangle;
            using (Brush back = new SolidBrush(this.buttonFaceColor))
                g.FillRectangle(back, rc);

            bool custom = this.AreButtonsUsable();
            ImageStrip first = custom ? this.customFirstIcon : this.firstPageIcon;
            ImageStrip previous = custom ? this.customPreviousIcon : this.previousPageIcon;
            int w = this.iconWidth + this.buttonPadding * 2;
            this.hcLeft = new Rectangle(rc.Left, rc.Top, w, rc.Height);
            this.hcTop = new Rectangle(this.hcLeft.Right + this.glyphSpacing, rc.Top, w, rc.Height);
            this.hcRight = new Rectangle(rc.Right - w, rc.Top, w, rc.Height);
            this.hcBottom = new Rectangle(this.hcRight.Left - this.glyphSpacing - w, rc.Top, w, rc.Height);

            this.DrawPagerButton(g, this.hcLeft, first, this.firstPageState, FlipMode.None);
            this.DrawPagerButton(g, this.hcTop, previous, this.previousPageState, FlipMode.None);
            this.DrawPagerButton(g, this.hcBottom, previous, this.nextPageState, FlipMode.FlipX);
            this.DrawPagerButton(g, this.hcRight, first, this.lastPageState, FlipMode.FlipX);

            Rectangle text = Rectangle.FromLTRB(this.hcTop.Right + this.glyphSpacing, rc.Top, this.hcBottom.Left - this.glyphSpacing, rc.Bottom);
            if (text.Width > 0)
            {
                Color color = base.Enabled && this.pageCount > 0 ? this.labelColor : this.disabledTextColor;
                TextRenderer.DrawText(g, this.GetPageText(), this.Font, text, color,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }
        }

        private void DrawPagerButton(Graphics g, Rectangle bounds, ImageStrip icon, ArrowState state, FlipMode flip)
        {
            if (!base.Enabled) state = ArrowState.Disabled;
            Rectangle face = new Rectangle(bounds.X + 1, bounds.Y + 1, bounds.Width - 2, bounds.Height - 2);
            if (state == ArrowState.Hot || state == ArrowState.Pressed)
            {
                Color fill = state == ArrowState.Hot
                    ? (this.highlightColor.IsEmpty ? ColorUtility.GetHoverColor() : this.highlightColor)
                    : (this.pressedColor.IsEmpty ? ColorUtility.GetPressedColor() : this.pressedColor);
                using (Brush b = new SolidBrush(fill)) g.FillRectangle(b, face);
                using (Pen p = new Pen(this.hoverColor)) g.DrawRectangle(p, face.X, face.Y, face.Width - 1, face.Height - 1);
            }
            if (icon == null || icon.Count == 0) return;
            int x = bounds.X + (bounds.Width - icon.ImageSize.Width) / 2;
            int y = bounds.Y + (bounds.Height - icon.ImageSize.Height) / 2;
            if (state == ArrowState.Pressed) { x++; y++; }
            using (Bitmap frame = new Bitmap(icon.ImageSize.Width, icon.ImageSize.Height))
            {
                using (Graphics fg = Graphics.FromImage(frame))
                {
                    if ((flip & FlipMode.FlipX) != 0)
                    {
                        fg.TranslateTransform(frame.Width, 0);
                        fg.ScaleTransform(-1, 1);
                    }
                    icon.DrawFrameAt(fg, 0, 0, 0);
                }
                if (state == ArrowState.Disabled)
                {
                    using (Bitmap grey = BitmapUtility.ReplaceColor(frame, this.arrowColor, this.disabledTextColor))
                        g.DrawImage(grey, x, y, grey.Width, grey.Height);
                    return;
                }
                if (state == ArrowState.Hot)
                {
                    // A raised glyph: its shadow one pixel down and right, the glyph one up and left.
                    using (Bitmap black = BitmapUtility.ReplaceColor(frame, this.arrowColor, Color.Black))
                        BitmapUtility.A(g, Color.Black, this.shadowColor, x + 1, y + 1, black, FlipMode.None);
                    x--; y--;
                }
                g.DrawImage(frame, x, y, frame.Width, frame.Height);
            }
        }
    }
}

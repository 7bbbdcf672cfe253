// The other half of MonthCalendarView: the static defaults (date range, today marker), the scroll arrows, the footer with the today link, the
// handlers of the month menu and the year editor, and the default today marker.
namespace App.Controls
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using App.Theming;
    using Imaging;

    public partial class MonthCalendarView
    {
        static MonthCalendarView()
        {
            // The range a Windows month calendar accepts.
            defaultMinDate = new DateTime(1753, 1, 1);
            defaultMaxDate = new DateTime(9998, 12, 31);
            defaultTodayImage = CreateTodayImage();
        }

        /// <summary>The default today marker: a red ring, drawn over the cell 4 px larger on each side.</summary>
        private static Image CreateTodayImage()
        {
            Bitmap image = new Bitmap(32, 24);
            using (Graphics g = Graphics.FromImage(image))
            using (Pen pen = new Pen(Color.FromArgb(220, 40, 40), 2f))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawEllipse(pen, 2, 2, image.Width - 5, image.Height - 5);
            }
            return image;
        }

        /// <summary>
        /// The previous arrow sits at the left of the first month of the top row, the next arrow at
        /// the right of its last month; their bounds are kept for hit testing and repaints.
        /// </summary>
        private void DrawArrows(Graphics g, WeekRow mi, int left, int top, int monthWidth, int monthHeight, int titleHeight)
        {
            int arrowTop = top + ((titleHeight - ArrowHeight) / 2);
            if (mi.GetRow() != 0)
            {
                return;
            }
            if (mi.GetColumn() == 0)
            {
                this.prevArrowBounds = new Rectangle(left + this.monthPadding + ArrowPadding, arrowTop, ArrowWidth, ArrowHeight);
                this.DrawArrow(g, this.prevArrowBounds, ArrowDirection.Previous, this.prevArrowState);
            }
            if (mi.GetColumn() == (this.calendarDimensions.Width - 1))
            {
                this.nextArrowBounds = new Rectangle(((left + monthWidth) - this.monthPadding) - ArrowPadding - ArrowWidth, arrowTop, ArrowWidth, ArrowHeight);
                this.DrawArrow(g, this.nextArrowBounds, ArrowDirection.Next, this.nextArrowState);
            }
        }

        private void DrawArrow(Graphics g, Rectangle bounds, ArrowDirection direction, ArrowState state)
        {
            Color back = this.arrowBackColor;
            if (state == ArrowState.Hot)
            {
                back = this.arrowHotColor;
            }
            else if (state == ArrowState.Pressed)
            {
                back = this.arrowPressedColor;
            }
            if (back != Color.Empty)
            {
                using (Brush brush = new SolidBrush(back))
                {
                    g.FillRectangle(brush, bounds);
                }
            }
            if ((state != ArrowState.Normal) && (this.arrowBorderColor != Color.Empty))
            {
                using (Pen pen = new Pen(this.arrowBorderColor, ArrowBorder))
                {
                    g.DrawRectangle(pen, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
                }
            }
            // With an image strip of at least two frames, frame 0 is the previous arrow and frame 1 the next.
            if ((this.imageStrip != null) && (this.imageStrip.GetImageCount() > 1))
            {
                this.imageStrip.DrawFrameInRect(g, bounds, (direction == ArrowDirection.Previous) ? 0 : 1);
                return;
            }
            int cx = bounds.Left + (bounds.Width / 2);
            int cy = bounds.Top + (bounds.Height / 2);
            int half = GlyphWidth / 2;
            Point[] glyph;
            if (direction == ArrowDirection.Previous)
            {
                glyph = new Point[] { new Point(cx - (GlyphHeight / 2) - 1, cy), new Point(cx + (GlyphHeight / 2) + 1, cy - half), new Point(cx + (GlyphHeight / 2) + 1, cy + half) };
            }
            else
            {
                glyph = new Point[] { new Point(cx + (GlyphHeight / 2) + 1, cy), new Point(cx - (GlyphHeight / 2) - 1, cy - half), new Point(cx - (GlyphHeight / 2) - 1, cy + half) };
            }
            Color color = base.Enabled ? this.arrowColor : SystemColors.GrayText;
            if (state == ArrowState.Pressed)
            {
                color = SystemColors.HighlightText;
            }
            using (Brush brush = new SolidBrush(color))
            {
                g.FillPolygon(brush, glyph);
            }
        }

        /// <summary>
        /// The footer closes each month: its background and separator, and in the first month of
        /// the bottom row the today link (the today marker and "Today: date"), whose bounds are
        /// kept for hit testing.
        /// </summary>
        private void DrawFooter(Graphics g, WeekRow mi, int left, int monthTop, int monthWidth, int monthHeight, int titleHeight, int cellWidth, int cellHeight)
        {
            if (!this.showFooter)
            {
                mi.FooterBounds = Rectangle.Empty;
                if ((mi.GetRow() == (this.calendarDimensions.Height - 1)) && (mi.GetColumn() == 0))
                {
                    this.todayBounds = Rectangle.Empty;
                }
                return;
            }
            int footerHeight = this.GetFooterHeight();
            int footerTop = ((monthTop + monthHeight) - this.bottomMargin) - footerHeight;
            Rectangle footer = new Rectangle(left, footerTop, monthWidth, footerHeight);
            mi.FooterBounds = footer;
            if (this.footerBackColor != Color.Empty)
            {
                using (Brush brush = new SolidBrush(this.footerBackColor))
                {
                    g.FillRectangle(brush, footer);
                }
            }
            if (this.showFooterSeparator && (this.footerSeparatorWidth > 0))
            {
                using (Brush brush = new SolidBrush(this.footerSeparatorColor))
                {
                    g.FillRectangle(brush, left + this.monthPadding, footerTop - this.footerSeparatorWidth, monthWidth - (this.monthPadding * 2), this.footerSeparatorWidth);
                }
            }
            if ((mi.GetRow() != (this.calendarDimensions.Height - 1)) || (mi.GetColumn() != 0))
            {
                return;
            }
            int x = left + this.footerMargin;
            Rectangle link = Rectangle.Empty;
            if (this.showTodayMarker)
            {
                Image image = (this.todayImage != null) ? this.todayImage : defaultTodayImage;
                Rectangle marker = new Rectangle(x, footerTop + ((footerHeight - cellHeight) / 2), cellWidth, cellHeight);
                g.DrawImage(image, marker, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                link = marker;
                x = marker.Right + this.todayPadding;
            }
            string text = this.todayText + " " + this.todayDate.ToShortDateString();
            Size textSize = GdiTextHelper.MeasureText(text, this.footerFont);
            Rectangle textBounds = new Rectangle(x, footerTop + ((footerHeight - textSize.Height) / 2), textSize.Width, textSize.Height);
            GdiTextHelper.DrawLabel(g, textBounds, text, this.footerFont, this.footerForeColor, SystemColors.GrayText, base.Enabled, ContentAlignment.MiddleLeft);
            link = link.IsEmpty ? textBounds : Rectangle.Union(link, textBounds);
            this.todayBounds = link;
        }

        /// <summary>
        /// A month picked in the month menu shows in the month block whose title was clicked: the
        /// view scrolls by the difference.
        /// </summary>
        private void OnMonthMenuItemClick(object sender, EventArgs e)
        {
            OwnerDrawMenuItem item = (OwnerDrawMenuItem)sender;
            int month = this.GetMonthNumber(item.Text);
            if ((month == -1) || (this.titleMonth == null))
            {
                return;
            }
            int scroll = month - this.titleMonth.GetMonth();
            if (scroll != 0)
            {
                this.ScrollMonths(scroll);
            }
        }

        /// <summary>
        /// The year editor moves the view by whole years, from the year of the selection start.
        /// The value set while the editor is being shown is skipped.
        /// </summary>
        private void OnYearEditorValueChanged(object sender, EventArgs e)
        {
            if (this.updatingYearEditor)
            {
                return;
            }
            int years = ((int)this.yearEditor.Value) - this.selectionStart.Year;
            if (years != 0)
            {
                this.ScrollMonths(years * MonthsPerYear);
            }
        }
    }
}

// The month calendar (MonthCalendarView): months shown and moved by the arrows and the
// year editor, a day and a range picked with the mouse and the keyboard, today marked;
// the range held to MaxSelectionCount, each keyboard change reported.
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    public class CalendarTests
    {
        /// <summary>
        /// Subclass that gives the tests access to the calendar's protected input handlers, so
        /// mouse and key input reaches it through the same methods a real message would, without a
        /// message loop.
        /// </summary>
        class Calendar : MonthCalendarView
        {
            public void Down(Point p, Keys modifiers = Keys.None)
            {
                // A modifier is sent as a key down before the click and a key up after it, so the
                // control sees it held for the whole click; with Keys.None no key events are
                // raised at all.
                if (modifiers != Keys.None) OnKeyDown(new KeyEventArgs(modifiers));
                // Mouse down then mouse up at one point with a click count of 1 makes a single
                // click.
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                if (modifiers != Keys.None) OnKeyUp(new KeyEventArgs(modifiers));
            }
            public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            /// <summary>
            /// Goes through ProcessDialogKey, where Tab and Shift+Tab are handled, rather than
            /// OnKeyDown.
            /// </summary>
            public bool DialogKey(Keys key) { return ProcessDialogKey(key); }
            public void DragTo(Point from, Point to)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                // A move with the left button held and a click count of 0 between the down and the
                // up makes this a drag from one point to the other, not two clicks.
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            }
        }

        static Calendar Shown(Form form)
        {
            var c = new Calendar();
            form.Controls.Add(c);
            form.Show();
            // Drawing into a throwaway bitmap runs the control's painting before any HitTest is
            // made; later tests repeat this step after they change dimensions, dates, first
            // weekday or size.
            using (var b = new Bitmap(c.Width, c.Height)) c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
            return c;
        }

        static Point CellOf(Calendar c, DateTime date)
        {
            // Every second pixel is tested, so any cell at least 2 pixels wide is found; the first
            // pixel that hits gives a point 3 pixels further in, inside the cell rather than on
            // its top left edge.
            for (int y = 0; y < c.Height; y += 2)
                for (int x = 0; x < c.Width; x += 2)
                {
                    CalendarHit hit = c.HitTest(x, y);
                    // Only HitArea2.Date counts, so the greyed days of the months before and after
                    // are not matched; a date not shown in the current month falls through to the
                    // exception.
                    if (hit.HitArea == HitArea2.Date && hit.Date == date) return new Point(x + 3, y + 3);
                }
            throw new Exception("no cell for " + date);
        }

        [Fact]
        public void ArrowsMoveTheMonths()
        {
            using (var form = new Form())
            {
                var c = Shown(form);
                DateTime start = c.GetSelectionStart();
                Point next = Point.Empty, prev = Point.Empty;
                // Only the top 40 rows are scanned, where the month arrows sit; next keeps the
                // last matching pixel, prev the first.
                for (int y = 0; y < 40; y++)
                    for (int x = 0; x < c.Width; x++)
                    {
                        var area = c.HitTest(x, y).HitArea;
                        if (area == HitArea2.NextArrow) next = new Point(x, y);
                        if (area == HitArea2.PrevArrow && prev.IsEmpty) prev = new Point(x, y);
                    }
                Assert.False(next.IsEmpty);
                // One click forward and two back end one month before the start; from a start in
                // March: April, then March, then February. Only the month number is compared.
                c.Down(next);
                Assert.Equal(start.AddMonths(1).Month, c.GetSelectionStart().Month);
                c.Down(prev);
                c.Down(prev);
                Assert.Equal(start.AddMonths(-1).Month, c.GetSelectionStart().Month);
            }
        }
    
        /// <summary>
        /// Scans every pixel rather than every second one and returns a point 1 pixel inside the
        /// first match; throws when the area is not shown.
        /// </summary>
        static Point Find(Calendar c, HitArea2 area)
        {
            for (int y = 0; y < c.Height; y++)
                for (int x = 0; x < c.Width; x++)
                    if (c.HitTest(x, y).HitArea == area) return new Point(x + 1, y + 1);
            throw new Exception("no " + area);
        }

        [Fact]
        public void ClickPicksADayAndDragPicksARange()
        {
            using (var form = new Form())
            {
                var c = Shown(form);
                DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                SelectionRange selected = null;
                // The handler keeps the range of the latest change, so after a drag it holds
                // whatever was reported last.
                c.AddDateChanged((s, e) => selected = new SelectionRange(e.Start, e.End));
                // Clicks the 10th of the current month (the 1st plus 9 days).
                c.Down(CellOf(c, first.AddDays(9)));
                Assert.Equal(first.AddDays(9), selected.Start);
                Assert.Equal(first.AddDays(9), c.GetSelectionEnd());
                Point from = CellOf(c, first.AddDays(1)), to = CellOf(c, first.AddDays(4));
                // Drag from the 2nd to the 5th: the selection becomes those four days, and the
                // last change event reports the 5th as its end.
                c.DragTo(from, to);
                Assert.Equal(first.AddDays(1), c.GetSelectionStart());
                Assert.Equal(first.AddDays(4), c.GetSelectionEnd());
                Assert.Equal(first.AddDays(4), selected.End);
            }
        }

        [Fact]
        public void DragStopsAtMaxSelectionCount()
        {
            using (var form = new Form())
            {
                var c = Shown(form);
                DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                // The drag asks for 22 days from the 1st; the selection is cut back to the 1st
                // through the 7th.
                c.DragTo(CellOf(c, first), CellOf(c, first.AddDays(21)));      // three weeks down
                Assert.Equal(first, c.GetSelectionStart());
                Assert.Equal(first.AddDays(6), c.GetSelectionEnd());            // 7 days, the limit
            }
        }

        [Fact]
        public void ArrowNearMaxDateInTwoMonthsMovesOneDay()
        {
            using (var form = new Form())
            {
                var c = Shown(form);
                // Two months side by side with the maximum date in the later one; the redraw below
                // lays out the new grid before the key is sent, and Right from 10 December has to
                // land on 11 December.
                c.SetCalendarDimensions(new Size(2, 1));
                c.SetMaxDate(new DateTime(2030, 12, 31));
                c.SetSelectionRange(new SelectionRange(new DateTime(2030, 12, 10), new DateTime(2030, 12, 10)));
                using (var b = new Bitmap(c.Width, c.Height)) c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
                c.Key(Keys.Right);
                Assert.Equal(new DateTime(2030, 12, 11), c.GetSelectionStart());
            }
        }

        // A key (Shift, Alt) held down as Mono keeps it for Control.ModifierKeys: its key state table.
        internal static void HoldKey(Keys key, bool down)
        {
            // All four binding flags, so static and instance members, private and public, are
            // found.
            var any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            Type x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            // Reaches Mono's X11 backend singleton through its GetInstance method, then its
            // Keyboard field.
            object keyboard = x11.GetField("Keyboard", any).GetValue(x11.GetMethod("GetInstance", any).Invoke(null, null));
            ((byte[])keyboard.GetType().GetField("key_state_table", any).GetValue(keyboard))[(int)key] = (byte)(down ? 0x80 : 0);
        }

        [Fact]
        public void ShiftArrowsReportEachChangeUpToMaxSelectionCount()
        {
            using (var form = new Form())
            {
                var c = Shown(form);
                DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                // The anchor click on the 1st happens before the handler is added, so it is not
                // recorded in ends.
                c.Down(CellOf(c, first));
                var ends = new System.Collections.Generic.List<DateTime>();
                c.AddDateChanged((s, e) => ends.Add(e.End));
                // KeyEventArgs below carry only the arrow, so the Shift state has to come from
                // Control.ModifierKeys; finally releases it so later tests do not start with Shift
                // down.
                HoldKey(Keys.ShiftKey, true);
                try
                {
                    c.Key(Keys.Down);       // a week more, up to 7 days
                    c.Key(Keys.Down);       // no more
                    c.Key(Keys.Up);         // back to the one day
                }
                finally { HoldKey(Keys.ShiftKey, false); }
                // Three keys give two changes: the first Down widens 1st→7th, the second is at the
                // 7 day limit and reports nothing, Up returns to the 1st alone.
                Assert.Equal(new[] { first.AddDays(6), first }, ends);
                Assert.Equal(first, c.GetSelectionEnd());
            }
        }

        [Fact]
        public void ShiftTabLeavesTheCalendarBackward()
        {
            using (var form = new Form())
            {
                var before = new TextBox();
                // Added before the calendar, so it comes before it in tab order and Shift+Tab has
                // to land on it.
                form.Controls.Add(before);
                var c = Shown(form);
                c.Select();
                Assert.Same(c, form.ActiveControl);
                c.DialogKey(Keys.Shift | Keys.Tab);
                Assert.Same(before, form.ActiveControl);
            }
        }

        [Fact]
        public void TodayIsMarkedAndItsLinkComesBack()
        {
            using (var form = new Form())
            {
                var c = Shown(form);
                Point today = CellOf(c, DateTime.Today);
                using (var b = new Bitmap(c.Width, c.Height))
                {
                    c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
                    bool red = false;
                    // Looks for a strongly red pixel in a window from 14 pixels left to 30 right
                    // and 10 above to 20 below the point inside today's cell; Math.Max keeps the
                    // window's left and top at 0 near the edge.
                    for (int x = today.X - 14; x < today.X + 30 && !red; x++)
                        for (int y = today.Y - 10; y < today.Y + 20 && !red; y++)
                        {
                            Color p = b.GetPixel(Math.Max(0, x), Math.Max(0, y));
                            red = p.R > 180 && p.G < 120 && p.B < 120;
                        }
                    Assert.True(red, "today's ring");
                }
                Point next = Find(c, HitArea2.NextArrow);
                // Two clicks move two months ahead; the redraw then lays out the page before the
                // Today link is looked up, and clicking it brings the selection back to today.
                c.Down(next);
                c.Down(next);
                using (var b = new Bitmap(c.Width, c.Height)) c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
                c.Down(Find(c, HitArea2.TodayLink));
                Assert.Equal(DateTime.Today, c.GetSelectionStart());
            }
        }

        [Fact]
        public void ClearedSelectionImageIsNotDrawnAfterAResize()
        {
            using (var form = new Form())
            using (var image = new Bitmap(10, 10))
            {
                var c = Shown(form);
                DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                // The 1st is clicked, or the 2nd when today is the 1st, so the selected day is
                // never today.
                c.Down(CellOf(c, DateTime.Today == first ? first.AddDays(1) : first));
                c.SetSelectionImage(image);
                // An image set and then cleared must stay cleared through a resize and a repaint.
                c.SetSelectionImage(null);
                c.Width += 20;
                using (var b = new Bitmap(c.Width, c.Height)) c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
                Assert.Null(c.GetSelectionImage());
            }
        }

        static CalendarHit FirstDateCell(Calendar c)      // the top left day, of this month or the one before
        {
            for (int y = 0; y < c.Height; y += 2)
                for (int x = 0; x < c.Width; x += 2)
                {
                    CalendarHit hit = c.HitTest(x, y);
                    // PrevMonthDate counts too, since when the 1st is not on the first weekday the
                    // top left cell holds a day of the month before.
                    if (hit.HitArea == HitArea2.Date || hit.HitArea == HitArea2.PrevMonthDate) return hit;
                }
            throw new Exception("no date cell");
        }

        [Fact]
        public void FirstDayOfWeekRebuildsTheGrid()
        {
            using (var form = new Form())
            {
                var c = Shown(form);
                // Moves the first weekday three on, wrapping at 7: Sunday (0) becomes Wednesday
                // (3), Friday (5) becomes (8 % 7 =) Monday (1).
                DayOfWeek day = (DayOfWeek)(((int)c.GetFirstDayOfWeek() + 3) % 7);
                c.SetFirstDayOfWeek(day);
                using (var b = new Bitmap(c.Width, c.Height)) c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
                Assert.Equal(day, FirstDateCell(c).Date.DayOfWeek);
            }
        }

        static Bitmap DayNameCell(Calendar c, int column)
        {
            using (var b = new Bitmap(c.Width, c.Height))
            {
                c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
                var cells = new System.Collections.Generic.List<Rectangle>();
                // Once a row holds any day name cells the scan stops, so only the first row of
                // names is collected; a new cell starts only right of the last one's Right, which
                // skips the pixels of a cell already measured.
                for (int y = 0; y < c.Height && cells.Count == 0; y++)
                    for (int x = 0; x < c.Width; x++)
                        if (c.HitTest(x, y).HitArea == HitArea2.DayName && (cells.Count == 0 || x > cells[cells.Count - 1].Right))
                        {
                            // From its top left pixel each cell is grown right and down while the
                            // hit area stays DayName, giving its full rectangle.
                            int right = x, bottom = y;
                            while (c.HitTest(right + 1, y).HitArea == HitArea2.DayName) right++;
                            while (c.HitTest(x, bottom + 1).HitArea == HitArea2.DayName) bottom++;
                            cells.Add(new Rectangle(x, y, right - x + 1, bottom - y + 1));
                        }
                // Clone copies the cell out, so the result outlives the bitmap disposed at the end
                // of the using block.
                return b.Clone(cells[column], b.PixelFormat);
            }
        }

        [Fact]
        public void DayNamesFollowFirstDayOfWeek()
        {
            using (var form = new Form())
            {
                var plain = Shown(form);
                var moved = Shown(form);
                // Set side by side so the two calendars do not overlap; the second starts its week
                // one day later, so its first day name column has to draw exactly like the first
                // calendar's second column.
                moved.Left = plain.Right + 4;
                moved.SetFirstDayOfWeek((DayOfWeek)(((int)plain.GetFirstDayOfWeek() + 1) % 7));
                using (Bitmap second = DayNameCell(plain, 1), first = DayNameCell(moved, 0))
                {
                    Assert.Equal(second.Size, first.Size);
                    for (int x = 0; x < first.Width; x++)
                        for (int y = 0; y < first.Height; y++)
                            Assert.Equal(second.GetPixel(x, y), first.GetPixel(x, y));
                }
            }
        }

        [Fact]
        public void YearEditorAndMonthMenuMoveTheView()
        {
            using (var form = new Form())
            {
                var c = Shown(form);
                int year = c.GetSelectionStart().Year;
                c.GetYearEditor().Value = year + 2;
                Assert.Equal(year + 2, c.GetSelectionStart().Year);
                using (var b = new Bitmap(c.Width, c.Height)) c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
                // Clicking the title month opens the month menu; the timer, started before the
                // click, ticks while the menu is up, clicks item index 2 and closes the menu,
                // after which the selection is in March.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) => { timer.Stop(); c.GetMonthMenu().GetItems().GetItem(2).PerformClick(); c.GetMonthMenu().CloseMenu(); };
                timer.Start();
                c.Down(Find(c, HitArea2.TitleMonth));
                Assert.Equal(3, c.GetSelectionStart().Month);
            }
        }
    }
}

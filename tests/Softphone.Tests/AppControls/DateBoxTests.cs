// The date picker (its calendar drop-down and its segment text box) and the
// button strip, fed the mouse and keys the way a user gives them; the time picker's seconds.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    public class DateBoxTests
    {
        /// <summary>
        /// Standard Windows message numbers for key down, key up and left button down and up.
        /// </summary>
        const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202;

        static void Post(Control c, int msg, int wParam, int lParam = 0)
        {
            Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type m = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            // Finds the internal XplatUI.PostMessage overload with four parameters whose second is
            // the Msg enum, and converts the int message to that enum before posting.
            MethodInfo post = xplat.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == "PostMessage" && x.GetParameters().Length == 4 && x.GetParameters()[1].ParameterType == m);
            post.Invoke(null, new object[] { c.Handle, Enum.ToObject(m, msg), (IntPtr)wParam, (IntPtr)lParam });
            // DoEvents pumps the posted message, so it has been handled by the time Post returns
            // and the next assertion sees its effect.
            Application.DoEvents();
        }

        static Form Show(Control c)
        {
            var form = new Form { ClientSize = new Size(300, 80), ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = new Point(40, 40) };
            form.Controls.Add(c);
            form.Show();
            // The form is activated and messages pumped once, so focus and keyboard messages reach
            // its controls.
            form.Activate();
            Application.DoEvents();
            return form;
        }

        static void Key(Control c, Keys key)
        {
            // Each half is posted and pumped separately, so the control gets a full down and up.
            Post(c, WM_KEYDOWN, (int)key);
            Post(c, WM_KEYUP, (int)key);
        }

        [Fact]
        public void DatePickedInTheDroppedCalendarBecomesTheCaption()
        {
            var picker = new DatePicker { Width = 220, TextVisible = true, SelectedDate = new DateTime(2024, 3, 5, 14, 30, 0) };
            using (Form form = Show(picker))
            {
                // Single throws unless the picker holds exactly one TextBox.
                Control box = picker.Controls.OfType<TextBox>().Single();
                box.Focus();
                Key(box, Keys.F4);                                  // F4 drops the calendar
                MonthCalendarView calendar = picker.Calendar;
                Assert.True(calendar.Visible && calendar.FindForm().Visible);
                // The dropped calendar selects the date part of SelectedDate only.
                Assert.Equal(new DateTime(2024, 3, 5), calendar.SelectionStart);
                // Painted once so HitTest below has a laid out grid; the scan then finds the 20
                // March cell as CellOf does in the calendar tests, every second pixel, 3 pixels
                // inside.
                using (var b = new Bitmap(calendar.Width, calendar.Height)) calendar.DrawToBitmap(b, calendar.ClientRectangle);
                Point cell = Point.Empty;
                for (int y = 0; y < calendar.Height && cell.IsEmpty; y += 2)
                    for (int x = 0; x < calendar.Width && cell.IsEmpty; x += 2)
                    {
                        CalendarHit hit = calendar.HitTest(x, y);
                        if (hit.HitArea == HitArea2.Date && hit.Date == new DateTime(2024, 3, 20)) cell = new Point(x + 3, y + 3);
                    }
                // lParam packs the point as y in the high 16 bits and x in the low ones, e.g. (50,
                // 70) gives 70 × 65536 + 50; wParam 1 marks the left button held on the down, 0 on
                // the up.
                Post(calendar, WM_LBUTTONDOWN, 1, cell.Y << 16 | cell.X);
                Post(calendar, WM_LBUTTONUP, 0, cell.Y << 16 | cell.X);
                Assert.Equal(new DateTime(2024, 3, 20, 14, 30, 0), picker.SelectedDate);   // the time is kept
                // The caption is the long date string of the picked value under the current
                // culture.
                Assert.Equal(picker.SelectedDate.ToLongDateString(), picker.Text);
                Key(calendar, Keys.Right);                          // and the keyboard moves on a day
                Key(calendar, Keys.Enter);                          // Enter closes the calendar
                // Only the date is checked here; the text box must show the same long date and the
                // calendar's form must be hidden.
                Assert.Equal(new DateTime(2024, 3, 21), picker.SelectedDate.Date);
                Assert.Equal(picker.SelectedDate.ToLongDateString(), box.Text);
                Assert.False(calendar.FindForm().Visible);
            }
        }

        [Fact]
        public void SegmentBoxStepsTheDateAndTimePartUnderTheCaret()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Invariant culture fixes the long date to "dddd, dd MMMM yyyy" and the long time to
            // "HH:mm:ss", so the caret positions and texts below are known; finally puts the
            // thread's culture back.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                var picker = new DatePicker { Width = 220, TextVisible = true, SelectedDate = new DateTime(2024, 1, 31, 9, 15, 59) };
                using (Form form = Show(picker))
                {
                    TextBox box = picker.Controls.OfType<TextBox>().Single();
                    box.Focus();
                    // Two characters into "January", inside the month part.
                    box.Select(box.Text.IndexOf("January") + 2, 0);
                    Key(box, Keys.Up);                              // the month: 31 January -> 29 February
                    Assert.Equal(new DateTime(2024, 2, 29, 9, 15, 59), picker.SelectedDate);
                    Key(box, Keys.Right);                           // on to the year
                    // Year up from 29 February 2024 gives 2025, which has no 29 February, so the
                    // day becomes the 28th.
                    Key(box, Keys.Up);
                    Assert.Equal(new DateTime(2025, 2, 28, 9, 15, 59), picker.SelectedDate);
                    Assert.Equal("Friday, 28 February 2025", box.Text);
                    picker.DisplayFormat = DateDisplayStyle.LongTime;
                    // The text is now "09:15:59"; just after the last colon is the seconds part,
                    // and Up takes 59 to 00 with the minutes left at 15.
                    box.Select(box.Text.LastIndexOf(':') + 1, 0);
                    Key(box, Keys.Up);                              // the seconds of a 24-hour time wrap
                    Assert.Equal(new DateTime(2025, 2, 28, 9, 15, 0), picker.SelectedDate);
                    Key(box, Keys.Right);                           // past the last part: the hours
                    Key(box, Keys.Down);
                    // Right past the seconds goes round to the hours, and Down takes 09 to 08.
                    Assert.Equal("08:15:00", box.Text);
                }
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void SegmentBoxStepsTheSecondsOfA24HourTimeWithEmptyDesignators()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // A clone of the invariant culture is writable, so its AM and PM designators can be
            // emptied.
            var clock = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            clock.DateTimeFormat.AMDesignator = clock.DateTimeFormat.PMDesignator = "";   // as 24-hour cultures have them
            System.Threading.Thread.CurrentThread.CurrentCulture = clock;
            try
            {
                var picker = new DatePicker { Width = 220, TextVisible = true, SelectedDate = new DateTime(2024, 1, 31, 9, 15, 58) };
                using (Form form = Show(picker))
                {
                    TextBox box = picker.Controls.OfType<TextBox>().Single();
                    picker.DisplayFormat = DateDisplayStyle.LongTime;
                    box.Focus();
                    box.Select(box.Text.LastIndexOf(':') + 1, 0);
                    // From 58 the seconds step to 59, with no wrap, and the hour stays 9.
                    Key(box, Keys.Up);                              // the seconds, not the hour
                    Assert.Equal(new DateTime(2024, 1, 31, 9, 15, 59), picker.SelectedDate);
                    Key(box, Keys.Right);                           // past the last part: the hours
                    Key(box, Keys.Down);
                    Assert.Equal("08:15:59", box.Text);
                }
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void AltDownOpensTheCalendarWithoutSteppingTheDate()
        {
            var picker = new DatePicker { Width = 220, TextVisible = true, SelectedDate = new DateTime(2024, 3, 5, 14, 30, 0) };
            using (Form form = Show(picker))
            {
                TextBox box = picker.Controls.OfType<TextBox>().Single();
                box.Focus();
                // One character into "2024", so the caret is in the year part.
                box.Select(box.Text.IndexOf("2024") + 1, 0);        // in the year
                // Keys.Menu is the Alt key; held through HoldKey, Down arrives as Alt+Down, which
                // opens the calendar and leaves the date as it was.
                CalendarTests.HoldKey(Keys.Menu, true);
                try { Key(box, Keys.Down); }
                finally { CalendarTests.HoldKey(Keys.Menu, false); }
                Assert.True(picker.Calendar.FindForm().Visible);
                Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), picker.SelectedDate);
            }
        }

        [Fact]
        public void SegmentBoxStepsTheYearOfALongDateWithoutWeekday()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var plain = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            // A long date pattern without the weekday, so the text is "31 January 2024";
            // LastIndexOf(' ') + 2 puts the caret after the year's first digit.
            plain.DateTimeFormat.LongDatePattern = "d MMMM yyyy";
            System.Threading.Thread.CurrentThread.CurrentCulture = plain;
            try
            {
                var picker = new DatePicker { Width = 220, TextVisible = true, SelectedDate = new DateTime(2024, 1, 31, 9, 15, 0) };
                using (Form form = Show(picker))
                {
                    TextBox box = picker.Controls.OfType<TextBox>().Single();
                    box.Focus();
                    box.Select(box.Text.LastIndexOf(' ') + 2, 0);   // in the year of "31 January 2024"
                    Key(box, Keys.Up);
                    Assert.Equal(new DateTime(2025, 1, 31, 9, 15, 0), picker.SelectedDate);
                }
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void SegmentBoxLetsTheFormsShortcutsThrough()
        {
            var picker = new DatePicker { Width = 220, TextVisible = true };
            using (Form form = Show(picker))
            {
                int saved = 0;
                // A menu item whose F2 shortcut counts how often it runs.
                form.Menu = new MainMenu(new[] { new MenuItem("Save", (s, e) => saved++, Shortcut.F2) });
                TextBox box = picker.Controls.OfType<TextBox>().Single();
                box.Focus();
                Message m = Message.Create(box.Handle, WM_KEYDOWN, (IntPtr)Keys.F2, IntPtr.Zero);
                // A hand-built WM_KEYDOWN for F2 must be reported as handled by PreProcessMessage
                // and run the form's shortcut exactly once.
                Assert.True(box.PreProcessMessage(ref m));          // as Application.Run's loop hands it on
                Assert.Equal(1, saved);
            }
        }

        [Fact]
        public void TimePickerStepsTheSecondsOfA24HourTime()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                var picker = new TimePicker { Width = 150 };    // "HH:mm:ss": no AM/PM in the text
                using (Form form = Show(picker))
                {
                    TextBox edit = picker.Controls.OfType<TextBox>().Single();
                    edit.Focus();
                    // Index 7 of "HH:mm:ss" is in the seconds part.
                    edit.Select(7, 0);                              // in the seconds
                    DateTime before = picker.GetCurrentTime();
                    Key(edit, Keys.Up);
                    Assert.Equal(before.Hour, picker.GetCurrentTime().Hour);
                    // The modulo covers the wrap from 59 to 0; the hour must not change.
                    Assert.Equal((before.Second + 1) % 60, picker.GetCurrentTime().Second);
                }
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void ButtonStripHostsItsButtonsInTheEditBoxAndTheyRaiseTheirClicks()
        {
            var strip = new ButtonStrip { Width = 200 };
            strip.Items.AddRange(new object[] { "One", "Two" });
            var left = new SizeGrip { Alignment = ButtonAlignment.Left };
            var right = new SizeGrip { Alignment = ButtonAlignment.Right };
            strip.Buttons.Add(left);
            strip.Buttons.Add(right);
            using (Form form = Show(strip))
            {
                TextBox edit = strip.Controls.OfType<TextBox>().Single();
                // The spinner is taken as the first child that is not a text box.
                Control spinner = strip.Controls.Cast<Control>().First(c => !(c is TextBoxBase));
                Assert.Same(edit, left.Parent);                 // both sit in the edit box
                Assert.Same(edit, right.Parent);
                Assert.True(left.Right <= right.Left);
                // The right button's edge is in the edit box's coordinates; adding edit.Left puts
                // it in the strip's, where it must not reach the spinner.
                Assert.True(edit.Left + right.Right <= spinner.Left, "right button " + right.Bounds + " spinner " + spinner.Bounds);
                int clicks = 0;
                right.Click += (s, e) => clicks++;
                // The point (4, 4) inside the right button, packed as y << 16 | x.
                Post(right, WM_LBUTTONDOWN, 1, 4 << 16 | 4);
                Post(right, WM_LBUTTONUP, 0, 4 << 16 | 4);
                Assert.Equal(1, clicks);
            }
        }

        [Fact]
        public void ReadOnlyTimePickerIgnoresTheArrowsAndTheSpinButton()
        {
            var picker = new TimePicker { Width = 150 };
            picker.SetReadOnly(true);
            using (Form form = Show(picker))
            {
                TextBox edit = picker.Controls.OfType<TextBox>().Single();
                Control spinner = picker.Controls.Cast<Control>().First(c => !(c is TextBoxBase));
                edit.Focus();
                // Index 4 of the time text is in the minutes part.
                edit.Select(4, 0);                                  // in the minutes
                DateTime before = picker.GetCurrentTime();
                Key(edit, Keys.Up);
                Assert.Equal(before, picker.GetCurrentTime());
                Key(edit, Keys.Down);
                Assert.Equal(before, picker.GetCurrentTime());
                // Half the width and a quarter of the height is in the spinner's upper half, on
                // its up button, packed as y << 16 | x.
                int up = (spinner.Height / 4) << 16 | spinner.Width / 2;
                Post(spinner, WM_LBUTTONDOWN, 1, up);               // the up button
                Post(spinner, WM_LBUTTONUP, 0, up);
                Assert.Equal(before, picker.GetCurrentTime());
            }
        }

        [Theory]
        [InlineData(typeof(ButtonStrip))]
        [InlineData(typeof(TabStrip))]
        public void ClearedButtonsAreHidden(Type type)
        {
            var strip = (Control)Activator.CreateInstance(type);
            strip.Width = 200;
            // Both strip types expose a ButtonCollection named Buttons; the cast picks the one the
            // InlineData type gives.
            ButtonCollection buttons = strip is ButtonStrip ? ((ButtonStrip)strip).Buttons : ((TabStrip)strip).Buttons;
            var button = new SizeGrip { Size = new Size(16, 16) };
            buttons.Add(button);
            using (Form form = Show(strip))
            {
                Assert.True(button.Visible);
                buttons.Clear();
                // Pumped once so the change from Clear has reached the removed button before its
                // Visible is read.
                Application.DoEvents();
                Assert.False(button.Visible);
            }
        }
    }
}

// Text, spin and time boxes. The boxes are shown on a form and fed window messages the
// way typing and clicking feed them, so their own key, caret and mouse handling runs.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    public class TextBoxFamilyTests
    {
        /// <summary>
        /// These are Win32 message numbers. PostMessage receives them converted to the internal Msg
        /// enum.
        /// </summary>
        const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_CHAR = 0x102, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202;

        /// <summary>
        /// The queue is pumped after posting, so the control has handled the message before the
        /// next assertion.
        /// </summary>
        static void Post(Control c, int msg, int wParam, int lParam = 0)
        {
            PostOnly(c, msg, wParam, lParam);
            Application.DoEvents();
        }

        /// <summary>
        /// Posts without pumping, so the messages of one keystroke queue in order and are handled
        /// together by the pump in Post.
        /// </summary>
        static void PostOnly(Control c, int msg, int wParam, int lParam)
        {
            Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type m = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            // XplatUI and Msg are internal to the forms assembly. The overload chosen takes four
            // parameters with a Msg second.
            MethodInfo post = xplat.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == "PostMessage" && x.GetParameters().Length == 4 && x.GetParameters()[1].ParameterType == m);
            // Reading c.Handle creates the window if it does not exist yet.
            post.Invoke(null, new object[] { c.Handle, Enum.ToObject(m, msg), (IntPtr)wParam, (IntPtr)lParam });
        }

        /// <summary>A key as the keyboard sends it: down, the character, up.</summary>
        static void Key(Control c, int vk, char ch = '\0')
        {
            PostOnly(c, WM_KEYDOWN, vk, 0);
            // A '\0' character sends no WM_CHAR, for keys such as the arrows that type nothing.
            if (ch != '\0') PostOnly(c, WM_CHAR, ch, 0);
            Post(c, WM_KEYUP, vk);
        }

        static void Type(Control c, string text)
        {
            // The period's key code differs from its character code, so '.' is sent as key 0xBE.
            // Digits share the same code for both.
            foreach (char ch in text) Key(c, ch == '.' ? 0xBE : ch, ch);
        }

        static Form Show(Control c)
        {
            var form = new Form { ClientSize = new Size(300, 80) };
            form.Controls.Add(c);
            form.Show();
            // Activating and pumping first means the Focus calls in the tests act on a shown,
            // active window.
            form.Activate();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void IpAddressIsTypedFieldByField()
        {
            var box = new IpAddressBox();
            using (Form form = Show(box))
            {
                AddressChange last = null;
                box.AddAddressChanged((s, e) => last = e);
                box.Focus();
                Application.DoEvents();
                Type(box, "192.168.1.10");
                // Spaces are stripped because the box's text may pad its fields.
                Assert.Equal("192.168.1.10", box.GetAddressText().Replace(" ", ""));
                // The four octets packed high to low: 192, 168, 1, 10 give C0 A8 01 0A. The cast
                // needs unchecked because the value exceeds int.MaxValue.
                Assert.Equal(unchecked((int)0xC0A8010A), box.GetAddressValue());
                Assert.NotNull(last);
            }
        }

        [Fact]
        public void IpAddressFieldOutsideItsRangeIsClamped()
        {
            using (var box = new IpAddressBox())
            {
                box.SetFirstRange(new Size(10, 20));
                // 30 is above the first field's maximum of 20, so the field takes 20.
                box.SetAddressText("30.1.2.3");
                Assert.Equal(20, box.GetFirstOctet());
                box.SetFirstRange(new Size(30, 20)); // min above max: refused
                Assert.Equal(new Size(10, 20), box.GetFirstRange());
            }
        }

        [Fact]
        public void TimeIsSteppedPartByPartWithTheArrows()
        {
            var picker = new TimePicker { Width = 150 };
            using (Form form = Show(picker))
            {
                // Single throws if the picker ever holds more or fewer than one TextBox.
                TextBox edit = picker.Controls.OfType<TextBox>().Single();
                TimeChangedEventArgs seen = null;
                picker.AddTimeChanged((s, e) => seen = e);
                edit.Focus();
                edit.Select(4, 0); // in the minutes
                Application.DoEvents();
                DateTime before = picker.GetCurrentTime();
                Key(edit, (int)Keys.Up);
                Assert.NotNull(seen);
                Assert.Equal(TimePart.Minute, seen.GetPart());
                // The modulo lets the minute wrap from 59 to 0 while the hour is unchanged.
                Assert.Equal((before.Minute + 1) % 60, picker.GetCurrentTime().Minute);
                Assert.Equal(before.Hour, picker.GetCurrentTime().Hour);
                edit.Select(1, 0); // in the hours
                Key(edit, (int)Keys.Down);
                Assert.Equal(TimePart.Hour, seen.GetPart());
                // Only a change is checked, which holds whether or not the hour wraps.
                Assert.NotEqual(before.Hour, picker.GetCurrentTime().Hour);
                string text = picker.Text;
                Type(edit, "x7"); // typing is refused: only the arrows change the time
                Assert.Equal(text, picker.Text);
            }
        }

        [Fact]
        public void NumberIsSteppedByItsSpinButtons()
        {
            var number = new BorderedNumericUpDown { Width = 120 };
            using (Form form = Show(number))
            {
                // The spin buttons are taken as the first child that is not a text box.
                Control spinner = number.Controls.Cast<Control>().First(c => !(c is TextBoxBase));
                // lParam holds y in the high word and x in the low word. The upper quarter is the
                // up arrow. For a 20-by-16 spinner this is 5 << 16 | 8.
                int up = (spinner.Height / 4) << 16 | spinner.Width / 2;
                int down = (spinner.Height * 3 / 4) << 16 | spinner.Width / 2;
                Post(spinner, WM_LBUTTONDOWN, 1, up); Post(spinner, WM_LBUTTONUP, 0, up);
                Post(spinner, WM_LBUTTONDOWN, 1, up); Post(spinner, WM_LBUTTONUP, 0, up);
                // Two up clicks starting from 0 give 2.
                Assert.Equal(2m, number.Value);
                Post(spinner, WM_LBUTTONDOWN, 1, down); Post(spinner, WM_LBUTTONUP, 0, down);
                Assert.Equal(1m, number.Value);
            }
        }

        [Fact]
        public void ButtonInTheTextBoxRaisesItsEventAndKeepsTheTextClear()
        {
            var box = new ButtonTextBox { Width = 200 };
            var button = new SizeGrip { Layout = ButtonAlignment.Left, Size = new Size(16, 16) };
            int clicks = 0;
            button.Click += (s, e) => clicks++;
            box.RightButtons.Add(button);
            using (Form form = Show(box))
            {
                Assert.Same(box, button.Parent);
                Assert.True(box.ClientRectangle.Contains(button.Bounds));
                // (8, 8) is the centre of the 16-by-16 button, in its own client coordinates.
                Post(button, WM_LBUTTONDOWN, 1, 8 << 16 | 8);
                Post(button, WM_LBUTTONUP, 0, 8 << 16 | 8);
                Assert.Equal(1, clicks);
                // The text starts right of the button (the edit margin the box sets).
                object doc = typeof(TextBoxBase).GetField("document", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                // document and left_margin are internal fields, read by reflection.
                int margin = (int)doc.GetType().GetField("left_margin", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(doc);
                Assert.True(margin >= button.Right, "left margin " + margin);
            }
        }

        [Fact]
        public void NumberBoxButtonsSitBesideTheSpinButtons()
        {
            var strip = new TabStrip { Width = 200 };
            var right = new SizeGrip { Layout = ButtonAlignment.Right, Size = new Size(16, 16) };
            strip.Buttons.Add(right);
            using (Form form = Show(strip))
            {
                Control spinner = strip.Controls.Cast<Control>().First(c => !(c is TextBoxBase));
                // The bounds go through screen coordinates because the button need not be a direct
                // child of the strip.
                Rectangle onStrip = strip.RectangleToClient(right.RectangleToScreen(right.ClientRectangle));
                Assert.True(onStrip.Right <= spinner.Left, "button " + onStrip + " spinner " + spinner.Bounds);
                // A right-aligned button lies in the right half of the 200-pixel strip.
                Assert.True(onStrip.Left > 100);
            }
        }

        [Fact]
        public void DomainValueIsPickedByTheSpinButtons()
        {
            var domain = new FlatDomainUpDown { Width = 120 };
            domain.Items.AddRange(new object[] { "One", "Two", "Three" });
            domain.SelectedIndex = 0;
            using (Form form = Show(domain))
            {
                Control spinner = domain.Controls.Cast<Control>().First(c => !(c is TextBoxBase));
                // The lower quarter of the spinner is the down arrow, which moves from index 0 to
                // index 1.
                int down = (spinner.Height * 3 / 4) << 16 | spinner.Width / 2;
                Post(spinner, WM_LBUTTONDOWN, 1, down); Post(spinner, WM_LBUTTONUP, 0, down);
                Assert.Equal("Two", domain.Text);
            }
        }

        [Fact]
        public void IpAddressOctetIsReplacedInATypedAddress()
        {
            using (var box = new IpAddressBox())
            {
                box.SetAddressText("0.1.2.3");
                // Only the second field changes. The other fields keep the text that was set.
                box.SetSecondOctet(5);
                Assert.Equal("0.5.2.3", box.GetAddressText().Replace(" ", ""));
            }
        }
    }
}

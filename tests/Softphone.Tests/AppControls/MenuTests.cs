// The themed context menu (ContextMenuComponent with its popup window): it opens, draws
// its owner-drawn items, and runs the chosen one, also from a sub menu.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Theming;
using Xunit;

namespace AppControls.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// The mouse handlers are protected on Control, so they are called by reflection on the
        /// popup form, always with the left button and no click count.
        /// </summary>
        static void Mouse(Form popup, string method, Point p)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(popup, new object[] { new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0) });
        }

        /// <summary>Shows the menu and, while it is open, runs act on the popup windows (the root first).</summary>
        static void WhileOpen(ContextMenuComponent menu, Control owner, Action<Form[]> act)
        {
            // Forms already open are recorded so that only the menu's own popups reach act.
            var before = Application.OpenForms.Cast<Form>().ToList();
            // The work runs from a one-shot tick because the failure check after Show expects Show
            // to return only once the menu has closed.
            var timer = new Timer { Interval = 50 };
            Exception failure = null;
            timer.Tick += (s, e) =>
            {
                // The timer is stopped first so the tick runs once, even if act or CloseMenu pumps
                // messages.
                timer.Stop();
                // A failure is held rather than thrown inside the message loop, so the menu still
                // closes and the test rethrows it after Show.
                try { act(Application.OpenForms.Cast<Form>().Where(f => !before.Contains(f)).ToArray()); }
                catch (Exception x) { failure = x; }
                menu.CloseMenu();
            };
            timer.Start();
            menu.Show(owner, new Point(5, 5));
            if (failure != null) throw failure;
        }

        [Fact]
        public void OpensDrawsAndRunsTheChosenItem()
        {
            using (var form = new Form())
            {
                form.Show();
                var menu = new ContextMenuComponent();
                string chosen = null;
                EventHandler run = (s, e) => chosen = ((OwnerDrawMenuItem)s).Text;
                menu.Items.Add(new OwnerDrawMenuItem("Open", -1, Shortcut.CtrlO, run));
                menu.Items.Add(new OwnerDrawMenuItem("Save", -1, Shortcut.None, run));
                var more = new OwnerDrawMenuItem("More");
                more.MenuItems.Add(new OwnerDrawMenuItem("Inner", -1, Shortcut.None, run));
                menu.Items.Add(more);
                bool popped = false;
                menu.Popup += (s, e) => popped = true;
                // This is the row height the test assumes: the menu font height plus 8, at least
                // 22. A 13 px font gives 22 and a 16 px font gives 24.
                int h = Math.Max(SystemInformation.MenuFont.Height + 8, 22);
                WhileOpen(menu, form, popups =>
                {
                    Assert.NotEmpty(popups);
                    Form popup = popups[0];
                    Assert.True(popup.Visible);
                    using (var b = new Bitmap(popup.Width, popup.Height))
                    {
                        popup.DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
                        int dark = 0;
                        // This scans the first row (y from 2 to 2 + h), skipping 30 px on the left
                        // and 10 px on the right. More than 20 dark pixels count as drawn text.
                        for (int x = 30; x < popup.Width - 10; x++)
                            for (int y = 2; y < 2 + h; y++)
                                if (b.GetPixel(x, y).GetBrightness() < 0.4f) dark++;
                        Assert.True(dark > 20, "the first item's text is drawn");
                    }
                    // This is the middle of the second row, "Save": with h at 22, y is 2 + 22 + 11
                    // = 35. The move selects the row and the release runs it.
                    Mouse(popup, "OnMouseMove", new Point(40, 2 + h + h / 2));
                    Mouse(popup, "OnMouseUp", new Point(40, 2 + h + h / 2));
                });
                Assert.True(popped);
                Assert.Equal("Save", chosen);

                WhileOpen(menu, form, popups =>
                {
                    // Hovering over the middle of the third row, "More" (y 57 when h is 22), opens
                    // its sub menu.
                    Mouse(popups[0], "OnMouseMove", new Point(40, 2 + 2 * h + h / 2));
                    // The sub menu opened last, so it is the last open form.
                    Form sub = Application.OpenForms.Cast<Form>().Last();
                    Assert.NotSame(popups[0], sub);
                    Mouse(sub, "OnMouseMove", new Point(40, 2 + h / 2));
                    Mouse(sub, "OnMouseUp", new Point(40, 2 + h / 2));
                });
                Assert.Equal("Inner", chosen);
            }
        }
    }
}

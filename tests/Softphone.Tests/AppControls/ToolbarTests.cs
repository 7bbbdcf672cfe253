// Floating toolbars (FloatingToolbar.G in a strip d, floating in a ToolbarHost window):
// a toolbar torn off its strip floats in a window of its own, and moved over a strip it docks
// there again; its buttons run their entries.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Theming;
using FloatingToolbar;
using Xunit;

namespace AppControls.Tests
{
    public class ToolbarTests
    {
        /// <summary>
        /// Subclassed only to reach the protected mouse handlers.
        /// </summary>
        class Bar : FloatingToolbar.G
        {
            public void ClickAt(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
        }

        /// <summary>
        /// The popup menus are not subclasses the test owns, so their protected mouse handlers are
        /// invoked by reflection.
        /// </summary>
        static void Mouse(Form popup, string method, Point p)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(popup, new object[] { new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0) });
        }

        [Fact]
        public void ToolbarFloatsOffItsStripAndDocksBack()
        {
            // The form sits at the screen origin so the cursor positions set later fall where the
            // test expects.
            using (var form = new Form { ClientSize = new Size(500, 300), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                var strip = new FloatingToolbar.d();
                var standard = new Bar { Text = "Standard" };
                string clicked = null;
                standard.Items.Add(new MenuEntry("New", (s, e) => clicked = ((MenuEntry)s).Text));
                standard.Items.Add(new MenuEntry("Open"));
                var format = new Bar { Text = "Format" };
                format.Items.Add(new MenuEntry("Bold"));
                form.Controls.Add(strip);
                strip.AddToolbar(standard);
                strip.AddToolbar(format);
                int dockChanges = 0;
                standard.DockChanged += (s, e) => dockChanges++;
                form.Show();
                Application.DoEvents();
                // Toolbars are laid out in order with a 2-pixel gap between them.
                Assert.Equal(standard.Right + 2, format.Left);

                Rectangle button = standard.GetButtonBounds(0);
                standard.ClickAt(new Point(button.X + 4, button.Y + 4));
                Assert.Equal("New", clicked);

                // The cursor is moved away from the strip before Float.
                Cursor.Position = form.PointToScreen(new Point(250, 200));
                standard.Float();
                Assert.True(standard.IsFloating);
                Assert.Equal(1, dockChanges);
                // -1 means the toolbar is no longer in the strip's list.
                Assert.Equal(-1, strip.C().IndexOf(standard));
                Control window = standard;
                while (window.Parent != null) window = window.Parent;
                Assert.NotSame(form, window);
                Assert.True(window.Visible);
                Assert.Equal(2, format.Left);  // the strip closed the gap

                // Over the strip's lower half the window docks the toolbar at the strip's end.
                Rectangle onStrip = strip.RectangleToScreen(strip.ClientRectangle);
                // 3 pixels above the strip's bottom edge and 300 pixels in, which is in the lower
                // half and past the remaining toolbar.
                Cursor.Position = new Point(onStrip.Left + 300, onStrip.Bottom - 3);
                // Field iu is read, and CheckDock is invoked on its value, so the dock check runs
                // without a real drag.
                object host = typeof(FloatingToolbar.G).GetField("iu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(standard);
                host.GetType().GetMethod("CheckDock", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(host, null);
                Assert.False(standard.IsFloating);
                Assert.Same(strip, standard.Parent);
                Assert.Equal(1, strip.C().IndexOf(standard));
                Assert.False(window.Visible);
                Assert.Equal(2, dockChanges);
                // The toolbar is appended after format with the same 2-pixel gap.
                Assert.Equal(format.Right + 2, standard.Left);
            }
        }

        [Fact]
        public void ChevronMenuSubItemsKeepTheirEnabledAndVisible()
        {
            using (var form = new Form { ClientSize = new Size(300, 100), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                var strip = new FloatingToolbar.d();
                var bar = new Bar { Text = "Edit" };
                var more = new MenuEntry("More");
                more.Items.Add(new MenuState("Hidden") { Visible = false });
                var inner = new MenuState("Inner");
                string ran = null;
                inner.Click += (s, e) => ran = "Inner";
                more.Items.Add(inner);
                bar.Items.Add(more);
                form.Controls.Add(strip);
                strip.AddToolbar(bar);
                form.Show();
                Application.DoEvents();
                var before = Application.OpenForms.Cast<Form>().ToList();
                // h is one menu row: the menu font height plus 8, at least 22. The y of 2 + h / 2
                // is the middle of the first row, which is 13 when h is 22.
                int h = Math.Max(SystemInformation.MenuFont.Height + 8, 22);
                // The menu is driven from a timer tick that runs while the chevron click is being
                // handled. Hiding the opened forms ends it.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    // The timer is stopped first so the tick runs only once.
                    timer.Stop();
                    Form root = Application.OpenForms.Cast<Form>().First(f => !before.Contains(f));
                    Mouse(root, "OnMouseMove", new Point(40, 2 + h / 2));          // opens "More"
                    // The submenu is taken to be the most recently opened form.
                    Form sub = Application.OpenForms.Cast<Form>().Last();
                    // "Hidden" is not shown, so the first row of the submenu is "Inner".
                    Mouse(sub, "OnMouseMove", new Point(40, 2 + h / 2));           // its first shown item
                    Mouse(sub, "OnMouseUp", new Point(40, 2 + h / 2));
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !before.Contains(f)).ToArray()) f.Hide();
                };
                timer.Start();
                bar.ClickAt(new Point(bar.ChevronBounds.Left + 4, 4));
                Assert.Equal("Inner", ran);
            }
        }
    }
}

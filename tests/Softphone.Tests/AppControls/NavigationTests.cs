// The navigation pane (NavigationHost with NavigationStacks of NavigationSubPanels): a
// click on a stack's button shows that stack and lays out its panes, and dragging the splitter
// trades large buttons for room of the stack. The NavigationBar drop-down shows the entry chosen in
// its list, whole or one column of it.
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// This exposes the protected mouse handlers. A press is a down and an up at one point.
        /// </summary>
        class Host : NavigationHost
        {
            public void Press(Point p) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
            /// <summary>
            /// There is one move with the left button held, between the press and the release.
            /// </summary>
            public void Drag(Point from, Point to)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            }
        }

        [Fact]
        public void ButtonsSwitchStacksAndSplitterResizes()
        {
            using (var form = new Form { ClientSize = new Size(260, 400) })
            {
                var host = new Host { Size = new Size(220, 360) };
                foreach (var name in new[] { "Mail", "Calendar", "Contacts" })
                {
                    var stack = new NavigationStack { PanelTitle = name };
                    stack.Panels.Add(new NavigationSubPanel { TitleText = "Favorite " + name, Height = 60 });
                    stack.Panels.Add(new NavigationSubPanel { TitleText = "All " + name, Height = 60 });
                    host.Stacks.Add(stack);
                }
                form.Controls.Add(host);
                int changes = 0;
                host.SelectedIndexChanged += (s, e) => changes++;
                form.Show();
                // The first stack starts out chosen. The handler is added before Show, and one
                // press later gives exactly one change, so showing raises no SelectedIndexChanged.
                Assert.Equal(0, host.SelectedIndex);

                Rectangle calendar = host.GetButtonBounds(1);
                // The press lands 20 px into the Calendar button, half way down.
                host.Press(new Point(calendar.X + 20, calendar.Y + calendar.Height / 2));
                Assert.Equal(1, host.SelectedIndex);
                Assert.Equal(1, changes);
                NavigationStack shown = host.Stacks[1];
                Assert.True(shown.Visible);
                Assert.False(host.Stacks[0].Visible);
                // The chosen stack fills StackBounds and the others are hidden.
                Assert.Equal(host.StackBounds, shown.Bounds);
                // The panes stack from the top and the last takes the room left.
                NavigationSubPanel first = shown.Panels.GetItem(0), last = shown.Panels.GetItem(1);
                Assert.Equal(0, first.Top);
                Assert.Equal(first.Bottom, last.Top);
                Assert.Equal(shown.ClientSize.Height, last.Bottom);

                int stackHeight = shown.Height;
                Rectangle splitter = host.SplitterBounds;
                Point grip = new Point(splitter.X + 50, splitter.Y + splitter.Height / 2);
                // Dragging the splitter 64 px down leaves one large button and gives the stack
                // exactly those 64 px.
                host.Drag(grip, new Point(grip.X, grip.Y + 64));
                Assert.Equal(1, host.VisibleButtons);
                Assert.Equal(stackHeight + 64, shown.Height);
                // The last pane still takes the room left after the resize.
                Assert.Equal(shown.ClientSize.Height, last.Bottom);
                // A stack whose button moved into the bottom strip is still chosen by its small button.
                Rectangle contacts = host.GetButtonBounds(2);
                // Small buttons in the bottom strip are narrower than half the host.
                Assert.True(contacts.Width < host.Width / 2);
                host.Press(new Point(contacts.X + contacts.Width / 2, contacts.Y + contacts.Height / 2));
                Assert.Equal(2, host.SelectedIndex);
            }
        }
    
        class DropBar : NavigationBar
        {
            /// <summary>
            /// This presses 5 px from the right edge at y 5, where the list drops down.
            /// </summary>
            public void Drop() { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, Width - 5, 5, 0)); }
        }

        [Fact]
        public void NavigationBarShowsTheChosenEntry()
        {
            using (var form = new Form())
            {
                var bar = new DropBar();
                foreach (var r in new[] { "Inbox|12 unread", "Sent Items|3 today" })
                {
                    var parts = r.Split('|');
                    var item = new ListItem(parts[0]);
                    item.SubItems.Add(parts[1]);
                    bar.ListBox.Items.Add(item);
                }
                var changes = new System.Collections.Generic.List<NavigationProperty>();
                bar.SelectionChanged += (s, p) => changes.Add(p);
                form.Controls.Add(bar);
                form.Show();
                bar.Drop();
                // This lets the opened list show before keys reach it.
                Application.DoEvents();
                var keyDown = typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // OnKeyDown is protected, so it is raised by reflection. One Down picks the first
                // entry, and its text shows in the bar.
                keyDown.Invoke(bar.ListBox, new object[] { new KeyEventArgs(Keys.Down) });
                Assert.Equal("Inbox", bar.Text);

                bar.Mode = SelectionMode2.SubItem;
                // Only the Mode change is listed, because choosing an entry by key raised no
                // SelectionChanged.
                Assert.Equal(NavigationProperty.Mode, Assert.Single(changes));
                // In SubItem mode the bar shows the entry's second column: "3 today" of "Sent
                // Items|3 today".
                keyDown.Invoke(bar.ListBox, new object[] { new KeyEventArgs(Keys.Down) });
                Assert.Equal("3 today", bar.Text);
                bar.Drop();
            }
        }
    }
}

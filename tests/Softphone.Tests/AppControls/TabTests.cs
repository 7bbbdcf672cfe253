// Tab pages (TabStripControl with TabPageControls): a click or the keyboard switches the
// page, the close box closes a page as the TabClosing options say, hidden headers scroll in.
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    public class TabTests
    {
        /// <summary>
        /// Subclassed only to reach the protected mouse and command-key handlers, so a click or
        /// shortcut runs the strip's own code without real input.
        /// </summary>
        class Tabs : TabStripControl
        {
            public void Click(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
            public bool Key(Keys keys) { var m = new Message(); return ProcessCmdKey(ref m, keys); }
        }

        static Tabs Shown(Form form, params string[] titles)
        {
            var tabs = new Tabs { Size = new Size(300, 150) };
            foreach (var t in titles) tabs.TabPages.Add(new TabPageControl(t));
            form.Controls.Add(tabs);
            form.Show();
            // Layout is forced so the header bounds exist before any test reads them.
            tabs.PerformLayout();
            return tabs;
        }

        /// <summary>
        /// The point is 8 pixels in from the left rather than centred, which keeps it clear of the
        /// close box that the close test hits at Right - 10.
        /// </summary>
        static Point Middle(Rectangle r) { return new Point(r.Left + 8, r.Top + r.Height / 2); }

        /// <summary>Where the page's header is drawn (TabPageControl.HeaderBounds).</summary>
        static Rectangle Header(Tabs tabs, int index)
        {
            // HeaderBounds is non-public and read by reflection, so renaming it breaks these tests
            // at run time, not at compile time.
            return (Rectangle)typeof(TabPageControl).GetProperty("HeaderBounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tabs.TabPages[index], null);
        }

        [Fact]
        public void ClicksAndKeysSwitchPages()
        {
            using (var form = new Form())
            {
                var tabs = Shown(form, "One", "Two", "Three");
                int changes = 0;
                tabs.SelectedIndexChanged += (s, e) => changes++;
                Assert.Equal(0, tabs.SelectedIndex);
                Assert.True(tabs.TabPages[0].Visible);
                tabs.Click(Middle(Header(tabs, 2)));
                Assert.Equal(2, tabs.SelectedIndex);
                Assert.True(tabs.TabPages[2].Visible);
                Assert.False(tabs.TabPages[0].Visible);
                // Ctrl+Tab from the last page wraps to the first, and Ctrl+Shift+Tab from the
                // first wraps back to the last.
                Assert.True(tabs.Key(Keys.Control | Keys.Tab));
                Assert.Equal(0, tabs.SelectedIndex);
                tabs.Key(Keys.Control | Keys.Shift | Keys.Tab);
                Assert.Equal(2, tabs.SelectedIndex);
                // Three changes: the click and the two keys. The initial selection is not counted
                // because the handler is attached after Shown.
                Assert.Equal(3, changes);
                Assert.Equal(tabs.DisplayRectangleOfPages, tabs.TabPages[2].Bounds);
            }
        }

        [Fact]
        public void CloseBoxClosesAsTheOptionsSay()
        {
            using (var form = new Form())
            {
                var tabs = Shown(form, "Keep", "Close", "Last");
                // Setting CloseTab to false for "Keep" vetoes its close, so the later click on
                // header 0 must leave two pages.
                tabs.TabClosing += (s, page, options) => options.CloseTab = page.Title != "Keep";
                tabs.Click(Middle(Header(tabs, 1)));
                Rectangle close = Header(tabs, 1);
                tabs.Click(new Point(close.Right - 10, close.Top + close.Height / 2));
                Assert.Equal(2, tabs.TabPages.Count);
                Assert.Equal("Last", tabs.TabPages[1].Title);
                // After the selected page is removed, the page that takes its index becomes
                // selected and is shown.
                Assert.Equal("Last", tabs.SelectedTab.Title);
                Assert.True(tabs.SelectedTab.Visible);
                close = Header(tabs, 0);
                tabs.Click(new Point(close.Right - 10, close.Top + close.Height / 2));
                Assert.Equal(2, tabs.TabPages.Count);
            }
        }

        [Fact]
        public void HiddenHeadersScrollIn()
        {
            using (var form = new Form())
            {
                var tabs = Shown(form, "A long first title", "A long second title", "A long third title", "A long fourth title");
                // Four long titles are wider than the 300-pixel strip, so the fourth header starts
                // out of view on the right.
                Assert.True(tabs.TabPageIsHiddenRight(3));
                tabs.ScrollTabPageRight(3);
                Assert.Equal(3, tabs.SelectedIndex);
                Assert.False(tabs.TabPageIsHiddenRight(3));
                // Bringing the fourth header in pushes the first one out on the left.
                Assert.True(tabs.TabPageIsHiddenLeft(0));
                tabs.ScrollTabPageLeft(0);
                Assert.False(tabs.TabPageIsHiddenLeft(0));
            }
        }
    }
}

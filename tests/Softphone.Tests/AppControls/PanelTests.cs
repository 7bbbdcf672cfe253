// The status bar (StatusBarEx with StatusPanels): it lays out and draws its panels
// (spring, contents, icon), finds the panel under a click, and its size grip resizes the form.
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    /// <summary>
    /// Covers the status bar's layout, drawing and size grip, and the collapsible bar's sections,
    /// dragging, panel collection and stand-alone panel height.
    /// </summary>
    public class PanelTests
    {
        /// <summary>
        /// Exposes a full left-button drag in the bar's own coordinates: press at one point, move
        /// with the button held, release at the other.
        /// </summary>
        class Bar : StatusBarEx
        {
            public void Drag(Point from, Point to)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            }
        }

        [Fact]
        public void StatusBarLaysOutDrawsAndResizes()
        {
            // A sizable border lets the grip resize the form; the client starts at 300 by 120 at
            // the screen origin.
            using (var form = new Form { FormBorderStyle = FormBorderStyle.Sizable, ClientSize = new Size(300, 120), StartPosition = FormStartPosition.Manual, Location = Point.Empty })
            {
                var bar = new Bar();
                var icon = new Bitmap(16, 16);
                // A solid red 16 by 16 icon, so a sampled pixel can prove the icon was drawn
                // inside its panel.
                using (var g = Graphics.FromImage(icon)) g.Clear(Color.Red);
                var spring = new StatusPanel();
                spring.SetText("Ready");
                spring.SetAutoSizeMode(StatusBarPanelAutoSize.Spring);
                var image = new StatusPanel();
                image.SetImage(icon);
                image.SetWidth(24);
                var contents = new StatusPanel();
                contents.SetText("Line 1, Col 1");
                contents.SetAutoSizeMode(StatusBarPanelAutoSize.Contents);
                // The bar is on the form before its panels are added and before the form is shown,
                // which creates the handle and lays the panels out.
                form.Controls.Add(bar);
                bar.Panels.Add(spring);
                bar.Panels.Add(image);
                bar.Panels.Add(contents);
                form.Show();
                using (var b = new Bitmap(bar.Width, bar.Height))
                {
                    // The panel bounds are in the bar's coordinates, which match the bitmap's, so
                    // the centre of the image panel must come out red.
                    bar.DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
                    Rectangle i = image.GetBounds();
                    Assert.Equal(Color.Red.ToArgb(), b.GetPixel(i.Left + i.Width / 2, i.Top + i.Height / 2).ToArgb());
                }
                Rectangle s = spring.GetBounds(), c = contents.GetBounds();
                Assert.True(s.Width > c.Width, "the spring panel takes the room left");
                // The contents panel may be up to 4 pixels narrower than the measured text width.
                Assert.True(c.Width >= TextRenderer.MeasureText("Line 1, Col 1", bar.Font).Width - 4, "the contents panel fits its text");
                // Panels sit left to right in the order they were added, without overlapping.
                Assert.True(s.Right <= image.GetBounds().Left && image.GetBounds().Right <= c.Left, "left to right");

                Size before = form.Size;
                // A point 4 pixels in from the bar's bottom-right corner, where the size grip
                // lies.
                Point grip = new Point(bar.Width - 4, bar.Height - 4);
                bar.Drag(grip, new Point(grip.X + 30, grip.Y + 20));
                // The form's width grows by exactly the 30-pixel horizontal drag; the height is
                // only required to grow.
                Assert.Equal(before.Width + 30, form.Width);
                Assert.True(form.Height > before.Height, "the grip made the form taller");
            }
        }
    
        /// <summary>
        /// Exposes a click and a drag through the bar's protected mouse handlers.
        /// </summary>
        class Sections : CollapsibleBar
        {
            public void Click(Point p)
            {
                // The move without buttons comes first, so the bar sees the pointer over the point
                // before the press.
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                // The pump lets the layout that follows the click run before the test reads
                // positions.
                Application.DoEvents();
            }

            public void Drag(Point from, Point to)
            {
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, from.X, from.Y, 0));
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            }
        }

        [Fact]
        public void SectionsCollapseAndExpandByClick()
        {
            using (var form = new Form { ClientSize = new Size(300, 400) })
            {
                var bar = new Sections { Size = new Size(240, 380) };
                bar.SetAnimationSpeed(0);
                var first = new CollapsiblePanel { Caption = "First", Height = 80 };
                var second = new CollapsiblePanel { Caption = "Second", Height = 80 };
                bar.PanelsValue().Add(first);
                bar.PanelsValue().Add(second);
                form.Controls.Add(bar);
                form.Show();
                Application.DoEvents();
                int secondTop = second.Top;
                // The point lies 20 pixels in and 8 pixels above the first panel's top, where its
                // caption is clicked.
                Point title = new Point(first.Left + 20, first.Top - 8);
                bar.Click(title);
                Assert.Equal(DockState.Collapsed, first.DockState);
                Assert.True(second.Top < secondTop, "the section below moves up: " + second.Top + " " + secondTop);
                int collapsedTop = second.Top;
                // The caption point is taken again from the panel's position after collapsing.
                bar.Click(new Point(first.Left + 20, first.Top - 8));
                Assert.Equal(DockState.Expanded, first.DockState);
                Assert.True(second.Top > collapsedTop, "the section below moves down again");
            }
        }

        [Fact]
        public void SplitterDoesNotDragWhenDragIsNotAllowed()
        {
            using (var form = new Form { ClientSize = new Size(300, 400) })
            {
                var bar = new Sections { Size = new Size(240, 380) };
                var first = new CollapsiblePanel { Caption = "First", Height = 80 };
                var second = new CollapsiblePanel { Caption = "Second", Height = 80 };
                bar.PanelsValue().Add(first);
                bar.PanelsValue().Add(second);
                form.Controls.Add(bar);
                form.Show();
                Application.DoEvents();
                // Dragging is switched off after the bar is shown and laid out.
                bar.SetAllowDrag(false);
                // Drags from the first panel's bottom edge 20 pixels down.
                bar.Drag(new Point(first.Left + 20, first.Bottom), new Point(first.Left + 20, first.Bottom + 20));
                // The first panel keeps its 80-pixel height.
                Assert.Equal(80, first.Height);
            }
        }

        [Fact]
        public void SetPanelsTakesTheNewCollectionsPanelsAndKeepsTheSameOne()
        {
            // The bar is never shown, so parenting here happens without a handle.
            using (var bar = new Sections { Size = new Size(240, 380) })
            {
                var old = new CollapsiblePanel { Caption = "Old" };
                bar.PanelsValue().Add(old);
                var panels = new PanelCollection();
                var first = new CollapsiblePanel { Caption = "First" };
                panels.Add(first);
                // The old panel loses its parent and the new collection's panel is put into the
                // bar.
                bar.SetPanels(panels);
                var second = new CollapsiblePanel { Caption = "Second" };
                // A panel added after SetPanels still lands in the bar, so the bar follows the
                // collection passed in.
                panels.Add(second);
                Assert.Null(old.Parent);
                Assert.Same(bar, first.Parent);
                Assert.Same(bar, second.Parent);
                // Setting the same collection again adds no duplicates and keeps each panel's
                // parent.
                bar.SetPanels(panels);
                Assert.Equal(2, panels.Count);
                Assert.Same(bar, second.Parent);
            }
        }

        [Fact]
        public void PanelWithoutABarTakesAHeightWhileCollapsed()
        {
            // The panel has no bar as its parent.
            using (var panel = new CollapsiblePanel { Caption = "Alone", Height = 80 })
            {
                panel.DockState = DockState.Collapsed;
                panel.Height = 120;                 // kept for the next expand
                // While collapsed the panel reads as 0 high, even right after being given 120.
                Assert.Equal(0, panel.Height);
                panel.DockState = DockState.Expanded;
                // Expanding restores the 120 set while collapsed, not the original 80.
                Assert.Equal(120, panel.Height);
            }
        }
    }
}

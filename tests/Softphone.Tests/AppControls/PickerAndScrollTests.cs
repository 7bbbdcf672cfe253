// ColorPicker, ScrollingImageBox and scroll bars, sliders, the pager: each
// control's job through its own mouse, keyboard and message handlers.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    /// <summary>
    /// Drives each control through its protected handlers or private methods by reflection and
    /// checks the values and events it reports.
    /// </summary>
    public class PickerAndScrollTests
    {
        /// <summary>
        /// Includes non-public members, to reach protected handlers and private methods.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Calls a mouse handler of Control by name with a one-click event at (x, y); invoking the
        /// base virtual method runs the control's override.
        /// </summary>
        static void Mouse(Control c, string handler, MouseButtons button, int x, int y)
        {
            typeof(Control).GetMethod(handler, Any).Invoke(c, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        [Fact]
        public void ColorPickerTakesATypedColourAndRefusesAnUnknownName()
        {
            using (var picker = new ColorPicker())
            {
                int changes = 0;
                picker.ColorChanged += (s, e) => changes++;
                // The picker has exactly one TextBox child, its edit box.
                TextBox edit = picker.Controls.OfType<TextBox>().Single();
                edit.Text = "Red";
                Pixels.Raise(edit, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal(Color.Red, picker.Color);
                // Exactly one change for the accepted name.
                Assert.Equal(1, changes);
                edit.Text = "no such colour";
                Pixels.Raise(edit, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal(Color.Red, picker.Color);
                // An unknown name leaves the colour as it was and puts the last good name back in
                // the edit box.
                Assert.Equal("Red", edit.Text);
            }
        }

        [Fact]
        public void ColorPickerPaletteClickPicksTheSwatch()
        {
            using (var picker = new ColorPicker())
            {
                Control palette = picker.arlForTest();
                // Third row, first swatch (the palette is 8 swatches of 18 pixels a row, 2 in).
                Mouse(palette, "OnMouseUp", MouseButtons.Left, 2 + 9, 2 + 2 * 18 + 9);
                // The click at (11, 47) lands in the middle of the first swatch of the third row,
                // which holds red.
                Assert.Equal(Color.Red, picker.Color);
                // The painted picker shows the chosen colour at (10, 10).
                Assert.Equal(Color.Red.ToArgb(), Pixels.Paint(picker).GetPixel(10, 10).ToArgb());
            }
        }

        [Fact]
        public void ArrowScrollBarStepsByArrowPageAndThumbDrag()
        {
            using (var bar = new ArrowScrollBar { Size = new Size(200, 17) })
            {
                bar.SetSmallChange(5);
                bar.SetLargeChange(20);
                // The handle must exist before Press, which posts a message to it.
                bar.CreateControl();
                // An arrow press and a page press each run the repeat loop until the release.
                Press(bar, 200 - 5);
                // A press at x 195, inside the right arrow, moves one small step: 0 to 5.
                Assert.Equal(5, bar.GetValue());
                Press(bar, 150);
                // A press at x 150, between the thumb and the right arrow, moves one page: 5 + 20
                // = 25.
                Assert.Equal(25, bar.GetValue());
                // The private GetTrackRectangle gives the thumb's bounds in the bar's coordinates.
                Rectangle thumb = (Rectangle)bar.GetType().GetMethod("GetTrackRectangle", Any).Invoke(bar, null);
                Mouse(bar, "OnMouseDown", MouseButtons.Left, thumb.X + 2, 5);
                Mouse(bar, "OnMouseMove", MouseButtons.Left, thumb.X + 62, 5);
                Mouse(bar, "OnMouseUp", MouseButtons.Left, thumb.X + 62, 5);
                // Dragging the thumb 60 pixels right must move the value past 45; only a lower
                // bound is checked.
                Assert.True(bar.GetValue() > 45, "value after the drag: " + bar.GetValue());
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ThumbDragOutsideRealtimeIsReportedWholeOnRelease(bool skinned)
        {
            int reported = 0;
            // The skinned bar is vertical (17 by 200) and the arrow bar horizontal (200 by 17), so
            // each is dragged along its own axis.
            ScrollBarBase bar = skinned ? (ScrollBarBase)new SkinnedScrollBar { Size = new Size(17, 200) } : new ArrowScrollBar { Size = new Size(200, 17) };
            // Each bar's drag event carries a step count, and the reports are added up.
            if (skinned) ((SkinnedScrollBar)bar).ThumbDragged += (s, d) => reported += d;
            else ((ArrowScrollBar)bar).TrackMoved += (s, d) => reported += d;
            using (bar)
            {
                bar.CreateControl();
                Rectangle thumb = (Rectangle)bar.GetType().GetMethod("GetTrackRectangle", Any).Invoke(bar, null);
                // Starts 2 pixels inside the thumb and moves 60 pixels along the bar.
                Point from = new Point(thumb.X + 2, thumb.Y + 2), to = skinned ? new Point(from.X, from.Y + 60) : new Point(from.X + 60, from.Y);
                Mouse(bar, "OnMouseDown", MouseButtons.Left, from.X, from.Y);
                Mouse(bar, "OnMouseMove", MouseButtons.Left, to.X, to.Y);
                Mouse(bar, "OnMouseUp", MouseButtons.Left, to.X, to.Y);
                Assert.True(bar.GetValue() > 10, "value after the drag: " + bar.GetValue());
                // The reported steps add up to the final value, so the whole drag is reported by
                // the time of the release.
                Assert.Equal(bar.GetValue(), reported);
            }
        }

        [Fact]
        public void VerticalSliderClickedAtTheTopTakesItsMaximum()
        {
            using (var slider = new SkinnedVerticalSlider { Size = new Size(16, 160), Minimum = 10, Maximum = 110 })
            {
                Pixels.Paint(slider);
                // A press 1 pixel from the top gives the maximum, 110.
                Mouse(slider, "OnMouseDown", MouseButtons.Left, 8, 1);
                Mouse(slider, "OnMouseUp", MouseButtons.Left, 8, 1);
                Assert.Equal(110, slider.Value);
            }
        }

        // A press and its release: the press runs the bar's repeat loop, which reads messages
        // until the button is up; the release is already queued for it (posted the way WinForms
        // under Mono posts its own messages).
        static void Press(ScrollBarBase bar, int x)
        {
            // Reaches the internal XplatUI and Msg types of the WinForms assembly by name.
            Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            // Picks the four-parameter PostMessage overload whose second parameter is a Msg.
            MethodInfo post = xplat.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4 && m.GetParameters()[1].ParameterType == msg);
            // Queues a left-button-up message; the lParam packs y = 5 in the high word and x in
            // the low word, the same point as the press.
            post.Invoke(null, new object[] { bar.Handle, Enum.ToObject(msg, 0x202), IntPtr.Zero, (IntPtr)((5 << 16) | x) });
            // The press then runs the repeat loop, which finds the queued release and returns.
            Mouse(bar, "OnMouseDown", MouseButtons.Left, x, 5);
        }

        [Fact]
        public void SkinnedScrollBarWheelDownScrollsDown()
        {
            using (var bar = new SkinnedScrollBar { Size = new Size(17, 200) })
            {
                bar.CreateControl();
                bar.SetValue(50);
                // A mouse-wheel message whose wParam high word is -120, one notch toward the user.
                var m = Message.Create(bar.Handle, 0x020A, (IntPtr)(-120 << 16), IntPtr.Zero);
                // The private ProcessMessage is called directly, not through the window's message
                // loop.
                bar.GetType().GetMethod("ProcessMessage", Any).Invoke(bar, new object[] { m });
                Assert.True(bar.GetValue() > 50);
            }
        }

        [Fact]
        public void SkinnedScrollBarWheelDownReportsADownStep()
        {
            using (var bar = new SkinnedScrollBar { Size = new Size(17, 200) })
            {
                string reported = "";
                bar.UpButtonClicked += (s, e) => reported += "up ";
                bar.DownButtonClicked += (s, e) => reported += "down ";
                bar.CreateControl();
                bar.SetValue(50);
                var m = Message.Create(bar.Handle, 0x020A, (IntPtr)(-120 << 16), IntPtr.Zero);
                bar.GetType().GetMethod("ProcessMessage", Any).Invoke(bar, new object[] { m });
                // One notch raises exactly one down step and no up step.
                Assert.Equal("down ", reported);
            }
        }

        [Fact]
        public void SliderJumpsToAClickAndReportsTheValue()
        {
            using (var slider = new SkinnedSlider { Size = new Size(200, 16) })
            {
                int reported = -1;
                slider.ValueChanged += (s, e) => reported = slider.Value;
                Pixels.Paint(slider);
                // The click is in the middle of the 200-pixel width, so the value must land near
                // the middle of the range.
                Mouse(slider, "OnMouseDown", MouseButtons.Left, 100, 8);
                Mouse(slider, "OnMouseUp", MouseButtons.Left, 100, 8);
                Assert.InRange(slider.Value, 45, 55);
                // ValueChanged fired with the final value.
                Assert.Equal(slider.Value, reported);
            }
        }

        [Fact]
        public void VerticalSliderKeepsItsValueInRange()
        {
            using (var slider = new SkinnedVerticalSlider { Size = new Size(16, 160) })
            {
                slider.SetValue(500);
                // Setting 500 is clamped to 100.
                Assert.Equal(100, slider.Value);
                Pixels.Paint(slider);
                Mouse(slider, "OnMouseDown", MouseButtons.Left, 8, 158);
                Mouse(slider, "OnMouseUp", MouseButtons.Left, 8, 158);
                // A press 2 pixels above the bottom gives the minimum, 0.
                Assert.Equal(0, slider.Value);
            }
        }

        [Fact]
        public void PagerPagesByItsButtons()
        {
            using (var pager = new PagerControl { Size = new Size(260, 27) })
            {
                pager.SetPageCount(5);
                int changes = 0;
                pager.AddPageChanged((s, e) => changes++);
                Pixels.Paint(pager);
                // x = 260 - 24 - 4 - 12 = 220, and y 13 is the vertical middle of the 27-pixel
                // height.
                Mouse(pager, "OnMouseDown", MouseButtons.Left, 260 - 24 - 4 - 12, 13); // next
                // From page 1, "next" gives page 2.
                Assert.Equal(2, pager.GetCurrentPage());
                // x = 248, 12 pixels in from the right edge.
                Mouse(pager, "OnMouseDown", MouseButtons.Left, 260 - 12, 13); // last
                Assert.Equal(5, pager.GetCurrentPage());
                Mouse(pager, "OnMouseDown", MouseButtons.Left, 260 - 12, 13); // last again: nothing
                // Only the two clicks that changed the page raised the event.
                Assert.Equal(2, changes);
                Pixels.Paint(pager);
                // The text is checked after a fresh paint.
                Assert.Equal("Page 5 of 5", pager.Text);
            }
        }

        [Fact]
        public void ScrollingImageBoxShowsBarsAndScrollsByTheWheel()
        {
            using (var box = new ScrollingImageBox { Size = new Size(200, 150) })
            using (var picture = new Bitmap(600, 500))
            {
                box.CreateControl();
                var m = Message.Create(box.Handle, 0x020A, (IntPtr)(-120 << 16), IntPtr.Zero);
                // Sending a wheel message before an image is set must not fail.
                box.GetType().GetMethod("WndProc", Any).Invoke(box, new object[] { m });   // no image yet: nothing to draw
                box.SetImage(picture);
                // A 600 by 500 picture is larger than the 200 by 150 box both ways, so both bars
                // show.
                Assert.True(box.GetVerticalScrollBar().Visible && box.GetHorizontalScrollBar().Visible);
                box.GetType().GetMethod("WndProc", Any).Invoke(box, new object[] { m });
                // One wheel notch moves the vertical bar to 8.
                Assert.Equal(8, box.GetVerticalScrollBar().GetValue());
            }
        }
    }

    /// <summary>
    /// Test-only access to a private part of ColorPicker.
    /// </summary>
    static class PickerAccess
    {
        /// <summary>The palette control inside the picker's drop-down.</summary>
        public static Control arlForTest(this ColorPicker picker)
        {
            // Reads the private instance field "palette" by reflection; if no such field exists,
            // GetField returns null and the GetValue call throws.
            return (Control)typeof(ColorPicker).GetField("palette", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(picker);
        }
    }
}

// Labels, buttons, painters and the clock: each builds, paints and reports changes.
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    public class LabelFamilyTests
    {
        [Theory]
        [InlineData(typeof(BorderedLabel))]
        [InlineData(typeof(StyledLabel))]
        [InlineData(typeof(AlignedGroupBox))]
        [InlineData(typeof(Separator))]
        [InlineData(typeof(GradientProgressBar))]
        [InlineData(typeof(CircleRadioButton))]
        [InlineData(typeof(ColorRichTextBox))]
        [InlineData(typeof(SkinnedButton))]
        [InlineData(typeof(AnalogClock))]
        public void EachControlPaints(Type type)
        {
            // Each type needs a public parameterless constructor, or Activator throws.
            using (var c = (Control)Activator.CreateInstance(type))
            {
                c.Size = new Size(160, 120);
                c.Text = "Text";
                // The handle exists before painting. The check only asks that painting returns a
                // bitmap without throwing.
                c.CreateControl();
                using (Bitmap img = Pixels.Paint(c)) Assert.NotNull(img);
            }
        }

        [Fact]
        public void ProgressBarClampsAndReportsValue()
        {
            using (var bar = new GradientProgressBar { Size = new Size(200, 20) })
            {
                int reported = -1;
                bar.ValueChanged += (s, v) => reported = v;
                bar.Maximum = 100;
                bar.Value = 40;
                Assert.Equal(40, reported);
                bar.Value = 400; // outside: ignored
                Assert.Equal(40, bar.Value);
                // Paints once in every BarStyle.
                foreach (BarStyle style in Enum.GetValues(typeof(BarStyle)))
                {
                    bar.BarStyle = style;
                    using (Bitmap img = Pixels.Paint(bar)) Assert.NotNull(img);
                }
            }
        }

        [Fact]
        public void GroupBoxFrameLeavesRoomForTheTitle()
        {
            using (var box = new AlignedGroupBox { Size = new Size(200, 100), Text = "Title" })
            using (Bitmap img = Pixels.Paint(box))
            {
                // The frame's top line is broken where the title is drawn.
                int frameRow = -1;
                // Walks down column 150 to the first row whose color differs from the pixel at row
                // 50. A result above 0 means row 0 is not part of the frame.
                for (int y = 0; y < 30 && frameRow < 0; y++)
                    if (img.GetPixel(150, y).ToArgb() != img.GetPixel(150, 50).ToArgb()) frameRow = y;
                Assert.True(frameRow > 0);
            }
        }

        [Fact]
        public void ClockDrawsItsHands()
        {
            using (var clock = new AnalogClock { Size = new Size(120, 120), BackColor = Color.White })
            {
                clock.CurrentTime = new DateTime(2024, 1, 1, 3, 0, 30);
                using (Bitmap img = Pixels.Paint(clock))
                    Assert.True(Pixels.Count(img, c => c.R < 100 && c.G < 100 && c.B < 100) > 20);
            }
        }

        [Fact]
        public void DraggingTheHourHandKeepsTheAfternoon()
        {
            using (var clock = new AnalogClock { Size = new Size(120, 120), ShowSecondTicks = true })
            {
                clock.CurrentTime = new DateTime(2024, 1, 1, 15, 0, 0);
                Pixels.Paint(clock).Dispose();
                // The face is 120 x 120 with its centre at (60,60). 15 pixels right of centre is
                // the hour hand at three, and 40 pixels below centre is six. Dragging 15:00 to six
                // must give 18, not 6.
                Pixels.Raise(clock, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60 + 15, 60, 0));   // on the hour hand at three
                Pixels.Raise(clock, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 60, 60 + 40, 0));   // dragged to six
                Pixels.Raise(clock, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 60, 60 + 40, 0));
                Assert.Equal(18, clock.CurrentTime.Hour);
            }
        }

        [Fact]
        public void ThinBitmapBarPaintsAndStriperFillsItsShareOfTheRange()
        {
            using (var thin = new GradientProgressBar { Size = new Size(100, 5), BarStyle = BarStyle.Bitmap, Use3DBorderEnabled = true })
            {
                // Paints on a background thread with a 5 second limit, so a paint that never
                // returns fails the test instead of hanging the run. IsBackground lets the process
                // exit even if the thread is still running.
                var paint = new System.Threading.Thread(() => Pixels.Paint(thin).Dispose()) { IsBackground = true };
                paint.Start();
                Assert.True(paint.Join(5000), "painting a 5-pixel bitmap bar does not end");
            }
            using (var bar = new GradientProgressBar { Size = new Size(200, 20), BarStyle = BarStyle.WaitingStriper, BackColor = Color.White, Maximum = 150, Minimum = 50, Value = 100 })
            using (Bitmap img = Pixels.Paint(bar))
            {
                int filled = 0;
                for (int x = 0; x < img.Width; x++) if (img.GetPixel(x, 4).ToArgb() != Color.White.ToArgb()) filled++;
                // 100 is half of the 50 to 150 range, so about 100 of the 200 pixels in row 4 are
                // coloured. 90 to 110 allows for borders and edges.
                Assert.InRange(filled, 90, 110);
            }
        }
    }
}

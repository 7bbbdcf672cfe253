// Issue 13: labels, buttons, painters and the clock: each builds, paints and reports changes.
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
            using (var c = (Control)Activator.CreateInstance(type))
            {
                c.Size = new Size(160, 120);
                c.Text = "Text";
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
    }
}

// The bases the families share: ImageStrip, ImageButton, the bands.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Bands;
using App.Controls;
using Xunit;

namespace AppControls.Tests
{
    public class BaseControlTests
    {
        static Bitmap Strip(int frames)
        {
            // Frames are 10 pixels wide side by side, and frame i is filled with red i * 40: frame
            // 2 is 80, frame 3 is 120.
            var b = new Bitmap(10 * frames, 10);
            using (var g = Graphics.FromImage(b))
                for (int i = 0; i < frames; i++)
                    using (var br = new SolidBrush(Color.FromArgb(i * 40, 0, 0))) g.FillRectangle(br, i * 10, 0, 10, 10);
            return b;
        }

        [Fact]
        public void ImageStripCutsFramesAndDrawsThem()
        {
            var strip = new ImageStrip(Strip(4), new Size(10, 10));
            Assert.Equal(4, strip.Count);
            Assert.Equal(4, strip.GetFrameCount());
            Assert.Equal(new Size(10, 10), strip.FrameSize);
            using (Bitmap f = strip.GetFrame(2)) Assert.Equal(80, f.GetPixel(5, 5).R);
            // An index past the last frame gives null.
            Assert.Null(strip.GetFrame(4));
            using (var target = new Bitmap(20, 20))
            using (var g = Graphics.FromImage(target))
            {
                strip.DrawFrameInRect(g, new Rectangle(0, 0, 20, 20), 3);
                // Frame 3 is drawn scaled to 20x20, and its middle still shows its red of 120.
                Assert.Equal(120, target.GetPixel(10, 10).R);
            }
            Assert.Throws<ArgumentException>(() => strip.ImageSize = new Size(7, 10));
        }

        [Fact]
        public void ImageStripFromSeparateImages()
        {
            var strip = new ImageStrip();
            strip.Images.Add(new Bitmap(12, 8));
            strip.Images.Add(new Bitmap(12, 8));
            Assert.Equal(2, strip.Count);
            // The frame size is taken from the added images.
            Assert.Equal(new Size(12, 8), strip.ImageSize);
            Assert.NotNull(strip.GetFrame(1));
        }

        [Fact]
        public void ImageButtonPaintsItsStates()
        {
            using (var b = new ImageButton("OK") { Size = new Size(60, 24), HoverBackColor = Color.Red, PressedBackColor = Color.Blue })
            {
                b.CreateControl();
                using (Bitmap normal = Pixels.Paint(b)) Assert.Equal(0, Pixels.Count(normal, c => c.ToArgb() == Color.Red.ToArgb()));
                Pixels.Raise(b, "OnMouseEnter", EventArgs.Empty);
                // More than 500 of the 60 x 24 = 1440 pixels must show the hover colour.
                using (Bitmap hot = Pixels.Paint(b)) Assert.True(Pixels.Count(hot, c => c.ToArgb() == Color.Red.ToArgb()) > 500);
                Pixels.Raise(b, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                using (Bitmap pressed = Pixels.Paint(b)) Assert.True(Pixels.Count(pressed, c => c.ToArgb() == Color.Blue.ToArgb()) > 500);
                Pixels.Raise(b, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Pixels.Raise(b, "OnMouseLeave", EventArgs.Empty);
                // After the mouse goes up and leaves, no pressed colour remains.
                using (Bitmap again = Pixels.Paint(b)) Assert.Equal(0, Pixels.Count(again, c => c.ToArgb() == Color.Blue.ToArgb()));
            }
        }

        [Fact]
        public void BandsHoldItemsAndReportClicks()
        {
            using (var bar = new BandControl { Size = new Size(200, 200) })
            {
                var band = bar.AddBand(new ParentBand("One"));
                bar.AddBand(new ParentBand("Two"));
                var first = new ImageItem("first", -1);
                var second = new ImageItem("second", -1);
                Assert.Equal(0, band.Items.Add(first));
                // Adding an item already held gives -1 and adds nothing.
                Assert.Equal(-1, band.Items.Add(first));
                band.Items.Add(second);
                ImageItem clicked = null;
                bar.ItemClicked += (s, i) => clicked = i;
                // Captions are 22 high; items 24 high below the active band's caption.
                bar.ProcessMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 50, 22 + 24 + 5, 0));
                // y = 51 lies in the second item's row, from 46 to 70.
                Assert.Same(second, clicked);
                Assert.Same(second, bar.SelectedItem);
                // y = 190 lies in the bottom 22 pixels, where the second band's caption is.
                // Clicking it makes band 1 active.
                bar.ProcessMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 50, 190, 0));
                Assert.Equal(1, bar.ActiveBand);
                using (Bitmap img = Pixels.Paint(bar)) Assert.NotNull(img);
            }
        }

        [Fact]
        public void AnInsertedItemIsHostedAndPaintsWhenSelected()
        {
            using (var bar = new BandControl { Size = new Size(200, 200) })
            {
                var band = bar.AddBand(new ParentBand("One"));
                band.Items.Add(new ImageItem("added", -1));
                var inserted = new ImageItem("inserted", -1) { Image = new Bitmap(16, 16) };
                band.Items.Insert(0, inserted);
                // y = 27 is the first item row, which after Insert(0) holds the inserted item.
                bar.ProcessMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 50, 22 + 5, 0));
                Assert.Same(inserted, bar.SelectedItem);
                PictureBox picture = bar.Controls.OfType<PictureBox>().Single();   // the selected item's
                using (Bitmap img = Pixels.Paint(picture)) Assert.NotNull(img);
                bar.Controls.Remove(picture);   // the items share it: it outlives this bar
            }
        }
    }
}

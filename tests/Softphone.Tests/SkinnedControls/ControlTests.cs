using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using SkinnedControls;
using Xunit;

namespace Softphone.Tests.SkinnedControls
{
	/// <summary>
	/// The SkinnedControls controls and helpers that are not skinned: the blinking label, the GIF frame
	/// animator and the centred-text panel.
	/// </summary>
	public class ControlTests
	{
		/// <summary>
		/// A 4x4 GIF of two frames: red for 10 ms, then blue for 5 s.
		/// </summary>
		private const string RedThenBlueGif = "R0lGODlhBAAEAIEAAP8AAAAA/////wAAACH/C05FVFNDQVBFMi4wAwEAAAAh+QQAAQAAACwAAAAABAAEAAACCgQIECBAgAABAgUAIfkEAPQBAAAsAAAAAAQABAAAAgpMmDBhwoQJEyYFADs=";

		/// <summary>
		/// Polls every 20 ms and checks the condition before the deadline, so a condition already
		/// true returns at once. The wait rounds up to a multiple of 20 ms: a 2000 ms limit allows
		/// 100 sleeps.
		/// </summary>
		private static bool WaitFor(Func<bool> condition, int milliseconds)
		{
			for (int waited = 0; !condition(); waited += 20)
			{
				if (waited >= milliseconds)
					return false;
				Thread.Sleep(20);
			}
			return true;
		}

		[Fact]
		public void BlinkingLabelAlternatesItsColoursUntilStopped()
		{
			using (BlinkingSkinLabel label = new BlinkingSkinLabel())
			{
				label.BlinkColor = Color.Red;
				label.BlinkAltColor = Color.Black;
				label.IdleColor = Color.Gray;
				int changes = 0;
				label.BlinkStateChanged += delegate { changes++; };

				label.Blinking = true;
				// Blinking starts on BlinkColor at once, without waiting for the first tick.
				Assert.Equal(Color.Red, label.ForeColor);
				Assert.True(WaitFor(() => label.ForeColor == Color.Black, 2000), "the label did not blink");
				Assert.True(WaitFor(() => label.ForeColor == Color.Red, 2000), "the label did not blink back");

				label.Blinking = false;
				Assert.Equal(Color.Gray, label.ForeColor);
				Assert.Equal(2, changes);
				// Waits long enough for any pending blink tick to fire, so the idle colour must
				// hold after stopping.
				Thread.Sleep(600);
				Assert.Equal(Color.Gray, label.ForeColor);
			}
		}

		[Fact]
		public void AnimatedGifStepsToItsNextFrame()
		{
			using (Bitmap image = new Bitmap(new MemoryStream(Convert.FromBase64String(RedThenBlueGif))))
			{
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), image.GetPixel(0, 0).ToArgb());
				ManualResetEvent changed = new ManualResetEvent(false);
				EventHandler handler = delegate { changed.Set(); };
				FrameAnimator.StartAnimating(image, handler);
				try
				{
					// The red frame lasts only 10 ms, so 2 s leaves ample time for the first
					// change.
					Assert.True(changed.WaitOne(2000), "no frame change");
					// GetPixel reads the frame the bitmap has selected, which stays red until
					// SyncImageFrame moves it on.
					FrameAnimator.SyncImageFrame(image);
					Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), image.GetPixel(0, 0).ToArgb());
				}
				finally
				{
					// Removed in finally so the animator does not keep stepping a bitmap that is
					// about to be disposed.
					FrameAnimator.RemoveAnimation(image, handler);
				}
			}
		}

		[Fact]
		public void PanelDrawsItsTextInTheMiddle()
		{
			using (CenteredTextPanel panel = new CenteredTextPanel())
			using (Bitmap bitmap = new Bitmap(200, 60))
			{
				panel.Size = new Size(200, 60);
				panel.BackColor = Color.White;
				panel.ForeColor = Color.Black;
				panel.Font = new Font(FontFamily.GenericSansSerif, 14f);
				panel.Text = "Calling";
				panel.DrawToBitmap(bitmap, new Rectangle(0, 0, 200, 60));

				// This is the bounding box of dark pixels. If none are found, right stays -1 and
				// the next assert fails.
				int left = int.MaxValue, right = -1, top = int.MaxValue, bottom = -1;
				for (int y = 0; y < bitmap.Height; y++)
					for (int x = 0; x < bitmap.Width; x++)
						if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
						{
							left = Math.Min(left, x);
							right = Math.Max(right, x);
							top = Math.Min(top, y);
							bottom = Math.Max(bottom, y);
						}
				Assert.True(right > left, "no text drawn");
				// The box centre must lie within 6 px of the panel centre (100, 30). The slack
				// absorbs glyph bearings and font differences.
				Assert.InRange((left + right) / 2, 100 - 6, 100 + 6);
				Assert.InRange((top + bottom) / 2, 30 - 6, 30 + 6);
			}
		}

		[Fact]
		public void AlphaMaskGivesEachPixelTheAlphaOfItsMaskPixel()
		{
			using (Bitmap picture = new Bitmap(2, 1))
			using (Bitmap mask = new Bitmap(2, 1))
			{
				picture.SetPixel(0, 0, Color.Red);
				picture.SetPixel(1, 0, Color.Red);
				mask.SetPixel(0, 0, Color.White);
				mask.SetPixel(1, 0, Color.Black);
				using (Bitmap masked = BitmapTools.ApplyAlphaMask(picture, mask))
				{
					// A white mask pixel gives full alpha and a black one gives zero.
					Assert.Equal(255, masked.GetPixel(0, 0).A);
					Assert.Equal(0, masked.GetPixel(1, 0).A);
				}
			}
		}

		private class KeyButton : SkinnedButton
		{
			public Bitmap Picture { get { return this.CurrentImage; } }

			public void Press(System.Windows.Forms.Keys key)
			{
				// Down then up, as a real key press.
				this.OnKeyDown(new System.Windows.Forms.KeyEventArgs(key));
				this.OnKeyUp(new System.Windows.Forms.KeyEventArgs(key));
			}
		}

		[Fact]
		public void ButtonWithoutAHoverPictureKeepsItsPictureAfterSpace()
		{
			using (KeyButton button = new KeyButton())
			{
				// Only the normal picture is set, so the hover and pressed pictures stay null.
				button.NormalBitmap = new Bitmap(20, 10);
				button.Press(System.Windows.Forms.Keys.Space);
				Assert.NotNull(button.Picture);
			}
		}

		[Fact]
		public void SliderClampsAValueAboveItsMaximumAndReportsItOnce()
		{
			using (SliderControl slider = new SliderControl())
			{
				slider.Maximum = 100;
				int changes = 0;
				slider.ValueChanged += delegate { changes++; };
				// 200 is above Maximum 100, so it is stored as 100 and ValueChanged fires once.
				slider.Value = 200;
				Assert.Equal(100, slider.Value);
				Assert.Equal(1, changes);
			}
		}
	}
}

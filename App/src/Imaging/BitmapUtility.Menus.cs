// BitmapUtility members MenuWindow uses: a picture of a window taken from the screen, and a
// bitmap drawn onto a device context.
using System;
using System.Drawing;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>Copies the screen area a window covers, at the given screen location, into a
		/// new bitmap of the window's size (an empty 1x1 bitmap when the size is unknown).</summary>
		public static Bitmap CaptureWindow(IntPtr hWnd, Point location)
		{
			Rectangle bounds = global::j.GdiNative.GetWindowRect(hWnd);
			Bitmap bitmap = new Bitmap(Math.Max(1, bounds.Width), Math.Max(1, bounds.Height));
			if (bounds.Width > 0 && bounds.Height > 0)
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					try { g.CopyFromScreen(location, Point.Empty, bounds.Size); }
					catch (Exception) { }
				}
			}
			return bitmap;
		}

		/// <summary>Draws a bitmap at the top left corner of a device context.</summary>
		public static void DrawBitmap(IntPtr hDC, Bitmap bitmap)
		{
			if (hDC == IntPtr.Zero || bitmap == null) return;
			using (Graphics g = Graphics.FromHdc(hDC))
			{
				g.DrawImageUnscaled(bitmap, 0, 0);
			}
		}
	}
}

// BitmapUtility: glyphs recoloured on the fly, mouse-leave tracking.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using App.Controls;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>Draws an image with one colour (from) replaced by another (to), flipped as asked.</summary>
		public static void A(Graphics g, Color from, Color to, int x, int y, Bitmap image, FlipMode flip)
		{
			if (image == null) return;
			using (Bitmap copy = (Bitmap)image.Clone())
			{
				if ((flip & FlipMode.FlipX) != 0) copy.RotateFlip(RotateFlipType.RotateNoneFlipX);
				if ((flip & FlipMode.FlipY) != 0) copy.RotateFlip(RotateFlipType.RotateNoneFlipY);
				using (ImageAttributes ia = new ImageAttributes())
				{
					ia.SetRemapTable(new ColorMap[] { new ColorMap { OldColor = from, NewColor = to } });
					g.DrawImage(copy, new Rectangle(x, y, copy.Width, copy.Height), 0, 0, copy.Width, copy.Height, GraphicsUnit.Pixel, ia);
				}
			}
		}

		/// <summary>TrackMouseEvent(TME_LEAVE): asks for WM_MOUSELEAVE. WinForms already tracks it
		/// for its own windows; the answer tells whether the window is one.</summary>
		public static bool TrackMouseLeave(IntPtr hWnd) { return Control.FromHandle(hWnd) != null; }
		public static bool TrackMouseLeave(Control c) { return c != null && c.IsHandleCreated; }
		public static bool A(IntPtr hWnd) { return TrackMouseLeave(hWnd); }
	}
}

// BitmapUtility's disabled-bitmap drawing for the combo boxes (FontComboBox's TrueType/OpenType tags).
using System.Drawing;
using System.Drawing.Imaging;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>Draws bmp with its dark pixels in the disabled colour and the rest left out
		/// (the tag drawn greyed).</summary>
		public static void DrawDisabledBitmap(Graphics g, Color dark, Color disabled, int x, int y, Bitmap bmp)
		{
			if (bmp == null) return;
			using (ImageAttributes attr = new ImageAttributes())
			{
				attr.SetRemapTable(new[] { new ColorMap { OldColor = dark, NewColor = disabled } });
				g.DrawImage(bmp, new Rectangle(x, y, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, attr);
			}
		}

		/// <summary>Draws bmp greyed into the given box.</summary>
		public static void DrawDisabledBitmap(Graphics g, Bitmap bmp, int x, int y, int width, int height)
		{
			if (bmp == null) return;
			DrawDisabledImage(g, bmp, x, y, width, height);
		}
	}
}

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>A copy of bmp with one colour replaced by another (a tinted strip).</summary>
		public static Bitmap ColorizeImage(Bitmap bmp, Color from, Color to)
		{
			Bitmap copy = new Bitmap(bmp.Width, bmp.Height);
			using (Graphics g = Graphics.FromImage(copy))
				DrawDisabledBitmap(g, from, to, 0, 0, bmp);
			return copy;
		}
	}
}

// BitmapUtility drawing the combo boxes and drop-downs use: the gradient button face and the
// small drop arrow glyph (GDI+).
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Controls;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>Fills a button face with a gradient from the window colour to the control
		/// colour; pushed buttons run it the other way, flat ones are one colour.</summary>
		public static void a(Graphics g, Rectangle rect, LinearGradientMode mode, ButtonState state)
		{
			if (rect.Width <= 0 || rect.Height <= 0) return;
			Color light = ColorUtility.Blend(SystemColors.Window, SystemColors.Control, 60);
			Color dark = SystemColors.Control;
			if ((state & ButtonState.Flat) != 0)
			{
				using (Brush b = new SolidBrush(dark)) g.FillRectangle(b, rect);
				return;
			}
			if ((state & ButtonState.Pushed) != 0) { Color t = light; light = dark; dark = t; }
			using (Brush b = new LinearGradientBrush(rect, light, dark, mode)) g.FillRectangle(b, rect);
		}

		/// <summary>Draws the small arrow glyph (7x4 for up/down) centred in rect.</summary>
		public static void A(Graphics g, Rectangle rect, GlyphHelper glyph, Brush brush)
		{
			int cx = rect.Left + rect.Width / 2, cy = rect.Top + rect.Height / 2;
			Point[] p;
			switch (glyph)
			{
				case GlyphHelper.Up: p = new[] { new Point(cx - 4, cy + 2), new Point(cx + 3, cy + 2), new Point(cx, cy - 2) }; break;
				case GlyphHelper.Left: p = new[] { new Point(cx + 2, cy - 4), new Point(cx + 2, cy + 3), new Point(cx - 2, cy) }; break;
				case GlyphHelper.Right: p = new[] { new Point(cx - 2, cy - 4), new Point(cx - 2, cy + 3), new Point(cx + 2, cy) }; break;
				default: p = new[] { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) }; break;
			}
			g.FillPolygon(brush, p);
		}
	}
}

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>Draws a colour swatch: the fill colour with a one-pixel border.</summary>
		public static void A(Graphics g, SwatchStyle style, Rectangle r, Color fill, Color border)
		{
			using (Brush b = new SolidBrush(fill)) g.FillRectangle(b, r);
			using (Pen p = new Pen(border)) g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
		}

		/// <summary>Draws a bitmap stretched into rect.</summary>
		public static void DrawBitmap(Graphics g, Rectangle rect, Bitmap bmp)
		{
			if (bmp != null) g.DrawImage(bmp, rect);
		}
	}
}

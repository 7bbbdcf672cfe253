// BitmapUtility: what the scroll bars, sliders and the pager draw with (GDI+ and ControlPaint):
// a background picture, arrow glyphs, a raised button frame, recoloured bitmaps, a scrolled
// picture drawn from a GDI bitmap handle.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using App.Controls;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>Stretches a background picture over rect.</summary>
		public static void A(Graphics g, Rectangle rect, Bitmap image)
		{
			if (image != null) g.DrawImage(image, rect);
		}

		/// <summary>A filled arrow of width x height pixels pointing as the glyph says, centred in rect.</summary>
		public static void A(Graphics g, Rectangle rect, int width, int height, ArrowGlyph glyph, Brush brush)
		{
			int cx = rect.Left + rect.Width / 2, cy = rect.Top + rect.Height / 2;
			int hw = width / 2, hh = height / 2;
			Point[] p;
			switch (glyph)
			{
				case ArrowGlyph.Up: p = new[] { new Point(cx - hw - 1, cy + hh), new Point(cx + hw + 1, cy + hh), new Point(cx, cy - hh - 1) }; break;
				case ArrowGlyph.Left: p = new[] { new Point(cx + hh, cy - hw - 1), new Point(cx + hh, cy + hw + 1), new Point(cx - hh - 1, cy) }; break;
				case ArrowGlyph.Right: p = new[] { new Point(cx - hh, cy - hw - 1), new Point(cx - hh, cy + hw + 1), new Point(cx + hh + 1, cy) }; break;
				default: p = new[] { new Point(cx - hw - 1, cy - hh), new Point(cx + hw + 1, cy - hh), new Point(cx, cy + hh + 1) }; break;
			}
			g.FillPolygon(brush, p);
		}

		/// <summary>The classic button frame around rect, raised (or sunken when raised is false).</summary>
		public static void A(Graphics g, Rectangle rect, bool raised)
		{
			ControlPaint.DrawBorder3D(g, rect, raised ? Border3DStyle.Raised : Border3DStyle.Sunken);
		}

		/// <summary>A copy of a bitmap with one colour replaced by another (null stays null).</summary>
		public static Bitmap ReplaceColor(Bitmap source, Color from, Color to)
		{
			if (source == null) return null;
			Bitmap copy = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(copy))
			using (ImageAttributes ia = new ImageAttributes())
			{
				ia.SetRemapTable(new ColorMap[] { new ColorMap { OldColor = from, NewColor = to } });
				g.DrawImage(source, new Rectangle(0, 0, copy.Width, copy.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, ia);
			}
			return copy;
		}
		public static Bitmap A(Bitmap source, Color from, Color to) { return ReplaceColor(source, from, to); }

		/// <summary>Draws the part of a GDI bitmap that starts at (x, y) into rect.</summary>
		public static void A(Graphics g, Rectangle rect, int x, int y, IntPtr hBitmap)
		{
			if (hBitmap == IntPtr.Zero || rect.Width <= 0 || rect.Height <= 0) return;
			DrawHbitmap(g, rect, x, y, hBitmap);
		}
	}
}

namespace Imaging
{
	using System.Drawing;
	using System.Windows.Forms;
	using App.Controls;

	// What the spin boxes draw with: a button face per state, arrow triangles, their border.
	public partial class BitmapUtility
	{
		/// <summary>A spin button face in a colour: raised, lighter when hot, sunken when pressed,
		/// flat grey when disabled.</summary>
		public static void DrawButton(Graphics g, Rectangle rect, ArrowState state, Color color)
		{
			DrawButtonBackground(g, rect, state, color, true);
		}

		/// <summary>A width x height arrow triangle centred in rect.</summary>
		public static void DrawTriangle(Graphics g, Rectangle rect, int width, int height, GlyphHelper glyph, Brush brush)
		{
			A(g, rect, width, height, (ArrowGlyph)glyph, brush);
		}

		/// <summary>The two-ring border of a spin box (DrawBorderFrame).</summary>
		public static void DrawBorder(Control c, Graphics g, Color parentBack, Color border, Color inner, int width)
		{
			DrawBorderFrame(c, g, parentBack, border, inner, width);
		}
	}
}

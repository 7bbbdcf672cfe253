// BitmapUtility members the drop-down popups use: where a popup goes on the screen, the reversible
// outline while it is resized, and recoloured glyph bitmaps.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>The gradient button face (as a).</summary>
		public static void A(Graphics g, Rectangle rect, LinearGradientMode mode, ButtonState state) { a(g, rect, mode, state); }

		/// <summary>Screen position of a popup under owner: left or right aligned with it, moved
		/// above it when there is no room below and kept on the owner's screen.</summary>
		public static Point A(Control owner, Form popup, LeftRightAlignment alignment)
		{
			Rectangle r = owner.RectangleToScreen(owner.ClientRectangle);
			int x = alignment == LeftRightAlignment.Right ? r.Right - popup.Width : r.Left;
			return KeepOnScreen(owner, new Rectangle(x, r.Bottom, popup.Width, popup.Height), r);
		}

		/// <summary>A popup of the given size at pt (owner's client coordinates), moved so it
		/// stays on the owner's screen; the result is in the owner's client coordinates.</summary>
		public static Point A(Control owner, Size size, Point pt)
		{
			if (owner == null) return pt;
			Rectangle r = owner.RectangleToScreen(owner.ClientRectangle);
			return owner.PointToClient(KeepOnScreen(owner, new Rectangle(owner.PointToScreen(pt), size), r));
		}

		private static Point KeepOnScreen(Control owner, Rectangle popup, Rectangle ownerBounds)
		{
			Rectangle screen = Screen.FromControl(owner).WorkingArea;
			if (popup.Bottom > screen.Bottom && ownerBounds.Top - popup.Height >= screen.Top)
				popup.Y = ownerBounds.Top - popup.Height;
			if (popup.Right > screen.Right) popup.X = screen.Right - popup.Width;
			if (popup.Left < screen.Left) popup.X = screen.Left;
			return popup.Location;
		}

		/// <summary>Draws (or, drawn again, erases) reversible outlines on the screen.</summary>
		public static void DrawReversibleFrames(Rectangle[] frames, Color color)
		{
			foreach (Rectangle r in frames)
				ControlPaint.DrawReversibleFrame(r, color, FrameStyle.Thick);
		}
		public static void DrawFrames(Rectangle[] frames, Color color) { DrawReversibleFrames(frames, color); }

		/// <summary>Draws bmp at (x, y) with one colour replaced by another.</summary>
		public static void DrawRecolored(Graphics g, Color from, Color to, int x, int y, Bitmap bmp)
		{
			if (bmp == null) return;
			using (ImageAttributes attr = new ImageAttributes())
			{
				attr.SetRemapTable(new[] { new ColorMap { OldColor = from, NewColor = to } });
				g.DrawImage(bmp, new Rectangle(x, y, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, attr);
			}
		}
	}
}

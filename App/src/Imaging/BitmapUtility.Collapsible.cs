// BitmapUtility members CollapsibleBar calls: nine-grid pictures and the classic button-face fills.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>
		/// Draws the image over rect as a nine-grid: corners of cornerWidth x cornerHeight keep
		/// their size, the edges and the middle stretch.
		/// </summary>
		public static void DrawImageGrid(Graphics g, Image image, Rectangle rect, int cornerWidth, int cornerHeight)
		{
			if (image == null || rect.Width <= 0 || rect.Height <= 0) return;
			int cw = System.Math.Min(cornerWidth, System.Math.Min(image.Width / 2, rect.Width / 2));
			int ch = System.Math.Min(cornerHeight, System.Math.Min(image.Height / 2, rect.Height / 2));
			int[] sx = { 0, cw, image.Width - cw, image.Width };
			int[] sy = { 0, ch, image.Height - ch, image.Height };
			int[] dx = { rect.Left, rect.Left + cw, rect.Right - cw, rect.Right };
			int[] dy = { rect.Top, rect.Top + ch, rect.Bottom - ch, rect.Bottom };
			InterpolationMode old = g.InterpolationMode;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
				{
					Rectangle dest = Rectangle.FromLTRB(dx[i], dy[j], dx[i + 1], dy[j + 1]);
					Rectangle src = Rectangle.FromLTRB(sx[i], sy[j], sx[i + 1], sy[j + 1]);
					if (dest.Width > 0 && dest.Height > 0 && src.Width > 0 && src.Height > 0)
						g.DrawImage(image, dest, src, GraphicsUnit.Pixel);
				}
			g.InterpolationMode = old;
		}

		/// <summary>A button-face gradient for the state: light to face normally, reversed when pushed.</summary>
		public static Brush CreateFlatBrush(Rectangle rect, ButtonState state, LinearGradientMode mode, bool useSystemColors)
		{
			Color light = useSystemColors ? SystemColors.ControlLightLight : Color.White;
			Color face = useSystemColors ? SystemColors.Control : Color.FromArgb(236, 233, 216);
			if (rect.Width <= 0 || rect.Height <= 0) return new SolidBrush(face);
			if ((state & ButtonState.Pushed) != 0) return new LinearGradientBrush(rect, face, light, mode);
			return new LinearGradientBrush(rect, light, face, mode);
		}

		/// <summary>Fills rect with the button-face gradient of the state.</summary>
		public static void DrawBackground(Graphics g, Rectangle rect, LinearGradientMode mode, ButtonState state, bool useSystemColors)
		{
			using (Brush brush = CreateFlatBrush(rect, state, mode, useSystemColors))
			{
				g.FillRectangle(brush, rect);
			}
		}
	}
}

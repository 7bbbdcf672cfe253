// BitmapUtility members StatusBarEx calls: the panel borders and where its tool tip goes.
using System.Drawing;
using System.Windows.Forms;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>A one-pixel 3D frame: top and left in the first colour, bottom and right in the second.</summary>
		public static void Draw3DBorder(Graphics g, Rectangle rect, Color topLeft, Color bottomRight)
		{
			DrawGradientFrame(g, rect, topLeft, bottomRight);
		}

		/// <summary>A 3D frame in shades of a back colour, raised or sunken.</summary>
		public static void Draw3DBorder(Graphics g, Rectangle rect, Color backColor, bool raised)
		{
			Color light = ControlPaint.LightLight(backColor);
			Color dark = ControlPaint.Dark(backColor);
			DrawGradientFrame(g, rect, raised ? light : dark, raised ? dark : light);
		}

		public static void DrawFlatBorder(Graphics g, Rectangle rect)
		{
			ControlPaint.DrawBorder(g, rect, SystemColors.ControlDark, ButtonBorderStyle.Solid);
		}

		public static void DrawEtchedBorder(Graphics g, Rectangle rect)
		{
			ControlPaint.DrawBorder3D(g, rect, Border3DStyle.Etched);
		}

		/// <summary>An etched frame in shades of a back colour.</summary>
		public static void DrawEtchedBorder(Graphics g, Rectangle rect, Color backColor)
		{
			Color light = ControlPaint.LightLight(backColor);
			Color dark = ControlPaint.Dark(backColor);
			DrawGradientFrame(g, rect, dark, light);
			DrawGradientFrame(g, new Rectangle(rect.Left + 1, rect.Top + 1, rect.Width - 2, rect.Height - 2), light, dark);
		}

		/// <summary>Where a tool tip for text goes: under the mouse cursor, in client coordinates of c.</summary>
		public static Point GetToolTipLocation(Control c, string text)
		{
			Point p = c.PointToClient(Cursor.Position);
			Size cursor = Cursor.Current != null ? Cursor.Current.Size : new Size(32, 32);
			return new Point(p.X, p.Y + cursor.Height / 2 + 2);
		}
	}
}

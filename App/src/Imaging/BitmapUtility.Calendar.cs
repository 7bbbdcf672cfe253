// BitmapUtility members MonthCalendarView calls: the two-colour title frame.
using System.Drawing;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>A one-pixel frame: top and left in the first colour, bottom and right in the second.</summary>
		public static void DrawGradientFrame(Graphics g, Rectangle rect, Color topLeft, Color bottomRight)
		{
			if (rect.Width <= 0 || rect.Height <= 0) return;
			using (Pen light = new Pen(topLeft))
			using (Pen dark = new Pen(bottomRight))
			{
				g.DrawLine(light, rect.Left, rect.Top, rect.Right - 1, rect.Top);
				g.DrawLine(light, rect.Left, rect.Top, rect.Left, rect.Bottom - 1);
				g.DrawLine(dark, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
				g.DrawLine(dark, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
			}
		}

		/// <summary>A frame in lighter and darker shades of one colour, raised or sunken.</summary>
		public static void DrawGradientFrame(Graphics g, Rectangle rect, Color color, bool raised)
		{
			Color light = ColorUtility.Lighter(color, 60);
			Color dark = ColorUtility.Darker(color, 60);
			DrawGradientFrame(g, rect, raised ? light : dark, raised ? dark : light);
		}
	}
}

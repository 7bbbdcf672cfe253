// BitmapUtility members ExtendedListView uses: a 3D cell border, the sort-arrow triangle and the
// shell's small-icon image list behind its item icons.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using App.Controls;

namespace Imaging
{
	public partial class BitmapUtility
	{
		/// <summary>A raised 3D frame: light top/left, dark bottom/right.</summary>
		public static void DrawBorder3D(Graphics g, Rectangle r, Color light, Color dark)
		{
			using (Pen lightPen = new Pen(light))
			using (Pen darkPen = new Pen(dark))
			{
				g.DrawLine(lightPen, r.Left, r.Top, r.Right - 1, r.Top);
				g.DrawLine(lightPen, r.Left, r.Top, r.Left, r.Bottom - 1);
				g.DrawLine(darkPen, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
				g.DrawLine(darkPen, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
			}
		}

		/// <summary>The sort arrow: a triangle pointing up or down.</summary>
		public static void DrawTriangle(Graphics g, Rectangle rect, int width, int height, GlyphDirection direction, Brush brush)
		{
			DrawTriangle(g, rect, width, height, direction == GlyphDirection.Up ? GlyphHelper.Up : GlyphHelper.Down, brush);
		}

		/// <summary>The system's small-icon image list (the icons of files and folders), for a list
		/// whose rows show them.</summary>
		public static IntPtr CreateImageList(IntPtr hWnd, Color backColor)
		{
			FileInfo2 info;
			string root = System.IO.Path.GetPathRoot(Environment.SystemDirectory);
			if (string.IsNullOrEmpty(root)) root = "/";
			return j.GdiNative.SHGetFileInfo(root, 0, out info, Marshal.SizeOf(typeof(FileInfo2)), LookupOptions.SysIconIndex | LookupOptions.SmallIcon);
		}
	}
}

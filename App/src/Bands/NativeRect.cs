// Win32 RECT. The files name its fields three ways (left/top/right/bottom, Left/Top/Right/Bottom,
// A/B/a/b): the fields are the first set, the others are properties over them.
using System.Drawing;
using System.Runtime.InteropServices;

namespace App.Bands
{
	[StructLayout(LayoutKind.Sequential)]
	public struct NativeRect
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public NativeRect(int left, int top, int right, int bottom)
		{
			this.left = left; this.top = top; this.right = right; this.bottom = bottom;
		}

		public int Left { get { return left; } set { left = value; } }
		public int Top { get { return top; } set { top = value; } }
		public int Right { get { return right; } set { right = value; } }
		public int Bottom { get { return bottom; } set { bottom = value; } }
		public int A { get { return Left; } set { Left = value; } }
		public int a { get { return Top; } set { Top = value; } }
		public int B { get { return Right; } set { Right = value; } }
		public int b { get { return Bottom; } set { Bottom = value; } }

		public int Width { get { return Right - Left; } }
		public int Height { get { return Bottom - Top; } }

		public Rectangle ToRectangle() { return Rectangle.FromLTRB(Left, Top, Right, Bottom); }
		public static NativeRect FromRectangle(Rectangle r) { return new NativeRect(r.Left, r.Top, r.Right, r.Bottom); }
	}
}

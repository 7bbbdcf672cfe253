// Win32 RECT. The files name its fields three ways (Left/Top/Right/Bottom, left/top/right/bottom,
// A/B/a/b): the fields are the first set, the others are properties over them.
using System.Drawing;
using System.Runtime.InteropServices;

namespace App.Bands
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public NativeRect(int left, int top, int right, int bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public int left { get { return Left; } set { Left = value; } }
        public int top { get { return Top; } set { Top = value; } }
        public int right { get { return Right; } set { Right = value; } }
        public int bottom { get { return Bottom; } set { Bottom = value; } }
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

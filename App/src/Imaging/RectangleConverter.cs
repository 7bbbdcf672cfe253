/*
 * Converts between NativeRect, which holds edges, and Rectangle, which holds a position and a
 * size. Width is Right minus Left.
 */
using System.Drawing;
using App.Bands;

namespace Imaging
{
    public class RectangleConverter
    {
        private RectangleConverter()
        {
        }

        public static Rectangle ToRectangle(NativeRect rc)
        {
            // For example, Left 10 and Right 50 give X 10 and Width 40.
            return new Rectangle(rc.Left, rc.Top, rc.Right - rc.Left, rc.Bottom - rc.Top);
        }

        /// <summary>
        /// Keeps the size but moves the origin to 0,0.
        /// </summary>
        public static Rectangle ToOriginRectangle(NativeRect rc)
        {
            return new Rectangle(0, 0, rc.Right - rc.Left, rc.Bottom - rc.Top);
        }

        public static NativeRect ToEdgeRectangle(Rectangle rc)
        {
            return new NativeRect { Left = rc.Left, Top = rc.Top, Right = rc.Left + rc.Width, Bottom = rc.Top + rc.Height };
        }
    }
}

// Helpers of the control library's tests: count a bitmap's pixels, paint a control into a bitmap, raise a control's event method.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace AppControls.Tests
{
    static class Pixels
    {
        public static int Count(Bitmap b, Func<Color, bool> test)
        {
            int n = 0;
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < b.Width; x++)
                    if (test(b.GetPixel(x, y))) n++;
            return n;
        }

        /// <summary>Paints a control's client area (background and content) into a bitmap.</summary>
        public static Bitmap Paint(Control c)
        {
            var bmp = new Bitmap(Math.Max(1, c.Width), Math.Max(1, c.Height));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                var args = new PaintEventArgs(g, new Rectangle(Point.Empty, c.Size));
                typeof(Control).GetMethod("OnPaintBackground", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { args });
                typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { args });
            }
            return bmp;
        }

        public static void Raise(Control c, string method, EventArgs e)
        {
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }
    }
}

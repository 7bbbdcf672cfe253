// RadioListBox asks a GradientBorderPainter to Draw an item; that is its Paint.
using System.Drawing;

namespace App.Controls
{
    internal static class GradientBorderPainterDraw
    {
        public static void Draw(this GradientBorderPainter painter, Graphics g, Rectangle bounds, bool enabled)
        {
            painter.Paint(g, bounds, enabled);
        }
    }
}

// Direction of the small arrow glyph BitmapUtility.A(Graphics, Rectangle, GlyphHelper, Brush) draws.
namespace App.Controls
{
    public enum GlyphHelper
    {
        Down = 0, a = 0,
        Up = 1,
        Left = 2,
        Right = 3,
    }
}

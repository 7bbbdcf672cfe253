// Win32 SIZE as GetTextExtentPoint32 fills it (cx, cy), and the SetBkMode modes.
using System.Runtime.InteropServices;

namespace D
{
    [StructLayout(LayoutKind.Sequential)]
    public struct TextMetric
    {
        public int cx;
        public int cy;
    }

    public enum TextAlignMode
    {
        Transparent = 1,
        Opaque = 2,
    }
}

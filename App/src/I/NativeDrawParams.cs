// Win32 POINT (MoveToEx's previous position, caret positions).
using System.Runtime.InteropServices;

namespace I
{
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeDrawParams
    {
        public int X;
        public int Y;
        public NativeDrawParams(int x, int y) { X = x; Y = y; }
    }
}

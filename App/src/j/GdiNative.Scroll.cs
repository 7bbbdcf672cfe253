// ScrollWindowEx: moves a window's pixels by dx, dy. On Windows it is user32's; for a managed
// control elsewhere the moved area is invalidated instead, so the control repaints it from its
// new scroll offsets.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Bands;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "ScrollWindowEx")]
        private static extern int ScrollWindowExNative(IntPtr hWnd, int dx, int dy, ref NativeRect scroll, ref NativeRect clip, IntPtr hrgnUpdate, ref NativeRect update, int flags);

        public static int ScrollWindowEx(IntPtr hWnd, int dx, int dy, ref NativeRect scroll, ref NativeRect clip, IntPtr hrgnUpdate, ref NativeRect update, global::J.c flags)
        {
            if (IsWindows) return ScrollWindowExNative(hWnd, dx, dy, ref scroll, ref clip, hrgnUpdate, ref update, (int)flags);
            Control c = Control.FromHandle(hWnd);
            if (c == null) return 0;
            update = scroll;
            if ((flags & global::J.c.Invalidate) != 0) c.Invalidate(scroll.ToRectangle(), (flags & global::J.c.ScrollChildren) != 0);
            return 2; // SIMPLEREGION
        }
        public static int A(IntPtr hWnd, int dx, int dy, ref NativeRect scroll, ref NativeRect clip, IntPtr hrgnUpdate, ref NativeRect update, global::J.c flags)
        {
            return ScrollWindowEx(hWnd, dx, dy, ref scroll, ref clip, hrgnUpdate, ref update, flags);
        }
    }
}

// MOUSEHOOKSTRUCT: what a WH_MOUSE hook gets in lParam (FlatComboBox's toolbar-mode hook).
using System;
using System.Runtime.InteropServices;
using I;

namespace j
{
    [StructLayout(LayoutKind.Sequential)]
    public struct D
    {
        public NativeDrawParams pt;
        public IntPtr rw;          // hwnd under the mouse
        public int wHitTestCode;
        public IntPtr dwExtraInfo;
    }
}

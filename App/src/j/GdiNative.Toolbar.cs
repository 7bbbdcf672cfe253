// Wrappers the floating toolbar window (FloatingToolbar.ToolbarHost) places and drives itself
// with: MoveWindow, SetWindowPos, Post/SendMessage, SetFocus and MAKELPARAM/LOWORD. A window of
// a managed control is moved through WinForms off Windows.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "MoveWindow")] private static extern int MoveWindowNative(IntPtr hWnd, int x, int y, int width, int height, int repaint);

        /// <summary>MoveWindow.</summary>
        public static bool A(IntPtr hWnd, int x, int y, int width, int height, bool repaint)
        {
            if (hWnd == IntPtr.Zero) return false;
            if (IsWindows) return MoveWindowNative(hWnd, x, y, width, height, repaint ? 1 : 0) != 0;
            Control c = Control.FromHandle(hWnd);
            if (c == null) return false;
            c.SetBounds(x, y, width, height);
            return true;
        }

        /// <summary>SetWindowPos. Off Windows a managed window is moved and sized through WinForms
        /// (a zero size leaves the size as it is).</summary>
        public static bool A(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, k.SetWindowPosFlags flags)
        {
            if (IsWindows) return SetWindowPos(hWnd, after, x, y, cx, cy, flags);
            Control c = hWnd == IntPtr.Zero ? null : Control.FromHandle(hWnd);
            if (c == null) return false;
            if ((flags & k.SetWindowPosFlags.NoMove) == 0) c.Location = new System.Drawing.Point(x, y);
            if ((flags & k.SetWindowPosFlags.NoSize) == 0 && cx > 0 && cy > 0) c.Size = new System.Drawing.Size(cx, cy);
            return true;
        }

        /// <summary>PostMessage.</summary>
        public static bool A(IntPtr hWnd, d.WindowMessages msg, int wParam, int lParam) { return PostMessage(hWnd, (int)msg, wParam, lParam); }

        /// <summary>MAKELPARAM.</summary>
        public static int B(int low, int high) { return (high << 16) | (low & 0xFFFF); }

        /// <summary>LOWORD, signed (a client coordinate).</summary>
        public static int C(int value) { return (short)(value & 0xFFFF); }

        /// <summary>SetFocus.</summary>
        public static IntPtr H(IntPtr hWnd) { return SetFocus(hWnd); }

        /// <summary>SendMessage.</summary>
        public static int dje(IntPtr hWnd, int msg, int wParam, int lParam) { return SendMessage(hWnd, msg, wParam, lParam); }
    }
}

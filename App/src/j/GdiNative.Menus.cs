// Wrappers MenuHook and MenuWindow use on native menu windows (class "#32768"): window styles,
// menu item ids, and the memory DC the menu is printed into. Native menu windows exist only on
// Windows; elsewhere (Mono draws its menus itself) these answer as for a window or menu that isn't
// there.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Bands;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "IsWindow")] private static extern int IsWindowNative(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")] private static extern int GetWindowLongNative(IntPtr hWnd, int index);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongW")] private static extern int SetWindowLongNative(IntPtr hWnd, int index, int value);
        [DllImport("user32.dll", EntryPoint = "GetSubMenu")] private static extern IntPtr GetSubMenuNative(IntPtr hMenu, int pos);
        [DllImport("user32.dll", EntryPoint = "GetMenuItemID")] private static extern int GetMenuItemIDNative(IntPtr hMenu, int pos);
        [DllImport("gdi32.dll", EntryPoint = "Rectangle")] private static extern int RectangleNative(IntPtr hdc, int left, int top, int right, int bottom);
        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")] private static extern IntPtr CreateCompatibleDCNative(IntPtr hdc);
        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleBitmap")] private static extern IntPtr CreateCompatibleBitmapNative(IntPtr hdc, int width, int height);
        [DllImport("gdi32.dll", EntryPoint = "BitBlt")] private static extern int BitBltNative(IntPtr hdc, int x, int y, int width, int height, IntPtr src, int srcX, int srcY, int rop);
        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")] private static extern int DeleteDCNative(IntPtr hdc);

        /// <summary>IsWindow: non-zero while the handle is a live window (off Windows: one of this
        /// process's WinForms windows).</summary>
        public static int IsWindow(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero) return 0;
            if (IsWindows) return IsWindowNative(hWnd);
            return Control.FromHandle(hWnd) != null || NativeWindow.FromHandle(hWnd) != null ? 1 : 0;
        }

        public static int GetWindowLong(IntPtr hWnd, GWL index)
        {
            return IsWindows && hWnd != IntPtr.Zero ? GetWindowLongNative(hWnd, (int)index) : 0;
        }

        public static int SetWindowLong(IntPtr hWnd, GWL index, int value)
        {
            return IsWindows && hWnd != IntPtr.Zero ? SetWindowLongNative(hWnd, (int)index, value) : 0;
        }

        /// <summary>GetSubMenu: the drop-down at a position of a native menu (none off Windows;
        /// WinForms menus there are not native menus).</summary>
        public static IntPtr GetSubMenu(IntPtr hMenu, int pos)
        {
            return IsWindows && hMenu != IntPtr.Zero ? GetSubMenuNative(hMenu, pos) : IntPtr.Zero;
        }

        /// <summary>GetMenuItemID: -1 when there is no item.</summary>
        public static int GetMenuItemID(IntPtr hMenu, int pos)
        {
            return IsWindows && hMenu != IntPtr.Zero ? GetMenuItemIDNative(hMenu, pos) : -1;
        }

        /// <summary>Rectangle (gdi32; named DrawRectangle here, as Rectangle is the type the other GdiNative files use): outlines with the DC's pen and fills with its brush.</summary>
        public static bool DrawRectangle(IntPtr hdc, int left, int top, int right, int bottom)
        {
            if (IsWindows) return RectangleNative(hdc, left, top, right, bottom) != 0;
            DcState s = Dc(hdc);
            GdiObject brush = null, pen = null;
            lock (objects)
            {
                if (s.Brush != IntPtr.Zero) objects.TryGetValue(s.Brush, out brush);
                if (s.Pen != IntPtr.Zero) objects.TryGetValue(s.Pen, out pen);
            }
            System.Drawing.Rectangle r = System.Drawing.Rectangle.FromLTRB(left, top, right, bottom);
            OnDc(hdc, g =>
            {
                if (brush != null) using (System.Drawing.Brush b = new System.Drawing.SolidBrush(brush.Color)) g.FillRectangle(b, r);
                System.Drawing.Color line = pen != null ? pen.Color : System.Drawing.Color.Black;
                using (System.Drawing.Pen p = new System.Drawing.Pen(line)) g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
            });
            return true;
        }

        public static IntPtr CreateCompatibleDC(IntPtr hdc)
        {
            return IsWindows ? CreateCompatibleDCNative(hdc) : IntPtr.Zero;
        }

        public static IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height)
        {
            return IsWindows && hdc != IntPtr.Zero ? CreateCompatibleBitmapNative(hdc, width, height) : IntPtr.Zero;
        }

        public static bool BitBlt(IntPtr hdc, int x, int y, int width, int height, IntPtr src, int srcX, int srcY, App.Theming.RasterOperation rop)
        {
            return IsWindows && hdc != IntPtr.Zero && src != IntPtr.Zero && BitBltNative(hdc, x, y, width, height, src, srcX, srcY, (int)rop) != 0;
        }

        public static bool DeleteDC(IntPtr hdc)
        {
            return IsWindows && hdc != IntPtr.Zero && DeleteDCNative(hdc) != 0;
        }
    }
}

// Wrappers over user32/gdi32/uxtheme that the App.Controls files call (namespace j, and through the
// global GdiNative class below also unqualified). Where WinForms or System.Drawing does the work the
// member calls it; what only Windows does keeps its DllImport and, on Linux, reaches stubs/win32
// through the dllmap in App.Controls.dll.config. Obfuscated names call their readable twins.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using App.Bands;
using App.Controls;
using d;
using G;

namespace j
{
    public partial class GdiNative
    {
        /// <summary>
        /// Every member is static. The constructor is protected only so the global GdiNative class
        /// can derive from this one.
        /// </summary>
        protected GdiNative() { }

        /// <summary>
        /// Win32NT covers every NT-based Windows. Mono on Linux reports Unix, so IsWindows is false
        /// there.
        /// </summary>
        internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        // ---- messages -------------------------------------------------------------------------
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageNative(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageRef(IntPtr hWnd, int msg, ref int wParam, ref int lParam);
        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        private static extern int PostMessageNative(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>SendMessage. WM_SETREDRAW goes through WinForms where it can (the window of a
        /// managed control); everything else is the Windows call.</summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            if (hWnd == IntPtr.Zero) return 0;
            // Off Windows, managed list controls and then managed edit controls answer first. Each
            // returns true when it handled the message.
            int managed; if (!IsWindows && ManagedListMessage(hWnd, msg, wParam, lParam, out managed)) return managed;
            if (!IsWindows && ManagedEditMessage(hWnd, msg, wParam, lParam, out managed)) return managed;
            return (int)SendMessageNative(hWnd, msg, (IntPtr)wParam, (IntPtr)lParam);
        }
        public static int SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam) { return SendMessage(hWnd, (int)msg, wParam, lParam); }
        public static int SendMessage(IntPtr hWnd, WindowMessages msg, int wParam, int lParam) { return SendMessage(hWnd, (int)msg, wParam, lParam); }
        /// <summary>
        /// This overload never goes through the managed list or edit handling, even off Windows.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam) { return hWnd == IntPtr.Zero ? 0 : (int)SendMessageNative(hWnd, msg, wParam, lParam); }
        /// <summary>
        /// Here the managed edit check runs before the zero-handle test.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, ref int wParam, ref int lParam) { int managed; if (!IsWindows && ManagedEditMessage(hWnd, msg, ref wParam, ref lParam, out managed)) return managed; return hWnd == IntPtr.Zero ? 0 : (int)SendMessageRef(hWnd, msg, ref wParam, ref lParam); }
        public static int Send(IntPtr hWnd, int msg, int wParam, int lParam) { return SendMessage(hWnd, msg, wParam, lParam); }
        public static int a(IntPtr hWnd, int msg, int wParam, int lParam) { return SendMessage(hWnd, msg, wParam, lParam); }
        public static bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam) { return hWnd != IntPtr.Zero && PostMessageNative(hWnd, msg, (IntPtr)wParam, (IntPtr)lParam) != 0; }

        // ---- word packing (pure arithmetic) ---------------------------------------------------
        public static int MakeLParam(int low, int high) { return (high << 16) | (low & 0xFFFF); }
        /// <summary>
        /// MakeLParam masks low to 16 bits, so -1 does not spill into the high word. For example,
        /// low 10 and high 20 give 0x0014000A.
        /// </summary>
        public static int MakeLong(int low, int high) { return MakeLParam(low, high); }
        public static int a(int low, int high) { return MakeLParam(low, high); }
        public static int LoWord(int value) { return value & 0xFFFF; }
        public static int LowWord(int value) { return LoWord(value); }
        /// <summary>
        /// The mask after the shift drops the sign bits that &gt;&gt; brings in. For example,
        /// 0x80000000 gives 0x8000, not -32768.
        /// </summary>
        public static int HiWord(int value) { return (value >> 16) & 0xFFFF; }
        public static int HighWord(int value) { return HiWord(value); }
        /// <summary>
        /// The unchecked cast keeps the low 32 bits of a 64-bit pointer and never throws.
        /// </summary>
        public static int LoWord(IntPtr value) { return LoWord(unchecked((int)(long)value)); }
        public static int HiWord(IntPtr value) { return HiWord(unchecked((int)(long)value)); }
        /// <summary>HIWORD as a signed short: the wheel delta or a notification code.</summary>
        public static int c(int value) { return (short)((value >> 16) & 0xFFFF); }
        /// <summary>
        /// The high word is read as signed, so a delta of -120 (0xFF88) comes back as -120.
        /// </summary>
        public static int GetWheelDelta(int wParam) { return (short)((wParam >> 16) & 0xFFFF); }
        public static int GetWheelDelta(IntPtr wParam) { return GetWheelDelta(unchecked((int)(long)wParam)); }
        /// <summary>
        /// Both coordinates are signed, so positions left of or above the origin stay negative. For
        /// example, 0xFFFF0005 gives (5, -1).
        /// </summary>
        public static Point GetPointFromLParam(int lParam) { return new Point((short)(lParam & 0xFFFF), (short)((lParam >> 16) & 0xFFFF)); }
        public static Point GetPointFromLParam(IntPtr lParam) { return GetPointFromLParam(unchecked((int)(long)lParam)); }
        public static Point PointFromLParam(IntPtr lParam) { return GetPointFromLParam(lParam); }
        public static Point PointFromLParam(int lParam) { return GetPointFromLParam(lParam); }
        public static Point LParamToPoint(IntPtr lParam) { return GetPointFromLParam(lParam); }
        public static Point LParamToPoint(int lParam) { return GetPointFromLParam(lParam); }
        public static Point djb(int lParam) { return GetPointFromLParam(lParam); }
        public static Point djb(IntPtr lParam) { return GetPointFromLParam(lParam); }
        public static Point GetXYLParam(IntPtr lParam) { return GetPointFromLParam(lParam); }
        public static Point GetXYLParam(int lParam) { return GetPointFromLParam(lParam); }

        // ---- window geometry (WinForms does this for managed windows) -------------------------
        [DllImport("user32.dll", EntryPoint = "GetClientRect")]
        private static extern int GetClientRectNative(IntPtr hWnd, ref NativeRect rect);
        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        private static extern int GetWindowRectNative(IntPtr hWnd, ref NativeRect rect);

        public static bool GetClientRect(IntPtr hWnd, ref NativeRect rect)
        {
            Control c = ControlOf(hWnd);
            // For a managed control WinForms answers, and the client rect always starts at (0, 0).
            if (c != null) { rect = NativeRect.FromRectangle(c.ClientRectangle); return true; }
            return hWnd != IntPtr.Zero && GetClientRectNative(hWnd, ref rect) != 0;
        }
        public static bool B(IntPtr hWnd, ref NativeRect rect) { return GetClientRect(hWnd, ref rect); }
        public static Rectangle GetClientRectangle(IntPtr hWnd) { NativeRect r = new NativeRect(); GetClientRect(hWnd, ref r); return r.ToRectangle(); }
        public static Rectangle GetClientBounds(IntPtr hWnd) { return GetClientRectangle(hWnd); }
        public static bool GetWindowRect(IntPtr hWnd, ref NativeRect rect)
        {
            Control c = ControlOf(hWnd);
            if (c != null)
            {
                // A child's bounds are turned into screen coordinates through its parent. A
                // control with no parent uses Bounds unchanged.
                Rectangle b = c.Parent != null ? c.Parent.RectangleToScreen(c.Bounds) : c.Bounds;
                rect = NativeRect.FromRectangle(b);
                return true;
            }
            return hWnd != IntPtr.Zero && GetWindowRectNative(hWnd, ref rect) != 0;
        }
        public static Rectangle GetWindowRect(IntPtr hWnd) { NativeRect r = new NativeRect(); GetWindowRect(hWnd, ref r); return r.ToRectangle(); }
        public static Rectangle GetWindowRectangle(IntPtr hWnd) { return GetWindowRect(hWnd); }
        public static Rectangle GetWindowBounds(IntPtr hWnd) { return GetWindowRect(hWnd); }
        public static Rectangle did(IntPtr hWnd) { return GetWindowRect(hWnd); }

        // ---- redraw ---------------------------------------------------------------------------
        [DllImport("user32.dll", EntryPoint = "RedrawWindow")]
        private static extern int RedrawWindowNative(IntPtr hWnd, ref NativeRect rect, IntPtr hrgn, int flags);

        public static bool RedrawWindow(IntPtr hWnd, ref NativeRect rect, IntPtr hrgn, WindowPosFlags flags)
        {
            Control c = ControlOf(hWnd);
            if (c != null)
            {
                // AllChildren decides whether child controls are invalidated too. Update then
                // paints at once only for EraseNow or UpdateNow.
                c.Invalidate(rect.ToRectangle(), (flags & WindowPosFlags.AllChildren) != 0);
                if ((flags & WindowPosFlags.EraseNow) != 0 || (flags & WindowPosFlags.UpdateNow) != 0) c.Update();
                return true;
            }
            return hWnd != IntPtr.Zero && RedrawWindowNative(hWnd, ref rect, hrgn, (int)flags) != 0;
        }

        /// <summary>Sets the non-client border of a window: for a managed control the styles are
        /// recomputed by WinForms (UpdateStyles reads CreateParams).</summary>
        public static void SetNCBorderStyle(IntPtr hWnd, AppearanceSettings style)
        {
            Control c = ControlOf(hWnd);
            if (c == null) return;
            // UpdateStyles is not public on Control, so it is found by reflection. Handles that
            // are not managed controls are left alone.
            var m = typeof(Control).GetMethod("UpdateStyles", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (m != null) m.Invoke(c, null);
            c.Invalidate();
        }

        // ---- theme ----------------------------------------------------------------------------
        /// <summary>uxtheme IsThemeActive, behind VisualStyleInformation (false on Mono, where the
        /// themed branches fall back to managed drawing).</summary>
        public static bool IsThemeActive()
        {
            // This needs both the user's visual-style setting and the application's. Any exception
            // from either query gives false.
            try { return IsWindows && System.Windows.Forms.VisualStyles.VisualStyleInformation.IsEnabledByUser && Application.RenderWithVisualStyles; }
            catch { return false; }
        }
        public static bool IsAppThemed() { return IsThemeActive(); }
        public static bool IsThemed() { return IsThemeActive(); }
        public static bool ThemesEnabled() { return IsThemeActive(); }
        public static bool IsThemingAvailable() { return IsThemeActive(); }
        public static bool c() { return IsThemeActive(); }

        // ---- GDI objects ----------------------------------------------------------------------
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern int DeleteObjectNative(IntPtr h);
        /// <summary>
        /// The managed object table is tried first, and the native delete runs only for handles it
        /// does not hold. A zero handle gives false.
        /// </summary>
        public static bool DeleteObject(IntPtr h) { return h != IntPtr.Zero && (DeleteManaged(h) || DeleteObjectNative(h) != 0); }
        public static bool dhx(IntPtr h) { return DeleteObject(h); }
    }
}

/// <summary>The same wrappers under their unqualified name, for files that don't import j.</summary>
public class GdiNative : j.GdiNative
{
    protected GdiNative() { }
}

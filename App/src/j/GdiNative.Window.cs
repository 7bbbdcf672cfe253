// Window queries the colour picker, the spin/edit boxes and the scroll bars call: the focused
// window, a window's text, its parent. For a window of a managed control WinForms answers; any
// other window goes to user32 (stubs/win32 off Windows).
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "GetFocus")]
        private static extern IntPtr GetFocusNative();
        [DllImport("user32.dll", EntryPoint = "GetWindowTextW", CharSet = CharSet.Unicode)]
        private static extern int GetWindowTextNative(IntPtr hWnd, StringBuilder text, int max);

        /// <summary>GetFocus: the window that has the keyboard focus.</summary>
        public static IntPtr GetFocus()
        {
            if (IsWindows) return GetFocusNative();
            // Mono's WinForms keeps the focus window itself (its XplatUI driver).
            System.Reflection.MethodInfo m = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
                .GetMethod("GetFocus", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null) return (IntPtr)m.Invoke(null, null);
            Control c = Form.ActiveForm;
            while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null) c = ((ContainerControl)c).ActiveControl;
            return c != null && c.Focused && c.IsHandleCreated ? c.Handle : IntPtr.Zero;
        }
        public static IntPtr dig() { return GetFocus(); }

        /// <summary>GetWindowText into a buffer of max characters.</summary>
        public static int GetWindowText(IntPtr hWnd, StringBuilder text, int max)
        {
            Control c = Control.FromHandle(hWnd);
            if (c != null)
            {
                string s = c.Text ?? "";
                if (s.Length > max - 1) s = s.Substring(0, Math.Max(0, max - 1));
                text.Length = 0;
                text.Append(s);
                return s.Length;
            }
            return hWnd == IntPtr.Zero ? 0 : GetWindowTextNative(hWnd, text, max);
        }
        public static int a(IntPtr hWnd, StringBuilder text, int max) { return GetWindowText(hWnd, text, max); }
    }
}

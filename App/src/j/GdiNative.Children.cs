// Child windows of the spin boxes (BorderedNumericUpDown, FlatDomainUpDown): EnumChildWindows
// and GetClassName. A managed control's children are its Controls, and their class names are
// the ones Windows gives WinForms windows (WindowsForms10.EDIT... for an edit box,
// WindowsForms10.Window... otherwise), so the boxes find their edit and spin parts as there.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace j
{
    public partial class GdiNative
    {
        public delegate int EnumChildWindowsProc(IntPtr hWnd, IntPtr lParam);
        public delegate int EnumChildCallback(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "EnumChildWindows")]
        private static extern int EnumChildWindowsNative(IntPtr hWnd, EnumChildWindowsProc proc, IntPtr lParam);
        [DllImport("user32.dll", EntryPoint = "GetClassNameW", CharSet = CharSet.Unicode)]
        private static extern int GetClassNameNative(IntPtr hWnd, StringBuilder name, int max);
        [DllImport("gdi32.dll", EntryPoint = "GdiFlush")]
        private static extern int GdiFlushNative();

        /// <summary>
        /// For a managed control the children come from its Controls tree; any other handle goes to
        /// the Windows call, and off Windows yields false. The result is false as soon as the
        /// callback returns 0.
        /// </summary>
        public static bool EnumChildWindows(IntPtr hWnd, EnumChildWindowsProc proc, IntPtr lParam)
        {
            Control c = Control.FromHandle(hWnd);
            if (c == null) return IsWindows && EnumChildWindowsNative(hWnd, proc, lParam) != 0;
            return EnumManaged(c, h => proc(h, lParam));
        }

        public static bool EnumChildWindows(IntPtr hWnd, EnumChildCallback proc, IntPtr lParam)
        {
            // Wraps the second delegate type so both overloads share one walk and the same stop
            // rule.
            return EnumChildWindows(hWnd, new EnumChildWindowsProc((h, l) => proc(h, l)), lParam);
        }

        /// <summary>
        /// Depth-first: each child is passed to proc before its own children, so a nested edit box
        /// follows its parent.
        /// </summary>
        private static bool EnumManaged(Control parent, Func<IntPtr, int> proc)
        {
            foreach (Control child in parent.Controls)
            {
                // Reading child.Handle creates the child's handle if it has none yet.
                if (proc(child.Handle) == 0) return false;
                if (!EnumManaged(child, proc)) return false;
            }
            return true;
        }

        public static int GetClassName(IntPtr hWnd, StringBuilder name, int max)
        {
            Control c = Control.FromHandle(hWnd);
            if (c == null) return IsWindows ? GetClassNameNative(hWnd, name, max) : 0;
            string s = (c is TextBoxBase ? "WindowsForms10.EDIT" : "WindowsForms10.Window") + ".app.0.1";
            // Keeps one slot for the terminator, as GetClassName does; with max 20 the
            // 27-character name becomes the 19 characters "WindowsForms10.EDIT".
            if (s.Length > max - 1) s = s.Substring(0, max - 1);
            // Clears the builder so it holds only the class name, not earlier text.
            name.Length = 0;
            name.Append(s);
            return s.Length;
        }

        /// <summary>
        /// Off Windows there is no GDI batch to flush, so this reports success.
        /// </summary>
        public static bool GdiFlush() { return !IsWindows || GdiFlushNative() != 0; }
    }
}

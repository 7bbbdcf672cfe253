// GdiNative members the combo boxes, drop-downs and lists call: child windows,
// parents, focus and the thread mouse hook of FlatComboBox's toolbar mode. Managed controls are
// served through WinForms; other windows keep the Windows call.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "GetDlgItem")]
        private static extern IntPtr GetDlgItemNative(IntPtr hDlg, int id);
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        private static extern IntPtr SetParentNative(IntPtr hWnd, IntPtr parent);
        [DllImport("user32.dll", EntryPoint = "GetParent")]
        private static extern IntPtr GetParentNative(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr SetFocusNative(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "SetWindowsHookExW")]
        private static extern IntPtr SetWindowsHookExNative(int idHook, ac proc, IntPtr hMod, int threadId);
        [DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx")]
        private static extern int UnhookWindowsHookExNative(IntPtr hook);
        [DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
        private static extern IntPtr CallNextHookExNative(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
        private static extern int GetCurrentThreadIdNative();
        [DllImport("uxtheme.dll", EntryPoint = "SetWindowTheme", CharSet = CharSet.Unicode)]
        private static extern int SetWindowThemeNative(IntPtr hWnd, string appName, string idList);

        [DllImport("user32.dll", EntryPoint = "GetClassLongW")]
        private static extern uint GetClassLongNative(IntPtr hWnd, int index);
        [DllImport("user32.dll", EntryPoint = "SetClassLongW")]
        private static extern uint SetClassLongNative(IntPtr hWnd, int index, uint value);

        /// <summary>The class style a drop-down frame look asks for (CS_DROPSHADOW for a).</summary>
        public static uint A(ButtonPlacement placement) { return placement == ButtonPlacement.a ? (uint)NativeFlags.DropShadow : 0u; }

        /// <summary>Adds class style flags to a window's class (SetClassLong GCL_STYLE); no effect where
        /// the window is not a native one.</summary>
        public static void A(IntPtr hWnd, NativeFlags flags)
        {
            if (IsWindows && hWnd != IntPtr.Zero && ControlOf(hWnd) == null)
                SetClassLongNative(hWnd, -26, GetClassLongNative(hWnd, -26) | (uint)flags);
        }

        /// <summary>A hook procedure (HOOKPROC).</summary>
        public delegate IntPtr ac(int code, IntPtr wParam, IntPtr lParam);

        /// <summary>GetDlgItem. For a managed combo box the child is its edit box (1001); for
        /// other managed controls (a list view's header, 0) it is the first child control.</summary>
        public static IntPtr GetDlgItem(IntPtr hWnd, int id)
        {
            if (IsWindows) return GetDlgItemNative(hWnd, id);
            Control c = ControlOf(hWnd);
            if (c is ComboBox)
            {
                // A managed combo box keeps its edit child to itself.
                var f = typeof(ComboBox).GetField("textbox_ctrl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                Control edit = f != null ? f.GetValue(c) as Control : null;
                return RememberChild(edit);
            }
            if (c is ListView)
            {
                Control header = ListHeader((ListView)c);
                return RememberChild(header);
            }
            if (c != null && c.Controls.Count > 0) return c.Controls[0].Handle;
            return IntPtr.Zero;
        }
        public static IntPtr diw(IntPtr hWnd, int id) { return GetDlgItem(hWnd, id); }

        /// <summary>True where the combo box's own theme must be switched off (themes active).</summary>
        public static bool D() { return IsThemeActive(); }
        /// <summary>Switches the visual style of one window off (SetWindowTheme "", "").</summary>
        public static void dhz(IntPtr hWnd) { if (IsWindows && hWnd != IntPtr.Zero) SetWindowThemeNative(hWnd, "", ""); }

        /// <summary>SetParent; a managed child is moved between managed parents by WinForms.</summary>
        public static IntPtr SetParent(IntPtr hWnd, IntPtr parent)
        {
            Control c = ControlOf(hWnd);
            if (c != null && (parent == IntPtr.Zero || ControlOf(parent) != null))
            {
                Control old = c.Parent;
                Control p = parent == IntPtr.Zero ? null : ControlOf(parent);
                if (p != old)
                {
                    if (old != null) old.Controls.Remove(c);
                    if (p != null) p.Controls.Add(c);
                }
                return old != null && old.IsHandleCreated ? old.Handle : IntPtr.Zero;
            }
            return IsWindows ? SetParentNative(hWnd, parent) : IntPtr.Zero;
        }
        public static IntPtr djq(IntPtr hWnd, IntPtr parent) { return SetParent(hWnd, parent); }

        public static IntPtr GetParent(IntPtr hWnd)
        {
            Control c = ControlOf(hWnd);
            if (c != null) return c.Parent != null && c.Parent.IsHandleCreated ? c.Parent.Handle : IntPtr.Zero;
            return IsWindows && hWnd != IntPtr.Zero ? GetParentNative(hWnd) : IntPtr.Zero;
        }
        public static IntPtr d(IntPtr hWnd) { return GetParent(hWnd); }

        /// <summary>SetFocus; IntPtr.Zero takes the focus away from the active window's control.</summary>
        public static IntPtr SetFocus(IntPtr hWnd)
        {
            Control c = ControlOf(hWnd);
            if (c != null) { c.Focus(); return IntPtr.Zero; }
            if (hWnd == IntPtr.Zero && !IsWindows)
            {
                Form f = Form.ActiveForm;
                if (f != null) f.ActiveControl = null;
                return IntPtr.Zero;
            }
            return IsWindows ? SetFocusNative(hWnd) : IntPtr.Zero;
        }
        public static IntPtr E(IntPtr hWnd) { return SetFocus(hWnd); }

        public static int GetCurrentThreadId() { return IsWindows ? GetCurrentThreadIdNative() : System.Threading.Thread.CurrentThread.ManagedThreadId; }
        public static int A() { return GetCurrentThreadId(); }

        // ---- thread mouse hook ----------------------------------------------------------------
        // Where there is no SetWindowsHookEx, a message filter sees the thread's mouse messages and
        // hands each to the hook procedure with a MOUSEHOOKSTRUCT, as WH_MOUSE would.
        private sealed class MouseHookFilter : IMessageFilter
        {
            public ac Proc;
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg < 0x0200 || m.Msg > 0x020E) { if (m.Msg < 0x00A0 || m.Msg > 0x00A9) return false; }
                D data = new D();
                data.rw = m.HWnd;
                Point p = Cursor.Position; data.pt = new I.NativeDrawParams(p.X, p.Y);
                IntPtr l = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(D)));
                try { Marshal.StructureToPtr(data, l, false); Proc(0, (IntPtr)m.Msg, l); }
                finally { Marshal.FreeHGlobal(l); }
                return false;
            }
        }
        private static readonly Dictionary<IntPtr, MouseHookFilter> hooks = new Dictionary<IntPtr, MouseHookFilter>();
        private static int nextHook = 1;

        /// <summary>SetWindowsHookEx.</summary>
        public static IntPtr A(App.Bands.b hookType, ac proc, IntPtr module, int threadId)
        {
            if (IsWindows) return SetWindowsHookExNative((int)hookType, proc, module, threadId);
            var filter = new MouseHookFilter { Proc = proc };
            IntPtr h = (IntPtr)(nextHook++);
            hooks[h] = filter;
            Application.AddMessageFilter(filter);
            return h;
        }

        /// <summary>UnhookWindowsHookEx.</summary>
        public static bool div(IntPtr hook)
        {
            MouseHookFilter filter;
            if (hooks.TryGetValue(hook, out filter)) { hooks.Remove(hook); Application.RemoveMessageFilter(filter); return true; }
            return IsWindows && hook != IntPtr.Zero && UnhookWindowsHookExNative(hook) != 0;
        }

        /// <summary>CallNextHookEx.</summary>
        public static IntPtr A(IntPtr hook, int code, IntPtr wParam, IntPtr lParam)
        {
            if (IsWindows && !hooks.ContainsKey(hook)) return CallNextHookExNative(hook, code, wParam, lParam);
            return IntPtr.Zero;
        }
    }
}

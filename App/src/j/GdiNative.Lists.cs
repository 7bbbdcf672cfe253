// GdiNative members for the list, combo and tree windows: visibility,
// invalidation, and the item messages of combo boxes and list boxes, which a managed control
// answers through WinForms where there is no native one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Bands;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
        private static extern int IsWindowVisibleNative(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "InvalidateRect")]
        private static extern int InvalidateRectNative(IntPtr hWnd, IntPtr rect, int erase);
        [DllImport("user32.dll", EntryPoint = "InvalidateRect")]
        private static extern int InvalidateRectNative(IntPtr hWnd, ref NativeRect rect, int erase);
        [DllImport("user32.dll", EntryPoint = "UpdateWindow")]
        private static extern int UpdateWindowNative(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDCNative(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageRect(IntPtr hWnd, int msg, IntPtr wParam, ref NativeRect rect);

        /// <summary>An item's rectangle by LB_GETITEMRECT / CB_GETDROPPEDCONTROLRECT-style messages
        /// that fill a RECT.</summary>
        public static System.Drawing.Rectangle GetItemRect(IntPtr hWnd, int msg, int index)
        {
            NativeRect r = new NativeRect();
            if (IsWindows && hWnd != IntPtr.Zero) SendMessageRect(hWnd, msg, (IntPtr)index, ref r);
            return r.ToRectangle();
        }

        // Managed children a wrapper handed out (a combo box's edit, a list view's header). Once
        // such a window is subclassed by a NativeWindow, Mono's Control.FromHandle no longer finds
        // (it throws on) its control, so those are kept here.
        private static readonly Dictionary<IntPtr, WeakReference> children = new Dictionary<IntPtr, WeakReference>();

        internal static IntPtr RememberChild(Control c)
        {
            if (c == null) return IntPtr.Zero;
            IntPtr h = c.Handle;
            lock (children) children[h] = new WeakReference(c);
            return h;
        }

        /// <summary>Control.FromHandle, also for managed children that are subclassed.</summary>
        internal static Control ControlOf(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero) return null;
            try { return Control.FromHandle(hWnd); }
            catch (InvalidCastException)
            {
                WeakReference r;
                lock (children) return children.TryGetValue(hWnd, out r) ? r.Target as Control : null;
            }
        }

        public static int IsWindowVisible(IntPtr hWnd)
        {
            Control c = ControlOf(hWnd);
            if (c != null) return c.Visible ? 1 : 0;
            return IsWindows && hWnd != IntPtr.Zero ? IsWindowVisibleNative(hWnd) : 0;
        }

        public static int InvalidateRect(IntPtr hWnd, IntPtr rect, int erase)
        {
            Control c = ControlOf(hWnd);
            if (c != null) { c.Invalidate(); return 1; }
            return IsWindows && hWnd != IntPtr.Zero ? InvalidateRectNative(hWnd, rect, erase) : 0;
        }
        public static int InvalidateRect(IntPtr hWnd, IntPtr rect, bool erase) { return InvalidateRect(hWnd, rect, erase ? 1 : 0); }
        public static int InvalidateRect(IntPtr hWnd, ref NativeRect rect, bool erase)
        {
            Control c = ControlOf(hWnd);
            if (c != null) { c.Invalidate(rect.ToRectangle()); return 1; }
            return IsWindows && hWnd != IntPtr.Zero ? InvalidateRectNative(hWnd, ref rect, erase ? 1 : 0) : 0;
        }

        public static bool UpdateWindow(IntPtr hWnd)
        {
            Control c = ControlOf(hWnd);
            if (c != null) { c.Update(); return true; }
            return IsWindows && hWnd != IntPtr.Zero && UpdateWindowNative(hWnd) != 0;
        }

        /// <summary>Lets pending painting of the window finish before drawing over it on the
        /// screen (as UpdateWindow).</summary>
        public static bool DisableRedraw(IntPtr hWnd) { return UpdateWindow(hWnd); }

        /// <summary>GetDC; off Windows there is no screen DC (IntPtr.Zero).</summary>
        public static IntPtr GetDC(IntPtr hWnd) { return IsWindows ? GetDCNative(hWnd) : IntPtr.Zero; }

        // ---- item messages of managed combo boxes and list boxes ------------------------------
        // Item data (CB_SETITEMDATA / LB_SETITEMDATA) a managed list keeps per window.
        private static readonly Dictionary<IntPtr, Dictionary<int, int>> itemData = new Dictionary<IntPtr, Dictionary<int, int>>();

        /// <summary>Answers the combo-box and list-box item messages for a managed control, as the
        /// native control would: CB_GETCOUNT, CB_GETITEMDATA/SETITEMDATA, LB_GETSEL,
        /// LB_GETCOUNT, LB_GETITEMDATA/SETITEMDATA. Returns false for anything else.</summary>
        internal static bool ManagedListMessage(IntPtr hWnd, int msg, int wParam, int lParam, out int result)
        {
            result = 0;
            if (ManagedListViewMessage(hWnd, msg, wParam, lParam, out result)) return true;
            if (msg == 0x1109 && (IntPtr)lParam == StandInImageList)   // TVM_SETIMAGELIST with the stand-in system list
            {
                TreeView tree = ControlOf(hWnd) as TreeView;
                if (tree == null) return false;
                if (wParam == 0) tree.ImageList = StandInImages;
                return true;
            }
            Control c = ControlOf(hWnd);
            ComboBox combo = c as ComboBox;
            ListBox list = c as ListBox;
            if (combo == null && list == null) return false;
            switch (msg)
            {
                case 0x0146: // CB_GETCOUNT
                case 0x018B: // LB_GETCOUNT
                    result = combo != null ? combo.Items.Count : list.Items.Count;
                    return true;
                case 0x0150: // CB_GETITEMDATA
                case 0x0199: // LB_GETITEMDATA
                    {
                        Dictionary<int, int> data;
                        int v;
                        if (itemData.TryGetValue(hWnd, out data) && data.TryGetValue(wParam, out v)) result = v;
                        return true;
                    }
                case 0x0151: // CB_SETITEMDATA
                case 0x019A: // LB_SETITEMDATA
                    {
                        Dictionary<int, int> data;
                        if (!itemData.TryGetValue(hWnd, out data))
                        {
                            itemData[hWnd] = data = new Dictionary<int, int>();
                            c.HandleDestroyed += (s, e) => itemData.Remove(hWnd);
                        }
                        data[wParam] = lParam;
                        return true;
                    }
                case 0x0187: // LB_GETSEL
                    if (list == null) return false;
                    result = wParam >= 0 && wParam < list.Items.Count && list.GetSelected(wParam) ? 1 : 0;
                    return true;
            }
            return false;
        }
    }
}

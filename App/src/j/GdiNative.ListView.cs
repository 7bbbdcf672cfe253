// GdiNative members for ExtendedListView and its header: the LVM_*/HDM_* messages it sends, window
// placement and validation. A managed ListView (Mono) has no native list behind it, so those
// messages are answered from its items, sub items and column headers, as the native control would.
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Bands;
using App.Controls;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageLvItem(IntPtr hWnd, int msg, IntPtr wParam, ref LVITEM item);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageLvColumn(IntPtr hWnd, int msg, IntPtr wParam, ref LVCOLUMN column);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageHdItem(IntPtr hWnd, int msg, IntPtr wParam, ref HDITEM item);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageHdHitTest(IntPtr hWnd, int msg, IntPtr wParam, ref HDHITTESTINFO info);
        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern int SetWindowPosNative(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, int flags);
        [DllImport("user32.dll", EntryPoint = "ValidateRect")]
        private static extern int ValidateRectNative(IntPtr hWnd, ref NativeRect rect);
        [DllImport("user32.dll", EntryPoint = "ValidateRgn")]
        private static extern int ValidateRgnNative(IntPtr hWnd, IntPtr rgn);

        // ---- finding the list behind a window ---------------------------------------------------
        /// <summary>The managed list view whose header control this window is.</summary>
        private static ListView HeaderOwner(IntPtr hWnd)
        {
            Control c = ControlOf(hWnd);
            // A control that is not a list view but whose parent is one is treated as that list's
            // header. The list itself gives null.
            return c != null && !(c is ListView) ? c.Parent as ListView : null;
        }

        /// <summary>A managed list view's header child (what GetDlgItem(list, 0) gives).</summary>
        internal static Control ListHeader(ListView list)
        {
            // This reads a non-public field of ListView by reflection. When the field does not
            // exist, the result is null, so callers must allow for that.
            FieldInfo f = typeof(ListView).GetField("header_control", BindingFlags.Instance | BindingFlags.NonPublic);
            return f != null ? f.GetValue(list) as Control : null;
        }

        private static void WriteText(IntPtr buffer, int max, string text)
        {
            if (buffer == IntPtr.Zero || max <= 0) return;
            // The text is cut to max − 1 characters so the terminating NUL fits. For example, max
            // 5 and "Columns" write "Colu" plus NUL.
            if (text.Length >= max) text = text.Substring(0, max - 1);
            char[] chars = (text + "\0").ToCharArray();
            // With 2-byte characters the text is written as UTF-16. Otherwise it is encoded with
            // the default encoding.
            if (Marshal.SystemDefaultCharSize == 2) Marshal.Copy(chars, 0, buffer, chars.Length);
            else { byte[] b = System.Text.Encoding.Default.GetBytes(chars); Marshal.Copy(b, 0, buffer, b.Length); }
        }

        /// <summary>A column's rectangle in its header, from the widths in display order.</summary>
        private static System.Drawing.Rectangle HeaderItemRect(ListView list, int index, int height)
        {
            if (index < 0 || index >= list.Columns.Count) return System.Drawing.Rectangle.Empty;
            int left = 0;
            ColumnHeader column = list.Columns[index];
            // The left edge is the sum of the widths of the columns shown before this one, so it
            // follows display order rather than index. For example, if column 0 is 100 wide and
            // shown second, and column 1 is 50 wide and shown first, column 0 starts at 50.
            foreach (ColumnHeader other in list.Columns)
                if (other.DisplayIndex < column.DisplayIndex) left += other.Width;
            return new System.Drawing.Rectangle(left, 0, column.Width, height);
        }

        // ---- list-view messages -----------------------------------------------------------------
        public static int SendMessage(IntPtr hWnd, ListViewMessage msg, int wParam, ref LVITEM item)
        {
            if (hWnd == IntPtr.Zero) return 0;
            ListView list = ControlOf(hWnd) as ListView;
            // On Windows the message always goes native. Off Windows, a handle that is not a
            // managed list view answers 0.
            if (IsWindows || list == null) return IsWindows ? (int)SendMessageLvItem(hWnd, (int)msg, (IntPtr)wParam, ref item) : 0;
            switch (msg)
            {
                case ListViewMessage.SetItemState:
                    // Only the bits set in stateMask are applied. A row out of range returns 0 and
                    // changes nothing.
                    if (wParam < 0 || wParam >= list.Items.Count) return 0;
                    if ((item.stateMask & 2) != 0) list.Items[wParam].Selected = (item.state & 2) != 0;   // LVIS_SELECTED
                    if ((item.stateMask & 1) != 0) list.Items[wParam].Focused = (item.state & 1) != 0;    // LVIS_FOCUSED
                    return 1;
                case ListViewMessage.GetItemTextA:
                case ListViewMessage.GetItemTextW:
                    {
                        if (wParam < 0 || wParam >= list.Items.Count) return 0;
                        ListViewItem row = list.Items[wParam];
                        // A sub item past the row's count, or a null text, reads as empty.
                        string text = item.iSubItem < row.SubItems.Count ? row.SubItems[item.iSubItem].Text ?? "" : "";
                        WriteText(item.pszText, item.cchTextMax, text);
                        // This returns the number of characters copied, capped at cchTextMax − 1.
                        // For example, "Hello" with cchTextMax 4 returns 3. It returns 0 when
                        // cchTextMax ≤ 0.
                        return Math.Min(text.Length, Math.Max(0, item.cchTextMax - 1));
                    }
            }
            return 0;
        }

        public static int SendMessage(IntPtr hWnd, ListViewMessage msg, int wParam, ref LVCOLUMN column)
        {
            if (hWnd == IntPtr.Zero) return 0;
            ListView list = ControlOf(hWnd) as ListView;
            if (IsWindows || list == null) return IsWindows ? (int)SendMessageLvColumn(hWnd, (int)msg, (IntPtr)wParam, ref column) : 0;
            // Only the column order is served. A request without LVCF_ORDER, or with a column out
            // of range, returns 0 and leaves the struct untouched.
            if (wParam < 0 || wParam >= list.Columns.Count || (column.mask & 32) == 0) return 0;   // LVCF_ORDER
            // The two GetColumn messages read the order. Any other message sets it.
            if (msg == ListViewMessage.GetColumnA || msg == ListViewMessage.GetColumnW)
                column.iOrder = list.Columns[wParam].DisplayIndex;
            else
                list.Columns[wParam].DisplayIndex = Math.Max(0, Math.Min(list.Columns.Count - 1, column.iOrder));
            return 1;
        }

        /// <summary>Messages that fill a RECT: HDM_GETITEMRECT (header) and LVM_GETSUBITEMRECT
        /// (list; Top carries the sub item).</summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref NativeRect rect)
        {
            if (hWnd == IntPtr.Zero) return 0;
            if (IsWindows) return (int)SendMessageRect(hWnd, msg, (IntPtr)wParam, ref rect);
            if (msg == 0x1207) // HDM_GETITEMRECT
            {
                ListView owner = HeaderOwner(hWnd);
                if (owner == null) return 0;
                // The height comes from the header control itself.
                rect = NativeRect.FromRectangle(HeaderItemRect(owner, wParam, ControlOf(hWnd).Height));
                return 1;
            }
            ListView list = ControlOf(hWnd) as ListView;
            if (list != null && msg == 0x1038) // LVM_GETSUBITEMRECT
            {
                if (wParam < 0 || wParam >= list.Items.Count) return 0;
                ListViewItem row = list.Items[wParam];
                // Top carries the sub item index on input. Sub item 0, or an index out of range,
                // gives the whole row's bounds.
                int sub = rect.Top;
                System.Drawing.Rectangle bounds = sub > 0 && sub < row.SubItems.Count ? row.SubItems[sub].Bounds : row.Bounds;
                rect = NativeRect.FromRectangle(bounds);
                return 1;
            }
            return 0;
        }

        // ---- header messages --------------------------------------------------------------------
        public static int SendMessage(IntPtr hWnd, HeaderMessage msg, int wParam, ref HDHITTESTINFO info)
        {
            if (hWnd == IntPtr.Zero) return 0;
            ListView owner = HeaderOwner(hWnd);
            if (IsWindows || owner == null) return IsWindows ? (int)SendMessageHdHitTest(hWnd, (int)msg, (IntPtr)wParam, ref info) : 0;
            int height = ControlOf(hWnd).Height;
            Point pt = new Point(info.pt.x, info.pt.y);
            info.flags = HeaderHitTestFlags.NoWhere;
            info.iItem = -1;
            for (int i = 0; i < owner.Columns.Count; i++)
            {
                System.Drawing.Rectangle r = HeaderItemRect(owner, i, height);
                // A point within 3 pixels either side of a column's right edge is on its divider.
                // For example, an edge at 100 covers x = 97..103. The divider test runs before the
                // body test and returns at once.
                if (pt.Y >= r.Top && pt.Y < r.Bottom && Math.Abs(pt.X - r.Right) <= 3)
                {
                    info.flags = HeaderHitTestFlags.OnDivider;
                    info.iItem = i;
                    return i;
                }
                // A body hit is recorded, but the loop goes on, so a later column's divider can
                // still win.
                if (r.Contains(pt))
                {
                    info.flags = HeaderHitTestFlags.OnHeader;
                    info.iItem = i;
                }
            }
            // When nothing is hit, the result is −1 with NoWhere.
            return info.iItem;
        }

        public static int SendMessage(IntPtr hWnd, HeaderMessage msg, int wParam, ref HDITEM item)
        {
            if (hWnd == IntPtr.Zero) return 0;
            ListView owner = HeaderOwner(hWnd);
            if (IsWindows || owner == null) return IsWindows ? (int)SendMessageHdItem(hWnd, (int)msg, (IntPtr)wParam, ref item) : 0;
            if (wParam < 0 || wParam >= owner.Columns.Count) return 0;
            // Only the text is filled in. A valid column returns 1 even when no text was asked
            // for.
            if ((item.mask & HeaderItemFlags.Text) != 0) WriteText(item.pszText, item.cchTextMax, owner.Columns[wParam].Text ?? "");
            return 1;
        }

        public static int SendMessage(IntPtr hWnd, HeaderMessage msg, int wParam, int lParam)
        {
            if (hWnd == IntPtr.Zero) return 0;
            ListView owner = HeaderOwner(hWnd);
            // On Windows this goes through the plain-int overload. Off Windows, an unmanaged
            // header answers 0.
            if (IsWindows || owner == null) return IsWindows ? SendMessage(hWnd, (int)msg, wParam, lParam) : 0;
            if (msg == HeaderMessage.OrderToIndex)
            {
                // This finds the column shown at position wParam. If none matches, wParam itself
                // comes back.
                foreach (ColumnHeader column in owner.Columns)
                    if (column.DisplayIndex == wParam) return column.Index;
                return wParam;
            }
            return 0;
        }

        /// <summary>The list-view messages with plain arguments, for a managed list view:
        /// LVM_GETITEMSTATE, LVM_GETNEXTITEM (selected), and the row redraw.</summary>
        internal static bool ManagedListViewMessage(IntPtr hWnd, int msg, int wParam, int lParam, out int result)
        {
            // A false return means the message was not handled here, and result is left at 0.
            result = 0;
            ListView list = ControlOf(hWnd) as ListView;
            if (list == null) return false;
            switch (msg)
            {
                case 0x102C: // LVM_GETITEMSTATE
                    if (wParam >= 0 && wParam < list.Items.Count)
                        result = ((list.Items[wParam].Selected ? 2 : 0) | (list.Items[wParam].Focused ? 1 : 0)) & lParam;
                    return true;
                case 0x100C: // LVM_GETNEXTITEM
                    if ((lParam & 2) != 0) // LVNI_SELECTED
                    {
                        result = -1;
                        // The result is the first entry of SelectedIndices above wParam. A wParam
                        // of −1 gives the first selected item. If there is none, the result is −1.
                        foreach (int index in list.SelectedIndices)
                            if (index > wParam) { result = index; break; }
                        return true;
                    }
                    // Other LVNI flags are not answered here.
                    return false;
                case 0x1015: // LVM_REDRAWITEMS, sent by ExtendedListView.InvalidateItemRow to redraw a row
                    // The whole list is redrawn, not just the rows asked for.
                    list.Invalidate();
                    return true;
            }
            return false;
        }

        // ---- placement, validation, drawing -------------------------------------------------------
        /// <summary>SetWindowPos. A managed child (a list view's header) is laid out by its owner.</summary>
        public static bool SetWindowPos(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, k.SetWindowPosFlags flags)
        {
            // Off Windows, a managed control is reported as placed without being moved. Any other
            // handle off Windows gives false.
            if (ControlOf(hWnd) != null && !IsWindows) return true;
            return IsWindows && hWnd != IntPtr.Zero && SetWindowPosNative(hWnd, after, x, y, cx, cy, (int)flags) != 0;
        }

        public static bool ValidateRect(IntPtr hWnd, ref NativeRect rect)
        {
            // Off Windows this always returns false.
            return IsWindows && hWnd != IntPtr.Zero && ValidateRectNative(hWnd, ref rect) != 0;
        }

        public static bool ValidateRgn(IntPtr hWnd, IntPtr rgn)
        {
            return IsWindows && hWnd != IntPtr.Zero && ValidateRgnNative(hWnd, rgn) != 0;
        }

        public static bool RedrawWindow(IntPtr hWnd, ref NativeRect rect, IntPtr hrgn, RedrawWindowFlags flags)
        {
            // The same numeric flag value is passed on unchanged.
            return RedrawWindow(hWnd, ref rect, hrgn, (G.WindowPosFlags)(int)flags);
        }

        public static IntPtr BeginPaint(IntPtr hWnd, ref PAINTSTRUCT ps)
        {
            // Only these four fields cross between the two struct layouts.
            NativePaintStruct native = new NativePaintStruct();
            IntPtr hdc = BeginPaint(hWnd, ref native);
            ps.hdc = native.hdc;
            ps.fErase = native.fErase;
            ps.rcPaint = native.rcPaint;
            ps.rgbReserved = native.rgbReserved;
            return hdc;
        }

        public static bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT ps)
        {
            NativePaintStruct native = new NativePaintStruct();
            native.hdc = ps.hdc;
            native.fErase = ps.fErase;
            native.rcPaint = ps.rcPaint;
            native.rgbReserved = ps.rgbReserved;
            return EndPaint(hWnd, ref native);
        }

        public static int ScrollWindowEx(IntPtr hWnd, int dx, int dy, ref NativeRect scroll, ref NativeRect clip, IntPtr hrgnUpdate, ref NativeRect update, ScrollWindowFlags flags)
        {
            // The flag value is passed on unchanged.
            return ScrollWindowEx(hWnd, dx, dy, ref scroll, ref clip, hrgnUpdate, ref update, (global::J.c)(int)flags);
        }

        /// <summary>
        /// Any non-zero erase value means true.
        /// </summary>
        public static int InvalidateRect(IntPtr hWnd, ref NativeRect rect, int erase) { return InvalidateRect(hWnd, ref rect, erase != 0); }

        public static int ImageListDrawEx(IntPtr himl, int index, IntPtr hdc, int x, int y, int dx, int dy, uint back, uint fore, ImageDrawMode style)
        {
            return ImageList_DrawEx(himl, index, hdc, x, y, dx, dy, back, fore, style);
        }

        public static int ImageListDrawEx(IntPtr himl, int index, IntPtr hdc, int x, int y, int dx, int dy, ImageListColor back, ImageListColor fore, ImageListDrawFlags style)
        {
            // The colours and style are passed as their numeric values.
            return ImageList_DrawEx(himl, index, hdc, x, y, dx, dy, (uint)back, (uint)fore, (ImageDrawMode)(int)style);
        }
    }
}

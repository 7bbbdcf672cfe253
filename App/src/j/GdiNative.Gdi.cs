// GDI drawing on a device context (pens, ROP2, MoveToEx/LineTo, SetPixel, brushes, FrameRect,
// window DCs). On Windows these are gdi32/user32. Under Mono a DC that came from
// Graphics.GetHdc() is libgdiplus's own graphics, which Graphics.FromHdc() reopens, so the same
// drawing is done there with System.Drawing; pens and brushes are then kept in a managed table.
// A window DC (GetDCEx, GetWindowDC) exists only on Windows: elsewhere it is zero and the
// drawing on it does nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using App.Bands;
using App.Controls;
using I;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("gdi32.dll", EntryPoint = "CreatePen")] private static extern IntPtr CreatePenNative(int style, int width, int color);
        [DllImport("gdi32.dll", EntryPoint = "CreateSolidBrush")] private static extern IntPtr CreateSolidBrushNative(int color);
        [DllImport("gdi32.dll", EntryPoint = "SelectObject")] private static extern IntPtr SelectObjectNative(IntPtr hdc, IntPtr obj);
        [DllImport("gdi32.dll", EntryPoint = "SetROP2")] private static extern int SetROP2Native(IntPtr hdc, int rop);
        [DllImport("gdi32.dll", EntryPoint = "MoveToEx")] private static extern int MoveToExNative(IntPtr hdc, int x, int y, ref NativeDrawParams old);
        [DllImport("gdi32.dll", EntryPoint = "LineTo")] private static extern int LineToNative(IntPtr hdc, int x, int y);
        [DllImport("gdi32.dll", EntryPoint = "SetPixel")] private static extern int SetPixelNative(IntPtr hdc, int x, int y, int color);
        [DllImport("user32.dll", EntryPoint = "FrameRect")] private static extern int FrameRectNative(IntPtr hdc, ref NativeRect rect, IntPtr brush);
        [DllImport("user32.dll", EntryPoint = "FillRect")] private static extern int FillRectNative(IntPtr hdc, ref NativeRect rect, IntPtr brush);
        [DllImport("user32.dll", EntryPoint = "GetDCEx")] private static extern IntPtr GetDCExNative(IntPtr hWnd, IntPtr hrgn, int flags);
        [DllImport("user32.dll", EntryPoint = "GetWindowDC")] private static extern IntPtr GetWindowDCNative(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "ReleaseDC")] private static extern int ReleaseDCNative(IntPtr hWnd, IntPtr hdc);

        // Managed GDI objects (off Windows): handle -> pen colour/width, brush colour or clip region.
        // A handle that is not in the table is a font from Font.ToHfont() (see GdiNative.Text.cs).
        private sealed class GdiObject { public bool IsPen; public Color Color; public int Width; public Rectangle Region; }
        /// <summary>
        /// Per-DC state for the managed path. It is made with defaults the first time a DC is used,
        /// and ReleaseDC drops it.
        /// </summary>
        private sealed class DcState { public IntPtr Pen; public IntPtr Brush; public IntPtr Font = StockFont; public int TextColor; public int BkMode = 2; public Rectangle? Clip; public int Rop = 13; public Point Position; }
        private static readonly Dictionary<IntPtr, GdiObject> objects = new Dictionary<IntPtr, GdiObject>();
        private static readonly Dictionary<IntPtr, DcState> dcs = new Dictionary<IntPtr, DcState>();
        /// <summary>
        /// Handles count up from this start and are never handed out twice in a run. Deleting an
        /// object does not free its number.
        /// </summary>
        private static long nextHandle = 0x7F000000;

        private static IntPtr NewObject(GdiObject o)
        {
            // The lock covers both the counter and the table, so two threads can never get the
            // same handle.
            lock (objects)
            {
                IntPtr h = new IntPtr(++nextHandle);
                objects[h] = o;
                return h;
            }
        }

        private static DcState Dc(IntPtr hdc)
        {
            lock (dcs)
            {
                DcState s;
                // Any handle gets a state, even one never seen before. It stays until ReleaseDC
                // removes it.
                if (!dcs.TryGetValue(hdc, out s)) dcs[hdc] = s = new DcState();
                return s;
            }
        }

        /// <summary>
        /// A COLORREF holds red in the low byte, then green, then blue, and the top byte is
        /// ignored. For example, 0x0000FF gives red and 0xFF0000 gives blue. The result is always
        /// opaque.
        /// </summary>
        private static Color FromColorRef(int c) { return Color.FromArgb(c & 0xFF, (c >> 8) & 0xFF, (c >> 16) & 0xFF); }

        /// <summary>Runs a drawing on the Graphics behind a DC from Graphics.GetHdc (Mono).</summary>
        private static void OnDc(IntPtr hdc, Action<Graphics> draw)
        {
            // A zero DC is what a window DC is off Windows, so drawing on it does nothing.
            if (hdc == IntPtr.Zero) return;
            // The Graphics is reopened for every call and disposed afterwards. Any failure is
            // swallowed, so callers still report success.
            try { using (Graphics g = Graphics.FromHdc(hdc)) draw(g); }
            catch (Exception) { }
        }

        public static IntPtr CreatePen(PenStyle style, int width, int color)
        {
            if (IsWindows) return CreatePenNative((int)style, width, color);
            // The style is not kept, and the width is at least 1, so a GDI width of 0 still draws
            // one pixel wide.
            return NewObject(new GdiObject { IsPen = true, Color = FromColorRef(color), Width = Math.Max(1, width) });
        }

        public static IntPtr CreateSolidBrush(int color)
        {
            if (IsWindows) return CreateSolidBrushNative(color);
            return NewObject(new GdiObject { Color = FromColorRef(color) });
        }
        public static IntPtr A(int color) { return CreateSolidBrush(color); }

        public static IntPtr SelectObject(IntPtr hdc, IntPtr obj)
        {
            if (IsWindows) return SelectObjectNative(hdc, obj);
            GdiObject o;
            lock (objects) objects.TryGetValue(obj, out o);
            DcState s = Dc(hdc);
            IntPtr old;
            // A non-zero handle missing from the table is taken to be a font. Zero or a pen goes
            // to the pen slot. The old handle of the same kind is returned so the caller can
            // select it back.
            if (o == null && obj != IntPtr.Zero) { old = s.Font; s.Font = obj; }
            else if (o != null && !o.IsPen) { old = s.Brush; s.Brush = obj; }
            else { old = s.Pen; s.Pen = obj; }
            return old;
        }

        public static int SetROP2(IntPtr hdc, RasterOperation rop)
        {
            if (IsWindows) return SetROP2Native(hdc, (int)rop);
            DcState s = Dc(hdc);
            int old = s.Rop;
            s.Rop = (int)rop;
            return old;
        }

        public static bool MoveToEx(IntPtr hdc, int x, int y, ref NativeDrawParams previous)
        {
            if (IsWindows) return MoveToExNative(hdc, x, y, ref previous) != 0;
            DcState s = Dc(hdc);
            // The caller gets the old current position, as with MoveToEx's out point.
            previous = new NativeDrawParams(s.Position.X, s.Position.Y);
            s.Position = new Point(x, y);
            return true;
        }

        public static bool LineTo(IntPtr hdc, int x, int y)
        {
            if (IsWindows) return LineToNative(hdc, x, y) != 0;
            DcState s = Dc(hdc);
            GdiObject pen;
            // With no known pen selected, the line is drawn black, one pixel wide.
            lock (objects) objects.TryGetValue(s.Pen, out pen);
            Point from = s.Position;
            Color color = pen != null ? pen.Color : Color.Black;
            int width = pen != null ? pen.Width : 1;
            OnDc(hdc, g => { using (Pen p = new Pen(color, width)) g.DrawLine(p, from, new Point(x, y)); });
            // The current position moves to the end point even when the drawing failed.
            s.Position = new Point(x, y);
            return true;
        }

        public static int SetPixel(IntPtr hdc, int x, int y, int color)
        {
            if (IsWindows) return SetPixelNative(hdc, x, y, color);
            Color c = FromColorRef(color);
            // The requested colour is returned, not the colour actually drawn.
            OnDc(hdc, g => { using (Brush b = new SolidBrush(c)) g.FillRectangle(b, x, y, 1, 1); });
            return color;
        }

        public static int FrameRect(IntPtr hdc, ref NativeRect rect, IntPtr brush)
        {
            if (IsWindows) return FrameRectNative(hdc, ref rect, brush);
            GdiObject o;
            lock (objects) objects.TryGetValue(brush, out o);
            // Only brushes from CreateSolidBrush here can be drawn. Any other handle returns 0 and
            // draws nothing.
            if (o == null) return 0;
            Rectangle r = rect.ToRectangle();
            // GDI+ DrawRectangle covers width + 1 pixels, so 1 is taken off to keep the frame
            // inside the rectangle. For example, a 10-wide rectangle at x = 0 is framed on x =
            // 0..9.
            OnDc(hdc, g => { using (Pen p = new Pen(o.Color)) g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1); });
            return 1;
        }
        public static int a(IntPtr hdc, ref NativeRect rect, IntPtr brush) { return FrameRect(hdc, ref rect, brush); }

        public static int FillRect(IntPtr hdc, ref NativeRect rect, IntPtr brush)
        {
            if (IsWindows) return FillRectNative(hdc, ref rect, brush);
            GdiObject o;
            lock (objects) objects.TryGetValue(brush, out o);
            if (o == null) return 0;
            Rectangle r = rect.ToRectangle();
            // FillRectangle fills exactly Width x Height pixels, so no adjustment is needed.
            OnDc(hdc, g => { using (Brush b = new SolidBrush(o.Color)) g.FillRectangle(b, r); });
            return 1;
        }

        /// <summary>The DC of a window (with its non-client area for DCX_WINDOW): Windows only.</summary>
        public static IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgn, i.b flags)
        {
            if (!IsWindows || hWnd == IntPtr.Zero) return IntPtr.Zero;
            return GetDCExNative(hWnd, hrgn, (int)flags);
        }
        public static IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgn, int flags) { return GetDCEx(hWnd, hrgn, (i.b)flags); }
        public static IntPtr A(IntPtr hWnd, IntPtr hrgn, i.b flags) { return GetDCEx(hWnd, hrgn, flags); }
        public static IntPtr GetWindowDC(IntPtr hWnd) { return IsWindows && hWnd != IntPtr.Zero ? GetWindowDCNative(hWnd) : IntPtr.Zero; }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hdc)
        {
            if (hdc == IntPtr.Zero) return 0;
            // The stored state is forgotten, so a later DC with the same handle value starts from
            // the defaults.
            lock (dcs) dcs.Remove(hdc);
            // Off Windows there is nothing to release, and success is reported.
            return IsWindows ? ReleaseDCNative(hWnd, hdc) : 1;
        }
        public static int B(IntPtr hWnd, IntPtr hdc) { return ReleaseDC(hWnd, hdc); }

        /// <summary>Deletes a GDI object (managed table first, then gdi32).</summary>
        internal static bool DeleteManaged(IntPtr h)
        {
            // This returns true only for a handle in the managed table. Fonts and native handles
            // return false.
            lock (objects) return objects.Remove(h);
        }
    }
}

// BeginPaint/EndPaint for the double-buffered WM_PAINT handlers of the lists, trees and headers.
// They hand the control's own paint a back-buffer DC through WParam and copy the buffer to the DC
// BeginPaint gave. Where the window is a managed control that paints itself through its own
// (already double-buffered) pipeline and takes no DC from WParam, BeginPaint gives the DC of an
// off-screen bitmap instead, so the copy lands there and the control's own painting stands.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Bands;
using App.Controls;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "BeginPaint")]
        private static extern IntPtr BeginPaintNative(IntPtr hWnd, ref NativePaintStruct ps);
        [DllImport("user32.dll", EntryPoint = "EndPaint")]
        private static extern int EndPaintNative(IntPtr hWnd, ref NativePaintStruct ps);

        private sealed class PaintTarget { public Bitmap Bitmap; public Graphics Graphics; }
        private static readonly Dictionary<IntPtr, PaintTarget> paintTargets = new Dictionary<IntPtr, PaintTarget>();

        public static IntPtr BeginPaint(IntPtr hWnd, ref NativePaintStruct ps)
        {
            Control c = ControlOf(hWnd);
            if (IsWindows || c == null) return IsWindows ? BeginPaintNative(hWnd, ref ps) : IntPtr.Zero;
            PaintTarget t = new PaintTarget();
            t.Bitmap = new Bitmap(Math.Max(1, c.Width), Math.Max(1, c.Height));
            t.Graphics = Graphics.FromImage(t.Bitmap);
            ps.hdc = t.Graphics.GetHdc();
            ps.rcPaint = NativeRect.FromRectangle(c.ClientRectangle);
            lock (paintTargets) paintTargets[ps.hdc] = t;
            return ps.hdc;
        }

        public static bool EndPaint(IntPtr hWnd, ref NativePaintStruct ps)
        {
            PaintTarget t;
            lock (paintTargets)
            {
                if (!paintTargets.TryGetValue(ps.hdc, out t)) t = null;
                else paintTargets.Remove(ps.hdc);
            }
            if (t == null) return IsWindows && EndPaintNative(hWnd, ref ps) != 0;
            t.Graphics.ReleaseHdc(ps.hdc);
            t.Graphics.Dispose();
            t.Bitmap.Dispose();
            ps.hdc = IntPtr.Zero;
            return true;
        }
    }
}

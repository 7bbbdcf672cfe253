// Text on a device context for GdiTextHelper: DrawText (drawing, or measuring with DT_CALCRECT),
// GetTextExtentPoint32, GetCharABCWidths, the text colour, the background mode and a rectangular
// clip region. On Windows these are user32/gdi32. Under Mono the DC is libgdiplus's graphics (see
// GdiNative.Gdi.cs), a font handle from Font.ToHfont() is libgdiplus's own font, whose family,
// size, style and unit libgdiplus gives back, and TextRenderer measures and draws the text there
// (with no DC, GetDC's zero, it measures for the screen). The DC's own font, before one is
// selected, is the default control font; a character has no overhangs (A and C are 0).
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using App.Bands;
using D;
using e;
using TextFormatFlags = k.TextFormatFlags;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "DrawTextW", CharSet = CharSet.Unicode)] private static extern int DrawTextNative(IntPtr hdc, string text, int count, ref NativeRect rect, int flags);
        [DllImport("gdi32.dll", EntryPoint = "GetTextExtentPoint32W", CharSet = CharSet.Unicode)] private static extern int GetTextExtentPoint32Native(IntPtr hdc, string text, int count, ref TextMetric size);
        [DllImport("gdi32.dll", EntryPoint = "GetCharABCWidthsW")] private static extern int GetCharABCWidthsNative(IntPtr hdc, int first, int last, ref CharAbc abc);
        [DllImport("gdi32.dll", EntryPoint = "SetTextColor")] private static extern int SetTextColorNative(IntPtr hdc, int color);
        [DllImport("gdi32.dll", EntryPoint = "SetBkMode")] private static extern int SetBkModeNative(IntPtr hdc, int mode);
        [DllImport("gdi32.dll", EntryPoint = "CreateRectRgn")] private static extern IntPtr CreateRectRgnNative(int left, int top, int right, int bottom);
        [DllImport("gdi32.dll", EntryPoint = "SelectClipRgn")] private static extern int SelectClipRgnNative(IntPtr hdc, IntPtr rgn);
        [DllImport("gdiplus.dll")] private static extern int GdipGetFontSize(IntPtr font, out float size);
        [DllImport("gdiplus.dll")] private static extern int GdipGetFontStyle(IntPtr font, out int style);
        [DllImport("gdiplus.dll")] private static extern int GdipGetFontUnit(IntPtr font, out int unit);
        [DllImport("gdiplus.dll")] private static extern int GdipGetFamily(IntPtr font, out IntPtr family);
        [DllImport("gdiplus.dll", CharSet = CharSet.Unicode)] private static extern int GdipGetFamilyName(IntPtr family, StringBuilder name, int language);
        [DllImport("gdiplus.dll")] private static extern int GdipDeleteFontFamily(IntPtr family);

        /// <summary>The handle of a DC's own font (off Windows).</summary>
        private static readonly IntPtr StockFont = new IntPtr(0x7EFFFFFF);

        private static Font FontOf(IntPtr hfont)
        {
            float size;
            int style, unit;
            IntPtr family;
            // A stock handle, or a handle whose size cannot be read, gives the default control
            // font. It is cloned because every caller disposes the font it gets back.
            if (hfont == StockFont || GdipGetFontSize(hfont, out size) != 0) return (Font)Control.DefaultFont.Clone();
            GdipGetFontStyle(hfont, out style);
            GdipGetFontUnit(hfont, out unit);
            GdipGetFamily(hfont, out family);
            StringBuilder name = new StringBuilder(32);
            GdipGetFamilyName(family, name, 0);
            // The family handle from GdipGetFamily is released once its name has been read.
            GdipDeleteFontFamily(family);
            // Style and unit are cast straight across because the GDI+ numbering matches FontStyle
            // and GraphicsUnit.
            return new Font(name.ToString(), size, (FontStyle)style, (GraphicsUnit)unit);
        }

        private static Size MeasureOnDc(IntPtr hdc, string text, Size proposed, System.Windows.Forms.TextFormatFlags flags)
        {
            Size size = Size.Empty;
            using (Font font = FontOf(Dc(hdc).Font))
            {
                // With no DC (zero), TextRenderer measures for the screen.
                if (hdc == IntPtr.Zero) return TextRenderer.MeasureText(text, font, proposed, flags);
                // The size is set inside the callback, and the font is disposed after OnDc
                // returns, so the callback has to have run by then.
                OnDc(hdc, g => size = TextRenderer.MeasureText(g, text, font, proposed, flags));
            }
            return size;
        }

        public static int DrawText(IntPtr hdc, string text, int count, ref NativeRect rect, TextFormatFlags flags)
        {
            if (IsWindows) return DrawTextNative(hdc, text, count, ref rect, (int)flags);
            // Only the first count characters are drawn or measured. A count larger than the text
            // throws.
            text = text.Substring(0, count);
            // The DT_* values are TextRenderer's; DrawText adds no padding.
            var tf = (System.Windows.Forms.TextFormatFlags)((int)flags & ~(int)(TextFormatFlags.DT_CALCRECT | TextFormatFlags.DT_MODIFYSTRING)) | System.Windows.Forms.TextFormatFlags.NoPadding;
            if ((flags & TextFormatFlags.DT_CALCRECT) != 0)
            {
                // The text wraps only with DT_WORDBREAK and a positive width. For example, a
                // 100-wide rect measures at width 100; otherwise the width is unbounded and the
                // text is measured as one line.
                bool wrap = (flags & TextFormatFlags.DT_WORDBREAK) != 0 && rect.Width > 0;
                Size size = MeasureOnDc(hdc, text, new Size(wrap ? rect.Width : int.MaxValue, int.MaxValue), tf);
                // As with DT_CALCRECT, left and top stay where they are, right and bottom are
                // moved to fit the text, and the height is returned.
                rect.right = rect.left + size.Width;
                rect.bottom = rect.top + size.Height;
                return size.Height;
            }
            DcState s = Dc(hdc);
            Rectangle bounds = rect.ToRectangle();
            // BkMode 2 (OPAQUE) fills with white whatever the DC's background colour is. Any other
            // mode draws with no background.
            Color color = FromColorRef(s.TextColor), back = s.BkMode == 2 ? Color.White : Color.Empty;
            Rectangle? clip = s.Clip;
            using (Font font = FontOf(s.Font))
                OnDc(hdc, g =>
                {
                    if (clip != null) g.SetClip(clip.Value);
                    // PreserveGraphicsClipping keeps the clip set just above. Without it
                    // TextRenderer would draw outside the DC's clip region.
                    TextRenderer.DrawText(g, text, font, bounds, color, back, tf | System.Windows.Forms.TextFormatFlags.PreserveGraphicsClipping);
                });
            // This returns the height of the rect passed in, not the height of the text.
            return bounds.Height;
        }

        public static bool GetTextExtentPoint32(IntPtr hdc, string text, int count, ref TextMetric size)
        {
            if (IsWindows) return GetTextExtentPoint32Native(hdc, text, count, ref size) != 0;
            // NoPrefix counts "&" as a character. SingleLine and NoPadding give the bare one-line
            // extent.
            Size extent = MeasureOnDc(hdc, text.Substring(0, count), new Size(int.MaxValue, int.MaxValue),
                System.Windows.Forms.TextFormatFlags.NoPadding | System.Windows.Forms.TextFormatFlags.SingleLine | System.Windows.Forms.TextFormatFlags.NoPrefix);
            size.cx = extent.Width;
            size.cy = extent.Height;
            return true;
        }

        public static bool GetCharABCWidths(IntPtr hdc, int first, int last, ref CharAbc abc)
        {
            if (IsWindows) return GetCharABCWidthsNative(hdc, first, last, ref abc) != 0;
            TextMetric size = new TextMetric();
            // Only the character `first` is measured, since a single CharAbc is filled. The whole
            // advance goes to B.
            GetTextExtentPoint32(hdc, ((char)first).ToString(), 1, ref size);
            abc.abcA = 0;
            abc.abcB = size.cx;
            abc.abcC = 0;
            return true;
        }

        public static int SetTextColor(IntPtr hdc, int color)
        {
            if (IsWindows) return SetTextColorNative(hdc, color);
            DcState s = Dc(hdc);
            // The previous colour is returned, as SetTextColor does.
            int old = s.TextColor;
            s.TextColor = color;
            return old;
        }

        public static int SetBkMode(IntPtr hdc, TextAlignMode mode)
        {
            if (IsWindows) return SetBkModeNative(hdc, (int)mode);
            DcState s = Dc(hdc);
            int old = s.BkMode;
            s.BkMode = (int)mode;
            return old;
        }

        public static IntPtr CreateRectRgn(int left, int top, int right, int bottom)
        {
            if (IsWindows) return CreateRectRgnNative(left, top, right, bottom);
            // The region is a rectangle in the managed object table, with right and bottom
            // exclusive as in FromLTRB.
            return NewObject(new GdiObject { Region = Rectangle.FromLTRB(left, top, right, bottom) });
        }

        public static int SelectClipRgn(IntPtr hdc, IntPtr rgn)
        {
            if (IsWindows) return SelectClipRgnNative(hdc, rgn);
            GdiObject o = null;
            // A zero or unknown handle removes the clip and returns 1 (NULLREGION). A known
            // region's rectangle is copied into the DC, since Rectangle is a struct.
            lock (objects) if (rgn != IntPtr.Zero) objects.TryGetValue(rgn, out o);
            Dc(hdc).Clip = o != null ? o.Region : (Rectangle?)null;
            return o != null ? 2 : 1;   // SIMPLEREGION, NULLREGION
        }
    }
}

// Makes the placeholder pictures the controls load as resources (gaps/002_App-group-*.md §5), under
// the names the code asks for: simple drawn strips and glyphs with the frame sizes the code cuts
// them into. The .resources files it writes are committed; run it again only to change them:
//   mcs -r:System.Drawing MakeResources.cs && mono MakeResources.exe   (in 002_App/resources)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Resources;

static class MakeResources
{
    static Bitmap Strip(int w, int h, int n, Color key, Action<Graphics, Rectangle, int> draw)
    {
        Bitmap b = new Bitmap(w * n, h);
        using (Graphics g = Graphics.FromImage(b))
        {
            g.Clear(key);
            for (int i = 0; i < n; i++) draw(g, new Rectangle(i * w, 0, w, h), i);
        }
        return b;
    }

    static Color Shade(int state)
    {
        switch (state % 4)
        {
            case 1: return Color.FromArgb(255, 240, 200);
            case 2: return Color.FromArgb(210, 210, 210);
            case 3: return Color.FromArgb(235, 235, 235);
            default: return Color.White;
        }
    }

    static void Box(Graphics g, Rectangle r, int state)
    {
        Rectangle box = new Rectangle(r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3);
        using (Brush b = new SolidBrush(Shade(state))) g.FillRectangle(b, box);
        g.DrawRectangle(state % 4 == 3 ? Pens.Gray : Pens.DimGray, box);
    }

    static void Check(Graphics g, Rectangle r, Pen p)
    {
        int x = r.X + r.Width / 4, y = r.Y + r.Height / 2;
        g.DrawLines(p, new Point[] { new Point(x, y), new Point(x + r.Width / 5, y + r.Height / 5), new Point(r.Right - r.Width / 4, r.Y + r.Height / 4) });
    }

    static void Arrow(Graphics g, Rectangle r, bool up, Brush b)
    {
        int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2, s = Math.Max(2, r.Width / 4);
        Point[] pts = up
            ? new Point[] { new Point(cx - s, cy + s / 2), new Point(cx + s, cy + s / 2), new Point(cx, cy - s / 2 - 1) }
            : new Point[] { new Point(cx - s, cy - s / 2), new Point(cx + s, cy - s / 2), new Point(cx, cy + s / 2 + 1) };
        g.FillPolygon(b, pts);
    }

    static void Write(string baseName, Dictionary<string, object> entries)
    {
        using (ResourceWriter w = new ResourceWriter(baseName + ".resources"))
            foreach (var kv in entries) w.AddResource(kv.Key, kv.Value);
        Console.WriteLine(baseName + ".resources");
    }

    static void Main()
    {
        Color teal = Color.FromArgb(0, 128, 128), magenta = Color.FromArgb(255, 0, 255);
        Pen checkPen = new Pen(Color.Black, 2);

        // 16x16 check boxes: unchecked, checked, indeterminate (x normal/hot/pressed/disabled).
        Bitmap checkBoxes = Strip(16, 16, 12, teal, (g, r, i) =>
        {
            Box(g, r, i);
            if (i / 4 == 1) Check(g, r, checkPen);
            if (i / 4 == 2) g.FillRectangle(Brushes.DimGray, r.X + 5, r.Y + 5, 6, 6);
        });
        Write("SharpLibrary.Resources.SortedListView", new Dictionary<string, object> { { "CheckBox", checkBoxes } });
        Write("SelreMex.Resources.SortedListView", new Dictionary<string, object> { { "CheckBox", checkBoxes } });

        Write("SharpLibrary.Resources.TreeView", new Dictionary<string, object> {
            { "StateImageList", Strip(16, 16, 4, teal, (g, r, i) => { if (i == 0) return; Box(g, r, 0); if (i == 2) Check(g, r, checkPen); if (i == 3) g.FillRectangle(Brushes.DimGray, r.X + 5, r.Y + 5, 6, 6); }) } });

        // 14x14 radio circles: normal, hot, pressed, disabled, then the same checked.
        Bitmap radios = Strip(14, 14, 8, Color.Transparent, (g, r, i) =>
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle c = new Rectangle(r.X + 1, r.Y + 1, 11, 11);
            using (Brush b = new SolidBrush(Shade(i))) g.FillEllipse(b, c);
            g.DrawEllipse(Pens.DimGray, c);
            if (i >= 4) g.FillEllipse(Brushes.Black, r.X + 4, r.Y + 4, 5, 5);
        });
        // 14x14 stock images for ImageButton (frame 0: a resize grip).
        Bitmap stock = Strip(14, 14, 4, Color.Transparent, (g, r, i) =>
        {
            for (int k = 0; k < 3; k++)
                g.DrawLine(Pens.DimGray, r.Right - 3 - 4 * k, r.Bottom - 2, r.Right - 2, r.Bottom - 3 - 4 * k);
        });
        // 19x19 arrow buttons: normal, hot, pressed.
        Func<bool, Bitmap> classic = up => Strip(19, 19, 3, magenta, (g, r, i) =>
        {
            Rectangle c = new Rectangle(r.X + 1, r.Y + 1, 16, 16);
            using (Brush b = new SolidBrush(Shade(i))) g.FillEllipse(b, c);
            g.DrawEllipse(Pens.Gray, c);
            Arrow(g, r, up, Brushes.DimGray);
        });
        Bitmap pattern = new Bitmap(8, 8);
        for (int y = 0; y < 8; y++) for (int x = 0; x < 8; x++) pattern.SetPixel(x, y, ((x + y) & 1) == 0 ? Color.White : Color.Black);
        Write("SharpLibrary.Resources.Controls", new Dictionary<string, object> {
            { "RadioImages", radios }, { "ClassicUpArrows", classic(true) }, { "ClassicDownArrows", classic(false) }, { "Pattern", pattern } });

        Func<string, Color, Bitmap> tag = (text, color) =>
        {
            Bitmap b = new Bitmap(14, 12);
            using (Graphics g = Graphics.FromImage(b))
            using (Font f = new Font(FontFamily.GenericSansSerif, 6.5f, FontStyle.Bold))
            using (Brush br = new SolidBrush(color))
            {
                g.Clear(Color.Transparent);
                g.DrawString(text, f, br, -1, 0);
            }
            return b;
        };
        Write("SelreMex.Resources.Controls", new Dictionary<string, object> {
            { "StockImages", stock }, { "TrueType", tag("TT", Color.SteelBlue) }, { "OpenType", tag("O", Color.DarkGreen) } });

        Write("SharpLibrary.Resources.CollapsibleBar", new Dictionary<string, object> {
            { "UpArrowImageList", classic(true) }, { "DownArrowImageList", classic(false) } });

        Bitmap close = Strip(10, 10, 1, Color.Transparent, (g, r, i) => { g.DrawLine(checkPen, 2, 2, 7, 7); g.DrawLine(checkPen, 7, 2, 2, 7); });
        Write("SharpLibrary.Resources.AdvancedComboBox", new Dictionary<string, object> { { "CloseImage", close } });

        Func<int, int, bool, Bitmap> gradient = (w, h, vertical) =>
        {
            Bitmap b = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(b))
            using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(0, 0, w, h), Color.White, Color.FromArgb(200, 200, 210), vertical ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical))
                g.FillRectangle(br, 0, 0, w, h);
            return b;
        };
        Bitmap fore = new Bitmap(16, 16);
        using (Graphics g = Graphics.FromImage(fore))
        using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(0, 0, 16, 16), Color.FromArgb(120, 200, 120), Color.FromArgb(30, 140, 30), LinearGradientMode.Vertical))
            g.FillRectangle(br, 0, 0, 16, 16);
        Write("SharpLibrary.Resources.ProgressBarEx", new Dictionary<string, object> {
            { "DefaultHorizontalBackground", gradient(16, 16, false) }, { "DefaultVerticalBackground", gradient(16, 16, true) }, { "DefaultForeground", fore } });

        // 16x17 pager arrows (PagerControl cuts its icons at that size): |< and <, black on magenta.
        Func<bool, Bitmap> page = first => Strip(16, 17, 1, magenta, (g, r, i) =>
        {
            if (first) g.FillRectangle(Brushes.Black, 4, 4, 2, 9);
            g.FillPolygon(Brushes.Black, new Point[] { new Point(11, 4), new Point(11, 13), new Point(first ? 6 : 6, 8) });
        });
        Write("SharpLibrary.Resources.Pager", new Dictionary<string, object> { { "FirstPage", page(true) }, { "PreviousPage", page(false) } });

        Func<int, int, Bitmap> track = (w, h) =>
        {
            Bitmap b = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.Transparent);
                Rectangle groove = w > h ? new Rectangle(2, h / 2 - 2, w - 4, 4) : new Rectangle(w / 2 - 2, 2, 4, h - 4);
                g.FillRectangle(Brushes.Gainsboro, groove);
                g.DrawRectangle(Pens.Gray, groove);
            }
            return b;
        };
        Func<int, int, Bitmap> thumbs = (w, h) => Strip(w, h, 4, Color.Transparent, (g, r, i) =>
        {
            Rectangle t = new Rectangle(r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3);
            using (Brush b = new SolidBrush(i == 1 ? Color.FromArgb(120, 170, 230) : i == 2 ? Color.FromArgb(60, 110, 190) : i == 3 ? Color.Silver : Color.FromArgb(90, 140, 210))) g.FillRectangle(b, t);
            g.DrawRectangle(Pens.Navy, t);
        });
        Write("SharpLibrary.Resources.SkinnedSlider", new Dictionary<string, object> {
            { "HorizontalBackground", track(150, 15) }, { "HorizontalTracker", thumbs(13, 15) },
            { "VerticalBackground", track(15, 150) }, { "VerticalTracker", thumbs(15, 13) } });

        // A 32x32 cursor (four-way move arrows), as a .cur file.
        using (Bitmap cur = new Bitmap(32, 32))
        {
            using (Graphics g = Graphics.FromImage(cur))
            {
                g.Clear(Color.Transparent);
                g.FillRectangle(Brushes.Black, 15, 4, 2, 24);
                g.FillRectangle(Brushes.Black, 4, 15, 24, 2);
                Arrow(g, new Rectangle(10, 0, 12, 10), true, Brushes.Black);
                Arrow(g, new Rectangle(10, 22, 12, 10), false, Brushes.Black);
            }
            WriteCursor("SharpLibrary.Resources.Move.cur", cur, 16, 16);
        }
    }

    static void WriteCursor(string path, Bitmap bmp, int hotX, int hotY)
    {
        int w = bmp.Width, h = bmp.Height;
        int maskStride = ((w + 31) / 32) * 4;
        using (BinaryWriter o = new BinaryWriter(File.Create(path)))
        {
            int xorSize = w * h * 4, andSize = maskStride * h, dib = 40 + xorSize + andSize;
            o.Write((short)0); o.Write((short)2); o.Write((short)1);
            o.Write((byte)w); o.Write((byte)h); o.Write((byte)0); o.Write((byte)0);
            o.Write((short)hotX); o.Write((short)hotY); o.Write(dib); o.Write(6 + 16);
            o.Write(40); o.Write(w); o.Write(h * 2); o.Write((short)1); o.Write((short)32);
            o.Write(0); o.Write(xorSize + andSize); o.Write(0); o.Write(0); o.Write(0); o.Write(0);
            for (int y = h - 1; y >= 0; y--)
                for (int x = 0; x < w; x++) { Color c = bmp.GetPixel(x, y); o.Write(c.B); o.Write(c.G); o.Write(c.R); o.Write(c.A); }
            for (int y = h - 1; y >= 0; y--)
            {
                byte[] row = new byte[maskStride];
                for (int x = 0; x < w; x++) if (bmp.GetPixel(x, y).A == 0) row[x / 8] |= (byte)(0x80 >> (x % 8));
                o.Write(row);
            }
        }
        Console.WriteLine(path);
    }
}

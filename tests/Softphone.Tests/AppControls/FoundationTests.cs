// Issue 12: App.Controls builds on its shared types, helpers, resources and the win32 stand-in.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Bands;
using App.Controls;
using Imaging;
using Xunit;

namespace AppControls.Tests
{
    public class FoundationTests
    {
        static string LibraryDir { get { return Path.GetDirectoryName(new Uri(typeof(ImageButton).Assembly.CodeBase).LocalPath); } }

        [Fact]
        public void DllMapConfigAndStubSitNextToTheLibrary()
        {
            string config = Path.Combine(LibraryDir, "App.Controls.dll.config");
            Assert.True(File.Exists(config), config);
            Assert.Contains("uxtheme.dll", File.ReadAllText(config));
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Assert.True(File.Exists(Path.Combine(LibraryDir, "libwin32stub.so")));
        }

        [Fact]
        public void NativeCallsReachTheStandIn()
        {
            // uxtheme and user32 entry points answer as Windows with visual styles off.
            Assert.Equal(IntPtr.Zero, SettingsHelper.OpenThemeData(IntPtr.Zero, "BUTTON"));
            Assert.False(GdiNative.IsThemeActive());
            Assert.Equal(0, I.SettingsHelper.A());
            using (var c = new Control())
            {
                c.CreateControl();
                Assert.Equal(0, j.GdiNative.SendMessage(c.Handle, 0x0400, 0, 0));
            }
        }

        [Fact]
        public void WordPackingAndPoints()
        {
            int l = GdiNative.MakeLParam(10, -3);
            Assert.Equal(10, GdiNative.LoWord(l));
            Assert.Equal(new Point(10, -3), GdiNative.GetPointFromLParam(l));
            Assert.Equal(new Point(10, -3), j.GdiNative.djb(l));
            Assert.Equal(-120, GdiNative.GetWheelDelta(GdiNative.MakeLong(0, -120)));
            Assert.Equal(l, j.GdiNative.a(10, -3));
        }

        [Fact]
        public void NativeRectNamesAgree()
        {
            var r = NativeRect.FromRectangle(new Rectangle(10, 20, 30, 40));
            Assert.Equal(40, r.Right);
            Assert.Equal(r.Right, r.right);
            Assert.Equal(r.Right, r.B);
            Assert.Equal(new Rectangle(10, 20, 30, 40), Imaging.RectangleConverter.ToRectangle(r));
            Assert.Equal(new Rectangle(0, 0, 30, 40), Imaging.RectangleConverter.ToOriginRectangle(r));
        }

        [Fact]
        public void ClientRectOfAManagedControlComesFromWinForms()
        {
            using (var c = new Control { Size = new Size(50, 30) })
            {
                var r = new NativeRect();
                Assert.True(GdiNative.GetClientRect(c.Handle, ref r));
                Assert.Equal(new Rectangle(0, 0, 50, 30), r.ToRectangle());
            }
        }

        [Fact]
        public void ColorsConvertToColorRef()
        {
            Assert.Equal(0x00332211, ColorUtility.GetBGR(Color.FromArgb(0x11, 0x22, 0x33)));
            Assert.Equal(ColorUtility.GetBGR(Color.Red), ColorUtility.ToWin32(Color.Red));
            Assert.Equal(Color.FromArgb(60, 60, 60), ColorUtility.Lighter(Color.FromArgb(10, 10, 10), 50));
            Assert.Equal(Color.FromArgb(0, 0, 0), ColorUtility.Darker(Color.FromArgb(10, 10, 10), 50));
            var theme = App.Theming.ThemeColors.CreateDefault();
            Assert.Equal(SystemColors.Control, theme.ControlColor());
        }

        [Theory]
        [InlineData("SelreMex.Resources.Controls", "StockImages")]
        [InlineData("SharpLibrary.Resources.Controls", "RadioImages")]
        [InlineData("SharpLibrary.Resources.SortedListView", "CheckBox")]
        [InlineData("SharpLibrary.Resources.AdvancedComboBox", "CloseImage")]
        [InlineData("SharpLibrary.Resources.Pager", "FirstPage")]
        [InlineData("SharpLibrary.Resources.ProgressBarEx", "DefaultForeground")]
        [InlineData("SharpLibrary.Resources.SkinnedSlider", "HorizontalTracker")]
        [InlineData("SharpLibrary.Resources.CollapsibleBar", "UpArrowImageList")]
        [InlineData("SharpLibrary.Resources.TreeView", "StateImageList")]
        public void PlaceholderResourcesLoadUnderTheirNames(string baseName, string name)
        {
            Bitmap b = ResourceLoader.LoadBitmap(typeof(ImageButton), baseName, name);
            Assert.NotNull(b);
            Assert.True(b.Width > 0 && b.Height > 0);
        }

        [Fact]
        public void MissingResourceGivesNull()
        {
            Assert.Null(ResourceLoader.LoadBitmap(null, "No.Such.Set", "X"));
        }

        [Fact]
        public void MoveCursorShips()
        {
            using (Stream s = typeof(ImageButton).Assembly.GetManifestResourceStream("SharpLibrary.Resources.Move.cur"))
            {
                Assert.NotNull(s);
                using (var cursor = new Cursor(s)) Assert.NotNull(cursor);
            }
        }

        [Fact]
        public void TextIsMeasuredAndPlaced()
        {
            using (var font = new Font(FontFamily.GenericSansSerif, 9f))
            {
                Size one = GdiTextHelper.MeasureText("W", font);
                Size three = GdiTextHelper.MeasureText("WWW", font);
                Assert.True(one.Width > 0 && one.Height > 0);
                Assert.True(three.Width > one.Width * 2);
                int height;
                var abc = new e.CharAbc();
                GdiTextHelper.GetStringMetrics(font, "WWW", out height, ref abc);
                Assert.True(height > 0 && abc.abcB > 0);
                var bounds = new Rectangle(0, 0, 100, 20);
                abc = new e.CharAbc { abcB = 40 };
                GdiTextHelper.AdjustPosition(ref bounds, ContentAlignment.MiddleCenter, ref abc);
                Assert.Equal(30, bounds.Left);
                bounds = new Rectangle(0, 0, 100, 20);
                GdiTextHelper.AdjustPosition(ref bounds, ContentAlignment.MiddleRight, ref abc);
                Assert.Equal(60, bounds.Left);
            }
        }

        [Fact]
        public void LabelTextIsDrawn()
        {
            using (var bmp = new Bitmap(120, 30))
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, 10f))
            {
                g.Clear(Color.White);
                GdiTextHelper.DrawLabel(g, new Rectangle(0, 0, 120, 30), "Hello", font, Color.Black, Color.Gray, true, ContentAlignment.MiddleCenter);
                Assert.True(Pixels.Count(bmp, c => c.R < 128) > 10);
            }
        }
    }

    static class Pixels
    {
        public static int Count(Bitmap b, Func<Color, bool> test)
        {
            int n = 0;
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < b.Width; x++)
                    if (test(b.GetPixel(x, y))) n++;
            return n;
        }

        /// <summary>Paints a control's client area (background and content) into a bitmap.</summary>
        public static Bitmap Paint(Control c)
        {
            var bmp = new Bitmap(Math.Max(1, c.Width), Math.Max(1, c.Height));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                var args = new PaintEventArgs(g, new Rectangle(Point.Empty, c.Size));
                typeof(Control).GetMethod("OnPaintBackground", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { args });
                typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { args });
            }
            return bmp;
        }

        public static void Raise(Control c, string method, EventArgs e)
        {
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }
    }
}

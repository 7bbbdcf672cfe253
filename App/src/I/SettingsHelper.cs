// Theme (uxtheme) wrappers the controls call, under the readable names and the obfuscated A
// overloads. The uxtheme entry points keep their Windows declaration; a theme is opened only
// when GdiNative.IsThemeActive() (never under Mono, where stubs/win32 answers "no theme" as well),
// and drawing with a theme goes through VisualStyleRenderer.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Bands;
using App.Controls;

namespace I
{
    public partial class SettingsHelper
    {
        protected SettingsHelper() { }

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, EntryPoint = "OpenThemeData")]
        private static extern IntPtr OpenThemeDataNative(IntPtr hWnd, string classList);
        [DllImport("uxtheme.dll", EntryPoint = "CloseThemeData")]
        private static extern int CloseThemeDataNative(IntPtr hTheme);
        [DllImport("uxtheme.dll", EntryPoint = "DrawThemeBackground")]
        private static extern int DrawThemeBackgroundNative(IntPtr hTheme, IntPtr hdc, int partId, int stateId, ref NativeRect rect, ref NativeRect clip);

        /// <summary>Opens the theme data of a window class ("BUTTON", "COMBOBOX", ...); zero when
        /// no theme is active.</summary>
        public static IntPtr OpenThemeData(IntPtr hWnd, string classList)
        {
            if (!j.GdiNative.IsThemeActive()) return IntPtr.Zero;
            try { return OpenThemeDataNative(hWnd, classList); }
            catch (Exception) { return IntPtr.Zero; }
        }
        public static IntPtr OpenTheme(IntPtr hWnd, string classList) { return OpenThemeData(hWnd, classList); }
        public static IntPtr OpenThemeClass(IntPtr hWnd, string classList) { return OpenThemeData(hWnd, classList); }
        public static IntPtr A(IntPtr hWnd, string classList) { return OpenThemeData(hWnd, classList); }

        public static void CloseThemeData(IntPtr hTheme)
        {
            if (hTheme == IntPtr.Zero) return;
            try { CloseThemeDataNative(hTheme); } catch (Exception) { }
        }
        public static void CloseTheme(IntPtr hTheme) { CloseThemeData(hTheme); }
        public static void CloseThemeClass(IntPtr hTheme) { CloseThemeData(hTheme); }
        public static void A(IntPtr hTheme) { CloseThemeData(hTheme); }

        public static bool IsThemeActive() { return j.GdiNative.IsThemeActive(); }
        /// <summary>IsThemeActive as an int (the obfuscated form).</summary>
        public static int A() { return IsThemeActive() ? 1 : 0; }

        /// <summary>DrawThemeBackground on a device context.</summary>
        public static int A(IntPtr hTheme, IntPtr hdc, int partId, int stateId, ref NativeRect rect, ref NativeRect clip)
        {
            if (hTheme == IntPtr.Zero) return 0;
            try { return DrawThemeBackgroundNative(hTheme, hdc, partId, stateId, ref rect, ref clip); }
            catch (Exception) { return 0; }
        }

        /// <summary>Draws a theme part on a Graphics; the state is the ArrowState (0-based; the theme
        /// state ids start at 1).</summary>
        public static void DrawThemeBackground(IntPtr hTheme, int partId, Graphics g, Rectangle rect, int stateId)
        {
            if (hTheme == IntPtr.Zero || g == null) return;
            IntPtr hdc = g.GetHdc();
            try
            {
                NativeRect r = NativeRect.FromRectangle(rect);
                A(hTheme, hdc, partId, stateId, ref r, ref r);
            }
            finally { g.ReleaseHdc(hdc); }
        }
        public static void DrawThemeBackground(IntPtr hTheme, ButtonThemeParts part, Graphics g, Rectangle rect, ArrowState state)
        {
            DrawThemeBackground(hTheme, (int)part, g, rect, (int)state + 1);
        }
        public static void DrawThemeBackground(IntPtr hTheme, FlatComboBox.ButtonThemeParts part, Graphics g, Rectangle rect, ArrowState state)
        {
            DrawThemeBackground(hTheme, (int)part, g, rect, (int)state + 1);
        }
        /// <summary>Draws a progress-bar part (PP_*) for a theme part/state.</summary>
        public static void DrawBackground(IntPtr hTheme, Graphics g, Rectangle rect, PART part, ThemePart state)
        {
            DrawThemeBackground(hTheme, (int)part, g, rect, 1);
        }
        public static void A(IntPtr hTheme, Graphics g, Rectangle rect, ArrowState state)
        {
            DrawThemeBackground(hTheme, 1, g, rect, (int)state + 1);
        }
    }
}

/// <summary>The same wrappers under their unqualified name, for files that don't import I.</summary>
public class SettingsHelper : I.SettingsHelper
{
    protected SettingsHelper() { }
}

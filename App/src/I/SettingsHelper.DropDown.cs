// SettingsHelper members the drop-downs and lists call: GDI object and library release, and the
// themed check box and header of ExtendedListView (reached only while themes are active).
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using App.Controls;

namespace I
{
    public partial class SettingsHelper
    {
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        private static extern int FreeLibraryNative(IntPtr module);

        /// <summary>Draws a BUTTON part (the list's check box) in a state (0-based).</summary>
        public static void DrawBackground(IntPtr hTheme, ButtonPart part, Graphics g, Rectangle rect, ArrowState state)
        {
            DrawThemeBackground(hTheme, (int)part, g, rect, (int)state + 1);
        }

        /// <summary>Draws a HEADER item (HP_HEADERITEM) in a state (0-based).</summary>
        public static void DrawHeader(IntPtr hTheme, Graphics g, Rectangle rect, ArrowState state)
        {
            DrawThemeBackground(hTheme, 1, g, rect, (int)state + 1);
        }

        public static bool DeleteObject(IntPtr h) { return j.GdiNative.DeleteObject(h); }

        public static bool FreeLibrary(IntPtr module)
        {
            return module != IntPtr.Zero && j.GdiNative.IsWindows && FreeLibraryNative(module) != 0;
        }
    }
}

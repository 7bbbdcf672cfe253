// SettingsHelper members StatusBarEx and CollapsibleBar call: the status bar's themed background
// (part 0, state 0) and the explorer-bar theme of the current visual style.
using System;
using System.Drawing;
using App.Controls;

namespace I
{
    public partial class SettingsHelper
    {
        public static void DrawThemeBackground(IntPtr hTheme, Graphics g, Rectangle rect)
        {
            DrawThemeBackground(hTheme, 0, g, rect, 0);
        }

        /// <summary>
        /// The shell style file of the current visual style, when visual styles are on; empty
        /// otherwise (and always off Windows, where there are none).
        /// </summary>
        public static string GetThemePath()
        {
            if (!global::j.GdiNative.IsThemeActive()) return string.Empty;
            string theme = System.Windows.Forms.VisualStyles.VisualStyleInformation.IsEnabledByUser
                ? System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsSupported ? System.Windows.Forms.VisualStyles.VisualStyleInformation.ColorScheme : null : null;
            if (string.IsNullOrEmpty(theme)) return string.Empty;
            string dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Resources\\Themes");
            string path = System.IO.Path.Combine(dir, "Luna\\Shell\\" + theme + "\\shellstyle.dll");
            return System.IO.File.Exists(path) ? path : string.Empty;
        }

        /// <summary>
        /// Loads an explorer-bar theme from a shell style file. Reading the UIFILE of a shellstyle
        /// DLL is not done here: there is no theme, and the bar draws its own look.
        /// </summary>
        public static Theme LoadTheme(string path, bool userLoaded)
        {
            return null;
        }

        /// <summary>Whether this is the Windows XP the explorer-bar look was made for.</summary>
        public static bool IsOriginalPlatform()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor >= 1;
        }
    }
}

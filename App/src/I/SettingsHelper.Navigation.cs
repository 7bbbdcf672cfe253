// SettingsHelper members NavigationPane picks its XP colour-scheme colours with: the current
// visual style (theme file, colour scheme, size) and whether controls are drawn with it.
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace I
{
    public partial class SettingsHelper
    {
        /// <summary>GetCurrentThemeName: false (and empty names) when no visual style is on.</summary>
        public static bool GetCurrentVisualStyle(out string themeName, out string colorScheme, out string size)
        {
            themeName = colorScheme = size = string.Empty;
            if (!VisualStyleInformation.IsSupportedByOS || !VisualStyleInformation.IsEnabledByUser || !VisualStyleRenderer.IsSupported)
                return false;
            themeName = VisualStyleInformation.DisplayName;
            colorScheme = VisualStyleInformation.ColorScheme;
            size = VisualStyleInformation.Size;
            return true;
        }

        /// <summary>Whether the application draws its controls with visual styles.</summary>
        public static bool UseVisualStyle
        {
            get { return Application.RenderWithVisualStyles; }
        }
    }
}

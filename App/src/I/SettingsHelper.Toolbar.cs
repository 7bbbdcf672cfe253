// SettingsHelper member the floating toolbar window sizes its frame by: whether a theme is on.
namespace I
{
    public partial class SettingsHelper
    {
        public static bool dkk() { return IsThemeActive(); }
    }
}

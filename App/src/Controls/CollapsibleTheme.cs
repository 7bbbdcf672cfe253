// Theme: the skin of a CollapsibleBar (an XP explorer-bar look: background, title images and
// colours, expand/collapse icons, border widths) and ThemeSkin, the picture of a panel body.
// SettingsHelper.LoadTheme fills one from a shell style; with none, the bar draws itself.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>How a skin picture fills its area.</summary>
    public enum ThemeAssets { Tile, CenterImage, Stretch }

    public class ThemeSkin : IDisposable
    {
        private Bitmap image;
        private ThemeAssets layout = ThemeAssets.Tile;

        public ThemeSkin(Bitmap image, ThemeAssets layout)
        {
            this.image = image;
            this.layout = layout;
        }

        public Bitmap BackgroundImage { get { return this.image; } }
        public ThemeAssets BackgroundDisplayStyle { get { return this.layout; } }
        public Bitmap GetImage() { return this.image; }
        public ThemeAssets GetImageLayout() { return this.layout; }

        public void Dispose()
        {
            if (this.image != null) this.image.Dispose();
            this.image = null;
        }
    }

    public class Theme : IDisposable
    {
        public bool IsModified;
        public ThemeSkin BackgroundImage;
        public Color BackgroundBeginColor = SystemColors.Control;
        public Color BackgroundEndColor = SystemColors.Control;
        public LinearGradientMode BackgroundGradientMode = LinearGradientMode.Vertical;
        public Color BorderColor = SystemColors.ControlDark;
        public Color PressedBorderColor = SystemColors.ControlDark;
        public Padding BorderWidths = new Padding(1);
        public int FirstPanelOffset = 12;
        public Bitmap TitleImage;
        public Bitmap PressedTitleImage;
        public Color TextColor = SystemColors.ControlText;
        public Color HotTextColor = SystemColors.HotTrack;
        public Color PressedTextColor = SystemColors.ControlText;
        public Color PressedHotTextColor = SystemColors.HotTrack;
        public ImageStrip NormalIcons;
        public ImageStrip PressedIcons;
        public ImageStrip NormalCollapseIcons;
        public ImageStrip PressedCollapseIcons;
        private ThemeSkin expandedSkin;
        private ThemeSkin collapsedSkin;
        private Color expandedBackColor = SystemColors.Window;
        private Color expandedForeColor = SystemColors.WindowText;
        private Color collapsedBackColor = SystemColors.Window;
        private Color collapsedForeColor = SystemColors.WindowText;

        public ThemeSkin GetExpandedSkin() { return this.expandedSkin; }
        public ThemeSkin GetCollapsedSkin() { return this.collapsedSkin; }
        public Color GetExpandedBackColor() { return this.expandedBackColor; }
        public Color GetExpandedForeColor() { return this.expandedForeColor; }
        public Color GetCollapsedBackColor() { return this.collapsedBackColor; }
        public Color GetCollapsedForeColor() { return this.collapsedForeColor; }

        public void Dispose()
        {
            if (this.BackgroundImage != null) this.BackgroundImage.Dispose();
            if (this.expandedSkin != null) this.expandedSkin.Dispose();
            if (this.collapsedSkin != null) this.collapsedSkin.Dispose();
            if (this.TitleImage != null) this.TitleImage.Dispose();
            if (this.PressedTitleImage != null) this.PressedTitleImage.Dispose();
        }
    }
}

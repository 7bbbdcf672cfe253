// Enums that several App.Controls files share and no file defines.
// Members are every name any App.Controls file uses; synonyms share one value, as the code implies.
using System;

namespace App.Controls
{
    /// <summary>Visual state of a button part. (int)state is the frame index in the state image
    /// strips (normal, hot, pressed, disabled); +4 gives the checked variant, +8 the mixed one.</summary>
    public enum ArrowState
    {
        Normal = 0, A = 0, Enabled = 0,
        Hot = 1, Hover = 1, a = 1, Highlighted = 1,
        Pressed = 2, Pushed = 2, B = 2, Down = 2, Selected = 2,
        Disabled = 3, b = 3,
        Focused = 16, Focus = 16,
        Blur = 17,
    }

    /// <summary>Drawing style of buttons, arrows and frames.</summary>
    public enum ArrowStyle
    {
        Default = 0, Standard = 0, Normal = 0, A = 0, Classic = 0,
        Flat = 1, a = 1,
        Themed = 2, System = 2, WindowsXP = 2, XP = 2, B = 2,
        Gradient = 3,
        PushButton = 4,
        Checkbox = 5,
    }

    /// <summary>Where a button or its image sits.</summary>
    public enum ButtonAlignment
    {
        Default = 0,
        Left = 1, A = 1,
        Right = 2, a = 2,
    }

    /// <summary>Border style of a BorderedControl (pixels: None 0, Fixed/FixedSingle 1,
    /// Fixed3D 2, FixedDouble/Sunken 3, Raised 5).</summary>
    public enum AppearanceSettings
    {
        None = 0, Default = 0,
        Fixed = 1,
        FixedSingle = 2,
        Fixed3D = 3,
        FixedDouble = 4,
        Sunken = 5,
        Raised = 6,
    }

    /// <summary>Stock image index of an ImageButton (frames of the StockImages strip).</summary>
    public enum GripCursor
    {
        Unknown = -1,
        Resize = 0,
    }

    /// <summary>How ImageStrip flips a frame.</summary>
    [Flags]
    public enum FlipMode
    {
        None = 0, A = 0,
        FlipX = 1,
        FlipY = 2,
    }

    /// <summary>ImageButton property that changed.</summary>
    public enum ButtonExProperty
    {
        StockImage, Layout, g = Layout, Align = Layout, Alignment = Layout, DrawBorder, RenderMode,
        DisabledTextColor, FocusRingThick, TextPadding, ImagePadding, UseSystemColors,
        BackColor, ForeColor, HoverBackColor, HighlightColor, PressedForeColor, PressedBackColor,
    }

    /// <summary>ImageItem property that changed.</summary>
    public enum ItemProperty { Text, Image, ImageIndex, Tag, BackColor }

    /// <summary>ImageStrip property that changed.</summary>
    public enum SkinChangeArgs { Size, TransparentColor, Images }

    /// <summary>BorderedControl property that changed.</summary>
    public enum ControlProperty { BorderStyle }

    public delegate void PropertyChangedHandler6(object sender, ControlProperty property);
    public delegate void ButtonChangedHandler(ImageButton sender, ButtonExProperty property);
    public delegate void ItemPropertyChangedHandler(object sender, ItemProperty property);
    public delegate void ImageChangedHandler(ImageStrip sender, SkinChangeArgs property);
}

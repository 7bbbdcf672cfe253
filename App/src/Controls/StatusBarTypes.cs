// Enums and delegates of StatusBarEx and StatusPanel.
namespace App.Controls
{
    /// <summary>StatusPanel property that changed.</summary>
    public enum StatusPanelProperty
    {
        AccentColor, Alignment, AutoSize, BackColor, BorderColor, BorderStyle, HighlightColor, HostControl, Image,
        MaxWidth, MinWidth, Name, Text, TextColor, Width,
    }

    /// <summary>The border of one status panel.</summary>
    public enum PanelBorderStyle { Flat, Sunken, Raised, Etched, Colored }

    /// <summary>StatusBarEx property that changed.</summary>
    public enum PropertyKind
    {
        AllowResize, AutoHeight, BorderColor, GradientEndColor, GradientStartColor, Highlighted, HorizontalPadding,
        ImageList, PanelBackColor, PanelSpacing, ShowBorder, UseSystemColors, VerticalPadding,
    }

    public delegate void PropertyChangedHandler13(object sender, PropertyKind property);

    public delegate void StatusPanelChangedHandler(object sender, StatusPanelProperty property);
}

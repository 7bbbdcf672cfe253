// Enums and delegates of CollapsibleBar and CollapsiblePanel.
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>How the splitter under a panel resizes: the panel and its neighbour, or the panel alone.</summary>
    public enum BarMode { ResizeNeighbor, ResizeSelf }

    /// <summary>Whether a panel is expanded or collapsed.</summary>
    public enum DockState { Expanded, Collapsed }

    /// <summary>CollapsibleBar property that changed.</summary>
    public enum BarEvent
    {
        AllowDrag, AnimationSpeed, BackImage, BackImageTransparentColor, BarMode, BorderColor, DisplayMode,
        GradientColor, IconListAlt, IconListSmall, ImageOffsetX, ImageOffsetY, IndentColor, IndentWidth, LeftMargin,
        PanelHeight, PanelOffset, PanelSpacing, Panels, RightMargin, ScrollPosition, SelectedColor, ShowBorder,
        ShowIndent, Style, SystemDarkColor, TextColor, ThemeChanged, TitleFallbackColor, TitleFont,
        TitleGradientColor, TitleIconList, TitleIconListAlt, TitleTextColor, UseSystemColors,
    }

    /// <summary>CollapsiblePanel property that changed.</summary>
    public enum StateProperty
    {
        AnimationEnabled, AutoHide, BackgroundImage, BodyPadding, BorderColor, BorderWidth, ButtonBackColor,
        ButtonForeColor, Caption, CaptionFont, CollapsedStyle, Collapsible, DockState, Expanded, ExpandedStyle,
        HighlightColor, HoverEffect, OffsetX, OffsetY, Side, TitleBackColor, TitleForeColor, TransparentColor,
    }

    /// <summary>Where a point falls on a CollapsibleBar.</summary>
    public enum HitArea3 { None, Title, Splitter }

    /// <summary>What the mouse is doing over a CollapsibleBar.</summary>
    public enum DragState { None, OverPanel, OverSplitter, Dragging }

    public delegate void BarHandler(CollapsibleBar sender, BarEvent e);

    public delegate void PanelMouseEventHandler(CollapsiblePanel panel, MouseEventArgs e);

    public delegate void ChangeHandler(object sender, StateProperty property);
}

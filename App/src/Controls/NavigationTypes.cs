// Enums and delegates of the navigation host, its stacks and their panes (NavigationHost,
// NavigationStack, NavigationPane).
namespace App.Controls
{
    /// <summary>How a NavigationStack fits its panes: None shares its height among them, Auto
    /// stacks them at their own heights and scrolls.</summary>
    public enum ScrollMode { None, Auto }

    /// <summary>Border of a NavigationStack; with None a pane resize moves only the pane above.</summary>
    public enum BorderStyle2 { None, FixedSingle }

    /// <summary>NavigationStack property that changed.</summary>
    public enum NavigationPanelProperty
    {
        TitleColor, BorderStyle, PanelTitle, ShowHeader, ScrollMode, Description, Expanded, ItemIndex, Spacing,
    }

    /// <summary>NavigationPane property that changed.</summary>
    public enum NavigationSubPanelProperty
    {
        SelectedIndex, BackgroundGradient, TitleForeColor, TitleHeight, SplitterHeight, SplitterColor, TitleText,
        BorderTopColor, BorderBottomColor, TitleGradient, IsTitleShown, Expanded, MinimumHeight,
    }

    public delegate void PanelChangedHandler(NavigationStack sender, NavigationPanelProperty property);
}

namespace App.Controls
{
    /// <summary>What a NavigationBar shows of the chosen list entry: the whole item or one of its
    /// sub-items.</summary>
    public enum SelectionMode2 { Item, SubItem }

    /// <summary>NavigationBar property that changed.</summary>
    public enum NavigationProperty { Mode, SelectedIndex }

    public delegate void SelectionChangedHandler(NavigationBar sender, NavigationProperty property);
}

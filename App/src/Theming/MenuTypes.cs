// Enums and delegates of the themed menus (ContextMenuComponent, OwnerDrawMenuItem, MenuHost).
using System;

namespace App.Theming
{
    /// <summary>ContextMenuComponent property that changed.</summary>
    public enum PropertyName
    {
        AnimationDuration, BackgroundColor, BackgroundImage, BorderColor, ControlTextColor, DarkShadowColor,
        DisabledColor, DisabledTextColor, Enabled, Font, GradientColor, GradientMode, HighlightColor, HoverColor,
        ImageList, IsHighlighted, SelectedIndex, SelectionColor, SeparatorColor, ShadowColor, ShowImages, Style,
        TextColor,
    }

    /// <summary>How a ContextMenuComponent paints: Default is flat, Themed adds the gradient image margin.</summary>
    public enum MenuStyle { Default, Themed }

    /// <summary>OwnerDrawMenuItem property that changed.</summary>
    public enum ShortcutMenuItemProperty
    {
        Text, Image, ImageIndex, Shortcut, ShowShortcut, Visible, Enable, Checked, Break, OwnerDraw, GroupIndex,
        Font, Owner, Tag,
    }

    /// <summary>How menus of the application are painted.</summary>
    public enum MenuAppearance { Themed, Custom, Alternate }

    public delegate void MenuPropertyChangedEventHandler(ContextMenuComponent sender, PropertyName property);

    public delegate void PropertyChangedHandler(object sender, ShortcutMenuItemProperty property);

    /// <summary>Sub items of an OwnerDrawMenuItem.</summary>
    public class MenuItemCollection : global::G.MenuItemCollection
    {
    }
}

namespace G
{
    using System.Collections;
    using App.Theming;

    /// <summary>The items of a ContextMenuComponent or of an OwnerDrawMenuItem.</summary>
    public class MenuItemCollection : CollectionBase
    {
        public int Add(OwnerDrawMenuItem item) { return this.List.Add(item); }
        public void Insert(int index, OwnerDrawMenuItem item) { this.List.Insert(index, item); }
        public void Remove(OwnerDrawMenuItem item) { this.List.Remove(item); }
        public int IndexOf(OwnerDrawMenuItem item) { return this.List.IndexOf(item); }
        public OwnerDrawMenuItem GetItem(int index) { return (OwnerDrawMenuItem)this.List[index]; }
        public OwnerDrawMenuItem this[int index] { get { return this.GetItem(index); } }
    }
}

// Types the drop-down boxes (DropDownBox, DropDownForm, DropDownHost, PopupForm and the boxes built
// on them) share and no file defines: property keys, events, popup alignment and close gestures.
using System;

namespace App.Controls
{
    /// <summary>DropDownBox property that changed (obfuscated keys; DatePicker adds TextColor).</summary>
    public enum PropertyChangedArgs
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U,
        a, b, c, d, e, f, g, h, i, j, k, l, m, n, o, p, q, r, s, t, u,
        TextColor,
    }

    public delegate void PropertyChangedHandler10(object sender, PropertyChangedArgs property);

    /// <summary>DropDownHost property that changed.</summary>
    public enum DropDownProperty { A, B, C, D, G, I, a, b, c, d, f, h }

    /// <summary>DropDownHost's property-change event (raised with a DropDownProperty).</summary>
    public delegate void PropertyChangedEventHandler(object sender, DropDownProperty property);

    /// <summary>An item was chosen in a popup; the position says whether it stays open.</summary>
    public delegate void ItemChosenEventHandler(PopupPosition e);

    /// <summary>Where a popup's sizing grip sits: A (and Default) at the bottom right.</summary>
    public enum Alignment
    {
        A = 0, Default = 0,
        Left = 1,
    }

    /// <summary>The gesture on a popup's content that closes it (DropDownBox.ButtonStyle,
    /// DropDownHost's border): a click (Default/A/Simple, or Single as DatePicker names it),
    /// a double click (DoubleClick, Double), a left or right button release, the mouse entering
    /// it (Hover), or none.</summary>
    public enum BorderKind
    {
        Default = 0, A = 0, Simple = 0, Single = 0,
        DoubleClick = 1, Double = 1,
        LeftClick = 2,
        RightClick = 3,
        Hover = 4,
        None = 10,
    }
}

// Namespaces DropDownBox imports; their types have since moved into App.Controls.
namespace g { internal static class NamespaceAnchor { } }
namespace K { internal static class NamespaceAnchor { } }

// Types the owner-drawn list boxes raise and no file defines: property keys and events.
namespace App.Controls
{
    /// <summary>OwnerDrawListBox property that changed.</summary>
    public enum ListBoxChange
    {
        BottomPadding, FocusBorderColor, HighlightColor, ImageIndent, ImageList, ImageTextGap,
        ItemPainter, SelectedForeColor, TextIndent, TopPadding, UseSystemColors,
    }

    public delegate void ItemDrawHandler(object sender, ListBoxChange property);

    /// <summary>ColorListBox property that changed.</summary>
    public enum ListProperty { A, B, C, D, a, b, c }

    public delegate void ListPropertyChangeHandler(object sender, ListProperty property);

    /// <summary>RadioListBox property that changed.</summary>
    public enum ListPropertyKind { AllowDeselect, CheckImage, CurrentIndex, HighlightCircle }

    public delegate void ListPropertyChangedHandler(object sender, ListPropertyKind property);

    /// <summary>CheckedListBoxEx property that changed.</summary>
    public enum CheckBoxProperty { AutoColors, FocusBorderColor, ImageSource, Renderer, SelectionBackColor, UseVisualStyle }

    public delegate void StateChangedHandler(object sender, CheckBoxProperty property);
}

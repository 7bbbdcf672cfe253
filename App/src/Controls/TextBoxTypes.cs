// Enums and delegates of the text, spin and time boxes.
// Synonyms the files use share one value.
using System;

namespace App.Controls
{
    /// <summary>A part of a time: the one under the caret, or the whole time (All).</summary>
    public enum TimePart { None, Hour, Minute, Second, AmPm, Designator = AmPm, All }

    /// <summary>A part of a long date.</summary>
    public enum LongDatePart { None, DayOfWeek, Day, Month, Year }

    /// <summary>A part of a short date.</summary>
    public enum ShortDatePart { None, Day, Month, Year }

    /// <summary>One of the four fields of an IP address, or all of them.</summary>
    public enum AddressField { None, First, Second, Third, Fourth, All }

    /// <summary>The IpAddressBox property that changed.</summary>
    public enum AddressProperty { Address, FirstRange, SecondRange, ThirdRange, FourthRange }

    /// <summary>The BorderedNumericUpDown property that changed.</summary>
    public enum SpinBoxProperty
    {
        BorderColor, ControlBackColor, ControlForeColor, DrawIndicator, EditRenderMode, FocusBorderColor,
        HighlightBackColor, HoverColor, ShowBorder, SyncSystemColors, UseFocusBorder,
    }

    /// <summary>The FlatDomainUpDown property that changed.</summary>
    public enum PropertyKind6
    {
        ArrowBackColor, ArrowStyle, BackgroundOverride, ButtonBackColor, ButtonForeColor, FocusColor, HotColor,
        Hovered, OverrideOnUnfocused, UseParentBackground, UseSystemColors,
    }

    /// <summary>The TimePicker property that changed.</summary>
    public enum TimeControlProperty { ReadOnly }

    /// <summary>The StyledTextBox property that changed.</summary>
    public enum StyledTextBoxProperty
    {
        BorderColor, CustomBorder, CustomPaint, DisabledBackColor, FocusColor, FollowSystemColors, HighlightOnFocus,
        PasswordMode, SelectionColor, ShadeReadOnly, ThemeEnabled, UseFocusColor, VisualStyle,
    }

    /// <summary>The ButtonTextBox / TabStrip / ButtonStrip property that changed.</summary>
    public enum ButtonTextBoxProperty { Active, ButtonInset, ItemWidth, Spacing }
    public enum ButtonNumericUpDownProperty { Active, ItemWidth, Spacing }
    public enum ButtonDomainUpDownProperty { ShowBorder, Spacing, Width }

    public delegate void StatePropertyChangedHandler(object sender, SpinBoxProperty property);
    public delegate void PropertyChangedHandler9(object sender, PropertyKind6 property);
    public delegate void VisibilityChangedHandler(bool visible);
    public delegate void PropertyChangedHandler11(object sender, AddressProperty property);
    public delegate void AddressChangedHandler(object sender, AddressChange e);
    public delegate void StyledTextBoxPropertyHandler(object sender, StyledTextBoxProperty property);
    public delegate void ButtonTextBoxPropertyHandler(object sender, ButtonTextBoxProperty property);
    public delegate void ButtonNumericUpDownPropertyHandler(object sender, ButtonNumericUpDownProperty property);
    public delegate void LayoutChangedHandler2(object sender, ButtonDomainUpDownProperty property);
    public delegate void TimeChangedHandler(TimePicker sender, TimeChangedEventArgs e);
    public delegate void TimeControlPropertyHandler(TimePicker sender, TimeControlProperty property);
}

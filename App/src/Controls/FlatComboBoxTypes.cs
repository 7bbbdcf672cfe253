// The types FlatComboBox and its subclasses raise and share.
using System;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>FlatComboBox property that changed.</summary>
    public enum PropertyKind5
    {
        BackColorOverride, ShowCustomBorder, InsetBorder, Renderer, VisualStyle, CustomBorderColor,
        HoverEffect, UseSystemColors, SelectionBackColor, SelectionBorderColor, ButtonBackColor,
        PressedBackColor, FocusColor, DroppedDownBackColor, OuterBorderColor, DisabledBorderColor,
        ButtonTextColor, ButtonBorderColor,
    }

    /// <summary>A property-change event whose key is the raising control's own enum
    /// (FlatComboBox raises PropertyKind5, NavigationPane its NavigationSubPanelProperty).</summary>
    public delegate void PropertyChangedHandler4(object sender, Enum property);

    /// <summary>The edit child of an editable FlatComboBox (found with GetDlgItem 1001), subclassed
    /// so that the owner can keep its margins and find its window.</summary>
    public class DropDownNativeWindow : NativeWindow
    {
        private readonly FlatComboBox owner;
        private int leftMargin;

        public DropDownNativeWindow(FlatComboBox owner)
        {
            this.owner = owner;
        }

        /// <summary>Sets the left margin the edit keeps free for the owner's buttons.</summary>
        public void A(int margin)
        {
            leftMargin = margin;
        }

        public int LeftMargin { get { return leftMargin; } }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
    }
}

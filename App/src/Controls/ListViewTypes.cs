// Types ExtendedListView, its header window, its sorter and ListViewComboBox share and no file
// defines: property keys, events, sort formats, and the list-view/header interop structures
// (LVITEM, LVCOLUMN, HDITEM, NMHDR and the notifications).
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Bands;

namespace App.Controls
{
    /// <summary>ExtendedListView property that changed.</summary>
    public enum ListViewProperty
    {
        AllowColumnResize, AllowPaint, AlternateRowColors, AutoFitLastColumn, AutoResizeHeader,
        BackgroundImageEnabled, CellRenderer, CheckBookEvenRowBackColor, CheckBookEvenRowForeColor,
        CheckBookOddRowBackColor, CheckBookOddRowForeColor, CheckBookStyle, ClickToFocus,
        EmptyDatesFirst, EmptyNumbersFirst, EmptyTextFirst, EnsureVisibleOnClick, Font,
        HandleEmptyDates, HandleEmptyNumbers, HeaderBackColor, HeaderFont, HeaderForeColor,
        HeaderHotTracking, HeaderImages, HeaderLineCount, HeaderPressedColor, HighlightSortColumn,
        InitialSortColumn, OwnerDraw, OwnerDrawSelection, RowLineCount, SelectedItemBackColor,
        SelectedItemBorderColor, SelectedItemForeColor, SelectedItemUnfocusBackColor,
        SelectedItemUnfocusForeColor, SmallImages, SortArrowColor, SortArrowStyle, SortColumnBackColor,
        SortOrder, Sortable, SortedColumnBackColor, TextWrapMode, UseNormalFont, UseSystemColors,
        VirtualItemCount, VisualStyleHeaders,
    }

    public delegate void PropertyChangedHandler15(object sender, ListViewProperty property);
    /// <summary>Asks for the image index of an item.</summary>
    public delegate int ImageIndexRequestHandler(object sender, ListViewItem item);
    /// <summary>Lets a handler paint a sub item; handled stops the default painting.</summary>
    public delegate void DrawSubItemHandler(object sender, Graphics g, ListViewItem.ListViewSubItem subItem, Rectangle bounds, int row, int col, out bool handled);
    /// <summary>Reports a range (the header divider moved, or the cache hint from..to).</summary>
    public delegate void ColumnMovedHandler(object sender, int from, int to);
    /// <summary>Asks for the text of a virtual cell.</summary>
    public delegate void GetSubItemTextHandler(int row, int col, out string text);
    /// <summary>Asks for the image of a virtual cell.</summary>
    public delegate void GetImageIndexHandler(int row, int col, out int imageIndex);
    /// <summary>Asks for a virtual item.</summary>
    public delegate void RetrieveVirtualItemHandler(int index, out ListViewItem item);
    /// <summary>A custom comparison of two rows.</summary>
    public delegate int ListViewItemComparer(ListViewItem x, ListViewItem y);

    /// <summary>How a column sorts.</summary>
    public enum ColumnAlignmentFormat { Alphabetical, Integer, Double, Custom }

    /// <summary>Look of the sort arrow.</summary>
    public enum ButtonStyle { Classic, Flat }

    /// <summary>How cell text wraps: on one line, or over several lines.</summary>
    public enum TextWrapMode { Normal, Lines }

    public enum GlyphDirection { Up, Down }

    /// <summary>List-view messages (LVM_*).</summary>
    public enum ListViewMessage
    {
        SetItemState = 0x102B,
        GetItemTextA = 0x102D, GetItemTextW = 0x1073,
        GetColumnA = 0x1019, GetColumnW = 0x105F,
        SetColumnA = 0x101A, SetColumnW = 0x1060,
    }

    /// <summary>Header messages (HDM_*).</summary>
    public enum HeaderMessage
    {
        GetItemA = 0x1203, GetItemW = 0x120B,
        HitTest = 0x1206,
        OrderToIndex = 0x120F,
    }

    [Flags]
    public enum ListViewItemFlags { Text = 0x1, Image = 0x2, State = 0x8 }
    [Flags]
    public enum HeaderItemFlags { Text = 0x2 }
    [Flags]
    public enum HeaderHitTestFlags { NoWhere = 0x1, OnHeader = 0x2, OnDivider = 0x4, OnDivOpen = 0x8 }
    /// <summary>RedrawWindow flags (RDW_*).</summary>
    [Flags]
    public enum RedrawWindowFlags { Invalidate = 0x1, AllChildren = 0x80, UpdateNow = 0x100, EraseNow = 0x200 }
    /// <summary>Image-list colours (CLR_NONE).</summary>
    public enum ImageListColor : uint { None = 0xFFFFFFFF, Default = 0xFF000000 }
    /// <summary>Image-list drawing styles (ILD_*).</summary>
    public enum ImageListDrawFlags { Normal = 0, Transparent = 1, Blend50 = 4 }
    /// <summary>uxtheme BUTTON parts.</summary>
    public enum ButtonPart { PushButton = 1, RadioButton = 2, CheckBox = 3 }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public int code;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMHEADER
    {
        public NMHDR hdr;
        public int iItem;
        public int iButton;
        public IntPtr pitem;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMLISTVIEW
    {
        public NMHDR hdr;
        public int iItem;
        public int iSubItem;
        public int uNewState;
        public int uOldState;
        public int uChanged;
        public NativePoint ptAction;
        public IntPtr lParam;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMLVCACHEHINT
    {
        public NMHDR hdr;
        public int iFrom;
        public int iTo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMCUSTOMDRAW
    {
        public NMHDR hdr;
        public int dwDrawStage;
        public IntPtr hdc;
        public NativeRect rc;
        public IntPtr dwItemSpecPtr;
        public int uItemState;
        public IntPtr lItemlParam;

        /// <summary>The item (row, or header column) being drawn.</summary>
        public int dwItemSpec { get { return (int)(long)dwItemSpecPtr; } set { dwItemSpecPtr = (IntPtr)value; } }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMLVCUSTOMDRAW
    {
        public NMCUSTOMDRAW nmcd;
        public int clrText;
        public int clrTextBk;
        public int iSubItem;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LVITEM
    {
        public ListViewItemFlags mask;
        public int iItem;
        public int iSubItem;
        public int state;
        public int stateMask;
        public IntPtr pszText;
        public int cchTextMax;
        public int iImage;
        public IntPtr lParam;
        public int iIndent;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMLVDISPINFO
    {
        public NMHDR hdr;
        public LVITEM item;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LVCOLUMN
    {
        public int mask;
        public int fmt;
        public int cx;
        public IntPtr pszText;
        public int cchTextMax;
        public int iSubItem;
        public int iImage;
        public int iOrder;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct HDITEM
    {
        public HeaderItemFlags mask;
        public int cxy;
        public IntPtr pszText;
        public IntPtr hbm;
        public int cchTextMax;
        public int fmt;
        public IntPtr lParam;
        public int iImage;
        public int iOrder;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct HDHITTESTINFO
    {
        public NativePoint pt;
        public HeaderHitTestFlags flags;
        public int iItem;
    }

    /// <summary>PAINTSTRUCT as ExtendedListView names it (the same as NativePaintStruct).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PAINTSTRUCT
    {
        public IntPtr hdc;
        public int fErase;
        public NativeRect rcPaint;
        public int fRestore;
        public int fIncUpdate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] rgbReserved;
    }
}

// Namespaces ExtendedListView imports that hold nothing it uses any more.
namespace E { internal static class NamespaceAnchor { } }
namespace H { internal static class NamespaceAnchor { } }

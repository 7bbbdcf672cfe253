// Types the trees (TreeViewEx, CheckedTreeView, TreeViewPanel, ShellTreeView) share and no file
// defines: check states, property keys, events, the selected-node list and the TVITEM-family
// interop structures.
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>Check state of a tree node: its state-image index (0 none, 1 unchecked,
    /// 2 checked, 3 mixed).</summary>
    public enum NodeCheckState
    {
        Normal = 0,
        Unchecked = 1,
        Checked = 2,
        Mixed = 3, Indeterminate = 3,
    }

    /// <summary>TreeViewEx property that changed.</summary>
    public enum TreeViewProperty
    {
        CustomImageList, CustomPaint, DisabledTextColor, FocusedSelectionColor, HasCustomOverlay,
        HotBackColor, HotBorderColor, ImageSource, MultiSelect, NodeBackground, NodeFontStyle,
        SelectFirstOnCreate, SelectionBorderColor, TextColor, UnfocusedSelectionColor,
        UseCheckBoxSelection, UseSystemColors, UseVisualStyles,
    }

    public delegate void DrawTreeNodeHandler(TreeViewEx sender, Graphics g, TreeNode node, Rectangle bounds, bool selected);

    /// <summary>Where a point is on a tree (TVHT_*).</summary>
    [Flags]
    public enum HitTestFlags
    {
        Nowhere = 0x0001,
        OnIcon = 0x0002,
        OnLabel = 0x0004,
        OnItem = 0x0046,
        Indent = 0x0008,
        OnButton = 0x0010,
        OnRight = 0x0020,
        OnStateIcon = 0x0040,
    }

    /// <summary>Tree-view messages (TVM_*).</summary>
    public enum TreeViewMessage
    {
        HitTest = 0x1111,
        SortChildrenCallback = 0x1115,
        GetItem = 0x113E, GetItemW = 0x113E,
        SetItem = 0x113F, SetItemW = 0x113F,
        SetItemA = 0x110D,
    }

    /// <summary>TVITEM. TreeViewEx names the fields hItem/mask/state/...; ShellTreeView names
    /// them Item/Mask/State/...: those are properties over the same fields.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeTreeItem
    {
        public int mask;
        public IntPtr hItem;
        public int state;
        public int stateMask;
        public IntPtr pszText;
        public int cchTextMax;
        public int iImage;
        public int iSelectedImage;
        public int cChildren;
        public IntPtr lParam;

        public int Mask { get { return mask; } set { mask = value; } }
        public IntPtr Item { get { return hItem; } set { hItem = value; } }
        public int State { get { return state; } set { state = value; } }
        public int StateMask { get { return stateMask; } set { stateMask = value; } }
        public IntPtr Text { get { return pszText; } set { pszText = value; } }
        public int TextMax { get { return cchTextMax; } set { cchTextMax = value; } }
        public int Image { get { return iImage; } set { iImage = value; } }
        public int SelectedImage { get { return iSelectedImage; } set { iSelectedImage = value; } }
        public int Children { get { return cChildren; } set { cChildren = value; } }
        public IntPtr Param { get { return lParam; } set { lParam = value; } }
    }

    /// <summary>POINT as the hit-test structure names its fields.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NativePoint
    {
        public int x;
        public int y;
    }

    /// <summary>TVHITTESTINFO.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeHitTestInfo
    {
        public NativePoint pt;
        public HitTestFlags flags;
        public IntPtr hItem;
    }

    /// <summary>NMHDR.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NotifyHeader
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public int code;
    }

    /// <summary>NMCUSTOMDRAW.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeCustomDrawInfo
    {
        public NotifyHeader hdr;
        public int dwDrawStage;
        public IntPtr hdc;
        public App.Bands.NativeRect rc;
        public IntPtr dwItemSpec;
        public int uItemState;
        public IntPtr lItemlParam;
    }

    /// <summary>NMTVCUSTOMDRAW.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeCustomDraw
    {
        public NativeCustomDrawInfo nmcd;
        public int clrText;
        public int clrTextBk;
        public int iLevel;
    }

    /// <summary>The nodes a multi-select TreeViewEx has selected, in the order they were
    /// selected.</summary>
    public class SelectedNodeList : IEnumerable
    {
        private readonly TreeViewEx owner;
        private readonly ArrayList nodes = new ArrayList();

        public SelectedNodeList(TreeViewEx owner) { this.owner = owner; }

        public int Count { get { return nodes.Count; } }
        public TreeNode this[int index] { get { return (TreeNode)nodes[index]; } }
        public void AddNode(TreeNode node) { if (!nodes.Contains(node)) nodes.Add(node); }
        public void RemoveNode(TreeNode node) { nodes.Remove(node); }
        public bool ContainsNode(TreeNode node) { return nodes.Contains(node); }
        public IEnumerator GetEnumerator() { return nodes.GetEnumerator(); }
    }

    /// <summary>What CheckedTreeView's caption shows.</summary>
    public enum DisplayMode3 { SelectedText, FullPath, CheckedText, SelectedAndChildrenText }

    /// <summary>CheckedTreeView value that changed.</summary>
    public enum DisplayChange { Property }

    public delegate void ValueChangedHandler(object sender, DisplayChange property);
}

namespace App.Controls
{
    /// <summary>What TreeViewPanel's caption shows: the node's name, its children's names, or
    /// the parent with the count of its children and their names.</summary>
    public enum DisplayMode { Name, ChildrenItems, ParentChildrenCountMixed }

    /// <summary>TreeViewPanel property that changed.</summary>
    public enum PropertyArgs { DisplayMode }

    public delegate void PropertyChangedHandler14(TreeViewPanel sender, PropertyArgs property);
}

// GdiNative members for the tree views (TreeViewEx, ShellTreeView): state-image masks and the
// TVM_* messages. A managed TreeView (Mono) has no native tree behind it, so the messages the
// trees send are answered through its TreeNode/StateImageList members, as the native control
// would answer them.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Controls;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageTreeItem(IntPtr hWnd, int msg, IntPtr wParam, ref NativeTreeItem item);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageHitTest(IntPtr hWnd, int msg, IntPtr wParam, ref NativeHitTestInfo info);

        private const int TVIF_TEXT = 0x1, TVIF_IMAGE = 0x2, TVIF_STATE = 0x8, TVIF_SELECTEDIMAGE = 0x20, TVIF_CHILDREN = 0x40;
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TVM_SETIMAGELIST = 0x1109;

        /// <summary>INDEXTOSTATEIMAGEMASK.</summary>
        public static int IndexToStateImageMask(int index) { return (index & 0xF) << 12; }
        /// <summary>The state-image index held in an item state.</summary>
        public static int StateImageMaskToIndex(int state) { return (state & TVIS_STATEIMAGEMASK) >> 12; }

        public static int SendMessage(IntPtr hWnd, TreeViewMessage msg, int wParam, ref NativeTreeItem item)
        {
            if (hWnd == IntPtr.Zero) return 0;
            TreeView tree = ControlOf(hWnd) as TreeView;
            if (IsWindows || tree == null) return IsWindows ? (int)SendMessageTreeItem(hWnd, (int)msg, (IntPtr)wParam, ref item) : 0;
            TreeNode node = TreeNode.FromHandle(tree, item.hItem);
            if (node == null) return 0;
            if (msg == TreeViewMessage.GetItem)
            {
                if ((item.mask & TVIF_STATE) != 0)
                {
                    // A check-box tree gives every node a check state (1 unchecked, 2 checked).
                    int index = node.StateImageIndex >= 0 ? node.StateImageIndex : tree.CheckBoxes ? (node.Checked ? 2 : 1) : 0;
                    item.state = IndexToStateImageMask(index);
                }
                if ((item.mask & TVIF_TEXT) != 0 && item.pszText != IntPtr.Zero && item.cchTextMax > 0)
                {
                    string text = node.Text ?? "";
                    if (text.Length >= item.cchTextMax) text = text.Substring(0, item.cchTextMax - 1);
                    char[] chars = (text + "\0").ToCharArray();
                    if (Marshal.SystemDefaultCharSize == 2) Marshal.Copy(chars, 0, item.pszText, chars.Length);
                    else { byte[] b = System.Text.Encoding.Default.GetBytes(chars); Marshal.Copy(b, 0, item.pszText, b.Length); }
                }
                if ((item.mask & TVIF_IMAGE) != 0) item.iImage = node.ImageIndex;
                if ((item.mask & TVIF_SELECTEDIMAGE) != 0) item.iSelectedImage = node.SelectedImageIndex;
                if ((item.mask & TVIF_CHILDREN) != 0) item.cChildren = node.Nodes.Count > 0 ? 1 : 0;
                return 1;
            }
            // SetItem (A or W)
            if ((item.mask & TVIF_STATE) != 0 && (item.stateMask & TVIS_STATEIMAGEMASK) != 0)
            {
                int index = StateImageMaskToIndex(item.state);
                node.StateImageIndex = index == 0 ? -1 : index;
                if (tree.CheckBoxes)
                {
                    if (tree.StateImageList != null) tree.StateImageList = null;
                    // The managed tree draws its own check box from the node's check flag (it has
                    // no mixed look: mixed shows checked); the flag is set without raising the
                    // check events again, as a state change of the native item raises none.
                    FieldInfo check = typeof(TreeNode).GetField("check", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (check != null) check.SetValue(node, index >= 2);
                    else node.Checked = index >= 2;
                    tree.Invalidate();
                }
            }
            if ((item.mask & TVIF_TEXT) != 0 && item.pszText != IntPtr.Zero)
                node.Text = Marshal.PtrToStringAuto(item.pszText);
            if ((item.mask & TVIF_IMAGE) != 0) node.ImageIndex = item.iImage;
            if ((item.mask & TVIF_SELECTEDIMAGE) != 0) node.SelectedImageIndex = item.iSelectedImage;
            if (tree is TreeViewEx)
            {
                // an item being set up under a node is a real child of it
                if (!((TreeViewEx)tree).IsPlaceholder(node))
                    ((TreeViewEx)tree).RemovePlaceholder(node.Parent);
                if ((item.mask & TVIF_CHILDREN) != 0)
                    ((TreeViewEx)tree).SetManagedChildren(node, item.cChildren != 0);
            }
            return 1;
        }

        public static int SendMessage(IntPtr hWnd, TreeViewMessage msg, int wParam, ref NativeHitTestInfo info)
        {
            if (hWnd == IntPtr.Zero) return 0;
            TreeView tree = ControlOf(hWnd) as TreeView;
            if (IsWindows || tree == null) return IsWindows ? (int)SendMessageHitTest(hWnd, (int)msg, (IntPtr)wParam, ref info) : 0;
            TreeViewHitTestInfo hit = tree.HitTest(info.pt.x, info.pt.y);
            info.hItem = IntPtr.Zero;
            info.flags = HitTestFlags.Nowhere;
            if (hit.Node == null) return 0;
            switch (hit.Location)
            {
                case TreeViewHitTestLocations.StateImage: info.flags = HitTestFlags.OnStateIcon; break;
                case TreeViewHitTestLocations.Image: info.flags = HitTestFlags.OnIcon; break;
                case TreeViewHitTestLocations.Label: info.flags = HitTestFlags.OnLabel; break;
                case TreeViewHitTestLocations.PlusMinus: info.flags = HitTestFlags.OnButton; break;
                case TreeViewHitTestLocations.Indent: info.flags = HitTestFlags.Indent; break;
                case TreeViewHitTestLocations.RightOfLabel: info.flags = HitTestFlags.OnRight; break;
                default: return 0;
            }
            info.hItem = hit.Node.Handle;
            return (int)info.hItem;
        }

        /// <summary>SendMessage with a handle as lParam (TVM_SETIMAGELIST and the like).</summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam)
        {
            if (hWnd == IntPtr.Zero) return 0;
            TreeView tree = ControlOf(hWnd) as TreeView;
            if (!IsWindows && tree != null && msg == TVM_SETIMAGELIST)
            {
                // The image list is one the tree holds; find it by its handle.
                ImageList list = lParam == IntPtr.Zero ? null : FindImageList(tree, lParam);
                // TVSIL_STATE: a check-box tree draws its own check boxes (see SetItem).
                if (wParam == 2) { if (!tree.CheckBoxes) tree.StateImageList = list; }
                else if (wParam == 0) tree.ImageList = list;   // TVSIL_NORMAL
                return 0;
            }
            return SendMessage(hWnd, msg, (IntPtr)wParam, lParam);
        }

        private static ImageList FindImageList(Control owner, IntPtr handle)
        {
            for (Type t = owner.GetType(); t != null && t != typeof(Control); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    ImageList list = f.GetValue(owner) as ImageList;
                    if (list != null && list.HandleCreated && list.Handle == handle) return list;
                }
            foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy))
            {
                ImageList list = f.GetValue(null) as ImageList;
                if (list != null && list.HandleCreated && list.Handle == handle) return list;
            }
            return null;
        }
    }
}

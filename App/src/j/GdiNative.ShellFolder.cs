// GdiNative members the folder tree calls: the shell namespace (desktop folder, allocator, special
// folders, paths, icons, drive types), HRESULT helpers and the tree messages that sort children and
// set the system image list. On Windows they are shell32/kernel32/comctl32; elsewhere the shell
// namespace stand-in (stubs/shell/ShellNamespaceStandIn.cs) and the managed tree answer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using App.Controls;

namespace j
{
    public partial class GdiNative
    {
        /// <summary>A tree sort callback (PFNTVCOMPARE): lParam of each item, then the sort's lParam.</summary>
        public delegate int CompareCallback(IntPtr param1, IntPtr param2, IntPtr sortParam);

        [DllImport("shell32.dll", EntryPoint = "SHGetDesktopFolder")]
        private static extern int SHGetDesktopFolderNative(out IShellFolder folder);
        [DllImport("shell32.dll", EntryPoint = "SHGetPathFromIDListW", CharSet = CharSet.Unicode)]
        private static extern int SHGetPathFromIDListNative(IntPtr idList, StringBuilder path);
        [DllImport("kernel32.dll", EntryPoint = "GetDriveTypeW", CharSet = CharSet.Unicode)]
        private static extern int GetDriveTypeNative(string root);
        [DllImport("comctl32.dll", EntryPoint = "ImageList_SetBkColor")]
        private static extern int ImageListSetBkColorNative(IntPtr himl, int color);
        [DllImport("ole32.dll", EntryPoint = "CoTaskMemFree")]
        private static extern void CoTaskMemFreeNative(IntPtr pv);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageSort(IntPtr hWnd, int msg, IntPtr wParam, ref ShellCallbackData data);

        public static int GetDesktopFolder(out IShellFolder folder)
        {
            if (IsWindows) return SHGetDesktopFolderNative(out folder);
            folder = new StandInShellFolder(new List<string>());
            return 0;
        }

        public static int GetMalloc(out IMemAllocator malloc) { return SHGetMalloc(out malloc); }

        public static int GetSpecialFolderLocation(IntPtr hwnd, SpecialFolder folder, out IntPtr idList)
        {
            return SHGetSpecialFolderLocation(hwnd, folder, out idList);
        }

        public static IntPtr GetFileInfo(IntPtr idList, uint attributes, out FileInfo2 info, int size, LookupOptions flags)
        {
            // SHGFI_PIDL is always added, so the first argument is read as an id list and never as
            // a path string.
            return SHGetFileInfo(idList, attributes, out info, size, flags | LookupOptions.SHGFI_PIDL);
        }

        /// <summary>SHGetPathFromIDList: the file-system path of an id list (0 when it has none).</summary>
        public static int SHGetPathFromIDList(IntPtr idList, StringBuilder path)
        {
            if (IsWindows) return SHGetPathFromIDListNative(idList, path);
            // An empty id list has no path, so the call returns 0 and leaves the builder as it
            // was.
            List<string> items = ShellIdLists.Items(idList);
            string p = items.Count == 0 ? "" : ShellIdLists.PathOf(items, "");
            if (p.Length == 0) return 0;
            // The builder is cleared first so any text already in it does not stay in front of the
            // path.
            path.Length = 0;
            path.Append(p);
            return 1;
        }
        public static int GetPathFromIdList(IntPtr idList, StringBuilder path) { return SHGetPathFromIDList(idList, path); }

        /// <summary>GetDriveType of a drive (or any path on it).</summary>
        public static int GetDriveType(string root)
        {
            if (IsWindows) return GetDriveTypeNative(root);
            try
            {
                DriveInfo best = null;
                // The longest matching drive name wins, so a nested mount is chosen over its
                // parent. For example, "/media/usb/x" matches both "/" and "/media/usb/", and the
                // second one is kept.
                foreach (DriveInfo d in DriveInfo.GetDrives())
                    if (root.StartsWith(d.Name) && (best == null || d.Name.Length > best.Name.Length)) best = d;
                // A path that sits on no listed drive gets NoRootDir.
                if (best == null) return (int)App.Controls.DriveType.NoRootDir;
                switch (best.DriveType)
                {
                    case System.IO.DriveType.Removable: return (int)App.Controls.DriveType.Removable;
                    case System.IO.DriveType.CDRom: return (int)App.Controls.DriveType.CDRom;
                    case System.IO.DriveType.Network: return (int)App.Controls.DriveType.Remote;
                    case System.IO.DriveType.Ram: return (int)App.Controls.DriveType.RamDisk;
                    // Fixed, Unknown and NoRootDirectory from System.IO all come back as Fixed.
                    default: return (int)App.Controls.DriveType.Fixed;
                }
            }
            catch (Exception) { return (int)App.Controls.DriveType.Unknown; }
        }

        public static void SetImageListBackColor(IntPtr himl, int color)
        {
            // Off Windows, and for a zero handle, this does nothing.
            if (IsWindows && himl != IntPtr.Zero) ImageListSetBkColorNative(himl, color);
        }

        /// <summary>INDEXTOOVERLAYMASK.</summary>
        public static int IndexToOverlayMask(int index) { return (index & 0xF) << 8; }

        public static void CoTaskMemFree(IntPtr pv)
        {
            // A zero pointer is ignored on every platform.
            if (pv == IntPtr.Zero) return;
            if (IsWindows) CoTaskMemFreeNative(pv);
            else Marshal.FreeCoTaskMem(pv);
        }

        /// <summary>
        /// A negative HRESULT has the severity bit set, so it is a failure. Warnings such as
        /// S_FALSE (1) still count as success.
        /// </summary>
        public static bool Failed(int hresult) { return hresult < 0; }
        /// <summary>
        /// This keeps only the low 16 bits. For example, 0x80070005 gives 5.
        /// </summary>
        public static short HResultCode(int hresult) { return (short)(hresult & 0xFFFF); }
        public static IntPtr MakeIntResource(int id) { return (IntPtr)(id & 0xFFFF); }

        /// <summary>TVM_SORTCHILDRENCB: sorts the children of data.Parent with data.Compare
        /// (given each child's lParam, which for a managed tree is its handle).</summary>
        public static int SendMessage(IntPtr hWnd, TreeViewMessage msg, int wParam, ref ShellCallbackData data)
        {
            if (hWnd == IntPtr.Zero) return 0;
            TreeView tree = ControlOf(hWnd) as TreeView;
            // On Windows the real message is sent. Off Windows a handle that is not a managed
            // TreeView returns 0 and nothing is sorted.
            if (IsWindows || tree == null) return IsWindows ? (int)SendMessageSort(hWnd, (int)msg, (IntPtr)wParam, ref data) : 0;
            TreeNode parent = TreeNode.FromHandle(tree, data.Parent);
            // A parent handle that matches no node (such as the root marker) sorts the top-level
            // nodes.
            TreeNodeCollection nodes = parent != null ? parent.Nodes : tree.Nodes;
            List<TreeNode> children = new List<TreeNode>();
            // The children are copied out because the collection is cleared before they are added
            // back.
            foreach (TreeNode n in nodes) children.Add(n);
            CompareCallback compare = data.Compare;
            IntPtr param = data.Param;
            // List.Sort is unstable, so children that compare equal may change order.
            children.Sort((a, b) => compare(a.Handle, b.Handle, param));
            // BeginUpdate stops the tree from repainting for every node removed and re-added.
            tree.BeginUpdate();
            try
            {
                nodes.Clear();
                nodes.AddRange(children.ToArray());
            }
            finally { tree.EndUpdate(); }
            return 1;
        }

        private static ImageList standInImages;

        /// <summary>The stand-in system image list as a WinForms ImageList (for a managed tree).</summary>
        internal static ImageList StandInImages
        {
            get
            {
                // The list is built on first use and then kept for the life of the process.
                if (standInImages == null)
                {
                    ImageList list = new ImageList();
                    list.ColorDepth = ColorDepth.Depth32Bit;
                    list.ImageSize = new Size(16, 16);
                    // There is one image per index from IconComputer to IconFile, so an icon sits
                    // at position i minus IconComputer in the list.
                    for (int i = IconComputer; i <= IconFile; i++)
                    {
                        Bitmap b = new Bitmap(16, 16);
                        using (Graphics g = Graphics.FromImage(b)) DrawStandInIcon(g, i, new System.Drawing.Rectangle(0, 0, 16, 16), false);
                        list.Images.Add(b);
                    }
                    standInImages = list;
                }
                return standInImages;
            }
        }
    }
}

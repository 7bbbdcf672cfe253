// Shell-namespace interop the folder tree (ShellTreeView, ShellFolder, ShellIdList,
// IdListEnumerator, ShellContextMenu, DeviceSession) uses and no file defines: the COM interfaces
// (IShellFolder, IEnumIDList, IContextMenu, IContextMenu2), their structures and flags, the
// reference-holding bases, and the tree's events.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>What the folder tree shows: files as well as folders, hidden items, file-system
    /// paths as names, and names only (B is the default of a new DeviceSession: folders only).</summary>
    [Flags]
    public enum FileDisplayOptions
    {
        B = 0, Folders = 0,
        Files = 0x1,
        Hidden = 0x2,
        FileSystemPaths = 0x4,
        NameOnly = 0x8,
    }

    /// <summary>Shell item attributes (SFGAO_*).</summary>
    [Flags]
    public enum ShellAttributes : uint
    {
        Link = 0x00010000,
        Share = 0x00020000,
        Ghosted = 0x00008000,
        Removable = 0x02000000,
        Folder = 0x20000000,
        FileSystem = 0x40000000,
        HasSubFolder = 0x80000000,
    }

    /// <summary>Display-name forms (SHGDN_*).</summary>
    [Flags]
    public enum FormatFlags
    {
        Normal = 0x0000,
        InFolder = 0x0001,
        ForEditing = 0x1000,
        ForAddressBar = 0x4000,
        ForParsing = 0x8000,
    }

    /// <summary>What a folder enumerates (SHCONTF_*).</summary>
    [Flags]
    public enum EnumerationFlags
    {
        Folders = 0x0020,
        NonFolders = 0x0040,
        IncludeHidden = 0x0080,
    }

    /// <summary>TVITEM mask (TVIF_*).</summary>
    [Flags]
    public enum TreeItemMask
    {
        Text = 0x0001,
        Image = 0x0002,
        Param = 0x0004,
        State = 0x0008,
        Handle = 0x0010,
        SelectedImage = 0x0020,
        Children = 0x0040,
    }

    /// <summary>Drive kinds (GetDriveType).</summary>
    public enum DriveType { Unknown = 0, NoRootDir = 1, Removable = 2, Fixed = 3, Remote = 4, CDRom = 5, RamDisk = 6 }

    /// <summary>Context-menu query flags (CMF_*).</summary>
    [Flags]
    public enum ContextMenuFlags { CMF_NORMAL = 0x0, CMF_DEFAULTONLY = 0x1, CMF_NODEFAULT = 0x20, CMF_EXPLORE = 0x4 }

    /// <summary>STRRET kinds.</summary>
    public enum StringReturnType { WideString = 0, Offset = 1, CString = 2 }

    /// <summary>ShellTreeView property that changed.</summary>
    public enum ShellTreeProperty
    {
        BackgroundColor, ExcludeZipFiles, ExpandOnHandleCreated, FileFilter, HideExtensionless,
        NodeFlags, OptimizeMemoryUsage,
    }

    public delegate void SelectedNodeChangeHandler(ShellTreeView sender, ShellTreeProperty property);
    public delegate void NodeDataHandler(ShellTreeView sender, DeviceSession node);
    public delegate void ContextMenuHandler(ShellTreeView sender, TreeNode node, ContextMenu menu);

    /// <summary>STRRET: a display name, as a wide string, an offset into the id list, or bytes.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ShellStringReturn
    {
        public StringReturnType uType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public byte[] padding;
    }

    /// <summary>SHITEMID (its size).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ShellItemId
    {
        public ushort cb;
    }

    /// <summary>ITEMIDLIST: the first item of an id list.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ItemIdHeader
    {
        public ShellItemId mkid;
    }

    /// <summary>An interface id (a GUID given as a string).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InterfaceGuid
    {
        public Guid Value;
        public InterfaceGuid(string guid) { Value = new Guid(guid); }
    }

    /// <summary>CMINVOKECOMMANDINFO.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InvokeCommandInfo
    {
        public int cbSize;
        public int fMask;
        public IntPtr hwnd;
        public IntPtr lpVerb;
        public IntPtr lpParameters;
        public IntPtr lpDirectory;
        public int nShow;
        public int dwHotKey;
        public IntPtr hIcon;
    }

    /// <summary>NMTREEVIEW: a tree-view notification about an item.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TreeNotifyMessage
    {
        public NotifyHeader Header;
        public int Action;
        public NativeTreeItem ItemOld;
        public NativeTreeItem ItemNew;
        public NativePoint DragPoint;
    }

    /// <summary>TVSORTCB: the children of Parent are sorted with Compare.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ShellCallbackData
    {
        public IntPtr Parent;
        public j.GdiNative.CompareCallback Compare;
        public IntPtr Param;
    }

    /// <summary>IShellFolder.</summary>
    [ComImport, Guid("000214E6-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellFolder
    {
        [PreserveSig] int ParseDisplayName(IntPtr hwnd, IntPtr bindContext, [MarshalAs(UnmanagedType.LPWStr)] string displayName, out int eaten, ref IntPtr idList, ref int attributes);
        [PreserveSig] int EnumObjects(IntPtr hwnd, EnumerationFlags flags, ref IEnumIdList enumerator);
        [PreserveSig] int BindToObject(IntPtr idList, IntPtr bindContext, ref InterfaceGuid riid, ref IShellFolder folder);
        [PreserveSig] int BindToStorage(IntPtr idList, IntPtr bindContext, ref InterfaceGuid riid, out IntPtr storage);
        [PreserveSig] int CompareIDs(int lParam, IntPtr idList1, IntPtr idList2);
        [PreserveSig] int CreateViewObject(IntPtr hwndOwner, ref InterfaceGuid riid, out IntPtr view);
        [PreserveSig] int GetAttributesOf(int count, ref IntPtr idList, out ShellAttributes attributes);
        [PreserveSig] int GetUIObjectOf(IntPtr hwndOwner, int count, ref IntPtr idList, ref InterfaceGuid riid, out int reserved, out IntPtr result);
        [PreserveSig] int GetDisplayNameOf(IntPtr idList, FormatFlags flags, ref ShellStringReturn name);
        [PreserveSig] int SetNameOf(IntPtr hwnd, IntPtr idList, [MarshalAs(UnmanagedType.LPWStr)] string name, int flags, out IntPtr newIdList);
    }

    /// <summary>IEnumIDList.</summary>
    [ComImport, Guid("000214F2-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumIdList
    {
        [PreserveSig] int Next(int count, ref IntPtr idList, out int fetched);
        [PreserveSig] int Skip(int count);
        [PreserveSig] int Reset();
        [PreserveSig] int Clone(out IEnumIdList copy);
    }

    /// <summary>IContextMenu.</summary>
    [ComImport, Guid("000214E4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellContextMenu
    {
        [PreserveSig] int QueryContextMenu(IntPtr hMenu, int indexMenu, int idCmdFirst, int idCmdLast, ContextMenuFlags flags);
        [PreserveSig] int InvokeCommand(ref InvokeCommandInfo info);
        [PreserveSig] int GetCommandString(int idCmd, int type, int reserved, IntPtr name, int max);
    }

    /// <summary>IContextMenu2.</summary>
    [ComImport, Guid("000214F4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IContextMenu2
    {
        [PreserveSig] int QueryContextMenu(IntPtr hMenu, int indexMenu, int idCmdFirst, int idCmdLast, ContextMenuFlags flags);
        [PreserveSig] int InvokeCommand(ref InvokeCommandInfo info);
        [PreserveSig] int GetCommandString(int idCmd, int type, int reserved, IntPtr name, int max);
        [PreserveSig] int HandleMenuMsg(int msg, int wParam, int lParam);
    }

    /// <summary>Holds one reference to a COM object and lets it go once (Release).</summary>
    public class ComObjectWrapper
    {
        private object comObject;

        public ComObjectWrapper(IComObject comObject) { this.comObject = comObject; }

        /// <summary>Releases the reference; disposing says whether it is an explicit release
        /// rather than the finalizer's.</summary>
        public void Release(bool disposing)
        {
            object o = comObject;
            comObject = null;
            if (o == null) return;
            IComObject unknown = o as IComObject;
            if (unknown != null) unknown.Release();
            else if (Marshal.IsComObject(o)) Marshal.ReleaseComObject(o);
        }
    }

    /// <summary>Owns a block of shell memory (an id list) given by its pointer; Dispose frees it.</summary>
    public class IHandleSource : IDisposable
    {
        private IntPtr handle;

        public IHandleSource(IntPtr handle) { this.handle = handle; }

        public IntPtr GetHandle() { return handle; }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                j.GdiNative.CoTaskMemFree(handle);
                handle = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }
    }
}

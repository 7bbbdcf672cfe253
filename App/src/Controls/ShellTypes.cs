// Shell interop types the drive combo box and the shell folder tree share (SHFILEINFO, SHGFI_*,
// CSIDL_*, IMalloc, IUnknown's Release).
using System;
using System.Runtime.InteropServices;

namespace App.Controls
{
    /// <summary>SHGetFileInfo flags (SHGFI_*), under both the SDK names and readable ones.</summary>
    [Flags]
    public enum LookupOptions : uint
    {
        SHGFI_LARGEICON = 0x0, LargeIcon = 0x0,
        SHGFI_SMALLICON = 0x1, SmallIcon = 0x1,
        SHGFI_OPENICON = 0x2, OpenIcon = 0x2,
        SHGFI_PIDL = 0x8, Pidl = 0x8,
        SHGFI_ADDOVERLAYS = 0x20, AddOverlays = 0x20,
        SHGFI_ICON = 0x100, Icon = 0x100,
        SHGFI_DISPLAYNAME = 0x200, DisplayName = 0x200,
        SHGFI_TYPENAME = 0x400, TypeName = 0x400,
        SHGFI_SYSICONINDEX = 0x4000, SysIconIndex = 0x4000,
        SHGFI_LINKOVERLAY = 0x8000, LinkOverlay = 0x8000,
    }

    /// <summary>Special folders (CSIDL_*).</summary>
    public enum SpecialFolder
    {
        Desktop = 0x0000,
        Drives = 0x0011, MyComputer = 0x0011,
    }

    /// <summary>SHFILEINFO.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FileInfo2
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>IUnknown, for releasing a COM reference.</summary>
    public interface IComObject
    {
        int Release();
    }

    /// <summary>IMalloc (the shell's allocator).</summary>
    [ComImport, Guid("00000002-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMemAllocator
    {
        [PreserveSig] IntPtr Alloc(int cb);
        [PreserveSig] IntPtr Realloc(IntPtr pv, int cb);
        [PreserveSig] void Free(IntPtr pv);
        [PreserveSig] int GetSize(IntPtr pv);
        [PreserveSig] int DidAlloc(IntPtr pv);
        [PreserveSig] void HeapMinimize();
    }
}

// GdiNative members for font enumeration and the shell (drive list, file icons). On Windows they are
// the gdi32/shell32/kernel32/comctl32 calls. Elsewhere the managed path serves the same answers from
// .NET: the installed font families, the logical drives, and a small stand-in system image list
// (computer, drive, folder, open folder, file) drawn with GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using App.Controls;

namespace j
{
    public partial class GdiNative
    {
        /// <summary>EnumFontFamiliesEx callback (ENUMLOGFONTEX*, NEWTEXTMETRICEX*, FontType, lParam).</summary>
        public delegate int EnumFontFamExProc(IntPtr lpelfe, IntPtr lpntme, int fontType, IntPtr lParam);

        [DllImport("gdi32.dll", EntryPoint = "EnumFontFamiliesExW", CharSet = CharSet.Unicode)]
        private static extern int EnumFontFamiliesExNative(IntPtr hdc, ref LOGFONT logfont, EnumFontFamExProc proc, IntPtr lParam, int flags);

        /// <summary>EnumFontFamiliesEx. Off Windows each installed family is reported once as a
        /// TrueType font (FontType 4) of the Western script.</summary>
        public static int EnumFontFamiliesEx(IntPtr hdc, ref LOGFONT logfont, EnumFontFamExProc proc, IntPtr lParam, int flags)
        {
            if (IsWindows) return EnumFontFamiliesExNative(hdc, ref logfont, proc, lParam, flags);
            int result = 0;
            using (InstalledFontCollection fonts = new InstalledFontCollection())
            {
                foreach (FontFamily family in fonts.Families)
                {
                    ENUMLOGFONTEX elf = new ENUMLOGFONTEX();
                    // Every installed family is reported whatever face name was requested. The
                    // requested charset is echoed back.
                    elf.elfLogFont.lfFaceName = family.Name;
                    elf.elfLogFont.lfCharSet = logfont.lfCharSet;
                    elf.elfFullName = family.Name;
                    elf.elfStyle = "Regular";
                    elf.elfScript = "Western";
                    NEWTEXTMETRICEX ntm = new NEWTEXTMETRICEX();
                    ntm.ntmFontSig = new int[6];
                    // The structs live in unmanaged memory only for the length of one callback, so
                    // the callback must not keep the pointers.
                    IntPtr pElf = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ENUMLOGFONTEX)));
                    IntPtr pNtm = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NEWTEXTMETRICEX)));
                    try
                    {
                        // fDeleteOld is false because the memory was just allocated and holds
                        // nothing to free.
                        Marshal.StructureToPtr(elf, pElf, false);
                        Marshal.StructureToPtr(ntm, pNtm, false);
                        result = proc(pElf, pNtm, 4, lParam);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(pElf);
                        Marshal.FreeHGlobal(pNtm);
                    }
                    // A callback result of 0 stops the enumeration, as in EnumFontFamiliesEx. The
                    // last callback result is returned, and it is 0 when there are no families.
                    if (result == 0) break;
                }
            }
            return result;
        }

        // ---- shell ----------------------------------------------------------------------------
        [DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderLocation")]
        private static extern int SHGetSpecialFolderLocationNative(IntPtr hwnd, int csidl, out IntPtr pidl);
        [DllImport("shell32.dll", EntryPoint = "SHGetMalloc")]
        private static extern int SHGetMallocNative(out IMemAllocator malloc);
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfoW", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfoNative(string path, uint attributes, out FileInfo2 info, int size, LookupOptions flags);
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfoW", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfoNative(IntPtr pidl, uint attributes, out FileInfo2 info, int size, LookupOptions flags);
        [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformationW", CharSet = CharSet.Unicode)]
        private static extern int GetVolumeInformationNative(string root, StringBuilder name, int nameSize, out int serial, out int maxLength, out int flags, StringBuilder fileSystem, int fileSystemSize);
        [DllImport("comctl32.dll", EntryPoint = "ImageList_DrawEx")]
        private static extern int ImageListDrawExNative(IntPtr himl, int i, IntPtr hdc, int x, int y, int dx, int dy, uint bk, uint fg, int style);

        /// <summary>Index of the stand-in system image list's pictures.</summary>
        internal const int IconComputer = 0, IconDrive = 1, IconFolder = 2, IconOpenFolder = 3, IconFile = 4;
        /// <summary>The stand-in system image list's handle (its pictures: StandInImages).</summary>
        internal static readonly IntPtr StandInImageList = new IntPtr(0x51A6E);

        /// <summary>The managed shell allocator (IMalloc) for the id lists made here.</summary>
        private sealed class StandInAllocator : IMemAllocator, IComObject
        {
            public IntPtr Alloc(int cb) { return Marshal.AllocCoTaskMem(cb); }
            public IntPtr Realloc(IntPtr pv, int cb) { return Marshal.ReAllocCoTaskMem(pv, cb); }
            public void Free(IntPtr pv) { if (pv != IntPtr.Zero) Marshal.FreeCoTaskMem(pv); }
            /// <summary>
            /// Size and ownership are not tracked, so both answer −1.
            /// </summary>
            public int GetSize(IntPtr pv) { return -1; }
            public int DidAlloc(IntPtr pv) { return -1; }
            public void HeapMinimize() { }
            /// <summary>
            /// Release returns 0 because this allocator holds nothing to free.
            /// </summary>
            public int Release() { return 0; }
        }

        public static int SHGetSpecialFolderLocation(IntPtr hwnd, SpecialFolder folder, out IntPtr pidl)
        {
            if (IsWindows) return SHGetSpecialFolderLocationNative(hwnd, (int)folder, out pidl);
            // Drives gives an id list holding only the computer item. Every other folder gives an
            // empty list, which is the desktop. The result is always 0.
            pidl = ShellIdLists.Make(folder == SpecialFolder.Drives ? new[] { ShellIdLists.Computer } : new string[0]);
            return 0;
        }

        public static int SHGetMalloc(out IMemAllocator malloc)
        {
            if (IsWindows) return SHGetMallocNative(out malloc);
            malloc = new StandInAllocator();
            return 0;
        }

        /// <summary>SHGetFileInfo by path: display name, type name and system icon index.</summary>
        public static IntPtr SHGetFileInfo(string path, uint attributes, out FileInfo2 info, int size, LookupOptions flags)
        {
            if (IsWindows) return SHGetFileInfoNative(path, attributes, out info, size, flags);
            info = StandInFileInfo(path, flags);
            return StandInImageList;
        }

        /// <summary>SHGetFileInfo by id list (SHGFI_PIDL).</summary>
        public static IntPtr SHGetFileInfo(IntPtr pidl, uint attributes, out FileInfo2 info, int size, LookupOptions flags)
        {
            if (IsWindows) return SHGetFileInfoNative(pidl, attributes, out info, size, flags);
            List<string> items = ShellIdLists.Items(pidl);
            // An empty id list is the desktop.
            if (items.Count == 0)
            {
                info = new FileInfo2();
                info.szDisplayName = "Desktop";
                info.szTypeName = "System Folder";
                info.iIcon = IconFolder;
            }
            else
            {
                // The type and icon come from the path built from the items. The display name
                // comes from the last item.
                info = StandInFileInfo(ShellIdLists.PathOf(items, ""), flags);
                info.szDisplayName = ShellIdLists.DisplayName(items[items.Count - 1]);
            }
            return StandInImageList;
        }

        private static FileInfo2 StandInFileInfo(string path, LookupOptions flags)
        {
            FileInfo2 info = new FileInfo2();
            // An empty path stands for the computer.
            if (path.Length == 0)
            {
                info.szDisplayName = "My Computer";
                info.szTypeName = "System Folder";
                info.iIcon = IconComputer;
            }
            else if (IsDriveRoot(path))
            {
                string label = "";
                // A failure reading the label leaves it empty. An empty label, or one equal to the
                // root, shows the root alone. Otherwise the name looks like "Data (D:\)".
                try { label = new DriveInfo(path).VolumeLabel; } catch (Exception) { }
                info.szDisplayName = string.IsNullOrEmpty(label) || label == path ? path : label + " (" + path + ")";
                info.szTypeName = "Local Disk";
                info.iIcon = IconDrive;
            }
            else if (Directory.Exists(path))
            {
                // Trailing separators are trimmed so a folder path ending in one still gives its
                // name. For example, "/home/docs/" gives "docs".
                info.szDisplayName = Path.GetFileName(path.TrimEnd('/', '\\'));
                info.szTypeName = "File Folder";
                // The open-folder picture is used only when OpenIcon is asked for.
                info.iIcon = (flags & LookupOptions.OpenIcon) != 0 ? IconOpenFolder : IconFolder;
            }
            else
            {
                info.szDisplayName = Path.GetFileName(path);
                string ext = Path.GetExtension(path);
                // The extension includes the dot. For example, "report.pdf" gives "PDF File". No
                // extension, or a bare ".", gives "File".
                info.szTypeName = ext.Length > 1 ? ext.Substring(1).ToUpperInvariant() + " File" : "File";
                info.iIcon = IconFile;
            }
            return info;
        }

        private static bool IsDriveRoot(string path)
        {
            // This is true only for an exact, case-insensitive match with a logical drive name.
            foreach (string d in Directory.GetLogicalDrives())
                if (string.Equals(d, path, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <summary>GetVolumeInformation: volume label and file-system name of a drive root.</summary>
        public static int GetVolumeInformation(string root, StringBuilder name, int nameSize, out int serial, out int maxLength, out int flags, StringBuilder fileSystem, int fileSystemSize)
        {
            if (IsWindows) return GetVolumeInformationNative(root, name, nameSize, out serial, out maxLength, out flags, fileSystem, fileSystemSize);
            // The serial and flags are 0, and the maximum component length is 255.
            serial = 0; maxLength = 255; flags = 0;
            try
            {
                DriveInfo d = new DriveInfo(root);
                // The builders are appended to, so callers should pass empty ones. If DriveFormat
                // then fails, the call returns 0 with the name already filled.
                name.Append(d.VolumeLabel);
                fileSystem.Append(d.DriveFormat);
                return 1;
            }
            catch (Exception) { return 0; }
        }

        public static int ImageList_DrawEx(IntPtr himl, int index, IntPtr hdc, int x, int y, int dx, int dy, ImageBackground back, ImageBackground fore, ImageDrawMode style)
        {
            return ImageList_DrawEx(himl, index, hdc, x, y, dx, dy, (uint)back, (uint)fore, style);
        }

        /// <summary>ImageList_DrawEx. The stand-in system image list is drawn with GDI+ on the
        /// Graphics behind the DC; ILD_BLEND50 draws it half transparent.</summary>
        public static int ImageList_DrawEx(IntPtr himl, int index, IntPtr hdc, int x, int y, int dx, int dy, uint back, uint fore, ImageDrawMode style)
        {
            if (IsWindows) return ImageListDrawExNative(himl, index, hdc, x, y, dx, dy, back, fore, (int)style);
            if (himl != StandInImageList) return 0;
            // A size of 0 or less becomes 16. Blend50 or Disabled draws half transparent. The back
            // and fore colours are not used.
            OnDc(hdc, g => DrawStandInIcon(g, index, new System.Drawing.Rectangle(x, y, dx > 0 ? dx : 16, dy > 0 ? dy : 16), (style & (ImageDrawMode.Blend50 | ImageDrawMode.Disabled)) != 0));
            return 1;
        }

        /// <summary>Draws one picture of the stand-in system image list.</summary>
        internal static void DrawStandInIcon(Graphics g, int index, System.Drawing.Rectangle r, bool blend)
        {
            int alpha = blend ? 128 : 255;
            using (Pen edge = new Pen(Color.FromArgb(alpha, 80, 80, 80)))
            {
                switch (index)
                {
                    case IconComputer:
                        using (Brush b = new SolidBrush(Color.FromArgb(alpha, 120, 170, 230))) g.FillRectangle(b, r.X + 2, r.Y + 2, r.Width - 4, r.Height - 7);
                        // DrawRectangle covers width + 1 pixels, so the outline uses width − 5
                        // against the fill's width − 4 to sit on the same edges.
                        g.DrawRectangle(edge, r.X + 2, r.Y + 2, r.Width - 5, r.Height - 7);
                        g.DrawLine(edge, r.X + 4, r.Bottom - 2, r.Right - 5, r.Bottom - 2);
                        break;
                    case IconDrive:
                        using (Brush b = new SolidBrush(Color.FromArgb(alpha, 200, 200, 200))) g.FillRectangle(b, r.X + 1, r.Y + 5, r.Width - 2, r.Height - 9);
                        g.DrawRectangle(edge, r.X + 1, r.Y + 5, r.Width - 3, r.Height - 9);
                        using (Brush b = new SolidBrush(Color.FromArgb(alpha, 40, 200, 40))) g.FillRectangle(b, r.Right - 5, r.Bottom - 7, 2, 2);
                        break;
                    case IconFolder:
                    case IconOpenFolder:
                        using (Brush b = new SolidBrush(Color.FromArgb(alpha, 240, 200, 80))) g.FillRectangle(b, r.X + 1, r.Y + 4, r.Width - 2, r.Height - 6);
                        g.DrawRectangle(edge, r.X + 1, r.Y + 4, r.Width - 3, r.Height - 6);
                        g.DrawLine(edge, r.X + 1, r.Y + 3, r.X + 6, r.Y + 3);
                        if (index == IconOpenFolder) g.DrawLine(edge, r.X + 3, r.Y + 8, r.Right - 1, r.Y + 8);
                        break;
                    // Any other index, IconFile included, is drawn as a plain file page.
                    default:
                        using (Brush b = new SolidBrush(Color.FromArgb(alpha, 255, 255, 255))) g.FillRectangle(b, r.X + 3, r.Y + 1, r.Width - 6, r.Height - 2);
                        g.DrawRectangle(edge, r.X + 3, r.Y + 1, r.Width - 7, r.Height - 3);
                        break;
                }
            }
        }
    }
}

// Stand-in for the Windows shell namespace (shell32's IShellFolder / IEnumIDList behind
// SHGetDesktopFolder), used where there is no shell: it serves the folders and files of this
// machine's file system through the same interfaces, so the folder tree browses real folders.
//   Desktop (empty id list)
//     My Computer ("::computer")  ->  the logical drives ("/", ...)  ->  their folders and files
//     Home (the user's home folder)
// An id list is a run of items, each [ushort cb][UTF-8 name][0], ended by a zero cb, in memory
// from Marshal.AllocCoTaskMem (freed with CoTaskMemFree). A name starting with "/" (or a drive
// root) is an absolute path; other names are path components under the item before them.
// Display names come back as STRRET offsets into the item (or as bytes for whole paths); there
// are no shell context menus (GetUIObjectOf answers E_NOTIMPL).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using App.Controls;

namespace j
{
    internal static class ShellIdLists
    {
        internal const string Computer = "::computer";
        internal const int NameOffset = 2;

        /// <summary>The names of the items of an id list.</summary>
        internal static List<string> Items(IntPtr idList)
        {
            List<string> names = new List<string>();
            if (idList == IntPtr.Zero) return names;
            long p = (long)idList;
            for (int guard = 0; guard < 256; guard++)
            {
                int cb = Marshal.ReadInt16((IntPtr)p) & 0xFFFF;
                if (cb == 0) break;
                byte[] bytes = new byte[cb - NameOffset - 1];
                Marshal.Copy((IntPtr)(p + NameOffset), bytes, 0, bytes.Length);
                names.Add(Encoding.UTF8.GetString(bytes));
                p += cb;
            }
            return names;
        }

        /// <summary>The file-system path of a run of items ("" for the desktop or the computer).</summary>
        internal static string PathOf(IEnumerable<string> items, string start)
        {
            string path = start;
            foreach (string name in items)
            {
                if (name == Computer) path = "";
                else if (IsAbsolute(name)) path = name;
                else path = Path.Combine(path, name);
            }
            return path;
        }

        internal static bool IsAbsolute(string name)
        {
            return name.StartsWith("/") || (name.Length >= 2 && name[1] == ':');
        }

        /// <summary>A new id list of the given item names.</summary>
        internal static IntPtr Make(IList<string> items)
        {
            List<byte[]> encoded = new List<byte[]>();
            int size = 2;
            foreach (string name in items)
            {
                byte[] b = Encoding.UTF8.GetBytes(name);
                encoded.Add(b);
                size += NameOffset + b.Length + 1;
            }
            IntPtr block = Marshal.AllocCoTaskMem(size);
            long p = (long)block;
            foreach (byte[] b in encoded)
            {
                int cb = NameOffset + b.Length + 1;
                Marshal.WriteInt16((IntPtr)p, (short)cb);
                Marshal.Copy(b, 0, (IntPtr)(p + NameOffset), b.Length);
                Marshal.WriteByte((IntPtr)(p + NameOffset + b.Length), 0);
                p += cb;
            }
            Marshal.WriteInt16((IntPtr)p, 0);
            return block;
        }

        internal static string HomeFolder()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return string.IsNullOrEmpty(home) ? "/" : home;
        }

        /// <summary>What a user sees for an item: "My Computer", "Home", a drive root, or its name.</summary>
        internal static string DisplayName(string name)
        {
            if (name == Computer) return "My Computer";
            if (name == HomeFolder()) return "Home";
            if (name == "/") return "File System";
            if (IsAbsolute(name)) return name;
            return name;
        }
    }

    /// <summary>A folder of the stand-in namespace: the desktop, the computer, or a directory.</summary>
    internal sealed class StandInShellFolder : IShellFolder, IComObject
    {
        private const int S_OK = 0, S_FALSE = 1, E_FAIL = unchecked((int)0x80004005), E_NOTIMPL = unchecked((int)0x80004001);
        private readonly List<string> items;   // the folder's own id list (from the desktop)

        internal StandInShellFolder(List<string> items) { this.items = items; }

        private string FolderPath { get { return ShellIdLists.PathOf(items, ""); } }
        private bool IsDesktop { get { return items.Count == 0; } }
        private bool IsComputer { get { return items.Count > 0 && items[items.Count - 1] == ShellIdLists.Computer; } }

        /// <summary>The full path of a relative id list under this folder.</summary>
        private string PathOf(IntPtr relative)
        {
            List<string> all = new List<string>(items);
            all.AddRange(ShellIdLists.Items(relative));
            return ShellIdLists.PathOf(all, "");
        }

        public int Release() { return 0; }

        public int ParseDisplayName(IntPtr hwnd, IntPtr bindContext, string displayName, out int eaten, ref IntPtr idList, ref int attributes)
        {
            eaten = 0;
            if (string.IsNullOrEmpty(displayName)) return E_FAIL;
            string full = Path.GetFullPath(displayName);
            List<string> parts = new List<string>();
            string root = Path.GetPathRoot(full);
            parts.Add(root);
            foreach (string part in full.Substring(root.Length).Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
                parts.Add(part);
            idList = ShellIdLists.Make(parts);
            eaten = displayName.Length;
            return S_OK;
        }

        public int EnumObjects(IntPtr hwnd, EnumerationFlags flags, ref IEnumIdList enumerator)
        {
            List<string> children = new List<string>();
            try
            {
                if (IsDesktop)
                {
                    if ((flags & EnumerationFlags.Folders) != 0)
                    {
                        children.Add(ShellIdLists.Computer);
                        children.Add(ShellIdLists.HomeFolder());
                    }
                }
                else if (IsComputer)
                {
                    if ((flags & EnumerationFlags.Folders) != 0)
                        foreach (string drive in Directory.GetLogicalDrives())
                            if (drive == "/" || Directory.Exists(drive)) children.Add(drive);
                }
                else
                {
                    DirectoryInfo dir = new DirectoryInfo(FolderPath);
                    bool hidden = (flags & EnumerationFlags.IncludeHidden) != 0;
                    if ((flags & EnumerationFlags.Folders) != 0)
                        foreach (DirectoryInfo d in Sorted(dir.GetDirectories()))
                            if (hidden || !IsHidden(d)) children.Add(d.Name);
                    if ((flags & EnumerationFlags.NonFolders) != 0)
                        foreach (FileInfo f in Sorted(dir.GetFiles()))
                            if (hidden || !IsHidden(f)) children.Add(f.Name);
                }
            }
            catch (Exception)
            {
                return E_FAIL;
            }
            enumerator = new StandInEnumIdList(children);
            return S_OK;
        }

        private static IEnumerable<T> Sorted<T>(T[] entries) where T : FileSystemInfo
        {
            Array.Sort(entries, (a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
            return entries;
        }

        private static bool IsHidden(FileSystemInfo info)
        {
            return info.Name.StartsWith(".") || (info.Attributes & FileAttributes.Hidden) != 0;
        }

        public int BindToObject(IntPtr idList, IntPtr bindContext, ref InterfaceGuid riid, ref IShellFolder folder)
        {
            List<string> all = new List<string>(items);
            all.AddRange(ShellIdLists.Items(idList));
            folder = new StandInShellFolder(all);
            return S_OK;
        }

        public int BindToStorage(IntPtr idList, IntPtr bindContext, ref InterfaceGuid riid, out IntPtr storage) { storage = IntPtr.Zero; return E_NOTIMPL; }

        /// <summary>Folders before files, then by name; the order is in the low word.</summary>
        public int CompareIDs(int lParam, IntPtr idList1, IntPtr idList2)
        {
            string a = PathOf(idList1), b = PathOf(idList2);
            bool folderA = a.Length == 0 || Directory.Exists(a), folderB = b.Length == 0 || Directory.Exists(b);
            int order = folderA != folderB ? (folderA ? -1 : 1)
                : string.Compare(ShellIdLists.DisplayName(Last(idList1)), ShellIdLists.DisplayName(Last(idList2)), StringComparison.CurrentCultureIgnoreCase);
            return (short)Math.Sign(order) & 0xFFFF;
        }

        private static string Last(IntPtr idList)
        {
            List<string> names = ShellIdLists.Items(idList);
            return names.Count > 0 ? names[names.Count - 1] : "";
        }

        public int CreateViewObject(IntPtr hwndOwner, ref InterfaceGuid riid, out IntPtr view) { view = IntPtr.Zero; return E_NOTIMPL; }

        public int GetAttributesOf(int count, ref IntPtr idList, out ShellAttributes attributes)
        {
            attributes = 0;
            List<string> names = ShellIdLists.Items(idList);
            string path = PathOf(idList);
            string last = names.Count > 0 ? names[names.Count - 1] : "";
            if (last == ShellIdLists.Computer || names.Count == 0 && IsDesktop)
            {
                attributes = ShellAttributes.Folder | ShellAttributes.HasSubFolder;
                return S_OK;
            }
            if (Directory.Exists(path))
            {
                attributes = ShellAttributes.Folder | ShellAttributes.FileSystem;
                try
                {
                    if (Directory.EnumerateDirectories(path).GetEnumerator().MoveNext()) attributes |= ShellAttributes.HasSubFolder;
                }
                catch (Exception) { }
                if (last.StartsWith(".")) attributes |= ShellAttributes.Ghosted;
                try
                {
                    FileAttributes fa = File.GetAttributes(path);
                    if ((fa & FileAttributes.ReparsePoint) != 0) attributes |= ShellAttributes.Link;
                }
                catch (Exception) { }
            }
            else if (File.Exists(path))
            {
                attributes = ShellAttributes.FileSystem;
                if (last.StartsWith(".")) attributes |= ShellAttributes.Ghosted;
            }
            return S_OK;
        }

        public int GetUIObjectOf(IntPtr hwndOwner, int count, ref IntPtr idList, ref InterfaceGuid riid, out int reserved, out IntPtr result)
        {
            reserved = 0;
            result = IntPtr.Zero;
            return E_NOTIMPL;
        }

        /// <summary>An item's name as an offset into the (one-item) id list; a display name that
        /// differs from it, or a whole parsing path, as bytes.</summary>
        public int GetDisplayNameOf(IntPtr idList, FormatFlags flags, ref ShellStringReturn name)
        {
            name.padding = new byte[260];
            List<string> names = ShellIdLists.Items(idList);
            string last = names.Count > 0 ? names[names.Count - 1] : "";
            string text;
            if ((flags & FormatFlags.ForParsing) != 0 && (flags & FormatFlags.InFolder) == 0)
                text = names.Count == 0 && IsDesktop ? "" : PathOf(idList);
            else if (names.Count == 0)
                text = IsDesktop ? "Desktop" : ShellIdLists.DisplayName(items.Count > 0 ? items[items.Count - 1] : "");
            else
                text = ShellIdLists.DisplayName(last);
            if (names.Count == 1 && text == last && !ShellIdLists.IsAbsolute(last))
            {
                name.uType = StringReturnType.Offset;
                name.padding[0] = ShellIdLists.NameOffset;
                return S_OK;
            }
            name.uType = StringReturnType.CString;
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            Array.Copy(bytes, name.padding, Math.Min(bytes.Length, 259));
            return S_OK;
        }

        public int SetNameOf(IntPtr hwnd, IntPtr idList, string name, int flags, out IntPtr newIdList) { newIdList = IntPtr.Zero; return E_NOTIMPL; }
    }

    /// <summary>Hands out the children of a stand-in folder one id list at a time.</summary>
    internal sealed class StandInEnumIdList : IEnumIdList, IComObject
    {
        private readonly List<string> names;
        private int next;

        internal StandInEnumIdList(List<string> names) { this.names = names; }

        public int Next(int count, ref IntPtr idList, out int fetched)
        {
            fetched = 0;
            if (next >= names.Count) return 1;   // S_FALSE
            idList = ShellIdLists.Make(new[] { names[next++] });
            fetched = 1;
            return 0;
        }

        public int Skip(int count) { next += count; return next <= names.Count ? 0 : 1; }
        public int Reset() { next = 0; return 0; }
        public int Clone(out IEnumIdList copy) { StandInEnumIdList c = new StandInEnumIdList(names); c.next = next; copy = c; return 0; }
        public int Release() { return 0; }
    }
}

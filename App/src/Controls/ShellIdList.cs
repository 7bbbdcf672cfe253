using System;
using System.Runtime.InteropServices;

namespace App.Controls
{
    /// <summary>
    /// Wraps a shell item id list.
    /// </summary>
    internal class ShellIdList : IHandleSource
    {
        /// <summary>
        /// Stored by the two-argument constructor.
        /// </summary>
        private IntPtr hWnd = IntPtr.Zero;

        /// <summary>
        /// Each separate item id in the list can be thought of as derived from a separate shell folder, 
        /// where successive folders are subfolders of their predecessor. For example, if the id of the Control Panel is:
        /// CONTROLP.CPI\STORAGE.CPL\{21EC2020-3AEA-1069-A2DD-08002B30309D}
        /// then the first item in the list is the Control Panel, the second item is the Storage.cpl object 
        /// in the Control Panel, and the final item is the {21EC2020-3AEA-1069-A2DD-08002B30309D} object in Storage.cpl.
        /// The actual id is only the concatenation of the individual ids; the separators shown above 
        /// are included for explanatory purposes only.
        /// 
        /// The data in an individual item id is of interest only to the item's parent folder. 
        /// (In the above example, Control Panel is the parent folder of Storage.cpl.) 
        /// The shell is the only component that interprets item numbers for an item.
        /// Normal client applications should treat the item id as an opaque binary structure.
        /// </summary>

        public ShellIdList(IntPtr idList, IntPtr hWnd)
            : base(idList)
        {
            this.hWnd = hWnd;
        }
        public ShellIdList(IntPtr idList)
            : base(idList)
        {

        }

        #region Properties
        public static IntPtr ToPointer(ShellIdList shellIDList)
        {
            return shellIDList.GetHandle();
        }



        /// <summary>
        /// Adds up the cb fields up to the zero terminator. The result leaves out the 2-byte
        /// terminator, so an empty list gives 0.
        /// </summary>
        public int GetByteLength()
        {
            int advance = 0;
            int byteCount = 0;
            // Addresses are handled as 32-bit ints, so this arithmetic assumes a 32-bit process.
            long idPtr = (long)GetHandle();

            do
            {
                if (IsValidPointer((IntPtr)idPtr) == false)
                {
                    break;
                }
                ItemIdHeader itemIdData = (ItemIdHeader)Marshal.PtrToStructure((IntPtr)idPtr, typeof(ItemIdHeader));
                advance = itemIdData.mkid.cb;
                idPtr += advance;
                byteCount += advance;
            }
            while (advance != 0);

            return byteCount;
        }



        /// <summary>
        /// Return the file system path of the item, or an empty string if it has none.
        /// </summary>
        /// <returns></returns>
        public string GetFileSystemPath()
        {
            System.Text.StringBuilder path = new System.Text.StringBuilder(1024);
            int attributes = GdiNative.SHGetPathFromIDList(GetHandle(), path);
            if (attributes == 0)
            {
                return String.Empty;
            }
            return path.ToString();
        }



        public IntPtr GetNextItemPointer()
        {
            return FindNextItem(GetHandle());
        }


        public IntPtr GetLastItemPointer()
        {
            return FindLastItem(GetHandle());
        }


        /// <summary>
        /// Adds the system icon index and id-list lookup flags to the caller's flags, such as small
        /// or open icon.
        /// </summary>
        public int GetIconIndex(LookupOptions flags)
        {
            FileInfo2 shfi;
            shfi = new FileInfo2();
            LookupOptions flagsval = LookupOptions.SHGFI_SYSICONINDEX | LookupOptions.SHGFI_PIDL;
            flagsval |= flags;
            GdiNative.SHGetFileInfo(GetHandle(), 0, out shfi, Marshal.SizeOf(typeof(FileInfo2)), flagsval);
            return shfi.iIcon;
        }


        /// <summary>
        /// Return the byte length of the first item
        /// </summary>
        /// <returns></returns>
        public int GetFirstItemLength()
        {
            long mkidntPtr = (long)GetHandle();
            if (IsValidPointer((IntPtr)mkidntPtr) == false)
            {
                return 0;
            }
            // Gives the size of the first item only, including its own 2-byte cb field.
            ItemIdHeader itemIdData = (ItemIdHeader)Marshal.PtrToStructure(GetHandle(), typeof(ItemIdHeader));
            return itemIdData.mkid.cb;
        }
        #endregion

        #region Interface
        /// <summary>
        /// Gets the next idlist in the chain
        /// </summary>
        /// <param name="parent">The id list you are starting from</param>
        /// <returns>The next id list in the chain</returns>
        public static IntPtr FindNextItem(IntPtr parent)
        {
            if (IsValidPointer(parent) == false)
            {
                return IntPtr.Zero;
            }
            ItemIdHeader itemIdData = (ItemIdHeader)Marshal.PtrToStructure(parent, typeof(ItemIdHeader));
            int itemSize = itemIdData.mkid.cb;
            if (itemSize == 0)
            {
                return IntPtr.Zero;
            }
            IntPtr pBase = parent;
            IntPtr nextItem = (IntPtr)((long)pBase + itemSize);
            if (IsValidPointer(nextItem) == true)
            {
                itemIdData = (ItemIdHeader)Marshal.PtrToStructure(nextItem, typeof(ItemIdHeader));
                return nextItem;
            }
            return IntPtr.Zero;
        }   // FindNextItem





        /// <summary>
        /// Returns the last item of the list, or zero when the list has a single item or none.
        /// </summary>
        public static IntPtr FindLastItem(IntPtr parent)
        {
            IntPtr Li = FindNextItem(parent);
            IntPtr parentIDList = IntPtr.Zero;
            while (Li != IntPtr.Zero)
            {
                parentIDList = Li;
                Li = FindNextItem(Li);
            }
            return parentIDList;
        }   // FindLastItem



        /// <summary>
        /// Either list may be null. The result is owned by the caller, because the buffer comes
        /// from iMalloc.
        /// </summary>
        public static ShellIdList Concatenate(IMemAllocator iMalloc, ShellIdList idList1, ShellIdList idList2)
        {

            //Get the pointers to the lists:
            IntPtr idListPtr1 = IntPtr.Zero;
            if (idList1 != null)
            {
                idListPtr1 = idList1.GetHandle();
            }

            IntPtr idListPtr2 = IntPtr.Zero;
            if (idList2 != null)
            {
                idListPtr2 = idList2.GetHandle();
            }

            //Get the size of the two idlist:
            int itemIDListSize1 = 0;
            if (idList1 != null)
            {
                itemIDListSize1 = idList1.GetByteLength();
            }
            int itemIDListSize2 = 0;
            if (idList2 != null)
            {
                itemIDListSize2 = idList2.GetByteLength();
            }

            //Allocate a buffer to receive the concatenated PIDL.
            IntPtr mkidPtr = IntPtr.Zero;
            // Room for both lists plus a 2-byte terminator; for example lists of 20 and 14 bytes
            // give 36.
            mkidPtr = iMalloc.Alloc(itemIDListSize1 + itemIDListSize2 + Marshal.SizeOf(typeof(ushort)));

            IntPtr idPtr = mkidPtr;
            if (mkidPtr != IntPtr.Zero)
            {
                // Copy the first PIDL into newPIDL.
                if (itemIDListSize1 > 0)
                {
                    for (int i = 0; i < itemIDListSize1; i++)
                    {
                        byte b = Marshal.ReadByte(idListPtr1, i);
                        Marshal.WriteByte(idPtr, b);
                        idPtr = (IntPtr)((long)idPtr + 1);
                    }
                }

                // Copy the second PIDL into the newPIDL.
                if (itemIDListSize2 > 0)
                {
                    for (int i = 0; i < itemIDListSize2; i++)
                    {
                        byte b = Marshal.ReadByte(idListPtr2, i);
                        Marshal.WriteByte(idPtr, b);
                        idPtr = (IntPtr)((long)idPtr + 1);
                    }
                }

                // Terminate the new PIDL.
                Marshal.WriteInt16(idPtr, 0);

                return new ShellIdList(mkidPtr);
            }

            return null;
        }   //Concatenate




        public bool IsEmpty()
        {
            return (GetByteLength() == 0);
        }
        #endregion


        #region Private methods

        /// <summary>
        /// A pointer counts as valid only if it is non-null and its cb field is not zero, so the
        /// terminator fails this check.
        /// </summary>
        private static bool IsValidPointer(IntPtr pBase)
        {
            if (pBase == IntPtr.Zero)
            {
                return false;
            }
            short mkidLength = Marshal.ReadInt16(pBase);
            return mkidLength != 0 ? true : false;
        }   // IsValidPointer
        #endregion


    }
}

using System;
using System.Runtime.InteropServices;

namespace App.Controls
{
    /// <summary>
    /// Wraps the IShellFolder interface of a shell folder.
    /// </summary>
    internal class ShellFolder : ComObjectWrapper
    {


        #region Private variables
        private IShellFolder shellIFolderSystem = null;
        #endregion

        #region Constructors

        public ShellFolder(IShellFolder iShellFolder)
            : base((IComObject)iShellFolder)  //Call base constructor to make sure the com object is released.
        {
            this.shellIFolderSystem = iShellFolder;
        }



        public ShellFolder(ShellFolder shellIFolder)
            : base((IComObject)shellIFolder.GetShellFolder())  //Call base constructor to make sure the com object is released.
        {
            IShellFolder ifolder = shellIFolder.GetShellFolder();
            this.shellIFolderSystem = ifolder;
        }
        // Constructor(s)
        #endregion



        public static ShellFolder BindChild(ShellFolder shellIFolder, ShellIdList idList)
        {
            IShellFolder ifold = shellIFolder.BindToFolder(ShellIdList.ToPointer(idList));
            return new ShellFolder(ifold);
        }

        #region Destructor

        /// <summary>
        /// Destructor
        /// </summary>
        ~ShellFolder()
        {
            Release(false);
        }   // Destructor

        #endregion



        #region 'Properties'

        /// <summary>
        /// Get the shell interface used.
        /// </summary>
        public IShellFolder GetShellFolder()
        {
            return this.shellIFolderSystem;
        }
        #endregion

        #region Interface
        /// <summary>
        /// Translates a file object's or folder's display name into an item identifier list.
        /// </summary>
        /// <param name="folderPath">The display name to parse, for example a file system path or a
        /// "::{CLSID}" string naming a special folder.</param>
        /// <param name="idList">The pidl to receive the idlist found.</param>
        /// <returns>True if the name could be parsed.</returns>
        public bool TryParseDisplayName(string folderPath, ref IntPtr idList)
        {
            int esc = 0;
            int eaten = 0;
            int result = this.shellIFolderSystem.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, folderPath, out eaten, ref idList, ref esc);
            if (result == 0)
            {
                return true;
            }
            return false;
        }





        /// <summary>
        /// Retrieves the display name for the specified file object or subfolder.
        /// </summary>
        /// <param name="idList">Pointer to an ITEMIDLIST structure (PIDL) that uniquely identifies the file object or subfolder 
        /// relative to the parent folder.</param>
        /// <param name="flags">Flags used to request the type of display name to return. For a list of possible values, 
        /// see the SHGNO enumeration in Shtypes.h.</param>
        /// <returns>A string that contains the requested display name.</returns>
        public string GetDisplayName(IntPtr idList, FormatFlags flags)
        {
            //The following structure is used as a buffer to to retrieve the display name:
            ShellStringReturn strBuf;
            strBuf = new ShellStringReturn();

            shellIFolderSystem.GetDisplayNameOf(idList, flags, ref strBuf);

            // With a wide string, the buffer holds a pointer in little-endian order: at its start in a
            // 32-bit process, 4 bytes in (where the union is 8-byte aligned) in a 64-bit one; the
            // string is copied and then freed with CoTaskMemFree.
            if (strBuf.uType == StringReturnType.WideString)
            {
                IntPtr intPtr = (IntPtr.Size == 8)
                    ? new IntPtr(BitConverter.ToInt64(strBuf.padding, 4))
                    : new IntPtr(BitConverter.ToInt32(strBuf.padding, 0));
                string s = Marshal.PtrToStringAuto(intPtr);
                GdiNative.CoTaskMemFree(intPtr); //Free the intPtr.
                return s;
            }
            if (strBuf.uType == StringReturnType.CString)
            {
                return ConvertToWideChar(strBuf.padding);
            }
            // With an offset, the first byte gives the distance from the start of idList to the
            // name.
            if (strBuf.uType == StringReturnType.Offset)
            {
                string s = Marshal.PtrToStringAuto(new IntPtr((long)idList + strBuf.padding[0]));
                return s;
            }

            return String.Empty;

        }   //GetDisplayName






        /// <summary>
        /// Returns the attributes of one or more file objects or subfolders. You specify which attribute 
        /// values you want to retrieve and the method returns only the requested information.
        /// </summary>
        /// <param name="count">Specifies the number of file objects.</param>
        /// <param name="idList">Pointer to an array of ITEMIDLIST pointers, each of which holds the item identifier 
        /// list (IDList) of a file object. Each IDList is relative to the parent folder.</param>
        /// <param name="attributes">Value that specifies the attributes to retrieve. 
        /// See the Remarks section in IShellFolder::GetAttributesOf.</param>
        public void GetAttributesOf(int count, ref IntPtr idList, out ShellAttributes attributes)
        {
            shellIFolderSystem.GetAttributesOf(count, ref idList, out attributes);
        }   //GetAttributesOf




        /// <summary>
        /// Binds to the IShellFolder interface for the folder specified.
        /// </summary>
        /// <param name="idList">The idlist of the child folder to bind to.</param>
        /// <returns>The IShellFolder or null if not found.</returns>
        public IShellFolder BindToFolder(IntPtr idList)
        {
            IShellFolder newShellIFolder = null;

            //By passing null for the IBindCtx parameter, the method will default to a valid 
            //BindCtx object. More specifically, the default name resolution mechanism will be used.
            InterfaceGuid iddd = new InterfaceGuid("000214E6-0000-0000-c000-000000000046");
            shellIFolderSystem.BindToObject(idList, IntPtr.Zero, ref iddd, ref newShellIFolder);

            return newShellIFolder;
        }   //BindToFolder



        /// <summary>
        /// Retrieves an enumerator for the objects of this folder.
        /// </summary>
        /// <param name="hWnd">Window handle to the folder owner that calls this method. 
        /// This owner window provides a context in which any required dialog boxes can be displayed.
        /// </param>
        /// <param name="flags">Specifies the type or types of objects to be included in 
        /// the resulting enumeration. For possible values, see the SHCONTF enumeration in Shtypes.h.</param>
        /// <returns>If successful, returns the enumerator interface. Otherwise, returns null.</returns>
        public IEnumIdList EnumerateObjects(IntPtr hWnd, EnumerationFlags flags)
        {
            IEnumIdList ienumIDList = null;
            shellIFolderSystem.EnumObjects(hWnd, flags, ref ienumIDList);
            return ienumIDList;
        }   //EnumerateObjects





        /// <summary>
        /// Determines the relative order of two idlists.
        /// </summary>
        /// <param name="lparam">Value passed to IShellFolder::CompareIDs that specifies how the comparison 
        /// should be performed.</param>
        /// <param name="shellIDList1">An ITEMIDLIST that uniquely identifies the file object.</param>
        /// <param name="shellIDList2">An ITEMIDLIST that uniquely identifies the second file object.</param>
        /// <returns>0 if the items are equal or the comparison failed, -1 if the first item comes first, 
        /// 1 if the second item comes first.</returns>
        public int CompareIds(int lparam, ShellIdList shellIDList1, ShellIdList shellIDList2)
        {
            // Only the last item of each list is compared, so both lists are taken as relative to
            // this folder.
            IntPtr idListPtrDrive = shellIDList1.GetLastItemPointer();
            IntPtr idListPtrDesktop = shellIDList2.GetLastItemPointer();

            int result = shellIFolderSystem.CompareIDs(lparam, idListPtrDrive, idListPtrDesktop);

            //A failed comparison counts as equal:
            if (GdiNative.Failed(result) == true)
            {
                return 0;
            }
            //Get the 16 lesser bits:
            short sc = GdiNative.HResultCode(result);

            if (sc < 0)
            {
                return -1;
            }
            if (sc > 0)
            {
                return 1;
            }
            return 0;
        }   // CompareIds

        /// <summary>
        /// Gets the UI for a path.
        /// </summary>
        /// <param name="hWnd">The window where to dispay the UI</param>
        /// <param name="count">The number of item in the path</param>
        /// <param name="idList">The pidl to get the UI for</param>
        /// <param name="riid">The UI interface GUID</param>
        /// <param name="ptrInterface">The interface</param>
        /// <returns>HRESULT</returns>
        public int GetUiObject(IntPtr hWnd, int count, ref IntPtr idList, InterfaceGuid riid, out IntPtr ptrInterface)
        {
            int iReserved = 0;
            return shellIFolderSystem.GetUIObjectOf(hWnd,count,ref idList,ref riid, out iReserved, out ptrInterface);
        }

        #endregion

        #region Utils
        /// <summary>
        /// Converts a null-terminated byte array into a string.
        /// </summary>
        /// <param name="buffer">The buffer to convert</param>
        /// <returns>The string</returns>
        private string ConvertToWideChar(byte[] buffer)
        {
            int count = 0;
            string result = String.Empty;
            // Converts one byte per character and stops at the first zero byte; a buffer with no
            // zero byte reads past its end and throws.
            while (buffer[count] != (byte)0)
            {
                result += Convert.ToChar(buffer[count++]);
            }
            return result;
        }   // ConvertToWideChar
        #endregion
    }
}

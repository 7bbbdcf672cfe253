using System;

namespace App.Controls
{
    /// <summary>
    /// Wraps the IEnumIDList interface of a shell folder.
    /// </summary>
    internal class IdListEnumerator : ComObjectWrapper
    {
        private IEnumIdList shellIEnumIDList = null;

        public IdListEnumerator(IEnumIdList iEnumIDList)
            : base((IComObject)iEnumIDList)
        {
            shellIEnumIDList = iEnumIDList;
        }



        /// <summary>
        /// Creates an enumerator for the objects of a folder.
        /// </summary>
        /// <param name="hWnd">Window handle to the folder owner that calls this method. </param>
        /// <param name="shellIFolder">The folder whose objects are enumerated.</param>
        /// <param name="flags">Specifies the type or types of objects to be included in 
        /// the resulting enumeration. For possible values, see the SHCONTF enumeration in Shtypes.h.</param>
        /// <returns>The enumerator.</returns>
        public static IdListEnumerator Enumerate(IntPtr hWnd, ShellFolder shellIFolder, EnumerationFlags flags)
        {
            IEnumIdList ienumIDList = shellIFolder.EnumerateObjects(hWnd, flags);
            if (ienumIDList == null)
            {
                throw new Exception("Failed to obtain IEnumIDList interface.");
            }
            return new IdListEnumerator(ienumIDList);
        }



        /// <summary>
        /// Retrieves the specified number of item identifiers in the enumeration sequence and advances
        /// the current position by the number of items retrieved.
        /// </summary>
        /// <param name="count">The number of elements in the array pointed to by the rgelt parameter.</param>
        /// <param name="idListPtr">The enumerated item identifiers. It is the responsability of the caller
        /// to free the idlist.</param>
        /// <param name="fetched">How many item identifiers were returned = The number of elements in 
        /// the array pointed to by the rgelt parameter. The value of this parameter should be 
        /// equal to the the count parameter, except when the number of remaining elements is 
        /// less than requested. This parameter cannot be NULL except when the count parameter is one.</param>
        /// <returns>The return value is S_OK if the number of elements returned is equal to the number of requested elements
        /// set by the count parameter; otherwise, it is S_FALSE. 
        /// If no elements are returned, it is E_FAIL.
        /// </returns>
        public int Next(int count, ref IntPtr idListPtr, out int fetched)
        {
            // Each item id list it returns must be freed by the caller.
            return shellIEnumIDList.Next(count, ref idListPtr, out fetched);
        }


        /// <summary>
        /// Retrieves the IEnumIDList inteface.
        /// </summary>
        public IEnumIdList GetNativeEnumerator()
        {
            return this.shellIEnumIDList;
        }
    }   // IdListEnumerator
}

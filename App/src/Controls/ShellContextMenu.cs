using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;



namespace App.Controls
{

    /// <summary>
    /// The shell context menu of an item in the explorer tree.
    /// </summary>
    /// 
    [System.ComponentModel.ToolboxItem(false)]
    internal class ShellContextMenu:System.Windows.Forms.ContextMenu
    {


        #region Private variables
        private IntPtr ptrCPM = IntPtr.Zero;
        /// <summary>
        /// Shell commands are given ids from 20000 to 21000; InvokeCommand subtracts minCommand to
        /// get the shell's offset.
        /// </summary>
        private const int minCommand = 20000;
        private const int maxCommand = 20000 + 1000;
        private ShellTreeView explorerTree;
        private IShellContextMenu contextMenuSystem = null;
        private IContextMenu2 iContextMenu2 = null;
        private int lastCommand = 0;
        #endregion Private variables

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="explorerTree">The owner tree.</param>
        public ShellContextMenu(ShellTreeView explorerTree)
        {
            this.explorerTree = explorerTree;
        }

        /// <summary>
        /// Fills the context menu for a specific idlist in a namespace folder
        /// </summary>
        /// <param name="folder">The folder that holds the item</param>
        /// <param name="idList">The pidl identifying the item the context
        /// menu will be displayed for</param>
        public void PopulateFromFolder(ShellFolder folder, ShellIdList idList)
        {
            // Releases interfaces held from an earlier item before a new one is read; a failure
            // below leaves the menu empty.
            Close();
            //Make sure the control is empty:
            MenuItems.Clear();

            // GetUiObject needs an item relative to folder, so the last item is used; a
            // single-item list has no last item and the whole list is passed.
            IntPtr pIDL = idList.GetLastItemPointer();
            if (pIDL == IntPtr.Zero)
            {
                pIDL = idList.GetHandle();
            }

            try
            {
                InterfaceGuid shgf = new InterfaceGuid("000214e4-0000-0000-c000-000000000046");
                folder.GetUiObject(IntPtr.Zero, 1, ref pIDL, shgf, out ptrCPM);

                //Set the pointers to the various contextMenu interfaces:
                contextMenuSystem = (IShellContextMenu)Marshal.GetTypedObjectForIUnknown(ptrCPM, typeof(IShellContextMenu));
                iContextMenu2 = (IContextMenu2)Marshal.GetTypedObjectForIUnknown(ptrCPM, typeof(IContextMenu2));
            }
            catch (Exception) { return; }
            
            // The tree is notified before the shell items are added.
            this.explorerTree.RaiseContextMenuShowing((ContextMenu)this);
            //Get all the menu items:
            FillContextMenu();

        }   // PopulateFromFolder






        /// <summary>
        /// destructor
        /// </summary>
        ~ShellContextMenu()
        {
            Dispose(false);
        }




        #region Properties
        /// <summary>
        /// Gets the IContextMenu2 interface for this context menu.
        /// </summary>
        /// <returns>The IContextMenu2 interface.</returns>
        public IContextMenu2 GetContextMenu2()
        {
            return iContextMenu2;
        }
        #endregion


        #region Override methods
        /// <summary>
        /// Clean up resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            ReleaseInterfaces();
        }
        #endregion


        #region Methods
        /// <summary>
        /// Invokes any menu command chosen by the user.
        /// </summary>
        /// <param name="commandID">Id of selected menu item</param>
        public void InvokeCommand(int commandID)
        {
            if (contextMenuSystem != null)
            {
                InvokeCommandInfo cmi = new InvokeCommandInfo();
                cmi.cbSize = Marshal.SizeOf(typeof(InvokeCommandInfo));
                cmi.hwnd = explorerTree.Handle;
                cmi.nShow = 1;
                // The command is passed as an integer resource, relative to minCommand.
                cmi.lpVerb = (IntPtr)GdiNative.MakeIntResource(commandID - minCommand);
                contextMenuSystem.InvokeCommand(ref cmi);
            }
        }   // InvokeCommand




        /// <summary>
        /// Release all resources.
        /// </summary>
        public void Close() 
        {
            // Disposes now and skips the finalizer; later calls still reach ReleaseInterfaces,
            // which does nothing once contextMenuSystem is null.
            GC.SuppressFinalize(this);
            Dispose(true);
        }   // Close

        #endregion


        #region Private Methods
        /// <summary>
        /// Fills the menu with the commands of the shell context menu.
        /// </summary>
        private void FillContextMenu()
        {
            // Fill the shell menu
            ContextMenuFlags flags = ContextMenuFlags.CMF_EXPLORE | ContextMenuFlags.CMF_NODEFAULT;
            int res = contextMenuSystem.QueryContextMenu(Handle, 0, minCommand, maxCommand, flags);
            // The low word of the result is one past the largest offset used, so for example 5
            // gives 20004 as the last command.
            lastCommand = minCommand + GdiNative.HResultCode(res) - 1;
        }
        /// <summary>
        /// When releasing the pidl, we have to obtain some IUnknown pointers in order for the ContextMenu
        /// to release properly.
        /// </summary>
        private void ReleaseInterfaces()
        {

            // Releases the raw pointer and also one reference for each wrapped interface, then
            // clears the fields so a second call does nothing.
            if (contextMenuSystem != null)
            {
                Marshal.Release(ptrCPM);
                IntPtr ptr2 = Marshal.GetIUnknownForObject(contextMenuSystem);
                Marshal.Release(ptr2);

                IntPtr ptr3 = Marshal.GetIUnknownForObject(iContextMenu2);
                Marshal.Release(ptr3);

                contextMenuSystem = null;
                iContextMenu2 = null;
                ptrCPM = IntPtr.Zero;
            }

        }   // ReleaseInterfaces
        #endregion

    }
}

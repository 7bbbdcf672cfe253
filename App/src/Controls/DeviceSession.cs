/*
 * Wraps a shell item identifier list and its parent folder, along with settable state: display
 * options, an owner handle, a tag, and owned, locked and closing flags. Path, icon index and
 * handle queries go to IdList, while display-name and attribute queries go to Folder. Both objects
 * start null, and no query method checks them, so they must be assigned first. IsReady reports
 * whether both are set.
 */
using System;

namespace App.Controls
{
    public partial class DeviceSession
    {
        public FileDisplayOptions DisplayOptions
        {
            get
            {
                return this.displayOptions;
            }
            set
            {
                this.displayOptions = value;
            }
        }

        public nint OwnerHandle
        {
            get
            {
                return this.ownerHandle;
            }
            set
            {
                this.ownerHandle = value;
            }
        }

        public object Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        internal ShellIdList IdList
        {
            get
            {
                return this.idList;
            }
            set
            {
                this.idList = value;
            }
        }

        internal ShellFolder Folder
        {
            get
            {
                return this.folder;
            }
            set
            {
                this.folder = value;
            }
        }

        internal bool IsOwned
        {
            get
            {
                return this.isOwned;
            }
            set
            {
                this.isOwned = value;
            }
        }

        internal bool IsLocked
        {
            get
            {
                return this.isLocked;
            }
            set
            {
                this.isLocked = value;
            }
        }

        internal bool IsClosing
        {
            get
            {
                return this.isClosing;
            }
            set
            {
                this.isClosing = value;
            }
        }

        public string DescribeDevice()
        {
            return this.IdList.GetFileSystemPath();
        }

        public string FormatDescription(FormatFlags flags)
        {
            // Folder names the item through IdList's handle, so both objects must be set; flags
            // pass straight through to GetDisplayName.
            return this.Folder.GetDisplayName(((IHandleSource)this.IdList).GetHandle(), flags);
        }

        public int ResolveOptions(LookupOptions flags)
        {
            return this.IdList.GetIconIndex(flags);
        }

        /// <summary>
        /// Returns the same value as GetBackingHandle, since both read the handle through the
        /// IHandleSource interface.
        /// </summary>
        public nint GetHandle()
        {
            return ((IHandleSource)this.IdList).GetHandle();
        }

        /// <summary>
        /// Unlike GetHandle, this asks IdList for its last item pointer rather than going through
        /// IHandleSource.
        /// </summary>
        public nint GetNativeHandle()
        {
            return this.IdList.GetLastItemPointer();
        }

        public nint GetBackingHandle()
        {
            return ((IHandleSource)this.IdList).GetHandle();
        }

        /// <summary>
        /// count, idList and attributes pass through to Folder unchanged, so their meaning is
        /// whatever GetAttributesOf gives them.
        /// </summary>
        public void QueryAttributes(int count, ref nint idList, out ShellAttributes attributes)
        {
            this.Folder.GetAttributesOf(count, ref idList, out attributes);
        }

        public bool IsReady()
        {
            // Reads the backing fields rather than the properties, and returns true only when both
            // have been assigned.
            return this.idList != null && this.folder != null;
        }

        public void Release()
        {
        }

        ~DeviceSession()
        {
            this.Release();
        }

        /// <summary>
        /// These two fields stay null until assigned through IdList and Folder.
        /// </summary>
        private ShellIdList idList = null;
        private ShellFolder folder = null;
        private FileDisplayOptions displayOptions = FileDisplayOptions.B;
        private nint ownerHandle = IntPtr.Zero;
        private bool isOwned = false;
        private object tag = null;
        private bool isLocked = false;
        private bool isClosing = false;
    }
}

/*
 * Shows the Windows shell namespace as a lazily filled tree, rooted at the desktop, a special
 * folder or a file system path. AddNode asks the shell for each item's name, icon indices, overlay
 * state and whether an expand button is needed, then writes the native tree item keyed by its own
 * handle. The node's Tag gets a DeviceSession with folder, id list and flags, and m_nodeMap maps
 * item handles back to TreeNodes. Expand and collapse notifications fill or clear children through
 * ScanNode and ClearChildNodes, while m_isBuilding stops rebuilds from nesting and silences
 * notifications during a build. File system watchers on fixed drive roots add, remove and rename
 * nodes, and menu messages go to the shell context menu.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Imaging;
using App.Bands;

namespace App.Controls
{
	/// <summary>
	/// Shell-like TreeView control.
	/// </summary>
	[DefaultEvent("SelectedExplorerNodeChange")]
	[ToolboxItem(true)]
    public partial class ShellTreeView : TreeViewEx
	{
		#region Events

        /// <summary>
        /// Occurs when a property of the control has changed.
        /// </summary>
        public event SelectedNodeChangeHandler SelectedExplorerNodeChange;

        /// <summary>
        /// Occurs when the data of a node is requested.
        /// </summary>
        public event NodeDataHandler NodeDataRequested;

        /// <summary>
        /// Occurs before the context menu of the selected node is shown.
        /// </summary>
        public event ContextMenuHandler ContextMenuShowing;

		#endregion
		// Events END

		#region Fields

        private const string DEFAULT_FILE_EXTENSIONS = "*.*";

        /// <summary>
        /// ClearChildNodes and SetChildren test these mask and state bits against NativeTreeItem
        /// fields. The TVE_ values are compared with a notification's Action to tell a collapse
        /// from an expand.
        /// </summary>
        private const int WM_DESTROY = 0x0002;
        private const int WM_DRAWITEM = 0x002B;
        private const int WM_MEASUREITEM = 0x002C;
        private const int WM_COMMAND = 0x0111;
        private const int WM_INITMENUPOPUP = 0x0117;
        private const int TVM_SETIMAGELIST = 0x1109;
        private const int TVE_COLLAPSE = 0x0001;
        private const int TVE_EXPAND = 0x0002;
        private const int TVIF_TEXT = 0x0001;
        private const int TVIF_IMAGE = 0x0002;
        private const int TVIF_STATE = 0x0008;
        private const int TVIF_HANDLE = 0x0010;
        private const int TVIF_SELECTEDIMAGE = 0x0020;
        private const int TVIF_CHILDREN = 0x0040;
        private const int TVIS_CUT = 0x0004;
        private const int TVIS_OVERLAYMASK = 0x0F00;

        /// <summary>
        /// These two lists grow together in AddNode, one watcher per watched drive root, so
        /// IsPathWatched can keep a root from getting a second watcher. WM_DESTROY disposes the
        /// watchers and then empties both lists.
        /// </summary>
        private ArrayList m_watchers = new ArrayList();
        private ArrayList m_watchedFolders = new ArrayList();
        /// <summary>
        /// Stays zero until GetSmallImageList runs in OnHandleCreated, so the color setters check
        /// it before touching the list.
        /// </summary>
        private IntPtr m_hShellSmallImageList = IntPtr.Zero;

        /// <summary>
        /// When true, every non-root node is scanned again on each expand and has its children
        /// released on collapse.
        /// </summary>
        private bool m_optimizeMemoryUsage = false;
        /// <summary>
        /// The flags for trees built afterwards and for nodes added by the watchers. Files adds
        /// non-folder items, Hidden includes hidden ones, and FileSystemPaths and NameOnly choose
        /// the node text.
        /// </summary>
        private FileDisplayOptions m_objectTypes = FileDisplayOptions.NameOnly;
        /// <summary>
        /// Together with m_handleInitialized, this decides whether OnHandleCreated builds the
        /// desktop tree: once for the first handle, and again whenever the handle is recreated.
        /// </summary>
        private bool m_expandOnHandleCreated = true;
        private bool m_handleInitialized = false;

        private Color m_BackColor = SystemColors.Window;
        /// <summary>
        /// A comma separated list of extensions without the dot, compared without regard to case.
        /// The default "*.*" turns filtering off, because IsFiltering checks for it.
        /// </summary>
        private string m_fileExtensions = DEFAULT_FILE_EXTENSIONS;
        private bool m_excludeZipFiles = false;
        private bool m_hideExtensionless = false;

        /// <summary>
        /// The shell allocator from GetMalloc. AddNode uses it to join id lists, IsSpecialFolder
        /// uses it to free a special folder's list, and the finalizer releases it.
        /// </summary>
        private IMemAllocator m_memAllocator = null;
        /// <summary>
        /// Created once in Initialize so that OnItemCreated can run AddNode through Control.Invoke.
        /// </summary>
        private AddNodeDelegate m_addNodeCallback = null;

        // Desktop folder and folder of the current root node.
        private ShellFolder m_desktopFolder = null;
        /// <summary>
        /// The folder given to BuildTree. ScanNode uses it in place of a bound folder when the
        /// parent id list is empty, as it is for the desktop.
        /// </summary>
        private ShellFolder m_rootFolder = null;

        /// <summary>
        /// Maps a native item handle to its TreeNode. AddNode fills it; ClearChildNodes, RemoveNode
        /// and RefreshNode remove entries; BuildTree empties it. The notification handlers,
        /// CompareNodes and the watcher handlers all find nodes through it.
        /// </summary>
        private Hashtable m_nodeMap = new Hashtable();
        private TreeNode m_rootNode = null;
        private ShellContextMenu m_contextMenu;
        /// <summary>
        /// Set for the length of each public rebuild. While it is set, HandleNotifyEnd does
        /// nothing, OnHandleCreated starts no second build and NodeDataRequested is not raised.
        /// </summary>
        private bool m_isBuilding = false;
		#endregion
		// Fields END

		#region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellTreeView"/> class.
        /// </summary>
        public ShellTreeView() {
            // With false, children are kept when a node collapses.
            Initialize(false);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellTreeView"/> class.
        /// </summary>
        /// <param name="optimizeMemoryUsage"></param>
        public ShellTreeView(bool optimizeMemoryUsage) {
            Initialize(optimizeMemoryUsage);
        }

        #region Helper methods

        /// <summary>
        /// Runs before any handle exists. The desktop folder is what every later name parse and
        /// folder bind starts from, and AddNode needs the allocator to join id lists.
        /// </summary>
        private void Initialize(bool optimizeMemoryUsage) {
            m_contextMenu = new ShellContextMenu(this);

            IShellFolder desktop;
            // The out interface is wrapped at once and kept for the life of the control.
            GdiNative.GetDesktopFolder(out desktop);

            m_desktopFolder = new ShellFolder(desktop);

            GdiNative.GetMalloc(out m_memAllocator);

            m_optimizeMemoryUsage = optimizeMemoryUsage;

            // Bound once so that every marshalled add reuses the same delegate.
            m_addNodeCallback = new AddNodeDelegate(this.InvokeAddNode);
            // Sets the base class field directly; the MultiSelect setter below forces false as
            // well.
            multiSelect = false;
        }

        #endregion
		#endregion
		// Constructors END

		#region Destructors

        /// <summary>
        /// Finalizes an instance of the <see cref="ShellTreeView"/> class.
        /// </summary>
        ~ShellTreeView() {
            // Gives back the allocator reference taken in Initialize. An exception thrown from a
            // finalizer would end the process, so any failure in Release is swallowed.
            if (m_memAllocator != null) {
                try {
					IComObject mem = (IComObject) m_memAllocator;
					mem.Release();
                }
                catch (Exception) { }
            }
        }
		#endregion
		// Destructors END

		#region Methods
		#region Override methods

        protected override void OnBackColorChanged(EventArgs e) {
            // The base runs first, then the system image list takes the new background so the
            // icons blend with it. Before the handle exists the list handle is zero and this step
            // is skipped.
            base.OnBackColorChanged(e);
            if (m_hShellSmallImageList != IntPtr.Zero) {
                // Update image list background color
                GdiNative.SetImageListBackColor(m_hShellSmallImageList,
                    ColorUtility.ToWin32Color(this.BackColor));
            }
        }

        protected override void OnHandleCreated(EventArgs e) {
            // The base must create the native window before the image list can be attached to it.
            base.OnHandleCreated(e);

            // Get system image list
            GetSmallImageList();

            // The list must be attached before any node is added, because AddNode stores system
            // icon indices as ImageIndex.
            GdiNative.SendMessage(this.Handle, TVM_SETIMAGELIST,
                0, (int) m_hShellSmallImageList);

            // Example: with ExpandOnHandleCreated true, the first handle creation builds the
            // desktop tree and sets m_handleInitialized. A later recreation rebuilds it through
            // the second clause, since WM_DESTROY released the old nodes' data. A build that is
            // already running is never nested.
            if ((m_expandOnHandleCreated == true && m_handleInitialized == false && m_isBuilding == false) ||
                (m_expandOnHandleCreated == true && this.RecreatingHandle == true && m_isBuilding == false)) {
                this.SetSelectFirstOnCreate(true);
                m_handleInitialized = true;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            // The base handles the click first; only a right button then opens the shell menu of
            // the node under the mouse.
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right) {
                ShowNodeContextMenu(e);
            }
        }

        /// <summary>
        /// Returns at once while building. BuildTree scans the root itself and then calls Expand,
        /// and handling that expand here would scan the root a second time.
        /// </summary>
        protected override void HandleNotifyEnd(ref Message m) {
            if (m_isBuilding == true) {
                return;
            }
            this.Cursor = Cursors.WaitCursor;

            TreeNotifyMessage notify = (TreeNotifyMessage)
                        m.GetLParam(typeof(TreeNotifyMessage));

            IntPtr nodeHandle = notify.ItemNew.Item;
            // Handles with no mapped node give null, and the root (Parent null) is left alone,
            // because BuildTree fills it.
            TreeNode treeNode = (TreeNode) m_nodeMap[ nodeHandle ];

            if (treeNode != null && treeNode.Parent != null) {
                DeviceSession tnd = (DeviceSession) treeNode.Tag;

                // A node is scanned on expand if its children are released on collapse, if it was
                // never filled, or if it lies on removable or CD media whose contents may have
                // changed. Example: an already filled node on a fixed drive with
                // OptimizeMemoryUsage off keeps the children it has.
                if (m_optimizeMemoryUsage || !tnd.IsPopulated ||
                    this.IsRemovableMedia(tnd.IdList)) {
                    if (notify.Action == TVE_EXPAND) {
                        // The node's own flags are used, so children inherit the flags of the tree
                        // they were built in rather than the current NodeFlags.
                        ScanNode(treeNode, tnd.IdList, tnd.Flags);
                        tnd.IsPopulated = true;
                    }
                }
            }
            m.Result = IntPtr.Zero;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// On collapse, children are dropped for non-root nodes when memory optimization is on, and
        /// for any node, root included, that lies on removable media. ClearChildNodes keeps the
        /// expand button, so the next expand scans the node again in HandleNotifyEnd.
        /// </summary>
        protected override void HandleNotifyStart(ref Message m) {
            this.Cursor = Cursors.WaitCursor;
            TreeNotifyMessage notify = (TreeNotifyMessage)
                    m.GetLParam(typeof(TreeNotifyMessage));
            IntPtr nodeHandle = notify.ItemNew.Item;
            TreeNode treeNode = (TreeNode) m_nodeMap[ nodeHandle ];
            DeviceSession tnd = null;

            if (treeNode != null) {
                tnd = (DeviceSession) treeNode.Tag;
            }
            if ((treeNode != null && treeNode.Parent != null &&
                m_optimizeMemoryUsage) ||
                (tnd != null && this.IsRemovableMedia(tnd.IdList))) {
                if (notify.Action == TVE_COLLAPSE) {
                    ClearChildNodes(treeNode);
                }
            }
            m.Result = IntPtr.Zero;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Any other notification for a mapped node raises NodeDataRequested with that node's data;
        /// handles not in the map are ignored.
        /// </summary>
        protected override void HandleNotifyOther(ref Message m) {
            TreeNotifyMessage notify = (TreeNotifyMessage)
                        m.GetLParam(typeof(TreeNotifyMessage));
            IntPtr nodeHandle = notify.ItemNew.Item;
            TreeNode treeNode = (TreeNode) m_nodeMap[ nodeHandle ];
            if (treeNode == null) {
                return;
            }
            DeviceSession tnd = (DeviceSession) 
                treeNode.Tag;
            OnNodeDataRequested(tnd);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e) {
            // Sets the base class's isExpanding field for the span of an expand; the matching
            // After override clears it once the base has run.
            isExpanding = true;
            base.OnBeforeExpand (e);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e) {
            base.OnAfterExpand (e);
            isExpanding = false;
        }

        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e) {
            // The same field is also set for the span of a collapse.
            isExpanding = true;
            base.OnBeforeCollapse (e);
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e) {
            base.OnAfterCollapse (e);
            isExpanding = false;
        }

		/// <summary>
		/// Draw, measure and init-popup messages reach the shell menu before the base sees them.
		/// All other messages go to the base first, and the switch below adds work after it.
		/// </summary>
		protected override void WndProc(ref Message message) {
            // Until the bitmap helper reports the control ready, messages get stock handling only.
            if (!BitmapUtility.IsReady(this)) {
                base.WndProc(ref message);
                return;
            }
            bool callBaseWndProc = true;
            // These three messages come from the owner-drawn shell context menu, and the shell
            // menu must see them before the base handler.
            if (message.Msg == WM_INITMENUPOPUP ||
                message.Msg == WM_MEASUREITEM ||
                message.Msg == WM_DRAWITEM) {
                callBaseWndProc = false;
            }

            if (callBaseWndProc) {
                base.WndProc(ref message);
            }

            switch (message.Msg) {
                case WM_DESTROY:
                    // Child nodes and the root id list are released while the tree window still
                    // exists. A destroy that arrives for an earlier window of a recreated tree
                    // (late, where windows are destroyed asynchronously) leaves the new tree alone.
                    if (message.HWnd == this.Handle) {
                        // Releases the nodes' id lists while the window still exists, and stops
                        // each watcher from raising events before disposing it, so that no event
                        // arrives during teardown.
                        ReleaseRootNode();
                        foreach (System.IO.FileSystemWatcher watcher in m_watchers) {
                            watcher.EnableRaisingEvents = false;
                            watcher.Dispose();
                        }
                        m_watchers.Clear();
                        m_watchedFolders.Clear();
                    }
                    break;

                case WM_DRAWITEM:
                case WM_MEASUREITEM:
                case WM_INITMENUPOPUP:
                    // context menu owner drawing
                    IContextMenu2 menu = m_contextMenu.GetContextMenu2();
                    menu.HandleMenuMsg(message.Msg, message.WParam.ToInt32(), message.LParam.ToInt32());
                    // By the Win32 rules, a handled WM_DRAWITEM or WM_MEASUREITEM returns TRUE,
                    // while a handled WM_INITMENUPOPUP returns zero.
                    message.Result = (IntPtr) 1;
                    if (message.Msg == WM_INITMENUPOPUP) {
                        message.Result = IntPtr.Zero;
                    }
                    base.WndProc(ref message);
                    break;

                case WM_COMMAND:
                    // Every WM_COMMAND that reaches the control is passed, after the base has
                    // handled it, to the context menu as a command id.
                    InvokeMenuCommand(message.WParam.ToInt32());
                    break;
            }
        } // WndProc

		#endregion
		// Override methods END

		#region Events raising

        /// <summary>
        /// Raises the SelectedExplorerNodeChange event.
        /// </summary>
        protected virtual void OnShellPropertyChanged(ShellTreeProperty property) {
			// The setters below only store the value and call this method; nothing is rebuilt. A
			// new filter or flag therefore applies only to nodes added later, and the Invalidate
			// only forces a repaint.
			if (SelectedExplorerNodeChange != null) {
                SelectedExplorerNodeChange(this, property);
            }
            base.Invalidate();
        }

		#endregion
		// Events raising END

		#region Properties

        /// <summary>
        /// Gets a value indicating whether check boxes are shown.
        /// </summary>
        public override bool ShowCheckBoxes {
            get { return base.ShowCheckBoxes; }
        }

        /// <summary>
        /// Multiple selection is not supported; the value is always false.
        /// </summary>
        public override bool MultiSelect {
            // Whatever value is assigned, the base receives false. The getter is the inherited
            // one.
            set { base.MultiSelect = false; }
        }

        /// <summary>
        /// Gets the image strip of the control.
        /// </summary>
        public new ImageList ImageList {
            get { return base.ImageList; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether files without an extension
        /// are hidden.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether files without an " +
                 "extension are hidden.")]
        public bool HideExtensionless {
            get { return m_hideExtensionless; }
            set {
                if (m_hideExtensionless != value) {
                    m_hideExtensionless = value;
                    OnShellPropertyChanged(ShellTreeProperty.HideExtensionless);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether zip folders are left out.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether zip folders are left out.")]
        public bool ExcludeZipFiles {
            get { return m_excludeZipFiles; }
            set {
                if (m_excludeZipFiles != value) {
                    m_excludeZipFiles = value;
                    OnShellPropertyChanged(ShellTreeProperty.ExcludeZipFiles);
                }
            }
        }

        /// <summary>
        /// Gets or sets a comma separated list of the file extensions that the
        /// tree view is allowed to display.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets a comma separated list of the file extensions " +
                 "that the tree view is allowed to display.")]
        public string FileFilter {
            get { return m_fileExtensions; }
            set {
                if (m_fileExtensions != value) {
                    m_fileExtensions = value;

                    // An empty or null value stores "*.*". Example: setting "" after "txt" stores
                    // "*.*", so IsFiltering returns false and every file is shown in later scans.
                    if (m_fileExtensions == null || m_fileExtensions == string.Empty)
                        m_fileExtensions = DEFAULT_FILE_EXTENSIONS;

                    OnShellPropertyChanged(ShellTreeProperty.FileFilter);
                }
            }
        }

        /// <summary>
        /// Follows the WinForms designer convention: the filter is written to designer code only
        /// when it differs from "*.*".
        /// </summary>
        private bool ShouldSerializeFileFilter() {
            return (this.FileFilter != DEFAULT_FILE_EXTENSIONS);
        }

        private void ResetFileFilter() {
            // Sets the field directly, so resetting it raises no change event.
            m_fileExtensions = DEFAULT_FILE_EXTENSIONS;
        }

        /// <summary>
        /// Gets the <see cref="TreeNodeCollection"/> that represents
        /// the tree nodes in the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new TreeNodeCollection Nodes {
            get { return base.Nodes; }
        }

        /// <summary>
        /// Nodes are always created at run time from the shell, so the designer never writes them
        /// out.
        /// </summary>
        private bool ShouldSerializeNodes() {
            return false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the child nodes of a
        /// collapsed node are released.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Gets or sets a value indicating whether the child nodes of a " +
                 "collapsed node are released.")]
        public bool OptimizeMemoryUsage {
            // A change only affects the handling of the next expand or collapse; children that are
            // already loaded stay as they are.
            get { return m_optimizeMemoryUsage; }
            set {
                if (m_optimizeMemoryUsage != value) {
                    m_optimizeMemoryUsage = value;
                    OnShellPropertyChanged(ShellTreeProperty.OptimizeMemoryUsage);
                }
            }
        }

        /// <summary>
        /// Gets the image list handle for treeview
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IntPtr SmallImageList {
            // Returns zero until the handle has been created.
            get { return this.m_hShellSmallImageList; }
        }

        /// <summary>
        /// Gets or sets a value specifying what types of items the
        /// control contains and how they are named.
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets a value specifying what types of items the " +
                 "control contains.")]
        public FileDisplayOptions NodeFlags {
            // Existing nodes keep the flags stored in their DeviceSession. A new value is used by
            // the next BuildTree and by nodes added on file creation.
            get { return m_objectTypes; }
            set {
                if (m_objectTypes != value) {
                    m_objectTypes = value;
                    OnShellPropertyChanged(ShellTreeProperty.NodeFlags);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tree is filled
        /// when the handle of the control is created.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Gets or sets a value indicating whether the tree is filled " +
                 "when the handle of the control is created.")]
        public bool ExpandOnHandleCreated {
            get { return m_expandOnHandleCreated; }
            set {
                if (m_expandOnHandleCreated != value) {
                    m_expandOnHandleCreated = value;
                    OnShellPropertyChanged(ShellTreeProperty.ExpandOnHandleCreated);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value of the background color of the icons.
        /// </summary>
        [Category("Appearance")]
        [Description("Gets or sets a value of the background color of the icons.")]
        public Color BackgroundColor {
            // Both this property and BackColor write the image list background, so whichever was
            // set last decides the color.
            get { return m_BackColor; }
            set { 
                if (m_BackColor != value) {
                    m_BackColor = value;
                    if (m_hShellSmallImageList != IntPtr.Zero) {
                        GdiNative.SetImageListBackColor(m_hShellSmallImageList,
                        ColorUtility.ToWin32Color(value));
                    }
                    OnShellPropertyChanged(ShellTreeProperty.BackgroundColor);
                }
            }
        }

        private bool ShouldSerializeBackgroundColor() {
            // Written to designer code only when the color differs from the default window color.
            return (m_BackColor != SystemColors.Window);
        }

        private void ResetBackgroundColor() {
            m_BackColor = SystemColors.Window;
        }

        #endregion
        // Properties END

        /// <summary>
        /// Rebuilds the tree with the desktop as root.
        /// </summary>
        public void SetSelectFirstOnCreate(bool expand) {
            // Fetches the desktop's id list and rebuilds the tree with the desktop folder as root.
            // It does nothing if a build is already running.
            if (m_isBuilding == true) {
                return;
            }
            m_isBuilding = true;

            IntPtr idList = IntPtr.Zero;
            GdiNative.GetSpecialFolderLocation(this.Handle,
                                    SpecialFolder.Desktop, out idList);

            ShellIdList id = new ShellIdList(idList, this.Handle);
            BuildTree(id, m_desktopFolder, expand);
            // The root node holds the list AddNode made by joining lists, so the list fetched here
            // is disposed once the build is done.
            id.Dispose();

            m_isBuilding = false;
        }

        /// <summary>
        /// Rebuilds the tree with the specified special folder as root.
        /// </summary>
        public void PopulateSpecialFolder(SpecialFolder specialFolder, bool expand) {
            // Builds the same way as the desktop rebuild, using the chosen special folder's id
            // list. The desktop folder is given as the folder the root item's name and attributes
            // are read from.
            if (m_isBuilding == true) {
                return;
            }
            m_isBuilding = true;

             IntPtr idList = IntPtr.Zero;
             GdiNative.GetSpecialFolderLocation( this.Handle,
                                    specialFolder, out idList);
             ShellIdList id = new ShellIdList(idList, this.Handle);
             BuildTree(id, m_desktopFolder, expand);
             id.Dispose();

            m_isBuilding = false;
        }

        /// <summary>
        /// Removes the current root node.
        /// </summary>
        public void RemovePendingRootNode() {
            if (m_rootNode != null) {
                // RemoveNode also releases the subtree's id lists and map entries. Clearing the
                // field makes any further call do nothing until a new root is built.
                RemoveNode(m_rootNode);
                m_rootNode = null;
            }
        }

        /// <summary>
        /// Rebuilds the tree with the specified folder as root.
        /// </summary>
        public void PopulateFromPath(string rootPath, bool expand) {
            // A path that does not exist on disk leaves the tree as it is.
            if (System.IO.Directory.Exists(rootPath) == false) {
                return;
            }
            if (m_isBuilding == true) {
                return;
            }
            m_isBuilding = true;

            IntPtr idList = IntPtr.Zero;
            // Parses the path against the desktop into an absolute id list, then binds the folder
            // of that item for the root.
            bool gotFolder = m_desktopFolder.TryParseDisplayName(rootPath, ref idList);
            ShellIdList id = new ShellIdList(idList, this.Handle);
            ShellFolder folder = ShellFolder.BindChild(m_desktopFolder, id);
            BuildTree(id, folder, expand);
            id.Dispose();

            m_isBuilding = false;
        }

        /// <summary>
        /// Selects the visible node whose path matches the specified folderPath
        /// (case-insensitive). Returns a value indicating whether a node has been
        /// selected.
        /// </summary>
        public bool SelectFolder(string folderPath, bool expand) {
            if (System.IO.Directory.Exists(folderPath) == false) {
                return false;
            }
            // Only visible nodes after the root are compared, so folders in collapsed branches are
            // not found and the root itself is never matched.
            TreeNode rootNode = this.Nodes.Count > 0 ? this.Nodes[ 0 ] : null;

            if (rootNode != null ) {
                
                for(TreeNode aNode = rootNode.NextVisibleNode; aNode != null;
                    aNode = aNode.NextVisibleNode) {

                    DeviceSession tnd = (DeviceSession) aNode.Tag;
                    string fsPath = tnd.DescribeDevice();

                    // The comparison ignores case. Example: "c:\windows" matches a node whose
                    // DescribeDevice returns "C:\Windows".
                    if (fsPath.ToUpper() == folderPath.ToUpper()) {
                        this.SelectedNode = aNode;
                        aNode.EnsureVisible();

                        if (expand == true) {
                            aNode.Expand();
                        }

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the node of the specified folderPath, expanding the
        /// tree down to it if needed. Returns a value indicating whether
        /// a node has been selected.
        /// </summary>
        public bool ExpandToFolder(string folderPath, bool expand) {
            // Tries the visible nodes first, then walks down the tree from the drive. Example:
            // "C:\Windows\System32" splits into "C:", "Windows" and "System32", which gives
            // pathToFind "C:\" and numFolders 3.
            bool retValue = SelectFolder(folderPath, expand);
            if (retValue == false) {
                string [] folders = folderPath.Split('\\');
                string pathToFind = folders[0] + "\\";
                int numFolders = folders.Length;

                TreeNode rootNode = this.Nodes[ 0 ];
                DeviceSession ref_tnd = (DeviceSession)
                        rootNode.Tag;

                TreeNode nodeToSearch = null;

                // Under a desktop root, the drive node is looked up among the children of the My
                // Computer node. FindChildNode expands a node that has no children yet.
                if (IsSpecialFolder(rootNode, SpecialFolder.Desktop) == true) {

                    TreeNode compNode = FindComputerNode(this.Nodes[ 0 ]);
                    nodeToSearch = FindChildNode(compNode, pathToFind);

                    if (nodeToSearch == null) {
                        return false;
                    }
                }
                else if (IsSpecialFolder(rootNode, SpecialFolder.MyComputer) == true) {

                    // When My Computer is itself the root, the drive is searched directly among
                    // its children.
                    TreeNode compNode = rootNode;
                    nodeToSearch = FindChildNode(compNode, pathToFind);

                    if (nodeToSearch == null) {
                        return false;
                    }
                }
                else {
                    // Any other root must be on the target's drive and no deeper than the target.
                    // Example: root "C:\Windows" (2 parts) and target "C:\Windows\System32" (3
                    // parts) go on, while root "D:\Data" or root "C:\A\B\C" with target "C:\A"
                    // return false.
                    string searchPath = ref_tnd.DescribeDevice();
                    if (searchPath == null || searchPath == string.Empty ||
                        searchPath == "") {
                        return false;
                    }
                    string [] firstFolder = searchPath.Split( '\\' );
                    string strSrchPath =  firstFolder[0] + "\\";
                    int numFolderSearch = firstFolder.Length;

                    if (strSrchPath != pathToFind || numFolderSearch > numFolders) {
                        return false;
                    }
                    nodeToSearch = rootNode;
                }

                // Starts at the drive or root node found above and moves down one path part at a
                // time.
                retValue = SelectPathFromNode(nodeToSearch, 
                    folderPath, expand);
            }

            return retValue;
        }

        /// <summary>
        /// Rebuilds the tree from the node represented by the specified item data.
        /// </summary>
        /// <param name="treeNodeData">the tree node containing item data.</param>
        /// <param name="expand">True to expand the tree branch;otherwise False.</param>
        public void RefreshNode(DeviceSession treeNodeData, bool expand) {
            if (m_isBuilding == true) {
                return;
            }
            m_isBuilding = true;

            // The node for the given data is removed and its map entry dropped. The tree is then
            // rebuilt with that node's own id list and folder, so it becomes the new root.
            // BuildTree clears the map, which also drops any entries left by the removed subtree.
            TreeNode found_node = TreeNode.FromHandle( this, treeNodeData.Handle );
            if (found_node != null) {
                m_nodeMap.Remove(treeNodeData.Handle);
                found_node.Remove();
            }

            BuildTree(treeNodeData.IdList,
                     treeNodeData.Folder, expand);
            m_isBuilding = false;
        }

        /// <summary>
        /// Rebuilds the tree from a given id list and its folder.
        /// </summary>
        private void BuildTree(ShellIdList idList, ShellFolder folder, bool expand) {

            // Destroy root node
            RemovePendingRootNode();

            // Clear hash table 
            m_nodeMap.Clear();

            m_rootFolder = folder;

            // The root has no parent node and no parent list. With combineLists true, the list
            // stored for it is the result of joining a null parent with idList.
            TreeNode desktopNode = AddNode(null, null, folder, idList,
                              m_objectTypes, true);
            // Only an expanding build scans and opens the root now. Otherwise the root shows just
            // the expand button that GetNodeInfo gave it, and its first expand fills it through
            // HandleNotifyEnd.
            if (expand == true) {
                ScanNode(desktopNode, idList, m_objectTypes);
                desktopNode.Expand();
            }

            // Set root node
            m_rootNode = desktopNode;
        }

        /// <summary>
        /// Gets the system image list used by this control.
        /// </summary>
        private void GetSmallImageList()
        {
            // Get desktop folder id list
            IntPtr desktopIdList = IntPtr.Zero;
            // Any item will do for this call; the desktop's id list is used only to obtain the
            // list handle.
            GdiNative.GetSpecialFolderLocation( this.Handle,
                                SpecialFolder.Desktop, out desktopIdList);
            ShellIdList id = new ShellIdList(desktopIdList, this.Handle);

            // Get image lists from system file info
            FileInfo2 fileInfo;
            // With SysIconIndex and SmallIcon, the value returned here is kept as the handle of
            // the shell's small system image list. All node icon indices point into this list.
            m_hShellSmallImageList = GdiNative.GetFileInfo(
                ShellIdList.ToPointer( id), 0, out fileInfo, Marshal.SizeOf(
                    typeof(FileInfo2)),
                (LookupOptions.LinkOverlay | LookupOptions.SysIconIndex |
                 LookupOptions.Icon | LookupOptions.AddOverlays |
                 LookupOptions.SmallIcon));

            // The image list background is set unless the color is Color.Empty; the id list is
            // disposed afterwards.
            if (m_BackColor != Color.Empty) {
                GdiNative.SetImageListBackColor(m_hShellSmallImageList,
                    ColorUtility.ToWin32Color( m_BackColor));
            }
            id.Dispose();
        }

        /// <summary>
        /// Adds a node to the tree.
        /// </summary>
        private TreeNode AddNode(TreeNode parentNode, ShellIdList parentList,
                                    ShellFolder childFolder, ShellIdList childList,
                                    FileDisplayOptions flags, bool combineLists) {

            // The native item is filled in by GetNodeInfo and written with SetItem once the
            // managed node exists and has a handle.
            NativeTreeItem node = new NativeTreeItem();

            DeviceSession tnd = new DeviceSession();
            tnd.Folder = childFolder;

            // Update flags
            tnd.Flags = flags;

            // Items from ScanNode are relative to their parent, so joining them with the parent
            // list gives the absolute list the node keeps. OnItemCreated passes a list that is
            // already absolute, with false.
            if (combineLists == true) {
                tnd.IdList = ShellIdList.Concatenate(m_memAllocator, parentList, childList );
            }
            else {
                tnd.IdList = childList;
            }

            // GetNodeInfo tests these bits with the TVIF_ constants and fills only the fields
            // asked for.
            TreeItemMask mask = TreeItemMask.Text | TreeItemMask.Image |
                TreeItemMask.SelectedImage | TreeItemMask.Children |
                TreeItemMask.Param;
            node.Mask = (int) mask;

            string name = string.Empty;
            bool isFolder = false;

            GetNodeInfo(parentNode, ref node, 
                tnd, out name, out isFolder );

            bool isRootNode = (parentNode == null);

            // Applies only to items the shell reports as folders, while ExcludeZipFiles is set.
            // The name is matched for ".ZIP" anywhere, without regard to case. Example:
            // "Backup.zip" and "old.zip.bak" are both left out.
            string ext = name.ToUpper();
            bool isZipFolder = isFolder && m_excludeZipFiles &&
                name != string.Empty && ext.IndexOf(".ZIP") != -1;

            // Skip filtered files and zip folders
            if ((isRootNode == false && isFolder == false &&
                name != string.Empty && IsFiltering(flags)) || isZipFolder) {

                if ((isFolder == false && IsRightFileExtenstion(name) == false) || isZipFolder) {
                    // A dropped item frees its text buffer and id list here, and the caller gets
                    // null.
                    Marshal.FreeHGlobal(node.Text);
                    tnd.IdList.Dispose();
                    return null;
                }
            }

            TreeNode aNode = null;
            if (parentNode == null) {
                // The managed node is created first so that it has a native handle. SetItem then
                // overwrites that item's text, images, state and children.
                aNode = Nodes.Add(name);
            }
            else {
                aNode = parentNode.Nodes.Add(name);
            }

            // Reading Handle makes the native item exist. The handle is stored in the data and,
            // further down, as the item's Param, which the sort callback receives, so CompareNodes
            // can find the node in the map.
            IntPtr note = aNode.Handle;
            tnd.Handle = note;

            aNode.ImageIndex = node.Image;
            aNode.Tag = tnd;

            // Only fixed-drive roots such as "C:\" are watched, once per root, and each watcher
            // covers the whole drive.
            string hardDiskPath;
            if (GetHardDiskPath(tnd, out hardDiskPath) == true &&
                this.IsPathWatched( hardDiskPath) == false) {

                System.IO.FileSystemWatcher fw = new System.IO.FileSystemWatcher();
                SetWatchSettings(fw, hardDiskPath);

                m_watchedFolders.Add( hardDiskPath);
                m_watchers.Add(fw);
            }
            // Set handle
            node.Item = note;
            node.Param = note;

            // Output node to the control
            SetItem(ref node);

            // Destroy buffer allocated by Marshal.StringToHGlobalAuto
            if (node.Text != IntPtr.Zero) {
                // The text buffer from StringToHGlobalAuto is not needed once the item has been
                // sent.
                Marshal.FreeHGlobal(node.Text);
            }

            // Hashtable.Add throws if the handle is already mapped.
            m_nodeMap.Add(note, aNode);

            return aNode;
        }

        /// <summary>
        /// True only when files are shown and the filter differs from "*.*".
        /// </summary>
        private bool IsFiltering(FileDisplayOptions flags) {
            return ( flags & FileDisplayOptions.Files ) != 0 
                && m_fileExtensions != DEFAULT_FILE_EXTENSIONS;
        }

        /// <summary>
        /// Example with filter "jpg,png": "photo.JPG" takes the text after its last dot, "JPG",
        /// which equals the upper-cased "JPG" entry, so the result is true. "archive.tar.gz" is
        /// checked as "GZ". Any exception gives false.
        /// </summary>
        private bool IsRightFileExtenstion(string nodeText) {
            try {

                string [] extension = m_fileExtensions.Split(',');
                int aPos = nodeText.LastIndexOf('.');
                // A name with no dot passes unless HideExtensionless is set.
                if (aPos == -1) {
                    if (this.m_hideExtensionless == true) {
                        return false;
                    }
                    return true;
                }
                string strText = nodeText.Substring( aPos + 1);
                strText = strText.ToUpper();
                for ( int x = 0; x < extension.Length; x++) {

                    string strCmp = extension[ x];
                    strCmp = strCmp.ToUpper();

                    if (strText == strCmp) {
                        return true;
                    }
                }
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Reads and sets information on a node based on the characteristics 
        /// of the folder.
        /// </summary>
        private void GetNodeInfo(TreeNode parentNode,
                                 ref NativeTreeItem item, DeviceSession
                                 tnd, out string path, out bool isFolder) {

            path = string.Empty;
            isFolder = false;

            // Folder methods expect the last item, relative to the parent. An empty list, as the
            // desktop root has, falls back to the whole list's handle.
            IntPtr pIDLRel = tnd.IdList.GetLastItemPointer();

            if (pIDLRel == IntPtr.Zero) {
                pIDLRel = ((IHandleSource) tnd.IdList).GetHandle();
            }

            if ((item.Mask & TVIF_TEXT) != 0 ) {
                // With FileSystemPaths the text is the full path; NameOnly cuts it after the last
                // backslash. Example: "C:\Windows\Temp" becomes "Temp", while "C:\" becomes empty
                // and so falls through to the display name below.
                if ((tnd.Flags & FileDisplayOptions.FileSystemPaths) != 0) {
                    path = tnd.IdList.GetFileSystemPath();
                    if ((path != string.Empty) &&
                        ((tnd.Flags & FileDisplayOptions.NameOnly) != 0)) {
                        int l = path.LastIndexOf('\\');
                        path = path.Substring( l + 1 );
                    }
                }

                // Fallback to ask the parent folder for the display text
                if (path == string.Empty) {
                    // When the file system path gave no text, the parent folder names the item:
                    // with NameOnly as a parsing name, otherwise as the normal name, always
                    // relative to the folder.
                    FormatFlags formatFlags = FormatFlags.Normal;
                    if ((tnd.Flags & FileDisplayOptions.NameOnly) != 0) {
                        formatFlags = FormatFlags.ForParsing;
                    }
                    formatFlags |= FormatFlags.InFolder;

                    path = tnd.Folder.GetDisplayName(pIDLRel, formatFlags);
                    if (path == null) {
                        path = string.Empty;
                    }

                    // The shell may give a name without its extension. The extension is then taken
                    // from the first dot of the real file name, so that AddNode's extension check
                    // sees it. Example: display "report" and path "C:\docs\report.txt" give
                    // "report.txt".
                    if (this.m_hideExtensionless == true &&
                        path.IndexOf('.') == -1 &&
                        (tnd.Flags & FileDisplayOptions.Files) != 0) {
                        string wholeName = tnd.IdList.GetFileSystemPath();
                        if (wholeName != string.Empty) {
                            int extIndex = wholeName.IndexOf('.', wholeName.LastIndexOf('\\') + 1);
                            if (extIndex != -1) {
                                path = path + wholeName.Substring(extIndex);
                            }
                        }
                    }
                }

                // A root that still has no name shows its full file system path.
                if (path == string.Empty || path == null) {
                    if (parentNode == null) {
                        path = tnd.IdList.GetFileSystemPath();
                    }
                }

                if (path != string.Empty) {
                    // The buffer is freed by AddNode, either after SetItem or when the item is
                    // dropped. An empty name leaves Text zero.
                    item.Text = Marshal.StringToHGlobalAuto( path ); // free on return!!!
                }
            }

            if ( ( item.Mask & ( TVIF_IMAGE | TVIF_SELECTEDIMAGE ) ) != 0 ) {
                ShellAttributes uFlags =
                    ShellAttributes.Link |
                    ShellAttributes.Share |
                    ShellAttributes.Ghosted |
                    ShellAttributes.Folder;

                tnd.Folder.GetAttributesOf(1, ref pIDLRel, out uFlags);

                // Items the shell reports as ghosted get the cut state, which shows their icon
                // dimmed.
                if ( ( uFlags & ShellAttributes.Ghosted) != 0) {
                    item.Mask = item.Mask | TVIF_STATE;
                    item.StateMask = item.StateMask | TVIS_CUT;
                    item.State = item.State | TVIS_CUT;
                }

                // A shared item gets overlay image 1 and is marked IsLocked; otherwise a link gets
                // overlay image 2 and is marked IsClosing. An item with both attributes gets only
                // the shared overlay.
                if ( (uFlags & ShellAttributes.Share ) != 0) {
                    item.Mask = item.Mask | TVIF_STATE;
                    item.State = item.State & ~TVIS_OVERLAYMASK;
                    item.State = item.State | GdiNative.IndexToOverlayMask(1);
                    item.StateMask = item.StateMask | TVIS_OVERLAYMASK;
                    tnd.IsLocked = true;
                }
                else if ( (uFlags & ShellAttributes.Link ) != 0) {
                    item.Mask = item.Mask | TVIF_STATE;
                    item.State = item.State & ~TVIS_OVERLAYMASK;
                    item.State = item.State | GdiNative.IndexToOverlayMask(2);
                    item.StateMask = item.StateMask | TVIS_OVERLAYMASK;
                    tnd.IsClosing = true;
                }

                if ( (item.Mask & TVIF_IMAGE) != 0 ) {
                    // The index points into the system image list attached in OnHandleCreated. The
                    // selected icon is the same unless the item is a folder, in which case it is
                    // the folder's open icon.
                    item.Image = tnd.IdList.GetIconIndex(LookupOptions.SmallIcon);
                    item.SelectedImage = item.Image;
                }

                if ( (item.Mask & TVIF_SELECTEDIMAGE) != 0 &&
                     (uFlags & ShellAttributes.Folder) != 0 ) {
                    item.SelectedImage = tnd.IdList.GetIconIndex(
                        LookupOptions.SmallIcon | LookupOptions.OpenIcon);
                }
            }

            // Decides whether the expand button is shown without enumerating the folder, except
            // where a filter is set.
            if ( (item.Mask & TVIF_CHILDREN) != 0 ) {
                item.Children = 0;

				ShellAttributes sfgaof =
					ShellAttributes.Folder |
					ShellAttributes.FileSystem;

                tnd.Folder.GetAttributesOf(1, ref pIDLRel, out sfgaof);

                isFolder = (sfgaof & ShellAttributes.Folder) != 0 ;

				bool fileSystem = (sfgaof & ShellAttributes.FileSystem) != 0;

				if (isFolder == true) {
					// For a filtered file-system folder the disk is checked, so a folder with
					// nothing that passes the filter shows no button. The root always gets one.
					if (fileSystem == true && IsFiltering(tnd.Flags ) == true) {
						path = tnd.IdList.GetFileSystemPath();
                        item.Children = HasContent(path) ? 1 : 0;
                        if (item.Children == 0 && parentNode == null) {
                            item.Children = 1;
                        }
                        return;
                    }
                }

                // With files shown, every folder gets a button; removable media get one without
                // the media being read. Other folders rely on the shell's has-subfolder attribute.
                if (isFolder == true) {
                    if ((tnd.Flags & FileDisplayOptions.Files ) != 0) {
                        item.Children = 1;
                    }
                    else if ((sfgaof & ShellAttributes.Removable) != 0) {
                        item.Children = 1;
                    }
					else {
						sfgaof = ShellAttributes.HasSubFolder;
                        tnd.Folder.GetAttributesOf(1, ref pIDLRel, out sfgaof );
						item.Children = (sfgaof &
                            ShellAttributes.HasSubFolder) == 0 ? 0 : 1;
					}
                }

				// A root still without children is checked on disk: any subfolder, or any file
				// when files are shown, gives it a button. Errors such as denied access leave it
				// without one.
				if (item.Children == 0 && parentNode == null)  {

                    ShellAttributes fsFlags = ShellAttributes.FileSystem;
                    tnd.Folder.GetAttributesOf(1, ref pIDLRel, out fsFlags);

                    if ((fsFlags & ShellAttributes.FileSystem) != 0) {
                        path = tnd.IdList.GetFileSystemPath();

                        try {
                            System.IO.DirectoryInfo aDir = new
                                System.IO.DirectoryInfo(path);
                            System.IO.DirectoryInfo[] allSubDirs = aDir.GetDirectories();
                            System.IO.FileInfo[] allFiles =
                                aDir.GetFiles();
                            if (allSubDirs.Length != 0) {
                                item.Children = 1;
                            }
                            else if (allFiles.Length != 0 &&
                                (tnd.Flags & FileDisplayOptions.Files) != 0) {
                                item.Children = 1;
                            }
                        }
                        catch (Exception) {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the desired folder has content
        /// that passes the file filter.
        /// </summary>
        private bool HasContent(string path) {
            // Any subfolder counts as content. Otherwise files count if one has no dot while
            // extensionless files are shown, or if one matches a filter entry. Errors give false.
            try {
                System.IO.DirectoryInfo aDir = new
                    System.IO.DirectoryInfo(path);
                System.IO.DirectoryInfo[] allSubFolders = aDir.
                    GetDirectories();
                if (allSubFolders.Length != 0) {
                    return true;
                }
                System.IO.FileInfo[] allFiles =
                    aDir.GetFiles();
                if (allFiles.Length != 0) {
                    int len = -1;
                    for (int x = 0; x < allFiles.Length; x++) {
                        string fileName = allFiles[x].FullName;
                        len = fileName.LastIndexOf(".");
                        if (len == -1 && this.m_hideExtensionless == false) {
                            return true;
                        }
                    }

                    // Each entry becomes a search pattern. Example: "txt,log" gives "*.TXT" and
                    // then "*.LOG", and the first pattern that finds a file returns true.
                    string [] extension = m_fileExtensions.Split(',');

                    foreach( string fileExtension in extension ) {
                        string fileExt = fileExtension;
                        fileExt = fileExt.ToUpper();
                        fileExt = "*." + fileExt;
                        System.IO.FileInfo [] foundFiles = aDir.GetFiles(fileExt);
                        if (foundFiles.Length > 0) {
                            return true;
                        }
                    }
                }
            }
            catch (Exception) {
            }
            return false;
        }

        /// <summary>
        /// Sets the attributes of a node.
        /// </summary>
        private void SetItem( ref NativeTreeItem item) {
            // The Unicode or ANSI message is chosen to match the text buffer, which
            // StringToHGlobalAuto allocates in the platform's character set.
            if (OsCapabilities.IsUnicode()) {
                GdiNative.SendMessage(Handle,
                                      TreeViewMessage.SetItemW, 0, ref item);
                return;
            }
            GdiNative.SendMessage(Handle,
                                  TreeViewMessage.SetItemA, 0, ref item);
        }

        /// <summary>
        /// Populates the node with child nodes representing folders and files.
        /// </summary>
        private void ScanNode(TreeNode parentNode,
                                     ShellIdList idListParent, FileDisplayOptions flags) {

            ShellFolder childFolder = null;

            // An empty parent list stands for the desktop, so the root folder is used in place of
            // a bound folder. Any other list is bound from the desktop as an absolute list.
            if (idListParent.IsEmpty()) {
                childFolder = new ShellFolder(m_rootFolder);
            }
            else {
                childFolder = ShellFolder.BindChild(m_desktopFolder, idListParent);
            }

            // Folders are always listed. Non-folders are added when Files is set, and hidden items
            // when Hidden is set.
            EnumerationFlags shContFlag =
                EnumerationFlags.Folders |
                 ((flags & FileDisplayOptions.Files) != 0
                    ? EnumerationFlags.NonFolders : 0) |
                 ((flags & FileDisplayOptions.Hidden) != 0
                     ? EnumerationFlags.IncludeHidden : 0);

            IdListEnumerator enumeration = null;

            try {
                enumeration = IdListEnumerator.Enumerate(
                    this.Handle, childFolder, shContFlag);
            }
            catch (Exception ) {
                // If the folder cannot be enumerated, for example a drive that is not ready, the
                // node is left without children.
                return;
            }

            IntPtr childPIDLPointer = IntPtr.Zero;
            int fetched = 0;

            while (enumeration.Next(1, ref childPIDLPointer, out fetched) == 0) {
                ShellIdList childList = new ShellIdList(childPIDLPointer);

                // The child list is relative to the parent; AddNode joins the two and keeps the
                // result. Items filtered out return null and are skipped.
                AddNode(parentNode, idListParent, childFolder, childList,
                        flags, true);
                childList.Dispose();
            }

            // Children are sorted in shell order once, after all of them have been added.
            SortChildren(parentNode);
        }

        private void ClearChildNodes(TreeNode parentNode) {

            // Depth first: each pass takes the first child, releases its id list and subtree,
            // drops its map entry and removes it. The count is then read again until no children
            // are left.
            int childrenNum = parentNode.Nodes.Count;

            while (childrenNum != 0) {
                TreeNode aChildNode = parentNode.Nodes[ 0 ];
                DeviceSession aChildNodeData = (DeviceSession)
                        aChildNode.Tag;
                aChildNodeData.IdList.Dispose();
                this.ClearChildNodes(aChildNode);
                m_nodeMap.Remove(aChildNode.Handle);
                parentNode.Nodes.RemoveAt( 0);
                childrenNum = parentNode.Nodes.Count;
            }

            // The parent keeps its expand button, so the next expand fills it again.
            this.SetChildren(parentNode.Handle);
        }

        /// <summary>
        /// Removes a node from the tree view.
        /// </summary>
        private void RemoveNode(TreeNode treeNode) {
            bool containsChildren = false;
            // The handle is read before the node leaves the tree.
            IntPtr nodeHandle = treeNode.Handle;
            if (treeNode.Nodes.Count != 0) {
                containsChildren = true;
                ClearChildNodes(treeNode);
            }
            Nodes.Remove(treeNode);

            DeviceSession tnd = (DeviceSession)
                treeNode.Tag;
            // The node's own list is released and its map entry removed after the children are
            // gone.
            tnd.IdList.Dispose();
            m_nodeMap.Remove(nodeHandle);

            if (containsChildren == true) {
                this.SetChildren(nodeHandle);
            }
        }

        /// <summary>
        /// Marks the specified node as having children.
        /// </summary>
        private void SetChildren(IntPtr hItem) {
            // The mask names only the handle and children fields, so the rest of the item is left
            // untouched.
            NativeTreeItem item = new NativeTreeItem();
            item.Item = hItem;
            item.Mask = item.Mask | TVIF_HANDLE | TVIF_CHILDREN;
            item.Children = 1;
            SetItem(ref item);
        }

        /// <summary>
        /// Sorts the child nodes of the specified node with the shell order.
        /// </summary>
        private void SortChildren(TreeNode parentNode) {
            ShellCallbackData param = new ShellCallbackData();
            param.Parent = parentNode.Handle;
            // The delegate is held by a GCHandle while native code calls it. SendMessage returns
            // only when sorting is done, so the handle can be freed right after.
            param.Compare = new GdiNative.CompareCallback(this.CompareNodes);
            GCHandle a_handle = GCHandle.Alloc( param.Compare);
            GdiNative.SendMessage(base.Handle,
                    TreeViewMessage.SortChildrenCallback, 0, ref param);
            a_handle.Free();
        }

        /// <summary>
        /// Compares two nodes by their shell items.
        /// </summary>
        private int CompareNodes (IntPtr param1,
                    IntPtr param2, IntPtr sortParam) {

            // The callback receives item Params, which AddNode set to item handles, so the map
            // gives back both nodes. The first node's folder compares the two id lists, and
            // sortParam is not used.
            TreeNode node1 = (TreeNode) m_nodeMap[ param1 ];
            TreeNode node2 = (TreeNode) m_nodeMap[ param2 ];
            DeviceSession tnd1 = (DeviceSession)
                    node1.Tag;
            DeviceSession tnd2 = (DeviceSession)
                    node2.Tag;
            ShellFolder sf1 =  tnd1.Folder;
            return sf1.CompareIds(0 , tnd1.IdList,
                                    tnd2.IdList);
        }

        /// <summary>
        /// Gets a value indicating whether the id list lies on a
        /// removable or CD-ROM drive.
        /// </summary>
        private bool IsRemovableMedia(ShellIdList idList) {
            StringBuilder pathBuilder = new StringBuilder(1024);
            // A result of zero means the id list has no file system path, and the answer is false.
            int result = GdiNative.GetPathFromIdList(ShellIdList.ToPointer(idList), pathBuilder);
            if (result != 0) {
                string drive = pathBuilder.ToString();
                // Keeps the drive letter and colon. Example: "E:\Photos" gives "E:", and Math.Min
                // handles paths shorter than two characters.
                drive = drive.Substring(0, Math.Min(2, drive.Length));
                DriveType driveType = (DriveType) GdiNative.GetDriveType(drive);
                if (driveType == DriveType.Removable || driveType == DriveType.CDRom) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether a valid harddisk path
        /// is retrieved.
        /// </summary>
        private bool GetHardDiskPath(DeviceSession tnd,
             out string hardDiskPath) {
            hardDiskPath = string.Empty;
            string path = tnd.IdList.GetFileSystemPath();

            if (path.Length != 0 ) {
                string testString = path.ToString();
                // Only three-character paths on a fixed drive qualify. Example: "C:\" qualifies,
                // while "C:\Windows" or a removable "E:\" does not.
                if (testString.Length == 3) {
                    DriveType err = (DriveType) GdiNative.GetDriveType(testString);
                    if (err == DriveType.Fixed) {
                        hardDiskPath = testString;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the shell context menu of the node under the mouse.
        /// </summary>
        private void ShowNodeContextMenu(MouseEventArgs e) {
            HitTestFlags hitFlags;
            IntPtr hItem = this.HitTestNode(new Point(e.X, e.Y), out hitFlags);
            // Nothing happens for clicks that are off an item or on the root node.
            if ((hitFlags & HitTestFlags.OnItem) == 0) {
                return;
            }
            TreeNode node = (TreeNode) m_nodeMap[ hItem ];
            if (object.ReferenceEquals(node, m_rootNode)) {
                return;
            }
            // The node is selected first because RaiseContextMenuShowing reports the selected
            // node.
            this.SelectedNode = node;
            DeviceSession tnd = (DeviceSession) node.Tag;
            // The menu is filled from the node's folder and id list, and the owner-draw messages
            // it raises are then handled in WndProc.
            m_contextMenu.PopulateFromFolder(tnd.Folder, tnd.IdList);
            m_contextMenu.Show(this, new Point(e.X, e.Y));
        }

        private void InvokeMenuCommand(int commandID) {
            m_contextMenu.InvokeCommand(commandID);
        }

        private void OnNodeDataRequested(DeviceSession tnd) {
            // Not raised while a build is running.
            if (NodeDataRequested != null && !m_isBuilding) {
                NodeDataRequested(this, tnd);
            }
        }

        /// <summary>
        /// Releases the nodes below the root node.
        /// </summary>
        private void ReleaseRootNode() {
            // Releases the data of the root and of every node below it; the root node itself stays
            // in the tree.
            if (m_rootNode != null) {
                this.ClearChildNodes(m_rootNode);
                DeviceSession tnd = (DeviceSession) m_rootNode.Tag;
                tnd.IdList.Dispose();
            }
        }

        private void SetWatchSettings(System.IO.FileSystemWatcher fw, string path) {
            // An empty Filter watches every file. SynchronizingObject makes the watcher raise its
            // events on the control's thread.
            fw.NotifyFilter = System.IO.NotifyFilters.FileName |
                System.IO.NotifyFilters.DirectoryName |
                System.IO.NotifyFilters.LastWrite |
                System.IO.NotifyFilters.LastAccess;
            fw.Filter = "";
            fw.Path = path;
            fw.IncludeSubdirectories = true;
            fw.SynchronizingObject = this;
            // Created and Deleted events go to the same handler as Changed, which picks the action
            // from the change type.
            fw.Changed += new System.IO.FileSystemEventHandler(this.OnWatcherChanged);
            fw.Created += new System.IO.FileSystemEventHandler(this.OnWatcherChanged);
            fw.Deleted += new System.IO.FileSystemEventHandler(this.OnWatcherChanged);
            fw.Renamed += new System.IO.RenamedEventHandler(this.OnWatcherRenamed);
            fw.EnableRaisingEvents = true;
        }

        private void OnWatcherChanged(object sender, System.IO.FileSystemEventArgs e) {
            // Plain content changes match neither type and are ignored.
            if (e.ChangeType == System.IO.WatcherChangeTypes.Deleted) {
                this.OnItemDeleted(e);
                return;
            }
            if (e.ChangeType == System.IO.WatcherChangeTypes.Created) {
                this.OnItemCreated(e);
            }
        }

        private void OnWatcherRenamed(object sender, System.IO.RenamedEventArgs e) {
            // Only the first node whose path equals the old path, compared without regard to case,
            // gets new text; nothing else about the node changes.
            ICollection values = m_nodeMap.Values;
            TreeNode[] allNodes = new TreeNode[values.Count];
            values.CopyTo(allNodes, 0);
            string oldPath = e.OldFullPath.ToUpper();
            for (int x = 0; x < allNodes.Length; x++) {
                TreeNode aNode = allNodes[x];
                DeviceSession tnd = (DeviceSession) aNode.Tag;
                string nodePath = tnd.DescribeDevice().ToUpper();
                if (oldPath == nodePath) {
                    aNode.Text = GetNodeText(e.FullPath);
                    return;
                }
            }
        }

        private string GetNodeText(string path) {
            // Uses the control-wide NameOnly flag. Example: "C:\Data\New" becomes "New".
            if ((m_objectTypes & FileDisplayOptions.NameOnly) != 0) {
                int l = path.LastIndexOf('\\');
                path = path.Substring(l + 1);
            }
            return path;
        }

        private void OnItemDeleted(System.IO.FileSystemEventArgs e) {
            // The map values are copied first because RemoveNode takes entries out of the map, and
            // a Hashtable cannot be changed while it is being enumerated.
            ICollection values = m_nodeMap.Values;
            TreeNode[] allNodes = new TreeNode[values.Count];
            values.CopyTo(allNodes, 0);
            string deletedPath = e.FullPath.ToUpper();
            for (int x = 0; x < allNodes.Length; x++) {
                TreeNode aNode = allNodes[x];
                DeviceSession tnd = (DeviceSession) aNode.Tag;
                string nodePath = tnd.DescribeDevice().ToUpper();
                if (deletedPath == nodePath) {
                    // Removes the first matching node together with its whole subtree.
                    this.RemoveNode(aNode);
                    return;
                }
            }
        }

        private void OnItemCreated(System.IO.FileSystemEventArgs e) {
            // Only a parent that already has a node gets the new child, and the first match ends
            // the search.
            ICollection values = m_nodeMap.Values;
            TreeNode[] allNodes = new TreeNode[values.Count];
            values.CopyTo(allNodes, 0);
            string createdPath = e.FullPath.ToUpper();
            int lastSlash = createdPath.LastIndexOf('\\');
            // The parent path keeps its trailing backslash, for example "C:\" for "C:\NEW.TXT"; a
            // folder's node path has none, so it is compared in both forms.
            string parentPath = createdPath.Substring(0, lastSlash + 1);
            for (int x = 0; x < allNodes.Length; x++) {
                TreeNode aNode = allNodes[x];
                DeviceSession tnd = (DeviceSession) aNode.Tag;
                string nodePath = tnd.DescribeDevice().ToUpper();
                if (parentPath == nodePath || parentPath == nodePath + "\\") {
                    // The parent's folder is bound from its absolute list and becomes the new
                    // node's folder.
                    ShellFolder childFolder = ShellFolder.BindChild(m_desktopFolder, tnd.IdList);
                    IntPtr childPointer = IntPtr.Zero;
                    bool parsed = m_desktopFolder.TryParseDisplayName(createdPath, ref childPointer);
                    if (!parsed) {
                        // A path that cannot be parsed, for example an item deleted again already,
                        // adds nothing.
                        break;
                    }
                    ShellIdList childList = new ShellIdList(childPointer);
                    // The watcher raises events on the control's thread, and the node is added
                    // there through Invoke. The parsed list is already absolute, hence
                    // combineLists is false.
                    base.Invoke(m_addNodeCallback, new object[] {
                        aNode, tnd.IdList, childFolder, childList, m_objectTypes, false });
                    return;
                }
            }
        }

        /// <summary>
        /// Adds a node on the thread of the control.
        /// </summary>
        private void InvokeAddNode(TreeNode parentNode,
                                    ShellIdList parentList, ShellFolder childFolder,
                                    ShellIdList childList, FileDisplayOptions flags, bool combineLists) {
            // The node AddNode returns, or null for an item it filtered out, is discarded.
            this.AddNode (parentNode, parentList, childFolder, childList,
                            flags, combineLists);
        }

        private bool IsPathWatched(string path) {
            // The comparison is exact and case-sensitive.
            for (int x = 0; x < m_watchedFolders.Count; x++) {
                string watchedPath = (string) m_watchedFolders[x];
                if (path == watchedPath) {
                    return true;
                }
            }
            return false;
        }

        private TreeNode FindComputerNode(TreeNode desktopNode) {
            // Only the direct children of the desktop node are checked.
            int count = desktopNode.Nodes.Count;
            TreeNode aNode = null;
            for (int x = 0; x < count; x++) {
                aNode = desktopNode.Nodes[x];
                if (this.IsSpecialFolder(aNode, SpecialFolder.MyComputer)) {
                    return aNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares parsing names: the special folder's name as given by the desktop against the
        /// node's name in the same format. A folder the system cannot locate gives false.
        /// </summary>
        private bool IsSpecialFolder(TreeNode node, SpecialFolder specialFolderID) {
            IntPtr idList = IntPtr.Zero;
            GdiNative.GetSpecialFolderLocation(base.Handle, specialFolderID, out idList);
            if (idList == IntPtr.Zero) {
                return false;
            }
            string folderName = m_desktopFolder.GetDisplayName(idList, FormatFlags.ForParsing);
            // The special folder's list came from the shell, so the shell allocator frees it.
            m_memAllocator.Free(idList);
            DeviceSession tnd = (DeviceSession) node.Tag;
            string nodeName = tnd.FormatDescription(FormatFlags.ForParsing);
            if (folderName == nodeName) {
                return true;
            }
            return false;
        }

        private TreeNode FindChildNode(TreeNode parentNode, string folderPath) {
            int count = parentNode.Nodes.Count;
            // A node with no children is expanded first, and its expand notification fills it
            // through HandleNotifyEnd before the count is read again.
            if (count == 0) {
                parentNode.Expand();
                count = parentNode.Nodes.Count;
            }
            for (int x = 0; x < count; x++) {
                TreeNode aNode = parentNode.Nodes[x];
                DeviceSession tnd = (DeviceSession) aNode.Tag;
                string nodePath = tnd.DescribeDevice();
                // The match is exact and case-sensitive.
                if (nodePath == folderPath) {
                    return aNode;
                }
            }
            return null;
        }

        private bool SelectPathFromNode(TreeNode rootNode, string folderPath, bool expand) {
            DeviceSession rootData = (DeviceSession) rootNode.Tag;
            string currentPath = rootData.DescribeDevice();
            string[] folders = folderPath.Split('\\');
            // Starts with the drive part, for example "C:\" for "C:\Windows\System32", and adds
            // one part on each step.
            string searchPath = folders[0] + "\\";
            int numFolders = folders.Length;
            bool endsWithSlash = false;
            // A trailing backslash leaves an empty last part, and a match one part early then
            // counts as found. Example: "C:\Windows\" splits into "C:", "Windows" and "".
            if (numFolders > 1 && folders[numFolders - 1] == "") {
                endsWithSlash = true;
            }
            int index = 1;
            TreeNode currentNode = rootNode;
            TreeNode foundNode = null;
            while (currentNode != null && index <= numFolders) {
                if (currentPath == searchPath) {
                    // Trace for "C:\Windows\System32" from root "C:\": index 1 matches "C:\" but
                    // is not last, so the search goes to "C:\Windows" with index 2. That also
                    // matches but is not last, so it goes to "C:\Windows\System32" with index 3,
                    // which is found.
                    if (index == numFolders || (index == numFolders - 1 && endsWithSlash)) {
                        foundNode = currentNode;
                        break;
                    }
                }
                if (index < numFolders) {
                    // No backslash is added after the drive part, since "C:\" already ends with
                    // one.
                    if (index >= 2) {
                        searchPath += "\\";
                    }
                    searchPath += folders[index];
                    index++;
                    currentNode = FindChildNode(currentNode, searchPath);
                    if (currentNode != null) {
                        DeviceSession tnd = (DeviceSession) currentNode.Tag;
                        currentPath = tnd.DescribeDevice();
                    }
                }
            }
            if (foundNode != null) {
                this.SelectedNode = foundNode;
                currentNode.EnsureVisible();
                if (expand) {
                    foundNode.Expand();
                }
                return true;
            }
            return false;
        }

        internal void RaiseContextMenuShowing(ContextMenu contextMenu) {
            if (ContextMenuShowing != null) {
                // Reports the node ShowNodeContextMenu selected just before the menu was shown.
                ContextMenuShowing(this, this.SelectedNode, contextMenu);
            }
        }

        internal void EnsureHandleCreated() {
            // Forces the native window to exist, which runs OnHandleCreated and so attaches the
            // image list and may build the tree.
            this.CreateHandle();
        }

        #endregion

        /// <summary>
        /// Has AddNode's exact signature. Control.Invoke matches its object array to these
        /// parameters by position.
        /// </summary>
        private delegate void AddNodeDelegate(TreeNode parentNode, ShellIdList parentList,
            ShellFolder childFolder, ShellIdList childList, FileDisplayOptions flags, bool combineLists);
    }
}

/*
 * Hosts a ShellTreeView in a drop-down box and mirrors the tree's selected node in the box's text
 * and image. Each AfterSelect runs InitializeText, which builds the text according to DisplayMode
 * and passes the node's image index to the box. DrawItem later reads that index to draw the node's
 * image from the tree's image list, with overlays taken from the node's DeviceSession tag. The
 * first time the box becomes visible, selecting the first root node starts this chain.
 */
namespace App.Controls
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Drop-down control that hosts a tree view.
    /// </summary>
    [ToolboxItem(true)]
    public class TreeViewPanel : DropDownBox
    {
		#region  Constructors [1]
		
        public TreeViewPanel()
        {
            treeView = new ShellTreeView();
            // The tree's handle is created before the tree is attached to the drop-down host.
            treeView.EnsureHandleCreated();
            dropDownHost.AttachControl(treeView);
            treeView.BorderStyle = BorderStyle.None;
            // Every selection change in the tree rewrites the box's text, image index and height.
            treeView.AfterSelect += new TreeViewEventHandler(this.OnAfterSelect);
        }

        #endregion	// Constructors

		#region  Events [1]
		
        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode TreeN = e.Node;
            this.InitializeText(TreeN);
        }

        #endregion // Events

		#region  Overriden Features [4]

        protected override void OnVisibleChanged(EventArgs e) 
        {
            base.OnVisibleChanged (e);
            // Runs only once: the flag is cleared even when the tree is empty, in which case
            // nothing is selected and the text stays unchanged.
            if (base.Visible && this.WillCallInitializeText)
            {
                this.WillCallInitializeText = false;
                if (treeView.Nodes.Count > 0)
                    treeView.SelectedNode = treeView.Nodes[0];
            }
        }
        
        protected override void ResetDropDownDock() 
        {
            base.ResetDropDownDock();
            // Restores the borderless tree after the base class resets the drop-down docking.
            treeView.BorderStyle = BorderStyle.None;
        }

        protected override void DrawItem(Graphics g, Rectangle bounds, ref int xPos)
        {
            // Nothing is drawn and xPos is left unchanged when no image index is set or the tree
            // has no image list.
            if (this.SelectedIndex != -1 && treeView.ImageListHandle != IntPtr.Zero)
            {
                IntPtr imageList = treeView.ImageListHandle;
                ImageDrawMode states = ImageDrawMode.Normal;
                TreeNode TreeN = treeView.SelectedNode;
                if (TreeN == null) 
                    return;
                DeviceSession leafNode = null;
                if (TreeN != null)
                    leafNode = (DeviceSession)TreeN.Tag;
                bool allSelected = false;
                bool hasMark = false;

                if (leafNode != null)
                {
                    allSelected = leafNode.IsLocked;
                    hasMark = leafNode.IsClosing;
                }
                
                // A locked session gets overlay 1 and a closing session gets overlay 2; both masks
                // are ORed into the draw state.
                if (allSelected)
                    states |= (ImageDrawMode)GdiNative.IndexToOverlayMask(1);
                if (hasMark)
                    states |= (ImageDrawMode)GdiNative.IndexToOverlayMask(2);

                // Disabled drawing replaces the whole state, which drops any overlays.
                if (!base.Enabled)
                    states = ImageDrawMode.Disabled;

                // The HDC must be released before the Graphics object is used again.
                IntPtr hdc = g.GetHdc();
                // Centres the 16-pixel image vertically: a 20-pixel row gives a top offset of 2.
                GdiNative.ImageListDrawEx(imageList, this.SelectedIndex, hdc, xPos, bounds.Top + ((bounds.Height - TreeViewPanel.standardSize) / 2), 0, 0, 0xFFFFFFFF, 0xFFFFFFFF, states);
                g.ReleaseHdc(hdc);
                
                // Tells the caller where to start drawing text, as a fixed value rather than one
                // relative to bounds.
                xPos = 0x15;
            }
        }

        // Event Handler Helpers
        protected virtual void OnPropertyChanged(PropertyArgs property)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, property);
            // Invalidation repaints the box after any listener has seen the change.
            this.Invalidate();
        }

        #endregion // Overriden Features 


		#region Public Features 

		#region Basic [3]

        // Properties
        public override ImageStrip ItemRenderer
        {
            get
            {
                // Wraps the tree's image list in a new ImageStrip on each read; returns null when
                // the tree has no image list.
                ImageList imageList = treeView.ImageList;
                ImageStrip libImageList = null;
                
                if (imageList != null)
                    libImageList = new ImageStrip(imageList);

                return libImageList;
            }
        }

        /// <summary>
        /// Gets the treeview contained in this control.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Misc")]
        public ShellTreeView Tree { get { return treeView; } }
        

		/// <summary>
		/// Gets or sets the label way of tree's item.
		/// </summary>
        [DefaultValue(DisplayMode.Name), Category("Appearance"), Description("Get the label way of tree's item.(Name,Parent>>ChildrenCountCombineNames)")]
        public DisplayMode DisplayMode { get { return this.LibLabelWayMember; } set { if (this.LibLabelWayMember != value) { this.LibLabelWayMember = value; this.OnPropertyChanged(PropertyArgs.DisplayMode); } } }

		#endregion  //Basic

		#endregion  //Public Features

		#region Private Features

        private void InitializeText(TreeNode node)
        {
            // An empty tree or a null node leaves the text, image index and height as they are.
            if ((treeView.Nodes.Count == 0) || (node == null)) 
                return;

            string strNodeName = string.Empty;
            if (this.LibLabelWayMember == DisplayMode.Name)
            {
                strNodeName = node.Text;
            }
            else if (this.LibLabelWayMember == DisplayMode.ChildrenItems)
            {
                // Appends the direct children's names: node "A" with children "B" and "C" gives
                // "A, B, C", and a childless node gives just "A".
                int numItems = node.Nodes.Count;
                strNodeName = node.Text;
                if (numItems > 0)
                    strNodeName += ", ";
                for (int i = 0; i < numItems; i++)
                {
                    strNodeName += node.Nodes[i].Text;
                    if (i!=(numItems-1))
                        strNodeName += ", ";
                }
            }
            else if (this.LibLabelWayMember == DisplayMode.ParentChildrenCountMixed)
            {
                // In this mode the node's Tag must be a non-null DeviceSession; an empty
                // description falls back to the node's full path.
                DeviceSession nodeTag = (DeviceSession)node.Tag;
                strNodeName = nodeTag.DescribeDevice();
                if (strNodeName == string.Empty)
                    strNodeName = node.FullPath;
            }

            // Any DisplayMode value not handled above leaves the text empty, but the image index
            // and height are still updated.
            this.SetSelectedIndex(node.ImageIndex);
            this.UpdateHeight();
            this.Text = strNodeName;
        }

		#endregion // Private Features

		#region Data Members [4]
		
        /// <summary>
        /// Pixel size of the tree images, used to centre them vertically in DrawItem.
        /// </summary>
        private const int standardSize = 16;
        private ShellTreeView treeView;
        
        private DisplayMode LibLabelWayMember = DisplayMode.Name;
        /// <summary>
        /// One-time flag for selecting the first root node on first visibility.
        /// </summary>
        private bool WillCallInitializeText = true;
        #endregion // Data Members

        #region Event Declarations
        /// <summary>
        /// Raised by OnPropertyChanged, currently only when DisplayMode changes.
        /// </summary>
        public event PropertyChangedHandler14 PropertyChanged;
        #endregion
        
    } // End of TreeViewPanel

} // App.Controls

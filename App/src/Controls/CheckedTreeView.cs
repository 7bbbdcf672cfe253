namespace App.Controls
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  /// <summary>
  /// Drop-down box hosting a tree view whose text summarizes the selected or checked nodes.
  /// </summary>
  [ToolboxItem(true)]
  public class CheckedTreeView : DropDownBox
  {
    public event ValueChangedHandler ValueChanged;

    private DisplayMode3 property = DisplayMode3.SelectedText;

    private TreeViewEx treeView2;

    /// <summary>
    /// Stays true until the control first becomes visible, so the image strip and the initial
    /// caption are built once, on first show only.
    /// </summary>
    private bool firstPaint = true;

    // Count of checked nodes found so far, used to place the separators
    private int checkRecursion = 0;

    /// <summary>
    /// Constructor.
    /// </summary>
    public CheckedTreeView()
    {
      this.treeView2 = new TreeViewEx();
      this.dropDownHost.AddControl(this.treeView2);

      this.treeView2.BorderStyle = BorderStyle.None;

      // Attach to events
      this.treeView2.AfterSelect += new TreeViewEventHandler(this.OnAfterSelect);
      this.treeView2.AfterCheck += new TreeViewEventHandler(this.OnAfterCheck);
    }

    /// <summary>
    /// Builds the item images and the status text when first shown.
    /// </summary>
    /// <param name="e">Args.</param>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);

      // Hook-in the images ONLY when visible
      if (this.Visible)
      {
        // Building the renderer here rather than in the constructor means an ImageList assigned
        // after construction but before first show is still picked up.
        if (this.firstPaint)
        {
          // Get the image-list
          ImageList tvImages = this.treeView2.ImageList;

          ImageStrip toolkit = null;
          if (tvImages != null)
          {
            // Translate the image-list to an image strip which in turn can be given to the control
            toolkit = new ImageStrip(tvImages);
          }
          
          // Set
          this.SetItemRenderer(toolkit);

          // Flag first paint to be done
          this.firstPaint = false;

          // When first shown, generate status based on the current selected node
          TreeNode selNode = this.treeView2.SelectedNode;
          if (selNode != null)
          {
            // With no selected node at first show the caption stays as it is; SetStatus also
            // returns early when the tree has no nodes.
            this.SetStatus(selNode);
          }
        }
      }
    }

    /// <summary>
    /// Callback.
    /// </summary>
    protected override void ResetDropDownDock()
    {
      base.ResetDropDownDock();

      // Remove border
      this.treeView2.BorderStyle = BorderStyle.None;
    }

    /// <summary>
    /// Raise Value Change.
    /// </summary>
    /// <param name="property">Property which has changed.</param>
    protected virtual void RaiseValueChanged(DisplayChange property)
    {
      // Invalidate runs even when nobody subscribes, so a display-mode change always repaints the
      // caption.
      if (this.ValueChanged != null)
      {
        this.ValueChanged(this, property);
      }

      // Invalidate
      this.Invalidate();
    }

    /// <summary>
    /// Get the image strip used to draw the items.
    /// </summary>
    /// <returns>The image strip.</returns>
    public override ImageStrip ItemRenderer
    { get {
      ImageStrip toolkit = null;

      // Prefer the tree view's own image strip
      if (this.treeView2.GetImageList() != null)
      {
        // The tree view's own image strip wins; the ImageList is only converted when GetImageList
        // returns null, and each such call builds a fresh ImageStrip.
        return this.treeView2.GetImageList();
      }

      // Get image-list from TreeView
      ImageList tvImages = this.treeView2.ImageList;

      if (tvImages != null)
      {
        // Translate image-list to image strip
        toolkit = new ImageStrip(tvImages);
      }

      // Return image strip
      return toolkit;
    } }

    /// <summary>
    /// Return tree view.
    /// </summary>
    /// <returns>Tree view.</returns>
    public TreeViewEx GetTreeView()
    {
      return this.treeView2;
    }

    /// <summary>
    /// Return the mode that shows which property is represented in the Text property.
    /// </summary>
    /// <returns>Display mode.</returns>
    public DisplayMode3 GetDisplayMode()
    {
      return this.property;
    }

    /// <summary>
    /// Set the display mode.
    /// </summary>
    /// <param name="value">Display mode.</param>
    public void SetDisplayMode(DisplayMode3 value)
    {
      // Setting the same mode again raises no ValueChanged and leaves the caption text as it is.
      if (this.property != value)
      {
        this.property = value;
        this.RaiseValueChanged(DisplayChange.Property);
      }
    }

    /// <summary>
    /// Callback for change in selection.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Args.</param>
    private void OnAfterSelect(object sender, TreeViewEventArgs e)
    {
      // In every mode except CheckedText the caption follows the selection; checking a box then
      // leaves it unchanged.
      if (this.property != DisplayMode3.CheckedText)
      {
        TreeNode node = e.Node;
        this.SetStatus(node);
      }
    }

    /// <summary>
    /// Callback for after check event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Args.</param>
    private void OnAfterCheck(object sender, TreeViewEventArgs e)
    {
      // In CheckedText mode only checks update the caption, and the whole tree is rescanned, not
      // just the changed node.
      if (this.property == DisplayMode3.CheckedText)
      {
        TreeNode node = e.Node;
        this.SetStatus(node);
      }
    }

    /// <summary>
    /// Set Status based on Node.
    /// </summary>
    /// <param name="node">Selected Node.</param>
    private void SetStatus(TreeNode node)
    {
      // An empty tree or a null node leaves both the caption and the selected image index
      // unchanged.
      if (this.treeView2.Nodes.Count == 0 || node == null)
      {
        return;
      }

      // String to hold status
      string statusString = string.Empty;

      if (this.property == DisplayMode3.SelectedText)
      {
        // Just set the selected node
        statusString = node.Text;
      }
      else if (this.property == DisplayMode3.SelectedAndChildrenText)
      {
        // Get number of children
        int numberChildren = node.Nodes.Count;

        // Start of with the parent node
        statusString = node.Text;

        // Append child nodes
        if (numberChildren > 0)
        {
          // Example: parent "A" with children "B" and "C" gives "A, B, C"; with no children the
          // result is just "A" and no separator is added.
          statusString += ", ";
        }
        
        for (int i = 0; i < numberChildren; i++)
        {
          // Get node text
          statusString += node.Nodes[i].Text;

          // If not last node then append a comma
          if (i != (numberChildren - 1))
          {
            statusString += ", ";
          }
        }
      }
      else if (this.property == DisplayMode3.FullPath)
      {
        // Display the full path
        statusString = node.FullPath;
      }
      else if (this.property == DisplayMode3.CheckedText)
      {
        // Zero check count
        this.checkRecursion = 0;

        // Retrieve full list of nodes
        TreeNodeCollection nodes = this.treeView2.Nodes;

        // Check nodes
        statusString = this.CheckNodes(nodes);
      }

      // An empty checked list clears the image; every other mode keeps the node's image even when
      // the node text is empty.
      if ((this.property == DisplayMode3.CheckedText) &&
         (statusString == string.Empty))
      {
        // Nothing checked so set image to none
        this.SetSelectedIndex(-1);
      }
      else
      {
        // Set image index
        this.SetSelectedIndex(node.ImageIndex);

        // If no image index was set then try using an image from the image list
        if (this.GetSelectedIndex() == -1)
        {
          ImageStrip skinToolkit = this.treeView2.GetImageList();
          if (skinToolkit != null && skinToolkit.GetCount() > 0)
          {
            // Falls back to the first image so the caption still shows an icon when the node has
            // no ImageIndex of its own.
            this.SetSelectedIndex(0);
          }
          else
          {
            ImageList imageList = this.treeView2.ImageList;
            if (imageList != null && imageList.Images.Count > 0)
            {
              this.SetSelectedIndex(0);
            }
          }
        }
      }

      // Set status
      this.UpdateHeight();
      // Height is updated before the text is assigned, so the new caption is laid out at the
      // current item height.
      this.Text = statusString;
    }

    /// <summary>
    /// Given a list of nodes collect the checked ones.
    /// </summary>
    /// <param name="nodes">Nodes.</param>
    /// <returns>Comma separated string.</returns>
    private string CheckNodes(TreeNodeCollection nodes)
    {
      // Build check list
      string statusString = string.Empty;

      // For each node
      for (int i = 0; i < nodes.Count; i++)
      {
        // Get node
        TreeNode node = nodes[i];

        // If checked then add some separator and text
        if (node.Checked)
        {
          // Append comma if necessary
          if (this.checkRecursion != 0)
          {
            // The counter is shared across the recursion, so a comma goes before every checked
            // node except the first in the whole tree, not just the first in each level. SetStatus
            // must zero it before the top-level call.
            statusString += ", ";
          }

          // Append text
          statusString += node.Text;

          // Count the checked node
          this.checkRecursion++;
        }

        if (node.Nodes.Count > 0)
        {
          // Depth-first, pre-order: a checked parent appears before its checked descendants.
          // Children are visited whether or not the parent is checked.
          statusString += this.CheckNodes(node.Nodes);
        }
      }
      return statusString;
    }
  }

  /// <summary>
  /// Node together with its state.
  /// </summary>
  internal class TreeNodeState
  {
    private TreeNode node = null;

    private NodeCheckState state = NodeCheckState.Normal;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="node">Node.</param>
    /// <param name="state">State.</param>
    public TreeNodeState(TreeNode node, NodeCheckState state)
    {
      this.node = node;
      this.state = state;
    }

    /// <summary>
    /// Return Node.
    /// </summary>
    /// <returns>Node.</returns>
    public TreeNode GetTreeNode()
    {
      return this.node;
    }

    /// <summary>
    /// Return State.
    /// </summary>
    /// <returns>State.</returns>
    public NodeCheckState GetNodeState()
    {
      return this.state;
    }
  }
}

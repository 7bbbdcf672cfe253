// The name TreeViewPanel uses for the folder tree's system image list.
namespace App.Controls
{
    public partial class ShellTreeView
    {
        /// <summary>The system small-icon image list (SmallImageList).</summary>
        public System.IntPtr ImageListHandle { get { return SmallImageList; } }
    }
}

// TreeViewEx's check-box and multi-select settings as the properties ShellTreeView overrides.
namespace App.Controls
{
	public partial class TreeViewEx
	{
		/// <summary>Whether the tree shows check boxes (GetShowCheckBoxes).</summary>
		public virtual bool ShowCheckBoxes { get { return GetShowCheckBoxes(); } }

		/// <summary>Whether several nodes can be selected (SetMultiSelect).</summary>
		public virtual bool MultiSelect { get { return multiSelect; } set { SetMultiSelect(value); } }
	}
}

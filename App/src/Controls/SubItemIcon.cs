using System.Windows.Forms;

namespace App.Controls
{
	/// <summary>
	/// Used to associate a sub item with an image index
	/// </summary>
	internal class SubItemIcon
	{
		/// <summary>
		/// Pairs a sub-item with an image index. There is no validation, so either may be out of
		/// range.
		/// </summary>
		private ListViewItem.ListViewSubItem ActiveSubItem;
		private int intIconIndex;

		public SubItemIcon(ListViewItem.ListViewSubItem subItem, int iconIndex)
		{
			ActiveSubItem = subItem;
			intIconIndex = iconIndex;
		}

		public ListViewItem.ListViewSubItem SubItem
		{ 
			set { ActiveSubItem = value; }
			get { return ActiveSubItem; } 
		}

		public int IconIndex 
		{ 
			set { intIconIndex = value; }
			get { return intIconIndex; } 
		}

	}
}

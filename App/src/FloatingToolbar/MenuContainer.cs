/*
 * A ContextMenu that copies the entries of an item list into its own MenuItems, in list order, and
 * keeps one active item that other code sets and reads.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace FloatingToolbar{
	/// <summary>
	/// Internal class used by the Popup Menu Component.
	/// </summary>
	[
		ToolboxItem(false)
	]
	internal class MenuContainer : ContextMenu {
		private MenuItem activeItem = null;
		
		public MenuContainer(global::e.ItemList items) {
			for(int i = 0; i<items.Count; i++) {
				// Each entry must be a MenuItem, or the cast throws.
				MenuItems.Add((MenuItem)items.GetAt(i));
			}
		}
		
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			bool key = base.ProcessCmdKey(ref msg, keyData);
			return key;
		}
		
		internal MenuItem ActiveItem {
			get {
				return this.activeItem;
			}
			set {
				this.activeItem = value;
			}
		}
	}
}

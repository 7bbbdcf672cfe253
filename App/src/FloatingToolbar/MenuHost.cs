/*
 * Turns a collection of menu entries into the owner-drawn item tree of a ContextMenuComponent.
 * Assigning Menus stores the collection and calls RebuildItems, which clears Items and adds one
 * top-level item per entry. That item is either a host for an embedded combo box or control, or a
 * text item built from the entry's image, shortcut and visibility. The AddSubItems overloads then
 * walk each entry's children recursively, building a new OwnerDrawMenuItem for each child whose
 * Tag keeps the source state. When an entry with child items is reached and the shared appearance
 * is themed, ApplyTheme copies the shared colors onto this component.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using App.Theming;

namespace FloatingToolbar{
	/// <summary>
	/// Provides a Popup Menu Component for User Controls.
	/// </summary>
	[
		ToolboxItem(false)
	]
	internal class MenuHost : ContextMenuComponent {
		/// <summary>
		/// Gets/Sets the menu entries of the popup menu.
		/// </summary>
		public global::K.MenuCollection Menus {
			get {
				return menus;
			}
			// Setting the same collection again still clears and rebuilds every item.
			set {
				this.menus = value;
				this.RebuildItems();
			}
		}
		
		/// <summary>
		/// Depth-first: each child is added to its parent before its own children are added under
		/// it. An explicit Image wins over an ImageList frame, and ImageIndex -1 with no Image
		/// gives an item without a picture.
		/// </summary>
		private void AddSubItems(OwnerDrawMenuItem parentMenuItem, global::e.ItemList items) {
			for(int i = 0; i<items.Count; i++) {
				MenuState guiItem = items.GetAt(i);
				Bitmap imageToPass = null;
				if(guiItem.Image != null) {
					imageToPass = new Bitmap(guiItem.Image);
				}
				else if(guiItem.ImageList != null && guiItem.ImageIndex != -1) {
					imageToPass = guiItem.ImageList.GetFrame(guiItem.ImageIndex);
				}
				OwnerDrawMenuItem menuItem = new OwnerDrawMenuItem(guiItem.Text, imageToPass, guiItem.Shortcut, guiItem.ToolTipText);
				menuItem.Visible = guiItem.Visible;
				menuItem.OwnerDraw = guiItem.OwnerDraw;
				menuItem.BarBreak = guiItem.BarBreak;
				menuItem.Enabled = guiItem.Enabled;
				menuItem.Tag = guiItem;
				parentMenuItem.Items.Add(menuItem);
				if(guiItem.ChildItems != null && guiItem.ChildItems.Count > 0) {
					AddSubItems(menuItem, guiItem.ChildItems);
				}
			}
		}
		
		private void AddSubItems(OwnerDrawMenuItem parentMenuItem, MenuItem.MenuItemCollection items) {
			for(int i = 0; i<items.Count; i++) {
				// The cast through object compiles for any element type, but it throws at run time
				// unless the element is a MenuState.
				MenuState guiItem = (MenuState)(object)items[i];
				Bitmap imageToPass = null;
				if(guiItem.Image != null) {
					imageToPass = new Bitmap(guiItem.Image);
				}
				else if(guiItem.ImageList != null && guiItem.ImageIndex != -1) {
					imageToPass = guiItem.ImageList.GetFrame(guiItem.ImageIndex);
				}
				OwnerDrawMenuItem menuItem = new OwnerDrawMenuItem(guiItem.Text, imageToPass, guiItem.Shortcut, guiItem.ToolTipText);
				menuItem.Visible = guiItem.Visible;
				menuItem.OwnerDraw = guiItem.OwnerDraw;
				menuItem.BarBreak = guiItem.BarBreak;
				menuItem.Enabled = guiItem.Enabled;
				menuItem.Tag = guiItem;
				parentMenuItem.Items.Add(menuItem);
				if(guiItem.ChildItems != null && guiItem.ChildItems.Count > 0) {
					AddSubItems(menuItem, guiItem.ChildItems);
				}
			}
		}
		
		private void RebuildItems() {
			this.Items.Clear();
			int firstValidItem = 0;
			string text;
			OwnerDrawMenuItem comboItem;
			FlatComboBox control;
			OwnerDrawMenuItem controlItem, menuItem;
			Bitmap image;
			foreach(MenuEntry guiItem in menus) {
				text = guiItem.Text;
				// Text falls back to Name when it is empty, and a separator always shows "-". For
				// example, an entry with Text "" and Name "Open" shows "Open" unless it is a
				// separator.
				if(text == string.Empty || text == null) {
					text = guiItem.Name;
				}
				if(guiItem.Kind == ItemKind.Separator) {
					text = "-";
				}
				if(guiItem.ComboBox != null) {
					comboItem = new OwnerDrawMenuItem();
					this.Items.Add(comboItem);
					comboItem.OwnerControl = guiItem.ComboBox;
					guiItem.ComboBox.Visible = true;
					control = guiItem.ComboBox;
					// ToolBarMode is switched off while the combo box is hosted in the menu.
					control.ToolBarMode = false;
				}
				else if(guiItem.Control != null) {
					controlItem = new OwnerDrawMenuItem();
					this.Items.Add(controlItem);
					controlItem.OwnerControl = guiItem.Control;
					guiItem.Control.Visible = true;
				}
				else {
					menuItem = null;
					if(guiItem.ImageIndex != -1) {
						menuItem = new OwnerDrawMenuItem(text, guiItem.ImageIndex, Shortcut.None, guiItem.Text);
					}
					else {
						image = null;
						if(guiItem.Image != null) {
							image = new Bitmap(guiItem.Image);
						}
						menuItem = new OwnerDrawMenuItem(text, image, guiItem.Shortcut, guiItem.Text);
					}
					menuItem.Visible = guiItem.Visible;
					menuItem.OwnerDraw = guiItem.OwnerDraw;
					
					// firstValidItem becomes 1 at the first entry that has child items, so the
					// themed check runs at most once per rebuild.
					if(guiItem.Items.Count > 0 && firstValidItem == 0) {
						firstValidItem++;
						guiItem.Items.GetAt(0);
						if(MenuState.Appearance == MenuAppearance.Themed) {
							this.ApplyTheme();
						}
					}
					
					this.Items.Add(menuItem);
					if(guiItem.Items != null) {
						AddSubItems(menuItem, guiItem.Items);
					}
				}
			}
		}
		
		/// <summary>
		/// Style and the color setters raise PropertyChanged. The shared base color feeds both
		/// ShadowColor and GradientColor.
		/// </summary>
		private void ApplyTheme() {
			ThemeColors options = MenuState.Colors;
			this.Style = MenuStyle.Themed;
			this.ShadowColor = options.Base;
			this.HighlightColor = options.Highlight;
			this.SelectionColor = options.Selection;
			this.SeparatorColor = options.Separator;
			this.DarkShadowColor = MenuState.ShadowColor;
			this.GradientColor = options.Base;
		}
		
		private global::K.MenuCollection menus = new global::K.MenuCollection();
	}
}

/*
 * A drop-down control that hosts a ColumnListBox and shows the chosen list item in its own text.
 * The list's SelectedIndexChanged, changes to Mode or SelectedIndex, and the first time the
 * control becomes visible all lead to UpdateFromSelection. That method copies the text and image
 * index of the selected item, or of the first item, or of one of its sub-items, into the control.
 * Setting changes made before the first show skip that refresh but still raise SelectionChanged.
 */
namespace App.Controls
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;

	[ToolboxItem(true)] 
	public class NavigationBar : DropDownBox
	{
		private event SelectionChangedHandler selectionChanged;
		private ColumnListBox listBox;
		public event SelectionChangedHandler SelectionChanged
		{
			add
			{
				this.selectionChanged += value;
			}
			remove
			{
				this.selectionChanged -= value;
			}
		}

		private SelectionMode2 mode = SelectionMode2.Item;
		private int selectedIndex = 0;
		/// <summary>
		/// Stays true until the control is first shown, and until then OnSettingChanged does not
		/// refresh from the list.
		/// </summary>
		private bool firstShow = true;

		public NavigationBar() : base()
		{	
			listBox = new ColumnListBox();
			dropDownHost.SetContent(listBox);
			listBox.SetBorderStyle(AppearanceSettings.None);
			listBox.SelectedIndexChanged += new EventHandler(OnListSelectedIndexChanged);
		}


		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Runs once. On first show the renderer is taken from the list box's CheckImage, and
			// the text is filled in only if the list already has a selection.
			if (firstShow && base.Visible)
			{
				SetItemRenderer(listBox.CheckImage);
				firstShow = false;
				ListItem item;
				item = listBox.SelectedItem;
				if (item != null)
				{
					UpdateFromSelection();
				}
			}
		}

		protected override void ResetDropDownDock()
		{
			base.ResetDropDownDock();
			this.listBox.SetBorderStyle(AppearanceSettings.None);
		}

		protected virtual void OnSettingChanged(NavigationProperty property) 
		{
			if (!firstShow)
			{
				UpdateFromSelection();
			}
			if (selectionChanged != null) {
				selectionChanged(this, property);
			}
			base.Invalidate();
		}

		public override ImageStrip ItemRenderer
		{
			get
			{
				return listBox.CheckImage;
			}
		}

		public ColumnListBox ListBox
		{
			get
			{
				return this.listBox;
			}
		}

		public SelectionMode2 Mode
		{
			get
			{
				return mode;
			}
			set
			{
				if (mode != value)
				{
					mode = value;
					OnSettingChanged(NavigationProperty.Mode);
				}
			}
		}

		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				if (selectedIndex != value)
				{
					selectedIndex = value;
					OnSettingChanged(NavigationProperty.SelectedIndex);
				}
			}
		}

		private void OnListSelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateFromSelection();
		}

		private void UpdateFromSelection()
		{
			if (this.listBox.Items.Count == 0) 
			{
				return;
			}

			ListItem item = this.listBox.SelectedItem;
			// With no selection, the first item stands in, so the control shows something as soon
			// as the list has items.
			if (item == null && listBox.Items.Count > 0) 
			{
				item = (ListItem) listBox.Items[0]; 
			}
			if (item == null) 
			{
				return; 
			}

			string text = string.Empty;
			int imageIndex = -1;
			// In Item mode the item's own text and image are used. In SubItem mode the sub-item at
			// SelectedIndex is used, e.g. index 1 of an item with three sub-items. If
			// SelectedIndex is past the last sub-item, or Mode has another value, the text stays
			// empty and the image index stays -1.
			if (mode == SelectionMode2.Item)
			{
				text = item.Text;
				imageIndex = item.ImageIndex;
			}
			else if (mode == SelectionMode2.SubItem && selectedIndex < item.SubItems.Count)
			{
				text = item.SubItems.GetItem(selectedIndex).Text;
				imageIndex = item.SubItems.GetItem(selectedIndex).ImageIndex;
			}
			SetSelectedIndex(imageIndex);
			UpdateHeight();
			this.Text = text;
		}
	}
}

// The drop-down list window of a CheckComboBox: a click on an item's check box toggles the item.
// On Windows the list is the native COMBOLBOX child, subclassed here; where the list is a
// managed control (Mono's ComboBox), its mouse events are used instead.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace App.Controls
{
	internal class DropDownListWindow : NativeWindow
	{
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONDBLCLK = 0x0203;
		private const int LB_ITEMFROMPOINT = 0x01A9;
		private const int LB_GETITEMRECT = 0x0198;

		private readonly CheckComboBox owner;
		private readonly Control managedList;

		public DropDownListWindow(CheckComboBox owner, IntPtr handle)
		{
			this.owner = owner;
			managedList = Control.FromHandle(handle);
			if (managedList != null)
				owner.SelectionChangeCommitted += OnManagedItemChosen;
			else
				AssignHandle(handle);
		}

		/// <summary>The managed list control this window stands for (null for a native list).</summary>
		internal Control ManagedList { get { return managedList; } }

		/// <summary>Stops following the list (the combo box made a new one).</summary>
		internal void Detach()
		{
			if (managedList != null)
				owner.SelectionChangeCommitted -= OnManagedItemChosen;
		}

		/// <summary>The list's window handle.</summary>
		public new IntPtr Handle { get { return managedList != null ? managedList.Handle : base.Handle; } }

		/// <summary>Toggles the item under the point when the point is on its check box.</summary>
		private bool ToggleAt(int index, Rectangle itemBounds, Point pt)
		{
			if (index < 0 || index >= owner.Items.Count)
				return false;
			if (!owner.GetCheckBoxBounds(itemBounds).Contains(pt))
				return false;
			owner.SetItemChecked(index, !owner.IsItemChecked(index));
			return true;
		}

		/// <summary>The managed list takes its own mouse clicks and reports the chosen item to the
		/// combo box; a choice made with the mouse on the check box column toggles the item.</summary>
		private void OnManagedItemChosen(object sender, EventArgs e)
		{
			if (managedList.IsDisposed)
				return;
			Point pt = managedList.PointToClient(Control.MousePosition);
			Rectangle bounds = new Rectangle(0, 0, managedList.ClientSize.Width, Math.Max(1, owner.ItemHeight));
			pt.Y = bounds.Height / 2;
			ToggleAt(owner.SelectedIndex, bounds, pt);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_LBUTTONDBLCLK)
			{
				Point pt = j.GdiNative.GetPointFromLParam(m.LParam);
				int hit = j.GdiNative.SendMessage(base.Handle, LB_ITEMFROMPOINT, 0, (int)m.LParam);
				int index = j.GdiNative.LoWord(hit);
				if (j.GdiNative.HiWord(hit) == 0)
				{
					Rectangle bounds = j.GdiNative.GetItemRect(base.Handle, LB_GETITEMRECT, index);
					if (ToggleAt(index, bounds, pt))
						return;
				}
			}
			base.WndProc(ref m);
		}
	}

	public partial class CheckComboBox
	{
		/// <summary>Where the drop-down list is a managed control, it never reports itself through
		/// WM_CTLCOLORLISTBOX; it is hooked each time it drops down.</summary>
		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			FieldInfo f = typeof(ComboBox).GetField("listbox_ctrl", BindingFlags.Instance | BindingFlags.NonPublic);
			Control list = f != null ? f.GetValue(this) as Control : null;
			// A managed combo box may make a new list each time it drops down.
			if (list != null && (editControl == null || editControl.ManagedList != list))
			{
				if (editControl != null)
					editControl.Detach();
				editControl = new DropDownListWindow(this, list.Handle);
			}
		}
	}
}

// Two names DatePicker uses for its own types: its property-change event (raised with a
// PickerChangeKind), and DropDownHost, which in this file is the drop-down time editor (a
// bordered panel holding a TimePicker), not the DropDownHost popup component.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
	public partial class DatePicker
	{
		public delegate void PropertyChangedHandler3(object sender, PickerChangeKind property);

		/// <summary>The drop-down time editor: a TimePicker in a border, at least one item in
		/// size; Value and ValueChanged are the picker's time.</summary>
		public class DropDownHost : BorderedControl
		{
			private readonly TimePicker timePicker = new TimePicker();
			private int itemWidth;
			private int itemHeight;
			private EventHandler valueChanged;

			public DropDownHost()
			{
				Controls.Add(timePicker);
				timePicker.AddTimeChanged(delegate(TimePicker sender, TimeChangedEventArgs e)
				{
					if (valueChanged != null)
						valueChanged(this, EventArgs.Empty);
				});
				timePicker.SizeChanged += delegate { UpdateSize(); };
				UpdateSize();
			}

			public TimePicker TimePicker { get { return timePicker; } }

			public DateTime Value
			{
				get { return timePicker.GetCurrentTime(); }
				set { timePicker.SetCurrentTime(value); }
			}

			public event EventHandler ValueChanged
			{
				add { valueChanged += value; }
				remove { valueChanged -= value; }
			}

			public void SetItemWidth(int value) { itemWidth = value; UpdateSize(); }
			public void SetItemHeight(int value) { itemHeight = value; UpdateSize(); }

			/// <summary>The editor is as large as its picker plus a margin, and never smaller than
			/// an item.</summary>
			private void UpdateSize()
			{
				Size = new Size(Math.Max(itemWidth, timePicker.Width + 8), Math.Max(itemHeight, timePicker.Height + 8));
				timePicker.Location = new Point((Width - timePicker.Width) / 2, (Height - timePicker.Height) / 2);
			}
		}
	}
}

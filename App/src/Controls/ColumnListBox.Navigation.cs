// ColumnListBox's selection event under the name NavigationBar subscribes with.
using System;

namespace App.Controls
{
	public partial class ColumnListBox
	{
		public event EventHandler SelectedIndexChanged
		{
			add { AddSelectedIndexChanged(value); }
			remove { RemoveSelectedIndexChanged(value); }
		}
	}
}

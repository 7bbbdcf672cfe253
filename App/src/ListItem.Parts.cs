// The names ColumnListBox uses for a row's layout: its indent, its check box (whether it has one
// and where it is) and the gap after it.
using System.Drawing;

namespace App.Controls
{
	public partial class ListItem
	{
		/// <summary>Left of the row's caption (Indentation).</summary>
		internal int Indent { get { return Indentation; } }
		/// <summary>The row shows a check box (ShowFocus).</summary>
		internal bool HasCheckBox { get { return ShowFocus; } }
		/// <summary>Where the row's check box is (its hit area).</summary>
		internal Rectangle CheckBounds { get { return Rectangle; } set { Rectangle = value; } }
		/// <summary>Gap after the check box or image (SubItemIndentation).</summary>
		internal int Padding { get { return SubItemIndentation; } }
	}

	public partial class ListSubItem
	{
		internal int Indent { get { return Indentation; } }
		internal bool HasCheckBox { get { return ShowFocus; } }
		internal Rectangle CheckBounds { get { return CheckBox; } set { CheckBox = value; } }
		internal int Padding { get { return SubItemIndentation; } }
	}
}

/*
 * Orders ListViewItems for ExtendedListView sorting by the text of column SortItemIndex, choosing
 * string, integer, floating-point or custom comparison from the ColumnSortInfo returned by
 * GetHeaderInfo. Direction is handled inside the list view's Internal*Compare methods, which
 * receive SortOrder, while custom comparer results are negated here for Descending.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace App.Controls
{
	/// <summary>
	/// Simple item sorter for ListView control
	/// </summary>
	internal class ListViewItemComparer2 : IComparer
	{
		#region INSTANCE MEMBERS
		private ExtendedListView objListView = null;
		#endregion

		public ListViewItemComparer2 (ExtendedListView lv)
		{
			objListView = lv;
		}

		#region DELEGATE METHODS

		public int Compare(object obj1, object obj2)
		{
			ListViewItem first = (ListViewItem) obj1;
			ListViewItem second = (ListViewItem) obj2;
			// A null on either side compares as equal.
			if(first == null || second == null)
				return 0;
			
			ColumnSortInfo columnHeader = objListView.GetHeaderInfo();
			
			string text1 = first.Text;
			string text2 = second.Text;
			int result = 0;

			//Item is part of a subitem
			if (objListView.SortItemIndex != 0) 
			{ 
				// Column 0 uses the item's own text; for any other column, an item lacking that
				// subitem makes the pair compare equal.
				if (objListView.SortItemIndex >= first.SubItems.Count || objListView.SortItemIndex >= second.SubItems.Count)
					return result;
				if (first.SubItems[objListView.SortItemIndex]== null || second.SubItems[objListView.SortItemIndex] == null)
					return result;
				//Get the subitem text string to compare
				text1 = first.SubItems[objListView.SortItemIndex].Text;
				text2 = second.SubItems[objListView.SortItemIndex].Text;
			}

			if (columnHeader != null)
			{
				if (columnHeader.SortType == ColumnAlignmentFormat.Alphabetical)
				{
					//Simple string compare
					result = objListView.InternalStringCompare(text1, text2, objListView.SortOrder);
				}
				else if (columnHeader.SortType == ColumnAlignmentFormat.Integer)
				{
					result = objListView.InternalIntegerCompare(text1, text2, objListView.SortOrder);
				}
				else if (columnHeader.SortType == ColumnAlignmentFormat.Double)
				{
                    result = objListView.InternalFloatCompare(text1, text2, objListView.SortOrder);
				}
				else if (columnHeader.SortType == ColumnAlignmentFormat.Custom)
				{
					// The custom comparer receives whole items rather than the extracted column
					// text; a result of 1 becomes -1 when descending. A Custom column with no
					// comparer leaves every pair equal.
					if (columnHeader.SortEvent != null)
					{
						//Leave it up to the user to re-define specifics
						result = columnHeader.SortEvent((ListViewItem)obj1, (ListViewItem)obj2);
                        if (objListView.SortOrder == SortOrder.Descending)
                            result = result * -1;
					}
				}
			}
			else if (columnHeader == null)
			{
                // With no sort info available, plain string comparison is used.
                result = objListView.InternalStringCompare(text1, text2, objListView.SortOrder);
			}
			return result;
		}
		#endregion
	}
}

/*
 * Records, for one list view column, which comparison the item comparer applies to it; the
 * comparer reads SortType to choose alphabetical, integer, double or custom ordering.
 */
using System.Windows.Forms;

namespace App.Controls
{
	/// <summary>
	/// Associates a column index with its sort format and optional custom sort method.
	/// </summary>
	internal class ColumnSortInfo
	{
		private int  intColumnIndex;
		private ColumnAlignmentFormat objColumnFormat;
        /// <summary>
        /// Stays null unless the three-argument constructor or SortEvent sets it; the comparer
        /// calls it only when SortType is Custom, and a Custom column without it compares every
        /// pair as equal.
        /// </summary>
        private ListViewItemComparer objSortMethod = null;
		public ColumnSortInfo(int columnIndex, ColumnAlignmentFormat format)
		{
			intColumnIndex = columnIndex;
			objColumnFormat = format;
		}

        public ColumnSortInfo(int columnIndex, ColumnAlignmentFormat format, ListViewItemComparer sortEvent)
        {
            intColumnIndex = columnIndex;
            objColumnFormat = format;
                
            //Specifier for special purpose sorting
            objSortMethod = sortEvent;
        }

		public int ColumnIndex
		{ 
            set { intColumnIndex = value; }
			get { return intColumnIndex; } 
		}

		public ColumnAlignmentFormat SortType 
		{ 
			set { objColumnFormat = value;}
			get {return objColumnFormat; } 
		}

        public ListViewItemComparer SortEvent 
        { 
            set {objSortMethod = value;}
            get {return objSortMethod;} 
        }
	}
}

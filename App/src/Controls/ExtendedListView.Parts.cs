// The other half of ExtendedListView: the header text layout, the owner-data click, and the
// members its header window, its sorter and ListViewComboBox call under their own names.
using System.Drawing;
using System.Windows.Forms;
using Imaging;
using TextFormatFlags = k.TextFormatFlags;

namespace App.Controls
{
	public partial class ExtendedListView
	{
		/// <summary>Lays out the text of a one-line header: the box it is drawn in and its
		/// alignment. Left text runs from textPos to the arrow; centred text is centred in the
		/// column (kept clear of the left gap); right text ends at the right margin. The text is
		/// centred vertically at textTop.</summary>
		private void AdjustHeaderTextLayout(ref TextFormatFlags flags, ref Size textSize, ref Rectangle textBounds,
			HorizontalAlignment align, int gap, int rightMargin, int arrowOverflow, int arrowSpace,
			bool isSortColumn, ref Point textPos, ref Rectangle bounds, int textTop)
		{
			textPos.Y = bounds.Top + textTop;
			int right = bounds.Right - rightMargin - arrowOverflow - arrowSpace;
			if (align == HorizontalAlignment.Center)
			{
				int left = bounds.Left + (bounds.Width - textSize.Width) / 2;
				if (left < bounds.Left + gap)
					left = bounds.Left + gap;
				if (isSortColumn && left + textSize.Width + ArrowSpacing + ArrowWidth > bounds.Right)
					left = System.Math.Max(bounds.Left + gap, bounds.Right - ArrowMargin - ArrowWidth - ArrowSpacing - textSize.Width);
				textPos.X = System.Math.Max(textPos.X, left);
				flags |= TextFormatFlags.Left;
			}
			else if (align == HorizontalAlignment.Right)
			{
				flags |= TextFormatFlags.Right;
			}
			else
			{
				flags |= TextFormatFlags.Left;
			}
			textBounds = new Rectangle(textPos.X, textPos.Y, System.Math.Max(0, right - textPos.X), textSize.Height);
		}

		/// <summary>In owner-data mode the native list reports no selection change for a click;
		/// one is raised for a click on a row.</summary>
		private void ProcessVirtualMouseDown(ref Message message)
		{
			Point pt = j.GdiNative.GetPointFromLParam(message.LParam);
			ListViewItem item = virtualItemCount > 0 ? GetItemAt(pt.X, pt.Y) : null;
			if (item != null || SelectedIndices.Count > 0)
				OnSelectedIndexChanged(System.EventArgs.Empty);
		}

		// ---- names the header window uses ----
		internal Rectangle GetHeaderItemRect(int index) { return GetHeaderRectangle(index); }
		internal bool AllowColumnSort { get { return Sortable; } }
		internal bool IsColumnResizing { get { return ColumnTracking; } }
		/// <summary>The sort order the header toggles (ColumnSortOrder).</summary>
		internal SortOrder SortOrder { get { return ColumnSortOrder; } set { ColumnSortOrder = value; } }
		/// <summary>Shows the sort arrow of the current sort column.</summary>
		internal void UpdateSortIndicator() { InvalidateHeader(); }
		/// <summary>The column whose header was last clicked (-1: none); reported as a column
		/// click.</summary>
		internal int ClickedHeaderIndex
		{
			get { return clickedHeaderIndex; }
			set
			{
				clickedHeaderIndex = value;
				if (value != -1)
					OnColumnClickAt(value);
			}
		}
		private int clickedHeaderIndex = -1;
		/// <summary>The header is painted by this control (its custom draw), so the header window
		/// paints it through its buffer.</summary>
		internal bool OwnerDrawHeader { get { return true; } }
		/// <summary>No header painting while the header is being updated or painting is off.</summary>
		internal bool SuppressHeaderPaint { get { return HeaderUpdating || !AllowPaint; } }

		// ---- names the sorter uses ----
		internal ColumnSortInfo GetHeaderInfo() { return FindColumnFormat(); }
		internal int SortItemIndex { get { return SortColumnIndex; } }
		internal int InternalStringCompare(string a, string b, SortOrder order) { return CompareTextInternal(a, b, order); }
		internal int InternalIntegerCompare(string a, string b, SortOrder order) { return CompareNumericInternal(a, b, order); }
		internal int InternalFloatCompare(string a, string b, SortOrder order) { return CompareNumericInternal(a, b, order); }

		// ---- names ListViewComboBox uses ----
		public ImageStrip SmallImageStrip { get { return SmallImages; } set { SmallImages = value; } }
	}
}

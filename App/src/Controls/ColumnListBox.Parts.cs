// The other half of ColumnListBox: painting the rows (caption line with its check box or image,
// the sub item lines below it, selection, alternate rows, borders and dividers), the keyboard
// moves, and the names its rows use for it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls
{
	public partial class ColumnListBox
	{
		/// <summary>The rows on screen, in list order (ShownItems).</summary>
		internal ItemCollection _Scroller { get { return shownItems; } }

		/// <summary>Whether the rows show check boxes (ShowCheckBoxes).</summary>
		internal bool CheckBoxes { get { return ShowCheckBoxes; } }

		/// <summary>Paints every row that lies in the client area (and in the strip being
		/// refreshed, when one is set), and records where each row is for hit testing.</summary>
		private void DrawItemText(Graphics g)
		{
			EnsureItemHeight();
			shownItems.Clear();
			int width = ClientRectangle.Width;
			if (scrollBar != null && scrollBar.Visible)
				width -= scrollBar.GetScrollBarWidth();
			for (int i = 0; i < items.Count; i++)
			{
				ListItem item = items.GetItem(i);
				shownItems.Add(item);
				int top = m_offset + i * m_itemHeight;
				item.CachedBounds = new Rectangle(0, top, width, m_itemHeight);
				if (top >= ClientRectangle.Height || top + m_itemHeight <= 0)
					continue;
				if (invalidateRect != Rectangle.Empty && !Overlaps(top, invalidateRect))
					continue;
				DrawItemText(g, item, top);
			}
		}

		/// <summary>Paints one row at top.</summary>
		private void DrawItemText(Graphics g, ListItem item, int top)
		{
			int index = items.IndexOf(item);
			bool selected = ItemIsSelected(item) || (selectionMode == SelectionMode.One && index == selectedIndex && index != -1);
			int width = ClientRectangle.Width;
			if (scrollBar != null && scrollBar.Visible)
				width -= scrollBar.GetScrollBarWidth();
			Rectangle bounds = new Rectangle(0, top, width, m_itemHeight);

			// background: the selection, an alternate row, or the control's own
			Color back = BackColor;
			if (index % 2 == 1 && alternateRowColor != Color.Empty)
				back = alternateRowColor;
			if (selected)
				back = Focused ? hoverColor : Imaging.ColorUtility.Blend(hoverColor, SystemColors.Window, 120);
			if (selected || !UseGradient() && BackgroundImage == null)
				using (Brush b = new SolidBrush(back))
					g.FillRectangle(b, bounds);

			// the caption line: check box or image, then the caption text
			BuildControlRects(item, top);
			int left = item.Indent + borderSpace;
			int captionHeight = GetCaptionHeight();
			if (showCheckBoxes && item.HasCheckBox)
			{
				ImageStrip checks = checkImageOverride != null ? checkImageOverride : defaultCheckImages;
				checks.DrawFrameAt(g, item.CheckBounds.Left, item.CheckBounds.Top, (int)item.CheckState - 1);
				left = item.CheckBounds.Right + item.Padding;
			}
			else if (showImages && checkImage != null && item.ImageIndex != -1)
			{
				checkImage.DrawFrameAt(g, left, top + linePadding + (captionHeight - checkImage.FrameSize.Height) / 2, item.ImageIndex);
				left += checkImage.FrameSize.Width + item.Padding;
			}
			Color textColor = item.ForeColor;
			if (selected)
				textColor = selectedTextColor != Color.Empty ? selectedTextColor : SystemColors.HighlightText;
			using (Brush brush = new SolidBrush(textColor))
				g.DrawString(item.Text, captionFont, brush, left, top + linePadding + (captionHeight - captionFont.Height) / 2);

			// the sub item lines
			DrawSingleItem(g, item, top + linePadding, selected);

			// border and divider
			if (itemBorderVisible)
			{
				Color border = selected && hoverBorderColor != Color.Empty ? hoverBorderColor : itemBorderColor;
				if (border != Color.Empty)
					using (Pen pen = new Pen(border))
						g.DrawRectangle(pen, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
			}
			using (Pen pen = new Pen(dividerColor))
				g.DrawLine(pen, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
		}

		/// <summary>Moves the selection with the arrow, Home, End and page keys (keeping the new
		/// row in view), and toggles the selected row's check box with Space.</summary>
		private void OnKeyPress(Keys key)
		{
			if (items.Count == 0 || selectionMode == SelectionMode.None)
				return;
			EnsureItemHeight();
			int index = selectedIndex;
			int page = Math.Max(1, ClientRectangle.Height / Math.Max(1, m_itemHeight));
			switch (key & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Left: index = Math.Max(0, index - 1); break;
				case Keys.Down:
				case Keys.Right: index = Math.Min(items.Count - 1, index + 1); break;
				case Keys.Home: index = 0; break;
				case Keys.End: index = items.Count - 1; break;
				case Keys.PageUp: index = Math.Max(0, index - page); break;
				case Keys.PageDown: index = Math.Min(items.Count - 1, index + page); break;
				case Keys.Space:
					if (showCheckBoxes && index != -1 && items.GetItem(index).HasCheckBox)
					{
						ListItem item = items.GetItem(index);
						item.CheckState = GetNextCheckState(item.CheckState);
						Invalidate();
					}
					return;
				default:
					return;
			}
			if (index == selectedIndex || index < 0)
				return;
			// keep the row in view
			if (scrollBar.Visible)
			{
				int top = index * m_itemHeight;
				int value = scrollBar.GetValue();
				if (top < value)
					scrollBar.SetValue(top);
				else if (top + m_itemHeight > value + ClientRectangle.Height)
					scrollBar.SetValue(top + m_itemHeight - ClientRectangle.Height);
				m_offset = scrollBar.GetValue() * -1;
			}
			SelectIndex(index);
			Invalidate();
		}
	}
}

/*
 * Intercepts the messages of a list view's column header to add hover highlighting, pressed and
 * click-to-sort behaviour and buffered painting, storing the results in the owning
 * ExtendedListView's hot, pressed, clicked and sort column indexes. A mouse-down records the press
 * point and column; the next mouse-up sorts only if the pointer moved 5 pixels or less
 * horizontally and no double-click came first. When the header is owner drawn, WM_PAINT renders
 * through an off-screen bitmap that WM_SIZE keeps matched to the client area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Imaging;
using j;

namespace App.Controls
{
	/// <summary>
	/// Subclasses the header of a list view to provide hot tracking, click sorting
	/// and double buffered painting.
	/// </summary>
	internal class HeaderWindow : NativeWindow
	{
		#region CONSTANTS
		private const int WM_SIZE = 0x0005;
		private const int WM_PAINT = 0x000F;
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_LBUTTONDBLCLK = 0x0203;
		private const int WM_MOUSELEAVE = 0x02A3;
		#endregion

		#region FIELDS
		private BitmapCache objBufferCache;
		private Graphics objBufferGraph;
		private ExtendedListView objListView = null;
		private Point ptMouseDown = Point.Empty;
		/// <summary>
		/// Set by WM_LBUTTONDBLCLK and cleared at the end of the next WM_LBUTTONUP, so the button
		/// release that ends a double-click does not also toggle the sort.
		/// </summary>
		private bool blnDoubleClicked = false;
		#endregion

		#region CONSTRUCTOR
		public HeaderWindow(ExtendedListView lv)
		{
			objListView = lv;
		}
		#endregion

		#region WINDOWS MESSAGE PUMP
		protected override void WndProc(ref Message m)
		{
			int intMsg = m.Msg;
			Point ptMouse = new Point(0, 0);

			if (intMsg == WM_MOUSEMOVE && objListView != null && objListView.HeaderHotTracking && GdiNative.IsThemeActive())
			{
				BitmapUtility.TrackMouseLeave(m.HWnd);
				ptMouse = GdiNative.GetPointFromLParam((int)m.LParam);
				objListView.HeaderMousePosition = Point.Empty;
				// The hot index changes only when the pointer enters a different header; moving
				// within the current hot header leaves it alone and skips the repaint.
				for (int i = 0; i < objListView.Columns.Count; i++)
				{
					Rectangle rcHeader = objListView.GetHeaderItemRect(i);
					if (rcHeader.Contains(ptMouse) && objListView.HotHeaderIndex != i)
					{
						objListView.HotHeaderIndex = i;
						GdiNative.InvalidateRect(m.HWnd, IntPtr.Zero, 0);
						break;
					}
				}
			}

			if (intMsg == WM_MOUSELEAVE && objListView != null && objListView.HeaderHotTracking && GdiNative.IsThemeActive() && objListView.HotHeaderIndex != -1)
			{
				objListView.HotHeaderIndex = -1;
				GdiNative.InvalidateRect(m.HWnd, IntPtr.Zero, 0);
			}

			if (intMsg == WM_LBUTTONDBLCLK)
				blnDoubleClicked = true;

			if (intMsg == WM_LBUTTONDOWN || intMsg == WM_LBUTTONUP)
			{
				ptMouse = GdiNative.GetPointFromLParam((int)m.LParam);
				objListView.HeaderMousePosition = ptMouse;
			}

			if (objListView.AllowColumnSort && intMsg == WM_LBUTTONDOWN && !objListView.IsColumnResizing)
			{
				ptMouseDown = ptMouse;
				for (int i = 0; i < objListView.Columns.Count; i++)
				{
					Rectangle rcHeader = objListView.GetHeaderItemRect(i);
					if (rcHeader.Contains(ptMouse))
					{
						objListView.PressedHeaderIndex = i;
						GdiNative.InvalidateRect(m.HWnd, IntPtr.Zero, 0);
						break;
					}
				}
			}

			if (objListView.AllowColumnSort && intMsg == WM_LBUTTONUP && !objListView.IsColumnResizing && !blnDoubleClicked)
			{
				int intClickedColumn = -1;
				objListView.PressedHeaderIndex = -1;
				// Only horizontal travel counts: pressing at X=100 and releasing at X=104 (4 px)
				// sorts, releasing at X=108 does not. ClickedHeaderIndex ends up -1 when the
				// pointer moved or was over no header.
				bool blnMoved = Math.Abs(ptMouse.X - ptMouseDown.X) > 5;
				if (!blnMoved)
				{
					for (int i = 0; i < objListView.Columns.Count; i++)
					{
						if (objListView.GetHeaderItemRect(i).Contains(ptMouse))
						{
							objListView.SortColumnIndex = i;
							intClickedColumn = i;
							ToggleSortOrder();
						}
					}
				}
				ptMouseDown = Point.Empty;
				GdiNative.InvalidateRect(m.HWnd, IntPtr.Zero, 0);
				objListView.ClickedHeaderIndex = intClickedColumn;
			}

			// Must come after the mouse-up sort check above, otherwise the release that follows a
			// double-click would sort.
			if (intMsg == WM_LBUTTONUP)
				blnDoubleClicked = false;

			if (intMsg == WM_PAINT && objListView.OwnerDrawHeader)
			{
				if (objListView.SuppressHeaderPaint)
					return;

				PaintBuffered(ref m);
				return;
			}

			if (intMsg == WM_SIZE && objListView.OwnerDrawHeader)
				ResizeBuffer();

			base.WndProc(ref m);
		}
		#endregion

		#region DRAWING
		/// <summary>
		/// The default header paints into the bitmap because the buffer's device context is passed
		/// in WParam; the finished bitmap is then drawn to the window in one step. An empty update
		/// rectangle skips drawing but still reaches EndPaint.
		/// </summary>
		private void PaintBuffered(ref Message m)
		{
			NativePaintStruct objPaint = default(NativePaintStruct);
			GdiNative.BeginPaint(this.Handle, ref objPaint);

			if (objPaint.rcPaint.Width != 0 && objPaint.rcPaint.Height != 0)
			{
				Graphics objGraph = Graphics.FromHdc(objPaint.hdc);
				if (objBufferCache == null)
					ResizeBuffer();

				if (objListView != null)
				{
					if (objListView != null && objListView.HeaderHotTracking && GdiNative.IsThemeActive())
						objBufferGraph.Clear(SystemColors.Control);
					else
						objBufferGraph.Clear(objListView.HeaderBackColor);
				}

				IntPtr hdcBuffer = objBufferGraph.GetHdc();
				m.WParam = hdcBuffer;
				base.WndProc(ref m);
				objBufferGraph.ReleaseHdc(hdcBuffer);

				Rectangle rcWindow = GdiNative.GetWindowBounds(this.Handle);
				objBufferCache.DrawHbitmap(objGraph, rcWindow, 0, 0);
			}

			GdiNative.EndPaint(this.Handle, ref objPaint);
		}
		#endregion

		#region UTILITY FUNCTIONS
		/// <summary>
		/// Cycles the order: None goes to Descending, Ascending to Descending, Descending to
		/// Ascending; the sort indicator is updated before Sort runs in every case.
		/// </summary>
		internal void ToggleSortOrder()
		{
			if (objListView.SortOrder == SortOrder.None)
			{
				objListView.SortOrder = SortOrder.Descending;
				objListView.UpdateSortIndicator();
				objListView.Sort();
				return;
			}

			if (objListView.SortOrder == SortOrder.Ascending)
				objListView.SortOrder = SortOrder.Descending;
			else
				objListView.SortOrder = SortOrder.Ascending;

			objListView.UpdateSortIndicator();
			objListView.Sort();
		}

		/// <summary>
		/// Rebuilds the buffer only when the client area is non-empty and its size differs from the
		/// current bitmap, releasing the old cache before replacing it.
		/// </summary>
		internal void ResizeBuffer()
		{
			Rectangle rcClient = GdiNative.GetClientBounds(this.Handle);
			if (rcClient.Width > 0 && rcClient.Height > 0)
			{
				if (objBufferCache != null && objBufferCache.GetBitmap() != null &&
					objBufferCache.GetBitmap().Width == rcClient.Width &&
					objBufferCache.GetBitmap().Height == rcClient.Height)
					return;

				if (objBufferCache != null)
					objBufferCache.Release();

				objBufferCache = new BitmapCache();
				objBufferGraph = objBufferCache.GetGraphics(rcClient.Width, rcClient.Height);
			}
		}
		#endregion
	}
}

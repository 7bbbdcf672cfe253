/*
 * Extends the Windows Forms list view and holds it in details view with full row selection. The
 * list body is painted through an off-screen bitmap, and cells and column headers are painted by
 * hand from custom-draw notifications handled in WndProc. In owner-data mode the rows come from
 * registered handlers, and a few window messages are routed past the base class. Colors live in
 * fields: OnPropertyChanged and OnSystemColorsChanged rebuild the shared brushes through
 * CreateBrushes, and the painting methods read them. OnHandleCreated stores the header handle, and
 * the header sizing and drawing methods need it. Other state the painting code reads includes
 * embedded child controls keyed by sub item, header and sub item icons, sort settings and line
 * counts.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Bands;
using Imaging;
using d;
using D;
using e;
using E;
using F;
using G;
using g;
using h;
using H;
using i;
using I;
using j;
using J;
using K;
using SetWindowPosFlags = k.SetWindowPosFlags;
using TextFormatFlags = k.TextFormatFlags;

namespace App.Controls
{
	/// <summary>
	/// List view that paints its own cells and column headers.
	/// </summary>
	public partial class ExtendedListView : ListView
	{
		#region Constants
		/// <summary>
		/// Side of the themed check box square drawn when HeaderHotTracking is on and visual styles
		/// are active; the text then moves right by this plus the 4-pixel gap.
		/// </summary>
		private const int CheckBoxSize = 13;
		/// <summary>
		/// Gap between header text and the sort arrow. It is also the distance from the right edge
		/// used when an arrow would overflow the header.
		/// </summary>
		private const int ArrowSpacing = 15;
		/// <summary>
		/// Width of the rectangle a sort arrow is drawn in, and the width kept free for it in a
		/// left or centered sort header.
		/// </summary>
		private const int ArrowWidth = 12;
		/// <summary>
		/// Bytes allocated for text read back from the list and header controls.
		/// </summary>
		private const int TextBufferSize = 1024;
		/// <summary>
		/// Extra pixels added below each line of a multi-line cell or header before the next line
		/// starts.
		/// </summary>
		private const int LineSpacing = 1;
		/// <summary>
		/// Room kept to the right of a sort arrow. An arrow that would end inside it is moved left,
		/// and the header text loses this many pixels.
		/// </summary>
		private const int ArrowMargin = 3;
		/// <summary>
		/// Icon side assumed when drawing from the background image list, for both vertical
		/// centering and the text shift.
		/// </summary>
		private const int IconSize = 16;
		#endregion

		#region Fields
		/// <summary>
		/// Delegates behind the Add and Remove methods below. The code invokes each one only when
		/// it is not null.
		/// </summary>
		private PropertyChangedHandler15 propertyChanged;
		private ImageIndexRequestHandler itemImageIndexRequested;
		private DrawSubItemHandler subItemPainting;
		/// <summary>
		/// Invoked from LVN_ODCACHEHINT with the first and last row of the range the control
		/// reports.
		/// </summary>
		private ColumnMovedHandler headerDivider;
		private GetSubItemTextHandler subItemTextRequested;
		private GetImageIndexHandler subItemImageRequested;
		/// <summary>
		/// Invoked from the begin-drag notifications to turn a row index into the ListViewItem that
		/// OnItemDrag reports. A null result raises no drag.
		/// </summary>
		private RetrieveVirtualItemHandler itemDrag;

		/// <summary>
		/// Mouse position over the header, set through HeaderMousePosition; IsMouseOverDivider
		/// hit-tests it.
		/// </summary>
		private Point headerMousePosition;
		/// <summary>
		/// Check box strip shared by every instance, loaded once by the static constructor.
		/// DrawSubItem uses it when checkBoxImages is null.
		/// </summary>
		private static ImageList defaultCheckBoxImages;
		/// <summary>
		/// Icon frames for column headers, indexed by the icon numbers stored with SetHeaderIcon.
		/// </summary>
		private ImageStrip headerImages;

		// Brushes
		private SolidBrush headerBackBrush;
		/// <summary>
		/// These brushes are recreated by CreateBrushes from the matching color fields and disposed
		/// in Dispose.
		/// </summary>
		private SolidBrush headerForeBrush;
		private SolidBrush headerPressedBrush;
		private SolidBrush oddRowForeBrush;
		private SolidBrush oddRowBackBrush;
		private SolidBrush evenRowForeBrush;
		private SolidBrush evenRowBackBrush;
		private SolidBrush selectedBackBrush;
		private SolidBrush selectedBorderBrush;
		private SolidBrush selectedUnfocusBackBrush;
		private SolidBrush selectedForeBrush;
		/// <summary>
		/// Brush for the sort-column highlight. CreateBrushes builds it from gridLineColor, not
		/// from sortColumnBackColor.
		/// </summary>
		private SolidBrush sortColumnBrush;

		private Font itemFont;
		private Font headerFont;
		/// <summary>
		/// Off-screen bitmap the size of the control. EnsureBuffer replaces it and bufferGraphics
		/// together, and PaintBuffered draws into it.
		/// </summary>
		private BitmapCache paintBuffer;
		private Graphics bufferGraphics;

		/// <summary>
		/// Zero until OnHandleCreated fetches the header child window. UpdateHeaderFont does
		/// nothing while it is zero.
		/// </summary>
		private IntPtr headerHandle = IntPtr.Zero;
		/// <summary>
		/// Native image list created once by CreateBackgroundImageList and used for item icons when
		/// backgroundImageEnabled is set.
		/// </summary>
		private IntPtr backgroundImageList = IntPtr.Zero;
		private bool backgroundImageEnabled = false;
		/// <summary>
		/// Index of the sorted column. PaintBackground skips the column highlight when it is -1 or
		/// greater than the column count.
		/// </summary>
		private int sortColumn = 0;
		/// <summary>
		/// Set after InitialSortColumn is assigned outside design mode, so later assignments are
		/// ignored.
		/// </summary>
		private bool initialSortColumnSet = false;
		private int initialSortColumn = 0;
		/// <summary>
		/// When set, OnColumnClick scrolls the first selected item into view.
		/// </summary>
		private bool ensureVisibleOnClick = false;
		/// <summary>
		/// The two flags below choose whether empty strings get special ordering in number and date
		/// columns, instead of being parsed.
		/// </summary>
		private bool handleEmptyNumbers = false;
		private bool handleEmptyDates = false;
		/// <summary>
		/// The three flags below put empty values before the others when true, and after them when
		/// false, in ascending order.
		/// </summary>
		private bool emptyNumbersFirst = true;
		private bool emptyDatesFirst = true;
		private bool emptyTextFirst = true;
		/// <summary>
		/// Draws flat headers with a one-pixel border in SortColumnBackColor instead of the raised
		/// 3D border.
		/// </summary>
		private bool checkBookStyle = false;
		/// <summary>
		/// In owner-data mode, enables the sort arrow and the sort-column highlight, which are
		/// otherwise skipped.
		/// </summary>
		private bool ownerDrawSelection = false;
		/// <summary>
		/// WndProc also uses this flag: it drops thumb-track scroll messages while the flag is
		/// true, and clears it for a moment to let a forwarded one through.
		/// </summary>
		private bool allowColumnResize = true;
		/// <summary>
		/// Owner-data (virtual) mode. CreateParams adds the owner-data style, and text, images and
		/// drag items come from the handlers.
		/// </summary>
		private bool ownerData = false;
		/// <summary>
		/// Row count given to the control with LVM_SETITEMCOUNT.
		/// </summary>
		private int virtualItemCount = 0;
		/// <summary>
		/// One list shared by every GetSelectedIndices call. It is cleared and refilled each time,
		/// so an earlier result changes too.
		/// </summary>
		private ArrayList selectedIndices = new ArrayList();
		/// <summary>
		/// Set in OnKeyDown when Up or Down is pressed while the first or last row is not selected;
		/// OnKeyUp then raises SelectedIndexChanged.
		/// </summary>
		private bool keySelectionPending = false;
		private HeaderWindow headerWindow = null;
		/// <summary>
		/// True between the begin-track and end-track header notifications. While it is set,
		/// FitLastColumn does nothing and the header draws no hot or pressed look.
		/// </summary>
		private bool columnTracking = false;
		/// <summary>
		/// Header indexes drawn hot or pressed, -1 for none. DrawHeaderItem clears the hot index
		/// after painting it once.
		/// </summary>
		private int hotHeaderIndex = -1;
		private int pressedHeaderIndex = -1;
		/// <summary>
		/// Custom check box images. When null, defaultCheckBoxImages is used.
		/// </summary>
		private ImageList checkBoxImages = null;
		/// <summary>
		/// When set, it paints selected cells with open sides between columns, unless alternate row
		/// colors are on.
		/// </summary>
		private GradientBorderPainter cellRenderer = null;
		/// <summary>
		/// Besides its name, this flag selects the themed check box drawing in DrawSubItem.
		/// </summary>
		private bool headerHotTracking = false;
		private bool visualStyleHeaders = false;
		/// <summary>
		/// Theme handles opened on first use by DrawSubItem and PaintHeader and closed in Dispose.
		/// </summary>
		private IntPtr buttonTheme = IntPtr.Zero;
		private IntPtr headerTheme = IntPtr.Zero;
		/// <summary>
		/// ColumnIcon entries, at most one per header index, maintained by SetHeaderIcon.
		/// </summary>
		private ArrayList headerIcons = new ArrayList();
		/// <summary>
		/// Header indexes whose divider drag is refused in WndProc's begin-track case.
		/// </summary>
		private ArrayList sortIgnoredHeaders = new ArrayList();
		/// <summary>
		/// ColumnSortInfo entries in order of registration. FindColumnFormat returns the first
		/// entry for the sorted column.
		/// </summary>
		private ArrayList columnFormats = new ArrayList();
		/// <summary>
		/// When true, OnSystemColorsChanged resets most colors to system colors.
		/// </summary>
		private bool useSystemColors = true;

		// Colors
		private Color headerBackColor = SystemColors.Control;
		private Color headerForeColor = SystemColors.ControlText;
		private Color headerPressedColor = ColorUtility.GetPressedColor();
		private Color oddRowForeColor = SystemColors.ControlText;
		/// <summary>
		/// Empty here; the constructor sets it to BackColor before CreateBrushes runs.
		/// </summary>
		private Color oddRowBackColor = Color.Empty;
		private Color evenRowForeColor = SystemColors.ControlText;
		private Color evenRowBackColor = ColorUtility.GetAlternateRowColor();
		private Color selectedItemBackColor = ColorUtility.GetSelectionColor();
		private Color selectedItemBorderColor = SystemColors.Highlight;
		private Color selectedItemUnfocusBackColor = SystemColors.Control;
		private Color selectedItemUnfocusForeColor = SystemColors.ControlText;
		/// <summary>
		/// Empty means selected text keeps the cell's own color.
		/// </summary>
		private Color selectedItemForeColor = Color.Empty;
		/// <summary>
		/// Color of the sort-column highlight brush. The GridLineColor property sets it.
		/// </summary>
		private Color gridLineColor = Color.FromArgb(247, 247, 247);
		private Color sortArrowColor = SystemColors.ControlDark;
		/// <summary>
		/// Empty means the SortColumnBackColor getter returns ControlDark.
		/// </summary>
		private Color sortColumnBackColor = Color.Empty;

		private SortOrder columnSortOrder = SortOrder.Ascending;
		private bool sortable = true;
		private bool highlightSortColumn = true;
		/// <summary>
		/// Sorter removed by DisableSorter and given back by RestoreSorter. It is kept afterwards,
		/// so RestoreSorter can run more than once.
		/// </summary>
		private ListViewItemComparer2 savedSorter = null;
		private ButtonStyle sortArrowStyle = ButtonStyle.Classic;
		/// <summary>
		/// Row with the focus state, tracked from item-changing notifications, or -1. DrawSubItem
		/// draws a focus rectangle on it when it is not selected.
		/// </summary>
		private int focusedRow = -1;
		private bool alternateRowColors = false;
		/// <summary>
		/// Maps a sub item's hash code to the ControlSlot holding the control embedded in that
		/// cell.
		/// </summary>
		private Hashtable embeddedControls = null;
		private bool autoFitLastColumn = false;
		/// <summary>
		/// Set on resize and paint. FitLastColumn acts only while it is true.
		/// </summary>
		private bool lastColumnNeedsFit = true;
		/// <summary>
		/// SubItemIcon entries matched by sub item reference.
		/// </summary>
		private ArrayList subItemIcons = new ArrayList();
		/// <summary>
		/// Image strip used for item and sub item icons. When it is set, UpdateSmallImageList also
		/// copies it into SmallImageList.
		/// </summary>
		private ImageStrip smallImages = null;
		/// <summary>
		/// Lines per header and per row. Values other than 1 change the height computed by
		/// UpdateHeaderFont and UpdateItemFont and the split limit used when drawing.
		/// </summary>
		private int headerLineCount = 1;
		private int rowLineCount = 1;
		/// <summary>
		/// When true, WM_PAINT and WM_ERASEBKGND skip base processing, and painting goes through
		/// PaintBuffered.
		/// </summary>
		private bool allowPaint = true;
		private bool autoResizeHeader = true;
		private TextWrapMode textWrapMode = TextWrapMode.Normal;
		/// <summary>
		/// Set between BeginHeaderUpdate and EndHeaderUpdate. While it is set, WndProc drops paint
		/// messages and OnSizeChanged leaves the buffers alone.
		/// </summary>
		private bool headerUpdating = false;
		/// <summary>
		/// Native font handles from ToHfont. Header text is measured with headerFontHandle, and
		/// cells use itemFontHandle when useNormalFont is set.
		/// </summary>
		private IntPtr itemFontHandle = IntPtr.Zero;
		private IntPtr headerFontHandle = IntPtr.Zero;
		private bool useNormalFont = false;
		/// <summary>
		/// When true, a click on an embedded control focuses the list and is passed on as a left
		/// button press.
		/// </summary>
		private bool clickToFocus = false;
		#endregion

		#region Event handler registration
		/// <summary>
		/// Synchronized instance methods lock on the list itself, so adding and removing handlers
		/// from different threads is serialized.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddPropertyChanged(PropertyChangedHandler15 value)
		{
			propertyChanged += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemovePropertyChanged(PropertyChangedHandler15 value)
		{
			propertyChanged -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddItemImageIndexRequested(ImageIndexRequestHandler value)
		{
			itemImageIndexRequested += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveItemImageIndexRequested(ImageIndexRequestHandler value)
		{
			itemImageIndexRequested -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddSubItemPainting(DrawSubItemHandler value)
		{
			subItemPainting += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveSubItemPainting(DrawSubItemHandler value)
		{
			subItemPainting -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddHeaderDivider(ColumnMovedHandler value)
		{
			headerDivider += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveHeaderDivider(ColumnMovedHandler value)
		{
			headerDivider -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddSubItemTextRequested(GetSubItemTextHandler value)
		{
			subItemTextRequested += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveSubItemTextRequested(GetSubItemTextHandler value)
		{
			subItemTextRequested -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddSubItemImageRequested(GetImageIndexHandler value)
		{
			subItemImageRequested += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveSubItemImageRequested(GetImageIndexHandler value)
		{
			subItemImageRequested -= value;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddItemDrag(RetrieveVirtualItemHandler value)
		{
			itemDrag += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveItemDrag(RetrieveVirtualItemHandler value)
		{
			itemDrag -= value;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Runs once per type. It loads the "CheckBox" bitmap from the resources, makes the color
		/// (0, 128, 128) transparent, and cuts the strip into 16x16 images; DrawSubItem draws image
		/// 1 for checked items and image 0 otherwise.
		/// </summary>
		static ExtendedListView()
		{
			defaultCheckBoxImages = new ImageList();
			defaultCheckBoxImages.ImageSize = new Size(16, 16);
			Assembly assembly = typeof(ExtendedListView).Assembly;
			ResourceManager rm = new ResourceManager("SharpLibrary.Resources.SortedListView", assembly);
			Bitmap bmp = (Bitmap)rm.GetObject("CheckBox");
			bmp.MakeTransparent(Color.FromArgb(0, 128, 128));
			defaultCheckBoxImages.Images.AddStrip(bmp);
		}

		/// <summary>
		/// Creates the list view in details mode with full row selection.
		/// </summary>
		public ExtendedListView()
		{
			// Painting stays native here: the control paints itself, and this class changes it
			// through WM_PAINT buffering and custom draw.
			SetStyle(ControlStyles.UserPaint, false);
			// These setters accept only these values, so the list cannot leave full row, details,
			// non-clickable header mode through them.
			FullRowSelectEnabled = true;
			ViewMode = View.Details;
			HeaderDisplayStyle = ColumnHeaderStyle.Nonclickable;
			embeddedControls = new Hashtable();
			// Must happen before CreateBrushes so the odd-row brush is built from a real color
			// instead of the empty initial value.
			oddRowBackColor = BackColor;
			itemFont = Control.DefaultFont;
			headerFont = Control.DefaultFont;
			// Native handles of the default font, used for header measuring and for normal-font
			// cell text before a font is assigned.
			itemFontHandle = itemFont.ToHfont();
			headerFontHandle = headerFont.ToHfont();
			CreateBrushes();
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Releases brushes, themes, native font handles, non-default fonts and the paint buffer.
		/// Control.DefaultFont is shared, so it is never disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeBrushes();
				if (buttonTheme != IntPtr.Zero)
					SettingsHelper.CloseTheme(buttonTheme);
				if (headerTheme != IntPtr.Zero)
					SettingsHelper.CloseTheme(headerTheme);
				if (itemFontHandle != IntPtr.Zero)
					GdiNative.DeleteObject(itemFontHandle);
				if (headerFontHandle != IntPtr.Zero)
					GdiNative.DeleteObject(headerFontHandle);
				if (itemFont != null && itemFont != Control.DefaultFont)
					itemFont.Dispose();
				if (headerFont != null && headerFont != Control.DefaultFont)
					headerFont.Dispose();
				if (paintBuffer != null)
					paintBuffer.Release();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// In owner-data mode, releasing Up or Down raises SelectedIndexChanged again when the
		/// first or last row is not selected, or when OnKeyDown recorded a pending selection.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (ownerData && virtualItemCount > 0)
			{
				if (e.KeyCode == Keys.Up)
				{
					// Up returns here, so only the Down branch falls through to the end.
					if (!IsItemSelected(0) || keySelectionPending)
					{
						OnSelectedIndexChanged(EventArgs.Empty);
						return;
					}
				}
				else if (e.KeyCode == Keys.Down)
				{
					if (!IsItemSelected(virtualItemCount - 1) || keySelectionPending)
						OnSelectedIndexChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Clears and then sets keySelectionPending for OnKeyUp. Example: pressing Down while the
		/// last row is not selected sets it to true.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (ownerData && virtualItemCount > 0)
			{
				keySelectionPending = false;
				if (e.KeyCode == Keys.Up)
				{
					if (!IsItemSelected(0))
					{
						keySelectionPending = true;
						return;
					}
				}
				else if (e.KeyCode == Keys.Down && !IsItemSelected(virtualItemCount - 1))
				{
					keySelectionPending = true;
				}
			}
		}

		/// <summary>
		/// A real destroy resets the virtual count; a handle recreation keeps it, because
		/// OnHandleCreated sends it again.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (!RecreatingHandle)
				VirtualItemCount = 0;
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Only runs when UseSystemColors is true. The odd row back color and the selected fore
		/// color are left as they are.
		/// </summary>
		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);
			if (useSystemColors)
			{
				headerBackColor = SystemColors.Control;
				headerForeColor = SystemColors.ControlText;
				headerPressedColor = ColorUtility.GetPressedColor();
				oddRowForeColor = SystemColors.ControlText;
				evenRowBackColor = ColorUtility.GetAlternateRowColor();
				evenRowForeColor = SystemColors.ControlText;
				selectedItemBackColor = ColorUtility.GetSelectionColor();
				selectedItemBorderColor = SystemColors.Highlight;
				selectedItemUnfocusBackColor = SystemColors.Control;
				selectedItemUnfocusForeColor = SystemColors.ControlText;
				sortArrowColor = SystemColors.ControlDark;
				CreateBrushes();
			}
		}

		/// <summary>
		/// Order matters: the header handle must be stored before UpdateItemFont and
		/// UpdateHeaderFont, which size the header and do nothing while it is zero.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// A new sorter is installed only on the first creation, so a recreated handle keeps
			// the current sorter.
			if (!RecreatingHandle && sortable)
				ListViewItemSorter = new ListViewItemComparer2(this);
			// The header of a list view is its child window with dialog ID 0.
			headerHandle = GdiNative.GetDlgItem(Handle, 0);
			headerWindow = new HeaderWindow(this);
			headerWindow.AssignHandle(headerHandle);
			// Fonts, embedded controls, the image strip and the virtual count were possibly set
			// before the handle existed, so they are applied here.
			UpdateItemFont(itemFont);
			UpdateHeaderFont(headerFont);
			AttachEmbeddedControls();
			if (smallImages != null && SmallImageList == null)
				UpdateSmallImageList();
			if (ownerData)
				UpdateVirtualItemCount();
		}

		/// <summary>
		/// Without scroll bars, the header window is stretched to the control's full width and
		/// keeps its height.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			if (!Scrollable)
			{
				Rectangle headerBounds = GetHeaderBounds();
				GdiNative.SetWindowPos(headerHandle, IntPtr.Zero, 0, 0, Width, headerBounds.Height,
					SetWindowPosFlags.NoMove | SetWindowPosFlags.NoZOrder);
			}
			base.OnSizeChanged(e);
			// Marks the last column for refitting on the next paint or header change.
			lastColumnNeedsFit = true;
			if (!headerUpdating)
			{
				// The paint buffers follow the new size, except during a header update.
				EnsureBuffer();
				if (headerWindow != null)
					headerWindow.ResizeBuffer();
			}
		}

		/// <summary>
		/// Message processing for painting, scrolling and notifications.
		/// </summary>
		protected override void WndProc(ref Message message)
		{
			// Cleared when base processing must be skipped or done elsewhere; base.WndProc then
			// runs once, before the switch at the end.
			bool callBase = true;
			// When BitmapUtility.CanProcessMessages returns false, the message gets base
			// processing and none of the handling below.
			if (!BitmapUtility.CanProcessMessages(this))
			{
				base.WndProc(ref message);
				return;
			}
			// In owner-data mode, LVM_GETNEXTITEM goes to base processing and WM_SETFOCUS goes to
			// DefWndProc, and both return before any other handling.
			if (ownerData)
			{
				if (message.Msg == 4108) // LVM_GETNEXTITEM
				{
					base.WndProc(ref message);
					return;
				}
				if (message.Msg == 7) // WM_SETFOCUS
				{
					DefWndProc(ref message);
					return;
				}
			}
			if (ownerData)
			{
				// Mouse moves are dropped entirely in owner-data mode.
				if (message.Msg == 512) // WM_MOUSEMOVE
					return;
				if (message.Msg == 277) // WM_VSCROLL
				{
					// Low word of wParam is the scroll code, high word the thumb position.
					// Example: wParam 0x00400004 gives code 4 and position 64.
					int code = (int)message.WParam & 65535;
					int position = ((int)message.WParam >> 16) & 65535;
					switch (code)
					{
						case 5: // SB_THUMBTRACK
							// While allowColumnResize is true, thumb-track messages are swallowed
							// with result 0.
							if (allowColumnResize)
							{
								message.Result = IntPtr.Zero;
								return;
							}
							break;
						case 4: // SB_THUMBPOSITION
							// A thumb-position message is re-sent as a thumb-track message with
							// the same position. The flag is false during the nested call, so that
							// message reaches base processing.
							bool saved = allowColumnResize;
							allowColumnResize = false;
							GdiNative.Send(message.HWnd, 277, GdiNative.MakeLong(5, position), (int)message.LParam);
							allowColumnResize = saved;
							message.Result = IntPtr.Zero;
							return;
					}
				}
				else if (message.Msg == 513) // WM_LBUTTONDOWN
				{
					// The base class handles the press first, then ProcessVirtualMouseDown gets
					// the same message.
					base.WndProc(ref message);
					ProcessVirtualMouseDown(ref message);
					return;
				}
			}
			if (message.Msg == 514 || message.Msg == 517) // WM_LBUTTONUP, WM_RBUTTONUP
			{
				// On button release, the private field "expectingMouseUp" of the type directly
				// above the runtime type is set to false by reflection. Any exception from that is
				// ignored.
				Type baseType = GetType().BaseType;
				try
				{
					ReflectionInvoker.SetField(baseType, this, "expectingMouseUp", new object[] { false });
				}
				catch (Exception)
				{
				}
			}
			if (allowPaint)
			{
				// With painting allowed, WM_PAINT is handled by PaintBuffered in the switch below,
				// and erasing is skipped so the buffer covers it.
				if (message.Msg == 15 || message.Msg == 20) // WM_PAINT, WM_ERASEBKGND
					callBase = false;
			}
			// During a header update, a column width change is processed and then the whole client
			// area is validated, so no repaint is queued until EndHeaderUpdate.
			if (message.Msg == 4126 && headerUpdating) // LVM_SETCOLUMNWIDTH
			{
				base.WndProc(ref message);
				NativeRect clientRect = global::Imaging.RectangleConverter.ToEdgeRectangle(ClientRectangle);
				GdiNative.ValidateRect(Handle, ref clientRect);
				return;
			}
			if (headerUpdating)
			{
				// While the header is updating, paint, erase and non-client paint messages are
				// dropped without reaching the base class.
				if (message.Msg == 15 || message.Msg == 20 || message.Msg == 133) // WM_NCPAINT
					return;
			}
			// In owner-data mode, reflected notifications go to DefWndProc instead of the base
			// class; the switch below still acts on them.
			if (ownerData && message.Msg == 8270) // reflected WM_NOTIFY
			{
				DefWndProc(ref message);
				callBase = false;
			}
			if (callBase)
				base.WndProc(ref message);

			switch (message.Msg)
			{
				case 15: // WM_PAINT
					// Before each paint, controls whose rows left the item area are hidden, and
					// the last column is refitted when AutoFitLastColumn is on.
					HideOffscreenEmbeddedControls();
					if (autoFitLastColumn)
					{
						lastColumnNeedsFit = true;
						FitLastColumn();
					}
					if (allowPaint)
						PaintBuffered(ref message);
					break;
				case 256: // WM_KEYDOWN
				case 277: // WM_VSCROLL
				case 522: // WM_MOUSEWHEEL
					// Keys, scroll bar and wheel can scroll rows, so controls whose cells moved
					// out of view are hidden.
					HideScrolledControls(ref message);
					break;
				case 78: // WM_NOTIFY from the header
				{
					// Header notifications, read as NMHEADER. The codes are the wide-character
					// versions.
					NMHEADER header = (NMHEADER)message.GetLParam(typeof(NMHEADER));
					switch (header.hdr.code)
					{
						case -326: // HDN_BEGINTRACKW
							// Returning 1 refuses the divider drag for headers added with
							// AddHeaderSortIgnore and, with AutoFitLastColumn on, for the last
							// displayed column.
							if (sortIgnoredHeaders.Contains(header.iItem) || autoFitLastColumn && header.iItem == GetLastColumn())
							{
								message.Result = (IntPtr)1;
								return;
							}
							ColumnTracking = true;
							break;
						case -327: // HDN_ENDTRACKW
							// After a drag, the last column is refitted, a list with embedded
							// controls is repainted so they follow the new widths, and hot and
							// pressed states are cleared.
							ColumnTracking = false;
							if (autoFitLastColumn)
								FitLastColumn();
							if (embeddedControls.Count > 0)
								Invalidate();
							HotHeaderIndex = -1;
							PressedHeaderIndex = -1;
							break;
						case -12: // NM_CUSTOMDRAW
							HandleHeaderCustomDraw(ref message);
							break;
					}
					break;
				}
				case 8270: // reflected WM_NOTIFY
				{
					NMHDR hdr = (NMHDR)message.GetLParam(typeof(NMHDR));
					switch (hdr.code)
					{
						case -177: // LVN_GETDISPINFOW
							OnGetDispInfo(ref message);
							break;
						case -113: // LVN_ODCACHEHINT
							// The row range is passed to the handlers added with AddHeaderDivider.
							NMLVCACHEHINT hint = (NMLVCACHEHINT)message.GetLParam(typeof(NMLVCACHEHINT));
							int from = hint.iFrom;
							int to = hint.iTo;
							if (headerDivider != null)
								headerDivider(this, from, to);
							break;
						case -111: // LVN_BEGINRDRAG
							OnBeginDrag(MouseButtons.Right, ref message);
							break;
						case -109: // LVN_BEGINDRAG
							OnBeginDrag(MouseButtons.Left, ref message);
							break;
						case -100: // LVN_ITEMCHANGING
							// Item-changing notifications feed the focused-row tracking in
							// OnItemChanged.
							OnItemChanged(ref message);
							break;
						case -12: // NM_CUSTOMDRAW
							HandleListCustomDraw(ref message);
							break;
					}
					break;
				}
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (!HideSelection)
			{
				// Redraw any selected items
				foreach (int index in SelectedIndices)
					InvalidateRow(index);
			}
		}

		/// <summary>
		/// With EnsureVisibleOnClick on, the first selected item is scrolled into view after the
		/// base click handling.
		/// </summary>
		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick(e);
			if (ensureVisibleOnClick && SelectedItems.Count > 0)
			{
				ListViewItem item = SelectedItems[0];
				item.EnsureVisible();
			}
		}

		/// <summary>
		/// The stored cell font is put back into base.Font and then reassigned through the Font
		/// setter. itemFont is set to DefaultFont in between, so the setter's inequality check
		/// passes and it runs its full update, unless the stored font was DefaultFont itself.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			if (itemFont != null)
			{
				base.Font = itemFont;
				Font font = itemFont;
				itemFont = Control.DefaultFont;
				this.Font = font;
			}
		}
		#endregion

		#region Protected virtual methods
		/// <summary>
		/// Asks the registered handler for the image index of an item.
		/// </summary>
		protected virtual int GetItemImageIndex(ListViewItem item)
		{
			// Without a handler the index is -1, and DrawSubItem then draws no item icon.
			if (itemImageIndexRequested != null)
				return itemImageIndexRequested(this, item);
			return -1;
		}

		/// <summary>
		/// Raised whenever a property changes.
		/// </summary>
		protected virtual void OnPropertyChanged(ListViewProperty property)
		{
			// Handlers run first, then brushes are rebuilt for color properties, then the list is
			// repainted. Every property setter in this class that raises a change ends up here.
			if (propertyChanged != null)
				propertyChanged(this, property);
			if (IsBrushProperty(property))
				CreateBrushes();
			Invalidate();
		}

		/// <summary>
		/// Compares two texts; empty texts are placed as EmptyTextFirst says.
		/// </summary>
		protected virtual int CompareTextItems(string string1, string string2, SortOrder sortOrder)
		{
			// Empty texts are ordered before the others when EmptyTextFirst is true. Example: ("",
			// "b") gives -1 ascending, +1 descending. Two empty texts give -1, not 0.
			int result = 0;
			if (string1 == string.Empty || string2 == string.Empty)
			{
				result = string1 != string.Empty ? 1 : -1;
				if (!EmptyTextFirst)
					result *= -1;
			}
			else
			{
				// string.Compare uses the current culture and is case sensitive.
				result = string.Compare(string1, string2);
			}
			if (sortOrder == SortOrder.Descending)
				result *= -1;
			return result;
		}

		/// <summary>
		/// Compares two numbers written in the input language's format.
		/// </summary>
		protected virtual int CompareNumericItems(string string1, string string2, SortOrder sortOrder)
		{
			// Numbers are parsed with the number format of the current input language, so "1,5" is
			// one and a half under a comma-decimal culture.
			CultureInfo ci = InputLanguage.CurrentInputLanguage.Culture;
			int result = 0;
			// Without HandleEmptyNumbers, an empty string reaches float.Parse, which throws a
			// FormatException.
			if (handleEmptyNumbers && (string1 == string.Empty || string2 == string.Empty))
			{
				result = string1 != string.Empty ? 1 : -1;
				if (!EmptyNumbersFirst)
					result *= -1;
			}
			else
			{
				// Text that is not a number in that culture also throws from float.Parse.
				float number1 = float.Parse(string1, ci.NumberFormat);
				float number2 = float.Parse(string2, ci.NumberFormat);
				result = number1.CompareTo(number2);
			}
			if (sortOrder == SortOrder.Descending)
				result *= -1;
			return result;
		}

		/// <summary>
		/// Compares two dates written in the input language's format.
		/// </summary>
		protected virtual int CompareDateItems(string string1, string string2, SortOrder sortOrder)
		{
			// Dates are parsed with the date format of the current input language. An empty string
			// without HandleEmptyDates, or an unparsable text, makes DateTime.Parse throw.
			CultureInfo ci = InputLanguage.CurrentInputLanguage.Culture;
			int result = 0;
			if (handleEmptyDates && (string1 == string.Empty || string2 == string.Empty))
			{
				result = string1 != string.Empty ? 1 : -1;
				if (!EmptyDatesFirst)
					result *= -1;
			}
			else
			{
				DateTime time1 = DateTime.Parse(string1, ci.DateTimeFormat);
				DateTime time2 = DateTime.Parse(string2, ci.DateTimeFormat);
				result = DateTime.Compare(time1, time2);
			}
			if (sortOrder == SortOrder.Descending)
				result *= -1;
			return result;
		}

		/// <summary>
		/// Handles the custom draw of one sub item.
		/// </summary>
		protected virtual void DispatchCustomDraw(ref Message m)
		{
			// The override point for sub item custom draw. HandleListCustomDraw calls it for every
			// sub item prepaint stage.
			DrawSubItem(ref m);
		}

		/// <summary>
		/// Lets a handler paint the text of a sub item.
		/// </summary>
		protected virtual void OnSubItemPaint(Graphics g, ListViewItem.ListViewSubItem subItem, Rectangle bounds, int row, int col, out bool handled)
		{
			// A handler that sets handled to true replaces the default text drawing for that line
			// or cell. Background, icons and focus rectangle are still drawn.
			handled = false;
			if (subItemPainting != null)
				subItemPainting(this, g, subItem, bounds, row, col, out handled);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Selected indices of the virtual list.
		/// </summary>
		public ArrayList VirtualSelectedIndices
		{
			// In owner-data mode the list is filled from the control. Otherwise it comes back
			// empty. It is the same shared list on every call.
			get { return GetSelectedIndices(); }
		}

		public bool BackgroundImageEnabled
		{
			get { return backgroundImageEnabled; }
			set
			{
				// Turning it on creates the native image list once, which also forces the window
				// handle to be created. Turning it off keeps the list.
				if (backgroundImageEnabled != value)
				{
					backgroundImageEnabled = value;
					CreateBackgroundImageList();
					OnPropertyChanged(ListViewProperty.BackgroundImageEnabled);
				}
			}
		}

		public bool AllowColumnResize
		{
			get { return allowColumnResize; }
			set
			{
				if (allowColumnResize != value)
				{
					allowColumnResize = value;
					OnPropertyChanged(ListViewProperty.AllowColumnResize);
				}
			}
		}

		public bool OwnerDrawSelection
		{
			get { return ownerDrawSelection; }
			set
			{
				if (ownerDrawSelection != value)
				{
					ownerDrawSelection = value;
					OnPropertyChanged(ListViewProperty.OwnerDrawSelection);
				}
			}
		}

		/// <summary>
		/// Number of items of the virtual list.
		/// </summary>
		public int VirtualItemCount
		{
			get { return virtualItemCount; }
			set
			{
				// The count goes to the control right away only when the handle exists.
				// OnHandleCreated sends it otherwise.
				if (virtualItemCount != value)
				{
					virtualItemCount = value;
					if (IsHandleCreated)
						UpdateVirtualItemCount();
					OnPropertyChanged(ListViewProperty.VirtualItemCount);
				}
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// LVS_OWNERDATA is read when the handle is created. The OwnerDraw setter only
				// raises a property change.
				if (ownerData)
					cp.Style |= 4096; // LVS_OWNERDATA
				return cp;
			}
		}

		/// <summary>
		/// Items are requested on demand instead of being stored.
		/// </summary>
		public new bool OwnerDraw
		{
			get { return ownerData; }
			set
			{
				if (ownerData != value)
				{
					ownerData = value;
					OnPropertyChanged(ListViewProperty.OwnerDraw);
				}
			}
		}

		public Color SortColumnBackColor
		{
			get
			{
				// An empty value reads back as ControlDark, the color DrawFlatHeader uses for its
				// border pen.
				if (sortColumnBackColor == Color.Empty)
					return SystemColors.ControlDark;
				return sortColumnBackColor;
			}
			set
			{
				if (sortColumnBackColor != value)
				{
					sortColumnBackColor = value;
					InvalidateHeader();
					OnPropertyChanged(ListViewProperty.SortColumnBackColor);
				}
			}
		}

		/// <summary>
		/// ShouldSerialize and Reset methods like this one tell the designer whether a property
		/// differs from its default and how to restore it.
		/// </summary>
		private bool ShouldSerializeSortColumnBackColor()
		{
			return sortColumnBackColor != Color.Empty;
		}

		private void ResetSortColumnBackColor()
		{
			SortColumnBackColor = Color.Empty;
		}

		public bool CheckBookStyle
		{
			get { return checkBookStyle; }
			set
			{
				if (checkBookStyle != value)
				{
					checkBookStyle = value;
					InvalidateHeader();
					OnPropertyChanged(ListViewProperty.CheckBookStyle);
				}
			}
		}

		public int SortColumn
		{
			get { return sortColumn; }
		}

		public GradientBorderPainter CellRenderer
		{
			get { return cellRenderer; }
			set
			{
				if (cellRenderer != value)
				{
					cellRenderer = value;
					OnPropertyChanged(ListViewProperty.CellRenderer);
				}
			}
		}

		public bool VisualStyleHeaders
		{
			get { return visualStyleHeaders; }
			set
			{
				if (visualStyleHeaders != value)
				{
					visualStyleHeaders = value;
					InvalidateHeader();
					OnPropertyChanged(ListViewProperty.VisualStyleHeaders);
				}
			}
		}

		public bool HeaderHotTracking
		{
			get { return headerHotTracking; }
			set
			{
				if (headerHotTracking != value)
				{
					headerHotTracking = value;
					OnPropertyChanged(ListViewProperty.HeaderHotTracking);
				}
			}
		}

		public bool ClickToFocus
		{
			get { return clickToFocus; }
			set
			{
				if (clickToFocus != value)
				{
					clickToFocus = value;
					OnPropertyChanged(ListViewProperty.ClickToFocus);
				}
			}
		}

		public bool EnsureVisibleOnClick
		{
			get { return ensureVisibleOnClick; }
			set
			{
				if (ensureVisibleOnClick != value)
				{
					ensureVisibleOnClick = value;
					OnPropertyChanged(ListViewProperty.EnsureVisibleOnClick);
				}
			}
		}

		public bool AutoResizeHeader
		{
			get { return autoResizeHeader; }
			set
			{
				if (autoResizeHeader != value)
				{
					autoResizeHeader = value;
					// Turning it on resizes the header's buffer at once if the header window
					// exists.
					if (headerWindow != null)
					{
						if (value)
							headerWindow.ResizeBuffer();
					}
					OnPropertyChanged(ListViewProperty.AutoResizeHeader);
				}
			}
		}

		public bool UseNormalFont
		{
			get { return useNormalFont; }
			set
			{
				if (useNormalFont != value)
				{
					useNormalFont = value;
					OnPropertyChanged(ListViewProperty.UseNormalFont);
				}
			}
		}

		public Color SortArrowColor
		{
			get { return sortArrowColor; }
			set
			{
				if (sortArrowColor != value)
				{
					sortArrowColor = value;
					InvalidateHeader();
					OnPropertyChanged(ListViewProperty.SortArrowColor);
				}
			}
		}

		private bool ShouldSerializeSortArrowColor()
		{
			return sortArrowColor != SystemColors.ControlDark;
		}

		private void ResetSortArrowColor()
		{
			SortArrowColor = SystemColors.ControlDark;
		}

		public ButtonStyle SortArrowStyle
		{
			get { return sortArrowStyle; }
			set
			{
				if (sortArrowStyle != value)
				{
					sortArrowStyle = value;
					InvalidateHeader();
					OnPropertyChanged(ListViewProperty.SortArrowStyle);
				}
			}
		}

		public TextWrapMode TextWrapModeSetting
		{
			get { return textWrapMode; }
			set
			{
				if (textWrapMode != value)
				{
					textWrapMode = value;
					OnPropertyChanged(ListViewProperty.TextWrapMode);
				}
			}
		}

		/// <summary>
		/// Full row selection; it can only be switched on.
		/// </summary>
		public bool FullRowSelectEnabled
		{
			get { return base.FullRowSelect; }
			set
			{
				// False is ignored, so full row selection stays on.
				if (value)
					base.FullRowSelect = value;
			}
		}

		/// <summary>
		/// View of the list; only the details view is accepted.
		/// </summary>
		public View ViewMode
		{
			get { return base.View; }
			set
			{
				// Other views are ignored, because the cell and header drawing here assumes
				// details view.
				if (value == View.Details)
					base.View = value;
			}
		}

		/// <summary>
		/// Header style; only non-clickable headers are accepted.
		/// </summary>
		public ColumnHeaderStyle HeaderDisplayStyle
		{
			get { return base.HeaderStyle; }
			set
			{
				if (value == ColumnHeaderStyle.Nonclickable)
					base.HeaderStyle = value;
			}
		}

		public bool UseSystemColors
		{
			get { return useSystemColors; }
			set
			{
				if (useSystemColors != value)
				{
					useSystemColors = value;
					OnPropertyChanged(ListViewProperty.UseSystemColors);
				}
			}
		}

		public bool AllowPaint
		{
			get { return allowPaint; }
			set
			{
				if (allowPaint != value)
				{
					allowPaint = value;
					OnPropertyChanged(ListViewProperty.AllowPaint);
				}
			}
		}

		/// <summary>
		/// Font of the cells.
		/// </summary>
		public override Font Font
		{
			// Falls back to the base font only while itemFont is null.
			get { return itemFont ?? base.Font; }
			set
			{
				if (itemFont != value)
				{
					// Null means the default font.
					if (value == null)
						value = Control.DefaultFont;
					// Redrawing is suspended while the row and header heights change, and
					// EndHeaderUpdate repaints once at the end.
					if (IsHandleCreated)
						BeginHeaderUpdate();
					itemFont = value;
					itemFontHandle = itemFont.ToHfont();
					UpdateItemFont(value);
					OnPropertyChanged(ListViewProperty.Font);
					// UpdateItemFont ends by sizing the header from the cell font, so the header
					// is sized again from its own font afterwards.
					UpdateHeaderFont(headerFont);
					InvalidateHeader();
					if (IsHandleCreated)
						EndHeaderUpdate();
				}
			}
		}

		private bool ShouldSerializeFont()
		{
			return itemFont != Control.DefaultFont;
		}

		/// <summary>
		/// Font of the column headers.
		/// </summary>
		public Font ApplyFont
		{
			get { return headerFont; }
			set
			{
				// Null is ignored, so the header always has a font.
				if (headerFont != value && value != null)
				{
					headerFont = value;
					headerFontHandle = headerFont.ToHfont();
					UpdateHeaderFont(value);
					OnPropertyChanged(ListViewProperty.HeaderFont);
					InvalidateHeader();
				}
			}
		}

		private bool ShouldSerializeApplyFont()
		{
			return headerFont != Control.DefaultFont;
		}

		private void ResetApplyFont()
		{
			ApplyFont = Control.DefaultFont;
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				// BackColor also sets the odd row back color and reports it as that property, so
				// the odd-row brush is rebuilt.
				if (base.BackColor != value)
				{
					oddRowBackColor = value;
					base.BackColor = value;
					OnPropertyChanged(ListViewProperty.CheckBookOddRowBackColor);
				}
			}
		}

		private bool ShouldSerializeBackColor()
		{
			return BackColor != SystemColors.Window;
		}

		private new void ResetBackColor()
		{
			BackColor = SystemColors.Window;
		}

		public Color GridLineColor
		{
			get { return gridLineColor; }
			set
			{
				if (gridLineColor != value)
				{
					gridLineColor = value;
					// Reported as SortedColumnBackColor, which IsBrushProperty lists, so
					// CreateBrushes rebuilds sortColumnBrush from this color.
					OnPropertyChanged(ListViewProperty.SortedColumnBackColor);
				}
			}
		}

		private bool ShouldSerializeGridLineColor()
		{
			return gridLineColor != Color.FromArgb(247, 247, 247);
		}

		private void ResetGridLineColor()
		{
			GridLineColor = Color.FromArgb(247, 247, 247);
		}

		/// <summary>
		/// Column sorted at start up; it can be set once outside the designer.
		/// </summary>
		public int InitialSortColumn
		{
			get { return initialSortColumn; }
			set
			{
				// Outside the designer only the first assignment counts. In design mode the flag
				// stays false, so the value can keep changing.
				if (!initialSortColumnSet)
				{
					initialSortColumn = value;
					if (!DesignMode)
						initialSortColumnSet = true;
					// Also becomes the current sort column.
					sortColumn = value;
					OnPropertyChanged(ListViewProperty.InitialSortColumn);
				}
			}
		}

		public ImageStrip HeaderImages
		{
			get { return headerImages; }
			set
			{
				if (headerImages != value)
				{
					headerImages = value;
					OnPropertyChanged(ListViewProperty.HeaderImages);
				}
			}
		}

		public Color HeaderBackColor
		{
			get { return headerBackColor; }
			set
			{
				if (headerBackColor != value)
				{
					headerBackColor = value;
					// Raises the change, which repaints the list; the header needs its own
					// invalidation because it is a separate window.
					OnPropertyChanged(ListViewProperty.HeaderBackColor);
					InvalidateHeader();
				}
			}
		}

		private bool ShouldSerializeHeaderBackColor()
		{
			return headerBackColor != SystemColors.Control;
		}

		private void ResetHeaderBackColor()
		{
			// The Reset methods of the header colors assign the field directly, so no property
			// change is raised and brushes are not rebuilt until the next one.
			headerBackColor = SystemColors.Control;
			InvalidateHeader();
		}

		public Color HeaderForeColor
		{
			get { return headerForeColor; }
			set
			{
				if (headerForeColor != value)
				{
					headerForeColor = value;
					OnPropertyChanged(ListViewProperty.HeaderForeColor);
					InvalidateHeader();
				}
			}
		}

		private bool ShouldSerializeHeaderForeColor()
		{
			return headerForeColor != SystemColors.ControlText;
		}

		private void ResetHeaderForeColor()
		{
			headerForeColor = SystemColors.ControlText;
			InvalidateHeader();
		}

		public Color HeaderPressedColor
		{
			get { return headerPressedColor; }
			set
			{
				if (headerPressedColor != value)
				{
					headerPressedColor = value;
					OnPropertyChanged(ListViewProperty.HeaderPressedColor);
				}
			}
		}

		private bool ShouldSerializeHeaderPressedColor()
		{
			return headerPressedColor != ColorUtility.GetPressedColor();
		}

		private void ResetHeaderPressedColor()
		{
			headerPressedColor = ColorUtility.GetPressedColor();
			InvalidateHeader();
		}

		public SortOrder ColumnSortOrder
		{
			get { return columnSortOrder; }
			set
			{
				if (columnSortOrder != value)
				{
					columnSortOrder = value;
					OnPropertyChanged(ListViewProperty.SortOrder);
				}
			}
		}

		public bool Sortable
		{
			get { return sortable; }
			set
			{
				if (sortable != value)
				{
					sortable = value;
					OnPropertyChanged(ListViewProperty.Sortable);
				}
			}
		}

		public bool HighlightSortColumn
		{
			get { return highlightSortColumn; }
			set
			{
				if (highlightSortColumn != value)
				{
					highlightSortColumn = value;
					OnPropertyChanged(ListViewProperty.HighlightSortColumn);
				}
			}
		}

		public bool AlternateRowColors
		{
			get { return alternateRowColors; }
			set
			{
				if (alternateRowColors != value)
				{
					alternateRowColors = value;
					OnPropertyChanged(ListViewProperty.AlternateRowColors);
				}
			}
		}

		public Color CheckBookOddRowBackColor
		{
			get { return oddRowBackColor; }
			set
			{
				if (oddRowBackColor != value)
				{
					oddRowBackColor = value;
					OnPropertyChanged(ListViewProperty.CheckBookOddRowBackColor);
				}
			}
		}

		private bool ShouldSerializeCheckBookOddRowBackColor()
		{
			return oddRowBackColor != BackColor;
		}

		private void ResetCheckBookOddRowBackColor()
		{
			CheckBookOddRowBackColor = BackColor;
		}

		public Color CheckBookOddRowForeColor
		{
			get { return oddRowForeColor; }
			set
			{
				if (oddRowForeColor != value)
				{
					oddRowForeColor = value;
					OnPropertyChanged(ListViewProperty.CheckBookOddRowForeColor);
				}
			}
		}

		private bool ShouldSerializeCheckBookOddRowForeColor()
		{
			return oddRowForeColor != SystemColors.ControlText;
		}

		private void ResetCheckBookOddRowForeColor()
		{
			CheckBookOddRowForeColor = SystemColors.ControlText;
		}

		public Color CheckBookEvenRowBackColor
		{
			get { return evenRowBackColor; }
			set
			{
				if (evenRowBackColor != value)
				{
					evenRowBackColor = value;
					OnPropertyChanged(ListViewProperty.CheckBookEvenRowBackColor);
				}
			}
		}

		private bool ShouldSerializeCheckBookEvenRowBackColor()
		{
			return evenRowBackColor != ColorUtility.GetAlternateRowColor();
		}

		private void ResetCheckBookEvenRowBackColor()
		{
			CheckBookEvenRowBackColor = ColorUtility.GetAlternateRowColor();
		}

		public Color CheckBookEvenRowForeColor
		{
			get { return evenRowForeColor; }
			set
			{
				if (evenRowForeColor != value)
				{
					evenRowForeColor = value;
					OnPropertyChanged(ListViewProperty.CheckBookEvenRowForeColor);
				}
			}
		}

		private bool ShouldSerializeCheckBookEvenRowForeColor()
		{
			return evenRowForeColor != SystemColors.ControlText;
		}

		private void ResetCheckBookEvenRowForeColor()
		{
			CheckBookEvenRowForeColor = SystemColors.ControlText;
		}

		/// <summary>
		/// Widens the last column so that it fills the list.
		/// </summary>
		public bool AutoFitLastColumn
		{
			get { return autoFitLastColumn; }
			set
			{
				if (autoFitLastColumn != value)
				{
					autoFitLastColumn = value;
					OnPropertyChanged(ListViewProperty.AutoFitLastColumn);
				}
			}
		}

		public bool HandleEmptyNumbers
		{
			get { return handleEmptyNumbers; }
			set
			{
				if (handleEmptyNumbers != value)
				{
					handleEmptyNumbers = value;
					OnPropertyChanged(ListViewProperty.HandleEmptyNumbers);
				}
			}
		}

		public bool HandleEmptyDates
		{
			get { return handleEmptyDates; }
			set
			{
				if (handleEmptyDates != value)
				{
					handleEmptyDates = value;
					OnPropertyChanged(ListViewProperty.HandleEmptyDates);
				}
			}
		}

		public bool EmptyNumbersFirst
		{
			get { return emptyNumbersFirst; }
			set
			{
				if (emptyNumbersFirst != value)
				{
					emptyNumbersFirst = value;
					OnPropertyChanged(ListViewProperty.EmptyNumbersFirst);
				}
			}
		}

		public bool EmptyDatesFirst
		{
			get { return emptyDatesFirst; }
			set
			{
				if (emptyDatesFirst != value)
				{
					emptyDatesFirst = value;
					OnPropertyChanged(ListViewProperty.EmptyDatesFirst);
				}
			}
		}

		public bool EmptyTextFirst
		{
			get { return emptyTextFirst; }
			set
			{
				if (emptyTextFirst != value)
				{
					emptyTextFirst = value;
					OnPropertyChanged(ListViewProperty.EmptyTextFirst);
				}
			}
		}

		public ImageStrip SmallImages
		{
			get { return smallImages; }
			set
			{
				if (smallImages != value)
				{
					smallImages = value;
					UpdateSmallImageList();
					OnPropertyChanged(ListViewProperty.SmallImages);
				}
			}
		}

		public int HeaderLineCount
		{
			get { return headerLineCount; }
			set
			{
				// Negative values are ignored; zero is accepted and also changes the height used
				// by UpdateHeaderFont.
				if (headerLineCount != value && value >= 0)
				{
					headerLineCount = value;
					UpdateHeaderFont(headerFont);
					OnPropertyChanged(ListViewProperty.HeaderLineCount);
				}
			}
		}

		public int RowLineCount
		{
			get { return rowLineCount; }
			set
			{
				// Negative values are ignored. Zero is accepted, and DrawSubItem then draws the
				// whole text as one line.
				if (rowLineCount != value && value >= 0)
				{
					rowLineCount = value;
					UpdateItemFont(itemFont);
					OnPropertyChanged(ListViewProperty.RowLineCount);
				}
			}
		}

		public Color SelectedItemBackColor
		{
			get { return selectedItemBackColor; }
			set
			{
				if (selectedItemBackColor != value)
				{
					selectedItemBackColor = value;
					OnPropertyChanged(ListViewProperty.SelectedItemBackColor);
				}
			}
		}

		private bool ShouldSerializeSelectedItemBackColor()
		{
			return selectedItemBackColor != ColorUtility.GetSelectionColor();
		}

		private void ResetSelectedItemBackColor()
		{
			SelectedItemBackColor = ColorUtility.GetSelectionColor();
		}

		public Color SelectedItemForeColor
		{
			get { return selectedItemForeColor; }
			set
			{
				if (selectedItemForeColor != value)
				{
					selectedItemForeColor = value;
					OnPropertyChanged(ListViewProperty.SelectedItemForeColor);
				}
			}
		}

		private bool ShouldSerializeSelectedItemForeColor()
		{
			return selectedItemForeColor != Color.Empty;
		}

		private void ResetSelectedItemForeColor()
		{
			SelectedItemForeColor = Color.Empty;
		}

		public Color SelectedItemBorderColor
		{
			get { return selectedItemBorderColor; }
			set
			{
				if (selectedItemBorderColor != value)
				{
					selectedItemBorderColor = value;
					OnPropertyChanged(ListViewProperty.SelectedItemBorderColor);
				}
			}
		}

		private bool ShouldSerializeSelectedItemBorderColor()
		{
			return selectedItemBorderColor != SystemColors.Highlight;
		}

		private void ResetSelectedItemBorderColor()
		{
			SelectedItemBorderColor = SystemColors.Highlight;
		}

		public Color SelectedItemUnfocusBackColor
		{
			get { return selectedItemUnfocusBackColor; }
			set
			{
				if (selectedItemUnfocusBackColor != value)
				{
					selectedItemUnfocusBackColor = value;
					OnPropertyChanged(ListViewProperty.SelectedItemUnfocusBackColor);
				}
			}
		}

		private bool ShouldSerializeSelectedItemUnfocusBackColor()
		{
			return selectedItemUnfocusBackColor != SystemColors.Control;
		}

		private void ResetSelectedItemUnfocusBackColor()
		{
			SelectedItemUnfocusBackColor = SystemColors.Control;
		}

		public Color SelectedItemUnfocusForeColor
		{
			get { return selectedItemUnfocusForeColor; }
			set
			{
				if (selectedItemUnfocusForeColor != value)
				{
					selectedItemUnfocusForeColor = value;
					OnPropertyChanged(ListViewProperty.SelectedItemUnfocusForeColor);
				}
			}
		}

		private bool ShouldSerializeSelectedItemUnfocusForeColor()
		{
			return selectedItemUnfocusForeColor != SystemColors.ControlText;
		}

		private void ResetSelectedItemUnfocusForeColor()
		{
			SelectedItemUnfocusForeColor = SystemColors.ControlText;
		}
		#endregion

		#region Internal properties
		internal IntPtr HeaderHandle
		{
			get { return headerHandle; }
		}

		internal int SortColumnIndex
		{
			get { return sortColumn; }
			set
			{
				// Repaints when visible so the sort-column highlight follows the change. No
				// property change is raised.
				sortColumn = value;
				if (Visible)
					Invalidate();
			}
		}

		internal bool HeaderUpdating
		{
			get { return headerUpdating; }
			set { headerUpdating = value; }
		}

		internal bool ColumnTracking
		{
			get { return columnTracking; }
			set { columnTracking = value; }
		}

		internal int HotHeaderIndex
		{
			get { return hotHeaderIndex; }
			set { hotHeaderIndex = value; }
		}

		internal int PressedHeaderIndex
		{
			get { return pressedHeaderIndex; }
			set { pressedHeaderIndex = value; }
		}

		internal Point HeaderMousePosition
		{
			get { return headerMousePosition; }
			set { headerMousePosition = value; }
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Selects or deselects a row and gives the list the focus.
		/// </summary>
		public void SetItemSelected(int index, bool selected)
		{
			try
			{
				// stateMask 2 limits the change to the selected bit, so focus and other states are
				// untouched.
				int state = selected ? 2 : 0; // LVIS_SELECTED
				LVITEM item = new LVITEM();
				item.mask = ListViewItemFlags.State;
				item.iItem = index;
				item.iSubItem = 0;
				item.state = state;
				item.stateMask = 2;
				// Any exception here is ignored, including one from creating the handle, and Focus
				// is then skipped.
				GdiNative.SendMessage(Handle, ListViewMessage.SetItemState, index, ref item);
				Focus();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Check whether the row is selected.
		/// </summary>
		public bool IsItemSelected(int rowIndex)
		{
			bool selected = false;
			try
			{
				// The state is masked to the selected bit, so any nonzero result means selected.
				// Failures count as not selected.
				int state = GdiNative.Send(Handle, 4140, rowIndex, 2); // LVM_GETITEMSTATE, LVIS_SELECTED
				selected = state != 0;
			}
			catch (Exception)
			{
			}
			return selected;
		}

		/// <summary>
		/// Stops redrawing until EndHeaderUpdate is called.
		/// </summary>
		public void BeginHeaderUpdate()
		{
			// Must be paired with EndHeaderUpdate. headerUpdating also makes WndProc drop paint
			// messages and OnSizeChanged leave the buffers alone.
			GdiNative.SendMessage(Handle, WindowMessages.SetRedraw, 0, 0);
			headerUpdating = true;
		}

		public void EndHeaderUpdate()
		{
			// Redrawing is switched back on, pending invalid regions are discarded, and the whole
			// list is invalidated once.
			GdiNative.SendMessage(Handle, WindowMessages.SetRedraw, 1, 0);
			GdiNative.ValidateRgn(Handle, IntPtr.Zero);
			headerUpdating = false;
			Invalidate();
		}

		/// <summary>
		/// Removes the item sorter and keeps it for RestoreSorter.
		/// </summary>
		public bool DisableSorter()
		{
			// ListViewItemSorter must be null or a ListViewItemComparer2, otherwise the cast
			// throws.
			ListViewItemComparer2 sorter = (ListViewItemComparer2)ListViewItemSorter;
			if (sorter != null)
			{
				ListViewItemSorter = null;
				savedSorter = sorter;
				return true;
			}
			return false;
		}

		public bool RestoreSorter()
		{
			if (savedSorter != null)
			{
				// Assigning the sorter back makes the list sort again.
				ListViewItemSorter = savedSorter;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Embed a control inside a sub item.
		/// </summary>
		/// <param name="subItem">The sub item to attach the control to.</param>
		/// <param name="control">The control to attach.</param>
		public void AddEmbeddedControl(ListViewItem.ListViewSubItem subItem, Control control)
		{
			if (subItem == null || control == null)
				throw new Exception("Invalid parameter");
			// The key is the sub item's hash code, so the same sub item cannot be added twice:
			// Hashtable.Add throws on a duplicate key.
			embeddedControls.Add(subItem.GetHashCode(), new ControlSlot(control));
			control.Click += new EventHandler(OnEmbeddedControlClick);
			control.DoubleClick += new EventHandler(OnEmbeddedControlDoubleClick);
			// The control joins the list's Controls hidden. DrawSubItem positions it and shows it
			// when its cell is painted.
			AttachEmbeddedControls();
			Invalidate();
		}

		/// <summary>
		/// Detach the embedded control from a sub item.
		/// </summary>
		public void RemoveEmbeddedControl(ListViewItem.ListViewSubItem subItem)
		{
			if (subItem == null)
				throw new Exception("Invalid parameter");
			// The control is hidden and its click handlers are removed. It stays in Controls and
			// is not disposed.
			ControlSlot slot = GetControlSlot(subItem);
			if (slot != null)
			{
				slot.Control.Click -= new EventHandler(OnEmbeddedControlClick);
				slot.Control.DoubleClick -= new EventHandler(OnEmbeddedControlDoubleClick);
				slot.Control.Visible = false;
			}
			embeddedControls.Remove(subItem.GetHashCode());
			Invalidate();
		}

		/// <summary>
		/// Dispose all embedded controls.
		/// </summary>
		public void ClearEmbeddedControls()
		{
			// The slots are copied first so disposing controls does not disturb the table while it
			// is read.
			int count = embeddedControls.Count;
			ControlSlot[] slots = new ControlSlot[count];
			ICollection values = embeddedControls.Values;
			values.CopyTo(slots, 0);
			for (int i = 0; i < count; i++)
			{
				ControlSlot slot = slots[i];
				if (slot.Control != null)
					slot.Control.Dispose();
			}
			embeddedControls.Clear();
		}

		/// <summary>
		/// Set the icon of a column header; -1 removes it.
		/// </summary>
		public void SetHeaderIcon(int headerIndex, int iconIndex)
		{
			int currentIcon;
			// An existing icon is changed or, for -1, removed. A new one is added only for an
			// index other than -1.
			if (TryGetHeaderIcon(headerIndex, out currentIcon))
			{
				ColumnIcon icon = null;
				foreach (ColumnIcon candidate in headerIcons)
				{
					if (candidate != null && candidate.HeaderIndex == headerIndex)
					{
						icon = candidate;
						break;
					}
				}
				if (iconIndex == -1)
					headerIcons.Remove(icon);
				else
					icon.IconIndex = iconIndex;
			}
			else if (iconIndex != -1)
			{
				headerIcons.Add(new ColumnIcon(headerIndex, iconIndex));
			}
			if (Visible)
				Invalidate();
		}

		/// <summary>
		/// Set the icon of a sub item; -1 removes it.
		/// </summary>
		public void SetSubItemIcon(ListViewItem.ListViewSubItem subItem, int iconIndex)
		{
			int position;
			// Matches by sub item reference, so a sub item holds at most one icon entry.
			if (TryGetSubItemIcon(subItem, out position))
			{
				SubItemIcon icon = (SubItemIcon)subItemIcons[position];
				if (iconIndex == -1)
					subItemIcons.Remove(icon);
				else
					icon.IconIndex = iconIndex;
			}
			else if (iconIndex != -1)
			{
				subItemIcons.Add(new SubItemIcon(subItem, iconIndex));
			}
			if (Visible)
				Invalidate();
		}

		/// <summary>
		/// -1 means the sub item has no icon.
		/// </summary>
		public int GetSubItemIcon(ListViewItem.ListViewSubItem subItem)
		{
			int position;
			if (TryGetSubItemIcon(subItem, out position))
			{
				SubItemIcon icon = (SubItemIcon)subItemIcons[position];
				return icon.IconIndex;
			}
			return -1;
		}

		/// <summary>
		/// The column of this header cannot be resized.
		/// </summary>
		public void AddHeaderSortIgnore(int headerIndex)
		{
			// The same index may be added more than once. Contains still finds it, and removal is
			// not offered.
			sortIgnoredHeaders.Add(headerIndex);
		}

		public void AddColumnSortIgnore(ColumnHeader colHeader)
		{
			sortIgnoredHeaders.Add(colHeader.Index);
		}

		public void SetColumnFormat(int columnIndex, ColumnAlignmentFormat format)
		{
			// A column added twice keeps its first format, because FindColumnFormat returns the
			// first match.
			columnFormats.Add(new ColumnSortInfo(columnIndex, format));
		}

		public void SetColumnFormatCallback(int columnIndex, ColumnAlignmentFormat format, ListViewItemComparer callBack)
		{
			columnFormats.Add(new ColumnSortInfo(columnIndex, format, callBack));
		}

		/// <summary>
		/// Bounds of a column header.
		/// </summary>
		public Rectangle GetHeaderRectangle(int index)
		{
			NativeRect rect = new NativeRect();
			// index is the header item index, not the display position. The returned rectangle is
			// in header client coordinates.
			GdiNative.SendMessage(headerHandle, 4615, index, ref rect); // HDM_GETITEMRECT
			return new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
		}

		public void SetDoubleBuffered(bool enable)
		{
			SetStyle(ControlStyles.ResizeRedraw, enable);
		}

		public void SetUserPaint(bool enable)
		{
			SetStyle(ControlStyles.StandardDoubleClick, enable);
		}

		/// <summary>
		/// Set the background color of the sub item at the specified position.
		/// </summary>
		public void SetSubItemBackColor(int row, int col, Color background)
		{
			// These setters do nothing in owner-data mode. Each reads the current values of the
			// other attributes and passes them to SetSubItemStyle. Row or column out of range
			// throws from the Items and SubItems indexers.
			if (ownerData)
				return;
			ListViewItem item = Items[row];
			ListViewItem.ListViewSubItem subItem = item.SubItems[col];
			SetSubItemStyle(row, col, background, subItem.ForeColor, subItem.Text, subItem.Font);
		}

		/// <summary>
		/// Set the foreground color of the sub item at the specified position.
		/// </summary>
		public void SetSubItemForeColor(int row, int col, Color foreground)
		{
			if (ownerData)
				return;
			ListViewItem item = Items[row];
			ListViewItem.ListViewSubItem subItem = item.SubItems[col];
			SetSubItemStyle(row, col, subItem.BackColor, foreground, subItem.Text, subItem.Font);
		}

		/// <summary>
		/// Set the background and foreground color of the sub item at the specified position.
		/// </summary>
		public void SetSubItemColors(int row, int col, Color background, Color foreground)
		{
			if (ownerData)
				return;
			ListViewItem item = Items[row];
			ListViewItem.ListViewSubItem subItem = item.SubItems[col];
			SetSubItemStyle(row, col, background, foreground, subItem.Text, subItem.Font);
		}

		/// <summary>
		/// Set the text and font of the sub item at the specified position.
		/// </summary>
		public void SetSubItemTextAndFont(int row, int col, string text, Font font)
		{
			if (ownerData)
				return;
			ListViewItem item = Items[row];
			ListViewItem.ListViewSubItem subItem = item.SubItems[col];
			SetSubItemStyle(row, col, subItem.BackColor, subItem.ForeColor, text, font);
		}

		/// <summary>
		/// Set the text of the sub item at the specified position.
		/// </summary>
		public void SetSubItemText(int row, int col, string text)
		{
			if (ownerData)
				return;
			ListViewItem item = Items[row];
			ListViewItem.ListViewSubItem subItem = item.SubItems[col];
			SetSubItemStyle(row, col, subItem.BackColor, subItem.ForeColor, text, subItem.Font);
		}

		/// <summary>
		/// Set the font of the sub item at the specified position.
		/// </summary>
		public void SetSubItemFontAt(int row, int col, Font font)
		{
			if (ownerData)
				return;
			ListViewItem item = Items[row];
			ListViewItem.ListViewSubItem subItem = item.SubItems[col];
			SetSubItemStyle(row, col, subItem.BackColor, subItem.ForeColor, subItem.Text, font);
		}

		/// <summary>
		/// Ask the list view to redraw the item.
		/// </summary>
		public void InvalidateItemRow(ListViewItem item)
		{
			// The first and last row of the redraw range are the same, so only this row is
			// redrawn.
			GdiNative.Send(Handle, 4117, item.Index, item.Index); // LVM_REDRAWITEMS
		}

		/// <summary>
		/// Order of every column.
		/// </summary>
		public ColumnPosition[] GetColumnPositions()
		{
			// Null when there are no columns. Each entry holds the display order of column i
			// together with i.
			if (Columns.Count == 0)
				return null;
			ColumnPosition[] positions = new ColumnPosition[Columns.Count];
			for (int i = 0; i < Columns.Count; i++)
			{
				LVCOLUMN column = new LVCOLUMN();
				column.mask = 32; // LVCF_ORDER
				ListViewMessage message = ListViewMessage.GetColumnA;
				// The wide-character message is used where OsCapabilities.IsUnicode says so.
				if (OsCapabilities.IsUnicode())
					message = ListViewMessage.GetColumnW;
				GdiNative.SendMessage(Handle, message, i, ref column);
				positions[i] = new ColumnPosition(column.iOrder, i);
			}
			return positions;
		}

		/// <summary>
		/// Restore the column order got from GetColumnPositions.
		/// </summary>
		public void SetColumnPositions(ColumnPosition[] columnPositions)
		{
			// Each column is put back at its stored display order, and the list is repainted once
			// at the end.
			foreach (ColumnPosition position in columnPositions)
			{
				LVCOLUMN column = new LVCOLUMN();
				column.mask = 32; // LVCF_ORDER
				column.iOrder = position.PhysicalPosition;
				ListViewMessage message = ListViewMessage.SetColumnA;
				if (OsCapabilities.IsUnicode())
					message = ListViewMessage.SetColumnW;
				GdiNative.SendMessage(Handle, message, position.LogicalPosition, ref column);
			}
			Invalidate();
		}

		/// <summary>
		/// Sort by the column and toggle the sort direction.
		/// </summary>
		public void SetSortColumn(int index)
		{
			// Out of range indexes and a non-sortable list are ignored. Before the handle exists
			// nothing happens, not even the sortColumn change being shown.
			if (index >= 0 && index < Columns.Count && Sortable)
			{
				sortColumn = index;
				if (headerWindow != null)
				{
					InvalidateHeader();
					headerWindow.ToggleSortOrder();
				}
			}
		}
		#endregion

		#region Private methods
		private void CreateBackgroundImageList()
		{
			// Created at most once, and only while the feature is on. Handle forces the window to
			// exist.
			if (backgroundImageList == IntPtr.Zero && backgroundImageEnabled)
			{
				backgroundImageList = BitmapUtility.CreateImageList(Handle, BackColor);
				GdiNative.Send(Handle, 4099, 1, (int)backgroundImageList); // LVM_SETIMAGELIST, LVSIL_SMALL
			}
		}

		private void OnBeginDrag(MouseButtons mouseButton, ref Message m)
		{
			// Only the row index of the notification is used.
			NMLISTVIEW info = (NMLISTVIEW)m.GetLParam(typeof(NMLISTVIEW));
			ListViewItem item = null;
			if (itemDrag != null)
				itemDrag(info.iItem, out item);
			if (item != null)
				OnItemDrag(new ItemDragEventArgs(mouseButton, item));
		}

		private void OnGetDispInfo(ref Message m)
		{
			// Copies the handler's text into the control's buffer and writes the structure back.
			NMLVDISPINFO info = (NMLVDISPINFO)m.GetLParam(typeof(NMLVDISPINFO));
			string text = null;
			if ((info.item.mask & ListViewItemFlags.Text) != 0 && subItemTextRequested != null)
			{
				subItemTextRequested(info.item.iItem, info.item.iSubItem, out text);
				if (text != null)
				{
					try
					{
						// The text is cut to cchTextMax - 1 characters plus a terminator. Example:
						// cchTextMax 260 and a 300-character text copy 259 characters and '\0'.
						// Errors are ignored and leave the buffer as it was.
						int length = Math.Min(info.item.cchTextMax - 1, text.Length);
						char[] buffer = new char[length + 1];
						text.CopyTo(0, buffer, 0, length);
						buffer[length] = '\0';
						Marshal.Copy(buffer, 0, info.item.pszText, buffer.Length);
						Marshal.StructureToPtr(info, m.LParam, false);
					}
					catch (Exception)
					{
					}
				}
			}
			if ((info.item.mask & ListViewItemFlags.Image) != 0)
			{
				// Without a handler, image 0 is reported.
				int imageIndex = 0;
				if (subItemImageRequested != null)
					subItemImageRequested(info.item.iItem, info.item.iSubItem, out imageIndex);
				info.item.iImage = imageIndex;
				Marshal.StructureToPtr(info, m.LParam, false);
			}
			m.Result = new IntPtr(0);
		}

		private void UpdateVirtualItemCount()
		{
			GdiNative.Send(Handle, 4143, virtualItemCount, 0); // LVM_SETITEMCOUNT
		}

		/// <summary>
		/// Hide the embedded controls whose cells scrolled out of the item area.
		/// </summary>
		private void HideScrolledControls(ref Message m)
		{
			// Hides a control whose recorded cell lies wholly above or wholly below the item area.
			// It is shown again when its cell is next painted.
			Rectangle area = GetItemsArea();
			foreach (DictionaryEntry entry in embeddedControls)
			{
				ControlSlot slot = (ControlSlot)entry.Value;
				Rectangle bounds = GetSubItemRectangle(slot.PhysicalIndex, slot.LogicalIndex);
				if (bounds.Bottom <= area.Top || bounds.Top >= area.Bottom)
					slot.Control.Visible = false;
			}
		}

		private Rectangle GetItemsArea()
		{
			// Client area minus the header, then moved down by the difference between the top
			// item's height and its top. Example: top item at 20 with height 17 moves the area
			// down 3 more pixels.
			Rectangle area = ClientRectangle;
			Rectangle headerBounds = GetHeaderBounds();
			area = new Rectangle(area.Left, area.Top + headerBounds.Height, area.Width, area.Height - headerBounds.Height);
			ListViewItem topItem = TopItem;
			if (topItem != null)
			{
				Rectangle topBounds = topItem.Bounds;
				int offset = Math.Abs(topBounds.Height - topBounds.Top);
				area = new Rectangle(area.Left, area.Top + offset, area.Width, area.Height - offset);
			}
			return area;
		}

		private void AttachEmbeddedControls()
		{
			foreach (DictionaryEntry entry in embeddedControls)
			{
				ControlSlot slot = (ControlSlot)entry.Value;
				Control control = slot.Control;
				// Controls are added only once the handle exists. OnHandleCreated calls this again
				// for those added earlier.
				if (!Controls.Contains(control) && IsHandleCreated)
				{
					control.Visible = false;
					Controls.Add(control);
				}
			}
		}

		private ControlSlot GetControlSlot(ListViewItem.ListViewSubItem subItem)
		{
			int key = subItem.GetHashCode();
			// Null when the sub item has no embedded control.
			return (ControlSlot)embeddedControls[key];
		}

		/// <summary>
		/// Set the colors, text and font of the sub item and redraw only its cell.
		/// </summary>
		private void SetSubItemStyle(int row, int col, Color background, Color foreground, string text, Font font)
		{
			if (ownerData)
				return;
			// Redrawing is off while the sub item changes, so the four assignments cause no
			// repaints.
			GdiNative.SendMessage(Handle, WindowMessages.SetRedraw, 0, 0);
			ListViewItem item = Items[row];
			ListViewItem.ListViewSubItem subItem = item.SubItems[col];
			// Without this the item's own style is used for all its sub items, and the new colors
			// and font would not show.
			item.UseItemStyleForSubItems = false;
			subItem.BackColor = background;
			subItem.ForeColor = foreground;
			subItem.Font = font;
			subItem.Text = text;
			// Invalid regions queued during the changes are dropped, and only this cell is
			// invalidated before redrawing is switched back on.
			GdiNative.ValidateRgn(Handle, IntPtr.Zero);
			Rectangle cellBounds = GetSubItemRectangle(row, col);
			NativeRect rect = global::Imaging.RectangleConverter.ToEdgeRectangle(cellBounds);
			GdiNative.InvalidateRect(Handle, ref rect, 0);
			GdiNative.SendMessage(Handle, WindowMessages.SetRedraw, 1, 0);
		}

		/// <summary>
		/// Fill the item area and the sorted column below the last row.
		/// </summary>
		private void PaintBackground(IntPtr hDC)
		{
			// Fills the rows area of the paint buffer with BackColor, then draws the sort-column
			// strip down to the control's bottom. Cells painted later by custom draw cover the
			// rows.
			Rectangle headerBounds = GetHeaderBounds();
			Rectangle area = new Rectangle(ClientRectangle.Left, ClientRectangle.Top + headerBounds.Height,
				ClientRectangle.Width, ClientRectangle.Height - headerBounds.Height);
			Graphics g = Graphics.FromHdc(hDC);
			using (Brush brush = new SolidBrush(BackColor))
				g.FillRectangle(brush, area);

			// The strip is skipped with alternate colors, without sorting or highlighting, for an
			// empty normal list, and in owner-data mode without OwnerDrawSelection.
			if (alternateRowColors || !Sortable || !highlightSortColumn)
				return;
			if (sortColumn == -1)
				return;
			if (sortColumn > Columns.Count)
				return;
			if (Items.Count == 0 && !ownerData)
				return;
			if (ownerData && !ownerDrawSelection)
				return;

			Rectangle columnRect;
			// For the last column the width comes from its header, because the sub item rectangle
			// may be narrower.
			if (sortColumn != 0)
			{
				if (sortColumn == Columns.Count - 1)
				{
					Rectangle headerRect = GetHeaderRectangle(sortColumn);
					Rectangle cellRect = GetSubItemRectangle(0, sortColumn);
					columnRect = new Rectangle(cellRect.Left, cellRect.Top, headerRect.Width, cellRect.Height);
				}
				else
				{
					columnRect = GetSubItemRectangle(0, sortColumn);
				}
			}
			else
			{
				// For column 0, whose sub item rectangle covers the whole row, the strip starts at
				// the header's left edge and one header height higher.
				columnRect = GetSubItemRectangle(0, sortColumn);
				Rectangle headerRect = GetHeaderRectangle(sortColumn);
				int width = columnRect.Left + headerRect.Width;
				columnRect = new Rectangle(headerRect.Left, columnRect.Top - headerRect.Height, width, Height);
			}
			if (gridLineColor == Color.Empty)
				gridLineColor = BackColor;
			// The strip never starts above the top of the control.
			if (columnRect.Y < 0)
				columnRect.Y = 0;
			g.FillRectangle(sortColumnBrush, columnRect.Left, columnRect.Top, columnRect.Width, Height);
		}

		private void OnItemChanged(ref Message m)
		{
			NMLISTVIEW info = (NMLISTVIEW)m.GetLParam(typeof(NMLISTVIEW));
			// Tracks only focus changes: a row that gains the focus state is stored and repainted,
			// and a loss clears the stored row and repaints it.
			if (info.iItem != -1 && info.uChanged != 0u)
			{
				// LVIF_STATE; new state focused
				if ((8u & info.uChanged) != 0u && info.uNewState == 1u)
				{
					focusedRow = info.iItem;
					InvalidateRow(focusedRow);
					return;
				}
				if ((8u & info.uChanged) != 0u && info.uNewState == 0u)
				{
					int previous = focusedRow;
					focusedRow = -1;
					if (previous != -1)
						InvalidateRow(previous);
				}
			}
		}

		private bool HandleListCustomDraw(ref Message m)
		{
			// Result 0 lets the control draw anything not handled below.
			m.Result = (IntPtr)0;
			NMCUSTOMDRAW draw = (NMCUSTOMDRAW)m.GetLParam(typeof(NMCUSTOMDRAW));
			// Custom-draw notifications from other windows are ignored.
			if ((IntPtr)draw.hdr.hwndFrom != Handle)
				return false;
			switch (draw.dwDrawStage)
			{
				case 1: // CDDS_PREPAINT
					// Asks for item notifications at the start of a paint cycle and for sub item
					// notifications at each item, so every cell reaches DispatchCustomDraw.
					m.Result = (IntPtr)32; // CDRF_NOTIFYITEMDRAW
					break;
				case 65537: // CDDS_ITEMPREPAINT
					m.Result = (IntPtr)32; // CDRF_NOTIFYSUBITEMDRAW
					break;
				case 196609: // CDDS_SUBITEM | CDDS_ITEMPREPAINT
					DispatchCustomDraw(ref m);
					break;
			}
			return false;
		}

		/// <summary>
		/// Paint one cell: background, check box, icons, embedded control and text.
		/// </summary>
		private void DrawSubItem(ref Message m)
		{
			NMLVCUSTOMDRAW draw = (NMLVCUSTOMDRAW)m.GetLParam(typeof(NMLVCUSTOMDRAW));
			int row = draw.nmcd.dwItemSpec;
			int physicalCol = draw.iSubItem;
			// logicalCol is the column index shown at display position physicalCol. Owner-data
			// text and image requests use physicalCol, and the sub item, header and alignment use
			// logicalCol.
			int logicalCol = GetColumnAtOrder(physicalCol);
			ListViewItem item = null;
			// In normal mode a row past the item count is skipped. In owner-data mode a temporary
			// item is built below.
			if (row >= Items.Count && !ownerData)
				return;
			if (!ownerData)
				item = Items[row];

			Rectangle bounds;
			// When column 0 is not shown first, the vertical extent comes from the sub item
			// rectangle and left and width from column 0's header, because column 0's own
			// rectangle covers the whole row.
			if (logicalCol == 0 && physicalCol != logicalCol)
			{
				bounds = GetSubItemRectangle(row, physicalCol);
				Rectangle headerRect = GetHeaderRectangle(logicalCol);
				bounds = new Rectangle(headerRect.Left, bounds.Top, headerRect.Width, bounds.Height);
			}
			else if (physicalCol == Columns.Count - 1)
			{
				// The last displayed column takes its width from the header, so the painted cell
				// matches the header width.
				bounds = GetSubItemRectangle(row, logicalCol);
				Rectangle headerRect = GetHeaderRectangle(logicalCol);
				bounds = new Rectangle(bounds.Left, bounds.Top, headerRect.Width, bounds.Height);
			}
			else
			{
				bounds = GetSubItemRectangle(row, logicalCol);
			}

			Graphics g = Graphics.FromHdc(draw.nmcd.hdc);
			ListViewItem drawItem = null;
			ListViewItem.ListViewSubItem subItem = null;
			int imageIndex = -1;
			// Owner-data cells use a temporary item and sub item filled from the text and image
			// handlers, so they have the default font and colors.
			if (ownerData)
			{
				drawItem = new ListViewItem();
				item = drawItem;
				subItem = new ListViewItem.ListViewSubItem();
				if (subItemTextRequested != null)
				{
					string requestedText;
					subItemTextRequested(row, physicalCol, out requestedText);
					subItem.Text = requestedText;
				}
				if (subItemImageRequested != null)
				{
					subItemImageRequested(row, physicalCol, out imageIndex);
					item.ImageIndex = imageIndex;
				}
			}
			else
			{
				drawItem = Items[row];
				// A row with fewer sub items than the column index has no cell to paint.
				if (logicalCol < Items[row].SubItems.Count)
					subItem = Items[row].SubItems[logicalCol];
			}
			// The result is still 0 from HandleListCustomDraw, so the control draws these cells
			// itself.
			if (subItem == null)
				return;
			if (bounds.Width <= 0)
				return;

			bool selected = IsRowSelected(row);
			Font font;
			Color backColor;
			Color foreColor;
			// Item-wide style is used when the item asks for it and always in owner-data mode.
			// Otherwise the sub item's own font and colors apply.
			if (drawItem.UseItemStyleForSubItems || ownerData)
			{
				font = drawItem.Font;
				backColor = drawItem.BackColor;
				foreColor = drawItem.ForeColor;
			}
			else
			{
				font = subItem.Font;
				backColor = subItem.BackColor;
				foreColor = subItem.ForeColor;
			}

			// A cell with an embedded control only positions the control.
			ControlSlot slot = GetControlSlot(subItem);
			if (slot != null)
			{
				// An embedded control that is null or disposed throws instead of being painted.
				if (slot.Control == null)
					throw new Exception("ListViewEx embedded control cannot be null.");
				if (slot.Control.IsDisposed)
					throw new Exception("ListViewEx embedded control was disposed.");
				using (SolidBrush brush = new SolidBrush(backColor))
					PaintSubItemBackground(g, row, logicalCol, physicalCol, bounds, backColor, brush, selected);
				Control control = slot.Control;
				// The control sits one pixel inside the cell. A combo box keeps its own height and
				// is centered vertically. Example: cell height 25 and combo height 21 give a top
				// offset of 2.
				Rectangle controlBounds = new Rectangle(bounds.Left + 1, bounds.Top + 1, bounds.Width - 2, bounds.Height - 2);
				ComboBox combo = control as ComboBox;
				if (combo == null)
				{
					// Bounds are assigned only on change, to avoid a layout pass on every paint.
					if (control.Bounds != controlBounds)
						control.Bounds = controlBounds;
				}
				else
				{
					int comboTop = bounds.Top + (bounds.Height - combo.Height) / 2;
					control.Bounds = new Rectangle(bounds.Left + 1, comboTop, bounds.Width - 2, combo.Bounds.Height);
				}
				IDrawable drawable = control as IDrawable;
				// While a column divider is being dragged, a control that implements IDrawable is
				// hidden and drawn as an image into the cell instead.
				if (drawable != null && ColumnTracking)
				{
					control.Visible = false;
					drawable.Draw(g, control.Bounds);
				}
				else if (!control.Visible)
				{
					control.Visible = true;
				}
				// The row and column are kept on the slot so the hiding methods can find the cell
				// after scrolling.
				slot.PhysicalIndex = row;
				slot.LogicalIndex = physicalCol;
				g.Dispose();
				Marshal.StructureToPtr(draw, m.LParam, true);
				// The cell under the control needs no text, so default drawing is skipped.
				m.Result = (IntPtr)4; // CDRF_SKIPDEFAULT
				return;
			}

			if (alternateRowColors)
			{
				// Row 0 counts as even. Only the text color is chosen here; PaintSubItemBackground
				// picks the row background.
				bool evenRow = row % 2 == 0;
				foreColor = evenRow ? evenRowForeColor : oddRowForeColor;
			}
			using (SolidBrush brush = new SolidBrush(backColor))
				PaintSubItemBackground(g, row, logicalCol, physicalCol, bounds, backColor, brush, selected);

			// The text is read back from the control. In owner-data mode the control gets it
			// through LVN_GETDISPINFO, which OnGetDispInfo answers.
			string text = GetSubItemText(row, logicalCol);
			TextFormatFlags measureFlags = TextFormatFlags.CalculateRectangle | TextFormatFlags.SingleLine;
			Size textSize;
			if (useNormalFont)
				textSize = GdiTextHelper.MeasureText(g, text, itemFontHandle, false);
			else
				textSize = GdiTextHelper.MeasureText(g, text, font, measureFlags, false);

			int gap = 4;
			// Centers the text vertically. Example: cell top 40, height 17 and text height 13 give
			// textTop 42.
			int textTop = bounds.Top + (bounds.Height - textSize.Height) / 2;
			Point textPos = Point.Empty;
			HorizontalAlignment align = HorizontalAlignment.Left;
			Rectangle clipBounds = bounds;
			// Right-aligned text also starts at left + gap. The Right flag set later does the
			// alignment inside the text rectangle.
			if (logicalCol < Columns.Count)
			{
				align = Columns[logicalCol].TextAlign;
				if (align == HorizontalAlignment.Left)
					textPos = new Point(bounds.Left + gap, textTop);
				else if (align == HorizontalAlignment.Center)
					textPos = new Point(bounds.Left + (bounds.Width - textSize.Width) / 2, textTop);
				else if (align == HorizontalAlignment.Right)
					textPos = new Point(bounds.Left + gap, textTop);
			}

			// State image
			bool hasStateImage = logicalCol == 0 && StateImageList != null && item.StateImageIndex != -1;
			// A state image is drawn here only when CheckBoxes is off. With check boxes, the state
			// list becomes the check box list below.
			if (hasStateImage && !CheckBoxes)
			{
				int stateTop = bounds.Top + (bounds.Height - StateImageList.ImageSize.Height) / 2;
				int stateLeft = bounds.Left + gap;
				ImageList stateImages = StateImageList;
				stateImages.Draw(g, stateLeft, stateTop, item.StateImageIndex);
				textPos.X += StateImageList.ImageSize.Width + gap;
				bounds.Width -= StateImageList.ImageSize.Width + gap;
			}

			// Space kept right of the text. It is dropped when an image was drawn or the text is
			// right aligned.
			int rightMargin = 8;
			bool imageDrawn = false;
			ImageList checkList = null;

			// Check box
			if (CheckBoxes && logicalCol == 0)
			{
				checkList = checkBoxImages;
				if (checkList == null)
					checkList = defaultCheckBoxImages;
				if (hasStateImage)
					checkList = StateImageList;
				// Image 1 is drawn for checked items and image 0 otherwise.
				int checkIndex = item.Checked ? 1 : 0;
				int checkTop = bounds.Top + (bounds.Height - checkList.ImageSize.Height) / 2;
				// Themed check boxes use the button theme and a 13-pixel square; a checked box
				// uses the state four places further in ArrowState.
				if (HeaderHotTracking && GdiNative.IsThemed())
				{
					checkTop = bounds.Top + (bounds.Height - CheckBoxSize) / 2;
					if (buttonTheme == IntPtr.Zero)
						buttonTheme = SettingsHelper.OpenTheme(Handle, "BUTTON");
					ArrowState state = ArrowState.Normal;
					if (!Enabled)
						state = ArrowState.Disabled;
					if (buttonTheme != IntPtr.Zero)
					{
						Rectangle checkRect = new Rectangle(bounds.Left + gap, checkTop, CheckBoxSize, CheckBoxSize);
						if (item.Checked)
							SettingsHelper.DrawBackground(buttonTheme, ButtonPart.CheckBox, g, checkRect, (ArrowState)((int)state + 4));
						else
							SettingsHelper.DrawBackground(buttonTheme, ButtonPart.CheckBox, g, checkRect, state);
					}
					// Text start and width move by the box plus the gap. Example: 13 + 4 moves the
					// text 17 pixels right.
					textPos.X += CheckBoxSize + gap;
					bounds.Width -= CheckBoxSize + gap;
				}
				else
				{
					g.DrawImage(checkList.Images[checkIndex], bounds.Left + gap, checkTop);
					textPos.X += checkList.ImageSize.Width + gap;
					bounds.Width -= checkList.ImageSize.Width + gap;
				}
				imageDrawn = true;
			}

			if (backgroundImageEnabled)
			{
				// The temporary owner-data item is reset before asking the handler; a stored item
				// is set only when its index changes, so painting does not invalidate it.
				if (ownerData)
					item.ImageIndex = -1;
				int requestedImage = GetItemImageIndex(item);
				if (item.ImageIndex != requestedImage)
					item.ImageIndex = requestedImage;
			}

			// Item and sub item icons
			if (logicalCol == 0 && item.ImageIndex != -1 &&
				(item.ImageList != null || smallImages != null || SmallImageList != null || backgroundImageEnabled))
			{
				if (backgroundImageEnabled)
				{
					// A 16-pixel icon is centered vertically and placed after any state image or
					// check box. Right-aligned text puts it at the right edge instead.
					int imageTop = bounds.Top + (bounds.Height - IconSize) / 2;
					int imageLeft = bounds.Left + gap;
					if (hasStateImage)
						imageLeft = bounds.Left + gap + StateImageList.ImageSize.Width + gap;
					else if (CheckBoxes && logicalCol == 0)
						imageLeft = bounds.Left + gap + checkList.ImageSize.Width + gap;
					if (align == HorizontalAlignment.Right)
						imageLeft = bounds.Right - gap - IconSize;
					IntPtr hdc = g.GetHdc();
					GdiNative.ImageListDrawEx(backgroundImageList, item.ImageIndex, hdc, imageLeft, imageTop, 0, 0,
						ImageListColor.None, ImageListColor.None, ImageListDrawFlags.Normal);
					g.ReleaseHdc(hdc);
					// Only left-aligned text moves past the icon; the width loses the icon in
					// every case.
					if (align == HorizontalAlignment.Left)
					{
						textPos.X += IconSize + gap;
						bounds.Width -= gap;
					}
					bounds.Width -= IconSize;
				}
				else
				{
					// The item's own image list wins. SmallImageList is used only when neither it
					// nor the strip exists, and the strip is used whenever it is set.
					ImageList images = item.ImageList;
					if (images == null && smallImages == null)
						images = SmallImageList;
					if (smallImages == null)
					{
						Image image = images.Images[item.ImageIndex];
						if (image != null)
						{
							DrawItemImage(g, ref bounds, image, gap, ref textPos, align, hasStateImage, logicalCol, checkList);
							imageDrawn = true;
						}
					}
					else if (item.ImageIndex < smallImages.Count)
					{
						DrawStripImage(g, ref bounds, gap, item.ImageIndex, ref textPos, align, hasStateImage, logicalCol, checkList);
						imageDrawn = true;
					}
				}
				// One more gap is taken from the width after any item icon branch.
				bounds.Width -= gap;
			}
			else if (logicalCol != 0 && align != HorizontalAlignment.Center)
			{
				// Sub item icons are clipped to the cell so they cannot spill into the next
				// column. Centered cells get no sub item icon.
				Region clip = new Region(clipBounds);
				g.Clip = clip;
				int iconPosition;
				if (smallImages != null && TryGetSubItemIcon(subItem, out iconPosition))
				{
					SubItemIcon icon = (SubItemIcon)subItemIcons[iconPosition];
					DrawStripImage(g, ref bounds, gap, icon.IconIndex, ref textPos, align, hasStateImage, logicalCol, checkList);
					imageDrawn = true;
				}
				else if (SmallImageList != null && TryGetSubItemIcon(subItem, out iconPosition))
				{
					SubItemIcon icon = (SubItemIcon)subItemIcons[iconPosition];
					DrawItemImage(g, ref bounds, SmallImageList.Images[icon.IconIndex], gap, ref textPos, align, hasStateImage, logicalCol, checkList);
					imageDrawn = true;
				}
				clip.Dispose();
			}

			if (imageDrawn || align == HorizontalAlignment.Right)
				rightMargin = 0;

			// Text
			Rectangle textBounds = new Rectangle(textPos.X, textPos.Y, bounds.Width - gap - rightMargin, bounds.Height);
			// Order of precedence: cell color, then the list's ForeColor, then the selected color,
			// then the unfocused selected color while the selection shows without focus, then gray
			// text when disabled.
			Color textColor = foreColor;
			if (textColor == Color.Empty)
				textColor = ForeColor;
			if (selected && selectedItemForeColor != Color.Empty)
				textColor = selectedItemForeColor;
			if (!HideSelection && !Focused)
			{
				if (selected && selectedItemUnfocusForeColor != Color.Empty)
					textColor = selectedItemUnfocusForeColor;
			}
			if (!Enabled)
				textColor = SystemColors.GrayText;

			TextFormatFlags flags = TextFormatFlags.WordEllipsis | TextFormatFlags.ModifyString | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
			if (align == HorizontalAlignment.Left)
			{
				flags |= TextFormatFlags.Left;
			}
			else if (align == HorizontalAlignment.Right)
			{
				// Right-aligned text wider than its space is drawn from the left. Otherwise it is
				// right-aligned and the box loses two gaps.
				if (textSize.Width > textBounds.Width)
				{
					flags |= TextFormatFlags.Left;
				}
				else
				{
					flags |= TextFormatFlags.Right;
					textBounds.Width -= gap * 2;
				}
			}
			else if (align == HorizontalAlignment.Center && textSize.Width > textBounds.Width)
			{
				// Centered text wider than its space is restarted at the left edge with a
				// recomputed rectangle.
				flags |= TextFormatFlags.Left;
				textPos = new Point(bounds.Left + gap, textTop);
				textBounds = new Rectangle(textPos.X, textPos.Y, bounds.Width - gap - rightMargin, bounds.Height);
			}

			// The split stops at rowLineCount pieces, so the last piece keeps any further
			// newlines. Example: "a\nb\nc" with 2 gives "a" and "b\nc". With 0 the result is empty
			// and the single-line branch draws the whole text.
			string[] lines = text.Split(new char[] { '\n' }, rowLineCount);
			bool multiLine = rowLineCount != 1 && lines.Length > 1;
			if (multiLine || (lines.Length == 1 && textWrapMode == TextWrapMode.Lines))
			{
				Point linePos = new Point(textBounds.Left, bounds.Top);
				// The block of lines is centered. Example: cell height 40, line height 13 and two
				// lines: 40 - (26 + 3) = 11, so the first line starts 5 pixels down and the second
				// 14 pixels lower.
				linePos.Y += (bounds.Height - (textSize.Height * rowLineCount + rowLineCount + 1)) / 2;
				foreach (string line in lines)
				{
					Size lineSize;
					if (useNormalFont)
						lineSize = GdiTextHelper.MeasureText(g, line, itemFontHandle, false);
					else
						lineSize = GdiTextHelper.MeasureText(g, line, font, measureFlags, false);

					if (align == HorizontalAlignment.Left)
					{
						linePos.X = textPos.X;
					}
					else if (align == HorizontalAlignment.Center)
					{
						linePos.X = bounds.Left + (bounds.Width - lineSize.Width) / 2;
					}
					else if (align == HorizontalAlignment.Right)
					{
						// In this loop a right-aligned line starts at left + gap and its flag
						// decides the side. Flags only gain bits, so once Left is added for one
						// line it stays for the lines after it.
						linePos.X = bounds.Left + gap;
						if (lineSize.Width > textBounds.Width)
							flags |= TextFormatFlags.Left;
						else
							flags |= TextFormatFlags.Right;
					}
					// When an image was drawn, each line is two gaps narrower.
					int iconSpace = 0;
					if (imageDrawn)
						iconSpace = gap * 2;
					Rectangle lineBounds = new Rectangle(linePos.X, linePos.Y, textBounds.Width - iconSpace, lineSize.Height);
					if (lineBounds.Width > 0)
					{
						bool handled = false;
						if (subItemPainting != null)
							OnSubItemPaint(g, subItem, lineBounds, row, physicalCol, out handled);
						if (!handled)
						{
							if (useNormalFont)
								GdiTextHelper.DrawText(g, line, itemFontHandle, lineBounds, textColor, flags);
							else
								GdiTextHelper.DrawText(g, line, font, lineBounds, textColor, flags);
						}
					}
					linePos.Y += lineSize.Height + LineSpacing;
				}
			}
			else if (textBounds.Width > 0)
			{
				bool handled = false;
				if (subItemPainting != null)
					OnSubItemPaint(g, subItem, textBounds, row, physicalCol, out handled);
				if (!handled)
				{
					if (useNormalFont)
						GdiTextHelper.DrawText(g, text, itemFontHandle, textBounds, textColor, flags);
					else
						GdiTextHelper.DrawText(g, text, font, textBounds, textColor, flags);
				}
			}

			// The focus rectangle is drawn only on the focused row when it is not selected and the
			// list or a child holds the focus. It is drawn for every cell of that row.
			if (ContainsFocus && focusedRow != -1 && focusedRow == row && !selected)
			{
				Rectangle focusRect = GetItemRectangle(focusedRow);
				ControlPaint.DrawFocusRectangle(g, focusRect, SelectedItemBorderColor, BackColor);
			}
			g.Dispose();
			Marshal.StructureToPtr(draw, m.LParam, true);
			m.Result = (IntPtr)4; // CDRF_SKIPDEFAULT
		}

		private void DrawItemImage(Graphics g, ref Rectangle drawRect, Image image, int imageToTextGap, ref Point pos,
			HorizontalAlignment textAlign, bool hasStateImageList, int logicalCol, ImageList checkBoxesImageList)
		{
			// Centers the image vertically and places it after any state image or check box, or at
			// the right edge for right-aligned text. The rectangle and text position are changed
			// through ref. Example: a 16-pixel image in left text moves the text 20 pixels right
			// and narrows the cell by 20.
			int top = drawRect.Top + (drawRect.Height - image.Height) / 2;
			int left = drawRect.Left + imageToTextGap;
			if (hasStateImageList)
				left = drawRect.Left + imageToTextGap + StateImageList.ImageSize.Width + imageToTextGap;
			else if (CheckBoxes && logicalCol == 0)
				left = drawRect.Left + imageToTextGap + checkBoxesImageList.ImageSize.Width + imageToTextGap;
			if (textAlign == HorizontalAlignment.Right)
				left = drawRect.Right - imageToTextGap - image.Width;
			g.DrawImage(image, left, top);
			if (textAlign == HorizontalAlignment.Left)
			{
				pos.X += image.Width + imageToTextGap;
				drawRect.Width -= imageToTextGap;
			}
			drawRect.Width -= image.Width;
		}

		private void DrawStripImage(Graphics g, ref Rectangle drawRect, int imageToTextGap, int imageIndex, ref Point pos,
			HorizontalAlignment textAlign, bool hasStateImageList, int logicalCol, ImageList checkBoxesImageList)
		{
			// Same layout as DrawItemImage, but the size comes from the strip's frame size and the
			// frame is drawn from smallImages.
			int top = drawRect.Top + (drawRect.Height - smallImages.FrameSize.Height) / 2;
			int left = drawRect.Left + imageToTextGap;
			if (hasStateImageList)
				left = drawRect.Left + imageToTextGap + StateImageList.ImageSize.Width + imageToTextGap;
			else if (CheckBoxes && logicalCol == 0)
				left = drawRect.Left + imageToTextGap + checkBoxesImageList.ImageSize.Width + imageToTextGap;
			if (textAlign == HorizontalAlignment.Right)
				left = drawRect.Right - imageToTextGap - smallImages.FrameSize.Width;
			smallImages.DrawFrameAt(g, left, top, imageIndex);
			if (textAlign == HorizontalAlignment.Left)
			{
				pos.X += smallImages.FrameSize.Width + imageToTextGap;
				drawRect.Width -= imageToTextGap;
			}
			drawRect.Width -= smallImages.FrameSize.Width;
		}

		/// <summary>
		/// Paint the background of a cell according to its selection state.
		/// </summary>
		private void PaintSubItemBackground(Graphics g, int row, int logicalCol, int physicalCol, Rectangle rc,
			Color subItemBackColor, SolidBrush subItemBackColorBrush, bool isRowSelected)
		{
			// Row height is cut by 2 pixels, or 3 with grid lines, so the selection fill leaves
			// the separating lines visible.
			int lastColumn = Columns.Count - 1;
			int heightReduce = 2;
			if (GridLines)
				heightReduce = 3;
			bool focused = true;
			BorderSide sides = BorderSide.None;
			// The renderer gets open sides between cells, so a selected row looks like one box:
			// the first cell has no right side and the last has no left side.
			if (cellRenderer != null)
			{
				if (!Focused || !Enabled)
					focused = false;
				if (physicalCol == 0)
					sides = BorderSide.Left | BorderSide.Top | BorderSide.Bottom;
				else if (physicalCol == Columns.Count - 1)
					sides = BorderSide.Top | BorderSide.Right | BorderSide.Bottom;
				else
					sides = BorderSide.Top | BorderSide.Bottom;
			}

			if (isRowSelected)
			{
				// A selected row gets the full selection look when the list is focused or
				// alternate colors are on. With alternate colors and no focus, it shows the row
				// color if HideSelection is set and the unfocused color if not.
				if (Focused || alternateRowColors)
				{
					if (!Focused && alternateRowColors && HideSelection)
					{
						PaintAlternateRow(g, rc, row);
					}
					else if (!Focused && alternateRowColors)
					{
						g.FillRectangle(selectedUnfocusBackBrush, rc.Left, rc.Top, rc.Width, rc.Height);
					}
					else
					{
						int offset = 0;
						// The first cell starts one pixel in when focused and the last cell is one
						// pixel narrower, leaving room for the border drawn below.
						if (physicalCol == 0 && Focused)
							offset = 1;
						int width = rc.Width;
						if (physicalCol == lastColumn)
							width--;
						if (cellRenderer != null && !alternateRowColors)
						{
							Rectangle cellRect = new Rectangle(rc.Left + offset, rc.Top + 1, width, rc.Height - heightReduce);
							cellRenderer.PaintWithSides(g, cellRect, focused, sides);
						}
						else
						{
							g.FillRectangle(selectedBackBrush, rc.Left + offset, rc.Top + 1, width, rc.Height - heightReduce);
						}
					}
					// The selection border is drawn around the whole row while painting the first
					// cell, with no renderer or with alternate colors.
					if ((cellRenderer == null || alternateRowColors) && (physicalCol == 0 && Focused))
					{
						Rectangle itemRect = GetItemRectangle(row);
						int bottomReduce = 1;
						if (GridLines)
							bottomReduce = 2;
						using (Pen pen = new Pen(selectedItemBorderColor))
							g.DrawRectangle(pen, itemRect.Left + 1, itemRect.Top, itemRect.Width - 2, itemRect.Height - bottomReduce);
					}
				}
				else
				{
					// Without focus, a visible selection uses the renderer or the unfocused brush.
					// With HideSelection, the row is painted as if it were not selected.
					if (!HideSelection)
					{
						if (cellRenderer != null)
						{
							Rectangle cellRect = new Rectangle(rc.Left, rc.Top, rc.Width, rc.Height);
							cellRenderer.PaintWithSides(g, cellRect, focused, sides);
							return;
						}
						g.FillRectangle(selectedUnfocusBackBrush, rc.Left, rc.Top, rc.Width, rc.Height);
						return;
					}
					PaintNormalBackground(g, rc, subItemBackColor, subItemBackColorBrush, row, logicalCol);
				}
			}
			else
			{
				if (alternateRowColors)
				{
					PaintAlternateRow(g, rc, row);
					return;
				}
				PaintNormalBackground(g, rc, subItemBackColor, subItemBackColorBrush, row, logicalCol);
			}
		}

		/// <summary>
		/// Row parity picks the brush, so row 0 uses the even-row color.
		/// </summary>
		private void PaintAlternateRow(Graphics g, Rectangle rc, int row)
		{
			bool evenRow = row % 2 == 0;
			Brush brush = null;
			if (evenRow)
				brush = evenRowBackBrush;
			else
				brush = oddRowBackBrush;
			g.FillRectangle(brush, rc.Left, rc.Top, rc.Width, rc.Height);
		}

		private void PaintNormalBackground(Graphics g, Rectangle rc, Color subItemBackColor, Brush subItemBackColorBrush, int row, int logicalCol)
		{
			// Sort-column cells use the highlight brush, and row 0's cell reaches 2 pixels higher.
			// In owner-data mode without OwnerDrawSelection nothing is filled, leaving the
			// BackColor PaintBackground put in the buffer.
			if (logicalCol == sortColumn && sortable && highlightSortColumn)
			{
				if (row == 0)
					rc = new Rectangle(rc.Left, rc.Top - 2, rc.Width, rc.Height + 2);
				bool paint = true;
				if (ownerData && !ownerDrawSelection)
					paint = false;
				if (paint)
				{
					PaintSortColumnBackground(g, rc);
					return;
				}
			}
			else
			{
				// A cell color different from BackColor uses the cell's brush; otherwise a new
				// BackColor brush fills it.
				if (subItemBackColor != BackColor)
				{
					g.FillRectangle(subItemBackColorBrush, rc.Left, rc.Top, rc.Width, rc.Height);
					return;
				}
				using (Brush brush = new SolidBrush(BackColor))
					g.FillRectangle(brush, rc.Left, rc.Top, rc.Width, rc.Height);
			}
		}

		private void PaintSortColumnBackground(Graphics g, Rectangle rc)
		{
			// Checks the same conditions as PaintNormalBackground before using the highlight
			// brush, so BackColor fills the cell otherwise.
			if (sortable && highlightSortColumn)
			{
				g.FillRectangle(sortColumnBrush, rc.Left, rc.Top, rc.Width, rc.Height);
				return;
			}
			using (Brush brush = new SolidBrush(BackColor))
				g.FillRectangle(brush, rc.Left, rc.Top, rc.Width, rc.Height);
		}

		private bool HandleHeaderCustomDraw(ref Message m)
		{
			// Header custom draw: item notifications are requested at prepaint, and each header
			// item is painted by DrawHeaderItem.
			m.Result = (IntPtr)0;
			NMCUSTOMDRAW draw = (NMCUSTOMDRAW)m.GetLParam(typeof(NMCUSTOMDRAW));
			if ((IntPtr)draw.hdr.hwndFrom != headerHandle)
				return false;
			switch (draw.dwDrawStage)
			{
				case 1: // CDDS_PREPAINT
					m.Result = (IntPtr)32; // CDRF_NOTIFYITEMDRAW
					break;
				case 65537: // CDDS_ITEMPREPAINT
					DrawHeaderItem(ref m);
					break;
			}
			return false;
		}

		/// <summary>
		/// Paint one column header: background, icon, sort arrow and text.
		/// </summary>
		private void DrawHeaderItem(ref Message m)
		{
			NMCUSTOMDRAW draw = (NMCUSTOMDRAW)m.GetLParam(typeof(NMCUSTOMDRAW));
			Graphics g = Graphics.FromHdc(draw.hdc);
			int index = draw.dwItemSpec;
			// The header rectangle is in header coordinates, so its top is normally 0, and the
			// vertical math below starts from 0.
			Rectangle bounds = GetHeaderRectangle(index);
			ArrowState state = ArrowState.Normal;
			int right = bounds.Left + bounds.Width;

			// Background
			bool painted = false;
			// The hot or pressed look is skipped while the mouse is over a divider or a column is
			// being dragged.
			if ((index == HotHeaderIndex || index == PressedHeaderIndex) && !IsMouseOverDivider() && !ColumnTracking)
			{
				if (visualStyleHeaders && GdiNative.IsThemed())
				{
					if (index == HotHeaderIndex)
						state = ArrowState.Hot;
					else if (index == PressedHeaderIndex)
						state = ArrowState.Pressed;
					PaintHeader(g, bounds, state);
				}
				else
				{
					g.FillRectangle(headerPressedBrush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
				}
				// The hot index is cleared after one paint, so the header must set it again to
				// keep the hot look.
				if (index == HotHeaderIndex)
				{
					HotHeaderIndex = -1;
					bounds.Inflate(-1, -1);
				}
				painted = true;
			}
			if (!painted)
			{
				if (visualStyleHeaders && GdiNative.IsThemed())
				{
					state = ArrowState.Normal;
					PaintHeader(g, bounds, state);
				}
				else if (headerBackColor == SystemColors.Control)
				{
					if (checkBookStyle)
						DrawFlatHeader(g, bounds, index);
					else
						ControlPaint.DrawBorder3D(g, bounds.Left, bounds.Top, bounds.Width, bounds.Height, Border3DStyle.RaisedInner, Border3DSide.All);
				}
				else if (checkBookStyle)
				{
					DrawFlatHeader(g, bounds, index);
				}
				else
				{
					g.FillRectangle(headerBackBrush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					Color light = ControlPaint.LightLight(headerBackColor);
					Color dark = ControlPaint.Dark(headerBackColor);
					BitmapUtility.DrawBorder3D(g, bounds, light, dark);
				}
			}

			int iconIndex = 0;
			bool hasIcon = headerIcons != null && TryGetHeaderIcon(index, out iconIndex);
			string text = GetHeaderText(index);
			TextFormatFlags measureFlags = TextFormatFlags.CalculateRectangle | TextFormatFlags.SingleLine;
			Size textSize = GdiTextHelper.MeasureText(g, text, headerFontHandle, false);
			int gap = 4;
			// Vertically centered text relative to the header's own top, which is 0.
			int textTop = (bounds.Height - textSize.Height) / 2;
			Point textPos = Point.Empty;
			HorizontalAlignment align = HorizontalAlignment.Left;
			Rectangle clipBounds = bounds;
			// The sort arrow is drawn only on a sortable list.
			bool isSortColumn = sortable && index == sortColumn;
			int arrowOverflow = 0;
			if (index < Columns.Count)
			{
				align = Columns[index].TextAlign;
				if (align == HorizontalAlignment.Left)
					textPos = new Point(bounds.Left + gap, textTop);
				else if (align == HorizontalAlignment.Center)
					textPos = new Point(bounds.Left + (bounds.Width - textSize.Width) / 2, textTop);
				else if (align == HorizontalAlignment.Right)
					textPos = new Point(bounds.Left + gap, textTop);
			}

			// Header icon
			bool drawIcon = true;
			// Header icons are clipped to the header. Centered headers get none.
			if (hasIcon && align != HorizontalAlignment.Center)
			{
				Region clip = new Region(clipBounds);
				g.Clip = clip;
				if (iconIndex != -1 && headerImages != null && iconIndex < headerImages.Count)
				{
					int iconTop = (bounds.Height - headerImages.FrameSize.Height) / 2;
					if (align == HorizontalAlignment.Left)
					{
						if (isSortColumn)
						{
							// The icon is dropped when it would not fit with the arrow. Example: a
							// 30-pixel header with a 16-pixel icon needs 4 + 16 + 12 + 3 = 35
							// pixels, so only the arrow is drawn.
							if (bounds.Left + gap + headerImages.FrameSize.Width + ArrowWidth + ArrowMargin > bounds.Right)
								drawIcon = false;
						}
						if (drawIcon)
						{
							headerImages.DrawFrameAt(g, bounds.Left + gap, iconTop, iconIndex);
							textPos.X += headerImages.FrameSize.Width + gap;
						}
					}
					else if (align == HorizontalAlignment.Right)
					{
						if (isSortColumn)
						{
							if (bounds.Left + gap + headerImages.FrameSize.Width + ArrowWidth + ArrowMargin > bounds.Right)
								drawIcon = false;
						}
						if (drawIcon)
							headerImages.DrawFrameAt(g, bounds.Right - (headerImages.FrameSize.Width + gap), iconTop, iconIndex);
					}
					// The width loses the icon whenever the index is valid, even when the icon was
					// dropped.
					bounds.Width -= headerImages.FrameSize.Width;
				}
				clip.Dispose();
			}

			// Sort arrow
			bool multiLine = false;
			// Header text is split at newlines into at most headerLineCount lines, the last
			// keeping any extra newlines.
			string[] lines = text.Split(new char[] { '\n' }, headerLineCount);
			if (headerLineCount != 1 && lines.Length > 1)
				multiLine = true;
			int arrowLeft = textPos.X;
			if (isSortColumn)
			{
				// The arrow follows the text. Example: header at 0, gap 4 and text 50 wide put the
				// arrow at 4 + 50 + 15 = 69.
				arrowLeft += textSize.Width + ArrowSpacing;
				if (align == HorizontalAlignment.Right)
				{
					// Right-aligned sort headers put the arrow before the text. Example: right
					// edge 200, text 50 and no icon give 200 - 4 - 50 - 27 = 119, and the text
					// then starts at 146.
					arrowLeft = right - gap - textSize.Width - (ArrowWidth + ArrowSpacing);
					if (hasIcon)
						arrowLeft -= headerImages.FrameSize.Width + gap;
					if (arrowLeft < bounds.Left + gap)
						arrowLeft = bounds.Left + gap;
					textPos.X = arrowLeft + ArrowWidth + ArrowSpacing;
					bounds.Width -= arrowLeft - bounds.Left + ArrowWidth + ArrowSpacing;
					if (hasIcon)
						bounds.Width += gap;
				}
				// With several lines, the arrow follows the widest line plus the spacing instead
				// of the single-line width.
				if (multiLine)
				{
					arrowLeft = textPos.X;
					int widest = 0;
					for (int i = 0; i < lines.Length; i++)
						widest = Math.Max(widest, GdiTextHelper.MeasureText(g, lines[i], headerFontHandle, false).Width + ArrowSpacing);
					if (align == HorizontalAlignment.Left)
					{
						arrowLeft += widest;
					}
					else if (align == HorizontalAlignment.Center)
					{
						// Centered: the arrow sits after the widest line centered in the header,
						// the spacing being counted once in widest.
						arrowLeft = bounds.Left + (right - bounds.Left - (widest - ArrowSpacing)) / 2 + widest;
					}
					else if (align == HorizontalAlignment.Right)
					{
						arrowLeft = right - gap;
						if (hasIcon)
							arrowLeft -= headerImages.FrameSize.Width + gap;
						arrowLeft -= widest + ArrowWidth;
						if (arrowLeft < bounds.Left + gap)
							arrowLeft = bounds.Left + gap;
					}
				}
				Rectangle arrowRect = new Rectangle(arrowLeft, bounds.Top, ArrowWidth, bounds.Height);
				// An arrow that would end inside the right margin is pulled back to right - 15,
				// and the text loses 3 more pixels.
				if (align != HorizontalAlignment.Right && arrowLeft + ArrowWidth + ArrowMargin > right)
				{
					arrowOverflow = ArrowMargin;
					arrowLeft = right - ArrowSpacing;
					arrowRect = new Rectangle(arrowLeft, bounds.Top, ArrowWidth, bounds.Height);
				}
				// In owner-data mode the arrow is drawn only with OwnerDrawSelection.
				// SortOrder.None draws the up arrow.
				if (!ownerData || ownerDrawSelection)
				{
					if (ColumnSortOrder == SortOrder.Ascending || ColumnSortOrder == SortOrder.None)
						DrawUpArrow(g, arrowRect);
					else
						DrawDownArrow(g, arrowRect);
				}
			}

			// Text
			int rightMargin = 8;
			int arrowSpace = ArrowWidth;
			// Room for the arrow is taken from the text only when the arrow follows the text.
			if (!isSortColumn || align == HorizontalAlignment.Right)
				arrowSpace = 0;
			// Example: a 120-pixel header, sorted and left aligned, without overflow leaves 120 -
			// 4 - 8 - 0 - 12 = 96 pixels of text.
			Rectangle textBounds = new Rectangle(textPos.X, textPos.Y, bounds.Width - gap - rightMargin - arrowOverflow - arrowSpace, bounds.Height);
			TextFormatFlags flags = TextFormatFlags.WordEllipsis | TextFormatFlags.ModifyString | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
			// AdjustHeaderTextLayout can change the flags, sizes, rectangles and text position,
			// since all of them are passed by reference.
			AdjustHeaderTextLayout(ref flags, ref textSize, ref textBounds, align, gap, rightMargin, arrowOverflow, arrowSpace,
				isSortColumn, ref textPos, ref bounds, textTop);
			if (multiLine)
			{
				if (isSortColumn && align == HorizontalAlignment.Right)
				{
					// Right-aligned sort headers start again from the full header rectangle, minus
					// a drawn icon, because the single-line layout above narrowed bounds.
					bounds = GetHeaderRectangle(index);
					if (hasIcon)
					{
						if (drawIcon)
							bounds.Width -= headerImages.FrameSize.Width;
					}
				}
				Point linePos = new Point(textBounds.Left, bounds.Top);
				// Same vertical centering as multi-line cells, using the header line count.
				linePos.Y += (bounds.Height - (textSize.Height * headerLineCount + headerLineCount + 1)) / 2;
				foreach (string line in lines)
				{
					// Lines are measured with the managed header font, while the single-line width
					// above used the native handle.
					Size lineSize = GdiTextHelper.MeasureText(g, line, headerFont, measureFlags, false);
					Rectangle lineBounds = new Rectangle(linePos.X, linePos.Y, textBounds.Width, lineSize.Height);
					if (align == HorizontalAlignment.Left)
					{
						linePos.X = textPos.X;
					}
					else if (align == HorizontalAlignment.Center)
					{
						linePos.X = bounds.Left + (bounds.Width - lineSize.Width) / 2;
						if (!isSortColumn)
						{
							if (linePos.X < bounds.Left + gap)
							{
								linePos.X = bounds.Left + gap;
								flags |= TextFormatFlags.Left;
								lineBounds = new Rectangle(linePos.X, linePos.Y, bounds.Width - gap - rightMargin, lineSize.Height);
							}
						}
						else if (linePos.X + gap + lineSize.Width + ArrowSpacing + ArrowWidth + ArrowMargin > bounds.Right)
						{
							// A centered line that would run into the arrow is moved left until it
							// ends before the arrow, but never past left + gap.
							flags |= TextFormatFlags.Left;
							int lineLeft = bounds.Right - ArrowMargin - ArrowWidth - ArrowSpacing - lineSize.Width;
							if (lineLeft < bounds.Left + gap)
								lineLeft = bounds.Left + gap;
							linePos.X = lineLeft;
							lineBounds = new Rectangle(linePos.X, linePos.Y, bounds.Width - gap - rightMargin - arrowOverflow - arrowSpace, lineSize.Height);
						}
					}
					else if (align == HorizontalAlignment.Right)
					{
						linePos.X = bounds.Left + gap;
						if (!isSortColumn)
						{
							if (lineSize.Width > textBounds.Width)
								flags |= TextFormatFlags.Left;
							else
								flags |= TextFormatFlags.Right;
						}
						else
						{
							// Sorted right-aligned lines start after the arrow and are right
							// aligned up to the right margin, less any icon.
							flags &= ~TextFormatFlags.Left;
							flags |= TextFormatFlags.Right;
							int iconSpace = 0;
							if (hasIcon)
								iconSpace = headerImages.FrameSize.Width + gap;
							linePos.X = arrowLeft + ArrowSpacing + ArrowWidth;
							lineBounds.Width = right - iconSpace + gap - rightMargin - linePos.X;
						}
					}
					lineBounds = new Rectangle(linePos.X, linePos.Y, lineBounds.Width, lineSize.Height);
					// Each header line is clipped to the header rectangle as it was before any
					// narrowing.
					if (lineBounds.Width > 0)
						GdiTextHelper.DrawText(g, line, headerFont, lineBounds, headerForeColor, flags, clipBounds);
					linePos.Y += lineSize.Height + LineSpacing;
				}
			}
			else if (textBounds.Width > 0)
			{
				GdiTextHelper.DrawText(g, text, headerFont, textBounds, headerForeColor, flags, clipBounds);
			}
			g.Dispose();
			// Skipping default drawing leaves everything painted above as the header item's only
			// drawing.
			m.Result = (IntPtr)4; // CDRF_SKIPDEFAULT
		}

		private void DrawFlatHeader(Graphics g, Rectangle bounds, int columnIndex)
		{
			// Fills the header and draws its border in SortColumnBackColor. Only column 0 draws a
			// left line, so neighbouring headers share one divider.
			g.FillRectangle(headerBackBrush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			using (Pen pen = new Pen(SortColumnBackColor))
			{
				g.DrawLine(pen, new Point(bounds.Left, bounds.Top), new Point(bounds.Right - 1, bounds.Top));
				if (columnIndex == 0)
					g.DrawLine(pen, new Point(bounds.Left, bounds.Top), new Point(bounds.Left, bounds.Bottom - 1));
				g.DrawLine(pen, new Point(bounds.Left, bounds.Bottom - 1), new Point(bounds.Right - 1, bounds.Bottom - 1));
				g.DrawLine(pen, new Point(bounds.Right - 1, bounds.Top), new Point(bounds.Right - 1, bounds.Bottom - 1));
			}
		}

		/// <summary>
		/// Paint a header with the visual style of the system.
		/// </summary>
		internal void PaintHeader(Graphics g, Rectangle bounds, ArrowState state)
		{
			// The header theme is opened on first use and kept until Dispose. Without a theme
			// nothing is drawn.
			if (headerTheme == IntPtr.Zero)
				headerTheme = SettingsHelper.OpenTheme(headerHandle, "HEADER");
			if (headerTheme != IntPtr.Zero)
				SettingsHelper.DrawHeader(headerTheme, g, bounds, state);
		}

		private bool TryGetHeaderIcon(int headerIndex, out int imageIndex)
		{
			// Returns the stored icon number, not a position in the list.
			imageIndex = -1;
			for (int i = 0; i < headerIcons.Count; i++)
			{
				ColumnIcon icon = (ColumnIcon)headerIcons[i];
				if (icon != null && icon.HeaderIndex == headerIndex)
				{
					imageIndex = icon.IconIndex;
					return true;
				}
			}
			return false;
		}

		private bool TryGetSubItemIcon(ListViewItem.ListViewSubItem subItem, out int subItemIndex)
		{
			// Returns the position in subItemIcons, which callers use to read the entry.
			subItemIndex = -1;
			for (int i = 0; i < subItemIcons.Count; i++)
			{
				SubItemIcon icon = (SubItemIcon)subItemIcons[i];
				if (icon != null && icon.SubItem == subItem)
				{
					subItemIndex = i;
					return true;
				}
			}
			return false;
		}

		private void DrawUpArrow(Graphics g, Rectangle rc)
		{
			// Classic style: three lines forming a triangle 12 wide and 6 tall, centered in the
			// rectangle. Example: height 20 puts the tip at y 7 and the base at y 13. Other styles
			// fill a 10 by 6 triangle in SortArrowColor.
			int center = rc.Left + rc.Width / 2;
			int top = (rc.Height - 6) / 2;
			int left = center - 6;
			int bottom = top + 6;
			int rightX = center + 6;
			int rightY = top + 6;
			if (sortArrowStyle == ButtonStyle.Classic)
			{
				g.DrawLine(SystemPens.ControlDarkDark, left, bottom, center, top);
				g.DrawLine(Pens.White, rightX, rightY, center, top);
				g.DrawLine(Pens.White, left, bottom, rightX, rightY);
				return;
			}
			using (Brush brush = new SolidBrush(sortArrowColor))
				BitmapUtility.DrawTriangle(g, rc, 10, 6, GlyphDirection.Up, brush);
		}

		private void DrawDownArrow(Graphics g, Rectangle rc)
		{
			// Classic style draws the top edge and the left edge dark and the right edge white,
			// tip at the bottom.
			int center = rc.Left + rc.Width / 2;
			int left = center - 6;
			int leftY = (rc.Height - 6) / 2;
			int rightX = center + 6;
			int rightY = (rc.Height - 6) / 2;
			int bottom = rightY + 6;
			if (sortArrowStyle == ButtonStyle.Classic)
			{
				g.DrawLine(SystemPens.ControlDarkDark, left, leftY, center, bottom);
				g.DrawLine(Pens.White, rightX, rightY, center, bottom);
				g.DrawLine(SystemPens.ControlDarkDark, left, leftY, rightX, rightY);
				return;
			}
			using (Brush brush = new SolidBrush(sortArrowColor))
				BitmapUtility.DrawTriangle(g, rc, 10, 6, GlyphDirection.Down, brush);
		}

		private string GetSubItemText(int row, int col)
		{
			// The buffer is 1024 bytes, room for 512 wide characters.
			LVITEM item = new LVITEM();
			item.iItem = row;
			item.mask = ListViewItemFlags.Text;
			item.iSubItem = col;
			item.cchTextMax = 512;
			item.pszText = Marshal.AllocHGlobal(TextBufferSize);
			int length = 0;
			if (OsCapabilities.IsUnicode())
				length = GdiNative.SendMessage(Handle, ListViewMessage.GetItemTextW, row, ref item);
			else
				length = GdiNative.SendMessage(Handle, ListViewMessage.GetItemTextA, row, ref item);
			// Zero characters means empty text, and the buffer is released.
			if (length == 0)
			{
				Marshal.FreeHGlobal(item.pszText);
				return "";
			}
			// A result of 512 or more may be cut, so the text is fetched again into a buffer sized
			// from that length.
			if (length >= 512)
			{
				Marshal.FreeHGlobal(item.pszText);
				item.pszText = Marshal.AllocHGlobal(length * 2 + 1);
				item.cchTextMax = length;
				if (OsCapabilities.IsUnicode())
					length = GdiNative.SendMessage(Handle, ListViewMessage.GetItemTextW, row, ref item);
				else
					length = GdiNative.SendMessage(Handle, ListViewMessage.GetItemTextA, row, ref item);
			}
			// The text is read from the same buffer before it is freed.
			string text = Marshal.PtrToStringAuto(item.pszText);
			Marshal.FreeHGlobal(item.pszText);
			return text;
		}

		private Rectangle GetSubItemRectangle(int row, int col)
		{
			NativeRect rect = new NativeRect();
			// LVM_GETSUBITEMRECT takes the sub item index in the rectangle's top and the rectangle
			// kind in its left.
			rect.Top = col;
			rect.Left = 0; // LVIR_BOUNDS
			GdiNative.SendMessage(Handle, 4152, row, ref rect); // LVM_GETSUBITEMRECT
			// For column 0 the control returns the whole row, so the width is replaced with column
			// 0's header width.
			if (col == 0)
			{
				Rectangle headerRect = GetHeaderRectangle(col);
				return new Rectangle(rect.Left, rect.Top, headerRect.Width, rect.Bottom - rect.Top);
			}
			return new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
		}

		private Rectangle GetItemRectangle(int row)
		{
			NativeRect rect = new NativeRect();
			// Sub item 0 returns the whole row.
			rect.Top = 0;
			rect.Left = 0; // LVIR_BOUNDS
			GdiNative.SendMessage(Handle, 4152, row, ref rect); // LVM_GETSUBITEMRECT
			return new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
		}

		private bool IsRowSelected(int row)
		{
			// Owner-data rows have no items, so the control is asked. Otherwise the item's
			// Selected property is read.
			if (ownerData)
				return IsItemSelected(row);
			ListViewItem item = Items[row];
			return item.Selected;
		}

		private Rectangle GetHeaderBounds()
		{
			NativeRect rect = new NativeRect();
			// The header's client rectangle; its height is the header height used to offset the
			// rows area.
			GdiNative.GetClientRect(headerHandle, ref rect);
			return new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
		}

		private bool IsMouseOverDivider()
		{
			HDHITTESTINFO info = new HDHITTESTINFO();
			info.pt.x = HeaderMousePosition.X;
			info.pt.y = HeaderMousePosition.Y;
			GdiNative.SendMessage(headerHandle, HeaderMessage.HitTest, 0, ref info);
			// True only when the hit test reports exactly the divider flag.
			bool onDivider = info.flags == HeaderHitTestFlags.OnDivider;
			return onDivider;
		}

		private string GetHeaderText(int index)
		{
			HDITEM item = new HDITEM();
			item.mask = HeaderItemFlags.Text;
			item.cchTextMax = TextBufferSize;
			item.pszText = Marshal.AllocHGlobal(TextBufferSize);
			// The header text is read into an unmanaged buffer, then copied to a string before the
			// buffer is freed.
			if (OsCapabilities.IsUnicode())
				GdiNative.SendMessage(headerHandle, HeaderMessage.GetItemW, index, ref item);
			else
				GdiNative.SendMessage(headerHandle, HeaderMessage.GetItemA, index, ref item);
			string text = Marshal.PtrToStringAuto(item.pszText);
			Marshal.FreeHGlobal(item.pszText);
			return text;
		}

		private int GetLastColumn()
		{
			// The column index shown at the last display position, which differs from
			// Columns.Count - 1 after columns are reordered.
			return GetColumnAtOrder(Columns.Count - 1);
		}

		private void InvalidateRow(int row)
		{
			Rectangle itemRect = GetItemRectangle(row);
			NativeRect rect = global::Imaging.RectangleConverter.ToEdgeRectangle(itemRect);
			// The row is invalidated without erasing its background.
			GdiNative.InvalidateRect(Handle, ref rect, 0);
		}

		private void UpdateSmallImageList()
		{
			// A strip with no image leaves SmallImageList unchanged.
			if (smallImages != null && smallImages.Image != null)
				SmallImageList = smallImages.ToImageList();
		}

		/// <summary>
		/// Resize the header so that its lines and icons fit.
		/// </summary>
		private void UpdateHeaderFont(Font font)
		{
			if (headerHandle == IntPtr.Zero)
				return;
			// The header gets a font whose size in points equals the computed height, which sets
			// its height. Example: an 8.25-point font gives 8, and two header lines give 8 * 2 + 2
			// + 1 = 19.
			int size = (int)font.SizeInPoints;
			int height = size;
			if (headerLineCount != 1)
				height = size * headerLineCount + headerLineCount + 1;
			// With header icons, the height is at least the icon frame height minus 8.
			if (headerIcons.Count != 0 && headerImages != null)
				height = Math.Max(height, headerImages.FrameSize.Height - 8);
			Font sizeFont = new Font(font.FontFamily.Name, (float)height);
			GdiNative.SendMessage(headerHandle, WindowMessages.SetFont, (int)sizeFont.ToHfont(), 65535);
			sizeFont.Dispose();
			if (Columns.Count > 0)
			{
				// Setting the first column one pixel wider and back leaves its width unchanged
				// while making the control process a width change.
				int width = Columns[0].Width;
				Columns[0].Width = width + 1;
				Columns[0].Width = width;
			}
			// With no columns, the header window is sized directly to the height plus 8.
			if (Columns.Count == 0)
			{
				Rectangle headerRect = GdiNative.GetWindowRectangle(headerHandle);
				GdiNative.SetWindowPos(headerHandle, IntPtr.Zero, 0, 0, headerRect.Width, height + 8, SetWindowPosFlags.NoMove);
			}
			// In the designer the header area of the list is redrawn right away, children
			// included.
			if (DesignMode)
			{
				Rectangle headerRect = GdiNative.GetWindowRectangle(headerHandle);
				headerRect = new Rectangle(0, 0, headerRect.Width, headerRect.Height);
				NativeRect rect = global::Imaging.RectangleConverter.ToEdgeRectangle(headerRect);
				GdiNative.RedrawWindow(Handle, ref rect, IntPtr.Zero,
					RedrawWindowFlags.Invalidate | RedrawWindowFlags.AllChildren | RedrawWindowFlags.EraseNow);
			}
		}

		/// <summary>
		/// Set the row height from the font and the number of lines per row.
		/// </summary>
		private void UpdateItemFont(Font font)
		{
			// The row height is set by giving the list a font whose size equals the computed
			// height. Example: single line, 8.25 points gives 8 + 1 + 1 = 10.
			if (!IsHandleCreated)
				return;
			Rectangle headerRect = GdiNative.GetWindowRectangle(headerHandle);
			int size = (int)font.SizeInPoints;
			int height = size * rowLineCount + rowLineCount + 1;
			// With several lines the pixel height of the font is used. Example: Height 13 and two
			// lines give 13 * 2 + 3 = 29.
			if (rowLineCount != 1)
			{
				size = font.Height;
				height = size * rowLineCount + rowLineCount + 1;
			}
			Font rowFont = new Font(Font.FontFamily.Name, (float)height);
			GdiNative.SendMessage(Handle, WindowMessages.SetFont, (int)rowFont.ToHfont(), 65535);
			rowFont.Dispose();
			// The header rectangle captured before the font change is restored when the header has
			// more than one line.
			if (headerLineCount > 1)
				GdiNative.SetWindowPos(headerHandle, IntPtr.Zero, 0, 0, headerRect.Width, headerRect.Height, SetWindowPosFlags.NoMove);
			UpdateHeaderFont(font);
		}

		/// <summary>
		/// Paint through an off-screen bitmap.
		/// </summary>
		private void PaintBuffered(ref Message m)
		{
			PAINTSTRUCT paint = new PAINTSTRUCT();
			GdiNative.BeginPaint(Handle, ref paint);
			// An empty paint rectangle draws nothing, but BeginPaint and EndPaint still run in
			// pairs.
			if (paint.rcPaint.Width != 0 && paint.rcPaint.Height != 0)
			{
				Graphics g = Graphics.FromHdc(paint.hdc);
				if (paintBuffer == null)
					EnsureBuffer();
				IntPtr bufferDC = bufferGraphics.GetHdc();
				// The control paints into the DC passed in wParam, so base processing draws the
				// rows, and the custom-draw cells, into the buffer on top of PaintBackground.
				m.WParam = bufferDC;
				PaintBackground(bufferDC);
				base.WndProc(ref m);
				bufferGraphics.ReleaseHdc(bufferDC);
				Rectangle clientRect = ClientRectangle;
				// The finished buffer is copied to the screen in one step.
				paintBuffer.DrawHbitmap(g, clientRect, 0, 0);
			}
			GdiNative.EndPaint(Handle, ref paint);
		}

		private void EnsureBuffer()
		{
			// A zero-sized control gets no buffer. A buffer of the right size is kept; any other
			// is released and replaced.
			if (Width > 0 && Height > 0)
			{
				if (paintBuffer != null && paintBuffer.GetBitmap() != null &&
					paintBuffer.GetBitmap().Width == Width && paintBuffer.GetBitmap().Height == Height)
					return;
				if (paintBuffer != null)
					paintBuffer.Release();
				paintBuffer = new BitmapCache();
				bufferGraphics = paintBuffer.GetGraphics(Width, Height);
			}
		}

		private void InvalidateHeader()
		{
			NativeRect rect = global::Imaging.RectangleConverter.ToEdgeRectangle(GetHeaderBounds());
			// The header is invalidated only when visible, with erasing.
			if (GdiNative.IsWindowVisible(headerHandle) == 1)
				GdiNative.InvalidateRect(headerHandle, ref rect, 1);
		}

		/// <summary>
		/// Widen the last column up to the right edge of the list.
		/// </summary>
		private void FitLastColumn()
		{
			// The last displayed column is widened or narrowed to end one pixel before the
			// client's right edge. Example: client right 400 and header left 300 give width 99.
			if (ViewMode == View.Details && Columns.Count > 0 && lastColumnNeedsFit && !ColumnTracking)
			{
				int lastColumn = GetLastColumn();
				Rectangle headerRect = GetHeaderRectangle(lastColumn);
				Rectangle clientRect = ClientRectangle;
				int width = clientRect.Right - headerRect.Left;
				if (width - 1 != Columns[lastColumn].Width)
					Columns[lastColumn].Width = width - 1;
			}
		}

		private bool IsBrushProperty(ListViewProperty property)
		{
			bool result = false;
			// Enum names are compared as strings, so renaming a ListViewProperty member drops it
			// from this list.
			switch (property.ToString())
			{
				case "HeaderBackColor":
				case "HeaderForeColor":
				case "HeaderPressedColor":
				case "CheckBookOddRowForeColor":
				case "CheckBookOddRowBackColor":
				case "CheckBookEvenRowForeColor":
				case "CheckBookEvenRowBackColor":
				case "SelectedItemBackColor":
				case "SelectedItemBorderColor":
				case "SelectedItemUnfocusBackColor":
				case "SelectedItemForeColor":
				case "SortedColumnBackColor":
					result = true;
					break;
			}
			return result;
		}

		private void CreateBrushes()
		{
			// Empty colors keep the previous brush, which may be null. Each replaced brush is
			// disposed first.
			if (headerBackColor != Color.Empty)
			{
				if (headerBackBrush != null)
					headerBackBrush.Dispose();
				headerBackBrush = new SolidBrush(headerBackColor);
			}
			if (headerForeColor != Color.Empty)
			{
				if (headerForeBrush != null)
					headerForeBrush.Dispose();
				headerForeBrush = new SolidBrush(headerForeColor);
			}
			if (headerPressedColor != Color.Empty)
			{
				if (headerPressedBrush != null)
					headerPressedBrush.Dispose();
				headerPressedBrush = new SolidBrush(headerPressedColor);
			}
			if (oddRowForeColor != Color.Empty)
			{
				if (oddRowForeBrush != null)
					oddRowForeBrush.Dispose();
				oddRowForeBrush = new SolidBrush(oddRowForeColor);
			}
			if (oddRowBackColor != Color.Empty)
			{
				if (oddRowBackBrush != null)
					oddRowBackBrush.Dispose();
				oddRowBackBrush = new SolidBrush(oddRowBackColor);
			}
			if (evenRowForeColor != Color.Empty)
			{
				if (evenRowForeBrush != null)
					evenRowForeBrush.Dispose();
				evenRowForeBrush = new SolidBrush(evenRowForeColor);
			}
			if (evenRowBackColor != Color.Empty)
			{
				if (evenRowBackBrush != null)
					evenRowBackBrush.Dispose();
				evenRowBackBrush = new SolidBrush(evenRowBackColor);
			}
			if (selectedItemBackColor != Color.Empty)
			{
				if (selectedBackBrush != null)
					selectedBackBrush.Dispose();
				selectedBackBrush = new SolidBrush(selectedItemBackColor);
			}
			if (selectedItemBorderColor != Color.Empty)
			{
				if (selectedBorderBrush != null)
					selectedBorderBrush.Dispose();
				selectedBorderBrush = new SolidBrush(selectedItemBorderColor);
			}
			if (selectedItemUnfocusBackColor != Color.Empty)
			{
				if (selectedUnfocusBackBrush != null)
					selectedUnfocusBackBrush.Dispose();
				selectedUnfocusBackBrush = new SolidBrush(selectedItemUnfocusBackColor);
			}
			if (selectedItemForeColor != Color.Empty)
			{
				if (selectedForeBrush != null)
					selectedForeBrush.Dispose();
				selectedForeBrush = new SolidBrush(selectedItemForeColor);
			}
			if (gridLineColor != Color.Empty)
			{
				if (sortColumnBrush != null)
					sortColumnBrush.Dispose();
				sortColumnBrush = new SolidBrush(gridLineColor);
			}
		}

		private void DisposeBrushes()
		{
			// Brushes are disposed but the fields keep their references.
			if (headerBackBrush != null)
				headerBackBrush.Dispose();
			if (headerForeBrush != null)
				headerForeBrush.Dispose();
			if (headerPressedBrush != null)
				headerPressedBrush.Dispose();
			if (oddRowForeBrush != null)
				oddRowForeBrush.Dispose();
			if (oddRowBackBrush != null)
				oddRowBackBrush.Dispose();
			if (evenRowForeBrush != null)
				evenRowForeBrush.Dispose();
			if (evenRowBackBrush != null)
				evenRowBackBrush.Dispose();
			if (selectedBackBrush != null)
				selectedBackBrush.Dispose();
			if (selectedBorderBrush != null)
				selectedBorderBrush.Dispose();
			if (selectedUnfocusBackBrush != null)
				selectedUnfocusBackBrush.Dispose();
			if (selectedForeBrush != null)
				selectedForeBrush.Dispose();
			if (sortColumnBrush != null)
				sortColumnBrush.Dispose();
		}

		/// <summary>
		/// A click on an embedded control is passed on to the list as a click in its center.
		/// </summary>
		private void OnEmbeddedControlClick(object sender, EventArgs e)
		{
			if (clickToFocus)
			{
				Focus();
				Control control = (Control)sender;
				Rectangle bounds = control.Bounds;
				Point center = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
				// The press is sent at the control's center in list coordinates, since the control
				// is a child of the list.
				GdiNative.Send(Handle, 513, 0, GdiNative.MakeLParam(center.X, center.Y)); // WM_LBUTTONDOWN
			}
		}

		private ArrayList GetSelectedIndices()
		{
			if (!ownerData)
			{
				selectedIndices.Clear();
				return selectedIndices;
			}
			// LVM_GETNEXTITEM starts after index -1, and the loop continues from each result until
			// -1, collecting every selected row in order.
			selectedIndices.Clear();
			int flags = GdiNative.MakeLong(2, 0); // LVNI_SELECTED
			int index = GdiNative.Send(Handle, 4108, -1, flags); // LVM_GETNEXTITEM
			while (index != -1)
			{
				selectedIndices.Add(index);
				index = GdiNative.SendMessage(Handle, 4108u, index, flags);
			}
			return selectedIndices;
		}

		private void OnEmbeddedControlDoubleClick(object sender, EventArgs e)
		{
			OnEmbeddedControlClick(sender, e);
		}
		#endregion

		#region Internal methods
		internal int CompareTextInternal(string string1, string string2, SortOrder sortOrder)
		{
			// The direction comes from ColumnSortOrder.
			return CompareTextItems(string1, string2, ColumnSortOrder);
		}

		internal int CompareNumericInternal(string string1, string string2, SortOrder sortOrder)
		{
			return CompareNumericItems(string1, string2, ColumnSortOrder);
		}

		internal int CompareDateInternal(string string1, string string2, SortOrder sortOrder)
		{
			return CompareDateItems(string1, string2, ColumnSortOrder);
		}

		/// <summary>
		/// Format registered for the sorted column, or null.
		/// </summary>
		internal ColumnSortInfo FindColumnFormat()
		{
			// Looks up the format of the column in SortColumnIndex; the first matching entry wins.
			for (int i = 0; i < columnFormats.Count; i++)
			{
				ColumnSortInfo info = (ColumnSortInfo)columnFormats[i];
				if (info != null && info.ColumnIndex == SortColumnIndex)
					return info;
			}
			return null;
		}

		internal int GetColumnAtOrder(int order)
		{
			// The header maps a display position to a column index.
			int index = GdiNative.SendMessage(headerHandle, HeaderMessage.OrderToIndex, order, 0);
			return index;
		}

		/// <summary>
		/// Hide the embedded controls whose rows are outside the item area.
		/// </summary>
		internal void HideOffscreenEmbeddedControls()
		{
			// Each row is measured at the full width of the item area, and its control is hidden
			// when the row lies wholly below or above it.
			Rectangle area = GetItemsArea();
			foreach (DictionaryEntry entry in embeddedControls)
			{
				ControlSlot slot = (ControlSlot)entry.Value;
				Control control = slot.Control;
				Rectangle rowBounds = GetItemRectangle(slot.PhysicalIndex);
				rowBounds = new Rectangle(rowBounds.Left, rowBounds.Top, area.Width, rowBounds.Height);
				if (!area.Contains(rowBounds) && (rowBounds.Top > area.Bottom || rowBounds.Bottom < area.Top))
					control.Visible = false;
			}
		}

		internal void HideAllControls()
		{
			// Hides every embedded control until its cell is painted again.
			foreach (DictionaryEntry entry in embeddedControls)
			{
				ControlSlot slot = (ControlSlot)entry.Value;
				Control control = slot.Control;
				control.Visible = false;
			}
		}

		internal void CreateHandleNow()
		{
			// Creates the window handle at once, so OnHandleCreated runs now.
			CreateHandle();
		}

		internal void OnColumnClickAt(int index)
		{
			// Raises the column click for the given index, which also applies
			// EnsureVisibleOnClick.
			OnColumnClick(new ColumnClickEventArgs(index));
		}
		#endregion
	}
}

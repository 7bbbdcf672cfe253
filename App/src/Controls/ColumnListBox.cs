/*
 * Implements an owner-drawn, scrollable list control in which each item is a caption line plus a
 * configurable number of sub-item lines, and each line may show a check box or an image. Item
 * height is recomputed from fonts, padding and image frame sizes. That height drives hit testing,
 * the scroll bar range and the pixel offset m_offset, which paint code uses to place rows.
 * Scrolling moves the window's existing pixels with ScrollWindowEx and repaints only the exposed
 * strip from an offscreen buffer, while selection changes repaint single rows directly through
 * DrawItem. Property setters pass through OnPropertyChanged, which notifies listeners and
 * invalidates unless repainting is turned off.
 */
namespace App.Controls {

	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Reflection;
	using System.Resources;
	using System.Windows.Forms;
	using App.Bands;
	using Imaging;
	using j;
	using J;
	using RectangleConverter = Imaging.RectangleConverter;

	/// <remarks>
	/// 	A list box whose items span several lines.
	/// </remarks>
	///
	[System.ComponentModel.DefaultPropertyAttribute("Items")]
	[System.ComponentModel.DefaultEventAttribute("SelectedIndexChange")]
	[System.ComponentModel.ToolboxItem(true)]
	public partial class ColumnListBox : BorderedControl {

		#region Member Fields

		/// <summary>
		/// Listeners added through AddPropertyChanged; OnPropertyChanged raises them with the key
		/// of the property that changed.
		/// </summary>
		private PropertyChangeHandler3 propertyChanged;
		/// <summary>
		/// Listeners added through AddSelectedIndexChanged; GetBorderWidth raises them, and it is
		/// called by the FocusedIndex setter and by the MultiSimple deselect path.
		/// </summary>
		private EventHandler selectedIndexChange;

		/// <summary>
		/// Shared 16x16 check box frames, loaded once by the static constructor and used wherever
		/// checkImageOverride is null.
		/// </summary>
		private static ImageStrip	defaultCheckImages;

		/// <summary>
		/// When false, OnPropertyChanged still notifies listeners but skips Invalidate.
		/// </summary>
		bool						repaintEnabled				= true;
		bool						trackSystemColors			= true;
		bool						itemBorderVisible			= false;
		Color						hoverColor					= SystemColors.Highlight;
		int							gridLineWidth				= 4;
		int							visibleLinesPerItem			= 1;
		SortOrder					sortOrder					= SortOrder.None;
		/// <summary>
		/// Index of the first visible item as exposed by TopIndex; m_offset holds the matching
		/// pixel offset.
		/// </summary>
		int							offset						= 0;
		bool						showImages					= true;
		int							borderSpace					= 2;
		int							borderPadding				= 2;
		int							linePadding					= 0;
		Color						backColor					= System.Drawing.SystemColors.Window;
		Color						alternateRowColor			= ColorUtility.GetAlternateRowColor();
		Color						selectedTextColor			= Color.Empty;
		Color						dividerColor				= ColorUtility.GetDividerColor();
		Color						headerBackColor				= SystemColors.Control;
		Color						hoverBorderColor			= Color.Empty;
		Color						itemBorderColor				= Color.Empty;
		Color						gradientTopColor			= Color.Empty;
		Color						gradientBottomColor			= Color.Empty;
		SelectionMode				selectionMode				= SelectionMode.One;
		ArrayList					selectedItems				= new ArrayList();
		ItemCollection				items;
		/// <summary>
		/// Items currently laid out with bounds. Mouse hit testing and GetItemBounds consult this
		/// collection, and DrawItem and ToggleChecked use its indexes as if they matched those of
		/// items.
		/// </summary>
		ItemCollection				shownItems					= new ItemCollection();
		System.Drawing.Font			itemsFont					= SystemInformation.MenuFont;		
		System.Drawing.Font			captionFont					= SystemInformation.MenuFont;		
		/// <summary>
		/// Offscreen surface sized to the client area; ScrollItems paints into
		/// m_doubleBufferGraphics and copies the exposed strip from here to the window.
		/// </summary>
		BitmapCache					m_gdiBufferSurface			= null;
		Graphics					m_doubleBufferGraphics		= null;
		/// <summary>
		/// Strip that ScrollItems is about to repaint; it is set just before that method's OnPaint
		/// call and cleared at the end of every OnPaint.
		/// </summary>
		Rectangle					invalidateRect				= Rectangle.Empty;
		/// <summary>
		/// Vertical pixel offset of the rows, kept as the negated scroll bar value. Scrolling down
		/// 40 pixels gives -40, so row n starts at -40 + n * m_itemHeight.
		/// </summary>
		int							m_offset					= 0;
		SkinnedScrollBar			scrollBar;
		/// <summary>
		/// Background image stretched by CreateScaledBitmap to the client width and to the taller
		/// of the client area and all items.
		/// </summary>
		System.Drawing.Image		m_bitmap;
		System.Drawing.Image		itemImage;
		/// <summary>
		/// itemImage stretched to the client width by CreateBackgroundImageBitmap; the ItemImage
		/// getter returns this copy.
		/// </summary>
		System.Drawing.Image		scaledImage;
		ImageStrip					checkImage;
		ImageStrip					checkImageOverride;
		/// <summary>
		/// Index of the focused row, or -1 for none; FocusedIndex exposes it and raises the
		/// selection notification when it changes.
		/// </summary>
		int							selectedIndex				= -1;
		/// <summary>
		/// Row rectangle that ScrollItems keeps out of the scrolled and copied regions when asked
		/// to exclude the selected row.
		/// </summary>
		Rectangle					lastSelectedRect			= Rectangle.Empty;
		bool						showCheckBoxes				= false;
		bool						threeState					= false;
		/// <summary>
		/// Pixel height of one whole item; it stays -1 until EnsureItemHeight first runs.
		/// </summary>
		int							m_itemHeight				= -1;

		#endregion

		#region Constructor

		/// <summary>
		/// Loads the check box bitmap once for all instances from the assembly's resources, makes
		/// pixels of the given RGB key color transparent and cuts the bitmap into 16x16 frames. If
		/// the resource cannot be loaded, type initialization fails and no instance can be
		/// constructed.
		/// </summary>
		static ColumnListBox() {
			Assembly assembly			= Assembly.GetAssembly( typeof(ColumnListBox) );
			ResourceManager resources	= new ResourceManager( "SelreMex.Resources.SortedListView", assembly );
			Bitmap bitmap				= (Bitmap)resources.GetObject( "CheckBox" );
			bitmap.MakeTransparent( System.Drawing.Color.FromArgb(0, 128, 128) );
			defaultCheckImages			= new ImageStrip( bitmap, new Size( 16, 16 ) );
		}

		/// <summary>
		/// Turns on user painting with double buffering and repaint on resize, and creates the item
		/// collection owned by this control. It then wires each scroll bar notification to a
		/// handler that ends in ScrollItems. The collection's change event is hooked last, so any
		/// later change re-ranges the scroll bar and repaints.
		/// </summary>
		public ColumnListBox() {

			SetStyle( ControlStyles.UserPaint | 
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.Selectable |
				ControlStyles.ResizeRedraw |
				ControlStyles.DoubleBuffer, true);

			items = new ItemCollection( this );

			// set up the scrollbar
			scrollBar = new SkinnedScrollBar( this );
			scrollBar.AddUpButtonClicked( new EventHandler( OnUpButtonClick ) );
			scrollBar.AddDownButtonClicked( new EventHandler( OnDownButtonClick ) );
			scrollBar.AddScrolled( new MouseWheelHandler( OnScroll ) );
			scrollBar.AddThumbDragged( new MouseWheelHandler( OnThumbDrag ) );
			scrollBar.AddDragStarted( new EventHandler( OnStartScroll ) );
			scrollBar.AddDragEnded( new EventHandler( OnEndScroll ) );
			// The scroll bar is a child control; OnPaintBackground and DrawItem subtract
			// GetScrollBarWidth from the painted width while it is visible.
			Controls.Add( scrollBar );

			items.AddChanged( new EventHandler( OnItemAdded ) );
		}

		#endregion

		#region Events

		/// <summary>
		/// Subscription uses explicit methods rather than a C# event; removing a handler that was
		/// never added leaves the list unchanged.
		/// </summary>
		public void AddPropertyChanged( PropertyChangeHandler3 value ) {
			propertyChanged += value;
		}

		public void RemovePropertyChanged( PropertyChangeHandler3 value ) {
			propertyChanged -= value;
		}

		public void AddSelectedIndexChanged( EventHandler value ) {
			selectedIndexChange += value;
		}

		public void RemoveSelectedIndexChanged( EventHandler value ) {
			selectedIndexChange -= value;
		}

		#region GetBorderWidth
		/// <summary>
		/// Raises the selection-change notification to handlers added through
		/// AddSelectedIndexChanged. Because it is virtual, a subclass can override it to react to
		/// every selection change, and should call the base to keep the notification.
		/// </summary>
		protected virtual void GetBorderWidth() {
			
			// fire our selection change event
			if ( this.selectedIndexChange != null ) {
				selectedIndexChange( this, EventArgs.Empty );
			}
		}
		#endregion

		#region OnPropertyChanged
		/// <summary>
		/// Every property setter calls this after storing its new value, so listeners see the
		/// updated state. Invalidation is skipped while RepaintEnabled is false. RepaintEnabled's
		/// own setter updates the field before coming here, so turning repainting off does not
		/// invalidate, but turning it back on does.
		/// </summary>
		protected virtual void OnPropertyChanged( PropertyChangeKey property ) {
	
			if ( this.propertyChanged != null ) {
				this.propertyChanged( this, property );
			}

			if ( this.RepaintEnabled ) {
				Invalidate();
			}
		}
		#endregion

		#endregion

		#region Protected Methods
	
		#region OnPaintBackground
		/// <summary>
		/// When a background image is set, the stretched copy is drawn instead of the base
		/// background, over the client area minus the scroll bar strip. Source and destination
		/// rectangles are the same, so bitmap pixel (x, y) lands at client (x, y).
		/// CreateScaledBitmap runs first so the copy matches the current size.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) {
            if ( base.BackgroundImage != null ) {			
				CreateScaledBitmap();
				if ( m_bitmap != null ) {
					Rectangle rc = base.ClientRectangle;
					int right = rc.Width;
					if ( scrollBar.Visible )
						right -= scrollBar.GetScrollBarWidth();

					Rectangle source = new Rectangle(rc.Left, rc.Top, right, rc.Height );
					pevent.Graphics.DrawImage(m_bitmap, source, source.Left, source.Top, source.Width, source.Height, System.Drawing.GraphicsUnit.Pixel);
				}
			} else
				base.OnPaintBackground( pevent );
		}
		#endregion

		#region ProcessDialogKey
		/// <summary>
		/// Ctrl+Down is treated here as plain Down: the Control flag is cleared and the key code
		/// goes to OnKeyPress, the same routine OnKeyDown calls. Returning true stops further
		/// dialog processing of the key.
		/// </summary>
		protected override bool ProcessDialogKey(Keys key) {		
			if ( (key & Keys.KeyCode) == Keys.Down && 
				(key & Keys.Control) != 0 ) {
				key &= ~Keys.Control;
				OnKeyPress( key );
				return true;
			}
			return base.ProcessDialogKey(key);
		}
		#endregion
		
		#region OnPaint
		/// <summary>
		/// Item height is refreshed before drawing, so a font or padding change made since the last
		/// paint takes effect. The gradient is drawn first so the item text paints over it.
		/// </summary>
		protected override void OnPaint( PaintEventArgs pe) {			
			
			base.OnPaint (pe);
			EnsureItemHeight();
			DrawBackgroundGradient(pe.Graphics);
			DrawItemText(pe.Graphics);

			// Cleared after each paint so that a strip set by ScrollItems applies only to the
			// single OnPaint call that follows it.
			invalidateRect = Rectangle.Empty;
		}
		#endregion 

		#region OnSystemColorsChanged
		/// <summary>
		/// With TrackSystemColors on, the color fields are reset from the current system scheme.
		/// The assignments go straight to the fields, so no property-change notification is raised
		/// and base.BackColor is not updated.
		/// </summary>
		protected override void OnSystemColorsChanged(EventArgs e) {
			base.OnSystemColorsChanged (e);
			if ( trackSystemColors ) {
				// reset all colors
				backColor				= SystemColors.Window;
				alternateRowColor		= ColorUtility.GetAlternateRowColor();
				selectedTextColor		= Color.Empty;
				dividerColor			= ColorUtility.GetDividerColor();
				headerBackColor			= SystemColors.Control;
			}
		}
		#endregion

		#region OnVisibleChanged
		/// <summary>
		/// On becoming visible, the item height is computed if it was never computed, then the
		/// scroll bar and both stretched images are sized for the current client area.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged (e);

			if ( Visible ) {
				if (m_itemHeight == -1)
					EnsureItemHeight();

				UpdateScrollbar();

				CreateScaledBitmap();
				CreateBackgroundImageBitmap();
			}
		}
		#endregion

		#region OnSizeChanged
		/// <summary>
		/// A resize changes the visible height and width, so the scroll range, both stretched
		/// images and the offscreen buffer are rebuilt. The repaint itself comes from
		/// ControlStyles.ResizeRedraw, set in the constructor.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged (e);
			UpdateScrollbar();

			CreateScaledBitmap();
			CreateBackgroundImageBitmap();
			CreateGraphicsForDoubleBuffer();
		}
		#endregion

		#region IsInputKey
		/// <summary>
		/// Claiming Shift and the four arrow keys as input keys makes Windows Forms deliver them to
		/// OnKeyDown instead of using them to move focus. keyData includes modifier bits, so a
		/// combination such as Shift+Down matches no case and gets the base decision.
		/// </summary>
		protected override bool IsInputKey( Keys keyData ) {
            bool isKey = true;

			switch ( keyData ) {

				case Keys.Shift:
					isKey = true;
					break;
                case Keys.Left:
					isKey = true;
					break;
                case Keys.Up:
					isKey = true;
					break;
				case Keys.Right:
					isKey = true;
					break;
				case Keys.Down:
					isKey = true;
					break;
				default:
					isKey =  base.IsInputKey (keyData);
					break;
			}		
			return isKey;
		}
		#endregion
		
		#region OnKeyDown
		/// <summary>
		/// Only the key code reaches OnKeyPress; modifier bits are dropped by using KeyCode.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown (e);

			OnKeyPress(e.KeyCode);
		}
		#endregion

		#region OnMouseDown
		/// <summary>
		/// Only left clicks act, and nothing happens while SelectionMode is None. Hit testing uses
		/// the laid-out bounds in shownItems rather than the arithmetic HitTest. A click on a check
		/// box only toggles its state; a click elsewhere on the item changes the selection.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
		
			base.OnMouseDown (e);
			if ( (e.Button != System.Windows.Forms.MouseButtons.Left) || this.selectionMode == SelectionMode.None)
				return;			

			Focus();
			Point pt = new Point( e.X, e.Y );
			int hitIndex = HitTestShownItems( pt );

			if ( hitIndex != -1 ) {
				bool toggledCheckState = false;

				// if the checks are visible see if the user clicked them.
				if ( showCheckBoxes == true )
					toggledCheckState = ToggleChecked( pt, hitIndex );

				// if the user didn't click a checkbox go the select/unselect this index
				if ( toggledCheckState == false )
					SelectIndex( hitIndex );
			}
		} 
		#endregion

		#region OnGotFocus
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus (e);

			Invalidate();
		}
		#endregion

		#region OnLostFocus
		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus (e);

			Invalidate();
		}
		#endregion

		#region WndProc
		/// <summary>
		/// The wheel message is handled entirely by WmMouseWheel; skipping base.WndProc keeps the
		/// default wheel handling from also running. All other messages go to the base.
		/// </summary>
		protected override void WndProc(ref Message message) {
			bool callBase = true;
			switch ( message.Msg ) {

				case 0x020A:	// WM_MOUSEWHEEL
					WmMouseWheel( ref message );
					callBase = false;
					break;
			}

			if (callBase == true) {
				base.WndProc (ref message);
			}
		}
		#endregion
		#endregion

		#region Properties

		#region ThreeState
		/// <summary>
		/// Only GetNextCheckState reads this: with it on, a checked box moves to Indeterminate on
		/// the next click instead of to Unchecked.
		/// </summary>
		public bool ThreeState {
			get { return threeState; }
			set {
				if ( this.threeState != value ) {
					this.threeState = value;
					OnPropertyChanged( PropertyChangeKey.ThreeState );
				}
			}
		}
		#endregion

		#region ShowCheckBoxes
		/// <summary>
		/// This also changes item height, because GetCaptionHeight and GetDisplayHeight count check
		/// frame sizes while it is on. The invalidate from OnPropertyChanged leads to a paint,
		/// which recomputes the height.
		/// </summary>
		public bool ShowCheckBoxes {
			get { return this.showCheckBoxes;	}
			set {

				if ( this.showCheckBoxes != value ) {
					this.showCheckBoxes = value;
					OnPropertyChanged( PropertyChangeKey.ShowCheckBoxes );
				}
			}
		}
		#endregion

		#region ItemImage
		/// <summary>
		/// The getter returns the stretched copy, not the image that was set. The setter stores the
		/// source image and rebuilds the stretched copy at the current client width.
		/// </summary>
		public Image ItemImage {
			get { return scaledImage; }
			set {
				if ( this.scaledImage != value ) {
					this.itemImage = value;
					CreateBackgroundImageBitmap();
					OnPropertyChanged( PropertyChangeKey.ItemImage );
				}
			}
		}
		#endregion

		#region BackgroundImage
		/// <summary>
		/// The cached stretched bitmap is disposed before rebuilding. CreateScaledBitmap recreates
		/// it only when the size differs, so without this step it would keep the old image.
		/// </summary>
		public override System.Drawing.Image BackgroundImage {
			get { return base.BackgroundImage; }
			set { 

				base.BackgroundImage = value;

				// dispose of any existing resources
				if ( this.m_bitmap != null ) {
					this.m_bitmap.Dispose();
					this.m_bitmap = null;
				}

				CreateScaledBitmap();
				Invalidate();
			}
		}
		#endregion

		#region ShowImages
		/// <summary>
		/// Controls whether sub-item images from CheckImage are drawn, and whether their frame
		/// height counts toward the line height in GetDisplayHeight.
		/// </summary>
		public bool ShowImages {
			get { return showImages; }
			set {
				if ( this.showImages != value ) {
					this.showImages = value;
					OnPropertyChanged( PropertyChangeKey.ShowImages );
				}
			}
		}
		#endregion

		#region CaptionFont
		[Category("Appearance"),
		Description("The font used to display the first line of each item.")]
		public Font CaptionFont {
			get { return captionFont; }
			set {
				if ( this.captionFont != value ) {
					this.captionFont = value;
					this.OnPropertyChanged( PropertyChangeKey.CaptionFont );
				}
			}
		}

		/// <summary>
		/// Designer hooks found by name: the font is written to designer code only when it is not
		/// the menu font, and the Reset method assigns through the property so listeners are
		/// notified.
		/// </summary>
		private bool ShouldSerializeCaptionFont() {

			return captionFont != SystemInformation.MenuFont;
		}

		private void ResetCaptionFont() {

			CaptionFont = SystemInformation.MenuFont;
		} 
		#endregion

		#region ItemsFont
		[Category("Appearance"),
		Description("The font used to display list item text.")]
		public Font ItemsFont {
			get { return itemsFont; }
			set {
				if ( this.itemsFont != value ) {
					this.itemsFont = value;
					this.OnPropertyChanged( PropertyChangeKey.ItemsFont );
				}
			}
		}

		private bool ShouldSerializeItemsFont() {

			return itemsFont != SystemInformation.MenuFont;
		}

		private void ResetItemsFont() {

			ItemsFont = SystemInformation.MenuFont;
		} 
		#endregion

		#region TopIndex
		/// <summary>
		/// Gets or sets the index of the first visible item in the control.
		/// </summary>
		[Category("Behavior 3"),Description("The index on the first visible item.")
		]
		public int TopIndex {
			get { return offset; }
			// Moves the scroll bar to offset times the item height and takes m_offset from where
			// the bar ends up. If that position falls within the last page, offset is recomputed
			// from the bar. For example, with m_itemHeight 30, TopIndex 5 sets 150; with a maximum
			// of 300 and a large change of 200, 150 >= 100, so offset becomes 150 / 30 + 1 = 6. An
			// index at or past Items.Count resets to the top.
			set	{ 
				if ( offset != value ) {

					offset = value;

					if ( offset < this.items.Count ) {												
						// make sure we don't exceed the scroll bar's offset
						this.scrollBar.SetValue( m_itemHeight * offset );

						if ( this.scrollBar.GetValue() >= this.scrollBar.GetMaximum() - this.scrollBar.GetLargeChange() ) {
							offset = this.scrollBar.GetValue() / m_itemHeight + 1;
						}
						this.m_offset = -this.scrollBar.GetValue();
					} else {
						this.scrollBar.SetValue( 0 );
						offset = 0;
						this.m_offset = 0;
					}

					OnPropertyChanged( PropertyChangeKey.TopIndex );
				}
			}
		}
		#endregion

		#region SelectedItems
		/// <summary>
		/// Gets the items that are currently selected in the control.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("Behavior"),
		Description("The items currently selected in the control.")
		]

		public ArrayList SelectedItems  {
			// The live list is returned rather than a copy, so a caller that changes it alters the
			// selection without a repaint or notification.
			get { return selectedItems; }
		}
		#endregion

		#region SelectedItem
		/// <summary>
		/// Gets the currently selected item.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("Behavior"),
		Description("The currently selected item."),
		]
		public ListItem SelectedItem {
			// In One mode the item comes from selectedIndex, and -1 or an out-of-range index gives
			// null. In the multi modes it is the first entry of selectedItems, which is the
			// earliest one added. None always gives null.
			get{
				ListItem item = null;

				if ( selectionMode == SelectionMode.None ) {
					return item;
				} else if ( selectionMode == System.Windows.Forms.SelectionMode.One ) {

					if ( selectedIndex != -1 && selectedIndex < this.items.Count ) {
						item = this.items.GetItem( selectedIndex );	
					}

					return item;		
				}
				
				if ( this.selectedItems.Count > 0 ) {
					item = (ListItem)this.selectedItems[0];
				}				

				return item;
			}
		}
		#endregion

		#region SelectionMode
		/// <summary>
		/// Gets or sets a value indicating the method in which items are selected.
		/// </summary>
		[
		Category("Behavior"),Description("A value indicating the method in which items are selected.")
		]
		public System.Windows.Forms.SelectionMode SelectionMode {
			get { return selectionMode; }
			// Changing the mode leaves selectedItems and selectedIndex as they were.
			set {
				if ( selectionMode != value ) {	
					selectionMode = value;
					this.OnPropertyChanged( PropertyChangeKey.Style );
				}
			}
		}

		/// <summary>
		/// Returns the default size.
		/// </summary>
		protected override System.Drawing.Size DefaultSize {
			get { return new System.Drawing.Size( 160, 200 ); }
		}
		#endregion

		#region Items

		/// <summary>
		/// Gets the items displayed in the control.
		/// </summary>
		[
		Category("MultiLineList"), 
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		]
		public ItemCollection Items {
			get { return items; }
		}
		#endregion

		#region BorderStyle
		public override AppearanceSettings GetBorderStyle() {
			return base.GetBorderStyle();
		}

		/// <summary>
		/// Only on a real change does it store the setting in the base, apply it through
		/// ApplyBorderStyle and notify under the Style key, which SelectionMode also uses.
		/// </summary>
		public override void SetBorderStyle( AppearanceSettings value ) {
			if ( base.GetBorderStyle() != value ) {
				base.SetBorderStyle( value );
				ApplyBorderStyle( value );
				this.OnPropertyChanged( PropertyChangeKey.Style );
			}
		}
		#endregion

		#region BackColor
		/// <summary>
		/// The value is kept in a local field and also in base.BackColor. The getter reads the
		/// local field, so a reset in OnSystemColorsChanged, which writes only the field, is what
		/// callers see.
		/// </summary>
		public override System.Drawing.Color BackColor {
			get { return backColor; }
			set { 
				if ( this.backColor != value ) {
					this.backColor = value;
					base.BackColor = value;
					this.OnPropertyChanged( PropertyChangeKey.BackColor );
				}
			}
		}

		private bool ShouldSerializeBackColor() {

			return backColor != SystemColors.Window;
		}

		private void ResetBackColor() {

			BackColor = SystemColors.Window;
		}  
		#endregion

		#region HoverBorderColor
		public System.Drawing.Color HoverBorderColor {
			get { return hoverBorderColor; }
			set { 
				if ( this.hoverBorderColor != value ) {
					this.hoverBorderColor = value;
					this.OnPropertyChanged( PropertyChangeKey.HoverBorderColor );
				}
			}
		}

		private bool ShouldSerializeHoverBorderColor() {

			return hoverBorderColor != Color.Empty;
		}

		private void ResetHoverBorderColor() {

			this.HoverBorderColor = Color.Empty;
		} 
		#endregion

		#region ItemBorderColor
		public System.Drawing.Color ItemBorderColor {
			get { return itemBorderColor; }
			set { 
				if ( this.itemBorderColor != value ) {
					this.itemBorderColor = value;
					this.OnPropertyChanged( PropertyChangeKey.ItemBorderColor );
				}
			}
		}

		private bool ShouldSerializeItemBorderColor() {

			return itemBorderColor != Color.Empty;
		}

		private void ResetItemBorderColor() {

			this.ItemBorderColor = Color.Empty;
		} 
		#endregion

		#region GradientTopColor
		/// <summary>
		/// The starting color of the background gradient.
		/// </summary>
		public System.Drawing.Color GradientTopColor {
			// DrawBackgroundGradient paints only when both gradient colors are non-empty, so
			// resetting either one to Color.Empty turns the gradient off.
			get { return gradientTopColor; }
			set { 
				if ( this.gradientTopColor != value ) {
					this.gradientTopColor = value;
					this.OnPropertyChanged( PropertyChangeKey.GradientTopColor );
				}
			}
		}

		private bool ShouldSerializeGradientTopColor() {

			return gradientTopColor != Color.Empty; 
		}

		private void ResetGradientTopColor() {

			this.GradientTopColor = Color.Empty;
		} 
		#endregion

		#region GradientBottomColor
		/// <summary>
		/// The ending color of the background gradient.
		/// </summary>
		public System.Drawing.Color GradientBottomColor {
			get { return gradientBottomColor; }
			set { 
				if ( this.gradientBottomColor != value ) {
					this.gradientBottomColor = value;
					this.OnPropertyChanged( PropertyChangeKey.GradientBottomColor );
				}
			}
		}

		private bool ShouldSerializeGradientBottomColor() {

			return gradientBottomColor != Color.Empty; 
		}

		private void ResetGradientBottomColor() {

			this.GradientBottomColor = Color.Empty;
		} 
		#endregion

		#region RepaintEnabled
		public bool RepaintEnabled {
			get { return repaintEnabled; }
			set {
				if ( this.repaintEnabled != value ) {
					this.repaintEnabled = value;
					OnPropertyChanged( PropertyChangeKey.RepaintEnabled );
				}
			}
		}
		#endregion

		#region TrackSystemColors
		/// <summary>
		/// Indicates whether the colors are reset when the system color scheme changes.
		/// </summary>
		public bool TrackSystemColors {
			get { return  trackSystemColors;}
			set { 
				if ( this.trackSystemColors != value ) {
					trackSystemColors = value;					
					OnPropertyChanged( PropertyChangeKey.TrackSystemColors );
				}
			}
		}
		#endregion

		#region BorderSpace
		/// <summary>
		/// Added twice, above and below, to the caption line height in GetCaptionHeight; a 13-pixel
		/// font with BorderSpace 2 gives a 17-pixel caption.
		/// </summary>
		public int BorderSpace {
			get { return borderSpace; }
			set {
				if ( this.borderSpace != value ) {
					this.borderSpace = value;
					OnPropertyChanged( PropertyChangeKey.BorderSpace );
				}
			}
		}
		#endregion

		#region BorderPadding
		/// <summary>
		/// Added above and below each sub-item line in GetDisplayHeight, as BorderSpace is for the
		/// caption.
		/// </summary>
		public int BorderPadding {
			get { return borderPadding; }
			set {
				if ( this.borderPadding != value ) {
					this.borderPadding = value;
					OnPropertyChanged( PropertyChangeKey.BorderPadding );
				}
			}
		}
		#endregion

		#region CellMargin
		/// <summary>
		/// Backed by the linePadding field: EnsureItemHeight adds it twice to each item, and
		/// GetCheckRect shifts the caption check box down by it.
		/// </summary>
		public int CellMargin {
			get { return linePadding; }
			set {
				if ( this.linePadding != value ) {
					this.linePadding = value;
					OnPropertyChanged( PropertyChangeKey.CellMargin );
				}
			}
		}
		#endregion

		#region CheckImage
		/// <summary>
		/// Strip of per-sub-item images, indexed by ListSubItem.ImageIndex in DrawSingleItem; its
		/// frame height also raises the caption and line heights.
		/// </summary>
		public ImageStrip CheckImage {
			get { return checkImage; }
			set {
				if ( this.checkImage != value ) {
					this.checkImage = value;
					OnPropertyChanged( PropertyChangeKey.CheckImage );
				}
			}
		}
		#endregion

		#region CheckImageOverride
		/// <summary>
		/// Replaces the built-in check box frames wherever check boxes are drawn or measured. The
		/// height calculations fall back to the default frames while this strip has no frames.
		/// </summary>
		public ImageStrip CheckImageOverride {
			get { return checkImageOverride; }
			set {
				if ( this.checkImageOverride != value ) {
					this.checkImageOverride = value;
					OnPropertyChanged( PropertyChangeKey.CheckImageOverride );
				}
			}
		}
		#endregion

		#region ItemBorderVisible
		/// <summary>
		/// Adds two pixels to each item's height in EnsureItemHeight.
		/// </summary>
		public bool ItemBorderVisible {
			get { return itemBorderVisible; }
			set {
				if ( this.itemBorderVisible != value ) {
					this.itemBorderVisible = value;
					OnPropertyChanged( PropertyChangeKey.ItemBorderVisible );
				}
			}
		}
		#endregion

		#region HoverColor
		public System.Drawing.Color HoverColor {
			get { return hoverColor; }
			set {
				if ( this.hoverColor != value ) {
					this.hoverColor = value;
					OnPropertyChanged( PropertyChangeKey.HoverColor );
				}
			}
		}

		private bool ShouldSerializeHoverColor() {

			return hoverColor != SystemColors.Highlight;
		}

		private void ResetHoverColor() {

			this.HoverColor = SystemColors.Highlight;
		}
		#endregion

		#region GridLineWidth
		public int GridLineWidth {
			get { return gridLineWidth; }
			set {
				if ( this.gridLineWidth != value ) {
					this.gridLineWidth = value;
					OnPropertyChanged( PropertyChangeKey.GridLineWidth );
				}
			}
		}
		#endregion

		#region VisibleLinesPerItem
		/// <summary>
		/// The caption counts as one line, so 3 means a caption plus two sub-item lines. Zero or
		/// negative values are ignored without notice, which keeps the count at 1 or more.
		/// </summary>
		public int VisibleLinesPerItem {
			get { return visibleLinesPerItem; }
			set {
				if ( this.visibleLinesPerItem != value && value > 0 ) {
					this.visibleLinesPerItem = value;
					OnPropertyChanged( PropertyChangeKey.VisibleLinesPerItem );
				}
			}
		}
		#endregion

		#region AlternateRowColor
		public System.Drawing.Color AlternateRowColor {
			get { return alternateRowColor; }
			set { 
				if ( this.alternateRowColor != value ) {
					this.alternateRowColor = value;
					this.OnPropertyChanged( PropertyChangeKey.AlternateRowColor );
				}
			}
		}

		private bool ShouldSerializeAlternateRowColor() {

			return alternateRowColor != ColorUtility.GetAlternateRowColor();
		}

		private void ResetAlternateRowColor() {

			this.AlternateRowColor = ColorUtility.GetAlternateRowColor();
		} 
		#endregion

		#region SelectedTextColor

		/// <summary>
		/// A <see cref="System.Drawing.Color"/> used for the text color of the selected item.
		/// </summary>
		public System.Drawing.Color SelectedTextColor {
			get { return selectedTextColor; }
			set { 
				if ( this.selectedTextColor != value ) {
					this.selectedTextColor = value;
					this.OnPropertyChanged( PropertyChangeKey.SelectedTextColor );
				}
			}
		}

		private bool ShouldSerializeSelectedTextColor() {

			return selectedTextColor != Color.Empty; 
		}

		private void ResetSelectedTextColor() {

			SelectedTextColor = Color.Empty;
		} 

		#endregion

		#region DividerColor
		public System.Drawing.Color DividerColor {
			get { return dividerColor; }
			set { 
				if ( this.dividerColor != value ) {
					this.dividerColor = value;
					this.OnPropertyChanged( PropertyChangeKey.DividerColor );
				}
			}
		}

		private bool ShouldSerializeDividerColor() {

			return dividerColor != ColorUtility.GetDividerColor();
		}

		private void ResetDividerColor() {

			this.DividerColor = ColorUtility.GetDividerColor();
		} 
		#endregion

		#region HeaderBackColor
		public System.Drawing.Color HeaderBackColor {
			get { return headerBackColor; }
			set { 
				if ( this.headerBackColor != value ) {
					this.headerBackColor = value;
					this.OnPropertyChanged( PropertyChangeKey.HeaderBackColor );
				}
			}
		}

		private bool ShouldSerializeHeaderBackColor() {

			return headerBackColor != SystemColors.Control;
		}

		private void ResetHeaderBackColor() {

			this.HeaderBackColor = SystemColors.Control;
		} 
		#endregion

		#region Scrollbar
		/// <summary>
		/// Returns the vertical scrollbar used by the control.
		/// </summary>
		[Category("Behavior 3"),Description("The vertical scrollbar.")]
		public SkinnedScrollBar Scrollbar {
			get { return scrollBar; }
		}
		#endregion

		#region FocusedIndex

		/// <summary>
		/// Gets or sets the zero-based index of the currently selected item.
		/// </summary>
		public int FocusedIndex  {
			get {				
				return selectedIndex; 
			}
			// A new index is stored as given, with -1 meaning none, and the selection notification
			// is raised through GetBorderWidth. Setting the current index again does nothing.
			set { 
				if ( selectedIndex != value ) {
					selectedIndex = value;
					GetBorderWidth();
				}
			}
		}
		#endregion

		#region Sorting
		public SortOrder Sorting {
			get { return sortOrder; }
			// Choosing Ascending or Descending sorts the item collection at once; returning to
			// None keeps the current order.
			set {
				if ( this.sortOrder != value ) {
					this.sortOrder = value;
					if ( this.sortOrder != SortOrder.None )
						items.Sort();
					OnPropertyChanged( PropertyChangeKey.Sorting );
				}
			}
		}
		#endregion

		#region ShownItems
		internal ItemCollection ShownItems {
			get { return shownItems; }
		}
		#endregion

		#endregion

		#region Public Methods

		#region GetItemBounds

		/// <summary>
		/// Returns the rectangle for an item with an index of the indicated value.
		/// </summary>
		/// <param name="index">The index of the item.</param>
		public Rectangle GetItemBounds( int index ) { 

			// Bounds are returned only for an item present in shownItems; an index past the end,
			// or an item not currently laid out, yields Rectangle.Empty.
			if ( index < items.Count ) {
				ListItem item = items.GetItem( index );

				if ( this.shownItems.Contains( item ) == true )
					return item.Bounds;
			}

			return Rectangle.Empty;
		}
		#endregion		

		#region IsItemSelected

		/// <summary>
		/// Returns true if the item at the specified index is selected.
		/// </summary>
		/// <param name="index">The index of the item used to get it's selected state.</param>
		public bool IsItemSelected( int index ) { 

			// An index past the end gives false rather than an exception.
			if ( index < items.Count ) {
				ListItem item = items.GetItem( index );

				if ( selectedItems.Contains( item ) == true ) {
					return true;
				}
			}

			return false;
		}
		#endregion

		#region SetItemSelected

		/// <summary>
		/// Selects or unselects the item at the specified index.
		/// </summary>
		/// <param name="index">The index of the item to select.</param>
		/// <param name="selected">Determines whether to select or unselect true==selected, false=unselected.</param>
		public void SetItemSelected( int index, bool selected ) { 

			// Repaints only when membership actually changes. selectedIndex and the selection
			// notification are left alone, so SelectedItem in One mode is not affected.
			if ( index < items.Count ) {
				ListItem item = items.GetItem( index );

				if ( selected == false && 
						selectedItems.Contains( item ) == true ) {

					selectedItems.Remove( item );
					Invalidate();
				} else if ( selected == true &&
						selectedItems.Contains( item ) == false ) {
					
					selectedItems.Add( item );
					Invalidate();
				}
			}
		}
		#endregion

		#region ColorOddRows
		
		/// <summary>
		/// Sets the <see cref="System.Drawing.Color"/> of all items that have an odd index.
		/// </summary>
		/// <param name="color">The <see cref="System.Drawing.Color"/> to use for the background item color.</param>
		public void ColorOddRows( System.Drawing.Color color ) { 
			// The field is switched off directly rather than through RepaintEnabled, so no
			// notification is raised. Afterwards it is set back to true whatever its earlier
			// value, and one Invalidate covers all rows. Index 0 counts as even, so this colors
			// rows 1, 3, 5 and so on.
			repaintEnabled = false;
			for ( int index = 0; index < items.Count; index ++ ) {
				if ( index % 2 != 0 ) {
					ListItem item = items.GetItem( index );
					item.BackColor = color;
				}
			}
			repaintEnabled = true;
			Invalidate();
		}
		#endregion

		#region ColorEvenRows

		/// <summary>
		/// Sets the <see cref="System.Drawing.Color"/> of all items that have an even index.
		/// </summary>
		/// <param name="color">The <see cref="System.Drawing.Color"/> used for the items.</param>
		public void ColorEvenRows( System.Drawing.Color color ) { 
			// Same pattern as ColorOddRows, applied to rows 0, 2, 4 and so on.
			repaintEnabled = false;
			for ( int index = 0; index < items.Count; index ++ ) {
				if ( index % 2 == 0 ) {
					ListItem item = items.GetItem( index );
					item.BackColor = color;
				}
			}
			repaintEnabled = true;
			Invalidate();	
		} 
		#endregion	

		#region GetItemHeight

		/// <summary>
		/// Returns the height of an item.
		/// </summary>
		public int GetItemHeight() { 

			// The height is recomputed on every call, so the result reflects current fonts and
			// settings even before the first paint.
			EnsureItemHeight(); 
			return this.m_itemHeight;
		}
		#endregion

		#region HitTest

		/// <summary>
		/// Given a Points x and y coordinates this method determines if the mouse is over
		/// an item and returns it's index
		/// </summary>
		/// <param name="pt">A <see cref="System.Drawing.Point"/> structure that represents the x and y coordinates.</param>
		public int HitTest( Point pt ) {
			return HitTest( pt.X, pt.Y );
		}
		/// <summary>
		/// Given a Points x and y coordinates this method determines if the mouse is over
		/// an item and returns it's index
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		public int HitTest( int x, int y ) {

			EnsureItemHeight();

			// calculate the index of the item
			int itemHeight = this.m_itemHeight;
			// Adding back the scroll offset turns a client y into a position within the full list,
			// and integer division picks the row. With m_offset -40, y 25 and an item height of
			// 30, (40 + 25) / 30 = 2. Only rows past the end return -1, and x is never examined.
			int hovered = (-m_offset + y) / itemHeight;

			if ( hovered >= this.Items.Count )
				return -1;

			return hovered;
		}
		#endregion

		#endregion

		#region Private Methods

		#region CreateScaledBitmap
		/// <summary>
		/// Creates the background image scaled to the control's width and the items' height.
		/// </summary>
		private void CreateScaledBitmap() {
			// The bitmap is sized to the taller of the client area and all items, so it can cover
			// content that scrolls. For example, 10 items of 51 pixels in a 160 by 200 client give
			// a 160 by 510 bitmap. An existing bitmap of the right size is reused. Nothing happens
			// without a background image or when the client area is empty.
			if ( base.BackgroundImage != null &&
				this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0 ) {

				int height = TotalUpdateItemHeight();
				height = System.Math.Max( this.ClientRectangle.Height, height );

				if ( this.m_bitmap != null ) {
					if ( this.m_bitmap.Width != this.ClientRectangle.Width || this.m_bitmap.Height != height ) {
						this.m_bitmap.Dispose();
						this.m_bitmap = new System.Drawing.Bitmap( base.BackgroundImage, this.ClientRectangle.Width, height );
					}
				} else {
					this.m_bitmap = new System.Drawing.Bitmap( base.BackgroundImage, this.ClientRectangle.Width, height );
				}
			}
		}
		#endregion

		#region CreateBackgroundImageBitmap
		/// <summary>
		/// Creates the item image scaled to the width of the control.
		/// </summary>
		private void CreateBackgroundImageBitmap() {
			// A stretched copy whose width differs from the client is disposed. Then, whenever
			// itemImage is set, a fresh copy is made at the client width, keeping the source
			// image's height.
			if ( this.scaledImage != null && this.ClientRectangle.Width > 0 ) {
				if ( this.scaledImage.Width != this.ClientRectangle.Width )
					this.scaledImage.Dispose();
			}

			if ( this.itemImage != null && this.ClientRectangle.Width > 0 ) {
				this.scaledImage = new System.Drawing.Bitmap( itemImage, this.ClientRectangle.Width, itemImage.Height );
			}
		}
		#endregion

		#region DrawBackgroundGradient
		private void DrawBackgroundGradient( Graphics g ) {

			// A background image takes priority over the gradient. Horizontal mode blends from
			// gradientTopColor at the left edge to gradientBottomColor at the right.
			if ( this.UseGradient() == true && this.BackgroundImage == null ) {			
				Rectangle rc = this.ClientRectangle;
				using ( LinearGradientBrush brush = new LinearGradientBrush( rc, this.gradientTopColor, this.gradientBottomColor, LinearGradientMode.Horizontal ) ) {
					g.FillRectangle( brush, 				
						this.ClientRectangle );
				}
			}
		}
		#endregion

		#region GetCheckRect
		/// <summary>
		/// Centers the check frame vertically within the caption band and places it at the item's
		/// indent. With a 17-pixel caption, a 16-pixel frame and CellMargin 0, the box starts at
		/// top + 0 + (17 - 16) / 2 = top.
		/// </summary>
		private Rectangle GetCheckRect( ListItem item, int top ) {
		
			// return the checkbox rect. 
			ImageStrip image = defaultCheckImages;
			if ( this.checkImageOverride != null )
				image = this.checkImageOverride;

			int height	= this.GetCaptionHeight();
			int topOff	= top + this.linePadding + ( height - image.FrameSize.Height ) / 2;

			return new Rectangle( item.Indent, topOff, image.FrameSize.Width, image.FrameSize.Height );
		}
		#endregion

		#region DrawSingleItem

		/// <summary>
		/// Draws the sub item lines of a single item.
		/// </summary>
		private void DrawSingleItem(Graphics g, ListItem item, int top, bool selected ) {

			// top arrives as the item's top edge. Adding the caption height makes the first
			// sub-item line start right below the caption, and each later line moves down by one
			// display height. Sub items are fetched by line number, so the item needs at least
			// visibleLinesPerItem - 1 of them.
			int height = this.GetDisplayHeight();
			top += this.GetCaptionHeight();

			// go through each of the sub items and draw the
			// text associated with them.
			for ( int x = 0; x < visibleLinesPerItem - 1; x ++ ) {
				ListSubItem subItem = item.SubItems.GetItem( x );

				int left = subItem.Indent;
				int offsetTop = 0;

				if ( showCheckBoxes == true && item.HasCheckBox == true ) {
					// draw the check box of the sub item
					ImageStrip checkImages = defaultCheckImages;
					if ( this.checkImageOverride != null )
						checkImages = this.checkImageOverride;

					// The check rectangle is stored on the sub item so that a later click in
					// ToggleChecked can find it.
					subItem.CheckBounds = this.GetSubItemRect( subItem, top );

					checkImages.DrawFrameAt( g, subItem.CheckBounds.Left, subItem.CheckBounds.Top, (int)subItem.CheckState - 1 );
					left += checkImages.FrameSize.Width + subItem.Padding;
				} else if ( this.showImages == true && this.checkImage != null && subItem.ImageIndex != -1 ) {					

					// The image is centered within the line, and the text then starts right of it
					// by the frame width plus the sub item's padding.
					offsetTop = top + ( height - this.checkImage.FrameSize.Height ) / 2;
					checkImage.DrawFrameAt( g, left, offsetTop, subItem.ImageIndex );					
					left += checkImage.FrameSize.Width + subItem.Padding;
				}

				System.Drawing.Color itemColor = subItem.ForeColor;
				if ( this.selectedTextColor != Color.Empty ) {
					if ( selected ) {
						itemColor = this.selectedTextColor;
					}
				}

				// calculate the text y coordinate based on the height of the
				// font and the height of the line.
				offsetTop = top + ( height - this.itemsFont.Height ) / 2;

				// The brush, and any styled font, are created for each line and disposed in
				// finally blocks, so an exception from DrawString does not leak GDI objects.
				System.Drawing.Brush brush = new System.Drawing.SolidBrush( itemColor );
				try {

					if ( subItem.FontStyle != FontStyle.Regular ) {
						System.Drawing.Font font	= new System.Drawing.Font( this.itemsFont.FontFamily, this.itemsFont.SizeInPoints, subItem.FontStyle );
						try {
							g.DrawString( subItem.Text, font, brush, left, offsetTop );
						} finally {
							if (font != null)
								font.Dispose();
						}
					} else	
						g.DrawString( subItem.Text, this.itemsFont, brush, left, offsetTop );

				} finally	{

					if ( brush != null )
						brush.Dispose();
				}

				top += height;
			}
		}
		#endregion

		#region GetSubItemRect
		
		/// <summary>
		/// Works like GetCheckRect, but centers the frame within one sub-item line instead of the
		/// caption, and without the CellMargin shift.
		/// </summary>
		private Rectangle GetSubItemRect( ListSubItem subItem, int top ) {

			// return the checkbox rect. 
			ImageStrip image = defaultCheckImages;
			if ( this.checkImageOverride != null )
				image = this.checkImageOverride;

			int height	= this.GetDisplayHeight();
			int topOff	= top + ( height - image.FrameSize.Height ) / 2;

			return new Rectangle( subItem.Indent, topOff, image.FrameSize.Width, image.FrameSize.Height );			
		}
		#endregion

		#region ItemIsSelected
		private bool ItemIsSelected( ListItem item ) {

			return selectedItems.Contains(item);
		}

		#endregion

		#region EnsureItemHeight

		/// <summary>
		/// Item height is the caption plus one display line per sub-item line, padding above and
		/// below, and a 2-pixel border when shown. With caption and display heights of 17, three
		/// lines per item and CellMargin 0, the height is 17 + 17 * 2 + 0 = 51.
		/// </summary>
		private void EnsureItemHeight() {
			m_itemHeight = this.GetCaptionHeight();

			int displayHeight = this.GetDisplayHeight();
			m_itemHeight += displayHeight * ( this.visibleLinesPerItem - 1 );

			m_itemHeight += linePadding * 2;

			// add our pixels for the border (if we're showing it)
			if ( this.itemBorderVisible == true ) {
				m_itemHeight += 2;
			}
		}

		#endregion

		#region GetCaptionHeight

		/// <summary>
		/// The caption line must fit both the caption font and whichever image can appear in it:
		/// the check frame when check boxes are on, otherwise the CheckImage frame even if
		/// ShowImages is off. An override strip with no frames is passed over in favour of the
		/// default check frames.
		/// </summary>
		private int GetCaptionHeight() {
			int height = this.captionFont.Height;

			if ( this.showCheckBoxes == true ) {
				if ( this.checkImageOverride != null && this.checkImageOverride.FrameCount > 0 )
					height = System.Math.Max( height, this.checkImageOverride.FrameSize.Height );
				else
					height = System.Math.Max( height, defaultCheckImages.FrameSize.Height );
			} else if ( this.checkImage != null ) {
				height = System.Math.Max( height, this.checkImage.FrameSize.Height );
			}

			height += borderSpace * 2;

			return height;
		}
		#endregion

		#region GetDisplayHeight

		/// <summary>
		/// Same rule for sub-item lines, except that CheckImage counts only while ShowImages is on,
		/// which matches when DrawSingleItem draws it.
		/// </summary>
		private int GetDisplayHeight() {
			int height = this.itemsFont.Height;

			if ( this.showCheckBoxes == true ) {
				if ( this.checkImageOverride != null && this.checkImageOverride.FrameCount > 0 )
					height = System.Math.Max( height, this.checkImageOverride.FrameSize.Height );
				else
					height = System.Math.Max( height, defaultCheckImages.FrameSize.Height );
			} else if ( this.checkImage != null && this.showImages == true ) {
				height = System.Math.Max( height, this.checkImage.FrameSize.Height );
			}

			height += borderPadding * 2;

			return height;
		}
		#endregion

		#region TotalUpdateItemHeight
		/// <summary>
		/// Total pixel height of all items; it is used as the scroll range and as the background
		/// bitmap height.
		/// </summary>
		private int TotalUpdateItemHeight() {
			EnsureItemHeight();
			return m_itemHeight * items.Count;
		}
		#endregion

		#region UpdateScrollbar
		private void UpdateScrollbar() {
			Rectangle rc		= this.ClientRectangle;

			// The bar is shown only when the items are taller than the client area; otherwise it
			// is hidden and the offset returns to zero. The range is the total item height, with
			// one client height as the page. For example, 10 items of 51 pixels in a 200-pixel
			// client give a maximum of 510, a large change of 200 and a small change of 25. A
			// value beyond 510 - 200 = 310 is reset to the top. Nothing changes while the client
			// area is empty.
			if ( this.ClientRectangle.Width != 0 &&
				this.ClientRectangle.Height != 0 ) {

				// get the total height
				int totalHeight = TotalUpdateItemHeight();

				// Determine if we need to scroll or whether we can show all items.
				if ( totalHeight <= rc.Height ) {
					scrollBar.Visible	= false;
					m_offset			= 0;					
				} else {
					if ( scrollBar.Visible == false)
						scrollBar.Visible = true;
				}

				if (scrollBar.Visible == true ) {
					int height = rc.Height;

					scrollBar.SetMinimum( 0 );
					scrollBar.SetMaximum( totalHeight );
					scrollBar.SetLargeChange( height );
					scrollBar.SetSmallChange( m_itemHeight / 2 );

					if ( this.scrollBar.GetValue() > this.scrollBar.GetMaximum() - this.scrollBar.GetLargeChange() ) {
						this.scrollBar.SetValue( 0 );
						m_offset = 0;
					}
				}
			}
		}
		#endregion

		#region IsValidKey

		/// <summary>
		/// True only for plain Up or Down; any modifier bits make both comparisons fail.
		/// </summary>
		private bool IsValidKey( System.Windows.Forms.Keys keyData ) {

			if ( keyData == Keys.Up || keyData == Keys.Down )
				return true;
			return false;
		}
		#endregion

		#region IsMultiSelection

		/// <summary>
		/// True for the two modes in which DrawItem adds the focused item to selectedItems.
		/// </summary>
		private bool IsMultiSelection() {
			if ( this.selectionMode == SelectionMode.MultiSimple || this.selectionMode == SelectionMode.MultiExtended )
				return true;
			return false;
		}
		#endregion

		#region CreateGraphicsForDoubleBuffer

		/// <summary>
		/// The buffer is rebuilt at the client size each time; with an empty client area, the old
		/// buffer and its graphics are kept.
		/// </summary>
		private void CreateGraphicsForDoubleBuffer( ) {

			if (this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0 ) {
				if (this.m_gdiBufferSurface != null)
					this.m_gdiBufferSurface.DisposeImages();
				
				this.m_gdiBufferSurface		= new BitmapCache();
				this.m_doubleBufferGraphics	= this.m_gdiBufferSurface.GetGraphics( this.ClientRectangle.Width, this.ClientRectangle.Height );
			}
		}

		#endregion

		#region DrawItem

		/// <summary>
		/// Repaints a single row straight to the window, outside the normal paint cycle. The row is
		/// drawn into a temporary surface the width of the client minus the scroll bar, and only
		/// that row is copied. In the multi modes this also adds the item at selectedIndex to
		/// selectedItems if it is missing, which is how a Ctrl-click in MultiExtended selects its
		/// item.
		/// </summary>
		private void DrawItem( int index ) {		

			if ( this.ClientRectangle.Width == 0 ||
				this.ClientRectangle.Height == 0 )
				return;

			ListItem item = items.GetItem( index );
			if ( index == selectedIndex &&
				selectedItems.Contains( item ) == false &&
				this.IsMultiSelection() == true ) {
				selectedItems.Add( item );
			}

			int bufferWidth = 0;
			if (this.scrollBar != null && this.scrollBar.Visible == true )
				bufferWidth = this.scrollBar.GetScrollBarWidth();

			BitmapCache ourGraphics		= new BitmapCache();
			Graphics tempGraphics		= ourGraphics.GetGraphics(
											this.ClientRectangle.Width-bufferWidth,
											this.ClientRectangle.Height);

			// draw the item
			ListItem dispItem		= shownItems.GetItem( index );
			// Row top in client coordinates: with m_offset -60, index 3 and an item height of 51,
			// the row starts at -60 + 153 = 93.
			int	itemTop				= m_offset + index*m_itemHeight;
			DrawItemText( tempGraphics, dispItem, itemTop );

			Graphics newGraphics	= Graphics.FromHwnd(Handle);
	
			// construct a bounding box for the update area
			Rectangle rect			= new Rectangle(
				ClientRectangle.Left,
				itemTop,
				ClientRectangle.Width - bufferWidth,
				m_itemHeight);

			// The region covers only the item's own row, so rows below are left as they are on
			// screen.
			ourGraphics.DrawTo( newGraphics, rect, rect );	
			// The temporary surface and both Graphics objects are released on every call.
			ourGraphics.Release();

			newGraphics.Dispose();
			tempGraphics.Dispose();
		}

		#endregion		

		#region SelectIndex
		/// <summary>
		/// Applies a click selection according to SelectionMode. selectedIndex is cleared first so
		/// that the previously selected row redraws as unselected. On the common path, FocusedIndex
		/// then stores the new index and raises the notification before DrawItem paints the row as
		/// selected.
		/// </summary>
		private void SelectIndex(int index) {

			// see if the item is the same in single selection mode
			if ( selectedIndex == index && this.selectionMode == SelectionMode.One )
				return;			

			int lastSelectedIndex = selectedIndex;
			selectedIndex = -1;

			bool DrawBorder = true;
			if ( this.selectionMode == SelectionMode.One ) {
				// redraw the previously selected item
				if ( lastSelectedIndex != -1 && lastSelectedIndex < shownItems.Count )
					DrawItem( lastSelectedIndex );

			} else if ( this.selectionMode == SelectionMode.MultiSimple )  {

				// Each click toggles the item's membership. A removal repaints the row, raises the
				// notification and skips the final DrawItem, and the end of the method then leaves
				// FocusedIndex at -1.
				ListItem item = items.GetItem( index );
			
				// see if the item is already selected.  If so, remove it, otherwise add it
				if ( selectedItems.Contains (item ) == true ) {				

					selectedItems.Remove( item );
					DrawItem( index );
					DrawBorder = false;
					GetBorderWidth();
				} else {
					selectedItems.Add( item );
				}
				
			} else if ( this.selectionMode == SelectionMode.MultiExtended ) {				

				// see if the ctrl or shift keys are being held down
				bool isControl	= ( ModifierKeys & Keys.Control)			!= 0;
				// A plain click replaces the selection with the clicked item and assigns
				// selectedIndex directly, so FocusedIndex's notification is not raised on this
				// path. Shift extends a range. Ctrl alone falls through to the final DrawItem,
				// which adds the item.
				bool isShift	= ( ModifierKeys & Keys.Shift)				!= 0;

				if ( isControl == false && isShift == false ) {
					selectedItems.Clear();
					selectedItems.Add( items.GetItem( index ) );
					selectedIndex = index;
					Invalidate();
					return;
				} else if ( isShift == true ) {
					// clear the selection if ctrl isn't being held down.
					if ( isControl == false)
						selectedItems.Clear();

					// The range is inclusive and runs from the previously focused index to the
					// clicked one in either direction: a previous index of 2 and a click on 5 add
					// items 2 to 5. With no previous focus the previous index is -1, startIndex
					// becomes -1 and the range is skipped. Holding Ctrl as well keeps the earlier
					// selections.
					int startIndex = 0, endIndex = 0;

					// see which direction we're going
					if ( index > lastSelectedIndex ) {
						startIndex	= lastSelectedIndex;
						endIndex	= index;
					} else if ( index < lastSelectedIndex ) {
						startIndex	= index;
						endIndex	= lastSelectedIndex;
					}

					// add all of the items in the range to the selected items.
					if ( startIndex != -1 && lastSelectedIndex != index ) { 
						for ( int x = startIndex; x <= endIndex; x ++ ) {
							ListItem i = items.GetItem( x );
							if ( selectedItems.Contains( i ) == false )
								selectedItems.Add( i );
						}
					}
					FocusedIndex = index;
					Invalidate();	
					return;
				}
			} 

			// Paths that reach this point publish the new index and repaint its row; only a
			// MultiSimple removal skips it.
			if ( DrawBorder == true ) {
				FocusedIndex = index;
				DrawItem( selectedIndex );
				return;		
			}

			selectedIndex = lastSelectedIndex;
			if ( selectedIndex == lastSelectedIndex )
				FocusedIndex = -1;
		}
		#endregion

		#region HitTestShownItems

		/// <summary>
		/// The first item whose laid-out bounds contain the point wins; -1 means the point is on no
		/// item, including any empty space below the last one.
		/// </summary>
		private int HitTestShownItems( System.Drawing.Point pt ) {
			for (int index = 0; index < shownItems.Count; index++)
			{
				if ( shownItems.GetItem( index ).Bounds.Contains( pt ) )
					return index;
			}

			//Nothing found.
			return -1;
		}
		#endregion

		#region OnItemAdded
		/// <summary>
		/// Handler for the collection's change event: the scroll range depends on the item count,
		/// so it is recomputed before the repaint.
		/// </summary>
		private void OnItemAdded( object sender, EventArgs e ) {
			UpdateScrollbar();
			Invalidate();
		}
		#endregion		

		#region ScrollItems
		/// <summary>
		/// Scrolls the window contents and paints the uncovered area from the double buffer.
		/// </summary>
		private void ScrollItems( bool excludeSelectedRect ) {
			// m_offset is updated first so that the paint below lays rows out at the new scroll
			// position.
			m_offset = scrollBar.GetValue() * -1;

			// The offscreen buffer is created on first use if no resize has built it yet.
			if ( m_gdiBufferSurface == null )
				CreateGraphicsForDoubleBuffer();

			Rectangle rc			= this.ClientRectangle;
			NativeRect clipRect		= RectangleConverter.ToEdgeRectangle( rc );
			NativeRect updateRect	= default( NativeRect );
			Rectangle scrollRect	= Rectangle.Empty;
			NativeRect nativeScrollRect = default( NativeRect );

			// The shift is the difference between the bar's previous and current value. For a move
			// from 100 to 130, delta is -30: the pixels from y 30 down move up by 30, exposing a
			// 30-pixel strip at the bottom. A positive delta moves the upper part down and exposes
			// a strip at the top. Every caller in this class passes false for excludeSelectedRect.
			int delta		= scrollBar.GetPreviousValue() - scrollBar.GetValue();
			int distance	= System.Math.Abs( delta );
			Rectangle paintRect;

			if ( delta < 0 ) {
				if ( excludeSelectedRect )
					scrollRect = new Rectangle( rc.Left, rc.Top + distance, rc.Width, lastSelectedRect.Top - distance );
				else
					scrollRect = new Rectangle( rc.Left, rc.Top + distance, rc.Width, rc.Height - distance );

				nativeScrollRect	= RectangleConverter.ToEdgeRectangle( scrollRect );
				paintRect			= new Rectangle( rc.Left, rc.Bottom - distance, rc.Width, distance );
			} else {
				if ( excludeSelectedRect )
					scrollRect = new Rectangle( rc.Left, lastSelectedRect.Bottom, rc.Width, rc.Height - distance );
				else
					scrollRect = new Rectangle( rc.Left, rc.Top, rc.Width, rc.Height - distance );

				nativeScrollRect	= RectangleConverter.ToEdgeRectangle( scrollRect );
				paintRect			= new Rectangle( rc.Left, rc.Top, rc.Width, distance );
			}

			// ScrollWindowEx shifts the existing pixels by delta within the clip rectangle and
			// marks the uncovered area invalid, so only the strip needs fresh pixels.
			GdiNative.ScrollWindowEx( Handle, 0, delta, ref nativeScrollRect, ref clipRect, IntPtr.Zero, ref updateRect, ScrollWindowFlags.Invalidate );

			// The whole control is painted into the offscreen buffer, with invalidateRect naming
			// the exposed strip; afterwards only that strip is copied to the window.
			PaintEventArgs args = new PaintEventArgs( m_doubleBufferGraphics, this.ClientRectangle );

			// repaint the whole height if the parent clips the control
			if ( Parent != null ) {
				// Bounds is in parent coordinates, so a bottom edge past the parent's client
				// height means the lower part of the control is cut off.
				int parentBottom = Parent.ClientRectangle.Bottom;
				if ( parentBottom < Bounds.Bottom )
					paintRect = new Rectangle( paintRect.Left, 0, paintRect.Width, Bounds.Height );
			}

			invalidateRect = paintRect;
			OnPaint( args );

			// In exclude mode the copied strip is trimmed against lastSelectedRect. A strip that
			// starts inside that row is moved to begin below it, and one that reaches the row is
			// shortened, unless the last shown item is the selected one.
			if ( excludeSelectedRect ) {
				if ( paintRect.Top <= lastSelectedRect.Bottom && lastSelectedRect.Top < paintRect.Top ) {
					int height = paintRect.Height - ( lastSelectedRect.Bottom - paintRect.Top );
					paintRect = new Rectangle( paintRect.Left, lastSelectedRect.Bottom, paintRect.Width, height );
				} else if ( lastSelectedRect.Top <= paintRect.Bottom && selectedIndex != shownItems.Count - 1 ) {
					int height = paintRect.Height - System.Math.Abs( lastSelectedRect.Top - paintRect.Bottom );
					paintRect = new Rectangle( paintRect.Left, paintRect.Top, paintRect.Width, height );
				}
			}

			Graphics g = Graphics.FromHwnd( Handle );
			m_gdiBufferSurface.DrawTo( g, paintRect, paintRect );
			g.Dispose();
		}
		#endregion

		#region Overlaps
		/// <summary>
		/// True when the row from top to top + m_itemHeight meets the update rectangle vertically.
		/// The three tests cover a row entering from above, a row enclosing the rectangle and a row
		/// starting inside it, and shared edges count. A row at 100 with height 51 against an area
		/// from 140 to 200 matches the first test.
		/// </summary>
		private bool Overlaps( int top, Rectangle updateRect) {
			int bottom = top + m_itemHeight;

			// see if the item is within the updated rect
			bool valid1 = (top <= updateRect.Top && bottom >= updateRect.Top &&
				bottom <= updateRect.Bottom);
			bool valid2 = (top <= updateRect.Top && bottom >= updateRect.Bottom);
			bool valid3 = (top >= updateRect.Top && top <= updateRect.Bottom);

			if (valid1 || valid2 || valid3)
				return true;
			return false;
		}
		#endregion

		#region BuildControlRects

		/// <summary>
		/// Lays out check rectangles for an item placed at top: the caption box comes from
		/// GetCheckRect, and one box per sub item is stacked a display height apart, starting below
		/// the caption. An item without a check box gets empty rectangles throughout, so
		/// ToggleChecked ignores clicks on it.
		/// </summary>
		private void BuildControlRects(ListItem item, int top ) {
			int height		= this.GetDisplayHeight();
			int subCount	= item.SubItems.Count;

			if ( item.HasCheckBox == true ) {
				item.CheckBounds = this.GetCheckRect( item, top );

				// calculate the offset to the top of the sub items below the caption.
				int offsetTop = top + this.GetCaptionHeight();

				for ( int x = 0; x < subCount; x ++ ) {
					ListSubItem subItem = item.SubItems.GetItem( x );

					if ( subItem.HasCheckBox == true )
						subItem.CheckBounds = this.GetSubItemRect( subItem, offsetTop );
					else
						subItem.CheckBounds = Rectangle.Empty;

					// increment the top of the next row of text
					offsetTop += height;
				}
				return;
			}

			item.CheckBounds = Rectangle.Empty;
			for ( int x = 0; x < subCount; x ++ ) {
				ListSubItem subItem = item.SubItems.GetItem( x );
				subItem.CheckBounds = Rectangle.Empty;
			}
		}

		#endregion

		#region UseGradient
		private bool UseGradient() {
			if ( this.gradientTopColor != Color.Empty && this.gradientBottomColor != Color.Empty )
				return true;
			return false;
		}
		#endregion

		#region ToggleChecked

		/// <summary>
		/// Toggles the check state if the item contains a point.
		/// </summary>
		/// <param name="pt">A <see cref="System.Drawing.Point"/> indicating the location of a mouse click.</param>
		/// <param name="hitIndex">The index of the item that was clicked.</param>
		private bool ToggleChecked( Point pt, int hitIndex ) {

			// hitIndex comes from shownItems but is used to index items here, so the two
			// collections are expected to line up. The caption check box is tested first, then
			// each sub item in order, and only the first hit toggles. Returning true tells
			// OnMouseDown not to change the selection.
			ListItem hitItem = items.GetItem( hitIndex );

			if ( hitItem.CheckBounds.Contains( pt ) == true ) {
				hitItem.CheckState = GetNextCheckState( hitItem.CheckState );
				// the point fell within a checkbox
				return true;
			}

			// see if the point was above any of the other checkboxes
			int subCount = hitItem.SubItems.Count;

			for ( int x = 0; x < subCount; x ++ ) {
				ListSubItem subItem = hitItem.SubItems.GetItem( x );

				if ( subItem.CheckBounds.Contains( pt ) == true ) {
					subItem.CheckState = GetNextCheckState( subItem.CheckState );
					return true;
				}						
			}

			return false;
		}
		#endregion

		#region GetNextCheckState
		/// <summary>
		/// Cycles Unchecked to Checked, then Checked to Indeterminate when ThreeState is on, or
		/// straight back to Unchecked otherwise. Indeterminate always returns to Unchecked, and any
		/// other value comes back unchanged.
		/// </summary>
		private NodeCheckState GetNextCheckState( NodeCheckState currentState ) {
			NodeCheckState nextState = currentState;

			switch ( currentState ) {
				case NodeCheckState.Unchecked:
					nextState = NodeCheckState.Checked;
					break;
				case NodeCheckState.Checked:
					if ( threeState )
						nextState = NodeCheckState.Indeterminate;
					else
						nextState = NodeCheckState.Unchecked;
					break;
				case NodeCheckState.Indeterminate:
					nextState = NodeCheckState.Unchecked;
					break;
			}
			return nextState;
		}
		#endregion

		#region Scrollbar handlers

		/// <summary>
		/// ScrollItems reads the bar's current and previous values itself, so none of these
		/// handlers needs its arguments, including the delta passed to OnScroll and OnThumbDrag.
		/// </summary>
		private void OnUpButtonClick( object sender, EventArgs e ) {
			if ( NeedsScroll() )
				ScrollItems( false );
		}

		private void OnDownButtonClick( object sender, EventArgs e ) {
			if ( NeedsScroll() )
				ScrollItems( false );
		}

		private void OnStartScroll( object sender, EventArgs e ) {
			ScrollItems( false );
		}

		private void OnEndScroll( object sender, EventArgs e ) {
			ScrollItems( false );
		}

		private void OnScroll( object sender, int delta ) {
			ScrollItems( false );
		}

		private void OnThumbDrag( object sender, int delta ) {
			ScrollItems( false );
		}

		/// <summary>
		/// Skips scrolling only when a background image is set and m_offset differs from the scroll
		/// bar value by less than 2; without a background image, the buttons always scroll.
		/// </summary>
		private bool NeedsScroll() {
			if ( base.BackgroundImage != null && System.Math.Abs( m_offset - scrollBar.GetValue() ) < 2 )
				return false;
			return true;
		}
		#endregion

		#region WmMouseWheel
		/// <summary>
		/// A negative wheel delta, from turning the wheel toward the user, moves the bar down by
		/// one small change; a positive delta moves it up. The value is changed before ScrollItems
		/// runs, so it sees both the new and the previous value. The size of the delta is ignored,
		/// so each message scrolls by the small change, which UpdateScrollbar sets to half an item.
		/// </summary>
		private void WmMouseWheel(ref Message message) {
			int delta	= GdiNative.GetWheelDelta( (int)message.WParam.ToInt64() );

			if ( delta < 0 ) {
				scrollBar.SetValue( scrollBar.GetValue() + scrollBar.GetSmallChange() );
				ScrollItems( false );
				return;
			}

			scrollBar.SetValue( scrollBar.GetValue() - scrollBar.GetSmallChange() );
			ScrollItems( false );
		}
		#endregion

		#endregion
	}
}

/*
 * Provides a ComboBox subclass that paints its own border, drop-down button and item backgrounds
 * in configurable colors and in one of several ArrowStyle looks. When UserPaint is set, painting
 * starts in OnPaint. Otherwise WndProc lets the native control handle WM_PAINT and then overlays
 * the border and button through AdjustRect; mouse and focus events repaint the same parts at once
 * with a temporary Graphics. PaintBorder, PaintArrowButton and PaintDropDownButton share the
 * button rectangle that GetEditBox builds from ButtonWidth, which CalcFontHeight sets from the
 * font. In toolbar mode a hook callback is registered on focus and removed on focus loss, and a
 * theme handle is opened lazily and released on theme change or finalization.
 */
namespace App.Controls {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Runtime.InteropServices;
	using System.Reflection;
	using System.Security;
	using Imaging;

	/// <summary>
	/// Extends the standard ComboBox control with consistent
	/// color properties.
	/// </summary>
	///
	[ToolboxItem(false)]
	public partial class FlatComboBox : ComboBox {
		/// <summary>
		/// Window message numbers tested in WndProc, MouseHookProc and HandleDesignWndProc;
		/// OCM_COMMAND is the reflected form of WM_COMMAND that the control receives back from its
		/// parent.
		/// </summary>
		private const int WM_PAINT			= 0x000F;
		private const int WM_NCLBUTTONDOWN	= 0x00A1;
		private const int WM_NCLBUTTONUP	= 0x00A2;
		private const int WM_LBUTTONDOWN	= 0x0201;
		private const int WM_LBUTTONUP		= 0x0202;
		private const int WM_RBUTTONDOWN	= 0x0204;
		private const int WM_RBUTTONUP		= 0x0205;
		private const int WM_THEMECHANGED	= 0x031A;
		private const int OCM_COMMAND		= 0x2111;
		/// <summary>
		/// Notification code compared with the value WndProc extracts from the WParam of
		/// OCM_COMMAND; a match raises ValueChanged.
		/// </summary>
		private const int CBN_KILLFOCUS		= 4;

		/// <summary>
		/// Raised by OnPropertyChanged after an appearance setter stores a new value; assigning the
		/// value already held raises nothing.
		/// </summary>
		public event PropertyChangedHandler4 PropertyChanged;
		/// <summary>
		/// Raised through RaiseValueChanged when WndProc sees CBN_KILLFOCUS, that is when the edit
		/// part loses focus.
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// Optional painter for the selected list item; when null, DrawDefaultItem uses
		/// selectionBackColor and selectionBorderColor instead.
		/// </summary>
		private GradientBorderPainter	renderer	=	null;
		private bool	insetBorder			=	false;
		private bool	showCustomBorder	=	false;
		private bool	useSystemColors		=	true;
		/// <summary>
		/// These defaults have to match the values reloaded in OnSystemColorsChanged and compared
		/// in the ShouldSerialize methods, otherwise the designer would persist colors that were
		/// never changed.
		/// </summary>
		private Color	selectionBackColor	=	ColorUtility.kk();
		private Color	selectionBorderColor	=	SystemColors.Highlight;
		private Color	focusColor			=	SystemColors.Highlight;
		private Color	buttonBackColor		=	SystemColors.Control;
		private Color	pressedBackColor	=	ColorUtility.kk();
		private Color	droppedDownBackColor	=	ColorUtility.b();
		private Color	outerBorderColor	=	SystemColors.ControlDark;
		private Color	disabledBorderColor	=	SystemColors.ControlDark;
		private Color	buttonTextColor		=	SystemColors.ControlText;
		private Color	buttonBorderColor	=	SystemColors.ControlDark;
		/// <summary>
		/// Color.Empty means no custom border; PaintBorder and both button painters test for it
		/// before using the color.
		/// </summary>
		private Color	customBorderColor	=	Color.Empty;
		/// <summary>
		/// Color.Empty means unset, in which case the BackColorOverride getter returns BackColor.
		/// </summary>
		private Color	backColorOverride	=	Color.Empty;
		/// <summary>
		/// Set by HookKeyboard and cleared by UnhookKeyboard; the GCHandle keeps the callback
		/// delegate reachable while native code can still call it.
		/// </summary>
		private IntPtr	hookHandle	=	IntPtr.Zero;
		private GCHandle	hookProcHandle;
		/// <summary>
		/// toolBarMode enables hooking on focus; hooked records whether a hook is in place so
		/// OnGotFocus and OnLostFocus install and remove it once each.
		/// </summary>
		private bool	toolBarMode	=	false;
		private bool	hooked	=	false;
		/// <summary>
		/// Width of the drop-down button in pixels: 13 for normal fonts and 15 once Font.Height
		/// reaches largeFontHeight. GetEditBox and HandleDesignWndProc build the button rectangle
		/// from it.
		/// </summary>
		internal int	ButtonWidth	=	13; 
		/// <summary>
		/// Created in OnHandleCreated only for DropDown style; MouseHookProc treats clicks on its
		/// handle as clicks inside the control.
		/// </summary>
		internal DropDownNativeWindow	DropDownWindow	=	null;
		/// <summary>
		/// DropDownPainted is set by PaintDropDownButton after it draws the dropped-down look;
		/// IsFocusColor is set by PaintBorder whenever it is asked to draw in focusColor.
		/// </summary>
		internal bool	DropDownPainted	=	false;
		internal bool	IsFocusColor	=	false;
		private int		largeFontHeight	= 20;
		private bool	largeFont	= false;
		private bool	hoverEffect	= false;
		/// <summary>
		/// BackColor captured when the control is disabled with an override, and put back when it
		/// is enabled again.
		/// </summary>
		private Color	savedBackColor	=	Color.Empty;
		private ArrowStyle		visualStyle	= ArrowStyle.Standard;
		/// <summary>
		/// Theme handle opened on the first themed draw in DrawComboBox, released on
		/// WM_THEMECHANGED and in the finalizer.
		/// </summary>
		private IntPtr	themeHandle	= IntPtr.Zero;

		/// <summary>
		/// This constructor allows
		/// the minimium height of the control to be set on instantiation
		/// It is mostly intended to be used on the toolbar
		/// </summary>
		public FlatComboBox( bool toolBarUse ) : base() {
			// A toolbar combo is left out of Tab navigation and installs its hook while focused,
			// see OnGotFocus.
			toolBarMode = toolBarUse;
			TabStop = false;
			Initialize();
		}

		/// <summary>
		/// Always call this base constructor so Visual Studio .NET can do it's magic.
		/// </summary>
		public FlatComboBox() : base() {
			// Initialize has to run in every constructor so owner drawing and ButtonWidth are set
			// before the control first paints.
			Initialize();
		}

		private void Initialize() {
			// Required if you want your control to actually paint itself; otherwise
			// ComboBox doesn't really do much since the primary DrawStyle is Normal
			OwnerDrawMode = DrawMode.OwnerDrawFixed;
			// Sets ButtonWidth from the current font before the first paint.
			CalcFontHeight();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		~FlatComboBox() {
			// Releases a theme handle that is still open, meaning one not already released by
			// WM_THEMECHANGED.
			if (themeHandle != IntPtr.Zero) {
				global::I.SettingsHelper.A( themeHandle );
			}
		}

		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged (e);
			// On disable, the current BackColor is saved before the override replaces it; on
			// enable, a saved color is restored. Because the getter falls back to BackColor, an
			// unset override makes the disable branch assign BackColor to itself.
			if( BackColorOverride != Color.Empty && Enabled == false ) {
				savedBackColor = BackColor;
				BackColor = BackColorOverride;
			}
			else if( savedBackColor != Color.Empty && Enabled == true ) {
				BackColor = savedBackColor;
			}
		}

        /// <summary>
        /// Raised when the systems color schems changes. This control
        /// needs to adjust it's own theme colors
        /// </summary>
        /// <param name="e">Standard event.</param>
		protected override void OnSystemColorsChanged(EventArgs e) {
			base.OnSystemColorsChanged(e);

			// With UseSystemColors false, user-set colors survive a system color change; with it
			// true, every color below is reset to its default, custom values included.
			if (useSystemColors) {
				selectionBackColor		= ColorUtility.kk();
				selectionBorderColor	= SystemColors.Highlight;
				focusColor				= SystemColors.Highlight;
				buttonBackColor			= SystemColors.Control;
				pressedBackColor		= ColorUtility.kk();
				droppedDownBackColor	= ColorUtility.b();
				outerBorderColor		= SystemColors.ControlDark;
				disabledBorderColor		= SystemColors.ControlDark;
				buttonTextColor			= SystemColors.ControlText;
				buttonBorderColor		= SystemColors.ControlDark;
			}

			// ButtonWidth is recomputed in either case.
			CalcFontHeight();
		}

        /// <summary>
        /// Pain event raised when the control's window is being drawn.
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe) {
			// Paint handlers run first, and the custom drawing below is painted over their output.
			base.OnPaint (pe);

			// In DropDown style the edit child paints itself, so owner painting stops here. A
			// combo box that paints its own window (no UserPaint) gets no paint event from the
			// native control; where the toolkit raises one anyway, the item it drew is kept.
			if (base.DropDownStyle == ComboBoxStyle.DropDown || !GetStyle(ControlStyles.UserPaint)) {
				return;
			}

			// if disabled, draw and exit
			if (!Enabled) {
				// Disabled painting draws on its own Graphics from CreateGraphics and skips the
				// item and hover handling.
				DrawDisabled();
				return;
			}

			// Fills the client area inset by one pixel, so the border drawn afterwards covers the
			// outer ring.
			DrawCombo(pe.Graphics, this.BackColor);

			// Adjust the item rectangle so we don't bump into the border.
			Rectangle border = ClientRectangle;

			// Draw a regular combo with the item painting
			PaintInflatedItem(pe.Graphics, border, SelectedIndex, false, true);

			// Check if the mouse is hovering over the control.
			Point mousePos = MousePosition;
			// MousePosition is in screen coordinates, so it is converted before being tested
			// against the client rectangle.
			mousePos = PointToClient(mousePos);
			bool mouseOver = border.Contains(mousePos);

			// Is the mouse over, or does the control have focus?
			if (!ContainsFocus && !mouseOver) {
				// Neither focused nor hovered: the border is drawn in BackColor so it blends in,
				// and the arrow button is drawn with disable set.
				PaintBorder(pe.Graphics, BackColor);
				PaintArrowButton(pe.Graphics, true);
			}
			else {
				// Focused or hovered: only the border is repainted here. When the control has
				// focus, the button was already painted through PaintInflatedItem and
				// DrawDefaultItem.
				PaintBorder(pe.Graphics, focusColor);
        }
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated (e);
			if( base.DropDownStyle == ComboBoxStyle.DropDown ) {
				// In DropDown style the window returned by GdiNative.diw is wrapped in a
				// DropDownNativeWindow. This runs on each handle creation, so RecreateComboHandle
				// rebuilds the wrapper.
				IntPtr modHandle = global::j.GdiNative.diw( Handle, 1001 );
        
				if (global::j.GdiNative.D())
					global::j.GdiNative.dhz( Handle );

				DropDownWindow = new DropDownNativeWindow( this );
				DropDownWindow.AssignHandle( modHandle );
			}
		}
		protected override void  OnDrawItem(DrawItemEventArgs e) {
			Graphics g = e.Graphics;
			Rectangle r = e.Bounds;
			// Selected marks the highlighted list item; ComboBoxEdit marks drawing of the edit
			// portion, which DrawDefaultItem never highlights.
			bool isSelected = ((e.State & DrawItemState.Selected) > 0);
			bool editSel = ((e.State & DrawItemState.ComboBoxEdit) > 0);

      // Index -1 means there is no item to draw, and nothing is painted.
      if ( e.Index != -1 ) {
        if ( base.DataSource == null && e.Index < Items.Count )
				  PaintItem(g, r, e.Index, isSelected, editSel);

        else
				  PaintItem(g, r, e.Index, isSelected, editSel);

      }
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e) {
			if (e.Index != -1) {

				// A constant height, measured from a sample text.
				string sampleText = "Sample Text";

				// A Graphics for the control's window is created only for measuring and disposed
				// afterwards.
				Graphics g	=	Graphics.FromHwnd(this.Handle);
				Size size	=	GdiTextHelper.MeasureText(g, sampleText, this.Font);

				// Every item gets the same height: the sample text's height plus 4 pixels, so text
				// 15 pixels high gives items 19 pixels high.
				e.ItemHeight = size.Height + 4;
				g.Dispose();
			}
		}

		protected override void WndProc(ref Message m) {
			// When BitmapUtility.A(this) returns false, the message goes to the base procedure
			// untouched and none of the handling below runs.
			if (!BitmapUtility.A(this)) {
				base.WndProc(ref m);
				return;
			}

			bool insideEditor = false;
			bool callBase = true;

			switch ( m.Msg ) {
				case WM_THEMECHANGED:
					// Release the theme handle so it is opened again
					if ( themeHandle != IntPtr.Zero ) {
						global::I.SettingsHelper.A( themeHandle );
						themeHandle = IntPtr.Zero;
					}
					break;
				case WM_PAINT:
					// The native control paints first; the flag makes AdjustRect draw the custom
					// border and button over that result afterwards.
					insideEditor = true;
					break;
				case OCM_COMMAND:
					// The extracted notification code is compared with CBN_KILLFOCUS (4).
					// ValueChanged is raised when the edit part loses focus.
					int action = global::j.GdiNative.c( m.WParam.ToInt32() );
					if ( action == CBN_KILLFOCUS ) {
						RaiseValueChanged();
					}
					break;
			}

			if ( callBase ) {
				// The base call comes before AdjustRect so the native paint cannot cover the
				// overlay.
				base.WndProc( ref m );
			}

			if ( insideEditor ) {
				AdjustRect( ref m );
			}
		}

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter (e);
			Graphics g				= CreateGraphics();
			// Hovering shows the focused border and the hot button at once, without waiting for a
			// paint message.
			PaintBorder( g, focusColor );
			PaintDropDownButton( g, false );
			g.Dispose();

		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave (e);
			// A control that still holds focus keeps its focused look; only an unfocused one
			// reverts when the mouse leaves.
			if( !ContainsFocus ) {
				Graphics g = CreateGraphics();
				PaintBorder( g, this.BackColor );
				PaintArrowButton( g, false );
				g.Dispose();
			}
		}

		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus (e);
			Graphics g = CreateGraphics();
			PaintBorder( g, this.BackColor );
			PaintArrowButton( g, false );
			g.Dispose();

			// Removes the toolbar hook only if one was installed.
			if ( toolBarMode && hooked ) {
				hooked = false;
				UnhookKeyboard();
			}
		}
		
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus (e);
			Graphics g = CreateGraphics();
			PaintBorder( g, focusColor );
			PaintDropDownButton( g, false );
			g.Dispose();

			// Installs the hook only in toolbar mode and only once per focus period.
			if( toolBarMode && !hooked ) {
				hooked = true;
				HookKeyboard();
			}
		}

		/// <summary>
		/// Internal notification that a property was changed.
		/// </summary>
		protected virtual void OnPropertyChanged ( PropertyKind5 property ) {
			if ( PropertyChanged != null )
				PropertyChanged( this, property );

			// Every property change repaints the control, whether or not there are listeners.
			this.Invalidate();
		}

		/// <summary>Give derived classes an opportunity to handle the
		/// event without actually attaching a handler.</summary>

		protected virtual void RaiseValueChanged () {
			if ( ValueChanged != null )
				ValueChanged( this, EventArgs.Empty );
			
			// Repaints after the handlers have been notified.
			this.Invalidate();
		}
		/// <summary>
		/// Default drawing for a disabled combo box.
		/// </summary>
		protected virtual void DrawDisabled() {
			// Draws on a new Graphics rather than a paint event's, so AdjustRect and OnPaint can
			// both call it. The background comes first because the border and button are drawn
			// over it.
			Graphics g				=	CreateGraphics();
			DrawCombo				(	g, BackColor );
			PaintBorder				(	g, disabledBorderColor );
			PaintArrowButton		(	g, true );
			g.Dispose();
		}

		/// <summary>
        /// Override to change the drawing disabled of the text of the combox box item
		/// </summary>
		protected virtual void PaintItem ( Graphics g, Rectangle bounds, int Index, bool selected, bool editSel ) {
			// The default ignores Index; GetItemText is available to overrides that draw item
			// text.
			DrawDefaultItem ( g, bounds, selected, editSel );
		}

		/// <summary>
        /// Normal item, for all items that aren't being edited
		/// </summary>
		protected virtual void PaintInflatedItem ( Graphics g, Rectangle bounds, int Index, bool selected, bool editSel ) {
			// Shrinks the bounds by 3 pixels on each side, so a 120x21 client area becomes a
			// 114x15 item area at (3,3), clear of the border.
			bounds.Inflate ( -3, -3 );
			DrawDefaultItem ( g, bounds, selected, editSel );
		}

		/// <summary>
		/// Back color used while the control is disabled.
		/// </summary>
		public Color BackColorOverride {
			// Falls back to BackColor when no override has been stored.
			get { return backColorOverride == Color.Empty ? BackColor : backColorOverride; }
			set {
				if( backColorOverride != value) {
					backColorOverride = value;
					OnPropertyChanged( PropertyKind5.BackColorOverride );
				}
			}
		}

		/// <summary>
		/// Designer serialization pair: the override is persisted only when one was set, and Reset
		/// clears it through the setter, so PropertyChanged still fires.
		/// </summary>
		private bool ShouldSerializeBackColorOverride()		{	return backColorOverride != Color.Empty;	}
		private void ResetBackColorOverride()	{	BackColorOverride = Color.Empty;	}

		/// <summary>
		/// Read only by the button painters, and only together with HoverEffect, a non-empty
		/// CustomBorderColor and the default VisualStyle.
		/// </summary>
		public bool ShowCustomBorder {
			get { 
				return showCustomBorder;
			}
			set {
				if( showCustomBorder != value ) {
					showCustomBorder = value;
					OnPropertyChanged(PropertyKind5.ShowCustomBorder);
				}
			}
		}

		/// <summary>
		/// Switches GetEditBox to a 3-pixel margin and PaintBorder to DrawFlatBorder.
		/// </summary>
		public bool InsetBorder {
			get { 
				return insetBorder;
			}
			set {
				if( insetBorder != value ) {
					insetBorder = value;
					OnPropertyChanged(PropertyKind5.InsetBorder);
				}
			}
		}
		/// <summary>
		/// A renderer replaces the built-in selection fill and frame in DrawDefaultItem.
		/// </summary>
		public GradientBorderPainter Renderer {
			get { 
				return renderer;
			}
			set {
				if( renderer != value ) {
					renderer = value;
					OnPropertyChanged(PropertyKind5.Renderer);
				}
			}
		}
		/// <summary>
		/// Themed drawing is used only when GdiNative.c() returns true; otherwise the painters fall
		/// through to their fill branches.
		/// </summary>
		public ArrowStyle VisualStyle {
			get { 
				return visualStyle;
			}
			set {
				if( visualStyle != value ) {
					visualStyle = value;
					OnPropertyChanged(PropertyKind5.VisualStyle);
				}
			}
		}
		public Color CustomBorderColor {
			get {
				return customBorderColor;
			}
			set {
				if( customBorderColor != value ) {
					customBorderColor = value;
					OnPropertyChanged(PropertyKind5.CustomBorderColor);
				}
			}
		}
		private bool ShouldSerializeCustomBorderColor()	{	return customBorderColor != Color.Empty;	}
		private void ResetCustomBorderColor()	{	CustomBorderColor = Color.Empty;	}

		public bool HoverEffect {
			get { 
				return hoverEffect;
			}
			set {
				if( hoverEffect != value ) {
					hoverEffect = value;
					OnPropertyChanged(PropertyKind5.HoverEffect);
				}
			}
		}

		/// <summary>
		/// Only decides whether OnSystemColorsChanged reloads the default colors; changing it does
		/// not reset any color by itself.
		/// </summary>
		public bool UseSystemColors {
			get { 
				return useSystemColors;
			}
			set {
				if( useSystemColors != value ) {
					useSystemColors = value;
					OnPropertyChanged(PropertyKind5.UseSystemColors );
				}
			}
		}
		/// <summary>
		/// Forwards to ComboBox.DrawMode. Initialize sets OwnerDrawFixed, which OnDrawItem and
		/// OnMeasureItem depend on.
		/// </summary>
		public DrawMode OwnerDrawMode {
			get {	return base.DrawMode;	}
			set {	base.DrawMode = value;	}
		}

		public bool ToolBarMode {
			get { 
				return toolBarMode;
			}
			set {
				// Stored without notification; it takes effect at the next focus change, when
				// OnGotFocus or OnLostFocus read it.
				toolBarMode = value;
			}
		}

		public override int SelectedIndex {
			get { return base.SelectedIndex; }
			set {
				// Values at or beyond Items.Count are ignored instead of being passed to the base.
				// With a data binding, -1 first moves the CurrencyManager position to 0 and then
				// clears the selection.
				if (value < Items.Count) {
					if( DataManager != null && value == -1 ) {
						DataManager.Position = 0;
					}
					base.SelectedIndex = value;
				}
			}
		}

		#region Colors

		public Color SelectionBackColor {
			get { return selectionBackColor; }
			set {
				if( selectionBackColor != value ) {
					selectionBackColor = value;
					OnPropertyChanged( PropertyKind5.SelectionBackColor );
				}
			}
		}

		/// <summary>
		/// ColorUtility.kk() is called on each check, so the comparison follows its current result.
		/// </summary>
		private bool ShouldSerializeSelectionBackColor()				{	return selectionBackColor != ColorUtility.kk();					}
		private void ResetSelectionBackColor()		{	SelectionBackColor = ColorUtility.kk();					}

		public Color SelectionBorderColor {
			get { return selectionBorderColor; }
			set {
				if( selectionBorderColor != value ) {
					selectionBorderColor = value;
					OnPropertyChanged( PropertyKind5.SelectionBorderColor );
				}
			}
		}
		private bool ShouldSerializeSelectionBorderColor()						{	return selectionBorderColor != SystemColors.Highlight;	}
		private void ResetSelectionBorderColor()				{	SelectionBorderColor = SystemColors.Highlight;	}
		public Color ButtonBackColor {
			get { return buttonBackColor; }
			set {
				if( buttonBackColor != value ) {
					buttonBackColor = value;
					OnPropertyChanged( PropertyKind5.ButtonBackColor );
				}
			}
		}
		private bool ShouldSerializeButtonBackColor()						{	return buttonBackColor != SystemColors.Control;		}
		private void ResetButtonBackColor()				{	ButtonBackColor = SystemColors.Control;	}

		public Color PressedBackColor {
			get { return pressedBackColor; }
			set {
				if( pressedBackColor != value ) {
					pressedBackColor = value;
					OnPropertyChanged( PropertyKind5.PressedBackColor );
				}
			}
		}
		private bool ShouldSerializePressedBackColor()							{	return pressedBackColor != ColorUtility.kk();	}
		private void ResetPressedBackColor()					{	PressedBackColor = ColorUtility.kk();	}

		public Color FocusColor {
			get { return focusColor; }
			set {
				if( focusColor != value ) {
					focusColor = value;
					OnPropertyChanged( PropertyKind5.FocusColor );
				}
			}
		}
		private bool ShouldSerializeFocusColor()							{	return focusColor != SystemColors.Highlight;	}
		private void ResetFocusColor()					{	FocusColor = SystemColors.Highlight;	}

		public Color DroppedDownBackColor {
			get { return droppedDownBackColor; }
			set {
				if( droppedDownBackColor != value ) {
					droppedDownBackColor = value;
					OnPropertyChanged( PropertyKind5.DroppedDownBackColor );
				}
			}
		}
		private bool ShouldSerializeDroppedDownBackColor()							{	return droppedDownBackColor != ColorUtility.b();					}
		private void ResetDroppedDownBackColor()					{	DroppedDownBackColor = ColorUtility.b();						}

		public Color OuterBorderColor {
			get { return outerBorderColor; }
			set {
				if( outerBorderColor != value ) {
					outerBorderColor = value;
					OnPropertyChanged( PropertyKind5.OuterBorderColor );
				}
			}
		}
		private bool ShouldSerializeOuterBorderColor()						{	return outerBorderColor != SystemColors.ControlDark;	}
		private void ResetOuterBorderColor()				{	OuterBorderColor = SystemColors.ControlDark;	}

		public Color DisabledBorderColor {
			get { return disabledBorderColor; }
			set {
				if( disabledBorderColor != value ) {
					disabledBorderColor = value;
					OnPropertyChanged( PropertyKind5.DisabledBorderColor );
				}
			}
		}
		private bool ShouldSerializeDisabledBorderColor()						{	return disabledBorderColor != SystemColors.ControlDark;	}
		private void ResetDisabledBorderColor()				{	DisabledBorderColor = SystemColors.ControlDark;	}
		public Color ButtonTextColor {
			get { return buttonTextColor; }
			set {
				if( buttonTextColor != value ) {
					buttonTextColor = value;
					OnPropertyChanged( PropertyKind5.ButtonTextColor );
				}
			}
		}
		private bool ShouldSerializeButtonTextColor()						{	return buttonTextColor != SystemColors.ControlText;		}
		private void ResetButtonTextColor()				{	ButtonTextColor = SystemColors.ControlText;	}

		public Color ButtonBorderColor {
			get { return buttonBorderColor; }
			set {
				if( buttonBorderColor != value ) {
					buttonBorderColor = value;
					OnPropertyChanged( PropertyKind5.ButtonBorderColor );
				}
			}
		}
		private bool ShouldSerializeButtonBorderColor()						{	return buttonBorderColor != SystemColors.ControlDark;	}
		private void ResetButtonBorderColor()				{	ButtonBorderColor = SystemColors.ControlDark;	}
		#endregion

		public void SetItemHeight(int height) {
			// Writes the protected Control.FontHeight, not ItemHeight.
			base.FontHeight = height;
		}


		/// <summary>
		/// Recreates the handle thus giving us a chance to reassign it.
		/// </summary>
		public void RecreateComboHandle() {
			// Destroys and recreates the window, which runs OnHandleCreated again and reattaches
			// DropDownWindow in DropDown style.
			base.RecreateHandle();
		}
		private void DrawDefaultItem( Graphics g,
			Rectangle bounds,
			bool selected, bool editSel) {
			// Just makes sure everything is painted.
			using (Brush b = new SolidBrush(this.BackColor)) {
				// The whole item rectangle is cleared to BackColor first so stale selection paint
				// never shows through.
				g.FillRectangle( b,	bounds.Left, bounds.Top, bounds.Width, bounds.Height ); 
			}
			// Only draw the selection when the item isn't part of the edit box.
			if ( selected && !editSel ) {
				// A selected list item is painted by the renderer when one is present; otherwise
				// it gets a fill and a one-pixel frame whose width-1 and height-1 keep its right
				// and bottom edges inside the bounds.
				if( renderer != null ) {
					renderer.Paint( g, bounds, selected );
				}
				else {
					using (Brush b = new SolidBrush( selectionBackColor ) ) {
						g.FillRectangle( b, bounds.Left, bounds.Top, bounds.Width, bounds.Height ); 
					}
					using (Pen p = new Pen( selectionBorderColor ) ) {
						g.DrawRectangle( p, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1 );
					}
				}
			}
			else {
				using (Brush b2 = new SolidBrush(this.BackColor)) {
					g.FillRectangle( b2, bounds.Left, bounds.Top, bounds.Width, bounds.Height ); 
				}
				
				// Paint the drop-down button
				// but only if the control has the focus.
				if ( editSel && ContainsFocus ) {
					PaintDropDownButton( g, false );
				}
			}
		}

		private void DrawCombo(Graphics g, Color BackColor) {
			// Paint a sample of the background 
			// for the inside of the new control.  
			Rectangle clientRectangle = ClientRectangle;
			clientRectangle.Inflate(-1, -1);
			using (Brush b = new SolidBrush(BackColor)) {
				g.FillRectangle(b, clientRectangle);
			}
		}
		private void GetEditBox( out int left, out int top, out int width, out int height) {
			Rectangle r = ClientRectangle;

			// Places the button at the right edge, with a 3-pixel margin for an inset border and 2
			// otherwise. For a 120x21 client area and ButtonWidth 13 without inset: width 13, left
			// 120-13-2=105, top 2, height 17. With inset and OsCapabilities.B() true the width
			// becomes 15, giving left 102, top 3, height 15.
			if(insetBorder) {
				if(!global::i.OsCapabilities.B()) {
					width = ButtonWidth;
				}
				else {
					width = ButtonWidth + 2;
				}
				left = r.Right - width - 3;
				top = r.Top + 3;
				height = r.Height - 6;
			}
			else {
				width = ButtonWidth ;
				left = r.Right - width - 2;
				top = r.Top + 2;
				height = r.Height - 4;
			}
		}

        private void AdjustRect(ref Message m) {
            // The Graphics comes from the window handle because this runs inside WndProc after
            // native painting, not from a paint event.
            using (Graphics g		=	Graphics.FromHwnd( Handle )) {

            if ( !Enabled ) {
                // DrawDisabled opens its own Graphics; the one above is still disposed by the
                // using block on return.
                DrawDisabled();
                return;
            }

            Rectangle useRect		=	ClientRectangle;
            Point mousePos			=	MousePosition;
            mousePos				=	PointToClient( mousePos );

            bool mouseOver			=	useRect.Contains( mousePos );

            // if the user is done editing the item, then the control should be painted from a "Normal" state to a "Hot" state.
            if(!ContainsFocus && !mouseOver) {
                PaintBorder( g, BackColor );
                PaintArrowButton( g, false );
                return;
            }

            // Focused or hovered: the border is drawn in focusColor and the button gets its hot
            // look.
            PaintBorder( g, focusColor );
            PaintDropDownButton( g, false );
            }
        }

		private void HookKeyboard() {
			// A new delegate is created for each hook and held by a GCHandle so the garbage
			// collector cannot reclaim it while the native side holds the callback.
			global::j.GdiNative.ac procs		= new global::j.GdiNative.ac(this.MouseHookProc);

			hookProcHandle				= GCHandle.Alloc( procs );
			hookHandle				= global::j.GdiNative.A
                ( 
                  global::App.Bands.b.E, 
                  procs,
				  IntPtr.Zero,
				  global::j.GdiNative.A()
                );
		
			// A zero handle means installation failed, and the exception propagates out of
			// OnGotFocus.
			if (hookHandle == IntPtr.Zero) {
				throw new SecurityException();
			}
		}

		private void UnhookKeyboard() {
			// Unhooks before freeing the GCHandle, so the delegate stays reachable until the hook
			// is gone; the handle is then zeroed.
			global::j.GdiNative.div	( hookHandle );
			hookProcHandle.Free	();
			hookHandle	=	IntPtr.Zero;
		}
		private void CalcFontHeight() {
			// A Font.Height of largeFontHeight (20) or more gives a 15-pixel button, so a font 22
			// pixels high yields ButtonWidth 15 and one 16 pixels high yields 13.
			int height	=	this.Font.Height;

			if ( height >= largeFontHeight ) {
				ButtonWidth		=	15;
				largeFont		=	true;
			}
			else {
				ButtonWidth		=	13;
				largeFont		=	false;
			}
		}

		private IntPtr MouseHookProc ( int code, IntPtr wparam, IntPtr lparam) {
			// lparam is read as a j.D structure; its rw field is compared with this control's
			// handle and with DropDownWindow's handle.
			global::j.D logevent = ( global::j.D )Marshal.PtrToStructure ( lparam, typeof( global::j.D ) );

			// Calls GdiNative.E(IntPtr.Zero) for a left or right button-down that lands outside
			// this control and its DropDownWindow while the list is closed. A non-client left
			// button-down triggers it too; that test sits outside the inner parentheses, so it
			// applies wherever the click lands.
			if (
				(
				  logevent.rw != Handle &&
				  !DroppedDown &&
				  (
					DropDownWindow == null ||
					logevent.rw != DropDownWindow.Handle
                  ) &&
				  ( 
				    wparam == ( IntPtr )WM_LBUTTONDOWN ||
				    wparam == ( IntPtr )WM_RBUTTONDOWN
                  )
                ) ||
				wparam == ( IntPtr )WM_NCLBUTTONDOWN
            ) {
				global::j.GdiNative.E ( IntPtr.Zero );
			}
			else if (
				(
				  logevent.rw != Handle &&
				  !DroppedDown &&
				  (
					DropDownWindow == null ||
					logevent.rw != DropDownWindow.Handle
                  ) &&
				  (
					wparam == ( IntPtr )WM_LBUTTONUP ||
					wparam == ( IntPtr )WM_RBUTTONUP
                  )
                ) ||
				wparam == ( IntPtr )WM_NCLBUTTONUP
            ) {
				// Button-up messages are handled the same way under the same conditions.
				global::j.GdiNative.E ( IntPtr.Zero );
			}
			// Every call, matched or not, ends by passing hookHandle, code, wparam and lparam to
			// GdiNative.A and returning its result.
			return global::j.GdiNative.A ( hookHandle, code, wparam, lparam );	
		}

		protected string GetItemText(int index) {
			// Starts empty, so a DataSource that is neither IList nor IListSource yields an empty
			// string. So does a null DataSource with an index beyond Items.Count.
			string itemText = string.Empty;

			if(DataSource == null && index < Items.Count) {
				// Unbound items use their ToString text.
				itemText = Items[index].ToString();
			}
			else {
				IList dataSource = null;
				if(DataSource is IList) {
					dataSource = (IList)DataSource;
					object item = dataSource[ index ];
					Type itemType = item.GetType();
					// DisplayMember is looked up on each item's own runtime type, so items of
					// mixed types are each resolved separately.
					PropertyInfo pi = itemType.GetProperty(DisplayMember);
            
					// If DisplayMember names no property on the item, the text falls back to
					// ToString(). The property value is converted to its text.
					itemText = (pi != null) ? Convert.ToString(pi.GetValue(item, null)) : item.ToString();
				}
				else if(DataSource is IListSource) {
					string bindingPath = string.Empty;
					string bindingMember = string.Empty;
					string lastMember = DisplayMember;

					// DisplayMember is split on dots: every part but the last forms the binding
					// path, and the last names the property. For Orders.Customer.Name the path is
					// Orders.Customer and the member Name; a single part leaves the path empty.
					string[] parts = lastMember.Split('.');

					if(parts.Length < 1) {
						throw new ArgumentException("The supplied DataSource is a list that requires a corresponding DisplayMember.");
					}

					if(parts.Length > 1) {
						bindingPath = parts[0];
						for(int i = 1; i < parts.Length - 1; i++) {
							bindingPath = bindingPath + "." + parts[i];
						}
					}

					bindingMember = parts[parts.Length - 1];

					// A DisplayMember that is empty or ends in a dot leaves no member name, and
					// the text is empty.
					if(bindingMember == string.Empty) {
						return string.Empty;
					}

					// The CurrencyManager for that path supplies the property descriptors and the
					// list whose element at index is read.
					CurrencyManager cm = (CurrencyManager)BindingContext[DataSource, bindingPath];

					PropertyDescriptorCollection propCol = cm.GetItemProperties();
					// The lookup is case-sensitive, and a missing member throws instead of falling
					// back to ToString.
					PropertyDescriptor propDesc = propCol.Find(bindingMember, false);

					if(propDesc == null) {
                        throw new ArgumentException("DataMember could be found in the DataSource.");
                    }

					// The value is converted to its text.
					itemText = Convert.ToString(propDesc.GetValue(cm.List[index]));
				}
			}
			return itemText;
		}
		/// <summary>
        /// Repaints the drop-down button while the control has the focus.
		/// </summary>
        internal void RepaintButton() {
			// Nothing is drawn when the control lacks focus, but the Graphics is still created and
			// disposed.
			using (Graphics g = CreateGraphics()) {
				if (ContainsFocus) {
					PaintDropDownButton(g, false);
				}
			}
		}
		internal void PaintBorder(Graphics g, Color color) {
			// IsFocusColor records the requested color before the hover and style rules below can
			// replace it.
			if( color.Equals(focusColor) ) {
				IsFocusColor = true;
			}
			else {
				IsFocusColor = false;
			}
			// With HoverEffect, an unfocused enabled control draws its border in BackColor. If a
			// custom border color is set, that color is used for the default VisualStyle, and any
			// other style goes back to BackColor.
			if( hoverEffect && !ContainsFocus && Enabled ) {
				color = BackColor;
			}
			if( hoverEffect && !ContainsFocus && customBorderColor != Color.Empty && Enabled  ) {
				color = customBorderColor;
				if( visualStyle != default(ArrowStyle) ) {
					color = BackColor;
				}
			}
			// Gradient and Themed replace the color when focusColor was requested without
			// HoverEffect, or when HoverEffect is on and the control holds focus; && binds tighter
			// than ||, so each side is tested as a whole.
			if( IsFocusColor && visualStyle == ArrowStyle.Gradient && !hoverEffect || visualStyle == ArrowStyle.Gradient && hoverEffect && ContainsFocus ) {
				color = ColorUtility.g();
			}
			else if( IsFocusColor && visualStyle == ArrowStyle.Themed && !hoverEffect || visualStyle == ArrowStyle.Themed && hoverEffect && ContainsFocus ) {
				color = SystemColors.Highlight;
			}
			// Inset borders go through DrawFlatBorder, using disabledBorderColor while disabled;
			// otherwise DrawDefaultBorder draws a frame and background lines.
			if(insetBorder) {
				Color borderColor = color;
				Color innerColor = BackColor;
				if( !Enabled ) {
					borderColor = disabledBorderColor;
				}
				
				DrawFlatBorder(g, borderColor, innerColor);
			}
			else {
				DrawDefaultBorder(g, color);
			}
		}

		private void DrawFlatBorder(Graphics g, Color borderColor, Color innerColor) {
			Color parentColor = SystemColors.Control;

			// Without a parent, the surrounding color is taken as SystemColors.Control.
			if ( Parent != null ) {
				parentColor = Parent.BackColor;
			}
			BitmapUtility.A(this, g, parentColor, borderColor, innerColor, 2);
		}

        /// <summary>
        /// Handles the drawing of the border around the combo box client area,
        /// but outside of the edit area.
        /// </summary>
        private void DrawDefaultBorder(Graphics g, Color innerBorderColor) {
            // The outer one-pixel frame uses width-1 and height-1 so it lies on the last client
            // pixel.
            using (Pen p = new Pen(new SolidBrush(innerBorderColor), 1.0F)) {
                g.DrawRectangle(p, ClientRectangle.Left, ClientRectangle.Top,
                                ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            }
            Pen p1 = new Pen(this.BackColor);
            try {
                // Two rectangles in BackColor, one and two pixels in, repaint the ring inside the
                // frame. Their width is reduced by VerticalScrollBarWidth, so they stop short of
                // the button area.
                g.DrawRectangle(p1, ClientRectangle.Left + 1,
                                ClientRectangle.Top + 1, ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth,
                                ClientRectangle.Height - 3);

                g.DrawRectangle(p1, ClientRectangle.Left + 2,
                                ClientRectangle.Top + 2, ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth - 5,
                                ClientRectangle.Height - 5);
            }
            finally {
                if (p1 != null) ((IDisposable)p1).Dispose();
            }
        }

        internal void PaintArrowButton(Graphics g, bool disable) {
			int left, top, width, height;
			int insideBorder = 0;

			GetEditBox(out left, out top, out width, out height);
			// borderDeficiet is how much wider the system scroll bar is than the button. With a
			// 17-pixel scroll bar and ButtonWidth 13 it is 4, so the BackColor fill starts 4
			// pixels left of the button; a negative gap becomes 1.
			int borderDeficiet = SystemInformation.VerticalScrollBarWidth - width;
			if(borderDeficiet < 0) {
				borderDeficiet = 1;
			}

			// The strip around the button is cleared only while enabled; a disabled control was
			// already filled by DrawCombo.
			if(Enabled) {
				if(insetBorder) {
					using (Brush b = new SolidBrush(BackColor)) {
						g.FillRectangle(b, new Rectangle(left - borderDeficiet, top - 1,  SystemInformation.VerticalScrollBarWidth + 1, height + 2));
					}
				}
				else {
					using (Brush b = new SolidBrush(BackColor)) {
						g.FillRectangle(b, new Rectangle(left - borderDeficiet, top - 2,  SystemInformation.VerticalScrollBarWidth, height + 4));
					}
				}
			}
        
			// Themed drawing goes through DrawComboBox and returns early, skipping DrawButton;
			// both inset branches use the same rectangle.
			if( visualStyle == ArrowStyle.Themed && global::j.GdiNative.c() ) {
				ArrowState cState = ArrowState.Normal;
				if( disable ) {
					cState = ArrowState.Disabled;
				}
				if( insetBorder ) {
					DrawComboBox(g, new Rectangle(left-1, top-1, width + 2, height + 2), cState);
				}
				else {
					DrawComboBox(g, new Rectangle(left-1, top-1, width + 2, height + 2), cState);
				}
				return;
			}
			else if( hoverEffect && customBorderColor != Color.Empty && Enabled && visualStyle == default(ArrowStyle) && !insetBorder ) {
				using (Pen mySeparatorPen = new Pen(customBorderColor)) {
					g.DrawLine(mySeparatorPen, new Point(ClientRectangle.Right - SystemInformation.VerticalScrollBarWidth - 2, ClientRectangle.Top), new Point(ClientRectangle.Right, ClientRectangle.Top) );
					g.DrawLine(mySeparatorPen, new Point(ClientRectangle.Right - SystemInformation.VerticalScrollBarWidth - 2, ClientRectangle.Bottom - 1), new Point(ClientRectangle.Right, ClientRectangle.Bottom - 1) );
				}
			}

			// Each non-inset branch below sets insideBorder to 1 and each inset branch leaves it
			// 0; DrawButton receives the value.
			if(!disable) {
				// The button is first drawn in its erased state, then the style-specific face is
				// painted over it.
				PaintDropDownButton( g, true);
				if( visualStyle == ArrowStyle.Gradient ) {
					if( insetBorder ) {
						BitmapUtility.a( g, new Rectangle(left, top, width, height), LinearGradientMode.Vertical, ButtonState.Normal );
					}
					else {
						BitmapUtility.a( g, new Rectangle(left+1, top-1, width, height + 2), LinearGradientMode.Vertical, ButtonState.Normal);
						insideBorder = 1;
					}
				}
				else if( showCustomBorder && customBorderColor != Color.Empty && hoverEffect && visualStyle == default(ArrowStyle) ) {
					if( insetBorder ) {
						using (Brush b = new SolidBrush(pressedBackColor)) {
							g.FillRectangle(b, left, top, width, height);
						}
						using (Pen p = new Pen(customBorderColor)) {
							g.DrawRectangle(p, left, top, width - 1, height - 1);
						}
					}
					else {
						using (Brush b = new SolidBrush(pressedBackColor)) {
							g.FillRectangle(b, left, top - 1, width + 1, height + 2);
						}
						insideBorder = 1;
						using (Pen p = new Pen(customBorderColor)) {
							g.DrawLine(p, left, top - 1, left, top + height);
						}
					}
				}
				else if( insetBorder ) {
					using (Brush b = new SolidBrush( buttonBackColor )) {
						g.FillRectangle(b, left, top, width, height);
					}
				}
				else {
					using (Brush b = new SolidBrush( buttonBackColor )) {
						g.FillRectangle(b, left+1, top - 1, width, height + 2);
					}
					insideBorder = 1;
				}
			}
			else {
				// The disabled face uses SystemBrushes.Control for Gradient and buttonBackColor
				// otherwise.
				if( visualStyle == ArrowStyle.Gradient ) {
					if( insetBorder ) {
						g.FillRectangle(SystemBrushes.Control, left, top, width, height);
					}
					else {
						g.FillRectangle(SystemBrushes.Control, left+1, top - 1, width, height + 2);
						insideBorder = 1;
					}
				}
				else if( insetBorder ){
					using (Brush b = new SolidBrush( buttonBackColor )) {
						g.FillRectangle(b, left, top, width, height);
					}
				}
				else{
					using (Brush b = new SolidBrush( buttonBackColor )) {
						g.FillRectangle(b, left+1, top - 1, width, height + 2);
					}
					insideBorder = 1;
				}
			} 

			DrawButton( g, disable, insideBorder );
		}
		internal void PaintDropDownButton(Graphics g, bool erase) {
			int left, top, width, height;
			int insideBorder = 0;

			GetEditBox(out left, out top, out width, out height);

			if(Enabled) {
				// Same strip clearing as in PaintArrowButton, except that the non-inset fill is
				// two pixels shorter (height + 2 rather than + 4).
				int borderDeficiet = SystemInformation.VerticalScrollBarWidth - width;
				if(borderDeficiet < 0) {
					borderDeficiet = 1;
				}
				if(insetBorder) {
					using (Brush b = new SolidBrush(BackColor)) {
						g.FillRectangle(b, new Rectangle(left - borderDeficiet, top - 1,  SystemInformation.VerticalScrollBarWidth + 1, height + 2));
					}
				}
				else {
					using (Brush b = new SolidBrush(BackColor)) {
						g.FillRectangle(b, new Rectangle(left - borderDeficiet, top - 1,  SystemInformation.VerticalScrollBarWidth, height + 2));
					}
				}
			}

			Color borderCol;
			// Without erase, the face depends first on DroppedDown, then on hover without focus,
			// and otherwise gets the hot look; with erase the button area is only cleared.
			if(!erase) {
				if(DroppedDown) {
					// The dropped-down look is drawn on a separate Graphics from CreateGraphics
					// rather than on the caller's g, although the themed and gradient fills still
					// use g.
					Graphics dropg = CreateGraphics();

					if( visualStyle == ArrowStyle.Themed && global::j.GdiNative.c() ) {
						DrawComboBox(g, new Rectangle(left - 1, top - 1, width + 2, height + 2), ArrowState.Pressed);
					}
					else {
					
						if( visualStyle == ArrowStyle.Gradient ) {
							if( insetBorder ) {
								BitmapUtility.a( g, new Rectangle(left, top, width, height), LinearGradientMode.Vertical, ButtonState.Pushed );
							}
							else {
								BitmapUtility.a( g, new Rectangle(left, top - 1, width + 1, height + 2), LinearGradientMode.Vertical, ButtonState.Pushed);
								insideBorder = 1;
							}
						}
						else if( insetBorder ) {
							using (Brush b = new SolidBrush(droppedDownBackColor)) {
								dropg.FillRectangle(b, new Rectangle(left, top, width, height));
							}
						}
						else {
							using (Brush b = new SolidBrush(droppedDownBackColor)) {
								dropg.FillRectangle(b, left, top - 1, width + 1, height + 2);
							}
							insideBorder = 1;
						}

						// The pressed frame uses focusColor, or ColorUtility.g() for Gradient.
						borderCol = focusColor;
						if( visualStyle == ArrowStyle.Gradient ) {
							borderCol = ColorUtility.g();
						}
						if( insetBorder ) {
							using (Pen p = new Pen(borderCol)) {
								dropg.DrawRectangle(p, left, top, width - 1, height - 1);
							}
						}
						else {
							using (Pen p = new Pen(borderCol)) {
								dropg.DrawRectangle(p, left, top - 2, width + 2, height + 3);
							}
						}
	 
						DrawButton( dropg, false, insideBorder );
					}
					dropg.Dispose();
					// Returns here after setting DropDownPainted, so the DrawButton call at the
					// end does not run a second time.
					DropDownPainted = true;
					return;
				}

				// With HoverEffect and no focus the button gets its resting face; Themed uses
				// ArrowState.Normal and returns early.
				if( hoverEffect && !ContainsFocus && Enabled ) {
					if( visualStyle == ArrowStyle.Themed && global::j.GdiNative.c() ) {
						if( insetBorder ) {
							DrawComboBox(g, new Rectangle(left - 1, top - 1, width + 2, height + 2), ArrowState.Normal);
						}
						else {
							DrawComboBox(g, new Rectangle(left - 1, top - 1, width + 2, height + 2), ArrowState.Normal);
						}
						return;
					}
					if( visualStyle == ArrowStyle.Gradient ) {
						if( insetBorder ) {
							BitmapUtility.a( g, new Rectangle(left, top, width, height), LinearGradientMode.Vertical, ButtonState.Normal );
						}
						else {
							BitmapUtility.a( g, new Rectangle(left+1, top - 1, width + 1, height + 2), LinearGradientMode.Vertical, ButtonState.Normal);
							insideBorder = 1;
						}
					}
					else if( showCustomBorder && customBorderColor != Color.Empty && hoverEffect && visualStyle == default(ArrowStyle) ){
						if( insetBorder ) {
							using (Brush b = new SolidBrush(pressedBackColor)) {
								g.FillRectangle(b, left, top, width, height);
							}
							using (Pen p = new Pen(customBorderColor)) {
								g.DrawRectangle(p, left, top, width - 1, height - 1);
							}
						}
						else {
							using (Brush b = new SolidBrush(pressedBackColor)) {
								g.FillRectangle(b, left, top - 1, width + 1, height + 2);
							}
							insideBorder = 1;
							using (Pen p = new Pen(customBorderColor)) {
								g.DrawLine(p, left, top - 1, left, top + height);
							}
						}
					}
					else if( insetBorder ) {
						using (Brush b = new SolidBrush(buttonBackColor)) {
							g.FillRectangle(b, left, top, width, height);
						}
					}
					else if( !insetBorder ) {
						using (Brush b = new SolidBrush(buttonBackColor)) {
							g.FillRectangle(b, left+1, top - 1, width, height + 2);
						}
						insideBorder = 1;
					}
					// The hover frame color is CustomBorderColor, or BackColor when none is set.
					// Gradient always uses BackColor for a full frame, plain non-inset draws only
					// top and bottom lines, and inset draws no frame.
					borderCol = CustomBorderColor;
					if( borderCol == Color.Empty) {
						borderCol = this.BackColor;
					}
					if( visualStyle == ArrowStyle.Gradient ) {
						borderCol = this.BackColor;
      
						using (Pen p = new Pen(borderCol)) {
							g.DrawRectangle(p, left-1, top-2, width + 2, height + 3);
						}
					}
					else  if( !insetBorder ) {

						using (Pen p = new Pen(borderCol)) {
							g.DrawLine(p, new Point(ClientRectangle.Right - SystemInformation.VerticalScrollBarWidth - 2, ClientRectangle.Top), new Point(ClientRectangle.Right, ClientRectangle.Top) );
							g.DrawLine(p, new Point(ClientRectangle.Right - SystemInformation.VerticalScrollBarWidth - 2, ClientRectangle.Bottom - 1), new Point(ClientRectangle.Right, ClientRectangle.Bottom - 1) );
						}
					}

				}
				else {
					// Without hover, or with focus, the button gets its hot face: ArrowState.Hot
					// for Themed, ButtonState.Flat for Gradient, otherwise pressedBackColor with a
					// focusColor frame.
					if( visualStyle == ArrowStyle.Themed && global::j.GdiNative.c() ) {
						DrawComboBox(g, new Rectangle(left - 1, top - 1, width + 2, height + 2), ArrowState.Hot);
						return;
					}

					if( visualStyle == ArrowStyle.Gradient ) {
						if( insetBorder ) {
							BitmapUtility.a( g, new Rectangle(left, top, width, height), LinearGradientMode.Vertical, ButtonState.Flat );
						}
						else {
							BitmapUtility.a( g, new Rectangle(left, top - 1, width + 1, height + 2), LinearGradientMode.Vertical, ButtonState.Flat);
							insideBorder = 1;
						}
					}
					else if( insetBorder ) {
						using (Brush b = new SolidBrush(pressedBackColor)) {
							g.FillRectangle(b, new Rectangle(left, top, width, height));
						}
					}
					else {
						using (Brush b = new SolidBrush(pressedBackColor)) {
							g.FillRectangle(b, left, top - 1, width + 1, height + 2);
						}
						insideBorder = 1;
					}
					borderCol = focusColor;
					if( visualStyle == ArrowStyle.Gradient ) {
						borderCol = ColorUtility.g();
					}
					
					if( insetBorder ) {
						using (Pen p = new Pen(borderCol)) {
							g.DrawRectangle(p, left, top, width - 1, height - 1);
						}
					}
					else {
						using (Pen p = new Pen(borderCol)) {
							g.DrawRectangle(p, left, top - 2, width + 2, height + 3);
						}
					}
				}

			}
			else {
				// Erasing fills one pixel beyond the button rectangle on every side with BackColor
				// before DrawButton draws on it.
				using (Brush b = new SolidBrush(this.BackColor)) {
					g.FillRectangle(b, left - 1, top - 1, width + 2, height + 2);
				}
			}

			DrawButton( g, false, insideBorder );
		}
		private void DrawComboBox(Graphics g, Rectangle bounds, ArrowState drawState) {
			// The theme handle for the COMBOBOX class is opened on first use and kept; if it
			// cannot be opened, nothing is drawn here.
			if ( themeHandle == IntPtr.Zero && themeHandle == IntPtr.Zero ) {
			  themeHandle = global::I.SettingsHelper.A( Handle, "COMBOBOX" );
        }
			if ( themeHandle == IntPtr.Zero ) {
				return;
			}
			global::I.SettingsHelper.A( themeHandle, g, bounds, drawState );
		}

		internal void HandleDesignWndProc(ref Message m) {
            
			// In design mode a left click is passed on only when it falls on the button rectangle,
			// built like the non-inset case of GetEditBox. For a 120x21 control with ButtonWidth
			// 13 that is x 105 to 117 and y 2 to 18; clicks elsewhere are swallowed.
			if(DesignMode && m.Msg == WM_LBUTTONDOWN) {
				Point cursor				=	global::j.GdiNative.djb( ( int )m.LParam );
				Rectangle cb				=	ClientRectangle;
				Rectangle buttonRect		=	new Rectangle(cb.Right - ButtonWidth - 2, cb.Top + 2, ButtonWidth, cb.Height - 4);

				if (!buttonRect.Contains( cursor)) {
					return;
				}
			}

			// Any other message, and any message outside design mode, goes to the base procedure.
			base.WndProc( ref m );
        }
	}
}

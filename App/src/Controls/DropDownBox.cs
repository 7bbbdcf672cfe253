/*
 * Draws a combo-box-style field with its own painting: an optional image frame from an ImageStrip,
 * the Text, a row of child SizeGrip buttons on the left or right, and an arrow column at the right
 * edge whose look follows buttonState and DropDownStyle. Mouse, focus and enabled changes set
 * buttonState and invalidate, and PaintControl reads that state on every paint, sometimes demoting
 * hover back to ArrowState.A. A left click, F4 or Alt+Up/Down calls OpenDropDown, which raises
 * ShowDropDown, lets handlers cancel through CancelDropDown, and then sizes, places and shows the
 * DropDownForm host. CloseDropDown hides the host and raises DropDownClosed. UpdateHeight refits
 * the height from the font, BorderPadding and the image strip, and LayoutButtons re-places the
 * child buttons whenever the bounds, the button settings or the Buttons collection change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using g;
using I;
using Imaging;
using j;
using K;

namespace App.Controls {
	[
	  ToolboxItem(false),
	  DefaultEvent("ShowDropDown")
	]
	public partial class DropDownBox : Control {
		const int ButtonsLeftOffset = 5;
		const int FlatInset = 3;
		/// <summary>
		/// Width of the arrow column counted from the right edge. IsOverButton and PaintControl
		/// both start that column at r.Right - ArrowWidth - 2 and make it 15 pixels wide, so with a
		/// 150-pixel client it covers x 135 to 149.
		/// </summary>
		internal const int ArrowWidth = 13;
		const int DefaultButtonWidth = 14;
		const int ArrowMargin = 2;
		const int DefaultButtonSpacing = 2;
		const int DefaultButtonPadding = 2;

		/// <summary>
		/// Standard Windows theme-changed message number, which WndProc handles to drop the cached
		/// theme handle.
		/// </summary>
		const int WM_THEMECHANGED = 0x031A;

		public DropDownBox() : base() {
			// ResizeRedraw is needed because the arrow column and right-aligned buttons are
			// anchored to the right edge, so every resize must repaint all of it; UserPaint with
			// AllPaintingInWmPaint leaves every pixel to PaintControl.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			BackColor = SystemColors.Window;

			// The host is created once here and reused for every open; Image and the drop-down
			// colours are read from or forwarded to it.
			dropDownHost = new DropDownForm(this);

			buttons.b(new ButtonEventHandler(OnButtonAdded));
			buttons.d(new ButtonEventHandler(OnButtonRemoved));
			buttons.b(new ResetHandler(OnButtonsCleared));

			buttons.b(new ButtonEventHandler(OnButtonAdded));
			buttons.d(new ButtonEventHandler(OnButtonRemoved));
			buttons.b(new ResetHandler(OnButtonsCleared));
		}

		/// <summary>
		/// Strip whose frame number selectedIndex DrawItem draws left of the text; when it is null
		/// no image is drawn and UpdateHeight uses the font height only.
		/// </summary>
		private ImageStrip itemRenderer;
		internal DropDownForm dropDownHost;
		/// <summary>
		/// -1 means no selection: DrawItem draws nothing and UpdateHeight ignores the strip's image
		/// height.
		/// </summary>
		private int selectedIndex = -1;
		/// <summary>
		/// Added above and below the content in UpdateHeight, so it counts twice toward the control
		/// height.
		/// </summary>
		private int borderPadding = 4;
		private int textPadding = 4;
		private int itemSpacingValue = 2;
		private int borderWidth = 2;
		private bool itemsAreEnabled = true;
		private Alignment colorTheme = Alignment.A;
		private bool showButtonBorder = true;
		private bool drawBorder = true;
		private BorderKind buttonStyle = BorderKind.A;
		private LeftRightAlignment dropDownAlignment = LeftRightAlignment.Left;
		private bool showSelectionHighlight = false;
		private bool buttonOnLeft = false;
		private bool cancelDropDown = false;
		internal bool suppressHide = false;
		private int itemWidthOverride = -1;
		private int dropDownHeight = 200;
		private Color itemBackColor = SystemColors.Control;
		private Color itemBackColorAlt = SystemColors.Control;
		private Color buttonFaceColorDefault = ColorUtility.kk();
		private Color highlightColor = SystemColors.Highlight;
		private Color borderColorAlt = SystemColors.ControlDark;
		private Color buttonGradientColor = ColorUtility.b();
		private Color textColor = SystemColors.ControlText;
		private Color textColorAlt = SystemColors.ControlText;
		private Color disabledTextColor = SystemColors.GrayText;
		private Color borderColor = ColorUtility.D();
		private Color arrowColor = SystemColors.ControlText;
		private Color highlightTextColor = SystemColors.ControlText;
		private Color buttonFaceColor = SystemColors.Control;
		private Color dropDownTextColor = SystemColors.ControlText;
		private Color buttonFillColor = ColorUtility.kk();
		private Color highlightFillColor = SystemColors.Highlight;
		private Color selectionBorderColor = Color.Empty;
		/// <summary>
		/// Last height computed by UpdateHeight, and -1 until its first run.
		/// </summary>
		internal int dropDownHeightCurrent = -1;
		private bool heightInitialized = false;
		/// <summary>
		/// Visual state that drives PaintControl: ArrowState.A for idle, a for hover or focus, B
		/// while opening on a click, and b while disabled, as set by the handlers below.
		/// </summary>
		private ArrowState buttonState = ArrowState.A;
		internal bool isDroppedDown = false;
		private bool useSelectionBorder = false;
		private ArrowStyle dropDownStyle = ArrowStyle.A;
		/// <summary>
		/// Cached handle from SettingsHelper.A, obtained lazily by DrawThemedButton and handed back
		/// to SettingsHelper.A on a theme change and in the finalizer.
		/// </summary>
		private IntPtr themeHandle = IntPtr.Zero;
		private int itemWidth = 14;
		private int itemSpacing = 2;
		private int itemVerticalPadding = 2;
		private bool itemsEnabled = true;
		private ButtonCollection buttons = new ButtonCollection();
		/// <summary>
		/// Computed by UpdateButtonOffsets. The left width moves the text start, and a right width
		/// above 2 turns on ellipsis trimming in PaintControl.
		/// </summary>
		private int leftButtonsWidth = 0;
		private int rightButtonsWidth = 0;

		public event PropertyChangedHandler10 PropertyChanged;
		/// <summary>
		/// Every property setter routes through here, so the control repaints after each change
		/// even with no PropertyChanged subscriber.
		/// </summary>
		protected virtual void OnPropertyChanged(PropertyChangedArgs property) {
			if (PropertyChanged != null) PropertyChanged(this, property);
			Invalidate();
		}

		public event EventHandler ShowDropDown;
		protected virtual void OnShowDropDown() {
			if (ShowDropDown != null) ShowDropDown(this, EventArgs.Empty);
		}

		public event EventHandler DropDownClosed;
		protected virtual void OnDropDownClosed() {
			if (DropDownClosed != null) DropDownClosed(this, EventArgs.Empty);
		}

		protected virtual void ResetDropDownDock() {
			// OpenDropDown calls this before raising ShowDropDown, so a handler sees the host's
			// inner control undocked; overrides can change that.
			dropDownHost.A().Dock = DockStyle.None;
		}

		/// <summary>
		/// Draws frame selectedIndex of ItemRenderer, centred vertically, and moves xPos past it so
		/// the caller's text starts after the image. With xPos 4, an image width of 16 and
		/// itemSpacingValue 2, xPos becomes 22. With no renderer, or an index outside the
		/// renderer's count, xPos is left unchanged.
		/// </summary>
		protected virtual void DrawItem(Graphics g, Rectangle bounds, ref int xPos) {
			if (ItemRenderer != null && selectedIndex != -1 && selectedIndex < ItemRenderer.a()) {
				int yPos = bounds.Top + (bounds.Height - ItemRenderer.ImageSize.Height) / 2;
				if (Enabled) ItemRenderer.DrawFrameAt(g, xPos, yPos, selectedIndex);
				else ItemRenderer.DrawFrameAtXY(g, xPos, yPos, selectedIndex);

				xPos = xPos + (ItemRenderer.ImageSize.Width + itemSpacingValue);
			}
		}

		protected virtual void UpdateHeight() {
			// Height is the font height plus padding on both sides: a 13-pixel font with padding 4
			// gives 21, and a selected 16-pixel image raises it to max(21, 24) = 24.
			dropDownHeightCurrent = Font.Height + borderPadding * 2;
			if (itemRenderer != null && selectedIndex != -1) {
				dropDownHeightCurrent = Math.Max(dropDownHeightCurrent, itemRenderer.ImageSize.Height + borderPadding * 2);
			}

			// Setting Bounds runs SetBoundsCore and OnSizeChanged, which call LayoutButtons and
			// this method again. That second pass finds the height equal and stops, so the
			// comparison is what ends the recursion.
			if (ClientRectangle.Height != dropDownHeightCurrent) {
				Bounds = new Rectangle(Bounds.Left, Bounds.Top, Bounds.Width, dropDownHeightCurrent);
			}
		}

		~DropDownBox() {
			// Hands the cached theme handle back to SettingsHelper.A when one was obtained and not
			// already released by WndProc.
			if (themeHandle != IntPtr.Zero) SettingsHelper.A(themeHandle);
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			// Buttons are laid out once the handle exists, because ArrangeButtons adds them as
			// child controls and sizes them from the client area.
			LayoutButtons();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			base.SetBoundsCore(x, y, width, height, specified);
			// Right-aligned buttons are placed from ClientRectangle.Width and all buttons take
			// their height from Height, so every bounds change must re-lay them out.
			LayoutButtons();
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			PaintControl(e.Graphics);
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			// A zero-sized client area is skipped so the height is not forced while the control
			// has no real size.
			if (ClientRectangle.Width != 0 && ClientRectangle.Height != 0) UpdateHeight();
		}

		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
			// The height is fitted the first time the control becomes visible; heightInitialized
			// keeps later visibility changes from refitting it.
			if (Visible && !heightInitialized) {
				heightInitialized = true;
				UpdateHeight();
			}
		}

		protected override Size DefaultSize {
			get {
				return new Size(150, 21);
			}
		}

		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged(e);
			// Disabled maps to ArrowState.b, the branch PaintControl draws with borderColorAlt and
			// itemBackColorAlt; enabling always returns to idle A, even if the pointer is over the
			// control.
			if (Enabled) buttonState = ArrowState.A;
			else buttonState = ArrowState.b;
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);
			buttonState = ArrowState.a;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			// Hover is kept while focused or open. The cursor check also keeps it when the pointer
			// moves onto a child button, which raises MouseLeave here while the pointer is still
			// inside the client area.
			if (!Focused && !isDroppedDown) {
				Point mP = Control.MousePosition;
				mP = PointToClient(mP);
				if (!ClientRectangle.Contains(mP)) {
					buttonState = ArrowState.A;
					Invalidate();
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left) {
				Focus();
				// Outside design mode any left click toggles the drop-down. In design mode only
				// clicks inside the arrow column do, because the condition is short-circuited by
				// IsOverButton.
				if (IsOverButton(new Point(e.X, e.Y)) || !DesignMode) {
					if (!isDroppedDown) {
						// The pressed state is set and invalidated before OpenDropDown, so the
						// arrow shows as pressed while ShowDropDown handlers run.
						buttonState = ArrowState.B;
						Invalidate();
						OpenDropDown();
					} else {
						CloseDropDown(Point.Empty);
						buttonState = ArrowState.a;
						Invalidate();
					}
				}
			}
		}

		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			buttonState = ArrowState.a;
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			// While the drop-down is open the hover look is kept, since opening moves focus to the
			// host.
			if (!isDroppedDown) {
				buttonState = ArrowState.A;
				Invalidate();
			}
		}

		protected override void OnSystemColorsChanged(EventArgs e) {
			base.OnSystemColorsChanged(e);
			// System colours are reloaded only while ItemsAreEnabled is true; with it false,
			// colours set in code survive a system colour change. selectionBorderColor is never
			// reset here.
			if (itemsAreEnabled) {
				BackColor = SystemColors.Window;
				itemBackColor = SystemColors.Control;
				itemBackColorAlt = SystemColors.Control;
				buttonFaceColorDefault = ColorUtility.kk();
				highlightColor = SystemColors.Highlight;
				borderColorAlt = SystemColors.ControlDark;
				buttonGradientColor = ColorUtility.b();
				textColor = SystemColors.ControlText;
				textColorAlt = SystemColors.ControlText;
				disabledTextColor = SystemColors.GrayText;
				borderColor = ColorUtility.D();
				arrowColor = SystemColors.ControlText;
				highlightTextColor = SystemColors.ControlText;
				buttonFaceColor = SystemColors.Control;
				dropDownTextColor = SystemColors.ControlText;
				buttonFillColor = ColorUtility.kk();
				highlightFillColor = SystemColors.Highlight;
				Invalidate();
			}
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			const bool Yeah = true;
			base.OnKeyDown(e);
			bool Ctrl = (ModifierKeys & Keys.Control) != 0;
			bool Shift = (ModifierKeys & Keys.Shift) != 0;
			bool Alt = (ModifierKeys & Keys.Alt) != 0;
			bool noModifiers = !Ctrl && !Shift && !Alt;
			// && binds tighter than ||, so this opens on F4 with no modifiers, or on Up or Down
			// with Alt held; Ctrl or Shift alongside Alt still counts. These keys only open, never
			// close.
			bool openKey = e.KeyCode == Keys.F4 && noModifiers == Yeah || 
				(e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && Alt == Yeah;
			if (Enabled) {
				if (openKey) {
					if (!isDroppedDown) {
						OpenDropDown();
					}
				}
			}
		}

		protected override void WndProc(ref Message message) {
			// When BitmapUtility.A(this) is false (in a designer) the message goes to the base
			// procedure only.
			base.WndProc(ref message);
			if (!BitmapUtility.A(this)) return;
			switch (message.Msg) {
				// The theme handle is released and zeroed so the next themed paint calls
				// DrawThemedButton's lazy acquisition again with the new theme.
				case WM_THEMECHANGED:
					if (themeHandle != IntPtr.Zero) {
						SettingsHelper.A(themeHandle);
						themeHandle = IntPtr.Zero;
					}
					break;
			}
		}

		/// <summary>
		/// Gate used by CloseDropDown: returning false keeps the drop-down open. The base always
		/// allows closing; the point is whatever the caller passed, such as Point.Empty from a
		/// click.
		/// </summary>
		protected virtual bool CanShowDropDown(Point pt) {
			return true;
		}

		public int ItemWidth {
			get {
				return itemWidth;
			}
			set {
				// Negative values and repeats are ignored; a change re-lays out the buttons
				// because both their width and positions derive from it.
				if (itemWidth != value && value >= 0) {
					itemWidth = value;
					LayoutButtons();
					OnPropertyChanged(PropertyChangedArgs.T);
				}
			}
		}

		public int ItemSpacing {
			get {
				return itemSpacing;
			}
			set {
				if (itemSpacing != value && value >= 0) {
					itemSpacing = value;
					LayoutButtons();
					OnPropertyChanged(PropertyChangedArgs.t);
				}
			}
		}

		public int ItemVerticalPadding {
			get {
				return itemVerticalPadding;
			}
			set {
				if (itemVerticalPadding != value) {
					// Only 0, 1 and 2 are accepted and other values are ignored. Buttons get
					// height Height - (2 * padding + 2) and top padding + 1, so a 21-pixel control
					// with padding 2 gives 15-pixel buttons at y 3.
					if (value == 0 || value == 1 || value == 2) {
						itemVerticalPadding = value;
						LayoutButtons();
						OnPropertyChanged(PropertyChangedArgs.u);
					}
				}
			}
		}

		public ButtonCollection Buttons {
			get {
				return buttons;
			}
		}

		/// <summary>
		/// OpenDropDown resets this to false right before raising ShowDropDown, so a handler must
		/// set it to true during that event to cancel the open.
		/// </summary>
		public bool CancelDropDown {
			get {
				return cancelDropDown;
			}
			set {
				if (cancelDropDown != value) {
					cancelDropDown = value;
					OnPropertyChanged(PropertyChangedArgs.s);
				}
			}
		}

		public bool ShowSelectionHighlight {
			get {
				return showSelectionHighlight;
			}
			set {
				if (showSelectionHighlight != value) {
					showSelectionHighlight = value;
					OnPropertyChanged(PropertyChangedArgs.S);
				}
			}
		}

		public bool ButtonOnLeft {
			get {
				return buttonOnLeft;
			}
			set {
				if (buttonOnLeft != value) {
					buttonOnLeft = value;
					OnPropertyChanged(PropertyChangedArgs.r);
				}
			}
		}

		public ArrowStyle DropDownStyle {
			get {
				return dropDownStyle;
			}
			set {
				if (dropDownStyle != value) {
					dropDownStyle = value;
					OnPropertyChanged(PropertyChangedArgs.R);
				}
			}
		}

		public Color SelectionBorderColor {
			get {
				return selectionBorderColor;
			}
			set {
				if (selectionBorderColor != value) {
					selectionBorderColor = value;
					OnPropertyChanged(PropertyChangedArgs.q);
				}
			}
		}

		/// <summary>
		/// ShouldSerializeX and ResetX follow the WinForms designer naming convention: a property
		/// is written out only when it differs from its default, and reset restores that default
		/// through the setter so change notification still fires.
		/// </summary>
		bool ShouldSerializeSelectionBorderColor() {
			return selectionBorderColor != Color.Empty;
		}

		void ResetSelectionBorderColor() {
			SelectionBorderColor = Color.Empty;
		}

		public bool UseSelectionBorder {
			get {
				return useSelectionBorder;
			}
			set {
				if (useSelectionBorder != value) {
					useSelectionBorder = value;
					OnPropertyChanged(PropertyChangedArgs.Q);
				}
			}
		}

		public LeftRightAlignment DropDownAlignment {
			get {
				return dropDownAlignment;
			}
			set {
				if (dropDownAlignment != value) {
					dropDownAlignment = value;
					OnPropertyChanged(PropertyChangedArgs.p);
				}
			}
		}

		public Color ButtonFillColor {
			get {
				return buttonFillColor;
			}
			set {
				if (buttonFillColor != value) {
					buttonFillColor = value;
					// When the drop-down is open its host is repainted too, so colour changes show
					// at once in the open list.
					if (isDroppedDown) dropDownHost.Invalidate();
					OnPropertyChanged(PropertyChangedArgs.O);
				}
			}
		}

		bool ShouldSerializeButtonFillColor() {
			return buttonFillColor != ColorUtility.kk();
		}

		void ResetButtonFillColor() {
			ButtonFillColor = ColorUtility.kk();
		}

		public Color HighlightFillColor {
			get {
				return highlightFillColor;
			}
			set {
				if (highlightFillColor != value) {
					highlightFillColor = value;
					if (isDroppedDown) dropDownHost.Invalidate();
					OnPropertyChanged(PropertyChangedArgs.o);
				}
			}
		}

		bool ShouldSerializeHighlightFillColor() {
			return highlightFillColor != SystemColors.Highlight;
		}

		void ResetHighlightFillColor() {
			HighlightFillColor = SystemColors.Highlight;
		}

		public Color DropDownTextColor {
			get {
				return dropDownTextColor;
			}
			set {
				if (dropDownTextColor != value) {
					dropDownTextColor = value;
					if (isDroppedDown) dropDownHost.Invalidate();
					OnPropertyChanged(PropertyChangedArgs.n);
				}
			}
		}

		bool ShouldSerializeDropDownTextColor() {
			return dropDownTextColor != SystemColors.ControlText;
		}

		void ResetDropDownTextColor() {
			DropDownTextColor = SystemColors.ControlText;
		}

		public Color ButtonFaceColor {
			get {
				return buttonFaceColor;
			}
			set {
				if (buttonFaceColor != value) {
					buttonFaceColor = value;
					if (isDroppedDown) dropDownHost.Invalidate();
					OnPropertyChanged(PropertyChangedArgs.N);
				}
			}
		}

		bool ShouldSerializeButtonFaceColor() {
			return buttonFaceColor != SystemColors.Control;
		}

		void ResetButtonFaceColor() {
			ButtonFaceColor = SystemColors.Control;
		}

		public BorderKind ButtonStyle {
			get {
				return buttonStyle;
			}
			set {
				if (buttonStyle != value) {
					buttonStyle = value;
					OnPropertyChanged(PropertyChangedArgs.P);
				}
			}
		}

		public bool DrawBorder {
			get {
				return drawBorder;
			}
			set {
				if (drawBorder != value) {
					drawBorder = value;
					OnPropertyChanged(PropertyChangedArgs.m);
				}
			}
		}

		public Color HighlightTextColor {
			get {
				return highlightTextColor;
			}
			set {
				if (highlightTextColor != value) {
					highlightTextColor = value;
					if (isDroppedDown) dropDownHost.Invalidate();
					OnPropertyChanged(PropertyChangedArgs.J);
				}
			}
		}

		bool ShouldSerializeHighlightTextColor() {
			return highlightTextColor != SystemColors.ControlText;
		}

		void ResetHighlightTextColor() {
			HighlightTextColor = SystemColors.ControlText;
		}

		public bool ShowButtonBorder {
			get {
				return showButtonBorder;
			}
			set {
				if (showButtonBorder != value) {
					showButtonBorder = value;
					OnPropertyChanged(PropertyChangedArgs.M);
				}
			}
		}

		public int BorderWidth {
			get {
				return borderWidth;
			}
			set {
				// Values below 1 are ignored.
				if (borderWidth != value && value >= 1) {
					borderWidth = value;
					OnPropertyChanged(PropertyChangedArgs.l);
				}
			}
		}

		public Alignment ColorTheme {
			get {
				return colorTheme;
			}
			set {
				if (colorTheme != value) {
					colorTheme = value;
					OnPropertyChanged(PropertyChangedArgs.L);
				}
			}
		}

		public Image Image {
			get {
				// The image is stored on the drop-down host, not in this control, so it is the
				// host's ButtonImage that holds it.
				return dropDownHost.ButtonImage;
			}
			set {
				if (dropDownHost.ButtonImage != value) {
					dropDownHost.ButtonImage = value;
					OnPropertyChanged(PropertyChangedArgs.k);
				}
			}
		}

		public Color ArrowColor {
			get {
				return arrowColor;
			}
			set {
				if (arrowColor != value) {
					arrowColor = value;
					if (isDroppedDown) dropDownHost.Invalidate();
					OnPropertyChanged(PropertyChangedArgs.K);
				}
			}
		}

		bool ShouldSerializeArrowColor() {
			return arrowColor != SystemColors.ControlText;
		}

		void ResetArrowColor() {
			ArrowColor = SystemColors.ControlText;
		}

		public Color BorderColor {
			get {
				return borderColor;
			}
			set {
				if (borderColor != value) {
					borderColor = value;
					if (isDroppedDown) dropDownHost.Invalidate();
					OnPropertyChanged(PropertyChangedArgs.j);
				}
			}
		}

		bool ShouldSerializeBorderColor() {
			return borderColor != ColorUtility.D();
		}

		void ResetBorderColor() {
			BorderColor = ColorUtility.D();
		}

		/// <summary>
		/// -1 makes OpenDropDown give the host this control's width; any other value is used as the
		/// host width as it stands, with no range check.
		/// </summary>
		public int ItemWidthOverride {
			get {
				return itemWidthOverride;
			}
			set {
				if (itemWidthOverride != value) {
					itemWidthOverride = value;
					OnPropertyChanged(PropertyChangedArgs.I);
				}
			}
		}

		/// <summary>
		/// Applied as the host height only when the drop-down next opens.
		/// </summary>
		public int DropDownHeight {
			get {
				return dropDownHeight;
			}
			set {
				if (dropDownHeight != value) {
					dropDownHeight = value;
					OnPropertyChanged(PropertyChangedArgs.i);
				}
			}
		}

		public bool ItemsAreEnabled {
			get {
				return itemsAreEnabled;
			}
			set {
				if (itemsAreEnabled != value) {
					itemsAreEnabled = value;
					OnPropertyChanged(PropertyChangedArgs.h);
				}
			}
		}

		public override Font Font {
			set {
				base.Font = value;
				// The setter always refits the height, with no change check, because Font.Height
				// feeds UpdateHeight.
				UpdateHeight();
				Invalidate();
			}

			get {
				return base.Font;
			}
		}

		bool ShouldSerializeFont() {
			// Compares against Control.DefaultFont, so a font inherited from a parent that differs
			// from it is still written out.
			return base.Font != Control.DefaultFont;
		}

		public virtual ImageStrip ItemRenderer {
			get {
				return itemRenderer;
			}
			set {
				if (itemRenderer != value) {
					itemRenderer = value;
					// Height is refit because the strip's image height can exceed the font-based
					// height.
					UpdateHeight();
					OnPropertyChanged(PropertyChangedArgs.A);
				}
			}
		}

		public int SelectedIndex {
			get {
				return selectedIndex;
			}
			set {
				// No range check here; DrawItem ignores indexes outside ItemRenderer's count. Only
				// notification and repaint follow, with no height refit.
				if (selectedIndex != value) {
					selectedIndex = value;
					OnPropertyChanged(PropertyChangedArgs.a);
				}
			}
		}

		public override string Text {
			set {
				if (base.Text != value) {
					// Null is stored as an empty string, so ShouldSerializeText and MeasureString
					// in PaintControl always get a string.
					if (value == null) value = string.Empty;

					base.Text = value;
					OnPropertyChanged(PropertyChangedArgs.B);
				}
			}
			get {
				return base.Text;
			}
		}

		bool ShouldSerializeText() {
			return base.Text != string.Empty;
		}

		void ClearText() {
			Text = string.Empty;
		}

		public Color ItemBackColor {
			get {
				return itemBackColor;
			}
			set {
				if (itemBackColor != value) {
					itemBackColor = value;
					OnPropertyChanged(PropertyChangedArgs.b);
				}
			}
		}

		bool ShouldSerializeItemBackColor() {
			return itemBackColor != SystemColors.Control;
		}

		void ResetItemBackColor() {
			ItemBackColor = SystemColors.Control;
		}

		public Color ItemBackColorAlt {
			get {
				return itemBackColorAlt;
			}
			set {
				if (itemBackColorAlt != value) {
					itemBackColorAlt = value;
					OnPropertyChanged(PropertyChangedArgs.C);
				}
			}
		}

		bool ShouldSerializeItemBackColorAlt() {
			return itemBackColorAlt != SystemColors.Control;
		}

		void ResetItemBackColorAlt() {
			ItemBackColorAlt = SystemColors.Control;
		}

		public Color ButtonFaceColorDefault {
			get {
				return buttonFaceColorDefault;
			}
			set {
				if (buttonFaceColorDefault != value) {
					buttonFaceColorDefault = value;
					OnPropertyChanged(PropertyChangedArgs.c);
				}
			}
		}

		bool ShouldSerializeButtonFaceColorDefault() {
			return buttonFaceColorDefault != ColorUtility.kk();
		}

		void ResetButtonFaceColorDefault() {
			ButtonFaceColorDefault = ColorUtility.kk();
		}

		public Color HighlightColor {
			get {
				return highlightColor;
			}
			set {
				if (highlightColor != value) {
					highlightColor = value;
					OnPropertyChanged(PropertyChangedArgs.D);
				}
			}
		}

		bool ShouldSerializeHighlightColor() {
			return highlightColor != SystemColors.Highlight;
		}

		void ResetHighlightColor() {
			HighlightColor = SystemColors.Highlight;
		}

		public Color BorderColorAlt {
			get {
				return borderColorAlt;
			}
			set {
				if (borderColorAlt != value) {
					borderColorAlt = value;
					OnPropertyChanged(PropertyChangedArgs.d);
				}
			}
		}

		bool ShouldSerializeBorderColorAlt() {
			return borderColorAlt != SystemColors.ControlDark;
		}

		void ResetBorderColorAlt() {
			BorderColorAlt = SystemColors.ControlDark;
		}

		public Color ButtonGradientColor {
			get {
				return buttonGradientColor;
			}
			set {
				if (buttonGradientColor != value) {
					buttonGradientColor = value;
					OnPropertyChanged(PropertyChangedArgs.E);
				}
			}
		}

		bool ShouldSerializeButtonGradientColor() {
			return buttonGradientColor != ColorUtility.b();
		}

		void ResetButtonGradientColor() {
			ButtonGradientColor = ColorUtility.b();
		}

		public Color TextColor {
			get {
				return textColor;
			}
			set {
				if (textColor != value) {
					textColor = value;
					OnPropertyChanged(PropertyChangedArgs.e);
				}
			}
		}

		bool ShouldSerializeTextColor() {
			return textColor != SystemColors.ControlText;
		}

		void ResetTextColor() {
			TextColor = SystemColors.ControlText;
		}

		public Color TextColorAlt {
			get {
				return textColorAlt;
			}
			set {
				if (textColorAlt != value) {
					textColorAlt = value;
					OnPropertyChanged(PropertyChangedArgs.F);
				}
			}
		}

		bool ShouldSerializeTextColorAlt() {
			return textColorAlt != SystemColors.ControlText;
		}

		void ResetTextColorAlt() {
			TextColorAlt = SystemColors.ControlText;
		}

		public Color DisabledTextColor {
			get {
				return disabledTextColor;
			}
			set {
				if (disabledTextColor != value) {
					disabledTextColor = value;
					OnPropertyChanged(PropertyChangedArgs.f);
				}
			}
		}

		bool ShouldSerializeDisabledTextColor() {
			return disabledTextColor != SystemColors.GrayText;
		}

		void ResetDisabledTextColor() {
			DisabledTextColor = SystemColors.GrayText;
		}

		public int BorderPadding {
			get {
				return borderPadding;
			}
			set {
				if (borderPadding != value && value >= 0) {
					borderPadding = value;
					UpdateHeight();
					OnPropertyChanged(PropertyChangedArgs.G);
				}
			}
		}

		public int TextPadding {
			get {
				return textPadding;
			}
			set {
				if (textPadding != value && value >= 0) {
					textPadding = value;
					OnPropertyChanged(PropertyChangedArgs.g);
				}
			}
		}

		public int ItemSpacingValue {
			get {
				return itemSpacingValue;
			}
			set {
				if (itemSpacingValue != value && value >= 0) {
					itemSpacingValue = value;
					OnPropertyChanged(PropertyChangedArgs.H);
				}
			}
		}

		internal ArrowState ButtonState {
			get {
				return buttonState;
			}
			set {
				// Internal setter for other types in the assembly; it repaints only on a real
				// change.
				if (buttonState != value) {
					buttonState = value;
					Invalidate();
				}
			}
		}

		private bool HasCustomBorder {
			get {
				// True only when the selection border is switched on and has a colour, because
				// Color.Empty means no colour was chosen.
				return useSelectionBorder && selectionBorderColor != Color.Empty;
			}
		}

		void UpdateButtonOffsets() {
			int IntL = CountLeftButtons();
			int IntR = CountRightButtons();
			// Left: 2 buttons at itemWidth 14 and spacing 2 give 28 + 4 + 2 + 2 = 36. Right: 1
			// button gives 14 + 2 + 2 = 18. With no right buttons the right width is just
			// itemSpacing, 2 by default, which PaintControl's "> 2" test treats as none.
			leftButtonsWidth = IntL * itemWidth + IntL * itemSpacing + itemSpacing + 2;
			rightButtonsWidth = IntR * itemWidth + IntR * itemSpacing + itemSpacing;
		}

		/// <summary>
		/// Counts buttons whose a() is ButtonAlignment.A, the same test GetLeftButtons applies, so
		/// the width and the placed set agree; CountRightButtons does the same for
		/// ButtonAlignment.a.
		/// </summary>
		int CountLeftButtons() {
			int Count = 0;
			for (int i = 0; i < buttons.Count; i++) {
				SizeGrip BEx = buttons.A(i);
				if (BEx.a() == ButtonAlignment.A) Count++;
			}

			return Count;
		}

		int CountRightButtons() {
			int Count = 0;
			for (int i = 0; i < buttons.Count; i++) {
				SizeGrip BEx = buttons.A(i);
				if (BEx.a() == ButtonAlignment.a) Count++;
			}

			return Count;
		}

		void LayoutButtons() {
			// Widths are computed before placing, since PaintControl reads them and placing does
			// not depend on them.
			UpdateButtonOffsets();

			ButtonCollection L = GetLeftButtons();
			ButtonCollection R = GetRightButtons();

			ArrangeButtons(L, ButtonAlignment.A);
			ArrangeButtons(R, ButtonAlignment.a);
		}

		ButtonCollection GetLeftButtons() {
			ButtonCollection c = new ButtonCollection();
			for (int i = 0; i < buttons.Count; i++) {
				SizeGrip button = (SizeGrip)buttons.A(i);
				if (button.a() == ButtonAlignment.A) c.A(button);
			}

			return c;
		}

		ButtonCollection GetRightButtons() {
			ButtonCollection c = new ButtonCollection();
			for (int i = 0; i < buttons.Count; i++) {
				SizeGrip button = (SizeGrip)buttons.A(i);
				if (button.a() == ButtonAlignment.a) c.A(button);
			}

			return c;
		}

		/// <summary>
		/// Called once per side with a fresh filtered collection; positions come only from the
		/// index within that side.
		/// </summary>
		void ArrangeButtons(ButtonCollection collection, ButtonAlignment alignment) {
			Rectangle r = ClientRectangle;

			int Count = collection.Count;
			// Start x for right-aligned buttons: the width minus one button and 19 pixels for the
			// arrow column. With a width of 150 and itemWidth 14, j is 117.
			int j = r.Width - (itemWidth + 13 + 4 + 2);
			for (int i = 0; i < Count; i++) {
				SizeGrip button = collection.A(i);
				// A button is added as a child only once; OnButtonAdded detaches it from any
				// previous parent so this check adds it here.
				if (!Controls.Contains(button)) {
					Controls.Add(button);
				}

				button.dpe();
				button.B(false);
				button.C(true);

				button.Height = Height - (itemVerticalPadding * 2 + 2);
				button.Width = itemWidth;
				button.Cursor = Cursors.Arrow;
				button.ahf = true;

				// Left buttons go rightward from x 5 in steps of itemWidth + itemSpacing (5, 21,
				// 37 with defaults). Right buttons go leftward from j (117, 101, 85 at width 150).
				if (alignment == ButtonAlignment.A)
					button.Location = new Point(i * itemWidth + itemSpacing * i + 5, itemVerticalPadding + 1);
				else
					button.Location = new Point(j - (i * itemWidth + itemSpacing * i), itemVerticalPadding + 1);

				button.Visible = true;
				button.C(false);
			}
		}

		void OnButtonAdded(int index, object value) {
			SizeGrip BEx = (SizeGrip)value;
			// Subscribes to the button's change notification and mouse events so its property
			// changes re-lay out and hovering it keeps the field's hover state.
			BEx.a(new ButtonChangedHandler(OnButtonPropertyChanged));
			BEx.MouseEnter += new EventHandler(OnButtonMouseEnter);
			BEx.MouseLeave += new EventHandler(OnButtonMouseLeave);
			// Removing it from its old parent lets ArrangeButtons add it to this control's
			// Controls on the next layout.
			if (BEx.Parent != null) BEx.Parent.Controls.Remove(BEx);

			LayoutButtons();
		}

		void OnButtonRemoved(int index, object value) {
			// The removed button is hidden, its handle is passed to GdiNative.djq with
			// IntPtr.Zero, and it is unsubscribed, so it no longer lays out or changes hover here.
			Control Control = (Control)value;
			Control.Visible = false;
			GdiNative.djq(Control.Handle, IntPtr.Zero);

			SizeGrip BEx = (SizeGrip)value;
			BEx.B(new ButtonChangedHandler(OnButtonPropertyChanged));
			BEx.MouseEnter -= new EventHandler(OnButtonMouseEnter);
			BEx.MouseLeave -= new EventHandler(OnButtonMouseLeave);

			LayoutButtons();
		}

		void OnButtonsCleared() {
			// The collection is already empty when this fires, so the removed buttons are read
			// from buttons.Cleared and torn down the same way as in OnButtonRemoved.
			for (int i = 0; i < buttons.Cleared.Length; i++) {
				SizeGrip BEx = buttons.Cleared[i];
				BEx.B(new ButtonChangedHandler(OnButtonPropertyChanged));
				BEx.MouseEnter -= new EventHandler(OnButtonMouseEnter);
				BEx.MouseLeave -= new EventHandler(OnButtonMouseLeave);

				BEx.Visible = false;
				GdiNative.djq(BEx.Handle, IntPtr.Zero);
			}

			LayoutButtons();
		}

		void UpdateButtonsEnabled() {
			for (int i = 0; i < buttons.Count; i++) {
				SizeGrip BEx = (SizeGrip)buttons.A(i);
				// Pushes the single ItemsEnabled flag to every button through a(bool).
				BEx.a(itemsEnabled);
			}
		}

		public bool ItemsEnabled {
			get {
				return itemsEnabled;
			}
			set {
				if (itemsEnabled != value) {
					itemsEnabled = value;
					UpdateButtonsEnabled();
					OnPropertyChanged(PropertyChangedArgs.U);
				}
			}
		}

		void OnButtonPropertyChanged(ImageButton buttonEx, ButtonExProperty property) {
			switch (property) {
				// Only ButtonExProperty.g triggers a relayout; every other property change is
				// ignored here.
				case ButtonExProperty.g: LayoutButtons();
					break;
			}
		}

		void OnButtonMouseEnter(object sender, EventArgs e) {
			// Hovering a child button shows the field as hovered; the check avoids repaints when
			// the state is already a.
			if (buttonState != ArrowState.a) {
				buttonState = ArrowState.a;
				Invalidate();
			}
		}

		void OnButtonMouseLeave(object sender, EventArgs e) {
			if (buttonState != ArrowState.A) {
				buttonState = ArrowState.A;
				Invalidate();
			}
		}

		void DrawFlatBorder(Graphics g, Color borderColor, Color innerColor) {
			// Falls back to SystemColors.Control when there is no parent, so the area outside the
			// border blends with the parent's background when there is one.
			Color BackgroundColor = SystemColors.Control;
			if (Parent != null) BackgroundColor = Parent.BackColor;

			BitmapUtility.A(this, g, BackgroundColor, borderColor, innerColor, 2);
		}

		void PaintControl(Graphics g) {
			// The border is drawn first, by state: hover or pressed, disabled, idle with the
			// button on the left, and idle with a selection border. The item, the text, the arrow
			// column background and finally the arrow button are drawn over it in that order.
			Rectangle r = ClientRectangle;

			/// Отрисовка:

			if (buttonState == ArrowState.a || buttonState == ArrowState.B) {
				Color borderColor = highlightColor;
				// When not focused, hover with a selection border uses BackColor, an invisible
				// border, or selectionBorderColor for style A. buttonState is also reset to idle A
				// here, so the arrow column below is drawn idle.
				if (useSelectionBorder && !Focused && buttonState == ArrowState.a) {
					borderColor = BackColor;
					if (selectionBorderColor != Color.Empty && dropDownStyle == ArrowStyle.A) borderColor = selectionBorderColor;

					if (buttonState != ArrowState.B) buttonState = ArrowState.A;
				}

				// Style B overrides the border with ColorUtility.g() unless a selection border is
				// used on an unfocused, unpressed control.
				if (dropDownStyle == ArrowStyle.B && !useSelectionBorder ||
					dropDownStyle == ArrowStyle.B && Focused ||
					dropDownStyle == ArrowStyle.B && buttonState == ArrowState.B) borderColor = ColorUtility.g();

				if (buttonOnLeft) {
					DrawFlatBorder(g, borderColor, BackColor);

				} else {
					using
					(
						Pen dashPen = new Pen(borderColor)
					)
					{
						// Width - 1 and Height - 1 keep the right and bottom edges inside the
						// client area, because DrawRectangle covers width + 1 pixels.
						g.DrawRectangle(dashPen, r.Left, r.Top, r.Width - 1, r.Height - 1);
					}
				}
			} else if (buttonState == ArrowState.b) {
				Color borderColor = borderColorAlt;
				if (dropDownStyle != ArrowStyle.A) borderColor = SystemColors.ControlDark;

				if (buttonOnLeft) {
					DrawFlatBorder(g, borderColor, BackColor);

				} else {
					using
					(
						Pen dashPen = new Pen(borderColor)
					)
					{
						g.DrawRectangle(dashPen, r.Left, r.Top, r.Width - 1, r.Height - 1);
					}
				}
			} else if (buttonState == ArrowState.A && buttonOnLeft) {
				// Idle with the button on the left always redraws the flat border, in BackColor
				// when there is no custom border, so the earlier hover border is erased.
				if (HasCustomBorder && dropDownStyle == ArrowStyle.A) DrawFlatBorder(g, selectionBorderColor, BackColor);
				else DrawFlatBorder(g, BackColor, BackColor);
			} else if (buttonState == ArrowState.A && dropDownStyle == ArrowStyle.A && useSelectionBorder && selectionBorderColor != Color.Empty && !Focused) {
				using
				(
					Pen borderPen = new Pen(selectionBorderColor)
				)
				{
					g.DrawRectangle(borderPen, r.Left, r.Top, r.Width - 1, r.Height - 1);
				}
			}

			// отрисовка изображений в контроле
			int paddingW = r.Left + textPadding + leftButtonsWidth;
			// Text starts after textPadding and the left button area, and DrawItem moves it past
			// the image. With r.Left 0, padding 4 and no left buttons (left width 2 + 2 = 4 after
			// layout), paddingW is 8 before the image.
			DrawItem(g, r, ref paddingW);


			// собственно, отрисовка выбранного значения
			SizeF TextSize = g.MeasureString(Text, Font);
			// Centres the text vertically: a 21-pixel client with 13-pixel text gives yTextPos 4.
			int yTextPos = r.Top + (r.Height - (int)TextSize.Height) / 2;

			Color ForeColor2 = textColorAlt;
			if (!Enabled) ForeColor2 = disabledTextColor;

			// Arrow column, the same 15-pixel strip that IsOverButton hit-tests.
			Rectangle rectEmpty = new Rectangle(r.Right - ArrowWidth - 2, r.Top, 15, r.Height);
			StringFormat sf = new StringFormat();

			int indentTxt = 0;
			// Ellipsis trimming and a narrower layout rectangle apply only with right buttons; the
			// width becomes r.Width - (paddingW + rightButtonsWidth + ArrowWidth). Without right
			// buttons the rectangle is r.Width wide and the overflow is covered by the arrow
			// column fill below.
			if (rightButtonsWidth > 2) {
				sf.Trimming = StringTrimming.EllipsisCharacter;
				indentTxt = paddingW + rightButtonsWidth + ArrowWidth;
			}

			sf.FormatFlags = StringFormatFlags.NoWrap;
			using
			(
				Brush foreBrush = new SolidBrush(ForeColor2)
			)
			{
				g.DrawString(Text, Font, foreBrush, new Rectangle(paddingW, yTextPos, r.Width - indentTxt, r.Height), sf);
			}

			// The arrow column is filled with BackColor after the text, so text that ran under the
			// column is hidden before the button is drawn.
			if (buttonOnLeft) {
				using
				(
					Brush backBrush = new SolidBrush(BackColor)
				)
				{
					g.FillRectangle(backBrush, rectEmpty.Left - 1, rectEmpty.Top + 1, rectEmpty.Width - 2, rectEmpty.Height - 2);
				}

			} else {
				using
				(
					Brush backBrush = new SolidBrush(BackColor)
				)
				{
					g.FillRectangle(backBrush, rectEmpty.Left, rectEmpty.Top + 1, rectEmpty.Width - 1, rectEmpty.Height - 2);
				}
			}

			// rect is set only when the button is on the left, and only the left-side paths below
			// read it.
			Rectangle rect = Rectangle.Empty;
			if (buttonOnLeft) {
				rect = new Rectangle(r.Right - ArrowWidth - 5, r.Top + 3, 15, r.Height - 6);
			}

			// Style a draws a themed button through DrawThemedButton when GdiNative.c() is true;
			// this path draws no glyph of its own.
			if (dropDownStyle == ArrowStyle.a && GdiNative.c()) {
				Rectangle rcButton = Rectangle.Empty;
				if (buttonOnLeft) rcButton = new Rectangle(r.Right - ArrowWidth - 6, r.Top + 2, 17, r.Height - 4);
				else {
					rcButton = rectEmpty;
					rcButton.Inflate(-1, -1);
					// rectEmpty (135, 0, 15, 21) inflates to (136, 1, 13, 19) and is then widened
					// 2 pixels to the left, giving (134, 1, 15, 19).
					rcButton = new Rectangle(rcButton.Left - 2, rcButton.Top, rcButton.Width + 2, rcButton.Height);
				}

				DrawThemedButton(g, rcButton);
			} else {
				// Idle: style B draws a normal gradient button. Other styles fill with
				// buttonFaceColorDefault plus a selection outline when HasCustomBorder and
				// ShowSelectionHighlight are both set, and fill with itemBackColor otherwise.
				if (buttonState == ArrowState.A) {
					// если 3D эффект отображен
					if (dropDownStyle == ArrowStyle.B) {
						if (buttonOnLeft) {
							BitmapUtility.A(g, new Rectangle(r.Right - ArrowWidth - 5, r.Top + 3, 15, r.Height - 6), LinearGradientMode.Vertical, System.Windows.Forms.ButtonState.Normal);
						} else {
							BitmapUtility.A(g, new Rectangle(r.Right - ArrowWidth - 1, r.Top + 1, 13, r.Height - 2), LinearGradientMode.Vertical, System.Windows.Forms.ButtonState.Normal);
						}
					} else {
						if (HasCustomBorder && showSelectionHighlight) {
							if (buttonOnLeft) {
								using
								(
									Brush backBrush = new SolidBrush(buttonFaceColorDefault)
								)
								{
									g.FillRectangle(backBrush, rect);
								}

								using
								(
									Pen borderPen = new Pen(selectionBorderColor)
								)
								{
									g.DrawRectangle(borderPen, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
								}
							} else {
								using
								(
									Brush backBrush = new SolidBrush(buttonFaceColorDefault)
								)
								{
									g.FillRectangle(backBrush, r.Right - ArrowWidth - 1, r.Top + 1, 13, r.Height - 2);
								}

								using
								(
									Pen borderPen = new Pen(selectionBorderColor)
								)
								{
									g.DrawRectangle(borderPen, r.Right - ArrowWidth - 2, r.Top, 14, r.Height - 1);
								}
							}
						} else {
							if (buttonOnLeft) {
								using
								(
									Brush backBrush = new SolidBrush(itemBackColor)
								)
								{
									g.FillRectangle(backBrush, rect);
								}

							} else {
								using
								(
									Brush backBrush = new SolidBrush(itemBackColor)
								)
								{
									g.FillRectangle(backBrush, r.Right - ArrowWidth - 1, r.Top + 1, 13, r.Height - 2);
								}
							}
						}

						// Without the highlight, a custom border still outlines the arrow column;
						// the BackColor line over its left edge opens that side onto the text
						// area.
						if (HasCustomBorder && !buttonOnLeft && !showSelectionHighlight) {
							using
							(
								Pen borderPen = new Pen(selectionBorderColor)
							)
							{
								g.DrawRectangle(borderPen, r.Right - ArrowWidth - 2, r.Top, 14, r.Height - 1);
							}

							using
							(
								Pen borderPen = new Pen(BackColor)
							)
							{
								g.DrawLine(borderPen, new Point(r.Right - ArrowWidth - 2, r.Top + 1), new Point(r.Right - ArrowWidth - 2, r.Bottom - 2));
							}
						}
					}
				} else {
					// Style B on hover or press draws a gradient, Flat for hover and Pushed for
					// press, outlined in ColorUtility.g().
					if (dropDownStyle == ArrowStyle.B && (buttonState == ArrowState.a || buttonState == ArrowState.B)) {
						System.Windows.Forms.ButtonState bs = System.Windows.Forms.ButtonState.Flat;
						if (buttonState == ArrowState.B) bs = System.Windows.Forms.ButtonState.Pushed;

						if (buttonOnLeft) {
							BitmapUtility.a(g, new Rectangle(r.Right - ArrowWidth - 5, r.Top + 3, 15, r.Height - 6), LinearGradientMode.Vertical, bs);

							using
							(
								Pen borderPen = new Pen(ColorUtility.g())
							)
							{
								g.DrawRectangle(borderPen, r.Right - ArrowWidth - 5, r.Top + 3, 14, r.Height - 7);
							}

						} else {
							BitmapUtility.a(g, new Rectangle(r.Right - ArrowWidth - 1, r.Top + 1, 13, r.Height - 2), LinearGradientMode.Vertical, bs);

							using
							(
								Pen borderPen = new Pen(ColorUtility.g())
							)
							{
								g.DrawRectangle(borderPen, r.Right - ArrowWidth - 2, r.Top, 14, r.Height - 1);
							}
						}
					} else {
						// Colours by state: hover uses buttonFaceColorDefault with highlightColor,
						// pressed uses buttonGradientColor, and disabled uses itemBackColorAlt
						// with borderColorAlt on a column shifted 1 pixel right.
						Color backColor = buttonFaceColorDefault;
						Color borderColor = highlightColor;
						if (buttonState == ArrowState.b) {
							backColor = itemBackColorAlt;
							borderColor = borderColorAlt;

							rectEmpty = new Rectangle(rectEmpty.Left + 1, rectEmpty.Top, rectEmpty.Width - 1, rectEmpty.Height);
						} else if (buttonState == ArrowState.B) backColor = buttonGradientColor;

						if (buttonOnLeft) {
							rectEmpty = rect;
						}

						using
						(
							Brush backBrush = new SolidBrush(backColor)
						)
						{
							g.FillRectangle(backBrush, rectEmpty);
						}

						// The outline is skipped only for a disabled button on the left.
						if (! buttonOnLeft || buttonState != ArrowState.b) {
							using
							(
								Pen borderPen = new Pen(borderColor)
							)
							{
								g.DrawRectangle(borderPen, rectEmpty.Left, rectEmpty.Top, rectEmpty.Width - 1, rectEmpty.Height - 1);
							}
						}

						// Disabled on the right: a line in the fill colour covers the column's
						// left edge, joining it to the field.
						if (buttonState == ArrowState.b && !buttonOnLeft) {
							using
							(
								Pen borderPen = new Pen(backColor)
							)
							{
								g.DrawLine(borderPen, new Point(r.Right - ArrowWidth - 1, r.Top + 1), new Point(r.Right - ArrowWidth - 1, r.Bottom - 2));
							}
						}
					}
				}

				// Glyph colour is textColor, or borderColorAlt when disabled, so the arrow dims
				// with the border.
				Color borderColor2 = textColor;
				if (buttonState == ArrowState.b) borderColor2 = borderColorAlt;

				using
				(
					Brush borderBrush = new SolidBrush(borderColor2)
				)
				{
					if (buttonOnLeft) {
						BitmapUtility.A(g, new Rectangle(rect.Left, rect.Top - 1, rect.Width, rect.Height - 1), GlyphHelper.a, borderBrush);
					} else {
						BitmapUtility.A(g, new Rectangle(r.Right - ArrowWidth - 2, r.Top - 1, 14, r.Height - 1), GlyphHelper.a, borderBrush);
					}
				}
			}
		}

		void DrawThemedButton(Graphics g, Rectangle rc) {
			if (themeHandle == IntPtr.Zero && themeHandle == IntPtr.Zero) {
				// Obtained lazily from SettingsHelper.A for the "COMBOBOX" class and kept until
				// WM_THEMECHANGED or finalization.
				themeHandle = SettingsHelper.A(Handle, "COMBOBOX");
			}

			// If no handle could be obtained nothing is drawn, leaving only the BackColor fill of
			// the arrow column.
			if (themeHandle == IntPtr.Zero) return;

			SettingsHelper.A(themeHandle, g, rc, buttonState);
		}

		internal bool IsOverButton(Point pt) {
			Rectangle r = ClientRectangle;

			// Same strip as rectEmpty in PaintControl: 15 pixels wide from r.Right - 15, over the
			// full height.
			Rectangle Rect = new Rectangle(r.Right - ArrowWidth - 2, r.Top, 15, r.Height);
			return Rect.Contains(pt);
		}

		internal void CloseDropDown(Point pt) {
			if (isDroppedDown) {
				// suppressHide stays true while the host hides and DropDownClosed handlers run,
				// and is cleared only at the end.
				suppressHide = true;
				// If CanShowDropDown refuses, the method returns with the drop-down still open and
				// DropDownClosed not raised.
				if (CanShowDropDown(pt)) {
					isDroppedDown = false;
					dropDownHost.Hide();
				} else return;

				OnDropDownClosed();

				// необходимо, если закрыт с помощью escape
				Focus();

				suppressHide = false;
			}
		}

		internal void OpenDropDown() {
			// The flag is set before ShowDropDown, so handlers see the control as open; if a
			// handler cancels, it is cleared again.
			isDroppedDown = true;
			ResetDropDownDock();

			cancelDropDown = false;
			OnShowDropDown();
			if (cancelDropDown) {
				isDroppedDown = false;
				return;
			}

			// The host is as wide as this control unless ItemWidthOverride is set, is
			// DropDownHeight tall, and is placed at the point BitmapUtility.A returns for this
			// control, the host and DropDownAlignment.
			Point pt = Point.Empty;
			if (itemWidthOverride == -1)
				dropDownHost.Width = Width;
			else
				dropDownHost.Width = ItemWidthOverride;

			dropDownHost.Height = DropDownHeight;

			pt = BitmapUtility.A(this, dropDownHost, dropDownAlignment);
			dropDownHost.DesktopBounds = new Rectangle(pt.X, pt.Y, dropDownHost.Width, dropDownHost.Height);

			// The host is shown before its inner control takes focus, because focus cannot go to a
			// control on a hidden form.
			dropDownHost.Show();
			// установить фокус на список раскрытый
			dropDownHost.A().Focus();
		}

		internal bool IsDesignMode {
			get {
				// Makes the protected DesignMode readable by other types in the assembly.
				return DesignMode;
			}
		}

		internal void SetPropertyValue(string propertyName, int newValue) {
			// Goes through TypeDescriptor so the change passes through the property descriptor.
			// The name must match exactly and name an int property; Find returns null for an
			// unknown name, and SetValue then throws.
			PropertyDescriptorCollection newProperties = TypeDescriptor.GetProperties(this);
			PropertyDescriptor newProperty = newProperties.Find(propertyName, false);

			newProperty.SetValue(this, (int)newValue);
		}

		internal void ProcessMessage(ref Message m) {
			// Lets other types route a message through this control's WndProc, including its
			// theme-change handling.
			WndProc(ref m);
		}
	}
}

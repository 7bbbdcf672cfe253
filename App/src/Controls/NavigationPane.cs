/*
 * Implements one pane of a navigation stack. The pane is a panel that docks either a gradient
 * title bar or a thin etched splitter at its top, can paint a vertical gradient background, and
 * lets the user drag that bar to move height between this pane and the page above it. The
 * constructor builds both bars and routes their mouse events to one set of drag handlers.
 * IsTitleShown picks the visible bar, and its setter runs SetPanelVisibility, LayoutPanels and
 * MakeLastVisibleControl in that order before notifying. Setters push values onto the bars and
 * raise PropertyChanged through RaisePropertyChanged, which also repaints. Colors left as
 * Color.Empty are resolved on read from the current visual style scheme, and the owning
 * NavigationStack set through PaneGroup supplies page order, resize permission and relayout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.ComponentModel.Design;
using Imaging;
namespace App.Controls
{
	/// <summary>
	/// Represents a pane of a navigation stack.
	/// </summary>
    [ToolboxItem(false)]
	public class NavigationPane : Panel
	{
		/// <summary>
		/// Starting title bar height in pixels; TitleFont replaces it with the label's preferred
		/// height when a new font needs a different one.
		/// </summary>
		private const int HEADER_HEIGHT = 19;
		/// <summary>
		/// Starting splitter height. IsOnResizeEdge treats rows 0, 1, height-2 and height-1 as the
		/// drag edge, so at 2 pixels every row of the splitter counts.
		/// </summary>
		private const int BOTTOM_PANEL_HEIGHT = 2;
		/// <summary>
		/// Smallest height the shrinking pane may keep during a drag when the stack has a border;
		/// doubled to 80 when the dragged bar is at least 40 pixels tall.
		/// </summary>
		private const int MIN_BOTTOM_PANEL_ALLOWED_SIZE = 40;
		/// <summary>
		/// Win32 message sent when a window is shown or hidden; WndProc reacts only when wParam is
		/// 1, meaning shown.
		/// </summary>
		private const int WM_SHOWWINDOW = 0x0018;

		/// <summary>
		/// Occurs when a property of this navigation pane changes.
		/// </summary>
		public event PropertyChangedHandler4 PropertyChanged;

		#region NavigationPane Constructor

		/// <summary>
		/// Initializes a new instance of the NavigationPane class.
		/// </summary>
		public NavigationPane()
		{

			// Color.Empty in the border and splitter color fields means no override; the property
			// getters then fall back to theme colors.
			this.paneGroup = null;

			this.expandState				= true;
			this.showsShield				= false;

			// -1 means no selection; SelectedIndex rejects anything lower.
			this.selectedIndex				= -1;

			this.TitleBar					= null;
			this.Splitter					= null;
			this.gradientColor				= null;
			this.backGrandPanel				= null;

			this.borderColorL				= Color.Empty;
			this.borderColorR				= Color.Empty;
			this.splitterColor				= Color.Empty;
			this.isPainted					= false;
			this.isMouseDown				= false;
			// -1 marks that no drag is in progress; topPanel_MouseUp puts it back.
			this.mouseDownPosition			= -1;

			// Double buffering with AllPaintingInWmPaint keeps the gradient background from
			// flickering, and ResizeRedraw repaints the whole client area on each resize so the
			// gradient stretches to the new size.
			this.SetStyle(ControlStyles.DoubleBuffer
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.ResizeRedraw
				| ControlStyles.UserPaint,
				true);

			this.gradientColor					= new ColorGradient();
			// The subscription keeps the title bar colors in step when the gradient object is
			// edited in place; the TitleGradient setter moves it to a replacement gradient.
			this.gradientColor.GradientChanged	+= new GradientChangedHandler(this.OnGradientColorL);
			// Starts with empty colors, so OnPaintBackground adds nothing until both colors are
			// set.
			this.backGrandPanel					= new ColorGradient();

			this.TitleBar					= new StyledLabel();
			this.TitleBar.Height			= HEADER_HEIGHT;
			// The bar starts with the same theme colors that the TitleGradient getter later fills
			// into an empty gradient.
			this.TitleBar.GradientStart		= FindBackColorLBottom();
			this.TitleBar.GradientEnd		= FindBackColorRsBottomR();
			this.TitleBar.GradientMode		= LinearGradientMode.Vertical;
			this.TitleBar.Visible			= true;
			this.TitleBar.TextAlign			= ContentAlignment.MiddleLeft;
			this.TitleBar.Dock				= DockStyle.Top;
			this.TitleBar.ForeColor			= SystemColors.ControlText;
			this.TitleBar.Font				= defaultFont;

			this.Splitter					= new Separator();
			this.Splitter.Height			= BOTTOM_PANEL_HEIGHT;
			// Hidden because expandState starts true, which shows the title bar instead.
			this.Splitter.Visible			= false;
			this.Splitter.Mode				= LineMode.Etched;
			this.Splitter.ForeColor			= FindBackColorL();
			this.Splitter.Dock				= DockStyle.Top;


			this.BackColor					= SystemColors.Window;
			// Both bars dock to the top, and MakeLastVisibleControl later moves the visible one to
			// the end of the collection. WinForms docks the last control first, so the visible bar
			// keeps the top edge above other docked children.
			Controls.AddRange(new Control[] { this.TitleBar, this.Splitter } );

			// Only the title bar gets custom painting; both bars share the drag handlers, so
			// either can start a resize.
			this.TitleBar.Paint				+= new PaintEventHandler(topPanel_Paint);
			this.TitleBar.MouseDown			+= new MouseEventHandler(topPanel_MouseDown);
			this.TitleBar.MouseMove			+= new MouseEventHandler(topPanel_MouseMove);
			this.TitleBar.MouseUp			+= new MouseEventHandler(topPanel_MouseUp);
			this.TitleBar.MouseLeave		+= new EventHandler(topPanel_MouseLeave);
				
			this.Splitter.MouseDown			+= new MouseEventHandler(topPanel_MouseDown);
			this.Splitter.MouseMove			+= new MouseEventHandler(topPanel_MouseMove);
			this.Splitter.MouseUp			+= new MouseEventHandler(topPanel_MouseUp);
			this.Splitter.MouseLeave		+= new EventHandler(topPanel_MouseLeave);

		}

		#endregion	//	NavigationPane Constructor

		#region Variables

		/// <summary>
		/// Owning stack; stays null until PaneGroup is assigned, and most layout and resize logic
		/// is skipped while it is null.
		/// </summary>
		private NavigationStack					paneGroup;

		/// <summary>
		/// True while the title bar is the visible bar, false while the splitter is; exposed as
		/// IsTitleShown.
		/// </summary>
		private bool							expandState;
		private bool							showsShield;
		private int								selectedIndex;

		internal StyledLabel					TitleBar;

		internal Separator						Splitter;

		/// <summary>
		/// Title bar gradient; this pane stays subscribed to its GradientChanged event for as long
		/// as it holds it.
		/// </summary>
		private ColorGradient					gradientColor;
		private ColorGradient					backGrandPanel;


		/// <summary>
		/// Overrides for the top and bottom border lines drawn by topPanel_Paint; Empty means use
		/// the theme color.
		/// </summary>
		private Color							borderColorL;
		private Color							borderColorR;
		private Color							splitterColor;


		/// <summary>
		/// Reentrancy guard. It is true only while MakeLastVisibleControl removes and re-adds a
		/// bar, so OnControlAdded does not start another reorder from inside that one.
		/// </summary>
		private bool							isPainted;
		/// <summary>
		/// True from a mouse down on a resizable stack's bar until mouse up; SetBoundsCore skips
		/// the stack relayout while it is set.
		/// </summary>
		private bool							isMouseDown;
		private int								mouseDownPosition;

		/// <summary>
		/// Refers to default font 
		/// </summary>
		private static Font						defaultFont				= new Font("Microsoft Sans Serif", 8.25f);

		#endregion	//	Variables

		#region Events	

		/// <summary>
		/// Detaches the event handlers of the title bar and the splitter.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removing a freshly created delegate works because delegate equality compares
				// target and method, not the instance.
				this.gradientColor.GradientChanged	-= new GradientChangedHandler(this.OnGradientColorL);

				TitleBar.Paint					-= new PaintEventHandler(topPanel_Paint);
				TitleBar.MouseDown				-= new MouseEventHandler(topPanel_MouseDown);
				TitleBar.MouseMove				-= new MouseEventHandler(topPanel_MouseMove);
				TitleBar.MouseUp				-= new MouseEventHandler(topPanel_MouseUp);

				Splitter.MouseDown				-= new MouseEventHandler(topPanel_MouseDown);
				Splitter.MouseMove				-= new MouseEventHandler(topPanel_MouseMove);
				Splitter.MouseUp				-= new MouseEventHandler(topPanel_MouseUp);				
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lets the owning stack recalculate its layout when the bounds change.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// The base call runs first so the new bounds are in place before the stack
			// recalculates. The recalculation is skipped during a drag, since topPanel_MouseMove
			// calls paneGroup.LayoutPanels itself.
			base.SetBoundsCore(x, y, width, height, specified);

			if (this.IsHandleCreated && (paneGroup != null) && 
					(paneGroup.NavigationPane != null) && 
					(!paneGroup.NavigationPane.Expanded) && 
					(!isMouseDown)) 
			{
				paneGroup.RecalculateLayout(false);
			}
		}

		/// <summary>
		/// Keeps added controls below the title bar or the splitter.
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);

			// When the add comes from MakeLastVisibleControl, isPainted is true and no further
			// reorder starts; otherwise each re-add would trigger another.
			if (!isPainted)
				MakeLastVisibleControl();

			// Only ordinary child controls are adjusted, never the bars themselves, and only while
			// the stack's NavigationPane reports ExpandState.
			if ( (paneGroup != null) && 
					(paneGroup.NavigationPane != null) && 
					(paneGroup.NavigationPane.ExpandState) && 
					(e.Control != null) && 
					(!(e.Control is StyledLabel)) && 
					(!(e.Control is Separator)))
			{
				int yPosn = -1;
				Control	control	= e.Control;

				// Pushes controls out from under the visible bar. With a 19 pixel title bar, a
				// control added at Y=5 moves to Y=19, while one at Y=30 keeps its place because
				// yPosn stays -1.
				if (expandState)
				{
					if (control.Location.Y < TitleHeight)
						yPosn = TitleHeight;
				}
				
				if (!expandState)
				{
					if (control.Location.Y < SplitterHeight)
						yPosn = SplitterHeight;
				}

				if (yPosn != -1)
				{
					if (DesignMode)
						PropertyBinder.SetPropertyValue(control, "Location", (object)new Point(control.Location.X, yPosn));
					else
						control.Location = new Point(control.Location.X, yPosn);
				}
			}		
		}

		/// <summary>
		/// Handles OnPaint event .
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			// The selection frame is drawn over the content only in the designer, with
			// DesignFrameVisible set and the pane visible.
			if (DesignMode && showsShield && Visible)
			    PaintControlSheild(pe.Graphics);
		}

		/// <summary>
		/// Paints the gradient background.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);
			
			// Both colors must be set; if either is Empty, only the base background in BackColor
			// is painted.
			if (backGrandPanel.StartColor != Color.Empty && backGrandPanel.EndColor != Color.Empty)
			{
				using (Brush brush = new LinearGradientBrush(ClientRectangle,
					backGrandPanel.StartColor, backGrandPanel.EndColor, 
					LinearGradientMode.Vertical))
				{
					pevent.Graphics.FillRectangle(brush, ClientRectangle);
				}
			}

		}

		/// <summary>
		/// Processes Windows messages.
		/// </summary>
		/// <param name="m">The Windows Message to process.</param>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// The base processes the message first, so layout runs against the updated window
			// state.
			base.WndProc(ref m);

			if (m.Msg != WM_SHOWWINDOW)
				return;
			
			System.IntPtr wParam = m.WParam;
			// On show, the bars are resized to the current width and the title or splitter choice
			// is made again, which includes hiding the splitter on the first page; a hide does
			// nothing here.
			if (wParam.ToInt32() == 1)
			{
				LayoutPanels();
				SetPanelVisibility();
			}
		}

		/// <summary>
		/// Raises a property changed event for this navigation pane
		/// </summary>
		protected virtual void RaisePropertyChanged(NavigationSubPanelProperty property)
		{
			// Invalidate runs whether or not anyone listens, so every property change also
			// repaints the pane.
			if (PropertyChanged != null)
				PropertyChanged(this, property);
			Invalidate();
		}
		#endregion	//	Events

		#region Properties

		/// <summary>
		/// Gets or sets the selected index.
		/// </summary>
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				// Values below -1 are ignored silently, and there is no upper bound. The event is
				// raised even when the value is unchanged.
				if (value >= -1)
				{
					selectedIndex = value;
					RaisePropertyChanged(NavigationSubPanelProperty.SelectedIndex);
				}
			}
		}

		/// <summary>
		/// Gets or sets the gradient used to paint the background.
		/// </summary>
		public ColorGradient BackgroundGradient
		{
			get
			{
				return backGrandPanel;
			}
			set
			{
				// Null is ignored. The instance is replaced only when the start or end color
				// differs, so assigning an equal gradient keeps the old object and raises nothing.
				if (value != null)
				{
					if (this.backGrandPanel.StartColor != value.StartColor || this.backGrandPanel.EndColor != value.EndColor)
					{
						this.backGrandPanel = value;
						RaisePropertyChanged(NavigationSubPanelProperty.BackgroundGradient);
					}
				}
			}
		}

		private bool ShouldSerializeBackgroundGradient()
		{
			// The designer persists the gradient only when at least one color is set.
			return backGrandPanel.StartColor != Color.Empty || backGrandPanel.EndColor != Color.Empty;
		}
		private void ResetBackgroundGradient()
		{
			BackgroundGradient	= new ColorGradient();
		}

		/// <summary>
		/// Text color for the header.
		/// </summary>
		public Color TitleForeColor
		{
			get { return TitleBar.ForeColor; }
			set
			{
				// Color.Empty is rejected, so the color can't be cleared; the reset path assigns
				// SystemColors.ControlText instead.
				if (TitleBar.ForeColor != value && value != Color.Empty)
				{
					TitleBar.ForeColor = value;
					RaisePropertyChanged(NavigationSubPanelProperty.TitleForeColor);

				}
			}
		}

		private bool ShouldSerializeTitleForeColor()
		{
			return TitleBar.ForeColor != SystemColors.ControlText;
		}

		private void ResetTitleForeColor()
		{
			this.TitleForeColor = SystemColors.ControlText;
		}

		/// <summary>
		/// Gets or sets the background color for the control.
		/// </summary>
		public override Color BackColor
		{
			// Overridden so the ShouldSerializeBackColor and ResetBackColor pair below use
			// SystemColors.Window, set in the constructor, as the default.
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
			}
		}

		private bool ShouldSerializeBackColor()
		{
			return base.BackColor != SystemColors.Window;
		}

		/// <summary>
		/// Hides the inherited reset so a reset returns to SystemColors.Window.
		/// </summary>
		private new void ResetBackColor()
		{
			BackColor = SystemColors.Window;
		}
		/// <summary>
		/// Header font.
		/// </summary>
		public Font TitleFont
		{
			get { return TitleBar.Font; }
			set
			{
				// A null or identical font is ignored.
				if (TitleBar.Font != value && value != null)
				{
					TitleBar.Font = value;
					int lastHeight = TitleBar.Height;

					// The bar height follows the font only when PreferredHeight differs from the
					// current height, so a larger font grows the bar. No PropertyChanged is
					// raised; the pane repaints only when the title bar is the visible one.
					if (lastHeight != TitleBar.PreferredHeight)
					{
						TitleBar.Height = TitleBar.PreferredHeight;
						if (expandState)
							Invalidate();
					}
				}
			}
		}

		private bool ShouldSerializeTitleFont()
		{
			// Only the family name and point size are compared with the values of defaultFont.
			return (TitleBar.Font.FontFamily.Name != "Microsoft Sans Serif" || TitleBar.Font.SizeInPoints != 8.25);
		}

		private void ResetTitleFont()
		{
			this.TitleFont = defaultFont;
		}

		
		/// <summary>
		/// The height of the title bar.
		/// </summary>
		public int TitleHeight
		{
			get { return TitleBar.Height; }
			set
			{
				// No range check here. OnControlAdded uses this height as the lowest Y for a child
				// while the title is shown.
				if (TitleBar.Height != value)
				{
					TitleBar.Height = value;
					RaisePropertyChanged(NavigationSubPanelProperty.TitleHeight);
				}
			}
		}

		/// <summary>
		/// The height of the splitter.
		/// </summary>
		public int SplitterHeight
		{
			get { return Splitter.Height; }
			set
			{
				if (Splitter.Height != value)
				{
					Splitter.Height = value;
					RaisePropertyChanged(NavigationSubPanelProperty.SplitterHeight);
				}
			}
		}

		/// <summary>
		/// The color of the splitter.
		/// </summary>
		public Color SplitterColor
		{
			get
			{
				// Empty means no override, so the theme color from FindBackColorL is reported, the
				// same color the constructor gives the splitter.
				if (splitterColor == Color.Empty)
					return FindBackColorL();
				else
					return splitterColor;
			}
			set
			{

				if (splitterColor != value)
				{
					splitterColor = value;
					// Whatever is assigned, Empty included, goes straight to the splitter's
					// ForeColor; ResetSplitterColor both clears the override and restores the
					// theme color.
					Splitter.ForeColor = splitterColor;
					RaisePropertyChanged(NavigationSubPanelProperty.SplitterColor);
				}
			}
		}

		private bool ShouldSerializeSplitterColor()
		{
			return splitterColor != Color.Empty;
		}

		private void ResetSplitterColor()
		{
			splitterColor = Color.Empty;
			Splitter.ForeColor = FindBackColorL();
			RaisePropertyChanged(NavigationSubPanelProperty.SplitterColor);
		}

		protected override Size DefaultSize
		{
			get { return new Size(200, 200); }
		}

		/// <summary>
		/// The text shown in the title bar.
		/// </summary>
		public string TitleText
		{
			get { return TitleBar.Text; }
			set
			{
				if (TitleBar.Text != value)
				{
					if (value == null)
						TitleBar.Text = string.Empty;
					TitleBar.Text = value;
					RaisePropertyChanged(NavigationSubPanelProperty.TitleText);
				}
			}
		}

		private bool ShouldSerializeTitleText()
		{
			return TitleBar.Text != string.Empty;
		}

		private void ResetTitleText()
		{
			this.TitleText = string.Empty;
		}

		/// <summary>
		/// The color of the line at the top of the title bar.
		/// </summary>
		public Color BorderTopColor
		{
			get
			{
				// The top line falls back to FindBackColorR, the bottom line to
				// FindBackColorRBottom.
				if (borderColorL == Color.Empty)
					return FindBackColorR();
				else
					return borderColorL;
			}
			set
			{
				if (borderColorL != value)
				{
					borderColorL = value;
					// topPanel_Paint reads these colors, so the title bar itself must repaint, not
					// only the pane.
					TitleBar.Invalidate();
					RaisePropertyChanged(NavigationSubPanelProperty.BorderTopColor);
				}
			}
		}

		private bool ShouldSerializeBorderTopColor()
		{
			return borderColorL != Color.Empty;
		}

		private void ResetBorderTopColor()
		{
			// Assigning Empty makes the getter return the theme color again.
			this.BorderTopColor = Color.Empty;
		}

		/// <summary>
		/// The color of the line at the bottom of the title bar.
		/// </summary>
		public Color BorderBottomColor
		{
			get
			{
				if (borderColorR == Color.Empty)
					return FindBackColorRBottom();
				else
					return borderColorR;
			}
			set
			{
				if (borderColorR != value)
				{
					borderColorR = value;
					TitleBar.Invalidate();
					RaisePropertyChanged(NavigationSubPanelProperty.BorderBottomColor);
				}
			}
		}

		private bool ShouldSerializeBorderBottomColor()
		{
			return borderColorR != Color.Empty;
		}

		private void ResetBorderBottomColor()
		{
			this.BorderBottomColor = Color.Empty;
		}

		/// <summary>
		/// The gradient used to paint the title bar.
		/// </summary>
		public ColorGradient TitleGradient
		{
			get
			{
				// We need to check if we have the colors assigned here, if not 
				// we assign the default colors according to the theme.
				if (this.gradientColor.StartColor == Color.Empty)
					this.gradientColor.StartColor = FindBackColorLBottom();
				// Reading this property writes theme colors into any empty slot, so after the
				// first read the gradient no longer holds Empty.
				if (gradientColor.EndColor == Color.Empty)
					gradientColor.EndColor = FindBackColorRsBottomR();
				return this.gradientColor;
			}
			set
			{
				if (value != null)
				{
					if (this.gradientColor.StartColor != value.StartColor || this.gradientColor.EndColor != value.EndColor)
					{

						// The subscription moves from the old gradient to the new one, so later
						// edits to the old instance no longer reach the title bar.
						this.gradientColor.GradientChanged -= new GradientChangedHandler(this.OnGradientColorL);
						value.GradientChanged += new GradientChangedHandler(this.OnGradientColorL);
						this.gradientColor = value;

						// Copied directly because the handler only runs on later changes to the
						// gradient.
						this.TitleBar.GradientStart = value.StartColor;
						this.TitleBar.GradientEnd = value.EndColor;
						RaisePropertyChanged(NavigationSubPanelProperty.TitleGradient);
					}
				}
			}
		}

		private bool ShouldSerializeTitleGradient()
		{
			// True only for a color that is set and differs from the theme default, so the colors
			// the getter fills in are not persisted.
			return (gradientColor.StartColor != Color.Empty && gradientColor.StartColor != FindBackColorLBottom())
				|| (gradientColor.EndColor != Color.Empty && gradientColor.EndColor != FindBackColorRsBottomR());
		}
		private void ResetTitleGradient()
		{
			// The setter swaps in an empty gradient and pushes its Empty colors onto the bar
			// whenever the current colors are non-empty, so the theme colors are written back to
			// the bar afterwards. The next TitleGradient read fills them into the new gradient.
			this.TitleGradient = new ColorGradient();
			this.TitleBar.GradientStart = FindBackColorLBottom();
			this.TitleBar.GradientEnd = (FindBackColorRsBottomR());
		}

		/// <summary>
		/// Gets or sets whether the title bar is shown instead of the splitter.
		/// </summary>
		public bool IsTitleShown
		{
			get { return expandState; }
			set
			{
				// The order matters: visibility first, then bounds, then the reorder so the newly
				// visible bar docks at the top, and only then the notification.
				if (expandState != value)
				{
					expandState = value;
                    SetPanelVisibility();
                    LayoutPanels();
                    MakeLastVisibleControl();
					RaisePropertyChanged(NavigationSubPanelProperty.IsTitleShown);

				}
			}
		}
		#endregion	//	Properties

        
		internal NavigationStack PaneGroup
		{
			get { return paneGroup; }
			// Assigning the stack here does not trigger any layout.
			set { paneGroup = value; }
		}

		/// <summary>
		/// Gets or sets the flag whether to show shield or not.
		/// </summary>
		internal bool DesignFrameVisible
		{
			get { return showsShield; }
			set { showsShield = value; }
		}

		#region Methods
		/// <summary>
		/// Draws a shield if the DesignFrameVisible flag is set.
		/// This makes the navigation pane distinctive in the designer.
		/// </summary>
		private void PaintControlSheild(Graphics g)
		{
			Rectangle bound = ClientRectangle;
			int barHeight = 0;
			if (expandState)
			{
				barHeight = TitleBar.Height;
			}
			else
			{
				barHeight = Splitter.Height;
				if (IsFirst())
					barHeight = 0;
			}
			// The frame starts below the visible bar, or at the top for the first page, whose
			// splitter is hidden. For a 200 by 200 pane with the title shown, bound is (0, 19,
			// 200, 181) and innerBound is (7, 26, 186, 167).
			bound = new Rectangle(bound.Left, bound.Top + barHeight, bound.Width, bound.Height - barHeight);
			Rectangle innerBound = bound;
			innerBound.Inflate(-7, -7);
			ControlPaint.DrawSelectionFrame(g, false, bound, innerBound, BackColor);
		}

		private void SetPanelVisibility()
		{
			if (expandState)
			{
				TitleBar.Visible = true;
				Splitter.Visible = false;
			}
			else
			{
				TitleBar.Visible = false;
				Splitter.Visible = true;
				// The first page of the first group never shows a splitter, because there is no
				// page above it to resize against.
				if (IsFirst())
				{
					Splitter.Visible = false;
				}
			}
		}

		internal void LayoutPanels()
		{
			SetPanelVisibility();
			// Bounds are assigned only when the position or width is off, so a bar already in
			// place is left alone; the height is kept as is.
			if (TitleBar.Left != 0 || TitleBar.Top != 0 || TitleBar.Width != Width)
				TitleBar.Bounds = new Rectangle(0, 0, Width, TitleBar.Height);

			if (Splitter.Left != 0 || Splitter.Top != 0 || Splitter.Width != Width)
				Splitter.Bounds = new Rectangle(0, 0, Width, Splitter.Height);
		}

		private void topPanel_Paint(object sender, PaintEventArgs e)
		{
			Color borderColorTop	= this.BorderTopColor;
			Color borderColorBottom	= this.BorderBottomColor;
			Graphics	g			= e.Graphics;
			StyledLabel	panel		= (StyledLabel)sender;

			// Draw the top and bottom lines of the header panel
			using (Pen topLinePen = new Pen(borderColorTop))
				g.DrawLine(topLinePen, new Point(0, 0), new Point(panel.Width, 0));

			using (Pen bottomLinePen = new Pen(borderColorBottom))
				g.DrawLine(bottomLinePen, new Point(0, panel.Height - 1), new Point(panel.Width, panel.Height - 1));
		}

		/// <summary>
		/// Each FindBackColor helper returns a fixed color per scheme name when a visual style is
		/// reported and in use, otherwise a system color. A scheme name other than the three tested
		/// yields Color.Empty. This one supplies the splitter's default color.
		/// </summary>
		private Color FindBackColorL()
		{
			Color color				= Color.Empty;
			string themeName, s, colorScheme;
			bool db					= SettingsHelper.GetCurrentVisualStyle(out themeName, out colorScheme, out s);
			bool checkRenderer		= SettingsHelper.UseVisualStyle;
			if (db == true && checkRenderer != false)
			{
				if (colorScheme == "NormalColor")
					color = Color.FromArgb(123, 166, 224);
				else if (colorScheme == "HomeStead")
					color = Color.FromArgb(181, 196, 143);
				else if (colorScheme == "Metallic")
					color = Color.FromArgb(147, 145, 176);
			}
			else
			{
				color = SystemColors.Control;
			}
			return color;
		}

		/// <summary>
		/// Default for BorderTopColor.
		/// </summary>
		private Color FindBackColorR()
		{
			Color color				= Color.Empty;
			string themeName, s, colorScheme;
			bool db					= SettingsHelper.GetCurrentVisualStyle(out themeName, out colorScheme, out s);
			bool checkRenderer		= SettingsHelper.UseVisualStyle;
			if (db == true && checkRenderer != false)
			{

				if (colorScheme == "NormalColor")
					color = Color.FromArgb(158, 190, 245);
				else if (colorScheme == "HomeStead")
					color = Color.FromArgb(217, 217, 167);
				else if (colorScheme == "Metallic")
					color = Color.FromArgb(215, 215, 229);
			}
			else
			{
				color = SystemColors.Control;
			}
			return color;
		}
		/// <summary>
		/// Default for BorderBottomColor.
		/// </summary>
		private Color FindBackColorRBottom()
		{
			Color color = Color.Empty;
			string themeName, s, colorScheme;
			bool db = SettingsHelper.GetCurrentVisualStyle(out themeName, out colorScheme, out s);
			bool checkRenderer = SettingsHelper.UseVisualStyle;
			if (db == true && checkRenderer != false)
			{
				if (colorScheme == "NormalColor")
					color = Color.FromArgb(0, 45, 150);
				else if (colorScheme == "HomeStead")
					color = Color.FromArgb(96, 128, 88);
				else if (colorScheme == "Metallic")
					color = Color.FromArgb(124, 124, 148);
			}
			else
			{
				color = SystemColors.ControlDark;
			}
			return color;
		}
		/// <summary>
		/// Default start color of the title gradient.
		/// </summary>
		private Color FindBackColorLBottom()
		{
			Color color				= Color.Empty;
			string themeName, s, colorScheme;
			bool db					= SettingsHelper.GetCurrentVisualStyle(out themeName, out colorScheme, out s);
			bool checkRenderer		= SettingsHelper.UseVisualStyle;
			if (db == true && checkRenderer != false)
			{
				if (colorScheme == "NormalColor")
					color = Color.FromArgb(196, 218, 250);
				else if (colorScheme == "HomeStead")
					color = Color.FromArgb(242, 241, 228);
				else if (colorScheme == "Metallic")
					color = Color.FromArgb(243, 243, 247);
			}
			else
			{
				color = SystemColors.ControlLightLight;
			}
			return color;
		}
		/// <summary>
		/// Default end color of the title gradient.
		/// </summary>
		private Color FindBackColorRsBottomR()
		{
			Color color				= Color.Empty;
			string themeName, s, colorScheme;
			bool db					= SettingsHelper.GetCurrentVisualStyle(out themeName, out colorScheme, out s);
			bool checkRenderer		= SettingsHelper.UseVisualStyle;
			if (db == true && checkRenderer != false)
			{
				if (colorScheme == "NormalColor")
					color = Color.FromArgb(160, 191, 245);
				else if (colorScheme == "HomeStead")
					color = Color.FromArgb(218, 218, 170);
				else if (colorScheme == "Metallic")
					color = Color.FromArgb(216, 216, 230);
			}
			else
			{
				color = SystemColors.Control;
			}
			return color;
		}

		private void MakeLastVisibleControl()
		{
			// Sets the guard so the re-add below does not start another reorder through
			// OnControlAdded.
			isPainted = true;
			Control controlInParty = null;
			
			if (expandState)
				controlInParty = TitleBar;
			else
				controlInParty = Splitter;

			// Removing and re-adding moves the visible bar to the end of the collection so it
			// docks first.
			Controls.Remove(controlInParty);
			Controls.Add(controlInParty);

			isPainted = false;
		}

		private bool IsFirst()
		{
			if (paneGroup != null && paneGroup.NavigationPane != null)
			{
				// True only when the stack is the first group and this pane is its page 0; without
				// a stack the result is false.
				int groupIndex = paneGroup.NavigationPane.Groups.IndexOf(paneGroup);
				int paneIndex = paneGroup.NavigationPane.PageIndex(this);
				if (groupIndex == 0 && paneIndex == 0)
					return true;
			}
			return false;
		}

		// Mouse down starts resizing
		private void topPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if ((paneGroup != null) && 
				(paneGroup.NavigationPane != null) && 
					paneGroup.NavigationPane.Resizeable)
			{
				// A drag starts only when the stack is resizable. Both bars sit at (0, 0) in the
				// pane, so e.Y matches the pane's own coordinates.
				isMouseDown = true;
				mouseDownPosition = e.Y;
				Cursor = Cursors.HSplit;
			}
		}

		private void topPanel_MouseMove(object sender, MouseEventArgs e)
		{
			// While no drag is running, moving over the bar only updates the cursor.
			if (!isMouseDown)
				TryChangeCursor(new Point(e.X, e.Y));

			if (!isMouseDown)
				return;

			// Page 0 never resizes, since there is no page above it to trade height with.
			if (paneGroup != null && paneGroup.NavigationPane.PageIndex(this) == 0)
				return;

			int displacement = 0;
			// The displacement is kept as a magnitude, and mouseMoveUp holds the direction.
			// Pressed at Y=5 and now at Y=2, the bar moves up 3, so the page above shrinks by 3
			// and this one grows by 3.
			bool mouseMoveUp = (mouseDownPosition > e.Y);
			if (mouseMoveUp)
			{
				displacement = mouseDownPosition - e.Y;
			}
			else
			{
				displacement = e.Y - mouseDownPosition;
			}

			int navPaneIndex = paneGroup.NavigationPane.PageIndex(this);
			NavigationPane upperNavPane = paneGroup.NavigationPane.PageGet(navPaneIndex - 1);

			NavigationPane lowerNavPane = this;
			int thisHeight = GetBarHeight();

			int minimumHeight = MIN_BOTTOM_PANEL_ALLOWED_SIZE;
			
			// A 19 pixel title bar keeps the minimum at 40; a bar 40 pixels or taller raises it to
			// 80.
			if (thisHeight >= minimumHeight) // A bar at least this tall needs twice the room
				minimumHeight = MIN_BOTTOM_PANEL_ALLOWED_SIZE * 2;

			bool IsNavigationPaneOptions = false;

			// With no border on the stack, only the page above changes height and no minimum is
			// checked.
			if(paneGroup.BorderStyle == BorderStyle2.None)
				IsNavigationPaneOptions = true;


			if (mouseMoveUp && displacement > 0)
			{
				if (!IsNavigationPaneOptions)
				{
					// The test is strict and the move is refused whole, never clamped. With the
					// upper page at 100, a move of 61 and a minimum of 40, 39 is not above 40, so
					// nothing changes.
					if ((upperNavPane.Height - displacement) > minimumHeight)
					{
						lowerNavPane.Height += displacement;
						upperNavPane.Height -= displacement;
					}
				}
				else
				{
					upperNavPane.Height -= displacement;
				}
			}
			else if (displacement > 0)
			{
				if (!IsNavigationPaneOptions)
				{
					if ((lowerNavPane.Height - displacement) > minimumHeight)
					{
						lowerNavPane.Height -= displacement;
						upperNavPane.Height += displacement;
					}
				}
				else
				{
					upperNavPane.Height += displacement;		
				}
			}

			// The stack lays out after any movement, even one the minimum check refused; the out
			// value is not used.
			if (displacement != 0)
			{
                int x;
				paneGroup.LayoutPanels(out x);
			}
		}

		private void topPanel_MouseUp(object sender, MouseEventArgs e)
		{
			// Ends any drag and restores the cursor, whether or not a drag had started.
			isMouseDown = false;
			mouseDownPosition = -1;
			Cursor = Cursors.Default;
		}

		private void topPanel_MouseLeave(object sender, EventArgs e)
		{
			// During a drag the resize cursor stays even after the pointer leaves the bar.
			if (!isMouseDown)
				Cursor = Cursors.Default;
		}

		private void TryChangeCursor(Point pt)
		{
			if ((paneGroup != null) && 
				(paneGroup.NavigationPane != null) && 
				(paneGroup.NavigationPane.Resizeable))
			{
				if (IsOnResizeEdge(pt))
					Cursor = Cursors.SizeNS;
				else
					Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Reports whether pt is within two rows of the top or bottom of the visible bar. With a 19
		/// pixel title bar these are rows 0, 1, 17 and 18. Page 0 never reports an edge.
		/// </summary>
		internal bool IsOnResizeEdge(Point pt)
		{
			if ((paneGroup != null) && 
					(paneGroup.NavigationPane.PageIndex(this) == 0))
				return false;

			if (expandState)
			{
				if (pt.Y == 0 || pt.Y == 1 || pt.Y == TitleBar.Height - 1 || pt.Y == TitleBar.Height - 2)
					return true;
			}
			else
			{
				if (pt.Y == 0 || pt.Y == 1 || pt.Y == Splitter.Height - 1 || pt.Y == Splitter.Height - 2)
					return true;
			}
			return false;
		}

		private int GetBarHeight()
		{
			if (expandState)
				return TitleBar.Height;
			else
				return Splitter.Height;
		}
		
		/// <summary>
		/// Applies a changed title gradient to the title bar.
		/// </summary>
		private void OnGradientColorL(object sender, GradientColorProperty property)
		{
			// The local shadows the field and reads the gradient that raised the event.
			ColorGradient gradientColor = (ColorGradient)sender;
			TitleBar.GradientStart		= gradientColor.StartColor;
			TitleBar.GradientEnd		= gradientColor.EndColor;
		}

		internal void ProcessWindowMessage(ref System.Windows.Forms.Message m)
		{
			// Calls Panel's WndProc directly, so the WM_SHOWWINDOW handling in this class's
			// override does not run for messages passed in here.
			base.WndProc(ref m);
		}
		#endregion	//	Methods
    }
}

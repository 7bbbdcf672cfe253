/*
 * Draws and manages a vertical stack of collapsible panels. The bar paints each clickable title
 * strip itself, while the panel bodies are child controls. Panels live in a PanelCollection whose
 * insert and remove events add each panel to Controls and set its Bar. Any change to panels, size,
 * margins or scrolling runs RefreshLayout, which first sizes the skinned scroll bar from the total
 * stack height and then places every visible panel from listTop downwards. Mouse handling
 * hit-tests title rectangles and the two-pixel splitter rows under expanded panels to hot-track
 * titles, toggle DockState on click and drag-resize panels. Drawing picks one of four looks: a
 * loaded Theme (nskin), a themed look used when no Theme is available, classic arrows, or the
 * bar's own gradient and image settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using I;
using Imaging;
using j;

namespace App.Controls
{
    /// <summary>
    /// Represents the collapsible bar.
    /// </summary>
    [ToolboxItem(true)]
    [DefaultEvent("CollapsibleBarPropertyChange")]
    public class CollapsibleBar : BorderedControl
    {
        #region Constants
        //height of the collapsible bar header
        internal const int DefaultHeaderHeight = 24;

        /// <summary>
        /// Height of the gap under each panel when ShowBorder is on. Layout adds it between panels,
        /// and HitTest treats exactly the two pixel rows at and below a panel's Bottom as the
        /// splitter.
        /// </summary>
        internal const int separatorHeight = 2;
        internal const int BorderWidth = 2;

        private const int BarHeightInExpandMode = 14;
        private const int BarHeightInCollapsedMode = 7;
        private const int LineHeight = 2;
        private const int ScrollBarWidth = 10;
        private const int BarLeftMargin = 12;
        private const int BarRightMargin = 23;
        private const int SpaceBetweenBar = 2;

        /// <summary>
        /// Windows messages that WndProc handles after base processing: a system theme change and a
        /// mouse wheel turn.
        /// </summary>
        private const int WM_THEMECHANGED = 0x031A;
        private const int WM_MOUSEWHEEL = 0x020A;
        #endregion

        #region Member Variables
        /// <summary>
        /// Ordered list of the bar's panels. Its order is the top-to-bottom layout order, and its
        /// events keep Controls and each panel's Bar in step.
        /// </summary>
        private PanelCollection panels;
        private BackgroundStyle style;
        private bool allowDrag;
        private int animationSpeed;
        private bool designTime;
        private bool showBorder;
        private BarMode barMode;
        /// <summary>
        /// Gap above the first visible panel's title when no Theme supplies FirstPanelOffset.
        /// </summary>
        private int panelHeight;
        /// <summary>
        /// Gap above each later panel's title, added after the previous visible panel's bottom and
        /// the separator.
        /// </summary>
        private int panelSpacing;
        private int leftMargin;
        private int rightMargin;
        private SkinnedScrollBar scrollBar;
        /// <summary>
        /// Despite its name, this is the scroll bar's small change in pixels; SetScrollPosition and
        /// RepositionScrollBar both push it there.
        /// </summary>
        private int scrollPosition;
        private ImageStrip titleIconList;
        private ImageStrip titleIconListAlt;
        private ImageStrip iconListSmall;
        /// <summary>
        /// Fallback arrow strips shared by every bar and loaded once in the static constructor.
        /// </summary>
        private static ImageStrip defaultUpArrows;
        private ImageStrip iconListAlt;
        private static ImageStrip defaultDownArrows;
        private Color borderColor;
        private Color gradientColor;
        private Font titleFont;
        /// <summary>
        /// Only decides whether systemDarkColor follows system color changes in
        /// OnSystemColorsChanged.
        /// </summary>
        private bool useSystemColors;
        private Color titleTextColor;
        private Color titleGradientColor;
        private Color textColor;
        /// <summary>
        /// Fill for titles that are neither classic nor gradient, used when a panel has no
        /// ButtonForeColor.
        /// </summary>
        private Color selectedColor;
        /// <summary>
        /// Second choice for hot title text, after the panel's BorderColor.
        /// </summary>
        private Color titleFallbackColor;
        /// <summary>
        /// Caption shadow color for HoverEffect panels that set no HighlightColor.
        /// </summary>
        private Color systemDarkColor;
        /// <summary>
        /// Title strip height used by layout, hit testing and drawing. It is 23 in Themed display
        /// mode and 24 otherwise, and only SetDisplayMode changes it.
        /// </summary>
        private int headerHeight;
        private Bitmap backImage;
        private Color backImageTransparentColor;
        private int imageOffsetX;
        private int imageOffsetY;
        /// <summary>
        /// When on, indentWidth is used both as border lines drawn around panel bodies and as extra
        /// space between panels.
        /// </summary>
        private bool showIndent;
        private int indentWidth;
        private Color indentColor;
        /// <summary>
        /// Extra vertical shift of the expand/collapse button, applied only in the plain drawing
        /// path.
        /// </summary>
        private int panelOffset;
        /// <summary>
        /// Vertical scroll offset, zero or negative. OnBarScroll sets it to minus the scroll bar
        /// value, and the first visible panel is placed relative to it.
        /// </summary>
        private int listTop;
        /// <summary>
        /// Index in panels of the title now drawn Hot, or -1. hotTrackingPanel keeps the panel
        /// object so it can still be reset after indexes shift.
        /// </summary>
        private int hotTrackingPanelIndex;
        private CollapsiblePanel hotTrackingPanel;
        /// <summary>
        /// Mouse state: None, OverPanel on a title, OverSplitter on a splitter row, and Dragging
        /// while the mouse is captured for a resize.
        /// </summary>
        private DragState dragState;
        /// <summary>
        /// Mouse Y where a splitter drag began; ResizeBar compares the current Y with it only to
        /// pick a sign.
        /// </summary>
        private int barUpDownYPos;
        /// <summary>
        /// Set by HitTest when it reports a splitter. It holds the index of the panel below the
        /// splitter, or panels.Count for the splitter under the last panel; ResizeBar resizes the
        /// panel at this index minus one.
        /// </summary>
        private int splitPanelIndex;
        private bool resizing;
        /// <summary>
        /// Mouse Y at the previous drag step, so each ResizeBar call applies only the movement
        /// since then.
        /// </summary>
        private int lastMouseY;
        /// <summary>
        /// True only while OnMouseUp expands a panel; other code can read it through
        /// ApplyingThemeValue.
        /// </summary>
        private bool applyingTheme;
        private static ImageStrip classicUpArrows;
        private static ImageStrip classicDownArrows;
        private ArrowStyle displayMode;
        /// <summary>
        /// The scroll bar's render mode from before Themed mode forced RenderStyle.Themed.
        /// renderStyleSaved is true while this holds a value still to be restored.
        /// </summary>
        private RenderStyle savedRenderStyle;
        private bool renderStyleSaved;
        /// <summary>
        /// True once LoadTheme has succeeded, so UpdateBackground does not replace the user's theme
        /// with the one from the system theme path.
        /// </summary>
        private bool userBackgroundLoad;
        /// <summary>
        /// Current Theme, or null. Every skin-dependent branch tests it, and outside the
        /// constructor only SetSkin changes it.
        /// </summary>
        private Theme nskin;
        #endregion

        #region Events
        /// <summary>
        /// Raised by RaisePropertyChanged with the BarEvent that names the changed setting.
        /// </summary>
        public event BarHandler CollapsibleBarPropertyChange;
        /// <summary>
        /// Raised for presses and releases on a panel title; the sender is the panel, not the bar.
        /// </summary>
        public event PanelMouseEventHandler PanelMouseDown;
        public event PanelMouseEventHandler PanelMouseUp;
        /// <summary>
        /// Raised from GetBorderInset, which SetSkin calls whenever the Theme instance changes.
        /// </summary>
        public event EventHandler ContentsChanged;
        #endregion

        #region Constructors
        /// <summary>
        /// Loads four 19-by-19 arrow strips from embedded resources, shared by all instances. The
        /// default up and down strips are the last fallback for the title button. The classic
        /// strips are used in Classic mode and in the themed look when no Theme is available.
        /// </summary>
        static CollapsibleBar()
        {
            classicUpArrows = null;
            classicDownArrows = null;
            Bitmap image = ResourceLoader.LoadBitmap(typeof(CollapsibleBar), "SharpLibrary.Resources.CollapsibleBar", "UpArrowImageList");
            defaultUpArrows = new ImageStrip(image, new Size(19, 19));
            image = ResourceLoader.LoadBitmap(typeof(CollapsibleBar), "SharpLibrary.Resources.CollapsibleBar", "DownArrowImageList");
            defaultDownArrows = new ImageStrip(image, new Size(19, 19));
            image = ResourceLoader.LoadBitmap(typeof(CollapsibleBar), "SharpLibrary.Resources.Controls", "ClassicUpArrows");
            classicUpArrows = new ImageStrip(image, new Size(19, 19));
            image = ResourceLoader.LoadBitmap(typeof(CollapsibleBar), "SharpLibrary.Resources.Controls", "ClassicDownArrows");
            classicDownArrows = new ImageStrip(image, new Size(19, 19));
        }

        /// <summary>
        /// Creates a new Collapsible Bar (Outlook style bar)
        /// </summary>
        public CollapsibleBar()
        {
            // Defaults: gradient background, dragging allowed, animation speed 10 (so AnimateValue
            // is true), ResizeNeighbor splitter mode, and no hot panel or splitter (both -1).
            this.style = BackgroundStyle.Gradient;
            this.allowDrag = true;
            this.animationSpeed = 10;
            this.designTime = false;
            this.showBorder = true;
            this.barMode = BarMode.ResizeNeighbor;
            this.panelHeight = 15;
            this.panelSpacing = 15;
            this.leftMargin = 12;
            this.rightMargin = 12;
            this.scrollPosition = 16;
            this.borderColor = Color.FromArgb(119, 142, 206);
            this.gradientColor = Color.FromArgb(244, 247, 251);
            this.useSystemColors = true;
            this.titleTextColor = Color.White;
            this.titleGradientColor = Color.FromArgb(199, 212, 247);
            this.textColor = Color.Navy;
            this.selectedColor = Color.RoyalBlue;
            this.titleFallbackColor = Color.Empty;
            this.systemDarkColor = SystemColors.ControlDarkDark;
            this.headerHeight = 24;
            this.backImageTransparentColor = Color.Empty;
            this.imageOffsetX = 12;
            this.imageOffsetY = 12;
            this.showIndent = false;
            this.indentWidth = 3;
            this.indentColor = Color.Empty;
            this.panelOffset = 0;
            this.listTop = 0;
            this.hotTrackingPanelIndex = -1;
            this.dragState = DragState.None;
            this.barUpDownYPos = -1;
            this.splitPanelIndex = -1;
            this.resizing = false;
            this.lastMouseY = 0;
            this.applyingTheme = false;
            this.displayMode = ArrowStyle.Standard;
            this.renderStyleSaved = false;
            this.userBackgroundLoad = false;
            this.nskin = null;

            // The bar paints itself completely: AllPaintingInWmPaint with UserPaint routes all
            // drawing through OnPaint, and DoubleBuffer with ResizeRedraw keeps resizes repainting
            // through one buffer.
            base.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);

            //create collections
            panels = new PanelCollection();
            // These handlers are hooked before any panel is added, so every insert goes through
            // panels_Insert and every removal through panels_Remove. SetPanels repeats the same
            // wiring for a replacement collection.
            panels.BeforeInsert += new EventHandler(panels_Changed);
            panels.Insert += new ButtonEventHandler(panels_Insert);
            panels.RemoveComplete += new ButtonEventHandler(panels_Remove);

            //scroll bar
            this.scrollBar = new SkinnedScrollBar(this);
            this.scrollBar.AddUpButtonClicked(new EventHandler(scrollBar_UpButtonClicked));
            this.scrollBar.AddDownButtonClicked(new EventHandler(scrollBar_DownButtonClicked));
            this.scrollBar.AddScrolled(new MouseWheelHandler(scrollBar_Scrolled));
            this.scrollBar.AddThumbDragged(new MouseWheelHandler(scrollBar_ThumbDragged));
            this.scrollBar.AddDragStarted(new EventHandler(scrollBar_DragStarted));
            this.scrollBar.AddDragEnded(new EventHandler(scrollBar_DragEnded));
            this.scrollBar.VisibleChanged += new EventHandler(scrollBar_VisibleChanged);

            this.ControlsValue().Add(scrollBar);

            // The same color that ShouldSerializeBackColor and ResetBackColor treat as the
            // default.
            this.BackColor = Color.FromArgb(117, 151, 227);
            // Left docking passes the Dock override, which accepts only Left, Right, Fill and
            // None.
            this.Dock = DockStyle.Left;
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);

            // While UseSystemColors is on, a color set through SetSystemDarkColor is replaced on
            // the next system color change.
            if (useSystemColors)
            {
                systemDarkColor = SystemColors.ControlDarkDark;
            }
        }
        #endregion

        #region Overriden Methods

        /// <summary>
        /// Paints the background and the panel title bars.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // The background is drawn first and the titles on top of it; panel bodies are child
            // controls and paint themselves.
            base.OnPaint(pe); 
            PaintBackground(pe.Graphics);

            if (panels.Count > 0)
            {
                DrawPanels(pe.Graphics);
            }
        }

        /// <summary>
        /// Called when the size of the object changes.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // A size change can show or hide the scroll bar and changes every panel width, so the
            // full layout runs, including rereading the scroll value.
            base.OnSizeChanged(e);

            RefreshFullLayout();
        }

        /// <summary>
        /// Called when the collapsible bar is visible.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            //we have to do this because panels visible value might have changed when the control was not visibile.
            if (this.Visible)
            {
                RefreshLayout();
            }
        }

        /// <summary>
        /// Called when a control is removed from the collapisble bar.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            //when panel gets removed we need to remove it from our panels collection
            if (e.Control is CollapsiblePanel)
            {
                // The IndexOf check limits the collection removal to panels the collection still
                // holds.
                CollapsiblePanel panel = (CollapsiblePanel)e.Control;
                int indexOfPanel = this.panels.IndexOf(panel);
                if (indexOfPanel != -1)
                {
                    this.panels.Remove(panel);
                    Invalidate();
                }
            }            
        }

        /// <summary>
        /// Called when the mouse moves.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            CollapsiblePanel panel;
            // When it returns Splitter, HitTest also stores splitPanelIndex.
            HitArea3 hitTest = HitTest(e.X, e.Y, out panel);

            // When the mouse leaves a title, the previous hot panel is reset to Normal, but only
            // if it is still in the collection.
            if (this.hotTrackingPanel != null && this.hotTrackingPanel != panel && this.panels.IndexOf(hotTrackingPanel) != -1)
            {
                hotTrackingPanel.LayoutMode = ArrowState.Normal;
                if (hotTrackingPanelIndex != -1)
                {
                    InvalidatePanel(panels.GetByIndex(hotTrackingPanelIndex));
                }
            }

            // Titles hot-track only without mouse capture, so a splitter drag that passes over a
            // title keeps resizing.
            if (!Capture && hitTest == HitArea3.Title)
            {
                this.Cursor = Cursors.Hand;
                dragState = DragState.OverPanel;
                int indexOfPanel = panels.IndexOf(panel);
                // Repainting happens only when the hot title changes, so repeated moves over one
                // title draw nothing.
                if (this.hotTrackingPanelIndex != indexOfPanel)
                {
                    if (this.hotTrackingPanelIndex != -1)
                    {
                        panel.LayoutMode = ArrowState.Normal;
                        InvalidatePanel(panel);
                    }
                    // InvalidatePanel repaints the title at once from an off-screen buffer rather
                    // than waiting for a full paint.
                    panel.LayoutMode = ArrowState.Hot;
                    InvalidatePanel(panel);
                    this.hotTrackingPanelIndex = indexOfPanel;
                    this.hotTrackingPanel = panel;
                }
            }
            else
            {
                // During a drag, each move only resizes and nothing else is updated.
                if (Capture && dragState == DragState.Dragging)
                {
                    ResizeBar(e);
                    return;
                }

                //do we need to clear the hot tracking panel
                if (this.hotTrackingPanelIndex != -1)
                {
                    if (hitTest != HitArea3.Title || panels.IndexOf(panel) != this.hotTrackingPanelIndex)
                    {
                        // The stored index is checked against Count because panels may have been
                        // removed since it was stored.
                        if (this.hotTrackingPanelIndex < this.panels.Count)
                        {
                            this.panels.GetByIndex(this.hotTrackingPanelIndex).LayoutMode = ArrowState.Normal;
                            InvalidatePanel(this.panels.GetByIndex(this.hotTrackingPanelIndex));
                        }
                        this.hotTrackingPanelIndex = -1;
                    }
                }

                // Over a splitter the cursor becomes SizeNS and the state becomes OverSplitter,
                // which OnMouseDown requires before it starts a drag.
                if (hitTest == HitArea3.Splitter)
                {
                    if ((dragState != DragState.OverSplitter && dragState != DragState.Dragging) || (dragState == DragState.OverPanel || dragState == DragState.None))
                    {
                        this.Cursor = Cursors.SizeNS;
                        dragState = DragState.OverSplitter;
                    }
                }
                else if (this.dragState == DragState.OverSplitter && dragState != DragState.Dragging)
                {
                    this.Cursor = Cursors.Default;
                    dragState = DragState.None;
                }
            }
        }

        /// <summary>
        /// Called when the mouse is down button is pressed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            
            // A drag can start only if dragging is allowed, a mouse move already put the bar in the
            // OverSplitter state, and only with the left button.
            if (allowDrag && e.Button == MouseButtons.Left && dragState == DragState.OverSplitter && dragState != DragState.Dragging)
            {
                // Capture keeps mouse moves arriving here during the drag, even outside the bar;
                // barUpDownYPos and lastMouseY both start at the press point.
                this.Cursor = Cursors.HSplit;
                dragState = DragState.Dragging;
                this.barUpDownYPos = e.Y;
                this.Capture = true;
                this.lastMouseY = e.Y;
            }

            CollapsiblePanel panel;
            HitArea3 hitTest = HitTest(e.X, e.Y, out panel);

            // A title press is only reported; the expand or collapse toggle happens on release.
            if (hitTest == HitArea3.Title)
            {
                RaisePanelMouseDown(panel, e);
            }

            // Pressing empty bar area gives the bar keyboard focus.
            if (hitTest == HitArea3.None)
            {
                this.Focus();
            }
        }

        /// <summary>
        /// Called when the mouse button is let up.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            //let the resizing finish
            if (dragState == DragState.Dragging && this.Capture)
            {
                this.Capture = false;
                this.Cursor = Cursors.Default;
                dragState = DragState.None;
                // Returning here means releasing a drag never toggles a panel, even when the
                // release happens over a title.
                return;
            }

            //get the clicked panel
            CollapsiblePanel panel;
            HitArea3 hitTest = HitTest(e.X, e.Y, out panel);

            // A left release on a title toggles the panel between Expanded and Collapsed, except
            // at design time. ApplyDockState then applies the new state to the panel.
            if (e.Button == MouseButtons.Left && hitTest == HitArea3.Title && !this.designTime)
            {
                // AutoHide panels ignore title clicks entirely, and this return also skips
                // PanelMouseUp for them.
                if (panel.AutoHide)
                {
                    return;
                }

                if (panel.DockState == DockState.Collapsed)
                {
                    // applyingTheme is true only around the Expanded assignment, so code that
                    // reads ApplyingThemeValue while that setter runs sees it set.
                    applyingTheme = true;
                    panel.DockState = DockState.Expanded;
                    applyingTheme = false;
                }
                else
                {
                    panel.DockState = DockState.Collapsed;
                }
                panel.ApplyDockState();
            }

            //raise the event and let user handle is manually
            if (hitTest == HitArea3.Title)
            {
                RaisePanelMouseUp(panel, e);
            }
        }

        /// <summary>
        /// Called when the pointer has entered the control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // The enter event carries no position, so the current cursor position is read and
            // converted to client coordinates.
            Point p = Control.MousePosition;
            p = PointToClient(p);

            CollapsiblePanel panel;
            // Over a title, this follows the same hot-tracking steps as OnMouseMove. Elsewhere it
            // resets the cursor and drag state and clears any hot title.
            HitArea3 hitTest = HitTest(p.X, p.Y, out panel);
            if (hitTest == HitArea3.Title)
            {
                this.Cursor = Cursors.Hand;
                dragState = DragState.OverPanel;
                int indexOfPanel = panels.IndexOf(panel);
                if (this.hotTrackingPanelIndex != indexOfPanel)
                {
                    if (this.hotTrackingPanelIndex != -1)
                    {
                        panel.LayoutMode = ArrowState.Normal;
                        InvalidatePanel(panel);
                    }
                    panel.LayoutMode = ArrowState.Hot;
                    InvalidatePanel(panel);
                    this.hotTrackingPanelIndex = indexOfPanel;
                    this.hotTrackingPanel = panel;
                }
            }
            else
            {
                this.Cursor = Cursors.Default;
                dragState = DragState.None;
                if (this.hotTrackingPanelIndex != -1)
                {
                    if (this.hotTrackingPanelIndex < this.panels.Count)
                    {
                        this.panels.GetByIndex(this.hotTrackingPanelIndex).LayoutMode = ArrowState.Normal;
                        InvalidatePanel(this.panels.GetByIndex(this.hotTrackingPanelIndex));
                    }
                    this.hotTrackingPanelIndex = -1;
                }
            }
        }

        /// <summary>
        /// Called when the pointer is no longer over the user interface (UI) element.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // While the mouse is captured for a splitter drag, leaving the bar keeps the drag
            // state and cursor so the drag can continue outside.
            if (!Capture)
            {
                this.Cursor = Cursors.Default;
                dragState = DragState.None;
                if (this.hotTrackingPanelIndex != -1)
                {
                    if (this.hotTrackingPanelIndex < this.panels.Count)
                    {
                        this.panels.GetByIndex(this.hotTrackingPanelIndex).LayoutMode = ArrowState.Normal; 
                        InvalidatePanel(this.panels.GetByIndex(this.hotTrackingPanelIndex));
                    }
                    this.hotTrackingPanelIndex = -1;
                }
            }
        }

        /// <summary>
        /// Called each time message is routed to the control.
        /// </summary>
        /// <param name="message"></param>
        protected override void WndProc(ref Message message)
        {
            // Messages that arrive while BitmapUtility reports the component state as not usable
            // (in a designer) get the base handling only.
            if (!BitmapUtility.CheckComponentState(this))
            {
                base.WndProc(ref message);
                return;
            }

            // Base processing runs first, and the two messages below are then handled on top of
            // it.
            base.WndProc (ref message);
            switch (message.Msg)
            {
                case WM_THEMECHANGED:
                    // A system theme change drops a Theme loaded from the system path. A Theme
                    // loaded through LoadTheme has IsModified set and is kept.
                    if ((nskin != null) && (!nskin.IsModified))
                        ClearTheme();
                    break;
                case WM_MOUSEWHEEL:
                    ProcessMouseWheel(ref message);
                    break;
            }
        }

        /// <summary>
        /// Paints the background.
        /// </summary>
        /// <param name="g"></param>
        protected virtual void PaintBackground(Graphics g)
        {
            Rectangle barRect = ClientRectangle;
                
            // A zero-size client area has nothing to paint and could not serve as a gradient brush
            // rectangle.
            if (barRect.Width == 0 || barRect.Height == 0)
                return;

            // Themed rendering loads the Theme lazily on the first paint if none is set.
            bool renderSkin = UseThemeScrollHost();

            bool skin = false;

            if (renderSkin && nskin == null)
                UpdateBackground();

            skin = (nskin != null);

            // isOffice2003 means Themed display mode without a usable Theme: either visual styles
            // are off or no Theme could be loaded.
            bool isOffice2003 = (displayMode == ArrowStyle.Themed) && (!renderSkin || !skin);

            if (renderSkin && skin)
            {
                if (nskin.BackgroundImage != null)
                {
                    ThemeSkin image = nskin.BackgroundImage;
                    WrapMode mode = WrapMode.Clamp;
                    // The Center and Stretch display styles tile the texture; every other style
                    // clamps it.
                    if (image.BackgroundDisplayStyle == ThemeAssets.CenterImage || image.BackgroundDisplayStyle == ThemeAssets.Stretch) mode = WrapMode.Tile;
                    using (TextureBrush brush = new TextureBrush(image.BackgroundImage, mode)) 
                    {
                        g.FillRectangle(brush, ClientRectangle);
                    }
                }
                else
                {
                    Color color1 = nskin.BackgroundBeginColor;
                    Color color2 = nskin.BackgroundEndColor;
                    LinearGradientMode gradientMode = nskin.BackgroundGradientMode;
                    // The rectangle is grown one pixel up and to the left, so the gradient starts
                    // outside the visible area while its right and bottom edges stay put.
                    barRect = new Rectangle(barRect.Left - 1, barRect.Top - 1, barRect.Width + 1, barRect.Height + 1);
                    using (LinearGradientBrush brush = new LinearGradientBrush(barRect, color1, color2, gradientMode))
                    {
                        g.FillRectangle(brush, barRect);
                    }
                }
            }
            else
            {
                // Classic mode paints a vertical button-style gradient and ignores the bar colors.
                if (displayMode == ArrowStyle.Classic)
                {
                    BitmapUtility.DrawBackground(g, barRect, LinearGradientMode.Vertical, ButtonState.Normal, true);
                    return;
                }

                if (isOffice2003)
                {
                    g.FillRectangle(SystemBrushes.Window, barRect);
                    return;
                }

                // The Gradient style blends borderColor into gradientColor from left to right.
                // Other styles paint nothing here, and InvalidatePanel fills BackColor itself for
                // Solid.
                if (style == BackgroundStyle.Gradient)
                {
                    barRect = new Rectangle(barRect.Left - 1, barRect.Top - 1, barRect.Width + 1, barRect.Height + 1);
                    LinearGradientMode gradientMode = LinearGradientMode.Horizontal;
                    using (LinearGradientBrush brush = new LinearGradientBrush(barRect, borderColor, gradientColor, gradientMode))
                    {
                        g.FillRectangle(brush, barRect);
                    }
                }
            }
        }

        /// <summary>
        /// Raises the ContentsChanged event and repaints the bar.
        /// </summary>
        protected new virtual void GetBorderInset()
        {
            // SetSkin calls this, so listeners learn that the Theme changed.
            if (ContentsChanged != null)
                ContentsChanged(this, EventArgs.Empty);

            Invalidate();
        }

        protected virtual void RaisePropertyChanged(BarEvent property)
        {
            // Both the designer flag and designTime must be set to silence the event and the
            // repaint; either one alone still raises the event.
            if (this.DesignMode && designTime)
                return;

            if (CollapsibleBarPropertyChange != null)
            {
                CollapsibleBarPropertyChange(this, property);
            }

            // Every property change repaints, even one that does not move panels; layout-affecting
            // setters relayout before calling here.
            Invalidate();
        }

        /// <summary>
        /// Called when the mouse button is released over a panel title.
        /// </summary>
        /// <param name="panel"></param>
        protected virtual void RaisePanelMouseDown(CollapsiblePanel panel, MouseEventArgs e)
        {
            // Handlers receive the bar's own MouseEventArgs, so the coordinates are in bar client
            // space, not panel space.
            if (PanelMouseDown != null)
                PanelMouseDown(panel, e);
        }

        /// <summary>
        /// Called when the mouse button is pressed over a panel title.
        /// </summary>
        /// <param name="panel"></param>
        protected virtual void RaisePanelMouseUp(CollapsiblePanel panel, MouseEventArgs e)
        {
            if (PanelMouseUp != null)
                PanelMouseUp(panel, e);
        }
        #endregion

        #region Properties

        public BarMode BarModeValue()
        {
            return barMode;
        }

        public void SetBarMode(BarMode value)
        {
            // In ResizeBar, BarMode decides whether the panel below a dragged splitter shrinks as
            // the one above grows (ResizeNeighbor) or stays put (ResizeSelf).
            if (barMode != value)
            {
                barMode = value;
                RaisePropertyChanged(BarEvent.BarMode);
            }
        }

        public Theme ThemeValue()
        {
            return nskin;
        }

        public ArrowStyle DisplayModeValue()
        {
            return displayMode;
        }

        public void SetDisplayMode(ArrowStyle value)
        {
            // Themed mode uses a 23-pixel title, and every other mode uses 24.
            if (displayMode != value)
            {
                displayMode = value;
                if (displayMode == ArrowStyle.Themed)
                {
                    headerHeight = 23;
                }
                else
                {
                    headerHeight = 24;
                }

                // The scroll bar's render mode is saved once on entering Themed and restored only
                // on returning to Standard. Going from Themed to Classic leaves the scroll bar
                // themed, with the saved value still pending.
                if (displayMode == ArrowStyle.Themed && !renderStyleSaved)
                {
                    savedRenderStyle = scrollBar.GetRenderMode();
                    scrollBar.SetRenderMode(RenderStyle.Themed);
                    renderStyleSaved = true;
                }
                else if (displayMode == ArrowStyle.Standard && renderStyleSaved)
                {
                    scrollBar.SetRenderMode(savedRenderStyle);
                    renderStyleSaved = false;
                }

                // The header height may have changed, so all positions and the scroll range are
                // recomputed before listeners are told.
                RefreshFullLayout();
                RaisePropertyChanged(BarEvent.DisplayMode);
            }
        }

        public Control.ControlCollection ControlsValue()
        {
            return Controls;
        }

        public bool UseSystemColorsValue()
        {
            return useSystemColors;
        }

        public void SetUseSystemColors(bool value)
        {
            if (useSystemColors != value)
            {
                useSystemColors = value;
                RaisePropertyChanged(BarEvent.UseSystemColors);
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Designer serialization hooks found by name: BackColor is written only when it differs
        /// from the constructor default, and the reset restores that default.
        /// </summary>
        private bool ShouldSerializeBackColor()
        {
            return base.BackColor != Color.FromArgb(117, 151, 227);
        }

        private new void ResetBackColor()
        {
            base.BackColor = Color.FromArgb(117, 151, 227);
        }

        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }
            set
            {
                // Top and Bottom are ignored without error, leaving the previous Dock value in
                // place.
                if (value == DockStyle.Left || value == DockStyle.Right || value == DockStyle.Fill || value == DockStyle.None)
                {
                    base.Dock = value;
                }
            }
        }

        public PanelCollection PanelsValue()
        {
            return panels;
        }

        public void SetPanels(PanelCollection value)
        {
            if (panels != value)
            {
                // The current collection is emptied one panel at a time before it is replaced,
                // which raises the removal handling for each panel, and then lets go of the bar.
                if (panels != null)
                {
                    while (panels.Count > 0)
                        panels.RemoveAt(panels.Count - 1);
                    panels.BeforeInsert -= new EventHandler(panels_Changed);
                    panels.Insert -= new ButtonEventHandler(panels_Insert);
                    panels.RemoveComplete -= new ButtonEventHandler(panels_Remove);
                }

                // The new collection is wired like the first one, and the panels it already holds
                // are inserted into the bar.
                panels = value;
                panels.BeforeInsert += new EventHandler(panels_Changed);
                panels.Insert += new ButtonEventHandler(panels_Insert);
                panels.RemoveComplete += new ButtonEventHandler(panels_Remove);
                for (int i = 0; i < panels.Count; i++)
                    panels_Insert(i, panels.GetByIndex(i));
                RefreshLayout();
                RaisePropertyChanged(BarEvent.Panels);
            }
        }

        public int PanelHeightValue()
        {
            return panelHeight;
        }

        public void SetPanelHeight(int value)
        {
            // Negative and unchanged heights are ignored; a real change moves every panel.
            if (panelHeight != value && value >= 0)
            {
                panelHeight = value;
                RefreshLayout();
                RaisePropertyChanged(BarEvent.PanelHeight);
            }
        }

        public int PanelSpacingValue()
        {
            return panelSpacing;
        }

        public void SetPanelSpacing(int value)
        {
            // Negative spacing is rejected in the same way as PanelHeight.
            if (panelSpacing != value && value >= 0)
            {
                panelSpacing = value;
                RefreshLayout();
                RaisePropertyChanged(BarEvent.PanelSpacing);
            }
        }

        public int LeftMarginValue()
        {
            return leftMargin;
        }

        public void SetLeftMargin(int value)
        {
            // Margins take any value, including negative ones; layout subtracts them from the
            // client width.
            if (leftMargin != value)
            {
                leftMargin = value;
                RefreshLayout();
                RaisePropertyChanged(BarEvent.LeftMargin);
            }
        }

        public int RightMarginValue()
        {
            return rightMargin;
        }

        public void SetRightMargin(int value)
        {
            if (rightMargin != value)
            {
                rightMargin = value;
                RefreshLayout();
                RaisePropertyChanged(BarEvent.RightMargin);
            }
        }

        public int ScrollPositionValue()
        {
            return scrollPosition;
        }

        public void SetScrollPosition(int value)
        {
            if (scrollPosition != value)
            {
                scrollPosition = value;
                // Only the scroll bar's small change follows this value; the current scroll offset
                // is not touched.
                scrollBar.SetSmallChange(value);
                scrollBar.Invalidate();
                RaisePropertyChanged(BarEvent.ScrollPosition);
            }
        }

        public SkinnedScrollBar ScrollBarValue()
        {
            return scrollBar;
        }

        public ImageStrip TitleIconListValue()
        {
            return titleIconList;
        }

        public void SetTitleIconList(ImageStrip value)
        {
            // The title icon list also decides IsStatusBarPanel, which changes the rectangle that
            // DrawPanels tests against the client bottom.
            if (titleIconList != value)
            {
                titleIconList = value;
                RaisePropertyChanged(BarEvent.TitleIconList);
            }
        }

        public ImageStrip TitleIconListAltValue()
        {
            return titleIconListAlt;
        }

        public void SetTitleIconListAlt(ImageStrip value)
        {
            if (titleIconListAlt != value)
            {
                titleIconListAlt = value;
                RaisePropertyChanged(BarEvent.TitleIconListAlt);
            }
        }

        public ImageStrip IconListSmallValue()
        {
            return iconListSmall;
        }

        public void SetIconListSmall(ImageStrip value)
        {
            if (iconListSmall != value)
            {
                iconListSmall = value;
                RaisePropertyChanged(BarEvent.IconListSmall);
            }
        }

        public ImageStrip IconListAlt()
        {
            return iconListAlt;
        }

        public void SetIconListAlt(ImageStrip value)
        {
            if (iconListAlt != value)
            {
                iconListAlt = value;
                RaisePropertyChanged(BarEvent.IconListAlt);
            }
        }

        public BackgroundStyle StyleValue()
        {
            return style;
        }

        public void SetStyle(BackgroundStyle value)
        {
            if (style != value)
            {
                style = value;
                RaisePropertyChanged(BarEvent.Style);
            }
        }

        /// <summary>
        /// Returns allowDrag, the same switch that SetAllowDrag sets and that OnMouseDown checks
        /// before starting a splitter drag.
        /// </summary>
        public new bool GetBorderStyle()
        {
            return allowDrag;
        }

        public void SetAllowDrag(bool value)
        {
            if (allowDrag != value)
            {
                allowDrag = value;
                RaisePropertyChanged(BarEvent.AllowDrag);
            }
        }

        /// <summary>
        /// Whether panels animate when they expand and collapse: an AnimationSpeed of 0 turns it off.
        /// </summary>
        public bool AnimateValue()
        {
            return animationSpeed > 0;
        }

        public int AnimationSpeedValue()
        {
            return animationSpeed;
        }

        /// <summary>
        /// Any value above zero counts as animated in AnimateValue; zero and negative values count
        /// as off.
        /// </summary>
        public void SetAnimationSpeed(int value)
        {
            if (animationSpeed != value)
            {
                animationSpeed = value;
                RaisePropertyChanged(BarEvent.AnimationSpeed);
            }
        }

        public Color BorderColorValue()
        {
            return borderColor;
        }

        public void SetBorderColor(Color value)
        {
            if (borderColor != value)
            {
                borderColor = value;
                RaisePropertyChanged(BarEvent.BorderColor);
            }
        }

        public Color GradientColorValue()
        {
            return gradientColor;
        }

        public void SetGradientColor(Color value)
        {
            if (gradientColor != value)
            {
                gradientColor = value;
                RaisePropertyChanged(BarEvent.GradientColor);
            }
        }

        public bool ShowBorderValue()
        {
            return showBorder;
        }

        public void SetShowBorder(bool value)
        {
            // ShowBorder controls the separator gap and whether HitTest finds splitters at all, so
            // turning it off also turns off drag-resizing. The setter only repaints, and positions
            // pick up the change on the next layout.
            if (showBorder != value)
            {
                showBorder = value;
                RaisePropertyChanged(BarEvent.ShowBorder);
            }
        }

        public Font TitleFontValue()
        {
            // Falls back to the control Font and caches it on first read, so later Font changes no
            // longer reach this value once it has run.
            if (titleFont == null)
            {
                titleFont = Font;
            }
            return titleFont;
        }

        public void SetTitleFont(Font value)
        {
            if (titleFont != value)
            {
                titleFont = value;
                RaisePropertyChanged(BarEvent.TitleFont);
            }
        }

        public Color TitleTextColorValue()
        {
            return titleTextColor;
        }

        public void SetTitleTextColor(Color value)
        {
            if (titleTextColor != value)
            {
                titleTextColor = value;
                RaisePropertyChanged(BarEvent.TitleTextColor);
            }
        }

        public Color TitleGradientColorValue()
        {
            return titleGradientColor;
        }

        public void SetTitleGradientColor(Color value)
        {
            if (titleGradientColor != value)
            {
                titleGradientColor = value;
                RaisePropertyChanged(BarEvent.TitleGradientColor);
            }
        }

        public Color TextColorValue()
        {
            return textColor;
        }

        public void SetTextColor(Color value)
        {
            if (textColor != value)
            {
                textColor = value;
                RaisePropertyChanged(BarEvent.TextColor);
            }
        }

        public Color SelectedColorValue()
        {
            return selectedColor;
        }

        public void SetSelectedColor(Color value)
        {
            if (selectedColor != value)
            {
                selectedColor = value;
                RaisePropertyChanged(BarEvent.SelectedColor);
            }
        }

        public Color TitleFallbackColorValue()
        {
            return titleFallbackColor;
        }

        public void SetTitleFallbackColor(Color value)
        {
            if (titleFallbackColor != value)
            {
                titleFallbackColor = value;
                RaisePropertyChanged(BarEvent.TitleFallbackColor);
            }
        }

        public Color SystemDarkColorValue()
        {
            return systemDarkColor;
        }

        public void SetSystemDarkColor(Color value)
        {
            if (systemDarkColor != value)
            {
                systemDarkColor = value;
                RaisePropertyChanged(BarEvent.SystemDarkColor);
            }
        }

        /// <summary>
        /// Read-only from outside; headerHeight changes only through SetDisplayMode.
        /// </summary>
        public int HeaderHeightValue()
        {
            return headerHeight;
        }

        public Bitmap BackImageValue()
        {
            return backImage;
        }

        public void SetBackImage(Bitmap value)
        {
            if (backImage != value)
            {
                backImage = value;
                // Bitmap.MakeTransparent changes the bitmap it is called on, so the caller's image
                // is altered. With no transparent color set, the image is kept as given.
                if (backImageTransparentColor != Color.Empty && backImage != null)
                {
                    backImage.MakeTransparent(backImageTransparentColor);
                }
                RaisePropertyChanged(BarEvent.BackImage);
            }
        }

        public Color BackImageTransparentColor()
        {
            return backImageTransparentColor;
        }

        public void SetBackImageTransparentColor(Color value)
        {
            if (backImageTransparentColor != value)
            {
                backImageTransparentColor = value;
                // A new color is applied to the current image at once. Setting it back to Empty
                // does not restore pixels that were already made transparent.
                if (backImageTransparentColor != Color.Empty && backImage != null)
                {
                    backImage.MakeTransparent(backImageTransparentColor);
                }
                RaisePropertyChanged(BarEvent.BackImageTransparentColor);
            }
        }

        public int ImageOffsetXValue()
        {
            return imageOffsetX;
        }

        public void SetImageOffsetX(int value)
        {
            if (imageOffsetX != value)
            {
                imageOffsetX = value;
                RaisePropertyChanged(BarEvent.ImageOffsetX);
            }
        }

        public int ImageOffsetYValue()
        {
            return imageOffsetY;
        }

        public void SetImageOffsetY(int value)
        {
            if (imageOffsetY != value)
            {
                imageOffsetY = value;
                RaisePropertyChanged(BarEvent.ImageOffsetY);
            }
        }

        public int PanelOffsetValue()
        {
            return panelOffset;
        }

        public void SetPanelOffset(int value)
        {
            if (panelOffset != value)
            {
                panelOffset = value;
                RaisePropertyChanged(BarEvent.PanelOffset);
            }
        }

        public int ScrollTickValue()
        {
            return 2;
        }

        public bool ShowIndentValue()
        {
            return showIndent;
        }

        public void SetShowIndent(bool value)
        {
            // This only repaints; panel positions take the new indent on the next layout run.
            if (showIndent != value)
            {
                showIndent = value;
                RaisePropertyChanged(BarEvent.ShowIndent);
            }
        }

        public int IndentWidthValue()
        {
            return indentWidth;
        }

        public void SetIndentWidth(int value)
        {
            if (indentWidth != value)
            {
                indentWidth = value;
                RaisePropertyChanged(BarEvent.IndentWidth);
            }
        }

        public Color IndentColorValue()
        {
            return indentColor;
        }

        public void SetIndentColor(Color value)
        {
            if (indentColor != value)
            {
                indentColor = value;
                RaisePropertyChanged(BarEvent.IndentColor);
            }
        }

        internal bool DesignTimeValue()
        {
            return designTime;
        }

        /// <summary>
        /// When true, title clicks no longer toggle panels, OnBarScroll ignores scrolling, and
        /// together with DesignMode the property-change event is suppressed.
        /// </summary>
        internal void SetDesignTime(bool value)
        {
            designTime = value;
        }

        internal bool ResizingValue()
        {
            return resizing;
        }

        /// <summary>
        /// True while RepositionControls or ResizeBar is running; other code can read it through
        /// ResizingValue.
        /// </summary>
        internal void SetResizing(bool value)
        {
            resizing = value;
        }

        internal bool ApplyingThemeValue()
        {
            return applyingTheme;
        }

        internal void SetApplyingTheme(bool value)
        {
            applyingTheme = value;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads a theme file.
        /// </summary>
        /// <param name="shellStylePath"></param>
        /// <returns></returns>
        public bool LoadTheme(string shellStylePath)
        {
            // A null or empty path returns false at once. A theme that SettingsHelper cannot load
            // also returns false and keeps the current theme.
            if (shellStylePath == null || shellStylePath == string.Empty)
                return false;

            Theme load = SettingsHelper.LoadTheme(shellStylePath, true);
            if (load != null)
            {
                // The old theme is disposed before the new one is set. The two flags then mark it
                // as user-loaded: IsModified protects it from WM_THEMECHANGED, and
                // userBackgroundLoad protects it from UpdateBackground.
                ClearTheme();

                SetSkin(load);

                userBackgroundLoad = true;

                nskin.IsModified = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Resets the theme (if any) now assigned.
        /// </summary>
        public void ClearTheme()
        {
            // Any reference obtained earlier through ThemeValue refers to a disposed Theme after
            // this.
            if (nskin != null)
                nskin.Dispose();

            SetSkin(null);
            // Clearing userBackgroundLoad lets the next themed paint load the system theme again
            // through UpdateBackground.
            userBackgroundLoad = false;
        }
        #endregion

        #region Private Drawing / Operational Methods

        /// <summary>
        /// Calculates the position and size of the panel title.
        /// </summary>
        /// <param name="panel"></param>
        /// <returns></returns>
        private Rectangle CalculateTitleRect(CollapsiblePanel panel)
        {
            // The title spans the panel's width plus a border on both sides and sits headerHeight
            // pixels above panel.Top. The border is indentWidth when indenting, 1 for the themed
            // look without a Theme, or the Theme's left border width. Example: a panel at Left 15,
            // Top 39, Width 100 with indent 3 gives a title at (12, 15) sized 106 by 24.
            int width = 0;
            if (this.showIndent)
                width = indentWidth;

            bool rndr = UseThemeScrollHost();
            bool isOffice2003 = (displayMode == ArrowStyle.Themed) && (!rndr || nskin == null);

            if (rndr || isOffice2003)
            {
                if (isOffice2003) width = 1;
                else
                    width = nskin.BorderWidths.Left;
            }

            int panelTop = panel.Top - headerHeight;
            int borderLeft = panel.Bounds.Left - width;

            return new Rectangle(borderLeft, panelTop,
                panel.Bounds.Width + (width * 2),
                headerHeight);
        }

        /// <summary>
        /// Calculates the area of the panel title used for the icon.
        /// </summary>
        /// <param name="panel"></param>
        /// <returns></returns>
        private Rectangle CalculateChildRect(CollapsiblePanel panel)
        {
            // For a panel with a title icon, the rectangle covers only the icon band, running from
            // icon height plus 2 above panel.Top-1 down to panel.Top-1; otherwise it is the title
            // strip without borders. Example: Top 39 with a 32-pixel icon gives top 4 and bottom
            // 38.
            int panelTop = panel.Top - headerHeight;
            int borderLeft = panel.Bounds.Left;
            int bottom;
            int top;

            if (IsStatusBarPanel(panel))
            {
                bottom = panel.Top - 1;
                top = bottom - (titleIconList.GetImage().Height + 2);
                return new Rectangle(borderLeft, top, panel.Bounds.Width,
                    bottom - top);
            }

            return new Rectangle(borderLeft, panelTop, panel.Bounds.Width,
                headerHeight);
        }

        private bool IsStatusBarPanel(CollapsiblePanel panel)
        {
            // True when a title icon list exists and the panel's OffsetX is below its frame count;
            // an OffsetX of -1 also meets this test.
            if ((titleIconList != null) && (panel.OffsetX < TitleIconListValue().GetFrameCount()))
                return true;

            return false;
        }
        
        private void DrawPanels(Graphics g)
        {
            // Panels are laid out top to bottom, so the first one whose rectangle starts below the
            // client area ends the loop. Titles scrolled above the top are still drawn and fall
            // outside the visible area.
            for (int i = 0; i < panels.Count; i++)
            {
                Rectangle titleRect = CalculateTitleRect(panels.GetByIndex(i));
                Rectangle panelRect = CalculateChildRect(panels.GetByIndex(i));

                if (panelRect.Top > ClientRectangle.Bottom)
                    return;

                DrawPanel(g, panels.GetByIndex(i), titleRect, ButtonState.Normal);
            }
        }

        private void DrawPanel(Graphics g, CollapsiblePanel panel, Rectangle rc, ButtonState state)
        {
            // Zero-size titles and hidden panels draw nothing.
            if (rc.Width == 0 || rc.Height == 0)
                return;

            if (!panel.Visible)
                return;

            bool renderSkin = UseThemeScrollHost();

            bool skin = false;

            // The same lazy Theme load as PaintBackground.
            if (renderSkin && nskin == null)
                UpdateBackground();

            skin = (nskin != null);

            int widthDec = 0;
            // Solid style narrows the fill by one pixel on the right.
            if (this.style == BackgroundStyle.Solid)
                widthDec = 1;
            Rectangle rctRect = new Rectangle(rc.Left, rc.Top, rc.Width - widthDec, rc.Height);
            GraphicsPath maskPath = new GraphicsPath();
            // AnimationEnabled panels get a rounded top, with 14-pixel arcs at both top corners
            // and a square bottom; other panels get a plain rectangle. The same path object is
            // reused later for the white underline.
            if (panel.AnimationEnabled)
            {
                maskPath.AddLine(rctRect.Left + 7, rctRect.Top, rctRect.Right - 14, rctRect.Top);
                maskPath.AddArc(rctRect.Right - 14, rctRect.Top, 14, 14, 270, 90);
                maskPath.AddLine(rctRect.Right, rctRect.Top + 7, rctRect.Right, rctRect.Bottom);
                maskPath.AddLine(rctRect.Right, rctRect.Bottom, rctRect.Left - 1, rctRect.Bottom);
                maskPath.AddArc(rctRect.Left, rctRect.Top, 14, 14, 180, 90);
            }
            else
            {
                maskPath.AddRectangle(rctRect);
            }

            maskPath.CloseFigure();

            Brush brush = null;

            // Brush choice: Classic mode uses a hot or normal button brush, with fixed colors on
            // the platform that SettingsHelper reports as original. Gradient panels blend
            // TitleBackColor into TitleForeColor, and other panels fill with ButtonForeColor. Each
            // panel color left Empty falls back to a bar color.
            if (displayMode == ArrowStyle.Classic)
            {
                if (panel.LayoutMode == ArrowState.Hot)
                    state = ButtonState.Flat;

                if (state == ButtonState.Flat && !SettingsHelper.IsOriginalPlatform())
                    brush = new LinearGradientBrush(rc, SystemColors.Window, ColorUtility.GetActiveTabGradientColor(), LinearGradientMode.Vertical);
                else if (state == ButtonState.Flat)
                    brush = new LinearGradientBrush(rc, Color.FromArgb(255, 255, 220), Color.FromArgb(247, 192, 91), LinearGradientMode.Vertical);
                else
                    brush = BitmapUtility.CreateFlatBrush(rc, state, LinearGradientMode.Vertical, true);
            }
            else if (panel.Side == BackgroundStyle.Gradient)
            {
                Color topLeftColor = panel.TitleBackColor;
                if (topLeftColor == Color.Empty)
                    topLeftColor = this.titleTextColor;

                Color bottomRightColor = panel.TitleForeColor;
                if (bottomRightColor == Color.Empty)
                    bottomRightColor = this.titleGradientColor;

                brush = new LinearGradientBrush(rctRect, topLeftColor, bottomRightColor,
                    LinearGradientMode.Horizontal);
            }
            else
            {
                Color titleColor = panel.ButtonForeColor;
                if (titleColor == Color.Empty)
                    titleColor = this.selectedColor;
                brush = new SolidBrush(titleColor);
            }

            bool isOffice2003 = (displayMode == ArrowStyle.Themed) && (!renderSkin || !skin);

            // The background comes from the first matching case: Theme title images (the pressed
            // image when expanded, with 12-pixel grid margins), a Control fill for the themed look
            // without a Theme, the panel's own image, the bar's BackImage, and finally the brush
            // through maskPath.
            if (renderSkin && skin)
            {
                if (panel.Expanded && nskin.PressedTitleImage != null)
                {
                    BitmapUtility.DrawImageGrid(g, nskin.PressedTitleImage, rc, 12, 12);
                }
                else if (nskin.TitleImage != null)
                {
                    BitmapUtility.DrawImageGrid(g, nskin.TitleImage, rc, 12, 12);
                }
            }
            else if (isOffice2003)
            {
                g.FillRectangle(SystemBrushes.Control, rc);
            }
            else if (panel.Side == BackgroundStyle.Image && panel.BackgroundImage != null)
            {
                BitmapUtility.DrawImageGrid(g, panel.BackgroundImage, rc, 
                    panel.BodyPadding, panel.BorderWidth);
            }
            else if (panel.Side == BackgroundStyle.Image && backImage != null)
            {
                BitmapUtility.DrawImageGrid(g, backImage, rc, 
                    imageOffsetX, imageOffsetY);
            }
            else
            {
                // High-quality smoothing is turned on only for the rounded shape.
                if (panel.AnimationEnabled)
                    g.SmoothingMode = SmoothingMode.HighQuality;

                //draw background
                g.FillPath(brush, maskPath);
                brush.Dispose();
            }

            int nextX = rc.Left;

            ImageStrip iconImageList = null;
            int index = -1;
            // Hot panels with an OffsetY use that frame of the alternate strip. Otherwise, or when
            // the alternate strip is null, OffsetX picks a frame of the normal strip. An index of
            // -1 or one past the frame count draws no icon.
            if (panel.LayoutMode == ArrowState.Hot && panel.OffsetY != -1)
            {
                iconImageList = titleIconListAlt;
                index = panel.OffsetY;
            }

            if (iconImageList == null)
            {
                iconImageList = TitleIconListValue();
                index = panel.OffsetX;
            }

            if (index != -1 && iconImageList != null && index < iconImageList.GetFrameCount())
            {
                nextX += 2;
                // The icon's bottom sits 2 pixels above the title's bottom, so an icon taller than
                // headerHeight minus 2 rises above the strip into the gap over it.
                int imageTop = rc.Bottom - (iconImageList.GetImage().Height + 2);
                Region oldClip = g.Clip;

                // The clip starts at GetCollapsingIconImageY, which hides the top part of a tall
                // icon beyond the allowed gap; the old clip is restored afterwards.
                int titleShift = GetCollapsingIconImageY(panel, rc, iconImageList);

                Rectangle clipRect = new Rectangle(rc.Left, titleShift, rc.Width, iconImageList.GetImage().Height);

                Region clip = new Region(clipRect);

                g.Clip = clip;

                // Together with the step above, this places the icon 4 pixels in from the title's
                // left edge.
                nextX += 2;
                iconImageList.DrawFrameAt(g, nextX, imageTop, index);
                nextX += iconImageList.GetImage().Width;

                g.Clip = oldClip;
            }

            // Paint the title text

            Color titleForeColor = panel.ButtonBackColor;
            // Text color order: the panel's ButtonBackColor, then textColor. A Theme replaces it
            // with its pressed or normal text color, depending on whether the panel is expanded.
            if (titleForeColor == Color.Empty)
                titleForeColor = this.textColor;

            if (renderSkin)
            {
                if (skin)
                {
                    if (panel.Expanded)
                        titleForeColor = nskin.PressedTextColor;
                    else
                        titleForeColor = nskin.TextColor;
                }
            }

            // Hover color order: the panel's BorderColor, then titleFallbackColor, then a lighter
            // version of the normal text color. A Theme uses its own hot colors, and the themed
            // look without a Theme always uses ControlText.
            Color hoverForeColor = panel.BorderColor;
            if (hoverForeColor == Color.Empty)
                hoverForeColor = this.titleFallbackColor;
            if (hoverForeColor == Color.Empty)
                hoverForeColor = ControlPaint.Light(titleForeColor);

            if (panel.LayoutMode == ArrowState.Hot)
            {
                titleForeColor = hoverForeColor;
                if (renderSkin)
                {
                    if (skin)
                    {
                        if (panel.Expanded)
                            titleForeColor = nskin.PressedHotTextColor;
                        else
                            titleForeColor = nskin.HotTextColor;
                    }
                }
            }

            if (isOffice2003)
            {
                titleForeColor = SystemColors.ControlText;
            }

            int textX = nextX + 2;

            // Icon for expanded panels: the panel's CollapsedStyle, then iconListSmall. A Theme
            // with both normal and pressed icons overrides these, the classic looks force the
            // classic up arrows, and the default up arrows fill any remaining gap. The collapse
            // icon below follows the same order with ExpandedStyle, iconListAlt and the down
            // arrows.
            ImageStrip expandIcon = panel.CollapsedStyle;
            if (expandIcon == null)
                expandIcon = this.iconListSmall;
            if (renderSkin && (nskin != null) && (nskin.NormalIcons != null) && (nskin.PressedIcons != null))
            {
                if (panel.Expanded)
                {
                    expandIcon = nskin.PressedIcons;
                }
                else
                {
                    expandIcon = nskin.NormalIcons;
                }
            }
            else if (isOffice2003 || displayMode == ArrowStyle.Classic)
            {
                expandIcon = classicUpArrows;
            }

            if (expandIcon == null)
                expandIcon = defaultUpArrows;

            ImageStrip collapseIcon = panel.ExpandedStyle;
            if (collapseIcon == null)
                collapseIcon = this.iconListAlt;

            if (renderSkin && nskin != null && nskin.NormalCollapseIcons != null && nskin.PressedCollapseIcons != null)
            {
                if (panel.Expanded)
                {
                    collapseIcon = nskin.PressedCollapseIcons;
                }
                else
                {
                    collapseIcon = nskin.NormalCollapseIcons;
                }
            }
            else if (isOffice2003 || displayMode == ArrowStyle.Classic)
            {
                collapseIcon = classicDownArrows;
            }
            if (collapseIcon == null)
                collapseIcon = defaultDownArrows;

            int delta = 0;
            ImageStrip iconList = null;

            // Expanded panels show the expand strip (up arrows by default) and collapsed panels
            // the collapse strip; delta reserves the button's width to the right of the text.
            if (panel.DockState == DockState.Expanded)
            {
                if (expandIcon != null)
                {
                    delta = expandIcon.GetImage().Width;
                    iconList = expandIcon;
                }
            }
            else if (collapseIcon != null)
            {
                delta = collapseIcon.GetImage().Width;
                iconList = collapseIcon;
            }

            // Example: a title 106 wide with no icon starting at x 12 gives textX 14, so with a
            // 19-pixel button the text gets 106 - 14 - 19 - 2 = 71 pixels.
            float width = (float)rc.Width - (float)textX - delta - 2f;
            float height = headerHeight;
            RectangleF titleLayoutRect = new RectangleF(textX, rc.Top,
                                width, height);

            // Captions are centered vertically and cut at a word with an ellipsis when they are
            // too long.
            StringFormat format = new StringFormat();
            format.Trimming = StringTrimming.EllipsisWord;
            format.LineAlignment = StringAlignment.Center;

            // Font order: the panel's CaptionFont, the bar's titleFont, the control Font, then
            // Arial 10. Both themed looks replace all of these with a bold font built from the
            // system menu font.
            Font captionfont = panel.CaptionFont;
            if (captionfont == null)
                captionfont = titleFont;

            if (captionfont == null)
                captionfont = Font;

            if (captionfont == null)
                captionfont = new Font("Arial", 10);

            if (renderSkin || isOffice2003)
            {
                captionfont = new Font(SystemInformation.MenuFont.FontFamily, SystemInformation.MenuFont.SizeInPoints, FontStyle.Bold); 
            }

            // HoverEffect draws the caption once more, one pixel right and one down, in
            // HighlightColor or systemDarkColor, as a shadow beneath the real text.
            if (panel.HoverEffect)
            {
                Color shadowColor = panel.HighlightColor;
                if (shadowColor == Color.Empty)
                    shadowColor = this.systemDarkColor;
                Brush tBrush = new SolidBrush(shadowColor);
                try
                {
                    g.DrawString(panel.Caption, captionfont, tBrush,
                        new Rectangle((int)(titleLayoutRect.Left + 1), (int)(titleLayoutRect.Top + 1),
                            (int)titleLayoutRect.Width, (int)titleLayoutRect.Height), format);
                }
                finally
                {
                    if (tBrush != null)
                        ((IDisposable)tBrush).Dispose();
                }
            }

            if (renderSkin)
            {
                g.SmoothingMode = SmoothingMode.None;
            }

            SolidBrush tBrush1 = new SolidBrush(titleForeColor);
            try
            {
                g.DrawString(panel.Caption, captionfont, tBrush1, titleLayoutRect, format);
            }
            finally
            {
                if (tBrush1 != null)
                    ((IDisposable)tBrush1).Dispose();
            }

            // In Standard mode, collapsible panels get a one-pixel white line along the title's
            // bottom row, drawn with maskPath after it is cleared.
            if (panel.Collapsible && this.displayMode == ArrowStyle.Standard)
            {
                maskPath.Reset();
                maskPath.AddLine(rc.Left, rc.Bottom - 1, rc.Right - 1,
                    rc.Bottom - 1);

                g.SmoothingMode = SmoothingMode.None;
                Pen pen = new Pen(Color.White, 1f);

                try
                {
                    g.DrawPath(pen, maskPath);
                }
                finally
                {
                    if (pen != null)
                        ((IDisposable)pen).Dispose();
                }
            }

            //draw the button
            if (iconList != null && !panel.AutoHide)
            {
                // The button sits 2 pixels from the title's right edge and is centered within
                // headerHeight. The plain look adds panelOffset, the Theme look adds 2 instead,
                // and the themed look without a Theme adds neither. Example: a header of 24 and a
                // 19-pixel icon give rc.Top + 2. The frame index is the LayoutMode value, so each
                // strip holds one frame per ArrowState.
                int buttonX, buttonY;
                buttonX = rc.Right - iconList.GetImage().Width - 2;
                buttonY = rc.Top + (headerHeight - iconList.GetImage().Height) / 2 + panelOffset;

                if (isOffice2003)
                {
                    buttonY = rc.Top + (headerHeight - iconList.GetImage().Height) / 2;
                }
                else if (renderSkin)
                {
                    buttonY = rc.Top + (headerHeight - iconList.GetImage().Height) / 2 + 2;
                }

                iconList.DrawFrameAt(g, buttonX, buttonY, (int)panel.LayoutMode);

                // In the themed look without a Theme, the hot button gets a raised 3D border one
                // pixel inside the icon.
                if (panel.LayoutMode == ArrowState.Hot)
                {
                    if (isOffice2003)
                    {
                        Rectangle rect = new Rectangle(buttonX, buttonY, iconList.GetImage().Width, iconList.GetImage().Height);
                        rect.Inflate(-1, -1);
                        ControlPaint.DrawBorder3D(g, rect, Border3DStyle.RaisedInner);
                    }
                }
            }

            // Border lines around the panel body are drawn when indenting or in either themed
            // look. They are darkSplit pixels wide on the left, right and bottom, just outside
            // panel.Bounds.
            bool DrawBorder;

            if (renderSkin || isOffice2003)
                DrawBorder = true;
            else
                DrawBorder = false;

            if (showIndent || DrawBorder == true) 
            {
                // Border color: indentColor or Navy, replaced by the Theme's pressed or normal
                // border color, or by Control for the themed look without a Theme.
                Color splineColor = this.indentColor;
                if (splineColor == Color.Empty)
                    splineColor = Color.Navy;

                if (DrawBorder)
                {
                    if (skin)
                    {
                        if (panel.Expanded)
                            splineColor = nskin.PressedBorderColor;
                        else
                            splineColor = nskin.BorderColor;
                    }
                }

                if (isOffice2003)
                    splineColor = SystemColors.Control;

                int darkSplit = indentWidth;

                if (DrawBorder)
                {
                    if (isOffice2003)
                    {
                        darkSplit = 1;
                    }
                    else
                    {
                        darkSplit = nskin.BorderWidths.Left;
                        // A Theme with no left border draws no border lines, and DrawPanel ends
                        // here.
                        if (darkSplit == 0) return;
                    }
                }

                Pen darkPen = new Pen(splineColor);
                try
                {
                    Rectangle bounds = panel.Bounds;
                    // Each side is drawn as darkSplit one-pixel lines: the left band ends at the
                    // panel's Left, the right band starts at Right, and the bottom band starts at
                    // Bottom and steps down. The side bands run down to Bottom-1+darkSplit to meet
                    // the bottom band. Example: darkSplit 3 and Left 15 draw left lines at x = 12,
                    // 13 and 14.
                    int i = darkSplit;
                    int startX = bounds.Left - darkSplit;
                    int startY = bounds.Top;
                    int endX = startX;
                    int endY = (bounds.Bottom - 1) + darkSplit;
                    // Draw left side..
                    for (; i != 0; i--)
                    {
                        g.DrawLine(darkPen, startX, startY, endX, endY);
                        startX++;
                        endX++;
                    }

                    // Draw right side..     
                    startX = bounds.Right;
                    startY = bounds.Top;
                    endX = startX;
                    endY = (bounds.Bottom - 1) + darkSplit;
                    i = darkSplit;
                    for (; i != 0; i--)
                    {
                        g.DrawLine(darkPen, startX, startY, endX, endY);
                        startX++;
                        endX++;
                    }

                    // Draw bottom side..
                    startX = bounds.Left - darkSplit;
                    startY = bounds.Bottom;
                    endX = bounds.Right - 1 + darkSplit;
                    endY = startY;
                    i = darkSplit;
                    for (; i != 0; i--)
                    {
                        g.DrawLine(darkPen, startX, startY, endX, endY);
                        startY++;
                        endY++;
                    }
                }
                finally
                {
                    if (darkPen != null)
                        ((IDisposable)darkPen).Dispose();
                }
            }
        }

        private void InvalidatePanel(CollapsiblePanel panel)
        {
            // Repaints one title immediately. It renders the background and the panel into an
            // off-screen BitmapCache the size of the client area, then copies only the title area
            // onto the window without waiting for WM_PAINT.
            if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
                return;

            BitmapCache buffer = new BitmapCache();
            Graphics g = buffer.GetGraphics(ClientRectangle.Width, ClientRectangle.Height);

            // Solid style fills BackColor directly, because PaintBackground paints nothing for
            // that style.
            if (this.StyleValue() == BackgroundStyle.Solid && displayMode != ArrowStyle.Classic)
            {
                Brush b = new SolidBrush(this.BackColor);
                try
                {
                    g.FillRectangle(b, ClientRectangle);
                }
                finally
                {
                    if (b != null)
                        ((IDisposable)b).Dispose();
                }
            }
            else
            {
                PaintBackground(g);
            }

            Rectangle barRect = CalculateTitleRect(panel);

            ButtonState state = ButtonState.Normal;
            // Hot titles are drawn in the Flat button state, which Classic mode shows with its hot
            // brush.
            if (panel.LayoutMode == ArrowState.Hot)
                state = ButtonState.Flat;
            DrawPanel(g, panel, barRect, state);

            ImageStrip iconImageList = null;
            int index = -1;
            if (panel.LayoutMode == ArrowState.Hot && panel.OffsetY != -1)
            {
                iconImageList = titleIconListAlt;
                index = panel.OffsetY;
            }

            if (iconImageList == null)
            {
                iconImageList = TitleIconListValue();
                index = panel.OffsetX;
            }
            // When the title has an icon, the copied rectangle's top moves to the icon clip top
            // from GetCollapsingIconImageY, and its bottom stays the title's bottom.
            if (index != -1 && iconImageList != null && index < iconImageList.GetFrameCount())
            {
                int imageTop = GetCollapsingIconImageY(panel, barRect, iconImageList);
                barRect = new Rectangle(barRect.Left, imageTop, barRect.Width, barRect.Bottom - imageTop);
            }

            // The composed bitmap is copied straight onto a Graphics created for the window
            // handle, and the buffer is released afterwards.
            Graphics g1 = Graphics.FromHwnd(this.Handle);
            buffer.DrawTo(g1, barRect, barRect);
            g1.Dispose();

            buffer.Release();
        }

        /// <summary>
        /// Calculates the y position of the title icon.
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="titleBounds"></param>
        /// <param name="iconImageList"></param>
        /// <returns></returns>
        private int GetCollapsingIconImageY(CollapsiblePanel panel, Rectangle titleBounds, ImageStrip iconImageList)
        {
            //calculates the y position of the icon in the bar..
            int imageTop = titleBounds.Bottom - (iconImageList.GetImage().Height + 2);

            // For a non-negative imageTop, barHeight works out to the absolute value of icon
            // height + 2 - headerHeight. The icon top is pushed down so it reaches no further than
            // the gap above the title: panelHeight for the first visible panel, or panelSpacing
            // plus the separator for the others. Example: a 40-pixel icon with a 24-pixel header
            // gives barHeight 18, so the first panel with panelHeight 15 moves it down by 3.
            int barHeight = Math.Abs(titleBounds.Bottom - Math.Abs(imageTop) - this.headerHeight);

            int indexOfPanel = panels.IndexOf(panel);
            int indexOfFirstVisiblePanel = GetIndexOfFirstVisiblePanel();
            if (indexOfPanel == indexOfFirstVisiblePanel)
            {
                if (this.panelHeight < barHeight)
                {
                    imageTop += barHeight - this.panelHeight;
                }
            }
            else
            {
                int sepHeight = 0;
                if (this.showBorder)
                    sepHeight = CollapsibleBar.separatorHeight;

                if ((this.panelSpacing + sepHeight) < barHeight)
                {
                    imageTop += barHeight - (this.panelSpacing + sepHeight);
                }
            }

            return imageTop;
        }

        /// <summary>
        /// Positions and sizes the visible panels.
        /// </summary>
        private void RepositionControls()
        {
            // Layout is skipped only when both dimensions are zero; a bar with one zero dimension
            // is still laid out.
            if (this.Width == 0 && this.Height == 0)
                return;

            this.resizing = true;

            int sepHeight = 0;
            if (this.showBorder)
                sepHeight = separatorHeight;

            // The first visible panel's body starts panelHeight (or the Theme's FirstPanelOffset)
            // plus the title height below listTop. Each later visible panel starts after the
            // previous visible panel's bottom plus separator, spacing, indent and its own title.
            // Example with listTop 0, panelHeight 15 and header 24: the first Top is 39; if that
            // panel is 100 high and borders are on, the next Top is 139 + 2 + 15 + 24 = 180.
            int indexOfFirstVisiblePanel = GetIndexOfFirstVisiblePanel();

            for (int i = 0; i < this.panels.Count; i++)
            {
                CollapsiblePanel panel = this.panels.GetByIndex(i);
                if (panel.Visible)
                {
                    if (i == indexOfFirstVisiblePanel)
                    {
                        if (UseThemeScrollHost() && nskin != null)
                            (panels.GetByIndex(i)).Top = listTop + nskin.FirstPanelOffset + headerHeight;
                        else
                            (panels.GetByIndex(i)).Top = listTop + this.panelHeight + headerHeight;
                    }
                    else
                    {
                        int indexOfPrevVisiblePanel = GetIndexOfPreviousVisiblePanel(i);
                        int indent = 0;
                        if (showIndent)
                            indent = indentWidth;

                        (panels.GetByIndex(i)).Top = (panels.GetByIndex(indexOfPrevVisiblePanel)).Bottom + sepHeight + this.panelSpacing + headerHeight + indent;
                    }

                    // The unscrolled Top is stored as RestoreHeight only while listTop is zero, so
                    // scrolled positions never overwrite it.
                    if (listTop == 0)
                        panels.GetByIndex(i).RestoreHeight = (panels.GetByIndex(i)).Top;

                    // Left edge: leftMargin plus the border width. The width leaves room for both
                    // margins, the border on both sides and the scroll bar when it is visible.
                    // Example: client width 200, margins 12 and 12, a 10-pixel scroll bar and
                    // border 3 give a width of 200 - 40 = 160.
                    int borderLeft = 0;
                    if (UseThemeScrollHost())
                    {
                        if (nskin == null)
                            borderLeft = 1;
                        else
                            borderLeft = nskin.BorderWidths.Left;
                    }
                    else if (showIndent)
                    {
                        borderLeft = indentWidth;
                    }

                    (panels.GetByIndex(i)).Left = leftMargin + borderLeft;

                    int scrollbarWidth = 0;
                    if (scrollBar.Visible)
                        scrollbarWidth = scrollBar.GetBarWidth();

                    (panels.GetByIndex(i)).Width = ClientRectangle.Width - (leftMargin + rightMargin + scrollbarWidth + borderLeft * 2);
                }
            }

            this.resizing = false;
        }

        private int GetIndexOfFirstVisiblePanel()
        {
            for (int i = 0; i < panels.Count; i++)
            {
                CollapsiblePanel panel = this.panels.GetByIndex(i);
                if (panel.Visible)
                {
                    return i;
                }
            }

            // With no visible panel, or no panels at all, this returns 0.
            return 0;
        }

        private int GetIndexOfPreviousVisiblePanel(int index)
        {
            // Returns the nearest visible panel before index, or -1 if there is none.
            // RepositionControls calls it only for visible panels after the first visible one, so
            // there it always finds one.
            int prevIndex = -1;
            for (int i = 0; i <= index; i++)
            {
                CollapsiblePanel panel = this.panels.GetByIndex(i);
                if (i == index)
                {
                    return prevIndex;
                }
                else if (panel.Visible)
                {
                    prevIndex = i;
                }
            }

            return prevIndex;
        }

        private void RepositionPanels()
        {
            if (this.Width == 0 && this.Height == 0)
                return;

            // Width-only pass used by RefreshFullLayout. Its border allowance is 1 for any themed
            // rendering, or indentWidth when indenting, and it sets widths for hidden panels too.
            int width = 0;
            if (UseThemeScrollHost())
                width = 1;
            else if (this.showIndent)
                width = this.indentWidth;

            for (int i = 0; i < panels.Count; i++)
            {
                int scrollbarWidth = 0;
                if (this.scrollBar.Visible)
                    scrollbarWidth = this.scrollBar.GetBarWidth();

                (panels.GetByIndex(i)).Width = this.ClientRectangle.Width - (this.leftMargin + this.rightMargin + scrollbarWidth + width * 2);
            }
        }

        /// <summary>
        /// Calculates the total height of all panels at the moment.
        /// </summary>
        /// <returns></returns>
        private int CalculateAllPanelHeight()
        {
            // Sums the space every visible panel occupies: its top gap, title and body, plus a
            // separator for each visible panel except at index 0, and finally 1 pixel, or 2 with
            // borders. Example: panels 100 and 50 high, panelHeight and panelSpacing 15, header
            // 24, borders on: 15+24+100 = 139, then 2+15+24+50 = 91, total 230 + 2 = 232.
            int visibleScrollerHeight = 0;

            int sepHeight = 0;
            if (showBorder)
                sepHeight = 2;

            int indexOfFirstVisiblePanel = GetIndexOfFirstVisiblePanel();

            for (int i = 0; i < panels.Count; i++)
            {
                CollapsiblePanel panel = panels.GetByIndex(i);
                if (panel.Visible)
                {
                    if (i != 0)
                    {
                        visibleScrollerHeight += sepHeight;
                    }
                    if (i == indexOfFirstVisiblePanel)
                    {
                        if (UseThemeScrollHost() && nskin != null)
                            visibleScrollerHeight += nskin.FirstPanelOffset;
                        else
                            visibleScrollerHeight += this.panelHeight;
                    }
                    else
                    {
                        visibleScrollerHeight += this.panelSpacing;
                        if (this.showIndent)
                            visibleScrollerHeight += indentWidth;
                    }
                    visibleScrollerHeight += this.headerHeight;
                    visibleScrollerHeight += panels.GetByIndex(i).Height;
                }
            }

            visibleScrollerHeight += 1;
            if (showBorder) visibleScrollerHeight += 1;

            return visibleScrollerHeight;
        }

        private void RepositionScrollBar()
        {
            Rectangle barRect = ClientRectangle;
            if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
                return;
            
            // The scroll bar appears only when the stack is taller than the client area. Its range
            // runs from 0 to the total height with a page of the client height, and a value beyond
            // the new maximum returns to 0. Hiding it raises VisibleChanged, which resets the
            // offset.
            int visibleBarsHeight = this.CalculateAllPanelHeight();
            if (visibleBarsHeight <= barRect.Height)
            {
                scrollBar.Visible = false;
            }
            else if (!scrollBar.Visible)
            {
                scrollBar.Visible = true;
            }

            if (scrollBar.Visible)
            {
                int largeChange = barRect.Height;
                scrollBar.SetMinimum(0);
                scrollBar.SetMaximum(visibleBarsHeight);
                scrollBar.SetLargeChange(largeChange);
                scrollBar.SetSmallChange(scrollPosition);
                if (scrollBar.GetValue() > visibleBarsHeight)
                    scrollBar.SetValue(0);
                scrollBar.Invalidate();
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// BeforeInsert only relays out; the new panel itself is handled in panels_Insert.
        /// </summary>
        private void panels_Changed(object sender, EventArgs e)
        {
            RefreshLayout();
        }

        private void panels_Remove(int index, Object value)
        {
            // Layout is refreshed first; then the panel is detached from the bar and taken out of
            // Controls.
            RefreshLayout();
            CollapsiblePanel panel = (CollapsiblePanel)value;
            panel.Bar = null;

            this.ControlsValue().Remove(panel);

            Invalidate();
        }

        private void panels_Insert(int index, Object value)
        {
            CollapsiblePanel panel = (CollapsiblePanel)value;
            // The panel is added to Controls only when it is not already a child, and then the bar
            // becomes its owner through Bar.
            if (this.ControlsValue().IndexOf(panel) == -1)
                this.ControlsValue().Add(panel);

            panel.Bar = this;
            this.Invalidate();
        }

        private HitArea3 HitTest(int xPos, int yPos, out CollapsiblePanel panel)
        {
            panel = null;
            // Visible panels are checked top to bottom. A title hit wins; next come the two
            // splitter rows (Bottom and Bottom+1) under the previous panel when it is expanded and
            // borders are shown, then the same rows under the last panel.
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels.GetByIndex(i).Visible)
                {
                    if (CalculateTitleRect(panels.GetByIndex(i)).Contains(xPos, yPos))
                    {
                        panel = panels.GetByIndex(i);
                        return HitArea3.Title;
                    }

                    if (showBorder && i > 0 && panels.GetByIndex(i - 1).DockState == DockState.Expanded)
                    {
                        if (yPos == panels.GetByIndex(i - 1).Bottom || yPos == panels.GetByIndex(i - 1).Bottom + 1)
                        {
                            // The split index names the panel below the splitter; ResizeBar works
                            // on the panel above it.
                            this.splitPanelIndex = i;
                            return HitArea3.Splitter;
                        }
                    }

                    if (showBorder && i == panels.Count - 1 && panels.GetByIndex(i).DockState == DockState.Expanded)
                    {
                        if (yPos == panels.GetByIndex(i).Bottom || yPos == panels.GetByIndex(i).Bottom + 1)
                        {
                            // Under the last panel the index is Count, so only that panel is
                            // resized.
                            this.splitPanelIndex = i + 1;
                            return HitArea3.Splitter;
                        }
                    }
                }
            }

            return HitArea3.None;
        }

        /// <summary>
        /// Called when the collapisble bar is scrolled.
        /// </summary>
        private void OnBarScroll()
        {
            if (designTime)
                return;

            // Scrolling by N pixels moves the list up by N: listTop becomes -N, and layout places
            // every panel again from there. Scrolling at design time is ignored.
            this.listTop = this.scrollBar.GetValue() * -1;
            this.RefreshLayout();

            this.Invalidate();
        }

        private void scrollBar_UpButtonClicked(object sender, EventArgs e)
        {
            // Every scroll bar event takes this path; the position is read back from the scroll
            // bar rather than taken from the event.
            OnBarScroll();
        }

        private void scrollBar_DownButtonClicked(object sender, EventArgs e)
        {
            OnBarScroll();
        }

        private void scrollBar_DragStarted(object sender, EventArgs e)
        {
            OnBarScroll();
        }

        private void scrollBar_DragEnded(object sender, EventArgs e)
        {
            OnBarScroll();
        }

        private void scrollBar_Scrolled(object sender, int delta)
        {
            OnBarScroll();
        }

        private void scrollBar_ThumbDragged(object sender, int delta)
        {
            OnBarScroll();
        }

        private void scrollBar_VisibleChanged(object sender, EventArgs e)
        {
            // When the scroll bar hides, the list returns to the top: the value and listTop are
            // zeroed and the panels are placed again with the full width.
            if (!scrollBar.Visible)
            {
                this.scrollBar.SetValue(0);
                this.listTop = 0;
                this.RepositionControls();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Resizes the panels next to the dragged splitter.
        /// </summary>
        /// <param name="e"></param>
        private void ResizeBar(MouseEventArgs e)
        {
            // The first step only picks a sign from the position relative to the drag start, and
            // offset is taken the matching way round, so offset times sign always equals e.Y -
            // lastMouseY. Example: start 200, last 205, now 210 gives offset 5 and sign 1, so the
            // panel grows by 5. Start 200, last 195, now 190 gives offset 5 and sign -1, so it
            // shrinks by 5.
            int barHeight = e.Y - barUpDownYPos;
            int offset = 0;

            if (barHeight > 0)
            {
                offset = e.Y - lastMouseY;
                barHeight = 1;
            }
            else
            {
                offset = lastMouseY - e.Y;
                barHeight = -1;
            }

            this.resizing = true;
            if (this.splitPanelIndex == panels.Count)
                this.splitPanelIndex = panels.Count;

            // The panel above the splitter takes the whole movement and never goes below 10
            // pixels; its ExpandedHeight is updated to match.
            CollapsiblePanel panel2Resize = (panels.GetByIndex(this.splitPanelIndex - 1));

            panel2Resize.Height = panel2Resize.Height + (offset * barHeight);

            bool doResize = true;

            // Reaching the 10-pixel floor also keeps the neighbor from changing in this step.
            if (panel2Resize.Height <= 10)
            {
                doResize = false;
                panel2Resize.Height = 10;
            }

            panel2Resize.ExpandedHeight = panel2Resize.Height;

            if (this.barMode == BarMode.ResizeSelf)
            {
                doResize = false;
            }

            // In ResizeNeighbor mode, an expanded panel below changes by the opposite amount, also
            // floored at 10, so the combined height stays equal until a floor is reached.
            // Collapsed neighbors are left alone.
            if (this.splitPanelIndex < this.panels.Count)
            {
                if (doResize)
                {
                    CollapsiblePanel nextPanel = this.panels.GetByIndex(splitPanelIndex);
                    if (nextPanel.DockState == DockState.Expanded)
                    {
                        nextPanel.Height = nextPanel.Height - (offset * barHeight);
                        if (nextPanel.Height <= 10)
                        {
                            nextPanel.Height = 10;
                        }

                        nextPanel.ExpandedHeight = nextPanel.Height;
                    }
                }
            }

            this.resizing = false;
            this.lastMouseY = e.Y;
            // Zero movement skips both layout and repaint.
            if (offset != 0)
            {
                this.RefreshLayout();
                this.Invalidate();
            }
        }
        #endregion

        internal void RefreshLayout()
        {
            // The scroll bar goes first because RepositionControls reads its visibility when
            // computing widths.
            RepositionScrollBar();
            RepositionControls();
        }

        internal void RefreshFullLayout()
        {
            // OnBarScroll reads the possibly reset scroll value and runs RefreshLayout itself, and
            // RepositionPanels then sets the widths once more.
            RepositionScrollBar();
            OnBarScroll();
            RepositionPanels();
        }

        internal void ProcessMessage(ref Message m)
        {
            // Lets other code in the assembly pass a message through the bar's WndProc, including
            // its theme and wheel handling.
            WndProc(ref m);
        }

        internal bool IsDesignMode()
        {
            return DesignMode;
        }

        internal bool UseThemeScrollHost()
        {
            // Themed rendering needs both Themed display mode and active visual styles; every skin
            // branch in drawing and layout checks this first.
            return displayMode == ArrowStyle.Themed && GdiNative.IsThemeActive();
        }

        internal void EnsureThemeLoaded()
        {
            // Runs the same lazy load the paint paths use, for callers that need a Theme before
            // any painting.
            if (nskin == null)
                UpdateBackground();
        }

        private void UpdateBackground()
        {
            // Loads from the system theme path only while no user theme is loaded. An empty path
            // leaves nskin null, so drawing falls back to the themed look without a Theme. A
            // successful load triggers a full relayout, because FirstPanelOffset and border widths
            // change positions.
            if (!userBackgroundLoad)
            {
                string path = SettingsHelper.GetThemePath();
                if (path != null && path != string.Empty)
                {
                    if (path != null && path != string.Empty)
                        SetSkin(SettingsHelper.LoadTheme(path, false));

                    if (nskin != null)
                        RefreshFullLayout();
                }
            }
        }

        private void SetSkin(Theme theme)
        {
            // Assigning the same instance does nothing; any real change raises ContentsChanged and
            // repaints through GetBorderInset.
            if (nskin != theme)
            {
                nskin = theme;
                GetBorderInset();
            }
        }

        private void ProcessMouseWheel(ref Message m)
        {
            // A negative direction from GetWheelDirection moves the scroll value down by one wheel
            // step, and any other direction moves it up; OnBarScroll then reads the value back.
            int direction = GdiNative.GetWheelDirection((int)m.WParam.ToInt64());

            if (direction < 0)
            {
                this.scrollBar.SetValue(this.scrollBar.GetValue() + this.scrollBar.GetWheelStep());
                this.OnBarScroll();
                return;
            }

            this.scrollBar.SetValue(this.scrollBar.GetValue() - this.scrollBar.GetWheelStep());
            this.OnBarScroll();
        }
    }
}

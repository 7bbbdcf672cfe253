/*
 * Provides the shared base for custom scroll bars. It holds the range, value and step settings and
 * a set of colors, images and gradients, and it paints the background, arrow buttons and thumb
 * either from those settings or through the native visual theme. Each setter stores its value and
 * calls RaisePropertyChanged, which notifies listeners and invalidates the control so the next
 * paint uses the change. Derived bars supply their content by overriding OnPaintContent and
 * GetTrackRectangle and by calling the protected Paint helpers; RenderMode System sends each
 * helper to its themed or system-colored fallback. A static list of live bars lets bars under one
 * parent mark each other Dirty, and a static dither bitmap, rebuilt when system colors change,
 * fills the default track.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Bands;
using Imaging;
using F;
using h;
using I;
using i;
using j;
using k;
using RectangleConverter = Imaging.RectangleConverter;

namespace App.Controls
{
    /// <summary>
    /// ToolboxItem(false) keeps this type off the designer toolbox; only concrete derived bars are
    /// meant to be placed on forms.
    /// </summary>
    [ToolboxItem(false)]
    public class ScrollBarBase : Control
    {
        #region Constants

        protected const int ArrowSize = 12;
        protected const int MaxLength = 200;

        /// <summary>
        /// Standard Win32 message ids that WndProc reacts to after the base control has processed
        /// them.
        /// </summary>
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_THEMECHANGED = 0x031A;

        #endregion

        #region Local Variables

        /// <summary>
        /// Handler chains behind the Add/Remove event methods. They are raised only through
        /// OnValueChanged, OnDragStarted and OnDragEnded, and each invoker does nothing while its
        /// chain is null.
        /// </summary>
        private EventHandler _valueChanged;
        private EventHandler _dragStarted;
        private EventHandler _dragEnded;

        /// <summary>
        /// Listeners notified by RaisePropertyChanged with the ChangeKind of the setting that
        /// changed, before the control invalidates itself.
        /// </summary>
        private PropertyChangedHandler _propertyChangedEvent;

        /// <summary>
        /// Stays null for bars built with the parameterless constructor. In that case no
        /// SizeChanged hook is attached, no handle pairing is done in OnHandleCreated, and
        /// MarkSiblings skips its scan.
        /// </summary>
        protected Control ParentControl;

        /// <summary>
        /// Both start at -1 and are set in Initialize to the thumb-size metrics minus 9. PaintThumb
        /// doubles them to decide between three-slice image drawing and a single stretch.
        /// </summary>
        protected int HorizontalMinSize = -1;
        protected int VerticalMinSize = -1;
        /// <summary>
        /// Cached once in Initialize from GdiNative.A for the thumb metrics, and exposed read-only
        /// through GetVisibleThumbWidth and GetVisibleThumbHeight.
        /// </summary>
        private int _visibleThumbWidth = -1;
        private int _visibleThumbHeight = -1;

        private int _offset = 0;
        protected int Minimum = 0;
        protected int Maximum = 100;
        /// <summary>
        /// Stored as a double but exposed through GetValue and GetPreviousValue as an int, so any
        /// fraction is truncated by the cast.
        /// </summary>
        protected double Value = 0d;
        protected double PreviousValue = 0d;

        /// <summary>
        /// Defaults to SmallChange 10 and LargeChange 20 on a 0..100 range. LargeChange also sets
        /// the upper clamp in SetValue, which is Maximum - LargeChange, or 80 with these defaults.
        /// </summary>
        protected int SmallChange = 10;
        protected int LargeChange = 20;
        protected ScrollBarDisplay DisplayMode = ScrollBarDisplay.Auto;

        /// <summary>
        /// These initial colors are the same ones that OnSystemColorsChanged restores and that the
        /// ShouldSerialize/Reset pairs compare against. Keep all three places in step when a
        /// default changes.
        /// </summary>
        protected Color TrackColor = SystemColors.ControlLight;
        protected Color ArrowColor = ColorUtility.D();
        protected Color BorderColor = SystemColors.Highlight;
        protected Color GlyphColor = SystemColors.ControlText;

        protected Color UpperColor = ColorUtility.kk();
        protected Color LowerColor = ColorUtility.b();
        protected Color HotColor = ColorUtility.kk();
        protected Color PressedColor = ColorUtility.b();

        /// <summary>
        /// Color.Empty means "not set". A gradient is drawn only when both its start and end are
        /// non-empty; otherwise the painters fall back to solid colors.
        /// </summary>
        protected Color GradientStart = Color.Empty;
        protected Color GradientEnd = Color.Empty;
        protected Color BackStart = Color.Empty;
        protected Color BackEnd = Color.Empty;

        /// <summary>
        /// Frames of the thumb image strip, indexed by the numeric ArrowState. A state is drawn
        /// from the strip only when the strip has more frames than that index.
        /// </summary>
        private ImageStrip _imageSet = null;
        private Bitmap _backgroundImage = null;

        /// <summary>
        /// Frame strips for the arrow buttons. PaintArrowGlyph draws Right and Down glyphs from
        /// LeftArrowImages and every other glyph from RightArrowImages.
        /// </summary>
        protected ImageStrip LeftArrowImages = null;
        protected ImageStrip RightArrowImages = null;

        private bool _showGlyph = true;

        /// <summary>
        /// Cap sizes, in pixels, for three-slice thumb drawing. The same count is cut from the
        /// source image and drawn at the destination, so the caps never stretch.
        /// </summary>
        private int _edgeStart = 10;
        private int _edgeEnd = 10;
        protected ArrowState DrawState = ArrowState.Normal;
        /// <summary>
        /// Set to true in WndProc on every left-button release; this class never clears it.
        /// </summary>
        protected bool ClickPending = false;

        /// <summary>
        /// Changed by SetDirty, which raises a notification, and also written directly by
        /// MarkSiblings, which raises none.
        /// </summary>
        protected bool Dirty = false;
        protected bool Active = true;
        /// <summary>
        /// When true, SetValue calls SendRepeatingMessage each time it has to clamp a requested
        /// value.
        /// </summary>
        protected bool RepeatOnHold = false;
        protected RenderStyle RenderMode = RenderStyle.Custom;
        private bool _useSystemColors = true;

        /// <summary>
        /// Theme handle opened lazily by PaintDefaultArea. It is released and zeroed on
        /// WM_THEMECHANGED and released in the finalizer if still open.
        /// </summary>
        protected IntPtr NativeThemeHandle = IntPtr.Zero;

        #endregion

        #region Constructors and Destructor
        public ScrollBarBase()
        {
            // Both constructors share Initialize, so a bar made without a parent gets the same
            // styles, metrics and registration in the static list.
            this.Initialize(null);
        }

        public ScrollBarBase(Control parentControl)
        {
            this.Initialize(parentControl);
        }

        /// <summary>
        /// Common initialization for constructors
        /// </summary>
        /// <param name="parentControl">Parent control</param>
        private void Initialize(Control parentControl)
        {
            // UserPaint with AllPaintingInWmPaint and Opaque skips the background erase, so the
            // paint code must cover every pixel. DoubleBuffer hides the redraw, and ResizeRedraw
            // repaints the whole control after each resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            this.TabStop = false;

            this._visibleThumbWidth = GdiNative.A(SystemMetric.HscrollThumbWidth);
            this._visibleThumbHeight = GdiNative.A(SystemMetric.VscrollThumbHeight);

            // Example: if the thumb-height metric is 17, HorizontalMinSize becomes 8 and
            // PaintThumb slices horizontal images only for thumbs wider than 16 pixels.
            this.HorizontalMinSize = this._visibleThumbHeight - 9;
            this.VerticalMinSize = this._visibleThumbWidth - 9;

            if (parentControl != null)
            {
                ParentControl = parentControl;
                // Every parent resize re-runs OnBarReset so derived bars can recompute their
                // layout. The handler is attached once per bar here.
                ParentControl.SizeChanged += new EventHandler(ParentControl_SizeChanged);
            }

            // The scan runs before this bar joins _all, so the new bar is never compared with
            // itself. Only bars already registered under the same parent can mark it Dirty.
            MarkSiblings(this);
            _all.Add(this);
        }
        ~ScrollBarBase()
        {
            // Releases the cached theme handle if painting opened one and no theme change has
            // released it yet.
            if (NativeThemeHandle != IntPtr.Zero)
                SettingsHelper.A(NativeThemeHandle);
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose takes the bar out of the static list that MarkSiblings
            // scans.
            if (disposing)
                _all.Remove(this);
            base.Dispose(disposing);
        }
        #endregion

        #region Win32 Events/Messages
        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);

            // With system colors on, the eight state and frame colors return to their initial
            // values. Gradient, background and image settings are never touched here.
            if (_useSystemColors)
            {
                TrackColor = SystemColors.ControlLight;
                ArrowColor = ColorUtility.D();
                BorderColor = SystemColors.Highlight;
                GlyphColor = SystemColors.ControlText;

                UpperColor = ColorUtility.kk();
                LowerColor = ColorUtility.b();
                HotColor = ColorUtility.kk();
                PressedColor = ColorUtility.b();
            }

            // Runs whether or not system colors are in use, because the shared dither bitmap is
            // built from SystemColors.Control and SystemColors.Window.
            ColorChange();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // The pairing call needs both native handles, so it can only run now that this
            // control's handle exists.
            if (ParentControl != null)
                GdiNative.djq(this.Handle, ParentControl.Handle);

            // Gives derived bars a layout pass as soon as a window exists, besides the passes on
            // each parent resize.
            OnBarReset();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            Graphics g = pe.Graphics;

            // This class draws nothing of its own here; whatever appears comes from the
            // OnPaintContent override of the derived bar.
            OnPaintContent(g);
        }

        protected override void WndProc(ref Message message)
        {
            // When BitmapUtility.A(this) is false (in a designer) only the base control sees the
            // message.
            if (!BitmapUtility.A(this))
            {
                base.WndProc(ref message);
                return;
            }

            // The base handler always runs first, so the flags below are set only after normal
            // processing of the message.
            base.WndProc(ref message);

            switch (message.Msg)
            {
                case WM_THEMECHANGED:
                    // Zeroing the handle makes PaintDefaultArea open a fresh one for the new theme
                    // on its next run.
                    if (NativeThemeHandle != IntPtr.Zero)
                    {
                        SettingsHelper.A(NativeThemeHandle);
                        NativeThemeHandle = IntPtr.Zero;
                    }
                    break;
                case WM_LBUTTONUP:
                    // The flag is raised on each left-button release, whichever part of the bar
                    // the pointer was over.
                    ClickPending = true;
                    break;
            }
        }
        #endregion

        #region Virtual Functions
        /// <summary>
        /// Every setter funnels through here: listeners hear about the change first, then the
        /// control is invalidated so the new value shows on the next paint.
        /// </summary>
        protected virtual void RaisePropertyChanged(ChangeKind property)
        {
            if (_propertyChangedEvent != null)
                _propertyChangedEvent(this, property);

            this.Invalidate();
        }
        /// <summary>
        /// Hook called when the handle is created and on each parent resize; empty here.
        /// </summary>
        protected virtual void OnBarReset()
        {
        }

        protected virtual void OnPaintContent(Graphics g)
        {
        }

        /// <summary>
        /// Returns Empty here, so PaintThumb and DrawDefaultThumb draw nothing visible until a
        /// derived bar returns a real thumb rectangle.
        /// </summary>
        protected virtual Rectangle GetTrackRectangle()
        {
            return Rectangle.Empty;
        }

        /// <summary>
        /// Chooses the first source that applies: the native or dithered default in System mode,
        /// then a background image, then a two-color gradient, and otherwise a solid TrackColor
        /// fill.
        /// </summary>
        protected virtual void PaintBackground(Graphics g)
        {
            Rectangle rc = this.ClientRectangle;
            if (RenderMode == RenderStyle.System)
            {
                PaintDefaultArea(g);
                return;
            }

            if (_backgroundImage != null)
            {
                BitmapUtility.A(g, rc, _backgroundImage);
                return;
            }

            if ((GradientStart != Color.Empty) && (GradientEnd != Color.Empty))
            {
                LinearGradientMode gradientMode = LinearGradientMode.Horizontal;

                // ArrowScrollBar bars take a vertical gradient; every other bar type takes a
                // horizontal one.
                ArrowScrollBar arrowScrollBar = this as ArrowScrollBar;
                if (arrowScrollBar != null)
                    gradientMode = LinearGradientMode.Vertical;

                using (LinearGradientBrush backBrush = new LinearGradientBrush(rc, GradientStart, GradientEnd, gradientMode))
                {
                    g.FillRectangle(backBrush, rc);
                }
            }
            else
            {
                using (Brush backBrush = new SolidBrush(TrackColor))
                {
                    g.FillRectangle(backBrush, rc);
                }
            }
        }

        /// <summary>
        /// Paints one arrow button. In System mode it hands off to DrawDefaultButton. Otherwise it
        /// fills the button from an image frame, a gradient or the color for the state, then draws
        /// a border and the glyph.
        /// </summary>
        protected virtual void PaintArrowGlyph(Graphics g,
            Rectangle rc, ArrowGlyph arrowGlyph, ArrowState drawState)
        {
            if (RenderMode == RenderStyle.System)
            {
                DrawDefaultButton(g, rc, arrowGlyph, drawState);
                return;
            }

            // Works on a rectangle shrunk by one pixel on each side, so a 16x16 button at (0,0) is
            // painted as 14x14 at (1,1).
            rc.Inflate(-1, -1);

            Color buttonColor = Color.Empty;
            // Picks the solid fill for the state: Normal uses ArrowColor, Highlighted uses
            // HotColor and Selected uses PressedColor.
            if (drawState == ArrowState.Normal)
            {
                buttonColor = ArrowColor;
            }
            else if (drawState == ArrowState.Highlighted)
            {
                buttonColor = HotColor;
            }
            else if (drawState == ArrowState.Selected)
            {
                buttonColor = PressedColor;
            }

            bool isDefaultArrow = (arrowGlyph == ArrowGlyph.Right) ||
                (arrowGlyph == ArrowGlyph.Down);

            bool canDrawBackground = true;
            // A frame is used only if the chosen strip has more frames than the numeric state. For
            // example, a strip with 2 frames covers states 0 and 1 and falls through to color
            // fills for higher states.
            if ((isDefaultArrow && LeftArrowImages != null && LeftArrowImages.a() > (int)drawState) ||
                (!isDefaultArrow && RightArrowImages != null && RightArrowImages.a() > (int)drawState))
            {
                if (isDefaultArrow)
                    LeftArrowImages.DrawFrameInRect(g, rc, (int)drawState);
                else
                    RightArrowImages.DrawFrameInRect(g, rc, (int)drawState);

                // An image frame brings its own edge, so the border rectangle is skipped below;
                // the glyph is still drawn on top of it.
                canDrawBackground = false;
            }
            else if (BackStart != Color.Empty &&
                BackEnd != Color.Empty &&
                drawState == ArrowState.Normal)
            {
                using (LinearGradientBrush backBrush = new LinearGradientBrush(rc,
                    BackStart, BackEnd,
                    LinearGradientMode.Horizontal))
                {
                    g.FillRectangle(backBrush, rc);
                }
            }
            else
            {
                using (Brush backBrush = new SolidBrush(buttonColor))
                {
                    g.FillRectangle(backBrush, rc);
                }
            }

            using (Pen pen = new Pen(BorderColor))
            {
                if (canDrawBackground)
                    g.DrawRectangle(pen, rc.Left, rc.Top,
                        rc.Width - 1, rc.Height - 1);

                using (Brush arrowBrush = new SolidBrush(GlyphColor))
                {
                    // The glyph is drawn with GlyphColor on every render path unless ShowGlyph is
                    // off.
                    if (_showGlyph)
                        BitmapUtility.A(g, rc, 7, 4, arrowGlyph, arrowBrush);
                }
            }
        }

        /// <summary>
        /// Paints the thumb in the rectangle from GetTrackRectangle. In System mode it hands off to
        /// DrawDefaultThumb; otherwise it uses image slices, a gradient or a solid state color, and
        /// adds a border when no image was used.
        /// </summary>
        protected virtual void PaintThumb(Graphics g, ArrowState drawState)
        {
            if (RenderMode == RenderStyle.System)
            {
                DrawDefaultThumb(g, drawState);
                return;
            }

            Rectangle rc = GetTrackRectangle();

            Color frameColor = Color.Empty;
            Color fillColor = Color.Empty;

            // The frame color comes from ColorUtility.e() for all three states; only the fill
            // color changes with the state.
            if (drawState == ArrowState.Normal)
            {
                frameColor = ColorUtility.e();
                fillColor = ArrowColor;
            }
            else if (drawState == ArrowState.Highlighted)
            {
                frameColor = ColorUtility.e();
                fillColor = HotColor;
            }
            else if (drawState == ArrowState.Selected)
            {
                frameColor = ColorUtility.e();
                fillColor = PressedColor;
            }


            bool canFillRect = true;
            if (_imageSet != null && _imageSet.a() > (int)drawState)
            {
                bool isSkinned = this is SkinnedScrollBar;
                Image image = _imageSet.GetFrame((int)drawState);
                int edgeSize = _edgeStart + _edgeEnd;
                // Bars other than SkinnedScrollBar slice the image across its width: fixed left
                // and right caps and a stretched middle. SkinnedScrollBar slices it down its
                // height in the same way.
                if (!isSkinned)
                {
                    // Example with a 100x14 thumb, 10-pixel caps and a 40-pixel-wide image: source
                    // columns 0-10 fill x 0-10, columns 10-30 stretch over x 10-90, and columns
                    // 30-40 fill x 90-100.
                    if (rc.Width > HorizontalMinSize * 2)
                    {
                        g.DrawImage(image, new Rectangle(rc.Left, rc.Top,
                            _edgeStart, rc.Height), 0, 0, _edgeStart,
                            image.Height, GraphicsUnit.Pixel);

                        g.DrawImage(image, new Rectangle(rc.Left + _edgeStart,
                            rc.Top, rc.Width - edgeSize, rc.Height),
                            _edgeStart, 0, image.Width - edgeSize,
                            image.Height, GraphicsUnit.Pixel);

                        g.DrawImage(image, new Rectangle(rc.Right - _edgeEnd,
                            rc.Top, _edgeEnd, rc.Height),
                            image.Width - _edgeEnd, 0, _edgeEnd,
                            image.Height, GraphicsUnit.Pixel);
                    }
                    else
                        g.DrawImage(image, rc);
                }
                else
                {
                    // The same three-slice split, applied to rows: the top _edgeStart rows and
                    // bottom _edgeEnd rows keep their size and the middle rows stretch.
                    if (rc.Height > VerticalMinSize * 2)
                    {
                        g.DrawImage(image, new Rectangle(rc.Left, rc.Top,
                            rc.Width, _edgeStart), 0, 0, image.Width,
                            _edgeStart, GraphicsUnit.Pixel);

                        g.DrawImage(image, new Rectangle(rc.Left,
                            rc.Top + _edgeStart, rc.Width,
                            rc.Height - edgeSize), 0, _edgeStart,
                            image.Width, image.Height - edgeSize,
                            GraphicsUnit.Pixel);

                        g.DrawImage(image, new Rectangle(rc.Left,
                            rc.Bottom - _edgeEnd, rc.Width,
                            _edgeEnd), 0, image.Height - _edgeEnd,
                            image.Width, _edgeEnd, GraphicsUnit.Pixel);
                    }
                    else
                        g.DrawImage(image, rc);
                }

                // Marks that the image supplied the thumb's edge, so no border is drawn
                // afterwards.
                canFillRect = false;
            }
            else if (BackStart != Color.Empty &&
                BackEnd != Color.Empty)
            {
                Color startColor = BackStart;
                // In the hot and pressed states the gradient starts from the state fill color
                // instead of BackStart, so the state stays visible over a gradient.
                if (drawState == ArrowState.Highlighted ||
                    drawState == ArrowState.Selected)
                    startColor = fillColor;

                LinearGradientMode gradientMode = LinearGradientMode.Horizontal;

                ArrowScrollBar arrowScrollBar = this as ArrowScrollBar;
                if (arrowScrollBar != null)
                    gradientMode = LinearGradientMode.Vertical;

                using (LinearGradientBrush backBrush = new LinearGradientBrush(rc,
                    startColor, BackEnd, gradientMode))
                {
                    g.FillRectangle(backBrush, rc);
                }
            }
            else
            {
                using (Brush backBrush = new SolidBrush(fillColor))
                {
                    g.FillRectangle(backBrush, rc);
                }
            }

            if (canFillRect)
            {
                // A non-empty BorderColor replaces the color from ColorUtility.e() for the border.
                if (BorderColor != Color.Empty)
                    frameColor = BorderColor;

                using (Pen pen = new Pen(frameColor))
                {
                    g.DrawRectangle(pen, rc.Left, rc.Top,
                        rc.Width - 1, rc.Height - 1);
                }
            }
        }
        #endregion

        #region Properties
        public RenderStyle GetRenderMode()
        {
            return RenderMode;
        }

        /// <summary>
        /// Switching modes changes which branch each Paint helper takes. The event and repaint
        /// happen only when the mode actually changes.
        /// </summary>
        public void SetRenderMode(RenderStyle value)
        {
            if (RenderMode != value)
            {
                RenderMode = value;
                this.RaisePropertyChanged(ChangeKind.RenderMode);
            }
        }

        public bool GetUseSystemColors()
        {
            return _useSystemColors;
        }

        /// <summary>
        /// Setting the flag has no immediate effect on colors; it only controls whether the next
        /// system color change resets them.
        /// </summary>
        public void SetUseSystemColors(bool value)
        {
            if (_useSystemColors != value)
            {
                _useSystemColors = value;
                this.RaisePropertyChanged(ChangeKind.UseSystemColors);
            }
        }

        /// <summary>
        /// Stores a new value limited to the range 0 to Maximum - LargeChange and records the old
        /// value. For example, with Maximum 100 and LargeChange 20, SetValue(95) stores 80 and
        /// SetValue(-5) stores 0. Listeners are notified only if the stored value differs from the
        /// old one.
        /// </summary>
        public void SetValue(int value)
        {
            if (Value != value)
            {
                PreviousValue = Value;

                int targetValue = value;
                // Set when the request had to be clamped. With RepeatOnHold on, a request past
                // either end still sends the button event.
                bool alwaysPaint = false;
                if (targetValue >= (Maximum - LargeChange))
                {
                    Value = (Maximum - LargeChange);
                    alwaysPaint = true;
                }
                else if (targetValue < 0)
                {
                    Value = 0;
                    alwaysPaint = true;
                }
                else
                    Value = targetValue;

                // The repeat runs before the notification, so button handlers see PreviousValue
                // and Value already updated.
                if (alwaysPaint && RepeatOnHold)
                    SendRepeatingMessage();

                if (PreviousValue != Value)
                    this.RaisePropertyChanged(ChangeKind.Value);
            }
            else
                PreviousValue = Value;
        }

        public int GetValue()
        {
            return (int)Value;
        }

        public int GetVisibleThumbHeight()
        {
            return _visibleThumbHeight;
        }

        public int GetVisibleThumbWidth()
        {
            return _visibleThumbWidth;
        }

        public int GetOffset()
        {
            return _offset;
        }

        public void SetOffset(int value)
        {
            if (_offset != value)
            {
                _offset = value;
                this.RaisePropertyChanged(ChangeKind.Offset);
            }
        }

        public int GetSmallChange()
        {
            return SmallChange;
        }

        /// <summary>
        /// Requests outside Minimum..Maximum become 1. The change event fires whenever the request
        /// differs from the current step, even if the stored step ends up the same.
        /// </summary>
        public void SetSmallChange(int value)
        {
            if (SmallChange != value)
            {
                // Value must lie within the range
                if (value < Minimum || value > Maximum)
                    SmallChange = 1;
                else
                    SmallChange = value;

                this.RaisePropertyChanged(ChangeKind.SmallChange);
            }
        }

        public int GetLargeChange()
        {
            return LargeChange;
        }

        /// <summary>
        /// Uses the same rule as SetSmallChange. The stored step also moves SetValue's upper clamp
        /// to Maximum - LargeChange, but a Value already stored is not re-clamped here.
        /// </summary>
        public void SetLargeChange(int value)
        {
            if (LargeChange != value)
            {
                // Value must lie within the range
                if (value < Minimum || value > Maximum)
                    LargeChange = 1;
                else
                    LargeChange = value;

                this.RaisePropertyChanged(ChangeKind.LargeChange);
            }
        }

        public int GetMinimum()
        {
            return Minimum;
        }

        /// <summary>
        /// Requests below 0 or above Maximum are ignored without notice. The current Value is not
        /// adjusted to a new Minimum.
        /// </summary>
        public void SetMinimum(int value)
        {
            if (Minimum != value && value >= 0 && value <= Maximum)
            {
                Minimum = value;
                this.RaisePropertyChanged(ChangeKind.Minimum);
            }
        }

        public int GetMaximum()
        {
            return Maximum;
        }

        /// <summary>
        /// Accepts only positive values not below Minimum; anything else is ignored without notice.
        /// Value is not re-clamped when Maximum shrinks.
        /// </summary>
        public void SetMaximum(int value)
        {
            if (Maximum != value && value > 0 && value >= Minimum)
            {
                Maximum = value;
                this.RaisePropertyChanged(ChangeKind.Maximum);
            }
        }

        public int GetPreviousValue()
        {
            return (int)PreviousValue;
        }

        public ScrollBarDisplay GetDisplayMode()
        {
            return DisplayMode;
        }

        /// <summary>
        /// The only setter that raises no notification and does not repaint.
        /// </summary>
        public void SetDisplayMode(ScrollBarDisplay value)
        {
            DisplayMode = value;
        }

        public Color GetTrackColor()
        {
            return TrackColor;
        }

        public void SetTrackColor(Color value)
        {
            if (TrackColor != value)
            {
                TrackColor = value;
                this.RaisePropertyChanged(ChangeKind.TrackColor);
            }
        }
        /// <summary>
        /// Each ShouldSerialize method reports whether its color differs from the initial value.
        /// Each Reset method restores that value through the setter, so listeners and a repaint
        /// follow.
        /// </summary>
        private bool ShouldSerializeTrackColor()
        {
            return TrackColor != SystemColors.ControlLight;
        }

        private void ResetTrackColor()
        {
            this.SetTrackColor(SystemColors.ControlLight);
        }

        public Color GetArrowColor()
        {
            return ArrowColor;
        }

        public void SetArrowColor(Color value)
        {
            if (ArrowColor != value)
            {
                ArrowColor = value;
                this.RaisePropertyChanged(ChangeKind.ArrowColor);
            }
        }
        private bool ShouldSerializeArrowColor()
        {
            return ArrowColor != ColorUtility.D();
        }

        private void ResetArrowColor()
        {
            this.SetArrowColor(ColorUtility.D());
        }

        public Color GetBorderColor()
        {
            return BorderColor;
        }

        public void SetBorderColor(Color value)
        {
            if (BorderColor != value)
            {
                BorderColor = value;
                this.RaisePropertyChanged(ChangeKind.BorderColor);
            }
        }
        private bool ShouldSerializeBorderColor()
        {
            return BorderColor != SystemColors.Highlight;
        }

        private void ResetBorderColor()
        {
            this.SetBorderColor(SystemColors.Highlight);
        }

        public Color GetPressedColor()
        {
            return PressedColor;
        }

        public void SetPressedColor(Color value)
        {
            if (PressedColor != value)
            {
                PressedColor = value;
                this.RaisePropertyChanged(ChangeKind.PressedColor);
            }
        }
        private bool ShouldSerializePressedColor()
        {
            return PressedColor != ColorUtility.b();
        }

        private void ResetPressedColor()
        {
            this.SetPressedColor(ColorUtility.b());
        }

        public Color GetHotColor()
        {
            return HotColor;
        }

        public void SetHotColor(Color value)
        {
            if (HotColor != value)
            {
                HotColor = value;
                this.RaisePropertyChanged(ChangeKind.HotColor);
            }
        }
        private bool ShouldSerializeHotColor()
        {
            return HotColor != ColorUtility.kk();
        }

        private void ResetHotColor()
        {
            this.SetHotColor(ColorUtility.kk());
        }

        public Color GetGlyphColor()
        {
            return GlyphColor;
        }

        public void SetGlyphColor(Color value)
        {
            if (GlyphColor != value)
            {
                GlyphColor = value;
                this.RaisePropertyChanged(ChangeKind.GlyphColor);
            }
        }
        private bool ShouldSerializeGlyphColor()
        {
            return GlyphColor != SystemColors.ControlText;
        }
        private void ResetGlyphColor()
        {
            this.SetGlyphColor(SystemColors.ControlText);
        }

        public Color GetUpperColor()
        {
            return UpperColor;
        }

        public void SetUpperColor(Color value)
        {
            if (UpperColor != value)
            {
                UpperColor = value;
                this.RaisePropertyChanged(ChangeKind.UpperColor);
            }
        }
        private bool ShouldSerializeUpperColor()
        {
            return UpperColor != ColorUtility.kk();
        }

        private void ResetUpperColor()
        {
            this.SetUpperColor(ColorUtility.kk());
        }

        public Color GetLowerColor()
        {
            return LowerColor;
        }

        public void SetLowerColor(Color value)
        {
            if (LowerColor != value)
            {
                LowerColor = value;
                this.RaisePropertyChanged(ChangeKind.LowerColor);
            }
        }
        private bool ShouldSerializeLowerColor()
        {
            return LowerColor != ColorUtility.b();
        }

        private void ResetLowerColor()
        {
            this.SetLowerColor(ColorUtility.b());
        }

        public bool GetActive()
        {
            return Active;
        }

        public void SetActive(bool value)
        {
            if (Active != value)
            {
                Active = value;
                this.RaisePropertyChanged(ChangeKind.Active);
            }
        }

        public bool GetShowGlyph()
        {
            return _showGlyph;
        }

        public void SetShowGlyph(bool value)
        {
            if (_showGlyph != value)
            {
                _showGlyph = value;
                this.RaisePropertyChanged(ChangeKind.ShowGlyph);
            }
        }

        public Color GetGradientStart()
        {
            return GradientStart;
        }

        public void SetGradientStart(Color value)
        {
            if (GradientStart != value)
            {
                GradientStart = value;
                this.RaisePropertyChanged(ChangeKind.GradientStart);
            }
        }
        /// <summary>
        /// An Empty gradient end turns the gradient off, so resetting either end switches
        /// PaintBackground back to its solid track fill.
        /// </summary>
        private bool ShouldSerializeGradientStart()
        {
            return GradientStart != Color.Empty;
        }

        private void ResetGradientStart()
        {
            this.SetGradientStart(Color.Empty);
        }

        public Color GetGradientEnd()
        {
            return GradientEnd;
        }

        public void SetGradientEnd(Color value)
        {
            if (GradientEnd != value)
            {
                GradientEnd = value;
                this.RaisePropertyChanged(ChangeKind.GradientEnd);
            }
        }
        private bool ShouldSerializeGradientEnd()
        {
            return GradientEnd != Color.Empty;
        }

        private void ResetGradientEnd()
        {
            this.SetGradientEnd(Color.Empty);
        }

        public Color GetBackStart()
        {
            return BackStart;
        }

        public void SetBackStart(Color value)
        {
            if (BackStart != value)
            {
                BackStart = value;
                this.RaisePropertyChanged(ChangeKind.BackStart);
            }
        }
        private bool ShouldSerializeBackStart()
        {
            return BackStart != Color.Empty;
        }

        private void ResetBackStart()
        {
            this.SetBackStart(Color.Empty);
        }

        public Color GetBackEnd()
        {
            return BackEnd;
        }

        public void SetBackEnd(Color value)
        {
            if (BackEnd != value)
            {
                BackEnd = value;
                this.RaisePropertyChanged(ChangeKind.BackEnd);
            }
        }
        private bool ShouldSerializeBackEnd()
        {
            return BackEnd != Color.Empty;
        }

        private void ResetBackEnd()
        {
            this.SetBackEnd(Color.Empty);
        }

        public ImageStrip GetImageSet()
        {
            return _imageSet;
        }

        /// <summary>
        /// Changing or clearing the strip changes which PaintThumb path runs. A strip with fewer
        /// frames than a state falls back to the color fills for that state.
        /// </summary>
        public void SetImageSet(ImageStrip value)
        {
            if (_imageSet != value)
            {
                _imageSet = value;
                this.RaisePropertyChanged(ChangeKind.ImageSet);
            }
        }

        public Bitmap GetBackgroundImage()
        {
            return _backgroundImage;
        }

        public void SetBackgroundImage(Bitmap value)
        {
            if (_backgroundImage != value)
            {
                _backgroundImage = value;
                this.RaisePropertyChanged(ChangeKind.BackgroundImage);
            }
        }

        public int GetEdgeStart()
        {
            return _edgeStart;
        }

        /// <summary>
        /// Both cap sizes are used as source pixel counts in PaintThumb, so they need to fit within
        /// the image's width, or its height for SkinnedScrollBar.
        /// </summary>
        public void SetEdgeStart(int value)
        {
            if (_edgeStart != value)
            {
                _edgeStart = value;
                this.RaisePropertyChanged(ChangeKind.EdgeStart);
            }
        }

        public int GetEdgeEnd()
        {
            return _edgeEnd;
        }

        public void SetEdgeEnd(int value)
        {
            if (_edgeEnd != value)
            {
                _edgeEnd = value;
                this.RaisePropertyChanged(ChangeKind.EdgeEnd);
            }
        }

        public bool GetDirty()
        {
            return Dirty;
        }

        /// <summary>
        /// Only changes made through this setter raise a notification; MarkSiblings writes the
        /// field directly.
        /// </summary>
        public void SetDirty(bool value)
        {
            if (Dirty != value)
            {
                Dirty = value;
                this.RaisePropertyChanged(ChangeKind.Dirty);
            }
        }
        #endregion

        #region Sizes
        /// <summary>Size of an arrow button (and the bar's thickness): the system scroll bar's.</summary>
        public int GetButtonSize()
        {
            return SystemInformation.VerticalScrollBarWidth;
        }

        /// <summary>Room left for the other bar in the corner where two bars meet.</summary>
        public int GetToggleDividerSize()
        {
            return SystemInformation.HorizontalScrollBarHeight;
        }

        /// <summary>Inset of a bar from its parent's client edge.</summary>
        public int GetBorderOffset()
        {
            return 0;
        }

        /// <summary>How far one wheel notch moves the value: the small change.</summary>
        public int GetWheelStep()
        {
            return SmallChange;
        }

        /// <summary>
        /// Short-named forwarders; each one returns exactly what the getter it calls returns.
        /// </summary>
        public int e() { return GetButtonSize(); }
        public int E() { return GetToggleDividerSize(); }
        public int F() { return GetBorderOffset(); }
        public int f() { return GetWheelStep(); }
        public int d() { return GetValue(); }
        public int h() { return GetPreviousValue(); }

        /// <summary>The same glyphs under the names SkinnedScrollBar and ArrowScrollBar use.</summary>
        protected void PaintArrowGlyph(Graphics g, Rectangle rc, GlyphHelper arrowGlyph, ArrowState drawState)
        {
            PaintArrowGlyph(g, rc, (ArrowGlyph)arrowGlyph, drawState);
        }

        /// <summary>
        /// The enum cast keeps the numeric value, so each member of this enum must have the same
        /// number as the ArrowGlyph member it stands for.
        /// </summary>
        protected void PaintArrowGlyph(Graphics g, Rectangle rc, global::Imaging.E arrowGlyph, ArrowState drawState)
        {
            PaintArrowGlyph(g, rc, (ArrowGlyph)arrowGlyph, drawState);
        }
        #endregion

        #region Help Methodss

        protected void OnValueChanged()
        {
            if (_valueChanged != null)
                _valueChanged(this, EventArgs.Empty);
        }

        protected void OnDragStarted()
        {
            if (_dragStarted != null)
                _dragStarted(this, EventArgs.Empty);
        }

        protected void OnDragEnded()
        {
            if (_dragEnded != null)
                _dragEnded(this, EventArgs.Empty);
        }

        /// <summary>
        /// For each registered bar under the same parent but of a different runtime type, marks
        /// both that bar and the given bar Dirty. Nothing is scanned when this bar has no parent,
        /// and bars of the same type are never marked.
        /// </summary>
        private void MarkSiblings(ScrollBarBase scrollBar)
        {
            foreach (ScrollBarBase control in _all)
            {
                if (ParentControl == null ||
                    control.ParentControl != scrollBar.ParentControl)
                    continue;

                // Bars of the same type are skipped, so two bars of one kind under one parent do
                // not mark each other.
                if (control.GetType() == scrollBar.GetType())
                    continue;
                control.Dirty = true;
                scrollBar.Dirty = true;
            }
        }

        private void ParentControl_SizeChanged(object sender, EventArgs e)
        {
            this.OnBarReset();
        }

        /// <summary>
        /// Turns a clamped value change into a button event. A drop in value raises the up button
        /// on SkinnedScrollBar and RaiseIncrementClicked on ArrowScrollBar; a rise raises the down
        /// button or RaiseDecrementClicked. Other bar types get nothing.
        /// </summary>
        private void SendRepeatingMessage()
        {
            SkinnedScrollBar skinnedScrollBar = this as SkinnedScrollBar;
            ArrowScrollBar arrowScrollBar = this as ArrowScrollBar;

            if (skinnedScrollBar != null)
            {
                if (PreviousValue > Value)
                    skinnedScrollBar.RaiseUpButtonClicked();
                else
                    skinnedScrollBar.RaiseDownButtonClicked();
            }
            else if (arrowScrollBar != null)
            {
                if (PreviousValue > Value)
                    arrowScrollBar.RaiseIncrementClicked();
                else
                    arrowScrollBar.RaiseDecrementClicked();
            }
        }

        /// <summary>
        /// Fill in background
        /// </summary>
        private void PaintDefaultArea(Graphics g)
        {
            // Fills the whole client area either through the theme or with the tiled static dither
            // bitmap.
            Rectangle rc = this.ClientRectangle;

            if (IsNativeRendering() && SettingsHelper.A() != 0)
            {
                // The handle is opened on first use and kept for later paints. DrawDefaultButton
                // and DrawDefaultThumb use it but never open it, so the background must be painted
                // first in a pass for them to have a handle.
                if (NativeThemeHandle == IntPtr.Zero)
                    NativeThemeHandle = SettingsHelper.A(this.Handle, "SCROLLBAR");

                // While the device context is held, the Graphics object must not draw; ReleaseHdc
                // below ends that period.
                IntPtr hDC = g.GetHdc();

                NativeRect rtMonitor = RectangleConverter.ToEdgeRectangle(rc);
                SettingsHelper.A(this.Handle, hDC, ref rtMonitor);

                SettingsHelper.A(NativeThemeHandle, hDC, 4, 0,
                    ref rtMonitor, ref rtMonitor);

                g.ReleaseHdc(hDC);
            }
            else
            {
                // The fallback tiles the shared dither bitmap that ColorChange builds from the
                // system colors.
                using (TextureBrush tb = new TextureBrush(_scrollbarDither,
                           WrapMode.Tile))
                {
                    g.FillRectangle(tb, rc);
                }
            }
        }

        internal bool IsNativeRendering()
        {
            // Native theming is used only when OsCapabilities.B() is true and GdiNative.D() is
            // false. The painters also check SettingsHelper.A() for a non-zero result.
            return OsCapabilities.B() && !GdiNative.D();
        }


        /// <summary>
        /// Draw the default arrow button
        /// </summary>
        private void DrawDefaultButton(Graphics g,
            Rectangle rc, ArrowGlyph arrowGlyph, ArrowState drawState)
        {
            // Chooses a themed arrow part from the bar type, glyph and state. If theming is
            // unavailable, it draws a system-colored button with the glyph.
            if (IsNativeRendering() && SettingsHelper.A() != 0)
            {
                IntPtr hDC = g.GetHdc();

                NativeRect rtMonitor = RectangleConverter.ToEdgeRectangle(rc);
                // The start value covers the normal state of a SkinnedScrollBar button that is not
                // Left.
                SCROLLBARPART sbPartCode = SCROLLBARPART.RIGHT_NORMAL;

                // SkinnedScrollBar buttons use the left/right parts, with Left mapped to LEFT and
                // every other glyph to RIGHT. Other bars use up/down parts, with Down mapped to
                // DOWN and every other glyph to UP.
                if (this is SkinnedScrollBar)
                {
                    if (arrowGlyph == ArrowGlyph.Left)
                    {
                        sbPartCode = SCROLLBARPART.LEFT_NORMAL;
                        if (drawState == ArrowState.Highlighted)
                            sbPartCode = SCROLLBARPART.LEFT_HOT;
                        else
                        {
                            if (drawState == ArrowState.Selected)
                                sbPartCode = SCROLLBARPART.LEFT_PRESSED;
                        }

                    }
                    else
                    {
                        if (drawState == ArrowState.Highlighted)
                            sbPartCode = SCROLLBARPART.RIGHT_HOT;
                        else
                        {
                            if (drawState == ArrowState.Selected)
                                sbPartCode = SCROLLBARPART.RIGHT_PRESSED;
                        }
                    }
                }
                else
                {
                    if (arrowGlyph == ArrowGlyph.Down)
                    {
                        sbPartCode = SCROLLBARPART.DOWN_NORMAL;
                        if (drawState == ArrowState.Highlighted)
                            sbPartCode = SCROLLBARPART.DOWN_HOT;
                        else
                        {
                            if (drawState == ArrowState.Selected)
                                sbPartCode = SCROLLBARPART.DOWN_PRESSED;
                        }

                    }
                    else
                    {
                        sbPartCode = SCROLLBARPART.UP_NORMAL;
                        if (drawState == ArrowState.Highlighted)
                            sbPartCode = SCROLLBARPART.UP_HOT;
                        else
                        {
                            if (drawState == ArrowState.Selected)
                                sbPartCode = SCROLLBARPART.UP_PRESSED;
                        }
                    }
                }

                SettingsHelper.A(NativeThemeHandle, hDC, 1, (int)sbPartCode,
                    ref rtMonitor, ref rtMonitor);

                g.ReleaseHdc(hDC);
            }
            else
            {
                using (Brush backBrush = new SolidBrush(SystemColors.Control))
                {
                    g.FillRectangle(backBrush, rc);
                }

                // A pressed button shows its glyph shifted one pixel right and down inside a flat
                // ControlDark frame.
                if (drawState == ArrowState.Selected)
                {
                    using (Brush arrowBrush =
                               new SolidBrush(SystemColors.ControlText))
                    {
                        Rectangle r = new Rectangle(rc.Left + 1, rc.Top + 1,
                            rc.Width, rc.Height);

                        BitmapUtility.A(g, r, 7, 4, arrowGlyph, arrowBrush);
                    }
                    g.DrawRectangle(SystemPens.ControlDark, rc.Left, rc.Top,
                        rc.Width - 1, rc.Height - 1);
                }
                else
                {
                    using (Brush arrowBrush =
                               new SolidBrush(SystemColors.ControlText))
                    {
                        BitmapUtility.A(g, rc, 7, 4, arrowGlyph, arrowBrush);
                    }
                    // The unpressed button gets its glyph in place plus the BitmapUtility.A(g, rc,
                    // true) drawing.
                    BitmapUtility.A(g, rc, true);
                }
            }
        }

        /// <summary>
        /// Fill in thumb area with default setting
        /// </summary>
        private void DrawDefaultThumb(Graphics g, ArrowState drawState)
        {
            Rectangle rc = GetTrackRectangle();

            // Widens the thumb by one pixel on each side along the bar's length. For example, a
            // 14x40 thumb on a non-skinned bar becomes 14x42, starting one pixel higher.
            if (this is SkinnedScrollBar)
                rc.Inflate(1, 0);
            else
                rc.Inflate(0, 1);

            if (IsNativeRendering() && SettingsHelper.A() != 0)
            {
                // SkinnedScrollBar draws the Trackbar part and other bars the Thumb part. The
                // state sent is the ArrowState number plus one.
                ScrollBarPart sbPartcode = ScrollBarPart.Thumb;
                if (this is SkinnedScrollBar)
                    sbPartcode = ScrollBarPart.Trackbar;

                IntPtr hDC = g.GetHdc();

                NativeRect rtMonitor = RectangleConverter.ToEdgeRectangle(rc);
                SettingsHelper.A(NativeThemeHandle, hDC, (int)sbPartcode, (int)drawState + 1,
                    ref rtMonitor, ref rtMonitor);

                g.ReleaseHdc(hDC);
            }
            else
            {
                using (Brush backBrush = new SolidBrush(SystemColors.Control))
                {
                    g.FillRectangle(backBrush, rc);
                }

                BitmapUtility.A(g, rc, true);
            }
        }

        #endregion

        #region Static Data
        /// <summary>
        /// Rebuilds the one shared dither bitmap from the static pattern in two calls: the first
        /// result is passed into the second call, each with one key color and a system color.
        /// Because the bitmap is static, this affects every bar at once.
        /// </summary>
        private static void ColorChange()
        {
            _scrollbarDither = BitmapUtility.A(_scrollbarPattern,
                                   Color.FromArgb(0, 0, 0), SystemColors.Control);
            _scrollbarDither = BitmapUtility.A(_scrollbarDither,
                                   Color.FromArgb(255, 0, 255, 255), SystemColors.Window);
        }
        #endregion

        #region Events
        /// <summary>
        /// Synchronized makes each add or remove lock on this instance, so concurrent subscriptions
        /// to one bar do not overwrite each other.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddValueChanged(EventHandler value)
        {
            _valueChanged += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveValueChanged(EventHandler value)
        {
            _valueChanged -= value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddDragStarted(EventHandler value)
        {
            _dragStarted += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveDragStarted(EventHandler value)
        {
            _dragStarted -= value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddDragEnded(EventHandler value)
        {
            _dragEnded += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveDragEnded(EventHandler value)
        {
            _dragEnded -= value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddPropertyChanged(PropertyChangedHandler value)
        {
            _propertyChangedEvent += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemovePropertyChanged(PropertyChangedHandler value)
        {
            _propertyChangedEvent -= value;
        }
        #endregion

        #region Local Variables

        /// <summary>
        /// Registry of every bar built and not yet disposed. Bars are added in Initialize and
        /// removed in Dispose(true), and MarkSiblings scans the list.
        /// </summary>
        private static ArrayList _all = new ArrayList();

        #endregion

        #region Constants

        /// <summary>
        /// Static field initializers run before the static constructor, so this pattern is already
        /// loaded when ColorChange first builds the dither bitmap from it.
        /// </summary>
        private static Bitmap _scrollbarPattern = ResourceLoader.dgs(
        typeof(ScrollBarBase), "SharpLibrary.Resources.Controls", "Pattern");

        /// <summary>
        /// Null until the static constructor runs ColorChange. After that it is replaced on each
        /// system color change.
        /// </summary>
        private static Bitmap _scrollbarDither;

        #endregion
        /// <summary>
        /// Builds the dither bitmap once per process, before any bar can paint its default track.
        /// </summary>
        static ScrollBarBase()
        {
            ColorChange();
        }

    }
}

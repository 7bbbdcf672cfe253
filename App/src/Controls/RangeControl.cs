/*
 * Holds an integer value clamped between Minimum and Maximum and paints it as a slider: first a
 * track, then a thumb frame taken from an image strip. The track is drawn through a cached native
 * theme handle when the orientation is horizontal and the GdiNative check passes. Otherwise it is
 * drawn from Picture with a three-slice stretch. SkinnedSlider instances get horizontal layouts
 * and other controls get vertical ones. A value change refreshes the cached thumbPosition from the
 * virtual GetThumbOffset; PaintOverlay turns that position into hotRegion, which OnMouseEnter then
 * tests. Public setters invalidate on a change, so the next paint shows it.
 */
namespace App.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The layout code below branches on whether the instance is a SkinnedSlider, while
    /// PaintBackground branches on Orientation, so the two choices are independent of each other.
    /// </summary>
    [ToolboxItem(false), DefaultEvent("ValueChange")]
    public class RangeControl : Control
    {
        // Fields
        protected ImageStrip backgroundImage = null;
        protected Image defaultBitmap = null;
        protected ImageStrip defaultImage = null;
        /// <summary>
        /// Track bitmap for the picture path. When it is null and the themed path is not taken,
        /// nothing is drawn at all, not even BackColor.
        /// </summary>
        protected Bitmap picture = null;
        /// <summary>
        /// The Value setter clamps it into minimum..maximum as they stand at the time of that call.
        /// </summary>
        protected int currentValue = 0;
        protected int previousValue = 0;
        protected int minimum = 0;
        protected int maximum = 100;
        protected bool autoScale = false;
        /// <summary>
        /// Centre of the thumb along the track in client pixels. It is refreshed from
        /// GetThumbOffset on value changes, on handle creation and on paints made outside capture.
        /// </summary>
        protected int thumbPosition = 0;
        protected int trackOffset = 0;
        /// <summary>
        /// Cast to int as the frame index into the thumb strip, so the order of the enum must match
        /// the frame order of the strip.
        /// </summary>
        protected ArrowState hotState = ArrowState.Normal;
        /// <summary>
        /// Thumb bounds computed by the last PaintOverlay. OnMouseEnter tests against it, so it
        /// reflects the layout of the most recent paint.
        /// </summary>
        protected Rectangle hotRegion = Rectangle.Empty;
        private EventHandler valueChanged;
        private ControlOrientation orientation = ControlOrientation.Vertical;
        /// <summary>
        /// Theme handle, opened lazily on the first themed paint and released on a theme change or
        /// at finalization.
        /// </summary>
        internal IntPtr trackBarHandle = IntPtr.Zero;
        /// <summary>
        /// Sets the track thickness on the themed path and is the unit used by GetThumbWidth and
        /// GetThumbHeight.
        /// </summary>
        private int thumbSize = 4;
        private PropertyChangedHandler12 propertyChanged;

        // Events
        public event EventHandler ValueChanged
        {
            // Synchronized locks the instance during add and remove, so concurrent subscriptions
            // cannot overwrite each other's combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.valueChanged = (EventHandler) Delegate.Combine(this.valueChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.valueChanged = (EventHandler) Delegate.Remove(this.valueChanged, value);
            }
        }

        public event PropertyChangedHandler12 PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.propertyChanged = (PropertyChangedHandler12) Delegate.Combine(this.propertyChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.propertyChanged = (PropertyChangedHandler12) Delegate.Remove(this.propertyChanged, value);
            }
        }

        // Methods
        public RangeControl()
        {
            // The styles are set before any handle exists, so the first paint already uses owner
            // drawing and double buffering.
            this.InitializeStyles();
        }

        private void InitializeStyles()
        {
            // Opaque together with AllPaintingInWmPaint means every paint must fill the whole
            // client area. Both track painters fill it with BackColor first.
            base.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        ~RangeControl()
        {
            // The finalizer releases the theme handle when the control is collected without a
            // theme change.
            if (this.trackBarHandle != IntPtr.Zero)
            {
                global::I.SettingsHelper.A(this.trackBarHandle);
            }
        }

        /// <summary>
        /// Passes on which property changed. The painters read the new values on the repaint that
        /// follows.
        /// </summary>
        protected virtual void RaisePropertyChanged(PropertyKind3 property)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, property);
            }
            // Every property change repaints, whether or not anyone handles the event.
            base.Invalidate();
        }

        protected virtual void RaiseValueChanged()
        {
            if (this.valueChanged != null)
            {
                this.valueChanged(this, EventArgs.Empty);
            }
            // The Value setter has already invalidated, and the two requests merge into one
            // pending paint.
            base.Invalidate();
        }

        protected virtual void PaintBackground(Graphics g)
        {
            Rectangle clientRectangle = base.ClientRectangle;
            // The themed track part is chosen by SkinnedSlider type, not by Orientation, so a
            // horizontal control that is not a SkinnedSlider gets the vertical track part.
            if ((this.orientation == ControlOrientation.Horizontal) && global::j.GdiNative.c())
            {
                this.DrawThemedTrack(g, clientRectangle);
            }
            else
            {
                this.DrawPictureTrack(g, clientRectangle);
            }
        }

        /// <summary>
        /// Draws the thumb: the frame of the tracker strip for the hot state (normal, hot, pressed,
        /// disabled), centred on thumbPosition along the track (x for the horizontal SkinnedSlider,
        /// y otherwise) and across it. Its bounds are the hotRegion the mouse handlers test.
        /// </summary>
        protected virtual void PaintOverlay(Graphics g)
        {
            // Clearing hotRegion here makes the hit test in OnMouseEnter fail, so no hot state can
            // be set while there is no thumb.
            if (this.backgroundImage == null || this.backgroundImage.Count == 0)
            {
                this.hotRegion = Rectangle.Empty;
                return;
            }
            // Away from a drag the thumb follows the value (and a new size).
            if (!base.Capture)
            {
                this.thumbPosition = this.GetThumbOffset(this.currentValue);
            }
            // The thumb's size comes from the strip's frame size; ThumbSize plays no part in it
            // here.
            Size size = this.backgroundImage.ImageSize;
            Rectangle rc = base.ClientRectangle;
            if ((this as SkinnedSlider) != null)
            {
                // Example: a frame of 11 x 21, thumbPosition 50 and a client height of 30 give
                // (45, 4, 11, 21), centred on x 50 and centred vertically in the client.
                this.hotRegion = new Rectangle(this.thumbPosition - size.Width / 2, rc.Top + (rc.Height - size.Height) / 2, size.Width, size.Height);
            }
            else
            {
                this.hotRegion = new Rectangle(rc.Left + (rc.Width - size.Width) / 2, this.thumbPosition - size.Height / 2, size.Width, size.Height);
            }
            // A disabled control uses the Disabled frame whatever hotState holds.
            int frame = base.Enabled ? (int)this.hotState : (int)ArrowState.Disabled;
            if (frame >= this.backgroundImage.Count)
            {
                // A strip with fewer frames than the state index falls back to its first frame
                // instead of indexing past its end.
                frame = 0;
            }
            this.backgroundImage.DrawFrameInRect(g, this.hotRegion, frame);
        }

        protected virtual int GetThumbPosition(int position)
        {
            return 0;
        }

        /// <summary>
        /// The base maps every value to 0, so without an override the thumb is centred on the
        /// leading edge of the client and sits half outside it.
        /// </summary>
        protected virtual int GetThumbOffset(int _value)
        {
            return 0;
        }

        public int ThumbSize
        {
            get
            {
                return this.thumbSize;
            }
            set
            {
                // Values below 4 are ignored, so ThumbSize is never less than 4.
                if ((this.thumbSize != value) && (value >= 4))
                {
                    this.thumbSize = value;
                    this.RaisePropertyChanged(PropertyKind3.ThumbSize);
                }
            }
        }

        public ControlOrientation Orientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                if (this.orientation != value)
                {
                    this.orientation = value;
                    // Switching orientation moves PaintBackground between the themed track and the
                    // picture track. Thumb placement still follows the SkinnedSlider check.
                    this.RaisePropertyChanged(PropertyKind3.Orientation);
                }
            }
        }

        public int Value
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                // previousValue is set on every assignment, even one that changes nothing, so
                // PreviousValue equals Value after a no-op set.
                this.previousValue = this.currentValue;
                // Clamps to Minimum..Maximum. A change raises ValueChanged, and an equal value
                // raises nothing.
                if (value > this.maximum)
                {
                    // Example: with a range of 0..100, setting 150 stores 100. If Value was
                    // already 100, previousValue becomes 100 and nothing is raised or redrawn.
                    this.currentValue = this.maximum;
                }
                else if (value < this.minimum)
                {
                    this.currentValue = this.minimum;
                }
                else
                {
                    this.currentValue = value;
                }
                if (this.previousValue != this.currentValue)
                {
                    // The cached thumb offset is updated before ValueChanged handlers run, so they
                    // see the new position.
                    this.thumbPosition = this.GetThumbOffset(this.currentValue);
                    base.Invalidate();
                    this.RaiseValueChanged();
                }
            }
        }

        /// <summary>
        /// Read-only here. It changes through the Value setter, which saves the old value before
        /// clamping the new one.
        /// </summary>
        public int PreviousValue
        {
            get
            {
                return this.previousValue;
            }
        }

        /// <summary>
        /// Returning false keeps PreviousValue out of designer-generated code, since the property
        /// has no setter to replay.
        /// </summary>
        private bool ShouldSerializePreviousValue()
        {
            return false;
        }

        public int Minimum
        {
            get
            {
                return this.minimum;
            }
            set
            {
                // Minimum is kept strictly below Maximum and Maximum strictly above Minimum. A
                // setting that breaks this is ignored, and the current Value is not clamped again.
                if ((this.minimum != value) && (value < this.maximum))
                {
                    this.minimum = value;
                    this.RaisePropertyChanged(PropertyKind3.Minimum);
                }
            }
        }

        public int Maximum
        {
            get
            {
                return this.maximum;
            }
            set
            {
                // Example: with Minimum 0, setting Maximum to 0 or -5 is ignored. A Value of 80
                // stays 80 when Maximum later drops to 50.
                if ((this.maximum != value) && (value > this.minimum))
                {
                    this.maximum = value;
                    this.RaisePropertyChanged(PropertyKind3.Maximum);
                }
            }
        }

        /// <summary>
        /// Hides Control.BackgroundImage behind an ImageStrip. It holds the thumb frames that
        /// PaintOverlay draws, not a background, and the base property is left untouched.
        /// </summary>
        public new ImageStrip BackgroundImage
        {
            get
            {
                return this.backgroundImage;
            }
            set
            {
                if (this.backgroundImage != value)
                {
                    this.backgroundImage = value;
                    this.RaisePropertyChanged(PropertyKind3.BackgroundImage);
                }
            }
        }

        private bool ShouldSerializeBackgroundImage()
        {
            // This is a reference comparison, so a strip that is equal in content but is a
            // different instance still counts as changed and is serialized.
            return (this.backgroundImage != this.defaultImage);
        }

        private void ResetBackgroundImage()
        {
            // Goes through the setter, so a reset raises PropertyChanged and repaints when the
            // strip differs.
            this.BackgroundImage = this.defaultImage;
        }

        public Bitmap Picture
        {
            get
            {
                return this.picture;
            }
            set
            {
                if (this.picture != value)
                {
                    this.picture = value;
                    this.RaisePropertyChanged(PropertyKind3.Picture);
                }
            }
        }

        private bool ShouldSerializePicture()
        {
            return (((Image) this.picture) != this.defaultBitmap);
        }

        private void ResetPicture()
        {
            // defaultBitmap must be a Bitmap or null, or this cast throws InvalidCastException.
            this.Picture = (Bitmap) this.defaultBitmap;
        }

        public bool AutoScale
        {
            get
            {
                return this.autoScale;
            }
            set
            {
                if (this.autoScale != value)
                {
                    this.autoScale = value;
                    this.RaisePropertyChanged(PropertyKind3.AutoScale);
                }
            }
        }

        /// <summary>
        /// Only sets the baseline used for reset and serialization. It neither replaces the current
        /// strip nor raises PropertyChanged.
        /// </summary>
        internal ImageStrip DefaultImage
        {
            get
            {
                return this.defaultImage;
            }
            set
            {
                this.defaultImage = value;
            }
        }

        /// <summary>
        /// Like DefaultImage, this only moves the baseline that ShouldSerializePicture and
        /// ResetPicture compare against.
        /// </summary>
        internal Image DefaultBitmap
        {
            get
            {
                return this.defaultBitmap;
            }
            set
            {
                this.defaultBitmap = value;
            }
        }

        internal bool IsHorizontalThemed()
        {
            // Uses the same test as PaintBackground, so it is true exactly when the themed track
            // is attempted.
            return ((this.Orientation == ControlOrientation.Horizontal) && global::j.GdiNative.c());
        }

        // The same settings in the forms the sliders use: SkinnedSlider as properties, the
        // vertical slider as Set methods.
        /// <summary>The track picture (Picture).</summary>
        public Bitmap BackgroundBitmap
        {
            get { return this.Picture; }
            set { this.Picture = value; }
        }

        /// <summary>The thumb's strip (BackgroundImage).</summary>
        public ImageStrip TrackerImageList
        {
            get { return this.BackgroundImage; }
            set { this.BackgroundImage = value; }
        }

        public void SetBackgroundImage(Bitmap value) { this.Picture = value; }
        /// <summary>
        /// Sets the default bitmap, not Picture, so the drawn track stays the same until
        /// ResetPicture runs.
        /// </summary>
        public void SetImage(Image value) { this.DefaultBitmap = value; }
        public void SetTrackerImageList(ImageStrip value) { this.BackgroundImage = value; }
        internal void SetUseStandardThumb(ImageStrip value) { this.DefaultImage = value; }
        /// <summary>
        /// Goes through the Value setter, so its clamping and ValueChanged rules apply.
        /// </summary>
        public void SetValue(int value) { this.Value = value; }

        internal int GetThumbWidth()
        {
            // A SkinnedSlider gets a thumb 2 ThumbSize wide and other controls 6 ThumbSize wide.
            // GetThumbHeight uses the opposite factors. Both are capped to the client size.
            int delt = this.thumbSize * 6;
            if ((this as SkinnedSlider) != null)
            {
                delt = this.thumbSize * 2;
            }
            // Example: ThumbSize 4 on a control that is not a SkinnedSlider gives 24, which a
            // client 20 px wide caps to 20.
            if (delt > base.ClientRectangle.Width)
            {
                delt = base.ClientRectangle.Width;
            }
            return delt;
        }

        internal int GetThumbHeight()
        {
            int delt = this.thumbSize * 6;
            SkinnedSlider slider = this as SkinnedSlider;
            if (slider == null)
            {
                delt = this.thumbSize * 2;
            }
            // Example: a SkinnedSlider with ThumbSize 5 gives 30, which a client 17 px high caps
            // to 17.
            if (delt > base.ClientRectangle.Height)
            {
                delt = base.ClientRectangle.Height;
            }
            return delt;
        }

        private void DrawThemedTrack(Graphics g, Rectangle rc)
        {
            // The thickness starts at ThumbSize on both axes. Each branch then sets the other axis
            // to the full client size.
            int deltaX = this.thumbSize;
            int deltaY = this.thumbSize;
            SkinnedSlider slider = this as SkinnedSlider;
            if (slider != null)
            {
                if (deltaY > rc.Height)
                {
                    deltaY = rc.Height;
                }
                int posY = rc.Top;
                if (rc.Height > deltaY)
                {
                    // Example: a client height of 20 with ThumbSize 4 puts the band at Top + 8,
                    // giving (Left, Top + 8, Width, 4).
                    posY = rc.Top + ((rc.Height - deltaY) / 2);
                }
                deltaX = rc.Width;
                int posX = rc.Left;
                Rectangle rcDisplay = new Rectangle(posX, posY, deltaX, deltaY);
                if (this.trackBarHandle == IntPtr.Zero)
                {
                    // When the theme cannot be opened nothing is painted and the next paint tries
                    // again.
                    this.trackBarHandle = global::I.SettingsHelper.A(base.Handle, "TRACKBAR");
                    if (this.trackBarHandle == IntPtr.Zero)
                    {
                        return;
                    }
                }
                using (Brush brush = new SolidBrush(base.BackColor))
                {
                    g.FillRectangle(brush, rc.Left, rc.Top, rc.Width, rc.Height);
                }
                // Only the centred band gets the theme part, and the rest of the client keeps
                // BackColor.
                global::I.SettingsHelper.A(this.trackBarHandle, g, rcDisplay, ThemePart.Track);
            }
            else
            {
                if (deltaX > rc.Width)
                {
                    deltaX = rc.Width;
                }
                int posX = rc.Left;
                if (rc.Width > deltaX)
                {
                    // Example: a client width of 30 with ThumbSize 4 gives a 4 px column at Left +
                    // 13 that runs the full height.
                    posX = rc.Left + ((rc.Width - deltaX) / 2);
                }
                deltaY = rc.Height;
                int posY = rc.Top;
                Rectangle rcDisplay = new Rectangle(posX, posY, deltaX, deltaY);
                if (this.trackBarHandle == IntPtr.Zero)
                {
                    this.trackBarHandle = global::I.SettingsHelper.A(base.Handle, "TRACKBAR");
                    if (this.trackBarHandle == IntPtr.Zero)
                    {
                        return;
                    }
                }
                using (Brush brush = new SolidBrush(base.BackColor))
                {
                    g.FillRectangle(brush, rc.Left, rc.Top, rc.Width, rc.Height);
                }
                global::I.SettingsHelper.A(this.trackBarHandle, g, rcDisplay, ThemePart.TrackVertical);
            }
        }

        private void DrawPictureTrack(Graphics g, Rectangle rc)
        {
            if (this.picture != null)
            {
                int picWidth = this.picture.Size.Width;
                int picHeight = this.picture.Size.Height;
                SkinnedSlider slider = this as SkinnedSlider;
                int posY = rc.Top;
                int posX = rc.Left;
                if (slider != null)
                {
                    if (rc.Height > picHeight)
                    {
                        // The picture is centred vertically only when the client is taller than
                        // it. Otherwise it starts at Top and the part below the client is clipped.
                        posY = rc.Top + ((rc.Height - picHeight) / 2);
                        picWidth = rc.Width;
                    }
                }
                else
                {
                    if (rc.Width > picWidth)
                    {
                        posX = rc.Left + ((rc.Width - picWidth) / 2);
                        picHeight = rc.Height;
                    }
                }
                using (Brush brush = new SolidBrush(base.BackColor))
                {
                    g.FillRectangle(brush, rc.Left, rc.Top, rc.Width, rc.Height);
                }
                Image image = this.picture;
                // Three-slice stretch keeps the 10 px ends unscaled and stretches only the middle.
                // It assumes the picture and the client rectangle are larger than 20 px along the
                // stretch axis.
                if (slider != null)
                {
                    // Example: a client of 200 x 30 and a picture of 100 x 10 give posY 10. The
                    // caps sit at x 0 and x 190, and source columns 10 to 90 are stretched to 180
                    // px between them.
                    g.DrawImage(image, new Rectangle(posX, posY, 10, picHeight), 0, 0, 10, picHeight, GraphicsUnit.Pixel);
                    g.DrawImage(image, new Rectangle(posX + 10, posY, rc.Width - 20, picHeight), 10, 0, image.Width - 20, picHeight, GraphicsUnit.Pixel);
                    g.DrawImage(image, new Rectangle(rc.Right - 10, posY, 10, picHeight), image.Width - 10, 0, 10, picHeight, GraphicsUnit.Pixel);
                }
                else
                {
                    g.DrawImage(image, new Rectangle(posX, posY, picWidth, 10), 0, 0, picWidth, 10, GraphicsUnit.Pixel);
                    // The vertical version of the same stretch: 10 px caps at top and bottom, with
                    // source rows 10 to Height - 10 stretched to the client height minus 20.
                    g.DrawImage(image, new Rectangle(posX, posY + 10, picWidth, rc.Height - 20), 0, 10, picWidth, image.Height - 20, GraphicsUnit.Pixel);
                    g.DrawImage(image, new Rectangle(posX, rc.Bottom - 10, picWidth, 10), 0, image.Height - 10, picWidth, 10, GraphicsUnit.Pixel);
                }
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The thumb offset is computed again once a handle exists, since overrides can depend
            // on the control's size.
            this.thumbPosition = this.GetThumbOffset(this.currentValue);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Point pt = Control.MousePosition;
            pt = base.PointToClient(pt);
            // The hot state is set only on entry inside the thumb. This class tracks no mouse
            // moves, so moving onto the thumb later does not make it hot.
            if (this.hotRegion.Contains(pt))
            {
                this.hotState = ArrowState.Hot;
                base.Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.hotState = ArrowState.Normal;
            base.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // base.OnPaint raises Paint first, so anything Paint handlers draw can be covered by
            // the track's BackColor fill.
            base.OnPaint(pe);
            this.PaintBackground(pe.Graphics);
            this.PaintOverlay(pe.Graphics);
        }

        protected override void ScaleCore(float dx, float dy)
        {
            // With AutoScale off, scaling requests are dropped and the control keeps its size and
            // location.
            if (this.autoScale)
            {
                base.ScaleCore(dx, dy);
            }
        }

        protected override void WndProc(ref Message message)
        {
            int msg;
            // When this check fails the message is dropped without reaching the base handler.
            if (!global::Imaging.BitmapUtility.A(this))
            {
                return;
            }
            // The base handler runs first, so the theme-change cleanup happens after the message's
            // default processing.
            base.WndProc(ref message);
            // 0x31A is WM_THEMECHANGED. The cached theme handle is closed so the next paint opens
            // it again for the new theme.
            if (((msg = message.Msg) == 0x31a) && (this.trackBarHandle != IntPtr.Zero))
            {
                global::I.SettingsHelper.A(this.trackBarHandle);
                this.trackBarHandle = IntPtr.Zero;
            }
        }
    }
}

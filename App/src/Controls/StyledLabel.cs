using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
	/// <summary>
	/// Label control that supports a 3D text effect, vertical text, a gradient
	/// background and an animated image or an image taken from an image strip.
	/// Label control exposes a series of properties and a property change
	/// notification to enable easy customizations.
	/// Label control has a property enabling user to AutoSize the label to its text.
	/// </summary>
	[DefaultEvent("PropertyChange"), DefaultProperty("Text")]
	[ToolboxItem(true)]
	public class StyledLabel : BorderedControl
    {
        /// <summary>
        /// Property Change
        /// </summary>
        private PropertyChangeHandler _propertyChange;

        /// <summary>
        /// Adds a property change handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddPropertyChange(PropertyChangeHandler value)
        {
            _propertyChange += value;
        }

        /// <summary>
        /// Removes a property change handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemovePropertyChange(PropertyChangeHandler value)
        {
            _propertyChange -= value;
        }

        /// <summary>
        /// Animated Image
        /// </summary>
        private System.Drawing.Image _animatedImage = null;

        /// <summary>
        /// ImageAlign in the control
        /// </summary>
        private ContentAlignment _imageAlign = ContentAlignment.MiddleCenter;

        /// <summary>
        /// Image strip for the image in the control.
        /// If an image strip is present and the index is valid then
        /// the image is taken from the strip.
        /// </summary>
        private ImageStrip _animatedImageList = null;

        /// <summary>
        /// Image index of the current image in the image strip
        /// </summary>
        private int _animatedImageListIndex = -1;

        /// <summary>
        /// Image Padding
        /// </summary>
        private int _imagePadding = 4;

        /// <summary>
        /// TextAlignment of the Text if Label is not in AutoSize mode
        /// </summary>
        private ContentAlignment _textAlign = ContentAlignment.TopLeft;

        /// <summary>
        /// Text Padding
        /// </summary>
        private int _textPadding = 4;

        /// <summary>
        /// Text effect
        /// </summary>
        private EffectKind _textEffect = EffectKind.None;

        /// <summary>
        /// Text direction
        /// </summary>
        private ThemePart _textDirection = ThemePart.Horizontal;

        /// <summary>
        /// Rotation used for vertical text
        /// </summary>
        private RotationKind _rotation = RotationKind.CounterClockwise;

        /// <summary>
        /// Color of the text when the label is disabled
        /// </summary>
        private Color _disabledColor = SystemColors.GrayText;

        /// <summary>
        /// Primary Color of the 3D text
        /// </summary>
        private Color _primaryColor = Color.Black;

        /// <summary>
        /// Shadow Color of the 3D text
        /// </summary>
        private Color _shadowColor = Color.Gray;

        /// <summary>
        /// TextSizing
        /// </summary>
        private bool _TextSizing = false;

        /// <summary>
        /// Text Sizing Margin
        /// Padding
        /// </summary>
        private Size _TextSizingPadding = Size.Empty;

        /// <summary>
        /// True while the image is being animated
        /// </summary>
        private bool _animating = false;

        /// <summary>
        /// Background Color is more a combination of two Colors, 
        /// User should be able to specify color so dynamically.
        /// </summary>
        private Color _BeginColor = Color.Empty;

        /// <summary>
        /// EndColor of background
        /// </summary>
        private Color _EndColor = Color.Empty;

        /// <summary>
        /// Linear Gradient Mode
        /// </summary>
        private System.Drawing.Drawing2D.LinearGradientMode _GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;

        /// <summary>
        /// Follow the system disabled text color
        /// </summary>
        private bool _useSystemDisabledColor = true;

        /// <summary>
        /// Accelerator Key Configurable
        /// </summary>
        private bool _IsAccelerator = true;

        /// <summary>
        /// Designer Width of the Label
        /// </summary>
        private int _designerWidth = -1;

        /// <summary>
        /// Designer Height of the Label
        /// </summary>
        private int _designerHeight = -1;

        /// <summary>
        /// Instantiate a new Label
        /// </summary>
        public StyledLabel()
		{
			// Custom painting draws background, image and text itself, and double buffering keeps
			// animated frames from flickering. Transparent back colors only work with this style
			// set.
			SetStyle(ControlStyles.AllPaintingInWmPaint |
				ControlStyles.UserPaint |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.ResizeRedraw |
				ControlStyles.DoubleBuffer,
				true);

			// A label does not take focus by default. Mnemonics move focus to the next control in
			// ProcessMnemonic instead.
			this.TabStopEnabled = false;
            
            // Remember the starting size as the manual size, so that turning AutoSize off later
            // can restore it.
            _designerWidth = Width;
            _designerHeight = Height;
        }

        #region Protected Mehtods
        /// <summary>
        /// OnSystemColorsChanged
        /// </summary>
        /// <param name="e">e as EventArgs</param>
        protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);
			if (_useSystemDisabledColor)
				_disabledColor = SystemColors.GrayText;
		}

        /// <summary>
        /// Overriden OnPaint to draw the whole control afreash by drawing
        /// Background, Image and Text.
        /// </summary>
        /// <param name="pe">pe as PaintEventArgs</param>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// A zero or negative size would make the vertical path create a bitmap with no area,
			// which GDI+ rejects, so painting stops here.
			if (Width <= 0 || Height <= 0)
				return;

			Graphics g = pe.Graphics;

			this.DoPaint(g);

			base.OnPaint(pe);

		}

        protected override void OnPaintBackground(PaintEventArgs pevent) 
        {
            // Clearing with a transparent color would paint black over the parent, so a
            // transparent label leaves the background to the base class.
            if (BackColor != Color.Transparent)
            {
                Color color = this.BackColor;
                pevent.Graphics.Clear(color);
            }

            base.OnPaintBackground(pevent);
        }

		/// <summary>
		/// Process Accelerator key on the label
		/// and shift focus to the next control
		/// </summary>
		/// <param name="charCode">charCode as char</param>
		/// <returns>true on success false on failure</returns>
		protected override bool ProcessMnemonic(char charCode)
		{
			// The key is only handled when mnemonics are on, the character matches the '&' letter
			// in Text, and the label can act. Returning true means the key was used, even when no
			// next control could be selected.
			if (_IsAccelerator && IsMnemonic(charCode, this.Text) && this.IsEffectivelyEnabled())
			{
				Control parent = this.Parent;
				if (parent != null && parent.SelectNextControl(this, true, false, true, false))
				{
					// SelectNextControl can move the selection inside a container that does not
					// have focus yet, so the parent is focused as well.
					if (!parent.ContainsFocus)
					{
						parent.Focus();
					}
				}
				return true;
			}
			return false;
		}

        /// <summary>
        /// OnSetBoundsCore to make the Control change to user changed size and also
        /// adjust to the size of text.
        /// </summary>
        /// <param name="x">x as int</param>
        /// <param name="y">y as int</param>
        /// <param name="width">width as int</param>
        /// <param name="height">height as int</param>
        /// <param name="specified">specified as BoundsSpecified</param>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// While AutoSize is on, the size comes from the text, so the manual size is not
			// overwritten by that sizing.
			if ((specified & BoundsSpecified.Height) != BoundsSpecified.None && !_TextSizing)
			{
				_designerHeight = height;
			}

            if ((specified & BoundsSpecified.Width) != BoundsSpecified.None && !_TextSizing)
            {
                _designerWidth = width;
            }

			Rectangle bounds = this.Bounds;

			// With AutoSize on, any new width or height is replaced by the measured text size. A
			// value equal to the current bounds passes through unchanged.
			if (_TextSizing && height != bounds.Height)
			{
				height = PreferredHeight;
			}

			if (_TextSizing && width != bounds.Width)
			{
				// GetBorderInset hides a base member and returns the measured text width, not a
				// border value.
				width = GetBorderInset;
			}
			base.SetBoundsCore(x, y, width, height, specified);

		}

        /// <summary>
        /// On any Property value change invalidate the control to 
        /// draw the control afresh using new property
        /// </summary>
        /// <param name="property"></param>
		protected virtual void OnPropertyChanged(PropertyKind4 property)
		{
            // Handlers run before the redraw is queued, so a handler can change more properties in
            // the same paint.
            if (_propertyChange != null)
            {
                _propertyChange(this, property);
            }
			    
            // Force redraw
			Invalidate();
		}

        #endregion

        #region Properties

        /// <summary>
        /// Rotation of the vertical text
        /// </summary>
        public RotationKind Rotation
        {
            get
            {
                return this._rotation;
            }

            set
            {
                if (_rotation != value)
                {
                    _rotation = value;

                    OnPropertyChanged(PropertyKind4.Rotation);
                }
            }
        }

        /// <summary>
        /// Get or Set Text Direction
        /// </summary>
        public ThemePart TextDirection
        {
            get
            {
                return this._textDirection;
            }

            set
            {
                if (_textDirection != value)
                {
                    _textDirection = value;
                    // Switching between horizontal and vertical swaps width and height, so a
                    // 100x23 label becomes 23x100 and the text keeps its length along the new
                    // axis.
                    SwapBounds();
                    OnPropertyChanged(PropertyKind4.TextDirection);
                }
            }
        }

        /// <summary>
        /// Primary Color for 3D Text
        /// </summary>
        public Color PrimaryColor
        {
            get
            {
                return this._primaryColor;
            }

            set
            {
                if (_primaryColor != value)
                {
                    _primaryColor = value;

                    OnPropertyChanged(PropertyKind4.PrimaryColor);
                }
            }
        }

        /// <summary>
        /// The designer calls ShouldSerializeX and ResetX by name through reflection, so these stay
        /// private but must keep their names.
        /// </summary>
        private bool ShouldSerializePrimaryColor()
        {
            return _primaryColor != Color.Black;
        }

        private void ResetPrimaryColor()
        {
            // Reset writes the field directly and skips the change event and the redraw, unlike
            // the Reset methods that go through the property.
            _primaryColor = Color.Black;
        }

        /// <summary>
        /// Shadow Color for 3D Text
        /// </summary>
        public Color ShadowColor
        {
            get
            {
                return this._shadowColor;
            }

            set
            {
                if (_shadowColor != value)
                {
                    _shadowColor = value;

                    OnPropertyChanged(PropertyKind4.ShadowColor);
                }
            }
        }

        private bool ShouldSerializeShadowColor()
        {
            return _shadowColor != Color.Gray;
        }

        private void ResetShadowColor()
        {
            _shadowColor = Color.Gray;
        }

        /// <summary>
        /// Get Set Text Effect
        /// </summary>
        public EffectKind TextEffect
        {
            get
            {
                return this._textEffect;
            }

            set
            {
                if (_textEffect != value)
                {
                    _textEffect = value;

                    OnPropertyChanged(PropertyKind4.TextEffect);
                }
            }
        }

        /// <summary>
        /// Background Color Begin,
        /// Always Paint control with background color since derived
        /// from control directly and therefore no inherited background 
        /// color paint
        /// </summary>
        public Color GradientStart
        {
            get
            {
                return this._BeginColor;
            }

            set
            {
                if (_BeginColor != value)
                {
                    _BeginColor = value;

                    OnPropertyChanged(PropertyKind4.GradientStart);
                }
            }
        }

        /// <summary>
        /// Color.Empty means no gradient is set. Both ends must be non-empty before a gradient is
        /// painted.
        /// </summary>
        private bool ShouldSerializeGradientStart()
        {
            return _BeginColor != Color.Empty;
        }

        private void ResetGradientStart()
        {
            this.GradientStart = Color.Empty;
        }
        /// <summary>
        /// Background Color End 
        /// </summary>
        public Color GradientEnd
        {
            get
            {
                return this._EndColor;
            }

            set
            {
                if (_EndColor != value)
                {
                    _EndColor = value;

                    OnPropertyChanged(PropertyKind4.GradientEnd);
                }
            }
        }

        private bool ShouldSerializeGradientEnd()
        {
           return  _EndColor != Color.Empty;
        }

        private void ResetGradientEnd()
        {
            this.GradientEnd = Color.Empty;
        }        
        /// <summary>
        /// Get Set Linear Gradient Mode
        /// </summary>
        public System.Drawing.Drawing2D.LinearGradientMode GradientMode
        {
            get
            {
                return this._GradientMode;
            }

            set
            {
                if (_GradientMode != value)
                {
                    _GradientMode = value;
                    OnPropertyChanged(PropertyKind4.GradientMode);
                }
            }
        }

        /// <summary>
        /// Padding of the text within the control when auto sized
        /// </summary>
        public new Size Padding
        {
            get
            {
                return _TextSizingPadding;
            }

            set
            {
                if (_TextSizingPadding != value)
                {
                    _TextSizingPadding = value;
                    // Padding changes the measured size, so the control is resized before
                    // listeners are told about the change.
                    ChangeDesignerSize();

                    OnPropertyChanged(PropertyKind4.Padding);
                }
            }
        }

        private bool ShouldSerializePadding()
        {
            return _TextSizingPadding != Size.Empty; 
        }

        private void ResetPadding()
        {
            this.Padding = Size.Empty;
        }

        /// <summary>
        /// Auto Size the Control based on Text so that System can 
        /// adjust control to text or text to control
        /// </summary>
        public new bool AutoSize
        {
            get
            {
                return this._TextSizing;
            }

            set
            {
                if (_TextSizing != value)
                {
                    _TextSizing = value;
                    // Turning AutoSize on resizes to the text. Turning it off restores the stored
                    // manual size.
                    ChangeDesignerSize();

                    OnPropertyChanged(PropertyKind4.AutoSize);
                }
            }
        }

        /// <summary>
        /// Preferred width of the label
        /// </summary>
        public new virtual int GetBorderInset
        {
            get
            {
                // The width is measured again on every read, which creates a Graphics in the
                // vertical AutoSize case.
                return MeasureWidth();
            }
        }

        /// <summary>
        /// Preferred height of the label
        /// </summary>
        public virtual int PreferredHeight
        {
            get
            {
                return MeasureHeight();
            }
        }

        /// <summary>
        /// Text of the label; resizes the label and
        /// raises the property change
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    // Resize before the event so listeners see the size that fits the new text.
                    this.ChangeDesignerSize();

                    OnPropertyChanged(PropertyKind4.Text);
                }
            }
        }

        /// <summary>
        /// Is Accelerator enabled
        /// </summary>
        public bool UseMnemonic
        {
            get
            {
                return this._IsAccelerator;
            }

            set
            {
                if (_IsAccelerator != value)
                {
                    _IsAccelerator = value;
                    OnPropertyChanged(PropertyKind4.UseMnemonic);
                }
            }
        }

        /// <summary>
        /// Text Color because Enable = false colors could not
        /// be custom defined
        /// </summary>
        public Color DisabledColor
        {
            get
            {
                return this._disabledColor;
            }

            set
            {
                if (_disabledColor != value)
                {
                    _disabledColor = value;

                    OnPropertyChanged(PropertyKind4.DisabledColor);
                }
            }
        }

        private bool ShouldSerializeDisabledColor()
        {
            return _disabledColor != SystemColors.GrayText; 
        }

        private void ResetDisabledColor()
        {
            DisabledColor= SystemColors.GrayText;
        }

        /// <summary>
        /// Text Padding
        /// </summary>
        public int TextPadding
        {
            get
            {
                return this._textPadding;
            }

            set
            {
                if (_textPadding != value)
                {
                    // Negative values are ignored without an error, and the old padding stays in
                    // effect.
                    if (value >= 0)
                    {
                        _textPadding = value;
                        OnPropertyChanged(PropertyKind4.TextPadding);
                    }
                }
            }
        }

        /// <summary>
        /// Text Alignment
        /// </summary>
        public ContentAlignment TextAlign
        {
            get
            {
                return this._textAlign;
            }

            set
            {
                if (_textAlign != value)
                {
                    _textAlign = value;
                    OnPropertyChanged(PropertyKind4.TextAlign);
                }
            }
        }

        /// <summary>
        /// Image Padding
        /// </summary>
        public int ImageSpacing
        {
            get
            {
                return this._imagePadding;
            }

            set
            {
                if (_imagePadding != value)
                {
                    if (value >= 0)
                    {
                        _imagePadding = value;
                        OnPropertyChanged(PropertyKind4.ImageSpacing);
                    }
                }
            }
        }

        /// <summary>
        /// Get Set Image Strip
        /// </summary>
        public ImageStrip ImageList
        {
            get
            {
                return this._animatedImageList;
            }

            set
            {
                // Any index is kept as given. DoPaintImage checks it against Count at paint time,
                // so setting the strip and the index in either order works.
                if (this._animatedImageList != value)
                {
                    this._animatedImageList = value;
                    OnPropertyChanged(PropertyKind4.ImageList);
                }
            }
        }

        /// <summary>
        /// Image Index in the image strip
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return this._animatedImageListIndex;
            }

            set
            {
                if (_animatedImageListIndex != value)
                {
                    this._animatedImageListIndex = value;
                    OnPropertyChanged(PropertyKind4.ImageIndex);
                }
            }
        }

        /// <summary>
        /// Image Alignment
        /// </summary>
        public ContentAlignment ImageAlign
        {
            get
            {
                return this._imageAlign;
            }

            set
            {
                if (_imageAlign != value)
                {
                    _imageAlign = value;
                    OnPropertyChanged(PropertyKind4.ImageAlign);
                }
            }
        }

        /// <summary>
        /// Animated Image
        /// </summary>
        public System.Drawing.Image Picture
        {
            get
            {
                return this._animatedImage;
            }

            set
            {
                if (this._animatedImage != value)
                {
                    // Stop Animating Image first
                    UpdateAnimatedImageByForce();
                    // Set new animated image
                    this._animatedImage = value;

                    // A null picture only clears the old one. Animation starts again only for a
                    // new image, and only while the label is visible and enabled.
                    if (this._animatedImage != null)
                    {
                        // Force Start animating Image
                        UpdateAnimatedImage();
                    }

                    OnPropertyChanged(PropertyKind4.Picture);
                }
            }
        }

        /// <summary>
        /// True/false to allow the Label to receive the focus.
        /// </summary>
        public bool TabStopEnabled
        {
            get
            {
                return base.TabStop;
            }

            set
            {
                base.TabStop = value;
            }
        }
        #endregion

        #region Public Read Only Properties

        /// <summary>
        /// Default size when placed on a form
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                // Used when the label is first created, which also gives the constructor its
                // starting manual size.
                return new Size(100, 23);
            }
        }

        /// <summary>
        /// Border style of the label
        /// </summary>
        public override AppearanceSettings GetBorderStyle()
        {
            return base.GetBorderStyle();
        }

        /// <summary>
        /// Sets the border style and raises the property change
        /// </summary>
        public override void SetBorderStyle(AppearanceSettings value)
        {
            // Only a real change raises the event, which keeps repeated assignments from
            // repainting.
            if (base.GetBorderStyle() != value)
            {
                base.SetBorderStyle(value);

                this.OnPropertyChanged(PropertyKind4.BorderStyle);
            }
        }

        /// <summary>
        /// Reset the disabled text color to the system color
        /// when the system colors change.
        /// </summary>
        public bool UseSystemDisabledColor
        {
            get
            {
                return _useSystemDisabledColor;
            }

            set
            {
                if (_useSystemDisabledColor != value)
                {
                    _useSystemDisabledColor = value;
                    OnPropertyChanged(PropertyKind4.UseSystemDisabledColor);
                }
            }
        }
        #endregion

        /// <summary>
        /// Paints the background, the image and the text, rotating them
        /// when the text is vertical.
        /// </summary>
        /// <param name="g">g as Graphics</param>
		private void DoPaint(Graphics g)
		{
			Rectangle workRect = base.ClientRectangle;
			Graphics drawingGraphics = null;
			Bitmap drawingBitmap = null;
			Graphics graphics = null;

            // Vertical text is drawn horizontally into an off-screen bitmap with width and height
            // swapped, then rotated onto the control. For a 23x100 control the bitmap is 100x23.
            bool angle90RotateTransform = this._textDirection == ThemePart.Vertical;
			if (angle90RotateTransform)
			{
				workRect = new Rectangle(0, 0, base.ClientRectangle.Height, base.ClientRectangle.Width);

				// The bitmap has no alpha channel, so a transparent back color does not show
				// through in vertical mode.
				drawingBitmap = new Bitmap(workRect.Width, workRect.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
				graphics = System.Drawing.Graphics.FromImage(drawingBitmap);
				graphics.Clear(BackColor);
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

				drawingGraphics = g;
				// From here on every paint step draws into the bitmap. The real screen Graphics is
				// kept in drawingGraphics.
				g = graphics;
			}
            
            // Paint background color gradient
			DoPaintBackground(g, workRect);

            // Paint Icon
            DoPaintImage(g, workRect);

            // Paint Text
            DoPaintText(g, workRect, angle90RotateTransform);

            if (angle90RotateTransform)
			{
                System.Drawing.Drawing2D.Matrix angle90RotateTransformMatrix = new System.Drawing.Drawing2D.Matrix();
                System.Drawing.Drawing2D.Matrix originalTransformMatrix = g.Transform;
                if (_rotation == RotationKind.CounterClockwise)
				{
					// Rotating -90 degrees around the bottom-left corner and drawing the bitmap
					// with its top-left at that corner puts the bitmap back inside the client
					// area.
					angle90RotateTransformMatrix.RotateAt(-90.0f, new Point(base.ClientRectangle.Left, base.ClientRectangle.Bottom), System.Drawing.Drawing2D.MatrixOrder.Append);
				}
				else if (_rotation == RotationKind.Clockwise)
				{
					// For clockwise text the pivot is the top-right corner, and the bitmap is
					// placed there before the turn.
					angle90RotateTransformMatrix.RotateAt(90.0f, new Point(base.ClientRectangle.Right, base.ClientRectangle.Top), System.Drawing.Drawing2D.MatrixOrder.Append);
				}
				drawingGraphics.Transform = angle90RotateTransformMatrix;

				if (_rotation == RotationKind.CounterClockwise)
				{
					drawingGraphics.DrawImage
						(drawingBitmap, new Rectangle(base.ClientRectangle.Left, base.ClientRectangle.Bottom, drawingBitmap.Width, drawingBitmap.Height),
						 0, 0, drawingBitmap.Width, drawingBitmap.Height,
						 GraphicsUnit.Pixel);
				}
				else if (_rotation == RotationKind.Clockwise)
				{
					drawingGraphics.DrawImage
						(drawingBitmap, new Rectangle(base.ClientRectangle.Right, base.ClientRectangle.Top, drawingBitmap.Width, drawingBitmap.Height),
						 0, 0, drawingBitmap.Width, drawingBitmap.Height,
						 GraphicsUnit.Pixel);
				}
				// Put the screen transform back so base.OnPaint and later painting are not
				// rotated.
				drawingGraphics.Transform = originalTransformMatrix;
				angle90RotateTransformMatrix.Dispose();

				if (graphics != null)
				{
					graphics.Dispose();
				}

				if (drawingBitmap != null)
				{
					drawingBitmap.Dispose();
				}
			}
		}

		/// <summary>
		/// Paint Background color gradient base and end gradient
		/// </summary>
		/// <param name="g">g as Graphics</param>
		/// <param name="workRect">Work Area Rectangle</param>
		private void DoPaintBackground(Graphics g, Rectangle workRect)
		{
			// Without both colors, or with a background image or a transparent back color, the
			// gradient is skipped and OnPaintBackground's fill stays visible.
			if (_BeginColor != Color.Empty && _EndColor != Color.Empty &&
				BackgroundImage == null && BackColor != Color.Transparent)
			{
				using (System.Drawing.Drawing2D.LinearGradientBrush backgroundColorBrush = new System.Drawing.Drawing2D.LinearGradientBrush(workRect, _BeginColor, _EndColor, _GradientMode))
				{
					g.FillRectangle(backgroundColorBrush, workRect);
				}
			}
		}

        /// <summary>
        /// Draws the image from the image strip when the index is valid,
        /// otherwise the animated image.
        /// </summary>
        /// <param name="graphics">Graphics</param>
        /// <param name="rectangle">Rectangle</param>
        private void DoPaintImage(Graphics graphics, Rectangle rectangle)
        {
            // Show Image from the image strip if _animatedImageList not null
            // and ImageIndex is a valid index
            bool validIndex = (_animatedImageList != null)
                                  && (_animatedImageListIndex != -1)
                                  && (_animatedImageListIndex < _animatedImageList.Count);

            // Force update of current animated image, so that bitmap frame updated
            if (_animatedImage != null && !validIndex)
            {
                // Painting restarts an animation that was stopped while the window was covered,
                // then moves to the current frame before drawing.
                UpdateAnimatedImage();

                System.Drawing.ImageAnimator.UpdateFrames();
            }
            
            // Paint Bitmap to current paint graphics context
            System.Drawing.Image bitmap = null;

            // use image strip
            if (validIndex)
            {
                bitmap = _animatedImageList.GetFrame(_animatedImageListIndex);
            }
            // Use Animated image
            else
            {
                bitmap = _animatedImage;
            }

            // Show Image if image available
            if (bitmap != null)
            {
                BitmapUtility.A(graphics, bitmap, rectangle,
                    _imageAlign, Enabled,
                    BackColor, RightToLeft,
                    _imagePadding);
            }
        }

		/// <summary>
		/// Paint Text
		/// </summary>
		/// <param name="g">g as Graphics</param>
		/// <param name="textRect"></param>
		/// <param name="verticalText"></param>
		private void DoPaintText(Graphics g, Rectangle textRect, bool verticalText)
		{
			if (_textEffect == EffectKind.None)
			{
				DoPaintTextNone(g, textRect, verticalText);
			}
            else if (_textEffect == EffectKind.ThreeD)
			{
				DoPaintText3D(g, textRect, verticalText);
			}
		}

		/// <summary>
		/// Paint Text without effect
		/// </summary>
		/// <param name="g">g as Graphics</param>
		/// <param name="textRect"></param>
		/// <param name="verticalText"></param>
		private void DoPaintTextNone(Graphics g, Rectangle textRect, bool verticalText)
		{
			// In AutoSize mode the text fills the control minus the padding on each side, always
			// aligned middle-left and left-to-right. TextAlign and RightToLeft only apply in
			// fixed-size mode.
			if (_TextSizing)
			{
				Rectangle r = textRect;
				Rectangle foreGround = new Rectangle(r.Left + _TextSizingPadding.Width,
													 r.Top + _TextSizingPadding.Height,
													 r.Width - (_TextSizingPadding.Width * 2),
													 r.Height - (_TextSizingPadding.Height * 2));
				GdiTextHelper.DrawLabel(g,
								 foreGround,
								 Text,
								 Font,
								 ForeColor,
								 _disabledColor,
								 base.Enabled,
								 ContentAlignment.MiddleLeft,
								 RightToLeft.No,
								 0,
								 foreGround, true, !_IsAccelerator, false, verticalText);
			}
			else
			{
				// In fixed-size mode, an empty text is not drawn at all.
				if (Text != null && Text != String.Empty)
				{
					GdiTextHelper.DrawLabel(g, textRect, Text, Font, ForeColor, _disabledColor, base.Enabled, _textAlign, RightToLeft, _textPadding, Rectangle.Empty, false, !_IsAccelerator, true, verticalText);
				}
			}
		}

		/// <summary>
		/// Paint 3d Text on the Label object
		/// </summary>
		/// <param name="g">g as Graphics</param>
		/// <param name="textRect"></param>
		/// <param name="verticalText"></param>
		private void DoPaintText3D(Graphics g, Rectangle textRect, bool verticalText)
		{
			if (_TextSizing)
			{
				Rectangle r = textRect;
				Rectangle foreGround = new Rectangle(r.Left + _TextSizingPadding.Width,
													 r.Top + _TextSizingPadding.Height,
													 r.Width - (_TextSizingPadding.Width * 2),
													 r.Height - (_TextSizingPadding.Height * 2));
				// Three passes build the raised look. The primary color is drawn at the spot, the
				// shadow one pixel down and right, and ForeColor one pixel up and left on top. The
				// last pass ends up on top.
				Rectangle middleFore = new Rectangle(foreGround.Left + 1, foreGround.Top + 1, foreGround.Width, foreGround.Height);
				Rectangle back = new Rectangle(foreGround.Left - 1, foreGround.Top - 1, foreGround.Width, foreGround.Height);

				GdiTextHelper.DrawLabel(g,
								 foreGround,
								 Text,
								 Font,
								 _primaryColor,
								 _disabledColor,
								 base.Enabled,
								 ContentAlignment.MiddleLeft,
								 RightToLeft.No,
								 0,
								 foreGround, true, !_IsAccelerator, false, verticalText);
				GdiTextHelper.DrawLabel(g,
								 middleFore,
								 Text,
								 Font,
								 _shadowColor,
								 _disabledColor,
								 base.Enabled,
								 ContentAlignment.MiddleLeft,
								 RightToLeft.No,
								 0,
								 middleFore, true, !_IsAccelerator, false, verticalText);
				GdiTextHelper.DrawLabel(g,
								 back,
								 Text,
								 Font,
								 ForeColor,
								 _disabledColor,
								 base.Enabled,
								 ContentAlignment.MiddleLeft,
								 RightToLeft.No,
								 0,
								 back, true, !_IsAccelerator, false, verticalText);
			}
			else
			{
				if (Text != null && Text != String.Empty)
				{
					Rectangle r = textRect;
					Rectangle foreGround = new Rectangle(r.Left, r.Top, r.Width, r.Height);
					Rectangle middleFore = new Rectangle(foreGround.Left + 1, foreGround.Top + 1, foreGround.Width, foreGround.Height);
					Rectangle back = new Rectangle(foreGround.Left - 1, foreGround.Top - 1, foreGround.Width, foreGround.Height);

					GdiTextHelper.DrawLabel(g,
									 foreGround,
									 Text,
									 Font,
									 _primaryColor,
									 _disabledColor,
									 base.Enabled,
									 _textAlign,
									 RightToLeft,
									 _textPadding,
									 Rectangle.Empty, false, !_IsAccelerator, true, verticalText);
					GdiTextHelper.DrawLabel(g,
									 middleFore,
									 Text,
									 Font,
									 _shadowColor,
									 _disabledColor,
									 base.Enabled,
									 _textAlign,
									 RightToLeft,
									 _textPadding,
									 Rectangle.Empty, false, !_IsAccelerator, true, verticalText);
					GdiTextHelper.DrawLabel(g,
									 back,
									 Text,
									 Font,
									 ForeColor,
									 _disabledColor,
									 base.Enabled,
									 _textAlign,
									 RightToLeft,
									 _textPadding,
									 Rectangle.Empty, false, !_IsAccelerator, true, verticalText);
				}
			}
		}

		/// <summary>
		/// Preferred Size of the Label according to current property
		/// set on the label using specific font
		/// </summary>
		/// <returns>Size</returns>
		private Size PreferredSizeDefault()
		{
			Size preferredSize = Size.Empty;

            if (Text != null && Text != String.Empty)
            {
                // metrics.a is used as the text width in the horizontal case below.
                global::e.CharAbc metrics;
                metrics = default(global::e.CharAbc);
                int textHeight;

                GdiTextHelper.GetStringMetrics(Font, Text, out textHeight, ref metrics, _IsAccelerator);

                // Padding two sided for the 3D effect
                int paddingHeight = 0;
                // The 3D passes shift by one pixel each way, so one pixel is added on every side.
                // For example, a text 40 wide with padding 2 gives 40 + 4 + 2 = 46.
                if (_textEffect == EffectKind.ThreeD) paddingHeight = 1;

                if (_textDirection == ThemePart.Horizontal)
                {
                    preferredSize = new Size(metrics.a + (_TextSizingPadding.Width * 2) + (paddingHeight * 2),
                                                   textHeight + (_TextSizingPadding.Height * 2) + (paddingHeight * 2));
                }
			    else
			    {
				    // For vertical text the length comes from MeasureString and the text height
				    // becomes the width. The result is already rotated to match the swapped
				    // bounds.
				    using (Graphics g = CreateGraphics())
				    {
				        SizeF s1 = g.MeasureString(Text, Font);

				        preferredSize = new Size(textHeight + (_TextSizingPadding.Height * 2) + (paddingHeight * 2),
						                             (int)s1.Width + (_TextSizingPadding.Width * 2) + (paddingHeight * 2));
				    }
			    }
            }
			return preferredSize;
		}

		/// <summary>
		/// Calculates the preferred width
		/// </summary>
		/// <returns>int</returns>
		private int MeasureWidth()
		{
			int width = 0;
			Size s;
			if (_TextSizing)
			{
				width = PreferredSizeDefault().Width;
			}
			else
			{
				s = GdiTextHelper.MeasureText(Text, Font);
				// Outside AutoSize the width also comes from the text height plus 4. The width
				// does not depend on the text length.
				width = s.Height + 4;
			}
			return width;
		}

		/// <summary>
		/// Calculates the preferred height
		/// </summary>
		/// <returns>int</returns>
		internal int MeasureHeight()
		{
			int height = 0;
			Size s;
			if (_TextSizing)
			{
				height = PreferredSizeDefault().Height;
			}
			else
			{
				s = GdiTextHelper.MeasureText(Text, Font);
				height = s.Height + 4;
			}

			return height;
		}

        /// <summary>
        /// Change Designer Size with a new Preferred Size or a Custom Size
        /// Depends on the state of AutoSize.
        /// </summary>
        private void ChangeDesignerSize()
        {
            if (_TextSizing == false)
            {
                // When anchored on both opposite sides, the layout engine owns the size, so a
                // fixed-size label is not resized.
                if ((Anchor & (AnchorStyles.Left | AnchorStyles.Right)) == (AnchorStyles.Left | AnchorStyles.Right) ||
                (Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) == (AnchorStyles.Top | AnchorStyles.Bottom))
                {
                    return;
                }
            }
            // This assignment goes through SetBoundsCore, which replaces the values again with the
            // measured size while AutoSize is on.
            this.Size = new Size(_TextSizing ? (GetBorderInset) : _designerWidth, _TextSizing ? (PreferredHeight) : _designerHeight);
        }

        /// <summary>
        /// Start animating the image
        /// </summary>
        private void UpdateAnimatedImage()
        {
            if (Visible && Enabled)
            {
                this.SwitchAnimation(true);
            }
        }

        /// <summary>
        /// Stop animating the image
        /// </summary>
        private void UpdateAnimatedImageByForce()
        {
            this.SwitchAnimation(false);
        }

        /// <summary>
        /// Starts or stops the animation of the image.
        /// </summary>
        /// <param name="animate">true to start, false to stop</param>
        private void SwitchAnimation(bool animate)
        {
            if (this._animatedImage == null)
            {
                return;
            }
            // The _animating flag keeps Animate from being registered twice and StopAnimate from
            // being called when nothing is running.
            if (animate != _animating)
            {
                if (animate)
                {
                    System.Drawing.ImageAnimator.Animate(this._animatedImage, new EventHandler(this.OnFrameChanged));
                }
                else
                {
                    System.Drawing.ImageAnimator.StopAnimate(this._animatedImage, new EventHandler(this.OnFrameChanged));
                }
                _animating = animate;
            }
        }

		/// <summary>
		/// On Next Frame
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnFrameChanged(object sender, EventArgs e)
		{
			// The property is read through reflection from the type two levels above this
			// control's runtime type. A subclass of StyledLabel moves which type is used.
			Type t1 = base.GetType().BaseType;
			Type t2 = t1.BaseType;

			bool obscured = (bool)ReflectionInvoker.GetProperty(t2, this, "IsWindowObscured", new Object[0]);
			if (obscured)
			{
				// A covered window stops the animation to avoid wasted repaints. The next paint
				// starts it again through DoPaintImage.
				UpdateAnimatedImageByForce();
			}
			else
			{
				Invalidate();
			}
		}

        /// <summary>
        /// Change direction of the control
        /// </summary>
        private void SwapBounds()
        {
            // This will swap the Height/Width of the control
            Bounds = new Rectangle(Bounds.Left, Bounds.Top, Bounds.Height, Bounds.Width);
        }
        /// <summary>
        /// Passes the message to the base window procedure.
        /// </summary>
		internal void ForwardWndProc(ref Message m)
		{
			base.WndProc(ref m);
		}
	}
}

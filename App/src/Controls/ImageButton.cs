/*
 * Replaces Button drawing entirely with custom painting. OnPaint reduces the pressed, hover and
 * focus flags plus Enabled to a single state. Paint then draws the background by RenderMode (a
 * themed push button, a classic filled frame, or BitmapUtility), then an image, where a stock
 * frame overrides Image and ImageList, then the text. Mouse and focus overrides flip the flags and
 * invalidate, while the property setters store into fields and raise PropertyChanged before
 * invalidating. All instances share one static strip of 14x14 stock images. The theme handle is
 * opened lazily during painting and closed on WM_THEMECHANGED or in the finalizer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Imaging;

namespace App.Controls
{
    public class ImageButton : Button
    {
        /// <summary>
        /// Raised by OnPropertyChanged, with the changed property, before the button invalidates.
        /// </summary>
        public event ButtonChangedHandler PropertyChanged;

        #region Members ------------------------

        /// <summary>
        /// While true, OnSystemColorsChanged resets all seven colour fields to their system
        /// defaults.
        /// </summary>
        private bool useSystemColors_ = true;

        /// <summary>
        /// Colour fields and their properties: fore_ is BackColor, text_ is ForeColor, hoverBack_
        /// is HoverBackColor, focusRect_ is HighlightColor (the hover and pressed frame),
        /// focusText_ is PressedForeColor (also the classic frame pen in Normal and Focused),
        /// shadow_ is PressedBackColor and disable_ is DisabledTextColor.
        /// </summary>
        private Color fore_ = SystemColors.Control;
        private Color text_ = SystemColors.ControlText;
        private Color hoverBack_ = ColorUtility.GetHoverColor();
        private Color focusRect_ = SystemColors.Highlight;
        private Color focusText_ = SystemColors.ControlText;
        private Color shadow_ = ColorUtility.GetPressedColor();
        private Color disable_ = SystemColors.GrayText;

        /// <summary>
        /// Backs FocusRingThick: in the classic style, a focused button gets a 2-pixel frame
        /// instead of a 1-pixel one.
        /// </summary>
        private bool showFocusRect_ = true;
        /// <summary>
        /// When false, SetBoundsCore drops every bounds change, location included.
        /// </summary>
        private bool allowResize_ = true;
        /// <summary>
        /// Backs DrawBorder; it gates the classic frame and is passed to
        /// BitmapUtility.DrawButtonBackground.
        /// </summary>
        private bool frame3d_ = true;

        private ButtonAlignment layout_ = ButtonAlignment.Default;

        /// <summary>
        /// Unknown means no stock image. Any other value is cast to int and used as a frame index
        /// into the shared strip.
        /// </summary>
        private GripCursor imageIndex_ = GripCursor.Unknown;

        /// <summary>
        /// Drawing-state flags read by OnPaint; CreateHandle resets them.
        /// </summary>
        private bool isFocused_ = false;
        private bool pressed_ = false;
        private bool mouseEnter_ = false;

        /// <summary>
        /// forceDimmed makes Paint pass true for the enable argument of DrawImage whatever the
        /// style. drawFocusFrame gates only the classic outer frame in the Normal, Disabled and
        /// Focused states.
        /// </summary>
        internal bool forceDimmed = false;
        internal bool drawFocusFrame = true;

        /// <summary>
        /// Back TextPadding and ImagePadding, which go to DrawLabel and DrawImage; their setters
        /// ignore values of zero or less.
        /// </summary>
        private int buttonEffectWidth_ = 4;
        private int beveledPixel_ = 4;

        private ArrowStyle buttonStyle_ = ArrowStyle.Default;

        /// <summary>
        /// Despite its name, holds the theme handle from OpenThemeData for the BUTTON class.
        /// </summary>
        private IntPtr ownerWindow_ = IntPtr.Zero;

        private static ImageStrip stockImageList_;

        #endregion Members ------------------------

		static ImageButton()
		{
            // Runs once for the type before its first use, so every button draws from the same
            // strip.
            stockImageList_ = null;

            // Load Image 
            Bitmap img = ResourceLoader.LoadBitmap(typeof(ImageButton), "SelreMex.Resources.Controls", "StockImages");

            stockImageList_ = new ImageStrip();
            stockImageList_.Image = img;
            stockImageList_.FrameSize = new Size(14, 14);

        }

        public ImageButton()
        {
            InitializeButton(string.Empty);
        }

        public ImageButton(string text)
        {
			InitializeButton(text);
        }

        private void InitializeButton(string text)
        {
			// UserPaint makes OnPaint responsible for all drawing. AllPaintingInWmPaint and
			// DoubleBuffer together route erasing into the buffered paint.
			SetStyle(
    			ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);

			// Set Text from parameter
			if(text != null)
				Text = text;

			// Design mode: Set site name
			if(Text.Length == 0 && Site != null)
				Text = Site.Name;
		}

        ~ImageButton()
        {
            // Closes the theme handle only if it is still open; WM_THEMECHANGED zeroes the field
            // after closing.
            if (ownerWindow_ != IntPtr.Zero)
            {
                SettingsHelper.CloseThemeData(ownerWindow_);
            }
        }

        #region System.Windows.Forms.Control overrides

        protected override void CreateHandle()
        {
            base.CreateHandle();

            // Flags cleaning
            isFocused_ = false;
            pressed_ = false;
            mouseEnter_ = false;
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);

			// Only while UseSystemColors is on; otherwise the colours set by hand stay.
			if(useSystemColors_)
			{
				fore_ = SystemColors.Control;
				text_ = SystemColors.ControlText;
				hoverBack_ = ColorUtility.GetHoverColor();
				focusRect_ = SystemColors.Highlight;
				focusText_ = SystemColors.ControlText;
				shadow_ = ColorUtility.GetPressedColor();
				disable_ = SystemColors.GrayText;
			}
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Base painting runs first; every branch below then paints the whole client area over
            // it.
            base.OnPaint(pe);

            Graphics g = pe.Graphics;
            // Priority is pressed, then hover, then focus, then enabled. For example, a focused
            // button under a held mouse paints as Pushed.
            if (pressed_)
            {
                Paint(g, ArrowState.Pushed);
            }
            else if (mouseEnter_)
            {
                Paint(g, ArrowState.Hover);
            }
            else if (isFocused_)
            {
                Paint(g, ArrowState.Focused);
            }
            else if (Enabled)
            {
                // Normal
                Paint(pe.Graphics, ArrowState.Normal);
            }
            else
            {
                Paint(pe.Graphics, ArrowState.Disabled);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            mouseEnter_ = true;
            base.OnMouseEnter(e);
            // Each flag change invalidates so the next paint shows the new state.
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            mouseEnter_ = false;
            base.OnMouseLeave(e);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            pressed_ = true;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            pressed_ = false;
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            isFocused_ = true;
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            isFocused_ = false;
            Invalidate();
        }

        private const int WM_THEMECHANGED = 0x031A;

        protected override void WndProc(ref Message message)
        {
            // The base class handles the message first; the theme handle is released afterwards.
            base.WndProc(ref message);

            if (!BitmapUtility.IsRunTime(this))
                return;

            switch (message.Msg)
            {
                case WM_THEMECHANGED:
                    {
                        // Release theme info
                        if (ownerWindow_ != IntPtr.Zero)
                        {
                            SettingsHelper.CloseThemeData(ownerWindow_);
                            ownerWindow_ = IntPtr.Zero;
                        }
                    }
                    break;
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // When resizing is not allowed the call is ignored, so size and position both stay as
            // they are.
            if (allowResize_)
                base.SetBoundsCore(x, y, width, height, specified);
        }

        protected virtual void OnPropertyChanged(ButtonExProperty property)
        {
            // Subscribers are notified before the repaint is queued.
            if (PropertyChanged != null)
                PropertyChanged(this, property);

            Invalidate();
        }

        #endregion System.Windows.Forms.Control overrides

        #region Properties

        public GripCursor StockImage
        {
            set 
            { 
                if(imageIndex_ == value)
                    return;

                imageIndex_ = value; 
                OnPropertyChanged(ButtonExProperty.StockImage);
            }
            get { return imageIndex_; }
        }

        public new ButtonAlignment Layout
        {
            set
            {
                if (layout_ == value)
                    return;

                layout_ = value;
                OnPropertyChanged(ButtonExProperty.Layout);
            }
            get { return layout_; }
        }

        public bool DrawBorder
        {
            set
            {
                if (frame3d_ == value)
                    return;

                frame3d_ = value;
                OnPropertyChanged(ButtonExProperty.DrawBorder);
            }
            get { return frame3d_; }
        }

        public ArrowStyle RenderMode
        {
            set
            {
                if (buttonStyle_ == value)
                    return;

                buttonStyle_ = value;
                OnPropertyChanged(ButtonExProperty.RenderMode);
            }
            get { return buttonStyle_; }
        }

        public Color DisabledTextColor
        {
            set
            {
                if (disable_ == value)
                    return;

                disable_ = value;
                OnPropertyChanged(ButtonExProperty.DisabledTextColor);
            }
            get
            {
                return disable_;
            }
        }

        bool ShouldSerializeDisabledTextColor()
        {
            return disable_ != SystemColors.GrayText;
        }

        void ResetDisabledTextColor()
        {
            DisabledTextColor = SystemColors.GrayText;
        }

        public bool FocusRingThick
        {
            set
            {
                if (showFocusRect_ == value)
                    return;

                showFocusRect_ = value;
                OnPropertyChanged(ButtonExProperty.FocusRingThick);
            }
            get { return showFocusRect_; }
        }

        public int TextPadding
        {
            set
            {
                // Zero or negative values are ignored silently; for example, setting 0 keeps the
                // default of 4.
                if (buttonEffectWidth_ == value || value <= 0)
                    return;

                buttonEffectWidth_ = value;
                OnPropertyChanged(ButtonExProperty.TextPadding);
            }
            get { return buttonEffectWidth_; }
        }

        public int ImagePadding
        {
            set
            {
                if (beveledPixel_ == value || value <= 0)
                    return;

                beveledPixel_ = value;
                OnPropertyChanged(ButtonExProperty.ImagePadding);
            }
            get { return beveledPixel_; }
        }

        public bool UseSystemColors
        {
            set
            {
                if (useSystemColors_ == value)
                    return;

                useSystemColors_ = value;
                OnPropertyChanged(ButtonExProperty.UseSystemColors);
            }
            get
            {
                return useSystemColors_;
            }
        }

        /// <summary>
        /// Overrides BackColor without calling the base: the value lives only in fore_, which the
        /// background drawing uses.
        /// </summary>
        public override Color BackColor
        {
            set
            {
                if (fore_ == value)
                    return;

                fore_ = value;
                OnPropertyChanged(ButtonExProperty.BackColor);
            }
            get { return fore_; }
        }

        /// <summary>
        /// Designer serialisation hooks: a colour is written only when it differs from its system
        /// default, and Reset restores the default through the setter so PropertyChanged fires.
        /// </summary>
        bool ShouldSerializeBackColor()
        {
            return fore_ != SystemColors.Control;
        }

        void ResetBackColor()
        {
            BackColor = SystemColors.Control; 
        }

        public override Color ForeColor
        {
            set
            {
                if (text_ == value)
                    return;

                text_ = value;
                OnPropertyChanged(ButtonExProperty.ForeColor);
            }
            get { return text_; }
        }

        bool ShouldSerializeForeColor()
        {
            return text_ != SystemColors.ControlText;
        }

        void ResetForeColor()
        {
            ForeColor = SystemColors.ControlText;
        }

        public Color HoverBackColor
        {
            set
            {
                if (hoverBack_ == value)
                    return;

                hoverBack_ = value;
                OnPropertyChanged(ButtonExProperty.HoverBackColor);
            }
            get
            {
                return hoverBack_;
            }
        }

        bool ShouldSerializeHoverBackColor()
        {
            // Compared against the current hover colour, so a system colour change can shift what
            // counts as the default.
            return hoverBack_ != ColorUtility.GetHoverColor();
        }

        void ResetHoverBackColor()
        {
            HoverBackColor = ColorUtility.GetHoverColor();
        }

        public Color HighlightColor
        {
            set
            {
                if (focusRect_ == value)
                    return;

                focusRect_ = value;
                OnPropertyChanged(ButtonExProperty.HighlightColor);
            }
            get
            {
                return focusRect_;
            }
        }

        bool ShouldSerializeHighlightColor()
        {
            return focusRect_ != SystemColors.Highlight;
        }

        void ResetHighlightColor()
        {
            HighlightColor = SystemColors.Highlight;
        }

        public Color PressedForeColor
        {
            set
            {
                if (focusText_ == value)
                    return;

                focusText_ = value;
                OnPropertyChanged(ButtonExProperty.PressedForeColor);
            }
            get
            {
                return focusText_;
            }
        }

        bool ShouldSerializePressedForeColor()
        {
            return focusText_ != SystemColors.ControlText;
        }

        void ResetPressedForeColor()
        {
            PressedForeColor = SystemColors.ControlText;
        }

        public Color PressedBackColor
        {
            set
            {
                if (shadow_ == value)
                    return;

                shadow_ = value;
                OnPropertyChanged(ButtonExProperty.PressedBackColor);
            }
            get
            {
                return shadow_;
            }
        }

        bool ShouldSerializePressedBackColor()
        {
            return shadow_ != ColorUtility.GetPressedColor();
        }

        void ResetPressedBackColor()
        {
            PressedBackColor = ColorUtility.GetPressedColor();
        }
	
        internal bool AllowResize
        {
            get { return allowResize_; }
            set { allowResize_ = value; }
        }

        #endregion Properties


        #region Draw methods

        /// <summary>
        /// Draws in layers: background, then image, then text, all in one Graphics.
        /// </summary>
        private void Paint(Graphics g, ArrowState state)
        {
            // Draw background
            DrawBackGround(g, state);

            // Get client rectangle
            Rectangle rc = ClientRectangle;

            // Use Image property if it is given,
            // otherwise use the image in the image list
            Image img = Image;
            // The Image property wins; an ImageIndex of -1 means no ImageList image.
            if (img == null && ImageList != null && ImageIndex != -1)
            {
                img = ImageList.Images[ImageIndex];
            }

            // Draw Stock Image
            if (imageIndex_ != GripCursor.Unknown)
            {
                img = stockImageList_.GetFrame((int)imageIndex_);
            }

            // Shrinks the area by one pixel on each side; for example, a 75x23 client becomes
            // 73x21 at (1,1).
            rc.Inflate(-1, -1);

            bool enable;
            if (img != null)
            {
                // The enable argument is true only for the PushButton and Checkbox styles, or
                // whenever forceDimmed is set.
                enable = (buttonStyle_ == ArrowStyle.PushButton ||
                    buttonStyle_ == ArrowStyle.Checkbox);

                if (forceDimmed)
                    enable = true;

                if (state == ArrowState.Pushed)
                {
                    // Pushed shifts the image one pixel right and down and passes true in place of
                    // Enabled.
                    Rectangle rcNew = new Rectangle(
                        rc.Left + 1,
                        rc.Top + 1,
                        rc.Width,
                        rc.Height
                        );

                    // Pressing Draw
                    BitmapUtility.DrawImage(
						g,
						img,
						rcNew,
						ImageAlign,
						true,
						BackColor,
						RightToLeft,
						beveledPixel_,
						enable,
						0.4);
                }
                else
                {
                    Rectangle rcNew = new Rectangle(
                        rc.Left,
                        rc.Top,
                        rc.Width,
                        rc.Height
                        );

                    // Draw at ImageAlign
                    BitmapUtility.DrawImage(
						g,
						img,
						rcNew,
						ImageAlign,
						Enabled,
						BackColor,
						RightToLeft,
						beveledPixel_,
						enable,
						0.4);
                }
            }


            // Draw the text
            bool isPressed = (state == ArrowState.Hover || state == ArrowState.Pushed);
            // Text is skipped on a transparent background unless the state is Hover or Pushed.
            if (BackColor != Color.Transparent || isPressed) // If transparent, no text
            {
				Color dt = DisabledTextColor;
				try	{
					// A themed push button draws disabled text in system GrayText rather than
					// DisabledTextColor.
					if (buttonStyle_ == ArrowStyle.PushButton && GdiNative.IsThemeActive())
						dt = SystemColors.GrayText;

					if (state == ArrowState.Pushed)
					{
						// The same one-pixel shift as the image, so text and image move together
						// when pressed.
						rc = new Rectangle(
							rc.Left + 1,
							rc.Top + 1,
							rc.Width,
							rc.Height
							);

						GdiTextHelper.DrawLabel(
							g,
							rc,
							Text,
							Font,
							ForeColor,
							dt,
							Enabled,
							TextAlign,
							RightToLeft,
							buttonEffectWidth_);
					}
					else
					{
						GdiTextHelper.DrawLabel(
							g,
							rc,
							Text,
							Font,
							ForeColor,
							dt,
							Enabled,
							TextAlign,
							RightToLeft,
							buttonEffectWidth_);
					}
				} catch(Exception) {
				}
            }
        }

        void DrawBackGround(Graphics g, ArrowState state)
        {
            Rectangle rc = ClientRectangle;

            // Chooses the background painter. PushButton with an active theme uses the theme, and
            // Default uses the classic frame. Every other style, including PushButton without a
            // theme, goes to BitmapUtility with fore_ and frame3d_.
            if (buttonStyle_ == ArrowStyle.PushButton && GdiNative.IsThemeActive())
            {
                DrawBackGroundWithUxTheme(g, rc, state);
                return;
            }

            if (buttonStyle_ == ArrowStyle.Default)
            {
                DrawBackGroundWithUser32(g, rc, state);
                return;
            }

            BitmapUtility.DrawButtonBackground(
				g,
				rc,
				state,
				fore_,
				frame3d_);
        }

        void DrawBackGroundWithUxTheme(Graphics g, Rectangle rc, ArrowState state)
        {
            // Get Theme
            if (ownerWindow_ == IntPtr.Zero)
            {
                // Opened on first use. If opening fails the handle stays zero, nothing is drawn,
                // and the open is tried again on the next paint.
                ownerWindow_ = SettingsHelper.OpenThemeData(Handle, "BUTTON");
            }

            // Draw
            if (ownerWindow_ != IntPtr.Zero)
            {
                Color col = SystemColors.Control;
                if (Parent != null)
                {
                    // The parent's background is painted first so it shows around the themed
                    // button's edges; with no parent, the control colour is used.
                    BitmapUtility.FillBackground(g, Parent, this);
                }
                else
                {
                    g.Clear(col);
                }

                // The state picked in OnPaint selects the themed push-button look.
                SettingsHelper.DrawThemeBackground(ownerWindow_, FlatComboBox.ButtonThemeParts.PushButton, g, rc, state);
            }
        }

        void DrawBackGroundWithUser32(Graphics g, Rectangle rc, ArrowState state)
        {
            // 昔のボタンスタイル

            switch (state)
            {
                case ArrowState.Normal:
                case ArrowState.Disabled:
                case ArrowState.Focused:
                    {
                        // Normal, Disabled and Focused fill with fore_ and then draw a frame, if
                        // DrawBorder and drawFocusFrame both allow it.
                        using (Brush brFill = new SolidBrush(fore_))
                        {
                            g.FillRectangle(brFill, rc);
                        }

                        Brush br;
                        if (state == ArrowState.Disabled)
                        {
                            // Disabled frames use a darker shade of the back colour; Normal and
                            // Focused use focusText_.
                            br = new SolidBrush(ControlPaint.Dark(fore_));
                        }
                        else if (state == ArrowState.Normal)
                        {
                            br = new SolidBrush(focusText_);
                        }
                        else
                        {
                            br = new SolidBrush(focusText_);
                        }

                        Pen pen = new Pen(br);

                        if (state == ArrowState.Focused && showFocusRect_)
                        {
                            // Rectangle Pen
                            pen.Dispose();
                            // The thin pen is replaced by a 2-pixel pen on the same brush when the
                            // button is focused and FocusRingThick is on.
                            pen = new Pen(br, 2.0f);
                        }

                        // draw outer frame
                        if (frame3d_ && drawFocusFrame)
                        {
                            // Width and height are reduced by one because DrawRectangle covers one
                            // pixel past its size; for example, 75x23 draws from (0,0) to (74,22).
                            g.DrawRectangle(pen, rc.Left, rc.Top, rc.Width - 1, rc.Height - 1);
                        }

                        br.Dispose();
                        pen.Dispose();
                    }
                    break;

                case ArrowState.Hover:
                case ArrowState.Pushed:
                    {
                        // Hover fills with hoverBack_ and Pushed with shadow_. The frame is drawn
                        // in focusRect_ whenever DrawBorder is on, without checking
                        // drawFocusFrame.
                        if (state == ArrowState.Hover)
                        {
                            // Hover state
                            using (Brush br = new SolidBrush(hoverBack_))
                            {
                                g.FillRectangle(br, rc);
                            }
                        }
                        else
                        {
                            // Pressed state
                            using (Brush br = new SolidBrush(shadow_))
                            {
                                g.FillRectangle(br, rc);
                            }
                        }

                        // Frame
                        if (frame3d_)
                        {
                            using (Pen pen = new Pen(focusRect_))
                            {
                                g.DrawRectangle(pen, rc.Left, rc.Top, rc.Width - 1, rc.Height - 1);
                            }
                        }
                    }
                    break;
            }
        }

        #endregion Draw methods

        internal void DisableSelectable()
        {
            // Clearing Selectable keeps the button from taking focus, so it never paints in the
            // Focused state from keyboard focus.
            SetStyle(ControlStyles.Selectable, false);
        }
    }
}

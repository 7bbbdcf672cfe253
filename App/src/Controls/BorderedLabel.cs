/*
 * A label that draws a rectangular border in one of two colors, normal or hover, and can size
 * itself to fit its text inside that border. Mouse events switch the hover state and invalidate
 * the label, and OnPaint then draws the border through InternalDrawBorder in the matching color.
 * When AutoSizeToText is on, the label clears its surface and draws the text inset by the border
 * width plus Padding. Changes to Text, Font, BorderWidth, Padding or the control's own size then
 * re-fit the bounds through AutoAdjustBoundsFromBorder. Most appearance setters raise
 * PropertyChange and repaint through OnBorderPropertyChanged.
 */
namespace App.Controls {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Imaging;
    using e;
    
    /// <summary>
    /// The <see cref="BorderedLabel"/> class draws a border around its text which changes
    /// color while the cursor is moving over the label.
    /// </summary>
    /// <remarks>
    /// This, class is useful for when a 
    /// control needs a lightweight drawing mechanism, or simply needs a more eye catching
    /// label appearance.
    /// </remarks>
	[DefaultProperty("BorderWidth"), DefaultEvent("PropertyChange")]
	public class BorderedLabel : Label {
        /// <summary>
        /// Raised by OnBorderPropertyChanged with the BorderLabelProperty value of whichever setter
        /// changed. DisabledTextColor, BorderColor, HoverColor, BorderWidth, AutoSizeToText and
        /// Padding raise it; Text and Font do not.
        /// </summary>
        public event BorderPropertyChangedHandler PropertyChange;
        private const int margin = 2; // static value
        // Properties
        private Color disabledColor = SystemColors.GrayText;
        private Color normalBorderColor = Color.FromArgb(31,93,27); 
        private Color hoverBorderColor = Color.FromArgb(83,165,73); 
        /// <summary>
        /// The -1 never survives construction, because every constructor passes a width to
        /// InternalSetBorderColors, which overwrites it.
        /// </summary>
        private int borderWidth = -1;
        private bool displayBorder = false;
        private bool colorsAlwaysFromSystem = true;
        /// <summary>
        /// Subtracted from the width and height of the drawn rectangle; AutoBorderWidthFix sets it
        /// to 1 for a one pixel border.
        /// </summary>
        private int increaseMargin = 0; 
        /// <summary>
        /// Gap between the border and the text on each side, in pixels. It is added twice to each
        /// dimension when sizing and inset once from each edge when painting.
        /// </summary>
        private Size sizeMargin;
        /// <summary>
        /// ArrowState.a means the cursor is over the label and selects hoverBorderColor in
        /// InternalDrawBorder; any other value selects normalBorderColor.
        /// </summary>
        private ArrowState moveState = ArrowState.A;
 
        /// <summary>
        /// Passing Color.Empty keeps both field defaults, and margin (2) becomes the border width.
        /// </summary>
        public BorderedLabel() {
            // constructs out control elements, sets all of the properties and
            // default state
            this.InternalSetBorderColors(Color.Empty,Color.Empty,margin);
        }
        public BorderedLabel(Color borderColor, Color hoverColor) {
            this.InternalSetBorderColors(borderColor,hoverColor,margin);
        }
        public BorderedLabel(Color borderColor, int borderWidth) {
            this.InternalSetBorderColors(borderColor,borderColor,borderWidth);
        }
        public BorderedLabel(Color borderColor, Color hoverColor, int borderWidth) {
            this.InternalSetBorderColors(borderColor,hoverColor,borderWidth);
        }
        /// <summary>
        /// Shared by all constructors. An empty color leaves the matching default in place, so
        /// BorderedLabel(Color.Red, 3) draws a red border 3 pixels wide in both the normal and
        /// hover states.
        /// </summary>
        private void InternalSetBorderColors(Color borderColor, Color hoverColor, int borderWidth) {
            if( borderColor != Color.Empty )
                normalBorderColor = borderColor;
            if( hoverColor != Color.Empty )
                hoverBorderColor = hoverColor;
            this.borderWidth = borderWidth;
            this.AutoBorderWidthFix(borderWidth);
            
            base.SetStyle(ControlStyles.SupportsTransparentBackColor,true);
            // The size is managed here rather than by Label's own autosizing; the AutoSize
            // override below also pins it to false.
            base.AutoSize = false;
            base.SizeChanged += new EventHandler(this.Size_Changed);
        }
        ~BorderedLabel() {
            base.SizeChanged -= new EventHandler(Size_Changed);
        }
        /// <summary>
        /// The base Label paints first. With AutoSizeToText on, that output is wiped with BackColor
        /// and the text is drawn again inside the border; with it off, the border is drawn over the
        /// base label's own text.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            Rectangle rect = base.ClientRectangle;
            if(displayBorder)
                e.Graphics.Clear(this.BackColor);
            this.InternalDrawBorder(e.Graphics);
            if(displayBorder) {
                // Example: a 100x30 client area, borderWidth 2 and Padding (3,1) give a content
                // rectangle at (5,3) that is 90 wide and 24 high.
                Rectangle contentRect = 
                new Rectangle(rect.Left + borderWidth + sizeMargin.Width,rect.Top + borderWidth + sizeMargin.Height,
                              rect.Width - (borderWidth + sizeMargin.Width) * 2,   rect.Height - (borderWidth + sizeMargin.Height) * 2);
                    GdiTextHelper.DrawLabel(e.Graphics,contentRect,base.Text,base.Font,this.ForeColor,this.disabledColor,
                              base.Enabled,ContentAlignment.MiddleLeft,RightToLeft.No,0,contentRect,true);
            }
        }
        /// <summary>
        /// Every move sets the hover state and invalidates the label, so the border repaints in the
        /// hover color while the cursor stays over it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove (e);
            moveState = ArrowState.a;
            base.Invalidate();
        }
        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave (e);
            moveState = ArrowState.A;
            base.Invalidate();
        }
        /// <summary>
        /// Raises PropertyChange first and then invalidates, so every setter that calls this also
        /// repaints.
        /// </summary>
        protected virtual void OnBorderPropertyChanged(BorderLabelProperty property) {
            if(PropertyChange != null)
                PropertyChange(this,property);
            base.Invalidate();
        }
        /// <summary>
        /// While colorsAlwaysFromSystem is set (it starts true), a system color change replaces any
        /// custom DisabledTextColor with the new GrayText without raising PropertyChange.
        /// </summary>
        protected override void OnSystemColorsChanged(EventArgs e) {
            base.OnSystemColorsChanged(e);
            if(colorsAlwaysFromSystem)
                disabledColor = SystemColors.GrayText;
        }
        #region Properties

        [Category("Appearance")]
        [Description("Color of the Text when Disabled")]
        public Color DisabledTextColor {
            get { return this.disabledColor; }
            set { 
                if(this.disabledColor != value) {
                    this.disabledColor = value;
                    this.OnBorderPropertyChanged(BorderLabelProperty.c);
                }
            }
        }
        /// <summary>
        /// Designer pattern: the ShouldSerialize and Reset pairs compare against the same defaults
        /// the fields start with, so only changed values are written to designer code.
        /// </summary>
        private bool ShouldSerializeDisabledTextColor() {
            return (disabledColor != SystemColors.GrayText);
        }
        private void ResetDisabledTextColor(){
            this.DisabledTextColor = SystemColors.GrayText;
        }

		[Category("Appearance")]
		[Description("The normal border color")]
		public Color BorderColor {
			get { 
                return this.normalBorderColor; 
            }
			set {
				if(this.normalBorderColor != value) {
					this.normalBorderColor = value;
					this.OnBorderPropertyChanged(BorderLabelProperty.A);
				}
			}
        }
        private bool ShouldSerializeBorderColor() {
            return (normalBorderColor != Color.FromArgb(31,93,27));
        }
        private void ResetBorderColor(){
            this.BorderColor = Color.FromArgb(31,93,27);
        }

		[Category("Appearance")]
        [Description("The color the border is to change to, when the mouse is placed over it")]
        public Color HoverColor {
            get { return this.hoverBorderColor; }
            set {
                if(this.hoverBorderColor != value) {
                    this.hoverBorderColor = value;
                    this.OnBorderPropertyChanged(BorderLabelProperty.a);
                }
            }
        }
        private bool ShouldSerializeHoverColor() {
            return (hoverBorderColor != Color.FromArgb(83,165,73));
        }
        private void ResetHoverColor(){
            this.HoverColor = Color.FromArgb(83,165,73);
        }

        [Category("Appearance")]
        [Description("The width of the border")]
        public int BorderWidth {
            // Unchanged values and negative values are ignored; a width of 0 still draws with a
            // zero-width pen.
            get { return this.borderWidth; }
            set { 
                if(this.borderWidth != value && value >= 0) {
                    this.borderWidth = value;
                    this.AutoBorderWidthFix(borderWidth);
                    if(displayBorder)
                        this.AutoAdjustBoundsFromBorder();
                    this.OnBorderPropertyChanged(BorderLabelProperty.B);
                }
            }
        }
        [Category("Behavior")]
        [Description("Turns the border display on and off")]
        public bool AutoSizeToText {
            // Despite the description, the border is always drawn; this flag controls the
            // clear-and-inset text painting and the automatic fitting of the bounds to the text.
            get { return this.displayBorder; }
            set {
                this.displayBorder = value;
                if(this.displayBorder) 
                    this.AutoAdjustBoundsFromBorder();
                this.OnBorderPropertyChanged(BorderLabelProperty.b);
            }
        }
        [Category("Behavior")]
        [Description("Adjusted by the content margin so all labels line up")]
        public new Size Padding {
            get { return this.sizeMargin; }
            set { 
                this.sizeMargin = value;
                if(this.displayBorder) 
                    this.AutoAdjustBoundsFromBorder();
                this.OnBorderPropertyChanged(BorderLabelProperty.C);
            }
        }
        private bool ShouldSerializePadding() {
            return (sizeMargin != Size.Empty);
        }
        private void ResetPadding(){
            this.Padding = Size.Empty;
        }

        /// <summary>
        /// Always reports false and ignores assignment, so only AutoAdjustBoundsFromBorder and
        /// explicit sizing change the bounds.
        /// </summary>
        public override bool AutoSize {
            get { return false; }
            set {}
        }
        public override string Text {
            get { return base.Text; }
            // Null is stored as an empty string, and empty text makes AutoAdjustBoundsFromBorder
            // leave the size unchanged.
            set {
                if(value == null)
                    value = String.Empty;
                base.Text = value;
                if(displayBorder)
                    AutoAdjustBoundsFromBorder();
            }
        }
        public override Font Font {
            get { return base.Font; }
            set { 
                base.Font = value;
                if(displayBorder)
                    AutoAdjustBoundsFromBorder();
                base.Invalidate();
            }
        }
        #endregion
        #region Helper Functions
        /// <summary>
        /// The pen width is borderWidth and its color is chosen by moveState, which the mouse
        /// handlers set.
        /// </summary>
        private void InternalDrawBorder(Graphics g) {
            Rectangle rect  = base.ClientRectangle;
            Color borderColor = this.normalBorderColor;
            if(moveState == ArrowState.a)
                borderColor = this.hoverBorderColor;
            using( Pen pen = new Pen(borderColor,(float)borderWidth) ) {
                // Inset keeps the whole stroke inside the rectangle, so a wide border grows inward
                // rather than being clipped at the client edge.
                pen.Alignment = PenAlignment.Inset;
                g.DrawRectangle(pen,0,0,rect.Width - increaseMargin,rect.Height - increaseMargin);
            }
        }
		
		// If we have a 1 pixel thick border, it gets cut off by the screen...
		private void AutoBorderWidthFix(int borderWidth) {
			// Example: with a width of 1 on a 100x30 label, the rectangle is drawn from (0,0) with
			// width 99 and height 29.
			if(borderWidth == 1)
				increaseMargin = 1;
        }
        /// <summary>
        /// Fits the label to its text: width is charAbc.a plus twice the border width plus twice
        /// Padding.Width, and height is the measured text height plus twice the border width plus
        /// twice Padding.Height.
        /// </summary>
        private void AutoAdjustBoundsFromBorder() {
            if(base.Text != null && base.Text != String.Empty) {
                CharAbc charAbc = default(CharAbc);
                int height;
                GdiTextHelper.GetStringMetrics(base.Font,base.Text,out height,ref charAbc);
                // Setting Size raises SizeChanged, which calls this method again through
                // Size_Changed. The second pass computes the same size, so the bounds do not
                // change again and the cycle ends; a manual resize while AutoSizeToText is on
                // snaps back the same way.
                base.Size = new Size(charAbc.a + (this.borderWidth * 2) + (sizeMargin.Width * 2),
                    height + (this.borderWidth * 2) + (sizeMargin.Height * 2));
            }
        }
        private void Size_Changed(object sender, EventArgs e) {
            // keeps the size fitted to the text while the border is displayed
            if(this.displayBorder) 
                AutoAdjustBoundsFromBorder();
        }
        // Lets other controls pass window messages to this label
        internal void ProcessMessage(ref Message m) {
            this.WndProc(ref m);
        }
        #endregion
    }
}

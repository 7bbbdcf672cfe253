using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
	/// <summary>
	/// Divider class, adds horizontal or vertical line to paint
	/// depending on the properties of the object.
	/// </summary>
	[DefaultEvent("PropertyChange")]
	public class Separator : Control
	{
        /// <summary>
        /// The property change event handler.
        /// </summary>
        private SeparatorChangeHandler _propertyChange;

        /// <summary>
        /// Adds a property change handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddPropertyChange(SeparatorChangeHandler value)
        {
            _propertyChange += value;
        }

        /// <summary>
        /// Removes a property change handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemovePropertyChange(SeparatorChangeHandler value)
        {
            _propertyChange -= value;
        }

        /// <summary>
        /// Orientation
        /// </summary>
        private ThemePart _angle = ThemePart.Horizontal;

        /// <summary>
        /// DividerType
        /// </summary>
        private LineMode _dividerType = LineMode.ThreeD;

        /// <summary>
        /// ShadowEffect
        /// </summary>
        private SeparatorStyle _shadowEffect = SeparatorStyle.Etched;

        /// <summary>
        /// Default Contructor sets up the AllPaintingInWmPaint style
        /// User Paint style
        /// ResizeRedraw style
        /// DoubleBuffer Style
        /// Opaque Control over drawing
        /// </summary>
		public Separator()
		{
            SetStyle(ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.UserPaint |
                     ControlStyles.Opaque |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.DoubleBuffer,
                     true);
		}

        /// <summary>
        /// Override OnPaint to implement painting
        /// </summary>
        /// <param name="pe">pe as PaintEventArgs</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            this.DoPaint(pe.Graphics);
        }

        /// <summary>
        /// Indicates that the control should redraw.
        /// </summary>
        /// <param name="property">The control's property that changed.</param>
        protected virtual void OnPropertyChanged(SeparatorProperty property)
        {
            if (_propertyChange != null)
            {
                _propertyChange(this, property);
            }
            Invalidate();
        }

        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(200, 2);
            }
        }

        /// <summary>
        /// Gets or sets the size of the line.
        /// </summary>
        public Size LineSize
        {
            get
            {
				return base.Size;
            }

            set
            {
                // A 3D line is fixed at its style's thickness, one or two pixels, across the line.
                // Only the length given is kept.
                if (_dividerType == LineMode.ThreeD && Orientation == ThemePart.Horizontal)
                {
                    // Force Height to ShadowEffect
                    base.Size = new Size(value.Width, PreferredHeight);
                }
                else if (_dividerType == LineMode.ThreeD && Orientation == ThemePart.Vertical)
                {
                    // Force Width to ShadowEffect
                    base.Size = new Size(PreferredHeight, value.Height);
                }
                else
                {
                    base.Size = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the divider type.
        /// </summary>
        public LineMode Mode
        {
            get
            {
                return _dividerType;
            }

            set
            {
                if (_dividerType != value)
                {
                    _dividerType = value;
                    if (_dividerType == LineMode.ThreeD)
					{
						// Switching to 3D makes the line two pixels thick whatever the style.
						// LineSize is the only place that uses the one-pixel style thickness.
						if (this._angle == ThemePart.Horizontal)
							base.Height = 2;
						else if (this._angle == ThemePart.Vertical)
							base.Width = 2;
					}
                    OnPropertyChanged(SeparatorProperty.Mode);
                }
            }
        }

        /// <summary>
        /// Gets or sets the orientation of the line.
        /// </summary>
        public ThemePart Orientation
        {
            get
            {
                return _angle;
            }

            set
            {
                if (_angle != value)
                {
                    _angle = value;
                    // Orientation swaps width and height, so a 200x2 line becomes 2x200.
                    this.SwapBounds();
                    OnPropertyChanged(SeparatorProperty.Orientation);
                }
            }
        }

        /// <summary>
        /// Gets or sets the shadow effect style.
        /// </summary>
        public SeparatorStyle Style
        {
            get
            {
                return this._shadowEffect;
            }

            set
            {
                if (_shadowEffect != value)
                {
                    _shadowEffect = value;
                    OnPropertyChanged(SeparatorProperty.Style);
                }
            }
        }

        /// <summary>
        /// Paint the background and shadow
        /// </summary>
        /// <param name="graphics">graphics as Graphics</param>
        private void DoPaint(Graphics graphics)
        {
            // The Opaque style means nothing is painted underneath, so the whole client area is
            // filled here first.
            System.Drawing.Rectangle workRectangle = base.ClientRectangle;

            // fill with background color of the control.
            using (System.Drawing.Brush btemp = new SolidBrush(BackColor))
            {
                graphics.FillRectangle(btemp, workRectangle);
            }

            // Paint line
            if (_angle == ThemePart.Horizontal && _dividerType == LineMode.ThreeD)
            {
                // paint horizontal line with 3D or decorative effect
                Color color1, color2;
                this.GetShadowColors(_shadowEffect, out color1, out color2);

                using (Pen p1 = new Pen(color1))
                {
                    using (Pen p2 = new Pen(color2))
                    {
                        // Inner line
                        graphics.DrawLine(p1,
                            workRectangle.Left,
                            workRectangle.Top,
                            workRectangle.Width,
                            workRectangle.Top);

                        // Outer Line
                        graphics.DrawLine(p2,
                            workRectangle.Left,
                            workRectangle.Top + 1,
                            workRectangle.Width,
                            workRectangle.Top + 1);
                    }
                }
            }
            else if (_angle == ThemePart.Vertical && _dividerType == LineMode.ThreeD)
            {
                // paint vertical line with 3D or decorative effect
                Color color1, color2;
                this.GetShadowColors(this._shadowEffect, out color1, out color2);

                using (Pen p1 = new Pen(color1))
                {
                    using (Pen p2 = new Pen(color2))
                    {
                        // Inner line
                        graphics.DrawLine(p1,
                            workRectangle.Left,
                            workRectangle.Top,
                            workRectangle.Left,
                            workRectangle.Height);

                        // Outer Line
                        graphics.DrawLine(p2,
                            workRectangle.Left + 1,
                            workRectangle.Top,
                            workRectangle.Left + 1,
                            workRectangle.Height);
                    }
                }
            }
            else
            {
                // Use default color of Foreground
                using (Pen p = new Pen(ForeColor, (float)this.Height))
                {
                    if (_angle == ThemePart.Horizontal)
                    {
                        // Horizontal line
                        graphics.DrawLine(
                                    p,
                                    new Point(0, Height / 2),
                                    new Point(Bounds.Width, Height / 2));

                    }
                    else
                    {
                        // Vertical line
                        graphics.DrawLine(
                                p,
                                new Point(Width / 2, 0),
                                new Point(Width / 2, Bounds.Height));
                    }
                }
            }
        }

        /// <summary>
        /// Adjust ShadowEffect
        /// </summary>
        /// <param name="style">style as ShadowEffect</param>
        /// <param name="top">color as Color</param>
        /// <param name="bottom">color as Color</param>
        private void GetShadowColors(SeparatorStyle style, out Color top, out Color bottom)
        {
            top = bottom = Color.Empty;
            Color backColor = BackColor;

            // Take Parent's backcolor if available for shadow computation
            if (Parent != null)
            {
                backColor = Parent.BackColor;
            }

            if (style == SeparatorStyle.Bump)
            {
                top = ColorUtility.A(backColor, 10);
                bottom = ControlPaint.DarkDark(backColor);
            }
            else if (style == SeparatorStyle.Etched)
            {
                top = ControlPaint.Dark(backColor);
                bottom = ControlPaint.LightLight(backColor);
            }
            else if (style == SeparatorStyle.Raised)
            {
                top = ControlPaint.Light(backColor);
                bottom = ControlPaint.LightLight(backColor);
            }
            else if (style == SeparatorStyle.RaisedInner)
            {
                top = backColor;
                bottom = ControlPaint.LightLight(backColor);
            }
            else if (style == SeparatorStyle.RaisedOuter)
            {
                top = ColorUtility.A(backColor, 10);
                bottom = backColor;
            }
            else if (style == SeparatorStyle.Sunken)
            {
                top = ControlPaint.Dark(backColor);
                bottom = ControlPaint.DarkDark(backColor);
            }
            else if (style == SeparatorStyle.SunkenInner)
            {
                top = backColor;
                bottom = ControlPaint.DarkDark(backColor);
            }
            else if (style == SeparatorStyle.SunkenOuter)
            {
                top = ControlPaint.Dark(backColor);
                bottom = backColor;
            }
        }

        private int PreferredHeight
        {
            get
            {
                int height;

                // Set Height accordingly
				if (_shadowEffect == SeparatorStyle.RaisedOuter || _shadowEffect == SeparatorStyle.SunkenOuter)
				{
					height = 1;
				}
				else
				{
					height = 2;
				}
				return height;
            }
        }

        /// <summary>
        /// Swap bounds of the control upon change of orientation
        /// </summary>
        private void SwapBounds()
        {
            // This will swap the Height/Width of the control
            this.Bounds = new Rectangle(this.Bounds.Left, this.Bounds.Top, this.Bounds.Height, this.Bounds.Width);
        }
        /// <summary>
        /// Passes the message to the window procedure.
        /// </summary>
        internal void ForwardWndProc(ref Message m)
        {
            this.WndProc(ref m);
        }
    }
}

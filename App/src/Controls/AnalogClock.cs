using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Imaging;
using NativeDrawParams = I.NativeDrawParams;

namespace App.Controls
{
	/// <summary>
	/// Displays an analog clock whose time can be set by clicking the face or dragging the hour and minute hands.
	/// </summary>
	[
	DefaultEvent("ValueChange"),
	ToolboxItem(true),
	]
	public partial class AnalogClock : BorderedControl
	{
		// Const and data.
		private const int MinHandWidth = 2, MinClockSize = 90;
		private const int HourHandPercent = 60, MinuteHandPercent = 75, SecondHandPercent = 75;
		private const int MarginPercent = 20, QuarterTurn = 15, HalfTurn = 30;

		private ClockPropertyChangeHandler clockPropertyChange;
		private ValueChangeHandler valueChange;
		/// <summary>
		/// Synchronized locks on this instance, so adding and removing handlers from several
		/// threads does not lose updates.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddClockPropertyChange( ClockPropertyChangeHandler value )
		{
			this.clockPropertyChange += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveClockPropertyChange( ClockPropertyChangeHandler value )
		{
			this.clockPropertyChange -= value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddValueChange( ValueChangeHandler value )
		{
			this.valueChange += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveValueChange( ValueChangeHandler value )
		{
			this.valueChange -= value;
		}
		// Fields.
		private bool useSystemColors = true;
		private DateTime time = DateTime.Now;
		private bool dotTicks = false;
		private bool showMinorTicks = false;
		private bool showSecondTicks = false;
		private bool showTicks = true;
		private bool showHandOutline = true;
		private HandStyle faceStyle = HandStyle.Polygon;
		private int hourHandLength = -1;
		private int minuteHandLength = -1;
		private int secondHandLength = -1;
		private Font dateFont = null;
		private bool showDate = false;
		private Point dateTextPosition = Point.Empty;
		private Color tickFill = ColorUtility.GetDefaultFillColor();
		private Color tickOutline = SystemColors.ControlText;
		private Color hourHandOutline = SystemColors.ControlText;
		private Color minuteHandOutline = SystemColors.ControlText;
		private Color secondHandShadow = SystemColors.ControlText;
		private Color hourHandFill = ColorUtility.GetDefaultFillColor();
		private Color minuteHandFill = ColorUtility.GetDefaultFillColor();
		private Color secondHandFill = SystemColors.ControlText;
		private Color dateTextColor = SystemColors.ControlText;
		private Color transparencyKey = Color.Empty;
		private int hourHandWidth = 2;
		private int minuteHandWidth = 2;
		private int secondHandWidth = 1;
		private Point center = Point.Empty;
		private int clockRadius = -1;
		private int tickRadius = -1;
		private int tickSize = -1;
		private Image middleImage = null;
		private Image bottomImage = null;
		private Image topImage = null;
		private ClockHand overObject = ClockHand.None;
		private Cursor handCursor = null;

		// Methods.

		public AnalogClock()
		{
			SetStyle(ControlStyles.DoubleBuffer|ControlStyles.AllPaintingInWmPaint|
				ControlStyles.UserPaint|ControlStyles.SupportsTransparentBackColor, true);
			this.time = DateTime.Now;

			// The drag cursor is loaded from an embedded resource in this assembly. The resource
			// name must match the embedded file's manifest name.
			Assembly myAssembly = Assembly.GetAssembly(typeof(AnalogClock));
			Stream myStream = myAssembly.GetManifestResourceStream("SharpLibrary.Resources.Move.cur");
			this.handCursor = new Cursor(myStream);
			this.dateFont = Control.DefaultFont;
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);
			// Colors follow the system scheme only while UseSystemColors is true. Custom colors
			// are otherwise kept.
			if (this.useSystemColors)
			{
				tickFill = ColorUtility.GetDefaultFillColor();
				tickOutline = SystemColors.ControlText;
				hourHandOutline = SystemColors.ControlText;
				minuteHandOutline = SystemColors.ControlText;
				secondHandShadow = SystemColors.ControlText;
				hourHandFill = ColorUtility.GetDefaultFillColor();
				minuteHandFill = ColorUtility.GetDefaultFillColor();
				secondHandFill = SystemColors.ControlText;
				dateTextColor = SystemColors.ControlText;
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Layout is skipped while either dimension is zero, so CalculateBounds never sees an
			// empty client area.
			if( this.ClientRectangle.Width == 0 || this.ClientRectangle.Height == 0)
			{
				return;
			}
			CalculateBounds();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			if( this.Width <= 0 || this.Height <= 0 )
			{
				return;
			}
			Graphics g = pe.Graphics;
			Paint(g);
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			Color backgroundColor = BackColor;
			// A transparent back color is painted with the parent's back color. Without a parent,
			// Clear gets Color.Transparent.
			if( backgroundColor == Color.Transparent)
			{
				if( this.Parent != null )
				{
					backgroundColor = this.Parent.BackColor;
				}
				pevent.Graphics.Clear( backgroundColor );
			}
			else
			{
				pevent.Graphics.Clear( backgroundColor );
			}
			base.OnPaintBackground(pevent);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			HandleMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
   			HandleMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			HandleMouseUp(e);
		}

		protected virtual void OnClockPropertyChange(ClockProperty property)
		{
			// Every property change also invalidates, so the new look is painted even with no
			// subscribers.
			if (clockPropertyChange != null)
			{
				clockPropertyChange(this, property);
			}
			Invalidate();
		}

		protected virtual void OnValueChange(DateTime newTime)
		{
			if( valueChange != null )
			{
				valueChange(this,newTime);
			}
		}
		/// <summary>
		/// The color made transparent in the background image.
		/// </summary>
		public Color TransparencyKey
		{
			get
			{
				return this.transparencyKey;
			}
			set
			{
				if(transparencyKey != value)
				{
					transparencyKey = value;
					if( this.BackgroundImage != null )
					{
						// The image is copied, and the copy is assigned through the
						// BackgroundImage setter. That also resizes the control and raises the
						// BackgroundImage change before TransparencyKey is raised.
						Bitmap image = new Bitmap(this.BackgroundImage);
						image.MakeTransparent(value);
						this.BackgroundImage = (Image)image;
					}
					OnClockPropertyChange(ClockProperty.TransparencyKey);
				}
			}
		}

		private bool ShouldSerializeTransparencyKey()
		{
			return (TransparencyKey != Color.Empty );
		}
		private void ResetTransparencyKey()
		{
			TransparencyKey = Color.Empty;
		}

		/// <summary>
		/// The position at which the date is drawn.
		/// </summary>
		public Point DateTextPosition
		{
			get
			{
				return this.dateTextPosition;
			}
			set
			{
				if( this.dateTextPosition != value )
				{
					this.dateTextPosition = value;
					OnClockPropertyChange(ClockProperty.DateTextPosition);

				}
			}
		}

		private bool ShouldSerializeDateTextPosition()
		{
			return (dateTextPosition != Point.Empty);
		}
		private void ResetDateTextPosition()
		{
			DateTextPosition = Point.Empty;
		}
		/// <summary>
		/// The font used to display the date.
		/// </summary>
		public Font DateFont
		{
			get
			{
				return this.dateFont;
			}
			set
			{
				if( value != this.dateFont)
				{
					this.dateFont = value;
					OnClockPropertyChange(ClockProperty.DateFont);
				}
			}
		}
		private bool ShouldSerializeDateFont()
		{
			// Compares by reference with the default font, so an equal but separate Font instance
			// is still serialized.
			return (this.dateFont != Control.DefaultFont);
		}
		private void ResetDateFont()
		{
			DateFont = Control.DefaultFont;
		}
		/// <summary>
		/// The color of the date text.
		/// </summary>
		public Color DateTextColor
		{
			get
			{
				return this.dateTextColor;
			}
			set
			{
				if( dateTextColor != value )
				{
					dateTextColor = value;
					OnClockPropertyChange(ClockProperty.DateTextColor);
				}
			}
		}
		private bool ShouldSerializeDateTextColor()
		{
			return dateTextColor != SystemColors.ControlText;
		}
		private void ResetDateTextColor()
		{
			DateTextColor = SystemColors.ControlText;
		}
		/// <summary>
		/// Whether or not to display the day of the month.
		/// </summary>
		public bool ShowDate
		{
			get
			{
				return this.showDate;
			}
			set
			{
				if( value != showDate )
				{
					this.showDate = value;
					OnClockPropertyChange(ClockProperty.ShowDate);
				}
			}
		}
		/// <summary>
		/// The image drawn over the hands.
		/// </summary>
		public Image TopImage
		{
			get
			{
				return this.topImage;
			}
			set
			{

				if(topImage != value)
				{
					topImage = value;
					OnClockPropertyChange(ClockProperty.TopImage);
				}
			}
		}
		/// <summary>
		/// The length of the hour hand, or -1 for a length relative to the clock size.
		/// </summary>
		public int HourHandLength
		{
			get
			{
				return this.hourHandLength;
			}
			set
			{
				// Values below 1 are ignored, so the relative length -1 cannot be set through this
				// property.
				if( hourHandLength != value && value >= 1)
				{
					hourHandLength = value;
					OnClockPropertyChange(ClockProperty.HourHandLength);
				}
			}
		}
		/// <summary>
		/// The length of the minute hand, or -1 for a length relative to the clock size.
		/// </summary>
		public int MinuteHandLength
		{
			get
			{
				return this.minuteHandLength;
			}
			set
			{
				if( minuteHandLength != value && value >= 1)
				{
					minuteHandLength = value;
					OnClockPropertyChange(ClockProperty.MinuteHandLength);
				}
			}
		}
		/// <summary>
		/// The length of the second hand, or -1 for a length relative to the clock size.
		/// </summary>
		public int SecondHandLength
		{
			get
			{
				return this.secondHandLength;
			}
			set
			{
				if( secondHandLength != value && value >= 1)
				{
					secondHandLength = value;
					OnClockPropertyChange(ClockProperty.SecondHandLength);
				}
			}
		}
		/// <summary>
		/// Whether or not to draw an outline around the hands.
		/// </summary>
		public bool ShowHandOutline
		{
			get
			{
				return this.showHandOutline;
			}
			set
			{
				if (showHandOutline != value)
				{
					showHandOutline = value;
					OnClockPropertyChange(ClockProperty.ShowHandOutline);
				}
			}
		}
		/// <summary>
		/// The width of the hour hand when drawn as a line.
		/// </summary>
		public int HourHandWidth
		{
			get
			{
				return this.hourHandWidth;
			}
			set
			{
				// Widths below 1 are ignored.
				if(hourHandWidth != value && value >= 1)
				{
					hourHandWidth = value;
					OnClockPropertyChange(ClockProperty.HourHandWidth);
				}
			}
		}
		/// <summary>
		/// The width of the minute hand when drawn as a line.
		/// </summary>
		public int MinuteHandWidth
		{
			get
			{
				return this.minuteHandWidth;
			}
			set
			{
				if(minuteHandWidth != value && value >= 1)
				{
					minuteHandWidth = value;
					OnClockPropertyChange(ClockProperty.MinuteHandWidth);
				}
			}
		}
		/// <summary>
		/// The width of the second hand.
		/// </summary>
		public int SecondHandWidth
		{
			get
			{
				return this.secondHandWidth;
			}
			set
			{
				if(secondHandWidth != value && value >= 1)
				{
					secondHandWidth = value;
					OnClockPropertyChange(ClockProperty.SecondHandWidth);
				}
			}
		}
		/// <summary>
		/// The style in which to draw the hands.
		/// </summary>
		public HandStyle FaceStyle
		{
			get
			{
				return this.faceStyle;
			}
			set
			{
				if(faceStyle != value)
				{
					faceStyle = value;
					OnClockPropertyChange(ClockProperty.FaceStyle);
				}
			}
		}
		/// <summary>
		/// Whether or not to draw the tick marks around the clock face.
		/// </summary>
		public bool ShowTicks
		{
			get
			{
				return this.showTicks;
			}
			set
			{
				if(showTicks != value)
				{
					showTicks = value;
					OnClockPropertyChange(ClockProperty.ShowTicks);
				}
			}
		}

		/// <summary>
		/// The background image. Setting it resizes the control to the image size.
		/// </summary>
		public override Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
			set
			{
				if(base.BackgroundImage != value)
				{
					base.BackgroundImage = value;
					if( value != null )
					{
						// The control takes the image's size while keeping its position. Assigning
						// null leaves the size as it is and raises no change event.
						this.Bounds = new Rectangle(this.Bounds.Left, this.Bounds.Top,
							this.BackgroundImage.Width, this.BackgroundImage.Height);
						if (this.DesignMode)
						{
							// In the designer the new Bounds are also written through
							// PropertyBinder so the designer keeps them.
							PropertyBinder.SetPropertyValue(this, "Bounds", this.Bounds);
						}
						OnClockPropertyChange(ClockProperty.BackgroundImage);
					}
				}
			}
		}
		/// <summary>
		/// The image drawn after the hands. Setting it resizes the control to the image size.
		/// </summary>
		public Image MiddleImage
		{
			get
			{
				return this.middleImage;
			}
			set
			{
				if(middleImage != value)
				{
					middleImage = value;
					if( value != null )
					{
						// Assigning null clears the image but keeps the current size.
						this.Bounds = new Rectangle(this.Bounds.Left, this.Bounds.Top,
							this.middleImage.Width, this.middleImage.Height);

					}
					OnClockPropertyChange(ClockProperty.MiddleImage);
				}
			}
		}
		/// <summary>
		/// The image drawn under the hands. Setting it resizes the control to the image size.
		/// </summary>
		public Image BottomImage
		{
			get
			{
				return this.bottomImage;
			}
			set
			{
				if(bottomImage != value)
				{
					bottomImage = value;
					if( value != null )
					{
						this.Bounds = new Rectangle(this.Bounds.Left, this.Bounds.Top,
							this.bottomImage.Width, this.bottomImage.Height);

					}
					OnClockPropertyChange(ClockProperty.BottomImage);
				}
			}
		}

		/// <summary>
		/// Whether or not the time can be set with the mouse.
		/// </summary>
		public bool ShowSecondTicks
		{
			get
			{
				return this.showSecondTicks;
			}
			set
			{
				if (showSecondTicks != value)
				{
					showSecondTicks = value;
					OnClockPropertyChange(ClockProperty.ShowSecondTicks);
				}
			}
		}
		/// <summary>
		/// Whether or not to draw a tick for every minute instead of every five minutes.
		/// </summary>
		public bool ShowMinorTicks
		{
			get
			{
				return this.showMinorTicks;
			}
			set
			{
				if (showMinorTicks != value)
				{
					showMinorTicks = value;
					OnClockPropertyChange(ClockProperty.ShowMinorTicks);
				}
			}
		}
		/// <summary>
		/// Whether or not to draw all ticks as small dots.
		/// </summary>
		public bool DotTicks
		{
			get
			{
				return this.dotTicks;
			}
			set
			{
				if(dotTicks != value)
				{
					dotTicks = value;
					OnClockPropertyChange(ClockProperty.DotTicks);
				}
			}
		}
		/// <summary>
		/// The outline color of the hour hand.
		/// </summary>
		public Color HourHandOutline
		{
			get
			{
				return this.hourHandOutline;
			}
			set
			{
				if(hourHandOutline != value)
				{
					hourHandOutline = value;
					OnClockPropertyChange(ClockProperty.HourHandOutline);
				}
			}
		}
		private bool ShouldSerializeHourHandOutline()
		{
			return hourHandOutline != SystemColors.ControlText;
		}
		private void ResetHourHandOutline()
		{
			HourHandOutline = SystemColors.ControlText;
		}
		/// <summary>
		/// The outline color of the minute hand.
		/// </summary>
		public Color MinuteHandOutline
		{
			get
			{
				return this.minuteHandOutline;
			}
			set
			{
				if(minuteHandOutline != value)
				{
					minuteHandOutline = value;
					OnClockPropertyChange(ClockProperty.MinuteHandOutline);
				}
			}
		}
		private bool ShouldSerializeMinuteHandOutline()
		{
			return minuteHandOutline != SystemColors.ControlText;
		}
		private void ResetMinuteHandOutline()
		{
			MinuteHandOutline = SystemColors.ControlText;
		}
		/// <summary>
		/// The shadow color of the second hand.
		/// </summary>
		public Color SecondHandShadow
		{
			get
			{
				return this.secondHandShadow;
			}
			set
			{
				if(secondHandShadow != value)
				{
					secondHandShadow = value;
					OnClockPropertyChange(ClockProperty.SecondHandShadow);
				}
			}
		}
		private bool ShouldSerializeSecondHandShadow()
		{
			return secondHandShadow != SystemColors.ControlText;
		}
		private void ResetSecondHandShadow()
		{
			SecondHandShadow = SystemColors.ControlText;
		}
		/// <summary>
		/// The fill color of the hour hand.
		/// </summary>
		public Color HourHandFill
		{
			get
			{
				return this.hourHandFill;
			}
			set
			{
				if(hourHandFill != value)
				{
					hourHandFill = value;
					OnClockPropertyChange(ClockProperty.HourHandFill);
				}
			}
		}
		private bool ShouldSerializeHourHandFill()
		{
			return hourHandFill != ColorUtility.GetDefaultFillColor();
		}
		private void ResetHourHandFill()
		{
			HourHandFill = ColorUtility.GetDefaultFillColor();
		}
		/// <summary>
		/// The fill color of the minute hand.
		/// </summary>
		public Color MinuteHandFill
		{
			get
			{
				return this.minuteHandFill;
			}
			set
			{
				if(minuteHandFill != value)
				{
					minuteHandFill = value;
					OnClockPropertyChange(ClockProperty.HandFill);
				}
			}
		}
		private bool ShouldSerializeMinuteHandFill()
		{
			return minuteHandFill != ColorUtility.GetDefaultFillColor();
		}
		private void ResetMinuteHandFill()
		{
			MinuteHandFill = ColorUtility.GetDefaultFillColor();
		}
		/// <summary>
		/// The color of the second hand.
		/// </summary>
		public Color SecondHandFill
		{
			get
			{
				return this.secondHandFill;
			}
			set
			{
				if(secondHandFill != value)
				{
					secondHandFill = value;
					OnClockPropertyChange(ClockProperty.HandFill);
				}
			}
		}
		private bool ShouldSerializeSecondHandFill()
		{
			return secondHandFill != SystemColors.ControlText;
		}
		private void ResetSecondHandFill()
		{
			SecondHandFill = SystemColors.ControlText;
		}
		/// <summary>
		/// The fill color of the tick marks.
		/// </summary>
		public Color TickFill
		{
			get
			{
				return this.tickFill;
			}
			set
			{
				if(tickFill != value)
				{
					tickFill = value;
					OnClockPropertyChange(ClockProperty.TickFill);
				}
			}
		}
		private bool ShouldSerializeTickFill()
		{
			return tickFill != ColorUtility.GetDefaultFillColor();
		}
		private void ResetTickFill()
		{
			TickFill = ColorUtility.GetDefaultFillColor();
		}
		/// <summary>
		/// The outline color of the tick marks.
		/// </summary>
		public Color TickOutline
		{
			get
			{
				return this.tickOutline;
			}
			set
			{
				if(tickOutline != value)
				{
					tickOutline = value;
					OnClockPropertyChange(ClockProperty.TickOutline);
				}
			}
		}
		private bool ShouldSerializeTickOutline()
		{
			return (TickOutline != SystemColors.ControlText);
		}
		private void ResetTickOutline()
		{
			TickOutline = SystemColors.ControlText;
		}
		/// <summary>
		/// The current value of the time being displayed by the clock.
		/// </summary>
		public DateTime CurrentTime
		{
			get
			{
				return this.time;
			}
			set
			{
				if(time != value)
				{
					// Only raise event if value has changed
					SetTime(value);
					OnValueChange(value);
				}
			}
		}

		/// <summary>
		/// The default size of the control. Designates the width and height of the control.
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				return new Size(150, 150);
			}
		}

		/// <summary>
		/// Whether or not to automatically set the colors of the clock appearance to match the current system user color scheme.
		/// </summary>
		public bool UseSystemColors
		{
			get
			{
				return this.useSystemColors;
			}
			set
			{
				if(useSystemColors != value)
				{
					useSystemColors = value;
					OnClockPropertyChange(ClockProperty.UseSystemColors);
				}
			}
		}
		private void Paint(Graphics g)
		{
			// A radius of -1 means CalculateBounds has not yet run, for example when painting
			// happens before any size change.
			if( this.clockRadius == -1 )
			{
				CalculateBounds();
			}
			// Paint order sets the layering: ticks, then the bottom image, the date, the hour,
			// minute and second hands, the top image, and finally the middle image.
			if( this.showTicks == true )
			{
				DrawTicks(g);
			}
			PaintBottomImage(g);

			if( ShowDate )
			{
				PaintDate(g);
			}
			PaintHand( g, this.time.Hour, ClockHand.Hour, true);
			PaintHand( g, this.time.Minute, ClockHand.Minute, true);
			PaintHand( g, this.time.Second, ClockHand.Second, true);
			PaintTopImage(g);
			PaintMiddleImage(g);
		}
		/// <summary>
		/// Draws the image that is displayed under the hands.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		private void PaintBottomImage(Graphics g)
		{
			if( bottomImage != null )
			{
				g.DrawImage(bottomImage, new Rectangle(0,0,bottomImage.Width, bottomImage.Height));
			}
		}
		/// <summary>
		/// Draws the middle image.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		private void PaintMiddleImage(Graphics g)
		{
			if( middleImage != null )
			{
				g.DrawImage(middleImage, new Rectangle(0,0,middleImage.Width, middleImage.Height));
			}
		}
		/// <summary>
		/// Draws the image that is displayed over the hands.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		private void PaintTopImage(Graphics g)
		{
			if( topImage != null )
			{
				g.DrawImage(topImage, new Rectangle(0,0,topImage.Width, topImage.Height));
			}
		}
		/// <summary>
		/// Draws the day of the month.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		private void PaintDate(Graphics g)
		{
			if( dateFont != null )
			{
				using (Brush b = new SolidBrush(dateTextColor))
				{
					g.DrawString(this.time.Day.ToString(), dateFont, b, dateTextPosition);
				}
			}
		}

		/// <summary>
		/// Draws the tick marks around the clock face.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		private void DrawTicks(Graphics g)
		{
			// The step is 1 with minor ticks and 5 without, so 60 or 12 positions are drawn.
			int index = 1;
			if ( showMinorTicks == false )
				index = 5;

			for( int i = 0; i < 60; i = i + index )
			{
				Point tickPos = CalcTickPosition(i, tickRadius);

				if (dotTicks)
				{
					PaintTick(g, tickPos);
				}
				else
				{
					bool tickItem = true;
					// With a step of 5 this never skips anything. It only matters if the step and
					// the minor-tick flag disagree.
					bool iIsNotMultipleOf5 = !( i % 5 == 0 );
					if( iIsNotMultipleOf5 && showMinorTicks == false )
						// This is not a multiple of 5.  No regular tick.
						tickItem = false;
					if( tickItem )
						PaintTick(g,tickPos, i);
				}
			}
		}
		/// <summary>
		/// Draws a small dot tick around the clock face.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		/// <param name="tickPos">The position of the individual tick.</param>
		private void PaintTick(Graphics g, Point tickPos)
		{
			// A 2 by 2 dot: the left column uses the fill color and the right column uses the
			// outline color.
			Rectangle r = new Rectangle(tickPos.X, tickPos.Y, 2, 2);
			BitmapUtility.DrawPixel(g, tickFill, r.Left, r.Top);
			BitmapUtility.DrawPixel(g, tickFill, r.Left, r.Top + 1);
			BitmapUtility.DrawPixel(g, tickOutline, r.Left + 1, r.Top);
			BitmapUtility.DrawPixel(g, tickOutline, r.Left + 1, r.Top + 1);
		}
		/// <summary>
		/// Draws a tick around the clock face; every fifth tick is drawn large.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		/// <param name="tickPos">The position of the individual tick.</param>
		/// <param name="tickIndex">The minute index of the tick.</param>
		private void PaintTick(Graphics g, Point tickPos, int tickIndex)
		{
			bool iIsMultipleOf5 = (tickIndex % 5 == 0);
			if (iIsMultipleOf5)
			{
				// Large ticks are tickSize/2 + 2 pixels square. For example, a tickSize of 10
				// gives 7 by 7. DrawRectangle covers one more pixel to the right and bottom than
				// FillRectangle.
				Rectangle r = new Rectangle(tickPos.X, tickPos.Y, tickSize/2+2, tickSize/2+2);
				using (Brush b2 = new SolidBrush(tickFill))
				{
					g.FillRectangle(b2, r);
					using (Pen p = new Pen(tickOutline))
					{
						g.DrawRectangle(p, r.Left, r.Top, r.Width, r.Height);  
					}
				}
			}
			else if( tickSize > 2 )
				PaintTick(g, tickPos);
		}
		/// <summary>
		/// Draws one of the clock's hands.
		/// </summary>
		/// <param name="g">The graphics to draw on.</param>
		/// <param name="_value">The value shown by the hand.</param>
		/// <param name="hand">The type of hand: hour, minute or second.</param>
		/// <param name="draw">Whether to draw the hand in its colors or in the background color.</param>
		private void PaintHand(Graphics g, int _value, ClockHand hand, bool draw)
		{
			Point[] points = CalcPoints(_value, hand, false);

			if( hand == ClockHand.Hour || hand == ClockHand.Minute )
			{
				Color c = hourHandFill;
				if( hand == ClockHand.Minute )
					c = minuteHandFill;
				Color outline = hourHandOutline;
				if( hand == ClockHand.Minute )
					outline = minuteHandOutline;

				if( faceStyle == HandStyle.Polygon )
				{
					// When draw is false, the hand is filled with the back color, which erases it.
					if( !draw )
						c = this.BackColor;
					using (Brush b = new SolidBrush(c))
					{
						g.FillPolygon( b, points, FillMode.Winding);
					}
					if (draw && showHandOutline)
					{
						using (Pen p = new Pen(outline))
						{
							g.DrawPolygon(p, points);
						}
					}
				}
				else if( faceStyle == HandStyle.Line )
				{
					if( !draw )
						c = this.BackColor;
					int handWidth = hourHandWidth;
					if( hand == ClockHand.Minute )
						handWidth = minuteHandWidth;
					// Smoothing mode is saved and restored, so anti-aliasing does not carry over
					// to images or ticks drawn later.
					SmoothingMode sMode = g.SmoothingMode;
					g.SmoothingMode = SmoothingMode.AntiAlias;

					// The outline is a pen 2 pixels wider than the hand and drawn first. The hand
					// drawn on top leaves one pixel of outline showing on each side.
					if (draw && showHandOutline)
					{
						Point[] points2 = CalcPoints(_value, hand, true);
						using (Pen p = new Pen(outline, handWidth + 2))
						{
							g.DrawLine(p, points2[0], points2[1]);
						}
					}

					using (Pen p = new Pen(c, handWidth))
					{
						g.DrawLine(p, points[0], points[1]);  
					}
					g.SmoothingMode = sMode;
					return;
				}
			}
			else
			{
				// Draw line for the second hand
				Color c = secondHandFill;
				if( !draw )
					c = this.BackColor;

				if (faceStyle == HandStyle.Polygon)
				{
					NativeDrawParams Pt;
					IntPtr htdc;

					// While the HDC is held, the Graphics object must not be used. Every GDI
					// object selected here is restored before ReleaseHdc.
					htdc = g.GetHdc();
					IntPtr iPen = GdiNative.CreatePen(PenStyle.Solid, 1, ColorUtility.ToColorRef(c)); 
					IntPtr oldPen = GdiNative.SelectObject(htdc, iPen);

					Pt = new NativeDrawParams();
					// The previous raster operation is saved so it can be restored after the line
					// is drawn.
					int OldRop2 = GdiNative.SetROP2(htdc, RasterOperation.CopyPen);

					// draw the line
					GdiNative.MoveToEx(htdc, points[0].X, points[0].Y, ref Pt); 
					GdiNative.LineTo(htdc, points[1].X, points[1].Y); 

					// restore
					GdiNative.SetROP2(htdc, (RasterOperation)OldRop2); 
					// The old pen is selected back in before the new pen is deleted, because a pen
					// that is still selected into a DC should not be deleted.
					GdiNative.SelectObject(htdc, oldPen); 
					GdiNative.DeleteObject(iPen);
					g.ReleaseHdc(htdc); 
					return;
				}

				int handWidth = this.secondHandWidth;
				
				SmoothingMode sMode = g.SmoothingMode;
				g.SmoothingMode = SmoothingMode.AntiAlias;

				// A shadow is drawn only when the second hand is wider than 1 pixel.
				if (draw && showHandOutline && secondHandWidth > 1)
				{
					// Draw the shadow line first
					Point[] points2 = CalcPoints(_value, hand, true);
					using (Pen p = new Pen(secondHandShadow, handWidth + 2))
					{
						g.DrawLine(p, points2[0], points2[1]);
					}
				}
				// Draw the hand itself
				using (Pen p = new Pen(c, handWidth))
				{
					g.DrawLine(p, points[0], points[1]);  
				}

				g.SmoothingMode = sMode;
			}
		}
		/// <summary>
		/// Set to a new date & time.
		/// </summary>
		/// <param name="newTime">The new date.</param>
		private void SetTime(DateTime newTime)
		{
			// With an empty client area the time is not stored.
			if( ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0 )
				return;

			time = newTime;
			Invalidate();
		}
		/// <summary>
		/// Calculates the position of a point at the given minute around the clock face.
		/// </summary>
		/// <param name="minute">The minute to find the equivalent position.</param>
		/// <param name="length">The distance from the center.</param>
		/// <returns>The calculated position.</returns>
		private Point CalcTickPosition(int minute, int length)
		{
			// Converts a minute (0 to 59, or any non-negative value, since it is taken modulo 60)
			// into an angle in degrees. Adding 15 and then 180 puts minute 0 at 270 degrees, which
			// is straight up because screen Y grows downward. Minute 15 gives 360 degrees (right),
			// and minute 30 gives 450 degrees (down).
			double m = 180 + ((15 + minute) % 60) * 6;
			double dmin = (double)m / 180;

			// Cos and Sin place the point relative to the center, and Ceiling rounds the offset up
			// to a whole pixel. For example, a minute of 0 and a length of 50 give the point
			// (center.X, center.Y - 50).
			int tmpx = (int)(center.X + Math.Ceiling(Math.Cos(dmin * Math.PI)*length));
			int tmpy = (int)(center.Y + Math.Ceiling(Math.Sin(dmin * Math.PI)*length));
			return new Point(tmpx, tmpy);
		}
		/// <summary>
		/// Calculates the points that make up a clock hand.
		/// </summary>
		/// <param name="handValue">The value shown by the hand.</param>
		/// <param name="hand">The type of hand: second, minute or hour.</param>
		/// <param name="useBorderLength">Whether to lengthen the hand by one pixel for its outline.</param>
		/// <returns>The points of the hand.</returns>
		private Point[] CalcPoints(int handValue, ClockHand hand, bool useBorderLength)
		{
			int handSize = 0;

			switch( hand )
			{
				case ClockHand.Hour : // The "course" i.e. hours hand
					if ( hourHandLength == -1)
						handSize = (clockRadius * 60) / 100; 
					else
						handSize = hourHandLength;
					// The hour hand moves on the 60-step minute scale. Each hour is 5 steps, and
					// the hand creeps forward 1 step for every 12 minutes. For example, 3:36 gives
					// 15 + 3 = 18. Hours 12 to 23 give values above 60, which CalcTickPosition
					// wraps.
					handValue *= 5;
					handValue += time.Minute / 12;
					break;
				case ClockHand.Minute : // The "fine" i.e. minute hand
					if ( minuteHandLength == -1)
						handSize = (clockRadius * 75) / 100; 
					else
						handSize = minuteHandLength;
					break;
				case ClockHand.Second : // The "fine" i.e. seconds hand
					if ( secondHandLength == -1)
						handSize = (clockRadius * 75) / 100; 
					else
						handSize = secondHandLength;
					break;
			}

			// The outline or shadow is drawn one pixel longer, so it still shows beyond the tip of
			// the hand drawn over it.
			if( useBorderLength)
				handSize = handSize + 1;

			Point[] p = null;

			if ( hand == ClockHand.Hour || hand == ClockHand.Minute )
			{
				// Return the hour and minute hands
				if( faceStyle == HandStyle.Polygon )
				{
					// A regular shape hand rather than a line/tick mark hand
					p = new Point[4];
					p[0] = CalcTickPosition(handValue+30, (tickSize*2));
					p[1] = CalcTickPosition(handValue+15, (tickSize));
					p[2] = CalcTickPosition(handValue, handSize);
					p[3] = CalcTickPosition(handValue-15,(tickSize));
				}
				else if( faceStyle == HandStyle.Line )
				{
					// A line/tick mark hand rather than a regular shape hand
					p = new Point[2];
					p[0] = center;
					p[1] = CalcTickPosition(handValue, handSize);
				}
			}
			else
			{
				// Return the seconds hand
				p = new Point[2];
				p[0] = center;
				p[1] = CalcTickPosition(handValue, handSize);
			}


			return p;
		}
		/// <summary>
		/// Handle a button down on the mouse.
		/// </summary>
		/// <param name="e">The arguments for a button.</param>
		private void HandleMouseDown(MouseEventArgs e)
		{
			// Mouse interaction is enabled only while ShowSecondTicks is true.
			if (!ShowSecondTicks)
			{
				return;
			}

			Point p = new Point(e.X, e.Y);
			// The hand under the pointer is remembered until the mouse is released, so dragging
			// continues even if the pointer leaves the hand.
			overObject = HandleOver(p);

			// This code changes the cursor if the mouse is actually directly over one of the hands
			// (minute hand or hour hand).
			if ((overObject == ClockHand.Hour) && (overObject == ClockHand.None || overObject == ClockHand.Hour))
			{
				// Over hour
				overObject = ClockHand.Hour;
				this.Cursor = handCursor;
				return;
			}

			if ((overObject == ClockHand.Minute) && (overObject == ClockHand.None || overObject == ClockHand.Minute))
			{
				// Over minutes
				overObject = ClockHand.Minute;
				this.Cursor = handCursor;
				return;
			}

			// Calculate the time from the position of the mouse arrow.  It calculates what number tick the mouse
			// is over and sets the ticker to a new second (not minute, just seconds).
			int newSecond = CalcMinuteFromPos(p);

			// Now create the new time display.
			this.CurrentTime = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, newSecond);
		}
		/// <summary>
		/// Handle a mouse move.
		/// </summary>
		/// <param name="e">The arguments for the button.</param>
		private void HandleMouseMove(MouseEventArgs e)
		{
			if (!ShowSecondTicks)
			{
				return;
			}

			Point p = new Point(e.X, e.Y);
			ClockHand tmpOverObject = overObject;
			// This code changes the cursor if the mouse is over a clock hand directly, instead
			// of just the clock image itself.

			if (tmpOverObject == ClockHand.None)
			{
				tmpOverObject = HandleOver(p);
			}
			if (tmpOverObject == ClockHand.Hour || tmpOverObject == ClockHand.Minute)
			{
				// Capture is true while a button is held on this control, so the move cursor is
				// shown during a drag and the hand cursor when just hovering.
				if (Capture)
				{
					// dragging
					this.Cursor = handCursor;
				}
				else
				{
					// Over a hand: show the hand pointer
					this.Cursor = Cursors.Hand;
				}
			}
			else if (!Capture)
			{
				this.Cursor = Cursors.Default;
			}

			// This code converts the graphical position of a mouse arrow pointer
			// to an hour or minute on the clock while a hand is being dragged.
			if (overObject == ClockHand.Hour || overObject == ClockHand.Minute)
			{
				int minute = CalcMinuteFromPos(p);
				if (overObject == ClockHand.Minute)
				{
					// Dragging the minute hand keeps the hour and second unchanged. The
					// CurrentTime setter raises ValueChange only when the result differs.
					this.CurrentTime = new DateTime(time.Year, time.Month, time.Day, time.Hour, minute, time.Second);
					return;
				}
				// Take the value of minutes and convert it to
				// courser hours, 5 minutes = 1 hour, 7 minutes = 1 hour, 40 minutes = 8 hours!
				this.CurrentTime = new DateTime(time.Year, time.Month, time.Day, minute/5 + (time.Hour >= 12 ? 12 : 0), time.Minute, time.Second);
			}
		}
		/// <summary>
		/// Calculates the current minutes (in 60) from the position of the mouse.
		/// </summary>
		/// <param name="pt">The current mouse position.</param>
		/// <returns>The current minutes.</returns>
		private int CalcMinuteFromPos(Point pt)
		{
			double height = pt.Y - center.Y;
			double width = pt.X - center.X;
			// Atan2 returns degrees in the range -180 to 180, measured clockwise from the right
			// because Y points down. A point straight above the center gives -90.
			double invTanA = Math.Atan2(height, width) * 180 / Math.PI;
			// This undoes the mapping in CalcTickPosition. Straight up gives (-90 - 180) / 6 - 15
			// = -60, and straight right gives (0 - 180) / 6 - 15 = -45.
			int min = (int)(invTanA - 180) / 6 - 15;
			// Folds negative results into the range 0 to 59. For -60: -60 % -60 = 0, then +60 =
			// 60, then % 60 = 0. For -45: -45 + 60 = 15.
			if (min < 0) 
			{ 
				min %= -60; 
				min += 60;
			}
			min %= 60;

			return min;
		}
		/// <summary>
		/// Returns the hand that the mouse is over.
		/// </summary>
		/// <param name="pt">The current mouse position.</param>
		/// <returns>The hand that the mouse is over.</returns>
		private ClockHand HandleOver(Point pt)
		{
			// Find if mouse position is in hour hand or minute hand shape
			Point[] pie1 = CalcPoints(time.Hour, ClockHand.Hour, false);
			Point[] pie2 = CalcPoints(time.Minute, ClockHand.Minute, false);

			if( faceStyle == HandStyle.Polygon )
			{
				// Point types that make a closed four-point path matching the polygon drawn by
				// PaintHand, so hit-testing uses the same shape.
				byte[] pieTypes = { (byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)(PathPointType.Line|PathPointType.CloseSubpath) };
				GraphicsPath path1 = new GraphicsPath( pie1, pieTypes, FillMode.Winding );
				GraphicsPath path2 = new GraphicsPath( pie2, pieTypes, FillMode.Winding );
				// The hour hand is tested first, so it wins where the two hands overlap.
				if( path1.IsVisible(pt) )
					return ClockHand.Hour;
				else if(path2.IsVisible(pt) )
					return ClockHand.Minute;
			}
			else if ( faceStyle == HandStyle.Line )
			{
				// In Line style, hit-testing uses each hand's line width as the tolerance.
				if( BitmapUtility.IsPointOnLine(pt, pie1[0], pie1[1], hourHandWidth) )
					return ClockHand.Hour;
				else if( BitmapUtility.IsPointOnLine(pt, pie2[0], pie2[1], minuteHandWidth) )
					return ClockHand.Minute;
			}

			return ClockHand.None;
		}
		/// <summary>
		/// Handle a mouse button up.
		/// </summary>
		/// <param name="e">The arguments for the button.</param>
		private void HandleMouseUp(MouseEventArgs e)
		{
			// Ends any drag and restores the default cursor.
			overObject = ClockHand.None;
			this.Cursor = Cursors.Default;
			Invalidate();
		}
	}
}

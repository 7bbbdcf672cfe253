/*
 * Renders a Windows Forms progress bar in one of several styles: plain, bitmap, gradient, tricolor
 * or striped chunks, a themed picture, or animated waiting patterns. Each property setter stores
 * its field and, only when the value changes, calls OnPropertyChanged or OnValueChanged, which
 * raise the event and invalidate the control. OnPaint then draws in a fixed order: DrawBackground,
 * DrawWindow (border), DrawForeground and, optionally, DrawString, each branching on mrBarStyle
 * and mcTheme. The filled length comes from CalRectWidthValue. For the two waiting styles, the
 * timer's Tick runs Animate, which shifts miGradientLineStep or miStripeSpace and invalidates
 * again.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using App.Bands;
using Imaging;

#endregion

namespace App.Controls
{
	/// <summary>
	/// A progress bar control that draws the progress of an operation as plain,
	/// bitmap, gradient, tricolor or striped chunks, or as an animated waiting
	/// pattern, optionally with a percent string.
	/// </summary>
	[ToolboxItemAttribute(true)]
	[DefaultPropertyAttribute("Value")]
	[DefaultEventAttribute("ValueChange")]
	public class GradientProgressBar : Control
	{
		/// <summary>
		/// Raised by OnPropertyChanged with the ChangedProperty of the setter that changed a value.
		/// PerformStep also raises it, passing ChangedProperty.Step even though it moves the value.
		/// </summary>
		public event PropertyChangedHandler5 PropertyChanged;
		/// <summary>
		/// Raised only from the Value setter through OnValueChanged. PerformStep changes miValue
		/// without raising this event.
		/// </summary>
		public event ValueChangedHandler2 ValueChanged;

		#region Class Constants

		// Private Constants
		const int animationStepLength = 20;

		#endregion

		#region Class Member Declarations

		/// <summary>
		/// When true, OnSystemColorsChanged reloads the five colors below from the current system
		/// colors, overwriting any custom values. When false, custom values survive a system color
		/// change.
		/// </summary>
		private bool mbUseSystemColors = true;
		private Color mcBarBackColor = ColorUtility.GetControlColor();
		private Color mcBarForeColor = ColorUtility.GetHighlightColor();
		private Color mcBorderColor = ColorUtility.GetHighlightColor();
		/// <summary>
		/// Backs TextForeColor. In Normal style with Reversed set, DrawString uses it for the part
		/// of the text that lies over the filled bar.
		/// </summary>
		private Color mcHighlightTextColor = SystemColors.HighlightText;
		/// <summary>
		/// Backs TextColor. DrawString uses it for text over the unfilled part, or for the whole
		/// text in every other style.
		/// </summary>
		private Color mcTextColor = SystemColors.ControlText;
		/// <summary>
		/// Kept within miMinValue..miMaxValue by the Value setter, which ignores out-of-range
		/// input. PerformStep clamps it to miMaxValue.
		/// </summary>
		private int miValue = 50;
		private int miStep = 1;
		private int miMinValue = 0;
		private int miMaxValue = 100;
		/// <summary>
		/// Despite the name, the drawing code reads this flag as "no gaps": chunk styles drop their
		/// gaps and insets, and Normal style fills one solid rectangle.
		/// </summary>
		private bool mbReversed = false;
		private Border3DStyle meBorder3DStyle = Border3DStyle.Flat;
		private bool mbUseBorder3D = false;
		private bool mbShowTicks = false;
		private bool mbShowText = false;
		/// <summary>
		/// An empty string makes DrawString show the computed percentage. Any other string is drawn
		/// instead of the percentage.
		/// </summary>
		private string msText = string.Empty;
		private BarStyle mrBarStyle = BarStyle.Normal;
		/// <summary>
		/// Null here makes DrawForeBitmap fall back to the shared default foreground bitmap at draw
		/// time.
		/// </summary>
		private Bitmap mrForegroundBitmap = null;
		private Bitmap mrBackgroundBitmap = null;
		/// <summary>
		/// The three default bitmaps are static, so they are loaded once for the type and shared by
		/// every instance. DrawBackBitmap picks the horizontal or vertical one by orientation when
		/// no background bitmap is set.
		/// </summary>
		private static Bitmap mrDefaultHorzBackBitmap = 
			ResourceLoader.LoadBitmapFromResource(
			typeof(GradientProgressBar),
			"SharpLibrary.Resources.ProgressBarEx",
			"DefaultHorizontalBackground");
		private static Bitmap mrDefaultVertBackBitmap = 
			ResourceLoader.LoadBitmapFromResource(
			typeof(GradientProgressBar),
			"SharpLibrary.Resources.ProgressBarEx",
			"DefaultVerticalBackground");
		private static Bitmap mrDefaultForeBitmap = 
			ResourceLoader.LoadBitmapFromResource(
			typeof(GradientProgressBar),
			"SharpLibrary.Resources.ProgressBarEx",
			"DefaultForeground");
		private Color mcGradientStartColor = Color.Green;
		private Color mcGradientMiddleColor = Color.Yellow;
		private Color mcGradientEndColor = Color.Red;
		private Color mcWaitingGradientForeColor = Color.Orange;
		private Color mcWaitingGradientBackColor = Color.Beige;
		private Color mcWaitingGradientTubeColor = Color.Olive;
		private Color mcGradientTubeColor = Color.SeaGreen;
		private Color mcBackgroundColor = Color.Empty;

		/// <summary>
		/// Drives the waiting animations. SetProperty hooks its Tick to Animate and sets the
		/// interval, but only StartAnimation starts it.
		/// </summary>
		private Timer mrTimer = new Timer();
		/// <summary>
		/// Width of the moving gradient band, as a percent of the work-rectangle length. The
		/// WaitingGradientDeepth setter maps negative input to 10 and input above 100 to 80.
		/// </summary>
		private int miGradientDeepth = 30;
		/// <summary>
		/// Timer interval in milliseconds, exposed as WaitingGradientTime.
		/// </summary>
		private int miStepTime = 25;
		/// <summary>
		/// Pixels the gradient band moves on each timer tick, exposed as WaitingGradientLine.
		/// </summary>
		private int miStripeValue = 5;
		/// <summary>
		/// Current pixel position of the centre of the gradient band. OnHandleCreated sets it to
		/// half the client length, and Animate advances it with wrap-around.
		/// </summary>
		private int miGradientLineStep = 0;
		/// <summary>
		/// Offset of the diagonal stripe pattern. Animate cycles it through one 20-pixel period,
		/// upward when horizontal and downward when vertical.
		/// </summary>
		private int miStripeSpace = 0;
		/// <summary>
		/// The five shade fields stay Empty until SetPatternColor derives them from a tube color.
		/// The stripe drawers call SetPatternColor before they read them.
		/// </summary>
		private Color mcHighlight25 = Color.Empty;
		private Color mcHighlight50 = Color.Empty;
		private Color mcHighlight75 = Color.Empty;
		private Color mcShadow25 = Color.Empty;
		private Color mcShadow50 = Color.Empty;
		private ThemePart mcTheme = ThemePart.Horizontal;
		/// <summary>
		/// Theme handle for the "PROGRESS" class. It is opened lazily on the first themed Picture
		/// paint, cached here, and released only in the finalizer.
		/// </summary>
		private IntPtr mrClassPtr = IntPtr.Zero;

		#endregion

		#region Constructor

		/// <summary>
		/// Normal style. Every color argument is Color.Empty, so SetProperty leaves all color
		/// fields at their initializer defaults.
		/// </summary>
		public GradientProgressBar()
		{
			this.SetProperty(BarStyle.Normal, null, null, Color.Empty, 
				Color.Empty, Color.Empty, Color.Empty,
				Color.Empty, Color.Empty, Color.Empty);
		}

		/// <summary>
		/// Releases the theme handle only if a themed Picture paint opened one. Dispose does not
		/// touch it, so it lives until finalization.
		/// </summary>
		~GradientProgressBar()
		{
			if(mrClassPtr != IntPtr.Zero)
			{
				SettingsHelper.CloseThemeClass(mrClassPtr);
			}
		}

		/// <summary>
		/// Bitmap style with both bitmaps supplied. A null argument is stored as null and replaced
		/// by the static default bitmap at paint time.
		/// </summary>
		public GradientProgressBar(Bitmap foregroundBitmap, Bitmap backgroundBitmap)
		{
			this.SetProperty(BarStyle.Bitmap, foregroundBitmap, backgroundBitmap, Color.Empty,
				Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty);
		}

		/// <summary>
		/// Bitmap style with a custom foreground. The background is null, so the default background
		/// for the current orientation is tiled.
		/// </summary>
		public GradientProgressBar(Bitmap foregroundBitmap)
		{
			this.SetProperty(BarStyle.Bitmap, foregroundBitmap, null, Color.Empty,
				Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty, Color.Empty);
		}

		/// <summary>
		/// Stripe style. The argument lands in the gradientTubeColor slot, and DrawBackStripe and
		/// DrawForeStripe derive their shades from it.
		/// </summary>
		public GradientProgressBar(Color gradientTubeColor)
		{
			this.SetProperty(BarStyle.Stripe, null, null, Color.Empty,
				Color.Empty, Color.Empty, gradientTubeColor, Color.Empty, Color.Empty, Color.Empty);
		}

		/// <summary>
		/// With waiting set, the color goes to the waiting tube color and the style is
		/// WaitingStripe. Otherwise it goes to the ordinary tube color with Stripe style.
		/// </summary>
		public GradientProgressBar(Color gradientColor, bool waiting)
		{
			BarStyle type;

			if(waiting)
			{
				type = BarStyle.WaitingStripe;
				
				this.SetProperty(type, null, null, Color.Empty, Color.Empty, Color.Empty,
					Color.Empty, gradientColor, Color.Empty, Color.Empty);
			}
			else
			{
				type = BarStyle.Stripe;

				this.SetProperty(type, null, null, Color.Empty, Color.Empty, Color.Empty,
					gradientColor, Color.Empty, Color.Empty, Color.Empty);
			}
		}

		/// <summary>
		/// Two-color chunked gradient. The middle color keeps its Yellow default, which this style
		/// does not use.
		/// </summary>
		public GradientProgressBar(Color gradientStartColor, Color gradientEndColor)
		{
			this.SetProperty(BarStyle.LinearGradient, null, null, gradientStartColor,
				Color.Empty, gradientEndColor, Color.Empty, Color.Empty, Color.Empty, Color.Empty);
		}

		/// <summary>
		/// With waiting set, the arguments are passed positionally into SetProperty's
		/// waitingGradientBackColor and waitingGradientForeColor slots, so the start color becomes
		/// the band's background and the end color its peak.
		/// </summary>
		public GradientProgressBar(Color gradientStartColor, Color gradientEndColor, bool waiting)
		{
			BarStyle type;

			if(waiting)
			{
				type = BarStyle.WaitingLinearGradient;
				
				this.SetProperty(type, null, null, Color.Empty, Color.Empty, Color.Empty,
					Color.Empty, Color.Empty, gradientStartColor, gradientEndColor);
			}
			else
			{
				type = BarStyle.LinearGradient;

				this.SetProperty(type, null, null, gradientStartColor, Color.Empty, gradientEndColor,
					Color.Empty, Color.Empty, Color.Empty, Color.Empty);
			}
		}

		/// <summary>
		/// Three-color chunked gradient: start to middle over the first half of the length, then
		/// middle to end.
		/// </summary>
		public GradientProgressBar(Color gradientStartColor, Color gradientMiddleColor, Color gradientEndColor)
		{
			this.SetProperty(BarStyle.TricolorGradient, null, null, gradientStartColor,
				gradientMiddleColor, gradientEndColor, Color.Empty, Color.Empty, Color.Empty, Color.Empty);
		}

		/// <summary>
		/// The shared initializer that each constructor calls exactly once, so the Tick handler is
		/// attached exactly once per instance. Note the parameter order: waitingGradientBackColor
		/// comes before waitingGradientForeColor. Color.Empty means "not supplied" and keeps the
		/// field default.
		/// </summary>
		private void SetProperty(BarStyle barType, Bitmap foregroundBitmap, Bitmap backgroundBitmap, 
			Color gradientStartColor, Color gradientMiddleColor, Color gradientEndColor, Color gradientTubeColor,
			Color waitingGradientTubeColor, Color waitingGradientBackColor, Color waitingGradientForeColor)
		{
			// The control paints entirely in OnPaint into a double buffer. ResizeRedraw is needed
			// because chunk sizes, tile sizes and the filled length all scale with the client
			// size.
			SetStyle(
				ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer,
				true);
			
			mrBarStyle = barType;
			mrForegroundBitmap = foregroundBitmap;
			mrBackgroundBitmap = backgroundBitmap;

			// Each color field is overwritten only for a non-Empty argument, so the defaults
			// declared on the fields remain for every color not supplied.
			if(gradientStartColor != Color.Empty)
			{
				mcGradientStartColor = gradientStartColor;
			}
			if(gradientMiddleColor != Color.Empty)
			{
				mcGradientMiddleColor = gradientMiddleColor;
			}
			if(gradientEndColor != Color.Empty)
			{
				mcGradientEndColor = gradientEndColor;
			}
			if(gradientTubeColor != Color.Empty)
			{
				mcGradientTubeColor = gradientTubeColor;
			}
			if(waitingGradientTubeColor != Color.Empty)
			{
				mcWaitingGradientTubeColor = waitingGradientTubeColor;
			}
			if(waitingGradientForeColor != Color.Empty)
			{
				mcWaitingGradientForeColor = waitingGradientForeColor;
			}
			if(waitingGradientBackColor != Color.Empty)
			{
				mcWaitingGradientBackColor = waitingGradientBackColor;
			}

			// The handler is attached here but the timer is not started. Dispose detaches it
			// again.
			mrTimer.Tick += new EventHandler(Animate);
			mrTimer.Interval = miStepTime;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Refreshes the cached colors from the system palette only while UseSystemColors is true.
		/// The base call runs first so the normal Control handling still happens.
		/// </summary>
		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);

			if (mbUseSystemColors)
			{
				mcBarBackColor = ColorUtility.GetControlColor();
				mcBarForeColor = ColorUtility.GetHighlightColor();
				mcBorderColor = ColorUtility.GetHighlightColor();
				mcHighlightTextColor = SystemColors.HighlightText;
				mcTextColor = SystemColors.ControlText;
			}
		}

		/// <summary>
		/// The order matters. The background is painted first, and the border is drawn next so no
		/// fill covers it. The foreground follows, with text last on top. The work rectangle is
		/// inset 1 or 2 pixels so the border ring stays outside the fill areas.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			NativeRect rect = new NativeRect();

			// The native client rectangle is turned into a zero-origin rectangle r that covers the
			// whole client area. DrawWindow uses r to frame the control.
			GdiNative.GetClientRect(Handle, ref rect);

			Rectangle r = new Rectangle(0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top);
			Graphics g = e.Graphics;
			Rectangle workRect = WorkRect;

			DrawBackground(g, workRect);
			DrawWindow(g, r);
			DrawForeground(g, workRect);
			if(mbShowText)
			{
				DrawString(g, workRect);
			}
		}

		/// <summary>
		/// Centres the waiting gradient band at half the client width (horizontal) or height
		/// (vertical) when the window is created. For example, a 160-pixel-wide control starts with
		/// the band centre at 80.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);

			Rectangle cRect = base.ClientRectangle;

			if(mcTheme == ThemePart.Horizontal)
			{
				miGradientLineStep = cRect.Width / 2;
			}
			else
			{
				miGradientLineStep = cRect.Height / 2;
			}
		}

		/// <summary>
		/// 160x24 is even in both directions, matching the rounding the Size property applies.
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				return new Size(160, 24);
			}
		}

		/// <summary>
		/// The timer is stopped and unhooked before disposal, so no Tick can run Animate on a
		/// disposed control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				mrTimer.Stop();
				mrTimer.Tick -= new EventHandler(Animate);
				mrTimer.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Event

		/// <summary>Raises the PropertyChanged event and repaints the control.</summary>
		protected virtual void OnPropertyChanged(ChangedProperty property)
		{
			// if event is assigned to an listener then call the event for listener
			if (PropertyChanged != null) PropertyChanged(this, property);
			// Every property change forces a repaint, so setters never need to invalidate on their
			// own.
			this.Invalidate();
		}

		/// <summary>Raises the ValueChanged event and repaints the control.</summary>
		protected virtual void OnValueChanged(int _value)
		{
			// if event is assigned to an listener then call the event for listener
			if (ValueChanged != null) ValueChanged(this, _value);
			this.Invalidate();
		}

		#endregion

		#region Properties

		[DefaultValueAttribute(false)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets a value that indicates whether tick lines are drawn on the bar.")]
		public bool ShowTicks
		{
			get 
			{ 
				return mbShowTicks; 
			}
			set 
			{ 
				// Like every setter here, it acts only on a real change, so assigning the same
				// value raises no event and causes no repaint.
				if (mbShowTicks != value)
				{
					mbShowTicks = value;
					OnPropertyChanged(ChangedProperty.ShowTicks);
				}
			}
		}

		/// <summary>
		/// Only DrawBackStripe reads this color, where a non-Empty value replaces the pale derived
		/// fill. Empty is its default meaning "use derived shade".
		/// </summary>
		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to background.")]
		public virtual Color BackgroundColor
		{
			get
			{
				return mcBackgroundColor;
			}
			set
			{ 
				if(mcBackgroundColor != value)
				{
					mcBackgroundColor = value;
					OnPropertyChanged(ChangedProperty.BackgroundColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		[Browsable(false)]
		private bool ShouldSerializeBackgroundColor() 
		{
			return this.BackgroundColor != Color.Empty;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetBackgroundColor() 
		{
			this.BackgroundColor = Color.Empty;
		}

		[DefaultValueAttribute(true)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets whether the colors follow the system colors.")]
		public virtual bool UseSystemColors
		{
			get
			{ 
				return mbUseSystemColors;
			}
			set
			{ 
				// Changing this flag does not reload the colors. The reload happens at the next
				// system color change while the flag is true.
				if (mbUseSystemColors != value)
				{
					mbUseSystemColors = value;
					OnPropertyChanged(ChangedProperty.UseSystemColors);
				}
			}
		}

		/// <summary>
		/// Hides Control.Size with "new", so the even-rounding applies only when the property is
		/// set through a GradientProgressBar reference. Setting Size through a Control reference or
		/// Bounds bypasses it.
		/// </summary>
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the height and width of the bar control.")]
		public new Size Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				// Odd dimensions are rounded up by one, e.g. 161x25 becomes 162x26. Even values
				// pass unchanged.
				Size size = value;

				if(size.Width %2 != 0)
				{
					size.Width += 1;
				}
				if(size.Height %2 != 0)
				{
					size.Height += 1;
				}

				base.Size = size;
			}
		}

		[DefaultValueAttribute(BarStyle.Normal)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets a value that indicates the bar type to bar control.")]
		public virtual BarStyle BarStyle
		{
			get 
			{ 
				return mrBarStyle; 
			}
			set 
			{ 
				// Switching style only repaints. The timer is not started or stopped here, so
				// StartAnimation must be called after choosing a waiting style.
				if (mrBarStyle != value)
				{
					mrBarStyle = value;
					OnPropertyChanged(ChangedProperty.BarStyle);
				}
			}
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to the bar background.")]
		public virtual Color BarBackColor
		{
			get 
			{ 
				return mcBarBackColor; 
			}
			set 
			{ 
				if (mcBarBackColor != value)
				{
					mcBarBackColor = value;
					OnPropertyChanged(ChangedProperty.BarBackColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeBarBackColor() 
		{
			// The comparison is against the current system-derived color, so whether the value is
			// serialized depends on the palette at design time.
			return mcBarBackColor != ColorUtility.GetControlColor();
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetBarBackColor() 
		{
			this.BarBackColor = ColorUtility.GetControlColor();
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to the bar chunks.")]
		public virtual Color BarForeColor
		{
			get 
			{ 
				return mcBarForeColor; 
			}
			set 
			{ 
				if (mcBarForeColor != value)
				{
					mcBarForeColor = value;
					OnPropertyChanged(ChangedProperty.BarForeColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeBarForeColor() 
		{
			return mcBarForeColor != ColorUtility.GetHighlightColor();
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetBarForeColor() 
		{
			this.BarForeColor = ColorUtility.GetHighlightColor();
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to border.")]
		public virtual Color BorderColor
		{
			get 
			{ 
				return mcBorderColor; 
			}
			set 
			{ 
				if (mcBorderColor != value)
				{
					mcBorderColor = value;
					OnPropertyChanged(ChangedProperty.BorderColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeBorderColor() 
		{
			return mcBorderColor != ColorUtility.GetHighlightColor();
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetBorderColor() 
		{
			this.BorderColor = ColorUtility.GetHighlightColor();
		}

		[DefaultValueAttribute(50)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Behavior")]
		[DescriptionAttribute("Gets or sets the current position of the progress bar.")]
		public int Value
		{
			get 
			{ 
				return miValue; 
			}
			set 
			{ 
				// Out-of-range input is ignored rather than clamped. With range 0..100, setting
				// 150 leaves the value unchanged and raises no event. Only an accepted change
				// raises ValueChanged.
				if ((miValue != value) && (value >= miMinValue) && (value <= miMaxValue))
				{
					miValue = value;
					OnValueChanged(value);
				}
			}
		}

		[DefaultValueAttribute(1)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Behavior")]
		[DescriptionAttribute("Gets or sets the amount by which a call to PerformStep increases the position.")]
		public int Step
		{
			get 
			{ 
				return miStep; 
			}
			set 
			{ 
				// No range check is made. PerformStep adds this amount, so a step larger than the
				// remaining range is clamped there to Maximum.
				if (miStep != value)
				{
					miStep = value;
					OnPropertyChanged(ChangedProperty.Step);
				}
			}
		}

		[DefaultValueAttribute(0)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Behavior")]
		[DescriptionAttribute("Gets or sets the minimum value of the range.")]
		public int Minimum
		{
			get 
			{ 
				return miMinValue; 
			}
			set 
			{ 
				// Minimum must stay strictly below Maximum, otherwise the assignment is ignored.
				// This keeps the divisor (max - min) in CalRectWidthValue non-zero. The current
				// value is not moved into the new range.
				if ((miMinValue != value) && (value < miMaxValue))
				{
					miMinValue = value;
					OnPropertyChanged(ChangedProperty.Minimum);
				}
			}
		}

		[DefaultValueAttribute(100)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Behavior")]
		[DescriptionAttribute("Gets or sets the maximum value of the range.")]
		public int Maximum
		{
			get 
			{ 
				return miMaxValue; 
			}
			set 
			{ 
				// Maximum must stay strictly above Minimum, otherwise the assignment is ignored.
				// The current value is not clamped to the new limit.
				if ((miMaxValue != value) && (value > miMinValue))
				{
					miMaxValue = value;
					OnPropertyChanged(ChangedProperty.Maximum);
				}
			}
		}

		[DefaultValueAttribute(null)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the bitmap used to draw the bar chunks.")]
		public Bitmap ForegroundBitmap
		{
			get 
			{ 
				return mrForegroundBitmap; 
			}
			set 
			{ 
				// Only the reference is stored, and Dispose does not release it, so the caller
				// keeps ownership of the bitmap.
				if (mrForegroundBitmap != value)
				{
					mrForegroundBitmap = value;
					OnPropertyChanged(ChangedProperty.ForegroundBitmap);
				}
			}
		}

		[DefaultValueAttribute(null)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the bitmap used to draw the bar background.")]
		public Bitmap BackgroundBitmap
		{
			get 
			{ 
				return mrBackgroundBitmap; 
			}
			set 
			{ 
				if (mrBackgroundBitmap != value)
				{
					mrBackgroundBitmap = value;
					OnPropertyChanged(ChangedProperty.BackgroundBitmap);
				}
			}
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to the bar control's Value of progress bar.")]
		public virtual Color GradientStartColor
		{
			get 
			{ 
				return mcGradientStartColor; 
			}
			set 
			{ 
				if (mcGradientStartColor != value)
				{
					mcGradientStartColor = value;
					OnPropertyChanged(ChangedProperty.GradientStartColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeGradientStartColor() 
		{
			return mcGradientStartColor != Color.Green;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetGradientStartColor() 
		{
			this.GradientStartColor = Color.Green;
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to the bar control's Value of progress bar.")]
		public virtual Color GradientMiddleColor
		{
			get 
			{ 
				return mcGradientMiddleColor; 
			}
			set 
			{ 
				if (mcGradientMiddleColor != value)
				{
					mcGradientMiddleColor = value;
					OnPropertyChanged(ChangedProperty.GradientMiddleColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeGradientMiddleColor() 
		{
			return mcGradientMiddleColor != Color.Yellow;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetGradientMiddleColor() 
		{
			this.GradientMiddleColor = Color.Yellow;
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to the bar control's Value of progress bar.")]
		public virtual Color GradientEndColor
		{
			get 
			{ 
				return mcGradientEndColor; 
			}
			set 
			{ 
				if (mcGradientEndColor != value)
				{
					mcGradientEndColor = value;
					OnPropertyChanged(ChangedProperty.GradientEndColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeGradientEndColor() 
		{
			return mcGradientEndColor != Color.Red;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetGradientEndColor() 
		{
			this.GradientEndColor = Color.Red;
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to the bar control's Value of progress bar.")]
		public virtual Color GradientTubeColor
		{
			get 
			{ 
				return mcGradientTubeColor; 
			}
			set 
			{ 
				if (mcGradientTubeColor != value)
				{
					mcGradientTubeColor = value;
					OnPropertyChanged(ChangedProperty.GradientTubeColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeGradientTubeColor() 
		{
			return mcGradientTubeColor != Color.SeaGreen;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetGradientTubeColor() 
		{
			this.GradientTubeColor = Color.SeaGreen;
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to the bar control's Value of progress bar.")]
		public virtual Color WaitingGradientBackColor
		{
			get
			{ 
				return mcWaitingGradientBackColor; 
			}
			set 
			{ 
				if (mcWaitingGradientBackColor != value)
				{
					mcWaitingGradientBackColor = value;
					OnPropertyChanged(ChangedProperty.WaitingGradientBackColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeWaitingGradientBackColor() 
		{
			return mcWaitingGradientBackColor != Color.Beige;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetWaitingGradientBackColor() 
		{
			this.WaitingGradientBackColor = Color.Beige;
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to the bar control's Value of progress bar.")]
		public virtual Color WaitingGradientForeColor
		{
			get 
			{ 
				return mcWaitingGradientForeColor; 
			}
			set 
			{ 
				if (mcWaitingGradientForeColor != value)
				{
					mcWaitingGradientForeColor = value;
					OnPropertyChanged(ChangedProperty.WaitingGradientForeColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeWaitingGradientForeColor() 
		{
			return mcWaitingGradientForeColor != Color.Orange;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetWaitingGradientForeColor() 
		{
			this.WaitingGradientForeColor = Color.Orange;
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the Color to be applied to the bar control's Value of progress bar.")]
		public virtual Color WaitingGradientTubeColor
		{
			get 
			{ 
				return mcWaitingGradientTubeColor; 
			}
			set 
			{ 
				if (mcWaitingGradientTubeColor != value)
				{
					mcWaitingGradientTubeColor = value;
					// Besides storing the color, the shades are recomputed immediately. The stripe
					// drawers recompute them on every paint anyway.
					SetPatternColor(value);
					OnPropertyChanged(ChangedProperty.WaitingGradientTubeColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeWaitingGradientTubeColor() 
		{
			return mcWaitingGradientTubeColor != Color.Olive;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetWaitingGradientTubeColor() 
		{
			this.WaitingGradientTubeColor = Color.Olive;
		}

		[DefaultValueAttribute(30)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the bar control's Value of progress bar.")]
		public int WaitingGradientDeepth
		{
			get 
			{ 
				return miGradientDeepth; 
			}
			set 
			{ 
				// The change test runs before the clamp. Setting -5 stores 10, and setting 150
				// stores 80. Values from 0 to 100 are kept as given.
				if (miGradientDeepth != value)
				{
					miGradientDeepth = value;

					if(miGradientDeepth < 0)
					{
						miGradientDeepth = 10;
					}
					else if(miGradientDeepth > 100)
					{
						miGradientDeepth = 80;
					}

					OnPropertyChanged(ChangedProperty.WaitingGradientDeepth);
				}
			}
		}

		[DefaultValueAttribute(25)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the bar control's Value of progress bar.")]
		public int WaitingGradientTime
		{
			get 
			{ 
				return miStepTime; 
			}
			set 
			{ 
				if (miStepTime != value)
				{
					// If the timer was running, it is stopped, given the new interval and
					// restarted. A stopped timer only gets the new interval.
					bool isEnabled = mrTimer.Enabled;
					
					if(isEnabled)
					{
						mrTimer.Stop();
					}
					miStepTime = value;
					mrTimer.Interval = value;
					OnPropertyChanged(ChangedProperty.WaitingGradientTime);
					if(isEnabled)
					{
						mrTimer.Start();
					}
				}
			}
		}

		[DefaultValueAttribute(5)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the bar control's Value of progress bar.")]
		public int WaitingGradientLine
		{
			get 
			{ 
				return miStripeValue; 
			}
			set 
			{ 
				// Used by Animate as the band's per-tick movement in pixels. For example, 5 pixels
				// every 25 ms crosses a 158-pixel bar in about 32 ticks.
				if (miStripeValue != value)
				{
					miStripeValue = value;
					OnPropertyChanged(ChangedProperty.WaitingGradientLine);
				}
			}
		}

		[DefaultValueAttribute(false)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets a value that indicates whether the bar is drawn without gaps between its chunks.")]
		public bool Reversed
		{
			get 
			{ 
				return mbReversed; 
			}
			set 
			{ 
				if (mbReversed != value)
				{
					mbReversed = value;
					OnPropertyChanged(ChangedProperty.Reversed);
				}
			}
		}

		[DefaultValueAttribute(false)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets if this control should have a three-dimensional border.")]
		public bool Use3DBorderEnabled
		{
			get 
			{ 
				return mbUseBorder3D;
			}
			set 
			{ 
				if (mbUseBorder3D != value)
				{
					mbUseBorder3D = value;
					OnPropertyChanged(ChangedProperty.Use3DBorder);
				}
			}
		}

		[DefaultValueAttribute(Border3DStyle.Flat)]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the border 3D style.")]
		public Border3DStyle BorderStyle
		{
			get 
			{ 
				return meBorder3DStyle;
			}
			set 
			{ 
				// Used only while Use3DBorderEnabled is true, when DrawWindow calls
				// ControlPaint.DrawBorder3D.
				if (meBorder3DStyle != value)
				{
					meBorder3DStyle = value;
					OnPropertyChanged(ChangedProperty.BorderStyle);
				}
			}
		}

		[DefaultValueAttribute(false)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets a value that indicates whether bar control rendering will show a percents string.")]
		public bool ShowText
		{
			get 
			{ 
				return mbShowText;
			}
			set 
			{ 
				if (mbShowText != value)
				{
					mbShowText = value;
					OnPropertyChanged(ChangedProperty.ShowText);
				}
			}
		}

		[DefaultValueAttribute("")]
		[EditorAttribute(typeof(DefaultStringEditor), typeof(UITypeEditor))]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the text to be be present of the percents.")]
		public new string Text
		{
			get 
			{ 
				return msText;
			}
			set 
			{ 
				// Hides Control.Text and stores into its own field, so the base Text value stays
				// untouched. An empty string brings back the percentage display.
				if (msText != value)
				{
					msText = value;
					OnPropertyChanged(ChangedProperty.Text);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		private bool ShouldSerializeText() 
		{
			return msText != string.Empty;
		}

		/// <summary>Resets the property to its default value.</summary>
		private new void ResetText() 
		{
			this.Text = string.Empty;
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the color of the text to be drawn.")]
		public Color TextForeColor
		{
			get
			{
				return mcHighlightTextColor;
			}
			set
			{
				if (mcHighlightTextColor != value)
				{
					// OnSystemColorsChanged overwrites this with SystemColors.HighlightText
					// whenever system colors are in use.
					mcHighlightTextColor = value;
					OnPropertyChanged(ChangedProperty.TextForeColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		[Browsable(false)]
		private bool ShouldSerializeTextForeColor() 
		{
			return mcHighlightTextColor != SystemColors.HighlightText;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetTextForeColor() 
		{
			this.TextForeColor = SystemColors.HighlightText;
		}

		[DefaultValueAttribute(typeof(Color), "")]
		[DesignOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the color of the text drawn outside the bar.")]
		public Color TextColor
		{
			get
			{
				return mcTextColor;
			}
			set
			{
				if (mcTextColor != value)
				{
					mcTextColor = value;
					OnPropertyChanged(ChangedProperty.TextColor);
				}
			}
		}

		/// <summary>Indicates whether the property differs from its default value.</summary>
		[Browsable(false)]
		private bool ShouldSerializeTextColor() 
		{
			return mcTextColor != SystemColors.ControlText;
		}

		/// <summary>Resets the property to its default value.</summary>
		private void ResetTextColor() 
		{
			this.TextColor = SystemColors.ControlText;
		}

		[DefaultValueAttribute(ThemePart.Horizontal)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[DescriptionAttribute("Gets or sets the orientation of bar control,specifying vertical or horizontal(Horizontal, Vertical).")]
		public ThemePart Orientation
		{
			get 
			{ 
				return mcTheme;
			}
			set 
			{ 
				if(mcTheme != value)
				{
					// Before the new orientation is stored, width and height are swapped from the
					// current client rectangle through the rounding Size property. For example,
					// 160x24 becomes 24x160.
					this.Size = new Size(base.ClientRectangle.Height, base.ClientRectangle.Width);
					mcTheme = value;
					OnPropertyChanged(ChangedProperty.Orientation);
				}
			}
		}
		
		#endregion
		
		#region Methods
		#region Public

		/// <summary>
		/// Advances the current position of the progress bar by
		/// the amount of the <see cref="GradientProgressBar.Step"/>
		/// property.
		/// </summary>
		public void PerformStep()
		{
			// Adds Step only while below Maximum, then clamps. With value 98, step 5 and max 100,
			// it goes 98 → 103 → 100. PropertyChanged(Step) is raised even when nothing moved.
			if (miValue < miMaxValue)
			{
				miValue += miStep;
			}

			if (miValue > miMaxValue)
			{
				miValue = miMaxValue;
			}
			OnPropertyChanged(ChangedProperty.Step);
		}

		/// <summary>
		/// Start Timer.
		/// </summary>
		public void StartAnimation()
		{
			// Only WaitingLinearGradient and WaitingStripe are animated. For any other style,
			// including WaitingStriper, the call does nothing.
			if((mrBarStyle != BarStyle.WaitingLinearGradient)
				&& (mrBarStyle != BarStyle.WaitingStripe))
			{
				return;
			}
			mrTimer.Start();
		}

		/// <summary>
		/// Stop Timer.
		/// </summary>
		public void StopAnimation()
		{
			// Same style filter as StartAnimation, so a timer left running after switching to a
			// non-waiting style is not stopped here.
			if((mrBarStyle != BarStyle.WaitingLinearGradient)
				&& (mrBarStyle != BarStyle.WaitingStripe))
			{
				return;
			}
			mrTimer.Stop();
		}
		#endregion

		#region Private
		/// <summary>
		/// Draws the frame around the full client rectangle. Picture style draws no frame, because
		/// WorkRect gives it the whole client area.
		/// </summary>
		private void DrawWindow(Graphics g, Rectangle windowRect)
		{
			if(mrBarStyle == BarStyle.Picture)
			{
				return;
			}
			if(mbUseBorder3D == false)
			{
				// Width and Height are reduced by one because a pen rectangle also covers its
				// right and bottom edge pixels. Without that, those two edges would fall outside
				// the client area.
				using (Pen pn = new Pen(mcBorderColor))
				{
					g.DrawRectangle(pn, windowRect.Left, windowRect.Top,
						windowRect.Width - 1, windowRect.Height - 1);
				}
			}
			else
			{
				ControlPaint.DrawBorder3D(g, windowRect, meBorder3DStyle);
			}
		}
	
		/// <summary>
		/// Chooses the background painter by style. WaitingLinearGradient has no branch here
		/// because DrawWaitingGradientHorizontal and DrawWaitingGradientVertical paint the whole
		/// work rectangle themselves.
		/// </summary>
		private void DrawBackground(Graphics g, Rectangle workRect)
		{
			if((mrBarStyle == BarStyle.Normal)
				|| (mrBarStyle == BarStyle.Picture))
			{
				DrawBackNormal(g, workRect);
			}
			else if(mrBarStyle == BarStyle.Bitmap)
			{
				DrawBackBitmap(g, workRect);
			}
			else if((mrBarStyle == BarStyle.LinearGradient)
				|| (mrBarStyle == BarStyle.TricolorGradient))
			{
				DrawBackLinearGradient(g, workRect);
			}
			else if((mrBarStyle == BarStyle.Stripe)
				|| (mrBarStyle == BarStyle.WaitingStripe))
			{
				DrawBackStripe(g, workRect);
			}
			else if(mrBarStyle == BarStyle.WaitingStriper)
			{
				DrawWaitingStriper(g, workRect);
			}
		}

		/// <summary>
		/// Themed Picture style fills the work area with the theme's PP_FILL part. In every other
		/// case, including Picture while theming is off, the area gets a plain fill in
		/// BarBackColor.
		/// </summary>
		private void DrawBackNormal(Graphics g, Rectangle workRect)
		{
			if((mrBarStyle == BarStyle.Picture)
				&& (GdiNative.IsAppThemed() == true))
			{
				// The theme class is opened once and cached. If opening returns zero, nothing is
				// drawn for the background this time and the open is tried again on the next
				// paint.
				if(mrClassPtr == IntPtr.Zero)
				{
					mrClassPtr = SettingsHelper.OpenThemeClass(Handle, "PROGRESS");
				}
				if(mrClassPtr != IntPtr.Zero)
				{
					SettingsHelper.DrawBackground(mrClassPtr, g, workRect, PART.PP_FILL, mcTheme);
				}
			}
			else
			{
				using (Brush brBackgroundColor = 
						   new SolidBrush(mcBarBackColor))
				{
					g.FillRectangle(brBackgroundColor, workRect);
				}
			}
		}

		/// <summary>
		/// Clears the whole drawing surface with the control's BackColor, not just the work
		/// rectangle. DrawWindow runs afterwards, so the border is drawn over the cleared surface.
		/// </summary>
		private void DrawWaitingStriper(Graphics g, Rectangle workRect)
		{
			g.Clear(BackColor);
		}

		/// <summary>
		/// Tiles the background bitmap along the bar. The tile length is three quarters of the bar
		/// thickness minus 2, with a minimum of 1. For example, a work height of 22 gives 22*3/4 =
		/// 16, minus 2 = 14-pixel tiles, each stretched to the full thickness.
		/// </summary>
		private void DrawBackBitmap(Graphics g, Rectangle workRect)
		{
			Bitmap backBitmap = mrBackgroundBitmap;

			// Without a custom background, the default bitmap for the current orientation is used.
			if((backBitmap == null)
				&& (mcTheme == ThemePart.Horizontal))
			{
				backBitmap = mrDefaultHorzBackBitmap;
			}
			if((backBitmap == null)
				&& (mcTheme == ThemePart.Vertical))
			{
				backBitmap = mrDefaultVertBackBitmap;
			}

			if(mcTheme == ThemePart.Horizontal)
			{
				int m_Width = workRect.Height * 3 / 4;
				m_Width = Math.Max(m_Width - 2, 1);

				Rectangle drawRect = new Rectangle(workRect.Left, workRect.Top, m_Width, workRect.Height);

				for(int width = 0; width < workRect.Width; width += m_Width)
				{
					g.DrawImage(backBitmap, drawRect.Left + width, drawRect.Top, m_Width, workRect.Height);
					// When a tile runs past the end of the work area, one more DrawImage is issued
					// at the next tile position. Its width is workRect.Width minus that position.
					if(width + m_Width > workRect.Width)
					{
						g.DrawImage(backBitmap, drawRect.Left + width + m_Width, drawRect.Top, 
							workRect.Width - (drawRect.Left + width + m_Width), workRect.Height);
					}
				}
			}
			else
			{
				int m_Height = workRect.Width * 3 / 4;
				m_Height = Math.Max(m_Height - 2, 1);

				Rectangle drawRect = new Rectangle(workRect.Left, workRect.Top, workRect.Width, m_Height);

				for(int height = 0; height < workRect.Height; height += m_Height)
				{
					g.DrawImage(backBitmap, drawRect.Left, drawRect.Top + height, workRect.Width, m_Height);
					if(height + m_Height > workRect.Height)
					{
						g.DrawImage(backBitmap, drawRect.Left, drawRect.Top + height + m_Height, workRect.Width, 
							workRect.Height - (drawRect.Top + height + m_Height));
					}
				}
			}
		}

		/// <summary>
		/// The gradient styles use the plain BarBackColor fill. The style here is never Picture, so
		/// DrawBackNormal always takes its solid-fill branch.
		/// </summary>
		private void DrawBackLinearGradient(Graphics g, Rectangle workRect)
		{
			DrawBackNormal(g, workRect);
		}

		/// <summary>
		/// Picks the tube color by style (Stripe or WaitingStripe) and derives the shade fields
		/// from it. It then fills with the palest shade, mcHighlight75, unless BackgroundColor is
		/// set. SetPatternColor must run first, or mcHighlight75 would still be Empty.
		/// </summary>
		private void DrawBackStripe(Graphics g, Rectangle workRect)
		{
			Color tubeColor = Color.Empty;
			if(mrBarStyle == BarStyle.Stripe)
			{
				tubeColor = mcGradientTubeColor;
			}
			else
			{
				tubeColor = mcWaitingGradientTubeColor;
			}
			SetPatternColor(tubeColor);

			Color fillColor = mcHighlight75;
			if(mcBackgroundColor != Color.Empty)
			{
				fillColor = mcBackgroundColor;
			}

			using(Brush fillBrush = new SolidBrush(fillColor))
			{
				g.FillRectangle(fillBrush, workRect);
			}
		}

		/// <summary>
		/// Chooses the foreground painter by style. Every style except WaitingLinearGradient and
		/// WaitingStripe sizes its fill from the current value.
		/// </summary>
		private void DrawForeground(Graphics g, Rectangle workRect)
		{
			if((mrBarStyle == BarStyle.Normal)
				|| (mrBarStyle == BarStyle.Picture))
			{
				DrawForeNormal(g, workRect);
			}
			else if(mrBarStyle == BarStyle.Bitmap)
			{
				DrawForeBitmap(g, workRect);
			}
			else if((mrBarStyle == BarStyle.LinearGradient)
				|| (mrBarStyle == BarStyle.TricolorGradient))
			{
				DrawForeGradient(g, workRect);
			}
			else if(mrBarStyle == BarStyle.WaitingLinearGradient)
			{
				DrawForeWaitingLinearGradient(g, workRect);
			}
			else if(mrBarStyle == BarStyle.Stripe)
			{
				DrawForeStripe(g, workRect);
			}
			else if(mrBarStyle == BarStyle.WaitingStripe)
			{
				DrawForeWaitingStripe(g, workRect);
			}
			else if(mrBarStyle == BarStyle.WaitingStriper)
			{
				DrawForeWaitingStriper(g, workRect);
			}
		}

		/// <summary>
		/// Draws the filled length as two mirrored gradients that run from a darker shade of
		/// BarBackColor at the outer edges to BarBackColor at the centre line. A one-pixel line in
		/// BarBackColor is drawn along each half's seam, and light tick lines are optional.
		/// </summary>
		private void DrawForeWaitingStriper(Graphics g, Rectangle workRect)
		{
			Color darkColor = ControlPaint.Dark(mcBarBackColor);
			Color tickColor = ControlPaint.LightLight(mcBarBackColor);

			if(mcTheme == ThemePart.Horizontal)
			{
				// Integer filled length. A 158-pixel work width at value 50 of 0..100 gives
				// 158*50/100 = 79. A zero length returns early, so no zero-width gradient brush or
				// rectangle is built.
				int width = workRect.Width * (miValue - miMinValue) / (miMaxValue - miMinValue);
				if(width == 0)
				{
					return;
				}
				Rectangle upRect = new Rectangle(workRect.Left, workRect.Top, width, workRect.Height / 2);
				Rectangle downRect = new Rectangle(workRect.Left, workRect.Height / 2, width, ((workRect.Height / 2) + 1));

				using(Brush upGradientBrush = new LinearGradientBrush(
						  new Point(workRect.Left, workRect.Top), new Point(workRect.Left, workRect.Height / 2),
						  darkColor, mcBarBackColor))
				{
					g.FillRectangle(upGradientBrush, upRect);
				}
				using (Pen bottomLine = new Pen(mcBarBackColor))
				{
					g.DrawLine(bottomLine, upRect.Left, upRect.Bottom - 1, upRect.Right - 1, upRect.Bottom - 1);
				}

				using(Brush downGradientBrush = new LinearGradientBrush(
						  new Point(workRect.Left, workRect.Height / 2), new Point(workRect.Left, workRect.Height),
						  mcBarBackColor, darkColor))
				{
					g.FillRectangle(downGradientBrush, downRect);
				}
				using(Pen topLine = new Pen(mcBarBackColor))
				{
					g.DrawLine(topLine, downRect.Left, downRect.Top, downRect.Right - 1, downRect.Top);
				}

				// Ticks are spaced at 67% of the thickness. For example, a height of 22 gives
				// 14-pixel spacing, so a fill of 79 gets 79/14 = 5 ticks at x = 14, 28, 42, 56 and
				// 70, measured from x = 0.
				if(mbShowTicks)
				{
					// Calculate offset to per interval
					int perOffset = (int)(workRect.Height * 0.67);
					
					// Calculate interval count of per interval
					int perCount = width / perOffset;

					using(Pen miPen = new Pen(tickColor, 1.0f))
					{
						for(int i = 1; i <= perCount; i ++)
						{
							g.DrawLine(miPen, perOffset * i, 0, perOffset * i, workRect.Height);
						}
					}
				}
			}
			else
			{
				// The vertical fill starts at the top of the work area and grows downward by the
				// computed height, split into left and right halves.
				int height = workRect.Height * (miValue - miMinValue) / (miMaxValue - miMinValue);
				if(height == 0)
				{
					return;
				}
				Rectangle leftRect = new Rectangle(workRect.Left, workRect.Top, workRect.Width / 2, height);
				Rectangle rightRect = new Rectangle(workRect.Left + workRect.Width / 2, workRect.Top, workRect.Width / 2, height);
				
				using(Brush leftGradientBrush = new LinearGradientBrush(
						  new Rectangle(workRect.Left, workRect.Top, workRect.Width / 2, workRect.Height),
						  darkColor, mcBarBackColor, LinearGradientMode.Horizontal))
				{
					g.FillRectangle(leftGradientBrush, leftRect);
				}
				using(Pen leftLine = new Pen(mcBarBackColor))
				{
					g.DrawLine(leftLine, leftRect.Right - 1, leftRect.Top, leftRect.Right - 1, leftRect.Bottom);
				}

				using (Brush rightGradientBrush = new LinearGradientBrush(
						   new Rectangle(workRect.Left + workRect.Width / 2, workRect.Top, workRect.Left + workRect.Width / 2, workRect.Height),
						   mcBarBackColor, darkColor, LinearGradientMode.Horizontal))
				{
					g.FillRectangle(rightGradientBrush, rightRect);
				}
				using (Pen rightLine = new Pen(mcBarBackColor))
				{
					g.DrawLine(rightLine, rightRect.Left, rightRect.Top, rightRect.Left, rightRect.Bottom);
				}

				// Vertical ticks use 67% of the width as spacing, and each tick runs across the
				// full width at y = spacing * i.
				if(mbShowTicks)
				{
					// Calculate offset to per interval
					int perOffset = (int)(workRect.Width * 0.67);
					
					// Calculate interval count of per interval
					int perCount = height / perOffset;

					using(Pen miPen = new Pen(tickColor, 1.0f))
					{
						for(int i = 1; i <= perCount; i ++)
						{
							g.DrawLine(miPen, 0, perOffset * i, workRect.Width, perOffset * i);
						}
					}
				}
			}
		}

		/// <summary>
		/// Themed Picture style draws the theme's PP_CHUNK part over the filled area. Otherwise
		/// Reversed chooses a single solid fill (DrawFlashNoFlash) or separated chunks (DrawFlash).
		/// </summary>
		private void DrawForeNormal(Graphics g, Rectangle workRect)
		{
			if((mrBarStyle == BarStyle.Picture)
				&& (GdiNative.IsAppThemed() == true))
			{
				if(mrClassPtr == IntPtr.Zero)
				{
					mrClassPtr = SettingsHelper.OpenThemeClass(Handle, "PROGRESS");
				}
				if(mrClassPtr != IntPtr.Zero)
				{
					// Horizontal fills grow from the left and vertical fills grow up from the
					// bottom. For example, a filled length of 79 gives a chunk rectangle 77 pixels
					// wide and 4 pixels shorter than the work height, from the 1- and 2-pixel
					// insets.
					int progressValue = (int)CalRectWidthValue();
					bool isHorizontal = mcTheme == ThemePart.Horizontal;
					Rectangle barRect = Rectangle.Empty;

					if(isHorizontal)
					{
						barRect = new Rectangle(workRect.Left, workRect.Top, progressValue, workRect.Height);
					}
					else
					{
						int top = workRect.Top + (workRect.Height - progressValue);
						barRect = new Rectangle(workRect.Left, top, workRect.Width, progressValue);
					}

					Rectangle drawRect = Rectangle.Empty;

					if(isHorizontal)
					{
						drawRect = new Rectangle(barRect.Left + 1, barRect.Top + 2,
							barRect.Width - 2, barRect.Height - 4);
					}
					else
					{
						drawRect = new Rectangle(barRect.Left + 2, barRect.Top + 1,
							barRect.Width - 4, barRect.Height - 2);
					}

					SettingsHelper.DrawBackground(mrClassPtr, g, drawRect, PART.PP_CHUNK, mcTheme);
				}
			}
			else
			{
				if(mbReversed == true)
				{
					DrawFlashNoFlash(g, workRect);
				}
				else
				{
					DrawFlash(g, workRect);
				}
			}
		}

		/// <summary>
		/// Draws the filled part as chunks of the foreground bitmap. Each chunk copies the bitmap's
		/// top-left area at 1:1, because source and destination sizes match, so nothing is
		/// stretched. Gaps are 2 pixels, or 0 when Reversed.
		/// </summary>
		private void DrawForeBitmap(Graphics g, Rectangle workRect)
		{
			Bitmap foreBitmap = mrForegroundBitmap;
			if(foreBitmap == null)
			{
				foreBitmap = mrDefaultForeBitmap;
			}

			if(mcTheme == ThemePart.Horizontal)
			{
				int chunkWidth = workRect.Height * 3 / 4;
				chunkWidth = Math.Max(chunkWidth - 2, 1);
				int edgeInset = 1;
				int chunkGap = 2;
				if(mbReversed)
				{
					chunkGap = 0;
				}

				int top = workRect.Top;
				// A bitmap thinner than the bar is centred across its thickness. For example, a
				// 10-pixel-high bitmap in a 22-pixel area starts 6 pixels down.
				if(foreBitmap.Height < workRect.Height)
				{
					top = workRect.Top + (workRect.Height - foreBitmap.Height) / 2;
				}
				Rectangle chunkRect = new Rectangle(workRect.Left, top, chunkWidth, workRect.Height);

				int areaWidth = (int)CalRectWidthValue();
				if(areaWidth < 0)
				{
					areaWidth = 0;
				}

				// With a 14-pixel chunk and a 2-pixel gap, chunks start every 16 pixels. For a
				// fill of 79, chunks start at 0, 16, 32, 48 and 64. The clipped last piece is used
				// only when the next step would also pass the work width, so short fills end on a
				// whole chunk.
				for(int offset = 0; offset < areaWidth; offset += chunkRect.Width + chunkGap)
				{
					if((offset + chunkRect.Width + chunkGap > areaWidth)
						&& (offset + chunkRect.Width + chunkGap > WorkRect.Width))
					{
						Rectangle lastRect = new Rectangle(chunkRect.Left + offset, chunkRect.Top + edgeInset,
							areaWidth - offset, chunkRect.Height - edgeInset * 2);
						g.DrawImage(foreBitmap, lastRect, 0, 0, lastRect.Width, lastRect.Height, GraphicsUnit.Pixel);
						return;
					}

					Rectangle drawRect = new Rectangle(chunkRect.Left + offset, chunkRect.Top + edgeInset,
						chunkRect.Width, chunkRect.Height - edgeInset * 2);
					g.DrawImage(foreBitmap, drawRect, 0, 0, drawRect.Width, drawRect.Height, GraphicsUnit.Pixel);
				}
			}
			else
			{
				int chunkHeight = workRect.Width * 3 / 4;
				chunkHeight = Math.Max(chunkHeight - 2, 1);
				int chunkGap = 2;
				int edgeInset = 1;
				if(mbReversed)
				{
					chunkGap = 0;
				}

				int left = workRect.Left;
				if(foreBitmap.Width < workRect.Width)
				{
					left = workRect.Left + (workRect.Width - foreBitmap.Width) / 2;
				}
				Rectangle chunkRect = new Rectangle(left, workRect.Top, workRect.Width, chunkHeight);

				int areaHeight = (int)CalRectWidthValue();
				if(areaHeight < 0)
				{
					areaHeight = 0;
				}

				// Vertical chunks stack upward from the bottom. Once a chunk would start above the
				// top, the remaining areaHeight - offset pixels are drawn from the top edge and
				// the loop ends.
				for(int offset = 0; offset < areaHeight; offset += chunkRect.Height + chunkGap)
				{
					int posTop = workRect.Bottom - chunkRect.Height - offset;
					if(posTop < workRect.Top)
					{
						Rectangle lastRect = new Rectangle(chunkRect.Left + edgeInset, workRect.Top,
							chunkRect.Width - edgeInset * 2, areaHeight - offset);
						g.DrawImage(foreBitmap, lastRect, 0, 0, lastRect.Width, lastRect.Height, GraphicsUnit.Pixel);
						return;
					}

					Rectangle drawRect = new Rectangle(chunkRect.Left + edgeInset, posTop,
						chunkRect.Width - edgeInset * 2, chunkRect.Height);
					g.DrawImage(foreBitmap, drawRect, 0, 0, drawRect.Width, drawRect.Height, GraphicsUnit.Pixel);
				}
			}
		}

		private void DrawForeGradient(Graphics g, Rectangle workRect)
		{
			if(mrBarStyle == BarStyle.LinearGradient)
			{
				DrawForeLinearGradient(g, workRect);
			}
			else if(mrBarStyle == BarStyle.TricolorGradient)
			{
				DrawForeTricolorGradient(g, workRect);
			}
		}

		private void DrawForeWaitingLinearGradient(Graphics g, Rectangle workRect)
		{
			if(mcTheme == ThemePart.Horizontal)
			{
				DrawWaitingGradientHorizontal(g, workRect);
			}
			else
			{
				DrawWaitingGradientVertical(g, workRect);
			}
		}

		/// <summary>
		/// Draws one bright band centred at miGradientLineStep. The left half blends back to fore,
		/// the right half fore to back, and the rest is filled with the back color. The half-width
		/// is deepth/2 * width/100 with integer halving first: deepth 30 on a 158-pixel width gives
		/// 15*1.58 = 23.7, truncated to 23.
		/// </summary>
		private void DrawWaitingGradientHorizontal(Graphics g, Rectangle workRect)
		{
			Color foreColor = mcWaitingGradientForeColor;
			Color backColor = mcWaitingGradientBackColor;
			Rectangle rect = workRect;
			Region oldClip = g.Clip;
			// Clipping to the work rectangle trims band pieces and wrap copies that extend past
			// either end, so they never cover the border. The previous clip is restored at the
			// end.
			g.Clip = new Region(rect);

			bool wrapLeft = false;
			bool wrapRight = false;
			Rectangle leftRect = rect;
			Rectangle rightRect = rect;
			Rectangle beforeRect = rect;
			Rectangle afterRect = rect;
			Rectangle wrapLeftRect = rect;
			Rectangle wrapRightRect = rect;
			int gradientWidth = (int)(miGradientDeepth / 2 * (rect.Width / 100f));

			leftRect.Width = gradientWidth;
			leftRect.X = miGradientLineStep - gradientWidth;
			rightRect.X = miGradientLineStep;
			rightRect.Width = gradientWidth;
			beforeRect.Width = miGradientLineStep - gradientWidth;
			afterRect.X = miGradientLineStep + gradientWidth;
			afterRect.Width = base.ClientRectangle.Width - (miGradientLineStep + gradientWidth);

			// When the right half passes the end, a copy is placed at a negative X so its tail
			// shows at the left. For width 158, left 1, step 150 and half-width 23: X =
			// -(158-150+1) = -9. The fill before the band then runs from 14 for 113 pixels.
			if(miGradientLineStep + gradientWidth > rect.Width)
			{
				wrapRight = true;
				wrapRightRect.X = -(rect.Width - miGradientLineStep + rect.Left);
				wrapRightRect.Width = gradientWidth;
				beforeRect.X = wrapRightRect.X + gradientWidth;
				beforeRect.Width -= wrapRightRect.X + gradientWidth;
			}
			// When the left half starts before 0, its copy is drawn at the right end. For step 10
			// and half-width 23 on width 158, it sits at X = 145, and the fill after the band
			// shrinks to run from 33 to 145.
			if(miGradientLineStep < gradientWidth)
			{
				wrapLeft = true;
				wrapLeftRect.X = rect.Width - gradientWidth + miGradientLineStep;
				wrapLeftRect.Width = gradientWidth;
				afterRect.X = rightRect.X + gradientWidth;
				afterRect.Width = wrapLeftRect.X - afterRect.X;
			}

			if(wrapRight)
			{
				using(Brush wrapBrush = new LinearGradientBrush(wrapRightRect, foreColor, backColor, 0f, true))
				{
					g.FillRectangle(wrapBrush, wrapRightRect);
					using(Pen wrapPen = new Pen(foreColor))
					{
						g.DrawLine(wrapPen, wrapRightRect.Left, wrapRightRect.Top, wrapRightRect.Left, wrapRightRect.Bottom);
					}
				}
			}
			if(wrapLeft)
			{
				using(Brush wrapBrush = new LinearGradientBrush(wrapLeftRect, backColor, foreColor, 0f, true))
				{
					g.FillRectangle(wrapBrush, wrapLeftRect);
					using(Pen wrapPen = new Pen(backColor))
					{
						g.DrawLine(wrapPen, wrapLeftRect.Left, wrapLeftRect.Top, wrapLeftRect.Left, wrapLeftRect.Bottom);
					}
				}
			}

			using(Brush beforeBrush = new SolidBrush(backColor))
			{
				g.FillRectangle(beforeBrush, beforeRect);
			}

			// Each half is drawn only with a positive width, since a LinearGradientBrush cannot be
			// built on an empty rectangle. Deepth 0 or 1 makes the half-width 0.
			if(leftRect.Width > 0)
			{
				using(Brush leftBrush = new LinearGradientBrush(leftRect, backColor, foreColor, LinearGradientMode.Horizontal))
				{
					g.FillRectangle(leftBrush, leftRect);
					using(Pen leftPen = new Pen(backColor))
					{
						g.DrawLine(leftPen, leftRect.Left, leftRect.Top, leftRect.Left, leftRect.Bottom);
					}
				}
			}
			if(rightRect.Width > 0)
			{
				using(Brush rightBrush = new LinearGradientBrush(rightRect, foreColor, backColor, 0f, true))
				{
					g.FillRectangle(rightBrush, rightRect);
					using(Pen rightPen = new Pen(foreColor))
					{
						g.DrawLine(rightPen, rightRect.Left, rightRect.Top, rightRect.Left, rightRect.Bottom);
					}
				}
			}

			using(Brush afterBrush = new SolidBrush(backColor))
			{
				g.FillRectangle(afterBrush, afterRect);
			}

			g.Clip = oldClip;
		}

		/// <summary>
		/// The vertical counterpart moves the band upward, as Animate decreases the step. The lower
		/// half blends fore to back downward, and the upper half back to fore. Wrap copies carry
		/// whichever half crosses the top or bottom to the opposite end.
		/// </summary>
		private void DrawWaitingGradientVertical(Graphics g, Rectangle workRect)
		{
			Color foreColor = mcWaitingGradientForeColor;
			Color backColor = mcWaitingGradientBackColor;
			Rectangle rect = workRect;
			Region oldClip = g.Clip;
			g.Clip = new Region(rect);

			bool wrapLower = false;
			bool wrapUpper = false;
			Rectangle lowerRect = rect;
			Rectangle upperRect = rect;
			Rectangle belowRect = rect;
			Rectangle aboveRect = rect;
			Rectangle wrapLowerRect = rect;
			Rectangle wrapUpperRect = rect;
			int gradientHeight = (int)(miGradientDeepth / 2 * (rect.Height / 100f));

			lowerRect.Height = gradientHeight;
			lowerRect.Y = miGradientLineStep;
			upperRect.Y = miGradientLineStep - gradientHeight;
			upperRect.Height = gradientHeight;
			belowRect.Y = miGradientLineStep + gradientHeight;
			belowRect.Height = rect.Bottom - (miGradientLineStep + gradientHeight);
			aboveRect.Y = rect.Top;
			aboveRect.Height = upperRect.Y - rect.Top;

			// When the upper half starts above the top, its copy goes to the bottom. With top 1,
			// bottom 159, step 10 and half-height 23, the overshoot is 13, so the copy starts at
			// 146 and the fill below the band loses 13 pixels.
			if(miGradientLineStep - gradientHeight < rect.Top)
			{
				wrapUpper = true;
				wrapUpperRect.Y = rect.Bottom - (gradientHeight - miGradientLineStep);
				wrapUpperRect.Height = gradientHeight;
				belowRect.Height -= gradientHeight - miGradientLineStep;
			}
			// When the lower half passes the bottom, its copy starts above the top by the part
			// still inside. The fill above the band is shortened by the overshoot and moved so it
			// ends at the upper half.
			if(miGradientLineStep + gradientHeight > rect.Bottom)
			{
				wrapLower = true;
				wrapLowerRect.Y = rect.Top - (rect.Bottom - miGradientLineStep);
				wrapLowerRect.Height = gradientHeight;
				aboveRect.Height -= gradientHeight - (rect.Bottom - miGradientLineStep);
				aboveRect.Y = upperRect.Y - aboveRect.Height;
			}

			if(wrapUpper)
			{
				using(Brush wrapBrush = new LinearGradientBrush(wrapUpperRect, backColor, foreColor, LinearGradientMode.Vertical))
				{
					g.FillRectangle(wrapBrush, wrapUpperRect);
					using(Pen wrapPen = new Pen(backColor))
					{
						g.DrawLine(wrapPen, wrapUpperRect.Left, wrapUpperRect.Top, wrapUpperRect.Right, wrapUpperRect.Top);
					}
				}
			}
			if(wrapLower)
			{
				using(Brush wrapBrush = new LinearGradientBrush(wrapLowerRect, foreColor, backColor, LinearGradientMode.Vertical))
				{
					g.FillRectangle(wrapBrush, wrapLowerRect);
					using(Pen wrapPen = new Pen(foreColor))
					{
						g.DrawLine(wrapPen, wrapLowerRect.Left, wrapLowerRect.Top, wrapLowerRect.Right, wrapLowerRect.Top);
					}
				}
			}

			using(Brush belowBrush = new SolidBrush(backColor))
			{
				g.FillRectangle(belowBrush, belowRect);
			}

			if(lowerRect.Height > 0)
			{
				using(Brush lowerBrush = new LinearGradientBrush(lowerRect, foreColor, backColor, LinearGradientMode.Vertical))
				{
					g.FillRectangle(lowerBrush, lowerRect);
				}
				using(Pen lowerPen = new Pen(foreColor))
				{
					g.DrawLine(lowerPen, lowerRect.Left, lowerRect.Top, lowerRect.Right, lowerRect.Top);
				}
			}
			if(upperRect.Height > 0)
			{
				using(Brush upperBrush = new LinearGradientBrush(upperRect, backColor, foreColor, LinearGradientMode.Vertical))
				{
					g.FillRectangle(upperBrush, upperRect);
				}
				using(Pen upperPen = new Pen(backColor))
				{
					g.DrawLine(upperPen, upperRect.Left, upperRect.Top, upperRect.Right, upperRect.Top);
				}
			}

			using(Brush aboveBrush = new SolidBrush(backColor))
			{
				g.FillRectangle(aboveBrush, aboveRect);
			}

			g.Clip = oldClip;
		}

		/// <summary>
		/// Draws the filled part as a shaded tube. It first fills the bar in the palest shade, then
		/// sets single corner pixels through the native device context, then draws lines in
		/// highlight, tube and shadow shades along the edges. Graphics drawing must wait until
		/// ReleaseHdc, so the pixel writes come before the line calls.
		/// </summary>
		private void DrawForeStripe(Graphics g, Rectangle workRect)
		{
			Color tubeColor = mcGradientTubeColor;
			// An Empty tube color falls back to SeaGreen, matching the field's default.
			if(tubeColor == Color.Empty)
			{
				tubeColor = Color.SeaGreen;
			}
			SetPatternColor(tubeColor);

			Pen tubePen = new Pen(tubeColor);
			Pen highlight25Pen = new Pen(mcHighlight25);
			Pen highlight50Pen = new Pen(mcHighlight50);
			Pen shadow25Pen = new Pen(mcShadow25);
			Pen shadow50Pen = new Pen(mcShadow50);

			// The colors are packed with ColorUtility.RGB because the native SetPixel calls take
			// that form rather than a Color.
			var tubeRef = ColorUtility.RGB(tubeColor.R, tubeColor.G, tubeColor.B);
			var highlight25Ref = ColorUtility.RGB(mcHighlight25.R, mcHighlight25.G, mcHighlight25.B);
			var highlight50Ref = ColorUtility.RGB(mcHighlight50.R, mcHighlight50.G, mcHighlight50.B);
			var shadow25Ref = ColorUtility.RGB(mcShadow25.R, mcShadow25.G, mcShadow25.B);

			int areaWidth = (int)CalRectWidthValue();
			Rectangle barRect = Rectangle.Empty;

			if(mcTheme == ThemePart.Horizontal)
			{
				barRect = new Rectangle(workRect.Left, workRect.Top, areaWidth, workRect.Height);
				using(Brush fillBrush = new SolidBrush(mcHighlight75))
				{
					g.FillRectangle(fillBrush, barRect);
				}

				IntPtr hdc = g.GetHdc();
				GdiNative.SetPixel(hdc, barRect.Left + 1, barRect.Top + 1, highlight25Ref);
				GdiNative.SetPixel(hdc, barRect.Left + 1, barRect.Bottom - 3, highlight25Ref);
				GdiNative.SetPixel(hdc, barRect.Left + 1, barRect.Top + 2, highlight50Ref);
				GdiNative.SetPixel(hdc, barRect.Left + 1, barRect.Bottom - 4, highlight50Ref);
				GdiNative.SetPixel(hdc, barRect.Left + 1, barRect.Top, tubeRef);
				GdiNative.SetPixel(hdc, barRect.Left + 1, barRect.Bottom - 2, tubeRef);
				GdiNative.SetPixel(hdc, barRect.Left + 1, barRect.Bottom - 1, shadow25Ref);
				g.ReleaseHdc(hdc);

				g.DrawLine(highlight50Pen, barRect.Left + 2, barRect.Top + 3, barRect.Right - 3, barRect.Top + 3);
				g.DrawLine(highlight50Pen, barRect.Left + 2, barRect.Bottom - 5, barRect.Right - 3, barRect.Bottom - 5);
				g.DrawLine(highlight50Pen, barRect.Right - 3, barRect.Top + 3, barRect.Right - 3, barRect.Bottom - 5);
				g.DrawLine(highlight25Pen, barRect.Left + 2, barRect.Top + 2, barRect.Right - 3, barRect.Top + 2);
				g.DrawLine(highlight25Pen, barRect.Left + 2, barRect.Bottom - 4, barRect.Right - 3, barRect.Bottom - 4);
				g.DrawLine(highlight25Pen, barRect.Left, barRect.Top, barRect.Left, barRect.Bottom - 1);
				g.DrawLine(tubePen, barRect.Left + 2, barRect.Top + 1, barRect.Right - 2, barRect.Top + 1);
				g.DrawLine(tubePen, barRect.Left + 2, barRect.Bottom - 3, barRect.Right - 3, barRect.Bottom - 3);
				g.DrawLine(shadow25Pen, barRect.Left + 2, barRect.Bottom - 2, barRect.Right - 3, barRect.Bottom - 2);
				g.DrawLine(shadow25Pen, barRect.Right - 2, barRect.Top + 2, barRect.Right - 2, barRect.Bottom - 2);
				g.DrawLine(shadow25Pen, barRect.Left + 2, barRect.Top, barRect.Right - 1, barRect.Top);
				g.DrawLine(shadow50Pen, barRect.Left + 2, barRect.Bottom - 1, barRect.Right - 2, barRect.Bottom - 1);
				g.DrawLine(shadow50Pen, barRect.Right - 1, barRect.Top + 1, barRect.Right - 1, barRect.Bottom - 1);
			}
			else
			{
				// The vertical tube grows up from the bottom: its top edge sits at bottom minus
				// the filled length, e.g. 1 + 158 - 79 = 80.
				int top = workRect.Top + workRect.Height - areaWidth;
				barRect = new Rectangle(workRect.Left, top, workRect.Width, areaWidth);
				using(Brush fillBrush = new SolidBrush(mcHighlight75))
				{
					g.FillRectangle(fillBrush, barRect);
				}

				IntPtr hdc = g.GetHdc();
				GdiNative.SetPixel(hdc, barRect.Left, barRect.Top + 1, tubeRef);
				GdiNative.SetPixel(hdc, barRect.Right - 2, barRect.Top + 1, tubeRef);
				GdiNative.SetPixel(hdc, barRect.Left + 1, barRect.Top + 1, highlight25Ref);
				GdiNative.SetPixel(hdc, barRect.Right - 3, barRect.Top + 1, highlight25Ref);
				GdiNative.SetPixel(hdc, barRect.Left + 2, barRect.Top + 1, highlight50Ref);
				GdiNative.SetPixel(hdc, barRect.Right - 4, barRect.Top + 1, highlight50Ref);
				GdiNative.SetPixel(hdc, barRect.Right - 1, barRect.Top + 1, shadow25Ref);
				g.ReleaseHdc(hdc);

				g.DrawLine(tubePen, barRect.Left, top, barRect.Right - 1, top);
				g.DrawLine(tubePen, barRect.Left + 1, top + 2, barRect.Left + 1, barRect.Bottom - 2);
				g.DrawLine(tubePen, barRect.Right - 3, top + 2, barRect.Right - 3, barRect.Bottom - 3);
				g.DrawLine(highlight25Pen, barRect.Left + 2, top + 2, barRect.Left + 2, barRect.Bottom - 3);
				g.DrawLine(highlight25Pen, barRect.Right - 4, top + 2, barRect.Right - 4, barRect.Bottom - 3);
				g.DrawLine(highlight50Pen, barRect.Left + 3, top + 2, barRect.Left + 3, barRect.Bottom - 3);
				g.DrawLine(highlight50Pen, barRect.Right - 5, top + 2, barRect.Right - 5, barRect.Bottom - 3);
				g.DrawLine(shadow25Pen, barRect.Left, top + 2, barRect.Left, barRect.Bottom - 1);
				g.DrawLine(shadow25Pen, barRect.Left + 2, barRect.Bottom - 2, barRect.Right - 3, barRect.Bottom - 2);
				g.DrawLine(shadow25Pen, barRect.Right - 2, top + 2, barRect.Right - 2, barRect.Bottom - 2);
				g.DrawLine(shadow50Pen, barRect.Left + 1, barRect.Bottom - 1, barRect.Right - 1, barRect.Bottom - 1);
				g.DrawLine(shadow50Pen, barRect.Right - 1, top + 2, barRect.Right - 1, barRect.Bottom - 1);
			}

			tubePen.Dispose();
			highlight25Pen.Dispose();
			highlight50Pen.Dispose();
			shadow25Pen.Dispose();
			shadow50Pen.Dispose();
		}

		/// <summary>
		/// Fills the whole work rectangle with diagonal shaded stripes, whatever the value. A
		/// stripe repeats every 20 pixels and is shifted by miStripeSpace, and each stripe is nine
		/// parallel lines in shadow, tube and highlight shades.
		/// </summary>
		private void DrawForeWaitingStripe(Graphics g, Rectangle workRect)
		{
			Color tubeColor = mcWaitingGradientTubeColor;
			if(tubeColor == Color.Empty)
			{
				tubeColor = Color.Olive;
			}
			SetPatternColor(tubeColor);

			Rectangle rect = workRect;
			Pen tubePen = new Pen(tubeColor);
			Pen highlight25Pen = new Pen(mcHighlight25);
			Pen highlight50Pen = new Pen(mcHighlight50);
			Pen shadow25Pen = new Pen(mcShadow25);
			Pen shadow50Pen = new Pen(mcShadow50);
			Region oldClip = g.Clip;
			g.Clip = new Region(rect);

			if(mcTheme == ThemePart.Horizontal)
			{
				// Two extra stripes cover both ends as the pattern shifts. A 158-pixel width gives
				// 158/20 + 2 = 9 stripes, starting 20 pixels before the left edge plus the current
				// offset.
				int count = rect.Width / animationStepLength + 2;
				int start = rect.Left - animationStepLength + miStripeSpace;
				int height = rect.Height;
				int bottom = rect.Bottom - 1;

				for(int i = 0; i < count; i ++)
				{
					int x = start + i * animationStepLength;
					// Each line falls one pixel across per pixel down, from (x+k, top) to
					// (x+height+k-1, bottom), so the stripes lean at 45 degrees whatever the bar
					// height.
					g.DrawLine(shadow50Pen, x + 1, rect.Top, x + height, bottom);
					g.DrawLine(shadow25Pen, x + 2, rect.Top, x + height + 1, bottom);
					g.DrawLine(shadow25Pen, x + 10, rect.Top, x + height + 9, bottom);
					g.DrawLine(tubePen, x + 3, rect.Top, x + height + 2, bottom);
					g.DrawLine(tubePen, x + 9, rect.Top, x + height + 8, bottom);
					g.DrawLine(highlight25Pen, x + 4, rect.Top, x + height + 3, bottom);
					g.DrawLine(highlight25Pen, x + 8, rect.Top, x + height + 7, bottom);
					g.DrawLine(highlight50Pen, x + 5, rect.Top, x + height + 4, bottom);
					g.DrawLine(highlight50Pen, x + 7, rect.Top, x + height + 6, bottom);
				}
			}
			else
			{
				// Vertically, stripes start one period above the bottom plus the offset and repeat
				// upward. Each line descends from the left edge to one pixel past the right edge.
				int count = rect.Height / animationStepLength + 2;
				int start = rect.Bottom - animationStepLength + miStripeSpace;
				int width = rect.Width + 1;
				int left = rect.Left;
				int right = rect.Right + 1;

				for(int i = 0; i < count; i ++)
				{
					int y = start - i * animationStepLength;
					g.DrawLine(shadow50Pen, left, y, right, y + width);
					g.DrawLine(shadow25Pen, left, y + 1, right, y + width + 1);
					g.DrawLine(shadow25Pen, left, y + 9, right, y + width + 9);
					g.DrawLine(tubePen, left, y + 2, right, y + width + 2);
					g.DrawLine(tubePen, left, y + 8, right, y + width + 8);
					g.DrawLine(highlight25Pen, left, y + 3, right, y + width + 3);
					g.DrawLine(highlight25Pen, left, y + 7, right, y + width + 7);
					g.DrawLine(highlight50Pen, left, y + 4, right, y + width + 4);
					g.DrawLine(highlight50Pen, left, y + 6, right, y + width + 6);
				}
			}

			tubePen.Dispose();
			highlight25Pen.Dispose();
			highlight50Pen.Dispose();
			shadow25Pen.Dispose();
			shadow50Pen.Dispose();
			g.Clip = oldClip;
		}

		/// <summary>
		/// Each chunk gets one solid color, stepped per channel from the start color toward the end
		/// color. Each channel's step is its total difference divided by the number of chunks that
		/// fit the whole work length. For Green (0,128,0) to Red (255,0,0), a 158x22 bar fits
		/// 158/16 = 9 chunks, so the steps are red +28 and green -14.
		/// </summary>
		private void DrawForeLinearGradient(Graphics g, Rectangle workRect)
		{
			// From low to high percent, each channel moves from the start color to the end color

			int redSpace = Math.Max(mcGradientEndColor.R, mcGradientStartColor.R) - Math.Min(mcGradientEndColor.R, mcGradientStartColor.R);
			int greenSpace = Math.Max(mcGradientEndColor.G, mcGradientStartColor.G) - Math.Min(mcGradientEndColor.G, mcGradientStartColor.G);
			int blueSpace = Math.Max(mcGradientEndColor.B, mcGradientStartColor.B) - Math.Min(mcGradientEndColor.B, mcGradientStartColor.B);

			int redChange = 0;
			// The direction is +1 toward a larger end channel and -1 otherwise. When both channels
			// are equal, the difference is 0, so the sign has no effect.
			if(mcGradientEndColor.R > mcGradientStartColor.R)
			{
				redChange = 1;
			}
			else
			{
				redChange = -1;
			}
			
			int greenChange = 0;
			if(mcGradientEndColor.G > mcGradientStartColor.G)
			{
				greenChange = 1;
			}
			else
			{
				greenChange = -1;
			}

			int blueChange = 0;
			if(mcGradientEndColor.B > mcGradientStartColor.B)
			{
				blueChange = 1;
			}
			else
			{
				blueChange = -1;
			}

			// Horizontally, baseSpace is the 2-pixel gap between chunks and rectSpace is the
			// 1-pixel inset at top and bottom. Reversed sets both to zero for a seamless bar.
			int rectSpace = 1;
			int baseSpace = 2;
			if(mbReversed == true)
			{
				baseSpace = 0;
				rectSpace = 0;
			}


			if(mcTheme == ThemePart.Horizontal)
			{
				int width = workRect.Height * 3 / 4;
				width -= 2;

				int divNumber = workRect.Width / (width + baseSpace);

				// A bar too short to hold even one chunk returns here, so the per-channel steps
				// below are never divided by zero.
				if(divNumber == 0)
				{
					return;
				}

				redSpace = redSpace / divNumber;
				greenSpace = greenSpace / divNumber;
				blueSpace = blueSpace / divNumber;

				Rectangle subRect = new Rectangle(workRect.Left, workRect.Top, width, workRect.Height);

				int areaWidth = (int)CalRectWidthValue();
				if(areaWidth < 0)
				{
					areaWidth = 0;
				}

				int counter = 0;
				for(int i = 0; i < areaWidth; i = i + subRect.Width + baseSpace, counter ++)
				{
					// Set color
					int colorRed = mcGradientStartColor.R + redSpace * counter * redChange;
					int colorGreen = mcGradientStartColor.G + greenSpace * counter * greenChange;
					int colorBlue = mcGradientStartColor.B + blueSpace * counter * blueChange;
					// Channels are clamped to 0..255 before Color.FromArgb, which rejects
					// out-of-range components.
					this.SetRGBValue(ref colorRed, ref colorGreen, ref colorBlue);
					Color fillColor = Color.FromArgb(colorRed, colorGreen, colorBlue);

					// The last chunk is cut to areaWidth - i only when the next step would also
					// pass the work width minus the gap. Shorter fills end on a whole chunk that
					// may overshoot areaWidth by a few pixels.
					if(i + subRect.Width + baseSpace > areaWidth)
					{
						if(i + subRect.Width + baseSpace > workRect.Width - baseSpace)
						{
							int subWidth = areaWidth - i;
							Rectangle lastRect = new Rectangle(
								subRect.Left + i,
								subRect.Top + rectSpace,
								subWidth,
								subRect.Height - rectSpace * 2);
							using(Brush lastBrush = new SolidBrush(fillColor))
							{
								g.FillRectangle(lastBrush, lastRect);
							}
							break;
						}
					}

					Rectangle drawRect = new Rectangle(
						subRect.Left + i,
						subRect.Top + rectSpace,
						subRect.Width,
						subRect.Height - rectSpace * 2);
					using(Brush drawBrush = new SolidBrush(fillColor))
					{
						g.FillRectangle(drawBrush, drawRect);
					}
				}
			}
			else
			{
				// Vertically, the roles swap: rectSpace becomes the 2-pixel gap between stacked
				// chunks and baseSpace the 1-pixel side inset. Reversed again sets both to zero.
				rectSpace = 2;
				baseSpace = 1;
				if(mbReversed == true)
				{
					baseSpace = 0;
					rectSpace = 0;
				}

				int height = workRect.Width * 3 / 4;
				height -= 2;

				int divNumber = workRect.Height / (height + rectSpace);

				if(divNumber == 0)
				{
					return;
				}

				redSpace = redSpace / divNumber;
				greenSpace = greenSpace / divNumber;
				blueSpace = blueSpace / divNumber;

				Rectangle subRect = new Rectangle(workRect.Left, workRect.Top, workRect.Width, height);
				int areaHeight = (int)CalRectWidthValue();
				if(areaHeight < 0)
				{
					areaHeight = 0;
				}

				int counter = 0;
				for(int i = 0; i < areaHeight; i = i + subRect.Height + rectSpace, counter ++)
				{
					// Set color
					int colorRed = mcGradientStartColor.R + redSpace * counter * redChange;
					int colorGreen = mcGradientStartColor.G + greenSpace * counter * greenChange;
					int colorBlue = mcGradientStartColor.B + blueSpace * counter * blueChange;
					this.SetRGBValue(ref colorRed, ref colorGreen, ref colorBlue);
					Color fillColor = Color.FromArgb(colorRed, colorGreen, colorBlue);

					// Chunks stack upward from the bottom. The first one that would start above
					// the top is cut to the remaining filled height, and the loop ends.
					int posTop = workRect.Bottom - subRect.Height - i;
					if(posTop < workRect.Top)
					{
						int subHeight = areaHeight - i;
						Rectangle lastRect = new Rectangle(
							subRect.Left + baseSpace,
							workRect.Top,
							subRect.Width - baseSpace * 2,
							subHeight);
						using(Brush lastBrush = new SolidBrush(fillColor))
						{
							g.FillRectangle(lastBrush, lastRect);
						}
						break;
					}

					Rectangle drawRect = new Rectangle(
						subRect.Left + baseSpace,
						posTop,
						subRect.Width - baseSpace * 2,
						subRect.Height);
					using(Brush drawBrush = new SolidBrush(fillColor))
					{
						g.FillRectangle(drawBrush, drawRect);
					}
				}
			}
		}

		/// <summary>
		/// Splits the chunk run into two color ramps. Chunks starting in the first half of the work
		/// length step from start to middle, and the rest step from middle to end. Each ramp's
		/// per-channel step is its difference divided by half the chunk count, with a minimum of 1.
		/// </summary>
		private void DrawForeTricolorGradient(Graphics g, Rectangle workRect)
		{
			// First half moves from the start to the middle color, second half from the middle to the end color

			int redSpace = Math.Max(mcGradientStartColor.R, mcGradientMiddleColor.R) - Math.Min(mcGradientStartColor.R, mcGradientMiddleColor.R);
			int greenSpace = Math.Max(mcGradientStartColor.G, mcGradientMiddleColor.G) - Math.Min(mcGradientStartColor.G, mcGradientMiddleColor.G);
			int blueSpace = Math.Max(mcGradientStartColor.B, mcGradientMiddleColor.B) - Math.Min(mcGradientStartColor.B, mcGradientMiddleColor.B);
			int redSpace2 = Math.Max(mcGradientEndColor.R, mcGradientMiddleColor.R) - Math.Min(mcGradientEndColor.R, mcGradientMiddleColor.R);
			int greenSpace2 = Math.Max(mcGradientEndColor.G, mcGradientMiddleColor.G) - Math.Min(mcGradientEndColor.G, mcGradientMiddleColor.G);
			int blueSpace2 = Math.Max(mcGradientEndColor.B, mcGradientMiddleColor.B) - Math.Min(mcGradientEndColor.B, mcGradientMiddleColor.B);

			int redChange = 0;
			if(mcGradientStartColor.R < mcGradientMiddleColor.R)
			{
				redChange = 1;
			}
			else
			{
				redChange = -1;
			}
			
			int greenChange = 0;
			if(mcGradientStartColor.G < mcGradientMiddleColor.G)
			{
				greenChange = 1;
			}
			else
			{
				greenChange = -1;
			}

			int blueChange = 0;
			if(mcGradientStartColor.B < mcGradientMiddleColor.B)
			{
				blueChange = 1;
			}
			else
			{
				blueChange = -1;
			}
			
			int redChange2 = 0;
			if(mcGradientMiddleColor.R < mcGradientEndColor.R)
			{
				redChange2 = 1;
			}
			else
			{
				redChange2 = -1;
			}
			
			int greenChange2 = 0;
			if(mcGradientMiddleColor.G < mcGradientEndColor.G)
			{
				greenChange2 = 1;
			}
			else
			{
				greenChange2 = -1;
			}

			int blueChange2 = 0;
			if(mcGradientMiddleColor.B < mcGradientEndColor.B)
			{
				blueChange2 = 1;
			}
			else
			{
				blueChange2 = -1;
			}

			int rectSpace = 1;
			int baseSpace = 2;
			if(mbReversed == true)
			{
				baseSpace = 0;
				rectSpace = 0;
			}

			if(mcTheme == ThemePart.Horizontal)
			{
				int width = workRect.Height * 3 / 4;
				width -= 2;
				
				int divNumber = workRect.Width / (width + baseSpace);
				// With 9 chunks, the half count is 4. So Green→Yellow steps red by 255/4 = 63, and
				// Yellow→Red then steps green down by 63 per chunk.
				int divNumberHalf = divNumber / 2;

				if(divNumberHalf == 0)
				{
					divNumberHalf = 1;
				}

				redSpace = redSpace / divNumberHalf;
				greenSpace = greenSpace / divNumberHalf;
				blueSpace = blueSpace / divNumberHalf;
				redSpace2 = redSpace2 / divNumberHalf;
				greenSpace2 = greenSpace2 / divNumberHalf;
				blueSpace2 = blueSpace2 / divNumberHalf;

				Rectangle subRect = new Rectangle(workRect.Left, workRect.Top, width, workRect.Height);

				int areaWidth = (int)CalRectWidthValue();
				if(areaWidth < 0)
				{
					areaWidth = 0;
				}

				int halfCounter = 0;
				bool firstIn = true;
				for(int i = 0; i < areaWidth; i = i + subRect.Width + baseSpace)
				{
					Color fillColor = Color.Empty;
					// Which half a chunk belongs to depends on its start position against half the
					// work width, e.g. 79 for a 158-pixel bar, not on the chunk index.
					if(i < workRect.Width / 2)
					{
						// Set color
						int colorRed = mcGradientStartColor.R + redSpace * halfCounter * redChange;
						int colorGreen = mcGradientStartColor.G + greenSpace * halfCounter * greenChange;
						int colorBlue = mcGradientStartColor.B + blueSpace * halfCounter * blueChange;
						SetRGBValue(ref colorRed, ref colorGreen, ref colorBlue);
						fillColor = Color.FromArgb(colorRed, colorGreen, colorBlue);
					}
					else
					{
						// The counter restarts at the first chunk of the second half, so that ramp
						// begins exactly at the middle color.
						if(firstIn == true)
						{
							firstIn = false;
							halfCounter = 0;
						}
						// Set color
						int colorRed = mcGradientMiddleColor.R + redSpace2 * halfCounter * redChange2;
						int colorGreen = mcGradientMiddleColor.G + greenSpace2 * halfCounter * greenChange2;
						int colorBlue = mcGradientMiddleColor.B + blueSpace2 * halfCounter * blueChange2;
						SetRGBValue(ref colorRed, ref colorGreen, ref colorBlue);
						fillColor = Color.FromArgb(colorRed, colorGreen, colorBlue);
					}

					if(i + subRect.Width + baseSpace > areaWidth)
					{
						if(i + subRect.Width + baseSpace > workRect.Width - baseSpace)
						{
							int subWidth = areaWidth - i;
							Rectangle lastRect = new Rectangle(
								subRect.Left + i,
								subRect.Top + rectSpace,
								subWidth,
								subRect.Height - rectSpace * 2);
							using(Brush lastBrush = new SolidBrush(fillColor))
							{
								g.FillRectangle(lastBrush, lastRect);
							}
							break;
						}
					}

					Rectangle drawRect = new Rectangle(
						subRect.Left + i,
						subRect.Top + rectSpace,
						subRect.Width,
						subRect.Height - rectSpace * 2);
					using(Brush drawBrush = new SolidBrush(fillColor))
					{
						g.FillRectangle(drawBrush, drawRect);
					}
					// The counter advances only after a full chunk. The clipped last piece breaks
					// out of the loop before this line.
					halfCounter ++;
				}
			}
			else
			{
				rectSpace = 2;
				baseSpace = 1;

				if(mbReversed == true)
				{
					baseSpace = 0;
					rectSpace = 0;
				}

				int height = workRect.Width * 3 / 4;
				height -= 2;
				
				int divNumber = workRect.Height / (height + rectSpace);
				int divNumberHalf = divNumber / 2;

				if(divNumberHalf == 0)
				{
					divNumberHalf = 1;
				}

				redSpace = redSpace / divNumberHalf;
				greenSpace = greenSpace / divNumberHalf;
				blueSpace = blueSpace / divNumberHalf;
				redSpace2 = redSpace2 / divNumberHalf;
				greenSpace2 = greenSpace2 / divNumberHalf;
				blueSpace2 = blueSpace2 / divNumberHalf;

				Rectangle subRect = new Rectangle(workRect.Left, workRect.Top, workRect.Width, height);

				int areaHeight = (int)CalRectWidthValue();
				if(areaHeight < 0)
				{
					areaHeight = 0;
				}

				int halfCounter = 0;
				bool firstIn = true;
				for(int i = 0; i < areaHeight; i = i + subRect.Height + rectSpace)
				{
					Color fillColor = Color.Empty;
					if(i < workRect.Height / 2)
					{
						// Set color
						int colorRed = mcGradientStartColor.R + redSpace * halfCounter * redChange;
						int colorGreen = mcGradientStartColor.G + greenSpace * halfCounter * greenChange;
						int colorBlue = mcGradientStartColor.B + blueSpace * halfCounter * blueChange;
						SetRGBValue(ref colorRed, ref colorGreen, ref colorBlue);
						fillColor = Color.FromArgb(colorRed, colorGreen, colorBlue);
					}
					else
					{
						if(firstIn == true)
						{
							firstIn = false;
							halfCounter = 0;
						}
						// Set color
						int colorRed = mcGradientMiddleColor.R + redSpace2 * halfCounter * redChange2;
						int colorGreen = mcGradientMiddleColor.G + greenSpace2 * halfCounter * greenChange2;
						int colorBlue = mcGradientMiddleColor.B + blueSpace2 * halfCounter * blueChange2;
						SetRGBValue(ref colorRed, ref colorGreen, ref colorBlue);
						fillColor = Color.FromArgb(colorRed, colorGreen, colorBlue);
					}

					int posTop = workRect.Bottom - subRect.Height - i;
					if(posTop < workRect.Top)
					{
						int subHeight = areaHeight - i;
						Rectangle lastRect = new Rectangle(
							subRect.Left + baseSpace,
							workRect.Top,
							subRect.Width - baseSpace * 2,
							subHeight);
						using(Brush lastBrush = new SolidBrush(fillColor))
						{
							g.FillRectangle(lastBrush, lastRect);
						}
						break;
					}

					Rectangle drawRect = new Rectangle(
						subRect.Left + baseSpace,
						posTop,
						subRect.Width - baseSpace * 2,
						subRect.Height);
					using(Brush drawBrush = new SolidBrush(fillColor))
					{
						g.FillRectangle(drawBrush, drawRect);
					}
					halfCounter ++;
				}
			}
		}

		/// <summary>
		/// Clamps each channel into 0..255 so accumulated steps never push Color.FromArgb out of
		/// range. For example, 28 * 10 = 280 becomes 255, and a step below zero becomes 0.
		/// </summary>
		private void SetRGBValue(ref int red, ref int green, ref int blue)
		{
			if(red < 0)
			{
				red = 0;
			}
			else if(red > 255)
			{
				red = 255;
			}

			if(green < 0)
			{
				green = 0;
			}
			else if(green > 255)
			{
				green = 255;
			}

			if(blue < 0)
			{
				blue = 0;
			}
			else if(blue > 255)
			{
				blue = 255;
			}
		}
	
		/// <summary>
		/// Draws BarForeColor chunks with 2-pixel gaps and a 1-pixel inset on the long edges. Each
		/// chunk is three quarters of the thickness minus 2, e.g. 14 pixels for a 22-pixel bar.
		/// Horizontal chunks run from the left, vertical chunks up from the bottom.
		/// </summary>
		private void DrawFlash(Graphics g, Rectangle workRect)
		{
			// Calculate per stripe.
			int m_Width;
			Rectangle drawRect;
			int areaWidth;
			
			if(mcTheme == ThemePart.Horizontal)
			{
				int edgeInset = 1;
				int stripeSpace = 2;

				// Calculate per stripe width
				m_Width = workRect.Height * 3 / 4;
				m_Width -= 2;
				
				// Calculate per stripe
				drawRect = new Rectangle(workRect.Left, workRect.Top, m_Width, workRect.Height);

				// Calculate draw area
				areaWidth = (int)CalRectWidthValue();

				if(areaWidth < 0)
				{
					areaWidth = 0;
				}

				int drawWidth;
				
				for(int width = 0; width < areaWidth; width += drawRect.Width + stripeSpace)
				{
					if(width + drawRect.Width + stripeSpace > areaWidth)
					{
						// The last chunk is cut to the remaining areaWidth - width only when a
						// full chunk would pass the work width. For a fill of 79 on 158 pixels,
						// the chunk at 64 is drawn whole, ending at 78.
						if(width + drawRect.Width + workRect.Left > workRect.Width)
						{
							drawWidth = areaWidth - width;
							using(Brush lastBrush = 
									  new SolidBrush(mcBarForeColor))
							{
								g.FillRectangle(lastBrush, drawRect.Left + width, drawRect.Top + edgeInset,
									drawWidth, drawRect.Height - edgeInset * 2);
							}
							break;
						}
					}

					using(Brush drawBrush = 
							   new SolidBrush(mcBarForeColor))
					{
						g.FillRectangle(drawBrush, drawRect.Left + width, drawRect.Top + edgeInset,
							drawRect.Width, drawRect.Height - edgeInset * 2);
					}
				}
			}
			else
			{
				int stripeSpace = 2;
				int edgeInset = 1;

				// Calculate per stripe height
				m_Width = workRect.Width * 3 / 4;
				m_Width -= 2;
				
				// Calculate per stripe
				drawRect = new Rectangle(workRect.Left, workRect.Top, workRect.Width, m_Width);

				// Calculate draw area
				areaWidth = (int)CalRectWidthValue();

				if(areaWidth < 0)
				{
					areaWidth = 0;
				}
		
				int drawWidth;
				
				for(int width = 0; width < areaWidth; width += drawRect.Height + stripeSpace)
				{
					int posTop = workRect.Bottom - drawRect.Height - width;

					// Once the next vertical chunk would start above the top, the remainder is
					// filled from the top edge and drawing stops.
					if(posTop < workRect.Top)
					{
						using(Brush lastBrush = 
								  new SolidBrush(mcBarForeColor))
						{
							drawWidth = areaWidth - width;
							g.FillRectangle(lastBrush, drawRect.Left + edgeInset, WorkRect.Top,
								drawRect.Width - edgeInset * 2, drawWidth);
						}
						break;
					}

					using(Brush drawBrush = 
							   new SolidBrush(mcBarForeColor))
					{
						g.FillRectangle(drawBrush,
							drawRect.Left + edgeInset,
							posTop,
							drawRect.Width - edgeInset * 2,
							drawRect.Height);
					}
				}
			}
		}

		/// <summary>
		/// Fills the whole filled length as one solid rectangle: horizontal from the left, vertical
		/// up from the bottom. An Empty BarForeColor falls back to the system highlight color.
		/// </summary>
		private void DrawFlashNoFlash(Graphics g, Rectangle workRect)
		{
			Color areaColor = mcBarForeColor;
			if(mcBarForeColor == Color.Empty)
			{
				areaColor = ColorUtility.GetHighlightColor();
			}

			// Calculate draw area
			int areaWidth = (int)CalRectWidthValue();

			if(mcTheme == ThemePart.Horizontal)
			{
				using (Brush areaBrush = 
						   new SolidBrush(areaColor))
				{
					g.FillRectangle(areaBrush, workRect.Left, workRect.Top, areaWidth, workRect.Height);
				}
			}
			else
			{
				int top = workRect.Top + (workRect.Height - areaWidth);
				using (Brush areaBrush = 
						   new SolidBrush(areaColor))
				{
					g.FillRectangle(areaBrush, workRect.Left, top, workRect.Width, areaWidth);
				}
			}
		}
	
		/// <summary>
		/// Draws either the percentage or the custom Text, centred in the work area. The percentage
		/// is the filled pixels * 100 / length, rounded up, e.g. 79*100/158 = 50 shows "50 %".
		/// </summary>
		private void DrawString(Graphics g, Rectangle workRect)
		{
			// A zero-size work area returns here, before the percentage divides by its width or
			// height.
			if(((workRect.Width > 0) && (workRect.Height > 0)) == false)
			{
				return;
			}

			bool isHorizontal = mcTheme == ThemePart.Horizontal;
			double percent = 0;

			if(isHorizontal == true)
			{
				percent = CalRectWidthValue() * 100 / workRect.Width;
			}
			else
			{
				percent = CalRectWidthValue() * 100 / workRect.Height;
			}

			// The value is narrowed to float and then rounded up, so any fraction left after
			// narrowing lifts the display to the next whole percent, e.g. 33.2 shows 34.
			float tempPercent = (float)percent;
			percent = System.Math.Ceiling((double)tempPercent);

			string drawString = String.Empty;
			if(msText == String.Empty)
			{
				drawString = percent.ToString() + " %";
			}
			else
			{
				drawString = this.msText;
			}
			
			Size size = GdiTextHelper.MeasureText(g, drawString, Font);
			Rectangle drawRect = Rectangle.Empty;
			Point origin = Point.Empty;
			
			int plus = 0;
			if(mbUseBorder3D == true)
			{
				plus = 1;
			}
			int areaWidth = (int)CalRectWidthValue();
			int top = 0;

			if(isHorizontal == true)
			{
				drawRect = new Rectangle(workRect.Left, workRect.Top, areaWidth, workRect.Height);
				// The origin is centred on the work area's size, measured from x = 0. With a 3D
				// border, the text moves down one pixel. Vertically, the measured width and height
				// are swapped because the text runs top to bottom.
				origin = new Point((workRect.Width - size.Width) / 2, ((workRect.Height - size.Height) / 2) + plus);
			}
			else
			{
				top = workRect.Top + (workRect.Height - areaWidth);
				drawRect = new Rectangle(workRect.Left, top, workRect.Width, areaWidth);
				origin = new Point((workRect.Width - size.Height) / 2, ((workRect.Height - size.Width) / 2));
			}

			// Only Normal style with Reversed draws the text twice. The first pass is clipped to
			// the filled part and uses the highlight text color; the second is clipped to the rest
			// and uses TextColor. Since both passes share one origin, the colors split exactly at
			// the bar edge.
			if((mrBarStyle == BarStyle.Normal) && (mbReversed == true))
			{
				g.Clip = new Region(drawRect);
				if(isHorizontal == true)
				{
					using (Brush br = new SolidBrush(mcHighlightTextColor))
					{
						g.DrawString(drawString, Font, br, origin);
					}
				}
				else
				{
					StringFormat drawFormat = new StringFormat();
					drawFormat.FormatFlags = StringFormatFlags.DirectionVertical;
					using (Brush br = new SolidBrush(mcHighlightTextColor))
					{
						g.DrawString(drawString, Font, br, origin, drawFormat);
					}
				}
			}

			// The rectangle for the unfilled part starts at the filled edge horizontally, or
			// covers the space above the filled part vertically.
			if(isHorizontal == true)
			{
				drawRect = new Rectangle(areaWidth + workRect.Left, workRect.Top,
					workRect.Width, workRect.Height);
			}
			else
			{
				drawRect = new Rectangle(workRect.Left, workRect.Top,
					workRect.Width, workRect.Height - areaWidth);
			}

			if((mrBarStyle == BarStyle.Normal) && (mbReversed == true))
			{
				g.Clip = new Region(drawRect);
			}

			// In every style other than Normal with Reversed, no clip is set, so the whole text is
			// drawn once in TextColor over the bar.
			if(isHorizontal == true)
			{
				using (Brush br = new SolidBrush(mcTextColor))
				{
					g.DrawString(drawString, Font, br, origin);
				}
			}
			else
			{
				StringFormat drawFormat = new StringFormat();
				drawFormat.FormatFlags = StringFormatFlags.DirectionVertical;
				using (Brush br = new SolidBrush(mcTextColor))
				{
					g.DrawString(drawString, Font, br, origin, drawFormat);
				}
			}
		}

		#endregion

		#endregion

		#region Event Implement
	
        /// <summary>
        /// Timer tick handler. It moves the gradient band or the stripe offset one step and
        /// repaints. Horizontally, the band advances by WaitingGradientLine pixels and jumps back
        /// to the work area's left edge once past its width. Vertically, it moves up and jumps to
        /// the bottom once above the top.
        /// </summary>
        private void Animate(object sender, EventArgs e)
		{
			if(mrBarStyle == BarStyle.WaitingLinearGradient)
			{
				if(mcTheme == ThemePart.Horizontal)
				{
					miGradientLineStep += miStripeValue;
				}
				else
				{
					miGradientLineStep -= miStripeValue;
				}

				Rectangle rect = this.WorkRect;
				if(mcTheme == ThemePart.Horizontal)
				{
					if(miGradientLineStep > rect.Width)
					{
						miGradientLineStep = rect.Left;
					}
				}
				else if(mcTheme == ThemePart.Vertical)
				{
					if(miGradientLineStep < rect.Top)
					{
						miGradientLineStep = rect.Bottom;
					}
				}
			}
			else if(mrBarStyle == BarStyle.WaitingStripe)
			{
				if(mcTheme == ThemePart.Horizontal)
				{
					// The stripe offset cycles 0..19 horizontally and counts down 20..0
					// vertically. Both ranges match the 20-pixel stripe period, so the pattern
					// repeats without a jump.
					if((++ miStripeSpace) > 19)
					{
						miStripeSpace = 0;
					}
				}
				else if((-- miStripeSpace) < 0)
				{
					miStripeSpace = 20;
				}
			}

			this.Invalidate();
		}
		
        #endregion

		#region Useful Functions
		
		/// <summary>
		/// Returns the filled length in pixels as (value - min) * inner length / (max - min). The
		/// inner client area is inset by 2 pixels with a 3D border and by 1 pixel otherwise. For
		/// example, 50 of 0..100 on a 160-pixel-wide control gives 50*158/100 = 79.
		/// </summary>
		private double CalRectWidthValue()
		{
			double result = miValue;
			double retu = 0;
			Rectangle clientRect = base.ClientRectangle;
			
			if (mbUseBorder3D)
			{
				clientRect.Inflate(-2, -2);
			}
			else
			{
				clientRect.Inflate(-1, -1);
			}

			if(mcTheme == ThemePart.Horizontal)
			{
				retu = (miValue - miMinValue) * clientRect.Width;
			}
			else
			{
				retu = (miValue - miMinValue) * clientRect.Height;
			}
			result = retu / (miMaxValue - miMinValue);
				
			return result;
		}
		
		/// <summary>
		/// Derives the five pattern shades from one base color. Three progressively lighter shades
		/// are made by applying ColorUtility.Lighter with 51 to the previous shade, and two darker
		/// ones likewise with Darker. The stripe drawers and the stripe background read them.
		/// </summary>
		private void SetPatternColor(Color color)
		{
			mcHighlight25 = ColorUtility.Lighter(color, 51);
			mcHighlight50 = ColorUtility.Lighter(mcHighlight25, 51);
			mcHighlight75 = ColorUtility.Lighter(mcHighlight50, 51);
			mcShadow25 = ColorUtility.Darker(color, 51);
			mcShadow50 = ColorUtility.Darker(mcShadow25, 51);
		}
		
		/// <summary>
		/// The area the fills are drawn in. Picture style uses the whole client rectangle; other
		/// styles shrink it by 1 pixel per side (flat border) or 2 pixels (3D border). For example,
		/// 160x24 becomes (1, 1, 158, 22).
		/// </summary>
		internal Rectangle WorkRect
		{
			get
			{
				Rectangle clientRect = base.ClientRectangle;
				
				if (mrBarStyle == BarStyle.Picture)
				{
					return clientRect;
				}
				
				if (mbUseBorder3D)
				{
					clientRect.Inflate(-2, -2);
				}
				else
				{
					clientRect.Inflate(-1, -1);
				}

				return clientRect;
			}
		}
		
		#endregion
	}
}

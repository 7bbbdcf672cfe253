/*
 * Owner-draws a radio button in one of three looks chosen by DrawStyle: flat, themed or standard.
 * When Appearance is Button, only the base painting runs. Mouse and focus handlers store a hover
 * or normal state in currentState and invalidate. OnPaint passes that state, or Disabled when the
 * control is not Enabled, to DrawRadioButton, which picks a drawing path; every path places the
 * circle with GetCircleRect. Property setters raise PropertyChanged and repaint through
 * OnPropertyChanged. A theme handle is opened on first themed paint, closed and cleared on
 * WM_THEMECHANGED so the next paint reopens it, and closed again in the finalizer.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
	public class CircleRadioButton : System.Windows.Forms.RadioButton
	{
		/// <summary>
		/// Circle size for the themed and standard paths; the flat path uses circleDiameter
		/// instead.
		/// </summary>
		private const int StandardCircleDiameter = 13;
		private const int WM_THEMECHANGED = 0x031A;

		public event PropertyChangedHandler7 PropertyChanged;

		/// <summary>
		/// Flat path only: replaced by the width of whichever image strip applies. When no image
		/// applies, it keeps whatever value it last had.
		/// </summary>
		int circleDiameter = 11;
		/// <summary>
		/// Set to Hot on mouse enter or focus, and back to Normal on lost focus or on mouse leave
		/// without focus inside.
		/// </summary>
		ArrowState currentState = ArrowState.Normal;
		bool showCircle = true;
		/// <summary>
		/// Color.Empty here means "use the system default" in the matching getter.
		/// </summary>
		private Color hoverColor = Color.Empty;
		private Color borderColor = Color.Empty;
		private Color pressedColor = Color.Empty;
		private ImageStrip checkedImage;
		private ImageStrip uncheckedImage;
		private ArrowStyle drawStyle = ArrowStyle.Flat;
		/// <summary>
		/// Opened on demand in DrawThemedRadioButton; zero means not open yet or closed after a
		/// theme change.
		/// </summary>
		private IntPtr themeHandle = IntPtr.Zero;

		public CircleRadioButton()
		{
			// ButtonFlatStyle only accepts Flat, so this forces the base FlatStyle to Flat.
			ButtonFlatStyle = FlatStyle.Flat;
			// UserPaint hands all drawing to OnPaint; AllPaintingInWmPaint with DoubleBuffer
			// paints background and content together off-screen.
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.UserPaint, true);
		}

		~CircleRadioButton()
		{
			if (themeHandle != IntPtr.Zero)
			{
				SettingsHelper.CloseThemeData(themeHandle);
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			Graphics graphics = pe.Graphics;

			if (Appearance == Appearance.Button)
				return;

			DrawRadioButton(graphics, (Enabled) ? currentState : ArrowState.Disabled);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);

			currentState = ArrowState.Hot;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			// While focus is inside the control, leaving with the mouse keeps the Hot state.
			if (!ContainsFocus)
			{
				currentState = ArrowState.Normal;
				Invalidate();
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);

			currentState = ArrowState.Hot;
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);

			currentState = ArrowState.Normal;
			Invalidate();
		}

		protected override void WndProc(ref Message m)
		{
			// When BitmapUtility.IsValid rejects this control (in a designer), only the base
			// processing runs.
			if (!BitmapUtility.IsValid(this))
			{
				base.WndProc(ref m);
				return;
			}

			// Nothing clears callBase, so every message handled past the designer check still
			// reaches the base handler after the theme handle is dropped.
			bool callBase = true;
			switch (m.Msg)
			{
				case WM_THEMECHANGED:
					// Zeroing the handle makes the next themed paint call OpenThemeData again and
					// pick up the new theme.
					if (themeHandle != IntPtr.Zero)
					{
						SettingsHelper.CloseThemeData(themeHandle);
						themeHandle = IntPtr.Zero;
					}
					break;
			}

			if (callBase)
				base.WndProc(ref m);
		}

		protected virtual void OnPropertyChanged(RadioButtonExProperty property)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, property);
			Invalidate();
		}

		public ArrowStyle DrawStyle
		{
			get { return drawStyle; }
			set
			{
				if (drawStyle != value)
				{
					drawStyle = value;
					// && binds tighter than ||, so base FlatStyle becomes Standard for Themed with
					// an active theme or for Standard, and Flat otherwise. Themed without an
					// active theme therefore gets Flat here.
					if (drawStyle == ArrowStyle.Themed && GdiNative.IsThemeActive() || drawStyle == ArrowStyle.Standard)
						base.FlatStyle = FlatStyle.Standard;
					else
						base.FlatStyle = FlatStyle.Flat;
					OnPropertyChanged(RadioButtonExProperty.DrawStyle);
				}
			}
		}

		public bool ShowCircle
		{
			get { return showCircle; }
			set
			{
				if (showCircle != value)
				{
					showCircle = value;
					OnPropertyChanged(RadioButtonExProperty.ShowCircle);
				}
			}
		}

		public FlatStyle ButtonFlatStyle
		{
			get { return base.FlatStyle; }
			set
			{
				// Any value other than Flat is ignored.
				if (value == FlatStyle.Flat)
					base.FlatStyle = value;
			}
		}

		public Color BorderColor
		{
			get
			{
				if (borderColor == Color.Empty)
					return SystemColors.ControlText;
				else
					return borderColor;
			}
			set
			{
				if (borderColor != value)
				{
					borderColor = value;
					OnPropertyChanged(RadioButtonExProperty.BorderColor);
				}
			}
		}
		/// <summary>
		/// Designer serialization pattern: the color is written only when set explicitly, and Reset
		/// restores Empty so the getter falls back to the system color.
		/// </summary>
		private bool ShouldSerializeBorderColor()
		{
			return borderColor != Color.Empty;
		}
		private void ResetBorderColor()
		{
			BorderColor = Color.Empty;
		}

		public Color HoverColor
		{
			get
			{
				if (hoverColor == Color.Empty)
					return SystemColors.Highlight;
				else
					return hoverColor;
			}
			set
			{
				if (hoverColor != value)
				{
					hoverColor = value;
					OnPropertyChanged(RadioButtonExProperty.HoverColor);
				}
			}
		}
		private bool ShouldSerializeHoverColor()
		{
			return hoverColor != Color.Empty;
		}
		private void ResetHoverColor()
		{
			HoverColor = Color.Empty;
		}

		public Color PressedColor
		{
			get
			{
				if (pressedColor == Color.Empty)
					return SystemColors.ControlDark;
				else
					return pressedColor;
			}
			set
			{
				if (pressedColor != value)
				{
					pressedColor = value;
					OnPropertyChanged(RadioButtonExProperty.PressedColor);
				}
			}
		}
		private bool ShouldSerializePressedColor()
		{
			return pressedColor != Color.Empty;
		}
		private void ResetPressedColor()
		{
			PressedColor = Color.Empty;
		}

		public ImageStrip CheckedImage
		{
			get { return checkedImage; }
			set
			{
				if (checkedImage != value)
				{
					checkedImage = value;
					OnPropertyChanged(RadioButtonExProperty.CheckedImage);
				}
			}
		}

		public ImageStrip UncheckedImage
		{
			get { return uncheckedImage; }
			set
			{
				if (uncheckedImage != value)
				{
					uncheckedImage = value;
					OnPropertyChanged(RadioButtonExProperty.UncheckedImage);
				}
			}
		}

		private void DrawRadioButton(Graphics g, ArrowState state)
		{
			// Themed with an active theme takes the themed path and Flat takes the flat path.
			// Everything else, including Themed when no theme is active, is drawn by the standard
			// path.
			if (drawStyle == ArrowStyle.Themed && GdiNative.IsThemeActive())
			{
				DrawThemedRadioButton(g, state);
				return;
			}
			if (drawStyle == ArrowStyle.Flat)
			{
				DrawFlatRadioButton(g, state);
				return;
			}

			DrawStandardRadioButton(g, state);
		}

		private void DrawFlatRadioButton(Graphics g, ArrowState state)
		{
			// The image width becomes the circle diameter, so GetCircleRect positions the image
			// itself.
			if (uncheckedImage != null && Checked == false)
				circleDiameter = uncheckedImage.Size.Width;
			else if (checkedImage != null && Checked == true)
				circleDiameter = checkedImage.Size.Width;

			Rectangle circleRect = GetCircleRect(circleDiameter);

			if (uncheckedImage != null && Checked == false)
			{
				// The state is cast to int to pick the frame, so the strip needs a frame for each
				// state value passed in.
				uncheckedImage.DrawFrameAt(g, circleRect.X, circleRect.Y, (int)state);
				return;
			}
			if (checkedImage != null && Checked == true)
			{
				checkedImage.DrawFrameAt(g, circleRect.X, circleRect.Y, (int)state);
				return;
			}
			// Falls back to vector drawing when no image is set for the current checked state.
			DrawFlatCircle(g, circleRect, state);
		}

		private void DrawThemedRadioButton(Graphics g, ArrowState state)
		{
			Rectangle circleRect = GetCircleRect(StandardCircleDiameter);
			if (themeHandle == IntPtr.Zero)
				themeHandle = SettingsHelper.OpenThemeData(Handle, "BUTTON");
			// If the theme cannot be opened, nothing is drawn for this paint, not even the text.
			if (themeHandle == IntPtr.Zero)
				return;

			//draw parent's background
			Color color1 = BackColor;
			// The parent background is painted over the whole control and then again over the
			// circle area; without a parent, BackColor is cleared instead.
			if (Parent != null)
				BitmapUtility.DrawParentBackground(g, Parent, this);
			else
				g.Clear(color1);
			if (Parent != null)
				BitmapUtility.DrawParentBackground(g, Parent, this, circleRect);

			// Checked theme states sit 4 above their unchecked counterparts, so a checked Hot
			// button draws with Hot + 4.
			if (Checked)
				state = (ArrowState)((int)state + 4);
			SettingsHelper.DrawThemeBackground(themeHandle, FlatComboBox.ButtonThemeParts.RadioButton, g, circleRect, state);
			DrawText(g, circleRect);
		}

		private void DrawStandardRadioButton(Graphics g, ArrowState state)
		{
			Rectangle circleRect = GetCircleRect(StandardCircleDiameter);

			//draw parent's background
			Color color1 = BackColor;
			if (Parent != null)
				BitmapUtility.DrawParentBackground(g, Parent, this);
			else
				g.Clear(color1);
			if (Parent != null)
				BitmapUtility.DrawParentBackground(g, Parent, this, circleRect);

			DrawStandardCircle(g, circleRect, state);
			DrawText(g, circleRect);
		}

		private void DrawText(Graphics g, Rectangle circleRect)
		{
			StringFormat format = new StringFormat();
			// Show draws the character after an ampersand underlined instead of printing the
			// ampersand.
			format.HotkeyPrefix = HotkeyPrefix.Show;
			format.LineAlignment = StringAlignment.Center;
			// Example: client width 100, circle width 13, left-aligned check gives text left 15
			// and width 100 - 16 = 84.
			int left = ClientRectangle.Left + 2;
			if (CheckAlign == ContentAlignment.TopLeft || CheckAlign == ContentAlignment.MiddleLeft || CheckAlign == ContentAlignment.BottomLeft)
				left += circleRect.Width;
			Rectangle textRect = new Rectangle(left, ClientRectangle.Top, ClientRectangle.Width - (circleRect.Width + 3), ClientRectangle.Height);
			if (this.RightToLeft == RightToLeft.Yes)
				format.Alignment = StringAlignment.Far;

			Color textColor = ForeColor;
			if (!Enabled)
				textColor = SystemColors.GrayText;
			using (Brush textBrush = new SolidBrush(textColor))
				g.DrawString(Text, Font, textBrush, textRect, format);
		}

		/// <summary>
		/// Computes three x candidates and three y candidates, then picks one pair per CheckAlign.
		/// Example: client 100x20 at the origin with diameter 13 gives right 86, center 43, top 2,
		/// middle 3, bottom 6; MiddleLeft without mirroring returns (0, 3, 13, 13).
		/// </summary>
		private Rectangle GetCircleRect(int diameter)
		{
			Rectangle client = ClientRectangle;
			int left = client.Left;
			int right = client.Right - (diameter + 1);
			int center = client.Left + client.Width / 2 - (diameter / 2 + 1);
			int top = client.Top + 2;
			int middle = client.Top + (client.Height - diameter) / 2;
			int bottom = client.Bottom - (diameter + 1);

			// Inherit counts as mirrored too, since only No leaves Left and Right alignments
			// unswapped.
			bool mirrored = this.RightToLeft != RightToLeft.No;
			int near = mirrored ? right : left;
			int far = mirrored ? left : right;

			switch (CheckAlign)
			{
				case ContentAlignment.TopLeft:
					return new Rectangle(near, top, diameter, diameter);
				case ContentAlignment.TopCenter:
					return new Rectangle(center, top, diameter, diameter);
				case ContentAlignment.TopRight:
					return new Rectangle(far, top, diameter, diameter);
				case ContentAlignment.MiddleLeft:
					return new Rectangle(near, middle, diameter, diameter);
				case ContentAlignment.MiddleCenter:
					return new Rectangle(center, middle, diameter, diameter);
				case ContentAlignment.MiddleRight:
					return new Rectangle(far, middle, diameter, diameter);
				case ContentAlignment.BottomLeft:
					return new Rectangle(near, bottom, diameter, diameter);
				case ContentAlignment.BottomCenter:
					return new Rectangle(center, bottom, diameter, diameter);
				case ContentAlignment.BottomRight:
					return new Rectangle(far, bottom, diameter, diameter);
				default:
					// Any CheckAlign value outside the nine alignments yields an empty rectangle.
					return Rectangle.Empty;
			}
		}

		private void DrawFlatCircle(Graphics g, Rectangle circleRect, ArrowState state)
		{
			// The border color follows the state; a state other than Normal, Hot or Disabled gets
			// no border, only the window-colored fill.
			g.FillEllipse(SystemBrushes.Window, circleRect);
			if (state == ArrowState.Normal)
			{
				using (Pen borderPen = new Pen(BorderColor))
					g.DrawEllipse(borderPen, circleRect);
			}
			else if (state == ArrowState.Hot)
			{
				using (Pen borderPen = new Pen(HoverColor))
					g.DrawEllipse(borderPen, circleRect);
			}
			else if (state == ArrowState.Disabled)
			{
				using (Pen borderPen = new Pen(PressedColor))
					g.DrawEllipse(borderPen, circleRect);
			}

			if (Checked)
				DrawCheckMark(g, state, circleRect);
		}

		private void DrawStandardCircle(Graphics g, Rectangle circleRect, ArrowState state)
		{
			using (Brush backBrush = new SolidBrush(BackColor))
				g.FillEllipse(backBrush, circleRect);

			// Gradient ends depend on the state, while the border comes from ColorUtility unless
			// the control is disabled.
			Color colorStart = ColorUtility.GetGradientStartColor(state);
			Color colorEnd = ColorUtility.GetGradientEndColor(state);
			Color colorBorder = ColorUtility.GetBorderColor();
			if (!Enabled)
				colorBorder = SystemColors.ControlDark;

			using (Brush gradiantBrush = new LinearGradientBrush(circleRect, colorStart, colorEnd, LinearGradientMode.ForwardDiagonal))
			{
				GraphicsPath circlePath = new GraphicsPath();

				// The ellipse is nudged 1px toward the text and then shrunk by 1px on every side.
				// For left-to-right, a 13x13 circle at (L, T) becomes 11x11 at (L, T + 1).
				Rectangle rect1 = circleRect;
				if (this.RightToLeft == RightToLeft.No)
					rect1 = new Rectangle(circleRect.Left - 1, circleRect.Top, circleRect.Width, circleRect.Height);
				else if (this.RightToLeft == RightToLeft.Yes)
					rect1 = new Rectangle(circleRect.Left + 1, circleRect.Top, circleRect.Width, circleRect.Height);
				rect1.Inflate(-1, -1);

				circlePath.AddEllipse(rect1);

				g.FillPath(gradiantBrush, circlePath);

				using (Pen borderPen = new Pen(colorBorder))
					g.DrawPath(borderPen, circlePath);
			}

			if (Checked)
				DrawCheckMark(g, state, circleRect);
		}

		private void DrawCheckMark(Graphics g, ArrowState state, Rectangle circleRect)
		{
			// Two 2px lines that cross. With height 13 and top T, one runs horizontally at T + 7
			// from L + 4 to L + 8, and the other vertically at L + 6 from T + 5 to T + 9.
			Point start = new Point(circleRect.Left + 4, circleRect.Top + circleRect.Height / 2 + 1);
			Point middle = new Point(start.X + 4, start.Y);
			Point start1 = new Point(circleRect.Left + 6, circleRect.Top + circleRect.Height / 2 - 1);
			Point end = new Point(start1.X, start1.Y + 4);
			Color checkColor = Color.Empty;
			// The mark color uses the same state-to-color mapping as the flat border.
			if (state == ArrowState.Normal)
				checkColor = BorderColor;
			else if (state == ArrowState.Hot)
				checkColor = HoverColor;
			else if (state == ArrowState.Disabled)
				checkColor = PressedColor;

			using (Pen checkPen = new Pen(checkColor, 2))
			{
				g.DrawLine(checkPen, start, middle);
				g.DrawLine(checkPen, start1, end);
			}
		}
	}
}

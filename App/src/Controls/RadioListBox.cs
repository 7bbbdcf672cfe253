/*
 * Owner-drawn list box that shows a radio circle beside each item and keeps one checked item in
 * CurrentIndex, separate from the list's selection. WndProc sends WM_PAINT through
 * OnBaseListBoxPaint for off-screen drawing. It turns left clicks on a circle into CurrentIndex
 * changes via HitTest, and drops the theme handle when the theme changes. PaintItem draws each
 * row's background, a circle frame (themed through DrawRadioButton when HighlightCircle is on and
 * a theme is active), an optional item image and the text. A static image strip supplies circles
 * whenever CheckImage is null.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
	public class RadioListBox : OwnerDrawListBox
	{
		private const int WM_PAINT = 0x000F;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_THEMECHANGED = 0x031A;

		public event ListPropertyChangedHandler ListPropertyChanged;

		/// <summary>
		/// Shared by all instances and loaded once in the static constructor.
		/// </summary>
		private static ImageStrip defaultCheckImage;

		static RadioListBox()
		{
			defaultCheckImage = null;
			Bitmap defaultImage = ResourceLoader.LoadBitmap(typeof(RadioListBox), "SharpLibrary.Resources.Controls", "RadioImages");
			defaultCheckImage = new ImageStrip();
			defaultCheckImage.Image = defaultImage;
			// Frames are 14x14; a strip with fewer than two frames makes PaintItem skip the
			// circle.
			defaultCheckImage.Size = new Size(14, 14);
		}

		private ImageStrip checkImage = null;
		/// <summary>
		/// Index of the checked item; -1 means none is checked.
		/// </summary>
		private int currentIndex = 0;
		private bool highlightCircle = false;
		private IntPtr themeHandle = IntPtr.Zero;
		private bool allowDeselect = false;

		public RadioListBox() : base()
		{
		}

		protected override void Dispose(bool disposing)
		{
			// The theme handle is closed only on explicit disposal.
			if (disposing && themeHandle != IntPtr.Zero)
			{
				SettingsHelper.CloseThemeData(themeHandle);
			}
			base.Dispose(disposing);
		}

		protected override void WndProc(ref Message message)
		{
			// WM_PAINT never reaches the base directly; OnBaseListBoxPaint forwards it with a
			// buffer device context.
			if (message.Msg == WM_PAINT)
			{
				OnBaseListBoxPaint(ref message);
				return;
			}
			bool callBase = true;
			switch (message.Msg)
			{
				case WM_LBUTTONDOWN:
					Point pt = GdiNative.PointFromLParam(message.LParam);
					int index = -1;
					// A click inside a circle is kept from the base list box, so the selection
					// does not change, and CurrentIndex moves to that row. Clicks elsewhere pass
					// through.
					callBase = !HitTest(pt, out index);
					if (!callBase && index != -1)
					{
						CurrentIndex = index;
					}
					if (allowDeselect == true)
					{
						callBase = true;
					}
					break;

				case WM_THEMECHANGED:
					if (themeHandle != IntPtr.Zero)
					{
						SettingsHelper.CloseThemeData(themeHandle);
						themeHandle = IntPtr.Zero;
					}
					break;
			}

			if (callBase)
				base.WndProc(ref message);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			PaintItem(e);
		}

		protected virtual void OnListPropertyChanged(ListPropertyKind property)
		{
			if (ListPropertyChanged != null)
				ListPropertyChanged(this, property);
			// CurrentIndex changes skip the repaint here because the CurrentIndex setter already
			// invalidated the control.
			if (property != ListPropertyKind.CurrentIndex)
				Invalidate();
		}

		public bool AllowDeselect
		{
			get
			{
				return allowDeselect;
			}
			set
			{
				if (allowDeselect != value)
				{
					allowDeselect = value;
					OnListPropertyChanged(ListPropertyKind.AllowDeselect);
				}
			}
		}

		public bool HighlightCircle
		{
			get
			{
				return highlightCircle;
			}
			set
			{
				if (highlightCircle != value)
				{
					highlightCircle = value;
					OnListPropertyChanged(ListPropertyKind.HighlightCircle);
				}
			}
		}

		/// <summary>
		/// Gets/ sets the current index that has set as checked.
		/// </summary>
		public int CurrentIndex
		{
			get
			{
				return currentIndex;
			}
			set
			{
				// Values outside -1 to Items.Count - 1 are ignored, as is the current value.
				// Example: with 3 items, 3 does nothing, while -1 clears the check.
				if (currentIndex != value && value >= -1 && value < Items.Count)
				{
					currentIndex = value;
					Invalidate();
					OnListPropertyChanged(ListPropertyKind.CurrentIndex);
				}
			}
		}

		public ImageStrip CheckImage
		{
			get
			{
				return checkImage;
			}
			set
			{
				if (checkImage != value)
				{
					checkImage = value;
					OnListPropertyChanged(ListPropertyKind.CheckImage);
				}
			}
		}

		protected void PaintItem(DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle bounds = e.Bounds;
			bool selected = (e.State & DrawItemState.Selected) != 0;
			// Index -1 arrives when there is no item to draw.
			if (e.Index == -1)
				return;

			// Selected and enabled rows use the item painter or a highlight fill, inactive when
			// focus is elsewhere, plus a focus border. Disabled selected rows use the painter
			// unfocused when one exists; all other rows get BackColor, or the inactive highlight
			// if selected.
			if (selected && Enabled)
			{
				Color highlight = HighlightColor;
				if (!ContainsFocus)
					highlight = ColorUtility.GetInactiveHighlightColor();
				if (ItemPainterProperty != null)
				{
					ItemPainterProperty.Draw(g, bounds, Focused);
				}
				else
				{
					using (Brush highlightBrush = new SolidBrush(highlight))
						g.FillRectangle(highlightBrush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					if (ContainsFocus)
					{
						using (Pen focusPen = new Pen(FocusBorderColor))
							g.DrawRectangle(focusPen, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
					}
				}
			}
			else if (!Enabled && selected && ItemPainterProperty != null)
			{
				ItemPainterProperty.Draw(g, bounds, false);
			}
			else
			{
				Color backColor = BackColor;
				if (selected)
					backColor = ColorUtility.GetInactiveHighlightColor();
				using (Brush backBrush = new SolidBrush(backColor))
					g.FillRectangle(backBrush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			}

			if (Items.Count <= 0 && DataSource == null)
				return;

			string text = GetItemText(e.Index);
			if (text == null)
				return;

			int x = bounds.Left + ImageTextGap;
			ImageStrip checkButtonImages = defaultCheckImage;
			if (checkImage != null)
				checkButtonImages = checkImage;
			if (checkButtonImages != null && checkButtonImages.FrameCount >= 2)
			{
				// ImageIndent is used as an absolute x, not an offset from bounds.Left.
				x = ImageIndent;
				int y = bounds.Top + (bounds.Height - checkButtonImages.Size.Height) / 2;
				// Frame 0 is the unchecked circle and frame 1 the checked one.
				int frame = 0;
				if (e.Index == currentIndex)
					frame = 1;
				if (highlightCircle && GdiNative.IsThemeActive())
				{
					Rectangle circleRect = new Rectangle(x, y, checkButtonImages.Size.Width, checkButtonImages.Size.Height);
					DrawRadioButton(g, circleRect, e.Index == currentIndex);
				}
				else if (Enabled)
				{
					checkButtonImages.DrawFrameAt(g, x, y, frame);
				}
				else
				{
					// Disabled rows draw the frame faded to 0.4.
					BitmapUtility.DrawImageFaded(g, checkButtonImages.GetFrame(frame), x, y, 0.4);
				}
				x += checkButtonImages.Size.Width + TextIndent;
			}

			if (ImageList != null && ImageList.FrameCount > 0)
			{
				int imageIndex = 0;
				// Any failure looking up the item's image index, such as a missing entry, leaves
				// index 0.
				try
				{
					imageIndex = (int)itemImageIndexes[Items[e.Index]];
				}
				catch (Exception)
				{
				}
				x += ImageIndent;
				int y = bounds.Top + (bounds.Height - ImageList.Size.Height) / 2;
				if (Enabled)
					ImageList.DrawFrameAt(g, x, y, imageIndex);
				else
					BitmapUtility.DrawImageFaded(g, ImageList.GetFrame(imageIndex), x, y, 0.4);
				x += ImageList.Size.Width + TextIndent;
			}

			Color textColor = ForeColor;
			if (selected)
				textColor = SelectedForeColor;
			// The disabled color overrides the selected text color.
			if (!Enabled)
				textColor = SystemColors.ControlDark;
			Size textSize = GdiTextHelper.MeasureText(g, text, Font);
			int textTop = bounds.Top + (bounds.Height - textSize.Height) / 2;
			using (Brush textBrush = new SolidBrush(textColor))
				g.DrawString(text, Font, textBrush, new Point(x, textTop));
		}

		/// <summary>
		/// Length of text string in pixel is measured
		/// by text drawing methods, so sample text used here
		/// to measure the pixel height of font.
		/// </summary>
		private void MeasureItemHeight()
		{
			// Item height is the largest of text height, item image height and check image height,
			// made even and then padded. Example: text 15 and check 14 give 15, odd, so border 1
			// makes 16 plus TopPadding and BottomPadding.
			StringBuilder sampleText = new StringBuilder("Sample Text");
			Graphics g = Graphics.FromHwnd(Handle);
			Size textSize = GdiTextHelper.MeasureText(g, sampleText.ToString(), Font);
			int border = 0;
			int itemHeight = textSize.Height;
			if (ImageList != null && ImageList.FrameCount > 0)
				itemHeight = Math.Max(itemHeight, ImageList.Size.Height);
			if (checkImage != null)
			{
				itemHeight = Math.Max(itemHeight, checkImage.Size.Height);
			}
			else
			{
				itemHeight = Math.Max(itemHeight, defaultCheckImage.Size.Height);
			}
			if (itemHeight % 2 != 0)
				border ++;
			ItemHeight = itemHeight + (TopPadding + BottomPadding) + border;
			// In design mode, the new height is also written through PropertyBinder.
			if (DesignMode)
				PropertyBinder.SetPropertyValue(this, "ItemHeight", ItemHeight);
		}

		private bool HitTest(Point pt, out int index)
		{
			// Scans rows for the one containing pt, then tests a circle rectangle centered
			// vertically in that row the same way PaintItem places it. A click on a row but
			// outside its circle stops the scan and returns false.
			index = -1;
			int x = Bounds.Left + ImageTextGap;
			int marginTop = 0;
			ImageStrip checkButtonImages = defaultCheckImage;
			if (checkImage != null)
				checkButtonImages = checkImage;
			if (checkButtonImages != null && checkButtonImages.FrameCount >= 2)
			{
				x = ImageIndent;
			}

			for (int i = 0; i < Items.Count; i++)
			{
				Rectangle rect = GetItemRectangle(i);
				if (rect.Contains(pt))
				{
					marginTop = (rect.Height - checkButtonImages.Size.Height) / 2;
					Rectangle rect2 = new Rectangle(x, rect.Top + marginTop, checkButtonImages.Size.Width, checkButtonImages.Size.Height);
					if (!rect2.Contains(pt))
						break;
					if (currentIndex != -1 && currentIndex < Items.Count)
					{
						Rectangle r = GetItemRectangle(currentIndex);
						Invalidate(r, false);
					}
					Invalidate(rect2, false);
					index = i;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Capture the WM_PAINT message of the underlaying control and use double buffering
		/// for flicker-free drawing.
		/// </summary>
		/// <param name="m">The WM_PAINT message to be handled.</param>
		private void OnBaseListBoxPaint(ref Message m)
		{
			// BeginPaint and EndPaint stay paired even when drawing is skipped for an empty update
			// area or a zero-size control.
			NativePaintStruct ps = default(NativePaintStruct);
			GdiNative.BeginPaint(Handle, ref ps);
			if (ps.rcPaint.Width != 0 && ps.rcPaint.Height != 0 &&
				Width > 0 && Height > 0)
			{
				Graphics graphics = Graphics.FromHdc(ps.hdc);
				BitmapCache buffer = new BitmapCache();
				Graphics g2 = buffer.GetGraphics(Width, Height, graphics);

				// Passing the buffer's device context in WParam makes the native list box paint
				// into the buffer instead of the screen.
				IntPtr hdc = g2.GetHdc();
				m.WParam = hdc;
				base.WndProc(ref m);
				g2.ReleaseHdc(hdc);

				// The finished buffer is copied to the screen at the origin, and then the buffer
				// and screen Graphics are released.
				buffer.DrawTo(graphics, 0, 0);
				buffer.Release();
				graphics.Dispose();
			}
			GdiNative.EndPaint(Handle, ref ps);
		}

		private void DrawRadioButton(Graphics g, Rectangle circleRect, bool checkedButton)
		{
			if (themeHandle == IntPtr.Zero)
			{
				themeHandle = SettingsHelper.OpenThemeData(Handle, "BUTTON");
			}
			if (themeHandle == IntPtr.Zero)
				return;
			// Normal or Disabled, raised by 4 when checked, the same offset the radio button
			// control uses for checked theme states.
			ArrowState currentState = ArrowState.Normal;
			if (!Enabled)
			{
				currentState = ArrowState.Disabled;
			}
			if (checkedButton)
			{
				currentState = (ArrowState)((int)currentState + 4);
			}
			SettingsHelper.DrawThemeBackground(themeHandle, FlatComboBox.ButtonThemeParts.RadioButton, g, circleRect, currentState);
		}
	}
}

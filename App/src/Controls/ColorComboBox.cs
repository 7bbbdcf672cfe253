/*
 * A FlatComboBox locked to the DropDownList style that lists color names and draws each one as a
 * swatch beside its text. The list is filled from ColorUtility.ki the first time the control
 * becomes visible with no items, and the first entry is selected. Each item name is turned into a
 * color with Color.FromName, so an unknown name yields a color whose ARGB value is zero. Changing
 * SwatchStyle raises PropertyChanged and repaints.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
	[ToolboxItem(true)]
	public class ColorComboBox : FlatComboBox
	{
		public event PropertyChangeHandler4 PropertyChanged;

		public ColorComboBox()
		{
			this.FixedDropDownStyle = ComboBoxStyle.DropDownList;
		}

		public ColorComboBox(bool toolBarUse) : base(toolBarUse)
		{
			this.Initialize();
		}

		private void Initialize()
		{
			this.FixedDropDownStyle = ComboBoxStyle.DropDownList;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// This runs on every visibility change but fills only an empty list, so items added
			// before the control is shown are kept and ColorUtility.ki is not added.
			if (base.Visible && this.Items.Count == 0)
			{
				this.Items.AddRange(ColorUtility.ki);
				base.SelectedIndex = 0;
			}
		}

		protected override void PaintItem(Graphics g, Rectangle bounds, int Index, bool selected, bool editSel)
		{
			base.PaintItem(g, bounds, Index, selected, editSel);
			if (Index != -1)
			{
				string value = this.Items[Index].ToString();
				Color color = Color.FromName(value);
				// The swatch is 16 pixels wide and inset 2 pixels, and the text starts at left +
				// 22, centered vertically. Example: an 18-pixel row with 13-pixel text puts the
				// text at top + 2 after integer division.
				Rectangle r = new Rectangle(bounds.Left + 2, bounds.Top + 2, 16, bounds.Height - 4);
				BitmapUtility.A(g, this.swatchStyle, r, color, Color.Black);
				Size size = GdiTextHelper.MeasureText(g, this.Items[Index].ToString(), this.Font);
				int top = bounds.Top + (bounds.Height - size.Height) / 2;
				using (Brush brush = new SolidBrush(this.ForeColor))
				{
					g.DrawString(value, this.Font, brush, new PointF((float)(bounds.Left + 22), (float)top));
				}
			}
		}

		protected override void PaintInflatedItem(Graphics g, Rectangle bounds, int Index, bool selected, bool editSel)
		{
			base.PaintInflatedItem(g, bounds, Index, selected, editSel);
			if (Index != -1)
			{
				string text = this.Items[Index].ToString();
				Color color = Color.FromName(text);
				Rectangle r = bounds;
				// The edit-area item is inset by 3 first, so its swatch sits 5 pixels in. The text
				// box starts at left + 25, and its width subtracts 31, ButtonWidth and 4, e.g. 120
				// - 31 - 17 - 4 = 68 for a 17-pixel button.
				r.Inflate(-3, -3);
				Rectangle r2 = new Rectangle(r.Left + 2, r.Top + 2, 16, r.Height - 4);
				BitmapUtility.A(g, this.swatchStyle, r2, color, Color.Black);
				Size size = GdiTextHelper.MeasureText(g, this.Items[Index].ToString(), this.Font);
				int num = bounds.Top + (bounds.Height - size.Height) / 2;
				Rectangle r3 = new Rectangle(bounds.Left + 25, num, bounds.Width - 31 - this.ButtonWidth - 4, num + size.Height);
				using (Brush brush = new SolidBrush(this.ForeColor))
				{
					g.DrawString(this.Items[Index].ToString(), this.Font, brush, r3);
				}
			}
		}

		protected override void DrawDisabled()
		{
			base.DrawDisabled();
			// Draws over the base disabled painting on its own Graphics: the swatch is filled in
			// BackColor and edged in DisabledBorderColor, and the text is drawn in
			// OuterBorderColor.
			using (Graphics graphics = base.CreateGraphics())
			{
				using (new SolidBrush(this.DisabledBorderColor))
				{
					Rectangle clientRectangle = base.ClientRectangle;
					Rectangle r = new Rectangle(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width, clientRectangle.Height);
					r.Inflate(-3, -3);
					Rectangle r2 = new Rectangle(r.Left + 2, r.Top + 2, 16, r.Height - 4);
					BitmapUtility.A(graphics, this.swatchStyle, r2, this.BackColor, this.DisabledBorderColor);
					int selectedIndex = base.SelectedIndex;
					// With nothing selected (including an empty list) only the swatch is drawn.
					if (selectedIndex == -1)
					{
						return;
					}
					Size size = GdiTextHelper.MeasureText(graphics, this.Items[selectedIndex].ToString(), this.Font);
					int top = clientRectangle.Top + (clientRectangle.Height - size.Height) / 2;
					Rectangle layoutRectangle = new Rectangle(clientRectangle.Left + 25, top, clientRectangle.Width - 31 - this.ButtonWidth - 4, top + size.Height);
					using (Brush brush = new SolidBrush(this.OuterBorderColor))
					{
						graphics.DrawString(this.Items[selectedIndex].ToString(), this.Font, brush, layoutRectangle);
					}
				}
			}
		}

		protected virtual void OnPropertyChanged(ComboProperty property)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, property);
			}
			// Invalidates even when no handler is attached, so a property change always repaints.
			base.Invalidate();
		}

		public SwatchStyle SwatchStyle
		{
			get
			{
				return this.swatchStyle;
			}
			set
			{
				if (this.swatchStyle != value)
				{
					this.swatchStyle = value;
					this.OnPropertyChanged(ComboProperty.A);
				}
			}
		}

		public ComboBoxStyle FixedDropDownStyle
		{
			get
			{
				return base.DropDownStyle;
			}
			set
			{
				// Any style other than DropDownList is ignored without error.
				if (value == ComboBoxStyle.DropDownList)
				{
					base.DropDownStyle = value;
				}
			}
		}

		public new ComboBox.ObjectCollection Items
		{
			get
			{
				return base.Items;
			}
		}

		private const int SwatchWidth = 16;

		private SwatchStyle swatchStyle = SwatchStyle.A;
	}
}

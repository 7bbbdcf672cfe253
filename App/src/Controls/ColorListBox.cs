/*
 * An owner-drawn, fixed-height ListBox whose string items are color names, each painted as a
 * swatch and its text. DrawColorItem renders a row on an offscreen BitmapCache sized to the whole
 * control and copies just the row's bounds to the screen. Row height comes from measuring sample
 * text in the current font plus ItemPadding, and it is recomputed when Font or ItemPadding
 * changes. The color properties raise ListPropertyChanged and repaint when their value changes.
 * While FollowSystemColors is true, a system color change resets the normal, highlight and
 * inactive colors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using j;
using Imaging;

namespace App.Controls
{
	[DefaultEvent("SelectedIndexChanged")]
	public class ColorListBox : ListBox
	{
		public event ListPropertyChangeHandler ListPropertyChanged;

		public ColorListBox()
		{
			// DrawMode is set before UpdateItemHeight, which reads Handle and so creates the
			// window handle during construction.
			base.DrawMode = DrawMode.OwnerDrawFixed;
			this.UpdateItemHeight();
			base.SetStyle(ControlStyles.Selectable, true);
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);
			if (this.followSystemColors)
			{
				this.normalColor = ColorUtility.kk();
				this.highlightColor = SystemColors.Highlight;
				this.inactiveColor = SystemColors.Control;
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			Graphics graphics = e.Graphics;
			Rectangle bounds = e.Bounds;
			bool flag = (e.State & DrawItemState.Selected) > 0;
			bool editSel = (e.State & DrawItemState.ComboBoxEdit) > 0;
			// With index -1 nothing is drawn for the row.
			if (e.Index != -1)
			{
				this.DrawColorItem(graphics, bounds, e.Index, flag, editSel);
			}
		}

		protected virtual void OnPropertyChanged(ListProperty property)
		{
			if (this.ListPropertyChanged != null)
			{
				this.ListPropertyChanged(this, property);
			}
			base.Invalidate();
		}

		public GradientBorderPainter ItemPainter
		{
			get
			{
				return this.itemPainter;
			}
			set
			{
				if (this.itemPainter != value)
				{
					this.itemPainter = value;
					this.OnPropertyChanged(ListProperty.D);
				}
			}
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
					this.OnPropertyChanged(ListProperty.c);
				}
			}
		}

		public bool FollowSystemColors
		{
			get
			{
				return this.followSystemColors;
			}
			set
			{
				if (this.followSystemColors != value)
				{
					this.followSystemColors = value;
					this.OnPropertyChanged(ListProperty.b);
				}
			}
		}

		public int ItemPadding
		{
			get
			{
				return this.itemPadding;
			}
			set
			{
				// There is no equality check: every assignment recomputes the height and raises
				// the event.
				this.itemPadding = value;
				this.UpdateItemHeight();
				this.OnPropertyChanged(ListProperty.C);
			}
		}

		public override int ItemHeight
		{
			get
			{
				return base.ItemHeight;
			}
		}

		private bool HasCustomItemHeight()
		{
			return false;
		}

		public override DrawMode DrawMode
		{
			get
			{
				return base.DrawMode;
			}
			set
			{
				if (value == DrawMode.OwnerDrawFixed)
				{
					base.DrawMode = value;
				}
			}
		}

		public new ListBox.ObjectCollection Items
		{
			get
			{
				return base.Items;
			}
		}

		public string[] ItemNames
		{
			get
			{
				return this.itemNames;
			}
			set
			{
				this.itemNames = value;
				// Assigning appends the array to Items without clearing them, so setting the same
				// names twice lists them twice; null leaves Items unchanged.
				if (this.itemNames != null)
				{
					this.Items.AddRange(value);
				}
			}
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				this.UpdateItemHeight();
			}
		}

		/// <summary>
		/// Each HasCustom method compares with the value its field starts with. The Restore methods
		/// for colors go through the property setter so the change event fires, while
		/// RestoreDefaultFont sets base.Font directly and skips UpdateItemHeight.
		/// </summary>
		private bool HasCustomFont()
		{
			return base.Font != Control.DefaultFont;
		}

		private void RestoreDefaultFont()
		{
			base.Font = Control.DefaultFont;
		}

		public Color NormalColor
		{
			get
			{
				return this.normalColor;
			}
			set
			{
				if (this.normalColor != value)
				{
					this.normalColor = value;
					this.OnPropertyChanged(ListProperty.A);
				}
			}
		}

		private bool HasCustomNormalColor()
		{
			return this.normalColor != ColorUtility.kk();
		}

		private void RestoreNormalColor()
		{
			this.NormalColor = ColorUtility.kk();
		}

		public Color HighlightColor
		{
			get
			{
				return this.highlightColor;
			}
			set
			{
				if (this.highlightColor != value)
				{
					this.highlightColor = value;
					this.OnPropertyChanged(ListProperty.a);
				}
			}
		}

		private bool HasCustomHighlightColor()
		{
			return this.highlightColor != SystemColors.Highlight;
		}

		private void RestoreHighlightColor()
		{
			this.HighlightColor = SystemColors.Highlight;
		}

		public Color InactiveColor
		{
			get
			{
				return this.inactiveColor;
			}
			set
			{
				if (this.inactiveColor != value)
				{
					this.inactiveColor = value;
					this.OnPropertyChanged(ListProperty.B);
				}
			}
		}

		private bool HasCustomInactiveColor()
		{
			return this.inactiveColor != SystemColors.Control;
		}

		private void RestoreInactiveColor()
		{
			this.InactiveColor = SystemColors.Control;
		}

		internal int LastSelectedIndex
		{
			get
			{
				return this.lastSelectedIndex;
			}
		}

		private void DrawColorItem(Graphics g, Rectangle bounds, int index, bool selected, bool editSel)
		{
			if (base.Width <= 0 || base.Height <= 0)
			{
				return;
			}
			BitmapCache c = new BitmapCache();
			Graphics graphics = c.GetGraphics(base.Width, base.Height);
			// An index outside the list leaves the offscreen surface blank, yet the row bounds are
			// still copied to the screen.
			if (index != -1 && index < this.Items.Count)
			{
				Color backColor = this.normalColor;
				if (!this.Focused)
				{
					backColor = this.inactiveColor;
				}
				// A row counts as selected from the draw state or, in multi-select modes, from
				// IsItemSelected, so lastSelectedIndex holds the last selected row painted, not
				// the last one clicked. With itemPainter set, the row goes to itemPainter.Paint.
				// Otherwise the fill is normalColor when focused and inactiveColor when not, with
				// a highlightColor outline only while focused.
				if (selected || this.IsItemSelected(index))
				{
					this.lastSelectedIndex = index;
					if (this.itemPainter != null)
					{
						this.itemPainter.Paint(graphics, bounds, this.Focused);
					}
					else
					{
						using (Brush brush = new SolidBrush(backColor))
						{
							graphics.FillRectangle(brush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
						}
						if (this.Focused)
						{
							using (Pen pen = new Pen(this.highlightColor))
							{
								graphics.DrawRectangle(pen, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
							}
						}
					}
				}
				else
				{
					using (Brush brush2 = new SolidBrush(this.BackColor))
					{
						graphics.FillRectangle(brush2, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					}
				}
				// The cast requires string items; any other item type throws here. When disabled,
				// the swatch and text colors are lightened with ControlPaint.LightLight, and the
				// swatch edge becomes lightened ForeColor instead of black.
				string text = (string)this.Items[index];
				Color color = Color.FromName(text);
				Color color2 = this.ForeColor;
				Color color3 = Color.Black;
				if (!base.Enabled)
				{
					color = ControlPaint.LightLight(color);
					color3 = ControlPaint.LightLight(color2);
				}
				// This swatch is 19 pixels wide and the text starts at left + 26.
				Rectangle r = new Rectangle(bounds.Left + 2, bounds.Top + 2, 19, bounds.Height - 4);
				BitmapUtility.A(graphics, this.swatchStyle, r, color, color3);
				SizeF sizeF = graphics.MeasureString(text, base.Font);
				int y = bounds.Top + (bounds.Height - (int)sizeF.Height) / 2;
				if (!base.Enabled)
				{
					color2 = ControlPaint.LightLight(color2);
				}
				using (Brush brush3 = new SolidBrush(color2))
				{
					graphics.DrawString(text, base.Font, brush3, new Point(bounds.Left + 26, y));
				}
			}
			c.DrawTo(g, bounds, bounds);
			c.Release();
		}

		private bool IsItemSelected(int index)
		{
			// In SelectionMode.One the draw state alone decides; otherwise GdiNative.a is called
			// with the handle, 391 and the index, and a positive result means selected.
			if (base.SelectionMode == SelectionMode.One)
			{
				return false;
			}
			return GdiNative.a(base.Handle, 391, index, 0) > 0;
		}

		private void UpdateItemHeight()
		{
			// Height is the measured height of the sample string plus itemPadding, e.g. 13 + 4 =
			// 17.
			string s = "Sample Text";
			Graphics g = Graphics.FromHwnd(base.Handle);
			Size size = GdiTextHelper.MeasureText(g, s, this.Font);
			this.ItemHeight = size.Height + this.itemPadding;
		}

		internal void ForwardWndProc(ref Message m)
		{
			// Exposes the base ListBox WndProc to other code in the assembly.
			base.WndProc(ref m);
		}

		private bool followSystemColors = true;

		private Color normalColor = ColorUtility.kk();

		private Color highlightColor = SystemColors.Highlight;

		private Color inactiveColor = SystemColors.Control;

		private SwatchStyle swatchStyle = SwatchStyle.A;

		private GradientBorderPainter itemPainter = null;

		private string[] itemNames = null;

		private int lastSelectedIndex = -1;

		private int itemPadding = 4;
	}
}

/*
 * Draws and drives the drop-down button of a ColorPicker. Mouse, focus and window messages are
 * turned into ArrowState values passed to the picker through its a method, and the ButtonState
 * setter stores a new state and invalidates. OnPaint gives the stored state to PaintButton, which
 * may downgrade it, fills the background through DrawBackground and then draws either a themed
 * arrow or the button Image. The picker owns the shared values the painting reads, such as the
 * cached theme handle ask and the arl control whose visibility decides the reported state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using I;
using j;
using Imaging;

namespace App.Controls
{
	[System.ComponentModel.ToolboxItem(false)]
	internal class ColorButton : System.Windows.Forms.Button
	{
		public ColorButton()
		{
		}

		public ColorButton(ColorPicker colorPicker)
		{
			// Opaque owner painting with double buffering skips the base background, so
			// DrawBackground must cover the client area on each paint; with TabStop off, tabbing
			// does not stop on the button.
			base.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			this.colorPicker = colorPicker;
			base.TabStop = false;
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			Graphics g = pe.Graphics;
			this.PaintButton(g, this.buttonState);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (this.colorPicker != null)
			{
				// The press is reported as ArrowState.B first; arm is set only when the picker is
				// already dropped down, and that happens before a(this, null) runs.
				this.colorPicker.a(ArrowState.B);
				if (this.colorPicker.IsDroppedDown())
				{
					this.colorPicker.arm = true;
				}
				this.colorPicker.a(this, null);
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (this.colorPicker.J())
			{
				this.colorPicker.Invalidate();
				base.Invalidate();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (this.colorPicker != null)
			{
				this.colorPicker.a(ArrowState.a);
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (this.colorPicker == null)
			{
				return;
			}
			Point p = MousePosition;
			// The pointer is tested against the whole picker, so moving from the button onto the
			// rest of the picker reports nothing, and neither does a leave while j() is true.
			if (!this.colorPicker.ClientRectangle.Contains(this.colorPicker.PointToClient(p)) && !this.colorPicker.j())
			{
				this.colorPicker.a(ArrowState.A);
			}
		}

		protected override void WndProc(ref Message m)
		{
			// While this check fails (in a designer), only the base handling runs.
			if (!BitmapUtility.A(this))
			{
				base.WndProc(ref m);
				return;
			}
			switch (m.Msg)
			{
			// Message 512 reports ArrowState.B while arl is visible and ArrowState.a otherwise;
			// message 675 repeats the OnMouseLeave test. Both then fall through to base handling.
			case 512:
				if (this.colorPicker != null)
				{
					BitmapUtility.A(m.HWnd);
					if (this.colorPicker.arl.Visible)
					{
						this.colorPicker.a(ArrowState.B);
					}
					else
					{
						this.colorPicker.a(ArrowState.a);
					}
				}
				break;
			case 675:
			{
				Point p = MousePosition;
				if (this.colorPicker != null)
				{
					if (!this.colorPicker.ClientRectangle.Contains(this.colorPicker.PointToClient(p)) && !this.colorPicker.j())
					{
						this.colorPicker.a(ArrowState.A);
					}
				}
				break;
			}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Empty, so scaling routed through ScaleCore leaves the button's bounds unchanged.
		/// </summary>
		protected override void ScaleCore(float dx, float dy)
		{
		}

		internal ArrowState ButtonState
		{
			get
			{
				return this.buttonState;
			}
			set
			{
				if (this.buttonState != value)
				{
					this.buttonState = value;
					base.Invalidate();
				}
			}
		}

		private void PaintButton(Graphics g, ArrowState state)
		{
			if (this.colorPicker == null)
			{
				return;
			}
			// flag holds when f() is not Color.Empty under ArrowStyle.A; without it, a B state
			// with arl hidden is painted as ArrowState.a.
			bool flag = this.colorPicker.f() != Color.Empty && this.colorPicker.a() == ArrowStyle.A;
			if (state == ArrowState.B && !this.colorPicker.arl.Visible && !flag)
			{
				state = ArrowState.a;
			}
			this.DrawBackground(g, state);
			// Only ArrowStyle.a with GdiNative.c() true takes the themed path; every other case
			// draws Image, which must then be set.
			if (this.colorPicker.a() == ArrowStyle.a && GdiNative.c())
			{
				this.DrawThemedArrow(g, state);
				return;
			}
			this.DrawImage(g, state);
		}

		private void DrawImage(Graphics g, ArrowState state)
		{
			Rectangle clientRectangle = base.ClientRectangle;
			// Image sizes are truncated to int, and an image larger than the client area is
			// skipped. Example: a 17x21 button with a 7x4 image gives x = (17-7)/2 = 5 and y =
			// (21-4)/2 + 1 = 9.
			SizeF physicalDimension = base.Image.PhysicalDimension;
			int num = (int)physicalDimension.Width;
			int num2 = (int)physicalDimension.Height;
			if (num > clientRectangle.Width || num2 > clientRectangle.Height)
			{
				return;
			}
			int x = (base.Width - num) / 2;
			int y = (base.Height - num2) / 2 + 1;
			this.DrawImageAt(g, state, base.Image, x, y);
		}

		private void DrawThemedArrow(Graphics g, ArrowState state)
		{
			Rectangle clientRectangle = base.ClientRectangle;
			// With g() the whole area is filled and the arrow rectangle grows by one pixel per
			// side; otherwise the top row, bottom row and right column stay unfilled, and the
			// rectangle shrinks by one and then widens two pixels leftward, e.g. 0,0,17,21 becomes
			// -1,1,17,19.
			if (this.colorPicker.g())
			{
				using (Brush brush = new SolidBrush(this.colorPicker.BackColor))
				{
					g.FillRectangle(brush, clientRectangle.Left, clientRectangle.Top, clientRectangle.Width, clientRectangle.Height);
				}
				clientRectangle.Inflate(1, 1);
			}
			else
			{
				using (Brush brush2 = new SolidBrush(this.colorPicker.BackColor))
				{
					g.FillRectangle(brush2, clientRectangle.Left, clientRectangle.Top + 1, clientRectangle.Width - 1, clientRectangle.Height - 2);
				}
				clientRectangle.Inflate(-1, -1);
				clientRectangle = new Rectangle(clientRectangle.Left - 2, clientRectangle.Top, clientRectangle.Width + 2, clientRectangle.Height);
			}
			// ask is filled from SettingsHelper.A only while it is IntPtr.Zero, so one value is
			// kept on the picker; while it stays zero nothing is drawn and the lookup repeats on
			// the next paint. The field buttonState is passed, not PaintButton's adjusted state.
			if (this.colorPicker.ask == IntPtr.Zero && this.colorPicker.ask == IntPtr.Zero)
			{
				this.colorPicker.ask = SettingsHelper.A(base.Handle, "COMBOBOX");
			}
			if (this.colorPicker.ask == IntPtr.Zero)
			{
				return;
			}
			SettingsHelper.A(this.colorPicker.ask, g, clientRectangle, this.buttonState);
		}

		private void DrawBackground(Graphics g, ArrowState state)
		{
			Rectangle clientRectangle = base.ClientRectangle;
			if (state == ArrowState.A || state == ArrowState.b)
			{
				// For ArrowStyle.B, state A goes to BitmapUtility.a with ButtonState.Normal over
				// the client area, one pixel narrower and shorter unless g() is true.
				if (this.colorPicker.a() == ArrowStyle.B && state == ArrowState.A)
				{
					System.Windows.Forms.ButtonState b = System.Windows.Forms.ButtonState.Normal;
					if (this.colorPicker.g())
					{
						BitmapUtility.a(g, new Rectangle(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width, clientRectangle.Height), LinearGradientMode.Vertical, b);
					}
					else
					{
						BitmapUtility.a(g, new Rectangle(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1), LinearGradientMode.Vertical, b);
					}
				}
				else
				{
					// Later matching rules overwrite earlier ones: GetButtonColor, then
					// ColorUtility.kk() when J() and j(), then b() under ArrowStyle.A with G(),
					// and B() last, so a disabled picker always gets B() here.
					Color color = this.colorPicker.GetButtonColor();
					if (this.colorPicker.J() && this.colorPicker.j())
					{
						color = ColorUtility.kk();
					}
					if (this.colorPicker.J() && this.colorPicker.a() == ArrowStyle.A && state != ArrowState.b && this.colorPicker.G())
					{
						color = this.colorPicker.b();
					}
					if (!this.colorPicker.Enabled)
					{
						color = this.colorPicker.B();
					}
					using (Brush brush = new SolidBrush(color))
					{
						g.FillRectangle(brush, clientRectangle);
					}
				}
				Color color2 = this.colorPicker.BackColor;
				if (state == ArrowState.b)
				{
					color2 = this.colorPicker.c();
				}
				// Without g(), the border is drawn in BackColor, in c() for state b, or in C() or
				// f() (chosen by j()) for a J() picker outside b. The left column inside the top
				// and bottom rows is then redrawn in BackColor unless J() and G() both hold
				// outside state b.
				if (!this.colorPicker.g())
				{
					if (this.colorPicker.J() && state != ArrowState.b)
					{
						if (this.colorPicker.j())
						{
							color2 = this.colorPicker.C();
						}
						else
						{
							color2 = this.colorPicker.f();
						}
						using (Pen pen = new Pen(color2))
						{
							g.DrawRectangle(pen, clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1);
						}
					}
					else
					{
						using (Pen pen2 = new Pen(color2))
						{
							g.DrawRectangle(pen2, clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1);
						}
					}
					if (state == ArrowState.b || !this.colorPicker.J() || !this.colorPicker.G())
					{
						using (Pen pen3 = new Pen(this.colorPicker.BackColor))
						{
							g.DrawLine(pen3, new Point(clientRectangle.Left, clientRectangle.Top + 1), new Point(clientRectangle.Left, clientRectangle.Bottom - 2));
						}
					}
				}
				else if (this.colorPicker.J() && this.colorPicker.a() == ArrowStyle.A && state != ArrowState.b && this.colorPicker.G())
				{
					using (Pen pen4 = new Pen(this.colorPicker.f()))
					{
						g.DrawRectangle(pen4, clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1);
					}
				}
			}
			else if (state == ArrowState.a || state == ArrowState.B)
			{
				if (this.colorPicker.a() == ArrowStyle.B)
				{
					System.Windows.Forms.ButtonState state2 = System.Windows.Forms.ButtonState.Flat;
					// Pushed follows the field buttonState, so a B state that PaintButton
					// downgraded still draws pushed here.
					if (this.buttonState == ArrowState.B)
					{
						state2 = System.Windows.Forms.ButtonState.Pushed;
					}
					BitmapUtility.a(g, new Rectangle(clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1), LinearGradientMode.Vertical, state2);
					using (Pen pen5 = new Pen(ColorUtility.g()))
					{
						g.DrawRectangle(pen5, clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1);
					}
				}
				else
				{
					// Starting from D(): state a uses b(), a J() picker in state a without j()
					// uses GetButtonColor, and a J() picker under ArrowStyle.A in state a ends on
					// b() because that rule runs last.
					Color color3 = this.colorPicker.D();
					if (state == ArrowState.a)
					{
						color3 = this.colorPicker.b();
					}
					if (this.colorPicker.J() && state == ArrowState.a && !this.colorPicker.j())
					{
						color3 = this.colorPicker.GetButtonColor();
					}
					if (this.colorPicker.J() && this.colorPicker.a() == ArrowStyle.A && state != ArrowState.B)
					{
						color3 = this.colorPicker.b();
					}
					using (Brush brush2 = new SolidBrush(color3))
					{
						g.FillRectangle(brush2, clientRectangle);
					}
					if (this.colorPicker.J() && state == ArrowState.a && !this.colorPicker.j())
					{
						if (!this.colorPicker.g() || this.Focused)
						{
							Color penColor = this.colorPicker.f();
							using (Pen pen6 = new Pen(penColor))
							{
								g.DrawRectangle(pen6, clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1);
							}
						}
						if (!this.colorPicker.g() && !this.colorPicker.J())
						{
							using (Pen pen7 = new Pen(this.colorPicker.BackColor))
							{
								g.DrawLine(pen7, new Point(clientRectangle.Left, clientRectangle.Top + 1), new Point(clientRectangle.Left, clientRectangle.Bottom - 2));
							}
						}
						if (!this.Focused && this.colorPicker.J() && this.colorPicker.a() == ArrowStyle.A)
						{
							Color penColor2 = this.colorPicker.f();
							using (Pen pen8 = new Pen(penColor2))
							{
								g.DrawRectangle(pen8, clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1);
							}
						}
					}
					else
					{
						using (Pen pen9 = new Pen(this.colorPicker.C()))
						{
							g.DrawRectangle(pen9, clientRectangle.Left, clientRectangle.Top, clientRectangle.Width - 1, clientRectangle.Height - 1);
						}
					}
				}
			}
		}

		private void DrawImageAt(Graphics g, ArrowState state, Image image, int x, int y)
		{
			// State b draws with E(), and every other state draws with d().
			if (state == ArrowState.b)
			{
				// A new Bitmap copy of Image is made on every paint and is disposed after drawing.
				using (Bitmap bitmap = new Bitmap(base.Image))
				{
					BitmapUtility.A(g, Color.Black, this.colorPicker.E(), x, y, bitmap, FlipMode.A);
				}
				return;
			}
			using (Bitmap bitmap2 = new Bitmap(base.Image))
			{
				BitmapUtility.A(g, Color.Black, this.colorPicker.d(), x, y, bitmap2, FlipMode.A);
			}
		}

		private ColorPicker colorPicker = null;

		private ArrowState buttonState = ArrowState.A;
	}
}

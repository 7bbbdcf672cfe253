/*
 * A NativeWindow bound to a ColorPicker that repaints its window text in the picker's colors while
 * the picker is disabled.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using App.Bands;

using j;
using Imaging;

namespace App.Controls
{
	internal class ColorPickerWindow : NativeWindow
	{
		public ColorPickerWindow(ColorPicker colorPicker)
		{
			this.colorPicker = colorPicker;
		}

		public bool IsFocusedWindow()
		{
			return (IntPtr)GdiNative.dig() == base.Handle;
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
			// When the picker is disabled, the default painting runs first and the text is then
			// drawn over it. skipPaint makes the next message 15 return without any handling,
			// after which normal processing resumes.
			case 15:
				if (this.skipPaint)
				{
					this.skipPaint = false;
					return;
				}
				if (!this.colorPicker.Enabled)
				{
					base.WndProc(ref m);
					this.skipPaint = true;
					this.DrawDisabledText();
					return;
				}
				break;
			}
			base.WndProc(ref m);
		}

		private void DrawDisabledText()
		{
			using (Graphics graphics = Graphics.FromHwnd(base.Handle))
			{
				NativeRect rc = default(NativeRect);
				GdiNative.B(base.Handle, ref rc);
				// NativeRect A and a give the origin, and B and b the far edges. The text is read
				// into a 512-character buffer and drawn two pixels left of A, centered against b.
				Rectangle rect = new Rectangle(rc.A, rc.a, rc.B - rc.A, rc.b - rc.a);
				using (Brush brush = new SolidBrush(this.colorPicker.BackColor))
				{
					graphics.FillRectangle(brush, rect);
				}
				StringBuilder stringBuilder = new StringBuilder(512);
				GdiNative.a(base.Handle, stringBuilder, 512);
				using (Brush brush2 = new SolidBrush(this.colorPicker.F()))
				{
					string s = stringBuilder.ToString();
					Size size = GdiTextHelper.MeasureText(graphics, s, this.colorPicker.Font);
					Point location = new Point(rc.A - 2, rc.a + (rc.b - size.Height) / 2);
					graphics.DrawString(s, this.colorPicker.Font, brush2, location);
				}
			}
		}

		private ColorPicker colorPicker;

		private bool skipPaint = false;
	}
}

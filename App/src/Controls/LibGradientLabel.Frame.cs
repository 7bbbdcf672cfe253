// The other half of AlignedGroupBox: measuring the title and drawing the frame around the box,
// broken where the title sits (Normal: etched, as the system group box; Flat: one line in
// BorderColor, the title then erasing its own background).
using System;
using System.Drawing;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
	public partial class AlignedGroupBox
	{
		private void MeasureTitle(Graphics g)
		{
			titleCharAbc = new global::e.CharAbc();
			if (string.IsNullOrEmpty(Text))
			{
				titleSize = new Size(0, Font.Height);
				return;
			}
			int height;
			GdiTextHelper.GetStringMetrics(g, Font, Text, out height, ref titleCharAbc);
			titleSize = new Size(titleCharAbc.abcB + titleCharAbc.abcA + titleCharAbc.abcC, height);
		}

		/// <summary>Left and right of the title's gap in the top line.</summary>
		private void TitleGap(Rectangle bounds, out int left, out int right)
		{
			int width = titleSize.Width + textPadding + widthMargin;
			if (titleAlign == TitleAlign.Center)
				left = bounds.Left + (bounds.Width - width) / 2;
			else if (titleAlign == TitleAlign.Right)
				left = bounds.Right - width - titleIndent;
			else
				left = bounds.Left + titleIndent - textPadding + 1;
			right = left + width;
		}

		private void DrawFrame(Graphics g)
		{
			MeasureTitle(g);
			Rectangle bounds = ClientRectangle;
			int top = bounds.Top + (titleSize.Height + textPadding * 2) / 2;
			Rectangle frame = Rectangle.FromLTRB(bounds.Left, top, bounds.Right - 1, bounds.Bottom - 1);
			bool hasTitle = !string.IsNullOrEmpty(Text);
			int gapLeft, gapRight;
			TitleGap(bounds, out gapLeft, out gapRight);

			if (borderKind == ArrowStyle.Flat)
			{
				using (Pen pen = new Pen(Enabled ? BorderColor : SystemColors.ControlDark))
					g.DrawRectangle(pen, frame);
				return;
			}

			// Etched: a dark line with a light one just inside it, the top line broken by the title.
			Color dark = Enabled ? BorderColor : SystemColors.ControlDark;
			Color light = SystemColors.ControlLightLight;
			using (Pen d = new Pen(dark))
			using (Pen l = new Pen(light))
			{
				if (hasTitle)
				{
					g.DrawLine(d, frame.Left, frame.Top, gapLeft, frame.Top);
					g.DrawLine(d, gapRight, frame.Top, frame.Right - 1, frame.Top);
					g.DrawLine(l, frame.Left + 1, frame.Top + 1, gapLeft, frame.Top + 1);
					g.DrawLine(l, gapRight, frame.Top + 1, frame.Right - 2, frame.Top + 1);
				}
				else
				{
					g.DrawLine(d, frame.Left, frame.Top, frame.Right - 1, frame.Top);
					g.DrawLine(l, frame.Left + 1, frame.Top + 1, frame.Right - 2, frame.Top + 1);
				}
				g.DrawLine(d, frame.Left, frame.Top, frame.Left, frame.Bottom - 1);
				g.DrawLine(l, frame.Left + 1, frame.Top + 1, frame.Left + 1, frame.Bottom - 2);
				g.DrawLine(d, frame.Right - 1, frame.Top, frame.Right - 1, frame.Bottom - 1);
				g.DrawLine(l, frame.Right, frame.Top, frame.Right, frame.Bottom);
				g.DrawLine(d, frame.Left, frame.Bottom - 1, frame.Right - 1, frame.Bottom - 1);
				g.DrawLine(l, frame.Left, frame.Bottom, frame.Right, frame.Bottom);
			}
		}
	}
}

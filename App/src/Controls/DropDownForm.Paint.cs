// The other half of DropDownForm: its frame and grip button (PaintDropDown), the content it holds
// under the names its owners use, and the mouse handling that drags the grip to resize the popup.
using System;
using System.Drawing;
using System.Windows.Forms;
using Imaging;

namespace App.Controls
{
	internal partial class DropDownForm
	{
		/// <summary>The content control (Content).</summary>
		public Control A() { return Content; }
		public void A(Control value) { Content = value; }
		public void AddControl(Control value) { Content = value; }
		public void SetContent(Control value) { Content = value; }
		public void SetControl(Control value) { Content = value; }
		public void AttachControl(Control value) { Content = value; }

		/// <summary>Draws the border in the owner's border colour and, when the owner has the grip,
		/// the grip button at the bottom right of the strip under the content.</summary>
		private void PaintDropDown(Graphics g)
		{
			Rectangle r = ClientRectangle;
			using (Pen pen = new Pen(parent.BorderColor))
				g.DrawRectangle(pen, r.Left, r.Top, r.Width - 1, r.Height - 1);

			if (parent.HasResizeGrip())
			{
				resizeBounds = new Rectangle(r.Right - gripSize - gripMargin - 1, r.Bottom - gripSize - gripMargin - 1, gripSize, gripSize);
				closeBounds = resizeBounds;
				DrawResizeButton(g, drawState);
			}
			else
			{
				resizeBounds = Rectangle.Empty;
				closeBounds = Rectangle.Empty;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left && resizeBounds.Contains(e.X, e.Y))
			{
				resizeSource = true;
				resizeStartX = e.X;
				resizeStartY = e.Y;
				width = Width;
				height = Height;
				resizeStart = PointToScreen(new Point(e.X, e.Y));
				resizeInvalidBounds = Rectangle.Empty;
				drawState = ArrowState.Pressed;
				Invalidate(resizeBounds);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (resizeSource)
			{
				// With default alignment a reversible outline follows the drag; OnMouseUp takes
				// the popup to it. Otherwise the size is applied when the button is let go.
				if (parent.ResizeAlignment() == Alignment.Default)
				{
					if (resizeInvalidBounds != Rectangle.Empty)
						BitmapUtility.DrawReversibleFrames(new Rectangle[] { resizeInvalidBounds }, parent.GlyphColor());
					Point origin = PointToScreen(Point.Empty);
					resizeInvalidBounds = new Rectangle(origin.X, origin.Y,
						Math.Max(minWidth, width + e.X - resizeStartX), Math.Max(minHeight, height + e.Y - resizeStartY));
					BitmapUtility.DrawReversibleFrames(new Rectangle[] { resizeInvalidBounds }, parent.GlyphColor());
				}
				return;
			}
			ArrowState state = resizeBounds.Contains(e.X, e.Y) ? ArrowState.Hot : ArrowState.Normal;
			if (state != drawState)
			{
				drawState = state;
				Invalidate(resizeBounds);
			}
		}
	}
}

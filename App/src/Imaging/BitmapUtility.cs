// Drawing helpers the controls share (GDI+ and ControlPaint), and the guards that tell whether a
// control can paint or take messages. Obfuscated overloads (A, a) call the readable ones.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using App.Controls;

namespace Imaging
{
	public partial class BitmapUtility
	{
		protected BitmapUtility() { }

		// ---- guards ---------------------------------------------------------------------------
		/// <summary>True when the control runs in a program (not in a designer) and is not being
		/// disposed: its messages and paints are then processed.</summary>
		public static bool IsRunTime(Control c)
		{
			if (c == null || c.IsDisposed) return false;
			return c.Site == null || !c.Site.DesignMode;
		}
		public static bool IsRuntimeControl(Control c) { return IsRunTime(c); }
		public static bool CanProcessMessages(Control c) { return IsRunTime(c); }
		public static bool CheckComponentState(Control c) { return IsRunTime(c); }
		public static bool IsValid(Control c) { return IsRunTime(c); }
		public static bool IsControlValid(Control c) { return IsRunTime(c); }
		public static bool IsHandleValid(Control c) { return c != null && c.IsHandleCreated && !c.IsDisposed; }
		public static bool IsComponentCreated(Control c) { return IsHandleValid(c); }
		public static bool IsControlAlive(Control c) { return IsHandleValid(c); }
		public static bool IsReady(Control c) { return IsHandleValid(c); }
		public static bool CanPaint(Control c) { return IsHandleValid(c); }
		public static bool A(Control c) { return IsRunTime(c); }

		// ---- alignment ------------------------------------------------------------------------
		/// <summary>Mirrors a left/right alignment when the control reads right to left.</summary>
		public static void ApplyStringAlignment(ref ContentAlignment ca, RightToLeft rightToLeft)
		{
			if (rightToLeft != RightToLeft.Yes) return;
			switch (ca)
			{
				case ContentAlignment.TopLeft: ca = ContentAlignment.TopRight; break;
				case ContentAlignment.TopRight: ca = ContentAlignment.TopLeft; break;
				case ContentAlignment.MiddleLeft: ca = ContentAlignment.MiddleRight; break;
				case ContentAlignment.MiddleRight: ca = ContentAlignment.MiddleLeft; break;
				case ContentAlignment.BottomLeft: ca = ContentAlignment.BottomRight; break;
				case ContentAlignment.BottomRight: ca = ContentAlignment.BottomLeft; break;
			}
		}

		/// <summary>Takes the margin off the sides the alignment leans on.</summary>
		public static Rectangle AdjustRectangle(Rectangle r, ContentAlignment ca, int margin)
		{
			if (margin <= 0) return r;
			int left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom;
			if ((ca & (ContentAlignment.TopLeft | ContentAlignment.MiddleLeft | ContentAlignment.BottomLeft)) != 0) left += margin;
			if ((ca & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0) right -= margin;
			if ((ca & (ContentAlignment.TopLeft | ContentAlignment.TopCenter | ContentAlignment.TopRight)) != 0) top += margin;
			if ((ca & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0) bottom -= margin;
			return Rectangle.FromLTRB(left, top, Math.Max(left, right), Math.Max(top, bottom));
		}

		/// <summary>Where an image of the given size sits in bounds for an alignment.</summary>
		public static Rectangle AlignImage(Rectangle bounds, Size size, ContentAlignment ca)
		{
			int x = bounds.Left, y = bounds.Top;
			if ((ca & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0) x = bounds.Left + (bounds.Width - size.Width) / 2;
			else if ((ca & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0) x = bounds.Right - size.Width;
			if ((ca & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0) y = bounds.Top + (bounds.Height - size.Height) / 2;
			else if ((ca & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0) y = bounds.Bottom - size.Height;
			return new Rectangle(x, y, size.Width, size.Height);
		}

		// ---- images ---------------------------------------------------------------------------
		/// <summary>Draws an image at an alignment inside bounds less padding. A disabled image is
		/// drawn faded to the given opacity when dim is set, else greyed by ControlPaint.</summary>
		public static void DrawImage(Graphics g, Image img, Rectangle bounds, ContentAlignment align, bool enabled, Color backColor, RightToLeft rightToLeft, int padding, bool dim, double opacity)
		{
			if (img == null) return;
			ApplyStringAlignment(ref align, rightToLeft);
			Rectangle r = AdjustRectangle(bounds, align, padding);
			Rectangle dest = AlignImage(r, img.Size, align);
			if (enabled)
				g.DrawImage(img, dest);
			else if (dim)
				DrawImageFaded(g, img, dest.X, dest.Y, opacity);
			else
				ControlPaint.DrawImageDisabled(g, img, dest.X, dest.Y, backColor);
		}

		/// <summary>Draws part of a bitmap (srcRect) into destRect.</summary>
		public static void DrawImage(Graphics g, Rectangle destRect, Rectangle srcRect, Image img)
		{
			if (img != null) g.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
		}

		/// <summary>Draws an image at x, y with the given opacity (0..1).</summary>
		public static void DrawImage(Graphics g, Image img, int x, int y, double opacity)
		{
			DrawImageFaded(g, img, x, y, opacity);
		}

		public static void DrawImageFaded(Graphics g, Image img, int x, int y, double opacity)
		{
			if (img == null) return;
			ColorMatrix cm = new ColorMatrix();
			cm.Matrix33 = (float)opacity;
			using (ImageAttributes ia = new ImageAttributes())
			{
				ia.SetColorMatrix(cm);
				g.DrawImage(img, new Rectangle(x, y, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, ia);
			}
		}

		public static void DrawTransparent(Graphics g, Image img, int x, int y, double opacity) { DrawImageFaded(g, img, x, y, opacity); }

		/// <summary>Draws an image greyed out (the disabled look) into x, y, width, height.</summary>
		public static void DrawDisabledImage(Graphics g, Image img, int x, int y, int width, int height)
		{
			if (img == null) return;
			ColorMatrix cm = new ColorMatrix(new float[][] {
				new float[] { 0.2f, 0.2f, 0.2f, 0, 0 },
				new float[] { 0.2f, 0.2f, 0.2f, 0, 0 },
				new float[] { 0.2f, 0.2f, 0.2f, 0, 0 },
				new float[] { 0, 0, 0, 0.6f, 0 },
				new float[] { 0.35f, 0.35f, 0.35f, 0, 1 } });
			using (ImageAttributes ia = new ImageAttributes())
			{
				ia.SetColorMatrix(cm);
				g.DrawImage(img, new Rectangle(x, y, width, height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, ia);
			}
		}

		/// <summary>Draws a GDI bitmap handle (made by Bitmap.GetHbitmap) into destRect.</summary>
		public static void DrawHbitmap(Graphics g, Rectangle destRect, int xSource, int ySource, IntPtr hBitmap)
		{
			using (Bitmap b = Image.FromHbitmap(hBitmap))
				g.DrawImage(b, destRect, new Rectangle(xSource, ySource, destRect.Width, destRect.Height), GraphicsUnit.Pixel);
		}

		// ---- backgrounds ----------------------------------------------------------------------
		/// <summary>Paints what the parent shows behind a child (its back colour and background
		/// image), so a transparent child blends in.</summary>
		public static void FillBackground(Graphics g, Control parent, Control child)
		{
			if (parent == null) return;
			using (Brush b = new SolidBrush(parent.BackColor)) g.FillRectangle(b, child.ClientRectangle);
			if (parent.BackgroundImage != null)
			{
				Rectangle src = new Rectangle(child.Left, child.Top, child.Width, child.Height);
				g.DrawImage(parent.BackgroundImage, child.ClientRectangle, src, GraphicsUnit.Pixel);
			}
		}

		public static void DrawParentBackground(Graphics g, Control parent, Control child) { FillBackground(g, parent, child); }

		public static void DrawParentBackground(Graphics g, Control parent, Control child, Rectangle clip)
		{
			GraphicsState st = g.Save();
			g.SetClip(clip);
			FillBackground(g, parent, child);
			g.Restore(st);
		}

		/// <summary>A button face for a state: the base colour, lighter when hot, darker when
		/// pressed, with a raised, sunken or flat frame.</summary>
		public static void DrawButtonBackground(Graphics g, Rectangle rc, ArrowState state, Color color, bool frame)
		{
			Color fill = color;
			if (state == ArrowState.Hot) fill = ControlPaint.Light(color);
			else if (state == ArrowState.Pressed) fill = ControlPaint.Dark(color, 0.05f);
			using (Brush b = new SolidBrush(fill)) g.FillRectangle(b, rc);
			if (!frame) return;
			if (state == ArrowState.Pressed)
				ControlPaint.DrawBorder3D(g, rc, Border3DStyle.SunkenOuter);
			else if (state == ArrowState.Disabled)
				ControlPaint.DrawBorder(g, rc, SystemColors.ControlDark, ButtonBorderStyle.Solid);
			else
				ControlPaint.DrawBorder3D(g, rc, Border3DStyle.RaisedInner);
		}
	}
}

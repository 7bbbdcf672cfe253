using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using App.Bands;
using D;
using e;
using j;
using TextFormatFlags = k.TextFormatFlags;

namespace Imaging
{
	/// <summary>
	/// GDI helper class
	/// </summary>
	/// <remarks>
	/// This class somehow represent several portions of .NET framework System.Drawing and System.Windows.Forms.
	/// </remarks>
	public partial class GdiTextHelper
	{
		#region Constructor

		/// <summary>
		/// Private constructor prevents instantiation of this class
		/// </summary>
		private GdiTextHelper()
		{}

		#endregion

		#region MeasureString

		/// <summary>
		/// General text measure
		/// </summary>
		/// <param name="text">the measured text</param>
		/// <param name="font">font to use</param>
		/// <returns>measure text size</returns>
		public static Size MeasureText(string text, Font font)
		{
			// A null Graphics makes the core measure against the screen DC, so the result may
			// differ from what a printer or scaled surface would give.
			return MeasureText(null, text, font);
		}

		/// <summary>
		/// General text measure
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the measured text</param>
		/// <param name="font">font to use</param>
		/// <returns>measure text size</returns>
		public static Size MeasureText(Graphics g, string text, Font font)
		{
			// DT_CALCRECT makes DrawText compute the rectangle without drawing anything. With
			// DT_SINGLELINE, the width grows to fit the text rather than wrapping.
			TextFormatFlags flags = TextFormatFlags.DT_CALCRECT | TextFormatFlags.DT_LEFT | TextFormatFlags.DT_SINGLELINE;

			return MeasureText(g, text, font, flags);
		}

		/// <summary>
		/// General text measure
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the measured text</param>
		/// <param name="font">font to use</param>
		/// <param name="flags">the measure flags</param>
		/// <returns>measure text size</returns>
		public static Size MeasureText(Graphics g, string text, Font font, TextFormatFlags flags)
		{
			return MeasureText(g, text, font, flags, false);
		}

		/// <summary>
		/// General text measure
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the measured text</param>
		/// <param name="font">font to use</param>
		/// <param name="flags">the measure flags</param>
		/// <param name="drawAmperSand">whether to draw ampersands</param>
		/// <remarks>
		/// If drawAmperSand is false, then "&" will be drawn like "&", otherwise,
		/// "&" will be draw as underline indicating the next character is an accerlator
		/// </remarks>
		/// <returns>measure text size</returns>
		public static Size MeasureText(Graphics g, string text, Font font, TextFormatFlags flags, bool drawAmperSand)
		{
			// An empty rectangle is enough in single-line measuring because DrawText widens it to
			// fit the text.
			Rectangle rc = Rectangle.Empty;

			return GdiTextHelper.MeasureText(g, text, font, ref rc, flags, drawAmperSand);
		}

		/// <summary>
		/// General text measure
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the measured text</param>
		/// <param name="font">font to use</param>
		/// <param name="rc">the rectangle constrain the text</param>
		/// <param name="flags">the measure flags</param>
		/// <returns>measure text size</returns>
		public static Size MeasureText(Graphics g, string text, Font font, ref Rectangle rc, TextFormatFlags flags)
		{
			return MeasureText(g, text, font, ref rc, flags, false);
		}

		/// <summary>
		/// General text measure
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the measured text</param>
		/// <param name="font">font to use</param>
		/// <param name="rc">the rectangle constrain the text</param>
		/// <param name="flags">the measure flags</param>
		/// <param name="drawAmperSand">whether to draw ampersands</param>
		/// <returns>measure text size</returns>
		public static Size MeasureText(Graphics g, string text, Font font, ref Rectangle rc, TextFormatFlags flags, bool drawAmperSand)
		{
			return MeasureText(g, text, font, ref rc, flags, drawAmperSand, IntPtr.Zero);
		}

		/// <summary>
		/// The caller keeps ownership of hFont. It is selected and then restored, but never deleted
		/// here.
		/// </summary>
		public static Size MeasureText(Graphics g, string text, IntPtr hFont)
		{
			TextFormatFlags flags = TextFormatFlags.DT_CALCRECT | TextFormatFlags.DT_LEFT | TextFormatFlags.DT_SINGLELINE;
			Rectangle rc = Rectangle.Empty;

			return GdiTextHelper.MeasureText(g, text, null, ref rc, flags, false, hFont);
		}

		public static Size MeasureText(Graphics g, string text, IntPtr hFont, bool drawAmperSand)
		{
			TextFormatFlags flags = TextFormatFlags.DT_CALCRECT | TextFormatFlags.DT_LEFT | TextFormatFlags.DT_SINGLELINE;
			Rectangle rc = Rectangle.Empty;

			return GdiTextHelper.MeasureText(g, text, null, ref rc, flags, drawAmperSand, hFont);
		}
		#endregion

		#region DrawText
		/// <summary>
		/// Text drawing
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="font">the text font</param>
		/// <param name="rect">the drawing rectangle</param>
		public static void DrawText(Graphics g, string text, Font font, Rectangle rect)
		{
			DrawText(g, text, font, rect, Color.Black);
		}

		/// <summary>
		/// Text drawing
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="font">the text font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="textColor">the text color</param>
		public static void DrawText(Graphics g, string text, Font font, Rectangle rect, Color textColor)
		{
			DrawText(g, text, font, rect, textColor, Rectangle.Empty);
		}

		/// <summary>
		/// Text drawing
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="font">the text font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="textColor">the text color</param>
		/// <param name="flags">the drawing string flags</param>
		public static void DrawText(Graphics g, string text, Font font, Rectangle rect, Color textColor, TextFormatFlags flags)
		{
			DrawText(g, text, font, rect, textColor, flags, Rectangle.Empty);
		}

		/// <summary>
		/// Text drawing
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="font">the text font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="textColor">the text color</param>
		/// <param name="clipRect">the clip rectangle</param>
		public static void DrawText(Graphics g, string text, Font font, Rectangle rect, Color textColor, Rectangle clipRect)
		{
			TextFormatFlags flags = TextFormatFlags.DT_LEFT | TextFormatFlags.DT_SINGLELINE | TextFormatFlags.DT_WORD_ELLIPSIS | TextFormatFlags.DT_MODIFYSTRING;
			DrawText(g, text, font, rect, textColor, flags, clipRect);
		}

		/// <summary>
		/// Text drawing
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="font">the text font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="textColor">the text color</param>
		/// <param name="flags">the drawing text flags</param>
		/// <param name="clipRect">the clip rectangle</param>
		public static void DrawText(Graphics g, string text, Font font, Rectangle rect, Color textColor, TextFormatFlags flags, Rectangle clipRect)
		{
			DrawText(g, text, font, rect, textColor, flags, clipRect, IntPtr.Zero);			
		}

		/// <summary>
		/// Text drawing
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="hFont">the handle to font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="textColor">the text color</param>
		/// <param name="flags">the drawing text flags</param>
		public static void DrawText(Graphics g, string text, IntPtr hFont, Rectangle rect, Color textColor, TextFormatFlags flags)
		{
			DrawText(g, text, null, rect, textColor, flags, Rectangle.Empty, hFont);
		}

		/// <summary>
		/// Text drawing
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="hFont">the handle to font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="textColor">the text color</param>
		public static void DrawText(Graphics g, string text, IntPtr hFont, Rectangle rect, Color textColor)
		{
			TextFormatFlags flags = TextFormatFlags.DT_LEFT | TextFormatFlags.DT_SINGLELINE | TextFormatFlags.DT_WORD_ELLIPSIS | TextFormatFlags.DT_MODIFYSTRING;
			DrawText(g, text, null, rect, textColor, flags, Rectangle.Empty, hFont);
		}

		/// <summary>
		/// Text drawing
		/// </summary>
		/// <param name="g">目标GDI DC</param>
		/// <param name="text">文本</param>
		/// <param name="hFont">GDI字体</param>
		/// <param name="rect">目标矩形 </param>
		/// <param name="textColor">字体颜色</param>
		/// <param name="flags">Draw Text Flags</param>
		/// <param name="clipRect">the clip rectangle</param>
		public static void DrawText(Graphics g, string text, IntPtr hFont, Rectangle rect, Color textColor, TextFormatFlags flags, Rectangle clipRect)
		{
			DrawText(g, text, null, rect, textColor, flags, clipRect, hFont);			
		}

		/// <summary>
		/// Text drawing with the specified string format
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="font">the text font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="color">the text color</param>
		/// <param name="format">the string format</param>
		public static void DrawRotatedTextCounterClockwise(Graphics g, string text, Font font, Rectangle rect, Color color, StringFormat format)
		{
			using(Brush brush = new SolidBrush(color))
			{
				DrawRotatedTextCounterClockwise(g, text, font, rect, brush, format);
			}
		}

		/// <summary>
		/// Text drawing with the specified string format
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="font">the text font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="brush">the text brush</param>
		/// <param name="format">the string format</param>
		public static void DrawRotatedTextCounterClockwise(Graphics g, string text, Font font, Rectangle rect, Brush brush, StringFormat format)
		{
			// Width and height are swapped because after a -90 degree turn about the bottom-left
			// corner, the text runs upward along the rectangle's height.
			Rectangle rc = new Rectangle(rect.Left, rect.Bottom, rect.Height, rect.Width);
			// The new matrix replaces g.Transform instead of composing with it. The saved
			// transform is put back after drawing.
			Matrix m = new Matrix();
			Matrix oldMatrix = g.Transform;

			m.RotateAt(-90, new Point(rect.Left, rect.Bottom), MatrixOrder.Append);
			g.Transform = m;
			g.DrawString(text, font, brush, rc, format);
			g.Transform = oldMatrix;
		}

		/// <summary>
		/// Text drawing with the specified string format
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="font">the text font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="color">the text color</param>
		/// <param name="format">the string format</param>
		public static void DrawRotatedTextClockwise(Graphics g, string text, Font font, Rectangle rect, Color color, StringFormat format)
		{
			using(Brush brush = new SolidBrush(color))
			{
				DrawRotatedTextClockwise(g, text, font, rect, brush, format);
			}
		}

		/// <summary>
		/// Text drawing with the specified string format
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="text">the drawing text</param>
		/// <param name="font">the text font</param>
		/// <param name="rect">the drawing rectangle</param>
		/// <param name="brush">the text brush</param>
		/// <param name="format">the string format</param>
		public static void DrawRotatedTextClockwise(Graphics g, string text, Font font, Rectangle rect, Brush brush, StringFormat format)
		{
			// For a 90 degree turn about the top-right corner, the text runs downward, and the
			// layout box again swaps width and height.
			Rectangle rc = new Rectangle(rect.Left + rect.Width, rect.Top, rect.Height, rect.Width);
			Matrix m = new Matrix();
			Matrix oldMatrix = g.Transform;

			m.RotateAt(90, new Point(rect.Left + rect.Width, rect.Top), MatrixOrder.Append);
			g.Transform = m;
			g.DrawString(text, font, brush, rc, format);
			g.Transform = oldMatrix;
		}

		#endregion

		#region Draw String Label

		/// <summary>
		/// Simplization for drawing text.
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="bounds">the bonds of label</param>
		/// <param name="text">text to draw</param>
		/// <param name="font">font to use</param>
		/// <param name="textColor">text color</param>
		/// <param name="disableTextColor">disabled text color</param>
		/// <param name="enabled">whether is enabled</param>
		/// <param name="ca">content alignment flags</param>
		/// <param name="rightToLeft">right to left value</param>
		/// <param name="margin">the margin between bounds and text</param>
		/// <param name="clipRect">the clip rectangle</param>
		public static void DrawLabel(Graphics g, Rectangle bounds, string text, Font font, Color textColor, Color disableTextColor, bool enabled, ContentAlignment ca, RightToLeft rightToLeft, int margin, Rectangle clipRect)
		{
			DrawLabelCore(g, bounds, text, font, textColor, disableTextColor, enabled, ca, rightToLeft, margin, clipRect, false, false, false, false);
		}

		/// <summary>
		/// Simplization for drawing text.
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="bounds">the bonds of label</param>
		/// <param name="text">text to draw</param>
		/// <param name="font">font to use</param>
		/// <param name="textColor">text color</param>
		/// <param name="disableTextColor">disabled text color</param>
		/// <param name="enabled">whether is enabled</param>
		/// <param name="ca">content alignment flags</param>
		/// <param name="rightToLeft">right to left value</param>
		/// <param name="margin">the margin between bounds and text</param>
		public static void DrawLabel(Graphics g, Rectangle bounds, string text, Font font, Color textColor, Color disableTextColor, bool enabled, ContentAlignment ca, RightToLeft rightToLeft, int margin)
		{
			DrawLabelCore(g, bounds, text, font, textColor, disableTextColor, enabled, ca, rightToLeft, margin, Rectangle.Empty, false, false, false, false);
		}

		/// <summary>
		/// Simplization for drawing text.
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="bounds">the bonds of label</param>
		/// <param name="text">text to draw</param>
		/// <param name="font">font to use</param>
		/// <param name="textColor">text color</param>
		/// <param name="disableTextColor">disabled text color</param>
		/// <param name="enabled">whether is enabled</param>
		/// <param name="ca">content alignment flags</param>
		/// <param name="rightToLeft">right to left value</param>
		public static void DrawLabel(Graphics g, Rectangle bounds, string text, Font font, Color textColor, Color disableTextColor, bool enabled, ContentAlignment ca, RightToLeft rightToLeft)
		{
			DrawLabelCore(g, bounds, text, font, textColor, disableTextColor, enabled, ca, rightToLeft, 0, Rectangle.Empty, false, false, false, false);
		}

		/// <summary>
		/// Simplization for drawing text.
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="bounds">the bonds of label</param>
		/// <param name="text">text to draw</param>
		/// <param name="font">font to use</param>
		/// <param name="textColor">text color</param>
		/// <param name="disableTextColor">disabled text color</param>
		/// <param name="enabled">whether is enabled</param>
		/// <param name="ca">content alignment flags</param>
		/// <param name="rightToLeft">right to left value</param>
		/// <param name="margin">the margin between bounds and text</param>
		/// <param name="clipRect">the clip rectangle</param>
		/// <param name="adjustBounds">whether adjust bounds to fit the text size</param>
		public static void DrawLabel(Graphics g, Rectangle bounds, string text, Font font, Color textColor, Color disableTextColor, bool enabled, ContentAlignment ca, RightToLeft rightToLeft, int margin, Rectangle clipRect, bool adjustBounds)
		{
			DrawLabelCore(g, bounds, text, font, textColor, disableTextColor, enabled, ca, rightToLeft, margin, clipRect, adjustBounds, false, false, false);
		}

		/// <summary>
		/// Simplization for drawing text.
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="bounds">the bonds of label</param>
		/// <param name="text">text to draw</param>
		/// <param name="font">font to use</param>
		/// <param name="textColor">text color</param>
		/// <param name="disableTextColor">disabled text color</param>
		/// <param name="enabled">whether is enabled</param>
		/// <param name="ca">content alignment flags</param>
		/// <param name="rightToLeft">right to left value</param>
		/// <param name="margin">the margin between bounds and text</param>
		/// <param name="clipRect">the clip rectangle</param>
		/// <param name="adjustBounds">whether adjust bounds to fit the text size</param>
		/// <param name="drawAmpersand">whether to draw ampersands</param>
		/// <param name="wrapText">whether to wrap text</param>
		/// <param name="verticalText">whether to draw vertical</param>
		public static void DrawLabel(Graphics g, Rectangle bounds, string text, Font font, Color textColor, Color disableTextColor, bool enabled, ContentAlignment ca, RightToLeft rightToLeft, int margin, Rectangle clipRect, bool adjustBounds, bool drawAmpersand, bool wrapText, bool verticalText)
		{
			DrawLabelCore(g, bounds, text, font, textColor, disableTextColor, enabled, ca, rightToLeft, margin, clipRect, adjustBounds, drawAmpersand, wrapText, verticalText);
		}
        
		/// <summary>
		/// Simplization for drawing text. It uses default settings.
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="bounds">the bonds of label</param>
		/// <param name="text">text to draw</param>
		/// <param name="font">font to use</param>
		/// <param name="textColor">text color</param>
		/// <param name="disableTextColor">disabled text color</param>
		/// <param name="enabled">whether is enabled</param>
		/// <param name="ca">content alignment flags</param>
		public static void DrawLabel(Graphics g, Rectangle bounds, string text, Font font, Color textColor, Color disableTextColor, bool enabled, ContentAlignment ca)
		{
			DrawLabelCore(g, bounds, text, font, textColor, disableTextColor, enabled, ca, RightToLeft.No, 0, Rectangle.Empty, false, false, false, false);
		}

		#endregion

		#region Text Measure Helper

		/// <summary>
		/// Measure text
		/// </summary>
		/// <param name="font">the measure font</param>
		/// <param name="text">the text</param>
		/// <param name="height">the font height</param>
		/// <param name="abc">the font ABC Width</param>
		public static void GetStringMetrics(Font font, string text, out int height, ref CharAbc abc)
		{
			GetStringMetrics(null, font, text, out height, ref abc, false);
		}

		/// <summary>
		/// Measure text
		/// </summary>
		/// <param name="font">the measure font</param>
		/// <param name="text">the text</param>
		/// <param name="height">the font height</param>
		/// <param name="abc">the font ABC Width</param>
		/// <param name="useMnemonic">whether use mnemonic</param>
		public static void GetStringMetrics(Font font, string text, out int height, ref CharAbc abc, bool useMnemonic)
		{
			GetStringMetrics(null, font, text, out height, ref abc, useMnemonic);
		}

		/// <summary>
		/// Measure text
		/// </summary>
		/// <param name="g">the drawing graphics</param>
		/// <param name="font">the measure font</param>
		/// <param name="text">the text</param>
		/// <param name="height">the font height</param>
		/// <param name="abc">the font ABC Width</param>
		public static void GetStringMetrics(Graphics g, Font font, string text, out int height, ref CharAbc abc)
		{
			GetStringMetrics(g, font, text, out height, ref abc, false);
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Measuring core. Every GDI object and DC acquired here is released in reverse order
		/// before returning. While GetHdc is in effect, the Graphics must not be used until
		/// ReleaseHdc. Text must not be null because its Length is read.
		/// </summary>
		private static Size MeasureText(Graphics g, string text, Font font, ref Rectangle rc, TextFormatFlags flags, bool drawAmperSand, IntPtr hFont)
		{
			IntPtr hDC = IntPtr.Zero;
			if(g != null)
				hDC = g.GetHdc();
			else
				hDC = GdiNative.GetDC(IntPtr.Zero);

			IntPtr hOldFont = IntPtr.Zero;

			IntPtr hUseFont = hFont;
			// ToHfont creates a new GDI font each call, so it is deleted below. A handle supplied
			// by the caller is left alone.
			if(hUseFont == IntPtr.Zero)
				hUseFont = font.ToHfont();

			// The old font is kept so it can be selected back before the DC is released.
			hOldFont = GdiNative.SelectObject(hDC, hUseFont);

			NativeRect r;
			r.left = rc.Left;
			r.right = rc.Right;
			r.top = rc.Top;
			r.bottom = rc.Bottom;

			// DT_CALCRECT is forced so that any flags passed in only measure and never paint.
			flags |= TextFormatFlags.DT_CALCRECT;
			
			if(drawAmperSand)
				flags |= TextFormatFlags.DT_MNEMONIC;

			// With DT_CALCRECT, r is rewritten to the text extent. For example, starting from
			// (10,10,10,10), a 42x15 single line yields (10,10,52,25), so the size is 42x15.
			GdiNative.DrawText(hDC, text, text.Length, ref r, flags);

			GdiNative.SelectObject(hDC, hOldFont);

			if(hFont == IntPtr.Zero)
				GdiNative.DeleteObject(hUseFont);

			if(g != null)
				g.ReleaseHdc(hDC);
			else
				GdiNative.ReleaseDC(IntPtr.Zero, hDC);

			return new Size(r.right - r.left, r.bottom - r.top);
		}

		/// <summary>
		/// Drawing core. An empty clipRect means no extra clipping, and an empty textColor keeps
		/// the DC's current text colour. The caller keeps ownership of any hFont passed in.
		/// </summary>
		private static void DrawText(Graphics g, string text, Font font, Rectangle rect, Color textColor, TextFormatFlags flags, Rectangle clipRect, IntPtr hFont)
		{
			IntPtr hDC = g.GetHdc();

			IntPtr hClip = IntPtr.Zero;
			if(clipRect != Rectangle.Empty)
			{
				// The region uses device coordinates of the DC, and it is deleted below once it
				// has been deselected.
				hClip = GdiNative.CreateRectRgn(clipRect.Left, clipRect.Top, clipRect.Right, clipRect.Bottom);
				GdiNative.SelectClipRgn(hDC, hClip);
			}

			IntPtr hUseFont = hFont;
			if(hUseFont == IntPtr.Zero)
				hUseFont = font.ToHfont();

			IntPtr hOldFont = GdiNative.SelectObject(hDC, hUseFont);

			if(textColor != Color.Empty)
			{
				// GDI expects a COLORREF laid out as 0x00BBGGRR, so the ARGB colour is reordered
				// and the alpha channel is dropped.
				int color = ColorUtility.GetBGR(textColor);
				GdiNative.SetTextColor(hDC, color);
			}

			// A transparent background stops DrawText from filling the rectangle behind the
			// glyphs. The previous mode is returned and restored below so the DC is left as found.
			int mode = GdiNative.SetBkMode(hDC, TextAlignMode.Transparent);

			NativeRect r;
			r.left = rect.Left;
			r.top = rect.Top;
			// Right and bottom are computed from width and height, giving the same exclusive edges
			// as Rectangle.Right and Rectangle.Bottom.
			r.right = r.left + rect.Width;
			r.bottom = r.top + rect.Height;

			GdiNative.DrawText(hDC, text, text.Length, ref r, flags);
			
			// The old font is selected back before any delete, because GDI should not delete a
			// font that is still selected into a DC.
			GdiNative.SelectObject(hDC, hOldFont);

			if(hFont == IntPtr.Zero)
				GdiNative.DeleteObject(hUseFont);

			GdiNative.SetBkMode(hDC, (TextAlignMode)mode);

			if(hClip != IntPtr.Zero)
			{
				// Selecting a null region removes the clip before the region object is destroyed.
				GdiNative.SelectClipRgn(hDC, IntPtr.Zero);
				GdiNative.DeleteObject(hClip);
			}

			g.ReleaseHdc(hDC);
		}

		/// <summary>
		/// Fills the height and ABC widths of the whole string. For null or empty text, height is 0
		/// and abc is left untouched. When useMnemonic is set, only the first ampersand is removed
		/// before measuring.
		/// </summary>
		private static void GetStringMetrics(Graphics g, Font font, string text, out int height, ref CharAbc abc, bool useMnemonic)
		{
			if(text == null || text == string.Empty)
			{
				height = 0;
				return;
			}
			
			IntPtr hDC = IntPtr.Zero;
			if(g != null)
				hDC = g.GetHdc();
			else
				hDC = GdiNative.GetDC(IntPtr.Zero);

			IntPtr hFont = font.ToHfont();
			
			if(useMnemonic)
			{
				int ampersandIdx = text.IndexOf("&");
				if(ampersandIdx != -1)
					text = text.Remove(ampersandIdx, 1);
			}

			IntPtr hOldFont = GdiNative.SelectObject(hDC, hFont);
			TextMetric size = new TextMetric();

			CharAbc ttmp = new CharAbc();

			// The extent width includes the first glyph's A overhang and the last glyph's C
			// overhang. The next steps strip them out, so abcB is the inked width. For example,
			// extent 50, A of 2 and C of 1 give abcB 47.
			GdiNative.GetTextExtentPoint32(hDC, text, text.Length, ref size);
			height = size.cy;
			abc.abcB = size.cx;

			// Text is non-empty here because of the early return, so indexing text[0] is in range.
			GdiNative.GetCharABCWidths(hDC, (int)text[0], (int)text[0], ref ttmp);
			abc.abcB -= ttmp.abcA;
			abc.abcA = ttmp.abcA;

			GdiNative.GetCharABCWidths(hDC, (int)text[text.Length - 1], (int)text[text.Length - 1], ref ttmp);
			abc.abcB -= ttmp.abcC;
			abc.abcC = ttmp.abcC;
			
			GdiNative.SelectObject(hDC, hOldFont);
			GdiNative.DeleteObject(hFont);

			if(g != null)
				g.ReleaseHdc(hDC);
			else
				GdiNative.ReleaseDC(IntPtr.Zero, hDC);
		}

		/// <summary>
		/// Label drawing pipeline. Metrics are taken first, then position, then bounds fitting,
		/// then flags, then the draw. Alignment is applied before the optional resize so the resize
		/// starts from the aligned origin.
		/// </summary>
		private static void DrawLabelCore(Graphics g, Rectangle bounds, string text, Font font, Color textColor, Color disableTextColor, bool enabled, ContentAlignment ca, RightToLeft rightToLeft, int margin, Rectangle clipRect, bool adjustBounds, bool drawAmpersand, bool wrapText, bool verticalText)
		{
			int height;
			CharAbc abc = new CharAbc();
			TextFormatFlags flags;
			Color color;

			// Mnemonics are not stripped while measuring, so an ampersand counts toward the
			// measured width.
			GdiTextHelper.GetStringMetrics(g, font, text, out height, ref abc, false);

			if(wrapText)
				bounds = SingleLineStartPoint(g, text, font, bounds, ca);
			else
				AdjustPosition(ref bounds, ca, ref abc);

			if(adjustBounds)
			{
				// Bounds are refitted to the text, with the A and C overhangs added back to the
				// width and height taken from the font metrics. The clip then follows these new
				// bounds in place of the clipRect the caller passed.
				bounds = new Rectangle(bounds.Left, bounds.Top, bounds.Width + abc.abcA + abc.abcC, height);
				clipRect = bounds;
			}

			if(wrapText)
				flags = SingleLineWrappedAlgin(ref bounds, ca, rightToLeft, margin);
			else
				flags = SingleLineAlgin(ref bounds, ca, rightToLeft, margin);

			if(drawAmpersand)
				flags |= TextFormatFlags.DT_MNEMONIC;

			color = textColor;
			if(!enabled)
				color = disableTextColor;

			if(verticalText)
			{
				// Vertical text goes through GDI+ DrawString at the top-left point. The alignment
				// flags and clip rectangle computed above play no part in this branch.
				using(Brush brush = new SolidBrush(color))
				{
					g.DrawString(text, font, brush, new Point(bounds.Left, bounds.Top));
				}
			}
			else
				DrawText(g, text, font, bounds, color, flags, clipRect);
		}

		/// <summary>
		/// Maps ContentAlignment to single-line DrawText flags after right-to-left mirroring and
		/// margin are applied to bounds. Unlisted alignment values get only DT_SINGLELINE.
		/// </summary>
		private static TextFormatFlags SingleLineAlgin(ref Rectangle bounds, ContentAlignment ca, RightToLeft rightToLeft, int margin)
		{
			TextFormatFlags flags = TextFormatFlags.DT_SINGLELINE;


			BitmapUtility.ApplyStringAlignment(ref ca, rightToLeft);
			bounds = BitmapUtility.AdjustRectangle(bounds, ca, margin);

			switch(ca)
			{
				case ContentAlignment.TopCenter:
					flags |= TextFormatFlags.DT_TOP;
					break;
				case ContentAlignment.TopRight:
					flags |= TextFormatFlags.DT_TOP | TextFormatFlags.DT_RIGHT;
					break;
				case ContentAlignment.TopLeft:
					flags |= TextFormatFlags.DT_TOP | TextFormatFlags.DT_LEFT;
					break;
				case ContentAlignment.MiddleCenter:
					flags |= TextFormatFlags.DT_VCENTER;
					break;
				case ContentAlignment.MiddleRight:
					flags |= TextFormatFlags.DT_VCENTER | TextFormatFlags.DT_RIGHT;
					break;
				case ContentAlignment.MiddleLeft:
					flags |= TextFormatFlags.DT_VCENTER | TextFormatFlags.DT_LEFT;
					break;
				case ContentAlignment.BottomCenter:
					flags |= TextFormatFlags.DT_BOTTOM;
					break;
				case ContentAlignment.BottomRight:
					flags |= TextFormatFlags.DT_BOTTOM | TextFormatFlags.DT_RIGHT;
					break;
				case ContentAlignment.BottomLeft:
					flags |= TextFormatFlags.DT_BOTTOM | TextFormatFlags.DT_LEFT;
					break;
			}

			return flags;
		}

		/// <summary>
		/// Moves the top of bounds so a wrapped block sits vertically as ca asks. Top alignments
		/// return bounds unchanged, and height and width are kept as they were.
		/// </summary>
		private static Rectangle SingleLineStartPoint(Graphics g, string text, Font font, Rectangle bounds, ContentAlignment ca)
		{
			Rectangle result = bounds;
			TextFormatFlags measureFlags = TextFormatFlags.DT_WORDBREAK | TextFormatFlags.DT_VCENTER | TextFormatFlags.DT_CENTER;
			measureFlags &= ~TextFormatFlags.DT_SINGLELINE;
			Rectangle tmpRc = result;
			// Without DT_SINGLELINE, DT_WORDBREAK wraps at the width of tmpRc, so the measured
			// height reflects the number of wrapped lines in these bounds.
			Size sz = GdiTextHelper.MeasureText(g, text, font, ref tmpRc, measureFlags);
			
			switch(ca)
			{
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.MiddleLeft:
					// Centres the wrapped block. For example, bounds height 40 and text height 16
					// move the top down by 12. If the text is taller than the bounds, the offset
					// is negative.
					result = new Rectangle(bounds.Left, bounds.Top + (bounds.Height - sz.Height)/2, bounds.Width, bounds.Height);
					break;
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
				case ContentAlignment.BottomLeft:
					result = new Rectangle(bounds.Left, bounds.Bottom - sz.Height, bounds.Width, bounds.Height);
					break;
			}

			return result;
		}

		/// <summary>
		/// Wrapped counterpart of SingleLineAlgin. Each alignment sets both a vertical and a
		/// horizontal DrawText flag.
		/// </summary>
		private static TextFormatFlags SingleLineWrappedAlgin(ref Rectangle bounds, ContentAlignment ca, RightToLeft rightToLeft, int margin)
		{
			TextFormatFlags flags = TextFormatFlags.DT_WORDBREAK;
			flags &= ~TextFormatFlags.DT_SINGLELINE;

			BitmapUtility.ApplyStringAlignment(ref ca, rightToLeft);
			bounds = BitmapUtility.AdjustRectangle(bounds, ca, margin);

			switch(ca)
			{
				case ContentAlignment.TopCenter:
					flags |= TextFormatFlags.DT_TOP | TextFormatFlags.DT_CENTER;
					break;
				case ContentAlignment.TopRight:
					flags |= TextFormatFlags.DT_TOP | TextFormatFlags.DT_RIGHT;
					break;
				case ContentAlignment.TopLeft:
					flags |= TextFormatFlags.DT_TOP | TextFormatFlags.DT_LEFT;
					break;
				case ContentAlignment.MiddleCenter:
					flags |= TextFormatFlags.DT_VCENTER | TextFormatFlags.DT_CENTER;
					break;
				case ContentAlignment.MiddleRight:
					flags |= TextFormatFlags.DT_VCENTER | TextFormatFlags.DT_RIGHT;
					break;
				case ContentAlignment.MiddleLeft:
					flags |= TextFormatFlags.DT_VCENTER | TextFormatFlags.DT_LEFT;
					break;
				case ContentAlignment.BottomCenter:
					flags |= TextFormatFlags.DT_BOTTOM | TextFormatFlags.DT_CENTER;
					break;
				case ContentAlignment.BottomRight:
					flags |= TextFormatFlags.DT_BOTTOM | TextFormatFlags.DT_RIGHT;
					break;
				case ContentAlignment.BottomLeft:
					flags |= TextFormatFlags.DT_BOTTOM | TextFormatFlags.DT_LEFT;
					break;
			}

			return flags;

		}
		#endregion
		
	}
}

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
			// Measured by TextRenderer, which does the work of GDI DrawText(DT_CALCRECT) on
			// Windows and under Mono alike. The rectangle keeps its origin and gets the text size.
			if(string.IsNullOrEmpty(text))
				return Size.Empty;
			Font useFont = hFont != IntPtr.Zero ? Font.FromHfont(hFont) : font;
			System.Windows.Forms.TextFormatFlags tf = ToTextRenderer(flags, drawAmperSand);
			Size proposed = (flags & TextFormatFlags.DT_SINGLELINE) == 0 && rc.Width > 0 ? new Size(rc.Width, int.MaxValue) : new Size(int.MaxValue, int.MaxValue);
			Size size = g != null ? TextRenderer.MeasureText(g, text, useFont, proposed, tf) : TextRenderer.MeasureText(text, useFont, proposed, tf);
			rc = new Rectangle(rc.Left, rc.Top, size.Width, size.Height);
			return size;
		}

		/// <summary>
		/// Drawing core. An empty clipRect means no extra clipping, and an empty textColor keeps
		/// the DC's current text colour. The caller keeps ownership of any hFont passed in.
		/// </summary>
		private static void DrawText(Graphics g, string text, Font font, Rectangle rect, Color textColor, TextFormatFlags flags, Rectangle clipRect, IntPtr hFont)
		{
			// Drawn by TextRenderer (GDI DrawText on Windows, its own text path under Mono) with a
			// transparent background; an empty textColor draws in the control text colour.
			if(string.IsNullOrEmpty(text))
				return;
			Font useFont = hFont != IntPtr.Zero ? Font.FromHfont(hFont) : font;
			Color color = textColor == Color.Empty ? SystemColors.ControlText : textColor;
			System.Drawing.Drawing2D.GraphicsState state = null;
			if(clipRect != Rectangle.Empty)
			{
				state = g.Save();
				g.SetClip(clipRect, System.Drawing.Drawing2D.CombineMode.Intersect);
			}
			TextRenderer.DrawText(g, text, useFont, rect, color, ToTextRenderer(flags, (flags & TextFormatFlags.DT_NOPREFIX) == 0) | System.Windows.Forms.TextFormatFlags.PreserveGraphicsClipping);
			if(state != null)
				g.Restore(state);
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

			if(useMnemonic)
			{
				int ampersandIdx = text.IndexOf("&");
				if(ampersandIdx != -1)
					text = text.Remove(ampersandIdx, 1);
			}

			// TextRenderer gives the extent of the string; it reports no overhangs, so the whole
			// extent is the ink width (abcB) and abcA/abcC are 0.
			System.Windows.Forms.TextFormatFlags tf = System.Windows.Forms.TextFormatFlags.NoPadding | System.Windows.Forms.TextFormatFlags.SingleLine | System.Windows.Forms.TextFormatFlags.NoPrefix;
			Size size = g != null ? TextRenderer.MeasureText(g, text, font, new Size(int.MaxValue, int.MaxValue), tf) : TextRenderer.MeasureText(text, font, new Size(int.MaxValue, int.MaxValue), tf);
			height = size.Height;
			abc.abcA = 0;
			abc.abcB = size.Width;
			abc.abcC = 0;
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

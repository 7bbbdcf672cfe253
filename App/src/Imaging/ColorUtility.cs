// Colour helpers the controls share: system-derived hover/pressed/selection colours (Office-XP
// style blends of Highlight and Window), lighter/darker shades and COLORREF conversions. The
// obfuscated names (a, b, D, e, g, kk, N, ...) call the readable ones.
using System;
using System.Drawing;

namespace Imaging
{
	public partial class ColorUtility
	{
		protected ColorUtility() { }

		/// <summary>Mixes two colours; weight is the share of the first, 0..255.</summary>
		public static Color Blend(Color first, Color second, int weight)
		{
			int w = Math.Max(0, Math.Min(255, weight));
			return Color.FromArgb(
				(first.R * w + second.R * (255 - w)) / 255,
				(first.G * w + second.G * (255 - w)) / 255,
				(first.B * w + second.B * (255 - w)) / 255);
		}

		public static Color Lighter(Color color, int amount)
		{
			return Color.FromArgb(color.A, Math.Min(255, color.R + amount), Math.Min(255, color.G + amount), Math.Min(255, color.B + amount));
		}

		public static Color Darker(Color color, int amount)
		{
			return Color.FromArgb(color.A, Math.Max(0, color.R - amount), Math.Max(0, color.G - amount), Math.Max(0, color.B - amount));
		}

		/// <summary>Lighter by an amount (Separator's 3D shades).</summary>
		public static Color A(Color color, int amount) { return Lighter(color, amount); }

		public static Color GetHoverColor() { return Blend(SystemColors.Highlight, SystemColors.Window, 70); }
		public static Color GetPressedColor() { return Blend(SystemColors.Highlight, SystemColors.Window, 140); }
		public static Color GetSelectionColor() { return Blend(SystemColors.Highlight, SystemColors.Window, 100); }
		public static Color GetSelectionBackColor() { return GetSelectionColor(); }
		public static Color GetListSelectedColor() { return SystemColors.Highlight; }
		public static Color GetHighlightColor() { return SystemColors.Highlight; }
		public static Color GetHighlightBackColor() { return GetHoverColor(); }
		public static Color GetHighlightBorderColor() { return SystemColors.Highlight; }
		public static Color GetLightHighlightColor() { return Blend(SystemColors.Highlight, SystemColors.Window, 40); }
		public static Color GetInactiveHighlightColor() { return SystemColors.InactiveCaption; }
		public static Color GetInactiveSelectionColor() { return SystemColors.ControlDark; }
		public static Color GetSelectedBorderColor() { return SystemColors.Highlight; }
		public static Color GetBorderColor() { return SystemColors.ControlDark; }
		public static Color GetBorderTopColor() { return SystemColors.ControlDark; }
		public static Color GetBorderBottomColor() { return SystemColors.ControlLightLight; }
		public static Color GetControlColor() { return SystemColors.Control; }
		public static Color GetBaseColor() { return SystemColors.Control; }
		public static Color GetDefaultFillColor() { return SystemColors.Window; }
		public static Color GetDividerColor() { return SystemColors.ControlDark; }
		public static Color GetTitleBackColor() { return SystemColors.ActiveCaption; }
		public static Color GetAlternateRowColor() { return Blend(SystemColors.Control, SystemColors.Window, 60); }
		public static Color GetActiveTabGradientColor() { return Blend(SystemColors.Highlight, SystemColors.Window, 30); }
		public static Color DefaultBorderColor() { return SystemColors.ControlDark; }
		public static Color DefaultDisabledColor() { return SystemColors.GrayText; }
		public static Color DefaultSelectionColor() { return GetSelectionColor(); }
		public static Color DefaultSeparatorColor() { return SystemColors.ControlDark; }
		public static Color DefaultShadowColor() { return SystemColors.ControlDarkDark; }

		public static Color MenuBackColor { get { return SystemColors.Window; } }
		public static Color WindowColor { get { return SystemColors.Window; } }
		public static Color HighlightColor { get { return SystemColors.Highlight; } }
		public static Color InactiveSelectionColor { get { return SystemColors.ControlDark; } }
		public static Color BorderColor { get { return SystemColors.ControlDark; } }
		public static Color AlternateBackColor { get { return GetAlternateRowColor(); } }
		public static Color AlternateBorderColor { get { return SystemColors.ControlLight; } }
		public static Color AlternateLineColor { get { return SystemColors.ControlLight; } }

		// Office-XP scheme under the obfuscated names (ThemeColors.CreateDefault: background,
		// stripe, selection, border, pressed).
		public static Color a() { return SystemColors.Window; }
		public static Color D() { return Blend(SystemColors.Control, SystemColors.Window, 200); }
		public static Color kk() { return GetSelectionColor(); }
		public static Color e() { return SystemColors.Highlight; }
		public static Color b() { return GetPressedColor(); }
		public static Color g() { return GetHoverColor(); }
		public static Color N() { return SystemColors.ControlDark; }

		/// <summary>ARGB to a Win32 COLORREF (0x00BBGGRR).</summary>
		public static int GetBGR(Color color) { return color.R | (color.G << 8) | (color.B << 16); }
		public static int ColorToRgb(Color color) { return GetBGR(color); }
		public static int ToWin32(Color color) { return GetBGR(color); }
		public static int ToWin32Color(Color color) { return GetBGR(color); }
		public static int dga(Color color) { return GetBGR(color); }
		public static int ToColorRef(int r, int g, int b) { return (r & 0xFF) | ((g & 0xFF) << 8) | ((b & 0xFF) << 16); }
		public static int RGB(int r, int g, int b) { return ToColorRef(r, g, b); }
		public static int ToColorRef(Color color) { return GetBGR(color); }

		/// <summary>Top and bottom of a gradient button face for a state (hot lighter, pressed
		/// darker, disabled flat).</summary>
		public static Color GetGradientStartColor(App.Controls.ArrowState state)
		{
			switch (state)
			{
				case App.Controls.ArrowState.Hot: return Color.White;
				case App.Controls.ArrowState.Pressed: return Blend(SystemColors.ControlDark, SystemColors.Control, 90);
				case App.Controls.ArrowState.Disabled: return SystemColors.Control;
				default: return SystemColors.ControlLightLight;
			}
		}

		public static Color GetGradientEndColor(App.Controls.ArrowState state)
		{
			switch (state)
			{
				case App.Controls.ArrowState.Hot: return Blend(SystemColors.Highlight, SystemColors.Control, 60);
				case App.Controls.ArrowState.Pressed: return SystemColors.ControlLightLight;
				case App.Controls.ArrowState.Disabled: return SystemColors.Control;
				default: return SystemColors.Control;
			}
		}
	}
}

// The other half of GdiTextHelper: placing a measured label in its bounds.
using System;
using System.Drawing;
using e;

namespace Imaging
{
	public partial class GdiTextHelper
	{
		/// <summary>
		/// Moves bounds to where a single line of the measured text starts for the alignment, and
		/// narrows it to the ink width (abcB). The overhangs (abcA, abcC) count in the placement.
		/// </summary>
		public static void AdjustPosition(ref Rectangle bounds, ContentAlignment ca, ref CharAbc abc)
		{
			int textWidth = abc.abcA + abc.abcB + abc.abcC;
			int x = bounds.Left;
			switch(ca)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					x = bounds.Left + (bounds.Width - textWidth) / 2;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					x = bounds.Right - textWidth;
					break;
			}
			bounds = new Rectangle(x, bounds.Top, Math.Max(abc.abcB, 0), bounds.Height);
		}
	}
}

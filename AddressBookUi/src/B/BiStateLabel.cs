using System;
using System.Drawing;
using System.Windows.Forms;

namespace B
{
	/// <summary>
	/// A two-state label of the main window (do not disturb, auto answer, codecs): SkinnedControls'
	/// BlinkingSkinLabel, sized to its text (the skin turns that off for the codec labels). A click
	/// toggles Clicked; while it is off the label shows UnclickedBackColor, when one is set.
	/// </summary>
	public class BiStateLabel : SkinnedControls.BlinkingSkinLabel
	{
		private bool clicked;

		public BiStateLabel()
		{
			AutoSize = true;
		}

		public Color UnclickedBackColor { get; set; }

		public bool Clicked
		{
			get { return clicked; }
			set { clicked = value; Invalidate(); }
		}

		protected override void OnClick(EventArgs e)
		{
			Clicked = !clicked;
			base.OnClick(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (clicked || UnclickedBackColor.IsEmpty)
				base.OnPaintBackground(e);
			else
				e.Graphics.Clear(UnclickedBackColor);
		}
	}
}

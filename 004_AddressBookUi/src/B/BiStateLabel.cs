using System.Drawing;

namespace B
{
	/// <summary>
	/// A two-state label of the main window (do not disturb, auto answer, codecs): 005's
	/// BlinkingSkinLabel, whose alternate colour is the unclicked one.
	/// </summary>
	public class BiStateLabel : SkinnedControls.BlinkingSkinLabel
	{
		public Color UnclickedBackColor
		{
			get { return BlinkAltColor; }
			set { BlinkAltColor = value; }
		}
	}
}

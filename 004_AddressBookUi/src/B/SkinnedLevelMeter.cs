using System.Drawing;
using System.Windows.Forms;

namespace B
{
	/// <summary>
	/// A skinned level meter of the main window (speaker, microphone).
	/// </summary>
	public class SkinnedLevelMeter : SkinnedControls.LevelMeter
	{
		private Orientation orientation = Orientation.Horizontal;
		private Bitmap lowLevel;
		private Bitmap highLevel;

		public Orientation Orientation
		{
			get { return orientation; }
			set { orientation = value; Invalidate(); }
		}

		public Bitmap PictureLowLevel
		{
			get { return lowLevel; }
			set { lowLevel = value; Invalidate(); }
		}

		public Bitmap PictureHighLevel
		{
			get { return highLevel; }
			set { highLevel = value; Invalidate(); }
		}
	}
}

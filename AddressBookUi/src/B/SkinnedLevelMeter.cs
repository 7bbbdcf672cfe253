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
		private int level;

		public SkinnedLevelMeter()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		/// <summary>
		/// The level shown, 0 to 100.
		/// </summary>
		public int Level
		{
			get { return level; }
			set { level = value; Invalidate(); }
		}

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

		/// <summary>
		/// The low-level picture over the whole meter, the high-level picture over the part the
		/// level reaches.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle bounds = this.ClientRectangle;
			if (lowLevel != null)
				e.Graphics.DrawImage(lowLevel, bounds);
			if (highLevel == null)
				return;
			Rectangle reached = orientation == Orientation.Horizontal
				? new Rectangle(0, 0, bounds.Width * level / 100, bounds.Height)
				: new Rectangle(0, bounds.Height - bounds.Height * level / 100, bounds.Width, bounds.Height * level / 100);
			e.Graphics.SetClip(reached);
			e.Graphics.DrawImage(highLevel, bounds);
		}
	}
}

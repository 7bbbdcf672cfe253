using System.Drawing;

namespace B
{
	/// <summary>
	/// A skinned slider of the main window (speaker, microphone, silence level): SkinnedControls'
	/// SliderControl with its pictures set by the skin.
	/// </summary>
	public class SkinnedTrackBar : SkinnedControls.SliderControl
	{
		private Bitmap selectedTrack;

		/// <summary>
		/// The track picture, stretched over the slider as its backdrop.
		/// </summary>
		public Bitmap PictureTrack
		{
			get { return BaseBitmap; }
			set
			{
				BaseBitmap = value;
				BackdropBitmap = new Bitmap(value, this.Size);
				Invalidate();
			}
		}

		public Bitmap PictureTick
		{
			get { return ThumbBitmap; }
			set { ThumbBitmap = value; Invalidate(); }
		}

		public Bitmap PictureSelectedTrack
		{
			get { return selectedTrack; }
			set { selectedTrack = value; }
		}
	}
}

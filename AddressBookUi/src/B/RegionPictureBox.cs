using System.Drawing;
using System.Windows.Forms;
using SkinnedControls;

namespace B
{
	/// <summary>
	/// A picture box that can clip itself to its picture: with UseRegion on, only the pixels of
	/// the image that are not fully transparent are part of the control.
	/// </summary>
	public class RegionPictureBox : PictureBox
	{
		private bool useRegion;

		public bool UseRegion
		{
			get { return useRegion; }
			set
			{
				useRegion = value;
				this.Region = (value && this.Image != null) ? BitmapTools.RegionFromAlphaValue((Bitmap)this.Image, 0) : null;
			}
		}
	}
}

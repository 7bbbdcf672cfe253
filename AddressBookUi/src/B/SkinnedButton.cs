using System.Drawing;
using AllaVik.Skins;

namespace B
{
	/// <summary>
	/// The skinned button of the program's forms: SkinnedControls' SkinnedButton under the names the skin
	/// and the form designers use.
	/// </summary>
	public class SkinnedButton : SkinnedControls.SkinnedButton
	{
		private bool buttonFlat;
		private SkinType designSkin = SkinType.None;

		public Bitmap PictureNormal
		{
			get { return NormalBitmap; }
			set { NormalBitmap = value; }
		}

		public Bitmap PicturePressed
		{
			get { return MouseDownBitmap; }
			set { MouseDownBitmap = value; }
		}

		public Bitmap PictureSelected
		{
			get { return MouseOverBitmap; }
			set { MouseOverBitmap = value; }
		}

		public bool ButtonFlat
		{
			get { return buttonFlat; }
			set { buttonFlat = value; }
		}

		/// <summary>
		/// The look the form's designer chose; the pictures come from the program's skin when the
		/// form applies it.
		/// </summary>
		public SkinType SkinType
		{
			get { return designSkin; }
			set { designSkin = value; }
		}
	}
}

using System.Drawing;
using AllaVik.Skins;

namespace B
{
	/// <summary>
	/// The skinned check box of the program's forms: SkinnedControls' SkinnedCheckBox under the names the
	/// skin and the form designers use.
	/// </summary>
	public class SkinnedCheckBox : SkinnedControls.SkinnedCheckBox
	{
		private bool checkBoxFlat;
		private bool showFocus;
		private SkinType designSkin = SkinType.None;
		private Bitmap extensionUnChecked;

		public Bitmap PictureNormalUnChecked { get { return GetUncheckedImage(); } set { SetUncheckedImage(value); } }
		public Bitmap PictureNormalChecked { get { return GetCheckedImage(); } set { SetCheckedImage(value); } }
		public Bitmap PicturePressedUnChecked { get { return GetUncheckedPressedImage(); } set { SetUncheckedPressedImage(value); } }
		public Bitmap PicturePressedChecked { get { return GetCheckedPressedImage(); } set { SetCheckedPressedImage(value); } }
		public Bitmap PictureSelectedUnChecked { get { return GetUncheckedHoverImage(); } set { SetUncheckedHoverImage(value); } }
		public Bitmap PictureSelectedChecked { get { return GetCheckedHoverImage(); } set { SetCheckedHoverImage(value); } }
		public Bitmap PictureExtensionUnChecked { get { return extensionUnChecked; } set { extensionUnChecked = value; } }
		public Bitmap PictureExtensionChecked { get { return GetCheckedBlinkImage(); } set { SetCheckedBlinkImage(value); } }

		public Bitmap PictureDisabled
		{
			get { return GetUncheckedDisabledImage(); }
			set
			{
				SetUncheckedDisabledImage(value);
				SetCheckedDisabledImage(value);
			}
		}

		public bool CheckBoxFlat
		{
			get { return checkBoxFlat; }
			set { checkBoxFlat = value; }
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

		public void a(Color value) { BackColor = value; }
		public void E(bool value) { CheckBoxFlat = value; }
		public void D(SkinType value) { SkinType = value; }
		public void F(string value) { Text = value; }
		public void b(bool value) { showFocus = value; }
	}
}

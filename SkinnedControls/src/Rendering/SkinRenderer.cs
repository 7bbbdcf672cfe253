using AllaVik.Skins;
using SkinnedControls;
using Bindings;
using Appearance;

namespace Rendering
{
	/// <summary>
	/// The names the skinned controls and the settings call the skin host by.
	/// </summary>
	public partial class SkinRenderer
	{
		public static SkinRenderer A(SkinType skinType)
		{
			return Get(skinType);
		}

		public static SkinRenderer FromSkin(SkinType skinType)
		{
			return Get(skinType);
		}

		public static SkinRenderer GetSkinReader(SkinType skinType)
		{
			return Get(skinType);
		}

		public string GetString(Rank key)
		{
			return GetResourceString(key);
		}

		public object GetImage(Sequence resource)
		{
			return GetResource(resource);
		}

		public void A(SkinnedButton button)
		{
			ApplyToButton(button);
		}

		public void A(SkinnedCheckBox checkBox)
		{
			ApplyToCheckBox(checkBox);
		}

		public void A(SkinnedLabel labelEx)
		{
			ApplyToLabelEx(labelEx);
		}

		public void A(BlinkingSkinLabel labelBiState)
		{
			ApplyToLabel(labelBiState);
		}

		public void ReadAndConfigureTrackbar(SliderControl trackBar)
		{
			ApplyToTrackBar(trackBar);
		}
	}
}

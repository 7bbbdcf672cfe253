using System;
using Bindings;
using Appearance;
using SkinnedControls;

namespace b
{
	/// <summary>
	/// The base of a skin: hands the calls of the program's skin host (IStyleApplier) to the
	/// skin's own layout methods, which take the program's B controls.
	/// </summary>
	public abstract class SkinBase : MarshalByRefObject, IStyleApplier
	{
		/// <summary>
		/// Throws InvalidCastException when a subclass is not a Skins.Implementation.
		/// </summary>
		private Skins.Implementation Skin
		{
			get { return (Skins.Implementation)this; }
		}

		/// <summary>
		/// MarshalByRefObject lets the skin host call this object across an application domain by
		/// reference.
		/// </summary>
		public void ApplyToForm(FormTarget form)
		{
			Skin.ApplyFormBackground((SkinnedForm)form);
		}

		public void ApplyToButton(SkinnedControls.SkinnedButton button)
		{
			// Controls that are not of the B type are ignored without error. The same holds for
			// each ApplyTo method below.
			if (button is B.SkinnedButton)
				Skin.ApplyButtonLayout((B.SkinnedButton)button);
		}

		public void ApplyToCheckBox(SkinnedControls.SkinnedCheckBox checkbox)
		{
			if (checkbox is B.SkinnedCheckBox)
				Skin.ApplyCheckBoxLayout((B.SkinnedCheckBox)checkbox);
		}

		public void ApplyToBiStateLabel(BlinkingSkinLabel labelBiState)
		{
			if (labelBiState is B.BiStateLabel)
				Skin.ApplyBiStateLabelLayout((B.BiStateLabel)labelBiState);
		}

		public void ApplyToLabel(SkinnedLabel label)
		{
			if (label is B.InfoLabel)
				Skin.ApplyInfoLabelLayout((B.InfoLabel)label);
		}

		public void ApplyToLevelMeter(LevelMeterTarget leveMeter)
		{
			if (leveMeter is B.SkinnedLevelMeter)
				Skin.ApplyLevelMeterLayout((B.SkinnedLevelMeter)leveMeter);
		}

		public void ApplyToTrackBar(SliderControl trackBar)
		{
			if (trackBar is B.SkinnedTrackBar)
				Skin.ApplyTrackBarLayout((B.SkinnedTrackBar)trackBar);
		}

		public object GetResourceObject(Sequence resource)
		{
			// The enums are converted through their numbers, so Sequence and SkinResource must
			// keep matching values, and likewise Rank and UrlKey.
			return Skin.GetResource((SkinResource)(int)resource);
		}

		public byte[] GetResourceBytes(string resource)
		{
			return Skin.ReadResourceBytes(resource);
		}

		public string GetResourceString(Rank key)
		{
			return Skin.GetUrl((UrlKey)(int)key);
		}
	}
}

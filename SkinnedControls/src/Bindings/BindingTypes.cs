/*
 * Declares the contract a style applier fulfils: one apply method per skinned control type, and
 * three resource lookups keyed by a Sequence value, a string name or an Appearance.Rank. The
 * structs beside it only carry handles, sizes and a stamped value, with no behavior.
 */
using System;

namespace Bindings
{
	[SkinnedControls.Author("Alex Moreno")]
	public interface IStyleApplier
	{
		void ApplyToForm(SkinnedControls.FormTarget form);
		void ApplyToButton(SkinnedControls.SkinnedButton button);
		void ApplyToCheckBox(SkinnedControls.SkinnedCheckBox checkbox);
		void ApplyToBiStateLabel(SkinnedControls.BlinkingSkinLabel labelBiState);
		void ApplyToLabel(SkinnedControls.SkinnedLabel label);
		void ApplyToLevelMeter(SkinnedControls.LevelMeterTarget leveMeter);
		void ApplyToTrackBar(SkinnedControls.SliderControl trackBar);
		/// <summary>
		/// Returns object, so each caller must cast to the type it expects for the Sequence value
		/// it asked for.
		/// </summary>
		object GetResourceObject(Sequence resource);
		byte[] GetResourceBytes(string resource);
		string GetResourceString(Appearance.Rank key);
	}

	public struct WindowHandle
	{
		public IntPtr Handle2;
	}

	/// <summary>
	/// Numbering is sparse: 11 to 17, 28 and 29 have no member, so casting those integers gives
	/// unnamed values that a switch over the named ones won't match.
	/// </summary>
	public enum Sequence
	{
		Step0 = 0,
		Step1b = 1,
		Step2b = 2,
		Step3b = 3,
		Step4b = 4,
		Step5b = 5,
		Step6b = 6,
		Step7b = 7,
		Step8b = 8,
		Step9b = 9,
		Step10b = 10,
		Step18 = 18,
		Step19 = 19,
		Step20 = 20,
		Step21 = 21,
		Step22 = 22,
		Step23 = 23,
		Step24 = 24,
		Step25 = 25,
		Step26 = 26,
		Step27 = 27,
		Step30 = 30,
	}

	public struct EntryRecord
	{
		public Contracts.TimeStamp Stamp;
		public uint Value;
	}

	public partial struct HandleInfo
	{
		public IntPtr Handle;
		public uint Size;
	}
}

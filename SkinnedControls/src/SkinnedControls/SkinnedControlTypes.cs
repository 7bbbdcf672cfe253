/*
 * Declares small enums, a change-notification delegate and a label entry struct used by the
 * skinned controls and the slider.
 */
namespace SkinnedControls
{
	public enum ToggleState
	{
		Off = 0,
		On = 1,
	}

	public enum SliderPart
	{
		None = 0,
		Track = 1,
		Thumb = 2,
	}

	public enum ControlFlags
	{
		Flag0 = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag3 = 3,
		Flag4 = 4,
		Flag5 = 5,
		Flag6 = 6,
		Flag7 = 7,
	}

	public enum PaintMode
	{
		Mode0 = 0,
		Mode1 = 1,
		Mode2 = 2,
		Mode3 = 3,
		Mode4 = 4,
		Mode5 = 5,
		Mode6 = 6,
		Mode7 = 7,
		Mode8 = 8,
		Mode9 = 9,
		Mode10 = 10,
	}

	/// <summary>
	/// Has no Flags attribute, and 99 breaks the 1, 2, 4 pattern, so its values are meant to be
	/// compared, not combined.
	/// </summary>
	public enum ZoneKind
	{
		ZoneNone = 0,
		ZoneLow = 1,
		ZoneMid = 2,
		ZoneHigh = 4,
		ZoneMax = 99,
	}

	public enum Alignment
	{
		Start = 0,
		End = 1,
	}

	/// <summary>
	/// Passes the slider that raised the change and which part, track or thumb, it concerns.
	/// </summary>
	public delegate void PropertyChangedHandler(SliderControl lineControl, SliderPart property);

	public struct PropertyEntry
	{
		public string Label;
		public PaintMode Mode;
	}
}

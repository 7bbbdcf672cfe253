using System.Windows.Forms;

namespace SkinnedControls
{
	/// <summary>
	/// A level meter that a skin decorates (IStyleApplier.ApplyToLevelMeter).
	/// </summary>
	public class LevelMeterTarget : Control
	{
	}

	/// <summary>
	/// The level meter that the skin host hands to the skin (SkinRenderer.ApplyToLevelMeter).
	/// </summary>
	public class LevelMeter : LevelMeterTarget
	{
	}
}

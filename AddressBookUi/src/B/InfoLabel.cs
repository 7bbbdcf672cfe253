namespace B
{
	/// <summary>
	/// A text label of the main window (number, status, call time, caller id): SkinnedControls'
	/// SkinnedLabel.
	/// </summary>
	public class InfoLabel : SkinnedControls.SkinnedLabel
	{
	}
}

namespace B
{
	/// <summary>
	/// A panel with its text in the middle (the sign-up form's "Loading..." notice): SkinnedControls'
	/// CenteredTextPanel.
	/// </summary>
	public class InfoPanel : SkinnedControls.CenteredTextPanel
	{
	}
}

using SkinnedControls;

namespace B
{
	/// <summary>
	/// The base of the program's skinned windows: the main window and its panels.
	/// </summary>
	public class BasePanelForm : SkinnedForm
	{
	}
}

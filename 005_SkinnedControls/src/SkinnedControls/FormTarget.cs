using System.Windows.Forms;

namespace SkinnedControls
{
	/// <summary>
	/// A form that a skin decorates (IStyleApplier.ApplyToForm).
	/// </summary>
	public class FormTarget : Form
	{
	}

	/// <summary>
	/// The skinned form that the skin host hands to the skin (SkinRenderer.ApplySkinToForm).
	/// </summary>
	public class SkinnedForm : FormTarget
	{
	}
}

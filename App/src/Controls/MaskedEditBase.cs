// Base of the masked edit boxes (IpAddressBox): a single-line text box whose subclass keeps a
// fixed mask in the text and confines the caret and selection to its fields.
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Controls
{
	[ToolboxItem(false)]
	public abstract class MaskedEditBase : TextBox
	{
		protected MaskedEditBase()
		{
		}
	}
}

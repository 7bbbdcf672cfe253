namespace AutoUpdate
{
	using System.Windows.Forms;

	/// <summary>
	/// Shows forms on behalf of an owner window.
	/// </summary>
	[AddressBookUi.Author("DorvaRex")]
	public interface IFormLauncher
	{
		/// <summary>
		/// Shows a dialog for the owner window.
		/// </summary>
		/// <param name="owner">The owner window.</param>
		int ShowDialog(Form owner);
		/// <summary>
		/// Shows a modal window for the owner window.
		/// </summary>
		/// <param name="owner">The owner window.</param>
		int ShowModal(Form owner);

	}
}

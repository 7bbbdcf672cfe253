/*
 * Two enums: an on/off toggle and update progress stages.
 */
namespace AddressBookUi
{
	public enum ToggleState
	{
		Off,
		On, 
	}

	public enum ProgressStep
	{
		Idle,
		Starting,
		Downloading,
		Extracting,
		Installing,
		Rollback,
		Done,
	}
}

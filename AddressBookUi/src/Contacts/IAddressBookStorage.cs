namespace Contacts
{
	/// <summary>
	/// Specifies the methods to load and save an address book.
	/// </summary>
	public interface IAddressBookStorage
	{
		/// <summary>
		/// Loads the stored data into the address book.
		/// </summary>
		/// <param name="addressBook">The address book to fill.</param>
		void Load(Sorting.AddressBook addressBook );
		/// <summary>
		/// Saves the address book.
		/// </summary>
		/// <param name="addressBook">The address book to store.</param>
		void Save(Sorting.AddressBook addressBook );
	}
}

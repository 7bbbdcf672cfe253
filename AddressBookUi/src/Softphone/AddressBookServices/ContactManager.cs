using System;
using Contacts;

namespace Softphone.AddressBookServices
{
	/// <summary>
	/// An address book kept in a storage (AddressBookFile): Open fills it from the storage,
	/// Save writes it back.
	/// </summary>
	public class ContactManager : Sorting.AddressBook
	{
		private IAddressBookStorage storage;

		public event EventHandler OpenCompleted;
		public event EventHandler SaveCompleted;

		public ContactManager(IAddressBookStorage storage)
		{
			this.storage = storage;
		}

		/// <summary>
		/// Empties the book (BookCleared), adds the stored contacts (ContactAdded for each),
		/// then raises OpenCompleted.
		/// </summary>
		public void Open()
		{
			ContactList.Clear();
			storage.Load(this);
			if (OpenCompleted != null)
				OpenCompleted(this, EventArgs.Empty);
		}

		/// <summary>
		/// Writes the contacts to the storage, then raises SaveCompleted.
		/// </summary>
		public void Save()
		{
			storage.Save(this);
			if (SaveCompleted != null)
				SaveCompleted(this, EventArgs.Empty);
		}
	}
}

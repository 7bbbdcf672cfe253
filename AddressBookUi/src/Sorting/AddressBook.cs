using System;
using Softphone.AddressBookServices;

namespace Sorting
{
	/// <summary>
	/// An address book: its contacts, and the events that tell when one is added or removed or
	/// the book is emptied (the contact is the sender). Contacts.IAddressBookStorage loads and
	/// saves it; ContactManager is the book tied to its storage.
	/// </summary>
	public class AddressBook
	{
		private ContactList contactList;

		public event EventHandler ContactAdded;
		public event EventHandler ContactRemove;
		public event EventHandler BookCleared;

		public AddressBook()
		{
			contactList = new ContactList(this);
		}

		public ContactList ContactList
		{
			get { return contactList; }
		}

		internal void OnContactAdded(Contact contact)
		{
			if (ContactAdded != null)
				ContactAdded(contact, EventArgs.Empty);
		}

		internal void OnContactRemove(Contact contact)
		{
			if (ContactRemove != null)
				ContactRemove(contact, EventArgs.Empty);
		}

		internal void OnBookCleared()
		{
			if (BookCleared != null)
				BookCleared(this, EventArgs.Empty);
		}
	}
}

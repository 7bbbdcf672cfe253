using System;
using System.Collections;

namespace Softphone.AddressBookServices
{
	/// <summary>
	/// The contacts of an address book. Adding, removing and clearing raise the book's
	/// ContactAdded, ContactRemove and BookCleared events.
	/// </summary>
	public class ContactList : CollectionBase
	{
		private Sorting.AddressBook book;

		internal ContactList(Sorting.AddressBook book)
		{
			this.book = book;
		}

		public void Add(Contact contact)
		{
			List.Add(contact);
		}

		public void Remove(Contact contact)
		{
			List.Remove(contact);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			book.OnContactAdded((Contact)value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			book.OnContactRemove((Contact)value);
		}

		protected override void OnClearComplete()
		{
			book.OnBookCleared();
		}
	}
}

using System;
using System.IO;
using System.Xml.Serialization;
using Contacts;

namespace Softphone.AddressBookServices
{
	/// <summary>
	/// Keeps an address book in an XML file: an AddressBook element with one Contact element
	/// per contact. A file that does not exist yet is an empty book.
	/// </summary>
	public class AddressBookFile : IAddressBookStorage
	{
		private static XmlSerializer serializer = new XmlSerializer(typeof(Contact[]), new XmlRootAttribute("AddressBook"));
		private string fileName;

		/// <param name="fileName">The file; a relative name is taken from the current directory.</param>
		public AddressBookFile(string fileName)
		{
			this.fileName = fileName;
		}

		public void Load(Sorting.AddressBook addressBook)
		{
			if (!File.Exists(fileName))
				return;
			Contact[] contacts;
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				contacts = (Contact[])serializer.Deserialize(stream);
			foreach (Contact contact in contacts)
				addressBook.ContactList.Add(contact);
		}

		public void Save(Sorting.AddressBook addressBook)
		{
			Contact[] contacts = new Contact[addressBook.ContactList.Count];
			((System.Collections.ICollection)addressBook.ContactList).CopyTo(contacts, 0);
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				serializer.Serialize(stream, contacts);
		}
	}
}

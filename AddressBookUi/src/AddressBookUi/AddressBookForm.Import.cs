using System;
using System.Collections;
using System.Windows.Forms;
using Softphone.AddressBookServices;

namespace AddressBookUi
{
	public partial class AddressBookForm
	{
		/// <summary>
		/// The second press of Import, while the field map is on screen: each record of the CSV
		/// file becomes a contact, every contact field taking the column chosen in its box of the
		/// map (a box with nothing chosen leaves the field empty), and the contacts are added to
		/// the book. Returns false, importing nothing, while the contact panel is on screen (the
		/// first press, which builds the map).
		/// </summary>
		private bool ImportMapped(CsvReader csv)
		{
			if (pnlContacts.Visible)
				return false;

			new CsvImportSettings();
			csv.BuildMap();

			// The boxes are in the order of the map's rows (the first ones built, if Import built
			// the map more than once).
			ArrayList boxes = new ArrayList();
			foreach (Control control in pnlMapping.Controls)
				if (control is ComboBox)
					boxes.Add(control);

			foreach (string[] row in csv.CSVRows)
			{
				Contact contact = new Contact();
				for (int nX = 0; nX < csv.MapArray.Length / 4 && nX < boxes.Count; nX++)
				{
					ComboBox cboHeader = (ComboBox)boxes[nX];
					if (cboHeader.SelectedIndex < 0)
						continue;
					int column = Convert.ToInt32(cboHeader.SelectedValue);
					if (column < row.Length)
						SetField(contact, (string)csv.MapArray[nX, 0], row[column]);
				}
				_AddressBook.ContactList.Add(contact);
			}
			return true;
		}

		/// <summary>
		/// Puts a value into the contact field of that name in the field map, where the editor
		/// shows it (the "Home" number is Personal.Work, the "Work" number Business.Work).
		/// </summary>
		private static void SetField(Contact contact, string field, string value)
		{
			switch (field)
			{
				case "Nick Name":		contact.NickName = value; break;
				case "Title":			contact.Name.Honorific = value; break;
				case "First Name":		contact.Name.FirstName = value; break;
				case "Middle Initial":	contact.Name.MiddleInitial = value; break;
				case "Last Name":		contact.Name.LastName = value; break;
				case "Primary Email":	contact.Personal.Email.URL = value; break;
				case "DallaZa ID":		contact.Personal.Alias = value; break;
				case "Work":			contact.Business.Work.E164 = value; break;
				case "Home":			contact.Personal.Work.E164 = value; break;
				case "Fax":				contact.Personal.Fax.E164 = value; break;
				case "Mobile":			contact.Personal.Mobile.E164 = value; break;
				case "Pager":			contact.Personal.Pager.E164 = value; break;
				case "Company":			contact.Business.Company = value; break;
				case "Job Title":		contact.Business.JobTitle = value; break;
				case "Home Address":	contact.Personal.Address.StreetAddress1 = value; break;
				case "Home City":		contact.Personal.Address.City = value; break;
				case "Home State":		contact.Personal.Address.State = value; break;
				case "Home Zip Code":	contact.Personal.Address.PostalCode = value; break;
				case "Home Country":	contact.Personal.Address.Country = value; break;
				case "Work Address":	contact.Business.Address.StreetAddress1 = value; break;
				case "Work City":		contact.Business.Address.City = value; break;
				case "Work State":		contact.Business.Address.State = value; break;
				case "Work Zip Code":	contact.Business.Address.PostalCode = value; break;
				case "Work Country":	contact.Business.Address.Country = value; break;
			}
		}
	}
}

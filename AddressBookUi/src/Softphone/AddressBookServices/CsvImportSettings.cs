using System;

namespace Softphone.AddressBookServices
{
	/// <summary>
	/// The contact fields a CSV import fills, in the order of the field map, each with the
	/// header an Outlook 2000 contact export gives that field. A null header marks a field such
	/// an export has no column for; it is mapped by hand. Creating the settings puts them in
	/// place for CsvReader.BuildMap.
	/// </summary>
	public class CsvImportSettings
	{
		internal static string[,] Fields;

		public CsvImportSettings()
		{
			Fields = new string[,]
			{
				{ "Nick Name", null },
				{ "Title", "Title" },
				{ "First Name", "First Name" },
				{ "Middle Initial", "Middle Name" },
				{ "Last Name", "Last Name" },
				{ "Primary Email", "E-mail Address" },
				{ "DallaZa ID", null },
				{ "Work", "Business Phone" },
				{ "Home", "Home Phone" },
				{ "Fax", "Home Fax" },
				{ "Mobile", "Mobile Phone" },
				{ "Pager", "Pager" },
				{ "Company", "Company" },
				{ "Job Title", "Job Title" },
				{ "Home Address", "Home Street" },
				{ "Home City", "Home City" },
				{ "Home State", "Home State" },
				{ "Home Zip Code", "Home Postal Code" },
				{ "Home Country", "Home Country" },
				{ "Work Address", "Business Street" },
				{ "Work City", "Business City" },
				{ "Work State", "Business State" },
				{ "Work Zip Code", "Business Postal Code" },
				{ "Work Country", "Business Country" }
			};
		}
	}
}

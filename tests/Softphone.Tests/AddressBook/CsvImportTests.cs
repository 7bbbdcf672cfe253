// Import CSV turns the records of C:\CSV\Outlook2000x.csv into contacts through the
// field map the user sets (the first press shows the map, the second imports through it).
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AddressBookUi;
using Xunit;

namespace Softphone.Tests.AddressBook
{
	[Collection("Current directory")]
	public class CsvImportTests : IDisposable
	{
		readonly string previousDirectory = Environment.CurrentDirectory;
		readonly string directory = Path.Combine(Path.GetTempPath(), "CsvImportTests." + Guid.NewGuid().ToString("N"));

		public CsvImportTests()
		{
			Directory.CreateDirectory(directory);
			Environment.CurrentDirectory = directory;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = previousDirectory;
			Directory.Delete(directory, true);
		}

		static T Field<T>(AddressBookForm form, string name)
		{
			return (T)typeof(AddressBookForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		// The box beside the map's label for a contact field.
		static ComboBox MapBox(Panel mapping, string field)
		{
			// A label and its box are paired by having the same Top.
			foreach (Control label in mapping.Controls)
				if (label is Label && label.Text == field)
					foreach (Control box in mapping.Controls)
						if (box is ComboBox && box.Top == label.Top)
							return (ComboBox)box;
			// No label has this text.
			throw new ArgumentException(field);
		}

		[Fact]
		public void ImportCsvAddsTheRecordsAsContactsWithTheMappedColumns()
		{
			// On Mono the path the form reads is a file of that literal name in the current directory.
			File.WriteAllText("C:\\CSV\\Outlook2000x.csv", "\"Title\",\"First Name\",\"Last Name\",\"E-mail Address\",\"Business Phone\"\r\n" +
				"\"Ms\",\"Ann\",\"Lee\",\"ann@example.org\",\"5551234\"\r\n" +
				"\"Mr\",\"Bob\",\"Roe\",\"bob@example.org\",\"5559876\"\r\n");
			AddressBookForm form = new AddressBookForm();
			form.Show();
			Application.DoEvents();
			Button import = Field<Button>(form, "btnImport");
			import.PerformClick();
			Panel mapping = Field<Panel>(form, "pnlMapping");
			// The import button stays shown: the second press imports through the map.
			Assert.True(mapping.Visible && import.Visible);

			// Values are column indexes: column 1 ("First Name") feeds both the nick and the first
			// name, so the list shows Ann and Bob. Title is not set here, yet txtTitle gets "Mr"
			// through its header match.
			MapBox(mapping, "Nick Name").SelectedValue = "1";
			MapBox(mapping, "First Name").SelectedValue = "1";
			MapBox(mapping, "Last Name").SelectedValue = "2";
			MapBox(mapping, "Primary Email").SelectedValue = "3";
			MapBox(mapping, "Work").SelectedValue = "4";
			import.PerformClick();

			Assert.False(mapping.Visible);
			Assert.True(Field<Panel>(form, "pnlContacts").Visible);
			ListView list = Field<ListView>(form, "lvAddressBook");
			Assert.Equal(new[] { "Ann", "Bob" }, new[] { list.Items[0].Text, list.Items[1].Text });
			list.Items[1].Selected = true;
			Assert.Equal("Bob", Field<TextBox>(form, "txtFirst").Text);
			Assert.Equal("Roe", Field<TextBox>(form, "txtLast").Text);
			Assert.Equal("bob@example.org", Field<TextBox>(form, "txtPrimaryEmail").Text);
			Assert.Equal("5559876", Field<TextBox>(form, "txtWNumber").Text);
			Assert.Equal("Mr", Field<TextBox>(form, "txtTitle").Text);
			form.Close();
			// Work was mapped to column 4 ("Business Phone"), kept as E164.
			Assert.Contains("<E164>5551234</E164>", File.ReadAllText("AddressBook.xml"));
		}
	}
}

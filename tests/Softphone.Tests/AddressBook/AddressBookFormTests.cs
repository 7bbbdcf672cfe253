// The address book editor (AddressBookForm): contacts added, saved, removed and kept in
// AddressBook.xml in the current directory, the pager-service list, CSV import with its field map.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AddressBookUi;
using Softphone.AddressBookServices;
using Xunit;

namespace Softphone.Tests.AddressBook
{
	// The form reads AddressBook.xml and the CSV file from the current directory: each test runs
	// in a directory of its own, alone (the current directory belongs to the whole process).
	[CollectionDefinition("Current directory", DisableParallelization = true)]
	public class CurrentDirectoryCollection
	{
	}

	[Collection("Current directory")]
	public class AddressBookFormTests : IDisposable
	{
		const string BookFile = "AddressBook.xml";
		/// <summary>
		/// The tests write this exact string, and the form reads the same string.
		/// </summary>
		const string CsvFile = "C:\\CSV\\Outlook2000x.csv";
		readonly string previousDirectory = Environment.CurrentDirectory;
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets a fresh directory.
		/// </summary>
		readonly string directory = Path.Combine(Path.GetTempPath(), "AddressBookFormTests." + Guid.NewGuid().ToString("N"));

		public AddressBookFormTests()
		{
			Directory.CreateDirectory(directory);
			Environment.CurrentDirectory = directory;
		}

		public void Dispose()
		{
			// The old directory is restored first, so the test directory is no longer current when
			// it is deleted.
			Environment.CurrentDirectory = previousDirectory;
			Directory.Delete(directory, true);
		}

		/// <summary>
		/// Private fields are read by name. A renamed field makes GetField return null and the cast
		/// fails.
		/// </summary>
		static T Field<T>(AddressBookForm form, string name)
		{
			return (T)typeof(AddressBookForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		static AddressBookForm Shown()
		{
			AddressBookForm form = new AddressBookForm();
			form.Show();
			// This lets the shown form handle its pending messages before the test types into it.
			Application.DoEvents();
			return form;
		}

		static void Type(AddressBookForm form, string box, string text)
		{
			Field<TextBox>(form, box).Text = text;
		}

		static void Click(AddressBookForm form, string button)
		{
			Field<Button>(form, button).PerformClick();
		}

		static ListView List(AddressBookForm form)
		{
			return Field<ListView>(form, "lvAddressBook");
		}

		/// <summary>
		/// Selecting the item makes the form fill its boxes from that contact.
		/// </summary>
		static void Select(AddressBookForm form, string nick)
		{
			foreach (ListViewItem item in List(form).Items)
				if (item.Text == nick)
					item.Selected = true;
		}

		static void AddContact(AddressBookForm form, string nick, string first, string number)
		{
			Type(form, "txtNickName", nick);
			Type(form, "txtFirst", first);
			Type(form, "txtMNumber", number);
			Click(form, "btnAdd");
		}

		[Fact]
		public void AddedContactsAreThereAfterARestart()
		{
			AddressBookForm form = Shown();
			AddContact(form, "ann", "Ann", "5551234");
			AddContact(form, "bob", "Bob", "5559876");
			Assert.Equal(2, List(form).Items.Count);
			form.Close();
			Assert.Contains("<NickName>bob</NickName>", File.ReadAllText(BookFile));

			form = Shown();
			Assert.Equal("Address Book Status: Loaded", Field<Label>(form, "lblStatus").Text);
			// Contacts come back in the order they were added.
			Assert.Equal(new[] { "ann", "bob" }, new[] { List(form).Items[0].Text, List(form).Items[1].Text });
			Select(form, "bob");
			Assert.Equal("Bob", Field<TextBox>(form, "txtFirst").Text);
			Assert.Equal("5559876", Field<TextBox>(form, "txtMNumber").Text);
			form.Close();
		}

		[Fact]
		public void SaveChangesTheSelectedContact()
		{
			AddressBookForm form = Shown();
			AddContact(form, "ann", "Ann", "5551234");
			AddContact(form, "bob", "Bob", "5559876");
			Select(form, "ann");
			Type(form, "txtNickName", "annie");
			Type(form, "txtCompany", "Acme");
			Click(form, "btnUpdate");
			Assert.Equal("annie", List(form).Items[0].Text);
			form.Close();

			form = Shown();
			Select(form, "annie");
			Assert.Equal("Acme", Field<TextBox>(form, "txtCompany").Text);
			Assert.Equal("5551234", Field<TextBox>(form, "txtMNumber").Text);
			form.Close();
		}

		[Fact]
		public void RemoveRemovesTheSelectedContact()
		{
			AddressBookForm form = Shown();
			AddContact(form, "ann", "Ann", "5551234");
			AddContact(form, "bob", "Bob", "5559876");
			Select(form, "ann");
			Click(form, "btnRemove");
			Assert.Equal("bob", Assert.Single(List(form).Items.Cast<ListViewItem>()).Text);
			form.Close();

			form = Shown();
			Assert.Equal("bob", Assert.Single(List(form).Items.Cast<ListViewItem>()).Text);
			form.Close();
		}

		[Fact]
		public void PagerServiceIsChosenFromTheListAndKept()
		{
			AddressBookForm form = Shown();
			ComboBox services = Field<ComboBox>(form, "cboPagerService");
			Assert.Equal(32, services.Items.Count);
			// SelectedValue is the service's key as a string; the text shows the name with that
			// key in brackets.
			services.SelectedValue = "9";
			Assert.Equal("Sprint PCS[ 9 ]", services.Text);
			AddContact(form, "ann", "Ann", "5551234");
			form.Close();

			form = Shown();
			services = Field<ComboBox>(form, "cboPagerService");
			// A new form shows the first service until a contact is selected.
			Assert.Equal("Numeric[ 0 ]", services.Text);
			Select(form, "ann");
			Assert.Equal("Sprint PCS[ 9 ]", services.Text);
			form.Close();
		}

		[Fact]
		public void ImportCsvShowsItsColumnsInTheFieldMap()
		{
			File.WriteAllText(CsvFile, "\"Title\",\"First Name\",\"Last Name\",\"E-mail Address\",\"Business Phone\"\r\n" +
				"\"Ms\",\"Ann\",\"Lee\",\"ann@example.org\",\"5551234\"\r\n");
			AddressBookForm form = Shown();
			Click(form, "btnImport");
			Panel mapping = Field<Panel>(form, "pnlMapping");
			Assert.True(mapping.Visible);
			Assert.False(Field<Panel>(form, "pnlContacts").Visible);

			ArrayList labels = new ArrayList();
			ArrayList boxes = new ArrayList();
			// Named controls are skipped. The unnamed non-combo controls are the field labels, in
			// field order.
			foreach (Control control in mapping.Controls)
				if (control is ComboBox)
					boxes.Add(control);
				else if (control.Name == "")
					labels.Add(control.Text);
			Assert.Equal(24, labels.Count);
			Assert.Equal(24, boxes.Count);
			Assert.Equal("Nick Name", labels[0]);
			Assert.Equal("Work Country", labels[23]);
			ComboBox nick = (ComboBox)boxes[0];
			ComboBox title = (ComboBox)boxes[1];
			// One entry per CSV column: five columns give five items.
			Assert.Equal(5, title.Items.Count);
			// No header matches Nick Name, so its box starts empty. Title is matched by its
			// header.
			Assert.Equal(-1, nick.SelectedIndex);
			Assert.Equal("Title", title.Text);
			// The value is the column index as a string: "3" is the fourth column.
			title.SelectedValue = "3";
			Assert.Equal("E-mail Address", title.Text);
			form.Close();
		}

		[Fact]
		public void FieldMapFindsEachExportColumnByItsHeader()
		{
			File.WriteAllText(CsvFile, "\"Home Phone\",\"Notes, more\",\"First Name\"\r\n");
			CsvReader csv = new CsvReader();
			// Read gives false for a file with a header and true for an empty file (below).
			Assert.False(csv.Read(CsvFile));
			// A quoted field keeps its comma inside one field.
			Assert.Equal(new[] { "Home Phone", "Notes, more", "First Name" }, csv.CSVFields);
			new CsvImportSettings();
			csv.BuildMap();
			// Row 2 is First Name. Column 0 holds the header matched and column 2 its CSV index.
			// Home matches "Home Phone" at index 0. Row 7 has no match, so both are null.
			Assert.Equal("First Name", csv.MapArray[2, 0]);
			Assert.Equal(2, csv.MapArray[2, 2]);
			Assert.Equal("Home", csv.MapArray[8, 0]);
			Assert.Equal(0, csv.MapArray[8, 2]);
			Assert.Null(csv.MapArray[7, 2]);
			Assert.Null(csv.MapArray[7, 3]);
			Assert.Equal("Nick Name", csv.MapArray[0, 3]);

			File.WriteAllText(CsvFile, "");
			Assert.True(csv.Read(CsvFile));
		}
	}
}

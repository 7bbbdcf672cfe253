// The address book panel (frmAddresses) beside the main window: the contacts of
// AddressBook.xml in the current directory, New, Delete, edits kept, and Call.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddressBookUi;
using B;
using Softphone.AddressBookServices;
using Softphone.Tests.Account;
using Telephony;
using Xunit;
using static Softphone.Tests.CallHistory.MainWindowPanels;

namespace Softphone.Tests.AddressesPanel
{
	public class AddressesPanelTests : IDisposable
	{
		readonly string previousDirectory = Environment.CurrentDirectory;
		readonly string directory = Path.Combine(Path.GetTempPath(), "AddressesPanelTests." + Guid.NewGuid().ToString("N"));

		public AddressesPanelTests()
		{
			Directory.CreateDirectory(directory);
			Environment.CurrentDirectory = directory;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = previousDirectory;
			Directory.Delete(directory, true);
		}

		/// <summary>
		/// btnPhoneBook toggles the panel. Each opening builds a new AddressesForm that reads
		/// AddressBook.xml.
		/// </summary>
		private static AddressesForm OpenAddresses(CallHistoryFactory form)
		{
			Click(form, "btnPhoneBook");
			return Field<AddressesForm>(LeftPanel(form), "addressesForm");
		}

		private static string[] Nicks(AddressesForm addresses)
		{
			return Field<SkinnedListBox>(addresses, "lBoxContacts").Items.Cast<Contact>().Select(contact => contact.NickName).ToArray();
		}

		private static void Type(AddressesForm addresses, string box, string text)
		{
			Field<TextBox>(addresses, box).Text = text;
		}

		[Fact]
		public void ContactsAreAddedKeptAndDeleted()
		{
			using (CallHistoryFactory form = LoggedInWindow())
			{
				AddressesForm addresses = OpenAddresses(form);
				Assert.Empty(Nicks(addresses));
				Click(addresses, "btnNewContact");
				// New adds a placeholder contact, and typing a nick renames it in the list at
				// once.
				Assert.Equal(new[] { "New Contact" }, Nicks(addresses));
				Type(addresses, "txtNick", "Carol");
				Type(addresses, "txtDefault", "5550100");
				Type(addresses, "txtMobile", "5550199");
				Assert.Equal(new[] { "Carol" }, Nicks(addresses));
				// Closing the panel disposes it. The reopen below checks that the edits reached
				// the file.
				Click(form, "btnPhoneBook");
				Assert.True(addresses.IsDisposed);

				// Open again: read back from AddressBook.xml.
				addresses = OpenAddresses(form);
				Assert.Equal(new[] { "Carol" }, Nicks(addresses));
				Field<SkinnedListBox>(addresses, "lBoxContacts").SelectedIndex = 0;
				Assert.Equal("5550100", Field<TextBox>(addresses, "txtDefault").Text);
				Assert.Equal("5550199", Field<TextBox>(addresses, "txtMobile").Text);

				Click(addresses, "btnDeleteContact");
				Assert.Empty(Nicks(addresses));
				Assert.Equal("", Field<TextBox>(addresses, "txtNick").Text);
				// The file is read directly to show that the delete was written.
				ContactManager book = new ContactManager(new AddressBookFile("AddressBook.xml"));
				book.Open();
				Assert.Equal(0, book.ContactList.Count);
				form.Close();
			}
		}

		[Fact]
		public void TheEditorOpensFromThePanelWhichThenListsTheContactsItImported()
		{
			// On Mono the path the editor reads is a file of that literal name in the current directory.
			File.WriteAllText("C:\\CSV\\Outlook2000x.csv", "\"First Name\",\"Business Phone\"\r\n\"Ann\",\"5551234\"\r\n\"Bob\",\"5559876\"\r\n\"Cy\",\"5550001\"\r\n");
			// The editor opens modally from the menu item. Its handler presses Import twice, once
			// to show the map and once to import, then closes it, and only then does PerformClick
			// return.
			using (CallHistoryFactory form = LoggedInWindow())
			using (Dialogs dialogs = new Dialogs().Then<AddressBookForm>(editor =>
				{
					Click(editor, "btnImport");
					// The map's first box is the nick name's: the first name column.
					Field<Panel>(editor, "pnlMapping").Controls.OfType<ComboBox>().First().SelectedValue = "0";
					Click(editor, "btnImport");
					editor.Close();
				}))
			{
				AddressesForm addresses = OpenAddresses(form);
				Field<MenuItem>(addresses, "fAddressBook").PerformClick();
				Assert.True(dialogs.Done);
				Assert.Equal(new[] { "Ann", "Bob", "Cy" }, Nicks(addresses));
				form.Close();
			}
			ContactManager book = new ContactManager(new AddressBookFile("AddressBook.xml"));
			book.Open();
			Assert.Equal(3, book.ContactList.Count);
		}

		[Fact]
		public void ABrokenAddressBookIsSaidWhenThePanelOpens()
		{
			// Truncated XML the book cannot load.
			File.WriteAllText("AddressBook.xml", "<AddressBook><Contact>");
			string said = null;
			using (CallHistoryFactory form = LoggedInWindow())
			using (Timer timer = new Timer())
			{
				// The message box blocks OpenAddresses. The timer ticks inside its message loop,
				// reads its text and closes it.
				timer.Interval = 100;
				timer.Tick += delegate
				{
					foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
						if (open.GetType().Name == "MessageBoxForm")
						{
							said = Field<string>(open, "msgbox_text");
							open.Close();
						}
				};
				timer.Start();
				AddressesForm addresses = OpenAddresses(form);
				Assert.Equal(Localizer.Translate("FailLoadAddressBook"), said);
				Assert.Empty(Nicks(addresses));
				form.Close();
			}
		}

		[Fact]
		public void CallingAContactDialsItsNumber()
		{
			// Kept by the address book editor: a home number in three parts and no default.
			ContactManager book = new ContactManager(new AddressBookFile("AddressBook.xml"));
			// The home box shows the three parts joined: "1" + "555" + "0142" = "15550142".
			Contact dave = new Contact();
			dave.NickName = "Dave";
			dave.Personal.Work.CountryCode = "1";
			dave.Personal.Work.AreaCode = "555";
			dave.Personal.Work.E164 = "0142";
			book.ContactList.Add(dave);
			book.Save();

			using (CallHistoryFactory form = LoggedInWindow())
			{
				AddressesForm addresses = OpenAddresses(form);
				Field<SkinnedListBox>(addresses, "lBoxContacts").SelectedIndex = 0;
				Assert.Equal("15550142", Field<TextBox>(addresses, "txtHome").Text);
				Click(addresses, "btnCall");
				PhoneCall call = PhoneEngine.Current.GetCall(1);
				Assert.NotNull(call);
				Assert.Equal("15550142", call.Number);
				// The call is hung up and the status awaited, so the window closes with no call
				// left.
				Click(form, "btnHangUp");
				WaitUntil(() => form.Controls["lblStatus"].Text == Localizer.Translate("eHungUp"));
				form.Close();
			}
		}
	}
}

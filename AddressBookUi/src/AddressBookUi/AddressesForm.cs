/*
 * The panel reads and writes AddressBook.xml through one ContactManager, and its list box rows are
 * added, removed and cleared only in the handlers of the manager's ContactAdded, ContactRemove and
 * BookCleared events. Selecting a row fills the seven text boxes through ShowContact. Typing in a
 * box writes straight into the selected contact, and the showingContact flag stops that fill from
 * echoing back. New and Delete save at once, the whole book is saved again on closing and before
 * the editor opens, and it is read again after the editor closes.
 */
namespace AddressBookUi
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using Softphone.AddressBookServices;
	using B;

	/// <summary>
	/// The address book panel (frmAddresses) that the left panel opens beside itself: the
	/// contacts of AddressBook.xml, the selected one's nick name and numbers, New, Delete and
	/// Call. Call dials the contact through the main window's phone; the menu also opens the
	/// address book editor.
	/// </summary>
	public class AddressesForm : BasePanelForm
	{
		private SkinnedListBox lBoxContacts;
		private System.Windows.Forms.GroupBox gboxAddressInfo;
		private System.Windows.Forms.Label lblNick;
		private System.Windows.Forms.Label lblDefault;
		private System.Windows.Forms.Label lblHome;
		private System.Windows.Forms.Label lblWork;
		private System.Windows.Forms.Label lblMobile;
		private System.Windows.Forms.Label lblFax;
		private System.Windows.Forms.Label lblPager;
		private System.Windows.Forms.TextBox txtNick;
		private System.Windows.Forms.TextBox txtDefault;
		private System.Windows.Forms.TextBox txtHome;
		private System.Windows.Forms.TextBox txtWork;
		private System.Windows.Forms.TextBox txtMobile;
		private System.Windows.Forms.TextBox txtFax;
		private System.Windows.Forms.TextBox txtPager;
		private SkinnedButton btnCall;
		private SkinnedButton btnDeleteContact;
		private SkinnedButton btnNewContact;
		private System.Windows.Forms.ContextMenu cmContacts;
		private System.Windows.Forms.MenuItem fNewContact;
		private System.Windows.Forms.MenuItem fDeleteContact;
		private System.Windows.Forms.MenuItem fCall;
		private System.Windows.Forms.MenuItem fAddressBook;
		private System.Windows.Forms.MenuItem fExit;

		private ContactManager addressBook;
		// Set while the fields are filled from a contact, so that filling them writes nothing back.
		private bool showingContact;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AddressesForm(){
			InitializeComponent();
			base.Opacity = DpiHelper.GetScale();

			SetLanguage();

			// The handlers are attached before OpenBook runs, so whatever the manager reports
			// while opening already reaches the list.
			addressBook = new ContactManager(new AddressBookFile("AddressBook.xml"));
			addressBook.ContactAdded += new EventHandler(this.addressBook_ContactAdded);
			addressBook.ContactRemove += new EventHandler(this.addressBook_ContactRemove);
			addressBook.BookCleared += new EventHandler(this.addressBook_BookCleared);
			OpenBook();
			// The panel starts with nothing selected: every field is empty and the group box is
			// disabled.
			ShowContact(null);
		}

		private void SetLanguage(){
			this.Text = Localizer.Translate("frmAddressBook");
			foreach(Control control in this.Controls){
				// The type test is exact, so only plain SkinnedButton controls are translated,
				// keyed by their control names; a subclass of SkinnedButton would keep its text.
				if(control.GetType() == typeof(SkinnedButton))
					((SkinnedButton)control).Text = Localizer.Translate(control.Name);
			}
			gboxAddressInfo.Text = Localizer.Translate(gboxAddressInfo.Name);
			foreach(Control control in gboxAddressInfo.Controls){
				// Only the labels in the group box are translated; the text boxes hold contact
				// data and keep it.
				if(control.GetType() == typeof(System.Windows.Forms.Label))
					control.Text = Localizer.Translate(control.Name);
			}
			fNewContact.Text    = Localizer.Translate("fNewContact");
			fDeleteContact.Text = Localizer.Translate("fDeleteContact");
			fCall.Text          = Localizer.Translate("fCall");
			// This item reuses the window-title key, so the menu entry and the editor share one
			// translation.
			fAddressBook.Text   = Localizer.Translate("frmAddressBook");
			fExit.Text          = Localizer.Translate("fExit");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing ){
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private System.Windows.Forms.Label NewLabel(string name, int row){
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			label.BackColor = System.Drawing.Color.Transparent;
			label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// Rows are 20 pixels apart and each text box sits two pixels above its label. For row
			// 3, the label is at y 76 with TabIndex 6, and the box is at y 74 with TabIndex 7, so
			// Tab moves from each label to its box.
			label.Location = new System.Drawing.Point(6, 16 + row * 20);
			label.Name = name;
			label.Size = new System.Drawing.Size(96, 16);
			label.TabIndex = row * 2;
			this.gboxAddressInfo.Controls.Add(label);
			return label;
		}

		private System.Windows.Forms.TextBox NewTextBox(string name, int row){
			System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
			textBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			textBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			textBox.Location = new System.Drawing.Point(102, 14 + row * 20);
			textBox.Name = name;
			textBox.Size = new System.Drawing.Size(104, 18);
			textBox.TabIndex = row * 2 + 1;
			// All seven boxes share one handler, which tells them apart by sender.
			textBox.TextChanged += new System.EventHandler(this.txtContact_TextChanged);
			this.gboxAddressInfo.Controls.Add(textBox);
			return textBox;
		}

		private void InitializeComponent(){
			this.lBoxContacts = new SkinnedListBox();
			this.gboxAddressInfo = new System.Windows.Forms.GroupBox();
			this.btnCall = new SkinnedButton();
			this.btnDeleteContact = new SkinnedButton();
			this.btnNewContact = new SkinnedButton();
			this.cmContacts = new System.Windows.Forms.ContextMenu();
			this.fNewContact = new System.Windows.Forms.MenuItem();
			this.fDeleteContact = new System.Windows.Forms.MenuItem();
			this.fCall = new System.Windows.Forms.MenuItem();
			this.fAddressBook = new System.Windows.Forms.MenuItem();
			this.fExit = new System.Windows.Forms.MenuItem();
			this.gboxAddressInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// lBoxContacts
			// 
			this.lBoxContacts.BackColor = System.Drawing.Color.Transparent;
			this.lBoxContacts.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lBoxContacts.ContextMenu = this.cmContacts;
			this.lBoxContacts.DisplayMember = "NickName";
			this.lBoxContacts.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lBoxContacts.HorizontalScrollbar = false;
			this.lBoxContacts.IntegralHeight = false;
			this.lBoxContacts.Location = new System.Drawing.Point(28, 14);
			this.lBoxContacts.Name = "lBoxContacts";
			this.lBoxContacts.Size = new System.Drawing.Size(204, 82);
			this.lBoxContacts.TabIndex = 0;
			this.lBoxContacts.SelectedIndexChanged += new System.EventHandler(this.lBoxContacts_SelectedIndexChanged);
			// 
			// gboxAddressInfo
			// 
			this.gboxAddressInfo.BackColor = System.Drawing.Color.Transparent;
			this.gboxAddressInfo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gboxAddressInfo.Location = new System.Drawing.Point(22, 98);
			this.gboxAddressInfo.Name = "gboxAddressInfo";
			this.gboxAddressInfo.Size = new System.Drawing.Size(212, 160);
			this.gboxAddressInfo.TabIndex = 1;
			this.gboxAddressInfo.TabStop = false;
			this.lblNick = NewLabel("lblNick", 0);
			this.txtNick = NewTextBox("txtNick", 0);
			this.lblDefault = NewLabel("lblDefault", 1);
			this.txtDefault = NewTextBox("txtDefault", 1);
			this.lblHome = NewLabel("lblHome", 2);
			this.txtHome = NewTextBox("txtHome", 2);
			this.lblWork = NewLabel("lblWork", 3);
			this.txtWork = NewTextBox("txtWork", 3);
			this.lblMobile = NewLabel("lblMobile", 4);
			this.txtMobile = NewTextBox("txtMobile", 4);
			this.lblFax = NewLabel("lblFax", 5);
			this.txtFax = NewTextBox("txtFax", 5);
			this.lblPager = NewLabel("lblPager", 6);
			this.txtPager = NewTextBox("txtPager", 6);
			// 
			// btnCall
			// 
			this.btnCall.BackColor = System.Drawing.Color.Empty;
			this.btnCall.ButtonFlat = true;
			this.btnCall.Location = new System.Drawing.Point(40, 264);
			this.btnCall.Name = "btnCall";
			this.btnCall.Size = new System.Drawing.Size(50, 18);
			this.btnCall.SkinType = AllaVik.Skins.SkinType.SingleColor;
			this.btnCall.TabIndex = 2;
			this.btnCall.Text = "";
			this.btnCall.Click += new System.EventHandler(this.btnCall_Click);
			// 
			// btnDeleteContact
			// 
			this.btnDeleteContact.BackColor = System.Drawing.Color.Empty;
			this.btnDeleteContact.ButtonFlat = true;
			this.btnDeleteContact.Location = new System.Drawing.Point(108, 264);
			this.btnDeleteContact.Name = "btnDeleteContact";
			this.btnDeleteContact.Size = new System.Drawing.Size(50, 18);
			this.btnDeleteContact.SkinType = AllaVik.Skins.SkinType.SingleColor;
			this.btnDeleteContact.TabIndex = 3;
			this.btnDeleteContact.Text = "";
			this.btnDeleteContact.Click += new System.EventHandler(this.btnDeleteContact_Click);
			// 
			// btnNewContact
			// 
			this.btnNewContact.BackColor = System.Drawing.Color.Empty;
			this.btnNewContact.ButtonFlat = true;
			this.btnNewContact.Location = new System.Drawing.Point(176, 264);
			this.btnNewContact.Name = "btnNewContact";
			this.btnNewContact.Size = new System.Drawing.Size(50, 18);
			this.btnNewContact.SkinType = AllaVik.Skins.SkinType.SingleColor;
			this.btnNewContact.TabIndex = 4;
			this.btnNewContact.Text = "";
			this.btnNewContact.Click += new System.EventHandler(this.btnNewContact_Click);
			// 
			// cmContacts
			// 
			this.cmContacts.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.fNewContact, this.fDeleteContact, this.fCall, this.fAddressBook, this.fExit });
			this.fNewContact.Click += new System.EventHandler(this.btnNewContact_Click);
			this.fDeleteContact.Click += new System.EventHandler(this.btnDeleteContact_Click);
			this.fCall.Click += new System.EventHandler(this.btnCall_Click);
			this.fAddressBook.Click += new System.EventHandler(this.fAddressBook_Click);
			this.fExit.Click += new System.EventHandler(this.fExit_Click);
			// 
			// AddressesForm
			// 
			this.ShadowColor = System.Drawing.Color.Red;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(255, 300);
			this.ControlBox = true;
			this.Controls.Add(this.btnNewContact);
			this.Controls.Add(this.btnDeleteContact);
			this.Controls.Add(this.btnCall);
			this.Controls.Add(this.gboxAddressInfo);
			this.Controls.Add(this.lBoxContacts);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddresses";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.gboxAddressInfo.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Overrides

		/// <summary>
		/// The book is written back when the panel closes, with the edits made in the fields.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e){
			// The save runs before base.OnClosing raises Closing, so it happens even if a Closing
			// handler then cancels the close.
			SaveBook();
			base.OnClosing(e);
		}

		/// <summary>
		/// Left empty so the base class's mouse-move handling does not run for this window.
		/// </summary>
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e){
			//Remove Event of base class
		}

		#endregion

		#region Interfaces

		/// <summary>
		/// SetTopMost, by the name the left panel calls.
		/// </summary>
		public void A(bool value)
		{
			base.TopMost = value;
		}

		#endregion

		/// <summary>
		/// Reads AddressBook.xml into the panel; a file that can't be read is said.
		/// </summary>
		private void OpenBook(){
			try{
				addressBook.Open();
			}
			catch(Exception){
				// The error is shown and then swallowed, and the panel carries on with whatever
				// the manager holds.
				MessageBox.Show(Localizer.Translate("FailLoadAddressBook"),Localizer.Translate("Error"),MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void SaveBook(){
			try{
				addressBook.Save();
			}
			catch(Exception){
				MessageBox.Show(Localizer.Translate("FailSaveAddressBook"),Localizer.Translate("Error"),MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private Contact SelectedContact(){
			if(lBoxContacts.SelectedIndex == -1)
				return null;
			// The selected index is used directly on ListContent, so the content order must match
			// the list box rows.
			return (Contact)lBoxContacts.ListContent.GetValue(lBoxContacts.SelectedIndex);
		}

		/// <summary>
		/// Fills the fields from the contact; null empties them and disables them.
		/// </summary>
		private void ShowContact(Contact contact){
			// The finally block clears the flag even if reading a contact throws, so later typing
			// is not ignored for good.
			showingContact = true;
			try{
				txtNick.Text    = contact == null ? "" : contact.NickName;
				// The Default box shows Personal.Business, and NumberToCall tries this number
				// first.
				txtDefault.Text = contact == null ? "" : contact.Personal.Business.DialString;
				txtHome.Text    = contact == null ? "" : contact.Personal.Work.DialString;
				txtWork.Text    = contact == null ? "" : contact.Business.Work.DialString;
				txtMobile.Text  = contact == null ? "" : contact.Personal.Mobile.DialString;
				txtFax.Text     = contact == null ? "" : contact.Personal.Fax.DialString;
				txtPager.Text   = contact == null ? "" : contact.Personal.Pager.DialString;
				// Disabling the group box when no contact is selected keeps the user from typing
				// into boxes that have no contact to write to.
				gboxAddressInfo.Enabled = contact != null;
			}
			finally{
				showingContact = false;
			}
		}

		/// <summary>
		/// A number typed here is the whole number: it replaces the country and area codes the
		/// address book editor may have kept apart.
		/// </summary>
		private static void SetNumber(PhoneNumber number, string text){
			number.CountryCode = "";
			number.AreaCode    = "";
			number.E164        = text;
		}

		/// <summary>
		/// The number Call dials: the contact's default number, else the first of its home, work
		/// and mobile numbers that is set; "" when it has none.
		/// </summary>
		private static string NumberToCall(Contact contact){
			// Numbers are tried in this order, and fax and pager are never dialed. For example, if
			// Default is empty and Home dials "5551234", the result is "5551234" even when Work
			// and Mobile are set.
			PhoneNumber[] numbers = { contact.Personal.Business, contact.Personal.Work, contact.Business.Work, contact.Personal.Mobile };
			foreach(PhoneNumber number in numbers){
				if(number.DialString.Length > 0)
					return number.DialString;
			}
			return "";
		}

		/// <summary>
		/// The main window: the owner of the left panel that owns this panel.
		/// </summary>
		private CallHistoryFactory MainWindow(){
			Form form = this.Owner;
			// The owner chain is walked upward, so a panel owned by the left panel, which the main
			// window owns, reaches it in two steps.
			while(form != null && !(form is CallHistoryFactory))
				form = form.Owner;
			if(form != null)
				return (CallHistoryFactory)form;
			// The fallback may give null; btnCall_Click checks for that before dialing.
			return Launcher.GetActiveForm();
		}

		private void lBoxContacts_SelectedIndexChanged(object sender, System.EventArgs e){
			ShowContact(SelectedContact());
		}

		private void txtContact_TextChanged(object sender, System.EventArgs e){
			Contact contact = SelectedContact();
			// Both checks return early: a fill in progress, or no selection, means there is
			// nothing to write back.
			if(showingContact || contact == null)
				return;

			if(sender == txtNick){
				contact.NickName = txtNick.Text;
				// The list shows NickName, so the row is refreshed to show the new name while it
				// is typed.
				lBoxContacts.ListContent.Refresh(contact);
			}
			else if(sender == txtDefault)
				SetNumber(contact.Personal.Business, txtDefault.Text);
			else if(sender == txtHome)
				SetNumber(contact.Personal.Work, txtHome.Text);
			else if(sender == txtWork)
				SetNumber(contact.Business.Work, txtWork.Text);
			else if(sender == txtMobile)
				SetNumber(contact.Personal.Mobile, txtMobile.Text);
			else if(sender == txtFax)
				SetNumber(contact.Personal.Fax, txtFax.Text);
			else if(sender == txtPager)
				SetNumber(contact.Personal.Pager, txtPager.Text);
		}

		/// <summary>
		/// Adds a contact named "New Contact", selects it and puts the cursor on its nick name.
		/// </summary>
		private void btnNewContact_Click(object sender, System.EventArgs e){
			Contact contact = new Contact();
			contact.NickName = Localizer.Translate("NewContact");
			addressBook.ContactList.Add(contact);
			// The new contact is saved at once, before any edit, so closing with a failed later
			// save still keeps it on disk.
			SaveBook();

			lBoxContacts.SelectedItem = contact;
			// The nick name box is focused and its text selected, so the first keystroke replaces
			// the placeholder name.
			txtNick.Focus();
			txtNick.SelectAll();
		}

		/// <summary>
		/// Only the book is changed here; the row leaves the list when ContactRemove arrives.
		/// </summary>
		private void btnDeleteContact_Click(object sender, System.EventArgs e){
			Contact contact = SelectedContact();
			if(contact == null)
				return;

			addressBook.ContactList.Remove(contact);
			SaveBook();
		}

		private void btnCall_Click(object sender, System.EventArgs e){
			Contact contact = SelectedContact();
			if(contact == null)
				return;

			string number = NumberToCall(contact);
			CallHistoryFactory mainWindow = MainWindow();
			// With no number or no main window, Call does nothing and shows no message.
			if(number.Length > 0 && mainWindow != null)
				mainWindow.Dial(number);
		}

		/// <summary>
		/// The address book editor on the same file: the panel's edits are written first, and
		/// the panel shows what the editor saved once it closes.
		/// </summary>
		private void fAddressBook_Click(object sender, System.EventArgs e){
			SaveBook();
			using(AddressBookForm editor = new AddressBookForm())
				editor.ShowDialog(this);
			// The book is read back in full, so changes the editor saved replace the panel's copy.
			OpenBook();
		}

		/// <summary>
		/// Closes the panel the way its toggle on the left panel does.
		/// </summary>
		private void fExit_Click(object sender, System.EventArgs e){
			if(this.Owner is LeftPanelForm)
				((LeftPanelForm)this.Owner).UncheckAddresses();
			else
				this.Close();
		}

		private void addressBook_ContactAdded(object sender, System.EventArgs e){
			// The sender is the contact itself, not the manager, and it is added as a row.
			lBoxContacts.ListContent.Add(sender);
		}

		private void addressBook_ContactRemove(object sender, System.EventArgs e){
			lBoxContacts.ListContent.Remove(sender);
			// The fields are cleared only when the removal leaves nothing selected; if another row
			// is still selected, its fields stay on screen.
			if(lBoxContacts.SelectedIndex == -1)
				ShowContact(null);
		}

		private void addressBook_BookCleared(object sender, System.EventArgs e){
			// Clearing the rows also empties and disables the fields, because no contact is left
			// to show.
			lBoxContacts.ListContent.Clear();
			ShowContact(null);
		}
	}
}

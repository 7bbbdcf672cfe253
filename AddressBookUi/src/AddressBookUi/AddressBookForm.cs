/*
 * Provides a Windows Forms editor for an address book that a ContactManager keeps over the XML
 * file AddressBook.xml; the constructor opens the book and the Closing handler saves it. The list
 * view is filled only by the manager's ContactAdded, ContactRemove and BookCleared events, while
 * the Add and Remove buttons change ContactList and leave the rows to those handlers. Each row and
 * its Contact point at each other through their Tag properties, which the Save, Remove and
 * selection handlers use to find the contact. Selecting a row copies the contact into the text
 * boxes and turns Add into Clear. Import CSV swaps the contact panel for a field-mapping panel
 * built from a CsvReader.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Softphone.AddressBookServices;
using System.Xml.Serialization;

namespace AddressBookUi
{
	public partial class AddressBookForm : System.Windows.Forms.Form
	{
		#region Controls...
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnUpdate;
		private System.Windows.Forms.ColumnHeader Nick;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ComboBox cboPagerService;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.Label label34;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ListView lvAddressBook;
		private System.Windows.Forms.TextBox txtFirst;
		private System.Windows.Forms.TextBox txtLast;
		private System.Windows.Forms.TextBox txtMiddle;
		private System.Windows.Forms.TextBox txtNickName;
		private System.Windows.Forms.TextBox txtPZipCode;
		private System.Windows.Forms.TextBox txtPCountryCode;
		private System.Windows.Forms.TextBox txtPCountry;
		private System.Windows.Forms.TextBox txtPState;
		private System.Windows.Forms.TextBox txtPCity;
		private System.Windows.Forms.TextBox txtPAddress2;
		private System.Windows.Forms.TextBox txtPAddress;
		private System.Windows.Forms.TextBox txtPAreaCode;
		private System.Windows.Forms.TextBox txtPNumber;
		private System.Windows.Forms.TextBox txtWNumber;
		private System.Windows.Forms.TextBox txtWAreaCode;
		private System.Windows.Forms.TextBox txtWCountryCode;
		private System.Windows.Forms.TextBox txtWCountry;
		private System.Windows.Forms.TextBox txtWState;
		private System.Windows.Forms.TextBox txtWCity;
		private System.Windows.Forms.TextBox txtMAreaCode;
		private System.Windows.Forms.TextBox txtMCountryCode;
		private System.Windows.Forms.TextBox txtMNumber;
		private System.Windows.Forms.TextBox txtPrimaryEmail;
		private System.Windows.Forms.TextBox txtCompany;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.TextBox txtWAddress2;
		private System.Windows.Forms.TextBox txtWAddress;
		private System.Windows.Forms.TextBox txtWZipCode;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox txtDallaZaID;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button btnImport;
		private System.Windows.Forms.Panel pnlContacts;
		private System.Windows.Forms.Panel pnlMapping;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.TextBox txtEAreaCode;
		private System.Windows.Forms.TextBox txtECountryCode;
		private System.Windows.Forms.TextBox txtENumber;
		private System.Windows.Forms.TextBox txtJobTitle;
		private System.Windows.Forms.TextBox txtVAreaCode;
		private System.Windows.Forms.TextBox txtVCountryCode;
		private System.Windows.Forms.TextBox txtVNumber;
		private System.Windows.Forms.TextBox txtFAreaCode;
		private System.Windows.Forms.TextBox txtFCountryCode;
		private System.Windows.Forms.TextBox txtFNumber;
		private System.Windows.Forms.TextBox txtPgrAreaCode;
		private System.Windows.Forms.TextBox txtPgrCountryCode;
		private System.Windows.Forms.TextBox txtPgrNumber;


		/// <summary>
		/// Stays null here; Dispose only disposes it when something has assigned it.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Private Data Members...
		/// <summary>
		/// Cache for the CSV header table; CSVHeader fills it once and hands the same DataSet to
		/// every mapping combo box afterwards.
		/// </summary>
		private System.Data.DataSet ds = new DataSet();
		/// <summary>
		/// Set once in the constructor; every event handler and button handler below works through
		/// this one manager.
		/// </summary>
		ContactManager _AddressBook = null;
		#endregion
      
		#region "New constructor"
		/// <summary>
		/// InitializeComponent runs first so lvAddressBook and lblStatus exist before any handler
		/// touches them, and the handlers are attached before Open so events raised while opening
		/// reach the form.
		/// </summary>
		public AddressBookForm()
		{
			InitializeComponent();

			// Select the filename.  This is an XML file.
			AddressBookFile bookFile = new AddressBookFile("AddressBook.xml");

			// Instantiate the AddressBook object.
			_AddressBook = new ContactManager(bookFile);

			// Add our event handlers.
			_AddressBook.ContactAdded += new EventHandler(_AddressBook_ContactAdded);
			_AddressBook.ContactRemove += new EventHandler(_AddressBook_ContactRemove);
			_AddressBook.BookCleared += new EventHandler(_AddressBook_BookCleared);
			// OpenCompleted and SaveCompleted only change the status label text.
			_AddressBook.OpenCompleted += new EventHandler(_AddressBook_OpenCompleted);
			_AddressBook.SaveCompleted += new EventHandler(_AddressBook_SaveCompleted);

			// Open the address book.
			_AddressBook.Open();
		}
		#endregion

   
		/// <summary>
		/// Detaching with new delegate instances works because delegates compare equal when their
		/// target and method match, so each -= removes the handler attached in the constructor.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();

				// Remove our event handlers.
				_AddressBook.ContactAdded -= new EventHandler(_AddressBook_ContactAdded);
                _AddressBook.ContactRemove -= new EventHandler(_AddressBook_ContactRemove);
                _AddressBook.BookCleared -= new EventHandler(_AddressBook_BookCleared);
                _AddressBook.OpenCompleted -= new EventHandler(_AddressBook_OpenCompleted);
                _AddressBook.SaveCompleted -= new EventHandler(_AddressBook_SaveCompleted);
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Besides layout, this wires the button, list view, Load and Closing handlers. btnImport
		/// is added to the form's own Controls rather than to pnlContacts, so it stays visible when
		/// pnlContacts is hidden. pnlMapping starts at X 526, the full client width, so it is out
		/// of view until btnImport_Click moves it to (2, 2). The list view allows one selected row
		/// with full-row selection, so SelectedItems[0] is the whole selection. It keeps that
		/// highlight while focus is in the text boxes.
		/// </summary>
		private void InitializeComponent()
		{
            this.txtNickName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtFirst = new System.Windows.Forms.TextBox();
            this.txtMiddle = new System.Windows.Forms.TextBox();
            this.txtLast = new System.Windows.Forms.TextBox();
            this.txtPAddress = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtPZipCode = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtPState = new System.Windows.Forms.TextBox();
            this.txtPCountry = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtPNumber = new System.Windows.Forms.TextBox();
            this.txtPAreaCode = new System.Windows.Forms.TextBox();
            this.txtPCountryCode = new System.Windows.Forms.TextBox();
            this.txtWNumber = new System.Windows.Forms.TextBox();
            this.txtWAreaCode = new System.Windows.Forms.TextBox();
            this.txtWCountryCode = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.lvAddressBook = new System.Windows.Forms.ListView();
            this.Nick = new System.Windows.Forms.ColumnHeader();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.txtTitle = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtCompany = new System.Windows.Forms.TextBox();
            this.txtJobTitle = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.txtPrimaryEmail = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.txtENumber = new System.Windows.Forms.TextBox();
            this.txtEAreaCode = new System.Windows.Forms.TextBox();
            this.txtECountryCode = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.txtVNumber = new System.Windows.Forms.TextBox();
            this.txtVAreaCode = new System.Windows.Forms.TextBox();
            this.txtVCountryCode = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtFNumber = new System.Windows.Forms.TextBox();
            this.txtFAreaCode = new System.Windows.Forms.TextBox();
            this.txtFCountryCode = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.txtMNumber = new System.Windows.Forms.TextBox();
            this.txtMAreaCode = new System.Windows.Forms.TextBox();
            this.txtMCountryCode = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.txtPgrNumber = new System.Windows.Forms.TextBox();
            this.txtPgrAreaCode = new System.Windows.Forms.TextBox();
            this.txtPgrCountryCode = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.cboPagerService = new System.Windows.Forms.ComboBox();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.txtPAddress2 = new System.Windows.Forms.TextBox();
            this.txtPCity = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.txtWCity = new System.Windows.Forms.TextBox();
            this.txtWAddress2 = new System.Windows.Forms.TextBox();
            this.txtWCountry = new System.Windows.Forms.TextBox();
            this.txtWState = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.txtWZipCode = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.txtWAddress = new System.Windows.Forms.TextBox();
            this.txtDallaZaID = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.btnImport = new System.Windows.Forms.Button();
            this.pnlContacts = new System.Windows.Forms.Panel();
            this.pnlMapping = new System.Windows.Forms.Panel();
            this.label10 = new System.Windows.Forms.Label();
            this.pnlContacts.SuspendLayout();
            this.pnlMapping.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtNickName
            // 
            this.txtNickName.Location = new System.Drawing.Point(88, 22);
            this.txtNickName.Name = "txtNickName";
            this.txtNickName.Size = new System.Drawing.Size(120, 20);
            this.txtNickName.TabIndex = 1;
            this.txtNickName.Text = "";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Nick Name";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "First Name:";
            // 
            // txtFirst
            // 
            this.txtFirst.Location = new System.Drawing.Point(88, 62);
            this.txtFirst.Name = "txtFirst";
            this.txtFirst.Size = new System.Drawing.Size(118, 20);
            this.txtFirst.TabIndex = 3;
            this.txtFirst.Text = "";
            // 
            // txtMiddle
            // 
            this.txtMiddle.Location = new System.Drawing.Point(206, 62);
            this.txtMiddle.MaxLength = 1;
            this.txtMiddle.Name = "txtMiddle";
            this.txtMiddle.Size = new System.Drawing.Size(24, 20);
            this.txtMiddle.TabIndex = 4;
            this.txtMiddle.Text = "";
            // 
            // txtLast
            // 
            this.txtLast.Location = new System.Drawing.Point(88, 82);
            this.txtLast.Name = "txtLast";
            this.txtLast.Size = new System.Drawing.Size(118, 20);
            this.txtLast.TabIndex = 5;
            this.txtLast.Text = "";
            // 
            // txtPAddress
            // 
            this.txtPAddress.Location = new System.Drawing.Point(88, 264);
            this.txtPAddress.Name = "txtPAddress";
            this.txtPAddress.Size = new System.Drawing.Size(168, 20);
            this.txtPAddress.TabIndex = 31;
            this.txtPAddress.Text = "";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 264);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(78, 16);
            this.label3.TabIndex = 0;
            this.label3.Text = "Address";
            // 
            // txtPZipCode
            // 
            this.txtPZipCode.Location = new System.Drawing.Point(192, 324);
            this.txtPZipCode.Name = "txtPZipCode";
            this.txtPZipCode.Size = new System.Drawing.Size(64, 20);
            this.txtPZipCode.TabIndex = 35;
            this.txtPZipCode.Text = "";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(136, 324);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(50, 16);
            this.label4.TabIndex = 0;
            this.label4.Text = "Zip Code";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(4, 324);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(78, 16);
            this.label5.TabIndex = 0;
            this.label5.Text = "State";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(4, 344);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(78, 16);
            this.label6.TabIndex = 11;
            this.label6.Text = "Country";
            // 
            // txtPState
            // 
            this.txtPState.Location = new System.Drawing.Point(88, 324);
            this.txtPState.Name = "txtPState";
            this.txtPState.Size = new System.Drawing.Size(48, 20);
            this.txtPState.TabIndex = 34;
            this.txtPState.Text = "";
            // 
            // txtPCountry
            // 
            this.txtPCountry.Location = new System.Drawing.Point(88, 344);
            this.txtPCountry.Name = "txtPCountry";
            this.txtPCountry.Size = new System.Drawing.Size(68, 20);
            this.txtPCountry.TabIndex = 36;
            this.txtPCountry.Text = "";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(4, 222);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(78, 16);
            this.label7.TabIndex = 0;
            this.label7.Text = "Home:";
            // 
            // txtPNumber
            // 
            this.txtPNumber.Location = new System.Drawing.Point(152, 222);
            this.txtPNumber.Name = "txtPNumber";
            this.txtPNumber.Size = new System.Drawing.Size(56, 20);
            this.txtPNumber.TabIndex = 20;
            this.txtPNumber.Text = "";
            // 
            // txtPAreaCode
            // 
            this.txtPAreaCode.Location = new System.Drawing.Point(120, 222);
            this.txtPAreaCode.Name = "txtPAreaCode";
            this.txtPAreaCode.Size = new System.Drawing.Size(32, 20);
            this.txtPAreaCode.TabIndex = 19;
            this.txtPAreaCode.Text = "";
            // 
            // txtPCountryCode
            // 
            this.txtPCountryCode.Location = new System.Drawing.Point(88, 222);
            this.txtPCountryCode.Name = "txtPCountryCode";
            this.txtPCountryCode.Size = new System.Drawing.Size(32, 20);
            this.txtPCountryCode.TabIndex = 18;
            this.txtPCountryCode.Text = "";
            // 
            // txtWNumber
            // 
            this.txtWNumber.Location = new System.Drawing.Point(152, 162);
            this.txtWNumber.Name = "txtWNumber";
            this.txtWNumber.Size = new System.Drawing.Size(56, 20);
            this.txtWNumber.TabIndex = 11;
            this.txtWNumber.Text = "";
            // 
            // txtWAreaCode
            // 
            this.txtWAreaCode.Location = new System.Drawing.Point(120, 162);
            this.txtWAreaCode.Name = "txtWAreaCode";
            this.txtWAreaCode.Size = new System.Drawing.Size(32, 20);
            this.txtWAreaCode.TabIndex = 10;
            this.txtWAreaCode.Text = "";
            // 
            // txtWCountryCode
            // 
            this.txtWCountryCode.Location = new System.Drawing.Point(88, 162);
            this.txtWCountryCode.Name = "txtWCountryCode";
            this.txtWCountryCode.Size = new System.Drawing.Size(32, 20);
            this.txtWCountryCode.TabIndex = 9;
            this.txtWCountryCode.Text = "";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(4, 162);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(78, 16);
            this.label8.TabIndex = 0;
            this.label8.Text = "Work:";
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(6, 548);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.TabIndex = 43;
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Location = new System.Drawing.Point(86, 548);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.TabIndex = 44;
            this.btnUpdate.Text = "Save";
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lvAddressBook
            // 
            this.lvAddressBook.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                             this.Nick,
                                                                                             this.colName,
                                                                                             this.columnHeader1});
            this.lvAddressBook.FullRowSelect = true;
            this.lvAddressBook.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvAddressBook.HideSelection = false;
            this.lvAddressBook.Location = new System.Drawing.Point(4, 368);
            this.lvAddressBook.MultiSelect = false;
            this.lvAddressBook.Name = "lvAddressBook";
            this.lvAddressBook.Size = new System.Drawing.Size(510, 178);
            this.lvAddressBook.TabIndex = 0;
            this.lvAddressBook.View = System.Windows.Forms.View.Details;
            this.lvAddressBook.SelectedIndexChanged += new System.EventHandler(this.lvAddressBook_SelectedIndexChanged);
            // 
            // Nick
            // 
            this.Nick.Text = "NickName";
            this.Nick.Width = 74;
            // 
            // colName
            // 
            this.colName.Text = "Name";
            this.colName.Width = 150;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Call";
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(164, 548);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.TabIndex = 45;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(324, 552);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(190, 16);
            this.lblStatus.TabIndex = 36;
            this.lblStatus.Text = "Address Book Status: Nothing";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(4, 42);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(78, 16);
            this.label13.TabIndex = 0;
            this.label13.Text = "Title";
            // 
            // txtTitle
            // 
            this.txtTitle.Location = new System.Drawing.Point(88, 42);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new System.Drawing.Size(32, 20);
            this.txtTitle.TabIndex = 2;
            this.txtTitle.Text = "";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(244, 82);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(102, 16);
            this.label14.TabIndex = 0;
            this.label14.Text = "Company:";
            // 
            // txtCompany
            // 
            this.txtCompany.Location = new System.Drawing.Point(350, 82);
            this.txtCompany.Name = "txtCompany";
            this.txtCompany.Size = new System.Drawing.Size(164, 20);
            this.txtCompany.TabIndex = 7;
            this.txtCompany.Text = "";
            // 
            // txtJobTitle
            // 
            this.txtJobTitle.Location = new System.Drawing.Point(350, 62);
            this.txtJobTitle.Name = "txtJobTitle";
            this.txtJobTitle.Size = new System.Drawing.Size(164, 20);
            this.txtJobTitle.TabIndex = 6;
            this.txtJobTitle.Text = "";
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(244, 62);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(102, 16);
            this.label15.TabIndex = 0;
            this.label15.Text = "Job Title:";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(4, 82);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(78, 16);
            this.label16.TabIndex = 0;
            this.label16.Text = "Last Name:";
            // 
            // txtPrimaryEmail
            // 
            this.txtPrimaryEmail.Location = new System.Drawing.Point(88, 122);
            this.txtPrimaryEmail.Name = "txtPrimaryEmail";
            this.txtPrimaryEmail.Size = new System.Drawing.Size(118, 20);
            this.txtPrimaryEmail.TabIndex = 8;
            this.txtPrimaryEmail.Text = "";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(4, 122);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(78, 16);
            this.label17.TabIndex = 0;
            this.label17.Text = "Primary Email:";
            // 
            // txtENumber
            // 
            this.txtENumber.Location = new System.Drawing.Point(152, 182);
            this.txtENumber.Name = "txtENumber";
            this.txtENumber.Size = new System.Drawing.Size(56, 20);
            this.txtENumber.TabIndex = 14;
            this.txtENumber.Text = "";
            // 
            // txtEAreaCode
            // 
            this.txtEAreaCode.Location = new System.Drawing.Point(120, 182);
            this.txtEAreaCode.Name = "txtEAreaCode";
            this.txtEAreaCode.Size = new System.Drawing.Size(32, 20);
            this.txtEAreaCode.TabIndex = 13;
            this.txtEAreaCode.Text = "";
            // 
            // txtECountryCode
            // 
            this.txtECountryCode.Location = new System.Drawing.Point(88, 182);
            this.txtECountryCode.Name = "txtECountryCode";
            this.txtECountryCode.Size = new System.Drawing.Size(32, 20);
            this.txtECountryCode.TabIndex = 12;
            this.txtECountryCode.Text = "";
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(4, 182);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(78, 16);
            this.label18.TabIndex = 0;
            this.label18.Text = "Everywhere:";
            // 
            // txtVNumber
            // 
            this.txtVNumber.Location = new System.Drawing.Point(152, 202);
            this.txtVNumber.Name = "txtVNumber";
            this.txtVNumber.Size = new System.Drawing.Size(56, 20);
            this.txtVNumber.TabIndex = 17;
            this.txtVNumber.Text = "";
            // 
            // txtVAreaCode
            // 
            this.txtVAreaCode.Location = new System.Drawing.Point(120, 202);
            this.txtVAreaCode.Name = "txtVAreaCode";
            this.txtVAreaCode.Size = new System.Drawing.Size(32, 20);
            this.txtVAreaCode.TabIndex = 16;
            this.txtVAreaCode.Text = "";
            // 
            // txtVCountryCode
            // 
            this.txtVCountryCode.Location = new System.Drawing.Point(88, 202);
            this.txtVCountryCode.Name = "txtVCountryCode";
            this.txtVCountryCode.Size = new System.Drawing.Size(32, 20);
            this.txtVCountryCode.TabIndex = 15;
            this.txtVCountryCode.Text = "";
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(4, 202);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(78, 16);
            this.label19.TabIndex = 0;
            this.label19.Text = "VOIP:";
            // 
            // txtFNumber
            // 
            this.txtFNumber.Location = new System.Drawing.Point(414, 160);
            this.txtFNumber.Name = "txtFNumber";
            this.txtFNumber.Size = new System.Drawing.Size(56, 20);
            this.txtFNumber.TabIndex = 23;
            this.txtFNumber.Text = "";
            // 
            // txtFAreaCode
            // 
            this.txtFAreaCode.Location = new System.Drawing.Point(382, 160);
            this.txtFAreaCode.Name = "txtFAreaCode";
            this.txtFAreaCode.Size = new System.Drawing.Size(32, 20);
            this.txtFAreaCode.TabIndex = 22;
            this.txtFAreaCode.Text = "";
            // 
            // txtFCountryCode
            // 
            this.txtFCountryCode.Location = new System.Drawing.Point(350, 160);
            this.txtFCountryCode.Name = "txtFCountryCode";
            this.txtFCountryCode.Size = new System.Drawing.Size(32, 20);
            this.txtFCountryCode.TabIndex = 21;
            this.txtFCountryCode.Text = "";
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(264, 160);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(82, 16);
            this.label20.TabIndex = 0;
            this.label20.Text = "Fax:";
            // 
            // txtMNumber
            // 
            this.txtMNumber.Location = new System.Drawing.Point(414, 180);
            this.txtMNumber.Name = "txtMNumber";
            this.txtMNumber.Size = new System.Drawing.Size(56, 20);
            this.txtMNumber.TabIndex = 26;
            this.txtMNumber.Text = "";
            // 
            // txtMAreaCode
            // 
            this.txtMAreaCode.Location = new System.Drawing.Point(382, 180);
            this.txtMAreaCode.Name = "txtMAreaCode";
            this.txtMAreaCode.Size = new System.Drawing.Size(32, 20);
            this.txtMAreaCode.TabIndex = 25;
            this.txtMAreaCode.Text = "";
            // 
            // txtMCountryCode
            // 
            this.txtMCountryCode.Location = new System.Drawing.Point(350, 180);
            this.txtMCountryCode.Name = "txtMCountryCode";
            this.txtMCountryCode.Size = new System.Drawing.Size(32, 20);
            this.txtMCountryCode.TabIndex = 24;
            this.txtMCountryCode.Text = "";
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(264, 180);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(82, 16);
            this.label21.TabIndex = 0;
            this.label21.Text = "Mobile:";
            // 
            // txtPgrNumber
            // 
            this.txtPgrNumber.Location = new System.Drawing.Point(414, 200);
            this.txtPgrNumber.Name = "txtPgrNumber";
            this.txtPgrNumber.Size = new System.Drawing.Size(56, 20);
            this.txtPgrNumber.TabIndex = 29;
            this.txtPgrNumber.Text = "";
            // 
            // txtPgrAreaCode
            // 
            this.txtPgrAreaCode.Location = new System.Drawing.Point(382, 200);
            this.txtPgrAreaCode.Name = "txtPgrAreaCode";
            this.txtPgrAreaCode.Size = new System.Drawing.Size(32, 20);
            this.txtPgrAreaCode.TabIndex = 28;
            this.txtPgrAreaCode.Text = "";
            // 
            // txtPgrCountryCode
            // 
            this.txtPgrCountryCode.Location = new System.Drawing.Point(350, 200);
            this.txtPgrCountryCode.Name = "txtPgrCountryCode";
            this.txtPgrCountryCode.Size = new System.Drawing.Size(32, 20);
            this.txtPgrCountryCode.TabIndex = 27;
            this.txtPgrCountryCode.Text = "";
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(264, 200);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(82, 16);
            this.label22.TabIndex = 0;
            this.label22.Text = "Pager:";
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(264, 220);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(82, 16);
            this.label23.TabIndex = 0;
            this.label23.Text = "Pager Service:";
            // 
            // cboPagerService
            // 
            this.cboPagerService.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPagerService.Location = new System.Drawing.Point(348, 218);
            this.cboPagerService.Name = "cboPagerService";
            this.cboPagerService.Size = new System.Drawing.Size(121, 21);
            this.cboPagerService.TabIndex = 30;
            // 
            // label24
            // 
            this.label24.BackColor = System.Drawing.Color.Teal;
            this.label24.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label24.ForeColor = System.Drawing.Color.White;
            this.label24.Location = new System.Drawing.Point(4, 4);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(510, 14);
            this.label24.TabIndex = 0;
            this.label24.Text = " Name";
            this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label25
            // 
            this.label25.BackColor = System.Drawing.Color.Teal;
            this.label25.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label25.ForeColor = System.Drawing.Color.White;
            this.label25.Location = new System.Drawing.Point(4, 102);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(508, 14);
            this.label25.TabIndex = 0;
            this.label25.Text = " Email";
            this.label25.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label26
            // 
            this.label26.BackColor = System.Drawing.Color.Teal;
            this.label26.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label26.ForeColor = System.Drawing.Color.White;
            this.label26.Location = new System.Drawing.Point(4, 142);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(508, 14);
            this.label26.TabIndex = 0;
            this.label26.Text = " Phone Numbers";
            this.label26.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label27
            // 
            this.label27.BackColor = System.Drawing.Color.Teal;
            this.label27.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label27.ForeColor = System.Drawing.Color.White;
            this.label27.Location = new System.Drawing.Point(4, 244);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(258, 14);
            this.label27.TabIndex = 73;
            this.label27.Text = " Home Address";
            this.label27.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label28
            // 
            this.label28.BackColor = System.Drawing.Color.Teal;
            this.label28.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label28.ForeColor = System.Drawing.Color.White;
            this.label28.Location = new System.Drawing.Point(264, 244);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(248, 14);
            this.label28.TabIndex = 74;
            this.label28.Text = " Work Address";
            this.label28.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPAddress2
            // 
            this.txtPAddress2.Location = new System.Drawing.Point(88, 284);
            this.txtPAddress2.Name = "txtPAddress2";
            this.txtPAddress2.Size = new System.Drawing.Size(168, 20);
            this.txtPAddress2.TabIndex = 32;
            this.txtPAddress2.Text = "";
            // 
            // txtPCity
            // 
            this.txtPCity.Location = new System.Drawing.Point(88, 304);
            this.txtPCity.Name = "txtPCity";
            this.txtPCity.Size = new System.Drawing.Size(168, 20);
            this.txtPCity.TabIndex = 33;
            this.txtPCity.Text = "";
            // 
            // label29
            // 
            this.label29.Location = new System.Drawing.Point(4, 304);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(78, 16);
            this.label29.TabIndex = 0;
            this.label29.Text = "City";
            // 
            // label30
            // 
            this.label30.Location = new System.Drawing.Point(264, 302);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(78, 16);
            this.label30.TabIndex = 0;
            this.label30.Text = "City";
            // 
            // txtWCity
            // 
            this.txtWCity.Location = new System.Drawing.Point(348, 304);
            this.txtWCity.Name = "txtWCity";
            this.txtWCity.Size = new System.Drawing.Size(168, 20);
            this.txtWCity.TabIndex = 39;
            this.txtWCity.Text = "";
            // 
            // txtWAddress2
            // 
            this.txtWAddress2.Location = new System.Drawing.Point(348, 284);
            this.txtWAddress2.Name = "txtWAddress2";
            this.txtWAddress2.Size = new System.Drawing.Size(168, 20);
            this.txtWAddress2.TabIndex = 38;
            this.txtWAddress2.Text = "";
            // 
            // txtWCountry
            // 
            this.txtWCountry.Location = new System.Drawing.Point(348, 344);
            this.txtWCountry.Name = "txtWCountry";
            this.txtWCountry.Size = new System.Drawing.Size(68, 20);
            this.txtWCountry.TabIndex = 42;
            this.txtWCountry.Text = "";
            // 
            // txtWState
            // 
            this.txtWState.Location = new System.Drawing.Point(348, 324);
            this.txtWState.Name = "txtWState";
            this.txtWState.Size = new System.Drawing.Size(48, 20);
            this.txtWState.TabIndex = 40;
            this.txtWState.Text = "";
            // 
            // label31
            // 
            this.label31.Location = new System.Drawing.Point(264, 342);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(78, 16);
            this.label31.TabIndex = 0;
            this.label31.Text = "Country";
            // 
            // label32
            // 
            this.label32.Location = new System.Drawing.Point(264, 322);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(78, 16);
            this.label32.TabIndex = 0;
            this.label32.Text = "State";
            // 
            // label33
            // 
            this.label33.Location = new System.Drawing.Point(396, 324);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(50, 16);
            this.label33.TabIndex = 0;
            this.label33.Text = "Zip Code";
            // 
            // txtWZipCode
            // 
            this.txtWZipCode.Location = new System.Drawing.Point(452, 324);
            this.txtWZipCode.Name = "txtWZipCode";
            this.txtWZipCode.Size = new System.Drawing.Size(64, 20);
            this.txtWZipCode.TabIndex = 41;
            this.txtWZipCode.Text = "";
            // 
            // label34
            // 
            this.label34.Location = new System.Drawing.Point(264, 264);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(78, 16);
            this.label34.TabIndex = 0;
            this.label34.Text = "Address";
            // 
            // txtWAddress
            // 
            this.txtWAddress.Location = new System.Drawing.Point(348, 264);
            this.txtWAddress.Name = "txtWAddress";
            this.txtWAddress.Size = new System.Drawing.Size(168, 20);
            this.txtWAddress.TabIndex = 37;
            this.txtWAddress.Text = "";
            // 
            // txtDallaZaID
            // 
            this.txtDallaZaID.Location = new System.Drawing.Point(350, 42);
            this.txtDallaZaID.Name = "txtDallaZaID";
            this.txtDallaZaID.Size = new System.Drawing.Size(164, 20);
            this.txtDallaZaID.TabIndex = 76;
            this.txtDallaZaID.Text = "";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(244, 42);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(102, 16);
            this.label9.TabIndex = 75;
            this.label9.Text = "DallaZa ID:";
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(244, 550);
            this.btnImport.Name = "btnImport";
            this.btnImport.TabIndex = 77;
            this.btnImport.Text = "Import CSV";
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // pnlContacts
            // 
            this.pnlContacts.Controls.Add(this.txtNickName);
            this.pnlContacts.Controls.Add(this.label4);
            this.pnlContacts.Controls.Add(this.label27);
            this.pnlContacts.Controls.Add(this.label30);
            this.pnlContacts.Controls.Add(this.label1);
            this.pnlContacts.Controls.Add(this.txtWAddress2);
            this.pnlContacts.Controls.Add(this.txtWNumber);
            this.pnlContacts.Controls.Add(this.label2);
            this.pnlContacts.Controls.Add(this.txtFirst);
            this.pnlContacts.Controls.Add(this.txtMiddle);
            this.pnlContacts.Controls.Add(this.txtLast);
            this.pnlContacts.Controls.Add(this.txtPAddress);
            this.pnlContacts.Controls.Add(this.txtFCountryCode);
            this.pnlContacts.Controls.Add(this.btnUpdate);
            this.pnlContacts.Controls.Add(this.txtDallaZaID);
            this.pnlContacts.Controls.Add(this.label20);
            this.pnlContacts.Controls.Add(this.txtMNumber);
            this.pnlContacts.Controls.Add(this.txtMAreaCode);
            this.pnlContacts.Controls.Add(this.txtMCountryCode);
            this.pnlContacts.Controls.Add(this.label21);
            this.pnlContacts.Controls.Add(this.txtPgrNumber);
            this.pnlContacts.Controls.Add(this.txtPgrAreaCode);
            this.pnlContacts.Controls.Add(this.txtPgrCountryCode);
            this.pnlContacts.Controls.Add(this.label22);
            this.pnlContacts.Controls.Add(this.label23);
            this.pnlContacts.Controls.Add(this.txtPZipCode);
            this.pnlContacts.Controls.Add(this.cboPagerService);
            this.pnlContacts.Controls.Add(this.label24);
            this.pnlContacts.Controls.Add(this.label28);
            this.pnlContacts.Controls.Add(this.label5);
            this.pnlContacts.Controls.Add(this.txtPAddress2);
            this.pnlContacts.Controls.Add(this.label6);
            this.pnlContacts.Controls.Add(this.txtPCity);
            this.pnlContacts.Controls.Add(this.txtPState);
            this.pnlContacts.Controls.Add(this.label29);
            this.pnlContacts.Controls.Add(this.txtPCountry);
            this.pnlContacts.Controls.Add(this.txtWCity);
            this.pnlContacts.Controls.Add(this.label7);
            this.pnlContacts.Controls.Add(this.txtPNumber);
            this.pnlContacts.Controls.Add(this.txtWCountry);
            this.pnlContacts.Controls.Add(this.txtPAreaCode);
            this.pnlContacts.Controls.Add(this.txtWState);
            this.pnlContacts.Controls.Add(this.txtPCountryCode);
            this.pnlContacts.Controls.Add(this.label31);
            this.pnlContacts.Controls.Add(this.label32);
            this.pnlContacts.Controls.Add(this.label33);
            this.pnlContacts.Controls.Add(this.txtWAreaCode);
            this.pnlContacts.Controls.Add(this.txtWZipCode);
            this.pnlContacts.Controls.Add(this.txtWCountryCode);
            this.pnlContacts.Controls.Add(this.label34);
            this.pnlContacts.Controls.Add(this.txtWAddress);
            this.pnlContacts.Controls.Add(this.label8);
            this.pnlContacts.Controls.Add(this.btnAdd);
            this.pnlContacts.Controls.Add(this.label9);
            this.Controls.Add(this.btnImport);
            this.pnlContacts.Controls.Add(this.lvAddressBook);
            this.pnlContacts.Controls.Add(this.btnRemove);
            this.pnlContacts.Controls.Add(this.lblStatus);
            this.pnlContacts.Controls.Add(this.label13);
            this.pnlContacts.Controls.Add(this.txtTitle);
            this.pnlContacts.Controls.Add(this.label14);
            this.pnlContacts.Controls.Add(this.txtCompany);
            this.pnlContacts.Controls.Add(this.txtJobTitle);
            this.pnlContacts.Controls.Add(this.label15);
            this.pnlContacts.Controls.Add(this.label16);
            this.pnlContacts.Controls.Add(this.txtPrimaryEmail);
            this.pnlContacts.Controls.Add(this.label17);
            this.pnlContacts.Controls.Add(this.txtENumber);
            this.pnlContacts.Controls.Add(this.txtEAreaCode);
            this.pnlContacts.Controls.Add(this.txtECountryCode);
            this.pnlContacts.Controls.Add(this.label18);
            this.pnlContacts.Controls.Add(this.txtVNumber);
            this.pnlContacts.Controls.Add(this.label3);
            this.pnlContacts.Controls.Add(this.txtVAreaCode);
            this.pnlContacts.Controls.Add(this.txtVCountryCode);
            this.pnlContacts.Controls.Add(this.label19);
            this.pnlContacts.Controls.Add(this.txtFNumber);
            this.pnlContacts.Controls.Add(this.txtFAreaCode);
            this.pnlContacts.Controls.Add(this.label25);
            this.pnlContacts.Controls.Add(this.label26);
            this.pnlContacts.Location = new System.Drawing.Point(2, 2);
            this.pnlContacts.Name = "pnlContacts";
            this.pnlContacts.Size = new System.Drawing.Size(520, 578);
            this.pnlContacts.TabIndex = 78;
            // 
            // pnlMapping
            // 
            this.pnlMapping.Controls.Add(this.label10);
            this.pnlMapping.Location = new System.Drawing.Point(526, 4);
            this.pnlMapping.Name = "pnlMapping";
            this.pnlMapping.Size = new System.Drawing.Size(520, 578);
            this.pnlMapping.TabIndex = 79;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(6, 8);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(94, 18);
            this.label10.TabIndex = 0;
            this.label10.Text = "Map Fields:";
            // 
            // AddressBookForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(526, 581);
            this.Controls.Add(this.pnlMapping);
            this.Controls.Add(this.pnlContacts);
            this.Name = "frmAddressExample";
            this.Text = "frmAddressExample";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ConvergenceDotNetAddressBookExample_Closing);
            this.Load += new System.EventHandler(this.ConvergenceDotNetAddressBookExample_Load);
            this.pnlContacts.ResumeLayout(false);
            this.pnlMapping.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region +_AddressBook_ContactAdded()
		/// <summary>
		/// The sender is the Contact being added. Its nickname becomes the row text.
		/// </summary>
		private void _AddressBook_ContactAdded(object sender, EventArgs e)
		{
			// Cast our sended to a Contact objecct.
			Contact c = (Contact)sender;

			// Update our ListView.
			ListViewItem item = new ListViewItem(c.NickName);
			// The single added sub-item fills the second column (headed "Name") with the business
			// dial string. btnUpdate_Click later rewrites SubItems[1] and needs this sub-item to
			// exist.
			item.SubItems.Add(c.Personal.Business.DialString.ToString());
			// Linking both ways lets ContactRemove find the row from the contact, and lets the
			// button and selection handlers find the contact from the row.
			c.Tag= item;
			item.Tag = c;
			lvAddressBook.Items.Add(item);
		}
		#endregion

		#region +_AddressBook_ContactRemoved()
		private void _AddressBook_ContactRemove(object sender, EventArgs e)
		{
			// Cast our sender to a Contact object.
			Contact c = (Contact)sender;
			// A contact that was never given a row has a null Tag and is ignored.
			if (c.Tag != null)
			{
				// Remove it from our ListView & set the Tags to null.
				ListViewItem view	= (ListViewItem)c.Tag;
				lvAddressBook.Items.Remove(view);
				// Clearing both links means a second remove event for the same contact finds a
				// null Tag and does nothing.
				c.Tag           = null;
				view.Tag        = null;
			}
		}
		#endregion

		#region +_AddressBook_BookCleared()
		/// <summary>
		/// Removes every row in one step; the contacts themselves are untouched here.
		/// </summary>
		private void _AddressBook_BookCleared(object sender, EventArgs e)
		{
			// Clear our ListView
			lvAddressBook.Items.Clear();
		}
		#endregion

		#region +_AddressBook_OpenCompleted()
		private void _AddressBook_OpenCompleted(object sender, EventArgs e)
		{
			lblStatus.Text = "Address Book Status: Loaded";
		}
		#endregion

		#region _AddressBook_SaveCompleted()
		private void _AddressBook_SaveCompleted(object sender, EventArgs e)
		{
			lblStatus.Text = "Address Book Status: Saved";
		}
		#endregion

		#region +ConvergenceDotNetAddressBookExample_Closing
		/// <summary>
		/// Saving happens on every close, and the edits made through btnUpdate_Click only reach the
		/// file through this call.
		/// </summary>
		private void ConvergenceDotNetAddressBookExample_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Save our ContactList
			_AddressBook.Save();
		}
		#endregion

		#region -ConvergenceDotNetAddressBookExample_Load
		private void ConvergenceDotNetAddressBookExample_Load(object sender, System.EventArgs e)
		{
			// A failure while building the pager list is shown in a message box instead of
			// escaping from the Load handler.
			try
			{
				// Initialize our Pager Service
				PGRServices();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message.ToString());
			}
		}
		#endregion

		#region -PGRService
		/// <summary>
		/// Builds one row for the pager table as {value, display text}. For example,
		/// ServiceRow("Arch", 8) gives {"8", "Arch[ 8 ]"}, with no space before the bracket.
		/// </summary>
		object[] ServiceRow(string strService, int nServiceID)
		{
			object [] arrServices = new object[2];

			arrServices[0] = nServiceID.ToString();
			arrServices[1] = strService + "[ " + nServiceID.ToString() + " ]";

			return arrServices;
		}
		/// <summary>
		/// Fills a local DataSet with service rows and binds cboPagerService to it. Once bound,
		/// SelectedValue holds the ServiceValue string of the chosen row.
		/// </summary>
		private void PGRServices()
		{
			// Add the Pager Services to the combobox.
			DataSet PGRService = new DataSet();

			// Columns added by name alone have type string, so ServiceValue holds text such as
			// "11". The selection handler therefore sets SelectedValue with a string.
			PGRService.Tables.Add("PGRService");
			PGRService.Tables["PGRService"].Columns.Add("ServiceValue");
			PGRService.Tables["PGRService"].Columns.Add("Service");

			// This row is the first one, so the SelectedIndex = 0 below starts the combo box on
			// "Numeric[ 0 ]" with value "0".
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Numeric", 0));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("AT&T Wireless", 11));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Air Touch Cellular", 12));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Airtouch", 2));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Alltel", 23));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Ameritech Paging", 1));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Arch", 8));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Cellone", 20));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Cingular", 21));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("GTE  Wireless", 5));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Link Paging Direct", 520));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("MetroCall", 3));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Network Services", 26));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Nextel", 17));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("PageMart Wireless", 6));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("PageNet Northwest", 10));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Pagemart", 14));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("SMS Gateway", 507));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("SkyTel", 7));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Skyword Plus", 4));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Smart Beep", 27));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("SouthernLinc", 18));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Southwestern Bell", 22));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Sprint PCS", 9));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Suncom", 24));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("TSR Wireless", 25));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("VSP Notification", 99));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Verizon Wireless", 15));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Verizon Wireless (Upstate NY)", 16));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("VoiceStream", 19));
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Weblink Wireless", 13));
			// The repeated name still shows as two distinct entries, "Weblink Wireless[ 13 ]" and
			// "Weblink Wireless[ 28 ]", because the value is appended to the display text.
			PGRService.Tables["PGRService"].Rows.Add(ServiceRow("Weblink Wireless", 28));

			if(PGRService.Tables["PGRService"].Rows.Count != 0)
			{
				// DataSource is set before DisplayMember and ValueMember, which then pick the
				// columns shown and returned.
				cboPagerService.DataSource = PGRService.Tables["PGRService"];
				cboPagerService.DisplayMember="Service";
				cboPagerService.ValueMember="ServiceValue";
			}

			cboPagerService.SelectedIndex = 0;
		}
		#endregion

		#region +btnAdd_Click
		/// <summary>
		/// Copies the edit boxes into a new Contact and adds it to ContactList. No row is created
		/// here; a row appears only through _AddressBook_ContactAdded when the manager raises that
		/// event. txtPAddress2 and txtWAddress2 are not read.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// While a row is selected, the button reads "Clear" (set in the selection handler).
			// Pressing it then empties the form and puts the cursor in the nickname box, and adds
			// nothing.
			if(lvAddressBook.SelectedItems.Count > 0)
			{
				ClearContact();
				txtNickName.Select();
				return;
			}

			// Create a Contact object.
			Contact contact = new Contact();

			#region Nick
			// Set our nicname.
			contact.NickName					= txtNickName.Text;
			#endregion

			#region Name blocks...
			// Set our Name values.
			contact.Name.FirstName				= txtFirst.Text;
			// txtMiddle has MaxLength 1, so at most one character arrives here from typing.
			contact.Name.MiddleInitial			= txtMiddle.Text;
			contact.Name.LastName				= txtLast.Text;
			contact.Name.Honorific				= txtTitle.Text;
			#endregion

			#region Personal email blocks...
			// Set our personal values.
			contact.Personal.Email.URL          = txtPrimaryEmail.Text;
			// The DallaZa ID box maps to Personal.Alias.
			contact.Personal.Alias              = txtDallaZaID.Text;
			#endregion

			#region Personal blocks...
			// Personal Address
			contact.Personal.Address.StreetAddress1     = txtPAddress.Text;
			contact.Personal.Address.City              	= txtPCity.Text;
			contact.Personal.Address.PostalCode        	= txtPZipCode.Text;
			contact.Personal.Address.State             	= txtPState.Text;
			contact.Personal.Address.Country           	= txtPCountry.Text;

			// Personal Work
			contact.Personal.Work.CountryCode 	= txtPCountryCode.Text;
			// The boxes in the row labelled "Home:" (txtP*) are stored in Personal.Work.
			contact.Personal.Work.AreaCode 		= txtPAreaCode.Text;
			contact.Personal.Work.E164  		= txtPNumber.Text;

			// Personal Everywhere
			contact.Personal.Europe.CountryCode 	= txtECountryCode.Text;
			// The row labelled "Everywhere:" (txtE*) is stored in Personal.Europe.
			contact.Personal.Europe.AreaCode 		= txtEAreaCode.Text;
			contact.Personal.Europe.E164  			= txtENumber.Text;

			// Personal VOIP
			contact.Personal.Voip.CountryCode 		= txtVCountryCode.Text;
			contact.Personal.Voip.AreaCode 			= txtVAreaCode.Text;
			contact.Personal.Voip.E164  			= txtVNumber.Text;

			// Personal Fax
			contact.Personal.Fax.CountryCode 	= txtFCountryCode.Text;
			contact.Personal.Fax.AreaCode 		= txtFAreaCode.Text;
			contact.Personal.Fax.E164  			= txtFNumber.Text;

			// Personal Mobile
			contact.Personal.Mobile.CountryCode 	= txtMCountryCode.Text;
			contact.Personal.Mobile.AreaCode 		= txtMAreaCode.Text;
			contact.Personal.Mobile.E164  			= txtMNumber.Text;

			// Personal Pager
			contact.Personal.Pager.CountryCode 		= txtPgrCountryCode.Text;
			// After the pager number, PagerService takes the combo's SelectedValue through
			// Convert.ToInt32. For example, "11" becomes 11, and a null value converts to 0.
			contact.Personal.Pager.AreaCode 		= txtPgrAreaCode.Text;
			contact.Personal.Pager.E164  			= txtPgrNumber.Text;

			// Pager Service
			contact.Personal.PagerService			= Convert.ToInt32(cboPagerService.SelectedValue);
			#endregion

			#region Business blocks...
			// Business Address
			contact.Business.Address.StreetAddress1     = txtWAddress.Text;
			// Work address boxes (txtW*) fill Business.Address.
			contact.Business.Address.City              	= txtWCity.Text;
			contact.Business.Address.PostalCode        	= txtWZipCode.Text;
			contact.Business.Address.State             	= txtWState.Text;
			contact.Business.Address.Country           	= txtWCountry.Text;

			// Other Business Info
			contact.Business.Company					= txtCompany.Text;
			// The job title box sits beside the company box.
			contact.Business.JobTitle					= txtJobTitle.Text;

			// Business Work
			contact.Business.Work.CountryCode 	= txtWCountryCode.Text;
			// The row labelled "Work:" fills Business.Work.
			contact.Business.Work.AreaCode 		= txtWAreaCode.Text;
			contact.Business.Work.E164  		= txtWNumber.Text;

			// Business Work
			contact.Business.Work.CountryCode 	= txtWCountryCode.Text;
			contact.Business.Work.AreaCode 		= txtWAreaCode.Text;
			contact.Business.Work.E164  		= txtWNumber.Text;
			#endregion

			// Add our ContactList
			_AddressBook.ContactList.Add(contact);
		}
		#endregion

		#region +btnUpdate_Click
		/// <summary>
		/// Writes the edit boxes back into the selected row's Contact in place, using the same
		/// mapping as btnAdd_Click. It then refreshes that row's two cells. With nothing selected
		/// it does nothing.
		/// </summary>
		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
			if(lvAddressBook.SelectedItems.Count == 0) 
			{
				return;
			}

			ListViewItem item = lvAddressBook.SelectedItems[0];
			// The row's Tag is the Contact linked in _AddressBook_ContactAdded, so the edits
			// change the object the manager holds.
			Contact contact   = (Contact)item.Tag;

			#region Nick
			// Set our nicname.
			contact.NickName					= txtNickName.Text;
			#endregion

			#region Name blocks...
			// Set our Name values.
			contact.Name.FirstName				= txtFirst.Text;
			contact.Name.MiddleInitial			= txtMiddle.Text;
			contact.Name.LastName				= txtLast.Text;
			contact.Name.Honorific				= txtTitle.Text;
			#endregion

			#region Personal email blocks...
			// Set our personal values.
			contact.Personal.Email.URL          = txtPrimaryEmail.Text;
            contact.Personal.Alias              = txtDallaZaID.Text;
			#endregion

			#region Personal blocks...
			// Personal Address
			contact.Personal.Address.StreetAddress1     = txtPAddress.Text;
			contact.Personal.Address.City              	= txtPCity.Text;
			contact.Personal.Address.PostalCode        	= txtPZipCode.Text;
			contact.Personal.Address.State             	= txtPState.Text;
			contact.Personal.Address.Country           	= txtPCountry.Text;

			// Personal Work
			contact.Personal.Work.CountryCode 	= txtPCountryCode.Text;
			contact.Personal.Work.AreaCode 		= txtPAreaCode.Text;
			contact.Personal.Work.E164  		= txtPNumber.Text;

			// Personal Everywhere
			contact.Personal.Europe.CountryCode 	= txtECountryCode.Text;
			contact.Personal.Europe.AreaCode 		= txtEAreaCode.Text;
			contact.Personal.Europe.E164  			= txtENumber.Text;

			// Personal VOIP
			contact.Personal.Voip.CountryCode 		= txtVCountryCode.Text;
			contact.Personal.Voip.AreaCode 			= txtVAreaCode.Text;
			contact.Personal.Voip.E164  			= txtVNumber.Text;

			// Personal Fax
			contact.Personal.Fax.CountryCode 	= txtFCountryCode.Text;
			contact.Personal.Fax.AreaCode 		= txtFAreaCode.Text;
			contact.Personal.Fax.E164  			= txtFNumber.Text;

			// Personal Mobile
			contact.Personal.Mobile.CountryCode 	= txtMCountryCode.Text;
			contact.Personal.Mobile.AreaCode 		= txtMAreaCode.Text;
			contact.Personal.Mobile.E164  			= txtMNumber.Text;

			// Personal Pager
			contact.Personal.Pager.CountryCode 		= txtPgrCountryCode.Text;
			contact.Personal.Pager.AreaCode 		= txtPgrAreaCode.Text;
			contact.Personal.Pager.E164  			= txtPgrNumber.Text;

			// Pager Service
			contact.Personal.PagerService			= Convert.ToInt32(cboPagerService.SelectedValue);
			#endregion

			#region Business blocks...
			// Business Address
			contact.Business.Address.StreetAddress1     = txtWAddress.Text;
			contact.Business.Address.City              	= txtWCity.Text;
			contact.Business.Address.PostalCode        	= txtWZipCode.Text;
			contact.Business.Address.State             	= txtWState.Text;
			contact.Business.Address.Country           	= txtWCountry.Text;

			// Other Business Info
			contact.Business.Company					= txtCompany.Text;
			contact.Business.JobTitle					= txtJobTitle.Text;

			// Business Work
			contact.Business.Work.CountryCode 	= txtWCountryCode.Text;
			contact.Business.Work.AreaCode 		= txtWAreaCode.Text;
			contact.Business.Work.E164  		= txtWNumber.Text;

			// Business Work
			contact.Business.Work.CountryCode 	= txtWCountryCode.Text;
			contact.Business.Work.AreaCode 		= txtWAreaCode.Text;
			contact.Business.Work.E164  		= txtWNumber.Text;
			#endregion

			// Update our ListView
			item.SubItems[0].Text = contact.NickName;
			// SubItems[0] is the row text itself. SubItems[1] is the cell added in
			// _AddressBook_ContactAdded, refreshed from the same dial string.
			item.SubItems[1].Text = contact.Personal.Business.DialString.ToString();
		}
		#endregion

		#region +btnRemove_Click
		/// <summary>
		/// Removes the selected row's contact from ContactList. The row itself is removed by
		/// _AddressBook_ContactRemove if the manager raises that event.
		/// </summary>
		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if(lvAddressBook.SelectedItems.Count == 0) 
			{
				return;
			}

			ListViewItem item = lvAddressBook.SelectedItems[0];
			_AddressBook.ContactList.Remove((Contact)item.Tag);
		}
		#endregion

		#region +lvAddressBook_SelectedIndexChanged
		/// <summary>
		/// The event also fires when a row is deselected, such as from ClearContact. With zero rows
		/// selected it returns, leaving the boxes as they are.
		/// </summary>
		private void lvAddressBook_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(lvAddressBook.SelectedItems.Count == 0) 
			{
				return;
			}

			ListViewItem item = lvAddressBook.SelectedItems[0];
			Contact contact   = (Contact)item.Tag;

			#region Nick
			// Set our nicname.
			txtNickName.Text						= contact.NickName;
			#endregion

			#region Name blocks...
			// Set our Name values.
			txtFirst.Text							= contact.Name.FirstName;
			// The reverse of the copy in btnAdd_Click, one box per stored field.
			txtMiddle.Text							= contact.Name.MiddleInitial;
			txtLast.Text							= contact.Name.LastName;
			txtTitle.Text							= contact.Name.Honorific;
			#endregion

			#region Personal email blocks...
			// Set our personal values.
			txtPrimaryEmail.Text					= contact.Personal.Email.URL;		
            // Personal.Alias goes back into the DallaZa ID box.
            txtDallaZaID.Text                = contact.Personal.Alias;
			#endregion

			#region Personal blocks...
			// Personal Address
			txtPAddress.Text						= contact.Personal.Address.StreetAddress1;
			txtPCity.Text							= contact.Personal.Address.City;
			txtPZipCode.Text						= contact.Personal.Address.PostalCode;
			txtPState.Text							= contact.Personal.Address.State;
			txtPCountry.Text						= contact.Personal.Address.Country;

			// Personal Work
			txtPCountryCode.Text					= contact.Personal.Work.CountryCode;
			// Personal.Work fills the "Home:" boxes, matching how btnAdd_Click stored them.
			txtPAreaCode.Text						= contact.Personal.Work.AreaCode;
			txtPNumber.Text							= contact.Personal.Work.E164;

			// Personal Everywhere
			txtECountryCode.Text					= contact.Personal.Europe.CountryCode;
			// Personal.Europe fills the "Everywhere:" boxes.
			txtEAreaCode.Text						= contact.Personal.Europe.AreaCode;
			txtENumber.Text							= contact.Personal.Europe.E164;

			// Personal VOIP
			txtVCountryCode.Text					= contact.Personal.Voip.CountryCode;
			txtVAreaCode.Text						= contact.Personal.Voip.AreaCode;
			txtVNumber.Text							= contact.Personal.Voip.E164;

			// Personal Fax
			txtFCountryCode.Text					= contact.Personal.Fax.CountryCode;
			txtFAreaCode.Text						= contact.Personal.Fax.AreaCode;
			txtFNumber.Text							= contact.Personal.Fax.E164;

			// Personal Mobile
			txtMCountryCode.Text					= contact.Personal.Mobile.CountryCode;
			txtMAreaCode.Text						= contact.Personal.Mobile.AreaCode;
			txtMNumber.Text							= contact.Personal.Mobile.E164;

			// Personal Pager
			txtPgrCountryCode.Text					= contact.Personal.Pager.CountryCode;
			txtPgrAreaCode.Text						= contact.Personal.Pager.AreaCode;
			txtPgrNumber.Text						= contact.Personal.Pager.E164;

			// Pager Service
			cboPagerService.SelectedValue			= contact.Personal.PagerService.ToString();
			#endregion

			#region Business blocks...
			// Business Address
			txtWAddress.Text						= contact.Business.Address.StreetAddress1;
			txtWCity.Text							= contact.Business.Address.City;
			txtWZipCode.Text						= contact.Business.Address.PostalCode;
			txtWState.Text							= contact.Business.Address.State;
			txtWCountry.Text						= contact.Business.Address.Country;

			// Other Business Info
			txtCompany.Text							= contact.Business.Company;
			txtJobTitle.Text						= contact.Business.JobTitle;

			// Business Work
			txtWCountryCode.Text					= contact.Business.Work.CountryCode;
			txtWAreaCode.Text						= contact.Business.Work.AreaCode;
			txtWNumber.Text							= contact.Business.Work.E164;

			// Business Work
			txtWCountryCode.Text					= contact.Business.Work.CountryCode;
			txtWAreaCode.Text						= contact.Business.Work.AreaCode;
			txtWNumber.Text							= contact.Business.Work.E164;
			#endregion

            // From here on, the Add button empties the form instead of adding, until ClearContact
            // resets the text.
            btnAdd.Text                              = "Clear";
		}
		#endregion

		#region ClearContact
		/// <summary>
		/// Empties every edit box, drops the list selection and restores the Add caption.
		/// </summary>
		private void ClearContact()
		{
			#region Nick
			// Set our nicname.
			txtNickName.Text						= string.Empty;
			#endregion

			#region Name blocks...
			// Set our Name values.
			txtFirst.Text							= string.Empty;
			txtMiddle.Text							= string.Empty;
			txtLast.Text							= string.Empty;
			txtTitle.Text							= string.Empty;
			#endregion

			#region Personal email blocks...
			// Set our personal values.
			txtPrimaryEmail.Text					= string.Empty;		
			txtDallaZaID.Text				= string.Empty;		
			#endregion

			#region Personal blocks...
			// Personal Address
			txtPAddress.Text						= string.Empty;
			txtPCity.Text							= string.Empty;
			txtPZipCode.Text						= string.Empty;
			txtPState.Text							= string.Empty;
			txtPCountry.Text						= string.Empty;

			// Personal Work
			txtPCountryCode.Text					= string.Empty;
			txtPAreaCode.Text						= string.Empty;
			txtPNumber.Text							= string.Empty;

			// Personal Everywhere
			txtECountryCode.Text					= string.Empty;
			txtEAreaCode.Text						= string.Empty;
			txtENumber.Text							= string.Empty;

			// Personal VOIP
			txtVCountryCode.Text					= string.Empty;
			txtVAreaCode.Text						= string.Empty;
			txtVNumber.Text							= string.Empty;

			// Personal Fax
			txtFCountryCode.Text					= string.Empty;
			txtFAreaCode.Text						= string.Empty;
			txtFNumber.Text							= string.Empty;

			// Personal Mobile
			txtMCountryCode.Text					= string.Empty;
			txtMAreaCode.Text						= string.Empty;
			txtMNumber.Text							= string.Empty;

			// Personal Pager
			txtPgrCountryCode.Text					= string.Empty;
			txtPgrAreaCode.Text						= string.Empty;
			txtPgrNumber.Text						= string.Empty;

			// Pager Service
			cboPagerService.SelectedValue			= 0;
			#endregion

			#region Business blocks...
			// Business Address
			txtWAddress.Text						= string.Empty;
			txtWCity.Text							= string.Empty;
			txtWZipCode.Text						= string.Empty;
			txtWState.Text							= string.Empty;
			txtWCountry.Text						= string.Empty;

			// Other Business Info
			txtCompany.Text							= string.Empty;
			txtJobTitle.Text						= string.Empty;

			// Business Work
			txtWCountryCode.Text					= string.Empty;
			txtWAreaCode.Text						= string.Empty;
			txtWNumber.Text							= string.Empty;

			// Business Work
			txtWCountryCode.Text					= string.Empty;
			txtWAreaCode.Text						= string.Empty;
			txtWNumber.Text							= string.Empty;
			#endregion

			// Deselecting raises SelectedIndexChanged, which returns at once on an empty
			// selection, so the boxes cleared above stay empty.
			lvAddressBook.SelectedItems.Clear();
			// With no row selected, btnAdd_Click goes back to creating a contact.
			btnAdd.Text                              = "Add";
		}
		#endregion

		#region +Header
		/// <summary>
		/// Builds one row for the CSV header table as {column position, header text}. For example,
		/// Header("Company", 3) gives {"3", "Company"}.
		/// </summary>
		object[] Header(string strHeader, int nHeaderValue)
		{
			object [] arrServices = new object[2];

			arrServices[0] = nHeaderValue.ToString();
			arrServices[1] = strHeader;

			return arrServices;
		}
		#endregion

        #region +CSVHeader
		/// <summary>
		/// Fills ds only on its first call; every later call returns the cached table whatever
		/// array it is given. The header list therefore stays that of the first file seen.
		/// </summary>
		private DataSet CSVHeader(string[] arrHeaderTmp)
		{
			// Each header is keyed by its position in the array, so the first header gets
			// HeaderValue "0".
			if(ds.Tables.Count == 0)
			{
				ds.Tables.Add("CSVIn");
				ds.Tables["CSVIn"].Columns.Add("HeaderValue");
				ds.Tables["CSVIn"].Columns.Add("Header");

				for(int nX = 0; nX < arrHeaderTmp.Length; nX++)
				{
					// Rows follow the array order, so a combo box's SelectedIndex equals the CSV
					// column position.
					ds.Tables["CSVIn"].Rows.Add(Header(arrHeaderTmp[nX], nX));
				}
			}

			return ds;
		}
		#endregion

		#region +btnImport_Click
        /// <summary>
        /// Reads a CSV file at a fixed path and either shows the contact panel again or builds a
        /// mapping panel. That panel has one label and one combo box per map row, placed over the
        /// contact panel. Any exception is reported in a message box.
        /// </summary>
        private void btnImport_Click(object sender, System.EventArgs e)
		{
			try
			{
				CsvReader csv = new CsvReader();
				// A file with headers builds the mapping panel on the first press. Pressed again
				// while the map is shown, the records are imported through it (ImportMapped) and the
				// contact panel comes back, as it does for a file with no header line.
				bool b = csv.Read("C:\\CSV\\Outlook2000x.csv") || ImportMapped(csv);
				// ImportMapped runs only when Read returns false, and the mapping panel is built
				// only when both return false.
				if(!b)
				{
					// Moves the mapping panel from just past the right edge onto the spot the
					// contact panel occupies.
					pnlMapping.Top = 2;
                    pnlMapping.Left = 2;

					// Rows start 30 pixels down, below the "Map Fields:" label at Y 8.
					int Y = 30;
                    new CsvImportSettings();
                    // BuildMap fills MapArray, which the loops below read. With four columns per
                    // row, Length / 4 is the row count, so 48 elements give 12 rows.
                    csv.BuildMap();

					// Show our Header
					for(int nX = 0; nX < csv.MapArray.Length / 4; nX++)
					{
						// Column 0 of each map row supplies the label text shown on the left.
						Label Header		= new Label();
						Header.Text			= csv.MapArray[nX, 0].ToString();
						Header.Top			= Y;
						Header.Left			= 10;
						Header.Height		= 18;
						Header.BackColor	= Color.Silver;
						pnlMapping.Controls.Add(Header);

						// Each row takes 22 pixels: labels land at Y 30, 52, 74 and so on.
						Y += 22;
					}

					// Resetting Y puts each combo box at Left 115 on the same line as its label.
					Y = 30;
					// Show our CSVHeaders combo box
					for(int nX = 0; nX < csv.MapArray.Length / 4; nX++)
					{
						// Column 3 decides how the box starts: non-null gives a box with no
						// choice, and null gives a red box set to the first CSV header.
						if(csv.MapArray[nX, 3] != null)
						{
							// Manually added mappings
							ComboBox cboHeader	= new ComboBox();
							cboHeader.DropDownStyle = ComboBoxStyle.DropDownList;
							cboHeader.Top		= Y;
							cboHeader.BackColor	= Color.Silver;
							cboHeader.Left		= 115;
							cboHeader.Height	= 18;
							cboHeader.Width		= 300;
							pnlMapping.Controls.Add(cboHeader);


							Y += 22;

							// Every combo box is bound to the CSVIn table taken from ds, each through a
							// view of its own, so that each box keeps its own choice.
							DataSet dseee       = CSVHeader(csv.CSVFields);
							if(dseee.Tables["CSVIn"].Rows.Count != 0)
							{
								cboHeader.DataSource        = new DataView(dseee.Tables["CSVIn"]);
								cboHeader.DisplayMember     = "Header";
								cboHeader.ValueMember       = "HeaderValue";
							}

							// Index -1 leaves the box with no CSV column chosen.
							cboHeader.SelectedIndex 	= -1;
						}
						else
						{
							// Normal maps
							ComboBox cboHeader	= new ComboBox();
							cboHeader.DropDownStyle = ComboBoxStyle.DropDownList;
							cboHeader.Top		= Y;
							cboHeader.BackColor	= Color.Silver;
							cboHeader.Left		= 115;
							cboHeader.Height	= 18;
							cboHeader.Width		= 300;
							// Red text marks the boxes that start with a column already chosen.
							cboHeader.ForeColor = Color.Red;
							pnlMapping.Controls.Add(cboHeader);


							Y += 22;

							DataSet dseee       = CSVHeader(csv.CSVFields);
							if(dseee.Tables["CSVIn"].Rows.Count != 0)
							{
								cboHeader.DataSource        = new DataView(dseee.Tables["CSVIn"]);
								cboHeader.DisplayMember     = "Header";
								cboHeader.ValueMember       = "HeaderValue";
							}

							// Index 0 picks the first CSV header, HeaderValue "0".
							cboHeader.SelectedIndex 	= 0;
						}


					}

					// Only one of the two panels is visible at a time.
					pnlMapping.Visible = true;
					pnlContacts.Visible = false;
				}
				else
				{
					// Taken when Read or ImportMapped returns true, bringing the contact editor
					// back.
					pnlMapping.Visible = false;
					pnlContacts.Visible = true;
				}

			}	
			catch(Exception ex)
			{
				// Any failure in reading, mapping or building the controls ends up here as a
				// message box.
				MessageBox.Show(ex.Message.ToString());
			}
		}
		#endregion
	}
}

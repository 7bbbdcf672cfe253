/*
 * Shows a fixed, topmost dialog that asks the user how to set up an account, and returns the
 * choice through DialogResult. The Yes and Cancel buttons close it directly with Yes or Cancel,
 * while No opens a RegistrationForm on a separate STA thread. When that registration succeeds, its
 * user name and password are copied into AccountName and AccountSecret, and the dialog closes on
 * the UI thread with OK. Closing this dialog first asks a still-open registration form to close on
 * its own thread. After InitializeComponent, the constructor rescales fonts and translates each
 * control's text, using the control's Name as the key.
 */
namespace AddressBookUi
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using B;

	[Author("Valdetec Dorvalia")]
	public class AccountChoiceForm : System.Windows.Forms.Form
	{
		#region Designer Code

		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblYes;
		private System.Windows.Forms.Label lblNo;
		private System.Windows.Forms.Label lblCancel;
		private System.Windows.Forms.Button btnYES;
		private System.Windows.Forms.Button btnNo;
		private System.Windows.Forms.Button btnCancel;
		public AccountChoiceForm()
		{
			//
			// Required for Windows Form Designer support
			//
            components = null;
            registrationForm = null;
            registrationThread = null;
            AccountName = "";
            AccountSecret = "";

			this.InitializeComponent();

			// ScaleFonts divides each font size by the scale factor: with a factor of 1.2, an
			// 8.26pt font becomes about 6.88pt.
			if( DpiHelper.GetScaleFactor() !=  0.96f )
				this.ScaleFonts(this);
			// Runs after InitializeComponent so that every control and its Name exists. Each text
			// is replaced by Localizer.Translate of that Name, so the designer texts only show
			// when the names are not translated.
			this.TranslateControls( this );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnYES = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.lblTitle = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblYes = new System.Windows.Forms.Label();
			this.lblNo = new System.Windows.Forms.Label();
			this.lblCancel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnYES
			// 
			this.btnYES.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYES.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.btnYES.Location = new System.Drawing.Point(12, 56);
			this.btnYES.Name = "btnYESC";
			this.btnYES.TabIndex = 3;
			this.btnYES.Text = "YES*";
			// 
			// btnNo
			// 
			this.btnNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.btnNo.Location = new System.Drawing.Point(12, 104);
			this.btnNo.Name = "btnNoC";
			this.btnNo.TabIndex = 1;
			this.btnNo.Text = "NO*";
			this.btnNo.Click += new System.EventHandler(this.OnNoClick);
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.Black;
			this.lblTitle.Location = new System.Drawing.Point(12, 12);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(268, 36);
			this.lblTitle.TabIndex = 6;
			this.lblTitle.Text = "Do you already have a Farline account?*";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.btnCancel.Location = new System.Drawing.Point(12, 152);
			this.btnCancel.Name = "btnCancelC";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "CANCEL*";
			// 
			// lblYes
			// 
			this.lblYes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.lblYes.Location = new System.Drawing.Point(92, 56);
			this.lblYes.Name = "lblYes";
			this.lblYes.Size = new System.Drawing.Size(188, 40);
			this.lblYes.TabIndex = 8;
			this.lblYes.Text = "Configure the dallaZa SoftPhone to use my current dallaZa account.*" +
				"";
			// 
			// lblNo
			// 
			this.lblNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.lblNo.Location = new System.Drawing.Point(92, 104);
			this.lblNo.Name = "lblNo";
			this.lblNo.Size = new System.Drawing.Size(188, 40);
			this.lblNo.TabIndex = 9;
			this.lblNo.Text = "Set up a new dallaZa account and configure my dallaZa SoftPhone.*";
			// 
			// lblCancel
			// 
			this.lblCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.lblCancel.Location = new System.Drawing.Point(92, 152);
			this.lblCancel.Name = "lblCancel";
			this.lblCancel.Size = new System.Drawing.Size(188, 28);
			this.lblCancel.TabIndex = 10;
			this.lblCancel.Text = "Configure the dallaZa SoftPhone later.*";
			// 
			// frmDoYouHaveAccount
			// 
			this.AcceptButton = this.btnYES;
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(294, 208);
			this.Controls.Add(this.lblCancel);
			this.Controls.Add(this.lblNo);
			this.Controls.Add(this.lblYes);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.btnYES);
			this.Controls.Add(this.btnNo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDoYouHaveAccount";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Account Information*";
			this.TopMost = true;
			this.Closing += new CancelEventHandler(this.FormClosingHandler);
			this.Load += new System.EventHandler(this.FormLoadHandler);
			this.ResumeLayout(false);
		}
		#endregion

		private void ScaleFonts(Control control)
		{
			// The form itself is named "frmDoYouHaveAccount", so it keeps its font, and only its
			// matching children are resized.
			if ( control.Name.StartsWith("lbl") ||
				control.Name.StartsWith("btn") ||
				control.Name.StartsWith("tb") )
			{
				control.Font = new Font(control.Font.Name, control.Font.Size / DpiHelper.GetScaleFactor(), control.Font.Style);
			}
			foreach (Control c in control.Controls)
			{
				this.ScaleFonts(c);
			}

		}
		private void TranslateControls(Control control)
		{
			if ( control.Name != "" )
			{
				// A nonempty name that does not start with "N" is translated, and this includes
				// the form, so its caption is translated as well.
				if ( !control.Name.StartsWith("N"))
				{
					control.Text = Localizer.Translate(control.Name);
				}
			}
			foreach (Control c in control.Controls)
			{
				this.TranslateControls(c);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private System.ComponentModel.Container components;
		#endregion

		#region Vistual So Stuff
		private void FormLoadHandler(object sender, System.EventArgs e)
		{
			// Only controls whose direct base type is ButtonBase, such as Button, get the System
			// style; subclasses further down the hierarchy are not matched.
			if ( (Environment.OSVersion.Version.Major > 4) && (Environment.OSVersion.Version.Minor>0) )
			{
				for(int index = 0; index < this.Controls.Count; ++index)
				{
					if( this.Controls[index].GetType().BaseType == typeof(ButtonBase))
					{
						((ButtonBase)this.Controls[index]).FlatStyle = FlatStyle.System;
					}
					this.SetFlatStyle(this.Controls[index]);
				}
			}
		}
		#endregion

		#region Registration
		private void FormClosingHandler(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The field is copied to a local first because the registration thread can set it to
			// null at any time.
			RegistrationForm form = registrationForm;
			if (form != null && form.IsHandleCreated)
			{
				// The form belongs to the registration thread, so Close is posted there; ending
				// its ShowDialog lets RunRegistration finish and clean up.
				form.BeginInvoke(new MethodInvoker(form.Close));
			}
		}

		private void OnNoClick(object sender, System.EventArgs e)
		{
			// A non-null thread means a registration is already running, so repeated clicks are
			// ignored until the finally block clears the field.
			if (registrationThread == null)
			{
				registrationThread = new Thread(new ThreadStart(this.RunRegistration));
				registrationThread.ApartmentState = ApartmentState.STA;
				registrationThread.Start();
			}
		}

		private RegistrationForm registrationForm;
		private Thread registrationThread;

		/// <summary>
		/// Creates a registration form and takes the account name and
		/// secret it returns.
		/// </summary>
		private void RunRegistration()
		{
			try
			{
				try
				{
					registrationForm = new RegistrationForm();
					registrationForm.StartRegistration();
					// ShowDialog blocks this worker thread and runs its own message loop until the
					// registration form closes.
					registrationForm.ShowDialog();
                
					if ( registrationForm.IsRegistered() )
					{
						this.AccountName = registrationForm.GetUserName();
						this.AccountSecret = registrationForm.GetPassword();

						// Invoke runs CompleteRegistration on the thread that owns this dialog,
						// because its handle cannot be closed from here.
						this.Invoke(new MethodInvoker(this.CompleteRegistration));
					}
				}
				finally
				{
					// Clearing both fields lets No start a new registration, and stops the closing
					// handler from touching a disposed form.
					registrationForm.Dispose();
					registrationForm = null;
					registrationThread = null;
				}
			}
			catch (Exception)
			{
			}
		}

		private void CompleteRegistration()
		{
			// Callers can tell a completed registration (OK) from the Yes and Cancel buttons.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void SetFlatStyle(Control control)
		{
			for(int index = 0; index < control.Controls.Count; ++index)
			{
				if( control.Controls[index].GetType().BaseType == typeof(ButtonBase))
				{
					((ButtonBase)control.Controls[index]).FlatStyle = FlatStyle.System;
				}

				if ( control.Controls.Count > 0)
				{
					this.SetFlatStyle(control.Controls[index]);
				}
			}
		}
		/// <summary>
		/// Both stay empty unless a registration through No succeeds.
		/// </summary>
		public string AccountName ="";
		public string AccountSecret = "";
		#endregion
	}
}

/*
 * Shows a login dialog that collects a user name and a password. On OK it passes the trimmed name
 * and the password to DpiHelper.g and DpiHelper.F and returns DialogResult.OK. Cancel, Escape, or
 * closing with no result returns Cancel. The constructor rescales fonts, translates control texts
 * and then prefills the user name from DpiHelper.H(). Load sets buttons to the system flat style
 * on some OS versions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using B;

namespace AddressBookUi
{
	[Author("Jordan Hale")]
	public class LoginForm : Form
	{
		private Button btnCancel;
		private Button btnOK;
		private TextBox tbPassword;
		private TextBox tbAuthorizationUserName;
		private Label lblAuthUser;
		private Label lblPassword;
        private Button btnSignUp;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// This is null-checked before each use. CloseSignupDialog calls a(false) on it and then
        /// clears it.
        /// </summary>
        private AutoUpdate.v6 frmSignupDialog = null;

		public LoginForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

      // Font sizes are rescaled only when DpiHelper.GetScale() is not exactly 0.96F.
      if(DpiHelper.GetScale() != 0.96F)//Small Font
			    ResizeAllControls(this);
			
			// This translates every named control, the form itself included, and replaces the
			// designer texts that end in "*".
			SetControlLabel(this);
			
			// This runs after SetControlLabel, so the translated text does not overwrite the
			// prefilled name.
			this.tbAuthorizationUserName.Text = DpiHelper.H();
		}

		/// <summary>
		/// Only controls named with the prefixes lbl, btn or tb get a new font, divided by
		/// DpiHelper.GetScale(). The walk recurses into all children.
		/// </summary>
		private void ResizeAllControls(Control control)
		{
			if(control.Name.StartsWith("lbl") ||
				control.Name.StartsWith("btn") ||
				control.Name.StartsWith("tb"))
			{
				// Example: 8.26 pt with a scale of 1.2 becomes about 6.88 pt.
				control.Font = new Font(control.Font.Name,control.Font.Size/DpiHelper.GetScale());
			}
			
			foreach(Control control1 in control.Controls)
			{
				ResizeAllControls(control1);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblAuthUser = new System.Windows.Forms.Label();
			this.tbAuthorizationUserName = new System.Windows.Forms.TextBox();
			this.btnSignUp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.btnCancel.Location = new System.Drawing.Point(236, 60);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel*";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.btnOK.Location = new System.Drawing.Point(156, 60);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK*";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// tbPassword
			// 
			this.tbPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.tbPassword.Location = new System.Drawing.Point(112, 32);
			this.tbPassword.MaxLength = 20;
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(200, 20);
			this.tbPassword.TabIndex = 1;
			this.tbPassword.Text = "";
			// 
			// lblPassword
			// 
			this.lblPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.lblPassword.Location = new System.Drawing.Point(8, 36);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(100, 16);
			this.lblPassword.TabIndex = 73;
			this.lblPassword.Text = "Password*:";
			// 
			// lblAuthUser
			// 
			this.lblAuthUser.Location = new System.Drawing.Point(8, 8);
			this.lblAuthUser.Name = "lblAuthUser";
			this.lblAuthUser.TabIndex = 5;
			this.lblAuthUser.Text = "User Name:";
			// 
			// tbAuthorizationUserName
			// 
			this.tbAuthorizationUserName.Location = new System.Drawing.Point(112, 8);
			this.tbAuthorizationUserName.Name = "tbAuthorizationUserName";
			this.tbAuthorizationUserName.Size = new System.Drawing.Size(200, 20);
			this.tbAuthorizationUserName.TabIndex = 0;
			this.tbAuthorizationUserName.Text = "";
			// 
			// btnSignUp
			// 
			this.btnSignUp.Location = new System.Drawing.Point(8, 60);
			this.btnSignUp.Name = "btnSignUp";
			this.btnSignUp.TabIndex = 4;
			this.btnSignUp.Text = "Sign Up*";
			this.btnSignUp.Visible=false;
			// 
			// frmLogin
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(318, 92);
			this.Controls.Add(this.btnSignUp);
			this.Controls.Add(this.tbAuthorizationUserName);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.lblAuthUser);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLogin";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Account Setup*";
            this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmLogin_Closing);
			this.Load += new System.EventHandler(this.frmLogin_Load);
            this.Move += new EventHandler(frmLogin_Move);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmLogin_KeyUp);
			this.ResumeLayout(false);

		}
		#endregion
		
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Properties
		
		public string GetUserName()
		{
			return this.tbAuthorizationUserName.Text;
		}
		
		public void SetUserName(string value)
		{
			this.tbAuthorizationUserName.Text = value;
		}
		
		public string GetPassword()
		{
			return this.tbPassword.Text;
		}
		
		public void SetPassword(string value)
		{
			this.tbPassword.Text = value;
		}
		
		#endregion
		
		#region Events
		
		private void CloseSignupDialog(object sender, EventArgs e)
		{
			if(this.frmSignupDialog != null)
			{
				this.frmSignupDialog.a(false);
				this.frmSignupDialog = null;
			}
		}
		
		private void frmLogin_Move(object sender, EventArgs e)
		{
			if(this.frmSignupDialog != null)
			{
				if(this.frmSignupDialog.b())
				{
					this.frmSignupDialog.a(false);
				}
			}
		}
		
		private void frmLogin_Load(object sender, EventArgs e)
		{
			// Both tests must pass: 5.1 passes, while 6.0 and 10.0 fail because Minor is 0.
			if(System.Environment.OSVersion.Version.Major > 4 &
				System.Environment.OSVersion.Version.Minor > 0)
			{
				for(int i=0;i<this.Controls.Count;i++)
				{
					// Only types whose direct base is ButtonBase match, such as Button, CheckBox
					// and RadioButton. Subclasses of those do not.
					if(this.Controls[i].GetType().BaseType == typeof(ButtonBase))
					{
						((ButtonBase)this.Controls[i]).FlatStyle = FlatStyle.System;
					}
				
					ChangeButtonFlatStyle(this.Controls[i]);
				}
			}
		}
		
		private void frmLogin_KeyUp(object sender, KeyEventArgs e)
		{
			// KeyPreview is true, so the form sees Escape even when a text box has focus.
			if(e.KeyData == Keys.Escape)
			{
				this.btnCancel_Click(e,new EventArgs());
			}
		}

		private void frmLogin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing from the title bar leaves the result as None, so the caller is given Cancel
			// instead.
			if(this.DialogResult == DialogResult.None)
			{
				this.DialogResult = DialogResult.Cancel;
			}
		}

		#endregion
		#region btnCancel
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes a form that was shown with ShowDialog.
			this.DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region btnOK
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Only the user name is trimmed. The password is passed exactly as typed.
			DpiHelper.g(this.tbAuthorizationUserName.Text.Trim());	
			DpiHelper.F(this.tbPassword.Text);

			this.DialogResult = DialogResult.OK;
		}
		#endregion

		private void SetControlLabel(Control control)
		{
			// Unnamed controls and names starting with "N" keep their designer text.
			if(control.Name != "" && (!control.Name.StartsWith("N")))
			{
				control.Text = Localizer.Translate(control.Name);
			}
			
			foreach(Control control1 in control.Controls)
			{
				SetControlLabel(control1);
			}
		}
		
		private void ChangeButtonFlatStyle(Control control)
		{
			for(int i=0;i<control.Controls.Count;i++)
			{
				if(control.Controls[i].GetType().BaseType ==  typeof(ButtonBase))
				{
					((ButtonBase)control.Controls[i]).FlatStyle = FlatStyle.System;
				}
				
				if(control.Controls.Count>0)
				{
					ChangeButtonFlatStyle(control.Controls[i]);
				}
			}
		}
	}
}

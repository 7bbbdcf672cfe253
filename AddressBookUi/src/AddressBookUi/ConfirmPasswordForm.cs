/*
 * Prompts for a password in a small topmost dialog and reports the outcome through DialogResult.
 * btnOK or Enter gives OK; btnCancel, Escape or closing the window any other way gives Cancel. The
 * caller reads the public PasswordBox after the dialog returns. The constructor rescales fonts and
 * then translates control texts, and Load switches buttons to the system flat style on matching OS
 * versions.
 */
namespace AddressBookUi
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using B;

	[AuthorAttribute("Sam Carter")]
	public class ConfirmPasswordForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		public System.Windows.Forms.TextBox PasswordBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public ConfirmPasswordForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (DpiHelper.GetScale() != 0.96f)
				ChangeFontZoom(this);
			
			LanguageChange(this);
		}

		/// <summary>
		/// Rebuilds the fonts of controls whose Name starts with lbl, btn or tb, keeping the family
		/// and dividing the size by the scale, so 8.26 at a scale of 1.2 becomes about 6.88.
		/// Recursion covers nested controls.
		/// </summary>
		private void ChangeFontZoom(Control control)
		{
				if (control.Name.StartsWith("lbl") || control.Name.StartsWith("btn")  || control.Name.StartsWith("tb"))
					control.Font = new System.Drawing.Font(control.Font.Name, control.Font.Size / DpiHelper.GetScale());
				
				foreach(Control control1 in control.Controls)
				{
					ChangeFontZoom(control1);
				}

		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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
			this.PasswordBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.btnCancel.Location = new System.Drawing.Point(92, 32);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 15;
			this.btnCancel.Text = "Cancel*";
			this.btnCancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.btnOK.Location = new System.Drawing.Point(12, 32);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 14;
			this.btnOK.Text = "OK*";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// PasswordBox
			// 
			this.PasswordBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.PasswordBox.Location = new System.Drawing.Point(12, 8);
			this.PasswordBox.MaxLength = 20;
			this.PasswordBox.Name = "tbPassword";
			this.PasswordBox.PasswordChar = '*';
			this.PasswordBox.Size = new System.Drawing.Size(156, 20);
			this.PasswordBox.TabIndex = 4;
			this.PasswordBox.Text = "";
			// 
			// ConfirmPasswordForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(178, 64);
			this.Controls.Add(this.PasswordBox);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmConfirmPsw";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Confirm Password*";
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(frmConfirmPsw_Closing);
			this.Load += new System.EventHandler(this.frmConfirmPsw_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmConfirmPsw_KeyUp);
			this.ResumeLayout(false);
		}
		#endregion

		private void frmConfirmPsw_Load(object sender, System.EventArgs e)
		{
			// Major must be above 4 and Minor above 0, so version 5.1 qualifies and 6.0 does not.
			// The BaseType test matches only types that derive directly from ButtonBase.
			if(System.Environment.OSVersion.Version.Major > 4 & System.Environment.OSVersion.Version.Minor > 0){
				for(int i=0; i < this.Controls.Count;i++){
					if(this.Controls[i].GetType().BaseType == typeof(System.Windows.Forms.ButtonBase))
						((System.Windows.Forms.ButtonBase)this.Controls[i]).FlatStyle = System.Windows.Forms.FlatStyle.System;
					FlatStyleFormBase(this.Controls[i]);
				}	
			}
		}

		private void frmConfirmPsw_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyData == System.Windows.Forms.Keys.Escape)
				Cancel_Click(e,new System.EventArgs());
		}

		private void frmConfirmPsw_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing without pressing either button leaves DialogResult at None, which is turned
			// into Cancel here.
			if(this.DialogResult == DialogResult.None)
				this.DialogResult = DialogResult.Cancel;
		}

		private void Cancel_Click(object sender, System.EventArgs e){
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnOK_Click(object sender, System.EventArgs e){
			this.DialogResult = DialogResult.OK;
		}

		private void LanguageChange(Control control)
		{
			if (control.Name != "" && !control.Name.StartsWith("N"))
				control.Text = Localizer.Translate(control.Name);
			foreach(Control control1 in control.Controls)
			{
				LanguageChange(control1);
			}
		}

		private void FlatStyleFormBase(Control control){

			for(int i=0; i < control.Controls.Count;i++){
				if(control.Controls[i].GetType().BaseType == typeof(System.Windows.Forms.ButtonBase))
					((System.Windows.Forms.ButtonBase)control.Controls[i]).FlatStyle = System.Windows.Forms.FlatStyle.System;
				if(control.Controls.Count > 0)
					FlatStyleFormBase(control.Controls[i]);
			}
		}
	}
}

/*
 * Shows a compact update question in a topmost dialog whose three buttons close it with OK, Cancel
 * or Retry. A check box sends its negated state to DpiHelper.SetCheckNewVersionVisible. The
 * constructor translates every named control's Text via Localizer. When DpiHelper.GetScale differs
 * from 0.96, it divides the fonts of controls named with B, CHK or L by that scale. On Load,
 * buttons and the check box anywhere in the control tree get the system flat style on OS versions
 * passing the version test.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AddressBookUi;
using B;

namespace AutoUpdate
{
	[Author("John Doe")]
	public class UpdatePromptForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Public so code outside the form can read or set the choice; its Name CHKDontAskAgain is
		/// what makes SetFontScale include it.
		/// </summary>
		public System.Windows.Forms.CheckBox DontAskAgainCheckBox;
		private System.Windows.Forms.Label LInstallNow;
		private System.Windows.Forms.Label LNewVersion;
		private System.Windows.Forms.Label LUpdate;
		private System.Windows.Forms.Button BDetailsYes;
		private System.Windows.Forms.Button BNoLater;
		private System.Windows.Forms.Panel PUpdate;
		private System.Windows.Forms.Button BOk;

		public UpdatePromptForm()
		{
			//
			// Required designer variable.
			//
			components = null;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Runs after InitializeComponent so translated text overwrites the designer text,
			// including the caption, since the form is named FormUpdate.
			this.SetLanguageDesign();
			if (DpiHelper.GetScale() != 0.96f)
			{
				// E.g. with a scale of 1.25 the 8.26 pt buttons drop to about 6.61 pt and the 18
				// pt heading to 14.4 pt.
				this.SetFontScale(this);
			}
		}

		private void SetLanguageDesign()
		{
			this.SetLanguageDesign(this);
		}

		private void SetLanguageDesign(Control control)
		{
			if (control.Name != "" && !control.Name.StartsWith("N"))
			{
				control.Text = Localizer.Translate(control.Name);
			}

			foreach (Control childControl in control.Controls)
			{
				this.SetLanguageDesign(childControl);
			}
		}

		/// <summary>
		/// Check the font of all labels, buttons and checkboxes 
		/// in the form and put it right if it is wrong.
		/// </summary>
		/// <param name="control">The Parent Control</param>
		private void SetFontScale(Control control)
		{
			// Every control except the panel PUpdate carries one of these prefixes, so only the
			// panel keeps its font.
			if (control.Name.StartsWith("B") || control.Name.StartsWith("CHK") || control.Name.StartsWith("L"))
			{
				control.Font = new System.Drawing.Font(control.Font.Name, control.Font.Size / DpiHelper.GetScale(), control.Font.Style);
			}

			foreach (Control childControl in control.Controls)
			{
				this.SetFontScale(childControl);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			GC.SuppressFinalize(this);

			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Código gerado pelo Windows Form Designer

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BOk = new System.Windows.Forms.Button();
			this.BNoLater = new System.Windows.Forms.Button();
			this.PUpdate = new System.Windows.Forms.Panel();
			this.DontAskAgainCheckBox = new System.Windows.Forms.CheckBox();
			this.LInstallNow = new System.Windows.Forms.Label();
			this.LNewVersion = new System.Windows.Forms.Label();
			this.LUpdate = new System.Windows.Forms.Label();
			this.BDetailsYes = new System.Windows.Forms.Button();
			this.PUpdate.SuspendLayout();
			this.SuspendLayout();
			// 
			// BOk
			// 
			this.BOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26f);
			this.BOk.Location = new System.Drawing.Point(220, 96);
			this.BOk.Name = "BOk";
			this.BOk.Size = new System.Drawing.Size(76, 24);
			this.BOk.TabIndex = 0;
			this.BOk.Text = "Ok*";
			this.BOk.Click += new System.EventHandler(this.BOk_Click);
			// 
			// BNoLater
			// 
			this.BNoLater.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26f);
			this.BNoLater.Location = new System.Drawing.Point(304, 96);
			this.BNoLater.Name = "BNoLater";
			this.BNoLater.TabIndex = 1;
			this.BNoLater.Text = "No, Later*";
			this.BNoLater.Click += new System.EventHandler(this.BNoLater_Click);
			// 
			// PUpdate
			// 
			this.PUpdate.Controls.Add(this.DontAskAgainCheckBox);
			this.PUpdate.Controls.Add(this.LInstallNow);
			this.PUpdate.Controls.Add(this.LNewVersion);
			this.PUpdate.Controls.Add(this.LUpdate);
			this.PUpdate.Controls.Add(this.BDetailsYes);
			this.PUpdate.Controls.Add(this.BNoLater);
			this.PUpdate.Controls.Add(this.BOk);
			this.PUpdate.Location = new System.Drawing.Point(4, 4);
			this.PUpdate.Name = "PUpdate";
			this.PUpdate.Size = new System.Drawing.Size(388, 152);
			this.PUpdate.TabIndex = 7;
			// 
			// DontAskAgainCheckBox
			// 
			this.DontAskAgainCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26f);
			this.DontAskAgainCheckBox.Location = new System.Drawing.Point(12, 128);
			this.DontAskAgainCheckBox.Name = "CHKDontAskAgain";
			this.DontAskAgainCheckBox.Size = new System.Drawing.Size(372, 16);
			this.DontAskAgainCheckBox.TabIndex = 17;
			this.DontAskAgainCheckBox.Text = "Don\'t ask this question again*";
			this.DontAskAgainCheckBox.CheckedChanged += new System.EventHandler(this.DontAskAgainCheckBox_CheckedChanged);
			// 
			// LInstallNow
			// 
			this.LInstallNow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26f, System.Drawing.FontStyle.Bold);
			this.LInstallNow.Location = new System.Drawing.Point(52, 68);
			this.LInstallNow.Name = "LInstallNow";
			this.LInstallNow.Size = new System.Drawing.Size(332, 16);
			this.LInstallNow.TabIndex = 16;
			this.LInstallNow.Text = "Do you want to install it now?*";
			// 
			// LNewVersion
			// 
			this.LNewVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26f, System.Drawing.FontStyle.Bold);
			this.LNewVersion.Location = new System.Drawing.Point(52, 44);
			this.LNewVersion.Name = "LNewVersion";
			this.LNewVersion.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.LNewVersion.Size = new System.Drawing.Size(332, 16);
			this.LNewVersion.TabIndex = 15;
			this.LNewVersion.Text = "A new version of Softphone is available.*";
			// 
			// LUpdate
			// 
			this.LUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LUpdate.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.LUpdate.Location = new System.Drawing.Point(4, 4);
			this.LUpdate.Name = "LUpdate";
			this.LUpdate.Size = new System.Drawing.Size(380, 28);
			this.LUpdate.TabIndex = 14;
			this.LUpdate.Text = "Update... *";
			// 
			// BDetailsYes
			// 
			this.BDetailsYes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26f);
			this.BDetailsYes.Location = new System.Drawing.Point(52, 96);
			this.BDetailsYes.Name = "BDetailsYes";
			this.BDetailsYes.Size = new System.Drawing.Size(72, 24);
			this.BDetailsYes.TabIndex = 7;
			this.BDetailsYes.Text = "Details >>*";
			this.BDetailsYes.Click += new System.EventHandler(this.BDetailsYes_Click);
			// 
			// UpdatePromptForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(394, 160);
			this.Controls.Add(this.PUpdate);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormUpdate";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FormUpdateBegin";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.UpdatePromptForm_Load);
			this.PUpdate.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void UpdatePromptForm_Load(object sender, System.EventArgs e)
		{
			// With & both parts are evaluated; Major must exceed 4 and Minor exceed 0, so 6.1
			// passes and 10.0 does not.
			if (Environment.OSVersion.Version.Major > 4 & Environment.OSVersion.Version.Minor > 0)
			{
				// Whidbey design
				for (int i = 0; i < base.Controls.Count; i++)
				{
					if (base.Controls[i].GetType().BaseType == typeof(System.Windows.Forms.ButtonBase))
					{
						((ButtonBase)base.Controls[i]).FlatStyle = FlatStyle.System;
					}
					this.IterateControls(base.Controls[i]);
				}
			}
		}

		private void BNoLater_Click(object sender, System.EventArgs e)
		{
			base.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			base.Close();
		}

		private void BOk_Click(object sender, System.EventArgs e)
		{
			base.DialogResult = System.Windows.Forms.DialogResult.OK;
			base.Close();
		}

		private void BDetailsYes_Click(object sender, System.EventArgs e)
		{
			// Retry marks the details choice; UpdateDetailsForm returns the same result from its
			// own details button.
			base.DialogResult = System.Windows.Forms.DialogResult.Retry;
			base.Close();
		}

		private void DontAskAgainCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Passes true when the box is cleared and false when it is checked; UpdateDetailsForm
			// makes the same call.
			DpiHelper.SetCheckNewVersionVisible((!this.DontAskAgainCheckBox.Checked));
		}

		/// <summary>
		/// Depth-first over all descendants, needed because every button sits inside PUpdate rather
		/// than directly on the form.
		/// </summary>
		private void IterateControls(Control C)
		{
			for (int i = 0; i < C.Controls.Count; i++)
			{
				if (C.Controls[i].GetType().BaseType == typeof(System.Windows.Forms.ButtonBase))
				{
					((ButtonBase)C.Controls[i]).FlatStyle = FlatStyle.System;
				}

				if (C.Controls.Count > 0)
				{
					this.IterateControls(C.Controls[i]);
				}
			}
		}
	}
}

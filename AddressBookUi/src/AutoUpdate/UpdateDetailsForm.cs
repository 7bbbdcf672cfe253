/*
 * Shows a topmost, fixed dialog with a read-only rich text log, a don't-ask-again check box and
 * three buttons, each of which closes the form with its own DialogResult. On construction every
 * named control's Text is replaced by Localizer.Translate of its name. When DpiHelper.GetScale
 * differs from 0.96, the fonts of controls whose names start with B, CHK or L, and the log's font,
 * are divided by that scale. On Load, on OS versions that pass the version test, buttons and check
 * boxes get the system flat style.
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
	public class UpdateDetailsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Public so code outside the form can reach the log; its Name is RAutoUpdate, which
		/// matches none of SetFontScale's prefixes.
		/// </summary>
		public System.Windows.Forms.RichTextBox AutoUpdateLog;
		public System.Windows.Forms.CheckBox DontAskAgainCheckBox;
		private System.Windows.Forms.Label LInstallNow;
		private System.Windows.Forms.Label LNewVersion;
		private System.Windows.Forms.Label LUpdate;
		private System.Windows.Forms.Button BDetailsNo;
		private System.Windows.Forms.Button BNoLater;
		private System.Windows.Forms.Panel PUpdate;
		private System.Windows.Forms.Button BOk;

		public UpdateDetailsForm()
		{
			//
			// Required designer variable.
			//
			components = null;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Translation runs before scaling and replaces all designer Text, including the
			// caption, since the form's Name is FormUpdateDetails.
			this.SetLanguageDesign();
			if (DpiHelper.GetScale() != 0.96f)
			{
				this.SetFontScale(this);
				// Done on its own because RAutoUpdate is skipped by SetFontScale; e.g. with a
				// scale of 1.2 the 8.25 pt Courier New becomes about 6.88 pt.
				this.AutoUpdateLog.Font = new System.Drawing.Font(this.AutoUpdateLog.Font.Name, this.AutoUpdateLog.Font.Size / DpiHelper.GetScale(), this.AutoUpdateLog.Font.Style);
			}
		}

		private void SetLanguageDesign()
		{
			this.SetLanguageDesign(this);
		}

		private void SetLanguageDesign(Control control)
		{
			// Controls whose names start with N keep their designer text, and unnamed controls are
			// skipped.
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
			// The match is by name prefix, not control type, so the panel PUpdate keeps its font.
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
			this.AutoUpdateLog = new System.Windows.Forms.RichTextBox();
			this.PUpdate = new System.Windows.Forms.Panel();
			this.DontAskAgainCheckBox = new System.Windows.Forms.CheckBox();
			this.LInstallNow = new System.Windows.Forms.Label();
			this.LNewVersion = new System.Windows.Forms.Label();
			this.LUpdate = new System.Windows.Forms.Label();
			this.BDetailsNo = new System.Windows.Forms.Button();
			this.BNoLater = new System.Windows.Forms.Button();
			this.BOk = new System.Windows.Forms.Button();
			this.PUpdate.SuspendLayout();
			this.SuspendLayout();
			// 
			// AutoUpdateLog
			// 
			this.AutoUpdateLog.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.AutoUpdateLog.Location = new System.Drawing.Point(52, 80);
			this.AutoUpdateLog.Name = "RAutoUpdate";
			this.AutoUpdateLog.ReadOnly = true;
			this.AutoUpdateLog.Size = new System.Drawing.Size(320, 232);
			this.AutoUpdateLog.TabIndex = 5;
			this.AutoUpdateLog.Text = "";
			// 
			// PUpdate
			// 
			this.PUpdate.Controls.Add(this.DontAskAgainCheckBox);
			this.PUpdate.Controls.Add(this.LInstallNow);
			this.PUpdate.Controls.Add(this.LNewVersion);
			this.PUpdate.Controls.Add(this.LUpdate);
			this.PUpdate.Controls.Add(this.BDetailsNo);
			this.PUpdate.Controls.Add(this.BNoLater);
			this.PUpdate.Controls.Add(this.BOk);
			this.PUpdate.Controls.Add(this.AutoUpdateLog);
			this.PUpdate.Location = new System.Drawing.Point(4, 4);
			this.PUpdate.Name = "PUpdate";
			this.PUpdate.Size = new System.Drawing.Size(384, 372);
			this.PUpdate.TabIndex = 8;
			// 
			// DontAskAgainCheckBox
			// 
			this.DontAskAgainCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.DontAskAgainCheckBox.Location = new System.Drawing.Point(12, 348);
			this.DontAskAgainCheckBox.Name = "CHKDontAskAgain";
			this.DontAskAgainCheckBox.Size = new System.Drawing.Size(356, 16);
			this.DontAskAgainCheckBox.TabIndex = 17;
			this.DontAskAgainCheckBox.Text = "Don\'t ask this question again";
			this.DontAskAgainCheckBox.CheckedChanged += new System.EventHandler(this.DontAskAgainCheckBox_CheckedChanged);
			// 
			// LInstallNow
			// 
			this.LInstallNow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F, System.Drawing.FontStyle.Bold);
			this.LInstallNow.Location = new System.Drawing.Point(52, 64);
			this.LInstallNow.Name = "LInstallNow";
			this.LInstallNow.Size = new System.Drawing.Size(324, 16);
			this.LInstallNow.TabIndex = 16;
			this.LInstallNow.Text = "Do you want to install it now?*";
			// 
			// LNewVersion
			// 
			this.LNewVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.265F, System.Drawing.FontStyle.Bold);
			this.LNewVersion.Location = new System.Drawing.Point(52, 44);
			this.LNewVersion.Name = "LNewVersion";
			this.LNewVersion.Size = new System.Drawing.Size(324, 16);
			this.LNewVersion.TabIndex = 15;
			this.LNewVersion.Text = "A new version of <XMsg> Desktop Companion is available.*";
			// 
			// LUpdate
			// 
			this.LUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LUpdate.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.LUpdate.Location = new System.Drawing.Point(4, 4);
			this.LUpdate.Name = "LUpdate";
			this.LUpdate.Size = new System.Drawing.Size(372, 28);
			this.LUpdate.TabIndex = 14;
			this.LUpdate.Text = "Update... *";
			// 
			// BDetailsNo
			// 
			this.BDetailsNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.BDetailsNo.Location = new System.Drawing.Point(52, 316);
			this.BDetailsNo.Name = "BDetailsNo";
			this.BDetailsNo.Size = new System.Drawing.Size(72, 24);
			this.BDetailsNo.TabIndex = 7;
			this.BDetailsNo.Text = "<< Details*";
			this.BDetailsNo.Click += new System.EventHandler(this.BDetailsNo_Click);
			// 
			// BNoLater
			// 
			this.BNoLater.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.BNoLater.Location = new System.Drawing.Point(296, 316);
			this.BNoLater.Name = "BNoLater";
			this.BNoLater.TabIndex = 1;
			this.BNoLater.Text = "No, Later*";
			this.BNoLater.Click += new System.EventHandler(this.BNoLater_Click);
			// 
			// BOk
			// 
			this.BOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
			this.BOk.Location = new System.Drawing.Point(212, 316);
			this.BOk.Name = "BOk";
			this.BOk.Size = new System.Drawing.Size(76, 24);
			this.BOk.TabIndex = 0;
			this.BOk.Text = "Ok*";
			this.BOk.Click += new System.EventHandler(this.BOk_Click);
			// 
			// UpdateDetailsForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(394, 380);
			this.Controls.Add(this.PUpdate);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FormUpdateDetails";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FormUpdateBegin";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.UpdateDetailsForm_Load);
			this.PUpdate.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void UpdateDetailsForm_Load(object sender, System.EventArgs e)
		{
			// Both version parts are tested with a non-short-circuit &, so 5.1 passes but 6.0 does
			// not.
			if (Environment.OSVersion.Version.Major > 4 & Environment.OSVersion.Version.Minor > 0)
			{
				// Whidbey design
				for (int i = 0; i < base.Controls.Count; i++)
				{
					// BaseType equality matches only types deriving directly from ButtonBase, such
					// as Button and CheckBox; the form's only direct child is the panel, so
					// IterateControls does the real work.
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

		private void BDetailsNo_Click(object sender, System.EventArgs e)
		{
			// The details button closes with Retry, the same result UpdatePromptForm returns from
			// its own details button.
			base.DialogResult = System.Windows.Forms.DialogResult.Retry;
			base.Close();
		}

		private void DontAskAgainCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checking the box passes false, clearing it passes true.
			DpiHelper.SetCheckNewVersionVisible((!this.DontAskAgainCheckBox.Checked));
		}

		/// <summary>
		/// Walks the whole subtree depth first, applying the same direct-ButtonBase test to every
		/// descendant.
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

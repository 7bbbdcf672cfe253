/*
 * Shows an update progress dialog with a heading, a group box holding a progress bar and list box,
 * and a cancel button that closes the form with DialogResult.Cancel. The constructor translates
 * every named control's Text through Localizer. When DpiHelper.GetScale differs from 0.96, it
 * divides the fonts of controls named with a B, G or L prefix by that scale. The bar, list and
 * cancel button are public fields, and each Invalidated event on the bar refreshes a tooltip
 * showing a percentage of Value against Maximum.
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
	public class UpdateProgressForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Hides the inherited Form.CancelButton property with a field; inside this class the name
		/// means this field, and the inherited property is not assigned here.
		/// </summary>
		public new System.Windows.Forms.Button CancelButton;
		public System.Windows.Forms.GroupBox ProgressGroupBox;
		/// <summary>
		/// Owns the tooltip, which InitializeComponent creates with this container, so Dispose
		/// releases it through components.
		/// </summary>
		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.ProgressBar UpdateProgressBar;
		private System.Windows.Forms.ToolTip TTProgress;
		public System.Windows.Forms.ListBox ProgressListBox;
		private System.Windows.Forms.Panel PProgress;
		private System.Windows.Forms.Label LUpdating;

		public UpdateProgressForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.SetLanguageDesign();
			if (DpiHelper.GetScale() != 0.96f)
			{
				// LBProgress also matches the L prefix, so the list box font is scaled along with
				// the labels, buttons and group box.
				this.SetFontScale(this);
			}			
		}

		private void SetLanguageDesign()
		{
			this.SetLanguageDesign(this);
		}

		private void SetLanguageDesign(Control control)
		{
			// The progress bar (PBProgress) and list box (LBProgress) are named too, so their Text
			// is also set from Translate.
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
		/// Check the font of all labels, buttons and group boxes 
		/// in the form and put it right if it is wrong.
		/// </summary>
		/// <param name="control">The Parent Control</param>
		private void SetFontScale(Control control)
		{
			if (control.Name.StartsWith("B") || control.Name.StartsWith("G") || control.Name.StartsWith("L"))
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.CancelButton = new System.Windows.Forms.Button();
            this.ProgressGroupBox = new System.Windows.Forms.GroupBox();
            this.UpdateProgressBar = new System.Windows.Forms.ProgressBar();
            this.ProgressListBox = new System.Windows.Forms.ListBox();
            this.TTProgress = new System.Windows.Forms.ToolTip(this.components);
            this.PProgress = new System.Windows.Forms.Panel();
            this.LUpdating = new System.Windows.Forms.Label();
            this.ProgressGroupBox.SuspendLayout();
            this.PProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // CancelButton
            // 
            this.CancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
            this.CancelButton.Location = new System.Drawing.Point(320, 220);
            this.CancelButton.Name = "BCancel";
            this.CancelButton.TabIndex = 1;
            this.CancelButton.Text = "Cancel*";
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // ProgressGroupBox
            // 
            this.ProgressGroupBox.Controls.Add(this.UpdateProgressBar);
            this.ProgressGroupBox.Controls.Add(this.ProgressListBox);
            this.ProgressGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ProgressGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
            this.ProgressGroupBox.Location = new System.Drawing.Point(16, 40);
            this.ProgressGroupBox.Name = "GAutoUpdateProgress";
            this.ProgressGroupBox.Size = new System.Drawing.Size(378, 172);
            this.ProgressGroupBox.TabIndex = 6;
            this.ProgressGroupBox.TabStop = false;
            this.ProgressGroupBox.Text = "Progress*";
            // 
            // UpdateProgressBar
            // 
            this.UpdateProgressBar.Location = new System.Drawing.Point(8, 16);
            this.UpdateProgressBar.Name = "PBProgress";
            this.UpdateProgressBar.Size = new System.Drawing.Size(362, 20);
            this.UpdateProgressBar.TabIndex = 0;
            this.UpdateProgressBar.Value = 50;
            this.UpdateProgressBar.Invalidated += new System.Windows.Forms.InvalidateEventHandler(this.UpdateProgressBar_Invalidated);
            // 
            // ProgressListBox
            // 
            this.ProgressListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.26F);
            this.ProgressListBox.Location = new System.Drawing.Point(8, 40);
            this.ProgressListBox.Name = "LBProgress";
            this.ProgressListBox.Size = new System.Drawing.Size(362, 121);
            this.ProgressListBox.TabIndex = 7;
            // 
            // PProgress
            // 
            this.PProgress.Controls.Add(this.LUpdating);
            this.PProgress.Controls.Add(this.CancelButton);
            this.PProgress.Controls.Add(this.ProgressGroupBox);
            this.PProgress.Location = new System.Drawing.Point(4, 4);
            this.PProgress.Name = "PProgress";
            this.PProgress.Size = new System.Drawing.Size(406, 252);
            this.PProgress.TabIndex = 7;
            // 
            // LUpdating
            // 
            this.LUpdating.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LUpdating.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.LUpdating.Location = new System.Drawing.Point(4, 4);
            this.LUpdating.Name = "LUpdating";
            this.LUpdating.Size = new System.Drawing.Size(388, 36);
            this.LUpdating.TabIndex = 15;
            this.LUpdating.Text = "Updating... *";
            // 
            // UpdateProgressForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(416, 260);
            this.Controls.Add(this.PProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FormUpdateProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormUpdateProgress";
            this.Load += new System.EventHandler(this.UpdateProgressForm_Load);
            this.ProgressGroupBox.ResumeLayout(false);
            this.PProgress.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private void UpdateProgressForm_Load(object sender, System.EventArgs e)
		{
			// Major must exceed 4 and Minor exceed 0, both evaluated through &; e.g. 6.1 passes,
			// 10.0 does not.
			if (Environment.OSVersion.Version.Major > 4 & Environment.OSVersion.Version.Minor > 0)
			{
				// Whidbey design
				for (int i=0; i < base.Controls.Count; i++) 
				{
					if (base.Controls[i].GetType().BaseType == typeof(System.Windows.Forms.ButtonBase))
					{
						((ButtonBase)base.Controls[i]).FlatStyle = FlatStyle.System;
					}
					this.IterateControls(base.Controls[i]);
				}		
			}
		}

		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			base.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			base.Close();
		}

		/// <summary>
		/// Recomputes the tooltip each time the bar raises Invalidated.
		/// </summary>
		private void UpdateProgressBar_Invalidated(object sender, System.Windows.Forms.InvalidateEventArgs e)
		{
			// The per-unit step 100/Maximum is truncated to an int before it is multiplied; with
			// the default Maximum of 100 and the designer Value of 50 this gives 1 × 50 = "50%".
			this.TTProgress.SetToolTip(this.UpdateProgressBar, (((int) (100f / ((float) this.UpdateProgressBar.Maximum))) * this.UpdateProgressBar.Value).ToString() + "%");
		}

		/// <summary>
		/// Recurses into every descendant, so the button inside PProgress gets the system flat
		/// style though the form's only direct child is the panel.
		/// </summary>
		private void IterateControls(Control C)
		{
			for (int i=0; i < C.Controls.Count; i++) 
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

/*
 * Shows a borderless, topmost, centered splash window holding labels and picture boxes. The
 * constructor builds the controls, then swaps each named control's text for its translation, and
 * rescales label and button fonts when the DPI scale differs from 0.96. On Load, the window's
 * region comes from the background bitmap, with magenta as the key color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using B;

namespace AddressBookUi
{
	/// <summary>
	/// Summary description for frmSplashScreen.
	/// </summary>
	[Author("Sam Placeholder")]
	public class SplashForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label           lblWarningLaw;
		private System.Windows.Forms.Label           lblCopyright;
		private System.Windows.Forms.Label           lblProductNameVersion;
		private System.Windows.Forms.PictureBox      pboxAbout1;
		private System.Windows.Forms.PictureBox      pboxAbout2;
		private System.ComponentModel.Container      components = null;
		private static string appName = "Softphone";

		public SplashForm()
		{
			InitializeComponent();
			// The background (no picture ships with the program: a blank one of the window's size)
			// gives the window its shape through the magenta key in SplashForm_Load.
			this.BackgroundImage = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
			TranslateControls(this);
			if (DpiHelper.GetScale() != 0.96f)
				ScaleFonts(this);
		}

		private void TranslateControls(Control control)
		{
			// Recurses from the form itself, so the form ("frmSplashScreen") is translated too.
			// Names that are empty or start with "N" keep their designer text; "lblCopyright"
			// instead gets Localizer.Translate("lblCopyright").
			if (control.Name != "" && !control.Name.StartsWith("N"))
				control.Text = Localizer.Translate(control.Name);

			foreach (Control co in control.Controls)
				TranslateControls(co);
		}

		private void ScaleFonts(Control control)
		{
			if (control.Name.StartsWith("lbl") || control.Name.StartsWith("btn"))
				control.Font = new System.Drawing.Font(control.Font.Name, control.Font.Size / DpiHelper.GetScale(), control.Font.Style);

			foreach (Control co in control.Controls)
				ScaleFonts(co);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pboxAbout1 = new System.Windows.Forms.PictureBox();
			this.lblWarningLaw = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.lblProductNameVersion = new System.Windows.Forms.Label();
			this.pboxAbout2 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pboxAbout1
			// 
			this.pboxAbout1.Location = new System.Drawing.Point(32, 40);
			this.pboxAbout1.Name = "pboxAbout1";
			this.pboxAbout1.Size = new System.Drawing.Size(196, 32);
			this.pboxAbout1.TabIndex = 0;
			this.pboxAbout1.TabStop = false;
			// 
			// lblWarningLaw
			// 
			this.lblWarningLaw.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.lblWarningLaw.Location = new System.Drawing.Point(20, 220);
			this.lblWarningLaw.Name = "lblWarningLaw";
			this.lblWarningLaw.Size = new System.Drawing.Size(460, 56);
			this.lblWarningLaw.TabIndex = 9;
			this.lblWarningLaw.Text = "Warning: This computer program is protected by copyright law and international treaties. Unauthorized reproduction or distribution of this program, or any portion of it, may result in severe civil and criminal penalties, and will be prosecuted to the maximum extent possible under the law.*";
			// 
			// lblCopyright
			// 
			this.lblCopyright.AutoSize = true;
			this.lblCopyright.Font = new System.Drawing.Font("Trebuchet MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.lblCopyright.ForeColor = Color.FromArgb(150, 162, 162);
			this.lblCopyright.Location = new System.Drawing.Point(116, 180);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(238, 19);
			this.lblCopyright.TabIndex = 8;
			this.lblCopyright.Text = "Copyright © 2002-2004 Dalsabex Inc.*";
			// 
			// lblProductNameVersion
			// 
			this.lblProductNameVersion.BackColor = System.Drawing.Color.White;
			this.lblProductNameVersion.Font = new System.Drawing.Font("Trebuchet MS", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.lblProductNameVersion.ForeColor = Color.FromArgb(254, 69, 6);
			this.lblProductNameVersion.Location = new System.Drawing.Point(116, 156);
			this.lblProductNameVersion.Name = "lblProductNameVersion";
			this.lblProductNameVersion.Size = new System.Drawing.Size(240, 17);
			this.lblProductNameVersion.TabIndex = 7;
			this.lblProductNameVersion.Text = "Quavazo Softphone 1.0*";
			this.lblProductNameVersion.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// pboxAbout2
			// 
			this.pboxAbout2.Location = new System.Drawing.Point(248, 28);
			this.pboxAbout2.Name = "pboxAbout2";
			this.pboxAbout2.Size = new System.Drawing.Size(196, 56);
			this.pboxAbout2.TabIndex = 10;
			this.pboxAbout2.TabStop = false;
			// 
			// frmSplashScreen
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(492, 288);
			this.ControlBox = false;
			this.Controls.Add(this.pboxAbout2);
			this.Controls.Add(this.lblWarningLaw);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.lblProductNameVersion);
			this.Controls.Add(this.pboxAbout1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSplashScreen";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.SplashForm_Load);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion

		private void SplashForm_Load(object sender, System.EventArgs e)
		{
			// The cast relies on the constructor having set BackgroundImage to a Bitmap before
			// Load fires.
			Region = SkinnedControls.BitmapTools.RegionFromColorKey((Bitmap)BackgroundImage, Color.Magenta);
		}
	}
}

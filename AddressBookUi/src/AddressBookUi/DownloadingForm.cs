/*
 * Borderless, topmost form without a taskbar entry that shows a single picture loaded from
 * resources. When the picture loads, the window's region is built from the image's alpha values
 * with threshold 0, so the window takes the picture's shape.
 */
namespace AddressBookUi
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using B;
	
	[Author("Valdetec Dorvalia")]
	public class DownloadingForm : System.Windows.Forms.Form
	{   
		#region Designer Code
		private System.ComponentModel.Container components = null;
        private RegionPictureBox regionPictureBox1;

		public DownloadingForm()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			// Without an image, the region is left unchanged and the whole rectangular form is
			// shown.
			if( regionPictureBox1.Image != null)
			   this.Region = SkinnedControls.BitmapTools.RegionFromAlphaValue((Bitmap)regionPictureBox1.Image, 0);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					if (toolTip1 != null)
					{
						toolTip1.Dispose();
					}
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DownloadingForm));
            this.regionPictureBox1 = new RegionPictureBox();
            this.SuspendLayout();
            // 
            // regionPictureBox1
            // 
            this.regionPictureBox1.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.regionPictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.regionPictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("regionPictureBox1.Image")));
            this.regionPictureBox1.Location = new System.Drawing.Point(0, 0);
            this.regionPictureBox1.Name = "regionPictureBox1";
            this.regionPictureBox1.UseRegion = false;
            this.regionPictureBox1.Size = new System.Drawing.Size(248, 72);
            this.regionPictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.regionPictureBox1.TabIndex = 0;
            this.regionPictureBox1.TabStop = false;
            // 
            // DownloadingForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Info;
            this.ClientSize = new System.Drawing.Size(245, 65);
            this.Controls.Add(this.regionPictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmDownloading";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.ResumeLayout(false);

		}
		#endregion

        private System.Windows.Forms.ToolTip toolTip1 = null;
		#endregion
	}
}

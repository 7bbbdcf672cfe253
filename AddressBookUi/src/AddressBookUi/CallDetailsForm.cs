/*
 * Shows the fields of one call record as pairs of bold caption labels and regular value labels on
 * a fixed 255 by 136 panel. The six value labels are public so the owning calls list form can
 * write into them. The constructor builds the layout, then replaces every named control's text
 * with its translation.
 */
namespace AddressBookUi
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using B;

	[AuthorAttribute("Sam Carter")]
	public class CallDetailsForm : BasePanelForm
	{
		private System.Windows.Forms.Label lblCallType;
		private System.Windows.Forms.Label lblCallerId;
		private System.Windows.Forms.Label lblCalledId;
		private System.Windows.Forms.Label lblDateTime;
		private System.Windows.Forms.Label lblEstablished;
		private System.Windows.Forms.Label lblDuration;
		public System.Windows.Forms.Label callTypeValue;
		public System.Windows.Forms.Label dateTimeValue;
		public System.Windows.Forms.Label callerIdValue;
		public System.Windows.Forms.Label establishedValue;
		public System.Windows.Forms.Label durationValue;
		public System.Windows.Forms.Label	calledIdValue;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CallDetailsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			components = null;
			InitializeComponent();
			base.Opacity = DpiHelper.GetScale();
			SetLanguage(this);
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
			this.callTypeValue = new System.Windows.Forms.Label();
			this.lblCallType = new System.Windows.Forms.Label();
			this.calledIdValue = new System.Windows.Forms.Label();
			this.durationValue = new System.Windows.Forms.Label();
			this.establishedValue = new System.Windows.Forms.Label();
			this.callerIdValue = new System.Windows.Forms.Label();
			this.dateTimeValue = new System.Windows.Forms.Label();
			this.lblCallerId = new System.Windows.Forms.Label();
			this.lblCalledId = new System.Windows.Forms.Label();
			this.lblDateTime = new System.Windows.Forms.Label();
			this.lblEstablished = new System.Windows.Forms.Label();
			this.lblDuration = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// callTypeValue
			// 
			this.callTypeValue.AutoSize = true;
			this.callTypeValue.BackColor = System.Drawing.Color.Transparent;
			this.callTypeValue.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.callTypeValue.Location = new System.Drawing.Point(24, 36);
			this.callTypeValue.Name = "lblCallTypeData";
			this.callTypeValue.Size = new System.Drawing.Size(82, 17);
			this.callTypeValue.TabIndex = 7;
			this.callTypeValue.Text = "Incoming Call*:";
			// 
			// lblCallType
			// 
			this.lblCallType.AutoSize = true;
			this.lblCallType.BackColor = System.Drawing.Color.Transparent;
			this.lblCallType.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCallType.Location = new System.Drawing.Point(24, 24);
			this.lblCallType.Name = "lblCallType";
			this.lblCallType.Size = new System.Drawing.Size(67, 17);
			this.lblCallType.TabIndex = 0;
			this.lblCallType.Text = "Call Type*:";
			// 
			// calledIdValue
			// 
			this.calledIdValue.AutoSize = true;
			this.calledIdValue.BackColor = System.Drawing.Color.Transparent;
			this.calledIdValue.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.calledIdValue.Location = new System.Drawing.Point(124, 64);
			this.calledIdValue.Name = "lblCalledIdData";
			this.calledIdValue.Size = new System.Drawing.Size(82, 17);
			this.calledIdValue.TabIndex = 12;
			this.calledIdValue.Text = "15555550100*:";
			// 
			// durationValue
			// 
			this.durationValue.AutoSize = true;
			this.durationValue.BackColor = System.Drawing.Color.Transparent;
			this.durationValue.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.durationValue.Location = new System.Drawing.Point(124, 96);
			this.durationValue.Name = "lblDurationData";
			this.durationValue.Size = new System.Drawing.Size(59, 17);
			this.durationValue.TabIndex = 11;
			this.durationValue.Text = "00:10:45*:";
			// 
			// establishedValue
			// 
			this.establishedValue.AutoSize = true;
			this.establishedValue.BackColor = System.Drawing.Color.Transparent;
			this.establishedValue.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.establishedValue.Location = new System.Drawing.Point(24, 96);
			this.establishedValue.Name = "lblEstablishedData";
			this.establishedValue.Size = new System.Drawing.Size(31, 17);
			this.establishedValue.TabIndex = 10;
			this.establishedValue.Text = "True:";
			// 
			// callerIdValue
			// 
			this.callerIdValue.AutoSize = true;
			this.callerIdValue.BackColor = System.Drawing.Color.Transparent;
			this.callerIdValue.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.callerIdValue.Location = new System.Drawing.Point(24, 64);
			this.callerIdValue.Name = "lblCallerIdData";
			this.callerIdValue.Size = new System.Drawing.Size(82, 17);
			this.callerIdValue.TabIndex = 9;
			this.callerIdValue.Text = "15555550100*:";
			// 
			// dateTimeValue
			// 
			this.dateTimeValue.AutoSize = true;
			this.dateTimeValue.BackColor = System.Drawing.Color.Transparent;
			this.dateTimeValue.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.dateTimeValue.Location = new System.Drawing.Point(124, 36);
			this.dateTimeValue.Name = "lblDateTimeData";
			this.dateTimeValue.Size = new System.Drawing.Size(121, 17);
			this.dateTimeValue.TabIndex = 8;
			this.dateTimeValue.Text = "2004/11/24 23:56:34*:";
			// 
			// lblCallerId
			// 
			this.lblCallerId.AutoSize = true;
			this.lblCallerId.BackColor = System.Drawing.Color.Transparent;
			this.lblCallerId.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCallerId.Location = new System.Drawing.Point(24, 52);
			this.lblCallerId.Name = "lblCallerId";
			this.lblCallerId.Size = new System.Drawing.Size(64, 17);
			this.lblCallerId.TabIndex = 1;
			this.lblCallerId.Text = "Caller Id*:";
			// 
			// lblCalledId
			// 
			this.lblCalledId.AutoSize = true;
			this.lblCalledId.BackColor = System.Drawing.Color.Transparent;
			this.lblCalledId.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCalledId.Location = new System.Drawing.Point(124, 52);
			this.lblCalledId.Name = "lblCalledId";
			this.lblCalledId.Size = new System.Drawing.Size(66, 17);
			this.lblCalledId.TabIndex = 4;
			this.lblCalledId.Text = "Called Id*:";
			// 
			// lblDateTime
			// 
			this.lblDateTime.AutoSize = true;
			this.lblDateTime.BackColor = System.Drawing.Color.Transparent;
			this.lblDateTime.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDateTime.Location = new System.Drawing.Point(124, 24);
			this.lblDateTime.Name = "lblDateTime";
			this.lblDateTime.Size = new System.Drawing.Size(77, 17);
			this.lblDateTime.TabIndex = 3;
			this.lblDateTime.Text = "Date/Time*:";
			// 
			// lblEstablished
			// 
			this.lblEstablished.AutoSize = true;
			this.lblEstablished.BackColor = System.Drawing.Color.Transparent;
			this.lblEstablished.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblEstablished.Location = new System.Drawing.Point(24, 84);
			this.lblEstablished.Name = "lblEstablished";
			this.lblEstablished.Size = new System.Drawing.Size(81, 17);
			this.lblEstablished.TabIndex = 2;
			this.lblEstablished.Text = "Established*:";
			// 
			// lblDuration
			// 
			this.lblDuration.AutoSize = true;
			this.lblDuration.BackColor = System.Drawing.Color.Transparent;
			this.lblDuration.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDuration.Location = new System.Drawing.Point(124, 84);
			this.lblDuration.Name = "lblDuration";
			this.lblDuration.Size = new System.Drawing.Size(65, 17);
			this.lblDuration.TabIndex = 6;
			this.lblDuration.Text = "Duration*:";
			// 
			// CallDetailsForm
			// 
            this.ShadowColor = System.Drawing.Color.Red;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(255, 136);
			this.ControlBox = true;
			this.Controls.Add(this.callTypeValue);
			this.Controls.Add(this.lblCallType);
			this.Controls.Add(this.calledIdValue);
			this.Controls.Add(this.durationValue);
			this.Controls.Add(this.establishedValue);
			this.Controls.Add(this.callerIdValue);
			this.Controls.Add(this.dateTimeValue);
			this.Controls.Add(this.lblDuration);
			this.Controls.Add(this.lblEstablished);
			this.Controls.Add(this.lblDateTime);
			this.Controls.Add(this.lblCalledId);
			this.Controls.Add(this.lblCallerId);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDetails";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.BorderColorActive = true;
			this.ResumeLayout(false);
		}
		#endregion

		#region Language Methods

		/// <summary>
		/// Walks the control tree depth-first, starting at the form itself, and uses each control's
		/// Name as the translation key. Controls whose Name is empty or starts with N keep their
		/// text. The value labels have Names such as lblCallTypeData, so they show translated text
		/// until the owner fills them.
		/// </summary>
		private void SetLanguage(Control control)
		{
			if (control.Name != "" && !control.Name.StartsWith("N"))
				control.Text = Localizer.Translate(control.Name);
			foreach(Control control1 in control.Controls)
			{
				SetLanguage(control1);
			}
		}

		#endregion

		public override void OnLocationChanged(System.EventArgs e){
			base.OnLocationChanged(e);
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e){
			//Remove Event of base class
		}

	}
}

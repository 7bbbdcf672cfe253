/*
 * Lists call history entries in a skinned list box, filtered by three radio buttons into all,
 * received or dialed calls, and can open a CallDetailsForm that shows the selected entry. Entries
 * come from the shared manager returned by CallHistoryFactory.GetInstance. The list is rebuilt
 * from the manager's Items on each filter change and follows the manager's add and remove events
 * until the form closes. While the details form exists, this form passes its shadow colour,
 * location, topmost state and active-window test on to it.
 */
namespace AddressBookUi
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using Softphone.CallsHistoryServices;
	using B;

	[AuthorAttribute("Sam Carter")]
	public partial class CallsInOutForm : BasePanelForm
	{
		private SkinnedCheckBox chkDetails;
		private System.Windows.Forms.RadioButton rbtnReceivedCalls;
		private System.Windows.Forms.RadioButton rbtnDialedCalls;
		private SkinnedListBox lBoxCalls;
		private System.Windows.Forms.RadioButton rbtnAllCalls;
		private SkinnedButton btnDetailDelete;
		private global::e.CallHistoryManager callHistory;
		/// <summary>
		/// Non-null only while the details panel exists, which is why every use checks it first.
		/// </summary>
		private CallDetailsForm frmCallDetails;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CallsInOutForm(){
			callHistory = null;
			frmCallDetails = null;
			components = null;

			InitializeComponent();
			base.Opacity = DpiHelper.GetScale();

			SetLanguage();

			callHistory = CallHistoryFactory.GetInstance();
			callHistory.EvtNewCallHistory += new System.EventHandler(this.callHistory_NewCallDetail);
			callHistory.EvtCallHistoryRemove += new System.EventHandler(this.callHistory_CallDetailRemoved);
			// The direct handler call fills the list for the first time; because the designer
			// checks rbtnAllCalls, it starts with every item in the manager.
			rbtnAllCalls_CheckedChanged(rbtnAllCalls, System.EventArgs.Empty);
		}

		/// <summary>
		/// Translates by Name only those direct children whose exact type is SkinnedButton or
		/// SkinnedCheckBox; the radio buttons get fixed keys instead.
		/// </summary>
		private void SetLanguage(){
			foreach(Control control in this.Controls){			
				if(control.GetType() == typeof(SkinnedButton))
					((SkinnedButton)control).Text = Localizer.Translate(control.Name);			
				if(control.GetType() == typeof(SkinnedCheckBox))
					((SkinnedCheckBox)control).Text = Localizer.Translate(control.Name);
			}

			rbtnReceivedCalls.Text       = Localizer.Translate("ReceivedCalls"); 
			rbtnDialedCalls.Text         = Localizer.Translate("DialedCalls");
			rbtnAllCalls.Text            = Localizer.Translate("AllCalls");
		}


        /// <summary>
        /// Returns a one-element array holding the details form's handle while that form is
        /// visible, and an empty array otherwise, never null.
        /// </summary>
        public IntPtr[] GetOwnedHandles()
        {
            IntPtr[] retVal;
            if(this.frmCallDetails != null && this.frmCallDetails.Visible)
            {
                retVal = new IntPtr[1];
                retVal[0] = this.frmCallDetails.Handle;
                return retVal;
            }
            retVal = new IntPtr[0];
            return retVal;
        }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing ){
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent(){
			this.chkDetails = new SkinnedCheckBox();
			this.rbtnReceivedCalls = new System.Windows.Forms.RadioButton();
			this.rbtnDialedCalls = new System.Windows.Forms.RadioButton();
			this.lBoxCalls = new SkinnedListBox();
			this.rbtnAllCalls = new System.Windows.Forms.RadioButton();
			this.btnDetailDelete = new SkinnedButton();
			this.SuspendLayout();
			// 
			// chkDetails
			// 
			this.chkDetails.BackColor = System.Drawing.Color.Empty;
			this.chkDetails.CheckBoxFlat = true;
			this.chkDetails.Location = new System.Drawing.Point(49, 284);
			this.chkDetails.Name = "chkDetails";
			this.chkDetails.Size = new System.Drawing.Size(55, 14);
			this.chkDetails.SkinType = AllaVik.Skins.SkinType.SingleColor;
			this.chkDetails.TabIndex = 29;
			this.chkDetails.Tag = "1";
			this.chkDetails.Text = "";
			this.chkDetails.CheckedChanged += new System.EventHandler(this.chkDetails_CheckedChanged);
			// 
			// rbtnReceivedCalls
			// 
			this.rbtnReceivedCalls.BackColor = System.Drawing.Color.Transparent;
			this.rbtnReceivedCalls.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rbtnReceivedCalls.Location = new System.Drawing.Point(28, 36);
			this.rbtnReceivedCalls.Name = "rbtnReceivedCalls";
			this.rbtnReceivedCalls.Size = new System.Drawing.Size(212, 16);
			this.rbtnReceivedCalls.TabIndex = 42;
			this.rbtnReceivedCalls.Text = "Received Calls*";
			this.rbtnReceivedCalls.CheckedChanged += new System.EventHandler(this.rbtnAllCalls_CheckedChanged);
			// 
			// rbtnDialedCalls
			// 
			this.rbtnDialedCalls.BackColor = System.Drawing.Color.Transparent;
			this.rbtnDialedCalls.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rbtnDialedCalls.Location = new System.Drawing.Point(28, 56);
			this.rbtnDialedCalls.Name = "rbtnDialedCalls";
			this.rbtnDialedCalls.Size = new System.Drawing.Size(212, 16);
			this.rbtnDialedCalls.TabIndex = 43;
			this.rbtnDialedCalls.Text = "Dialed Calls*";
			this.rbtnDialedCalls.CheckedChanged += new System.EventHandler(this.rbtnAllCalls_CheckedChanged);
			// 
			// lBoxCalls
			// 
			this.lBoxCalls.BackColor = System.Drawing.Color.Transparent;
			this.lBoxCalls.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lBoxCalls.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lBoxCalls.HorizontalScrollbar = false;
			this.lBoxCalls.Location = new System.Drawing.Point(28, 76);
			this.lBoxCalls.Name = "lBoxCalls";
			this.lBoxCalls.Size = new System.Drawing.Size(204, 182);
			this.lBoxCalls.TabIndex = 0;
			this.lBoxCalls.DoubleClick += new System.EventHandler(this.lBoxCalls_DoubleClick);
			this.lBoxCalls.SelectedIndexChanged += new System.EventHandler(this.lBoxCalls_SelectedIndexChanged_1);
			// 
			// rbtnAllCalls
			// 
			this.rbtnAllCalls.BackColor = System.Drawing.Color.Transparent;
			this.rbtnAllCalls.Checked = true;
			this.rbtnAllCalls.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rbtnAllCalls.Location = new System.Drawing.Point(28, 16);
			this.rbtnAllCalls.Name = "rbtnAllCalls";
			this.rbtnAllCalls.Size = new System.Drawing.Size(212, 16);
			this.rbtnAllCalls.TabIndex = 44;
			this.rbtnAllCalls.TabStop = true;
			this.rbtnAllCalls.Text = "All Calls*";
			this.rbtnAllCalls.CheckedChanged += new System.EventHandler(this.rbtnAllCalls_CheckedChanged);
			// 
			// btnDetailDelete
			// 
			this.btnDetailDelete.BackColor = System.Drawing.Color.Empty;
			this.btnDetailDelete.ButtonFlat = true;
			this.btnDetailDelete.Location = new System.Drawing.Point(182, 260);
			this.btnDetailDelete.Name = "btnDetailDelete";
			this.btnDetailDelete.Size = new System.Drawing.Size(50, 18);
			this.btnDetailDelete.SkinType = AllaVik.Skins.SkinType.SingleColor;
			this.btnDetailDelete.TabIndex = 1;
			this.btnDetailDelete.Text = "";
			this.btnDetailDelete.Click += new System.EventHandler(btnDetailDelete_Click);
			// 
			// CallsInOutForm
			// 
            this.ShadowColor = System.Drawing.Color.Red;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(255, 300);
			this.ControlBox = true;
			this.Controls.Add(this.btnDetailDelete);
			this.Controls.Add(this.rbtnAllCalls);
			this.Controls.Add(this.lBoxCalls);
			this.Controls.Add(this.rbtnDialedCalls);
			this.Controls.Add(this.rbtnReceivedCalls);
			this.Controls.Add(this.chkDetails);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCallsInOut";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Closing += new CancelEventHandler(frmCallsInOut_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		#region Overrides

		public override void OnVisibleChanged(System.EventArgs e){	
			if(frmCallDetails != null)
				frmCallDetails.ShadowColor = this.ShadowColor;

			base.OnVisibleChanged(e);
		}

		public override void OnLocationChanged(System.EventArgs e){
			if(frmCallDetails != null)
				frmCallDetails.PanelLocation = this.PanelLocation;

			base.OnLocationChanged(e);
		}

		/// <summary>
		/// Reports the pair as active when either this form or its details form is active.
		/// </summary>
		public override bool IsActiveWindow(){
			bool retVal = base.IsActiveWindow();
			if(!retVal && frmCallDetails != null)
				return frmCallDetails.IsActiveWindow();
			return retVal;
		}

		protected override void OnClosing(CancelEventArgs e){
			// The details form is closed and disposed only when it is visible; a hidden one that
			// still exists is left in place.
			if(frmCallDetails != null && frmCallDetails.Visible){
				frmCallDetails.Close();
				frmCallDetails.Dispose();
				frmCallDetails = null;
				System.Threading.Thread.Sleep(100);
			}
			base.OnClosing (e);
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e){
			//Remove Event of base class
		}

		#endregion

		#region Interfaces
        public bool GetTopMost()
        {
            return base.TopMost;
        }

        public void SetTopMost(bool value)
        {
            if (this.frmCallDetails != null)
                this.frmCallDetails.TopMost = value;
            base.TopMost = value;
        }
		#endregion

		/// <summary>
		/// Does nothing while the details form is closed. With no selection (index -1) all six
		/// values are blanked; otherwise the selected item is cast to CallDetail. StartTime and
		/// Duration are read as tick counts, so a Duration of 6,450,000,000 ticks is 645 seconds
		/// and shows as 00:10:45.
		/// </summary>
		private void lBoxCalls_SelectedIndexChanged_1(object sender, System.EventArgs e)
		{
			if(frmCallDetails == null) return;

			if(lBoxCalls.SelectedIndex == -1){
				frmCallDetails.callTypeValue.Text	  = "";
				frmCallDetails.dateTimeValue.Text	  = "";
				frmCallDetails.callerIdValue.Text	  = "";
				frmCallDetails.calledIdValue.Text	  = "";
				frmCallDetails.establishedValue.Text= "";
				frmCallDetails.durationValue.Text	  = "";
			}
			else{
				CallDetail callDetail = (CallDetail)lBoxCalls.ListContent.GetValue(lBoxCalls.SelectedIndex);
				if(callDetail.Type == CallType.In)
					frmCallDetails.callTypeValue.Text	= Localizer.Translate("InCall");
				else if(callDetail.Type == CallType.Out)
					frmCallDetails.callTypeValue.Text	= Localizer.Translate("OutCall");
				else
					frmCallDetails.callTypeValue.Text	= Localizer.Translate("UnknownCall");

				frmCallDetails.dateTimeValue.Text		= new DateTime(callDetail.StartTime).ToString("MM/dd/yyyy HH:mm:ss");
				frmCallDetails.callerIdValue.Text		= callDetail.CallerId;
				frmCallDetails.calledIdValue.Text		= callDetail.CalledId;
				frmCallDetails.establishedValue.Text	= Localizer.Translate(callDetail.Established.ToString());
				frmCallDetails.durationValue.Text		= new DateTime(callDetail.Duration).ToString("HH:mm:ss");
			}
		}

		private void btnDetailDelete_Click(object sender, System.EventArgs e){
			if(lBoxCalls.SelectedIndex == -1)
				return;

			// This handler only removes the entry from the manager; the list box itself is changed
			// only by callHistory_CallDetailRemoved.
			callHistory.Remove((CallDetail)lBoxCalls.ListContent.GetValue(lBoxCalls.SelectedIndex));
		}
		
		/// <summary>
		/// Checking chkDetails raises chkDetails_CheckedChanged, which creates the details form,
		/// and the direct call then fills it for the current selection.
		/// </summary>
		private void lBoxCalls_DoubleClick(object sender, System.EventArgs e){
			if(frmCallDetails == null){
				chkDetails.Checked = true;
				lBoxCalls_SelectedIndexChanged_1(null,System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// The sender is the new CallDetail itself. It is added only when it matches the active
		/// filter: In entries under All or Received, Out entries under All or Dialed. Entries of
		/// any other type are not added here.
		/// </summary>
		private void callHistory_NewCallDetail(object sender, System.EventArgs e){
			CallDetail callDetail = (CallDetail)sender;

			if( ((callDetail.Type == CallType.In) && (rbtnAllCalls.Checked || rbtnReceivedCalls.Checked) ) ||
				((callDetail.Type == CallType.Out) && (rbtnAllCalls.Checked || rbtnDialedCalls.Checked) ) )
				lBoxCalls.ListContent.Add(sender);
		}

		private void callHistory_CallDetailRemoved(object sender, System.EventArgs e){
			lBoxCalls.ListContent.Remove(sender);
		}

		/// <summary>
		/// Removing with new delegates works because delegate equality compares target and method.
		/// </summary>
		private void frmCallsInOut_Closing(object sender, CancelEventArgs e){
			callHistory.EvtNewCallHistory -= new System.EventHandler(this.callHistory_NewCallDetail);
			callHistory.EvtCallHistoryRemove -= new System.EventHandler(this.callHistory_CallDetailRemoved);
		}

		/// <summary>
		/// All three radio buttons share this handler. A switch fires it for both the button that
		/// loses the check and the one that gains it, so the list may be rebuilt twice, each time
		/// for whichever button is checked. The last branch covers Received.
		/// </summary>
		private void rbtnAllCalls_CheckedChanged(object sender, System.EventArgs e)
		{
			if(rbtnAllCalls.Checked){
				lBoxCalls.ListContent.Clear();
				foreach(CallDetail callDetail in callHistory.Items)				
					lBoxCalls.ListContent.Add(callDetail);
			}
			else if(rbtnDialedCalls.Checked){
				lBoxCalls.ListContent.Clear();
				foreach(CallDetail callDetail in callHistory.Items){
					if(callDetail.Type == CallType.Out)
						lBoxCalls.ListContent.Add(callDetail);
				}
			}
			else{
				lBoxCalls.ListContent.Clear();
				foreach(CallDetail callDetail in callHistory.Items){
					if(callDetail.Type == CallType.In)
						lBoxCalls.ListContent.Add(callDetail);
				}
			}
		}

		/// <summary>
		/// Checking the box creates and shows a details form owned by this one; unchecking closes,
		/// disposes and clears it. If the reference is already null, the exception is caught and
		/// logged.
		/// </summary>
		private void chkDetails_CheckedChanged(object sender, System.EventArgs e)
		{
			try{
				if(chkDetails.Checked){
					frmCallDetails = new CallDetailsForm();
					frmCallDetails.ShadowColor = this.ShadowColor;
					frmCallDetails.BorderColorActive = true;
					frmCallDetails.Owner = this;
					frmCallDetails.TopMost = this.TopMost;
					// ClientRectangle.X is 0, so the client point is (-PanelLocation.X, Height -
					// PanelLocation.Y - 1). With PanelLocation (10, 20) and a height of 300 that
					// is (-10, 279), which is then converted to screen coordinates.
					Point Location = this.PointToScreen(new Point(this.ClientRectangle.X - this.PanelLocation.X, this.ClientRectangle.Height - (this.PanelLocation.Y + 1)));
					frmCallDetails.Location = Location;
					frmCallDetails.Show();
				}
				else{
					frmCallDetails.Close();
					frmCallDetails.Dispose();
					frmCallDetails = null;
				}
			}
			catch(Exception ex){
				ErrorLogger.Write(classErrorLog + ":chkDetails_CheckedChanged",
					ex.Message + "\r\n" + ex.Source+ "\r\n" + ex.StackTrace, true);
			}
		}

        private static string classErrorLog = "Softphone";
	}
}

/*
 * Runs a small panel window whose two skinned check boxes each open a child window beneath it: a
 * calls window or an addresses window. Each check box handler first unchecks the other box if that
 * window exists, so opening one closes the other. A window is created, placed and shown when its
 * box is checked, and closed, disposed and set to null when the box is unchecked or the panel
 * closes. The overrides pass values from the base class to each child that exists, and
 * SetChildrenTopMost passes the topmost state down.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using B;

namespace AddressBookUi
{
	[Author("Jordan Hale")]
    public class LeftPanelForm : BasePanelForm
	{
		private CallsInOutForm callsForm;
        private AddressesForm addressesForm;
        /// <summary>
        /// Distance from the window's outer top-left to its client origin. It is recomputed before
        /// each child window is placed.
        /// </summary>
        private System.Drawing.Point formOffset;
        public LeftPanelForm()
		{
			callsForm = null;
			addressesForm = null;
			formOffset = System.Drawing.Point.Empty;
			// TranslateLabels reads this.Controls, so it must run after InitializeComponent has
			// added the check boxes.
			this.InitializeComponent();
			base.D(DpiHelper.GetScale());
			TranslateLabels();
		}

        /// <summary>
        /// When both windows are visible, the addresses window wins. The calls case gives an array
        /// of 1 + A().Length slots with the window's handle first. If neither window is visible,
        /// the array is empty.
        /// </summary>
        public IntPtr[] GetChildHandles()
        {
            IntPtr[] h;

            if (addressesForm != null && addressesForm.Visible)
            {
                h = new IntPtr[1];
                h[0] = addressesForm.Handle;
                return h;
            }
            else if (callsForm != null && callsForm.Visible)
            {
                h = new IntPtr[1 + callsForm.A().Length];
                h[0] = callsForm.Handle;
                if (callsForm.A().Length > 0)
                {
                    h[1] = callsForm.A()[0];
                }
                return h;
            }

            h = new IntPtr[0];
            return h;
        }

		private void TranslateLabels()
		{
			// Only direct children whose exact type is SkinnedCheckBox are matched, and each one's
			// text is looked up by its Name.
			foreach(Control control in this.Controls)
			{
				if(control.GetType()==typeof(SkinnedCheckBox))
				{
					((SkinnedCheckBox)control).F(Localizer.Translate(control.Name));
				}
			}
		}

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

		#region Windows Form Designer generated code

		private System.ComponentModel.Container components = null;

        private SkinnedCheckBox chkCallsHistory;
        private SkinnedCheckBox chkAddresses;

		private void InitializeComponent()
		{
			this.chkCallsHistory = new SkinnedCheckBox();
            this.chkAddresses = new SkinnedCheckBox();
			this.SuspendLayout();
			// 
			// chkCallsHistory
			// 
            this.chkCallsHistory.a(Color.Empty);
			this.chkCallsHistory.E(true);
            this.chkCallsHistory.Location = new System.Drawing.Point(44, 18);
			this.chkCallsHistory.Name = "chkCallsHistory";
			this.chkCallsHistory.Size = new Size(77, 14);
            this.chkCallsHistory.D(AllaVik.Skins.SkinType.Sky);
			this.chkCallsHistory.TabIndex = 29;
			this.chkCallsHistory.Tag = "1";
			this.chkCallsHistory.F("");
			this.chkCallsHistory.b(true);
			this.chkCallsHistory.CheckedChanged += new EventHandler(chkCallsHistory_CheckedChanged);
			// 
			// chkAddresses
			// 
            this.chkAddresses.a(Color.Empty);
			this.chkAddresses.E(true);
            this.chkAddresses.Location = new System.Drawing.Point(164, 18);
			this.chkAddresses.Name = "chkAddresses";
			this.chkAddresses.Size = new Size(77, 14);
            this.chkAddresses.D(AllaVik.Skins.SkinType.Sky);
			this.chkAddresses.TabIndex = 29;
			this.chkAddresses.Tag = "1";
			this.chkAddresses.F("");
			this.chkAddresses.b(true);
			this.chkAddresses.CheckedChanged += new EventHandler(chkAddresses_CheckedChanged);
			// 
			// frmLeftPanel
			//
            this.a(Color.Red);
			this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = SystemColors.Control;
			this.ClientSize = new Size(281, 34);
			this.ControlBox = true;
			this.Controls.Add(this.chkAddresses);
			this.Controls.Add(this.chkCallsHistory);
			this.Name = "frmLeftPanel";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Each child that exists is given base.A() before the base handling runs.
		/// </summary>
		public override void C(EventArgs e)
		{
			if(callsForm != null)
			{
                callsForm.a(base.A());
            }
			if(addressesForm != null)
			{
                addressesForm.a(base.A());
            }
			base.C(e);
		}

		public override void f(EventArgs e)
		{
			if(callsForm != null)
			{
                callsForm.G(base.G());
			}
			if(addressesForm != null)
			{
                addressesForm.G(base.G());
			}
			base.f(e);
		}
		
		/// <summary>
		/// If the base returns false and the calls window exists, its answer is returned and the
		/// addresses window is not asked.
		/// </summary>
		public override bool F()
		{
			bool retValue = base.F();
			
			if(!retValue && callsForm != null)
			{
				return callsForm.IsActiveWindow();
			}
			
			if(!retValue && addressesForm != null)
			{
				return addressesForm.F();
			}
			
			return retValue;
		}
		
		/// <summary>
		/// Children are closed and disposed before the base closing. Each one repaints the panel
		/// and then blocks the UI thread for 100 ms.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e) 
		{
			if(callsForm != null)
			{
				callsForm.Close();
				callsForm.Dispose();
				callsForm = null;
	
				this.Refresh();
				System.Threading.Thread.Sleep(100);
			}
			
			if(addressesForm != null)
			{
				addressesForm.Close();
                addressesForm.Dispose();
				addressesForm = null;
	
				this.Refresh();
				System.Threading.Thread.Sleep(100);
			}
			
			base.OnClosing(e);

		}
		
		/// <summary>
		/// Not calling base skips the base handling, and the MouseMove event is not raised for this
		/// form.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
		}

        #region Properties
		
		public bool GetTopMost()
		{
			return this.TopMost;
		}
		
		public void SetChildrenTopMost(bool value)
		{
			if(callsForm != null)
			{
				callsForm.SetTopMost(value);
			}
			
			if(addressesForm != null)
			{
				addressesForm.A(value);
			}
			
			this.TopMost = value;
		}
		#endregion
		
		#region Events
		
		private void chkCallsHistory_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// Setting Checked to false runs chkAddresses_CheckedChanged at once. That handler
				// sees callsForm still null, so it only closes the addresses window.
				if(addressesForm != null)
				{
                    this.chkAddresses.Checked = false;
                    this.Refresh();
					System.Threading.Thread.Sleep(300);
				}
				
				if(this.chkCallsHistory.Checked)
				{
					callsForm = new CallsInOutForm();
					callsForm.a(base.A());					
                    callsForm.b(true);

                    // Example: a window at (100,200) with its client origin at screen (104,230)
                    // gives formOffset (4,30).
                    formOffset = PointToScreen(new Point(0, 0));
                    formOffset.Offset(-Left, -Top);

					callsForm.Owner = this;
					callsForm.SetTopMost(this.GetTopMost());
					
					// With client height 34 and formOffset.Y 30, the client point is (19, 3). For
					// the window above, that becomes screen (123,233).
					Point p = PointToScreen(new Point(ClientRectangle.X + 19, ClientRectangle.Height - (formOffset.Y + 1)));

                    callsForm.Location = p;
					callsForm.Show();
				}
				else
				{
					callsForm.Close();
					callsForm.Dispose();
					callsForm = null;
				}
			}
			catch(Exception ex)
			{
				// Errors are logged with their message, source and stack trace and are not
				// rethrown, so the box keeps its new state.
				ErrorLogger.A(AppName + ":chkCallsHistory_CheckedChanged", ex.Message + "\r\n" + ex.Source+ "\r\n" + ex.StackTrace,true);
			}
		}
		
		private void chkAddresses_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if(callsForm != null)
				{
					this.chkCallsHistory.Checked = false;
					this.Refresh();
					System.Threading.Thread.Sleep(300);
				}
				
				if(this.chkAddresses.Checked)
				{
					addressesForm = new AddressesForm();
					addressesForm.a(base.A());
                    addressesForm.b(true);
					
					formOffset = PointToScreen(new Point(0,0));
					formOffset.Offset(-Left, -Top);

                    addressesForm.Owner = this;
					addressesForm.A(this.GetTopMost());
					
					Point p = PointToScreen(new Point(ClientRectangle.X + 19, ClientRectangle.Height - (formOffset.Y + 1)));

					addressesForm.Location = p;
					addressesForm.Show();
				}
				else
				{
					addressesForm.Close();
					addressesForm.Dispose();
					addressesForm = null;
				}
			}
			catch(Exception ex)
			{
				ErrorLogger.A(AppName + ":chkAddresses_CheckedChanged", ex.Message + "\r\n" + ex.Source+ "\r\n" + ex.StackTrace, true);
			}
		}
		#endregion
		
		#region Methods
		
		/// <summary>
		/// The change goes through chkAddresses_CheckedChanged, which also closes the calls window.
		/// </summary>
		public void CheckAddresses()
		{
			if(addressesForm == null)
            {
                this.chkAddresses.Checked = true;
            }
		}
		
		public void UncheckAddresses()
		{
			if(addressesForm != null)
            {
                this.chkAddresses.Checked = false;
            }
		}
		
		/// <summary>
		/// This reports whether the form object exists, not whether it is visible.
		/// </summary>
		public bool IsAddressesOpen()
		{
			if(addressesForm == null)
			{
				return false;
			}
			
			return true;
		}
		#endregion
		
		/// <summary>
		/// Used as the prefix of the source name passed to ErrorLogger.
		/// </summary>
		private static string AppName = "Softphone";
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace AddressBookUi
{
	/// <summary>
	/// The call history and the address book: chkExpandLeft shows and hides the left panel
	/// beside the window, btnPhoneBook opens and closes its address book; the panels follow
	/// the window when it moves.
	/// </summary>
	public partial class CallHistoryFactory
	{
		private LeftPanelForm leftPanel;

		partial void InitializeCallHistory()
		{
			chkExpandLeft.CheckedChanged += new EventHandler(this.chkExpandLeft_CheckedChanged);
			btnPhoneBook.Click += new EventHandler(this.btnPhoneBook_Click);
			this.Load += new EventHandler(this.CallHistory_Load);
			this.LocationChanged += new EventHandler(this.CallHistory_LocationChanged);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CallHistory_Closing);
		}

		/// <summary>
		/// The left panel's place: against the window's left edge, its top level with the
		/// chkExpandLeft tab.
		/// </summary>
		private Point LeftPanelLocation()
		{
			return new Point(this.Left - leftPanel.Width, this.Top + chkExpandLeft.Top);
		}

		/// <summary>
		/// The skin lays the chkExpandLeft tab out hidden and btnPhoneBook disabled; both come
		/// to life once the window has its skin.
		/// </summary>
		private void CallHistory_Load(object sender, EventArgs e)
		{
			chkExpandLeft.Visible = true;
			btnPhoneBook.Enabled = true;
		}

		private void chkExpandLeft_CheckedChanged(object sender, EventArgs e)
		{
			if (chkExpandLeft.Checked)
			{
				if (leftPanel != null)
					return;
				leftPanel = new LeftPanelForm();
				if (!GetLightColor().IsEmpty)
					leftPanel.SetLightColor(GetLightColor());
				leftPanel.Owner = this;
				leftPanel.SetChildrenTopMost(this.TopMost);
				leftPanel.Location = LeftPanelLocation();
				leftPanel.Show();
			}
			else if (leftPanel != null)
			{
				leftPanel.Close();
				leftPanel.Dispose();
				leftPanel = null;
			}
		}

		/// <summary>
		/// Opens the address book beside the window, or closes it when it is open.
		/// </summary>
		private void btnPhoneBook_Click(object sender, EventArgs e)
		{
			if (leftPanel != null && leftPanel.IsAddressesOpen())
			{
				leftPanel.UncheckAddresses();
				return;
			}
			chkExpandLeft.Checked = true;
			leftPanel.CheckAddresses();
		}

		/// <summary>
		/// The left panel moves with the window; the panels it shows move with it.
		/// </summary>
		private void CallHistory_LocationChanged(object sender, EventArgs e)
		{
			if (leftPanel != null)
				leftPanel.Location = LeftPanelLocation();
		}

		private void CallHistory_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			chkExpandLeft.Checked = false;
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;
using B;
using SkinnedControls;

namespace AddressBookUi
{
	/// <summary>
	/// Preferences: chkPreferences opens the dialog; the window keeps the Application tab's
	/// transparency, light colour, always-on-top and start-hidden choices from run to run.
	/// </summary>
	public partial class CallHistoryFactory
	{
		partial void InitializePreferences()
		{
			chkPreferences.Click += new EventHandler(this.chkPreferences_Click);
			SetOpacity((double)(1.0F - (((float)DpiHelper.Transparency()) / 100.0F)));
			SetLightColor(DpiHelper.LightColor());
			this.TopMost = DpiHelper.AlwaysOnTop();
			if (DpiHelper.StartHidden())
				this.WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// Opens Preferences over the window; the box stays checked while it is open. An account
		/// changed there logs in again.
		/// </summary>
		private void chkPreferences_Click(object sender, EventArgs e)
		{
			string account = SoftphoneSettings.AuthorizationUsername;
			// The password setter keeps its first characters in LastRunHash (in memory).
			string password = SoftphoneSettings.LastRunHash;
			chkPreferences.Checked = true;
			using (PreferencesForm preferences = new PreferencesForm())
			{
				preferences.Location = new Point(this.Left + (this.Width - preferences.Width) / 2, this.Top + (this.Height - preferences.Height) / 2);
				preferences.ShowDialog(this);
			}
			chkPreferences.Checked = false;
			if (SoftphoneSettings.AuthorizationUsername != account || SoftphoneSettings.LastRunHash != password)
			{
				lblMyNumber.Text = Localizer.Translate("YourNumber") + " " + SoftphoneSettings.AuthorizationUsername;
				LogIn();
			}
		}
	}
}

using System;
using System.Windows.Forms;
using B;

namespace AddressBookUi
{
	/// <summary>
	/// The main window (frmSoftphone), and the keeper of the call history.
	/// </summary>
	public class CallHistoryFactory : BasePanelForm
	{
		private static global::e.CallHistoryManager callHistory = new global::e.CallHistoryManager();

		public CallHistoryFactory()
		{
			this.Name = "frmSoftphone";
			this.Text = Localizer.Translate("AppName");
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Shown += new EventHandler(this.CallHistoryFactory_Shown);
		}

		public static global::e.CallHistoryManager GetInstance()
		{
			return callHistory;
		}

		/// <summary>
		/// Closes the window; may be called from another thread.
		/// </summary>
		public void L()
		{
			if (this.IsDisposed)
				return;
			if (this.InvokeRequired)
				this.BeginInvoke(new MethodInvoker(this.Close));
			else
				this.Close();
		}

		public void SetOpacity(double value)
		{
			this.Opacity = value;
		}

		private void CallHistoryFactory_Shown(object sender, EventArgs e)
		{
			// The splash stays up until the main window shows; its own thread closes it.
			if (Launcher.Splash != null)
				Launcher.Splash.BeginInvoke(new MethodInvoker(Launcher.Splash.Close));
		}
	}
}

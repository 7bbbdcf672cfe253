namespace AddressBookUi
{
	using System.Windows.Forms;
	using System.Threading;
	
	[Author("Valdetec Dorvalia")]
	public class ProgressSplash
	{
		private DownloadingForm downloadingForm;
		private Thread splashThread;
		private AutoResetEvent closeEvent = new AutoResetEvent(false);	
		private bool isShown=false;
		
		public ProgressSplash()
		{
		}

		public void Start()
		{
			// The splash form is created, shown and closed on its own thread, so it lives in that
			// thread's handle context and paints without a message loop.
			splashThread = new Thread(new ThreadStart(this.ShowSplash));
			splashThread.Start();
		}

		public void Stop()
		{
			// A call made before the splash thread sets isShown does nothing, so the splash then
			// stays until a later call.
			if (isShown)
			{
				closeEvent.Set();
			}
		}

		private void ShowSplash()
		{
            // WorkingArea excludes the taskbar, so the form sits in the bottom-right corner just
            // above it.
            System.Drawing.Rectangle desktop = Screen.PrimaryScreen.WorkingArea;
            downloadingForm = new DownloadingForm();
            downloadingForm.Location = new System.Drawing.Point(desktop.Right - downloadingForm.Width, desktop.Bottom - downloadingForm.Height);
            downloadingForm.TopMost = true;
			downloadingForm.Show();
			downloadingForm.Refresh();
			// Mono paints a window from its queued messages (Windows paints in Refresh): they are
			// handled once here, as this thread has no message loop.
			Application.DoEvents();
			isShown =true;
			// Blocks this thread until Stop signals; only this thread touches the form, so it is
			// also the one that closes it.
			closeEvent.WaitOne();
			downloadingForm.Close();
			downloadingForm.Dispose();
			downloadingForm = null;
			isShown = false;
		}
	}
}

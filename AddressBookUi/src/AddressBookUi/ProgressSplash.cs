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
			// thread's handle context and that thread pumps its messages.
			splashThread = new Thread(new ThreadStart(this.ShowSplash));
			splashThread.Start();
		}

		public void Stop()
		{
			// A call made before the splash thread sets isShown stays signalled on the event, so the
			// splash closes as soon as it has been shown.
			if (splashThread != null)
			{
				closeEvent.Set();
				splashThread = null;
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
			// handled here once before the loop below takes over.
			Application.DoEvents();
			isShown =true;
			// Pumps this thread's messages until Stop signals; only this thread touches the form, so it is
			// also the one that closes it.
			while (!closeEvent.WaitOne(50))
			{
				Application.DoEvents();
			}
			downloadingForm.Close();
			downloadingForm.Dispose();
			downloadingForm = null;
			isShown = false;
		}
	}
}

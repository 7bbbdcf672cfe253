using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AddressBookUi;
using AutoUpdate;
using Xunit;

namespace Softphone.Tests.LiveUpdate
{
	/// <summary>
	/// While an update the user accepted is downloaded and applied, the downloading picture
	/// (ProgressSplash showing DownloadingForm) sits above the taskbar in the bottom-right corner
	/// of the screen; it goes when the update's progress window is closed.
	/// </summary>
	[Collection("LiveUpdate")]
	public class DownloadingSplashTests
	{
		/// <summary>
		/// Polls Application.OpenForms up to tries times, 50 ms apart, so the default 400 tries
		/// wait about 20 s. It returns null if no ready form of type T shows in that time.
		/// </summary>
		private static Form Open<T>(Func<Form, bool> ready, int tries = 400) where T : Form
		{
			for (int i = 0; i < tries; i++)
			{
				try
				{
					// Enumerating throws InvalidOperationException when another thread opens or
					// closes a form meanwhile, so that pass is dropped and retried after the
					// pause.
					foreach (Form form in Application.OpenForms)
						if (form is T && ready(form))
							return form;
				}
				catch (InvalidOperationException)
				{
				}
				Thread.Sleep(50);
			}
			return null;
		}

		/// <summary>
		/// One-try checks up to 100 times with a 50 ms pause between them: true once no form of
		/// type T is open, false after about 5 s.
		/// </summary>
		private static bool Gone<T>() where T : Form
		{
			for (int i = 0; i < 100; i++)
			{
				if (Open<T>(f => true, 1) == null)
					return true;
				Thread.Sleep(50);
			}
			return false;
		}

		private static void Click(Form form, string button)
		{
			// The form belongs to the check thread, so the click has to run there through Invoke.
			form.Invoke(new MethodInvoker(() => ((Button)form.Controls.Find(button, true)[0]).PerformClick()));
		}

		[Fact]
		public void TheDownloadingPictureShowsWhileTheUpdateIsAppliedAndGoesAfter()
		{
			string note = "LiveUpdateSplash" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt";
			string installed = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), note);
			using (UpdateSite site = new UpdateSite())
			{
				site.Publish(@"{\rtf1\ansi Fixes the ring tone.\par}", note, "installed by update");
				AutoUpdater updater = new AutoUpdater();
				// The update dialogs run on this thread. It needs STA for Windows Forms and is a
				// background thread so that a stuck check cannot keep the test process alive.
				Thread check = new Thread(delegate() { updater.CheckForUpdates(true); });
				check.IsBackground = true;
				check.SetApartmentState(ApartmentState.STA);
				check.Start();
				Form progress = null;
				try
				{
					Form prompt = Open<UpdatePromptForm>(f => f.Visible && f.IsHandleCreated);
					Assert.NotNull(prompt);
					Click(prompt, "BOk");

					Form splash = Open<DownloadingForm>(f => f.Visible);
					Assert.NotNull(splash);
					Rectangle desktop = Screen.PrimaryScreen.WorkingArea;
					Assert.Equal(new Point(desktop.Right - splash.Width, desktop.Bottom - splash.Height), splash.Location);
					Assert.True(splash.TopMost);

					progress = Open<UpdateProgressForm>(f => f.Visible && f.IsHandleCreated
						&& (bool)f.Invoke(new Func<bool>(() => ((UpdateProgressForm)f).CancelButton.Text == Localizer.Translate("Continue"))));
					Assert.NotNull(progress);
					// The picture must be the same window and still up while the progress window
					// shows Continue.
					Assert.Same(splash, Open<DownloadingForm>(f => f.Visible));
					Click(progress, "BCancel");
					Assert.True(check.Join(20000));
					Assert.True(Gone<DownloadingForm>());
				}
				finally
				{
					// This runs only if an assertion failed while the check was waiting in the
					// progress dialog: cancelling that dialog lets CheckForUpdates return, so the
					// Join below can end.
					if (check.IsAlive && progress != null)
						progress.BeginInvoke(new MethodInvoker(delegate { progress.DialogResult = DialogResult.Cancel; }));
					check.Join(20000);
					File.Delete(installed);
				}
			}
		}

		[Fact]
		public void AStopRightAfterTheStartStillTakesThePictureAway()
		{
			ProgressSplash splash = new ProgressSplash();
			splash.Start();
			splash.Stop();
			try
			{
				// The splash thread shows the picture after the Stop: it must still go.
				Thread.Sleep(2000);
				Assert.True(Gone<DownloadingForm>());
			}
			finally
			{
				splash.Stop();
			}
		}
	}
}

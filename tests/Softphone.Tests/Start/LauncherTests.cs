using System;
using System.IO;
using System.Reflection;
using System.Threading;
using AddressBookUi;
using B;
using Xunit;

namespace Softphone.Tests.Start
{
	public class LauncherTests
	{
		[Fact]
		public void StartShowsMainWindowAndClosingItEndsTheProgram()
		{
			TestProgram.StoreAccount();
			// The old log is removed so that the AppStart entry checked at the end comes from this
			// run.
			if (File.Exists(ErrorLogger.LogPath()))
				File.Delete(ErrorLogger.LogPath());
			// Main is private and static, so it is reached through reflection.
			MethodInfo main = typeof(Launcher).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			Thread thread = new Thread(delegate() { main.Invoke(null, null); });
			// Windows Forms needs a single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();

			CallHistoryFactory form = null;
			// Waits up to 200 × 100 ms = 20 s for the main window to appear.
			for (int i = 0; i < 200 && (form == null || !form.Visible); i++)
			{
				Thread.Sleep(100);
				form = Launcher.GetActiveForm();
			}
			Assert.NotNull(form);
			Assert.True(form.Visible);
			Assert.Equal("frmSoftphone", form.Name);
			// The splash must hide within 50 × 100 ms = 5 s.
			for (int i = 0; i < 50 && Launcher.Splash.Visible; i++)
				Thread.Sleep(100);
			Assert.False(Launcher.Splash.Visible);

			form.L();
			Assert.True(thread.Join(20000), "Main did not return after the main window closed");
			Assert.Contains(Localizer.Translate("AppStart"), File.ReadAllText(ErrorLogger.LogPath()));
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AddressBookUi;
using AutoUpdate;
using SkinnedControls;
using Xunit;

namespace Softphone.Tests.LiveUpdate
{
	/// <summary>
	/// The update dialogs are windows of the whole test process and the tests change the update
	/// settings, so they run alone.
	/// </summary>
	[CollectionDefinition("LiveUpdate", DisableParallelization = true)]
	public class LiveUpdateCollection
	{
	}

	/// <summary>
	/// The live update as the LiveUpdate thread runs it (AutoUpdater.CheckForUpdates, the check
	/// MonitorForUpdates makes a minute after the start or on RequestCheck), against the web
	/// server stand-in; the test answers the dialogs as a user would.
	/// </summary>
	[Collection("LiveUpdate")]
	public class LiveUpdateTests
	{
		// The files the test packages install beside the program (which, under the test runner,
		// is the test host): named for this run alone.
		private static readonly string Note = "LiveUpdateNote" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt";

		private static string ProgramFolder()
		{
			return Path.GetDirectoryName(Application.ExecutablePath);
		}

		/// <summary>
		/// Runs one check as the LiveUpdate thread does, on a background STA thread that owns the
		/// dialogs it opens.
		/// </summary>
		private static Thread Check(AutoUpdater updater)
		{
			Thread thread = new Thread(delegate() { updater.CheckForUpdates(true); });
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			return thread;
		}

		/// <summary>
		/// Copies the open forms. When another thread opens or closes a form during the copy,
		/// enumeration throws, and the copy starts over.
		/// </summary>
		private static List<Form> OpenForms()
		{
			while (true)
			{
				try
				{
					List<Form> forms = new List<Form>();
					foreach (Form form in Application.OpenForms)
						forms.Add(form);
					return forms;
				}
				catch (InvalidOperationException)
				{
				}
			}
		}

		/// <summary>
		/// Waits up to 400 × 50 ms, about 20 s, for a visible T with a handle for which ready is
		/// true. ready runs on the form's own thread because it reads controls. On timeout, the
		/// message gives the update server and the installed level.
		/// </summary>
		private static T WaitFor<T>(Func<T, bool> ready) where T : Form
		{
			for (int i = 0; i < 400; i++)
			{
				foreach (Form form in OpenForms())
				{
					T found = form as T;
					if (found != null && found.Visible && found.IsHandleCreated && (bool)found.Invoke(new Func<bool>(() => ready(found))))
						return found;
				}
				Thread.Sleep(50);
			}
			throw new TimeoutException(typeof(T).Name + " did not show (update server " + SoftphoneSettings.UpdateAddress
				+ ", installed update " + SoftphoneSettings.UpgradeLevel + ")");
		}

		private static void Click(Form form, string button)
		{
			form.Invoke(new MethodInvoker(() => ((Button)form.Controls.Find(button, true)[0]).PerformClick()));
		}

		/// <summary>
		/// Waits for the update steps to end on "Continue", reads them and presses Continue.
		/// </summary>
		private static string[] Continue()
		{
			// The button turns into "Continue" once the last step is listed.
			UpdateProgressForm progress = WaitFor<UpdateProgressForm>(f => f.CancelButton.Text == Localizer.Translate("Continue"));
			string[] steps = (string[])progress.Invoke(new Func<string[]>(delegate
			{
				List<string> items = new List<string>();
				foreach (object item in progress.ProgressListBox.Items)
					items.Add(item.ToString());
				return items.ToArray();
			}));
			Click(progress, "BCancel");
			return steps;
		}

		/// <summary>
		/// Ends a check that a failed assertion left waiting in a dialog.
		/// </summary>
		private static void Finish(Thread check)
		{
			// Gives up after 100 rounds of 100 ms. Every round cancels each update dialog again,
			// because the check may open the next one after the last was closed.
			for (int i = 0; i < 100 && check.IsAlive; i++)
			{
				foreach (Form form in OpenForms())
				{
					if (form is UpdatePromptForm || form is UpdateDetailsForm || form is UpdateProgressForm)
						form.BeginInvoke(new MethodInvoker(delegate { form.DialogResult = DialogResult.Cancel; form.Close(); }));
				}
				check.Join(100);
			}
		}

		[Fact]
		public void OkDownloadsAndAppliesTheUpdate()
		{
			string installed = Path.Combine(ProgramFolder(), Note);
			using (UpdateSite site = new UpdateSite())
			{
				site.Publish(@"{\rtf1\ansi Fixes the ring tone.\par}", Note, "installed by update");
				AutoUpdater updater = new AutoUpdater();
				Thread check = Check(updater);
				try
				{
					Click(WaitFor<UpdatePromptForm>(f => true), "BOk");
					string[] steps = Continue();
					Assert.True(check.Join(20000));

					Assert.Equal(new string[] {
						Localizer.Format("AU_Downloading", Application.ProductVersion.Substring(0, 4) + site.Next),
						Localizer.Translate("AU_Package_DumpHD"),
						Localizer.Translate("AU_Uncompressing"),
						Localizer.Translate("AU_Security_Validate"),
						Localizer.Translate("AU_Unpacking_Patching"),
						"Update note: preparing",
						"Update note: installed",
						Localizer.Translate("AU_Update_Success") }, steps);
					Assert.Equal("installed by update", File.ReadAllText(installed));
					Assert.Equal(site.Next, SoftphoneSettings.UpgradeLevel);
					// Applying the update leaves no updates folder behind.
					Assert.False(Directory.Exists(Path.Combine(ProgramFolder(), "updates")));
					// The LiveUpdate thread hands this to Launcher.RunMain, which restarts the program with "update".
					Assert.True(updater.Finished);
				}
				finally
				{
					Finish(check);
					File.Delete(installed);
				}
			}
		}

		[Fact]
		public void DetailsShowTheDetailsTextAndNoLeavesEverythingAsItWas()
		{
			using (UpdateSite site = new UpdateSite())
			{
				site.Publish(@"{\rtf1\ansi Fixes the ring tone.\par}", Note, "installed by update");
				AutoUpdater updater = new AutoUpdater();
				Thread check = Check(updater);
				try
				{
					Click(WaitFor<UpdatePromptForm>(f => true), "BDetailsYes");
					UpdateDetailsForm details = WaitFor<UpdateDetailsForm>(f => true);
					Assert.Contains("Fixes the ring tone.", (string)details.Invoke(new Func<string>(() => details.AutoUpdateLog.Text)));
					Click(details, "BNoLater");
					Assert.True(check.Join(20000));

					Assert.False(File.Exists(Path.Combine(ProgramFolder(), Note)));
					// The level stays one below the published update, Next - 1, so nothing was
					// installed.
					Assert.Equal(site.Next - 1, SoftphoneSettings.UpgradeLevel);
					Assert.False(updater.Finished);
				}
				finally
				{
					Finish(check);
				}
			}
		}

		[Fact]
		public void NoUpdateOnTheServerOrNoServerAsksNothing()
		{
			using (UpdateSite site = new UpdateSite())
			{
				// Round 0 has a server with nothing published. Round 1 has no server at all.
				// Neither may ask the user anything.
				for (int round = 0; round < 2; round++)
				{
					if (round == 1)
						site.StopServer();
					AutoUpdater updater = new AutoUpdater();
					Thread check = Check(updater);
					try
					{
						Assert.True(check.Join(20000), "the check asked something");
						Assert.DoesNotContain(OpenForms(), f => f is UpdatePromptForm);
						Assert.Equal(site.Next - 1, SoftphoneSettings.UpgradeLevel);
						Assert.False(updater.Finished);
					}
					finally
					{
						Finish(check);
					}
				}
			}
		}

		[Fact]
		public void AFileThatCannotBeWrittenRollsTheUpdateBack()
		{
			string installed = Path.Combine(ProgramFolder(), Note);
			// Substring(14) removes "LiveUpdateNote" and keeps the run's suffix:
			// "LiveUpdateNote1a2b3c4d.txt" gives "LiveUpdateBlocked1a2b3c4d.txt".
			string blocked = Path.Combine(ProgramFolder(), "LiveUpdateBlocked" + Note.Substring(14));
			File.WriteAllText(installed, "before the update");
			// A folder with the second file's name means that file cannot be written, so the note
			// written first must be put back.
			Directory.CreateDirectory(blocked);
			using (UpdateSite site = new UpdateSite())
			{
				site.Publish(@"{\rtf1\ansi Two files.\par}", Note, "installed by update", Path.GetFileName(blocked), "cannot replace a folder");
				AutoUpdater updater = new AutoUpdater();
				Thread check = Check(updater);
				try
				{
					Click(WaitFor<UpdatePromptForm>(f => true), "BOk");
					string[] steps = Continue();
					Assert.True(check.Join(20000));

					Assert.Contains("Update note: preparing", steps);
					Assert.Equal(Localizer.Translate("AU_Unpack_Rollback"), steps[steps.Length - 1]);
					Assert.Equal("before the update", File.ReadAllText(installed));
					Assert.Equal(site.Next - 1, SoftphoneSettings.UpgradeLevel);
					Assert.False(updater.Finished);
				}
				finally
				{
					Finish(check);
					File.Delete(installed);
					Directory.Delete(blocked);
				}
			}
		}

		[Fact]
		public void ADamagedPackageStopsTheUpdateAndSaysTheUncompressFailed()
		{
			using (UpdateSite site = new UpdateSite())
			{
				site.Publish(@"{\rtf1\ansi Fixes the ring tone.\par}", Note, "installed by update");
				// Replaces the published package for update Next with text that is not an archive.
				File.WriteAllText(Path.Combine(Path.GetTempPath(), site.UpdateName, site.Next + ".zip"), "not a zip archive");
				AutoUpdater updater = new AutoUpdater();
				Thread check = Check(updater);
				try
				{
					Click(WaitFor<UpdatePromptForm>(f => true), "BOk");
					// The fourth line is the one that follows "AU_Uncompressing". After a short
					// pause it must be the failure message, not a repeat of the step.
					UpdateProgressForm progress = WaitFor<UpdateProgressForm>(f => f.ProgressListBox.Items.Count == 4);
					Thread.Sleep(500);
					string last = (string)progress.Invoke(new Func<string>(() => progress.ProgressListBox.Items[3].ToString()));
					Assert.Equal(Localizer.Translate("AU_Uncompress_Failed"), last);
					Assert.NotEqual(Localizer.Translate("AU_Uncompressing"), last);
					Click(progress, "BCancel");
					Assert.True(check.Join(20000));
					Assert.Equal(site.Next - 1, SoftphoneSettings.UpgradeLevel);
					Assert.False(File.Exists(Path.Combine(ProgramFolder(), Note)));
				}
				finally
				{
					Finish(check);
				}
			}
		}
	}
}

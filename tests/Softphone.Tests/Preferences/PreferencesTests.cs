using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using AddressBookUi;
using Microsoft.CSharp;
using Microsoft.Win32;
using SkinnedControls;
using Softphone.Tests.Account;
using Xunit;

namespace Softphone.Tests.Preferences
{
	/// <summary>
	/// The Preferences dialog as the main window opens it: loading, OK, Cancel, the registry, the
	/// transparency, the device lists, the user name's rule and the buddy icon on the stand-in
	/// server. Each test puts back the settings it changes.
	/// </summary>
	public class PreferencesTests : IDisposable
	{
		/// <summary>
		/// The settings the tests change, read in the constructor and written back in Dispose.
		/// </summary>
		private readonly int transparency;
		private readonly bool alwaysOnTop;
		private readonly int holdInJitter;
		private readonly double speakerAgc;
		private readonly int speakerDevice;
		private readonly string ringTone;
		private readonly string server;
		private CallHistoryFactory main;

		/// <summary>
		/// An account is stored (else the main window asks for one), and the skin, whose strings
		/// give some settings their defaults, is beside the test host as it is beside the program.
		/// </summary>
		public PreferencesTests()
		{
			TestProgram.StoreAccount();
			// As the main window does: the program runs installed, its skin beside it.
			SoftphoneSettings.IsRegistered = true;
			transparency = SoftphoneSettings.Transparency;
			alwaysOnTop = SoftphoneSettings.AlwaysOnTop;
			holdInJitter = SoftphoneSettings.HoldInJitterBufferInMilliseconds;
			speakerAgc = SoftphoneSettings.SpeakerAgcLevel;
			speakerDevice = SoftphoneSettings.SpeakerAudioDeviceId;
			ringTone = SoftphoneSettings.RingTonePath;
			server = SoftphoneSettings.ConfigServerAddress;
			// The dialog asks the icon server for the user's icon: nothing answers here.
			SoftphoneSettings.ConfigServerAddress = "127.0.0.1:9/";
		}

		public void Dispose()
		{
			if (main != null)
			{
				main.Close();
				main.Dispose();
				// Clears Launcher's static main window so that a later test does not reach this
				// closed one.
				SetActiveForm(null);
			}
			SoftphoneSettings.Transparency = transparency;
			SoftphoneSettings.AlwaysOnTop = alwaysOnTop;
			SoftphoneSettings.HoldInJitterBufferInMilliseconds = holdInJitter;
			SoftphoneSettings.SpeakerAgcLevel = speakerAgc;
			SoftphoneSettings.SpeakerAudioDeviceId = speakerDevice;
			SoftphoneSettings.RingTonePath = ringTone;
			SoftphoneSettings.ConfigServerAddress = server;
		}

		[Fact]
		public void ChkPreferencesOpensTheFilledDialogAndOkSaves()
		{
			SoftphoneSettings.HoldInJitterBufferInMilliseconds = 120;
			SoftphoneSettings.AlwaysOnTop = false;
			bool shown = false;
			OpenFromMainWindow(delegate(PreferencesForm form)
			{
				shown = form.Visible;
				// NumericUpDown.Value is a decimal, hence 120m.
				Assert.Equal(120m, Field<NumericUpDown>(form, "holdInJitterUpDown").Value);
				Assert.Equal("alice", form.UserNameBox.Text);
				Field<NumericUpDown>(form, "holdInJitterUpDown").Value = 180;
				form.AlwaysOnTopCheck.Checked = true;
				form.UserNameBox.Text = "bob";
				Field<Button>(form, "okButton").PerformClick();
			});
			Assert.True(shown);
			Assert.Equal("bob", SoftphoneSettings.AuthorizationUsername);
			Assert.Equal(180, SoftphoneSettings.HoldInJitterBufferInMilliseconds);
			Assert.True(SoftphoneSettings.AlwaysOnTop);
			// OK applies Always on Top to the open main window at once, not only to the stored
			// setting.
			Assert.True(main.TopMost);
			Assert.False(Field<CheckBox>(main, "chkPreferences").Checked);
		}

		/// <summary>
		/// A new password is stored only when the confirmation that Apply or OK asks for repeats it.
		/// </summary>
		[Fact]
		public void NewPasswordIsStoredOnlyWhenItsConfirmationMatches()
		{
			// The first confirmation, on Apply, does not match and the second, on OK, does. Each
			// handler answers the next confirmation dialog in this order.
			using (Dialogs dialogs = new Dialogs()
				.Then<ConfirmPasswordForm>(confirm => { confirm.PasswordBox.Text = "other"; Dialogs.Click(confirm, "btnOK"); })
				.Then<ConfirmPasswordForm>(confirm => { confirm.PasswordBox.Text = "secret3"; Dialogs.Click(confirm, "btnOK"); }))
				OpenFromMainWindow(delegate(PreferencesForm form)
				{
					form.PasswordBox.Text = "secret2";
					Field<Button>(form, "applyButton").PerformClick();
					// The mismatch on Apply leaves the earlier password stored.
					Assert.Equal("secret", SoftphoneSettings.Password);
					form.PasswordBox.Text = "secret3";
					Field<Button>(form, "okButton").PerformClick();
				});
			Assert.Equal("secret3", SoftphoneSettings.Password);
		}

		[Fact]
		public void CancelKeepsTheStoredValues()
		{
			SoftphoneSettings.Transparency = 10;
			SoftphoneSettings.HoldInJitterBufferInMilliseconds = 120;
			OpenFromMainWindow(delegate(PreferencesForm form)
			{
				Field<TrackBar>(form, "transparencyTrackBar").Value = 50;
				Field<NumericUpDown>(form, "holdInJitterUpDown").Value = 300;
				Field<Button>(form, "cancelButton").PerformClick();
			});
			Assert.Equal(10, SoftphoneSettings.Transparency);
			Assert.Equal(120, SoftphoneSettings.HoldInJitterBufferInMilliseconds);
		}

		/// <summary>
		/// What OK stores is in the registry key, and a dialog opened afterwards (as after a
		/// restart) shows it again: the ring tone, the speaker device and a gain level.
		/// </summary>
		[Fact]
		public void SettingsSurviveInTheRegistry()
		{
			string wave = Path.Combine(Path.GetTempPath(), "PreferencesRing.wav");
			WriteWave(wave);
			// -1 is the "Default" entry, so the speaker device must change for this test to prove
			// anything.
			SoftphoneSettings.SpeakerAudioDeviceId = -1;
			OpenFromMainWindow(delegate(PreferencesForm form)
			{
				Call(form, "SetRingTone", wave);
				ComboBox speakers = Field<ComboBox>(form, "speakerDeviceCombo");
				speakers.SelectedIndex = speakers.FindStringExact("Stand-in Speaker");
				Field<NumericUpDown>(form, "speakerAgcLevelUpDown").Value = 1.5m;
				Field<Button>(form, "okButton").PerformClick();
			});
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SoftphoneSettings.RegistryKeyPath))
			{
				Assert.Equal(wave, key.GetValue("settings:RingTonePath"));
				Assert.Equal(0, key.GetValue("settings:SpeakerAudioDeviceID"));
			}
			using (PreferencesForm again = new PreferencesForm())
			{
				// The box shows only the file name, without folder or extension.
				Assert.Equal("PreferencesRing", Field<TextBox>(again, "ringToneBox").Text);
				Assert.Equal("Stand-in Speaker", Field<ComboBox>(again, "speakerDeviceCombo").Text);
				Assert.Equal(1.5m, Field<NumericUpDown>(again, "speakerAgcLevelUpDown").Value);
			}
		}

		/// <summary>
		/// The gain levels' default (0.8) is read back under a culture whose decimal mark is a comma.
		/// </summary>
		[Fact]
		public void AgcLevelsReadTheirDefaultUnderACommaCulture()
		{
			string[] names = { "settings:SpeakerAGCLevel", "settings:MicrophoneAGCLevel" };
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			object[] saved;
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoftphoneSettings.RegistryKeyPath))
				saved = Array.ConvertAll(names, name => key.GetValue(name));
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoftphoneSettings.RegistryKeyPath))
					foreach (string name in names)
						key.DeleteValue(name, false);
				// ru-RU uses a comma as its decimal mark, and the defaults must still come back as
				// 0.8.
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
				Assert.Equal(0.8, SoftphoneSettings.SpeakerAgcLevel);
				Assert.Equal(0.8, SoftphoneSettings.MicrophoneAgcLevel);
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoftphoneSettings.RegistryKeyPath))
					for (int i = 0; i < names.Length; i++)
						if (saved[i] == null) key.DeleteValue(names[i], false); else key.SetValue(names[i], saved[i]);
			}
		}

		[Fact]
		public void DeviceListsHoldTheDefaultAndTheDevicesOfTheirDirection()
		{
			using (PreferencesForm form = new PreferencesForm())
			{
				ComboBox microphones = Field<ComboBox>(form, "microphoneDeviceCombo");
				ComboBox ringers = Field<ComboBox>(form, "ringingDeviceCombo");
				Assert.Equal(new string[] { "Default", "Stand-in Microphone" }, Texts(microphones));
				Assert.Equal(new string[] { "Default", "Stand-in Speaker" }, Texts(ringers));
				Assert.Equal(-1, ((DeviceItem)microphones.Items[0]).DeviceId());
				Assert.Equal(1, ((DeviceItem)microphones.Items[1]).DeviceId());
			}
		}

		[Fact]
		public void TransparencySliderFadesTheMainWindowWhileItMovesAndCancelUndoesIt()
		{
			SoftphoneSettings.Transparency = 10;
			OpenFromMainWindow(delegate(PreferencesForm form)
			{
				Field<TrackBar>(form, "transparencyTrackBar").Value = 30;
				Call(form, "TransparencyTrackBar_Scroll", form, EventArgs.Empty);
				// The opacity is 1 - Transparency / 100: 30 gives 0.7 while the slider moves, and
				// the stored 10 gives 0.9 again after Cancel.
				Assert.Equal(0.7, main.Opacity, 2);
				Field<Button>(form, "cancelButton").PerformClick();
			});
			Assert.Equal(0.9, main.Opacity, 2);
			Assert.Equal(10, SoftphoneSettings.Transparency);
		}

		[Fact]
		public void UserNameTakesOnlyLowercaseLettersDigitsAndUnderscore()
		{
			OpenFromMainWindow(delegate(PreferencesForm form)
			{
				form.UserNameBox.Focus();
				KeyPressEventArgs capital = new KeyPressEventArgs('A');
				Call(form, "UserNameBox_KeyPress", form.UserNameBox, capital);
				Assert.True(capital.Handled);
				// authSession is the popup that states the rule when a character is refused.
				Form popup = Field<Form>(form, "authSession");
				Assert.True(popup.Visible);
				Assert.Equal("Characters Allowed (a to z, 0 to 9 '_')", popup.Controls[0].Text);
				KeyPressEventArgs small = new KeyPressEventArgs('b');
				Call(form, "UserNameBox_KeyPress", form.UserNameBox, small);
				Assert.False(small.Handled);
				Field<Button>(form, "cancelButton").PerformClick();
			});
		}

		/// <summary>
		/// The icon sent from the Personal tab is kept by the icon server (the stand-in on
		/// 127.0.0.1) under the account's user name, and shows in the next dialog, which asks the
		/// server for it.
		/// </summary>
		[Fact]
		public void BuddyIconGoesToTheServerAndComesBack()
		{
			object web = StartWebServer();
			try
			{
				// The server type is compiled at run time, so Port is read through reflection.
				int port = (int)web.GetType().GetProperty("Port").GetValue(web, null);
				SoftphoneSettings.ConfigServerAddress = "127.0.0.1:" + port + "/";
				Bitmap icon = new Bitmap(20, 20);
				icon.SetPixel(3, 4, Color.FromArgb(255, 10, 200, 30));
				using (PreferencesForm form = new PreferencesForm())
				{
					form.Show();
					// SetIcon sends the icon to the server and shows it in iconPicture once the
					// server answers.
					Field<IconUpdater>(form, "iconUpdater").SetIcon(B.DpiHelper.UserName(), B.DpiHelper.Domain(), icon);
					PictureBox shown = Field<PictureBox>(form, "iconPicture");
					Pump(delegate() { return shown.Image == icon; });
					Assert.Same(icon, shown.Image);
					form.Close();
				}
				using (WebClient client = new WebClient())
					Assert.NotEmpty(client.DownloadData("http://127.0.0.1:" + port + "/icons/127.0.0.1/alice"));
				using (PreferencesForm again = new PreferencesForm())
				{
					again.Show();
					PictureBox shown = Field<PictureBox>(again, "iconPicture");
					Pump(delegate() { return shown.Image != null; });
					Bitmap back = (Bitmap)shown.Image;
					Assert.Equal(icon.Size, back.Size);
					Assert.Equal(Color.FromArgb(255, 10, 200, 30).ToArgb(), back.GetPixel(3, 4).ToArgb());
					again.Close();
				}
			}
			finally
			{
				((IDisposable)web).Dispose();
			}
		}

		#region Helpers

		/// <summary>
		/// Shows the main window, clicks chkPreferences and runs the action on the dialog once it
		/// is up; a failure closes the dialog and is thrown when the click returns.
		/// </summary>
		private void OpenFromMainWindow(Action<PreferencesForm> action)
		{
			// The click opens the dialog modally and returns only once it closes. The action
			// therefore runs from a Windows Forms timer, whose ticks arrive on this thread inside
			// the dialog's message loop.
			main = new CallHistoryFactory();
			SetActiveForm(main);
			main.Show();
			Application.DoEvents();
			Exception failure = null;
			bool ran = false;
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				PreferencesForm form = null;
				foreach (Form open in Application.OpenForms)
					if (open is PreferencesForm && open.Visible)
						form = (PreferencesForm)open;
				if (form == null)
					return;
				// Stopped before the action runs, so ticks that arrive while the action pumps
				// messages cannot start it a second time.
				timer.Stop();
				ran = true;
				try
				{
					action(form);
				}
				catch (Exception ex)
				{
					failure = ex;
				}
				// If the action left the dialog open, it is closed here; otherwise the click would
				// never return.
				if (!form.IsDisposed && form.Visible)
					form.Close();
			};
			timer.Start();
			MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
			onClick.Invoke(Field<CheckBox>(main, "chkPreferences"), new object[] { EventArgs.Empty });
			timer.Dispose();
			if (failure != null)
				throw new Exception("in the dialog: " + failure.Message, failure);
			// ran stays false when no visible PreferencesForm appeared while the click ran.
			Assert.True(ran);
		}

		private static void SetActiveForm(CallHistoryFactory form)
		{
			// Sets Launcher's private static m_FormMain through reflection. Null clears it.
			typeof(Launcher).GetField("m_FormMain", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, form);
		}

		private static T Field<T>(object owner, string name)
		{
			// GetField does not return private fields that a base class declares, so each base
			// type is searched in turn.
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		private static void Call(object owner, string name, params object[] arguments)
		{
			// Finds only non-public instance methods that the owner's own type declares.
			owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, arguments);
		}

		private static string[] Texts(ComboBox combo)
		{
			string[] texts = new string[combo.Items.Count];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = combo.Items[i].ToString();
			return texts;
		}

		private static void Pump(Func<bool> done)
		{
			// Pumps messages for at most 10 s. On timeout it returns without failing, and the
			// caller's assertion decides.
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>
		/// A one-sample 8 kHz mono PCM wave file.
		/// </summary>
		private static void WriteWave(string path)
		{
			using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
			{
				writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
				// RIFF size 37 = 4 ("WAVE") + 8 + 16 (fmt chunk) + 8 + 1 (data chunk).
				writer.Write(37);
				writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
				writer.Write(16);
				writer.Write((short)1);
				writer.Write((short)1);
				// Sample rate 8000. Byte rate 8000 = 8000 samples × 1 channel × 1 byte. Block
				// align 1, 8 bits per sample.
				writer.Write(8000);
				writer.Write(8000);
				writer.Write((short)1);
				writer.Write((short)8);
				writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
				writer.Write(1);
				// In unsigned 8-bit PCM, 128 is the silent middle value.
				writer.Write((byte)128);
			}
		}

		/// <summary>
		/// The provider's web server stand-in (stubs/webserver), compiled here, on a free port of
		/// 127.0.0.1.
		/// </summary>
		private static object StartWebServer()
		{
			string source = null;
			// Walks up from the test host's folder until stubs/webserver/WebServer.cs is found.
			for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null && source == null; dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, "stubs/webserver/WebServer.cs")))
					source = Path.Combine(dir.FullName, "stubs/webserver/WebServer.cs");
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll" });
			parameters.GenerateInMemory = true;
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, source);
			Assert.False(results.Errors.HasErrors);
			Type type = results.CompiledAssembly.GetType("WebServerStandIn.ProviderWebServer");
			// Port 0 lets the server take a free port, which is read back through Port.
			object web = Activator.CreateInstance(type, 0, Path.GetTempPath());
			type.GetMethod("Start").Invoke(web, null);
			return web;
		}

		#endregion
	}
}

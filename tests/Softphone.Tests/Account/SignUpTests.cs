using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Windows.Forms;
using AddressBookUi;
using AxSHDocVw;
using Microsoft.CSharp;
using SkinnedControls;
using Xunit;

namespace Softphone.Tests.Account
{
	public class SignUpTests
	{
		private static Assembly serverAssembly;

		/// <summary>
		/// The provider's web server stand-in (stubs/webserver), compiled here, on 127.0.0.1.
		/// </summary>
		private static IDisposable StartServer(out int port)
		{
			if (serverAssembly == null)
			{
				CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(new CompilerParameters(new string[] { "System.dll" }) { GenerateInMemory = true },
					LiveUpdate.UpdateSite.RepositoryFile("stubs/webserver/WebServer.cs"));
				Assert.False(results.Errors.HasErrors);
				serverAssembly = results.CompiledAssembly;
			}
			Type type = serverAssembly.GetType("WebServerStandIn.ProviderWebServer");
			IDisposable server = (IDisposable)Activator.CreateInstance(type, 0, System.IO.Path.GetTempPath());
			type.GetMethod("Start").Invoke(server, null);
			port = (int)type.GetProperty("Port").GetValue(server, null);
			return server;
		}

		/// <summary>
		/// Works the sign-up page as a user would, as each page arrives: fills in and sends the
		/// form, and on the page that says the account is made, follows its Close link.
		/// </summary>
		private static void SignUp(RegistrationForm registration, string user, string password)
		{
			AxWebBrowser browser = Dialogs.Field<AxWebBrowser>(registration, "webBrowser");
			bool sent = false;
			DWebBrowserEvents2_DocumentCompleteEventHandler page = delegate
			{
				if (!sent && browser.Controls["user"] != null)
				{
					sent = true;
					browser.Controls["user"].Text = user;
					browser.Controls["password"].Text = password;
					foreach (Control control in browser.Controls)
						if (control is Button)
							((Button)control).PerformClick();
				}
				else if (registration.IsRegistered())
				{
					foreach (Control control in browser.Controls)
						if (control is LinkLabel)
							control.GetType().GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
								.Invoke(control, new object[] { new LinkLabelLinkClickedEventArgs(((LinkLabel)control).Links[0]) });
				}
			};
			browser.DocumentComplete += page;
			if (browser.Document != null)
				page(browser, null);
		}

		[Fact]
		public void NoSignsUpOnTheProvidersPageAndStoresTheAccountItMade()
		{
			int port;
			using (new AccountScope())
			using (StartServer(out port))
			{
				// The setting's default comes from the skin, which loads only once the phone is
				// registered (see the report): the address is read as stored.
				TestProgram.PutSkinBesideHost();
				bool wasRegistered = SoftphoneSettings.IsRegistered;
				SoftphoneSettings.IsRegistered = true;
				SoftphoneSettings.RegisterAddress = "127.0.0.1:" + port + "/signup";
				SoftphoneSettings.IsSecureHttp = false;
				string user = "dave" + port;
				using (Dialogs dialogs = new Dialogs()
					.Then<AccountChoiceForm>(choice => Dialogs.Click(choice, "btnNoC"))
					.Then<RegistrationForm>(registration => SignUp(registration, user, "pass-1")))
				using (CallHistoryFactory form = new CallHistoryFactory())
				{
					Assert.True(dialogs.Done);
					Assert.Equal(user, SoftphoneSettings.AuthorizationUsername);
					Assert.Equal("pass-1", SoftphoneSettings.Password);
				}
				SoftphoneSettings.IsRegistered = wasRegistered;
			}
		}
	}
}

using System.IO;
using System.Windows.Forms;
using SkinnedControls;

namespace Softphone.Tests
{
	/// <summary>
	/// The program as the tests start it: its skin beside the running executable (for the tests,
	/// the test host's), and an account stored so that the main window logs in.
	/// </summary>
	internal static class TestProgram
	{
		internal static void PutSkinBesideHost()
		{
			string skin = typeof(global::Skins.Implementation).Assembly.Location;
			string besideHost = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Quavazo.dll");
			if (!File.Exists(besideHost) || File.GetLastWriteTime(besideHost) < File.GetLastWriteTime(skin))
				File.Copy(skin, besideHost, true);
		}

		internal static void StoreAccount()
		{
			PutSkinBesideHost();
			SoftphoneSettings.AuthorizationUsername = "alice";
			SoftphoneSettings.Password = "secret";
			SoftphoneSettings.Domain = "127.0.0.1";
		}
	}
}

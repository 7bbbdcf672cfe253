using System;
using System.Drawing;
using System.Windows.Forms;
using AddressBookUi;
using SkinnedControls;
using Xunit;

namespace Softphone.Tests.CallHistory
{
	public class ProbeTests
	{
		[Fact]
		public void Probe()
		{
			string skin = typeof(global::Skins.Implementation).Assembly.Location;
			string besideHost = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "Quavazo.dll");
			System.IO.File.Copy(skin, besideHost, true);
			SoftphoneSettings.AuthorizationUsername = "alice";
			SoftphoneSettings.Password = "secret";
			SoftphoneSettings.Domain = "127.0.0.1";
			using (CallHistoryFactory form = new CallHistoryFactory())
			{
				form.Show();
				Application.DoEvents();
				Control c = form.Controls["chkExpandLeft"];
				Console.WriteLine("PROBE chk visible={0} baseVisible={1} loc={2} size={3} handle={4} form={5}", c.Visible, ((Control)c).Visible, c.Location, c.Size, c.IsHandleCreated, form.Location);
				B.SkinnedCheckBox chk = (B.SkinnedCheckBox)c;
				Console.WriteLine("PROBE logic={0} vis={1}", chk.RenderAsLogic, chk.Visible);
				form.Close();
			}
		}
	}
}

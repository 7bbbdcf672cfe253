using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AddressBookUi;
using Softphone.CallsHistoryServices;
using SkinnedControls;
using Telephony;
using Xunit;

namespace Softphone.Tests.Phone
{
	public class MainWindowPhoneTests
	{
		private static CallHistoryFactory Start()
		{
			return Softphone.Tests.CallHistory.MainWindowPanels.LoggedInWindow();
		}

		private static string Text(Form form, string name)
		{
			return form.Controls[name].Text;
		}

		private static void WaitFor(Form form, string label, string text)
		{
			for (int i = 0; i < 100 && Text(form, label) != text; i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			Assert.Equal(text, Text(form, label));
		}

		private static void Click(Form form, string name)
		{
			((Button)form.Controls[name]).PerformClick();
		}

		private static CallDetail LastCall()
		{
			return CallHistoryFactory.GetInstance().Items.Cast<CallDetail>().Last();
		}

		[Fact]
		public void TypedNumberIsCalledTimedAndEndsInTheHistory()
		{
			using (CallHistoryFactory form = Start())
			{
				Click(form, "btn1");
				Click(form, "btn2");
				Click(form, "btn3");
				Assert.Equal("123", Text(form, "lblNumber"));
				Click(form, "btnDial");
				WaitFor(form, "lblStatus", Localizer.Translate("eEstablished"));
				Assert.StartsWith(Localizer.Translate("CallTimer"), Text(form, "lblCallTime"));
				Click(form, "btnHangUp");
				WaitFor(form, "lblStatus", Localizer.Translate("eHungUp"));

				CallDetail call = LastCall();
				Assert.Equal(CallType.Out, call.Type);
				Assert.Equal("123", call.CalledId);
				Assert.True(call.Established);
				Assert.True(call.Duration > 0);
				Assert.True(call.StartTime <= DateTime.Now.Ticks);
				form.Close();
			}
		}

		[Fact]
		public void LineOnThePortRingsAndIsAnswered()
		{
			using (CallHistoryFactory form = Start())
			{
				using (TcpClient caller = new TcpClient())
				{
					caller.Connect(PhoneEngine.Current.IncomingCallEndPoint);
					StreamWriter writer = new StreamWriter(caller.GetStream());
					writer.WriteLine("Bob <sip:bob@example.org>");
					writer.Flush();
					WaitFor(form, "lblStatus", Localizer.Translate("eRinging"));
					Assert.Equal(Localizer.Translate("CallerId") + "Bob", Text(form, "lblCallerId"));
					Click(form, "btnDial");
					WaitFor(form, "lblStatus", Localizer.Translate("eEstablished"));
					Click(form, "btnHangUp");
					WaitFor(form, "lblStatus", Localizer.Translate("eHungUp"));
				}
				CallDetail call = LastCall();
				Assert.Equal(CallType.In, call.Type);
				Assert.Equal("Bob", call.CallerId);
				Assert.Equal("alice", call.CalledId);
				form.Close();
			}
		}

		[Fact]
		public void ClearEmptiesTheNumberAndDialWithoutANumberPlacesNoCall()
		{
			using (CallHistoryFactory form = Start())
			{
				Click(form, "btnStar");
				Click(form, "btnPound");
				Assert.Equal("*#", Text(form, "lblNumber"));
				Click(form, "btnClear");
				Assert.Equal("", Text(form, "lblNumber"));
				Click(form, "btnDial");
				Assert.Null(PhoneEngine.Current.GetCall(1));
				form.Close();
			}
		}
	}
}

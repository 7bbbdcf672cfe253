using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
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

		/// <summary>
		/// Pumps messages for up to 100 × 50 ms, about 5 s, because the labels change on this
		/// thread. It then asserts, so a timeout reports the last text shown.
		/// </summary>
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

		/// <summary>
		/// The newest call is the last item in the history.
		/// </summary>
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
					// One text line on IncomingCallPort is an incoming call. The display name
					// before the address becomes the caller id.
					caller.Connect("127.0.0.1", SoftphoneSettings.IncomingCallPort);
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
				// The stored account's user name is the called id of an incoming call.
				Assert.Equal("alice", call.CalledId);
				form.Close();
			}
		}

		/// <summary>
		/// Returns the phone's one-line reply to the call: "BUSY", or a line that starts "RINGING"
		/// and the call number.
		/// </summary>
		private static string Ring(string caller)
		{
			using (TcpClient client = new TcpClient())
			{
				client.Connect("127.0.0.1", SoftphoneSettings.IncomingCallPort);
				StreamWriter writer = new StreamWriter(client.GetStream());
				writer.WriteLine(caller);
				writer.Flush();
				return new StreamReader(client.GetStream()).ReadLine();
			}
		}

		private static void ClickLabel(Form form, string name)
		{
			// Labels have no PerformClick, so the protected OnClick is invoked through reflection.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.Controls[name], new object[] { EventArgs.Empty });
		}

		[Fact]
		public void DoNotDisturbAndAutoAnswerLabelsReadInFull()
		{
			using (CallHistoryFactory form = Start())
			{
				// Each sizes itself to its text, so Do Not Disturb no longer covers Auto Answer.
				foreach (Control label in new[] { form.Controls["lblDoNotDisturb"], form.Controls["lblAutoAnswer"] })
					Assert.Equal(label.PreferredSize, label.Size);
				form.Close();
			}
		}

		[Fact]
		public void ClickTogglesDoNotDisturbAndTheNextStartShowsIt()
		{
			try
			{
				using (CallHistoryFactory form = Start())
				{
					ClickLabel(form, "lblDoNotDisturb");
					Assert.True(((B.BiStateLabel)form.Controls["lblDoNotDisturb"]).Clicked);
					Assert.True(SoftphoneSettings.DndEnabled);
					form.Close();
				}
				using (CallHistoryFactory form = Start())
				{
					Assert.True(((B.BiStateLabel)form.Controls["lblDoNotDisturb"]).Clicked);
					ClickLabel(form, "lblDoNotDisturb");
					Assert.False(SoftphoneSettings.DndEnabled);
					form.Close();
				}
			}
			finally
			{
				// Do Not Disturb is kept across starts, so it is switched off here whatever the
				// test did.
				SoftphoneSettings.DndEnabled = false;
			}
		}

		[Fact]
		public void WithDoNotDisturbAnIncomingCallIsBusy()
		{
			using (CallHistoryFactory form = Start())
			{
				ClickLabel(form, "lblDoNotDisturb");
				try
				{
					Assert.Equal("BUSY", Ring("Bob <sip:bob@example.org>"));
					// Call 1 would be the first call placed. Null means the busy call made none.
					Assert.Null(PhoneEngine.Current.GetCall(1));
				}
				finally
				{
					// Clicks again so the next test starts without Do Not Disturb.
					ClickLabel(form, "lblDoNotDisturb");
				}
				form.Close();
			}
		}

		[Fact]
		public void WithAutoAnswerAnIncomingCallIsConnected()
		{
			using (CallHistoryFactory form = Start())
			{
				ClickLabel(form, "lblAutoAnswer");
				try
				{
					Assert.StartsWith("RINGING 1 ", Ring("Bob <sip:bob@example.org>"));
					WaitFor(form, "lblStatus", Localizer.Translate("eEstablished"));
				}
				finally
				{
					ClickLabel(form, "lblAutoAnswer");
				}
				Click(form, "btnHangUp");
				form.Close();
			}
		}

		[Fact]
		public void TheCallShowsTheFirstEnabledCodec()
		{
			// With G711u off, the call uses G711a, and only that label shows.
			SoftphoneSettings.G711uEnabled = false;
			try
			{
				using (CallHistoryFactory form = Start())
				{
					form.Dial("123");
					WaitFor(form, "lblStatus", Localizer.Translate("eEstablished"));
					Assert.True(((B.BiStateLabel)form.Controls["lblG711a"]).Visible);
					Assert.False(((B.BiStateLabel)form.Controls["lblG711u"]).Visible);
					Click(form, "btnHangUp");
					form.Close();
				}
			}
			finally
			{
				SoftphoneSettings.G711uEnabled = true;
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

// The left panel beside the main window, the calls panel (list, All/Received/Dialed,
// Delete) and the call details panel.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using AddressBookUi;
using B;
using Softphone.CallsHistoryServices;
using Telephony;
using Xunit;
using static Softphone.Tests.CallHistory.MainWindowPanels;

namespace Softphone.Tests.CallHistory
{
	public class CallHistoryTests
	{
		/// <summary>
		/// One incoming, established call of 645 seconds, and one outgoing, unestablished call of
		/// zero length.
		/// </summary>
		private static readonly CallDetail Received = new CallDetail(CallType.In, new DateTime(2026, 1, 2, 3, 4, 5).Ticks, TimeSpan.FromSeconds(645).Ticks, "Bob", "alice", true);
		private static readonly CallDetail Dialed = new CallDetail(CallType.Out, new DateTime(2026, 1, 3, 10, 0, 0).Ticks, 0, "alice", "123", false);

		/// <summary>
		/// Rows are compared as the list shows them, which is the ToString of each row.
		/// </summary>
		private static string[] Rows(CallsInOutForm calls)
		{
			return Field<SkinnedListBox>(calls, "lBoxCalls").Items.Cast<object>().Select(row => row.ToString()).ToArray();
		}

		/// <summary>
		/// The history behind GetInstance is shared between tests, so it is cleared before the
		/// given calls are added.
		/// </summary>
		private static CallsInOutForm OpenWith(CallHistoryFactory form, params CallDetail[] history)
		{
			ClearHistory();
			foreach (CallDetail call in history)
				CallHistoryFactory.GetInstance().Add(call);
			return OpenCalls(form);
		}

		[Fact]
		public void DialledAndReceivedCallsAreListed()
		{
			ClearHistory();
			using (CallHistoryFactory form = LoggedInWindow())
			{
				form.Dial("123");
				// The test hangs up only once the call is established. Each ended call adds one
				// history entry.
				WaitUntil(() => form.Controls["lblStatus"].Text == Localizer.Translate("eEstablished"));
				Click(form, "btnHangUp");
				WaitUntil(() => CallHistoryFactory.GetInstance().Items.Count == 1);
				using (TcpClient caller = new TcpClient())
				{
					// An incoming call arrives as one line on a TCP connection to the
					// incoming-call port.
					caller.Connect("127.0.0.1", global::SkinnedControls.SoftphoneSettings.IncomingCallPort);
					StreamWriter writer = new StreamWriter(caller.GetStream());
					writer.WriteLine("Bob <sip:bob@example.org>");
					// StreamWriter buffers its output, so nothing is sent without Flush.
					writer.Flush();
					WaitUntil(() => form.Controls["lblStatus"].Text == Localizer.Translate("eRinging"));
					// Dial answers the ringing call.
					Click(form, "btnDial");
					WaitUntil(() => form.Controls["lblStatus"].Text == Localizer.Translate("eEstablished"));
					Click(form, "btnHangUp");
					WaitUntil(() => CallHistoryFactory.GetInstance().Items.Count == 2);
				}

				string[] rows = Rows(OpenCalls(form));
				Assert.Equal(2, rows.Length);
				// Rows keep the order in which the calls ended, so the dialled call comes first.
				Assert.StartsWith("123  ", rows[0]);
				Assert.StartsWith("Bob  ", rows[1]);
				form.Close();
			}
		}

		[Fact]
		public void ReceivedAndDialedShowOnlyTheirCalls()
		{
			using (CallHistoryFactory form = LoggedInWindow())
			{
				CallsInOutForm calls = OpenWith(form, Received, Dialed);
				Check(calls, "rbtnReceivedCalls", true);
				Assert.Equal(new[] { Received.ToString() }, Rows(calls));
				Check(calls, "rbtnDialedCalls", true);
				Assert.Equal(new[] { Dialed.ToString() }, Rows(calls));
				// A call that ends while Dialed is shown joins the list only if it was dialled.
				CallHistoryFactory.GetInstance().Add(new CallDetail(CallType.In, DateTime.Now.Ticks, 0, "Carol", "alice", false));
				// The incoming call just added is left out while Dialed is shown.
				Assert.Equal(new[] { Dialed.ToString() }, Rows(calls));
				Check(calls, "rbtnAllCalls", true);
				// All shows three rows, including the call added while the list was filtered.
				Assert.Equal(3, Rows(calls).Length);
				form.Close();
			}
		}

		[Fact]
		public void DetailsShowTheSelectedCall()
		{
			CallDetail unknown = new CallDetail(CallType.Unknown, DateTime.Now.Ticks, 0, "x", "y", false);
			using (CallHistoryFactory form = LoggedInWindow())
			{
				CallsInOutForm calls = OpenWith(form, Received, unknown);
				Check(calls, "chkDetails", true);
				CallDetailsForm details = Field<CallDetailsForm>(calls, "frmCallDetails");
				Assert.True(details.Visible);
				Field<SkinnedListBox>(calls, "lBoxCalls").SelectedIndex = 0;
				Assert.Equal("Incoming Call", details.callTypeValue.Text);
				// The date is shown as MM/dd/yyyy HH:mm:ss.
				Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5).ToString("MM/dd/yyyy HH:mm:ss"), details.dateTimeValue.Text);
				Assert.Equal("Bob", details.callerIdValue.Text);
				Assert.Equal("alice", details.calledIdValue.Text);
				Assert.Equal("True", details.establishedValue.Text);
				// 645 seconds is 10 minutes 45 seconds.
				Assert.Equal("00:10:45", details.durationValue.Text);

				Field<SkinnedListBox>(calls, "lBoxCalls").SelectedIndex = 1;
				Assert.Equal("Unknown Call", details.callTypeValue.Text);
				Check(calls, "chkDetails", false);
				// Unchecking disposes the details panel instead of hiding it.
				Assert.True(details.IsDisposed);
				form.Close();
			}
		}

		[Fact]
		public void DeleteRemovesTheCallFromListAndHistory()
		{
			using (CallHistoryFactory form = LoggedInWindow())
			{
				CallsInOutForm calls = OpenWith(form, Received, Dialed);
				Field<SkinnedListBox>(calls, "lBoxCalls").SelectedIndex = 0;
				Click(calls, "btnDetailDelete");
				Assert.Equal(new[] { Dialed.ToString() }, Rows(calls));
				// Delete also removes the call from the shared history, not only from the list.
				Assert.Equal(new[] { Dialed }, CallHistoryFactory.GetInstance().Items.Cast<CallDetail>().ToArray());
				form.Close();
			}
		}

		[Fact]
		public void PanelsOpenBesideTheWindowFollowItAndClose()
		{
			using (CallHistoryFactory form = LoggedInWindow())
			{
				CallsInOutForm calls = OpenWith(form, Dialed);
				LeftPanelForm left = LeftPanel(form);
				Assert.True(left.Visible && calls.Visible);
				// The left panel sits flush against the form's left edge, level with
				// chkExpandLeft.
				Assert.Equal(new Point(form.Left - left.Width, form.Top + form.Controls["chkExpandLeft"].Top), left.Location);
				// The calls panel sits 19 pixels in and one pixel above the bottom of the left
				// panel's client area.
				Assert.Equal(new Point(left.Left + 19, left.Top + left.ClientSize.Height - 1), calls.Location);
				Assert.Equal(new[] { calls.Handle }, left.GetChildHandles());

				// The address book takes the calls panel's place.
				Click(form, "btnPhoneBook");
				Assert.True(left.IsAddressesOpen());
				Assert.True(calls.IsDisposed);
				Form addresses = Field<Form>(left, "addressesForm");
				// The offset is recorded so the address book's position relative to the form can
				// be checked after the move.
				Point offset = new Point(addresses.Left - form.Left, addresses.Top - form.Top);

				form.Location = new Point(form.Left + 40, form.Top + 30);
				// The panel follows the move asynchronously, hence the wait.
				WaitUntil(() => left.Left == form.Left - left.Width);
				Assert.Equal(form.Top + form.Controls["chkExpandLeft"].Top, left.Top);
				Assert.Equal(new Point(form.Left + offset.X, form.Top + offset.Y), addresses.Location);

				// Unchecking closes the left panel together with the address book.
				Check(form, "chkExpandLeft", false);
				Assert.Null(LeftPanel(form));
				Assert.True(left.IsDisposed && addresses.IsDisposed);
				form.Close();
			}
		}
	}
}

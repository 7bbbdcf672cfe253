using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AddressBookUi;
using Softphone.CallsHistoryServices;
using SkinnedControls;
using Xunit;

namespace Softphone.Tests.CallHistory
{
	/// <summary>
	/// The main window logged in through the engine stand-in, and its panels as a user reaches
	/// them: the controls are the forms' own (private) fields.
	/// </summary>
	public static class MainWindowPanels
	{
		public static CallHistoryFactory LoggedInWindow()
		{
			TestProgram.StoreAccount();
			SoftphoneSettings.IncomingCallPort = Telephony.PhoneEngine.DefaultIncomingCallPort;
			CallHistoryFactory form = new CallHistoryFactory();
			form.Show();
			WaitUntil(() => form.Controls["lblStatus"].Text == Localizer.Translate("LoggedIn"));
			return form;
		}

		public static void WaitUntil(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			Application.DoEvents();
			Assert.True(condition());
		}

		public static T Field<T>(object form, string name)
		{
			return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		public static void Check(object form, string name, bool value)
		{
			// A check box or a radio button.
			Control box = Field<Control>(form, name);
			box.GetType().GetProperty("Checked").SetValue(box, value, null);
			Application.DoEvents();
		}

		public static void Click(object form, string name)
		{
			Field<Button>(form, name).PerformClick();
			Application.DoEvents();
		}

		public static LeftPanelForm LeftPanel(CallHistoryFactory form)
		{
			return Field<LeftPanelForm>(form, "leftPanel");
		}

		/// <summary>
		/// chkExpandLeft, then chkCallsHistory on the left panel.
		/// </summary>
		public static CallsInOutForm OpenCalls(CallHistoryFactory form)
		{
			Check(form, "chkExpandLeft", true);
			Check(LeftPanel(form), "chkCallsHistory", true);
			return Field<CallsInOutForm>(LeftPanel(form), "callsForm");
		}

		public static void ClearHistory()
		{
			global::e.CallHistoryManager history = CallHistoryFactory.GetInstance();
			foreach (CallDetail call in new System.Collections.ArrayList(history.Items))
				history.Remove(call);
		}
	}
}

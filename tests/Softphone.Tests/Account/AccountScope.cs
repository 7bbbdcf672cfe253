using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using SkinnedControls;

namespace Softphone.Tests.Account
{
	/// <summary>
	/// A first start for one test: no account stored. Dispose puts back the account values
	/// (and the sign-up address) as they were in the registry, and closes any dialog left open.
	/// </summary>
	internal sealed class AccountScope : IDisposable
	{
		private static readonly string[] Names = { "general:AuthorizationUsernameEx", "general:PasswordEx", "general:RegisterAddress", "settings:IsSecureHTTP" };
		private readonly Dictionary<string, object> saved = new Dictionary<string, object>();

		public AccountScope()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoftphoneSettings.RegistryKeyPath))
			{
				foreach (string name in Names)
					saved[name] = key.GetValue(name);
				key.DeleteValue("general:AuthorizationUsernameEx", false);
				key.DeleteValue("general:PasswordEx", false);
			}
		}

		public static byte[] StoredPasswordBytes()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoftphoneSettings.RegistryKeyPath))
				return (byte[])key.GetValue("general:PasswordEx");
		}

		public void Dispose()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				if (!(form is AddressBookUi.CallHistoryFactory))
					Dialogs.Run(form, delegate { form.Close(); });
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SoftphoneSettings.RegistryKeyPath))
			{
				foreach (KeyValuePair<string, object> value in saved)
				{
					if (value.Value == null)
						key.DeleteValue(value.Key, false);
					else
						key.SetValue(value.Key, value.Value);
				}
			}
		}
	}

	/// <summary>
	/// Answers the dialogs the program shows, as a user would: a timer on the test's thread
	/// (whose modal loops keep it ticking) waits for each dialog in turn and works it.
	/// </summary>
	internal sealed class Dialogs : IDisposable
	{
		private readonly Queue<KeyValuePair<Type, Action<Form>>> steps = new Queue<KeyValuePair<Type, Action<Form>>>();
		private readonly Timer timer = new Timer();
		private DateTime deadline = DateTime.Now.AddSeconds(20);

		public Dialogs()
		{
			timer.Interval = 100;
			timer.Tick += delegate { Tick(); };
			timer.Start();
		}

		public Dialogs Then<T>(Action<T> step) where T : Form
		{
			steps.Enqueue(new KeyValuePair<Type, Action<Form>>(typeof(T), delegate(Form form) { step((T)form); }));
			return this;
		}

		public bool Done
		{
			get { return steps.Count == 0; }
		}

		private void Tick()
		{
			if (steps.Count == 0)
				return;
			if (DateTime.Now > deadline)
			{
				// give up: close what is open so the test ends (and fails on Done)
				timer.Stop();
				foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
					if (!(open is AddressBookUi.CallHistoryFactory))
						Run(open, delegate { open.Close(); });
				return;
			}
			KeyValuePair<Type, Action<Form>> step = steps.Peek();
			Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType() == step.Key && f.Visible);
			if (form == null)
				return;
			steps.Dequeue();
			deadline = DateTime.Now.AddSeconds(20);
			Run(form, delegate { step.Value(form); });
		}

		/// <summary>
		/// Runs the action on the dialog's own thread (the sign-up runs on a thread of its own).
		/// </summary>
		public static void Run(Form form, MethodInvoker action)
		{
			if (form.InvokeRequired)
				form.Invoke(action);
			else
				action();
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public static void Click(Form form, string buttonName)
		{
			((Button)form.Controls[buttonName]).PerformClick();
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}

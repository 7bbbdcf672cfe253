using System;
using System.IO;
using System.Windows.Forms;
using Softphone.CallsHistoryServices;
using SkinnedControls;
using Telephony;
using Telephony2;

namespace AddressBookUi
{
	/// <summary>
	/// The phone: the engine's events on the main window's labels, the keypad, dialling and
	/// hanging up, the ring, do not disturb and auto answer, and each ended call in the call history.
	/// </summary>
	public partial class CallHistoryFactory
	{
		private PhoneEventSource phone;
		/// <summary>
		/// The chosen line, 1 or 2. chkLine_CheckedChanged sets it. Dialling and hanging up act on
		/// it, and caller ID is cleared only for it.
		/// </summary>
		private int line = 1;
		private DateTime connectedTime;
		private Timer callTimer;

		partial void InitializePhone()
		{
			phone = new PhoneEventSource();
			phone.AddRegistration(new PhoneEventSource.RegistrationHandler(this.phone_Registration));
			phone.AddLineState(new PhoneEventSource.LineStateHandler(this.phone_LineState));
			phone.AddCallerId(new PhoneEventSource.CallerIdHandler(this.phone_CallerId));
			phone.AddIncomingCall(new PhoneEventSource.IncomingCallHandler(this.phone_IncomingCall));
			phone.AddCodec(new PhoneEventSource.CodecHandler(this.phone_Codec));
			phone.AddCompleted(new PhoneEventSource.CompletedHandler(this.phone_Completed));
			PhoneEngine.IncomingCallPort = SoftphoneSettings.IncomingCallPort;
			// The handlers below write to controls directly, with no Invoke of their own.
			// phone_Disposed clears this again.
			PhoneEngine.Current.SynchronizingObject = this;
			PhoneEngine.Current.Attach(phone);
			PhoneEngine.Current.CallEnded += new EventHandler<PhoneCallEventArgs>(this.engine_CallEnded);
			this.Disposed += new EventHandler(this.phone_Disposed);

			callTimer = new Timer();
			callTimer.Interval = 1000;
			callTimer.Tick += new EventHandler(this.callTimer_Tick);

			// key_Click reads the key from the Name after "btn", so these names must stay btn0 to
			// btn9, btnStar and btnPound.
			foreach (Control key in new Control[] { btn0, btn1, btn2, btn3, btn4, btn5, btn6, btn7, btn8, btn9, btnStar, btnPound })
				key.Click += new EventHandler(this.key_Click);
			btnClear.Click += new EventHandler(this.btnClear_Click);
			btnDial.Click += new EventHandler(this.btnDial_Click);
			btnHangUp.Click += new EventHandler(this.btnHangUp_Click);
			chkLine1.CheckedChanged += new EventHandler(this.chkLine_CheckedChanged);
			chkLine2.CheckedChanged += new EventHandler(this.chkLine_CheckedChanged);
			btnMinimize.Click += new EventHandler(this.btnMinimize_Click);
			btnClose.Click += new EventHandler(this.btnClose_Click);
			btnMenu.Click += new EventHandler(this.btnMenu_Click);
			btnHelp.Click += new EventHandler(this.btnHelp_Click);
			lblDoNotDisturb.Click += new EventHandler(this.lblDoNotDisturb_Click);
			lblAutoAnswer.Click += new EventHandler(this.lblAutoAnswer_Click);
			// The engine takes the stored settings at the start, as it takes each change.
			SoftphoneSettings.DndEnabled = lblDoNotDisturb.Clicked = SoftphoneSettings.DndEnabled;
			SoftphoneSettings.AutoAnswerEnabled = lblAutoAnswer.Clicked = SoftphoneSettings.AutoAnswerEnabled;
			SoftphoneSettings.G711uEnabled = SoftphoneSettings.G711uEnabled;
			SoftphoneSettings.G711aEnabled = SoftphoneSettings.G711aEnabled;
			SoftphoneSettings.G729Enabled = SoftphoneSettings.G729Enabled;
			// This runs chkLine_CheckedChanged, attached above, which sets line to 1 and unchecks
			// chkLine2. It must stay after that subscription.
			chkLine1.Checked = true;
			lblMyNumber.Text = Localizer.Translate("YourNumber") + " " + SoftphoneSettings.AuthorizationUsername;
			lblStatus.Text = Localizer.Translate("WaitForRegistration");
		}

		/// <summary>
		/// Calls a number on the chosen line, or answers the call ringing on it.
		/// </summary>
		public void Dial(string number)
		{
			// Only an incoming call that is ringing on the chosen line is answered. Any other
			// call, an outgoing ringing one included, leads to the engine's Dial with the number.
			PhoneCall call = PhoneEngine.Current.GetCall(line);
			if (call != null && call.Incoming && call.State == PhoneEventSource.CallState.Ringing)
				PhoneEngine.Current.Answer(line);
			else
			{
				lblNumber.Text = number;
				PhoneEngine.Current.Dial(line, number);
			}
		}

		/// <summary>
		/// The phone logs out and stops reporting to this window when the window goes.
		/// </summary>
		private void phone_Disposed(object sender, EventArgs e)
		{
			// A new delegate with the same target and method removes the one added in
			// InitializePhone.
			PhoneEngine.Current.CallEnded -= new EventHandler<PhoneCallEventArgs>(this.engine_CallEnded);
			PhoneEngine.Current.Logout();
			PhoneEngine.Current.Detach();
			PhoneEngine.Current.SynchronizingObject = null;
		}

		private void key_Click(object sender, EventArgs e)
		{
			// For example "btn7" gives "7" and tone 7, "btnStar" gives "*" and tone 10, and
			// "btnPound" gives "#" and tone 11. Any other name after "btn" makes int.Parse throw.
			string key = ((Control)sender).Name.Substring(3);
			int tone = key == "Star" ? 10 : key == "Pound" ? 11 : int.Parse(key);
			lblNumber.Text += key == "Star" ? "*" : key == "Pound" ? "#" : key;
			MemoryStream sound = Modes.ToneLibrary.GetTone((Modes.Mode)tone);
			// With no tone for the key nothing plays, but the digit is still added to the number.
			if (sound != null)
				Codes.NativeMethods.PlayStream(sound, false);
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			lblNumber.Text = "";
		}

		private void btnDial_Click(object sender, EventArgs e)
		{
			Dial(lblNumber.Text);
		}

		private void btnHangUp_Click(object sender, EventArgs e)
		{
			PhoneEngine.Current.HangUp(line);
		}

		private void chkLine_CheckedChanged(object sender, EventArgs e)
		{
			// The two line boxes work as a pair: checking one picks its line.
			CheckBox chosen = (CheckBox)sender;
			// The uncheck made below returns here, so the pair does not loop. Unchecking the
			// chosen box by hand leaves line as it was and both boxes off.
			if (!chosen.Checked)
				return;
			line = chosen == chkLine1 ? 1 : 2;
			(chosen == chkLine1 ? chkLine2 : chkLine1).Checked = false;
		}

		private void btnMinimize_Click(object sender, EventArgs e)
		{
			this.WindowState = FormWindowState.Minimized;
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void btnMenu_Click(object sender, EventArgs e)
		{
			ContextMenu menu = new ContextMenu();
			menu.MenuItems.Add(Localizer.Translate("showform"), new EventHandler(this.menuShow_Click));
			menu.MenuItems.Add(Localizer.Translate("exit"), new EventHandler(this.btnClose_Click));
			// The point is in btnMenu's coordinates, so the menu opens just below the button.
			menu.Show(btnMenu, new System.Drawing.Point(0, btnMenu.Height));
		}

		private void menuShow_Click(object sender, EventArgs e)
		{
			this.WindowState = FormWindowState.Normal;
			this.Activate();
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, Path.Combine(B.DpiHelper.A(), "Helps\\English.chm"));
		}

		private void lblDoNotDisturb_Click(object sender, EventArgs e)
		{
			SoftphoneSettings.DndEnabled = lblDoNotDisturb.Clicked;
		}

		private void lblAutoAnswer_Click(object sender, EventArgs e)
		{
			SoftphoneSettings.AutoAnswerEnabled = lblAutoAnswer.Clicked;
		}

		private void phone_Registration(PhoneEventSource.RegistrationState registered)
		{
			// Every state other than Registering and Registered shows LoginFailed.
			if (registered == PhoneEventSource.RegistrationState.Registering)
				lblStatus.Text = Localizer.Translate("LoginIn");
			else if (registered == PhoneEventSource.RegistrationState.Registered)
				lblStatus.Text = Localizer.Translate("LoggedIn");
			else
				lblStatus.Text = Localizer.Translate("LoginFailed");
		}

		private void phone_LineState(int lineID, int proxyID, PhoneEventSource.CallState state, bool popToTop)
		{
			switch (state)
			{
				case PhoneEventSource.CallState.Dialing:
					lblStatus.Text = Localizer.Translate("eConnecting");
					break;
				case PhoneEventSource.CallState.Ringing:
					lblStatus.Text = Localizer.Translate("eRinging");
					break;
				case PhoneEventSource.CallState.Connected:
					lblStatus.Text = Localizer.Translate("eEstablished");
					// connectedTime is set before the first tick. That tick runs at once, so the
					// label shows 00:00:00 without waiting a second.
					connectedTime = DateTime.Now;
					callTimer_Tick(null, EventArgs.Empty);
					callTimer.Start();
					break;
				case PhoneEventSource.CallState.Hangup:
					lblStatus.Text = Localizer.Translate("eHungUp");
					// The last call time stays on the label after hang up.
					callTimer.Stop();
					break;
				case PhoneEventSource.CallState.Idle:
					// Both lines share lblCallerId, so only the chosen line's idle state clears
					// it.
					if (lineID == line)
						lblCallerId.Text = "";
					// Passing -1 as the codec hides all three codec labels, unless a codec id is
					// -1.
					phone_Codec(lineID, -1);
					break;
			}
		}

		private void phone_CallerId(int lineID, string strCallerIDName, string strCallerIDSIPURL, string strCallID)
		{
			// The caller's name is preferred. An empty name falls back to the SIP URL.
			lblCallerId.Text = Localizer.Translate("CallerId") + (strCallerIDName.Length > 0 ? strCallerIDName : strCallerIDSIPURL);
		}

		private void phone_IncomingCall(int inLineID, int inProxyID, string strInSIPURL, string strInCallID)
		{
			lblStatus.Text = Localizer.Translate("eIncoming");
			// Checking the box runs chkLine_CheckedChanged, which makes the incoming line the
			// chosen one. Other line numbers leave the choice alone.
			if (inLineID == 1 || inLineID == 2)
				(inLineID == 1 ? chkLine1 : chkLine2).Checked = true;
			// The ring tone chosen in Preferences, or the program's own, until the call is answered or ends.
			if (File.Exists(SoftphoneSettings.RingTonePath))
				Codes.NativeMethods.PlayFile(SoftphoneSettings.RingTonePath, true);
			else
				Codes.NativeMethods.PlayStream(Modes.ToneLibrary.GetTone(Modes.Mode.Level100), true);
		}

		private void phone_Completed()
		{
			Codes.NativeMethods.PlayFile(null, false);
		}

		private void phone_Codec(int lineID, int codecMagicNumber)
		{
			lblG711u.Visible = codecMagicNumber == SoftphoneSettings.G711uCodecId;
			lblG711a.Visible = codecMagicNumber == SoftphoneSettings.G711aCodecId;
			lblG729.Visible = codecMagicNumber == SoftphoneSettings.G729CodecId;
		}

		private void callTimer_Tick(object sender, EventArgs e)
		{
			// hh holds only the hours within a day. 1 h 2 min 3 s gives "01:02:03", and 25 h shows
			// as "01:00:00".
			lblCallTime.Text = Localizer.Translate("CallTimer") + (DateTime.Now - connectedTime).ToString(@"hh\:mm\:ss");
		}

		private void engine_CallEnded(object sender, PhoneCallEventArgs e)
		{
			PhoneCall call = e.Call;
			string user = SoftphoneSettings.AuthorizationUsername;
			// Times are stored as ticks. An incoming call puts the remote party (its name, or the
			// SIP URL when the name is empty) before the local user. An outgoing call puts the
			// user before the dialled number.
			GetInstance().Add(new CallDetail(call.Incoming ? CallType.In : CallType.Out, call.StartTime.Ticks, call.Duration.Ticks,
				call.Incoming ? (call.Name.Length > 0 ? call.Name : call.SipUrl) : user, call.Incoming ? user : call.Number, call.Established));
		}
	}
}

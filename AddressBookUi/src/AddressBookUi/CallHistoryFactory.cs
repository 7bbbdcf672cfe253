using System;
using System.Windows.Forms;
using B;
using Interop;
using SkinnedControls;

namespace AddressBookUi
{
	/// <summary>
	/// The main window (frmSoftphone), and the keeper of the call history.
	/// </summary>
	public partial class CallHistoryFactory : BasePanelForm
	{
		/// <summary>
		/// Static and created with the type, so the history exists before any window does, and
		/// every caller of GetInstance shares one list.
		/// </summary>
		private static global::e.CallHistoryManager callHistory = new global::e.CallHistoryManager();

		private B.SkinnedButton btn0, btn1, btn2, btn3, btn4, btn5, btn6, btn7, btn8, btn9, btnStar, btnPound;
		private B.SkinnedButton btnDial, btnHangUp, btnPhoneBook, btnClear, btnMenu, btnHelp, btnMinimize, btnClose;
		private B.SkinnedButton btnVoiceMailNo, btnVoiceMailYes, btnUpgrade;
		private B.SkinnedCheckBox chkMuteSpeaker, chkMuteMic, chkConference, chkPreferences, chkExpandLeft, chkLine1, chkLine2;
		private BiStateLabel lblDoNotDisturb, lblAutoAnswer, lblAutoConference, lblG711u, lblG711a, lblG729;
		private InfoLabel lblMyNumber, lblStatus, lblNumber, lblCallTime, lblCallerId;
		private SkinnedLevelMeter lmSpeaker, lmMicrophone;
		private SkinnedTrackBar tbSpeaker, tbMicrophone, tbSilenceDetectLevel;

		public CallHistoryFactory()
		{
			// The program runs as installed, not from the developer's build folder that the skin
			// host falls back to: its skin and the skin's defaults are beside it.
			SoftphoneSettings.IsRegistered = true;
			// InitializeComponent creates the controls that every Initialize step below hooks, so
			// it comes first.
			InitializeComponent();
			this.Shown += new EventHandler(this.CallHistoryFactory_Shown);
			InitializePhone();
			// InitializeAudio adds a handler to phone, which InitializePhone creates, so these two
			// must keep this order.
			InitializeAudio();
			InitializePreferences();
			InitializeAccount();
			InitializeCallHistory();
		}

		// The jobs of the main window, each in its own file (CallHistoryFactory.<job>.cs).
		partial void InitializePhone();
		/// <summary>
		/// A partial method that no file implements does nothing when called.
		/// </summary>
		partial void InitializePreferences();
		partial void InitializeAccount();
		partial void InitializeCallHistory();

		/// <summary>
		/// The controls the skin lays out and paints for frmSoftphone, by their Names.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			btn0 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn0");
			btn1 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn1");
			btn2 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn2");
			btn3 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn3");
			btn4 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn4");
			btn5 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn5");
			btn6 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn6");
			btn7 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn7");
			btn8 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn8");
			btn9 = (B.SkinnedButton)Add(new B.SkinnedButton(), "btn9");
			btnStar = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnStar");
			btnPound = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnPound");
			btnDial = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnDial");
			btnHangUp = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnHangUp");
			btnPhoneBook = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnPhoneBook");
			btnClear = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnClear");
			btnMenu = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnMenu");
			btnHelp = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnHelp");
			btnMinimize = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnMinimize");
			btnClose = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnClose");
			btnVoiceMailNo = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnVoiceMailNo");
			btnVoiceMailYes = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnVoiceMailYes");
			btnUpgrade = (B.SkinnedButton)Add(new B.SkinnedButton(), "btnUpgrade");
			chkMuteSpeaker = (B.SkinnedCheckBox)Add(new B.SkinnedCheckBox(), "chkMuteSpeaker");
			chkMuteMic = (B.SkinnedCheckBox)Add(new B.SkinnedCheckBox(), "chkMuteMic");
			chkConference = (B.SkinnedCheckBox)Add(new B.SkinnedCheckBox(), "chkConference");
			chkPreferences = (B.SkinnedCheckBox)Add(new B.SkinnedCheckBox(), "chkPreferences");
			chkExpandLeft = (B.SkinnedCheckBox)Add(new B.SkinnedCheckBox(), "chkExpandLeft");
			chkLine1 = (B.SkinnedCheckBox)Add(new B.SkinnedCheckBox(), "chkLine1");
			chkLine2 = (B.SkinnedCheckBox)Add(new B.SkinnedCheckBox(), "chkLine2");
			lblDoNotDisturb = (BiStateLabel)Add(new BiStateLabel(), "lblDoNotDisturb");
			lblAutoAnswer = (BiStateLabel)Add(new BiStateLabel(), "lblAutoAnswer");
			lblAutoConference = (BiStateLabel)Add(new BiStateLabel(), "lblAutoConference");
			lblG711u = (BiStateLabel)Add(new BiStateLabel(), "lblG711u");
			lblG711a = (BiStateLabel)Add(new BiStateLabel(), "lblG711a");
			lblG729 = (BiStateLabel)Add(new BiStateLabel(), "lblG729");
			lblMyNumber = (InfoLabel)Add(new InfoLabel(), "lblMyNumber");
			lblStatus = (InfoLabel)Add(new InfoLabel(), "lblStatus");
			lblNumber = (InfoLabel)Add(new InfoLabel(), "lblNumber");
			lblCallTime = (InfoLabel)Add(new InfoLabel(), "lblCallTime");
			lblCallerId = (InfoLabel)Add(new InfoLabel(), "lblCallerId");
			lmSpeaker = (SkinnedLevelMeter)Add(new SkinnedLevelMeter(), "lmSpeaker");
			lmMicrophone = (SkinnedLevelMeter)Add(new SkinnedLevelMeter(), "lmMicrophone");
			tbSpeaker = (SkinnedTrackBar)Add(new SkinnedTrackBar(), "tbSpeaker");
			tbMicrophone = (SkinnedTrackBar)Add(new SkinnedTrackBar(), "tbMicrophone");
			tbSilenceDetectLevel = (SkinnedTrackBar)Add(new SkinnedTrackBar(), "tbSilenceDetectLevel");
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "frmSoftphone";
			this.Text = Localizer.Translate("AppName");
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}

		private Control Add(Control control, string name)
		{
			// The name is set before the control is added, since the skin finds its controls by
			// Name.
			control.Name = name;
			this.Controls.Add(control);
			return control;
		}

		protected override void OnLoad(EventArgs e)
		{
			LogIn();
			base.OnLoad(e);
			// The skin lays the speaker's mute box out disabled.
			chkMuteSpeaker.Enabled = true;
		}

		/// <summary>
		/// Logs in with the stored account.
		/// </summary>
		private void LogIn()
		{
			// With no user name no request is sent, and the status says the login is unknown.
			if (SoftphoneSettings.AuthorizationUsername.Length == 0)
			{
				lblStatus.Text = Localizer.Translate("LoginUnknown");
				return;
			}
			LoginRequest request = new LoginRequest();
			request.SetUserName(SoftphoneSettings.AuthorizationUsername);
			request.SetPassword(SoftphoneSettings.Password);
			request.SetDomain(SoftphoneSettings.Domain);
			// The proxy is used only when it is enabled and not empty. Otherwise the domain is the
			// server.
			request.SetServer(SoftphoneSettings.ProxyServerEnabled && SoftphoneSettings.ProxyServer.Length > 0 ? SoftphoneSettings.ProxyServer : SoftphoneSettings.Domain);
			request.Submit();
		}

		public static global::e.CallHistoryManager GetInstance()
		{
			return callHistory;
		}

		/// <summary>
		/// Closes the window; may be called from another thread.
		/// </summary>
		public void L()
		{
			if (this.IsDisposed)
				return;
			// From another thread, Close is queued to the window's thread and L returns without
			// waiting.
			if (this.InvokeRequired)
				this.BeginInvoke(new MethodInvoker(this.Close));
			else
				this.Close();
		}

		public void SetOpacity(double value)
		{
			this.Opacity = value;
		}

		private void CallHistoryFactory_Shown(object sender, EventArgs e)
		{
			// The splash stays up until the main window shows; its own thread closes it.
			if (Launcher.Splash != null && Launcher.Splash.IsHandleCreated)
				Launcher.Splash.BeginInvoke(new MethodInvoker(Launcher.Splash.Close));
		}
	}
}

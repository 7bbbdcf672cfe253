using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Audio.Collections;
using Audio.Recording;
using AutoUpdate;
using B;
using E;

namespace AddressBookUi
{
    /// <summary>
    /// The other half of the Preferences dialog: building it, the device lists, saving, the ring
    /// tone and the user name's pop-up.
    /// </summary>
    public partial class PreferencesForm
    {
        public PreferencesForm()
        {
            InitializeComponent();
            // Fonts are rescaled only off the 0.96 baseline, as the other dialogs do.
            if (DpiHelper.ScaleFactor() != 0.96F)
            {
                this.ScaleFonts(this);
            }
            this.TranslateControls(this);
            this.AlignUpDowns();
            this.okButtonHome = this.okButton.Location;
            // The hidden SIP capture button shows while the engine traces (started with -debugsip).
            this.sipCaptureButton.Visible = DpiHelper.SipCapture();
            this.iconUpdater = new IconUpdater(this);
            this.iconUpdater.IconReceived += new IconUpdater.IconHandler(this.IconReceived);
            this.iconUpdater.IconChanged += new IconUpdater.IconHandler(this.IconChanged);
            global::f.AudioPreview.PlaybackStopped += new EventHandler(this.AudioPreview_PlaybackStopped);
            this.Closed += new EventHandler(this.Preferences_Closed);
            this.LoadSettings();
            this.LoadDevices();
            // The box shows the stored ring tone by name; LoadSettings only keeps its path.
            this.ringToneBox.Text = this.ringTonePath;
            this.applyButton.Enabled = false;
        }

        /// <summary>
        /// The icon is asked for once the dialog has a window, which the answer comes back to.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.RequestIcon();
        }

        /// <summary>
        /// Stores every setting of the dialog, the account only when it was edited (an empty
        /// password box keeps the stored password), and applies the Application tab to the main
        /// window.
        /// </summary>
        private void SaveSettings()
        {
            DpiHelper.SetHoldInJitter((int)this.holdInJitterUpDown.Value);
            DpiHelper.SetPlayPanicShorten((int)this.playPanicShortenUpDown.Value);
            DpiHelper.SetPlayIncreasePanic((int)this.playIncreasePanicUpDown.Value);
            DpiHelper.SetPlayFill((int)this.playFillUpDown.Value);
            DpiHelper.SetPlayIdealBuffer((int)this.playIdealBufferUpDown.Value);
            DpiHelper.SetTransmitSilence(this.transmitSilenceCheck.Checked);
            DpiHelper.SetMicrophoneSilence((int)this.microphoneSilenceUpDown.Value);
            DpiHelper.SetSpeakerSilence((int)this.speakerSilenceUpDown.Value);
            DpiHelper.SetKeepTransmitting((int)this.keepTransmittingUpDown.Value);
            DpiHelper.SetUseSpeakerAgc(this.useSpeakerAgcCheck.Checked);
            DpiHelper.SetUseMicrophoneAgc(this.useMicrophoneAgcCheck.Checked);
            DpiHelper.SetSpeakerAgcLevel((double)this.speakerAgcLevelUpDown.Value);
            DpiHelper.SetMicrophoneAgcLevel((double)this.microphoneAgcLevelUpDown.Value);
            DpiHelper.SetSpeakerDevice(this.speakerDevice);
            DpiHelper.SetMicrophoneDevice(this.microphoneDevice);
            DpiHelper.SetRingingDevice(this.ringingDevice);
            DpiHelper.SetRingTonePath(this.ringTonePath);
            DpiHelper.SetTransparency(this.transparencyTrackBar.Value);
            DpiHelper.SetLightColor(this.alphaPicture.BackColor);
            DpiHelper.SetStartHidden(this.StartHiddenCheck.Checked);
            DpiHelper.SetAlwaysOnTop(this.AlwaysOnTopCheck.Checked);
            DpiHelper.SetLaunchAtStartup(this.LaunchAtStartupCheck.Checked);
            if (this.accountChanged)
            {
                DpiHelper.g(this.UserNameBox.Text.Trim());
                if (this.PasswordBox.Text.Length != 0)
                {
                    // A new password is stored only when it is typed again the same in the
                    // confirmation; Cancel or a different one keeps the stored password.
                    using (ConfirmPasswordForm confirm = new ConfirmPasswordForm())
                    {
                        if ((confirm.ShowDialog(this) == DialogResult.OK) && (confirm.PasswordBox.Text == this.PasswordBox.Text))
                        {
                            DpiHelper.F(this.PasswordBox.Text);
                        }
                    }
                }
            }
            CallHistoryFactory main = Launcher.GetActiveForm();
            if (main != null)
            {
                main.TopMost = this.AlwaysOnTopCheck.Checked;
                main.SetOpacity((double)(1.0F - (((float)this.transparencyTrackBar.Value) / 100.0F)));
            }
            this.applyButton.Enabled = false;
            this.settingsChanged = false;
            this.accountChanged = false;
        }

        /// <summary>
        /// Fills the device lists from the sound devices: microphones from the recording devices,
        /// speakers and ringers from the devices that play. Each list starts with the default
        /// device (-1); the stored device is chosen, or the default when it is not there.
        /// </summary>
        private void LoadDevices()
        {
            this.loadingDevices = true;
            try
            {
                Recorder recorder = new Recorder();
                WaveInfoCollection all = recorder.GetAllDevices();
                this.FillDevices(this.microphoneDeviceCombo, recorder.GetDeviceList(), this.microphoneDevice, true);
                this.FillDevices(this.speakerDeviceCombo, all, this.speakerDevice, false);
                this.FillDevices(this.ringingDeviceCombo, all, this.ringingDevice, false);
            }
            finally
            {
                this.loadingDevices = false;
            }
        }

        private void FillDevices(ComboBox combo, WaveInfoCollection devices, int chosen, bool recording)
        {
            WaveInfo standard = new WaveInfo();
            standard.deviceName = Localizer.Translate("Default");
            combo.Items.Clear();
            combo.Items.Add(new DeviceItem(standard));
            combo.SelectedIndex = 0;
            if (devices == null)
            {
                return;
            }
            for (int i = 0; i < devices.Count; i++)
            {
                WaveInfo device = devices.GetItem(i);
                if (!recording && (device.selectionMode == Audio.Selection.SelectionMode.Mode1))
                {
                    continue;
                }
                combo.Items.Add(new DeviceItem(device));
                if (device.deviceID == chosen)
                {
                    combo.SelectedIndex = combo.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Play plays the ring tone once and turns into Stop until it ends; Stop stops it.
        /// </summary>
        private void PlayButton_Click(object sender, EventArgs e)
        {
            if (this.playButton.Text == Localizer.Translate("btnPlay"))
            {
                if (this.ringTonePath.Length == 0)
                {
                    return;
                }
                this.playButton.Text = Localizer.Translate("btnPlayStop");
                global::f.AudioPreview.Play(this.ringTonePath, false);
            }
            else
            {
                global::f.AudioPreview.Play(null, false);
                this.playButton.Text = Localizer.Translate("btnPlay");
            }
        }

        /// <summary>
        /// The ring tone is a wave file; one that is not (no RIFF/WAVE header) is refused with a
        /// message.
        /// </summary>
        private void BrowseRingToneButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = Localizer.Translate("LRingTone");
                dialog.Filter = Localizer.Translate("WaveFiles") + " (*.wav)|*.wav";
                dialog.RestoreDirectory = true;
                if (this.ringTonePath.Length != 0)
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(this.ringTonePath);
                }
                if ((dialog.ShowDialog(this) != DialogResult.OK) || !File.Exists(dialog.FileName))
                {
                    return;
                }
                this.SetRingTone(dialog.FileName);
            }
        }

        private void SetRingTone(string file)
        {
            if (!IsWaveFile(file))
            {
                MessageBox.Show(this, Localizer.Translate("InvalidWavFile"), Localizer.Translate("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            global::f.AudioPreview.Play(null, false);
            this.playButton.Text = Localizer.Translate("btnPlay");
            this.ringTonePath = file;
            this.ringToneBox.Text = file;
            this.settingsChanged = true;
            this.applyButton.Enabled = true;
        }

        private static bool IsWaveFile(string file)
        {
            byte[] head = new byte[12];
            using (FileStream stream = File.OpenRead(file))
            {
                if (stream.Read(head, 0, head.Length) != head.Length)
                {
                    return false;
                }
            }
            string text = System.Text.Encoding.ASCII.GetString(head);
            return text.StartsWith("RIFF") && (text.Substring(8) == "WAVE");
        }

        /// <summary>
        /// A user name has only a to z, 0 to 9 and '_': another character is refused, and a
        /// pop-up under the box says what is allowed until the box loses the focus.
        /// </summary>
        private void UserNameBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            if (char.IsControl(c) || ((c >= 'a') && (c <= 'z')) || ((c >= '0') && (c <= '9')) || (c == '_'))
            {
                return;
            }
            e.Handled = true;
            AuthSession popup = this.authSession;
            if (popup == null)
            {
                popup = new AuthSession();
                Label text = new Label();
                text.AutoSize = true;
                text.Location = new Point(4, 4);
                text.Text = Localizer.Translate("justlowercase");
                text.BackColor = SystemColors.Info;
                text.ForeColor = SystemColors.InfoText;
                popup.Controls.Add(text);
                popup.BackColor = SystemColors.Info;
                popup.FormBorderStyle = FormBorderStyle.None;
                popup.ShowInTaskbar = false;
                popup.StartPosition = FormStartPosition.Manual;
                popup.ClientSize = new Size(text.PreferredWidth + 8, text.PreferredHeight + 8);
                popup.Owner = this;
                popup.TopMost = true;
            }
            popup.Location = this.UserNameBox.PointToScreen(new Point(0, this.UserNameBox.Height));
            // Showing the pop-up takes the focus from the box, whose LostFocus closes the pop-up:
            // it is kept only once the box has the focus back.
            this.authSession = null;
            popup.SetVisible(true);
            this.UserNameBox.Focus();
            this.authSession = popup;
        }

        /// <summary>
        /// The preview ends on the player's thread; the button changes on the dialog's.
        /// </summary>
        private void AudioPreview_PlaybackStopped(object sender, EventArgs e)
        {
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new EventHandler(this.PlaybackStopped), new object[] { sender, e });
            }
        }

        /// <summary>
        /// The main window goes back to the stored transparency, which the slider may have
        /// changed live without it being saved.
        /// </summary>
        private void Preferences_Closed(object sender, EventArgs e)
        {
            global::f.AudioPreview.PlaybackStopped -= new EventHandler(this.AudioPreview_PlaybackStopped);
            CallHistoryFactory main = Launcher.GetActiveForm();
            if (main != null)
            {
                main.SetOpacity((double)(1.0F - (((float)DpiHelper.Transparency()) / 100.0F)));
            }
        }

    }
}

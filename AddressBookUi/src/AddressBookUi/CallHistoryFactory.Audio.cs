using System;
using Audio.Mixing;
using Audio.Selection;
using E;
using SkinnedControls;
using Telephony2;

namespace AddressBookUi
{
	/// <summary>
	/// The main window's sound: the speaker and microphone sliders set the mixer's volume, the
	/// mute boxes mute it, the meters show the engine's audio levels.
	/// </summary>
	public partial class CallHistoryFactory
	{
		/// <summary>
		/// Both are set in InitializeAudio before any slider or mute handler is attached, so the
		/// handlers never see them unset.
		/// </summary>
		private Mixer speakerMixer;
		private Mixer microphoneMixer;

		private void InitializeAudio()
		{
			speakerMixer = OpenMixer(SoftphoneSettings.SpeakerAudioDeviceId, SelectionMode.Mode0);
			microphoneMixer = OpenMixer(SoftphoneSettings.MicrophoneAudioDeviceId, SelectionMode.Mode1);
			InitializeVolume(tbSpeaker, speakerMixer);
			InitializeVolume(tbMicrophone, microphoneMixer);
			chkMuteSpeaker.CheckedChanged += new EventHandler(this.chkMuteSpeaker_CheckedChanged);
			chkMuteMic.CheckedChanged += new EventHandler(this.chkMuteMic_CheckedChanged);
			phone.AddAudioLevel(new PhoneEventSource.AudioLevelHandler(this.phone_AudioLevel));
		}

		private static Mixer OpenMixer(int deviceId, SelectionMode mode)
		{
			WaveInfo device = new WaveInfo();
			device.deviceID = deviceId;
			device.selectionMode = mode;
			Mixer mixer = new Mixer();
			mixer.Open(device);
			return mixer;
		}

		private void InitializeVolume(B.SkinnedTrackBar slider, Mixer mixer)
		{
			// Maximum is raised first so that the volume read next falls within 0 to 65535.
			slider.Maximum = 65535;
			slider.Value = mixer.GetLineVolume((uint)mixer.GetLineId(-1));
			// Attached after Value is set, so loading the current volume does not write it back to
			// the mixer.
			slider.ValueChanged += new EventHandler(this.volume_ValueChanged);
		}

		private void volume_ValueChanged(object sender, EventArgs e)
		{
			// Only tbSpeaker and tbMicrophone are subscribed. Any slider other than tbSpeaker
			// drives the microphone mixer.
			B.SkinnedTrackBar slider = (B.SkinnedTrackBar)sender;
			(slider == tbSpeaker ? speakerMixer : microphoneMixer).SetVolume(slider.Value);
		}

		private void chkMuteSpeaker_CheckedChanged(object sender, EventArgs e)
		{
			speakerMixer.Muted = chkMuteSpeaker.Checked;
		}

		private void chkMuteMic_CheckedChanged(object sender, EventArgs e)
		{
			microphoneMixer.Muted = chkMuteMic.Checked;
		}

		private void phone_AudioLevel(int playbackLevel, int recordLevel)
		{
			lmSpeaker.Level = playbackLevel;
			lmMicrophone.Level = recordLevel;
		}
	}
}

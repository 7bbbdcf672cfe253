using Audio.Selection;

namespace E
{
    /// <summary>
    /// One wave (sound) device as Recorder lists it and as Mixer.Open / Mixer.SetWaveFormat take it.
    /// The field names are the ones Recorder, Mixer and WaveInfoCollection use.
    /// </summary>
    /// <remarks>
    /// selectionMode tells which way the device works: Mode0 plays (a wave-out device: speaker,
    /// ringer), Mode1 records (a wave-in device: microphone), Mode2 does both. deviceID -1 is the
    /// wave mapper (the default device of that direction), as in the settings
    /// (SoftphoneSettings.SpeakerAudioDeviceId and MicrophoneAudioDeviceId use -1 for "none chosen").
    /// </remarks>
    public class WaveInfo
    {
        public int deviceID;
        public string deviceName;
        public SelectionMode selectionMode;

        public WaveInfo()
        {
            this.deviceID = -1;
            this.deviceName = "";
            this.selectionMode = SelectionMode.Mode0;
        }

        /// <summary>
        /// The device name, so that a WaveInfo shows as its name in a list or combo box.
        /// </summary>
        public override string ToString()
        {
            return this.deviceName ?? "";
        }
    }
}

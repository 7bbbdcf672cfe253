using Audio.Collections;
using Audio.Controls;
using Audio.Mixing;
using Audio.Recording;
using Audio.Selection;
using E;
using e;
using Xunit;

namespace Softphone.Tests.Audio
{
    /// <summary>
    /// Mixer over the audio stand-in (stubs/audio): lines, controls, volume, mute, gain and levels
    /// of the speaker and the microphone.
    /// </summary>
    [Collection(AudioStandInCollection.Name)]
    public class MixerTests
    {
        public MixerTests()
        {
            AudioStandIn.Reset();
        }

        private static WaveInfo Device(int id)
        {
            return new Recorder().GetAllDevices().FindByDeviceId(id);
        }

        [Fact]
        public void NewMixerHasTheSpeakerOpen()
        {
            Mixer mixer = new Mixer();

            Assert.True(mixer.IsEnabled);
            Assert.Equal(0, mixer.GetStatus());
            Assert.Equal(AudioStandIn.SpeakerDeviceId, mixer.GetMixerId());
            Assert.Equal("Stand-in Speaker Mixer", mixer.GetName());
            Assert.Equal("Stand-in Microphone", mixer.GetDeviceName(1));
            Assert.Equal("", mixer.GetDeviceName(9));
            Assert.False(string.IsNullOrEmpty(mixer.GetProductName()));
            Assert.False(string.IsNullOrEmpty(mixer.GetInterfaceName()));
            Assert.True(mixer.GetVersion() > 0);
            Assert.Equal(0, mixer.Start());
        }

        [Fact]
        public void SpeakerMixerLines()
        {
            Mixer mixer = new Mixer();

            LineCollection destinations = mixer.GetDestinations();
            Assert.Single(destinations);
            Assert.Equal("Speakers", destinations[0].Name);
            Assert.Equal(AudioStandIn.SpeakersLineId, destinations[0].LineId);
            Assert.Equal(2, destinations[0].Channels);
            Assert.Equal(2, destinations[0].ControlCount);

            LineCollection sources = mixer.GetSources();
            Assert.Equal(2, sources.Count);
            Assert.Equal(AudioStandIn.WaveLineId, sources.FindByName("Wave").LineId);
            Assert.NotNull(sources.FindById(AudioStandIn.SynthLineId));
            Assert.Equal(2, mixer.GetSourceChannels().Count);

            Assert.Equal(3, mixer.GetLineCount());
            Assert.Equal(2, mixer.GetSourceCount());
            Assert.Equal(1, mixer.GetDestinationCount());
            Assert.Equal((int)AudioStandIn.SpeakersLineId, mixer.GetLineId(AudioStandIn.SpeakerDeviceId));
            Assert.Equal((int)AudioStandIn.SpeakersLineId, mixer.GetLineId(-1));
            Assert.Equal((int)AudioStandIn.MicrophoneLineId, mixer.GetLineId(AudioStandIn.MicrophoneDeviceId));
            Assert.Equal(-1, mixer.GetLineId(5));
        }

        [Fact]
        public void ControlsOfTheSpeakers()
        {
            ControlCollection controls = new Mixer().GetControls();

            Assert.Equal(2, controls.Count);
            ControlDetails volume = controls.FindByName("Volume");
            Assert.Equal(0, volume.Minimum);
            Assert.Equal(65535, volume.Maximum);
            // DST_SPEAKERS
            Assert.Equal(ControlFlags.Value4, volume.Flags);
            ControlDetails mute = controls.FindByName("Mute");
            Assert.Equal(1, mute.Maximum);
            Assert.NotEqual(volume.ControlId, mute.ControlId);
            Assert.Same(mute, controls.FindById(mute.ControlId));
        }

        [Fact]
        public void OpenTheMicrophone()
        {
            Mixer mixer = new Mixer();

            Assert.Equal(0, mixer.Open(Device(AudioStandIn.MicrophoneDeviceId)));

            Assert.Equal(AudioStandIn.MicrophoneDeviceId, mixer.GetMixerId());
            Assert.Equal("Stand-in Microphone Mixer", mixer.GetName());
            Assert.Equal("Recording Control", mixer.GetDestinations()[0].Name);
            Assert.Equal("Microphone", mixer.GetSources()[0].Name);
            ControlCollection controls = mixer.GetControls();
            Assert.NotNull(controls.FindByName("Gain"));
            // SRC_MICROPHONE
            Assert.Equal(ControlFlags.Value4099, controls.FindByName("Volume").Flags);
        }

        [Fact]
        public void OpenTheDefaultDeviceOfEachDirection()
        {
            Mixer mixer = new Mixer();
            WaveInfo defaultIn = new WaveInfo();
            defaultIn.deviceID = -1;
            defaultIn.selectionMode = SelectionMode.Mode1;
            WaveInfo defaultOut = new WaveInfo();
            defaultOut.deviceID = -1;
            defaultOut.selectionMode = SelectionMode.Mode0;

            Assert.Equal(0, mixer.Open(defaultIn));
            Assert.Equal(AudioStandIn.MicrophoneDeviceId, mixer.GetMixerId());
            Assert.Equal(0, mixer.SetWaveFormat(defaultOut));
            Assert.Equal(AudioStandIn.SpeakerDeviceId, mixer.GetMixerId());
            Assert.Equal(0, mixer.SelectDevice(1));
            Assert.Equal(AudioStandIn.MicrophoneDeviceId, mixer.GetMixerId());
        }

        [Fact]
        public void OpenAnUnknownDeviceFails()
        {
            Mixer mixer = new Mixer();
            WaveInfo unknown = new WaveInfo();
            unknown.deviceID = 42;
            unknown.deviceName = "no such device";

            Assert.Equal(AudioStandIn.BadDeviceId, mixer.Open(unknown));
            Assert.Equal(AudioStandIn.BadDeviceId, mixer.GetStatus());
            Assert.Equal(AudioStandIn.SpeakerDeviceId, mixer.GetMixerId());
            Assert.Equal(AudioStandIn.BadDeviceId, mixer.SelectDevice(42));
        }

        [Fact]
        public void SpeakerVolumeIsKept()
        {
            Mixer mixer = new Mixer();

            Assert.Equal(0, mixer.SetVolume(1000));

            Assert.Equal(1000, mixer.GetLineVolume(AudioStandIn.SpeakersLineId));
            // Another mixer sees the same device.
            Assert.Equal(1000, new Mixer().GetLineVolume(AudioStandIn.SpeakersLineId));
            Assert.Equal(1000, AudioStandIn.GetVolume(AudioStandIn.SpeakersLineId));
            // The other lines keep theirs.
            Assert.Equal(49152, mixer.GetLineVolume(AudioStandIn.WaveLineId));
            Assert.Equal(49152, mixer.GetLineVolume(AudioStandIn.MicrophoneLineId));
        }

        [Fact]
        public void LineVolumeByIdIsClampedAndKept()
        {
            Mixer mixer = new Mixer();

            Assert.Equal(0, mixer.SetLineVolume(AudioStandIn.MicrophoneLineId, 12345));
            Assert.Equal(12345, new Mixer().GetLineVolume(AudioStandIn.MicrophoneLineId));
            Assert.Equal(0, mixer.SetLineVolume(AudioStandIn.SpeakersLineId, 100000));
            Assert.Equal(65535, mixer.GetLineVolume(AudioStandIn.SpeakersLineId));
            Assert.Equal(0, mixer.SetLineVolume(AudioStandIn.SpeakersLineId, -5));
            Assert.Equal(0, mixer.GetLineVolume(AudioStandIn.SpeakersLineId));

            Assert.Equal(AudioStandIn.InvalidLine, mixer.SetLineVolume(999, 1));
            Assert.Equal(-1, mixer.GetLineVolume(999));
        }

        [Fact]
        public void SpeakerMuteIsKept()
        {
            Mixer mixer = new Mixer();
            Assert.False(mixer.Muted);

            mixer.Muted = true;

            Assert.True(mixer.Muted);
            Assert.True(new Mixer().Muted);
            Assert.True(AudioStandIn.IsMuted(AudioStandIn.SpeakersLineId));
            Assert.False(AudioStandIn.IsMuted(AudioStandIn.MicrophoneLineId));

            mixer.Muted = false;
            Assert.False(new Mixer().Muted);
        }

        [Fact]
        public void MicrophoneMuteIsItsOwn()
        {
            Mixer speaker = new Mixer();
            Mixer microphone = new Mixer();
            microphone.Open(Device(AudioStandIn.MicrophoneDeviceId));

            microphone.Muted = true;
            microphone.SetVolume(2000);

            Assert.True(AudioStandIn.IsMuted(AudioStandIn.MicrophoneLineId));
            Assert.Equal(2000, AudioStandIn.GetVolume(AudioStandIn.MicrophoneLineId));
            Assert.False(speaker.Muted);
            Assert.Equal(49152, speaker.GetLineVolume(AudioStandIn.SpeakersLineId));
        }

        [Fact]
        public void SelectLineByNameChoosesTheLineVolumeAndMuteActOn()
        {
            Mixer mixer = new Mixer();

            Assert.Equal(0, mixer.SelectLineByName("wave"));
            mixer.SetVolume(300);
            mixer.Muted = true;

            Assert.Equal(300, mixer.GetLineVolume(AudioStandIn.WaveLineId));
            Assert.True(AudioStandIn.IsMuted(AudioStandIn.WaveLineId));
            Assert.Equal(49152, mixer.GetLineVolume(AudioStandIn.SpeakersLineId));
            Assert.False(AudioStandIn.IsMuted(AudioStandIn.SpeakersLineId));
            Assert.Equal(AudioStandIn.InvalidLine, mixer.SelectLineByName("Line In"));
        }

        [Fact]
        public void SetSourceNameChoosesTheSourceControls()
        {
            Mixer mixer = new Mixer();

            ControlCollection first = mixer.GetSourceControls();
            Assert.Equal(0, mixer.SetSourceName("SW Synth"));
            ControlCollection synth = mixer.GetSourceControls();

            Assert.Equal(2, synth.Count);
            Assert.NotEqual(first[0].ControlId, synth[0].ControlId);
            Assert.Equal(ControlFlags.Value4100, synth[0].Flags);
            // Destinations are not sources.
            Assert.Equal(AudioStandIn.InvalidLine, mixer.SetSourceName("Speakers"));
        }

        [Fact]
        public void GainOnlyOnTheMicrophone()
        {
            Mixer mixer = new Mixer();

            Assert.Equal(0, mixer.SetLineGain(AudioStandIn.MicrophoneLineId, 4000));
            Assert.Equal(AudioStandIn.InvalidControl, mixer.SetLineGain(AudioStandIn.SpeakersLineId, 4000));
            Assert.Equal(AudioStandIn.InvalidLine, mixer.SetLineGain(999, 4000));
        }

        [Fact]
        public void LevelFollowsSignalVolumeAndMute()
        {
            Mixer mixer = new Mixer();
            Assert.Equal(0, mixer.GetLineLevel(AudioStandIn.SpeakersLineId));

            Assert.True(AudioStandIn.SetSignalLevel(AudioStandIn.SpeakersLineId, 20000));
            mixer.SetLineVolume(AudioStandIn.SpeakersLineId, 65535);
            Assert.Equal(20000, mixer.GetLineLevel(AudioStandIn.SpeakersLineId));

            mixer.SetLineVolume(AudioStandIn.SpeakersLineId, 32768);
            Assert.Equal((int)(20000L * 32768 / 65535), mixer.GetLineLevel(AudioStandIn.SpeakersLineId));

            mixer.Muted = true;
            Assert.Equal(0, mixer.GetLineLevel(AudioStandIn.SpeakersLineId));

            Assert.Equal(-1, mixer.GetLineLevel(999));
            Assert.False(AudioStandIn.SetSignalLevel(999, 1));
        }

        [Fact]
        public void ResetPutsTheLinesBack()
        {
            Mixer mixer = new Mixer();
            mixer.SetVolume(5);
            mixer.Muted = true;

            AudioStandIn.Reset();

            Assert.Equal(49152, mixer.GetLineVolume(AudioStandIn.SpeakersLineId));
            Assert.False(mixer.Muted);
        }

        [Fact]
        public void ListsCanBeTakenManyTimes()
        {
            Mixer mixer = new Mixer();
            for (int i = 0; i < 500; i++)
            {
                int device = i % 2;
                Assert.Equal(0, mixer.Open(Device(device)));
                // The speaker has two sources, the microphone one.
                Assert.Equal(2 - device, mixer.GetSources().Count);
                Assert.Single(mixer.GetDestinations());
                Assert.Equal(2 + device, mixer.GetControls().Count);
                Assert.Equal(2 + device, mixer.GetSourceControls().Count);
            }
        }
    }
}

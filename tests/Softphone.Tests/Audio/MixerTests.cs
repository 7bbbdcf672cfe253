using Audio.Collections;
using Audio.Controls;
using Audio.Mixing;
using Audio.Selection;
using E;
using Xunit;

namespace Softphone.Tests.Audio
{
    /// <summary>
    /// Mixer over the audio stand-in (stubs/audio): the device it opens, the volume and mute of
    /// the line it acts on, and the choice of that line.
    /// </summary>
    [Collection(AudioStandInCollection.Name)]
    public class MixerTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the reset runs before every test. Volume
        /// and mute outlive a Mixer instance, as a second Mixer sees them.
        /// </summary>
        public MixerTests()
        {
            AudioStandIn.Reset();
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
            // A failed Open leaves the mixer on the speaker device.
            Assert.Equal(AudioStandIn.SpeakerDeviceId, mixer.GetMixerId());
            Assert.Equal(AudioStandIn.BadDeviceId, mixer.SelectDevice(42));
        }

        [Fact]
        public void SpeakerVolumeIsKept()
        {
            Mixer mixer = new Mixer();

            // 0 means success.
            Assert.Equal(0, mixer.SetVolume(1000));

            Assert.Equal(1000, mixer.GetLineVolume(AudioStandIn.SpeakersLineId));
            // Another mixer sees the same device.
            Assert.Equal(1000, new Mixer().GetLineVolume(AudioStandIn.SpeakersLineId));
            // The other lines keep theirs.
            Assert.Equal(49152, mixer.GetLineVolume(AudioStandIn.WaveLineId));
            Assert.Equal(49152, mixer.GetLineVolume(AudioStandIn.MicrophoneLineId));
        }

        [Fact]
        public void SpeakerMuteIsKept()
        {
            Mixer mixer = new Mixer();
            Assert.False(mixer.Muted);

            mixer.Muted = true;

            Assert.True(mixer.Muted);
            Assert.True(new Mixer().Muted);

            mixer.Muted = false;
            Assert.False(new Mixer().Muted);
        }

        [Fact]
        public void SelectLineByNameChoosesTheLineVolumeAndMuteActOn()
        {
            Mixer mixer = new Mixer();

            // Later volume and mute calls act on the selected line.
            Assert.Equal(0, mixer.SelectLineByName("wave"));
            mixer.SetVolume(300);
            mixer.Muted = true;

            Assert.Equal(300, mixer.GetLineVolume(AudioStandIn.WaveLineId));
            Assert.True(mixer.Muted);
            Assert.Equal(49152, mixer.GetLineVolume(AudioStandIn.SpeakersLineId));
            // A new mixer acts on the speakers again, whose mute stayed false.
            Assert.False(new Mixer().Muted);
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
            // A different control id shows that the collection followed the new source.
            Assert.NotEqual(first[0].ControlId, synth[0].ControlId);
            Assert.Equal(ControlFlags.Value4100, synth[0].Flags);
            // Destinations are not sources.
            Assert.Equal(AudioStandIn.InvalidLine, mixer.SetSourceName("Speakers"));
        }
    }
}

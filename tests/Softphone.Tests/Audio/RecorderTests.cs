using Audio.Collections;
using Audio.Recording;
using Audio.Selection;
using E;
using Xunit;

namespace Softphone.Tests.Audio
{
    /// <summary>
    /// Recorder over the audio stand-in (stubs/audio): the device lists the Preferences audio tab
    /// fills its speaker, microphone and ringing lists from.
    /// </summary>
    [Collection(AudioStandInCollection.Name)]
    public class RecorderTests
    {
        /// <summary>
        /// Runs before every test, because xUnit creates an instance per test.
        /// </summary>
        public RecorderTests()
        {
            AudioStandIn.Reset();
        }

        [Fact]
        public void AllDevicesAreTheSpeakerAndTheMicrophone()
        {
            WaveInfoCollection all = new Recorder().GetAllDevices();

            Assert.Equal(2, all.Count);
            WaveInfo speaker = all.GetItem(0);
            Assert.Equal(AudioStandIn.SpeakerDeviceId, speaker.deviceID);
            Assert.Equal("Stand-in Speaker", speaker.deviceName);
            Assert.Equal(SelectionMode.Mode0, speaker.selectionMode);
            WaveInfo microphone = all.GetItem(1);
            Assert.Equal(AudioStandIn.MicrophoneDeviceId, microphone.deviceID);
            Assert.Equal("Stand-in Microphone", microphone.deviceName);
            Assert.Equal(SelectionMode.Mode1, microphone.selectionMode);
            // An index past the end gives null, not an exception.
            Assert.Null(all.GetItem(2));
            // ToString returns the device name.
            Assert.Equal("Stand-in Speaker", speaker.ToString());
        }

        [Fact]
        public void DeviceListHasTheRecordingDevicesOnly()
        {
            WaveInfoCollection recording = new Recorder().GetDeviceList();

            // The speaker is left out. Only the microphone, in selection mode Mode1, is listed.
            Assert.Single(recording);
            Assert.Equal(AudioStandIn.MicrophoneDeviceId, recording.GetItem(0).deviceID);
            Assert.Equal(SelectionMode.Mode1, recording.GetItem(0).selectionMode);
        }

        [Fact]
        public void CollectionFindsDevicesByIdAndName()
        {
            WaveInfoCollection all = new Recorder().GetAllDevices();

            // Ids match list positions here: 0 is the speaker, 1 is the microphone.
            Assert.Equal("Stand-in Microphone", all.FindByDeviceId(1).deviceName);
            Assert.Equal(0, all.FindByName("Stand-in Speaker").deviceID);
            Assert.Null(all.FindByDeviceId(7));
            Assert.Null(all.FindByName("nothing"));
        }

        [Fact]
        public void DeviceInfoLooksUpDevices()
        {
            Recorder recorder = new Recorder();

            Assert.Equal("Stand-in Speaker", recorder.GetDeviceInfoById(0).deviceName);
            Assert.Equal("Stand-in Microphone", recorder.GetDeviceInfo(1).deviceName);
            // -1 is the wave mapper: for a recorder, its own device, the microphone.
            Assert.Equal(AudioStandIn.MicrophoneDeviceId, recorder.GetDeviceInfo(-1).deviceID);

            WaveInfo missing = recorder.GetDeviceInfoById(42);
            // An unknown id gives a WaveInfo with id -1 instead of null, unlike FindByDeviceId.
            Assert.Equal(-1, missing.deviceID);
            Assert.Equal("", missing.deviceName);
        }

        [Fact]
        public void RecorderIsTheMicrophone()
        {
            Recorder recorder = new Recorder();

            Assert.Equal("Stand-in Microphone", recorder.GetRecorderName());
            // The recorder has a single channel.
            Assert.Equal(1, recorder.GetChannelCount());
        }
    }
}

using System.Windows.Forms;
using AddressBookUi;
using E;
using SkinnedControls;
using Xunit;

namespace Softphone.Tests.MainWindowAudio
{
	[Collection(Softphone.Tests.Audio.AudioStandInCollection.Name)]
	public class MainWindowAudioTests
	{
		[Fact]
		public void SpeakerSliderAndMuteDriveTheSpeakerLine()
		{
			AudioStandIn.Reset();
			using (CallHistoryFactory form = new CallHistoryFactory())
			{
				B.SkinnedTrackBar speaker = (B.SkinnedTrackBar)form.Controls["tbSpeaker"];
				speaker.Value = 12000;
				Assert.Equal(12000, AudioStandIn.GetVolume(AudioStandIn.SpeakersLineId));
				((CheckBox)form.Controls["chkMuteSpeaker"]).Checked = true;
				Assert.True(AudioStandIn.IsMuted(AudioStandIn.SpeakersLineId));
			}
		}

		[Fact]
		public void MicrophoneSliderAndMuteDriveTheMicrophone()
		{
			AudioStandIn.Reset();
			using (CallHistoryFactory form = new CallHistoryFactory())
			{
				((B.SkinnedTrackBar)form.Controls["tbMicrophone"]).Value = 3000;
				Assert.Equal(3000, AudioStandIn.GetVolume(AudioStandIn.MicrophoneLineId));
				((CheckBox)form.Controls["chkMuteMic"]).Checked = true;
				Assert.True(AudioStandIn.IsMuted(AudioStandIn.MicrophoneLineId));
			}
		}
	}
}

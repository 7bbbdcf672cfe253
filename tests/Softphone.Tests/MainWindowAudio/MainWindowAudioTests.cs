using System.Windows.Forms;
using AddressBookUi;
using E;
using Xunit;
using static Softphone.Tests.CallHistory.MainWindowPanels;

namespace Softphone.Tests.MainWindowAudio
{
	[Collection(Softphone.Tests.Audio.AudioStandInCollection.Name)]
	public class MainWindowAudioTests
	{
		[Fact]
		public void MetersFollowTheSlidersAndTheMuteBoxesDuringACall()
		{
			// Clears levels and mute state left behind by earlier tests.
			AudioStandIn.Reset();
			using (CallHistoryFactory form = LoggedInWindow())
			{
				B.SkinnedLevelMeter speaker = (B.SkinnedLevelMeter)form.Controls["lmSpeaker"];
				B.SkinnedLevelMeter microphone = (B.SkinnedLevelMeter)form.Controls["lmMicrophone"];
				form.Dial("123");
				((B.SkinnedTrackBar)form.Controls["tbSpeaker"]).Value = 65535;
				WaitUntil(() => speaker.Level == 100);
				Assert.True(form.Controls["chkMuteSpeaker"].Enabled);
				((CheckBox)form.Controls["chkMuteSpeaker"]).Checked = true;
				WaitUntil(() => speaker.Level == 0);
				((CheckBox)form.Controls["chkMuteMic"]).Checked = true;
				WaitUntil(() => microphone.Level == 0);
				Click(form, "btnHangUp");
				form.Close();
			}
		}
	}
}

namespace SkinnedControls
{
	/// <summary>
	/// The engine settings that SoftphoneSettings pushes when they change: auto answer, do not
	/// disturb and the codecs go on to the engine (Telephony.PhoneEngine).
	/// </summary>
	[Author("Alex Moreno")]
	public class AudioEngine
	{
		private static int microphoneLevel;
		private static int speakerLevel;
		private static int silenceThreshold;

		private AudioEngine()
		{
		}

		public static void SetAutoAnswer(bool value) { Telephony.PhoneEngine.Current.AutoAnswer = value; }
		public static void SetCodec(int codecId, bool enabled) { Telephony.PhoneEngine.Current.SetCodec(codecId, enabled); }
		public static void SetDnd(bool value) { Telephony.PhoneEngine.Current.DoNotDisturb = value; }
		public static void SetMicrophoneLevel(int value) { microphoneLevel = value; }
		public static void SetSpeakerLevel(int value) { speakerLevel = value; }
		public static void SetSilenceThreshold(int value) { silenceThreshold = value; }
	}
}

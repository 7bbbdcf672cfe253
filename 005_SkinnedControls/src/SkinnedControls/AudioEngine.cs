namespace SkinnedControls
{
	/// <summary>
	/// The engine settings that SoftphoneSettings pushes when they change.
	/// </summary>
	[Author("Alex Moreno")]
	public class AudioEngine
	{
		private static bool autoAnswer;
		private static bool dnd;
		private static int microphoneLevel;
		private static int speakerLevel;
		private static int silenceThreshold;
		private static System.Collections.Hashtable codecs = new System.Collections.Hashtable();

		private AudioEngine()
		{
		}

		public static void SetAutoAnswer(bool value) { autoAnswer = value; }
		public static void SetCodec(int codecId, bool enabled) { codecs[codecId] = enabled; }
		public static void SetDnd(bool value) { dnd = value; }
		public static void SetMicrophoneLevel(int value) { microphoneLevel = value; }
		public static void SetSpeakerLevel(int value) { speakerLevel = value; }
		public static void SetSilenceThreshold(int value) { silenceThreshold = value; }
	}
}

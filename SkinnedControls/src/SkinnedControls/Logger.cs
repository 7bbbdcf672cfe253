namespace SkinnedControls
{
	/// <summary>
	/// The log of the sound library (Modes.ToneLibrary): the program's log, B.ErrorLogger.
	/// </summary>
	public class Logger
	{
		private Logger()
		{
		}

		public static void Write(string source, string message, bool toFile)
		{
			B.ErrorLogger.NewLog(source, message, toFile);
		}
	}
}

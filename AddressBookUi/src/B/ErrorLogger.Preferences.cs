using System.IO;

namespace B
{
	public partial class ErrorLogger
	{
		/// <summary>
		/// Whether the log (Softphone.log) mentions the text, for example a user name. No log yet
		/// gives false.
		/// </summary>
		public static bool Contains(string text)
		{
			lock (sync)
			{
				if (!File.Exists(LogPath()))
					return false;
				return File.ReadAllText(LogPath(), A()).IndexOf(text) >= 0;
			}
		}
	}
}

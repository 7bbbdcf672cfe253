using System;
using System.Text;

namespace SkinnedControls
{
	/// <summary>
	/// The settings' text encoding, the scrambling of the stored password, and the log.
	/// </summary>
	[Author("Sam Example")]
	public class Hashing
	{
		private const int ScrambleMask = 0x5A;

		private Hashing()
		{
		}

		/// <summary>
		/// Latin-1: every byte maps to one character and back, so cipher bytes survive the
		/// byte/string round trips of the password chain.
		/// </summary>
		public static Encoding TextEncoding
		{
			get { return B.ErrorLogger.A(); }
		}

		public static Encoding GetEncoding()
		{
			return TextEncoding;
		}

		/// <summary>
		/// Flips the low bits of each character; applying it twice gives the text back.
		/// </summary>
		public static string Scramble(string text)
		{
			StringBuilder result = new StringBuilder(text.Length);
			foreach (char ch in text)
				result.Append((char)(ch ^ ScrambleMask));
			return result.ToString();
		}

		public static string Unscramble(string text)
		{
			return Scramble(text);
		}

		public static void WriteLog(string source, string message, bool toFile)
		{
			B.ErrorLogger.A(source, message, toFile);
		}
	}
}

using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using H;

namespace B
{
	/// <summary>
	/// The program's log, Softphone.log beside the executable.
	/// </summary>
	public partial class ErrorLogger
	{
		private static object sync = new object();

		private ErrorLogger()
		{
		}

		/// <summary>
		/// The log file: Softphone.log in the executable's folder.
		/// </summary>
		public static string LogPath()
		{
			return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Softphone.log");
		}

		/// <summary>
		/// Writes a line to the console and, when toFile is true, appends it to the log file.
		/// A failure to write the file is not caught, so the first write doubles as the
		/// write-permission check.
		/// </summary>
		public static void A(string source, string message, bool toFile)
		{
			A(source, message, toFile, true);
		}

		public static void A(string source, string message, bool toFile, bool toConsole)
		{
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + source + " " + message;
			if (toConsole)
				Console.WriteLine(line);
			if (!toFile)
				return;
			lock (sync)
			{
				using (StreamWriter writer = new StreamWriter(LogPath(), true, A()))
				{
					writer.WriteLine(line);
				}
			}
		}

		public static void NewLog(string source, string message, bool toFile)
		{
			A(source, message, toFile);
		}

		/// <summary>
		/// The text encoding of the log and of the files the program reads byte for byte
		/// (Latin-1: every byte maps to one character and back).
		/// </summary>
		public static Encoding A()
		{
			return Encoding.GetEncoding(28591);
		}

		public static SystemInfo GetSystemInfo()
		{
			return new SystemInfo(Environment.OSVersion);
		}
	}
}

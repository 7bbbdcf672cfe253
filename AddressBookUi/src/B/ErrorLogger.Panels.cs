namespace B
{
	public partial class ErrorLogger
	{
		/// <summary>
		/// The panels' name for A: a line to the console and, when toFile is true, to the log.
		/// </summary>
		public static void Write(string source, string message, bool toFile)
		{
			A(source, message, toFile);
		}
	}
}

namespace B
{
	public partial class ErrorLogger
	{
		public static void Log(string source, string message, bool toFile)
		{
			A(source, message, toFile);
		}
	}
}

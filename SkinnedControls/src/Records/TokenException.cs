namespace Records
{
	/// <summary>
	/// An access token could not be opened (for example a thread that has no token of its own).
	/// </summary>
	public class TokenException : AppException
	{
		public TokenException(string msg) : base (msg) {}
	}
}

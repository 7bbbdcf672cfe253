namespace Softphone.CallsHistoryServices
{
	/// <summary>
	/// Sumamry description for CallType.
	/// </summary>
	public enum CallType
	{
		In=0,
		Out=1,
		/// <summary>
		/// Unknown is 99, not 2, so code must not treat the values as a contiguous range.
		/// </summary>
		Unknown=99
	}
}

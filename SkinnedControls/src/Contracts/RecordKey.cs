namespace Contracts
{
	/// <summary>
	/// Header of an access entry: its type, flags and size in bytes.
	/// </summary>
	public struct RecordKey
	{
		public byte Type;
		public byte Flags;
		public ushort Size;
	}
}

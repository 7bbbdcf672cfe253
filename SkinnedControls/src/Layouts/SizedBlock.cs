namespace Layouts
{
	/// <summary>
	/// An entry header read as its size and a reserved word.
	/// </summary>
	public struct SizedBlock
	{
		public ushort Size;
		public ushort Reserved;
	}

	/// <summary>
	/// An entry header read as one size value.
	/// </summary>
	public struct SizedBlockEx
	{
		public uint Size;
	}
}

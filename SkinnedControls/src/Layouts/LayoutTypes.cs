/*
 * Declares a handle wrapper, a size-and-offset struct, a counter and a flag enum, all plain data
 * without behavior.
 */
using System;

namespace Layouts
{
	public struct Handle
	{
		public IntPtr Value;
	}

	public struct Extents
	{
		public int Width;
		public int Height;
		public int Horizontal;
		public int Vertical;
	}

	[Flags]
	public enum Bounds : uint
	{
		Flag1 = 65536u,
		Flag2 = 131072u,
		Flag3 = 262144u,
		Flag4 = 524288u,
		Flag5 = 1048576u,
		/// <summary>
		/// Equals Flag1 through Flag4 combined: 65536 + 131072 + 262144 + 524288 = 983040.
		/// </summary>
		Flag6 = 983040u,
		/// <summary>
		/// Flag7, Flag8 and Flag9 all equal Flag2 (131072), so ToString and switch cannot tell the
		/// four apart.
		/// </summary>
		Flag7 = 131072u,
		Flag8 = 131072u,
		Flag9 = 131072u,
		Flag10 = 2031616u,
		Flag11 = 65535u,
		Flag12 = 16777216u,
		Flag13 = 33554432u,
		Flag14 = 2147483648u,
		Flag15 = 1073741824u,
		Flag16 = 536870912u,
		Flag17 = 268435456u,
	}

	public struct Counter
	{
		public uint Count;
	}
}

/*
 * Defines a flag set used as a kind or owner field in several record structs; it repeats the bit
 * layout of other flag enums under different names.
 */
using System;

namespace Options
{
	[Flags]
	public enum Preferences : uint
	{
		/// <summary>
		/// Is 1, not 0, so default(Preferences) names no member and None2 is a real bit that can be
		/// combined.
		/// </summary>
		None2 = 1u,
		Flag1b = 2u,
		Flag2b = 65536u,
		Flag3b = 131072u,
		Flag4b = 262144u,
		Flag5b = 524288u,
		Flag6b = 1048576u,
		Flag7b = 983040u,
		Flag8b = 131072u,
		Flag9b = 131072u,
		Flag10b = 131072u,
		Flag11b = 2031616u,
		/// <summary>
		/// Covers the low 16 bits, so it overlaps None2 and Flag1b.
		/// </summary>
		Flag12b = 65535u,
		Flag13b = 16777216u,
		Flag14b = 33554432u,
		Flag15b = 2147483648u,
		Flag16b = 1073741824u,
		Flag17b = 536870912u,
		Flag18b = 268435456u,
	}
}

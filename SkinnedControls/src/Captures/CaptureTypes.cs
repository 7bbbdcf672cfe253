/*
 * Declares flag, stage and snapshot types with no behavior; several combined members are unions of
 * single bits, traced below, and some members share one value.
 */
using System;

namespace Captures
{
	[Flags]
	public enum Categories : uint
	{
		Access1 = 1u,
		Access2 = 2u,
		Access4 = 4u,
		Access8 = 8u,
		Access16 = 16u,
		Access32 = 32u,
		Access64 = 64u,
		Access128 = 128u,
		Access256 = 256u,
		/// <summary>
		/// Is 983040 + 511: the four bits from 65536 to 524288 plus every bit from 1 to 256
		/// (1+2+4+...+256 = 511).
		/// </summary>
		Access983551 = 983551u,
		/// <summary>
		/// 131080 is 131072 + 8, so it carries Access8 as well as Access131072.
		/// </summary>
		Access131080 = 131080u,
		/// <summary>
		/// 131296 is 131072 + 224, that is Access128, Access64 and Access32 on top of Access131072.
		/// </summary>
		Access131296 = 131296u,
		Access131072 = 131072u,
	}

	public struct Sample
	{
		public uint Count3;
	}

	public enum Stage : uint
	{
		Stage0 = 0u,
		Stage1 = 1u,
		Stage2 = 2u,
		Stage3 = 3u,
		Stage4 = 4u,
		Stage5 = 5u,
		Stage6 = 6u,
		Stage7 = 7u,
		Stage8 = 8u,
		Stage9 = 9u,
		Stage10 = 10u,
		Stage11 = 11u,
		Stage12 = 12u,
	}

	public struct Snapshot
	{
		public Contracts.TimeStamp Recorded;
		public Contracts.TimeStamp Updated;
		public long Size;
		public Codes.Role RoleValue;
		public Codes.Variant VariantValue;
		public uint Count1;
		public uint Count2;
		public uint Count3;
		public uint Count4;
		public Contracts.TimeStamp Expires;
	}

	[Flags]
	public enum Filters : uint
	{
		Filter0 = 65536u,
		Filter1 = 131072u,
		Filter2 = 262144u,
		Filter3 = 524288u,
		Filter4 = 1048576u,
		/// <summary>
		/// Equals Filter0 through Filter3 combined: 65536 + 131072 + 262144 + 524288 = 983040.
		/// </summary>
		Filter5 = 983040u,
		/// <summary>
		/// Filter1, Filter6, Filter7 and Filter8 all equal 131072, so a switch cannot list more
		/// than one of them as a case and ToString prints a single name for all four.
		/// </summary>
		Filter6 = 131072u,
		Filter7 = 131072u,
		Filter8 = 131072u,
		/// <summary>
		/// Equals Filter0 through Filter4 combined: 983040 + 1048576 = 2031616.
		/// </summary>
		Filter9 = 2031616u,
		/// <summary>
		/// Covers the whole low 16 bits, so it overlaps Filter17 through Filter25.
		/// </summary>
		Filter10 = 65535u,
		Filter11 = 16777216u,
		Filter12 = 33554432u,
		Filter13 = 2147483648u,
		Filter14 = 1073741824u,
		Filter15 = 536870912u,
		Filter16 = 268435456u,
		Filter17 = 1u,
		Filter18 = 2u,
		Filter19 = 4u,
		Filter20 = 8u,
		Filter21 = 16u,
		Filter22 = 32u,
		Filter23 = 64u,
		Filter24 = 128u,
		Filter25 = 256u,
		/// <summary>
		/// Is Filter9 plus every bit from 1 to 256: 2031616 + 511 = 2032127.
		/// </summary>
		Filter26 = 2032127u,
		Filter27 = 1179785u,
		Filter28 = 1179926u,
		Filter29 = 1179808u,
	}
}

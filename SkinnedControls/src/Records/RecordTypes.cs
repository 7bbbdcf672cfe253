/*
 * Declares flag enums, interop structs with fixed marshalled layouts, a session record class and
 * an explicit-layout union. The union overlays three views of the same memory, and the combined
 * rights members are unions of single bits, traced below.
 */
using System;
using System.Runtime.InteropServices;

namespace Records
{
	[Flags]
	public enum SecurityFlags : uint
	{
		Rights0 = 65536u,
		Rights1 = 131072u,
		Rights2 = 262144u,
		Rights3 = 524288u,
		Rights4 = 1048576u,
		Rights5 = 983040u,
		Rights6 = 131072u,
		Rights7 = 131072u,
		Rights8 = 131072u,
		Rights9 = 2031616u,
		Rights10 = 65535u,
		Rights11 = 16777216u,
		Rights12 = 33554432u,
		Rights13 = 2147483648u,
		Rights14 = 1073741824u,
		Rights15 = 536870912u,
		Rights16 = 268435456u,
		Rights17 = 1u,
		Rights18 = 2u,
		Rights19 = 4u,
		Rights20 = 128u,
		Rights21 = 256u,
		/// <summary>
		/// Is Rights9 plus every bit from 1 to 256: 2031616 + 511 = 2032127.
		/// </summary>
		Rights22 = 2032127u,
		/// <summary>
		/// Is Rights4 and Rights1 plus Rights20 and Rights17: 1048576 + 131072 + 128 + 1 = 1179777.
		/// </summary>
		Rights23 = 1179777u,
		/// <summary>
		/// Is Rights4 and Rights1 plus Rights21 and Rights18: 1179648 + 256 + 2 = 1179906.
		/// </summary>
		Rights24 = 1179906u,
		/// <summary>
		/// Is Rights4 and Rights1 plus Rights20: 1179648 + 128 = 1179776.
		/// </summary>
		Rights25 = 1179776u,
	}

	public struct FixedBytes
	{
		/// <summary>
		/// Makes the marshaller lay the array out as exactly six inline bytes instead of a pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public byte[] Bytes6;
	}

	[Flags]
	public enum Capabilities : uint
	{
		None3 = 0u,
		Flag1c = 1u,
		Flag2c = 2u,
		/// <summary>
		/// Takes the top bit of the uint.
		/// </summary>
		Flag3c = 2147483648u,
	}

	public struct Token
	{
		public IntPtr Handle3;
	}

	public partial class SessionInfo
	{
		public Contracts.TimeStamp Stamp2;
		public Contracts.TimeStamp Flag4c;
		public DateTime Created;
		public Codes.Role RoleValue;
		public Codes.Variant VariantValue;
		public uint Count1;
		public uint Count2;
		public uint Digest;
		public uint Count3;
		public Contracts.TimeStamp Expires;
	}

	/// <summary>
	/// All three fields start at offset 0, so writing one changes the bytes seen through the
	/// others, and the struct is as large as its largest view.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct Union
	{
		[FieldOffset(0)]
		public Contracts.RecordKey Raw;
		[FieldOffset(0)]
		public Layouts.SizedBlock Sized;
		[FieldOffset(0)]
		public Layouts.SizedBlockEx Sized2;
	}

	public struct Header
	{
		public Contracts.RecordKey Size;
		public Options.Preferences Kind3;
		public uint Version;
		public System.Guid Id2;
		public System.Guid Parent2;
		public uint Flags2;
	}
}

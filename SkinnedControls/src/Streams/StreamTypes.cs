/*
 * Declares a byte-writing stream contract and two flag enums. Member names in StreamFeatures do
 * not match their values, so code must go by the values.
 */
using System;

namespace Streams
{
	[Flags]
	public enum StreamFeatures : uint
	{
		Feature1 = 65536u,
		Feature2 = 131072u,
		Feature4 = 262144u,
		Feature8 = 524288u,
		Feature16 = 1048576u,
		Feature32 = 983040u,
		/// <summary>
		/// Feature64, Feature128 and Feature256 all equal Feature2 (131072), so they test the same
		/// bit.
		/// </summary>
		Feature64 = 131072u,
		Feature128 = 131072u,
		Feature256 = 131072u,
		Feature512 = 2031616u,
		Feature1024 = 65535u,
		Feature2048 = 16777216u,
		Feature4096 = 33554432u,
		Feature8192 = 2147483648u,
		Feature16384 = 1073741824u,
		Feature32768 = 536870912u,
		Feature65536 = 268435456u,
		Feature131072 = 1u,
		Feature262144 = 2u,
		Feature524288 = 8u,
		Feature1048576 = 16u,
		Feature2097152 = 32u,
		Feature4194304 = 64u,
		Feature8388608 = 128u,
		Feature16777216 = 256u,
		Feature33554432 = 512u,
		/// <summary>
		/// Is 2031616 + 1023, which sets bit 4 as well, a bit no member of this enum names.
		/// </summary>
		Feature67108864 = 2032639u,
	}

	/// <summary>
	/// Position is read-only here, so writers can only append through WriteByte and the two Write
	/// overloads; the three-argument Write takes a slice by offset and length.
	/// </summary>
	public interface IByteStream
	{
		long Position { get; }
		void Flush();
		void WriteByte(int bval);
		void Write(byte[] buffer);
		void Write(byte[] buf, int off, int len);
	}

	public enum Kind
	{
		Primary = 1,
	}

	[Flags]
	public enum Flags8 : byte
	{
		Bit1 = 1,
		Bit2 = 2,
		Bit3 = 4,
		Bit4 = 8,
		Bit5 = 16,
		/// <summary>
		/// Is 31, that is Bit1 through Bit5 combined, not the single bit 32, so no member names bit
		/// 32.
		/// </summary>
		Bit6 = 31,
		Bit7 = 64,
		Bit8 = 128,
	}
}

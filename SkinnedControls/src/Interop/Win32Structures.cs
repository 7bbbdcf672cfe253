/*
 * Declares flag and value types laid out for Win32 interop: several flag enums repeat one bit
 * pattern under different names, and KeyBlock uses a fixed inline array for marshalling. The
 * combined members are unions of single bits, traced below.
 */
using System;
using System.Runtime.InteropServices; 

namespace Interop
{			
	#region Win32 Structures	

	[Flags]
	public enum AccessFlags : uint
	{
		Base = 65536u,
		Write = 131072u,
		Execute = 262144u,
		Delete = 524288u,
		Create = 1048576u,
		/// <summary>
		/// Is Base, Write, Execute and Delete combined: 65536 + 131072 + 262144 + 524288 = 983040.
		/// </summary>
		AllAccess = 983040u,
		/// <summary>
		/// Query, Notify and Enumerate all equal Write (131072), so HasFlag on any of them tests
		/// the same bit and ToString shows one name for all four.
		/// </summary>
		Query = 131072u,
		Notify = 131072u,
		Enumerate = 131072u,
		/// <summary>
		/// Equals Base through Create combined: 983040 + 1048576 = 2031616.
		/// </summary>
		Mask = 2031616u,
		/// <summary>
		/// Spans the whole low 16 bits, so it includes Open and Close.
		/// </summary>
		Reserved = 65535u,
		Extended = 16777216u,
		Control = 33554432u,
		Signed = 2147483648u,
		Hidden = 1073741824u,
		Locked = 536870912u,
		Special = 268435456u,
		Open = 1u,
		Close = 2u,
		/// <summary>
		/// Is Mask plus Open and Close: 2031616 + 1 + 2 = 2031619.
		/// </summary>
		Full = 2031619u,
	}

	public enum Priority : uint
	{
		Low = 0u,
		Normal = 1u,
		High = 2u,
		Urgent = 3u,
		Idle = 4u,
	}

	public struct KeyBlock
	{
		/// <summary>
		/// The marshaller lays Bytes out inline as eight chars instead of a pointer; with a
		/// struct's default ANSI char set each char takes one byte.
		/// </summary>
		private const int ByteCount = 8;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=ByteCount)]
		public char[] Bytes;			
		public Contracts.TimeStamp Key;
	}

	public enum StatusCode
	{
		Success = 0,
		MIRRORING_DRIVER = 8,		
	}

	[Flags]
	public enum RegionFlags : uint
	{
		Rect = 65536u,
		Clip = 131072u,
		Outline = 262144u,
		Grouped = 524288u,
		Hatch = 1048576u,
		Mask = 983040u,
		Inset = 131072u,
		Outset = 131072u,
		Extend = 131072u,
		Complex = 2031616u,
		Empty = 65535u,
		Rotated = 16777216u,
		Flipped = 33554432u,
		Scaled = 2147483648u,
		Clipped = 1073741824u,
		Border = 536870912u,
		Padded = 268435456u,
		Anchored = 1u,
		Bounded = 2u,
		Option4 = 4u,
		Option8 = 8u,
		Option16 = 16u,
		Option32 = 32u,
		Option64 = 64u,
		Option128 = 128u,
		Option256 = 256u,
		Option512 = 512u,
		Option1024 = 1024u,
		Option2048 = 2048u,
		/// <summary>
		/// Is Complex plus every option bit from 1 to 2048: 2031616 + 4095 = 2035711; AllAccess is
		/// only a second name for the same value.
		/// </summary>
		All = 2035711u,
		AllAccess = All,
	}

	[Flags]
	public enum KeyModifiers : ushort
	{
		Shift = 1,
		Ctrl = 2,
		Alt = 4,
		Win = 8,
		Tab = 16,
		Escape = 32,
		Enter = 256,
		Space = 512,
		Up = 1024,
		Down = 2048,
		Left = 4096,
		Right = 8192,
		Home = 16384,
		End = 32768,
	}

	[Flags]
	public enum ThreadAccess : uint
	{
		Terminate = 65536u,
		Suspend = 131072u,
		Resume = 262144u,
		Query2 = 524288u,
		SetInfo = 1048576u,
		GetInfo = 983040u,
		SetThread = 131072u,
		Read2 = 131072u,
		Control2 = 131072u,
		Impersonate = 2031616u,
		Direct = 65535u,
		Synchronize = 16777216u,
		Standard = 33554432u,
		Delete2 = 2147483648u,
		Object = 1073741824u,
		Access = 536870912u,
		Local = 268435456u,
		Limited = 1u,
		Quota = 2u,
		Wait = 4u,
		Right8 = 8u,
		Right16 = 16u,
		Right32 = 32u,
		Right128 = 128u,
		Right256 = 256u,
		/// <summary>
		/// Is Impersonate plus every bit from 1 to 256 (2031616 + 511), which also sets bit 64, a
		/// bit no member names.
		/// </summary>
		AllRights = 2032127u,
		/// <summary>
		/// Is SetInfo and Suspend plus Right128, Right8 and Limited: 1048576 + 131072 + 137 =
		/// 1179785.
		/// </summary>
		ReadRights = 1179785u,
		/// <summary>
		/// Is SetInfo and Suspend plus Right256, Right16, Wait and Quota: 1179648 + 278 = 1179926.
		/// </summary>
		WriteRights = 1179926u,
		/// <summary>
		/// Is SetInfo and Suspend plus Right128 and Right32: 1179648 + 160 = 1179808.
		/// </summary>
		ExecuteRights = 1179808u,
	}

	#endregion	
}

/*
 * Declares record structs, node flags, a phase enum and the skinning interface that skinned
 * controls implement; only the interface carries members to call, and the structs are plain data.
 */
using System;

namespace Contracts
{
	public struct SegmentInfo
	{
		public RecordKey Key;
		public Options.Preferences Owner;
		public uint Length;
	}

	[Flags]
	public enum NodeFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag4 = 4,
		Flag8 = 8,
		Flag16 = 16,
		Flag8192 = 8192,
		Flag65536 = 65536,
		/// <summary>
		/// 1114112 is 1048576 + 65536, so it contains Flag65536.
		/// </summary>
		Flag1114112 = 1114112,
		Flag131072 = 131072,
		/// <summary>
		/// 262148 is 262144 + 4, so HasFlag(Flag262148) is true only when Flag4 is also set.
		/// </summary>
		Flag262148 = 262148,
		Flag64 = 64,
		Flag128 = 128,
	}

	public struct TimeStamp
	{
		public uint Stamp;
		public int Offset;
	}

	public enum Phase
	{
		Initial = 0,
		Running = 1,
		Complete = 2,
	}

	[SkinnedControls.Author("Alex Moreno")]
	public interface ISkinnable
	{
		/// <summary>
		/// Readable only through this property; SetSkin is the member here that changes it.
		/// </summary>
		AllaVik.Skins.SkinType Skin { get; }
		void SetSkin(AllaVik.Skins.SkinType value);
		bool GetRenderAsLogic();
		void SetRenderAsLogic(bool value);
		void RefreshSkin();
	}

	public struct HandleSet
	{
		private IntPtr handle;
		private Codes.State state;
		private Interop.Priority priority;
		private Rendering.Direction direction;
		private IntPtr secondHandle;
	}
}

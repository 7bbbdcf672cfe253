/*
 * Declares state, channel and attachment enums and a packet struct, plain values with no behavior.
 */
namespace Rendering
{
	public enum Direction : uint
	{
		Idle = 0u,
		Start = 1u,
		Pause = 2u,
		Resume2 = 3u,
		Stop = 4u,
		Reset = 5u,
		Seek = 6u,
		Flush = 7u,
		Done = 8u,
	}

	public struct Packet
	{
		public Contracts.RecordKey Header;
		public Options.Preferences Payload;
		public uint Length;
	}

	/// <summary>
	/// Starts at 1, so default(Channel) is 0 and names no member.
	/// </summary>
	public enum Channel : uint
	{
		Step1 = 1u,
		Step2 = 2u,
		Step3 = 3u,
		Step4 = 4u,
		Step5 = 5u,
		Step6 = 6u,
		Step7 = 7u,
		Step8 = 8u,
		Step9 = 9u,
		Step10 = 10u,
		Step11 = 11u,
		Step12 = 12u,
		Step13 = 13u,
		Step14 = 14u,
		Step15 = 15u,
	}

	public enum Attachment : byte
	{
		Soft = 2,
		Hard = 4,
	}
}

using System;
using System.Runtime.InteropServices;
using Contracts;
using Layouts;

namespace Styles
{
	/// <summary>
	/// An access control entry as stored in an ACL (Rendering.Packet): the header (type, flags,
	/// size), the access mask, and the SID that starts where the packet's last field is.
	/// </summary>
	public class EntryRecord
	{
		private RecordKey header;
		private Bounds mask;
		private Principal sid;

		public EntryRecord(IntPtr entry)
		{
			Rendering.Packet packet = (Rendering.Packet) Marshal.PtrToStructure(entry, typeof(Rendering.Packet));
			header = packet.Header;
			mask = (Bounds) packet.Payload;
			sid = new Principal(entry + (int) Marshal.OffsetOf(typeof(Rendering.Packet), "Length"));
		}

		public RecordKey Header
		{
			get { return header; }
		}

		public Bounds Mask
		{
			get { return mask; }
		}

		public Principal Sid
		{
			get { return sid; }
		}
	}
}

using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Styles
{
	/// <summary>
	/// A set of privileges, laid out as TOKEN_PRIVILEGES: the count (4 bytes), then one
	/// LUID_AND_ATTRIBUTES (Bindings.EntryRecord, 12 bytes) per privilege.
	/// </summary>
	public class PrivilegeSet
	{
		private ArrayList privileges = new ArrayList();

		public PrivilegeSet()
		{
		}

		public PrivilegeSet(HandleInfo info)
		{
			int count = Marshal.ReadInt32(info.Handle);
			int size = Marshal.SizeOf(typeof(Bindings.EntryRecord));
			for (int i = 0; i < count; i++)
				privileges.Add(new Privilege((Bindings.EntryRecord) Marshal.PtrToStructure(info.Handle + 4 + i * size, typeof(Bindings.EntryRecord))));
		}

		public int Count
		{
			get { return privileges.Count; }
		}

		public Privilege this[int index]
		{
			get { return (Privilege) privileges[index]; }
		}

		public void AddPriviledge(Privilege privilege)
		{
			privileges.Add(privilege);
		}

		/// <summary>
		/// The set as the bytes of a TOKEN_PRIVILEGES, for AdjustTokenPrivileges.
		/// </summary>
		public byte[] GetPriviledgeBytes()
		{
			int size = Marshal.SizeOf(typeof(Bindings.EntryRecord));
			byte[] bytes = new byte[4 + privileges.Count * size];
			BitConverter.GetBytes(privileges.Count).CopyTo(bytes, 0);
			for (int i = 0; i < privileges.Count; i++)
			{
				Bindings.EntryRecord record = ((Privilege) privileges[i]).Record;
				BitConverter.GetBytes(record.Stamp.Stamp).CopyTo(bytes, 4 + i * size);
				BitConverter.GetBytes(record.Stamp.Offset).CopyTo(bytes, 8 + i * size);
				BitConverter.GetBytes(record.Value).CopyTo(bytes, 12 + i * size);
			}
			return bytes;
		}
	}
}

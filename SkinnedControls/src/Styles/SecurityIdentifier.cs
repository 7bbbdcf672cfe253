using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Styles
{
	/// <summary>
	/// The access control list a token gives the objects it creates (its default DACL): the
	/// entries in order, allowed ones as Streams.SharedHandle and denied ones as
	/// Appearance.ExclusiveHandle. A null ACL has no entries.
	/// </summary>
	public class SecurityIdentifier
	{
		private const byte AllowedType = 0;
		private const byte DeniedType = 1;

		private ArrayList entries = new ArrayList();

		/// <summary>
		/// Reads the ACL at acl: an 8-byte header whose ushort at offset 4 is the entry count,
		/// then the entries, each as long as its header says.
		/// </summary>
		public SecurityIdentifier(IntPtr acl)
		{
			if (acl == IntPtr.Zero)
				return;
			int count = (ushort) Marshal.ReadInt16(acl, 4);
			IntPtr entry = acl + 8;
			for (int i = 0; i < count; i++)
			{
				EntryRecord record = new EntryRecord(entry);
				if (record.Header.Type == AllowedType)
					entries.Add(new Streams.SharedHandle(record));
				else if (record.Header.Type == DeniedType)
					entries.Add(new Appearance.ExclusiveHandle(record));
				entry += record.Header.Size;
			}
		}

		public int Count
		{
			get { return entries.Count; }
		}

		public AccessEntry this[int index]
		{
			get { return (AccessEntry) entries[index]; }
		}
	}
}

using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Styles
{
	/// <summary>
	/// The groups of an access token, read from a TOKEN_GROUPS: the count (Layouts.Counter),
	/// then one SID_AND_ATTRIBUTES (Bindings.HandleInfo) per group, aligned to a pointer.
	/// </summary>
	public class TokenGroups
	{
		private ArrayList groups = new ArrayList();

		public TokenGroups(HandleInfo info)
		{
			Layouts.Counter counter = (Layouts.Counter) Marshal.PtrToStructure(info.Handle, typeof(Layouts.Counter));
			int size = Marshal.SizeOf(typeof(Bindings.HandleInfo));
			for (int i = 0; i < counter.Count; i++)
			{
				Bindings.HandleInfo entry = (Bindings.HandleInfo) Marshal.PtrToStructure(info.Handle + IntPtr.Size + i * size, typeof(Bindings.HandleInfo));
				groups.Add(new Sid(entry.Sid));
			}
		}

		public int Count
		{
			get { return groups.Count; }
		}

		public Sid this[int index]
		{
			get { return (Sid) groups[index]; }
		}
	}
}

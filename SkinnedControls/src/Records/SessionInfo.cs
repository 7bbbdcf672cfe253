using System;
using System.Runtime.InteropServices;

namespace Records
{
	public partial class SessionInfo
	{
		/// <summary>
		/// Reads the TOKEN_STATISTICS (Captures.Snapshot) at statistics. An expiration time past
		/// DateTime's range (Windows gives the largest value, "never") reads as DateTime.MaxValue.
		/// </summary>
		public SessionInfo(IntPtr statistics)
		{
			Captures.Snapshot native = (Captures.Snapshot) Marshal.PtrToStructure(statistics, typeof(Captures.Snapshot));
			Stamp2 = native.Recorded;
			Flag4c = native.Updated;
			Created = native.Size >= 0 && native.Size <= DateTime.MaxValue.ToFileTimeUtc() ? DateTime.FromFileTimeUtc(native.Size) : DateTime.MaxValue;
			RoleValue = native.RoleValue;
			VariantValue = native.VariantValue;
			Count1 = native.Count1;
			Count2 = native.Count2;
			Digest = native.Count3;
			Count3 = native.Count4;
			Expires = native.Expires;
		}
	}
}

using System;

namespace Styles
{
	/// <summary>
	/// The SID a token names: its user, owner, primary group or one of its groups.
	/// </summary>
	public class Sid : Principal
	{
		public Sid(IntPtr sid) : base(sid)
		{
		}
	}
}

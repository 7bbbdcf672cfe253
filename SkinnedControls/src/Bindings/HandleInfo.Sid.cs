using System;

namespace Bindings
{
	public partial struct HandleInfo
	{
		/// <summary>
		/// Read as SID_AND_ATTRIBUTES (the Inner of an Appearance.Wrapper, which is a TOKEN_USER,
		/// and each group of a TOKEN_GROUPS), Handle is the SID and Size its attributes.
		/// </summary>
		public IntPtr Sid
		{
			get { return Handle; }
		}
	}
}

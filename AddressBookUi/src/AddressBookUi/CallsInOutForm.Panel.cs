using System;

namespace AddressBookUi
{
	public partial class CallsInOutForm
	{
		/// <summary>
		/// The left panel's name for GetOwnedHandles: the details panel's handle while it shows.
		/// </summary>
		public new IntPtr[] A()
		{
			return GetOwnedHandles();
		}
	}
}

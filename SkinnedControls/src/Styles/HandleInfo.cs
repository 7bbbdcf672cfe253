using System;
using System.Runtime.InteropServices;
using Rendering;

namespace Styles
{
	/// <summary>
	/// A block of unmanaged memory of a given length for a native call to fill (the token
	/// information of AccessTokenBase); Dispose frees it.
	/// </summary>
	public class HandleInfo : DisposableBase
	{
		private IntPtr handle;
		private uint length;

		public HandleInfo(uint length)
		{
			this.length = length;
			this.handle = Marshal.AllocHGlobal((int) length);
		}

		public IntPtr Handle
		{
			get { return handle; }
		}

		public uint Length
		{
			get { return length; }
		}

		protected override void Dispose2(bool disposing)
		{
			if (handle != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(handle);
				handle = IntPtr.Zero;
			}
		}
	}
}

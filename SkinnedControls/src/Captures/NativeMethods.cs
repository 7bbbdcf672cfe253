using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Rendering;
using Streams;
using Interop;

namespace Captures
{
	/// <summary>
	/// The kernel32 and advapi32 calls behind the access token wrappers (Styles.AccessTokenBase,
	/// Styles.ThreadToken, Codes.ProcessHandle), and the checks that turn their failures into
	/// exceptions. Every call keeps the Win32 last error, read with Marshal.GetLastWin32Error.
	/// </summary>
	public class NativeMethods
	{
		private NativeMethods()
		{
		}

		[DllImport("kernel32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern IntPtr OpenProcess(RegionFlags dwDesiredAccess, int bInheritHandle, uint dwProcessId);

		[DllImport("kernel32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern IntPtr OpenThread(StreamFeatures dwDesiredAccess, int bInheritHandle, uint dwThreadId);

		[DllImport("kernel32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern int CloseHandle(IntPtr hObject);

		[DllImport("kernel32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern void SetLastError(int dwErrCode);

		[DllImport("advapi32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern int OpenProcessToken(IntPtr ProcessHandle, Categories DesiredAccess, out IntPtr TokenHandle);

		[DllImport("advapi32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern int OpenThreadToken(IntPtr ThreadHandle, uint DesiredAccess, int OpenAsSelf, out IntPtr TokenHandle);

		[DllImport("advapi32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern int GetTokenInformation(IntPtr TokenHandle, Channel TokenInformationClass, IntPtr TokenInformation, uint TokenInformationLength, out uint ReturnLength);

		[DllImport("advapi32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern int AdjustTokenPrivileges(IntPtr TokenHandle, int DisableAllPrivileges, IntPtr NewState, int BufferLength, IntPtr PreviousState, out uint ReturnLength);

		[DllImport("advapi32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern int IsTokenRestricted(IntPtr TokenHandle);

		/// <summary>
		/// Throws the last Win32 error as a Win32Exception. Returns when there is no error to
		/// report (last error 0).
		/// </summary>
		public static void ThrowLastWin32Error()
		{
			int error = Marshal.GetLastWin32Error();
			if (error != 0)
				throw new Win32Exception(error);
		}

		/// <summary>
		/// A zero BOOL result is a failure: throws the last Win32 error.
		/// </summary>
		public static void ThrowIfZero(int result)
		{
			if (result == 0)
				ThrowLastWin32Error();
		}

		public static void ThrowIfNullHandle(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				ThrowLastWin32Error();
		}
	}
}

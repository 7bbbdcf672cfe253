using System;
using System.Security.Permissions;
using Styles;
using Captures;
using Interop;

namespace Codes
{
	/// <summary>
	/// A wrappper for an access process with similar access capacitiees to the parent
	/// class.
	/// 
	/// This class wrapps access to a process using particular privileges to do it.
	/// The class also wrapps the handler intance the it's native handle, to free
	/// all the resources when calling the dispose pattern.
	/// </summary>
	public class ProcessHandle : AccessTokenBase
	{
		/// <summary>
		/// OpenProcess always asks for RegionFlags.AllAccess. desiredAccess applies only to the
		/// token.
		/// </summary>
		private static IntPtr GetProcessHandler (int pid, Categories desiredAccess)
		{
			IntPtr hProcess = Captures.NativeMethods.OpenProcess(
				RegionFlags.AllAccess, 
				0, 
				(uint) pid);
	
			// Failure is reported as zero, so Open can return null while AssertProcessHandler
			// throws with the last error.
			if (hProcess == IntPtr.Zero)
				return IntPtr.Zero;
	
			Captures.NativeMethods.ThrowIfNullHandle (hProcess);
			try
			{
				IntPtr phToken;
				int got = Captures.NativeMethods.OpenProcessToken(
					hProcess,
					desiredAccess,
					out phToken);
        
				if (got == 0)
					return IntPtr.Zero;		
	
				return phToken;
			}

			finally
			{
				// The process handle is closed on every path. Only the token handle leaves this
				// method.
				Captures.NativeMethods.CloseHandle(hProcess);
			}
		}

		private static IntPtr AssertProcessHandler (int pid, Categories desiredAccess)
		{
			IntPtr phToken = GetProcessHandler (pid, desiredAccess);
			if (phToken == IntPtr.Zero)
				Captures.NativeMethods.ThrowLastWin32Error ();
			return phToken;
		}

		/// <summary>
		/// Returns null on failure, whereas the public constructor throws.
		/// </summary>
		public static ProcessHandle Open(int pid, Categories desiredAccess)
		{
			IntPtr handle = GetProcessHandler (pid, desiredAccess);
			if (handle != IntPtr.Zero)
				return new ProcessHandle (handle);
			return null;
		}

		private ProcessHandle(IntPtr handle) : base (handle){}
		public ProcessHandle(int pid, Categories desiredAccess) : base (AssertProcessHandler (pid, desiredAccess)){}
	}
}

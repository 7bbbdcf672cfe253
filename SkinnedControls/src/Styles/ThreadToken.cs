using System;
using System.Security.Permissions;
using Captures;
using Streams;
using Records;

namespace Styles
{
	/// <summary>
	/// A wrapper for an access token instance. It wrapps also the use of threads and
	/// processes to make easier the use of this library.
	/// 
	/// The class also wrapps the handler intance the it's native handle, to free
	/// all the resources when calling the dispose pattern.
	/// </summary>
	public class ThreadToken : AccessTokenBase
	{
		/// <summary>
		/// OpenThread always asks for StreamFeatures.Feature4194304. desiredAccess applies only to
		/// the token.
		/// </summary>
		private static IntPtr GetThreadHandler (int threadId, Categories desiredAccess)
		{
			// Retrieves a handle to the specified thread.
			IntPtr tHandle = NativeMethods.OpenThread(StreamFeatures.Feature4194304, 0, (uint) threadId);
			if (tHandle == IntPtr.Zero)
				return IntPtr.Zero;
			NativeMethods.ThrowIfNullHandle (tHandle);
			try
			{
				// Retrieves an access token associated with the specified thread.
				IntPtr phToken;
				// OpenAsSelf is 0, so the access check uses the calling thread's current security
				// context, which may be an impersonation.
				int got = NativeMethods.OpenThreadToken(tHandle, (uint)desiredAccess, 0, out phToken);
				// A thread without a token of its own also fails here, so zero covers both "no
				// token" and other errors.
				if (got == 0)
					return IntPtr.Zero;		
				return phToken;
			}

			finally
			{
				// Closes an open object handle.
				NativeMethods.CloseHandle(tHandle);
			}
		}

		private static IntPtr AssertThreadhandler (int threadId, Categories desiredAccess)
		{
			IntPtr phToken = GetThreadHandler (threadId, desiredAccess);
			if (phToken == IntPtr.Zero)
				throw new TokenException ("No token on thread " + threadId);
			return phToken;
		}

		/// <summary>
		/// Opens with Categories.Access8 only to test that a token exists, then closes the handle
		/// at once.
		/// </summary>
		public static bool HasToken (int tid)
		{			
			IntPtr got = GetThreadHandler (tid, Categories.Access8);
			bool ret = got != IntPtr.Zero;
			NativeMethods.CloseHandle(got);
			return ret;
		}

		/// <summary>
		/// The pid argument is passed to OpenThread, so it is treated as a thread id.
		/// </summary>
		public static ThreadToken Open (int pid, Categories desiredAccess)
		{
			IntPtr handle = GetThreadHandler (pid, desiredAccess);
			if (handle != IntPtr.Zero)
				return new ThreadToken (handle);
			return null;
		}

		private ThreadToken (IntPtr handle) : base (handle){}
		public ThreadToken (int threadId, Categories desiredAccess) : base (AssertThreadhandler (threadId, desiredAccess)) {}
	}
}

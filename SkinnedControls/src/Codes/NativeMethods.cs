using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using SkinnedControls;
using Layouts;
using Contracts;

namespace Codes
{
	/// <summary>
	/// This class wrapps all the calls to Win32 unmanaged functions used by our components. We use
	/// kernel32.dll, user32.dll and winmm.dll
	/// </summary>
	[Author("Sample Author")]
	public class NativeMethods
	{
		/// <summary>
		/// Kernel32 Method Wrapper to control the Memory Working Set of a process
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int SetProcessWorkingSetSize(
			IntPtr hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize );
		
		/// <summary>
		/// Controller Method Wrapper providing easy access to window rectangle
		/// </summary>
		[DllImport("User32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool GetWindowRect(IntPtr hWnd,ref Extents rect);
		
		/// <summary>
		///  Determines the visibility state of the specified window.
		/// </summary>
		[DllImport("user32.dll", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool IsWindowVisible(HandleRef hWnd);
		
		/// <summary>
		/// The GetWindow function retrieves a handle to a window that has the specified relationship (Z-Order or owner) to the specified window.
		/// </summary>
		[DllImport("user32.dll", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern IntPtr GetWindow(HandleRef hWnd, int uCmd);
		
		/// <summary>
		/// Calculates the required size of the window rectangle, based on the desired client-rectangle size.
		/// </summary>
		[DllImport("user32.dll", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool AdjustWindowRectEx(ref Extents lpRect, int dwStyle, bool bMenu, int dwExStyle);

		/// <summary>
		/// The blink time is in milliseconds.
		/// </summary>
		[DllImport("USER32.DLL")]
		public static extern uint GetCaretBlinkTime();
				
		[DllImport("user32.dll", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern IntPtr GetForegroundWindow();
		
		[DllImport("user32.dll", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern IntPtr GetActiveWindow();
		
		/// <summary>
		/// cPoints counts the points at pt. Only one Point is passed by ref here, so callers pass
		/// 1.
		/// </summary>
		[DllImport("user32.dll", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern int MapWindowPoints(IntPtr hWndFrom, IntPtr hWndTo, [In, Out] ref Captures.Point pt, int cPoints);

		// Sound API
		[DllImport("winmm.dll", CharSet=CharSet.Auto)]
		private static extern int PlaySound(string pszSound, IntPtr hModule, NodeFlags flags);

		/// <summary>
		/// Byte-array overload for sound data held in memory instead of a file path.
		/// </summary>
		[DllImport("winmm.dll", CharSet=CharSet.Auto)]
		private static extern int PlaySound(Byte[] data, IntPtr hModule, NodeFlags flags);

		#region Play A Sound File
		/// <summary>
		/// Returns false only when the native call throws. A missing file or a zero result from
		/// PlaySound still returns true.
		/// </summary>
		public static bool PlayFile(string filePath, bool loop)
		{
			if (System.IO.File.Exists(filePath) || filePath == null)
			{
				try 
				{
					NodeFlags flags = NodeFlags.Flag1 | NodeFlags.Flag8192 | NodeFlags.Flag131072;
					if (loop)
						flags |= NodeFlags.Flag8;
					PlaySound(filePath, IntPtr.Zero, flags);
				}
				catch (Exception ex)
				{
					return false;
				}
			}
			return true;
		}
		#endregion 
		#region Play a Sound Stream

		private static GCHandle playingStream;

		public static bool PlayStream(System.IO.Stream soundStream, bool loop)
		{
			try
			{
				// The buffer is sized to the full Length. The int cast limits the stream to
				// int.MaxValue bytes.
				byte[] streamToPlay = new byte[soundStream.Length];
				long len = soundStream.Position;
				soundStream.Read(streamToPlay, 0, (int)soundStream.Length);
				// Differs from PlayFile's flags only by Flag4 in place of Flag131072. Keep both
				// sets in step with the overload each one calls.
				NodeFlags flags = NodeFlags.Flag1 | NodeFlags.Flag4 | NodeFlags.Flag8192;
				if (loop)
					flags |= NodeFlags.Flag8;
				// The sound plays on after the call returns, so its bytes stay pinned until the
				// next stream replaces it.
				GCHandle pin = GCHandle.Alloc(streamToPlay, GCHandleType.Pinned);
				PlaySound(streamToPlay, IntPtr.Zero, flags);
				if (playingStream.IsAllocated)
					playingStream.Free();
				playingStream = pin;
				// Restores the caller's position so the same stream, e.g. one from
				// ToneLibrary.GetTone, can be played again.
				soundStream.Position = len;
			}
			catch (Exception ex)
			{
				return false;
			}
			return true;
		}
		#endregion 
	}
}

using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Softphone.Tests.SkinnedControls005
{
	/// <summary>
	/// The test runner runs Softphone.exe from a shadow copy, where Mono looks for the dllmap
	/// target libwin32stub.so and does not find it: load the one built beside Softphone.exe, so
	/// that its soname answers the program's DllImports (Linux only).
	/// </summary>
	internal static class Win32StandIn
	{
		[DllImport("libdl.so.2")]
		private static extern IntPtr dlopen(string file, int mode);

		private static bool loaded;

		internal static void Load()
		{
			if (loaded || Environment.OSVersion.Platform == PlatformID.Win32NT)
				return;
			string dir = Path.GetDirectoryName(new Uri(typeof(Codes.ProcessHandle).Assembly.CodeBase).LocalPath);
			loaded = dlopen(Path.Combine(dir, "libwin32stub.so"), 0x102 /* RTLD_NOW | RTLD_GLOBAL */) != IntPtr.Zero;
		}
	}
}

// Loads stubs/win32's libwin32stub.so from the folder this assembly was built into, when the
// assembly runs from elsewhere (a test runner's shadow copy): Mono resolves the dllmap target
// "libwin32stub.so" next to the running copy, and otherwise finds the one already loaded here
// by its soname. Does nothing on Windows, where the real DLLs answer.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace j
{
    internal static class Win32Stub
    {
        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string file, int mode);

        private static bool loaded;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void EnsureLoaded()
        {
            if (loaded || Environment.OSVersion.Platform == PlatformID.Win32NT) return;
            loaded = true;
            try
            {
                Assembly asm = typeof(Win32Stub).Assembly;
                foreach (string dir in new[] { Path.GetDirectoryName(new Uri(asm.CodeBase).LocalPath), Path.GetDirectoryName(asm.Location) })
                {
                    string path = Path.Combine(dir, "libwin32stub.so");
                    if (File.Exists(path) && dlopen(path, 0x102 /* RTLD_NOW | RTLD_GLOBAL */) != IntPtr.Zero) return;
                }
            }
            catch (Exception) { }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

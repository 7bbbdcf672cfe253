using System.Runtime.InteropServices;

namespace NativeRoots
{
    /// <summary>
    /// The root slot inside the engine's sink (Interop.ProxyHandle, offset 4): C++'s
    /// gcroot&lt;PhoneEventSource&gt;. Its first 32 bits hold the value of a GCHandle whose target
    /// is the event source; PhoneNative.AllocateHandle, SetTarget, GetTarget and FreeHandle read
    /// and write it as *(int*)root.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct EventSourceRoot
    {
        public int Handle;
    }
}

using System.Runtime.InteropServices;

namespace Interop
{
    /// <summary>
    /// The engine's native event sink, the object whose pointer every PhoneNative callback
    /// receives. Its layout is 32-bit C++: a vtable pointer at offset 0 and, at offset 4, the
    /// 32-bit root slot (NativeRoots.EventSourceRoot) that holds a GCHandle to the
    /// Telephony2.PhoneEventSource the callbacks forward to. PhoneNative only ever reads the slot
    /// at +4, so the block needs nothing else.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct ProxyHandle
    {
    }
}

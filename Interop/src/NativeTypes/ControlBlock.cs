using System.Runtime.InteropServices;

namespace NativeTypes
{
    /// <summary>
    /// The opaque handle of an engine session: what PhoneNative.OpenSession returns and
    /// PhoneNative.InitializeSession takes (in LoadLibrary's shape, an HINSTANCE). It is only ever
    /// handled by pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ControlBlock
    {
    }
}

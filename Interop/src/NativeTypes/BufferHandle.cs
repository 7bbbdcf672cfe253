using System.Runtime.InteropServices;

namespace NativeTypes
{
    /// <summary>
    /// An opaque native buffer returned by PhoneNative.CreateBuffer. It is only ever handled by
    /// pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct BufferHandle
    {
    }
}

using System.Runtime.InteropServices;

namespace Interop
{
    /// <summary>
    /// An opaque native interface pointer passed to PhoneNative.CreateObject as the outer object
    /// (in CoCreateInstance's shape, the aggregating IUnknown). It is only ever handled by pointer
    /// and is usually null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ChannelHandle
    {
    }
}

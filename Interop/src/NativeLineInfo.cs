using System.Runtime.InteropServices;

/// <summary>
/// An opaque native handle target: the type that PhoneNative.CloseHandle takes a pointer to
/// (in Win32's shape, what a HANDLE points at). It is only ever handled by pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct NativeLineInfo
{
    /// <summary>
    /// A 16-byte identifier (a GUID's layout) naming a class or an interface: the rclsid and riid
    /// of PhoneNative.CreateObject and the riid of PhoneNative.QueryProxyInterface.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ObjectHandle
    {
        public System.Guid Id;
    }
}

namespace B
{
    // Opaque native objects that Recorder reaches only through pointers handed to and from
    // NativeAudioApi; their layout belongs to the native audio layer (see stubs/audio).

    /// <summary>The native recorder object (8 bytes, allocated by Recorder's constructor).</summary>
    internal struct NativeRecorderHandle
    {
    }

    /// <summary>A native list of device-info objects (Recorder.GetDeviceList, GetAllDevices).</summary>
    internal struct NativeDeviceList
    {
    }
}

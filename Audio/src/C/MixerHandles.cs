namespace C
{
    // Opaque native objects that Mixer reaches only through pointers handed to and from
    // NativeAudioApi; their layout belongs to the native audio layer (see stubs/audio).

    /// <summary>The native mixer object (24 bytes, allocated by Mixer's constructor).</summary>
    internal struct NativeHandle
    {
    }

    /// <summary>A native list of mixer lines (Mixer.GetSources, GetDestinations, GetSourceChannels).</summary>
    internal struct NativeLineList
    {
    }

    /// <summary>One entry of a NativeLineList.</summary>
    internal struct NativeLineItem
    {
    }

    /// <summary>A native list of line controls (Mixer.GetControls, GetSourceControls).</summary>
    internal struct NativeControlList
    {
    }

    /// <summary>One entry of a NativeControlList: a control of a mixer line.</summary>
    internal struct NativeLineHandle
    {
    }
}

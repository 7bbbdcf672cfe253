namespace Audio.Controls
{
    /// <summary>
    /// The native device-info object (12 bytes: device id, mode, name) that Recorder reads devices
    /// from and Mixer.Open / SetWaveFormat fill from a WaveInfo. Opaque: reached only through
    /// NativeAudioApi (see stubs/audio).
    /// </summary>
    internal struct NativeControlHandle
    {
    }
}

// Stand-in for the sound devices and the multimedia mixer behind Audio's NativeAudioApi
// (see NativeAudioApi.cs beside this file). The original native layer (the C++ half of the
// mixed-mode audio assembly, over winmm's waveIn*/waveOut*/mixer* API and a sound card) is not in
// the repository, and this machine has no sound card. This file is the managed device model that
// stands in for them: two wave devices, each with a mixer whose lines keep the volume, mute and gain
// that are set, for as long as the process runs (all Mixer and Recorder objects share them, as they
// would share a sound card).
//
//   device 0  "Stand-in Speaker"     plays   (SelectionMode.Mode0), 2 channels
//             mixer "Stand-in Speaker Mixer":
//               line 1  "Speakers"           destination (DST_SPEAKERS = 4)   Volume, Mute
//               line 2  "Wave"               source      (SRC_WAVEOUT = 4104) Volume, Mute
//               line 3  "SW Synth"           source      (SRC_SYNTHESIZER = 4100) Volume, Mute
//   device 1  "Stand-in Microphone"  records (SelectionMode.Mode1), 1 channel
//             mixer "Stand-in Microphone Mixer":
//               line 16 "Recording Control"  destination (DST_WAVEIN = 7)     Volume, Mute
//               line 17 "Microphone"         source      (SRC_MICROPHONE = 4099) Volume, Mute, Gain
//
// Device id -1 is the wave mapper: the default device of its direction (speaker to play,
// microphone to record). Volumes and gains run 0..65535 (the mixer's usual bounds) and are clamped;
// levels run 0..32767. No sound is made or recorded: every line carries a steady full-scale signal,
// so a line's level is 32767 scaled by its volume, and 0 while it is muted. The phone engine's
// stand-in (stubs/engine/PhoneEngine.cs) reports the speaker and microphone levels of a call so.
using System;
using System.Collections.Generic;
using Audio.Controls;
using Audio.Selection;

namespace E
{
    /// <summary>
    /// The stand-in's devices and mixer lines.
    /// </summary>
    public static class AudioStandIn
    {
        public const int SpeakerDeviceId = 0;
        public const int MicrophoneDeviceId = 1;

        public const uint SpeakersLineId = 1;
        public const uint WaveLineId = 2;
        public const uint SynthLineId = 3;
        public const uint RecordingLineId = 16;
        public const uint MicrophoneLineId = 17;

        public const int VolumeMinimum = 0;
        public const int VolumeMaximum = 65535;
        public const int LevelMaximum = 32767;

        // Mixer error codes (mmsystem.h), as the native layer returned them.
        public const int NoError = 0;
        public const int BadDeviceId = 2;        // MMSYSERR_BADDEVICEID
        public const int InvalidLine = 1024;     // MIXERR_INVALLINE
        public const int InvalidControl = 1025;  // MIXERR_INVALCONTROL

        internal static readonly object Sync = new object();

        private static readonly List<StandInDevice> devices = new List<StandInDevice>();

        static AudioStandIn()
        {
            StandInDevice speaker = new StandInDevice(SpeakerDeviceId, "Stand-in Speaker", SelectionMode.Mode0, 2, "Stand-in Speaker Mixer");
            StandInLine speakers = speaker.AddLine(SpeakersLineId, "Speakers", ControlFlags.Value4, 2, null, false);
            speaker.AddLine(WaveLineId, "Wave", ControlFlags.Value4104, 2, speakers, false);
            speaker.AddLine(SynthLineId, "SW Synth", ControlFlags.Value4100, 2, speakers, false);
            speaker.MainLine = speakers;
            devices.Add(speaker);

            StandInDevice microphone = new StandInDevice(MicrophoneDeviceId, "Stand-in Microphone", SelectionMode.Mode1, 1, "Stand-in Microphone Mixer");
            StandInLine recording = microphone.AddLine(RecordingLineId, "Recording Control", ControlFlags.Value7, 1, null, false);
            StandInLine mic = microphone.AddLine(MicrophoneLineId, "Microphone", ControlFlags.Value4099, 1, recording, true);
            microphone.MainLine = mic;
            devices.Add(microphone);

            Reset();
        }

        /// <summary>
        /// Puts every line back to its start values: volume 49152 (three quarters), not muted,
        /// gain 0.
        /// </summary>
        public static void Reset()
        {
            lock (Sync)
            {
                foreach (StandInDevice device in devices)
                {
                    foreach (StandInLine line in device.Lines)
                    {
                        line.Volume = 49152;
                        line.Muted = false;
                        line.Gain = 0;
                    }
                }
            }
        }

        internal static IList<StandInDevice> Devices
        {
            get { return devices; }
        }

        /// <summary>
        /// The device with that id; -1 (the wave mapper) gives the default device of the direction
        /// mode names (Mode1: the microphone, otherwise the speaker). Null when there is none.
        /// </summary>
        internal static StandInDevice ResolveDevice(int deviceId, int mode)
        {
            if (deviceId == -1)
            {
                return FindDevice(mode == (int)SelectionMode.Mode1 ? MicrophoneDeviceId : SpeakerDeviceId);
            }
            return FindDevice(deviceId);
        }

        internal static StandInDevice FindDevice(int deviceId)
        {
            foreach (StandInDevice device in devices)
            {
                if (device.Id == deviceId)
                {
                    return device;
                }
            }
            return null;
        }

        internal static StandInLine FindLine(uint lineId)
        {
            foreach (StandInDevice device in devices)
            {
                foreach (StandInLine line in device.Lines)
                {
                    if (line.Id == lineId)
                    {
                        return line;
                    }
                }
            }
            return null;
        }

        internal static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }

    /// <summary>One wave device of the stand-in and its mixer.</summary>
    internal sealed class StandInDevice
    {
        public readonly int Id;
        public readonly string Name;
        public readonly SelectionMode Mode;
        public readonly int Channels;
        public readonly string MixerName;
        public readonly List<StandInLine> Lines = new List<StandInLine>();
        public StandInLine MainLine;

        public StandInDevice(int id, string name, SelectionMode mode, int channels, string mixerName)
        {
            this.Id = id;
            this.Name = name;
            this.Mode = mode;
            this.Channels = channels;
            this.MixerName = mixerName;
        }

        public StandInLine AddLine(uint id, string name, ControlFlags componentType, int channels, StandInLine destination, bool hasGain)
        {
            StandInLine line = new StandInLine(id, name, componentType, channels, destination, hasGain);
            this.Lines.Add(line);
            return line;
        }

        public List<StandInLine> Destinations()
        {
            return this.Lines.FindAll(l => l.IsDestination);
        }

        public List<StandInLine> Sources()
        {
            return this.Lines.FindAll(l => !l.IsDestination);
        }

        public StandInLine FindLine(string name, bool sourcesOnly)
        {
            foreach (StandInLine line in this.Lines)
            {
                if ((!sourcesOnly || !line.IsDestination) && string.Equals(line.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return line;
                }
            }
            return null;
        }
    }

    /// <summary>One mixer line of the stand-in, with the values its controls hold.</summary>
    internal sealed class StandInLine
    {
        public readonly uint Id;
        public readonly string Name;
        public readonly ControlFlags ComponentType;
        public readonly int Channels;
        /// <summary>Null for a destination line; for a source, the destination it feeds.</summary>
        public readonly StandInLine Destination;
        public readonly bool HasGain;

        public int Volume;
        public bool Muted;
        public int Gain;

        public StandInLine(uint id, string name, ControlFlags componentType, int channels, StandInLine destination, bool hasGain)
        {
            this.Id = id;
            this.Name = name;
            this.ComponentType = componentType;
            this.Channels = channels;
            this.Destination = destination;
            this.HasGain = hasGain;
        }

        public bool IsDestination
        {
            get { return this.Destination == null; }
        }

        /// <summary>Volume and Mute on every line, Gain where the line has one.</summary>
        public List<StandInControl> Controls()
        {
            List<StandInControl> controls = new List<StandInControl>();
            controls.Add(new StandInControl(this.Id * 16 + 1, "Volume", AudioStandIn.VolumeMinimum, AudioStandIn.VolumeMaximum, this.ComponentType));
            controls.Add(new StandInControl(this.Id * 16 + 2, "Mute", 0, 1, this.ComponentType));
            if (this.HasGain)
            {
                controls.Add(new StandInControl(this.Id * 16 + 3, "Gain", AudioStandIn.VolumeMinimum, AudioStandIn.VolumeMaximum, this.ComponentType));
            }
            return controls;
        }

        /// <summary>The level a peak meter reads on this line: 0 when muted, else the steady signal × volume.</summary>
        public int Level()
        {
            if (this.Muted)
            {
                return 0;
            }
            return (int)((long)AudioStandIn.LevelMaximum * this.Volume / AudioStandIn.VolumeMaximum);
        }
    }

    /// <summary>One control of a stand-in line, as a control list hands it out.</summary>
    internal sealed class StandInControl
    {
        public readonly uint Id;
        public readonly string Name;
        public readonly int Minimum;
        public readonly int Maximum;
        public readonly ControlFlags Flags;

        public StandInControl(uint id, string name, int minimum, int maximum, ControlFlags flags)
        {
            this.Id = id;
            this.Name = name;
            this.Minimum = minimum;
            this.Maximum = maximum;
            this.Flags = flags;
        }
    }
}

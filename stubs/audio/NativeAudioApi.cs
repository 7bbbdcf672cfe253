// Stand-in for Audio's NativeAudioApi: the native multimedia layer under Audio.Mixing.Mixer
// and Audio.Recording.Recorder. In the original mixed-mode assembly these were native C++ objects
// (a mixer, a recorder, device infos and their lists) driven over winmm's waveIn*/waveOut*/mixer*
// API; Mixer and Recorder allocate them, construct them in place, call their members through raw
// pointers and destroy and free them again. That native code is not in the repository, so this
// managed class keeps the same pointer shapes: every object is a real block of unmanaged memory
// (Allocate / Free use the process heap), and what it holds lives in a managed object registered
// under the block's address. The devices and mixer lines are the stand-in's (AudioStandIn.cs
// beside this file): a speaker and a microphone whose lines keep the volume and mute that are set.
// Names are handed out as ANSI strings that stay valid as long as their object (device names,
// line and control names of a list until the list is destroyed; mixer and device names for the
// life of the process).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Audio.Controls;
using Audio.Selection;
using B;
using C;

namespace E
{
    internal static unsafe class NativeAudioApi
    {
        // Address of each live native object -> what it holds.
        private static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
        // Names handed out by the mixer and recorder getters; a fixed set, kept for the process.
        private static readonly Dictionary<string, IntPtr> interned = new Dictionary<string, IntPtr>();

        private sealed class MixerObject
        {
            public StandInDevice Device;
            public StandInLine Current;   // the line SetVolume and Muted act on
            public StandInLine Source;    // the source GetSourceControls describes
            public int Status;
            public bool Started;
        }

        private sealed class RecorderObject
        {
            public StandInDevice Device;
        }

        private sealed class DeviceInfoObject
        {
            public int Id = -1;
            public int Mode;
            public string Name;
            public IntPtr NameAnsi;
        }

        private sealed class LineItemObject
        {
            public uint Id;
            public IntPtr NameAnsi;
            public int Channels;
            public int ControlCount;
        }

        private sealed class ControlItemObject
        {
            public int Flags;
            public int Minimum;
            public int Maximum;
            public IntPtr NameAnsi;
            public uint Id;
        }

        /// <summary>A line, control or device list: the blocks of its items, which it owns.</summary>
        private sealed class ListObject
        {
            public readonly List<IntPtr> Items = new List<IntPtr>();
        }

        // ---- memory and objects -----------------------------------------------------------------

        public static void* Allocate(uint size)
        {
            int n = (int)Math.Max(size, 1u);
            IntPtr block = Marshal.AllocHGlobal(n);
            byte* p = (byte*)block;
            for (int i = 0; i < n; i++)
            {
                p[i] = 0;
            }
            return p;
        }

        public static void Free(void* block)
        {
            if (block == null)
            {
                return;
            }
            lock (AudioStandIn.Sync)
            {
                objects.Remove((IntPtr)block);
            }
            Marshal.FreeHGlobal((IntPtr)block);
        }

        public static NativeHandle* ConstructMixer(NativeHandle* block)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject mixer = new MixerObject();
                Select(mixer, AudioStandIn.FindDevice(AudioStandIn.SpeakerDeviceId));
                objects[(IntPtr)block] = mixer;
            }
            return block;
        }

        public static NativeRecorderHandle* ConstructRecorder(NativeRecorderHandle* block)
        {
            lock (AudioStandIn.Sync)
            {
                RecorderObject recorder = new RecorderObject();
                recorder.Device = AudioStandIn.FindDevice(AudioStandIn.MicrophoneDeviceId);
                objects[(IntPtr)block] = recorder;
            }
            return block;
        }

        public static NativeControlHandle* ConstructDeviceInfo(NativeControlHandle* block)
        {
            lock (AudioStandIn.Sync)
            {
                objects[(IntPtr)block] = new DeviceInfoObject();
            }
            return block;
        }

        public static void DestroyDeviceInfo(NativeControlHandle* info)
        {
            lock (AudioStandIn.Sync)
            {
                DeviceInfoObject d = Get<DeviceInfoObject>(info);
                if (d != null)
                {
                    FreeString(ref d.NameAnsi);
                    objects.Remove((IntPtr)info);
                }
            }
        }

        public static void DestroyLineList(NativeLineList* list)
        {
            lock (AudioStandIn.Sync)
            {
                ListObject l = Get<ListObject>(list);
                if (l == null)
                {
                    return;
                }
                foreach (IntPtr item in l.Items)
                {
                    LineItemObject line = (LineItemObject)objects[item];
                    FreeString(ref line.NameAnsi);
                    objects.Remove(item);
                    Marshal.FreeHGlobal(item);
                }
                objects.Remove((IntPtr)list);
            }
        }

        public static void DestroyControlList(NativeControlList* list)
        {
            lock (AudioStandIn.Sync)
            {
                ListObject l = Get<ListObject>(list);
                if (l == null)
                {
                    return;
                }
                foreach (IntPtr item in l.Items)
                {
                    ControlItemObject control = (ControlItemObject)objects[item];
                    FreeString(ref control.NameAnsi);
                    objects.Remove(item);
                    Marshal.FreeHGlobal(item);
                }
                objects.Remove((IntPtr)list);
            }
        }

        public static void DestroyDeviceList(NativeDeviceList* list)
        {
            lock (AudioStandIn.Sync)
            {
                ListObject l = Get<ListObject>(list);
                if (l == null)
                {
                    return;
                }
                foreach (IntPtr item in l.Items)
                {
                    DeviceInfoObject d = (DeviceInfoObject)objects[item];
                    FreeString(ref d.NameAnsi);
                    objects.Remove(item);
                    Marshal.FreeHGlobal(item);
                }
                objects.Remove((IntPtr)list);
            }
        }

        // ---- mixer ------------------------------------------------------------------------------

        /// <summary>0 once a device is open; the error of the last failed Open / SelectDevice.</summary>
        public static int GetStatus(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return Mixer(h).Status;
            }
        }

        /// <summary>The open mixer's name.</summary>
        public static sbyte* GetName(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return Intern(Mixer(h).Device.MixerName);
            }
        }

        /// <summary>The name of the wave device with that id (-1: the default speaker), or "".</summary>
        public static sbyte* GetDeviceName(NativeHandle* h, int deviceId)
        {
            lock (AudioStandIn.Sync)
            {
                Mixer(h);
                StandInDevice device = AudioStandIn.ResolveDevice(deviceId, (int)SelectionMode.Mode0);
                return Intern(device == null ? "" : device.Name);
            }
        }

        /// <summary>All source lines of the open mixer.</summary>
        public static NativeLineList* GetSources(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return (NativeLineList*)MakeLineList(Mixer(h).Device.Sources());
            }
        }

        /// <summary>The destination lines of the open mixer.</summary>
        public static NativeLineList* GetDestinations(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return (NativeLineList*)MakeLineList(Mixer(h).Device.Destinations());
            }
        }

        /// <summary>The source lines connected to the destination of the current line.</summary>
        public static NativeLineList* GetSourceChannels(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject m = Mixer(h);
                StandInLine destination = m.Current.IsDestination ? m.Current : m.Current.Destination;
                return (NativeLineList*)MakeLineList(m.Device.Lines.FindAll(l => l.Destination == destination));
            }
        }

        /// <summary>The controls of the current line (the device's main line until SelectLineByName).</summary>
        public static NativeControlList* GetControls(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return (NativeControlList*)MakeControlList(Mixer(h).Current);
            }
        }

        /// <summary>The controls of the source line chosen by SetSourceName (the first source until then).</summary>
        public static NativeControlList* GetSourceControls(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject m = Mixer(h);
                return m.Source == null ? null : (NativeControlList*)MakeControlList(m.Source);
            }
        }

        public static int GetLineCount(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return Mixer(h).Device.Lines.Count;
            }
        }

        public static int GetSourceCount(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return Mixer(h).Device.Sources().Count;
            }
        }

        public static int GetDestinationCount(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return Mixer(h).Device.Destinations().Count;
            }
        }

        public static sbyte* GetProductName(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                Mixer(h);
                return Intern("Softphone audio stand-in");
            }
        }

        /// <summary>
        /// Opens the mixer of the wave device the device info names (id -1: the default device of
        /// its mode). 0, or 2 (MMSYSERR_BADDEVICEID) with the mixer left as it was.
        /// </summary>
        public static int Open(NativeHandle* h, NativeControlHandle* info)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject m = Mixer(h);
                DeviceInfoObject d = Get<DeviceInfoObject>(info);
                StandInDevice device = d == null
                    ? AudioStandIn.ResolveDevice(-1, (int)SelectionMode.Mode0)
                    : AudioStandIn.ResolveDevice(d.Id, d.Mode);
                return Select(m, device);
            }
        }

        /// <summary>The stand-in plays no sound, so setting the wave format opens that device's mixer, as Open does.</summary>
        public static int SetWaveFormat(NativeHandle* h, NativeControlHandle* info)
        {
            return Open(h, info);
        }

        /// <summary>Opens the mixer of the wave device with that id (-1: the default speaker).</summary>
        public static int SelectDevice(NativeHandle* h, int deviceId)
        {
            lock (AudioStandIn.Sync)
            {
                return Select(Mixer(h), AudioStandIn.ResolveDevice(deviceId, (int)SelectionMode.Mode0));
            }
        }

        /// <summary>Chooses the source line (by name, any case) that GetSourceControls describes. 0 or 1024 (MIXERR_INVALLINE).</summary>
        public static int SetSourceName(NativeHandle* h, sbyte* name)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject m = Mixer(h);
                StandInLine line = m.Device.FindLine(Ansi(name), true);
                if (line == null)
                {
                    return AudioStandIn.InvalidLine;
                }
                m.Source = line;
                return AudioStandIn.NoError;
            }
        }

        /// <summary>Chooses the line (by name, any case) that SetVolume, Muted and GetControls act on. 0 or 1024.</summary>
        public static int SelectLineByName(NativeHandle* h, sbyte* name)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject m = Mixer(h);
                StandInLine line = m.Device.FindLine(Ansi(name), false);
                if (line == null)
                {
                    return AudioStandIn.InvalidLine;
                }
                m.Current = line;
                return AudioStandIn.NoError;
            }
        }

        /// <summary>Sets a line's volume (clamped to 0..65535). 0, or 1024 for an unknown line id.</summary>
        public static int SetLineVolume(NativeHandle* h, uint lineId, int volume)
        {
            lock (AudioStandIn.Sync)
            {
                Mixer(h);
                StandInLine line = AudioStandIn.FindLine(lineId);
                if (line == null)
                {
                    return AudioStandIn.InvalidLine;
                }
                line.Volume = AudioStandIn.Clamp(volume, AudioStandIn.VolumeMinimum, AudioStandIn.VolumeMaximum);
                return AudioStandIn.NoError;
            }
        }

        /// <summary>Sets the current line's volume (clamped to 0..65535).</summary>
        public static int SetVolume(NativeHandle* h, int volume)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject m = Mixer(h);
                m.Current.Volume = AudioStandIn.Clamp(volume, AudioStandIn.VolumeMinimum, AudioStandIn.VolumeMaximum);
                return AudioStandIn.NoError;
            }
        }

        /// <summary>A line's volume (0..65535), or -1 for an unknown line id.</summary>
        public static int GetLineVolume(NativeHandle* h, uint lineId)
        {
            lock (AudioStandIn.Sync)
            {
                Mixer(h);
                StandInLine line = AudioStandIn.FindLine(lineId);
                return line == null ? -1 : line.Volume;
            }
        }

        /// <summary>Sets a line's gain (clamped). 0; 1024 for an unknown line; 1025 (MIXERR_INVALCONTROL) for a line without gain.</summary>
        public static int SetLineGain(NativeHandle* h, uint lineId, int volume)
        {
            lock (AudioStandIn.Sync)
            {
                Mixer(h);
                StandInLine line = AudioStandIn.FindLine(lineId);
                if (line == null)
                {
                    return AudioStandIn.InvalidLine;
                }
                if (!line.HasGain)
                {
                    return AudioStandIn.InvalidControl;
                }
                line.Gain = AudioStandIn.Clamp(volume, AudioStandIn.VolumeMinimum, AudioStandIn.VolumeMaximum);
                return AudioStandIn.NoError;
            }
        }

        /// <summary>A line's peak level (0..32767; 0 while muted), or -1 for an unknown line id.</summary>
        public static int GetLineLevel(NativeHandle* h, uint lineId)
        {
            lock (AudioStandIn.Sync)
            {
                Mixer(h);
                StandInLine line = AudioStandIn.FindLine(lineId);
                return line == null ? -1 : line.Level();
            }
        }

        public static int Start(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                Mixer(h).Started = true;
                return AudioStandIn.NoError;
            }
        }

        /// <summary>Whether the current line is muted. Mixer calls it without a handle check: null gives false.</summary>
        public static bool GetMuted(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject m = Get<MixerObject>(h);
                return m != null && m.Current.Muted;
            }
        }

        /// <summary>Mutes or unmutes the current line. Null (no handle) does nothing.</summary>
        public static void SetMuted(NativeHandle* h, bool muted)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject m = Get<MixerObject>(h);
                if (m != null)
                {
                    m.Current.Muted = muted;
                }
            }
        }

        /// <summary>True while a device is open. Null (no handle) gives false.</summary>
        public static bool IsEnabled(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                MixerObject m = Get<MixerObject>(h);
                return m != null && m.Device != null;
            }
        }

        public static int GetVersion(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                Mixer(h);
                return 0x0100;
            }
        }

        /// <summary>The id of the open device (a mixer per wave device).</summary>
        public static int GetMixerId(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return Mixer(h).Device.Id;
            }
        }

        public static sbyte* GetInterfaceName(NativeHandle* h)
        {
            lock (AudioStandIn.Sync)
            {
                return Intern("stand-in\\" + Mixer(h).Device.MixerName);
            }
        }

        /// <summary>
        /// The main line of the wave device with that id (the speaker's "Speakers", the
        /// microphone's "Microphone"; -1: the default speaker's), or -1 for an unknown device.
        /// </summary>
        public static int GetLineId(NativeHandle* h, int deviceId)
        {
            lock (AudioStandIn.Sync)
            {
                Mixer(h);
                StandInDevice device = AudioStandIn.ResolveDevice(deviceId, (int)SelectionMode.Mode0);
                return device == null ? -1 : (int)device.MainLine.Id;
            }
        }

        // ---- line and control lists ---------------------------------------------------------------

        public static int GetLineListCount(NativeLineList* list)
        {
            lock (AudioStandIn.Sync)
            {
                ListObject l = Get<ListObject>(list);
                return l == null ? 0 : l.Items.Count;
            }
        }

        public static NativeLineItem* GetLineListItem(NativeLineList* list, int index)
        {
            lock (AudioStandIn.Sync)
            {
                return (NativeLineItem*)Item(Get<ListObject>(list), index);
            }
        }

        public static uint GetLineItemId(NativeLineItem* item)
        {
            lock (AudioStandIn.Sync)
            {
                LineItemObject l = Get<LineItemObject>(item);
                return l == null ? 0u : l.Id;
            }
        }

        public static sbyte* GetLineItemName(NativeLineItem* item)
        {
            lock (AudioStandIn.Sync)
            {
                LineItemObject l = Get<LineItemObject>(item);
                return l == null ? null : (sbyte*)l.NameAnsi;
            }
        }

        public static int GetLineItemChannels(NativeLineItem* item)
        {
            lock (AudioStandIn.Sync)
            {
                LineItemObject l = Get<LineItemObject>(item);
                return l == null ? 0 : l.Channels;
            }
        }

        public static int GetLineItemControlCount(NativeLineItem* item)
        {
            lock (AudioStandIn.Sync)
            {
                LineItemObject l = Get<LineItemObject>(item);
                return l == null ? 0 : l.ControlCount;
            }
        }

        public static int GetControlListCount(NativeControlList* list)
        {
            lock (AudioStandIn.Sync)
            {
                ListObject l = Get<ListObject>(list);
                return l == null ? 0 : l.Items.Count;
            }
        }

        public static NativeLineHandle* GetControlListItem(NativeControlList* list, int index)
        {
            lock (AudioStandIn.Sync)
            {
                return (NativeLineHandle*)Item(Get<ListObject>(list), index);
            }
        }

        public static int GetControlFlags(NativeLineHandle* control)
        {
            lock (AudioStandIn.Sync)
            {
                ControlItemObject c = Get<ControlItemObject>(control);
                return c == null ? -1 : c.Flags;
            }
        }

        public static int GetControlMinimum(NativeLineHandle* control)
        {
            lock (AudioStandIn.Sync)
            {
                ControlItemObject c = Get<ControlItemObject>(control);
                return c == null ? 0 : c.Minimum;
            }
        }

        public static int GetControlMaximum(NativeLineHandle* control)
        {
            lock (AudioStandIn.Sync)
            {
                ControlItemObject c = Get<ControlItemObject>(control);
                return c == null ? 0 : c.Maximum;
            }
        }

        public static sbyte* GetControlName(NativeLineHandle* control)
        {
            lock (AudioStandIn.Sync)
            {
                ControlItemObject c = Get<ControlItemObject>(control);
                return c == null ? null : (sbyte*)c.NameAnsi;
            }
        }

        public static uint GetControlId(NativeLineHandle* control)
        {
            lock (AudioStandIn.Sync)
            {
                ControlItemObject c = Get<ControlItemObject>(control);
                return c == null ? 0u : c.Id;
            }
        }

        // ---- recorder and devices ---------------------------------------------------------------

        /// <summary>The recorder device's channel count (the microphone: 1). Null: 0.</summary>
        public static int GetChannelCount(NativeRecorderHandle* r)
        {
            lock (AudioStandIn.Sync)
            {
                RecorderObject rec = Get<RecorderObject>(r);
                return rec == null ? 0 : rec.Device.Channels;
            }
        }

        public static sbyte* GetRecorderName(NativeRecorderHandle* r)
        {
            lock (AudioStandIn.Sync)
            {
                RecorderObject rec = Get<RecorderObject>(r);
                return Intern(rec == null ? "" : rec.Device.Name);
            }
        }

        /// <summary>The devices that record (Mode1 or Mode2): the microphone.</summary>
        public static NativeDeviceList* GetDeviceList(NativeRecorderHandle* r)
        {
            lock (AudioStandIn.Sync)
            {
                Get<RecorderObject>(r);
                List<StandInDevice> recording = new List<StandInDevice>();
                foreach (StandInDevice device in AudioStandIn.Devices)
                {
                    if (device.Mode != SelectionMode.Mode0)
                    {
                        recording.Add(device);
                    }
                }
                return (NativeDeviceList*)MakeDeviceList(recording);
            }
        }

        /// <summary>Every device, playing and recording: the speaker (id 0), then the microphone (id 1).</summary>
        public static NativeDeviceList* GetAllDevices(NativeRecorderHandle* r)
        {
            lock (AudioStandIn.Sync)
            {
                Get<RecorderObject>(r);
                return (NativeDeviceList*)MakeDeviceList(AudioStandIn.Devices);
            }
        }

        public static int GetDeviceListCount(NativeDeviceList* list)
        {
            lock (AudioStandIn.Sync)
            {
                ListObject l = Get<ListObject>(list);
                return l == null ? 0 : l.Items.Count;
            }
        }

        public static NativeControlHandle* GetDeviceListItem(NativeDeviceList* list, int index)
        {
            lock (AudioStandIn.Sync)
            {
                return (NativeControlHandle*)Item(Get<ListObject>(list), index);
            }
        }

        /// <summary>The device id; -1 for a null device info (a device that was not found).</summary>
        public static int GetDeviceInfoId(NativeControlHandle* info)
        {
            lock (AudioStandIn.Sync)
            {
                DeviceInfoObject d = Get<DeviceInfoObject>(info);
                return d == null ? -1 : d.Id;
            }
        }

        /// <summary>The device name as ANSI (null for a null device info, which reads as "").</summary>
        public static sbyte* GetDeviceInfoName(NativeControlHandle* info)
        {
            lock (AudioStandIn.Sync)
            {
                DeviceInfoObject d = Get<DeviceInfoObject>(info);
                if (d == null)
                {
                    return null;
                }
                if (d.NameAnsi == IntPtr.Zero)
                {
                    d.NameAnsi = Marshal.StringToHGlobalAnsi(d.Name ?? "");
                }
                return (sbyte*)d.NameAnsi;
            }
        }

        public static int GetDeviceInfoMode(NativeControlHandle* info)
        {
            lock (AudioStandIn.Sync)
            {
                DeviceInfoObject d = Get<DeviceInfoObject>(info);
                return d == null ? 0 : d.Mode;
            }
        }

        /// <summary>Mixer calls the setters even when its device-info block could not be allocated: null is ignored.</summary>
        public static void SetDeviceInfoId(NativeControlHandle* info, int id)
        {
            lock (AudioStandIn.Sync)
            {
                DeviceInfoObject d = Get<DeviceInfoObject>(info);
                if (d != null)
                {
                    d.Id = id;
                }
            }
        }

        public static void SetDeviceInfoMode(NativeControlHandle* info, int mode)
        {
            lock (AudioStandIn.Sync)
            {
                DeviceInfoObject d = Get<DeviceInfoObject>(info);
                if (d != null)
                {
                    d.Mode = mode;
                }
            }
        }

        /// <summary>
        /// Copies the name. Mixer hands it over as an ANSI buffer (StringToCoTaskMemAnsi) and frees
        /// it right after.
        /// </summary>
        public static void SetDeviceInfoName(NativeControlHandle* info, sbyte* name)
        {
            lock (AudioStandIn.Sync)
            {
                DeviceInfoObject d = Get<DeviceInfoObject>(info);
                if (d != null)
                {
                    FreeString(ref d.NameAnsi);
                    d.Name = name == null ? null : Ansi(name);
                }
            }
        }

        /// <summary>
        /// A new device info for that device id (-1: the recorder's own device, the microphone), or
        /// null for an unknown id. The caller destroys and frees it.
        /// </summary>
        public static NativeControlHandle* GetDeviceInfo(NativeRecorderHandle* r, int deviceId)
        {
            lock (AudioStandIn.Sync)
            {
                RecorderObject rec = Get<RecorderObject>(r);
                StandInDevice device = deviceId == -1 && rec != null ? rec.Device : AudioStandIn.FindDevice(deviceId);
                return device == null ? null : (NativeControlHandle*)MakeDeviceInfo(device);
            }
        }

        /// <summary>A new device info for exactly that device id (no wave mapper), or null.</summary>
        public static NativeControlHandle* GetDeviceInfoById(NativeRecorderHandle* r, int deviceId)
        {
            lock (AudioStandIn.Sync)
            {
                Get<RecorderObject>(r);
                StandInDevice device = AudioStandIn.FindDevice(deviceId);
                return device == null ? null : (NativeControlHandle*)MakeDeviceInfo(device);
            }
        }

        // ---- helpers ----------------------------------------------------------------------------

        /// <summary>The object registered at p; null for a null pointer. A pointer that is not a live object of that kind is a caller bug.</summary>
        private static T Get<T>(void* p) where T : class
        {
            if (p == null)
            {
                return null;
            }
            object o;
            if (!objects.TryGetValue((IntPtr)p, out o))
            {
                throw new ArgumentException("Not a live audio object: 0x" + ((IntPtr)p).ToString("x"));
            }
            T t = o as T;
            if (t == null)
            {
                throw new ArgumentException("Audio object 0x" + ((IntPtr)p).ToString("x") + " is a " + o.GetType().Name + ", not a " + typeof(T).Name);
            }
            return t;
        }

        /// <summary>The mixer at h; Mixer checks its handle before these calls, so null is a bug.</summary>
        private static MixerObject Mixer(NativeHandle* h)
        {
            MixerObject m = Get<MixerObject>(h);
            if (m == null)
            {
                throw new ArgumentNullException("h", "No mixer handle.");
            }
            return m;
        }

        private static int Select(MixerObject m, StandInDevice device)
        {
            if (device == null)
            {
                m.Status = AudioStandIn.BadDeviceId;
                return AudioStandIn.BadDeviceId;
            }
            m.Device = device;
            m.Current = device.MainLine;
            List<StandInLine> sources = device.Sources();
            m.Source = sources.Count > 0 ? sources[0] : null;
            m.Status = AudioStandIn.NoError;
            return AudioStandIn.NoError;
        }

        private static IntPtr NewBlock(object o, int size)
        {
            IntPtr block = (IntPtr)Allocate((uint)size);
            objects[block] = o;
            return block;
        }

        private static IntPtr MakeLineList(IEnumerable<StandInLine> lines)
        {
            ListObject list = new ListObject();
            foreach (StandInLine line in lines)
            {
                LineItemObject item = new LineItemObject();
                item.Id = line.Id;
                item.NameAnsi = Marshal.StringToHGlobalAnsi(line.Name);
                item.Channels = line.Channels;
                item.ControlCount = line.Controls().Count;
                list.Items.Add(NewBlock(item, 16));
            }
            return NewBlock(list, 16);
        }

        private static IntPtr MakeControlList(StandInLine line)
        {
            ListObject list = new ListObject();
            foreach (StandInControl control in line.Controls())
            {
                ControlItemObject item = new ControlItemObject();
                item.Flags = (int)control.Flags;
                item.Minimum = control.Minimum;
                item.Maximum = control.Maximum;
                item.NameAnsi = Marshal.StringToHGlobalAnsi(control.Name);
                item.Id = control.Id;
                list.Items.Add(NewBlock(item, 20));
            }
            return NewBlock(list, 16);
        }

        private static IntPtr MakeDeviceList(IEnumerable<StandInDevice> devices)
        {
            ListObject list = new ListObject();
            foreach (StandInDevice device in devices)
            {
                list.Items.Add(MakeDeviceInfo(device));
            }
            return NewBlock(list, 16);
        }

        private static IntPtr MakeDeviceInfo(StandInDevice device)
        {
            DeviceInfoObject d = new DeviceInfoObject();
            d.Id = device.Id;
            d.Mode = (int)device.Mode;
            d.Name = device.Name;
            return NewBlock(d, 12);
        }

        private static IntPtr Item(ListObject list, int index)
        {
            if (list == null || index < 0 || index >= list.Items.Count)
            {
                return IntPtr.Zero;
            }
            return list.Items[index];
        }

        private static sbyte* Intern(string s)
        {
            IntPtr p;
            if (!interned.TryGetValue(s, out p))
            {
                p = Marshal.StringToHGlobalAnsi(s);
                interned[s] = p;
            }
            return (sbyte*)p;
        }

        private static string Ansi(sbyte* s)
        {
            return s == null ? null : Marshal.PtrToStringAnsi((IntPtr)s);
        }

        private static void FreeString(ref IntPtr p)
        {
            if (p != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(p);
                p = IntPtr.Zero;
            }
        }
    }
}

/*
 * Wraps one native mixer object that the constructor allocates and builds in place, keeping the
 * pointer in handle. Every method first tests handle for null and then returns -65000 for int
 * results, an empty string for strings, or null for collections; otherwise it forwards to
 * NativeAudioApi. The list methods fetch a native list and copy each item into a managed
 * LineDetails or ControlDetails. They then destroy and free the native list. Open and
 * SetWaveFormat build a short-lived native device-info record from a WaveInfo, pass it on, and
 * release it. The Muted and IsEnabled accessors hand handle straight to native code.
 */
using System;
using System.Runtime.InteropServices;
using Audio.Collections;
using Audio.Controls;
using Audio.Selection;
using B;
using C;
using E;
using e;

namespace Audio.Mixing
{
    [Author("Sample Author")]
    public class Mixer
    {
        /// <summary>
        /// Native mixer built by the constructor; it is null when Allocate returned null, and the
        /// methods test for that before any native call.
        /// </summary>
        private unsafe NativeHandle* handle;

        /// <summary>
        /// Reserves 24 bytes through Allocate and has ConstructMixer build the mixer inside that
        /// block. The flag becomes true only after either branch finishes. If ConstructMixer
        /// throws, finally sees false, frees the raw block, and lets the exception leave. If
        /// Allocate returns null, handle ends up null and every method takes its fallback path.
        /// </summary>
        public unsafe Mixer()
        {
            NativeHandle* intPtr = (NativeHandle*)NativeAudioApi.Allocate(24u);
            bool flag = false;
            NativeHandle* intPtr1;

            try
            {
                if (intPtr == null)
                {
                    intPtr1 = null;
                    flag = true;
                }
                else
                {
                    intPtr1 = NativeAudioApi.ConstructMixer(intPtr);
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    NativeAudioApi.Free(intPtr);
                }
            }
            this.handle = intPtr1;
        }

        /// <summary>
        /// Without a native mixer this returns -65000, the fallback that each int-returning method
        /// here shares; otherwise the native status passes through unchanged.
        /// </summary>
        public unsafe int GetStatus()
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetStatus(this.handle);
        }

        public unsafe string GetName()
        {
            if (this.handle == null)
            {
                return "";
            }
            // The native call yields a pointer to an ANSI string. PtrToStringAnsi copies it up to
            // the terminating zero into a managed string and gives null for a zero pointer.
            IntPtr intPtr = new IntPtr(NativeAudioApi.GetName(this.handle));
            return Marshal.PtrToStringAnsi(intPtr);
        }

        /// <summary>
        /// Works like GetName, but the native lookup is keyed by deviceId; the empty string stands
        /// for a missing native mixer.
        /// </summary>
        public unsafe string GetDeviceName(int deviceId)
        {
            if (this.handle == null)
            {
                return "";
            }
            IntPtr intPtr = new IntPtr(NativeAudioApi.GetDeviceName(this.handle, deviceId));
            return Marshal.PtrToStringAnsi(intPtr);
        }

        /// <summary>
        /// Returns null when there is no native mixer, but an empty collection when the native list
        /// holds no items.
        /// </summary>
        public unsafe LineCollection GetSources()
        {
            NativeLineList* intPtr;
            LineDetails lineDetails;
            int num;
            NativeLineItem* intPtr1;
            LineCollection lineCollection = new LineCollection();
            if (this.handle == null)
            {
                return null;
            }
            intPtr = NativeAudioApi.GetSources(this.handle);
            num = 0;
            // The if guards the do-while so that a count of zero adds nothing. The count is read
            // again after each item, so with a count of 3, items 0, 1 and 2 are copied and the
            // loop stops when num reaches 3.
            if (0 < NativeAudioApi.GetLineListCount(intPtr))
            {
                do
                {
                    intPtr1 = NativeAudioApi.GetLineListItem(intPtr, num);
                    lineDetails = new LineDetails();
                    lineDetails.LineId = NativeAudioApi.GetLineItemId(intPtr1);
                    // Copies the zero-terminated native name into a new managed string, so the
                    // LineDetails keeps its name after the list is released below.
                    lineDetails.Name = new string(NativeAudioApi.GetLineItemName(intPtr1));
                    lineDetails.Channels = NativeAudioApi.GetLineItemChannels(intPtr1);
                    lineDetails.ControlCount = NativeAudioApi.GetLineItemControlCount(intPtr1);
                    lineCollection.Add(lineDetails);
                    num++;
                }
                while (num < NativeAudioApi.GetLineListCount(intPtr));
            }
            // DestroyLineList tears down the native list and Free releases its memory, in that
            // order, mirroring the allocate-then-construct order used to build native objects.
            if (intPtr != null)
            {
                NativeAudioApi.DestroyLineList(intPtr);
                NativeAudioApi.Free(intPtr);
            }
            return lineCollection;
        }

        /// <summary>
        /// Follows the same copy-then-release steps as GetSources, applied to the destination list.
        /// </summary>
        public unsafe LineCollection GetDestinations()
        {
            NativeLineList* intPtr;
            LineDetails lineDetails;
            int num;
            NativeLineItem* intPtr1;
            LineCollection lineCollection = new LineCollection();
            if (this.handle == null)
            {
                return null;
            }
            intPtr = NativeAudioApi.GetDestinations(this.handle);
            num = 0;
            if (0 < NativeAudioApi.GetLineListCount(intPtr))
            {
                do
                {
                    intPtr1 = NativeAudioApi.GetLineListItem(intPtr, num);
                    lineDetails = new LineDetails();
                    lineDetails.LineId = NativeAudioApi.GetLineItemId(intPtr1);
                    lineDetails.Name = new string(NativeAudioApi.GetLineItemName(intPtr1));
                    lineDetails.Channels = NativeAudioApi.GetLineItemChannels(intPtr1);
                    lineDetails.ControlCount = NativeAudioApi.GetLineItemControlCount(intPtr1);
                    lineCollection.Add(lineDetails);
                    num++;
                }
                while (num < NativeAudioApi.GetLineListCount(intPtr));
            }
            if (intPtr != null)
            {
                NativeAudioApi.DestroyLineList(intPtr);
                NativeAudioApi.Free(intPtr);
            }
            return lineCollection;
        }

        /// <summary>
        /// Returns null without a native mixer and an empty collection when the native control list
        /// pointer is null, so callers can tell the two cases apart.
        /// </summary>
        public unsafe ControlCollection GetControls()
        {
            ControlDetails controlDetails;
            NativeControlList* intPtr;
            NativeLineHandle* intPtr1;
            int num;
            ControlCollection controlCollection = new ControlCollection();
            if (this.handle == null)
            {
                return null;
            }
            intPtr = NativeAudioApi.GetControls(this.handle);
            if (intPtr == null)
            {
                return controlCollection;
            }
            num = 0;
            if (0 < NativeAudioApi.GetControlListCount(intPtr))
            {
                do
                {
                    intPtr1 = NativeAudioApi.GetControlListItem(intPtr, num);
                    controlDetails = new ControlDetails();
                    // The raw native flag integer is cast to ControlFlags. A value with no named
                    // member, such as 9, is still stored as the number 9.
                    controlDetails.Flags = (ControlFlags)NativeAudioApi.GetControlFlags(intPtr1);
                    controlDetails.Minimum = NativeAudioApi.GetControlMinimum(intPtr1);
                    controlDetails.Maximum = NativeAudioApi.GetControlMaximum(intPtr1);
                    controlDetails.Name = new string(NativeAudioApi.GetControlName(intPtr1));
                    controlDetails.ControlId = NativeAudioApi.GetControlId(intPtr1);
                    controlCollection.Add(controlDetails);
                    num++;
                }
                while (num < NativeAudioApi.GetControlListCount(intPtr));
            }
            // Reached only with a non-null list, so the list is always destroyed and then freed
            // before the managed copies are returned.
            NativeAudioApi.DestroyControlList(intPtr);
            NativeAudioApi.Free(intPtr);
            return controlCollection;
        }

        /// <summary>
        /// Passes the native line count through, or returns -65000 without a native mixer.
        /// </summary>
        public unsafe int GetLineCount()
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetLineCount(this.handle);
        }

        /// <summary>
        /// Passes the native source count through, with the same -65000 fallback.
        /// </summary>
        public unsafe int GetSourceCount()
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetSourceCount(this.handle);
        }

        /// <summary>
        /// Passes the native destination count through, with the same -65000 fallback.
        /// </summary>
        public unsafe int GetDestinationCount()
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetDestinationCount(this.handle);
        }

        /// <summary>
        /// Copies the native product-name string the same way GetName does.
        /// </summary>
        public unsafe string GetProductName()
        {
            if (this.handle == null)
            {
                return "";
            }
            IntPtr intPtr = new IntPtr(NativeAudioApi.GetProductName(this.handle));
            return Marshal.PtrToStringAnsi(intPtr);
        }

        /// <summary>
        /// Builds a temporary native device-info record from waveInfo and hands it to the native
        /// Open. The record is released before the native result is returned.
        /// </summary>
        public unsafe int Open(WaveInfo waveInfo)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            NativeControlHandle* intPtr;
            // Uses the same guarded construction as the constructor, with a 12-byte block. The raw
            // block is freed only if ConstructDeviceInfo throws.
            NativeControlHandle* intPtr1 = (NativeControlHandle*)NativeAudioApi.Allocate(12u);
            bool flag = false;
            try
            {
                if (intPtr1 == null)
                {
                    intPtr = null;
                    flag = true;
                }
                else
                {
                    intPtr = NativeAudioApi.ConstructDeviceInfo(intPtr1);
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    NativeAudioApi.Free(intPtr1);
                }
            }
            // selectionMode is passed as its integer value, so SelectionMode.Mode2 arrives as 2. A
            // null waveInfo throws NullReferenceException here.
            NativeAudioApi.SetDeviceInfoId(intPtr, waveInfo.deviceID);
            NativeAudioApi.SetDeviceInfoMode(intPtr, (int)waveInfo.selectionMode);
            // The device name is marshalled as ANSI into COM task memory and cast to an sbyte
            // pointer for the native setter.
            IntPtr intPtr2 = Marshal.StringToCoTaskMemAnsi(waveInfo.deviceName);
            NativeAudioApi.SetDeviceInfoName(intPtr, (sbyte*)intPtr2.ToPointer());
            // The ANSI name buffer is freed as soon as the setter returns, before the native Open
            // runs.
            Marshal.FreeCoTaskMem(intPtr2);
            int num = NativeAudioApi.Open(this.handle, intPtr);
            // The record is destroyed and freed whatever Open returned, so only the integer result
            // is kept.
            if (intPtr != null)
            {
                NativeAudioApi.DestroyDeviceInfo(intPtr);
                NativeAudioApi.Free(intPtr);
            }
            return num;
        }

        /// <summary>
        /// Forwards deviceId to the native selection call, or returns -65000 without a native
        /// mixer.
        /// </summary>
        public unsafe int SelectDevice(int deviceId)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.SelectDevice(this.handle, deviceId);
        }

        public unsafe int SetSourceName(string srcName)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            // srcName is copied as ANSI into memory from the global heap, and its pointer goes to
            // the native call.
            IntPtr intPtr = Marshal.StringToHGlobalAnsi(srcName);
            return NativeAudioApi.SetSourceName(this.handle, (sbyte*)intPtr.ToPointer());
        }

        /// <summary>
        /// Forwards the line id and volume unchanged; no range check happens on this side.
        /// </summary>
        public unsafe int SetLineVolume(uint lineId, int volume)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.SetLineVolume(this.handle, lineId, volume);
        }

        /// <summary>
        /// Forwards volume unchanged to the native mixer-wide setter.
        /// </summary>
        public unsafe int SetVolume(int volume)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.SetVolume(this.handle, volume);
        }

        /// <summary>
        /// Returns the native volume for lineId, or -65000 without a native mixer.
        /// </summary>
        public unsafe int GetLineVolume(uint lineId)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetLineVolume(this.handle, lineId);
        }

        /// <summary>
        /// Starts the native mixer and passes its result code back.
        /// </summary>
        public unsafe int Start()
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.Start(this.handle);
        }

        /// <summary>
        /// Both accessors use handle without the null test the methods apply. The bool crosses the
        /// boundary as a single byte in each direction.
        /// </summary>
        public unsafe bool Muted
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return NativeAudioApi.GetMuted(this.handle);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                NativeAudioApi.SetMuted(this.handle, value);
            }
        }

        /// <summary>
        /// This property is read-only and uses the same one-byte bool marshalling and direct use of
        /// handle as Muted.
        /// </summary>
        public unsafe bool IsEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return NativeAudioApi.IsEnabled(this.handle);
            }
        }

        /// <summary>
        /// Reads the source-channel list with the same copy loop as GetSources. It returns an empty
        /// collection early when the native list pointer is null.
        /// </summary>
        public unsafe LineCollection GetSourceChannels()
        {
            NativeLineList* intPtr;
            LineDetails lineDetails;
            int num;
            NativeLineItem* intPtr1;
            LineCollection lineCollection = new LineCollection();
            if (this.handle == null)
            {
                return null;
            }
            intPtr = NativeAudioApi.GetSourceChannels(this.handle);
            if (intPtr == null)
            {
                return lineCollection;
            }
            num = 0;
            if (0 < NativeAudioApi.GetLineListCount(intPtr))
            {
                do
                {
                    intPtr1 = NativeAudioApi.GetLineListItem(intPtr, num);
                    lineDetails = new LineDetails();
                    lineDetails.LineId = NativeAudioApi.GetLineItemId(intPtr1);
                    lineDetails.Name = new string(NativeAudioApi.GetLineItemName(intPtr1));
                    lineDetails.Channels = NativeAudioApi.GetLineItemChannels(intPtr1);
                    lineDetails.ControlCount = NativeAudioApi.GetLineItemControlCount(intPtr1);
                    lineCollection.Add(lineDetails);
                    num++;
                }
                while (num < NativeAudioApi.GetLineListCount(intPtr));
            }
            NativeAudioApi.DestroyLineList(intPtr);
            NativeAudioApi.Free(intPtr);
            return lineCollection;
        }

        /// <summary>
        /// Follows the same flow as GetControls, applied to the source control list: null without a
        /// mixer, empty for a null list.
        /// </summary>
        public unsafe ControlCollection GetSourceControls()
        {
            ControlDetails controlDetails;
            NativeControlList* intPtr;
            NativeLineHandle* intPtr1;
            int num;
            ControlCollection controlCollection = new ControlCollection();
            if (this.handle == null)
            {
                return null;
            }
            intPtr = NativeAudioApi.GetSourceControls(this.handle);
            if (intPtr == null)
            {
                return controlCollection;
            }
            num = 0;
            if (0 < NativeAudioApi.GetControlListCount(intPtr))
            {
                do
                {
                    intPtr1 = NativeAudioApi.GetControlListItem(intPtr, num);
                    controlDetails = new ControlDetails();
                    controlDetails.Flags = (ControlFlags)NativeAudioApi.GetControlFlags(intPtr1);
                    controlDetails.Minimum = NativeAudioApi.GetControlMinimum(intPtr1);
                    controlDetails.Maximum = NativeAudioApi.GetControlMaximum(intPtr1);
                    controlDetails.Name = new string(NativeAudioApi.GetControlName(intPtr1));
                    controlDetails.ControlId = NativeAudioApi.GetControlId(intPtr1);
                    controlCollection.Add(controlDetails);
                    num++;
                }
                while (num < NativeAudioApi.GetControlListCount(intPtr));
            }
            NativeAudioApi.DestroyControlList(intPtr);
            NativeAudioApi.Free(intPtr);
            return controlCollection;
        }

        /// <summary>
        /// Passes the native version number through, or returns -65000.
        /// </summary>
        public unsafe int GetVersion()
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetVersion(this.handle);
        }

        /// <summary>
        /// Passes the native mixer id through, or returns -65000.
        /// </summary>
        public unsafe int GetMixerId()
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetMixerId(this.handle);
        }

        /// <summary>
        /// Copies the native interface-name string the same way GetName does.
        /// </summary>
        public unsafe string GetInterfaceName()
        {
            if (this.handle == null)
            {
                return "";
            }
            IntPtr intPtr = new IntPtr(NativeAudioApi.GetInterfaceName(this.handle));
            return Marshal.PtrToStringAnsi(intPtr);
        }

        /// <summary>
        /// Builds the same temporary device-info record as Open; only the native call that receives
        /// it differs.
        /// </summary>
        public unsafe int SetWaveFormat(WaveInfo waveInfo)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            NativeControlHandle* intPtr;
            NativeControlHandle* intPtr1 = (NativeControlHandle*)NativeAudioApi.Allocate(12u);
            bool flag = false;
            try
            {
                if (intPtr1 == null)
                {
                    intPtr = null;
                    flag = true;
                }
                else
                {
                    intPtr = NativeAudioApi.ConstructDeviceInfo(intPtr1);
                    flag = true;
                }
            }
            finally
            {
                if (!flag)
                {
                    NativeAudioApi.Free(intPtr1);
                }
            }
            NativeAudioApi.SetDeviceInfoId(intPtr, waveInfo.deviceID);
            NativeAudioApi.SetDeviceInfoMode(intPtr, (int)waveInfo.selectionMode);
            IntPtr intPtr2 = Marshal.StringToCoTaskMemAnsi(waveInfo.deviceName);
            NativeAudioApi.SetDeviceInfoName(intPtr, (sbyte*)intPtr2.ToPointer());
            Marshal.FreeCoTaskMem(intPtr2);
            // The native result is held while the record is destroyed and freed, and is returned
            // afterwards.
            int num = NativeAudioApi.SetWaveFormat(this.handle, intPtr);
            if (intPtr != null)
            {
                NativeAudioApi.DestroyDeviceInfo(intPtr);
                NativeAudioApi.Free(intPtr);
            }
            return num;
        }

        /// <summary>
        /// Maps deviceId to a line id in native code, or returns -65000.
        /// </summary>
        public unsafe int GetLineId(int deviceId)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetLineId(this.handle, deviceId);
        }

        public unsafe int SelectLineByName(string srcName)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            // Marshals srcName to ANSI global memory, in the same way as SetSourceName, before the
            // native lookup by name.
            IntPtr intPtr = Marshal.StringToHGlobalAnsi(srcName);
            return NativeAudioApi.SelectLineByName(this.handle, (sbyte*)intPtr.ToPointer());
        }

        /// <summary>
        /// Forwards the line id and gain value unchanged to the native call.
        /// </summary>
        public unsafe int SetLineGain(uint lineId, int volume)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.SetLineGain(this.handle, lineId, volume);
        }

        /// <summary>
        /// Returns the native level for lineId, or -65000 without a native mixer.
        /// </summary>
        public unsafe int GetLineLevel(uint lineId)
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetLineLevel(this.handle, lineId);
        }
    }
}

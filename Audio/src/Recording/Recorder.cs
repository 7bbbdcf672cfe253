/*
 * Wraps one native recorder that the constructor allocates and builds in place, and turns its
 * device data into managed WaveInfo objects. Methods that use handle either return a fallback when
 * it is null (-65000, an empty string or null) or pass it straight to native code. The two list
 * methods copy each native device record into a WaveInfoCollection, then destroy and free the
 * native list. The two single-device lookups copy one record and release it in the same way.
 */
using System;
using System.Runtime.InteropServices;
using Audio.Collections;
using Audio.Controls;
using Audio.Selection;
using B;
using E;

namespace Audio.Recording
{
    [Author("Sample Author")]
    public class Recorder
    {
        /// <summary>
        /// Native recorder built by the constructor; it is null if Allocate returned null.
        /// </summary>
        private unsafe NativeRecorderHandle* handle;

        /// <summary>
        /// Reserves 8 bytes and has ConstructRecorder build the recorder in place. If construction
        /// throws, the flag is still false, so finally frees the raw block before the exception
        /// leaves.
        /// </summary>
        public unsafe Recorder()
        {
            NativeRecorderHandle* intPtr = (NativeRecorderHandle*)NativeAudioApi.Allocate(8u);
            bool flag = false;
            NativeRecorderHandle* intPtr1;

            try
            {
                if (intPtr == null)
                {
                    intPtr1 = null;
                    flag = true;
                }
                else
                {
                    intPtr1 = NativeAudioApi.ConstructRecorder(intPtr);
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
        /// Passes the native channel count through, or returns -65000 without a native recorder.
        /// </summary>
        public unsafe int GetChannelCount()
        {
            if (this.handle == null)
            {
                return -65000;
            }
            return NativeAudioApi.GetChannelCount(this.handle);
        }

        /// <summary>
        /// Copies the native name through PtrToStringAnsi, or returns an empty string without a
        /// native recorder.
        /// </summary>
        public unsafe string GetRecorderName()
        {
            if (this.handle == null)
            {
                return "";
            }
            IntPtr intPtr = new IntPtr(NativeAudioApi.GetRecorderName(this.handle));
            return Marshal.PtrToStringAnsi(intPtr);
        }

        /// <summary>
        /// Returns null without a native recorder. Otherwise it returns a collection that may be
        /// empty.
        /// </summary>
        public unsafe WaveInfoCollection GetDeviceList()
        {
            NativeDeviceList* intPtr;
            WaveInfo waveInfo;
            int num;
            NativeControlHandle* intPtr1;
            WaveInfoCollection waveInfoCollection = new WaveInfoCollection();
            if (this.handle == null)
            {
                return null;
            }
            intPtr = NativeAudioApi.GetDeviceList(this.handle);
            num = 0;
            // A zero count skips the loop. The count is re-read after each item, so a count of 2
            // copies items 0 and 1.
            if (0 < NativeAudioApi.GetDeviceListCount(intPtr))
            {
                do
                {
                    intPtr1 = NativeAudioApi.GetDeviceListItem(intPtr, num);
                    waveInfo = new WaveInfo();
                    waveInfo.deviceID = NativeAudioApi.GetDeviceInfoId(intPtr1);
                    waveInfo.deviceName = new string(NativeAudioApi.GetDeviceInfoName(intPtr1));
                    // The native integer mode is cast to SelectionMode; 1 becomes Mode1, and an
                    // unnamed value keeps its number.
                    waveInfo.selectionMode = (SelectionMode)NativeAudioApi.GetDeviceInfoMode(intPtr1);
                    waveInfoCollection.Add(waveInfo);
                    num++;
                }
                while (num < NativeAudioApi.GetDeviceListCount(intPtr));
            }
            // The native list is destroyed and then freed once its records have been copied into
            // managed WaveInfo objects.
            if (intPtr != null)
            {
                NativeAudioApi.DestroyDeviceList(intPtr);
                NativeAudioApi.Free(intPtr);
            }
            return waveInfoCollection;
        }

        /// <summary>
        /// Uses handle without a null test. The native record is read into a new WaveInfo, then
        /// destroyed and freed, so the result holds only managed copies.
        /// </summary>
        public unsafe WaveInfo GetDeviceInfo(int deviceId)
        {
            NativeControlHandle* intPtr;
            WaveInfo waveInfo = new WaveInfo();
            intPtr = NativeAudioApi.GetDeviceInfo(this.handle, deviceId);
            waveInfo.deviceID = NativeAudioApi.GetDeviceInfoId(intPtr);
            waveInfo.deviceName = new string(NativeAudioApi.GetDeviceInfoName(intPtr));
            waveInfo.selectionMode = (SelectionMode)NativeAudioApi.GetDeviceInfoMode(intPtr);
            if (intPtr != null)
            {
                NativeAudioApi.DestroyDeviceInfo(intPtr);
                NativeAudioApi.Free(intPtr);
            }
            return waveInfo;
        }

        /// <summary>
        /// Uses the same copy loop and release as GetDeviceList, with the list taken from the
        /// native GetAllDevices call.
        /// </summary>
        public unsafe WaveInfoCollection GetAllDevices()
        {
            NativeDeviceList* intPtr;
            WaveInfo waveInfo;
            int num;
            NativeControlHandle* intPtr1;
            WaveInfoCollection waveInfoCollection = new WaveInfoCollection();
            if (this.handle == null)
            {
                return null;
            }
            intPtr = NativeAudioApi.GetAllDevices(this.handle);
            num = 0;
            if (0 < NativeAudioApi.GetDeviceListCount(intPtr))
            {
                do
                {
                    intPtr1 = NativeAudioApi.GetDeviceListItem(intPtr, num);
                    waveInfo = new WaveInfo();
                    waveInfo.deviceID = NativeAudioApi.GetDeviceInfoId(intPtr1);
                    waveInfo.deviceName = new string(NativeAudioApi.GetDeviceInfoName(intPtr1));
                    waveInfo.selectionMode = (SelectionMode)NativeAudioApi.GetDeviceInfoMode(intPtr1);
                    waveInfoCollection.Add(waveInfo);
                    num++;
                }
                while (num < NativeAudioApi.GetDeviceListCount(intPtr));
            }
            if (intPtr != null)
            {
                NativeAudioApi.DestroyDeviceList(intPtr);
                NativeAudioApi.Free(intPtr);
            }
            return waveInfoCollection;
        }

        /// <summary>
        /// Follows the same read-copy-release steps as GetDeviceInfo, using the native lookup by
        /// id.
        /// </summary>
        public unsafe WaveInfo GetDeviceInfoById(int deviceId)
        {
            NativeControlHandle* intPtr;
            WaveInfo waveInfo = new WaveInfo();
            intPtr = NativeAudioApi.GetDeviceInfoById(this.handle, deviceId);
            waveInfo.deviceID = NativeAudioApi.GetDeviceInfoId(intPtr);
            waveInfo.deviceName = new string(NativeAudioApi.GetDeviceInfoName(intPtr));
            waveInfo.selectionMode = (SelectionMode)NativeAudioApi.GetDeviceInfoMode(intPtr);
            if (intPtr != null)
            {
                NativeAudioApi.DestroyDeviceInfo(intPtr);
                NativeAudioApi.Free(intPtr);
            }
            return waveInfo;
        }
    }
}

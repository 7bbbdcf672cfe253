using System.Collections;
using B;
using E;

namespace Audio.Collections
{
    /// <summary>
    /// Collection of wave device informations
    /// </summary>
    [Author("Sample Author")]
    public class WaveInfoCollection : CollectionBase
    {
        public WaveInfoCollection()
        {
        }

        /// <summary>
        /// Add a new wave device information to the collection
        /// </summary>
        /// <param name="waveInfo"></param>
        public void Add(WaveInfo waveInfo)
        {
            base.InnerList.Add(waveInfo);
        }

        public void Remove(WaveInfo waveInfo)
        {
            base.InnerList.Remove(waveInfo);
        }

        /// <summary>
        /// Get the wave device information at the given position
        /// </summary>
        /// <param name="index">position in the collection</param>
        /// <returns>audio device informations</returns>
        public WaveInfo GetItem(int index)
        {
            WaveInfo waveInfo;
            // Only the upper bound is checked, so an index past the end returns null while a
            // negative index reaches InnerList.
            if (index >= Count)
            {
                return null;
            }
            waveInfo = (WaveInfo)base.InnerList[index];
            return waveInfo;
        }

        /// <summary>
        /// Get the wave device information corresponding to the given audio device
        /// </summary>
        /// <param name="deviceId"></param>
        public WaveInfo FindByDeviceId(int deviceId)
        {
            // Linear search that returns the first match, so with duplicate ids the earliest-added
            // entry wins.
            WaveInfo waveInfo;
            int i = 0;
            if (i < Count)
            {
                do
                {
                    waveInfo = (WaveInfo)base.InnerList[i];
                    if (waveInfo.deviceID == deviceId)
                    {
                        return waveInfo;
                    }
                    i++;
                }
                while(i < Count);
            }
            return null;
        }

        /// <summary>
        /// Get the wave device information corresponding to the given device name
        /// </summary>
        /// <param name="name"></param>
        public WaveInfo FindByName(string name)
        {
            WaveInfo waveInfo;
            int i = 0;
            if (i < Count)
            {
                do
                {
                    waveInfo = (WaveInfo)base.InnerList[i];
                    // Exact, case-sensitive string comparison; a null name matches only entries
                    // whose deviceName is null.
                    if (waveInfo.deviceName == name)
                    {
                        return waveInfo;
                    }
                    i++;
                }
                while(i < Count);
            }
            return null;
        }
    }
}

using System.Collections;
using e;

namespace Audio.Collections
{
    /// <summary>
    /// Collection of mixer lines, as Mixer.GetSources, GetDestinations and GetSourceChannels
    /// return them. Same shape as WaveInfoCollection.
    /// </summary>
    [Author("Sample Author")]
    public class LineCollection : CollectionBase
    {
        public LineCollection()
        {
        }

        public LineDetails this[int index]
        {
            get { return (LineDetails)base.InnerList[index]; }
        }

        public void Add(LineDetails line)
        {
            base.InnerList.Add(line);
        }

        public void Remove(LineDetails line)
        {
            base.InnerList.Remove(line);
        }

        /// <summary>
        /// The line at index, or null past the end.
        /// </summary>
        public LineDetails GetItem(int index)
        {
            if (index < 0 || index >= Count)
            {
                return null;
            }
            return (LineDetails)base.InnerList[index];
        }

        /// <summary>
        /// The first line with that id, or null.
        /// </summary>
        public LineDetails FindById(uint lineId)
        {
            foreach (LineDetails line in base.InnerList)
            {
                if (line.LineId == lineId)
                {
                    return line;
                }
            }
            return null;
        }

        /// <summary>
        /// The first line with that name (exact, case-sensitive), or null.
        /// </summary>
        public LineDetails FindByName(string name)
        {
            foreach (LineDetails line in base.InnerList)
            {
                if (line.Name == name)
                {
                    return line;
                }
            }
            return null;
        }
    }
}

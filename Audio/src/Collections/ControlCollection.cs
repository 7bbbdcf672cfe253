using System.Collections;
using e;

namespace Audio.Collections
{
    /// <summary>
    /// Collection of mixer line controls, as Mixer.GetControls and GetSourceControls return them.
    /// Same shape as WaveInfoCollection. Not System.Windows.Forms.Control.ControlCollection.
    /// </summary>
    [Author("Sample Author")]
    public class ControlCollection : CollectionBase
    {
        public ControlCollection()
        {
        }

        public ControlDetails this[int index]
        {
            get { return (ControlDetails)base.InnerList[index]; }
        }

        public void Add(ControlDetails control)
        {
            base.InnerList.Add(control);
        }

        public void Remove(ControlDetails control)
        {
            base.InnerList.Remove(control);
        }

        /// <summary>
        /// The control at index, or null past the end.
        /// </summary>
        public ControlDetails GetItem(int index)
        {
            if (index < 0 || index >= Count)
            {
                return null;
            }
            return (ControlDetails)base.InnerList[index];
        }

        /// <summary>
        /// The first control with that id, or null.
        /// </summary>
        public ControlDetails FindById(uint controlId)
        {
            foreach (ControlDetails control in base.InnerList)
            {
                if (control.ControlId == controlId)
                {
                    return control;
                }
            }
            return null;
        }

        /// <summary>
        /// The first control with that name (exact, case-sensitive), or null.
        /// </summary>
        public ControlDetails FindByName(string name)
        {
            foreach (ControlDetails control in base.InnerList)
            {
                if (control.Name == name)
                {
                    return control;
                }
            }
            return null;
        }
    }
}

/*
 * Specializes AccessEntry with true as the final base argument, built from an EntryRecord or from
 * a principal and bounds.
 */
using Records;
using Rendering;
using Styles;
using Layouts;

namespace Streams
{
    public class SharedHandle : AccessEntry
    {

        internal SharedHandle(EntryRecord source)
            : base(source, true)
        {
        }


        public SharedHandle(Principal sid, Bounds accessType, Flags8 flags)
            : base(sid, flags, accessType, true)
        {
        }

        /// <summary>
        /// Without flags, default(Flags8) goes to the base.
        /// </summary>
        public SharedHandle(Principal sid, Bounds accessType)
            : base(sid, default(Flags8), accessType, true)
        {
        }
    }
}

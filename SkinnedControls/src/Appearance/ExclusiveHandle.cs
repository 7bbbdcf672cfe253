/*
 * Specializes AccessEntry by always passing false as the final base argument, whether built from
 * an EntryRecord or from a principal, bounds and flags.
 */
using Records;
using Rendering;
using Styles;
using Layouts;
using Streams;

namespace Appearance
{
    public class ExclusiveHandle : AccessEntry
    {
        internal ExclusiveHandle(EntryRecord source)
            : base(source, false)
        {
        }

        public ExclusiveHandle(Principal sid, Bounds accessType, Flags8 flags)
            : base(sid, flags, accessType, false)
        {
        }

        public ExclusiveHandle(Principal sid, Bounds accessType)
            : base(sid, default(Flags8), accessType, false)
        {
        }
    }
}

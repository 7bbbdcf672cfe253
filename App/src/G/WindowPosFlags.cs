// RedrawWindow flags (RDW_*), named WindowPosFlags by BorderedControl.
using System;

namespace G
{
    [Flags]
    public enum WindowPosFlags
    {
        Invalidate = 0x0001,
        InternalPaint = 0x0002,
        Erase = 0x0004,
        Validate = 0x0008,
        NoInternalPaint = 0x0010,
        NoErase = 0x0020,
        NoChildren = 0x0040,
        AllChildren = 0x0080,
        UpdateNow = 0x0100,
        EraseNow = 0x0200,
        Frame = 0x0400,
        NoFrame = 0x0800,
    }
}

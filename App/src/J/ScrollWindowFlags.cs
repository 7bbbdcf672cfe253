// ScrollWindowEx flags (SW_*), named c by ScrollingImageBox.
using System;

namespace J
{
    [Flags]
    public enum c
    {
        ScrollChildren = 0x0001,
        A = 0x0002, Invalidate = 0x0002,
        Erase = 0x0004,
        SmoothScroll = 0x0010,
    }
}

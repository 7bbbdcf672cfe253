// DrawText flags (DT_*). The values are Windows', which are also those of
// System.Windows.Forms.TextFormatFlags, so a value casts to it for TextRenderer.
using System;

namespace k
{
    [Flags]
    public enum TextFormatFlags
    {
        DT_TOP = 0x0000, Top = 0x0000,
        DT_LEFT = 0x0000, Left = 0x0000,
        DT_CENTER = 0x0001, HorizontalCenter = 0x0001,
        DT_RIGHT = 0x0002, Right = 0x0002,
        DT_VCENTER = 0x0004, VerticalCenter = 0x0004,
        DT_BOTTOM = 0x0008, Bottom = 0x0008,
        DT_WORDBREAK = 0x0010, WordBreak = 0x0010,
        DT_SINGLELINE = 0x0020, SingleLine = 0x0020,
        DT_EXPANDTABS = 0x0040, ExpandTabs = 0x0040,
        DT_TABSTOP = 0x0080,
        DT_NOCLIP = 0x0100, NoClipping = 0x0100,
        DT_EXTERNALLEADING = 0x0200,
        DT_CALCRECT = 0x0400, CalculateRectangle = 0x0400,
        DT_NOPREFIX = 0x0800, NoPrefix = 0x0800,
        DT_INTERNAL = 0x1000,
        DT_EDITCONTROL = 0x2000,
        DT_PATH_ELLIPSIS = 0x4000, PathEllipsis = 0x4000,
        DT_END_ELLIPSIS = 0x8000, EndEllipsis = 0x8000,
        DT_MODIFYSTRING = 0x10000, ModifyString = 0x10000,
        DT_RTLREADING = 0x20000, RightToLeft = 0x20000,
        DT_WORD_ELLIPSIS = 0x40000, WordEllipsis = 0x40000,
        DT_NOFULLWIDTHCHARBREAK = 0x80000,
        DT_HIDEPREFIX = 0x100000, HidePrefix = 0x100000,
        DT_PREFIXONLY = 0x200000,
        DT_MNEMONIC = 0x0000,
    }
}

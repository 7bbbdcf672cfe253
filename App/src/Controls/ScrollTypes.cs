// Enums, delegates and the message struct of the scroll bars, sliders and the scrolling image box.
// Synonyms the files use share one value.
using System;

namespace App.Controls
{
    /// <summary>When a thumb drag reports the value: on release (Auto), or on every move
    /// (Continuous; SkinnedScrollBar names it Realtime).</summary>
    public enum ScrollBarDisplay { Auto = 0, Continuous = 1, Realtime = 1 }

    /// <summary>How a scroll bar is drawn: its own colours and images (Custom) or like the system
    /// scroll bar (System; ArrowScrollBar names it Native, CollapsibleBar Themed).</summary>
    public enum RenderStyle { Custom = 0, System = 1, Native = 1, Themed = 1 }

    /// <summary>The scroll bar property that changed.</summary>
    public enum ChangeKind
    {
        Value, Minimum, Maximum, SmallChange, LargeChange, Offset, TrackColor, ArrowColor, BorderColor,
        PressedColor, HotColor, GlyphColor, UpperColor, LowerColor, Active, ShowGlyph, GradientStart,
        GradientEnd, BackStart, BackEnd, ImageSet, BackgroundImage, EdgeStart, EdgeEnd, Dirty, RenderMode,
        UseSystemColors, ThumbImages, ArrowImages, IncrementImage, DecrementImage,
    }

    /// <summary>Direction of a scroll bar arrow glyph (the values of GlyphHelper, which names the
    /// same glyphs).</summary>
    public enum ArrowGlyph { Down = 0, Up = 1, Left = 2, Right = 3 }

    /// <summary>Part of a scroll bar under a point.</summary>
    public enum HitArea { None, Up, Down, PageUp, PageDown, Thumb, LeftArrow, RightArrow, LeftTrack, RightTrack }

    /// <summary>uxtheme SCROLLBAR arrow button states (ABS_*).</summary>
    public enum SCROLLBARPART
    {
        UP_NORMAL = 1, UP_HOT = 2, UP_PRESSED = 3, UP_DISABLED = 4,
        DOWN_NORMAL = 5, DOWN_HOT = 6, DOWN_PRESSED = 7, DOWN_DISABLED = 8,
        LEFT_NORMAL = 9, LEFT_HOT = 10, LEFT_PRESSED = 11, LEFT_DISABLED = 12,
        RIGHT_NORMAL = 13, RIGHT_HOT = 14, RIGHT_PRESSED = 15, RIGHT_DISABLED = 16,
    }

    /// <summary>uxtheme SCROLLBAR parts (SBP_*): the horizontal thumb, and the vertical one that
    /// SkinnedScrollBar draws.</summary>
    public enum ScrollBarPart { Thumb = 2, Trackbar = 3 }

    /// <summary>GetSystemMetrics indexes (SM_*).</summary>
    public enum SystemMetric { VscrollThumbHeight = 9, HscrollThumbWidth = 10 }

    /// <summary>What changed in a ScrollingImageBox: the image (A) or the tile size (a).</summary>
    public enum V5 { A, a }

    /// <summary>A thumb or wheel move by delta.</summary>
    public delegate void MouseWheelHandler(object sender, int delta);
}

namespace Imaging
{
    /// <summary>ArrowScrollBar's names of the left (B) and right (b) arrow glyphs.</summary>
    public enum E { B = App.Controls.ArrowGlyph.Left, b = App.Controls.ArrowGlyph.Right }
}

namespace F
{
    using System.Runtime.InteropServices;

    /// <summary>Win32 MSG, as the scroll bars' repeat loops read it (message sz/Msg, wParam
    /// a/WParam, lParam B/LParam).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NativeMessage
    {
        public IntPtr hwnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public int time;
        public int ptX;
        public int ptY;

        public int sz { get { return Msg; } set { Msg = value; } }
        public IntPtr a { get { return WParam; } set { WParam = value; } }
        public IntPtr B { get { return LParam; } set { LParam = value; } }
    }
}

namespace App.Controls
{
    /// <summary>Orientation of a RangeControl.</summary>
    public enum ControlOrientation { Horizontal, Vertical }

    /// <summary>The RangeControl property that changed.</summary>
    public enum PropertyKind3 { AutoScale, BackgroundImage, Maximum, Minimum, Orientation, Picture, ThumbSize }

    /// <summary>The PagerControl property that changed.</summary>
    public enum PagerProperty
    {
        ActiveTextColor, ArrowColor, BorderStyle, ButtonFaceColor, ButtonPadding, CustomFirstImage, CustomPreviousImage,
        DisabledTextColor, GlyphSpacing, HighlightColor, HoverColor, LabelColor, NavigationStyle, PressedColor, ShadowColor,
    }

    public delegate void PropertyChangedHandler12(object sender, PropertyKind3 property);
}

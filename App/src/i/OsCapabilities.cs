// Flags of GetDCEx (DCX_*), named b, and what the running system offers (OsCapabilities).
using System;

namespace i
{
    [Flags]
    public enum b
    {
        Window = 0x00000001,
        Cache = 0x00000002,
        ParentClip = 0x00000020,
        ClipSiblings = 0x00000010,
        ClipChildren = 0x00000008,
        IntersectRgn = 0x00000080,
    }

    /// <summary>Version checks: A is Windows XP or later (visual styles possible), B Windows 2000
    /// or later (inset borders, layered popups), C is NT (Unicode). Off Windows all are false.</summary>
    public class OsCapabilities
    {
        protected OsCapabilities() { }

        private static bool Nt(int major, int minor)
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version >= new Version(major, minor);
        }

        public static bool A() { return Nt(5, 1); }
        public static bool B() { return Nt(5, 0); }
        public static bool C() { return Nt(4, 0); }
        public static bool IsUnicode() { return C(); }
        public static bool SupportsModernMenuDrawing() { return A(); }
        public static bool SupportsLegacyMenuDrawing() { return !A(); }
    }
}

/// <summary>OsCapabilities under its unqualified name.</summary>
public class OsCapabilities : i.OsCapabilities
{
    protected OsCapabilities() { }
}

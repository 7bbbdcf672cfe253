// GdiNative members of the calendar, the themed menus and CollapsibleBar: the hook procedure type
// under its readable name, MessageBeep and the wheel direction.
using System;
using System.Runtime.InteropServices;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "MessageBeep")]
        private static extern int MessageBeepNative(int type);

        /// <summary>A hook procedure (HOOKPROC); the same as ac.</summary>
        public delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        /// <summary>MessageBeep; off Windows the system beep.</summary>
        public static bool MessageBeep(int type)
        {
            if (IsWindows) return MessageBeepNative(type) != 0;
            System.Media.SystemSounds.Beep.Play();
            return true;
        }
    }
}

namespace j
{
    public partial class GdiNative
    {
        /// <summary>The sign of a WM_MOUSEWHEEL delta: 1 away from the user, -1 towards, 0 none.</summary>
        public static int GetWheelDirection(int wParam)
        {
            return Math.Sign(GetWheelDelta(wParam));
        }
    }
}

// MenuHookChain: one Windows hook (SetWindowsHookEx) of the given type on the current thread, calling
// the procedures added to it. MonthCalendarView closes its year editor through a thread mouse hook;
// MenuHook follows native menu windows through a call-window-procedure hook. Off Windows the mouse
// hook is served by GdiNative's message filter; the other kinds are not installed (there are no
// native menu windows to follow).
using System;
using j;

namespace App.Bands
{
    /// <summary>Windows hook ids (WH_*).</summary>
    public enum HookType
    {
        CallWndProc = 4,
        Mouse = 7,
    }

    /// <summary>Hook chain under the name MenuHook uses.</summary>
    public class MenuHookChain : global::J.MenuHookChain
    {
        public MenuHookChain(HookType type) : base(type, global::h.HookScope.Thread) { }
    }
}

namespace h
{
    /// <summary>Whether a hook watches the current thread only.</summary>
    public enum HookScope
    {
        Thread,
    }
}

namespace J
{
    using App.Bands;

    public class MenuHookChain : IDisposable
    {
        private readonly HookType type;
        private readonly global::h.HookScope scope;
        private IntPtr hook = IntPtr.Zero;
        private GdiNative.HookProc procs;
        // Kept in a field: native code calls through it while the hook is installed.
        private readonly GdiNative.ac callback;

        public MenuHookChain(HookType type, global::h.HookScope scope)
        {
            this.type = type;
            this.scope = scope;
            this.callback = new GdiNative.ac(this.Callback);
        }

        /// <summary>Adds a procedure and installs the hook if it isn't yet.</summary>
        public void AddHook(GdiNative.HookProc proc)
        {
            this.procs += proc;
            if (this.hook == IntPtr.Zero && (GdiNative.IsWindows || this.type == HookType.Mouse))
                this.hook = GdiNative.A((b)(int)this.type, this.callback, IntPtr.Zero, GdiNative.GetCurrentThreadId());
        }

        /// <summary>Makes proc the hook's only procedure.</summary>
        public void SetHookProc(GdiNative.HookProc proc)
        {
            this.procs = null;
            this.AddHook(proc);
        }

        private IntPtr Callback(int code, IntPtr wParam, IntPtr lParam)
        {
            GdiNative.HookProc p = this.procs;
            if (code >= 0 && p != null) p(code, wParam, lParam);
            return GdiNative.A(this.hook, code, wParam, lParam);
        }

        private void Uninstall()
        {
            if (this.hook != IntPtr.Zero)
            {
                GdiNative.div(this.hook);
                this.hook = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            this.procs = null;
            this.Uninstall();
        }
    }
}

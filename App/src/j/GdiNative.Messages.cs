// The message loop calls of the scroll bars' repeat-while-held loops: GetMessage,
// TranslateMessage, DispatchMessage. On Windows these are user32; under Mono the same loop runs
// on Mono's own WinForms message queue (its internal XplatUI driver, reached by reflection), so
// the timer ticks, paints and the button release reach the controls as they would on Windows.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using F;

namespace j
{
    public partial class GdiNative
    {
        [DllImport("user32.dll", EntryPoint = "GetMessageW")]
        private static extern int GetMessageNative(ref NativeMessage msg, IntPtr hWnd, int min, int max);
        [DllImport("user32.dll", EntryPoint = "TranslateMessage")]
        private static extern int TranslateMessageNative(ref NativeMessage msg);
        [DllImport("user32.dll", EntryPoint = "DispatchMessageW")]
        private static extern IntPtr DispatchMessageNative(ref NativeMessage msg);

        private static readonly Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
        private static readonly Type monoMsg = typeof(Control).Assembly.GetType("System.Windows.Forms.MSG");
        private const BindingFlags AnyStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The last message GetMessage fetched on this thread, as Mono's own MSG (it keeps
        /// fields NativeMessage has no room for), for Translate/DispatchMessage.</summary>
        [ThreadStatic] private static object lastMonoMessage;

        private static object Xplat(string name, params object[] args)
        {
            MethodInfo m = null;
            foreach (MethodInfo c in xplatUI.GetMethods(AnyStatic))
                if (c.Name == name && c.GetParameters().Length == args.Length) { m = c; break; }
            object r = m.Invoke(null, args);
            return r;
        }

        private static object MonoField(object msg, string name) { return monoMsg.GetField(name, AnyInstance).GetValue(msg); }

        /// <summary>GetMessage: waits for the next message of this thread (timers tick meanwhile).
        /// False on WM_QUIT.</summary>
        public static bool GetMessage(ref NativeMessage message, int hWnd, int min, int max)
        {
            if (IsWindows) return GetMessageNative(ref message, (IntPtr)hWnd, min, max) > 0;
            object queue = Xplat("StartLoop", Thread.CurrentThread);
            object[] args = { queue, Activator.CreateInstance(monoMsg), (IntPtr)hWnd, min, max };
            bool more = (bool)Xplat("GetMessage", args);
            object m = args[1];
            lastMonoMessage = m;
            message.hwnd = (IntPtr)MonoField(m, "hwnd");
            message.Msg = Convert.ToInt32(MonoField(m, "message"));
            message.WParam = (IntPtr)MonoField(m, "wParam");
            message.LParam = (IntPtr)MonoField(m, "lParam");
            message.time = unchecked((int)(uint)MonoField(m, "time"));
            return more;
        }
        public static bool A(ref NativeMessage message, int hWnd, int min, int max) { return GetMessage(ref message, hWnd, min, max); }

        private static object ToMono(ref NativeMessage message)
        {
            object m = lastMonoMessage;
            if (m == null || (IntPtr)MonoField(m, "hwnd") != message.hwnd || Convert.ToInt32(MonoField(m, "message")) != message.Msg)
            {
                m = Activator.CreateInstance(monoMsg);
                monoMsg.GetField("hwnd", AnyInstance).SetValue(m, message.hwnd);
                FieldInfo f = monoMsg.GetField("message", AnyInstance);
                f.SetValue(m, Enum.ToObject(f.FieldType, message.Msg));
                monoMsg.GetField("wParam", AnyInstance).SetValue(m, message.WParam);
                monoMsg.GetField("lParam", AnyInstance).SetValue(m, message.LParam);
            }
            return m;
        }

        public static bool TranslateMessage(ref NativeMessage message)
        {
            if (IsWindows) return TranslateMessageNative(ref message) != 0;
            object[] args = { ToMono(ref message) };
            return (bool)Xplat("TranslateMessage", args);
        }

        public static IntPtr DispatchMessage(ref NativeMessage message)
        {
            if (IsWindows) return DispatchMessageNative(ref message);
            object[] args = { ToMono(ref message) };
            return (IntPtr)Xplat("DispatchMessage", args);
        }

        /// <summary>TranslateMessage and DispatchMessage.</summary>
        public static void a(ref NativeMessage message)
        {
            TranslateMessage(ref message);
            DispatchMessage(ref message);
        }

        /// <summary>GetSystemMetrics for the scroll bar thumb sizes, from SystemInformation.</summary>
        public static int A(App.Controls.SystemMetric metric)
        {
            switch (metric)
            {
                case App.Controls.SystemMetric.HscrollThumbWidth: return SystemInformation.HorizontalScrollBarThumbWidth;
                case App.Controls.SystemMetric.VscrollThumbHeight: return SystemInformation.VerticalScrollBarThumbHeight;
            }
            return 0;
        }
    }
}

// Stand-in for the native entry points of Interop's Telephony.PhoneNative: the 18
// MethodImpl(Unmanaged) externs that the mixed-mode image bound to its own native code (they are
// emitted with no body and no import, so under Mono each call throws "Method has zero rva"). With
// NATIVE_ENGINE undefined, PhoneNative.cs leaves those declarations out (#if NATIVE_ENGINE) and this
// half of the partial class gives the same signatures managed bodies: the engine's session and its
// event sink come from the managed engine (PhoneEngine.cs), and the helpers whose shapes are
// Win32's (memory, tick count, string copies and code-page conversions, handle closing, COM start
// and stop) do what those Win32 functions do. Nothing in the tree calls them except PhoneEngine
// (AllocateMemory and FreeMemory for its sink).
#if !NATIVE_ENGINE
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Telephony
{
    internal partial class PhoneNative
    {
        /// <summary>
        /// Opens a session with the engine named by the ANSI string (LoadLibraryA's shape): every
        /// name opens the managed engine, PhoneEngine.Current. The block returned is the engine's
        /// session handle until InitializeSession takes it back.
        /// </summary>
        public static unsafe global::NativeTypes.ControlBlock* OpenSession(sbyte* p0)
        {
            GC.KeepAlive(PhoneEngine.Current);     // the engine starts with its first session
            global::NativeTypes.ControlBlock* session =
                (global::NativeTypes.ControlBlock*)AllocateMemory((uint)sizeof(global::NativeTypes.ControlBlock));
            *(int*)session = 1;
            return session;
        }

        /// <summary>
        /// Gives a session back (FreeLibrary's shape): nonzero when there was one to give back.
        /// </summary>
        public static unsafe int InitializeSession(global::NativeTypes.ControlBlock* p0)
        {
            if (p0 == null)
                return 0;
            FreeMemory(p0);
            return 1;
        }

        /// <summary>operator new: uninitialised native memory (never null for size 0).</summary>
        public static unsafe void* AllocateMemory(uint p0)
        {
            return (void*)Marshal.AllocHGlobal(new IntPtr(Math.Max(1L, (long)p0)));
        }

        /// <summary>operator delete: frees AllocateMemory's memory; null is ignored.</summary>
        public static unsafe void FreeMemory(void* p0)
        {
            if (p0 != null)
                Marshal.FreeHGlobal((IntPtr)p0);
        }

        /// <summary>
        /// Unknown in the original (an int out-value and an int). Stores 0 and returns 0.
        /// </summary>
        public static unsafe int QueryValue(int* p0, int p1)
        {
            if (p0 != null)
                *p0 = 0;
            return 0;
        }

        /// <summary>The last Win32-style error of this thread (0 when there was none).</summary>
        public static uint GetLastError()
        {
            return (uint)Marshal.GetLastWin32Error();
        }

        /// <summary>
        /// The size query of SendStringData (MultiByteToWideChar with no output buffer): how many
        /// UTF-16 units the ANSI text converts to.
        /// </summary>
        public static unsafe int SendData(uint p0, uint p1, sbyte* p2, int p3)
        {
            return SendStringData(p0, p1, p2, p3, null, 0);
        }

        /// <summary>Milliseconds since the system started, wrapping every 49.7 days.</summary>
        public static uint GetTickCount()
        {
            return unchecked((uint)Environment.TickCount);
        }

        /// <summary>Closes a handle: the stand-in owns none, so any non-null one closes (1).</summary>
        public static unsafe int CloseHandle(global::NativeLineInfo* p0)
        {
            return p0 == null ? 0 : 1;
        }

        /// <summary>
        /// MultiByteToWideChar: converts p3 bytes of text in code page p0 (p3 = -1: up to and with
        /// its terminator) into at most p5 UTF-16 units at p4, or, with p5 = 0, only counts them.
        /// Returns the units written (or needed), 0 if they do not fit.
        /// </summary>
        public static unsafe int SendStringData(uint p0, uint p1, sbyte* p2, int p3,
                                                ushort* p4, int p5)
        {
            if (p2 == null)
                return 0;
            int length = p3 >= 0 ? p3 : ValidateString(p2) + 1;
            byte[] bytes = new byte[length];
            Marshal.Copy((IntPtr)p2, bytes, 0, length);
            char[] chars = CodePage(p0).GetChars(bytes);
            if (p5 == 0)
                return chars.Length;
            if (p4 == null || chars.Length > p5)
                return 0;
            for (int i = 0; i < chars.Length; i++)
                p4[i] = chars[i];
            return chars.Length;
        }

        /// <summary>
        /// WideCharToMultiByte: converts p3 UTF-16 units at p2 (p3 = -1: up to and with its
        /// terminator) into at most p5 bytes of code page p0 at p4, or, with p5 = 0, only counts
        /// them. p6 (the default character) is not used; *p7, if given, is set to 0. Returns the
        /// bytes written (or needed), 0 if they do not fit.
        /// </summary>
        public static unsafe int QueryDetails(uint p0, uint p1, ushort* p2, int p3,
                                              sbyte* p4, int p5, sbyte* p6, int* p7)
        {
            if (p7 != null)
                *p7 = 0;
            if (p2 == null)
                return 0;
            int length = p3 >= 0 ? p3 : ParseName(p2) + 1;
            byte[] bytes = CodePage(p0).GetBytes(new string((char*)p2, 0, length));
            if (p5 == 0)
                return bytes.Length;
            if (p4 == null || bytes.Length > p5)
                return 0;
            Marshal.Copy(bytes, 0, (IntPtr)p4, bytes.Length);
            return bytes.Length;
        }

        /// <summary>CoUninitialize's shape: nothing to stop.</summary>
        public static void Shutdown()
        {
        }

        /// <summary>lstrlenW: the UTF-16 units before the terminator (0 for null).</summary>
        public static unsafe int ParseName(ushort* p0)
        {
            if (p0 == null)
                return 0;
            int length = 0;
            while (p0[length] != 0)
                length++;
            return length;
        }

        /// <summary>
        /// CoCreateInstance's shape (class, outer object, context, interface, out pointer): hands
        /// out the managed engine's event sink (Interop.ProxyHandle*), the object the callbacks
        /// take. Returns 0 (S_OK), or E_NOINTERFACE with a null pointer when no PhoneEventSource
        /// is attached, E_POINTER when there is nowhere to put it.
        /// </summary>
        public static unsafe int CreateObject(global::NativeLineInfo.ObjectHandle* p0,
                                              global::Interop.ChannelHandle* p1, uint p2,
                                              global::NativeLineInfo.ObjectHandle* p3, void** p4)
        {
            if (p4 == null)
                return unchecked((int)0x80004003);
            IntPtr sink = PhoneEngine.Current.Sink;
            *p4 = (void*)sink;
            return sink == IntPtr.Zero ? unchecked((int)0x80004002) : 0;
        }

        /// <summary>CoInitialize's shape: S_OK (0).</summary>
        public static unsafe int ReleaseObject(void* p0)
        {
            return 0;
        }

        /// <summary>lstrcpyW: copies the UTF-16 string p1 with its terminator to p0; returns p0.</summary>
        public static unsafe ushort* CopyString(ushort* p0, ushort* p1)
        {
            if (p0 == null || p1 == null)
                return null;
            int i = 0;
            do
            {
                p0[i] = p1[i];
            }
            while (p1[i++] != 0);
            return p0;
        }

        /// <summary>lstrlenA: the bytes before the terminator (0 for null).</summary>
        public static unsafe int ValidateString(sbyte* p0)
        {
            if (p0 == null)
                return 0;
            int length = 0;
            while (p0[length] != 0)
                length++;
            return length;
        }

        /// <summary>A new zeroed native buffer; FreeMemory frees it.</summary>
        public static unsafe global::NativeTypes.BufferHandle* CreateBuffer()
        {
            int size = sizeof(global::NativeTypes.BufferHandle);
            global::NativeTypes.BufferHandle* buffer = (global::NativeTypes.BufferHandle*)AllocateMemory((uint)size);
            for (int i = 0; i < size; i++)
                ((byte*)buffer)[i] = 0;
            return buffer;
        }

        /// <summary>0 (CP_ACP) and 1 (CP_OEMCP) are the system's ANSI code page.</summary>
        private static Encoding CodePage(uint codePage)
        {
            if (codePage <= 1)
                return Encoding.Default;
            try
            {
                return Encoding.GetEncoding((int)codePage);
            }
            catch (Exception)
            {
                return Encoding.Default;
            }
        }
    }
}
#endif

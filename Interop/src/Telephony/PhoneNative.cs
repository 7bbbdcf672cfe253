using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Telephony
{
    /// <summary>
    /// Receives the native engine's callbacks and forwards them to a managed PhoneEventSource. Each
    /// ProxyHandle carries, 4 bytes in, a 32-bit slot holding a GCHandle to that event source.
    /// AllocateHandle, SetTarget, GetTarget and FreeHandle manage that slot.
    /// </summary>
    internal partial class PhoneNative
    {
#if NATIVE_ENGINE // the mixed-mode engine's own entry points; otherwise stubs/engine/PhoneNative.Engine.cs
        /// <summary>
        /// These entry points are bound to native functions in the same mixed-mode image rather
        /// than resolved through DllImport. SuppressUnmanagedCodeSecurity skips the per-call
        /// stack-walk demand, so callers of these members get no security check of their own.
        /// </summary>
        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int InitializeSession(global::NativeTypes.ControlBlock* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern void FreeMemory(void* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern global::NativeTypes.ControlBlock* OpenSession(sbyte* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern void* AllocateMemory(uint p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int QueryValue(int* p0, int p1);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static extern uint GetLastError();

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int SendData(uint p0, uint p1, sbyte* p2, int p3);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static extern uint GetTickCount();

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int CloseHandle(global::NativeLineInfo* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int SendStringData(uint p0, uint p1, sbyte* p2, int p3, 
                                          ushort* p4, int p5);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int QueryDetails(uint p0, uint p1, ushort* p2, int p3, 
                                          sbyte* p4, int p5, sbyte* p6, int* p7);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static extern void Shutdown();

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int ParseName(ushort* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int CreateObject(global::NativeLineInfo.ObjectHandle* p0, 
                                          global::Interop.ChannelHandle* p1, uint p2, 
                                          global::NativeLineInfo.ObjectHandle* p3, void** p4);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int ReleaseObject(void* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern ushort* CopyString(ushort* p0, ushort* p1);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern int ValidateString(sbyte* p0);

        [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity]
        public static unsafe extern global::NativeTypes.BufferHandle* CreateBuffer();
#endif

        /// <summary>
        /// The callbacks from here through GetProxyCount only return 0 and do not reach the event
        /// source.
        /// </summary>
        public static unsafe int OnLineCreated(global::Interop.ProxyHandle* e, sbyte* __unnamed000, 
                                   uint __unnamed001)
        {
            return 0;
        }

        public static unsafe int OnLineDestroyed(global::Interop.ProxyHandle* e, sbyte* __unnamed000, 
                                   uint __unnamed001)
        {
            return 0;
        }

        public static unsafe int AllocateHandle(global::Interop.ProxyHandle* e)
        {
            return 0;
        }

        public static unsafe int OnProxyDetached(global::Interop.ProxyHandle* e)
        {
            return 0;
        }

        public static unsafe int OnProxyReset(global::Interop.ProxyHandle* e)
        {
            return 0;
        }

        public static unsafe int QueryProxyInterface(global::Interop.ProxyHandle* e, global::NativeLineInfo.ObjectHandle* riid, 
                                   void** ppvObject)
        {
            return 0;
        }

        public static unsafe uint GetProxyFlags(global::Interop.ProxyHandle* e)
        {
            return 0;
        }

        public static unsafe uint GetProxyCount(global::Interop.ProxyHandle* e)
        {
            return 0;
        }

        /// <summary>
        /// Every forwarding callback follows the same pattern. It offsets the proxy pointer by 4 to
        /// reach the root slot, resolves the event source, calls it and returns 0. If the slot was
        /// never filled or was already freed, GetTarget throws before the event source is reached.
        /// </summary>
        public static unsafe int SetConnected(global::Interop.ProxyHandle* e, 
                                   [MarshalAs(UnmanagedType.U1)] bool bConnected)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnConnected(bConnected);
            return 0;
        }

        public static unsafe int ReportLineState(global::Interop.ProxyHandle* e, uint dwLineID, 
                                   uint dwProxyID, int eState, 
                                   [MarshalAs(UnmanagedType.U1)] bool bPopToTop)
        {
            // The line and proxy IDs are cast from uint to int, so values above int.MaxValue
            // arrive negative. For example, 0x80000000 becomes -2147483648. The enum cast does not
            // check the range, so unknown states pass through as undefined CallState values.
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnLineState((int)dwLineID, (int)dwProxyID, (global::Telephony2.PhoneEventSource.CallState)eState, 
                                                bPopToTop);
            return 0;
        }

        public static unsafe int ReportMessage(global::Interop.ProxyHandle* e, uint dwLineID, int eMessage, 
                                   sbyte* szMessage)
        {
            // new string(sbyte*) reads a null-terminated string in the system ANSI code page. A
            // null pointer yields an empty string, so the event source never sees null here.
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnMessage((int)dwLineID, (global::Telephony2.PhoneEventSource.MessageType)eMessage, 
                                                new string(szMessage));
            return 0;
        }

        public static unsafe int ReportLineRemoved(global::Interop.ProxyHandle* e, uint dwLineID)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnLineId((int)dwLineID);
            return 0;
        }

        public static unsafe int SetRemoteControlRequest(global::Interop.ProxyHandle* e, uint dwLineID, 
                                   [MarshalAs(UnmanagedType.U1)] bool bRequestFromRemoteControl)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnRemoteControl((int)dwLineID, bRequestFromRemoteControl);
            return 0;
        }

        public static unsafe int ReportLineAdded(global::Interop.ProxyHandle* e, uint dwLineID)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnLineDisconnected((int)dwLineID);
            return 0;
        }

        public static unsafe int ReportIncomingCall(global::Interop.ProxyHandle* e, uint dwLineID, 
                                   sbyte* szCallerIDName, sbyte* szCallerIDSIPURL, 
                                   sbyte* szCallID)
        {
            // All three strings are copied into managed memory before the call, so the native
            // buffers need only live for the duration of this callback.
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnCallerId((int)dwLineID, new string(szCallerIDName), 
                                                new string(szCallerIDSIPURL), new string(szCallID));
            return 0;
        }

        public static unsafe int ReportInboundCall(global::Interop.ProxyHandle* e, uint dwInLineID, 
                                   uint dwInProxyID, sbyte* szInSIPURL, 
                                   sbyte* szInCallID)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnIncomingCall((int)dwInLineID, (int)dwInProxyID, 
                                                new string(szInSIPURL), new string(szInCallID));
            return 0;
        }

        public static unsafe int ReportSilenceLevel(global::Interop.ProxyHandle* e, uint dwInSilenceDetectionLevel)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnSilenceLevel((int)dwInSilenceDetectionLevel);
            return 0;
        }

        public static unsafe int ReportCodecChanged(global::Interop.ProxyHandle* e, uint dwLineID, 
                                   uint dwCodecMagicNumber)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnCodec((int)dwLineID, (int)dwCodecMagicNumber);
            return 0;
        }

        public static unsafe int ReportCallStarted(global::Interop.ProxyHandle* e)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnStarted();
            return 0;
        }

        public static unsafe int ReportCallWaiting(global::Interop.ProxyHandle* e)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnStopped();
            return 0;
        }

        public static unsafe int ReportDialToneReady(global::Interop.ProxyHandle* e)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnReady();
            return 0;
        }

        public static unsafe int ReportText(global::Interop.ProxyHandle* e, sbyte* szText)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnText(new string(szText));
            return 0;
        }

        public static unsafe int ReportRingStopped(global::Interop.ProxyHandle* e)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnCompleted();
            return 0;
        }

        /// <summary>
        /// The engine's integer is cast unchecked to RegistrationState, so values outside the enum
        /// are not rejected.
        /// </summary>
        public static unsafe int ReportRegistrationChanged(global::Interop.ProxyHandle* e, int eRegistered)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnRegistration((global::Telephony2.PhoneEventSource.RegistrationState)eRegistered);
            return 0;
        }

        public static unsafe int ReportEventCode(global::Interop.ProxyHandle* e, uint dwProxyID, 
                                   int eRegistered)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnProxyRegistration((int)dwProxyID, (global::Telephony2.PhoneEventSource.RegistrationState)eRegistered);
            return 0;
        }

        public static unsafe int ReportXTunnelMode(global::Interop.ProxyHandle* e, int eXTunnels)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnTunnel((global::Telephony2.PhoneEventSource.TunnelState)eXTunnels);
            return 0;
        }

        public static unsafe int ReportAudioLevels(global::Interop.ProxyHandle* e, uint dwPlaybackLevel, 
                                   uint dwRecordLevel)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnAudioLevel((int)dwPlaybackLevel, (int)dwRecordLevel);
            return 0;
        }

        /// <summary>
        /// The callbacks from here through ReportNetworkReady only return 0 and do not reach the
        /// event source.
        /// </summary>
        public static unsafe int SetAudioMuted(global::Interop.ProxyHandle* e, 
                                   [MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            return 0;
        }

        public static unsafe int SetLineAudioMuted(global::Interop.ProxyHandle* e, uint dwLineID, 
                                   [MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            return 0;
        }

        public static unsafe int ReportSecureMode(global::Interop.ProxyHandle* e, uint dwInLineID, 
                                   int eInSecureMode, sbyte* szInRemoteXCipherUserAtHost, 
                                   sbyte* szInSecureFailure)
        {
            return 0;
        }

        public static unsafe int ReportLineStateChanged(global::Interop.ProxyHandle* e, int eState)
        {
            return 0;
        }

        public static unsafe int ReportNatMode(global::Interop.ProxyHandle* e, 
                                   [MarshalAs(UnmanagedType.U1)] bool bDiscoveringNAT, 
                                   int eNATMode)
        {
            return 0;
        }

        public static unsafe int ReportNatDiscovery(global::Interop.ProxyHandle* e)
        {
            return 0;
        }

        public static unsafe int ReportNetworkReady(global::Interop.ProxyHandle* e)
        {
            return 0;
        }

        /// <summary>
        /// All six counters are cast from uint to int. A count above int.MaxValue would appear
        /// negative to the event source.
        /// </summary>
        public static unsafe int ReportMessageWaiting(global::Interop.ProxyHandle* e, uint dwInProxyID, 
                                   uint dwInNewMessageCount, uint dwInOldMessageCount, 
                                   [MarshalAs(UnmanagedType.U1)] bool bInHasUrgent, 
                                   uint dwInUrgentNewMessageCount, 
                                   uint dwInUrgentOldMessageCount)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnMessageCount((int)dwInProxyID, (int)dwInNewMessageCount, 
                                                (int)dwInOldMessageCount, bInHasUrgent, 
                                                (int)dwInUrgentNewMessageCount, (int)dwInUrgentOldMessageCount);
            return 0;
        }

        public static unsafe int ReportTuningWizard(global::Interop.ProxyHandle* e, 
                                   [MarshalAs(UnmanagedType.U1)] bool bInTuningWizardOpen)
        {
            GetTarget((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4)).OnTuningWizard(bInTuningWizardOpen);
            return 0;
        }

        /// <summary>
        /// Frees the GCHandle in the proxy's root slot. After this call, any further callback on
        /// the same proxy throws in GetTarget, because the slot is zero.
        /// </summary>
        public static unsafe void ReleaseHandle(global::Interop.ProxyHandle* e)
        {
            FreeHandle((global::NativeRoots.EventSourceRoot*)((IntPtr)e + 4));
        }

        /// <summary>
        /// Creates a normal (non-pinned) GCHandle with no target and stores its value in the first
        /// 32 bits of the root. SetTarget must run before any event arrives. Otherwise GetTarget
        /// returns null and the forwarding call throws NullReferenceException. Each allocation must
        /// be matched by exactly one FreeHandle, or the handle stays alive for the life of the
        /// process.
        /// </summary>
        public static unsafe global::NativeRoots.EventSourceRoot* AllocateHandle(global::NativeRoots.EventSourceRoot* e)
        {
            GCHandle handle;
            GCHandle allocated = GCHandle.Alloc(null);
            handle = allocated;
            IntPtr pointer = (IntPtr)handle;
            *(int*)e = (int)pointer;
            return e;
        }

        /// <summary>
        /// Rebuilds the GCHandle from the slot, frees it, then zeroes the slot. Casting a zero
        /// IntPtr to GCHandle throws InvalidOperationException, so a second FreeHandle on the same
        /// root fails instead of freeing twice.
        /// </summary>
        public static unsafe void FreeHandle(global::NativeRoots.EventSourceRoot* e)
        {
            GCHandle handle;
            IntPtr pointer = default(IntPtr);
            pointer = new IntPtr(*(int*)e);
            handle = (GCHandle)pointer;
            GCHandle toFree = handle;
            toFree.Free();
            *(int*)e = 0;
        }

        /// <summary>
        /// Replaces the handle's target in place. The handle value in the slot does not change, so
        /// native code needs no update. The event source stays reachable from native memory until
        /// FreeHandle runs.
        /// </summary>
        public static unsafe global::NativeRoots.EventSourceRoot* SetTarget(global::NativeRoots.EventSourceRoot* e, global::Telephony2.PhoneEventSource t)
        {
            IntPtr pointer = default(IntPtr);
            pointer = new IntPtr(*(int*)e);
            GCHandle handle = (GCHandle)pointer;
            handle.Target = t;
            return e;
        }

        /// <summary>
        /// The result can be null if SetTarget has not run. The cast throws InvalidCastException if
        /// the target is some other type.
        /// </summary>
        public static unsafe global::Telephony2.PhoneEventSource GetTarget(global::NativeRoots.EventSourceRoot* e)
        {
            IntPtr pointer = default(IntPtr);
            pointer = new IntPtr(*(int*)e);
            GCHandle handle = (GCHandle)pointer;
            return (global::Telephony2.PhoneEventSource)handle.Target;
        }

        /// <summary>
        /// Always returns 3.
        /// </summary>
        public static uint GetVersion()
        {
            return 3;
        }
    }

    internal class AuthorAttribute : Attribute
    {
        public AuthorAttribute(string authorName)
        {
        }
    }

}

/*
 * Keeps a list of handlers for each kind of telephony notification and passes each notification to
 * its handlers. For every event, an Add/Remove pair edits that event's multicast delegate field. A
 * public virtual On method is the entry point for the notification, with bool parameters marshaled
 * as one byte, and it forwards the same arguments to a protected Raise method. Raise calls the
 * handler list if it is not empty. Add, Remove and Raise are all Synchronized, so they share the
 * instance's lock and a list cannot change while it is being called. Nested delegate types fix
 * each handler's signature, and nested enums give the values that notifications carry.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Telephony;

namespace Telephony2
{
	/// <summary>
	/// Deriving from Component gives the class the protected Dispose(bool) overload that
	/// ReleaseResources calls.
	/// </summary>
	[Author("Jane Doe")]
	public class PhoneEventSource : Component
	{
		/// <summary>
		/// IsConnected returns this flag. The constructor sets it to false, and no method shown
		/// here assigns it, including OnConnected, whose parameter of the same name hides it.
		/// </summary>
		private bool connected;
		/// <summary>
		/// Each of these fields holds the combined invocation list for one event. Null means no
		/// handler is attached, and that is the state every Raise method tests before calling.
		/// </summary>
		private ConnectedHandler __Connected;
		private LineStateHandler __LineState;
		private MessageHandler __Message;
		private LineIdHandler __LineId;
		private RemoteControlHandler __RemoteControl;
		private LineDisconnectedHandler __LineDisconnected;
		private CallerIdHandler __CallerId;
		private IncomingCallHandler __IncomingCall;
		private SilenceLevelHandler __SilenceLevel;
		private CodecHandler __Codec;
		private StartedHandler __Started;
		private StoppedHandler __Stopped;
		private ReadyHandler __Ready;
		private TextHandler __Text;
		private CompletedHandler __Completed;
		private RegistrationHandler __Registration;
		private ProxyRegistrationHandler __ProxyRegistration;
		private TunnelHandler __Tunnel;
		private AudioLevelHandler __AudioLevel;
		private EnableHandler __Enable;
		private LineEnableHandler __LineEnable;
		private SecureModeHandler __SecureMode;
		private StateHandler __State;
		private NatHandler __Nat;
		private IdleHandler __Idle;
		private ClosedHandler __Closed;
		private MessageCountHandler __MessageCount;
		private TuningWizardHandler __TuningWizard;

		/// <summary>
		/// Sets every handler list to empty and the flag to false, the same values the runtime
		/// would already give these fields, so a new instance has no subscribers.
		/// </summary>
		public PhoneEventSource()
		{
			__Connected = null;
			__LineState = null;
			__Message = null;
			__LineId = null;
			__RemoteControl = null;
			__LineDisconnected = null;
			__CallerId = null;
			__IncomingCall = null;
			__SilenceLevel = null;
			__Codec = null;
			__Started = null;
			__Stopped = null;
			__Ready = null;
			__Text = null;
			__Completed = null;
			__Registration = null;
			__ProxyRegistration = null;
			__Tunnel = null;
			__AudioLevel = null;
			__Enable = null;
			__LineEnable = null;
			__SecureMode = null;
			__State = null;
			__Nat = null;
			__Idle = null;
			__Closed = null;
			__MessageCount = null;
			__TuningWizard = null;
			connected = false;
		}

		/// <summary>
		/// The bool result is marshaled as a single byte (0 or 1) when the call crosses into
		/// unmanaged code. Managed callers just get the flag.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsConnected()
		{
			return connected;
		}


		/// 
		/// Event:Connected
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddConnected(ConnectedHandler eh)
		{
			// Delegate.Combine appends eh to the end of the list and returns a new delegate, so
			// the cast back to the handler type is needed. Combining with a null list returns eh
			// itself, and passing a null eh leaves the list unchanged. Adding the same handler
			// twice puts it on the list twice, so it runs twice per notification.
			__Connected = (ConnectedHandler)
				Delegate.Combine(__Connected, eh);
		}
		/// <summary>
		/// Synchronized locks on this instance for the whole method. Add, Remove and Raise
		/// therefore all wait on one shared monitor, and two threads cannot lose each other's
		/// changes when both update the list.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveConnected(ConnectedHandler eh)
		{
			// Delegate.Remove takes out the last matching entry only. For example, a handler added
			// twice and removed once still runs once. Removing a handler that is not on the list
			// returns the list unchanged, and removing the final entry returns null, which puts
			// the event back in its empty state.
			__Connected = (ConnectedHandler)
				Delegate.Remove(__Connected, eh);
		}
		/// <summary>
		/// Public and virtual, so outside callers deliver notifications through it. A subclass can
		/// override it to filter or change the arguments, but if the override does not call the
		/// base method, no handler runs. Inside this method, connected means the parameter, not the
		/// field.
		/// </summary>
		public virtual void
			OnConnected([MarshalAs(UnmanagedType.U1)] bool connected)
		{
			RaiseConnected(connected);
		}
		/// <summary>
		/// Handlers run while the instance lock is held. Calls to Add or Remove from another thread
		/// wait until every handler has returned. A handler may call Add or Remove on its own
		/// thread, because the monitor is reentrant, and the list it is being called from is not
		/// changed by that.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseConnected(bool connected)
		{
			// Calling a null delegate would throw. Because Add and Remove take the same lock, the
			// field cannot become null between this test and the call below, so no local copy is
			// needed.
			if (__Connected != null)
			{
				// Handlers run one after another in the order they were added. If one throws, the
				// exception goes back to the caller of OnConnected and later handlers are skipped.
				__Connected(connected);
			}
		}


		/// 
		/// Event:LineState
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddLineState(LineStateHandler eh)
		{
			// Same Combine pattern as AddConnected, kept in a separate list that only line-state
			// notifications use.
			__LineState = (LineStateHandler)
				Delegate.Combine(__LineState, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveLineState(LineStateHandler eh)
		{
			__LineState = (LineStateHandler)
				Delegate.Remove(__LineState, eh);
		}
		/// <summary>
		/// Passes all four values on unchanged and in the same order. The CallState here is the
		/// nested enum declared below.
		/// </summary>
		public virtual void
			OnLineState(int lineID, int proxyID, 
				CallState state, [MarshalAs(UnmanagedType.U1)] bool popToTop)
		{
			RaiseLineState(lineID, proxyID, state, popToTop);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseLineState(int lineID, int proxyID, 
				CallState state, bool popToTop)
		{
			if (__LineState != null)
			{
				// Each handler gets the same line, proxy, state and popToTop values. Nothing here
				// checks the ids against any range.
				__LineState(lineID, proxyID, state, popToTop);
			}
		}


		/// 
		/// Event:Message
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddMessage(MessageHandler eh)
		{
			__Message = (MessageHandler)
				Delegate.Combine(__Message, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveMessage(MessageHandler eh)
		{
			__Message = (MessageHandler)
				Delegate.Remove(__Message, eh);
		}
		public virtual void
			OnMessage(int lineID, MessageType message, string strMessage)
		{
			// The text is passed through as given. Neither this method nor RaiseMessage checks it
			// for null or empty, so handlers must accept whatever the caller supplies.
			RaiseMessage(lineID, message, strMessage);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseMessage(int lineID, MessageType message, string strMessage)
		{
			if (__Message != null)
			{
				// The MessageType value reaches handlers exactly as received. An integer outside
				// the declared members can still arrive through a cast.
				__Message(lineID, message, strMessage);
			}
		}


		/// 
		/// Event:LineId
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddLineId(LineIdHandler eh)
		{
			__LineId = (LineIdHandler)
				Delegate.Combine(__LineId, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveLineId(LineIdHandler eh)
		{
			__LineId = (LineIdHandler)
				Delegate.Remove(__LineId, eh);
		}
		public virtual void
			OnLineId(int lineID)
		{
			RaiseLineId(lineID);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseLineId(int lineID)
		{
			if (__LineId != null)
			{
				__LineId(lineID);
			}
		}


		/// 
		/// Event:RemoteControl
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddRemoteControl(RemoteControlHandler eh)
		{
			__RemoteControl = (RemoteControlHandler)
				Delegate.Combine(__RemoteControl, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveRemoteControl(RemoteControlHandler eh)
		{
			__RemoteControl = (RemoteControlHandler)
				Delegate.Remove(__RemoteControl, eh);
		}
		public virtual void
			OnRemoteControl(int lineID, [MarshalAs(UnmanagedType.U1)] 
				bool requestFromRemoteControl)
		{
			RaiseRemoteControl(lineID, requestFromRemoteControl);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseRemoteControl(int lineID, bool requestFromRemoteControl)
		{
			if (__RemoteControl != null)
			{
				__RemoteControl(lineID, requestFromRemoteControl);
			}
		}


		/// 
		/// Event:LineDisconnected
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddLineDisconnected(LineDisconnectedHandler eh)
		{
			__LineDisconnected = (LineDisconnectedHandler)
				Delegate.Combine(__LineDisconnected, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveLineDisconnected(LineDisconnectedHandler eh)
		{
			__LineDisconnected = (LineDisconnectedHandler)
				Delegate.Remove(__LineDisconnected, eh);
		}
		public virtual void
			OnLineDisconnected(int lineID)
		{
			RaiseLineDisconnected(lineID);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseLineDisconnected(int lineID)
		{
			if (__LineDisconnected != null)
			{
				__LineDisconnected(lineID);
			}
		}


		/// 
		/// Event:CallerId
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddCallerId(CallerIdHandler eh)
		{
			__CallerId = (CallerIdHandler)
				Delegate.Combine(__CallerId, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveCallerId(CallerIdHandler eh)
		{
			__CallerId = (CallerIdHandler)
				Delegate.Remove(__CallerId, eh);
		}
		public virtual void
			OnCallerId(int lineID, string strCallerIDName,
			string strCallerIDSIPURL, string strCallID)
		{
			// Forwards the name, SIP URL and call id strings together. Any of them may be null or
			// empty if the caller passes that.
			RaiseCallerId(lineID, strCallerIDName, strCallerIDSIPURL, strCallID);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseCallerId(int lineID, string strCallerIDName,
			string strCallerIDSIPURL, string strCallID)
		{
			if (__CallerId != null)
			{
				__CallerId(lineID, strCallerIDName, strCallerIDSIPURL, strCallID);
			}
		}


		/// 
		/// Event:IncomingCall
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddIncomingCall(IncomingCallHandler eh)
		{
			__IncomingCall = (IncomingCallHandler)
				Delegate.Combine(__IncomingCall, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveIncomingCall(IncomingCallHandler eh)
		{
			__IncomingCall = (IncomingCallHandler)
				Delegate.Remove(__IncomingCall, eh);
		}
		public virtual void
			OnIncomingCall(int inLineID, int inProxyID,
				string strInSIPURL, string strInCallID)
		{
			// The in-prefixed arguments go to RaiseIncomingCall in their declared order: line,
			// proxy, URL, call id.
			RaiseIncomingCall(inLineID, inProxyID, strInSIPURL, strInCallID);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseIncomingCall(int inLineID, int inProxyID,
				string strInSIPURL, string strInCallID)
		{
			if (__IncomingCall != null)
			{
				__IncomingCall(inLineID, inProxyID, strInSIPURL, strInCallID);
			}
		}


		/// 
		/// Event:SilenceLevel
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddSilenceLevel(
			SilenceLevelHandler eh)
		{
			// The type name is split over two lines, but it is the same cast and Combine as the
			// other Add methods.
			__SilenceLevel = (
				SilenceLevelHandler)
				Delegate.Combine(__SilenceLevel, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveSilenceLevel(
			SilenceLevelHandler eh)
		{
			__SilenceLevel = (
				SilenceLevelHandler)
				Delegate.Remove(__SilenceLevel, eh);
		}
		public virtual void
			OnSilenceLevel(int inSilenceDetectionLevel)
		{
			// The level is forwarded unchanged. No range or unit is enforced here.
			RaiseSilenceLevel(inSilenceDetectionLevel);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseSilenceLevel(int inSilenceDetectionLevel)
		{
			if (__SilenceLevel != null)
			{
				__SilenceLevel(inSilenceDetectionLevel);
			}
		}


		/// 
		/// Event:Codec
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddCodec(CodecHandler eh)
		{
			__Codec = (CodecHandler)
				Delegate.Combine(__Codec, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveCodec(CodecHandler eh)
		{
			__Codec = (CodecHandler)
				Delegate.Remove(__Codec, eh);
		}
		public virtual void
			OnCodec(int lineID, int codecMagicNumber)
		{
			// The codec number is passed to handlers unchanged, and nothing here interprets it.
			RaiseCodec(lineID, codecMagicNumber);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseCodec(int lineID, int codecMagicNumber)
		{
			if (__Codec != null)
			{
				__Codec(lineID, codecMagicNumber);
			}
		}


		/// 
		/// Event:Started
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddStarted(StartedHandler eh)
		{
			__Started = (StartedHandler)
				Delegate.Combine(__Started, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveStarted(StartedHandler eh)
		{
			__Started = (StartedHandler)
				Delegate.Remove(__Started, eh);
		}
		public virtual void
			OnStarted()
		{
			// Events with no arguments use the same Add/Remove/Raise pattern. Only the fact that
			// the notification happened reaches handlers.
			RaiseStarted();
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseStarted()
		{
			if (__Started != null)
			{
				// Runs every Started handler, in the order added, under the instance lock.
				__Started();
			}
		}


		/// 
		/// Event:Stopped
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddStopped(StoppedHandler eh)
		{
			__Stopped = (StoppedHandler)
				Delegate.Combine(__Stopped, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveStopped(StoppedHandler eh)
		{
			__Stopped = (StoppedHandler)
				Delegate.Remove(__Stopped, eh);
		}
		public virtual void
			OnStopped()
		{
			RaiseStopped();
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseStopped()
		{
			if (__Stopped != null)
			{
				__Stopped();
			}
		}


		/// 
		/// Event:Ready
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddReady(ReadyHandler eh)
		{
			__Ready = (ReadyHandler)
				Delegate.Combine(__Ready, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveReady(ReadyHandler eh)
		{
			__Ready = (ReadyHandler)
				Delegate.Remove(__Ready, eh);
		}
		public virtual void
			OnReady()
		{
			RaiseReady();
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseReady()
		{
			if (__Ready != null)
			{
				__Ready();
			}
		}


		/// 
		/// Event:Text
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddText(TextHandler eh)
		{
			__Text = (TextHandler)
				Delegate.Combine(__Text, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveText(TextHandler eh)
		{
			__Text = (TextHandler)
				Delegate.Remove(__Text, eh);
		}
		public virtual void
			OnText(string strText)
		{
			// Passes the string through without checking it.
			RaiseText(strText);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseText(string strText)
		{
			if (__Text != null)
			{
				__Text(strText);
			}
		}


		/// 
		/// Event:Completed
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddCompleted(CompletedHandler eh)
		{
			__Completed = (CompletedHandler)
				Delegate.Combine(__Completed, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveCompleted(CompletedHandler eh)
		{
			__Completed = (CompletedHandler)
				Delegate.Remove(__Completed, eh);
		}
		public virtual void
			OnCompleted()
		{
			RaiseCompleted();
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseCompleted()
		{
			if (__Completed != null)
			{
				__Completed();
			}
		}


		/// 
		/// Event:Registration
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddRegistration(RegistrationHandler eh)
		{
			__Registration = (RegistrationHandler)
				Delegate.Combine(__Registration, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveRegistration(RegistrationHandler eh)
		{
			__Registration = (RegistrationHandler)
				Delegate.Remove(__Registration, eh);
		}
		public virtual void
			OnRegistration(RegistrationState registered)
		{
			// Carries one RegistrationState value. ProxyRegistration below adds a proxy id for
			// per-proxy state.
			RaiseRegistration(registered);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseRegistration(RegistrationState registered)
		{
			if (__Registration != null)
			{
				__Registration(registered);
			}
		}


		/// 
		/// Event:ProxyRegistration
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddProxyRegistration(ProxyRegistrationHandler eh)
		{
			__ProxyRegistration = (ProxyRegistrationHandler)
				Delegate.Combine(__ProxyRegistration, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveProxyRegistration(ProxyRegistrationHandler eh)
		{
			__ProxyRegistration = (ProxyRegistrationHandler)
				Delegate.Remove(__ProxyRegistration, eh);
		}
		public virtual void
			OnProxyRegistration(int proxyID, RegistrationState registered)
		{
			// Forwards the proxy id and the state in the same order as the
			// ProxyRegistrationHandler signature.
			RaiseProxyRegistration(proxyID, registered);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseProxyRegistration(int proxyID, RegistrationState registered)
		{
			if (__ProxyRegistration != null)
			{
				__ProxyRegistration(proxyID, registered);
			}
		}


		/// 
		/// Event:Tunnel
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddTunnel(TunnelHandler eh)
		{
			__Tunnel = (TunnelHandler)
				Delegate.Combine(__Tunnel, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveTunnel(TunnelHandler eh)
		{
			__Tunnel = (TunnelHandler)
				Delegate.Remove(__Tunnel, eh);
		}
		public virtual void
			OnTunnel(TunnelState XTunnels)
		{
			// The XTunnels value is a nested TunnelState and is forwarded as received.
			RaiseTunnel(XTunnels);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseTunnel(TunnelState XTunnels)
		{
			if (__Tunnel != null)
			{
				__Tunnel(XTunnels);
			}
		}


		/// 
		/// Event:AudioLevel
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddAudioLevel(
			AudioLevelHandler eh)
		{
			__AudioLevel = (
				AudioLevelHandler)
				Delegate.Combine(__AudioLevel, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveAudioLevel(
			AudioLevelHandler eh)
		{
			__AudioLevel = (
				AudioLevelHandler)
				Delegate.Remove(__AudioLevel, eh);
		}
		public virtual void
			OnAudioLevel(int playbackLevel, int recordLevel)
		{
			// Playback level comes first and record level second, and handlers must read them in
			// that order because both are plain ints.
			RaiseAudioLevel(playbackLevel, recordLevel);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseAudioLevel(int playbackLevel, int recordLevel)
		{
			if (__AudioLevel != null)
			{
				__AudioLevel(playbackLevel, recordLevel);
			}
		}


		/// 
		/// Event:Enable
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddEnable(EnableHandler eh)
		{
			__Enable = (EnableHandler)
				Delegate.Combine(__Enable, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveEnable(EnableHandler eh)
		{
			__Enable = (EnableHandler)
				Delegate.Remove(__Enable, eh);
		}
		public virtual void
			OnEnable([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			// The one-byte marshaling applies to the enable flag only when the call comes through
			// interop. Otherwise it is an ordinary bool.
			RaiseEnable(enable);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseEnable(bool enable)
		{
			if (__Enable != null)
			{
				__Enable(enable);
			}
		}


		/// 
		/// Event:LineEnable
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddLineEnable(
			LineEnableHandler eh)
		{
			__LineEnable =
				(LineEnableHandler)
				Delegate.Combine(__LineEnable, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveLineEnable(
			LineEnableHandler eh)
		{
			__LineEnable =
				(LineEnableHandler)
				Delegate.Remove(__LineEnable, eh);
		}
		public virtual void
			OnLineEnable(int lineID, [MarshalAs(UnmanagedType.U1)]
				bool enable)
		{
			// Pairs a line id with that line's enable flag. Enable above carries a flag with no
			// line.
			RaiseLineEnable(lineID, enable);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseLineEnable(int lineID, bool enable)
		{
			if (__LineEnable != null)
			{
				__LineEnable(lineID, enable);
			}
		}


		/// 
		/// Event:SecureMode
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddSecureMode(SecureModeHandler eh)
		{
			__SecureMode = (SecureModeHandler)
				Delegate.Combine(__SecureMode, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveSecureMode(SecureModeHandler eh)
		{
			__SecureMode = (SecureModeHandler)
				Delegate.Remove(__SecureMode, eh);
		}
		public virtual void
			OnSecureMode(int inLineID, SecureMode inSecureMode,
				string strInRemoteXCipherUserAtHost, string strInSecureFailure)
		{
			// Forwards the line id, the mode, and two strings, possibly null, for the remote peer
			// and the failure text.
			RaiseSecureMode(inLineID, inSecureMode,
				strInRemoteXCipherUserAtHost, strInSecureFailure);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseSecureMode(int inLineID, SecureMode inSecureMode,
				string strInRemoteXCipherUserAtHost, string strInSecureFailure)
		{
			if (__SecureMode != null)
			{
				// The arguments reach handlers in the same order as the SecureModeHandler
				// signature.
				__SecureMode(inLineID, inSecureMode, 
					strInRemoteXCipherUserAtHost, strInSecureFailure);
			}
		}


		/// 
		/// Event:State
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddState(StateHandler eh)
		{
			__State = (StateHandler)
				Delegate.Combine(__State, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveState(StateHandler eh)
		{
			__State = (StateHandler)
				Delegate.Remove(__State, eh);
		}
		public virtual void
			OnState(ConnectionState state)
		{
			// The ConnectionState passed here is separate from the connected flag, and raising it
			// does not change that flag.
			RaiseState(state);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseState(ConnectionState state)
		{
			if (__State != null)
			{
				__State(state);
			}
		}


		/// 
		/// Event:Nat
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddNat(
			NatHandler eh)
		{
			__Nat = (
				NatHandler)
				Delegate.Combine(__Nat, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveNat(
			NatHandler eh)
		{
			__Nat = (
				NatHandler)
				Delegate.Remove(__Nat, eh);
		}
		public virtual void
			OnNat([MarshalAs(UnmanagedType.U1)] bool 
				discoveringNAT, NatMode NATMode)
		{
			// The flag comes before the mode. NATMode is a nested NatMode value whose numbers are
			// not in declaration order.
			RaiseNat(discoveringNAT, NATMode);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseNat(bool 
				discoveringNAT, NatMode NATMode)
		{
			if (__Nat != null)
			{
				__Nat(discoveringNAT, NATMode);
			}
		}


		/// 
		/// Event:Idle
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddIdle(IdleHandler eh)
		{
			__Idle = (IdleHandler)
				Delegate.Combine(__Idle, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveIdle(IdleHandler eh)
		{
			__Idle = (IdleHandler)
				Delegate.Remove(__Idle, eh);
		}
		public virtual void
			OnIdle()
		{
			// Another notification with no arguments, under the same lock rules as the others.
			RaiseIdle();
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseIdle()
		{
			if (__Idle != null)
			{
				__Idle();
			}
		}


		/// 
		/// Event:Closed
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddClosed(ClosedHandler eh)
		{
			__Closed = (ClosedHandler)
				Delegate.Combine(__Closed, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveClosed(ClosedHandler eh)
		{
			__Closed = (ClosedHandler)
				Delegate.Remove(__Closed, eh);
		}
		public virtual void
			OnClosed()
		{
			// Raising Closed does not detach any handlers. Lists stay as they are until Remove is
			// called.
			RaiseClosed();
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseClosed()
		{
			if (__Closed != null)
			{
				__Closed();
			}
		}


		/// 
		/// Event:MessageCount
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddMessageCount(MessageCountHandler eh)
		{
			__MessageCount = (MessageCountHandler)
				Delegate.Combine(__MessageCount, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveMessageCount(MessageCountHandler eh)
		{
			__MessageCount = (MessageCountHandler)
				Delegate.Remove(__MessageCount, eh);
		}
		public virtual void
			OnMessageCount(int dwInProxyID, int dwInNewMessageCount,
				int dwInOldMessageCount, [MarshalAs(UnmanagedType.U1)] bool bInHasUrgent,
				int dwInUrgentNewMessageCount, int dwInUrgentOldMessageCount)
		{
			// The dw-prefixed parameters map by position onto RaiseMessageCount's in-prefixed
			// ones. Reordering either list would pair values with the wrong names without any
			// compile error, because five of the six are ints.
			RaiseMessageCount(dwInProxyID, dwInNewMessageCount, dwInOldMessageCount,
				bInHasUrgent, dwInUrgentNewMessageCount, dwInUrgentOldMessageCount);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseMessageCount(int inProxyID, int inNewMessageCount,
				int inOldMessageCount, bool inHasUrgent,
				int inUrgentNewMessageCount, int inUrgentOldMessageCount)
		{
			if (__MessageCount != null)
			{
				// Six values go to each handler: proxy id, new and old counts, the urgent flag,
				// and new and old urgent counts.
				__MessageCount(inProxyID, inNewMessageCount, inOldMessageCount,
					inHasUrgent, inUrgentNewMessageCount, inUrgentOldMessageCount);
			}
		}


		/// 
		/// Event:TuningWizard
		/// 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddTuningWizard(TuningWizardHandler eh)
		{
			__TuningWizard = (TuningWizardHandler)
				Delegate.Combine(__TuningWizard, eh);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveTuningWizard(TuningWizardHandler eh)
		{
			__TuningWizard = (TuningWizardHandler)
				Delegate.Remove(__TuningWizard, eh);
		}
		public virtual void
			OnTuningWizard([MarshalAs(UnmanagedType.U1)] bool bInTuningWizardOpen)
		{
			// Forwards whether the tuning wizard is open, as a single flag.
			RaiseTuningWizard(bInTuningWizardOpen);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void
			RaiseTuningWizard(bool bInTuningWizardOpen)
		{
			if (__TuningWizard != null)
			{
				__TuningWizard(bInTuningWizardOpen);
			}
		}


		/// <summary>
		/// Subclasses call this to end the object's lifetime through the dispose path instead of
		/// waiting for finalization.
		/// </summary>
		protected void ReleaseResources()
		{
			// SuppressFinalize comes first, so the runtime will not call this object's finalizer
			// later and run the disposal path a second time.
			GC.SuppressFinalize(this);
			// Passes false, the argument that the standard dispose pattern uses for the finalizer
			// path. Any Dispose(bool) override sees false when called from here.
			Dispose(false);
		}


		/// <summary>
		/// Each nested delegate type fixes the signature of one event's handlers and matches the
		/// parameters of its On and Raise methods, without the marshaling attributes.
		/// </summary>
		public delegate void
			ConnectedHandler(bool
			connected);

		/// <summary>
		/// Matches OnLineState: line id, proxy id, call state, then the popToTop flag.
		/// </summary>
		public delegate void LineStateHandler(
			int lineID, int proxyID, CallState state,
			bool popToTop);

		public delegate void MessageHandler(int lineID,
			MessageType message, string strMessage);

		public delegate void LineIdHandler(int lineID);

		public delegate void RemoteControlHandler(int lineID,
			bool requestFromRemoteControl);

		public delegate void LineDisconnectedHandler(int lineID);

		/// <summary>
		/// All three string arguments are passed exactly as OnCallerId receives them.
		/// </summary>
		public delegate void CallerIdHandler(
			int lineID, string strCallerIDName, string strCallerIDSIPURL, 
			string strCallID);

		public delegate void IncomingCallHandler(
			int inLineID, int inProxyID, string strInSIPURL, 
			string strInCallID);

		public delegate void SilenceLevelHandler(
			int inSilenceDetectionLevel);

		public delegate void CodecHandler(
			int lineID, int codecMagicNumber);

		/// <summary>
		/// The no-argument handler types Started, Stopped, Ready, Completed, Idle and Closed are
		/// still separate types, so a StartedHandler cannot be passed to AddStopped.
		/// </summary>
		public delegate void StartedHandler();

		public delegate void StoppedHandler();

		public delegate void ReadyHandler();

		public delegate void TextHandler(string strText);

		public delegate void CompletedHandler();

		public delegate void RegistrationHandler(
			RegistrationState registered);

		public delegate void ProxyRegistrationHandler(
			int proxyID, RegistrationState registered);

		/// <summary>
		/// The parameter keeps its odd name as declared, and it is a TunnelState value.
		/// </summary>
		public delegate void TunnelHandler(TunnelState XTunnels);

		public delegate void AudioLevelHandler(
			int playbackLevel, int recordLevel);

		public delegate void EnableHandler(bool enable);

		public delegate void LineEnableHandler(
			int lineID, bool enable);

		/// <summary>
		/// The two strings follow the line id and mode in the same order that RaiseSecureMode uses.
		/// </summary>
		public delegate void SecureModeHandler(
			int inLineID, SecureMode inSecureMode,
			string strInRemoteXCipherUserAtHost, string strInSecureFailure);

		public delegate void StateHandler(ConnectionState state);

		public delegate void NatHandler(
			bool discoveringNAT, NatMode NATMode);

		public delegate void IdleHandler();

		public delegate void ClosedHandler();

		/// <summary>
		/// Parameter order here sets the positional mapping that OnMessageCount and
		/// RaiseMessageCount rely on.
		/// </summary>
		public delegate void MessageCountHandler(
			int inProxyID, int inNewMessageCount, int inOldMessageCount,
			bool inHasUrgent, int inUrgentNewMessageCount,
			int inUrgentOldMessageCount);

		public delegate void TuningWizardHandler(
			bool bInTuningWizardOpen);

		/// 
		/// Enum CallState
		/// 
			public enum CallState
		{
			/// <summary>
			/// Values go from 24 down to 0, each used once, and are written in descending order. A
			/// CallState that was never assigned is Unknown, because that member is 0. Inside this
			/// class, these nested enum names take precedence over same-named types brought in by
			/// using Telephony.
			/// </summary>
			Dialing = 24,
			Ringing = 23,
			Connected = 22,
			Held = 21,
			Busy = 20,
			Failed = 19,
			Hangup = 18,
			Transferring = 17,
			Conferencing = 16,
			Muted = 15,
			Answering = 14,
			Paused = 13,
			Queued = 12,
			Redirected = 11,
			Idle = 10,
			Reconnecting = 9,
			Ended = 8,
			Announcing = 7,
			Waiting = 6,
			Offline = 5,
			Online = 4,
			Locked = 3,
			Pending = 2,
			Cancelled = 1,
			Unknown = 0
		}

		/// 
		/// Enum MessageType
		/// 
			public enum MessageType
		{
			/// <summary>
			/// Unread is 0, so it is the default value of an unassigned MessageType. The other
			/// members count up to Voicemail at 15.
			/// </summary>
			Voicemail = 15,
			Fax = 14,
			Sms = 13,
			Email = 12,
			Alert = 11,
			Notice = 10,
			Urgent = 9,
			Reminder = 8,
			Missed = 7,
			Received = 6,
			Sent = 5,
			Draft = 4,
			Archived = 3,
			Deleted = 2,
			Read = 1,
			Unread = 0
		}

		/// 
		/// Enum TunnelState
		/// 
			public enum TunnelState
		{
			/// <summary>
			/// Disabled is 0 and is the default. Pending sits between Disabled and Enabled
			/// numerically.
			/// </summary>
			Enabled = 2,
			Pending = 1,
			Disabled = 0
		}

		/// 
		/// Enum RegistrationState
		/// 
			public enum RegistrationState
		{
			/// <summary>
			/// UnknownRegistration is 0 and is the default. Registered has the highest value, 5.
			/// </summary>
			Registered = 5,
			Registering = 4,
			Unregistered = 3,
			ExpiredRegistration = 2,
			Rejected = 1,
			UnknownRegistration = 0
		}

		/// 
		/// Enum SecureMode
		/// 
			public enum SecureMode
		{
			/// <summary>
			/// This nested SecureMode is the type of the SecureMode parameters above, not the
			/// __SecureMode field. Disabled, 0, is its default.
			/// </summary>
			Required = 2,
			Optional = 1,
			Disabled = 0
		}

		/// 
		/// Enum ConnectionState
		/// 
			public enum ConnectionState
		{
			/// <summary>
			/// Terminated is 0, so an unassigned ConnectionState reads as Terminated, not
			/// Disconnected, which is 6.
			/// </summary>
			Disconnected = 6,
			Connecting = 5,
			Authenticating = 4,
			Handshaking = 3,
			Connected = 2,
			Degraded = 1,
			Terminated = 0
		}

		/// <summary>
		/// Covers every value from 0 to 14 exactly once but lists them out of numeric order. Code
		/// that sorts or ranges over values must use the numbers, not the order written here.
		/// </summary>
		public enum NatMode
		{
			FullCone = 14,
			Restricted = 9,
			Symmetric = 8,
			PortRestricted = 7,
			OpenInternet = 6,
			Blocked = 5,
			Hairpin = 13,
			Relay = 12,
			Upnp = 4,
			Pmp = 11,
			Manual = 10,
			Static = 3,
			Stun = 2,
			Detected = 1,
			UnknownNat = 0
		}

		public enum ErrorCode
		{
			/// <summary>
			/// Ok is 11, not 0. The default of an unassigned ErrorCode is None, so a zero value
			/// does not mean success here. The values 0 to 11 each appear once.
			/// </summary>
			Ok = 11,
			None = 0,
			Timeout = 10,
			Busy = 9,
			Refused = 8,
			Unreachable = 7,
			Invalid = 6,
			Denied = 5,
			Expired = 4,
			Missing = 3,
			Internal = 2,
			Unsupported = 1
		}

		/// <summary>
		/// Primary has the highest value and Backup is 0, so an unassigned ProxyRole is Backup.
		/// </summary>
		public enum ProxyRole
		{
			Primary = 3,
			Secondary = 2,
			Fallback = 1,
			Backup = 0
		}

		/// <summary>
		/// Sorting these values as numbers gives Minimal, Critical, High, Normal, Elevated.
		/// Elevated, at 4, is the highest value, and Minimal is the default.
		/// </summary>
		public enum Priority
		{
			Normal = 3,
			Elevated = 4,
			High = 2,
			Critical = 1,
			Minimal = 0
		}
	}
}

// Stand-in for the native SIP and media engine behind Interop's Telephony.PhoneNative.
// The original engine was native (mixed-mode C++ around a SIP "remote control" engine): it took the
// account from Interop.LoginRequest, registered with the provider, placed and answered calls, and
// reported everything back through PhoneNative's callbacks (Report*, SetConnected, ...), which hand
// each report to a Telephony2.PhoneEventSource through the gcroot slot of the engine's event sink.
// That code is not in the repository and could not run under Mono anyway, so this managed engine
// does the same job on 127.0.0.1 with no network and no audio:
//  - Login (LoginRequest.Submit): takes any account with a user name and a server, contacts no
//    server, and reports Connected, Registration/ProxyRegistration (Registering, then Registered),
//    the idle lines and Ready;
//  - Dial / Answer / HangUp: walk a call through LineState (Dialing, Ringing, Connected, Hangup,
//    Idle) with CallerId, Codec (the first enabled one), Started/Stopped and, while a call is up,
//    AudioLevel: the audio stand-in's steady signal through its speaker and microphone lines'
//    volume and mute (stubs/audio/AudioStandIn.cs);
//  - incoming calls: each line of text sent to a loopback TCP port (IncomingCallPort) rings a
//    call (IncomingCall, CallerId, LineState Ringing), or is refused as busy with DoNotDisturb on,
//    or answered at once with AutoAnswer on; "BYE" ends it from the far end.
// The settings come from SkinnedControls.AudioEngine, which SoftphoneSettings hands them to.
// Every report goes through PhoneNative's own callback code with a native sink block, exactly as
// the native engine's would.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Telephony2;

namespace Telephony
{
    /// <summary>
    /// The managed stand-in for the native SIP and media engine (see the top of this file). One
    /// engine serves the process (Current), as the native engine did; a PhoneEventSource is
    /// attached to it and receives every report through PhoneNative's callbacks. Reports are made
    /// on the engine's own thread, or through SynchronizingObject (a Form) when it is set.
    /// Lines are numbered from 1 to LineCount.
    /// </summary>
    public sealed unsafe class PhoneEngine
    {
        /// <summary>The port used when nothing sets IncomingCallPort.</summary>
        public const int DefaultIncomingCallPort = 5070;

        /// <summary>G.711 u-law's RTP payload number (SoftphoneSettings.G711uCodecId).</summary>
        public const int G711uCodec = 0;
        /// <summary>G.711 A-law's RTP payload number (SoftphoneSettings.G711aCodecId).</summary>
        public const int G711aCodec = 8;
        /// <summary>G.729's RTP payload number (SoftphoneSettings.G729CodecId).</summary>
        public const int G729Codec = 18;

        private static readonly object currentLock = new object();
        private static PhoneEngine current;

        /// <summary>
        /// The loopback TCP port (on 127.0.0.1) on which a logged-in engine takes incoming calls,
        /// one line of text per call. It is read at each log-in. A negative number turns the port off.
        /// </summary>
        public static int IncomingCallPort { get; set; } = DefaultIncomingCallPort;

        /// <summary>
        /// The engine of the process, created on first use. LoginRequest.Submit logs in here.
        /// </summary>
        public static PhoneEngine Current
        {
            get
            {
                lock (currentLock)
                {
                    if (current == null)
                        current = new PhoneEngine();
                    return current;
                }
            }
        }

        private sealed class Call
        {
            public int Line;
            public bool Incoming;
            public string Number;
            public string Name;
            public string SipUrl;
            public string CallId;
            public PhoneEventSource.CallState State;
            public DateTime StartTime;
            public DateTime? ConnectedTime;
            public object Connection;

            public PhoneCall Snapshot(DateTime? end)
            {
                return new PhoneCall(Line, Incoming, Number, Name, SipUrl, CallId, State,
                                     StartTime, ConnectedTime, end);
            }
        }

        private sealed class Timed
        {
            public DateTime Due;
            public long Order;
            public Action Run;
        }

        private readonly object stateLock = new object();
        private readonly object sinkLock = new object();
        private readonly object queueLock = new object();
        private readonly List<Timed> queue = new List<Timed>();
        private readonly List<int> disabledCodecs = new List<int>();
        private readonly Thread worker;
        private long order;

        private IntPtr sink;               // Interop.ProxyHandle*: [vtable][root slot], 16 bytes
        private Call[] lines;
        private int registration;          // 0 off, 1 registering, 2 registered
        private int loginGeneration;
        private string userName, server, domain;
        private bool audioRunning;
        private TcpListener listener;

        /// <summary>The number of lines (chkLine1, chkLine2).</summary>
        private const int LineCount = 2;
        /// <summary>How long registering takes after a log-in.</summary>
        private static readonly TimeSpan RegistrationDelay = TimeSpan.FromMilliseconds(200);
        /// <summary>How long a placed call dials before the far end rings.</summary>
        private static readonly TimeSpan RingDelay = TimeSpan.FromMilliseconds(500);
        /// <summary>How long the far end rings before it answers a placed call.</summary>
        private static readonly TimeSpan AnswerDelay = TimeSpan.FromMilliseconds(1500);
        /// <summary>How often audio levels are reported while a call is connected.</summary>
        private static readonly TimeSpan AudioLevelInterval = TimeSpan.FromMilliseconds(250);

        /// <summary>A new engine with its own thread: Current.</summary>
        private PhoneEngine()
        {
            lines = new Call[LineCount + 1];
            worker = new Thread(Work) { IsBackground = true, Name = "PhoneEngine" };
            worker.Start();
        }

        #region Settings

        /// <summary>When on, every incoming call is refused as busy.</summary>
        public bool DoNotDisturb { get; set; }

        /// <summary>When on, every incoming call is answered as it rings.</summary>
        public bool AutoAnswer { get; set; }

        /// <summary>
        /// Turns a codec (an RTP payload number: G711uCodec, G711aCodec, G729Codec) on or off; each
        /// call that connects reports the first one on, in that order.
        /// </summary>
        public void SetCodec(int codec, bool enabled)
        {
            lock (stateLock)
            {
                disabledCodecs.Remove(codec);
                if (!enabled)
                    disabledCodecs.Add(codec);
            }
        }

        /// <summary>
        /// When set (to the main window), every report is made on its thread through BeginInvoke,
        /// so PhoneEventSource's handlers may touch its controls.
        /// </summary>
        public ISynchronizeInvoke SynchronizingObject { get; set; }

        #endregion

        #region State

        /// <summary>True from the end of a successful registration until Logout.</summary>
        public bool IsRegistered
        {
            get { lock (stateLock) return registration == 2; }
        }

        /// <summary>The call on a line as it is now, or null when the line is idle.</summary>
        public PhoneCall GetCall(int line)
        {
            lock (stateLock)
            {
                Call call = LineCall(line);
                return call == null ? null : call.Snapshot(null);
            }
        }

        /// <summary>
        /// Raised after the Hangup and Idle line states of each call that ends, by either side,
        /// with the whole call (direction, parties, start and connect times, duration), on the same
        /// thread as the PhoneEventSource reports. What the call history needs.
        /// </summary>
        public event EventHandler<PhoneCallEventArgs> CallEnded;

        #endregion

        #region The event source

        /// <summary>
        /// Makes the engine report to this event source, the way the native engine's sink did: a
        /// native block whose root slot (offset 4) gets a GCHandle through PhoneNative's
        /// AllocateHandle and SetTarget. Attaching another source replaces the target in place.
        /// </summary>
        public void Attach(PhoneEventSource source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            lock (sinkLock)
            {
                if (sink == IntPtr.Zero)
                {
                    IntPtr block = (IntPtr)PhoneNative.AllocateMemory(16);
                    for (int i = 0; i < 16; i += 4)
                        Marshal.WriteInt32(block, i, 0);
                    PhoneNative.AllocateHandle(Root(block));
                    sink = block;
                }
                PhoneNative.SetTarget(Root(sink), source);
            }
        }

        /// <summary>
        /// Stops the reports: frees the root slot (PhoneNative.ReleaseHandle) and the block.
        /// </summary>
        public void Detach()
        {
            lock (sinkLock)
            {
                if (sink == IntPtr.Zero)
                    return;
                PhoneNative.ReleaseHandle((Interop.ProxyHandle*)sink);
                PhoneNative.FreeMemory((void*)sink);
                sink = IntPtr.Zero;
            }
        }

        private static NativeRoots.EventSourceRoot* Root(IntPtr block)
        {
            return (NativeRoots.EventSourceRoot*)(block + 4);
        }

        /// <summary>The sink block that PhoneNative.CreateObject hands out (null if none).</summary>
        internal IntPtr Sink
        {
            get { lock (sinkLock) return sink; }
        }

        #endregion

        #region Log-in

        /// <summary>
        /// Takes the account (LoginRequest.Submit comes here) and starts registering: returns 0 and
        /// reports Connected(true), Registration and ProxyRegistration(0) Registering, then, after
        /// RegistrationDelay, Registered, LineState Idle for each line and Ready. Without a user
        /// name or a server it returns 1 and reports Rejected. No server is contacted and any
        /// password is taken. A log-in while logged in logs out first.
        /// </summary>
        public int Login(string user, string server, string domain, string password)
        {
            if (IsRegisteredOrRegistering())
                Logout();
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(server))
            {
                Report(p => PhoneNative.ReportRegistrationChanged(p, (int)PhoneEventSource.RegistrationState.Rejected));
                Report(p => PhoneNative.ReportEventCode(p, 0, (int)PhoneEventSource.RegistrationState.Rejected));
                return 1;
            }

            int generation;
            lock (stateLock)
            {
                this.userName = user;
                this.server = server;
                this.domain = string.IsNullOrEmpty(domain) ? server : domain;
                registration = 1;
                generation = ++loginGeneration;
                lines = new Call[LineCount + 1];
            }
            Report(p => PhoneNative.SetConnected(p, true));
            Report(p => PhoneNative.ReportRegistrationChanged(p, (int)PhoneEventSource.RegistrationState.Registering));
            Report(p => PhoneNative.ReportEventCode(p, 0, (int)PhoneEventSource.RegistrationState.Registering));
            StartListener();
            Schedule(RegistrationDelay, () =>
            {
                int count;
                lock (stateLock)
                {
                    if (generation != loginGeneration || registration != 1)
                        return;
                    registration = 2;
                    count = lines.Length - 1;
                }
                Deliver(p => PhoneNative.ReportRegistrationChanged(p, (int)PhoneEventSource.RegistrationState.Registered));
                Deliver(p => PhoneNative.ReportEventCode(p, 0, (int)PhoneEventSource.RegistrationState.Registered));
                for (int line = 1; line <= count; line++)
                {
                    int l = line;
                    Deliver(p => PhoneNative.ReportLineState(p, (uint)l, 0, (int)PhoneEventSource.CallState.Idle, false));
                }
                Deliver(p => PhoneNative.ReportDialToneReady(p));
            });
            return 0;
        }

        /// <summary>
        /// Ends every call, stops the incoming-call port and reports Registration and
        /// ProxyRegistration(0) Unregistered and Connected(false).
        /// </summary>
        public void Logout()
        {
            List<Call> ended = new List<Call>();
            lock (stateLock)
            {
                if (registration == 0)
                    return;
                for (int line = 1; line < lines.Length; line++)
                {
                    if (lines[line] != null)
                        ended.Add(lines[line]);
                    lines[line] = null;
                }
                registration = 0;
                loginGeneration++;
            }
            StopListener();
            foreach (Call call in ended)
                ReportEnd(call);
            Report(p => PhoneNative.ReportRegistrationChanged(p, (int)PhoneEventSource.RegistrationState.Unregistered));
            Report(p => PhoneNative.ReportEventCode(p, 0, (int)PhoneEventSource.RegistrationState.Unregistered));
            Report(p => PhoneNative.SetConnected(p, false));
        }

        private bool IsRegisteredOrRegistering()
        {
            lock (stateLock) return registration != 0;
        }

        #endregion

        #region Calls

        /// <summary>
        /// Places a call on a line: false when not registered, the line is out of range or busy,
        /// or the number is empty. Reports LineState Dialing and CallerId (the number called),
        /// Ringing after RingDelay, then, after AnswerDelay, Connected, Codec and Started, and audio
        /// levels until the call ends. The number may be a SIP URL (sip:user@host).
        /// </summary>
        public bool Dial(int line, string number)
        {
            number = number == null ? "" : number.Trim();
            if (number.Length == 0)
                return false;
            Call call;
            lock (stateLock)
            {
                if (registration != 2 || line < 1 || line >= lines.Length || lines[line] != null)
                    return false;
                string name, url, user;
                ParseParty(number, server, out name, out url, out user);
                call = new Call
                {
                    Line = line,
                    Incoming = false,
                    Number = user,
                    Name = name,
                    SipUrl = url,
                    CallId = NewCallId(),
                    State = PhoneEventSource.CallState.Dialing,
                    StartTime = DateTime.Now,
                };
                lines[line] = call;
            }
            Report(p => PhoneNative.ReportLineState(p, (uint)call.Line, 0, (int)PhoneEventSource.CallState.Dialing, true));
            ReportCallerId(call);
            Schedule(RingDelay, () =>
            {
                if (!Move(call, PhoneEventSource.CallState.Dialing, PhoneEventSource.CallState.Ringing))
                    return;
                Deliver(p => PhoneNative.ReportLineState(p, (uint)call.Line, 0, (int)PhoneEventSource.CallState.Ringing, false));
                Schedule(AnswerDelay, () =>
                {
                    if (Move(call, PhoneEventSource.CallState.Ringing, PhoneEventSource.CallState.Connected))
                        DeliverConnected(call);
                });
            });
            return true;
        }

        /// <summary>
        /// Answers the incoming call ringing on a line: false if none. Reports Completed (the ring
        /// stops), LineState Connected, Codec and Started, then audio levels.
        /// </summary>
        public bool Answer(int line)
        {
            Call call;
            lock (stateLock)
            {
                call = LineCall(line);
                if (call == null || !call.Incoming || call.State != PhoneEventSource.CallState.Ringing)
                    return false;
                call.State = PhoneEventSource.CallState.Connected;
                call.ConnectedTime = DateTime.Now;
            }
            Report(p => PhoneNative.ReportRingStopped(p));
            Post(() => DeliverConnected(call));
            return true;
        }

        /// <summary>
        /// Ends the call on a line (or refuses the one ringing there): false if the line is idle.
        /// Reports Completed if it was ringing in, Stopped if it was connected, LineState Hangup and
        /// Idle, then CallEnded.
        /// </summary>
        public bool HangUp(int line)
        {
            Call call;
            lock (stateLock)
            {
                call = LineCall(line);
                if (call == null)
                    return false;
                lines[line] = null;
            }
            ReportEnd(call);
            return true;
        }

        /// <summary>
        /// Rings an incoming call from this caller text (a line sent to the port): "Name
        /// &lt;sip:user@host&gt;", "sip:user@host" or a plain number. Returns the line it rings on,
        /// 0 when not registered, every line is busy or DoNotDisturb is on. Reports IncomingCall,
        /// CallerId and LineState Ringing, then answers it when AutoAnswer is on.
        /// </summary>
        private int Ring(string caller, object connection)
        {
            caller = caller == null ? "" : caller.Trim();
            if (caller.Length == 0)
                return 0;
            Call call;
            lock (stateLock)
            {
                if (registration != 2 || DoNotDisturb)
                    return 0;
                int line = 1;
                while (line < lines.Length && lines[line] != null)
                    line++;
                if (line >= lines.Length)
                    return 0;
                string name, url, user;
                ParseParty(caller, server, out name, out url, out user);
                call = new Call
                {
                    Line = line,
                    Incoming = true,
                    Number = user,
                    Name = name,
                    SipUrl = url,
                    CallId = NewCallId(),
                    State = PhoneEventSource.CallState.Ringing,
                    StartTime = DateTime.Now,
                    Connection = connection,
                };
                lines[line] = call;
            }
            Report(p =>
            {
                using (Ansi url = new Ansi(call.SipUrl), id = new Ansi(call.CallId))
                    return PhoneNative.ReportInboundCall(p, (uint)call.Line, 0, url.Text, id.Text);
            });
            ReportCallerId(call);
            Report(p => PhoneNative.ReportLineState(p, (uint)call.Line, 0, (int)PhoneEventSource.CallState.Ringing, true));
            if (AutoAnswer)
                Answer(call.Line);
            return call.Line;
        }

        private Call LineCall(int line)
        {
            return line >= 1 && line < lines.Length ? lines[line] : null;
        }

        private bool Move(Call call, PhoneEventSource.CallState from, PhoneEventSource.CallState to)
        {
            lock (stateLock)
            {
                if (LineCall(call.Line) != call || call.State != from)
                    return false;
                call.State = to;
                if (to == PhoneEventSource.CallState.Connected)
                    call.ConnectedTime = DateTime.Now;
                return true;
            }
        }

        private void ReportCallerId(Call call)
        {
            Report(p =>
            {
                using (Ansi name = new Ansi(call.Name), url = new Ansi(call.SipUrl), id = new Ansi(call.CallId))
                    return PhoneNative.ReportIncomingCall(p, (uint)call.Line, name.Text, url.Text, id.Text);
            });
        }

        // Runs on the engine's thread.
        private void DeliverConnected(Call call)
        {
            int codec;
            lock (stateLock)
                codec = Array.Find(new[] { G711uCodec, G711aCodec, G729Codec }, c => !disabledCodecs.Contains(c));
            Deliver(p => PhoneNative.ReportLineState(p, (uint)call.Line, 0, (int)PhoneEventSource.CallState.Connected, false));
            Deliver(p => PhoneNative.ReportCodecChanged(p, (uint)call.Line, (uint)codec));
            Deliver(p => PhoneNative.ReportCallStarted(p));
            lock (stateLock)
            {
                if (audioRunning)
                    return;
                audioRunning = true;
            }
            Schedule(AudioLevelInterval, AudioTick);
        }

        private void AudioTick()
        {
            bool connected = false;
            lock (stateLock)
            {
                for (int line = 1; line < lines.Length; line++)
                    if (lines[line] != null && lines[line].State == PhoneEventSource.CallState.Connected)
                        connected = true;
                if (!connected)
                    audioRunning = false;
            }
            uint playback = connected ? Level(E.AudioStandIn.SpeakersLineId) : 0;
            uint record = connected ? Level(E.AudioStandIn.MicrophoneLineId) : 0;
            Deliver(p => PhoneNative.ReportAudioLevels(p, playback, record));
            if (connected)
                Schedule(AudioLevelInterval, AudioTick);
        }

        /// <summary>
        /// The level of a line of the audio stand-in (its steady signal through the line's volume
        /// and mute) as the meters show it, 0 to 100.
        /// </summary>
        private static uint Level(uint lineId)
        {
            lock (E.AudioStandIn.Sync)
                return (uint)(E.AudioStandIn.FindLine(lineId).Level() * 100 / E.AudioStandIn.LevelMaximum);
        }

        // The call is already off its line.
        private void ReportEnd(Call call)
        {
            DateTime end = DateTime.Now;
            PhoneCall record = call.Snapshot(end);
            if (call.Incoming && call.State == PhoneEventSource.CallState.Ringing)
                Report(p => PhoneNative.ReportRingStopped(p));
            if (call.State == PhoneEventSource.CallState.Connected)
                Report(p => PhoneNative.ReportCallWaiting(p));
            Report(p => PhoneNative.ReportLineState(p, (uint)call.Line, 0, (int)PhoneEventSource.CallState.Hangup, false));
            Report(p => PhoneNative.ReportLineState(p, (uint)call.Line, 0, (int)PhoneEventSource.CallState.Idle, false));
            Post(() => Deliver(() =>
            {
                EventHandler<PhoneCallEventArgs> handler = CallEnded;
                if (handler != null)
                    handler(this, new PhoneCallEventArgs(record));
            }));
        }

        private static string NewCallId()
        {
            return Guid.NewGuid().ToString("N") + "@127.0.0.1";
        }

        /// <summary>
        /// "Name &lt;sip:user@host&gt;", "Name &lt;user&gt;", "sip:user@host", "user@host" or
        /// "user": the name shown (the user when there is none), the SIP URL (at the server when no
        /// host is given) and the user part.
        /// </summary>
        internal static void ParseParty(string text, string server, out string name, out string url, out string user)
        {
            text = text.Trim();
            name = null;
            string address = text;
            int open = text.IndexOf('<');
            int close = text.LastIndexOf('>');
            if (open >= 0 && close > open)
            {
                name = text.Substring(0, open).Trim().Trim('"').Trim();
                address = text.Substring(open + 1, close - open - 1).Trim();
            }
            string bare = address;
            if (bare.StartsWith("sip:", StringComparison.OrdinalIgnoreCase))
                bare = bare.Substring(4);
            else if (bare.StartsWith("sips:", StringComparison.OrdinalIgnoreCase))
                bare = bare.Substring(5);
            int at = bare.IndexOf('@');
            user = at >= 0 ? bare.Substring(0, at) : bare;
            string host = at >= 0 ? bare.Substring(at + 1) : (string.IsNullOrEmpty(server) ? "127.0.0.1" : server);
            url = "sip:" + user + "@" + host;
            if (string.IsNullOrEmpty(name))
                name = user;
        }

        #endregion

        #region The incoming-call port

        private void StartListener()
        {
            int port = IncomingCallPort;
            if (port < 0)
                return;
            TcpListener started = new TcpListener(IPAddress.Loopback, port);
            try
            {
                started.Start();
            }
            catch (SocketException e)
            {
                string text = "incoming-call port 127.0.0.1:" + port + " is unavailable: " + e.Message;
                Report(p => { using (Ansi t = new Ansi(text)) return PhoneNative.ReportText(p, t.Text); });
                return;
            }
            lock (stateLock)
            {
                listener = started;
            }
            Thread accept = new Thread(() => Accept(started)) { IsBackground = true, Name = "PhoneEngine port" };
            accept.Start();
        }

        private void StopListener()
        {
            TcpListener stopping;
            lock (stateLock)
            {
                stopping = listener;
                listener = null;
            }
            if (stopping != null)
                stopping.Stop();
        }

        private void Accept(TcpListener from)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = from.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;     // stopped
                }
                Thread talk = new Thread(() => Converse(client)) { IsBackground = true, Name = "PhoneEngine caller" };
                talk.Start();
            }
        }

        /// <summary>
        /// One connection: each line of text rings a call from that caller and is answered with
        /// "RINGING &lt;line&gt; &lt;call id&gt;", "BUSY" (every line taken, or DoNotDisturb) or "OFFLINE" (not
        /// registered). "BYE" ends the last call this connection rang, "BYE &lt;line&gt;" the call
        /// on that line ("OK" or "NO CALL"). Closing the connection leaves its calls ringing.
        /// </summary>
        private void Converse(TcpClient client)
        {
            object connection = new object();
            List<int> rung = new List<int>();
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                using (StreamReader reader = new StreamReader(stream, new UTF8Encoding(false)))
                using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" })
                {
                    string text;
                    while ((text = reader.ReadLine()) != null)
                    {
                        text = text.Trim();
                        if (text.Length == 0)
                            continue;
                        if (text.Equals("BYE", StringComparison.OrdinalIgnoreCase)
                            || text.StartsWith("BYE ", StringComparison.OrdinalIgnoreCase))
                        {
                            writer.WriteLine(Bye(text.Substring(3).Trim(), connection) ? "OK" : "NO CALL");
                            continue;
                        }
                        if (!IsRegistered)
                        {
                            writer.WriteLine("OFFLINE");
                            continue;
                        }
                        int line = Ring(text, connection);
                        if (line == 0)
                            writer.WriteLine("BUSY");
                        else
                            writer.WriteLine("RINGING " + line + " " + (GetCall(line) ?? PhoneCall.None).CallId);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private bool Bye(string argument, object connection)
        {
            int line = 0;
            if (argument.Length > 0)
            {
                if (!int.TryParse(argument, out line))
                    return false;
            }
            else
            {
                lock (stateLock)
                {
                    for (int l = lines.Length - 1; l >= 1; l--)
                        if (lines[l] != null && lines[l].Connection == connection)
                            line = l;
                }
            }
            return line != 0 && HangUp(line);
        }

        #endregion

        #region The engine's thread

        private delegate int Callback(Interop.ProxyHandle* proxy);

        /// <summary>Queues one report, made in order on the engine's thread.</summary>
        private void Report(Callback callback)
        {
            Post(() => Deliver(callback));
        }

        /// <summary>Makes a report now (on the engine's thread): through the sink, if attached.</summary>
        private void Deliver(Callback callback)
        {
            Deliver(() =>
            {
                lock (sinkLock)
                {
                    if (sink != IntPtr.Zero)
                        callback((Interop.ProxyHandle*)sink);
                }
            });
        }

        private void Deliver(Action action)
        {
            // Reports are made on the engine's thread, so with a target they always go through
            // BeginInvoke: Mono's Control.InvokeRequired answers false from other threads while a
            // form is still in its Load event.
            ISynchronizeInvoke target = SynchronizingObject;
            if (target != null)
            {
                try
                {
                    target.BeginInvoke(action, null);
                }
                catch (InvalidOperationException)
                {
                    // The window is gone (or not made yet): the report is dropped.
                }
                return;
            }
            try
            {
                action();
            }
            catch (Exception e)
            {
                // A handler threw: the engine goes on, as the native one would.
                System.Diagnostics.Trace.WriteLine("PhoneEngine: a PhoneEventSource handler threw: " + e);
            }
        }

        private void Post(Action action)
        {
            Schedule(TimeSpan.Zero, action);
        }

        private void Schedule(TimeSpan delay, Action action)
        {
            lock (queueLock)
            {
                queue.Add(new Timed { Due = DateTime.UtcNow + delay, Order = ++order, Run = action });
                Monitor.Pulse(queueLock);
            }
        }

        private void Work()
        {
            while (true)
            {
                Timed next = null;
                lock (queueLock)
                {
                    while (next == null)
                    {
                        DateTime now = DateTime.UtcNow;
                        Timed first = null;
                        foreach (Timed t in queue)
                            if (first == null || t.Due < first.Due || (t.Due == first.Due && t.Order < first.Order))
                                first = t;
                        if (first != null && first.Due <= now)
                        {
                            queue.Remove(first);
                            next = first;
                        }
                        else if (first != null)
                            Monitor.Wait(queueLock, first.Due - now);
                        else
                            Monitor.Wait(queueLock);
                    }
                }
                try
                {
                    next.Run();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("PhoneEngine: " + e);
                }
            }
        }

        #endregion

        /// <summary>A string in native ANSI memory for the length of one callback.</summary>
        private struct Ansi : IDisposable
        {
            private IntPtr memory;

            public Ansi(string text)
            {
                memory = Marshal.StringToHGlobalAnsi(text ?? "");
            }

            public sbyte* Text
            {
                get { return (sbyte*)memory; }
            }

            public void Dispose()
            {
                if (memory != IntPtr.Zero)
                    Marshal.FreeHGlobal(memory);
                memory = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// One call as the engine saw it: the line, its direction, the other party, when it started
    /// (dialled or rang), when it connected (null if it never did) and when it ended.
    /// </summary>
    public sealed class PhoneCall
    {
        internal static readonly PhoneCall None = new PhoneCall(0, false, "", "", "", "",
            PhoneEventSource.CallState.Idle, DateTime.MinValue, null, null);

        internal PhoneCall(int line, bool incoming, string number, string name, string sipUrl, string callId,
                           PhoneEventSource.CallState state, DateTime startTime, DateTime? connectedTime,
                           DateTime? endTime)
        {
            Line = line;
            Incoming = incoming;
            Number = number;
            Name = name;
            SipUrl = sipUrl;
            CallId = callId;
            State = state;
            StartTime = startTime;
            ConnectedTime = connectedTime;
            EndTime = endTime;
        }

        public int Line { get; }
        /// <summary>True for a call that rang in, false for one that was dialled.</summary>
        public bool Incoming { get; }
        /// <summary>The other party's number (the user part of its SIP URL).</summary>
        public string Number { get; }
        /// <summary>The other party's name (the number when there is none): the caller id.</summary>
        public string Name { get; }
        public string SipUrl { get; }
        public string CallId { get; }
        /// <summary>The call's state when it ended or when the snapshot was taken.</summary>
        public PhoneEventSource.CallState State { get; }
        /// <summary>When the call was dialled or began ringing in (local time).</summary>
        public DateTime StartTime { get; }
        /// <summary>When the call connected, or null if it never did.</summary>
        public DateTime? ConnectedTime { get; }
        /// <summary>When the call ended, or null while it goes on.</summary>
        public DateTime? EndTime { get; }
        /// <summary>True if the call connected.</summary>
        public bool Established
        {
            get { return ConnectedTime.HasValue; }
        }
        /// <summary>Connected time until the end (or until now); zero if it never connected.</summary>
        public TimeSpan Duration
        {
            get
            {
                if (!ConnectedTime.HasValue)
                    return TimeSpan.Zero;
                return (EndTime ?? DateTime.Now) - ConnectedTime.Value;
            }
        }
    }

    /// <summary>The call that PhoneEngine.CallEnded reports.</summary>
    public sealed class PhoneCallEventArgs : EventArgs
    {
        public PhoneCallEventArgs(PhoneCall call)
        {
            Call = call;
        }

        public PhoneCall Call { get; }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Interop;
using Telephony;
using Telephony2;
using Xunit;

namespace Softphone.Tests.Interop
{
    /// <summary>
    /// The engine stand-in (stubs/engine) through 003's own code: LoginRequest.Submit, the
    /// PhoneNative callbacks and PhoneEventSource's events. All of them use the one process-wide
    /// engine, so they run one after another.
    /// </summary>
    [Collection("PhoneEngine")]
    public sealed class PhoneEngineTests : IDisposable
    {
        private readonly PhoneEngine engine = PhoneEngine.Current;
        private readonly PhoneEventSource source = new PhoneEventSource();
        private readonly PhoneEventLog log;

        public PhoneEngineTests()
        {
            log = new PhoneEventLog(source);
            PhoneEngine.IncomingCallPort = 0;       // a free port, not the setting's
            engine.RegistrationDelay = TimeSpan.FromMilliseconds(20);
            engine.RingDelay = TimeSpan.FromMilliseconds(20);
            engine.AnswerDelay = TimeSpan.FromMilliseconds(50);
            engine.AudioLevelInterval = TimeSpan.FromMilliseconds(20);
            engine.CodecNumber = PhoneEngine.G711aCodec;
            engine.Attach(source);
        }

        public void Dispose()
        {
            engine.Logout();
            engine.Flush(TimeSpan.FromSeconds(5));
            engine.Detach();
            PhoneEngine.IncomingCallPort = PhoneEngine.DefaultIncomingCallPort;
        }

        private void LogIn()
        {
            LoginRequest request = new LoginRequest();
            request.SetUserName("1001");
            request.SetPassword("secret");
            request.SetDomain("example.org");
            request.SetServer("127.0.0.1");
            Assert.True(request.Submit());
            log.WaitFor("Registration Registered");
        }

        [Fact]
        public void LoginReachesTheRegistrationEvent()
        {
            LoginRequest request = new LoginRequest();
            request.SetUserName("1001");
            request.SetPassword("secret");
            request.SetDomain("example.org");
            request.SetServer("127.0.0.1");

            Assert.True(request.Submit());

            int registering = log.WaitFor("Registration Registering");
            int registered = log.WaitFor("Registration Registered", registering);
            log.WaitFor("ProxyRegistration 0 Registered");
            log.WaitFor("LineState 1 Idle", registered);
            log.WaitFor("LineState 2 Idle", registered);
            log.WaitFor("Ready", registered);
            Assert.True(log.Has("Connected True"));
            Assert.True(engine.IsRegistered);
            Assert.NotNull(engine.IncomingCallEndPoint);
        }

        [Fact]
        public void LoginWithoutAUserIsRejected()
        {
            // Every field is set: Mono's Marshal.StringToCoTaskMemUni throws on null (.NET gives
            // a zero pointer), so Submit needs strings, empty ones included.
            LoginRequest request = new LoginRequest();
            request.SetUserName("");
            request.SetPassword("");
            request.SetDomain("");
            request.SetServer("127.0.0.1");

            Assert.False(request.Submit());

            log.WaitFor("Registration Rejected");
            Assert.False(engine.IsRegistered);
        }

        [Fact]
        public void PlacedCallReachesLineStateAndCallerIdAndEndsOnHangUp()
        {
            LogIn();
            PhoneCall ended = null;
            EventHandler<PhoneCallEventArgs> onEnded = (s, e) => ended = e.Call;
            engine.CallEnded += onEnded;
            try
            {
                Assert.True(engine.Dial(1, "123"));
                Assert.False(engine.Dial(1, "456"));    // the line is taken

                int dialing = log.WaitFor("LineState 1 Dialing");
                log.WaitFor("CallerId 1 123 sip:123@127.0.0.1", dialing);
                int ringing = log.WaitFor("LineState 1 Ringing", dialing);
                int connected = log.WaitFor("LineState 1 Connected", ringing);
                log.WaitFor("Codec 1 8", connected);
                log.WaitFor("Started", connected);
                log.WaitFor("AudioLevel on", connected);
                PhoneCall call = engine.GetCall(1);
                Assert.NotNull(call);
                Assert.False(call.Incoming);
                Assert.True(call.Established);

                Thread.Sleep(100);
                Assert.True(engine.HangUp(1));

                int stopped = log.WaitFor("Stopped", connected);
                int hangup = log.WaitFor("LineState 1 Hangup", stopped);
                log.WaitFor("LineState 1 Idle", hangup);
                Assert.True(engine.Flush(TimeSpan.FromSeconds(5)));
                Assert.Null(engine.GetCall(1));
                Assert.False(engine.HangUp(1));

                Assert.NotNull(ended);
                Assert.False(ended.Incoming);
                Assert.Equal("123", ended.Number);
                Assert.True(ended.Established);
                Assert.True(ended.Duration >= TimeSpan.FromMilliseconds(90));
                Assert.True(ended.StartTime <= ended.ConnectedTime);
            }
            finally
            {
                engine.CallEnded -= onEnded;
            }
        }

        [Fact]
        public void DialingNeedsARegistration()
        {
            Assert.False(engine.Dial(1, "123"));
        }

        [Fact]
        public void ALineOnTheLoopbackPortRingsAnIncomingCall()
        {
            LogIn();
            PhoneCall ended = null;
            EventHandler<PhoneCallEventArgs> onEnded = (s, e) => ended = e.Call;
            engine.CallEnded += onEnded;
            try
            {
                IPEndPoint port = engine.IncomingCallEndPoint;
                Assert.Equal(IPAddress.Loopback, port.Address);
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(port);
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };

                    writer.WriteLine("Alice <sip:alice@example.org>");
                    string reply = reader.ReadLine();
                    Assert.StartsWith("RINGING 1 ", reply);

                    int incoming = log.WaitFor("IncomingCall 1 sip:alice@example.org");
                    log.WaitFor("CallerId 1 Alice sip:alice@example.org", incoming);
                    log.WaitFor("LineState 1 Ringing", incoming);
                    Assert.Equal(1, engine.FindLine(reply.Substring("RINGING 1 ".Length)));

                    Assert.True(engine.Answer(1));
                    int completed = log.WaitFor("Completed", incoming);
                    int connected = log.WaitFor("LineState 1 Connected", completed);
                    log.WaitFor("Started", connected);

                    writer.WriteLine("BYE");
                    Assert.Equal("OK", reader.ReadLine());
                    int hangup = log.WaitFor("LineState 1 Hangup", connected);
                    log.WaitFor("LineState 1 Idle", hangup);
                }
                Assert.True(engine.Flush(TimeSpan.FromSeconds(5)));
                Assert.NotNull(ended);
                Assert.True(ended.Incoming);
                Assert.Equal("Alice", ended.Name);
                Assert.Equal("alice", ended.Number);
                Assert.True(ended.Established);
            }
            finally
            {
                engine.CallEnded -= onEnded;
            }
        }

        [Fact]
        public void AnIncomingCallCanBeRefusedAndTheThirdCallIsBusy()
        {
            LogIn();
            IPEndPoint port = engine.IncomingCallEndPoint;
            using (TcpClient client = new TcpClient())
            {
                client.Connect(port);
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };

                writer.WriteLine("5551234");
                Assert.StartsWith("RINGING 1 ", reader.ReadLine());
                writer.WriteLine("5555678");
                Assert.StartsWith("RINGING 2 ", reader.ReadLine());
                writer.WriteLine("5559999");
                Assert.Equal("BUSY", reader.ReadLine());

                log.WaitFor("CallerId 2 5555678 sip:5555678@127.0.0.1");
                Assert.True(engine.HangUp(2));
                int completed = log.WaitFor("Completed");
                log.WaitFor("LineState 2 Hangup", completed);
                Assert.True(engine.Flush(TimeSpan.FromSeconds(5)));
                Assert.Equal(0, log.Count(e => e == "LineState 2 Connected"));
                Assert.NotNull(engine.GetCall(1));
            }
        }
    }
}

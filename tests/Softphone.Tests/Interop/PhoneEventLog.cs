using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telephony2;

namespace Softphone.Tests.Interop
{
    /// <summary>
    /// Subscribes to a PhoneEventSource (AddXxx, as the main window does) and keeps each event as a
    /// line of text, so a test can wait for one to arrive.
    /// </summary>
    internal sealed class PhoneEventLog
    {
        private readonly List<string> events = new List<string>();

        public PhoneEventLog(PhoneEventSource source)
        {
            source.AddConnected(c => Add("Connected " + c));
            source.AddRegistration(r => Add("Registration " + r));
            source.AddProxyRegistration((p, r) => Add("ProxyRegistration " + p + " " + r));
            source.AddLineState((line, proxy, state, pop) => Add("LineState " + line + " " + state));
            source.AddCallerId((line, name, url, id) => Add("CallerId " + line + " " + name + " " + url));
            source.AddIncomingCall((line, proxy, url, id) => Add("IncomingCall " + line + " " + url));
            source.AddCodec((line, codec) => Add("Codec " + line + " " + codec));
            source.AddStarted(() => Add("Started"));
            source.AddStopped(() => Add("Stopped"));
            source.AddCompleted(() => Add("Completed"));
            source.AddReady(() => Add("Ready"));
            source.AddText(t => Add("Text " + t));
            source.AddAudioLevel((play, rec) => Add("AudioLevel " + (play > 0 ? "on" : "off")));
        }

        private void Add(string e)
        {
            lock (events)
            {
                events.Add(e);
                Monitor.PulseAll(events);
            }
        }

        public string[] All
        {
            get { lock (events) return events.ToArray(); }
        }

        /// <summary>Waits for an event (a line that equals text) and returns its index.</summary>
        public int WaitFor(string text, int afterIndex = -1, int timeoutMs = 10000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (events)
            {
                while (true)
                {
                    for (int i = afterIndex + 1; i < events.Count; i++)
                        if (events[i] == text)
                            return i;
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        throw new TimeoutException("no \"" + text + "\" in:\n" + string.Join("\n", events));
                    Monitor.Wait(events, left);
                }
            }
        }

        public bool Has(string text)
        {
            lock (events) return events.Contains(text);
        }

        public int Count(Func<string, bool> match)
        {
            lock (events) return events.Count(match);
        }
    }
}

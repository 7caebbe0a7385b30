/*
 * Sends syslog messages through SecurityServices.SyslogClient to loopback listeners and parses
 * what arrives. The tests cover the message format, TCP framing, queue reporting, provider
 * registration and the message catalogue. SendAllKinds drives a factory with one message of each
 * kind and leaves reception to a callback. As a result, AssertAllKinds applies the same checks to
 * UDP datagrams and to TCP octet-counted frames. Listeners bind to port 0 so the OS picks a free
 * port, and receive timeouts turn a lost message into a failure instead of a hang.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using SecurityServices;
using SecurityServices.SyslogClient;
using SecurityServices.SyslogClient.Events;
using SecurityServices.SyslogClient.Messages;
using Xunit;

namespace SecurityTests
{
    public class SyslogTests
    {
        /// <summary>
        /// Group 3 is the app name, 4 the message ID, 5 the first structured-data element and 6 the
        /// message. Group 5 stops at the first ']', which is why escaped brackets are replaced
        /// before matching.
        /// </summary>
        private static readonly Regex Rfc5424 = new Regex(@"^<(\d{1,3})>1 \d{4}-\d\d-\d\dT\d\d:\d\d:\d\d(\.\d+)?Z \S+ (\S+) \d+ (\S+) (\[[^\]]*\]) (.*)$");

        /// <summary>
        /// Sends one message of each kind and returns what the listener received.
        /// </summary>
        private static List<string> SendAllKinds(ISyslogMessageSender sender, Func<string> receive)
        {
            // Each call builds its own client and factory, so the app name, standard and sender
            // are set on every call.
            ISyslogClient client = new SecurityServices.SyslogClient.SyslogClient();
            ISyslogMessageFactory factory = client.getSyslogMessageFactory();
            factory.SetSender(sender);
            factory.SetAppName("SecurityTests");
            factory.SetTargetStandard(Standard._62443);
            try
            {
                // The quoted login and the ']' in motor]1 test escaping inside structured data.
                factory.AuthenticationMessage("proc", AuthenticationEvent.CONNECTION_FAILURE, "bad \"login\"", "eth0", "10.1.2.3", "alice");
                factory.AuthorizationMessage("proc", AuthorizationEvent.OPERATION_UNAUTHORIZED, "denied", "bob", "motor]1", AuthorizationAction.Update);
                factory.BackupMessage(BackupEvent.RESTORE, "restored", "project.stu");
                factory.ConfigurationMessage(ConfigurationEvent.VALUE_FORCING, "forced", "speed", "42");
                factory.CredentialMessage(CredentialEvent.CERTIFICATE_EXPIRED, "expired", "server cert");
                factory.SystemMessage(SystemEvent.REBOOT, "rebooting");
                factory.SecurityMessage(SecurityEvent.SEC_LOGS_ACCESS, "logs read");
                // Assumes that messages arrive in send order. Each receive blocks until its
                // listener's timeout.
                return Enumerable.Range(0, 7).Select(i => receive()).ToList();
            }
            finally
            {
                // Detaching the sender in finally also happens when a receive times out.
                factory.SetSender(null);
            }
        }

        private static void AssertAllKinds(List<string> messages)
        {
            // For each kind the entries are the message ID, the message text, and then fields that
            // must appear in the raw message.
            var expected = new[]
            {
                new[] { "CONNECTION_FAILURE", "bad \"login\"", "processName=\"proc\"", "localInterface=\"eth0\"", "peer=\"10.1.2.3\"", "userLogin=\"alice\"" },
                new[] { "OPERATION_UNAUTHORIZED", "denied", "userLogin=\"bob\"", "object=\"motor\\]1\"", "action=\"Update\"" },
                new[] { "RESTORE", "restored", "object=\"project.stu\"" },
                new[] { "VALUE_FORCING", "forced", "object=\"speed\"", "value=\"42\"" },
                new[] { "CERTIFICATE_EXPIRED", "expired", "name=\"server cert\"" },
                new[] { "REBOOT", "rebooting" },
                new[] { "SEC_LOGS_ACCESS", "logs read" },
            };
            Assert.Equal(expected.Length, messages.Count);
            for (int i = 0; i < expected.Length; i++)
            {
                // motor]1 arrives with a backslash before the ']'. Replacing that pair with %5D
                // stops group 5 from ending inside the value, while the field checks use the raw
                // text.
                Match match = Rfc5424.Match(messages[i].Replace("\\]", "%5D"));
                Assert.True(match.Success, messages[i]);
                Assert.Equal("SecurityTests", match.Groups[3].Value);
                Assert.Equal(expected[i][0], match.Groups[4].Value);
                Assert.Equal(expected[i][1], match.Groups[6].Value);
                // SetTargetStandard(_62443) appears as standard="_62443" inside the structured
                // data.
                Assert.Contains("standard=\"_62443\"", match.Groups[5].Value);
                foreach (string field in expected[i].Skip(2))
                {
                    Assert.Contains(field, messages[i]);
                }
            }
        }

        [Fact]
        public void EachMessageKindArrivesOverUdp()
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // A lost datagram makes Receive fail after 10 s instead of hanging the test.
                listener.Client.ReceiveTimeout = 10000;
                int port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
                ISyslogClient client = new SecurityServices.SyslogClient.SyslogClient();
                // The port the OS picked for the listener is passed to the sender.
                ISyslogMessageSender sender = client.getSyslogMessageSenderFactory().createSyslogUdpServer("127.0.0.1", port);
                var remote = new IPEndPoint(IPAddress.Any, 0);
                AssertAllKinds(SendAllKinds(sender, () => Encoding.UTF8.GetString(listener.Receive(ref remote))));
            }
        }

        [Fact]
        public void EachMessageKindArrivesOverTcpAsOctetCountedFrames()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                ISyslogClient client = new SecurityServices.SyslogClient.SyslogClient();
                // Creation connects at once, so AcceptTcpClient afterwards finds the connection
                // already pending.
                ISyslogMessageSender sender = client.getSyslogMessageSenderFactory().createSyslogTcpServer("127.0.0.1", port, 5000);
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    peer.ReceiveTimeout = 10000;
                    NetworkStream stream = peer.GetStream();
                    AssertAllKinds(SendAllKinds(sender, () => ReadFrame(stream)));
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void TcpSenderToAClosedPortThrows()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves a port that is known and now closed.
            listener.Stop();
            ISyslogMessageSenderFactory factory = new SecurityServices.SyslogClient.SyslogClient().getSyslogMessageSenderFactory();
            Assert.ThrowsAny<Exception>(() => factory.createSyslogTcpServer("127.0.0.1", port, 2000));
            // With the fourth argument false, creation returns a sender despite the closed port.
            Assert.NotNull(factory.createSyslogTcpServer("127.0.0.1", port, 2000, false));
        }

        private static string ReadFrame(NetworkStream stream)
        {
            var length = new StringBuilder();
            int b;
            // A frame is ASCII digits, a space and then that many bytes. For example, "42 " is
            // followed by 42 bytes of message.
            while ((b = stream.ReadByte()) != ' ')
            {
                Assert.True(b >= '0' && b <= '9', "octet count expected");
                length.Append((char)b);
            }
            var frame = new byte[int.Parse(length.ToString(), CultureInfo.InvariantCulture)];
            // Read may return fewer bytes than asked for, so the loop runs until the frame is
            // complete.
            for (int read = 0; read < frame.Length;)
            {
                read += stream.Read(frame, read, frame.Length - read);
            }
            return Encoding.UTF8.GetString(frame);
        }

        /// <summary>
        /// A UDP transport whose sends wait until the test opens the gate, so that the queue fills up.
        /// </summary>
        private sealed class GatedTransport : SE.CS.SyslogClient.Transport.ISyslogMessageSender
        {
            private readonly SE.CS.SyslogClient.Transport.SyslogUdpSender m_udp;
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim(false);
            public readonly ManualResetEventSlim Entered = new ManualResetEventSlim(false);

            public GatedTransport(int port)
            {
                m_udp = new SE.CS.SyslogClient.Transport.SyslogUdpSender("127.0.0.1", port);
            }

            /// <summary>
            /// Entered tells the test that the worker has taken a message. Gate holds the worker
            /// inside Send until the test releases it.
            /// </summary>
            public void Send(byte[] message)
            {
                Entered.Set();
                Gate.Wait();
                m_udp.Send(message);
            }

            public void Disconnect()
            {
                m_udp.Disconnect();
            }
        }

        [Fact]
        public void QueueReportsNearlyFullAndOverflow()
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = 10000;
                var transport = new GatedTransport(((IPEndPoint)listener.Client.LocalEndPoint).Port);
                var factory = (SyslogMessageFactory)new SecurityServices.SyslogClient.SyslogClient().getSyslogMessageFactory();
                ISyslogMessageQueue queue = factory;
                // A queue size of 0 is rejected, while 5 is accepted and read back.
                Assert.False(queue.SetQueueSize(0));
                Assert.True(queue.SetQueueSize(5));
                Assert.Equal(5, queue.GetQueueSize());
                factory.SetSender(new SyslogMessageSender(transport));
                try
                {
                    // The worker takes the first message and waits at the gate; five more fill the queue past 80 %,
                    // and the seventh overflows and is dropped.
                    factory.SystemMessage(SystemEvent.STARTUP, "m0");
                    // Waiting for Entered ensures that m0 has left the queue, so m1 to m6 compete
                    // for the five slots.
                    Assert.True(transport.Entered.Wait(10000));
                    for (int i = 1; i <= 6; i++)
                    {
                        factory.SystemMessage(SystemEvent.STARTUP, "m" + i);
                    }
                    // Opening the gate lets the worker send m0 and then everything queued behind
                    // it.
                    transport.Gate.Set();
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    // Eight datagrams arrive: m0, the two warnings, then m1 to m5. m6 never
                    // arrives.
                    var received = Enumerable.Range(0, 8).Select(i => Encoding.UTF8.GetString(listener.Receive(ref remote))).ToList();
                    Assert.EndsWith(" m0", received[0]);
                    Assert.Contains(" AUDIT_STORAGE_NEARLY_FULL ", received[1]);
                    // The catalogue text holds an x% placeholder, and here it reads 20%, the space
                    // that remains past the 80 % mark.
                    Assert.Contains("20%", received[1]);
                    Assert.Contains(" AUDIT_PROCESSING_FAILURE ", received[2]);
                    Assert.EndsWith(" m1", received[3]);
                    Assert.EndsWith(" m5", received[7]);
                }
                finally
                {
                    // Setting the gate again here keeps the worker from staying blocked if an
                    // assert fails.
                    transport.Gate.Set();
                    factory.SetSender(null);
                }
            }
        }

        private sealed class Provider : ISyslogMessageFactoryProvider
        {
            public ISyslogMessageFactory Provide()
            {
                // Returns null, because the test only compares provider references.
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LeaveAContext()
        {
            new Context();
        }

        [Fact]
        public void ContextRegistersAndUnregistersTheProvider()
        {
            IContext context = new Context();
            var provider = new Provider();
            Assert.True(context.RegisterProvider(provider));
            Assert.Same(provider, Context.getSyslogMessageFactoryProvider());
            LeaveAContext();
            // Finalizing an unrelated Context must not clear the registration.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Same(provider, Context.getSyslogMessageFactoryProvider());
            // Unregistering a different provider fails and leaves the registered one in place.
            Assert.False(context.UnregisterProvider(new Provider()));
            Assert.Same(provider, Context.getSyslogMessageFactoryProvider());
            // A new Context can unregister the provider, so the registration is not tied to the
            // instance that made it.
            Assert.True(new Context().UnregisterProvider(provider));
            Assert.Null(Context.getSyslogMessageFactoryProvider());
            // Keeps the first context reachable, so its own finalizer cannot run before the test
            // ends.
            GC.KeepAlive(context);
        }

        [Fact]
        public void CatalogueHasATextForEachEntry()
        {
            ICTI013Messages messages = new SecurityServices.SyslogClient.SyslogClient().getCTI013Messages();
            // Each method of ICTI013Messages is invoked with no arguments and must return text
            // that is not blank.
            foreach (var method in typeof(ICTI013Messages).GetMethods())
            {
                Assert.False(string.IsNullOrWhiteSpace((string)method.Invoke(messages, null)), method.Name);
            }
            Assert.Contains("x%", messages.AuditStorageNearlyFull_LessThan_X_OfSpaceOnTheAuditPartitionn());
        }
    }
}

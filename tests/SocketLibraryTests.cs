/*
 * Tests SocketFacade as a TCP server on a loopback port, talking to it through real TcpClient
 * peers and the Peer helpers. Every facade event becomes a line of text in a BlockingCollection.
 * Next takes these lines in arrival order and fails if none comes within ten seconds. Connect
 * opens a peer and consumes its connected event, so the next line a test reads is whatever follows
 * that event. The tests cover start and stop state errors, text in both directions, errors raised
 * before start, and switching a connection into file reception and back to text.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SocketLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs SocketFacade on a free loopback port with real TcpClient peers; its events are queued
    /// as text in the order they come.
    /// </summary>
    public class SocketLibraryTests : IDisposable
    {
        /// <summary>
        /// A new facade is made for each test, and xUnit calls Dispose after each one, which
        /// disposes it.
        /// </summary>
        private readonly SocketFacade facade = new SocketFacade();
        private readonly BlockingCollection<string> events = new BlockingCollection<string>();
        private readonly int port;

        public SocketLibraryTests()
        {
            // Binding port 0 lets the OS choose a free port. The listener is stopped straight away
            // so the facade can bind that port later.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // Handlers are attached before any test starts the server, so no connection or error
            // goes unrecorded.
            facade.ClientConnected += e => events.Add("connected " + e.RemoteEndPoint);
            facade.ClientClosed += e => events.Add("closed " + e.RemoteEndPoint);
            facade.MessageReceived += e => events.Add("message " + e.Message);
            facade.FileChunkReceived += e => events.Add("chunk " + e.TotalReceivedLength);
            facade.FileReceived += e => events.Add($"file {e.FileName} {e.Length}");
            facade.SendError += e => events.Add("send error " + e.Message);
            facade.ReceiveError += e => events.Add("receive error " + e.Message);
        }

        public void Dispose()
        {
            facade.Dispose();
        }

        private string Next()
        {
            Assert.True(events.TryTake(out var next, TimeSpan.FromSeconds(10)), "no event came");
            return next;
        }

        private TcpClient Connect()
        {
            var client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            // The facade names the peer by its remote endpoint, which is the client's local
            // endpoint. This check also proves the event belongs to this client.
            Assert.Equal("connected " + client.Client.LocalEndPoint, Next());
            return client;
        }

        [Fact]
        public void StartingTwiceOrStoppingWhenStoppedThrows()
        {
            facade.StartServer(port);
            Assert.Equal("The server is already started.",
                Assert.Throws<SocketLibrary.SocketException>(() => facade.StartServer(port)).Message);

            facade.StopServer();
            Assert.Equal("The server is not started.",
                Assert.Throws<SocketLibrary.SocketException>(() => facade.StopServer()).Message);
        }

        [Fact]
        public void StartOnABusyPortThrowsAndStartsOnceItIsFree()
        {
            // Holding the port on all interfaces must make StartServer throw. Once that listener
            // stops, the same port must start and accept a connection.
            var busy = new TcpListener(IPAddress.Any, port);
            busy.Start();
            Assert.Throws<SocketLibrary.SocketException>(() => facade.StartServer(port));
            busy.Stop();

            facade.StartServer(port);
            Connect().Close();
        }

        [Fact]
        public void ClientConnectsSendsTextAndCloses()
        {
            facade.StartServer(port);
            string endPoint;
            using (var client = Connect())
            {
                endPoint = client.Client.LocalEndPoint.ToString();
                Peer.Write(client, "hello");
                Assert.Equal("message hello", Next());
            }
            // Disposing the client closes the connection. The facade must report this with the
            // endpoint captured before disposal.
            Assert.Equal("closed " + endPoint, Next());
        }

        [Fact]
        public void SendMessageReachesEveryClient()
        {
            facade.StartServer(port);
            using (var first = Connect())
            using (var second = Connect())
            {
                facade.SendMessage("to all");

                Assert.Equal("to all", Peer.Read(first));
                Assert.Equal("to all", Peer.Read(second));
            }
        }

        [Fact]
        public void SendAndReceiveBeforeStartReportNotStarted()
        {
            // Before StartServer, these calls do not throw. They report through SendError and
            // ReceiveError, in the order they were called.
            facade.SendMessage("lost");
            facade.ReceiveFile(Path.GetTempFileName(), 10);

            Assert.Equal("send error The server is not started.", Next());
            Assert.Equal("receive error The server is not started.", Next());
        }

        [Fact]
        public void ReceiveFileWritesItsBytesThenTextIsAMessageAgain()
        {
            facade.StartServer(port);
            var fileName = Path.GetTempFileName();
            // Values 0 to 999 are cast to byte and wrap every 256, giving a fixed pattern to
            // compare with the written file.
            var bytes = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            using (var client = Connect())
            {
                facade.ReceiveFile(fileName, 1000);
                // The second write carries the last 400 file bytes and the text in one buffer. The
                // facade must therefore stop the file at exactly 1000 bytes and treat the
                // remainder as a message.
                client.GetStream().Write(bytes, 0, 600);
                var rest = bytes.Skip(600).Concat(Encoding.UTF8.GetBytes("text after")).ToArray();
                client.GetStream().Write(rest, 0, rest.Length);

                string next, chunk = null;
                // The number of chunk events depends on how TCP delivers the writes. All of them
                // are drained, and only the last is checked, whose running total must be 1000,
                // followed by the file event.
                while ((next = Next()).StartsWith("chunk "))
                    chunk = next;
                Assert.Equal("chunk 1000", chunk);
                Assert.Equal($"file {fileName} 1000", next);
                Assert.Equal(bytes, File.ReadAllBytes(fileName));
                Assert.Equal("message text after", Next());

                Peer.Write(client, "text again");
                Assert.Equal("message text again", Next());
            }
        }

        [Fact]
        public void FileThatCannotBeWrittenIsAReceiveErrorAndTextStaysMessages()
        {
            facade.StartServer(port);
            using (var client = Connect())
            {
                // The directory named by a new GUID does not exist, so the file cannot be created.
                // The error must come before any data is sent, and the connection must keep
                // delivering text as messages.
                facade.ReceiveFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "file"), 10);
                Assert.StartsWith("receive error ", Next());

                Peer.Write(client, "still text");
                Assert.Equal("message still text", Next());
            }
        }
    }
}

/*
 * Tests the mobile-device facade against the iMobileDevice stub. A TcpListener on a free loopback
 * port plays the phone's service port, and AttachedDevices stands in for plugging devices in. The
 * constructor's order matters: listener started, facade made on its port, handlers added, device
 * attached, then the phone's end accepted. Tests then drive the facade and check the recorded
 * event texts, the bytes the phone reads, or the exceptions thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using iMobileDevice;
using MobileDeviceLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test makes the facade, a process-wide singleton, on the port where its phone listens,
    /// keeps the events as text and starts with the device attached and connected to the phone.
    /// It ends by detaching every device and disposing the facade.
    /// </summary>
    public class MobileDeviceLibraryTests : IDisposable
    {
        private const string Udid = "first-udid";
        private const string SecondUdid = "second-udid";

        /// <summary>
        /// Port 0 lets the system pick a free port. Port reads the chosen one, which is known only
        /// after Start.
        /// </summary>
        private readonly TcpListener phoneListener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> events = new List<string>();
        private readonly MobileDeviceFacade facade;
        private readonly TcpClient phone;

        public MobileDeviceLibraryTests()
        {
            phoneListener.Start();
            // A second live instance is refused, so Dispose must dispose this one before the next
            // test constructs its own.
            facade = MobileDeviceFacade.CreateInstance(Port);
            facade.DeviceConnected += e => events.Add("connected " + e.Udid);
            facade.DeviceConnectionError += e => events.Add("connection error " + e.Message);
            facade.DeviceDisconnected += e => events.Add("disconnected " + e.Udid);
            facade.FileChunkReceived += e => events.Add("chunk " + e.ReceivedLength);
            facade.FileReceived += e => events.Add("file " + e.Length);
            facade.MessageReceiveError += e => events.Add("receive error " + e.Message);
            // Attaching after the handlers are added lets DeviceConnected be recorded; the stub
            // raises DeviceAdd on this thread.
            AttachedDevices.Attach(Udid, "First iPhone");
            // Blocks until the facade has connected, so every test starts holding the phone's end
            // of the connection.
            phone = phoneListener.AcceptTcpClient();
        }

        private ushort Port => (ushort)((IPEndPoint)phoneListener.LocalEndpoint).Port;

        /// <summary>
        /// Fails when the action does not return within ten seconds.
        /// </summary>
        private static async Task Returns(Action action)
        {
            var run = Task.Run(action);
            // WhenAny returns whichever task finishes first. If the delay wins, the assertion
            // fails while the action may still be running.
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(10000)));
        }

        public void Dispose()
        {
            // Detaching a UDID that was never attached raises nothing, so tests that did not
            // attach the second device are unaffected.
            AttachedDevices.Detach(SecondUdid);
            AttachedDevices.Detach(Udid);
            phone.Close();
            // A test that disposed the facade itself has it disposed a second time here.
            facade.Dispose();
            phoneListener.Stop();
        }

        [Fact]
        public void AttachedDeviceIsConnected()
        {
            Assert.Equal(new[] { "connected " + Udid }, events);
            Assert.True(facade.IsConnected());
        }

        [Fact]
        public void AttachedDevicesAreListedWithTheirNames()
        {
            AttachedDevices.Attach(SecondUdid, "Second iPhone");

            Assert.Equal(new[] { Udid, SecondUdid }, facade.GetDeviceUDIDs().OrderBy(udid => udid));
            Assert.Equal("First iPhone", facade.GetDeviceName(Udid));
            Assert.Equal("Second iPhone", facade.GetDeviceName(SecondUdid));
        }

        [Fact]
        public void SentMessageReachesThePhone()
        {
            facade.SendMessage("hello phone");

            Assert.Equal("hello phone", Peer.Read(phone));
        }

        [Fact]
        public void ReceivedMessageIsThePhonesText()
        {
            Peer.Write(phone, "hello computer");

            Assert.Equal("hello computer", facade.ReceiveMessage());
        }

        [Fact]
        public void NoAttachedDeviceListsNoUdids()
        {
            AttachedDevices.Detach(Udid);

            Assert.Empty(facade.GetDeviceUDIDs());
        }

        [Fact]
        public async Task PhoneThatClosesIsAReceiveErrorForFilesAndMessages()
        {
            // The phone sends 1000 of the 2500 bytes asked for and then closes. The receive
            // reaches the closed peer before the file is complete.
            phone.GetStream().Write(new byte[1000], 0, 1000);
            phone.Close();

            // Wrapped in Returns, so a receive that waited forever fails the test instead of
            // hanging it.
            await Returns(() => facade.ReceiveFile(Path.GetTempFileName(), 2500));
            Assert.StartsWith("receive error Could not receive: ", events.Last());
            Assert.DoesNotContain(events, e => e.StartsWith("file "));

            // After the close, a message receive gives the empty string and records another
            // receive error.
            Assert.Equal("", facade.ReceiveMessage());
            Assert.StartsWith("receive error Could not receive: ", events.Last());
        }

        [Fact]
        public void ReceiveFileWritesItsChunksToDisk()
        {
            var bytes = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            var fileName = Path.GetTempFileName();
            // The file bytes and "after" are written before ReceiveFile, so they may arrive
            // together. ReceiveFile must take exactly 2500 bytes and leave "after" for
            // ReceiveMessage.
            phone.GetStream().Write(bytes, 0, bytes.Length);
            Peer.Write(phone, "after");

            facade.ReceiveFile(fileName, 2500);

            var chunks = events.Where(e => e.StartsWith("chunk ")).Select(e => int.Parse(e.Substring(6))).ToList();
            // Each chunk holds 1 to 1024 bytes, so 2500 bytes take at least three chunks, for
            // example 1024 + 1024 + 452.
            Assert.All(chunks, length => Assert.InRange(length, 1, 1024));
            Assert.Equal(2500, chunks.Sum());
            Assert.Equal("file 2500", events.Last());
            Assert.Equal(bytes, File.ReadAllBytes(fileName));
            Assert.Equal("after", facade.ReceiveMessage());
        }

        [Fact]
        public void SecondConnectIsAlreadyConnected()
        {
            facade.Connect(Udid);

            Assert.Equal("connection error Already connected.", events.Last());
        }

        [Fact]
        public async Task RefusedPortIsAnErrorForEachAttemptAndLeavesNoConnection()
        {
            // Stopping the listener after the disconnect leaves the next connect nothing to reach.
            facade.Disconnect();
            phoneListener.Stop();

            await Returns(() => facade.Connect(Udid));
            // Skip(1) drops the setup's connected event. Exactly three refusals follow, and no
            // other event.
            Assert.Equal(Enumerable.Repeat("connection error ConnectionRefused", 3), events.Skip(1));
            Assert.False(facade.IsConnected());
        }

        [Fact]
        public void DisconnectedDeviceConnectsAgain()
        {
            facade.Disconnect();
            Assert.False(facade.IsConnected());
            // Disconnecting closes the facade's socket, so the phone reads the empty string.
            Assert.Equal("", Peer.Read(phone));

            facade.Connect(Udid);
            // The reconnect arrives at the same listener, because the facade connects again on the
            // port it was created with.
            using (var again = phoneListener.AcceptTcpClient())
            {
                facade.SendMessage("again");
                Assert.Equal("again", Peer.Read(again));
            }
        }

        [Fact]
        public void DetachedDeviceIsDisconnected()
        {
            AttachedDevices.Detach(Udid);

            Assert.Equal("disconnected " + Udid, events.Last());
            Assert.False(facade.IsConnected());
            // After the detach, sending throws instead of raising an error event.
            Assert.Equal("Not connected.", Assert.Throws<MobileDeviceException>(() => facade.SendMessage("lost")).Message);
        }

        [Fact]
        public void UnknownDeviceHasNoName()
        {
            Assert.Throws<MobileDeviceException>(() => facade.GetDeviceName("unknown-udid"));
        }

        [Fact]
        public void SecondInstanceIsRefused()
        {
            // Port 1 is never reached: the call fails because the constructor's facade is still
            // alive.
            var exception = Assert.Throws<MobileDeviceException>(() => MobileDeviceFacade.CreateInstance(1));
            Assert.Equal("An instance already exists.", exception.Message);
        }

        [Fact]
        public void DisposedFacadeHearsNoMoreDevicesAndANewOneConnectsToTheAttached()
        {
            // After this dispose, attaching a second device records nothing, so events keeps only
            // the setup's entry.
            facade.Dispose();
            AttachedDevices.Attach(SecondUdid, "Second iPhone");

            Assert.Equal(new[] { "connected " + Udid }, events);
            // The new instance connects at once, because subscribing reports the device that is
            // already attached. The stopped-accepting listener still queues the connection.
            using (var again = MobileDeviceFacade.CreateInstance(Port))
                Assert.True(again.IsConnected());
        }
    }
}

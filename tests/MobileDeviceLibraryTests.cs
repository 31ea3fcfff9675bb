using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using iMobileDevice;
using MobileDeviceLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The facade is a process-wide singleton, made once for all the tests on the port where the
    /// phone listens; its events are kept as text.
    /// </summary>
    public class MobileDeviceFixture
    {
        public readonly TcpListener Phone = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Events = new List<string>();
        public readonly MobileDeviceFacade Facade;

        public MobileDeviceFixture()
        {
            Phone.Start();
            Facade = MobileDeviceFacade.CreateInstance((ushort)((IPEndPoint)Phone.LocalEndpoint).Port);
            Facade.DeviceConnected += e => Events.Add("connected " + e.Udid);
            Facade.DeviceConnectionError += e => Events.Add("connection error " + e.Message);
            Facade.DeviceDisconnected += e => Events.Add("disconnected " + e.Udid);
            Facade.FileChunkReceived += e => Events.Add("chunk " + e.ReceivedLength);
            Facade.FileReceived += e => Events.Add("file " + e.Length);
            Facade.MessageReceiveError += e => Events.Add("receive error " + e.Message);
        }
    }

    /// <summary>
    /// Each test starts with the device attached and connected to its phone peer, and ends by
    /// detaching every device.
    /// </summary>
    public class MobileDeviceLibraryTests : IClassFixture<MobileDeviceFixture>, IDisposable
    {
        private const string Udid = "first-udid";
        private const string SecondUdid = "second-udid";

        private readonly MobileDeviceFixture fixture;
        private readonly MobileDeviceFacade facade;
        private readonly TcpClient phone;

        public MobileDeviceLibraryTests(MobileDeviceFixture fixture)
        {
            this.fixture = fixture;
            facade = fixture.Facade;
            fixture.Events.Clear();
            AttachedDevices.Attach(Udid, "First iPhone");
            phone = fixture.Phone.AcceptTcpClient();
        }

        public void Dispose()
        {
            AttachedDevices.Detach(SecondUdid);
            AttachedDevices.Detach(Udid);
            phone.Close();
        }

        [Fact]
        public void AttachedDeviceIsConnected()
        {
            Assert.Equal(new[] { "connected " + Udid }, fixture.Events);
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
        public void ReceiveMessageFromAClosedPhoneIsAnErrorAndEmpty()
        {
            phone.Close();

            Assert.Equal("", facade.ReceiveMessage());
            Assert.StartsWith("receive error Could not receive: ", fixture.Events.Last());
        }

        [Fact]
        public void ReceiveFileWritesItsChunksToDisk()
        {
            var bytes = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            var fileName = Path.GetTempFileName();
            phone.GetStream().Write(bytes, 0, bytes.Length);

            facade.ReceiveFile(fileName, 2500);

            var chunks = fixture.Events.Where(e => e.StartsWith("chunk ")).Select(e => int.Parse(e.Substring(6))).ToList();
            Assert.All(chunks, length => Assert.InRange(length, 1, 1024));
            Assert.Equal(2500, chunks.Sum());
            Assert.Equal("file 2500", fixture.Events.Last());
            Assert.Equal(bytes, File.ReadAllBytes(fileName));
        }

        [Fact]
        public void SecondConnectIsAlreadyConnected()
        {
            facade.Connect(Udid);

            Assert.Equal("connection error Already connected.", fixture.Events.Last());
        }

        [Fact]
        public void DisconnectedDeviceConnectsAgain()
        {
            facade.Disconnect();
            Assert.False(facade.IsConnected());
            Assert.Equal("", Peer.Read(phone));

            facade.Connect(Udid);
            using (var again = fixture.Phone.AcceptTcpClient())
            {
                facade.SendMessage("again");
                Assert.Equal("again", Peer.Read(again));
            }
        }

        [Fact]
        public void DetachedDeviceIsDisconnected()
        {
            AttachedDevices.Detach(Udid);

            Assert.Equal("disconnected " + Udid, fixture.Events.Last());
            Assert.False(facade.IsConnected());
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
            var exception = Assert.Throws<MobileDeviceException>(() => MobileDeviceFacade.CreateInstance(1));
            Assert.Equal("An instance already exists.", exception.Message);
        }
    }
}

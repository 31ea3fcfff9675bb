// A small working replacement for the SimpleTCP package, which NuGet does not serve here.
// Written from SocketLibrary's calls, with only the members that it uses: a TCP server on real
// sockets that accepts any number of clients, reads each on its own and broadcasts text to all.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace SimpleTCP
{
    public class SimpleTcpServer
    {
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        public event EventHandler<TcpClient> ClientConnected;
        public event EventHandler<TcpClient> ClientDisconnected;
        public event EventHandler<Message> DataReceived;

        public bool IsStarted
        {
            get { return listener != null; }
        }

        /// <summary>
        /// Listens on every local address, or on the loopback address alone.
        /// </summary>
        public void Start(int port, bool allAddresses)
        {
            var server = new TcpListener(allAddresses ? IPAddress.Any : IPAddress.Loopback, port);
            server.Start();
            listener = server;
            Task.Run(() => AcceptClients(server));
        }

        /// <summary>
        /// Writes the UTF-8 text to every connected client.
        /// </summary>
        public void Broadcast(string data)
        {
            var bytes = Encoding.UTF8.GetBytes(data);
            lock (clients)
            {
                foreach (var client in clients)
                    client.GetStream().Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Closes the listener and the clients; closing them raises no ClientDisconnected.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            listener = null;
            lock (clients)
            {
                foreach (var client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        private async Task AcceptClients(TcpListener server)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await server.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }
                lock (clients)
                    clients.Add(client);
                ClientConnected?.Invoke(this, client);
                _ = Task.Run(() => ReadClient(client));
            }
        }

        private async Task ReadClient(TcpClient client)
        {
            var buffer = new byte[8192];
            try
            {
                var stream = client.GetStream();
                int length;
                while ((length = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    var data = new byte[length];
                    Array.Copy(buffer, data, length);
                    DataReceived?.Invoke(this, new Message(data));
                }
            }
            catch (Exception)
            {
                // Reset by the peer, or closed by Stop.
            }

            bool connected;
            lock (clients)
                connected = clients.Remove(client);
            // Raised while the client is still open, so its endpoint can be read.
            if (connected)
                ClientDisconnected?.Invoke(this, client);
            client.Close();
        }
    }

    public class Message
    {
        internal Message(byte[] data)
        {
            Data = data;
        }

        /// <summary>
        /// The bytes as read.
        /// </summary>
        public byte[] Data { get; private set; }

        public string MessageString
        {
            get { return Encoding.UTF8.GetString(Data); }
        }
    }
}

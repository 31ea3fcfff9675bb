using System.Net.Sockets;
using System.Text;

namespace Tests
{
    /// <summary>
    /// Text both ways on a test's own TCP peer.
    /// </summary>
    internal static class Peer
    {
        public static void Write(TcpClient client, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// One read, as the text came; "" when the other side has closed.
        /// </summary>
        public static string Read(TcpClient client)
        {
            var buffer = new byte[64];
            client.ReceiveTimeout = 10000;
            return Encoding.UTF8.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length));
        }
    }
}

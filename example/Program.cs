/*
 * A command-line demo that runs one library per subcommand, chosen by the first argument. Each
 * runner reads its arguments by position. Optional trailing arguments go through Arg, so a missing
 * one becomes null and falls back to a default. Main turns the outcome into the exit code: 0 when
 * the runner returns, 1 when any exception escapes (only its message is printed), and 2 with the
 * usage text otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using iMobileDevice;
using ImageProcessLibrary;
using MobileDeviceLibrary;
using Newtonsoft.Json;
using PrintLibrary;
using ServiceDiscoveryLibrary;
using SocketLibrary;

namespace Example
{
    /// <summary>
    /// The libraries' short example: one subcommand per library.
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "usage: resize IN OUT WIDTH HEIGHT [stretch]\n" +
            "       print FILE PRINTER [PAPER [COPIES [BORDER_JSON [MARGIN_JSON]]]]\n" +
            "       socket PORT [FILE LENGTH]\n" +
            "       discover NAME PORT\n" +
            "       device PORT";

        public static int Main(string[] args)
        {
            try
            {
                // With no arguments the switch gets the empty string, which matches no case. A
                // known name with too few arguments matches no case either, because each guard
                // counts the name itself: resize needs 5 entries (name, IN, OUT, WIDTH, HEIGHT).
                // Both cases fall through to the usage text.
                switch (args.Length > 0 ? args[0] : "")
                {
                    case "resize" when args.Length >= 5:
                        Resize(args);
                        return 0;
                    case "print" when args.Length >= 3:
                        Print(args);
                        return 0;
                    case "socket" when args.Length >= 2:
                        Socket(args);
                        return 0;
                    case "discover" when args.Length >= 3:
                        Discover(args);
                        return 0;
                    case "device" when args.Length >= 2:
                        Device(args);
                        return 0;
                }
            }
            catch (Exception e)
            {
                // Bad numbers, missing files, malformed JSON and library failures all end here as
                // exit code 1, with no stack trace.
                Console.WriteLine(e.Message);
                return 1;
            }
            Console.WriteLine(Usage);
            return 2;
        }

        /// <summary>
        /// Gives null for an index past the end, so callers can test whether an optional argument
        /// was given without checking the length.
        /// </summary>
        private static string Arg(string[] args, int index)
        {
            return args.Length > index ? args[index] : null;
        }

        private static void Resize(string[] args)
        {
            // The last argument to Resize is false only when the sixth word is exactly "stretch".
            // A missing word gives null, so the image keeps its ratio by default.
            using (var image = Image.FromFile(args[1]))
            using (var resized = new ImageProcessor().Resize(image, int.Parse(args[3]), int.Parse(args[4]), Arg(args, 5) != "stretch"))
            {
                // The image is saved as PNG whatever OUT's extension is. The printed size is the
                // result's own: with the ratio kept, 800x600 into 400 by 400 prints 400x300.
                resized.Save(args[2], ImageFormat.Png);
                Console.WriteLine("{0}x{1}", resized.Width, resized.Height);
            }
        }

        private static void Print(string[] args)
        {
            var printer = new ImagePrinter();
            printer.PrintStarted += e => Console.WriteLine("PrintStarted");
            printer.PrintEnded += e => Console.WriteLine("PrintEnded");
            // BORDER_JSON and MARGIN_JSON are parsed only when given; otherwise null is passed on.
            var border = Arg(args, 5) == null ? null : JsonConvert.DeserializeObject<PrintBorder>(args[5]);
            var margin = Arg(args, 6) == null ? null : JsonConvert.DeserializeObject<PrintMargin>(args[6]);
            // PAPER stays null when it is absent, and COPIES defaults to 1.
            printer.PrintFile(args[1], args[2], Arg(args, 3), Arg(args, 4) == null ? 1 : int.Parse(args[4]), border, margin);
        }

        /// <summary>
        /// Echoes each text message to every client until Enter or the end of standard input.
        /// </summary>
        private static void Socket(string[] args)
        {
            var server = new SocketFacade();
            server.ClientConnected += e => Console.WriteLine("ClientConnected " + e.RemoteEndPoint);
            server.ClientClosed += e => Console.WriteLine("ClientClosed " + e.RemoteEndPoint);
            // The echo is sent from inside the handler, so it runs on whichever thread raises
            // MessageReceived.
            server.MessageReceived += e =>
            {
                Console.WriteLine("MessageReceived " + e.Message);
                server.SendMessage(e.Message);
            };
            server.FileChunkReceived += e => Console.WriteLine("FileChunkReceived {0}/{1}", e.TotalReceivedLength, e.TotalLength);
            server.FileReceived += e => Console.WriteLine("FileReceived {0} {1}", e.FileName, e.Length);
            server.ReceiveError += e => Console.WriteLine("ReceiveError " + e.Message);
            server.SendError += e => Console.WriteLine("SendError " + e.Message);

            server.StartServer(int.Parse(args[1]));
            // ReceiveFile is called only when both FILE and LENGTH are given. With three
            // arguments, FILE is ignored.
            if (args.Length >= 4)
                server.ReceiveFile(args[2], int.Parse(args[3]));
            // Blocks until a line is read or input ends, so StopServer runs only after that.
            Console.ReadLine();
            server.StopServer();
        }

        /// <summary>
        /// Registers NAME twice: the second registration is refused.
        /// </summary>
        private static void Discover(string[] args)
        {
            using (var discovery = new ServiceDiscoveryFacade())
            {
                discovery.ServiceAdded += e => Console.WriteLine("ServiceAdded {0} {1} {2}", e.Service.Name, e.Service.ServiceType, e.Service.ReplyDomain);
                discovery.ServiceResolved += e => Console.WriteLine("ServiceResolved {0} {1} {2} {3}:{4}", e.ResolvedService.FullName,
                    e.ResolvedService.HostName, e.ResolvedService.AddressProtocol, e.ResolvedService.IPAddress, e.ResolvedService.Port);
                discovery.Listen();
                discovery.RegisterService(args[1], short.Parse(args[2]));
                try
                {
                    // This repeats the same NAME and PORT. The ServiceDiscoveryException it raises
                    // is printed and swallowed, so the command still exits with 0. Any other
                    // exception type reaches Main.
                    discovery.RegisterService(args[1], short.Parse(args[2]));
                }
                catch (ServiceDiscoveryException e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Plays the phone: listens on the loopback PORT and attaches a device, which the facade
        /// connects to; messages go both ways and the phone sends a 2500-byte file.
        /// </summary>
        private static void Device(string[] args)
        {
            // The UDID under which the fake device is attached, named and then detached.
            const string udid = "00008030-000A1B2C3D4E5F60";
            var port = ushort.Parse(args[1]);
            // The phone's port must be listening before the device is attached, because attaching
            // is what makes the facade connect to it. Otherwise that connect would be refused.
            var phone = new TcpListener(IPAddress.Loopback, port);
            phone.Start();

            var device = MobileDeviceFacade.CreateInstance(port);
            device.DeviceConnected += e => Console.WriteLine("DeviceConnected " + e.Udid);
            device.DeviceConnectionError += e => Console.WriteLine("DeviceConnectionError " + e.Message);
            device.DeviceDisconnected += e => Console.WriteLine("DeviceDisconnected " + e.Udid);
            device.FileChunkReceived += e => Console.WriteLine("FileChunkReceived {0} {1}/{2}", e.ReceivedLength, e.TotalReceivedLength, e.TotalLength);
            device.FileReceived += e => Console.WriteLine("FileReceived " + e.Length);
            device.MessageReceiveError += e => Console.WriteLine("MessageReceiveError " + e.Message);
            device.MessageSendError += e => Console.WriteLine("MessageSendError " + e.Message);

            // Attaching raises DeviceAdd on this thread, and that leads the facade to connect.
            // AcceptTcpClient then takes that connection as the phone's end.
            AttachedDevices.Attach(udid, "Example iPhone");
            using (var app = phone.AcceptTcpClient())
            {
                var stream = app.GetStream();
                Console.WriteLine("UDIDs " + string.Join(" ", device.GetDeviceUDIDs()));
                Console.WriteLine("Name " + device.GetDeviceName(udid));

                device.SendMessage("hello phone");
                var buffer = new byte[2500];
                // The phone reads once, up to 2500 bytes, and answers with what it got, prefixed
                // by "phone read: ". ReceiveMessage returns that answer.
                var answer = Encoding.UTF8.GetBytes("phone read: " + Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                stream.Write(answer, 0, answer.Length);
                Console.WriteLine("ReceiveMessage " + device.ReceiveMessage());

                // The buffer is refilled with random bytes and written whole before ReceiveFile
                // asks for exactly its length, so the saved file can be compared byte for byte.
                new Random().NextBytes(buffer);
                stream.Write(buffer, 0, buffer.Length);
                var fileName = Path.Combine(Path.GetTempPath(), "device-file.bin");
                device.ReceiveFile(fileName, (uint)buffer.Length);
                Console.WriteLine("{0} {1} the bytes sent", fileName, File.ReadAllBytes(fileName).SequenceEqual(buffer) ? "holds" : "does not hold");

                // With the stub, this raises DeviceAdd for the second UDID and then DeviceRemove
                // for the first, both on this thread, while the first is still connected.
                AttachedDevices.Attach("00008030-000B2C3D4E5F6071", "Second iPhone");
                AttachedDevices.Detach(udid);
            }
            // The facade is disposed after the phone's socket is closed by the using block.
            device.Dispose();
        }
    }
}

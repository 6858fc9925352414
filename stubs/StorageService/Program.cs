// Stand-in for the storage service and driver (see README): holds a storage system in memory,
// serves it to the tray and the console, and takes commands that change the hardware.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IAStorUtil.Remoting;

namespace StorageService
{
    public static class Program
    {
        /// <summary>
        /// StorageService.exe [data file] [--tick ms]: loads the system from the data file (each
        /// line a command), serves it at the address of ServiceConnection's setting, and takes
        /// commands on its standard input and on the next port.
        /// StorageService.exe --send command...: sends one command to the running stand-in.
        /// </summary>
        public static int Main(string[] args)
        {
            IPEndPoint endpoint = ServiceConnection.GetEndpoint();
            var control = new IPEndPoint(endpoint.Address, endpoint.Port + 1);
            if (args.Length > 0 && args[0] == "--send")
            {
                return send(control, string.Join(" ", args, 1, args.Length - 1));
            }

            var model = new StorageModel();
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "storage.txt");
            int tick = 1000;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--tick")
                {
                    tick = int.Parse(args[++i]);
                }
                else
                {
                    data = args[i];
                }
            }
            model.Load(data);
            model.StartTicking(tick);

            var server = new StorageServer(model, endpoint);
            server.Start();
            var listener = new TcpListener(control);
            listener.Start();
            new Thread(() => controlLoop(listener, model, server)) { IsBackground = true }.Start();
            Console.WriteLine("storage service stand-in at {0}, commands at {1}", endpoint, control);

            string line;
            while (true)
            {
                line = Console.ReadLine();
                if (line == null)
                {
                    // no console: serve until killed
                    Thread.Sleep(Timeout.Infinite);
                }
                if (line.Trim() == "quit")
                {
                    return 0;
                }
                Console.WriteLine(run(line, model, server));
            }
        }

        /// <summary>Runs a command; "stop" and "start" stop and start the service itself.</summary>
        private static string run(string line, StorageModel model, StorageServer server)
        {
            switch (line.Trim())
            {
                case "stop":
                    server.Stop();
                    return "ok stopped";
                case "start":
                    server.Start();
                    return "ok started";
                default:
                    return model.Execute(line);
            }
        }

        private static void controlLoop(TcpListener listener, StorageModel model, StorageServer server)
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream()))
                using (var writer = new StreamWriter(client.GetStream()))
                {
                    writer.WriteLine(run(reader.ReadLine() ?? string.Empty, model, server));
                }
            }
        }

        private static int send(IPEndPoint control, string line)
        {
            using (var client = new TcpClient())
            {
                client.Connect(control);
                var writer = new StreamWriter(client.GetStream());
                writer.WriteLine(line);
                writer.Flush();
                string reply = new StreamReader(client.GetStream()).ReadToEnd();
                Console.Write(reply);
                return reply.StartsWith("error", StringComparison.Ordinal) ? 1 : 0;
            }
        }
    }
}

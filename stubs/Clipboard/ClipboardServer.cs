// Stand-in for the clipboard server that valranor:get_clipbrd_data_from_server (BlockSync.cs)
// fetches a drawing from: not the real server. Over TCP on 127.0.0.1 the client sends the ASCII
// command "ClipFetch" with no terminator; the server answers with the bytes of its drawing file and
// closes the connection, which ends the reply. Any other command, or a missing file, is answered by
// closing with nothing sent.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class ClipboardServer : TcpStub
    {
        public const string Command = "ClipFetch";
        private string _drawingFile;

        /// <summary>Listens on 127.0.0.1 (port 0: a free one) and serves the file, read anew for each fetch. Returns the port.</summary>
        public int Start(int port, string drawingFile)
        {
            _drawingFile = drawingFile;
            return Listen(port);
        }

        protected override void Serve(TcpClient connection)
        {
            Socket client = connection.Client;
            try
            {
                client.ReceiveTimeout = 5000;
                byte[] command = new byte[Command.Length];
                int read = 0, n;
                // Read until the command is whole, or what came cannot begin it.
                string text = "";
                while (text.Length < Command.Length && Command.StartsWith(text) && (n = client.Receive(command, read, command.Length - read, SocketFlags.None)) > 0)
                    text = Encoding.ASCII.GetString(command, 0, read += n);
                bool fetch = text == Command && File.Exists(_drawingFile);
                Console.WriteLine("\"" + text + "\" -> " + (fetch ? new FileInfo(_drawingFile).Length + " bytes" : "nothing"));
                if (fetch)
                    client.Send(File.ReadAllBytes(_drawingFile));
                client.Shutdown(SocketShutdown.Send);
            }
            catch (Exception e)
            {
                Console.WriteLine("; " + e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>Clipboard.exe port drawingfile: serves until the process is ended.</summary>
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Clipboard.exe port drawingfile");
                Environment.Exit(2);
            }
            ClipboardServer server = new ClipboardServer();
            server.Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("Clipboard listening on 127.0.0.1:" + server.Port + ", serving " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

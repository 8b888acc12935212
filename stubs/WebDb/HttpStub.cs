// A small HTTP/1.1 server on 127.0.0.1 for the stand-in services (WebDb here, Ocr by reference):
// one request per connection, a Content-Length body (none if absent, as Mono's HttpWebRequest sends
// a bodiless POST), "Expect: 100-continue" answered, any method case accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Stubs
{
    public class HttpRequest
    {
        public string Method;
        /// <summary>The request target as sent: path and query, not unescaped.</summary>
        public string Target;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body;
    }

    public abstract class HttpStub : TcpStub
    {
        /// <summary>Listens on 127.0.0.1; port 0 takes a free one. Returns the port.</summary>
        public int Start(int port = 0)
        {
            return Listen(port);
        }

        /// <summary>The status code and the body of the answer to a request.</summary>
        protected abstract int Answer(HttpRequest request, out string contentType, out byte[] body);

        protected override void Serve(TcpClient client)
        {
            try
            {
                client.ReceiveTimeout = 10000;
                NetworkStream stream = client.GetStream();
                HttpRequest request = new HttpRequest();
                string[] start = ReadLine(stream).Split(' ');
                if (start.Length != 3)
                    return;
                request.Method = start[0];
                request.Target = start[1];
                for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                        request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                string value;
                if (request.Headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                int length = request.Headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0;
                request.Body = new byte[length];
                for (int read = 0, n; read < length; read += n)
                    if ((n = stream.Read(request.Body, read, length - read)) == 0)
                        throw new EndOfStreamException();
                string contentType;
                byte[] body;
                int status = Answer(request, out contentType, out body);
                string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 401 ? " Unauthorized" : status == 404 ? " Not Found" : " Bad Request") + "\r\nContent-Type: " + contentType +
                    "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                Write(stream, Encoding.ASCII.GetBytes(head));
                Write(stream, body);
            }
            catch (Exception e)
            {
                Console.WriteLine("; " + e.GetType().Name + ": " + e.Message);
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0 || line.Length > 65536)
                    throw new EndOfStreamException();
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}

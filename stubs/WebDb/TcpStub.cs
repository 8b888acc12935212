// A small TCP server on 127.0.0.1 for the stand-in services (the HTTP ones, and Clipboard by
// reference): each connection is served on the thread pool and closed when served.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs
{
    public abstract class TcpStub
    {
        private TcpListener _listener;

        public int Port { get; private set; }

        /// <summary>Listens on 127.0.0.1; port 0 takes a free one. Returns the port.</summary>
        protected int Listen(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start(_listener);
            return Port;
        }

        public void Stop()
        {
            if (_listener != null)
                _listener.Stop();
            _listener = null;
        }

        /// <summary>Serves one connection; it is closed afterwards.</summary>
        protected abstract void Serve(TcpClient client);

        private void Accept(object listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = ((TcpListener)listener).AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(state =>
                {
                    using (TcpClient served = (TcpClient)state)
                        Serve(served);
                }, client);
            }
        }
    }
}

/*
 * Accepts TCP connections on the loopback address at the configured port and passes each one to
 * the request handler. The constructor binds, starts listening and launches a thread running
 * Listen. Listen repeatedly starts one asynchronous accept through BeginClient, then waits until
 * that accept completes or Stop signals. Each accepted socket is wrapped in a SocketRequest and
 * passed to RequestExtensions.ProcessRequest, then closed. Stop clears the flag, signals, joins
 * the thread and closes the socket, and Dispose calls Stop only while listening.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal sealed class TcpRequestListener : IDisposable
    {
        private readonly Socket _listener;
        private readonly Thread _listenerThread;
        /// <summary>
        /// Set only by Stop to release the WaitAny in Listen. It is never reset, so a stopped
        /// instance cannot listen again.
        /// </summary>
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private readonly IRequestHandler _handler;
        private readonly HttpHostOptions _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpRequestListener"/> class.
        /// </summary>
        public TcpRequestListener(IRequestHandler handler, HttpHostOptions settings)
        {
            _handler = handler ?? throw new ArgumentNullException(StringResolver.GetString(58737));
            _settings = settings ?? throw new ArgumentNullException(StringResolver.GetString(58691));
            _listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Binding to IPAddress.Loopback limits callers to the same machine.
            _listener.Bind(new IPEndPoint(IPAddress.Loopback, settings.Port));

            if (IsListening)
            {
                throw new InvalidOperationException(StringResolver.GetString(58665));
            }

            _listener.Listen(int.MaxValue);
            IsListening = true;
            // The thread takes the creating thread's cultures, so culture-sensitive work on it
            // matches the caller's.
            _listenerThread = new Thread(Listen)
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture
            };
            _listenerThread.Start();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance listening.
        /// </summary>
        /// <value><c>true</c> if this instance is listening; otherwise, <c>false</c>.</value>
        private Boolean IsListening
        {
            get;
            set;
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            IsListening = false;
            _stop.Set();
            _listenerThread.Join();

            _listener.Close();
        }

        /// <summary>
        /// Listens this instance.
        /// </summary>
        private void Listen()
        {
            while (IsListening)
            {
                var waitHandle = BeginClient();
                // Index 0 is _stop, so a stop request ends the loop even while an accept is still
                // pending. Otherwise the finished accept lets the loop start the next one.
                if (WaitHandle.WaitAny(new WaitHandle[] { _stop, waitHandle })==0)
                {
                    return;
                }
            }
            
        }

        /// <summary>
        /// Begins the client.
        /// </summary>
        public WaitHandle BeginClient()
        {
            var completedSignal = new ManualResetEvent(false);
            var acceptArgs = new SocketAsyncEventArgs();
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUICulture = Thread.CurrentThread.CurrentUICulture;
            EventHandler<SocketAsyncEventArgs> onAccepted = (sender, args) =>
            {
                // The completion callback can run on a pool thread, so the captured cultures are
                // applied before any work.
                Thread.CurrentThread.CurrentCulture = currentCulture;
                Thread.CurrentThread.CurrentUICulture = currentUICulture;
                // The signal is set before processing, so Listen can begin the next accept while
                // this request is still being handled.
                completedSignal.Set();
                if (acceptArgs.AcceptSocket.IsBound)
                {
                    ProcessRequest(acceptArgs.AcceptSocket);
                }
            };
            acceptArgs.Completed += onAccepted;
            // AcceptAsync returns false when the accept finished synchronously, and Completed is
            // then not raised. The handler is therefore called directly on the listener thread,
            // which processes the request before accepting again.
            if (!_listener.AcceptAsync(acceptArgs))
            {
                onAccepted(_listener, acceptArgs);
            }
            return completedSignal;
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <param name="context">The context.</param>
        public void ProcessRequest(object context)
        {
            var request = new SocketRequest((Socket)context);
            RequestExtensions.ProcessRequest(request, _handler, _settings);
            // The socket is closed after one request, so each connection serves exactly one
            // request.
            request.Close();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (IsListening)
            {
                Stop();
            }
        }

        private class SocketRequest : IPacketChannel
        {
            private readonly Socket _socket;

            private readonly InputStream _stream;

            public SocketRequest(Socket socket)
            {
                _socket = socket;
                // Reads go through the Read extension, which waits briefly and returns 0 rather
                // than throwing on no data or error.
                _stream = new InputStream(new ReadDelegate((x, y, z) => _socket.Read(x, y, z)));
            }

            public InputStream Receive()
            {
                return _stream;
            }

            public void Send(byte[] packet)
            {
                _socket.Send(packet);
            }

            public void Close()
            {
                _socket.Close();
            }
        }
    }
}

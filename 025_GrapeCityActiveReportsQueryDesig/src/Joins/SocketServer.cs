/*
 * A loopback TCP server that passes each accepted connection to the request router. The
 * constructor binds and listens, then starts a thread that repeatedly begins an asynchronous
 * accept and waits for either that accept or the stop event. Each accepted socket is wrapped as a
 * packet channel, run through the ProcessRequest extension, and then closed. Stop clears the
 * running flag, signals the event, joins the accept thread and closes the listener, in that order.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal sealed class SocketServer : IDisposable
{
    private readonly Socket listener;
    private readonly Thread acceptThread;
    private readonly ManualResetEvent stopEvent = new ManualResetEvent(initialState: false);
    private readonly Expressions.IRequestHandler router;
    private readonly HttpHostOptions options;
    private bool running;

    private bool IsRunning
    {
        get
        {
            return running;
        }
        set
        {
            running = value;
        }
    }

    public SocketServer(Expressions.IRequestHandler handler, HttpHostOptions settings)
    {
        router = handler ?? throw new ArgumentNullException("handler");
        options = settings ?? throw new ArgumentNullException("settings");
        listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // Binding to IPAddress.Loopback lets only local clients connect, on the port taken from
        // the options.
        listener.Bind(new IPEndPoint(IPAddress.Loopback, settings.Port));
        if (IsRunning)
        {
            throw new InvalidOperationException("Server is already started!");
        }
        // A backlog of int.MaxValue asks the system for the longest pending-connection queue it
        // allows.
        listener.Listen(int.MaxValue);
        IsRunning = true;
        // The accept thread takes the creating thread's cultures, so culture-dependent formatting
        // matches across threads.
        acceptThread = new Thread(AcceptLoop)
        {
            CurrentCulture = Thread.CurrentThread.CurrentCulture,
            CurrentUICulture = Thread.CurrentThread.CurrentUICulture
        };
        acceptThread.Start();
    }

    public void Stop()
    {
        IsRunning = false;
        stopEvent.Set();
        // Setting stopEvent wakes WaitAny with index 0, so the join returns and the listener is
        // closed only after the loop has ended.
        acceptThread.Join();
        listener.Close();
    }

    private void AcceptLoop()
    {
        while (IsRunning)
        {
            WaitHandle client = BeginClient();
            // Index 0 is stopEvent, so a stop breaks the loop, while a signalled accept handle
            // moves on to the next accept.
            if (WaitHandle.WaitAny(new WaitHandle[2] { stopEvent, client }) == 0)
            {
                break;
            }
        }
    }

    public WaitHandle BeginClient()
    {
        ManualResetEvent completed = new ManualResetEvent(initialState: false);
        SocketAsyncEventArgs args = new SocketAsyncEventArgs();
        CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
        CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
        // The handler may run on a pool thread, so it first applies the cultures captured here.
        EventHandler<SocketAsyncEventArgs> onAccepted = delegate(object sender, SocketAsyncEventArgs eventArgs)
        {
            Thread.CurrentThread.CurrentCulture = currentCulture;
            Thread.CurrentThread.CurrentUICulture = currentUICulture;
            // completed is set before the request is processed, so the accept loop can begin the
            // next accept while this connection is still being served.
            completed.Set();
            // A failed or unbound accept is dropped without processing.
            if (args.SocketError == SocketError.Success && args.AcceptSocket != null && args.AcceptSocket.IsBound)
            {
                ProcessRequest(args.AcceptSocket);
            }
        };
        args.Completed += onAccepted;
        // AcceptAsync returns false when it completed synchronously, and Completed is then not
        // raised, so the handler is called directly on the accept thread.
        if (!listener.AcceptAsync(args))
        {
            onAccepted(listener, args);
        }
        return completed;
    }

    /// <summary>
    /// Each connection serves one request, after which its socket is closed.
    /// </summary>
    public void ProcessRequest(object socket)
    {
        SocketRequestContext request = new SocketRequestContext((Socket)socket);
        request.ProcessRequest(router, options);
        request.Close();
    }

    /// <summary>
    /// Stop runs only while the server is running, so Dispose after Stop does nothing.
    /// </summary>
    public void Dispose()
    {
        if (IsRunning)
        {
            Stop();
        }
    }

    /// <summary>
    /// Adapts a socket to IPacketChannel: Receive returns a single InputStream that reads through
    /// SocketExtensions.Read, Send writes raw bytes, and Close closes the socket.
    /// </summary>
    private class SocketRequestContext : IPacketChannel
    {
        private readonly Socket socket;
        private readonly InputStream reader;

        public SocketRequestContext(Socket socket)
        {
            this.socket = socket;
            reader = new InputStream(new ReadDelegate(delegate(byte[] buffer, int offset, int size)
            {
                return socket.Read(buffer, offset, size);
            }));
        }

        public InputStream Receive()
        {
            return reader;
        }

        public void Send(byte[] data)
        {
            socket.Send(data);
        }

        public void Close()
        {
            socket.Close();
        }
    }
}

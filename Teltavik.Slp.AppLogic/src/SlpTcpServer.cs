/*
 * Runs a TCP server for scales: a background thread posts one asynchronous accept at a time, and
 * each accepted connection is then served to its end inside AcceptCallback by repeatedly calling
 * the overridable ProcessReceivedDatas. Every live connection is a StateObject in connectedSocks,
 * guarded by a Monitor on that list and counted by sockCount. An hourly timer closes sessions idle
 * for over 50 minutes, and RemoveSocket is the single path that unlists and closes a session.
 * Start must run before Stop, since it sets the log paths, the listener thread and the timer that
 * Stop uses. The class also reference-counts master, product and sales transaction databases
 * through SlpApp.theApp, and writes text or hex-dump logs, which are trimmed by size or by age.
 */
using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Collections;
using System.Threading;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// TCP/IP OPEN socket server .
    /// </summary>

    public class StateObject
    {   // コーリングバック関数で使用
        /// <summary>
        /// Null once RemoveSocket has closed the socket; CheckSockets drops list entries whose
        /// socket is already null.
        /// </summary>
        public Socket workSocket = null; // ソケット
        /// <summary>
        /// Set on accept and after every completed receive in Read; CheckSockets measures idle time
        /// from it.
        /// </summary>
        public DateTime TimeStamp;      // Last Receive Time
        public string sLogFileName;     // Event logのファイル名
        public int nSequenceNo = 0;     // Number sequence for Astra
        public int nRcvSequenceNo = 0;  // Number sequence for Astra received data
        // • "Header" - fixed length (16 bytes) for comms-sent data
        public const int HeaderSize = 16;
        /// <summary>
        /// Reused for each message of the session; AcceptCallback zeroes it after every
        /// ProcessReceivedDatas call.
        /// </summary>
        public byte[] header = new byte[HeaderSize];
        // • "SubHeader" is only for Scale ID = 1 @2016-02-05
        //    for large amount of data
        //    the subheader is exist at the beginning of the session follwing
        //    the normal header(16 byte)
        public int nModel = 7; //default
        /// <summary>
        /// In department database mode, GetDbId looks up the database definition by this value; -1
        /// until a subclass sets it.
        /// </summary>
        public int nScaleId = -1;       // CODE = 1 on Sales Transaction Request. 
        /// <summary>
        /// Passed on to AddRefForSTranDbId when the sales transaction database is opened.
        /// </summary>
        public int nMsgNo = -1;         // sub message number.this number is intended for multi Sales Transaction Request
        public byte nRequestType = (byte)RequestType.RequestNone;
    };
    /// <summary>
    /// ASYNCHRONOUS SOCKET SERVER OPEN 
    /// </summary>
    /// 

    //#SQ005
    public class SlpTcpServer
    {
        /// <summary>
        /// Target of LogEvent(SlpScaleLog, string); while it is null or empty that overload writes
        /// nothing.
        /// </summary>
        public string m_sLogFileName = "";  // Event logのファイル名
        /// <summary>
        /// Set by Start; used by LogErrEvent when no application event log exists, and by
        /// CompactErrLogFile.
        /// </summary>
        public string m_sErrLogFileName = "";  // Event logのファイル名
        public string m_sLogFilePath;       // Event logの保存先ディレクトリーのパス
        /// <summary>
        /// Gates every LogEvent overload and the size compaction in RemoveSocket; LogErrEvent does
        /// not check it.
        /// </summary>
        public bool m_bIsLogOn = true;      // Event logに記録/記録しない
        /// <summary>
        /// CompactErrLogFile overwrites this with 7 before trimming the error log.
        /// </summary>
        public int m_nLogKeepDays = 5;      // Event logの保存日数

        protected int portNumber;
        protected int maxSockets;
        /// <summary>
        /// Incremented for every accepted socket, including ones rejected for capacity, and
        /// decremented each time an entry leaves connectedSocks, so it follows the list size.
        /// </summary>
        protected int sockCount;

        /// <summary>
        /// The listener waits on this until AcceptCallback sets it, so at most one BeginAccept is
        /// pending at a time.
        /// </summary>
        private ManualResetEvent eventCommand = new ManualResetEvent(false);
        /// <summary>
        /// numThreads is 1, so there is a single listener thread, stored at index 0.
        /// </summary>
        private Thread[] serverThread = new Thread[numThreads];

        /// <summary>
        /// Signalled when the listener thread fails or is found dead; Stop waits on each of these.
        /// </summary>
        private AutoResetEvent[] threadEnd = new AutoResetEvent[numThreads];
        /// <summary>
        /// Idle limit in minutes that CheckSockets applies to each session.
        /// </summary>
        protected const int timeoutMinutes = 50;

        private const int numThreads = 1;
        private Timer lostTimer;
        private bool ShuttingDown = false;

        /// <summary>
        /// Used as both the first delay and the period, so CheckSockets first runs one hour after
        /// Start and then hourly.
        /// </summary>
        private const int timerTimeout = 3600000;           // 1 hour timer
        /// <summary>
        /// Serves as both the listen backlog and the connection limit (maxSockets).
        /// </summary>
        private const int maxClients = 100;
        private string m_sSesLogFilePath = "";

        //#define_0.9.2
        public SlpClient m_SlpClient;       // for DDA over TCP core socket connection

        /// <summary>
        /// Holds the StateObject of each accepted connection; every add and remove happens under
        /// Monitor on this list.
        /// </summary>
        protected ArrayList connectedSocks;

        public
        SlpTcpServer(int port)
        {
            // Only stored here; binding happens on the listener thread in StartListening.
            portNumber = port;

            maxSockets = maxClients;
            connectedSocks = new ArrayList(maxSockets);

        }

        public void
        Start()
        {
            // All log paths hang off the application work directory, so logging to the session or
            // error files works only after Start.
            m_sLogFilePath = SlpApp.theApp.m_sWorkDirectory + @"\SLogs";
            m_sErrLogFileName = m_sLogFilePath + @"\TcpScalesErrorHistory.txt";
            m_sSesLogFilePath = Path.Combine(m_sLogFilePath, "SessionLog.txt");
            // Runs before the directory check; a missing file makes CompactLogFile return at once.
            CompactLogFile(m_sSesLogFilePath);
            if (!Directory.Exists(m_sLogFilePath))
            {
                Directory.CreateDirectory(m_sLogFilePath);
            }

            ThreadStart myThreadDelegate;
            TimerCallback delegateTimer;

            for (int x = 0; x < numThreads; x++)
            {
                threadEnd[x] = new AutoResetEvent(false);
            }

            // A background thread, so it does not keep the process alive on exit.
            myThreadDelegate = new ThreadStart(StartListening);
            serverThread[0] = new Thread(myThreadDelegate);
            serverThread[0].IsBackground = true;
            serverThread[0].Start();

            delegateTimer = new TimerCallback(CheckSockets);
            // Periodic idle check; Stop disposes this timer.
            lostTimer = new Timer(delegateTimer, null, timerTimeout, timerTimeout);
        }

        private void
        CheckSockets(object eventState)
        {
            // Disable timer
            lostTimer.Change(Timeout.Infinite, Timeout.Infinite);

            try
            {
                // Walks backwards so removing an entry does not shift the indices still to be
                // visited.
                for (int i = connectedSocks.Count - 1; i >= 0; i--)
                {
                    StateObject aState = (StateObject)connectedSocks[i];

                    // The Contains check under the lock stops a double decrement when RemoveSocket
                    // has already removed the same entry on another thread.
                    if (aState.workSocket == null)
                    {
                        Monitor.Enter(connectedSocks);
                        if (connectedSocks.Contains(aState))
                        {
                            connectedSocks.Remove(aState);
                            Interlocked.Decrement(ref sockCount);
                        }
                        Monitor.Exit(connectedSocks);
                    }
                    else
                    {
                        // Example: last receive at 10:00 and a check at 10:51 gives 51 minutes,
                        // which is over 50, so the session is closed.
                        TimeSpan stamp = DateTime.Now - aState.TimeStamp;

                        if (stamp.TotalMinutes > timeoutMinutes)
                        {
                            // no traffic for a while so close socket
                            RemoveSocket(aState);
                        }
                    }
                }
            }
            catch (Exception exn)
            {
                // Errors are only logged; the finally block re-arms the timer either way.
                LogErrEvent(SlpScaleLog.LogError, "CheckSockets error : " + exn.Message);
            }
            finally
            {
                // Re-enable timer
                lostTimer.Change(timerTimeout, timerTimeout);
            }
        }

        public void
        Stop()
        {

            // Disposed first so CheckSockets cannot run while the server shuts down.
            lostTimer.Dispose();
            lostTimer = null;

            for (int x = 0; x < numThreads; x++)
            {
                // If the listener has already ended, its event is set here so the wait below
                // returns at once.
                if (serverThread[x].IsAlive == false)
                {
                    // If for some reason this thread was aborted
                    threadEnd[x].Set();
                }
            }

            // Set before the loopback connection below, so the listener sees it when that accept
            // wakes it.
            ShuttingDown = true;

            // Connecting to the server's own port completes the pending BeginAccept;
            // AcceptCallback sets eventCommand, and the listener loop then exits on ShuttingDown.
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
                         ProtocolType.Tcp);
            IPEndPoint ep = new IPEndPoint(IPAddress.Loopback, portNumber);
            sock.Connect(ep);

            for (int x = 0; x < numThreads; x++)
            {
                // Waits up to 5000 ms per thread. On a normal loop exit the listener does not set
                // its event, so this returns after the timeout.
                threadEnd[x].WaitOne(5000, false);
            }
            sock.Close();
            sock = null;

            // The client's database and connection are closed last, after the listener has been
            // told to stop.
            if (m_SlpClient != null)
            {
                m_SlpClient.CloseDb();	// #0.9.3
                m_SlpClient.Shutdown();
            }
        }

        private void
        StartListening()
        {
            // Binds on all local IPv4 interfaces.
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, portNumber);
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
                          ProtocolType.Tcp);

            SlpApp.theApp.m_EventLog.LogMessage("Starting TCP server...");

            try
            {
                sock.Bind(ep);
                sock.Listen(maxClients);

                while (!ShuttingDown)
                {
                    // Reset before posting the accept, so a set left over from the previous
                    // callback cannot release the wait early.
                    eventCommand.Reset();
                    sock.BeginAccept(new AsyncCallback(AcceptCallback), sock);
                    // AcceptCallback sets the event before serving its client, so the next accept
                    // is posted while that session is still running.
                    eventCommand.WaitOne();
                }

                SlpApp.theApp.m_EventLog.LogMessage("Shutdown TCP server...");
            }
            catch (Exception e)
            {
                // Bind or listen failures end the thread; setting threadEnd lets Stop stop waiting
                // early.
                LogErrEvent(SlpScaleLog.LogError, "StartListening error : " + e.Message);
                threadEnd[0].Set();
            }
        }

        private void
        AcceptCallback(IAsyncResult ar)
        {
            // Set first so the listener can accept another client at once; this callback then
            // blocks on the session until it ends.
            eventCommand.Set();
            Socket MainSocket = (Socket)ar.AsyncState;
            StateObject aState = null;

            Socket workSocket = MainSocket.EndAccept(ar);
            aState = new StateObject();
            aState.workSocket = workSocket;
            aState.TimeStamp = DateTime.Now;

            try
            {
                // The socket is counted and listed before the capacity check, so RemoveSocket on
                // rejection undoes both. Example: with 100 sessions open, the next makes sockCount
                // 101, which is over 100, so it is closed and the count returns to 100.
                Interlocked.Increment(ref sockCount);
                Monitor.Enter(connectedSocks);
                connectedSocks.Add(aState);
                Monitor.Exit(connectedSocks);

                if (sockCount > maxSockets)
                {
                    // Reached max socket count so close
                    RemoveSocket(aState);
                    aState = null;
                    workSocket = null;
                    return;
                }

                // Goes to the session log file, which RemoveSocket pairs with a "Disconnected"
                // line.
                LogEvent(m_sSesLogFilePath, SlpScaleLog.LogNotify
              , "Connected from IP : " + ((IPEndPoint)(aState.workSocket.RemoteEndPoint)).Address.ToString());

                bool Continue = true;
                SlpTcpSvrErrCode nRet = SlpTcpSvrErrCode.OK;

                // One ProcessReceivedDatas call per iteration: NeedClose removes the session, NG
                // leaves the loop, and any other code clears the header and reads on.
                while (Continue)
                {
                    nRet = ProcessReceivedDatas(aState);
                    if (nRet == SlpTcpSvrErrCode.NeedClose)
                    {
                        RemoveSocket(aState);
                        break;
                    }

                    // Leaves without RemoveSocket; the entry stays listed until CheckSockets finds
                    // it idle past the limit.
                    if (nRet == SlpTcpSvrErrCode.NG)
                    {
                        break;
                    }

                    // Locks the state while the 16-byte header is zeroed, so the next message
                    // starts from a blank header.
                    lock (aState)
                    {
                        for (int i = 0; i < aState.header.Length; i++)
                        {
                            aState.header[i] = 0;
                        }
                    }
                }

            }
            catch (SocketException exc)
            {
                // Network-name-deleted, reset and abort are treated as ordinary disconnects and
                // not logged; the session is removed in every case.
                if (exc.ErrorCode != (int)WinsockError.WSAENETNAMEDELETED &&
                    exc.ErrorCode != (int)WinsockError.WSAECONNRESET &&
                    exc.ErrorCode != (int)WinsockError.WSAECONNABORTED)
                {
                    LogErrEvent(SlpScaleLog.LogError
                        , String.Format("AcceptCallback error: {0} code: {1}"
                            , exc.Message, exc.ErrorCode.ToString()));
                }
                RemoveSocket(aState);
            }
            catch (Exception exc)
            {
                LogErrEvent(SlpScaleLog.LogError, "AcceptCallback error: " + exc.Message);
                RemoveSocket(aState);
            }
        }

		/// <summary>
		/// Fills aRcvBuffer with exactly nLen bytes, issuing further receives for the rest after
		/// partial reads. Returns nLen on success, 0 on timeout or a zero-byte receive, and after
		/// an exception removes the session and returns the bytes read so far. Example: nLen 16,
		/// chunks of 10 then 6, returns 16.
		/// </summary>
		protected virtual Int32
		Read(ref StateObject state, byte[] aRcvBuffer,
					   Int32 nLen, Int32 timerOut)
		{
			Int32 nReceived = 0;
			Int32 nRet = 0;
			IAsyncResult result;
            Boolean complete = false;

            // Created once per call, so the timeout spans the whole read rather than each chunk.
            SlpTimer timer = new SlpTimer(timerOut);

			Socket workSocket = state.workSocket;

            try
            {
                while (nReceived < nLen)
                {
                    // Offset nReceived and count nLen - nReceived append each chunk after the
                    // bytes already read.
                    result = workSocket.BeginReceive(aRcvBuffer, nReceived, nLen - nReceived,
                                        SocketFlags.None, null, null);

                    complete = false;

                    while (!complete)
                    {
                        // Waits in 1000 ms slices so the timeout can be checked between slices
                        // while a receive is pending.
                        complete = result.AsyncWaitHandle.WaitOne(1000, true);

                        if (complete)
                        {
                            nRet = workSocket.EndReceive(result);
                            nReceived += nRet;
                            // Every completed chunk refreshes the idle stamp, so CheckSockets does
                            // not close an active session.
                            state.TimeStamp = DateTime.Now;

                            // A zero-byte completion means the peer closed the connection; it is
                            // logged and 0 is returned, discarding any partial count.
                            if (result.IsCompleted == true && nRet != 0)
                                continue;

                                LogEvent(SlpScaleLog.LogError, "Unexpected error receiving from scale.");
                                return 0;
                        }
                        else
                        {
                            if (timer.IsTimedOut())
                            {
                                LogEvent(SlpScaleLog.LogError, "Timer out during Receiving data from scale.");
                                return 0;
                            }
                        }
                    }
                }
            }
            catch (System.Net.Sockets.SocketException senderr)
            {
                // The session is removed before logging; execution then falls through to return
                // the partial count.
                RemoveSocket(state);
                if (senderr.ErrorCode != (int)WinsockError.WSAENETNAMEDELETED &&
                    senderr.ErrorCode != (int)WinsockError.WSAECONNRESET &&
                    senderr.ErrorCode != (int)WinsockError.WSAECONNABORTED)
                {
                    HandleException(senderr);
                }
            }
            catch (System.Exception senderr)
            {
                RemoveSocket(state);
                // ObjectDisposedException arises when the socket has already been closed, as
                // RemoveSocket does; it is not logged.
                if (senderr.GetType().FullName != "System.ObjectDisposedException")
                {
                    HandleException(senderr);
                }
            }
            return nReceived;
        }

        /// <summary>
        /// Base hooks for header reading; each returns 0 here.
        /// </summary>
        protected virtual Int32 ReceiveHeader(StateObject state, Int32 nReceiveTimeOut)
		{
			return 0;
		}

		protected virtual Int32 ReceiveSubHeader(StateObject state, Int32 nReceiveTimeOut)
		{
			return 0;
		}

		//#SQ005
        public virtual SlpTcpSvrErrCode ProcessReceivedDatas(StateObject state)
        {
            // The result drives the loop in AcceptCallback: NeedClose closes the session, NG ends
            // the loop, and other codes continue.
            return SlpTcpSvrErrCode.OK;
        }

        protected virtual Int32 OpenDataBase(StateObject state, Int32 nDb, bool bExportToText = false)
        {
            // Returns -1 without setup. Otherwise it returns the id from GetDbId and adds one
            // reference for the matching database kind; each call needs a CloseDataBase with the
            // same nDb and id. A -1 from GetDbId is returned unchanged.
            Int32 nDbId = 0;

            if (SlpApp.theApp.theSetup == null)
            {
                return -1;
            }

            nDbId = GetDbId(state, nDb);

            if (nDb == (int)ScaleRequestDb.SCALE_REQUEST_DB_MASTER)
            {
                SlpApp.theApp.AddRefForDbId(nDbId);
            }
            else if (nDb == (int)ScaleRequestDb.SCALE_REQUEST_DB_PRODUCT)
            {
                SlpApp.theApp.AddRefForProdDbId(nDbId);
            }
            else if (nDb == (int)ScaleRequestDb.SCALE_REQUEST_DB_STRAN)
            {
                if (!bExportToText)
                {
                    // Markers before and after the sales transaction open, logged only when not
                    // exporting to text.
                    SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]="
                    + ((System.Net.IPEndPoint)(state.workSocket.RemoteEndPoint)).Address.ToString()
                    + "  [Message]= 1-1.");
                }

                // The peer IP and the message number from the state go with the reference, so
                // state.workSocket must still be open here.
                SlpApp.theApp.AddRefForSTranDbId(nDbId,
                    ((System.Net.IPEndPoint)(state.workSocket.RemoteEndPoint)).Address.ToString(),
                    state.nMsgNo, bExportToText);

                if (!bExportToText)
                {
                    SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]="
                    + ((System.Net.IPEndPoint)(state.workSocket.RemoteEndPoint)).Address.ToString()
                    + "  [Message]= 1-6.");
                }
            }
            return nDbId;
        }
        #region AU#2 : 複数IPアドレスを選択した場合の障害の件
        private int GetDbId(StateObject state, int nDb)
        {
            // Department mode returns the id of the scale's database definition, or -1 if the
            // scale has none; any other mode returns 0.
            Int32 nDbId = 0;
            if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == Setup.SlpDbMode.slpDbModeDepartment)
            {
                Setup.SlpDbDef dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetDbDefForScale(state.nScaleId);
                if (dbDef != null)
                {
                    nDbId = dbDef.m_nId;
                }
                else
                {
                    nDbId = -1;
                }
            }
            return nDbId;
        }
        #endregion

        protected virtual SlpDb GetDatabase(int nDb, int nDbId)
        {
            // Looks up an already referenced database and takes no reference of its own; an
            // unknown nDb gives null.
            SlpDb theDb = null;
            if (nDb == (int)ScaleRequestDb.SCALE_REQUEST_DB_MASTER)
            {
                theDb = SlpApp.theApp.GetDbById(nDbId);
            }
            else if (nDb == (int)ScaleRequestDb.SCALE_REQUEST_DB_PRODUCT)
            {
                theDb = SlpApp.theApp.GetProdDbById(nDbId);
            }
            else if (nDb == (int)ScaleRequestDb.SCALE_REQUEST_DB_STRAN)
            {
                theDb = SlpApp.theApp.GetSTranDbById(nDbId);
            }
            return theDb;
        }

        protected virtual void CloseDataBase(int nDb, int nDbId)
        {
            // Mirror of OpenDataBase: drops one reference for the same database kind and id.
            if (nDb == (int)ScaleRequestDb.SCALE_REQUEST_DB_MASTER)
            {
                SlpApp.theApp.RemoveRefForDbId(nDbId);
            }
            else if (nDb == (int)ScaleRequestDb.SCALE_REQUEST_DB_PRODUCT)
            {
                SlpApp.theApp.RemoveRefForProdDbId(nDbId);
            }
            else if (nDb == (int)ScaleRequestDb.SCALE_REQUEST_DB_STRAN)
            {
                SlpApp.theApp.RemoveRefForSTranDbId(nDbId);
            }
        }

        protected void
        Send(Socket sock, byte[] byteData)
        {
            // Sends asynchronously and returns at once; an empty array is not sent, and send
            // failures reach only SendCallback.
            if (byteData.Length != 0)
            {
                sock.BeginSend(byteData,
                     0,
                     byteData.Length,
                     SocketFlags.None,
                      new AsyncCallback(SendCallback), (Socket)sock);
            }
        }

        protected void
        SendCallback(IAsyncResult ar)
        {
            // The socket passed as the state object in Send.
            Socket workSocket = (Socket)ar.AsyncState;

            try
            {
				int nSent = workSocket.EndSend(ar);

				// A non-positive byte count is logged as an error and not retried.
				if (nSent <= 0)
                {
					LogErrEvent(SlpScaleLog.LogError, String.Format("SendCallback : Send {0} bytes ",Convert.ToString(nSent)));
                }
            }
            catch (System.Net.Sockets.SocketException senderr)
            {
                // The same disconnect codes as in AcceptCallback are ignored; other socket errors
                // go to HandleException.
                if (senderr.ErrorCode != (int)WinsockError.WSAENETNAMEDELETED &&
                    senderr.ErrorCode != (int)WinsockError.WSAECONNRESET &&
                    senderr.ErrorCode != (int)WinsockError.WSAECONNABORTED)
                {
                    HandleException(senderr);
                }
            }
            catch (System.Exception senderr)
            {
                if (senderr.GetType().FullName != "System.ObjectDisposedException")
                {
                    HandleException(senderr);
                }
            }
        }

        protected virtual void
                RemoveSocket(StateObject state)
        {
            // Trims the session's comms log when logging is on, then removes the entry and
            // decrements the count under the lock, then closes the socket. A second call finds the
            // entry gone and the socket null, so it neither decrements again nor closes again.
            Socket workSocket = state.workSocket;

            try
            {
                if (m_bIsLogOn == true)
                {
                    CompactLogFile(state.sLogFileName);
                }

                Monitor.Enter(connectedSocks);
                if (connectedSocks.Contains(state))
                {
                    // The remote address is read while the socket is still open, before the Close
                    // below.
                    LogEvent(m_sSesLogFilePath, SlpScaleLog.LogNotify
                    , "Disconnected from IP : " + ((IPEndPoint)(state.workSocket.RemoteEndPoint)).Address.ToString());

                    connectedSocks.Remove(state);
                    Interlocked.Decrement(ref sockCount);
                }
                Monitor.Exit(connectedSocks);

                if (workSocket != null)
                {
                    workSocket.Close();
                    workSocket = null;
                    // Clearing the field is what lets CheckSockets and later RemoveSocket calls
                    // see the session as released; the following line only clears the local
                    // reference.
                    state.workSocket = null;
                    state = null;
                }
            }
            catch (Exception exp)
            {
                HandleException(exp);
            }
        }

        public bool IsAstraComms(int nModel)
        {
            // True for the AstraXT and BWB models, and for any model SlpUtils.IsChinaBc4000
            // accepts.
            return ((nModel == (int)SlpScaleModel.AstraXT) || (nModel == (int)SlpScaleModel.BWB) ||
                SlpUtils.IsChinaBc4000(nModel));
        }

        public void LogEvent(string sLogFileName, SlpScaleLog nEventId, byte[] aData, int nLen)
        {
            // Hex dump of a send or receive: a header line with the byte count, then 16 bytes per
            // row as hex pairs followed by their text, with bytes below 32 shown as '.'. Other
            // event ids and nLen <= 0 write nothing.
            if (m_bIsLogOn == false || sLogFileName == null || sLogFileName == "")
            {
                return;
            }

            DateTime timeStamp = DateTime.Now;
            int x;
            ASCIIEncoding aEncoding = new ASCIIEncoding();
            byte[] buffer = new byte[16];
            String disp;

            FileStream fileStr = null;
            StreamWriter streamWriter = null;

            if (nLen <= 0) return;

            switch (nEventId)
            {
                case SlpScaleLog.LogSend:
                    disp = String.Format("  Sent {0} bytes", nLen);
                    break;
                case SlpScaleLog.LogReceive:
                    disp = String.Format("  Received {0} bytes", nLen);
                    break;
                default:
                    return;
            }

            try
            {
                // lock(this) serialises every file writer and CompactLogFile within this instance.
                lock (this)
                {
                    fileStr = new FileStream(sLogFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                    streamWriter = new StreamWriter(fileStr);

                    streamWriter.WriteLine("");
                    streamWriter.WriteLine(timeStamp.ToString("G") + disp);

                    //Header
                    disp = "";
                    for (x = 0; x < nLen; x++)
                    {
                        disp = disp + " " + aData[x].ToString("x2");

                        if (aData[x] >= 32)
                        {
                            buffer[x % 16] = aData[x];
                        }
                        else
                        {
                            buffer[x % 16] = 46;//"."
                        }

                        // Example: 20 bytes give a full row after byte 15; the remaining 4 are
                        // written by the padding block below.
                        if ((x % 16) == 15)
                        {
                            streamWriter.WriteLine(disp + "  " + aEncoding.GetString(buffer));
                            disp = "";
                        }
                    }

                    // x equals nLen here. Each missing byte adds three spaces, so the text column
                    // of a short row lines up with full rows; for 20 bytes that is 12 × 3 spaces.
                    if ((x % 16) != 0)
                    {
                        int nRest = x % 16;

                        while ((x % 16) != 0)
                        {
                            disp += "   ";
                            x++;
                        }
                        // Only the first nRest buffer bytes are printed; the rest still hold the
                        // previous row.
                        streamWriter.WriteLine(disp + "  " + aEncoding.GetString(buffer, 0, nRest));
                    }

                    streamWriter.Close();
                    fileStr.Close();
                }
            }
            catch (Exception)
            {
                if (streamWriter != null) streamWriter.Close();
                if (fileStr != null) fileStr.Close();
            }
        }


        public void
       LogErrEvent(SlpScaleLog nEventId, string sMsg)
        {
            // Prefers the application event log. The file fallback is used only when that log is
            // null, the log directory exists and an error file name is set.
            if (SlpApp.theApp.m_EventLog != null)
            {
                SlpApp.theApp.m_EventLog.LogError(sMsg);
            }
            else
            {
                if (Directory.Exists(m_sLogFilePath) == false || m_sErrLogFileName == null || m_sErrLogFileName == "")
                { return; }

                DateTime timeStamp = DateTime.Now;

                FileStream fileStr = null;
                StreamWriter streamWriter = null;

                String disp;
                switch (nEventId)
                {
                    case SlpScaleLog.LogError:
                        disp = "  Error : ";
                        break;
                    case SlpScaleLog.LogNotify:
                        disp = "  ";
                        break;
                    default:
                        return;
                }

                try
                {
                    lock (this)
                    {
                        fileStr = new FileStream(m_sErrLogFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                        streamWriter = new StreamWriter(fileStr);

                        streamWriter.WriteLine("");
                        // Same entry shape as the LogEvent text overloads: a blank line, then the
                        // "G" timestamp, a two-space or "  Error : " marker, and the message. The
                        // private CompactLogFile relies on this shape.
                        streamWriter.WriteLine(timeStamp.ToString("G") + disp + sMsg);

                        streamWriter.Close();
                        fileStr.Close();
                    }
                }
                catch (Exception)
                {
                    if (streamWriter != null) streamWriter.Close();
                    if (fileStr != null) fileStr.Close();
                }
            }
        }



        public void
        LogEvent(string sLogFileName, SlpScaleLog nEventId, string sMsg)
        {
            // Writes one text entry to the given file; only LogError and LogNotify are written,
            // other ids are ignored.
            if (m_bIsLogOn == false || sLogFileName == null || sLogFileName == "")
                { return; }

            DateTime timeStamp = DateTime.Now;

            FileStream fileStr = null;
            StreamWriter streamWriter = null;

            String disp;
            switch (nEventId)
            {
                case SlpScaleLog.LogError:
                    disp = "  Error : ";
                    break;
                case SlpScaleLog.LogNotify:
                    disp = "  ";
                    break;
                default:
                    return;
            }

            try
            {
                lock (this)
                {
                    fileStr =  new FileStream(sLogFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                    streamWriter = new StreamWriter(fileStr);

                    streamWriter.WriteLine("");			
                    streamWriter.WriteLine(timeStamp.ToString("G") + disp + sMsg);

                    streamWriter.Close();
                    fileStr.Close();
                }
            }
            catch (Exception)
            {
                if (streamWriter != null) streamWriter.Close();
                if (fileStr != null) fileStr.Close();
            }
        }


        public void
        LogEvent(SlpScaleLog nEventId, string sMsg)
        {
            // Same as the overload above, but always writes to m_sLogFileName.
            if (m_bIsLogOn == false || m_sLogFileName == null || m_sLogFileName == "")
                { return; }

            DateTime timeStamp = DateTime.Now;

            FileStream fileStr = null;
            StreamWriter streamWriter = null;

             String disp;
            switch (nEventId)
            {
                case SlpScaleLog.LogError:
                    disp = "  Error : ";
                    break;
                case SlpScaleLog.LogNotify:
                    disp = "  ";
                    break;
                default:
                    return;
            }

            try
            {
                lock (this)
                {
                    fileStr = new FileStream(m_sLogFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                    streamWriter = new StreamWriter(fileStr);

                    streamWriter.WriteLine("");
                    streamWriter.WriteLine(timeStamp.ToString("G") + disp + sMsg);

                    streamWriter.Close();
                    fileStr.Close();
                }
            }
            catch (Exception)
            {
                if (streamWriter != null) streamWriter.Close();
                if (fileStr != null) fileStr.Close();
            }
        }


        //#0.9.3
        //EventLog save
        //#0.9.2
        public void
        LogUpdate(string sName, long nRecNo)
        {
            // Formats the resource text with the record name, the record number and the fixed user
            // "Administrator"; nothing is logged without an event log.
            if (SlpApp.theApp.m_EventLog != null)
            {
                string sMessage = ResourceManage.GetString("MsgLogUpdateRecord");

                sMessage = String.Format(sMessage, sName, nRecNo, "Administrator");

                SlpApp.theApp.m_EventLog.LogMessage(sMessage);
            }
        }

        //#0.9.3
        //EventLog save
        //#0.9.2
        public void
        LogAddition(string sName, long nRecNo)
        {
            // Same pattern as LogUpdate, with the add-record resource text.
            if (SlpApp.theApp.m_EventLog != null)
            {
                string sMessage = ResourceManage.GetString("MsgLogAddRecord");

                sMessage = String.Format(sMessage, sName, nRecNo, "Administrator");

                SlpApp.theApp.m_EventLog.LogMessage(sMessage);
            }
        }

        //#0.9.3
        //EventLog save
        //#0.9.2
        public void
        LogDeletion(string sName, long nRecNo)
        {
            // Same pattern as LogUpdate, with the delete-record resource text.
            if (SlpApp.theApp.m_EventLog != null)
            {
                string sMessage = ResourceManage.GetString("MsgLogDeleteRecord");

                sMessage = String.Format(sMessage, sName, nRecNo, "Administrator");

                SlpApp.theApp.m_EventLog.LogMessage(sMessage);
            }
        }

        //#0.9.3
        //EventLog save
        //#0.9.2
        public void
        HandleException(Exception theExcep)
        {
            // Without an application event log the exception is dropped.
            if (SlpApp.theApp.m_EventLog != null)
            {
                SlpApp.theApp.m_EventLog.LogException(theExcep);
            }
        }


        protected virtual Int32 GetScaleId(StateObject state, String sIpAddress)
        {
            // Base hook; returns -1 here.
            return -1;
        }
 
        public void CompactLogFile(string sLogFileName)
        {
            // Keeps only the last m_nMaxCommsLogSize kilobytes of the file, starting at its first
            // whole line. Example: a 1 KB setting on a 3000-byte file reads the last 1024 bytes,
            // skips the cut line and its line break, and rewrites the rest. A setting of 0 deletes
            // the file, and a smaller file is left as it is.
            lock (this)
            {
                FileStream sourceFile = null;
                try
                {
                    Int64 nMaxSize = SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize;
                    nMaxSize *= 1024;

                    // Capped so the later int casts and the buffer length stay within Int32.
                    if (nMaxSize > Int32.MaxValue)
                    {
                        nMaxSize = Int32.MaxValue - 1;
                    }

                    if (File.Exists(sLogFileName) == false)
                    {
                        return;
                    }

                    if (nMaxSize == 0)
                    {
                        // Just delete the file
                        File.Delete(sLogFileName);
                        return;
                    }

                    sourceFile = new FileStream(sLogFileName, FileMode.Open, FileAccess.Read, FileShare.None);

                    // A file already below the limit is closed and left untouched.
                    if (sourceFile.Length < nMaxSize)
                    {
                        sourceFile.Close();
                        return;
                    }


						sourceFile.Seek(-1 * nMaxSize, SeekOrigin.End);

						byte[] aBuf = new byte[nMaxSize];
						sourceFile.Read(aBuf, 0, (int)nMaxSize);
						sourceFile.Close();
						sourceFile = null;
						int istart = 0;

                    // Skips the printable remainder of the line cut by the seek, then the next
                    // loop skips CR, LF and other control bytes.
                    for (   ; 
                            istart < nMaxSize && aBuf[istart] >= 32; 
                            istart++
                    );

                    for (   ;
                            istart < nMaxSize && aBuf[istart] < 32; 
                            istart++
                        );


                    // If the tail holds no complete line, the whole file is deleted instead.
                    if (istart < nMaxSize)
                    {
                        // The tail goes to a .tmp file first, which then overwrites the original
                        // and is deleted.
                        sourceFile = new FileStream(sLogFileName + ".tmp",
                            FileMode.Create, FileAccess.Write, FileShare.None);
                        sourceFile.Write(aBuf, istart, (int)nMaxSize - istart);
                        sourceFile.Close();
                        sourceFile = null;

						File.Copy(sLogFileName + ".tmp", sLogFileName, true);
						File.Delete(sLogFileName + ".tmp");
                    }
                    else
                    {
                        File.Delete(sLogFileName);
                    }
                }
                catch (Exception e)
                {
                    HandleException(e);
                }
                finally
                {
                    if (sourceFile != null)
                    {
                        sourceFile.Close();
                    }
                }
            }
        }   

        public void CompactErrLogFile()
        {
            // Fixes the age limit at 7 days before trimming the error log by date.
            m_nLogKeepDays = 7;
            CompactLogFile(m_sErrLogFileName, m_nLogKeepDays);
        }  

        /// <summary>
        /// Keeps the first line as it is and then only the lines whose first tab-separated column,
        /// or for a line without tabs the timestamp before the first double space, is a date newer
        /// than today minus nKeepDays. Example: with 7 days on the 10th, lines
        /// dated the 4th through the 10th survive. Lines whose date cannot be parsed are dropped.
        /// </summary>
        private void CompactLogFile(string sFileName, int nKeepDays)
        {
            if ( File.Exists(sFileName) == false )
            { return; }

            FileStream srcFile = null;
            FileStream destFile = null;

            String SrcLine = "";
            bool bCompleted = false;
            bool bKept = false;
            StreamReader reader = null;
            StreamWriter writer = null;

            try
            {
                srcFile = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The trimmed copy is built in a .tmp file next to the source.
                destFile = new FileStream(sFileName + ".tmp", FileMode.Create, FileAccess.Write, FileShare.None);

                reader = new StreamReader(srcFile);
                writer = new StreamWriter(destFile);

                // The first line is copied without any date check.
                SrcLine = reader.ReadLine();
                writer.WriteLine(SrcLine);

                while ((SrcLine = reader.ReadLine()) != null)
                {
                    // LogErrEvent writes a blank line before each entry; the one after a kept entry stays.
                    if (SrcLine.Length == 0 && bKept)
                    {
                        writer.WriteLine(SrcLine);
                        continue;
                    }
                    // Reset before each non-blank line, so a blank line after a dropped entry is
                    // also dropped: an empty first column fails the date parse.
                    bKept = false;
                    string[] sCols = SrcLine.Split("\t".ToCharArray());

                    try
                    {
                        string sDate = sCols[0].ToString();
                        // Lines with no tab, such as "<G timestamp>  Error : msg" entries, take
                        // their date from the text before the first double space.
                        if (sCols.Length == 1 && SrcLine.IndexOf("  ") > 0)
                        {
                            sDate = SrcLine.Substring(0, SrcLine.IndexOf("  "));
                        }
                        DateTime dtCreated = Convert.ToDateTime(sDate);
                        // Both sides are cut to whole days, so only the calendar date decides.
                        dtCreated = dtCreated.Date;

                        DateTime dtNow = DateTime.Now;
                        dtNow = dtNow.Date;

                        if (dtCreated.CompareTo(dtNow.AddDays((0 - nKeepDays))) > 0)
                        {
                            writer.WriteLine(SrcLine);
                            bKept = true;
                        }
                    }
                    catch
                    {
                        ;
                    }
                }

                bCompleted = true;
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            finally
            {
                if (reader != null) reader.Close();
                if (srcFile != null) srcFile.Close();
                if (writer != null) writer.Close();
                if (destFile != null) destFile.Close();

                // Runs only after a complete pass, so the .tmp file replaces the original only
                // when every line was read.
                if (bCompleted)
                {
                    File.Copy(sFileName + ".tmp", sFileName, true);
                    File.Delete(sFileName + ".tmp");
                }
            }
        }

    }
}

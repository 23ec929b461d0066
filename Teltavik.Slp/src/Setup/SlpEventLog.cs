/*
 * Writes timestamped text lines to a log file, either directly on the caller's thread or through a
 * queue that a background thread drains once StartEventLog has run. The constructor picks the log
 * path under the configured log directory, or under the work directory's Logs folder, and for the
 * KeepDays type trims the oldest leading lines. Before each write, the code checks whether the
 * configured log directory has changed; if so, it moves the file name there. For the MaxSize type,
 * a file over 4 MiB is renamed to .bak before appending. Empty trigger files for service control
 * are written beside the logs, and a nested helper turns an exception chain into a detailed report
 * using reflection.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.Setup
{
    public class SlpEventLog
    {
        /// <summary>
        /// Every Log* method returns early while this is false, and the parameterless constructor
        /// leaves it false. Service trigger files are still written in that state, but their log
        /// line is not.
        /// </summary>
        public bool m_bIsEnabled;
        /// <summary>
        /// Full path of the active log file; it is replaced when the configured log directory
        /// changes, and it is also the object the file writes lock on.
        /// </summary>
        public string m_sLogFileName = "";
        /// <summary>
        /// Number of days of entries CompactLogFile keeps; the constructor overwrites the default
        /// of 30.
        /// </summary>
        public int m_nKeepDays = 30;
        /// <summary>
        /// Pending lines, filled by InsertMsg while the background thread runs and drained by
        /// FlushMesageQueue; both sides lock on the queue itself.
        /// </summary>
        private Queue m_MessageQueue = new Queue();
        private Thread m_threadEventLog;
        private bool m_bIsRunning;

        /// <summary>
        /// Set once per queued message so the background thread wakes to flush; as an
        /// AutoResetEvent, several Sets before the thread wakes collapse into one wake-up, and one
        /// flush drains them all.
        /// </summary>
        private AutoResetEvent m_eventTrigger = new AutoResetEvent(false);
        /// <summary>
        /// Tells the background thread to flush one last time and leave its loop.
        /// </summary>
        private AutoResetEvent m_eventShutdown = new AutoResetEvent(false);
        /// <summary>
        /// Signalled by the background thread after its final flush so StopEventLog can wait for
        /// it.
        /// </summary>
        private AutoResetEvent m_eventDone = new AutoResetEvent(false);
        public SlpLogKeepType m_LogKeepType;
        /// <summary>
        /// 4 * 1024 * 1024 bytes; LogSizeRotation rotates only when the file length is strictly
        /// greater than this.
        /// </summary>
        public const long LogMaxSize = 4194304;

        /// <summary>
        /// Trigger file names, each appended to the Logs directory path by RequestServiceControl.
        /// </summary>
        public string ServiceStopTrigger = "StopTrigger";
        public string ServiceStartTrigger = "StartTrigger";
        public string ServiceServerHostTrigger = "ServerHostTrigger";
        public SlpEventLog()
        {
            m_bIsEnabled = false;
        }

        /// <summary>
        /// Uses the KeepDays type, so the file is compacted at construction.
        /// </summary>
        public SlpEventLog(string sFileName, int nKeepDays)
           : this(sFileName, nKeepDays, SlpLogKeepType.KeepDays)
        {
        }

        public SlpEventLog(string sFileName, int nKeepDays, SlpLogKeepType nLogKeepType)
        {
            // Starts true so that both the lite version and any failure while resolving the
            // configured directory fall through to the work directory's Logs folder.
            bool IsException = true;

            SlpApp.theApp.IsLiteVersion();

            if (SlpApp.theApp.m_bIsLiteVersion == false)
            {
                try
                {
                    //add check directory for Log
                    if (System.IO.Directory.Exists(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir) == false)
                    {
                        System.IO.Directory.CreateDirectory(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir);
                    }
                    // For example, a log directory C:\Log and the name Event.log give
                    // C:\Log\Event.log.
                    m_sLogFileName = SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir + Path.DirectorySeparatorChar.ToString() + sFileName;
                    IsException = false;
                }
                catch (System.Exception)
                {
                }
            }

            // アクセス拒否等例外発生時
            if (true == IsException)
            {
                // This fallback sits outside any try, so a failure to create the folder here
                // leaves the constructor with an exception.
                if (System.IO.Directory.Exists(SlpApp.theApp.m_sWorkDirectory + "\\Logs") == false)
                {
                    System.IO.Directory.CreateDirectory(SlpApp.theApp.m_sWorkDirectory + "\\Logs");
                }

                m_sLogFileName = SlpApp.theApp.m_sWorkDirectory + "\\Logs\\" + sFileName;
            }

            m_nKeepDays = nKeepDays;
            // Logging is enabled whichever directory was chosen.
            m_bIsEnabled = true;

            m_LogKeepType = nLogKeepType;
            if (m_LogKeepType == SlpLogKeepType.KeepDays)
            {
                // The result is ignored; CompactLogFile returns true in every case.
                CompactLogFile();
            }
        }

        /// <summary>
        /// Calling this again while running does nothing. Until it runs, InsertMsg writes each line
        /// directly on the calling thread.
        /// </summary>
        public void StartEventLog()
        {
            if (m_bIsRunning)
            {
                return;
            }

            // Clears signals left over from an earlier run, so the new thread neither exits at
            // once nor is reported done too early.
            m_eventDone.Reset();
            m_eventTrigger.Reset();
            m_eventShutdown.Reset();

            m_threadEventLog = new Thread(new ThreadStart(EventLogThread));
            m_threadEventLog.Start();

            // Set only after the thread has started, so InsertMsg begins queueing from this point
            // on.
            m_bIsRunning = true;
        }

        /// <summary>
        /// Waits at most 5 seconds for the final flush, then clears the running flag whether or not
        /// the thread has finished. Later messages are written directly again.
        /// </summary>
        public void StopEventLog()
        {
            if (!m_bIsRunning)
            {
                return;
            }

            m_eventShutdown.Set();
            m_eventDone.WaitOne(5000, true);

            m_bIsRunning = false;
        }

        /// <summary>
        /// Scans lines until the first one whose timestamp lies within the keep period. If any
        /// older timestamped line came before it, that line and everything after it are copied to a
        /// .Tmp file, which then replaces the log. Example: with 30 days kept on day 100, lines
        /// stamped day 50, 60 and 75 mark the file as not compacted. Day 75 is at or after the
        /// day-70 limit, so the output starts at the day-75 line. If every stamped line is older,
        /// no .Tmp is written and the log is simply deleted. A missing or locked file only sets
        /// bNoException false, so nothing is removed.
        /// </summary>
        public bool CompactLogFile()
        {
            string sTmpFileName = m_sLogFileName + ".Tmp";
            FileStream FStreamIn = null;
            BufferedStream BStream = null;
            StreamReader SReader = null;
            FileStream FStreamOut = null;
            StreamWriter SWriter = null;
            string sTmpMsg = "";
            bool bIsAlreadyCompacted = true;
            bool bNoException = true;

            if (m_LogKeepType != SlpLogKeepType.KeepDays)
            {
                return true;
            }
            lock (m_sLogFileName)
            {
                // 不要な ファイルを削除しておく
                try
                {
                    // A stale .Tmp must not survive: when all lines are old no new .Tmp is
                    // written, and an old one would otherwise be moved over the log below.
                    File.Delete(sTmpFileName);
                }
                catch (System.Exception)
                {
                    // nothingtodo
                }

                try
                {
                    string sTimeStamp;
                    int n;
                    bool bPassCompact = false;
                    System.TimeSpan CompactPeriod = TimeSpan.FromDays(m_nKeepDays);
                    DateTime LogTime;

                    // Entries stamped before this moment are dropped.
                    System.DateTime LimitationTimeInLog = System.DateTime.Now - CompactPeriod;

                    // Opened without sharing, so no writer can append while the cut point is being
                    // found.
                    FStreamIn = new FileStream(m_sLogFileName
                                                , System.IO.FileMode.Open
                                                , System.IO.FileAccess.Read
                                                , System.IO.FileShare.None);
                    BStream = new BufferedStream(FStreamIn);
                    SReader = new StreamReader(BStream);

                    while ((bPassCompact == false) && (SReader.Peek() > -1))
                    {
                        sTmpMsg = SReader.ReadLine();
                        n = sTmpMsg.IndexOf("|");
                        // Only text of seven or more characters before the first '|' is treated as
                        // a timestamp; other lines change neither flag and are copied only if they
                        // follow the cut point.
                        if (n > 6)
                        {
                            sTimeStamp = sTmpMsg.Substring(0, n);
                            try
                            {
                                LogTime = System.DateTime.Parse(sTimeStamp);
                            }
                            catch (System.Exception)
                            {
                                // An unparsable stamp counts as older than any limit, so it marks
                                // the file for compaction and is dropped when a later line passes.
                                LogTime = System.DateTime.MinValue;
                            }
                            if (LogTime >= LimitationTimeInLog)
                            {
                                bPassCompact = true;
                            }
                            else
                            {
                                bIsAlreadyCompacted = false;
                            }
                        }
                    }
                    // bPassCompact true with bIsAlreadyCompacted still true means the very first
                    // stamped line was recent, so the file is left as it is.
                    if ((bPassCompact == true) && (bIsAlreadyCompacted == false))
                    {
                        // コンパクト処理
                        FStreamOut = new FileStream(sTmpFileName
                                                            , System.IO.FileMode.Create
                                                            , System.IO.FileAccess.Write
                                                            , System.IO.FileShare.None);
                        SWriter = new StreamWriter(FStreamOut, Encoding.UTF8);

                        // The loop exits right after reading the first line in period, so sTmpMsg
                        // holds it; ReadToEnd then copies the rest unchanged.
                        SWriter.WriteLine(sTmpMsg);
                        SWriter.Write(SReader.ReadToEnd());
                    }
                }
                catch (System.Exception)
                {
                    bNoException = false;
                }
                finally
                {
                    // Readers are closed before the writer so the original file is released before
                    // it is deleted below.
                    if (SReader != null)
                    {
                        SReader.Close();
                    }
                    if (BStream != null)
                    {
                        BStream.Close();
                    }
                    if (FStreamIn != null)
                    {
                        FStreamIn.Close();
                    }
                    if (SWriter != null)
                    {
                        SWriter.Close();
                    }
                    if (FStreamOut != null)
                    {
                        FStreamOut.Close();
                    }
                }

                try
                {
                    // The original is replaced only after a read that ended without an exception
                    // and found at least one old line.
                    if ((bNoException == true) && (bIsAlreadyCompacted == false))
                    {
                        File.Delete(m_sLogFileName);
                        if (File.Exists(sTmpFileName) == true)
                        {
                            File.Move(sTmpFileName, m_sLogFileName);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }  // end sec

            return (true);
        }

        /// <summary>
        /// Runs on its own thread at below-normal priority. Each wake-up flushes the queue: on a
        /// trigger, on shutdown, or every 60 seconds on timeout.
        /// </summary>
        public void EventLogThread()
        {
            WaitHandle[] eventObjects = new WaitHandle[] { m_eventTrigger, m_eventShutdown, };
            bool bExit = false;
            int nEventId;

            int nTimeOut = 60 * 1000;

            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

            while (!bExit)
            {
                // WaitAny returns the lowest signalled index, so when a trigger and a shutdown are
                // both pending, the trigger is handled first and the shutdown on the next pass.
                nEventId = WaitHandle.WaitAny(eventObjects, nTimeOut, true);

                switch (nEventId)
                {
                    case 0:
                        FlushMesageQueue();
                        break;

                    case WaitHandle.WaitTimeout:
                        FlushMesageQueue();
                        break;

                    // Flushes once more so messages queued before shutdown are written, then falls
                    // out of the loop.
                    case 1:   // end thread
                        FlushMesageQueue();
                        bExit = true;
                        break;
                }
            }

            // Released only after the last flush, which is what StopEventLog waits on.
            m_eventDone.Set();

            return;
        }

        /// <summary>
        /// Holds the queue lock for the whole write, so InsertMsg callers block until the flush
        /// finishes.
        /// </summary>
        private void FlushMesageQueue()
        {
            lock (m_MessageQueue)
            {
                if (m_MessageQueue.Count == 0)
                {
                    return;
                }

                FileStream FStream = null;
                StreamWriter SWriter = null;
                string sMsg;

                try
                {
                    sMsg = string.Empty;

                    // If the configured log directory differs from the current file's directory, a
                    // notice is appended to the old file and the path is switched to the same file
                    // name in the new directory.
                    if ((!SlpApp.theApp.m_bIsLiteVersion) && (SlpApp.theApp.theSetup != null))
                    {
                        if (((SlpApp.theApp.theSetup.m_GeneralSettings != null) && (Path.GetDirectoryName(m_sLogFileName) != SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir)))
                        {
                            try
                            {
                                lock (m_sLogFileName)
                                {
                                    using (FStream = new FileStream(m_sLogFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                                    {
                                        using (SWriter = new StreamWriter(FStream, Encoding.UTF8))
                                        {
                                            // This notice carries a timestamp and the "|G" prefix,
                                            // like other general entries.
                                            sMsg = DateTime.Now.ToString() + "|G " + ResourceManage.GetString("Changed Log forlder") + " " + SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir;
                                            SWriter.WriteLine(sMsg);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            //set new file name
                            m_sLogFileName = Path.Combine(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir, Path.GetFileName(m_sLogFileName));
                        }
                    }

                    // Rotation runs before the file is opened, so the append goes to a fresh file
                    // once the old one has moved to .bak.
                    lock (m_sLogFileName)
                    {
                        //ログファイルサイズ判定メソッド（Enable or Byte Value)
                        if (m_LogKeepType == SlpLogKeepType.MaxSize)
                        {
                            LogSizeRotation();
                        }

                        using (FStream = new FileStream(m_sLogFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                        {
                            using (SWriter = new StreamWriter(FStream, Encoding.UTF8))
                            {
                                // Drains the whole queue in one open, writing lines in the order
                                // they were enqueued.
                                while (m_MessageQueue.Count > 0)
                                {
                                    sMsg = (string)m_MessageQueue.Dequeue();
                                    SWriter.WriteLine(sMsg);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // If writing fails, the exception text and the queued messages that were not
                    // yet written go to a file with the same name under the work directory's Logs
                    // folder.
                    string strTmpFileName = SlpApp.theApp.m_sWorkDirectory + "\\Logs\\" + Path.GetFileName(m_sLogFileName);
                    lock (strTmpFileName)
                    {
                        using (FStream = new FileStream(strTmpFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                        {
                            using (SWriter = new StreamWriter(FStream, Encoding.UTF8))
                            {
                                SWriter.WriteLine(e.ToString());
                                while (m_MessageQueue.Count > 0)
                                    SWriter.WriteLine((string)m_MessageQueue.Dequeue());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While the background thread runs, this only enqueues and signals. Otherwise it writes
        /// synchronously on the caller's thread, after the same directory-change and rotation steps
        /// as the flush. If that direct write fails, only the exception text reaches the fallback
        /// file, not sMsg.
        /// </summary>
        private void InsertMsg(string sMsg)
        {
            if (m_bIsRunning)
            {
                // Enqueued under the same lock the background thread dequeues under.
                lock (m_MessageQueue)
                {
                    m_MessageQueue.Enqueue(sMsg);
                }

                m_eventTrigger.Set();

                return;
            }

            if ((!SlpApp.theApp.m_bIsLiteVersion) && (SlpApp.theApp.theSetup != null))
            {
                if (((SlpApp.theApp.theSetup.m_GeneralSettings != null) && (Path.GetDirectoryName(m_sLogFileName) != SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir)))
                {
                    try
                    {
                        lock (m_sLogFileName)
                        {
                            using (FileStream FStream = new FileStream(m_sLogFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                            {
                                using (StreamWriter SWriter = new StreamWriter(FStream, Encoding.UTF8))
                                {
                                    // Unlike the queued path, this notice has no timestamp or type
                                    // prefix.
                                    String sTmpMsg = ResourceManage.GetString("Changed Log folder") + " (" + SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir + ")";
                                    SWriter.WriteLine(sTmpMsg);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    //set new file name
                    m_sLogFileName = Path.Combine(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir, Path.GetFileName(m_sLogFileName));
                }
            }

            lock (m_sLogFileName)
            {

                //ログファイルサイズ判定メソッド（Enable or Byte Value)
                if (m_LogKeepType == SlpLogKeepType.MaxSize)
                {
                    // This call sits before the try, so a failure while rotating reaches the
                    // caller instead of the fallback file.
                    LogSizeRotation();
                }

                FileStream FStream = null;
                StreamWriter SWriter = null;

                try
                {
                    using (FStream = new FileStream(m_sLogFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                    {
                        using (SWriter = new StreamWriter(FStream, Encoding.UTF8))
                        {
                            SWriter.WriteLine(sMsg);
                        }
                    }
                    return;
                }
                catch (System.Exception e)
                {
                    string strTmpFileName = SlpApp.theApp.m_sWorkDirectory + "\\Logs\\" + Path.GetFileName(m_sLogFileName);
                    lock (strTmpFileName)
                    {
                        using (FStream = new FileStream(strTmpFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                        {
                            using (SWriter = new StreamWriter(FStream, Encoding.UTF8))
                            {
                                SWriter.WriteLine(e.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes up to three entries: a header line, the raw stack trace with no timestamp, and,
        /// when debug logging is on, the full report from SlpEventLogStackTracek. A stack trace of
        /// null becomes an empty line.
        /// </summary>
        public virtual void LogException(Exception e)
        {
            if (!m_bIsEnabled)
            {
                return;
            }

            // CompactLogFile reads the text before the first '|' as the entry's timestamp, and the
            // letter after it marks the entry type.
            string sMsg = DateTime.Now.ToString() + "|E ";  // <- 必須文字
            sMsg += String.Format("Exception occured in {0} : {1}", e.Source, e.Message);

            // Log
            InsertMsg(sMsg);

            // 例外スタックトレースも出力LogErrorを介さずに直接呼んでいる
            InsertMsg(e.StackTrace);

            if (SlpApp.theApp.theSetup != null && SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDebug == true)
            {
                InsertMsg(SlpEventLogStackTracek.GetMessage(e));
            }
        }

        /// <summary>
        /// Same as the one-argument form, with sNote appended in parentheses to the header line.
        /// </summary>
        public virtual void LogException(Exception e, string sNote)
        {
            if (!m_bIsEnabled)
            {
                return;
            }

            string sMsg = DateTime.Now.ToString() + "|E ";  // <- 必須文字
            sMsg += String.Format("Exception occured in {0} : {1} ({2})", e.Source, e.Message, sNote);

            // Log
            InsertMsg(sMsg);

            // 例外スタックトレースも出力LogErrorを介さずに直接呼んでいる
            InsertMsg(e.StackTrace);

            if (SlpApp.theApp.theSetup != null && SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDebug == true)
            {
                InsertMsg(SlpEventLogStackTracek.GetMessage(e));
            }
        }

        /// <summary>
        /// Looks up the resource named "Log" plus the numeric code; for example, a code of value 12
        /// reads "Log12". If no resource is found, the line becomes "12" followed by the enum name.
        /// </summary>
        public virtual void LogError(SlpErrCode nErrorId)
        {
            string sTmpResource = ResourceManage.GetString(string.Format("Log{0}", (int)nErrorId));
            if (sTmpResource != null)
            {
                LogError(sTmpResource);
                return;
            }

            LogError(string.Format("{0} {1}", (int)nErrorId, nErrorId));
        }

        /// <summary>
        /// Entries get the "E" type letter after the separator.
        /// </summary>
        public void LogError(string sMsg)
        {
            if (!m_bIsEnabled)
            {
                return;
            }

            InsertMsg(DateTime.Now.ToString() + "|E " + sMsg);
        }

        public void LogMessage(SlpErrCode nEventId)
        {
            string sTmpResource = ResourceManage.GetString(string.Format("Log{0}", (int)nEventId));
            if (sTmpResource != null)
            {
                LogMessage(sTmpResource);
                return;
            }

            LogMessage(string.Format("{0} {1}", (int)nEventId, nEventId));
        }

        /// <summary>
        /// The resource text is used as a format string with up to three arguments; the fallback
        /// line ignores the data values.
        /// </summary>
        public void LogMessage(SlpErrCode nEventId, string sData1, string sData2, string sData3)
        {
            string sTmpResource = ResourceManage.GetString(string.Format("Log{0}", (int)nEventId));
            if (sTmpResource != null)
            {
                LogMessage(string.Format(sTmpResource, sData1, sData2, sData3));
                return;
            }

            LogMessage(string.Format("{0} {1}", (int)nEventId, nEventId));
        }

        /// <summary>
        /// sMsg is a format string, so braces that are not valid placeholders make String.Format
        /// throw a FormatException.
        /// </summary>
        public void LogMessage(string sMsg, string sData1, string sData2, string sData3)
        {
            LogMessage(string.Format(sMsg, sData1, sData2, sData3));
        }

        public void LogMessage(String sMsg)
        {
            if (!m_bIsEnabled)
            {
                return;
            }

            // General entries use the "G" letter.
            InsertMsg(DateTime.Now.ToString() + "|G " + sMsg);
        }

        /// <summary>
        /// Written only when debug logging is on; the class name is shown in brackets after the "D"
        /// letter.
        /// </summary>
        public void LogDebug(String sClassName, String sMsg)
        {
            if (!m_bIsEnabled)
            {
                return;
            }

            if (SlpApp.theApp.theSetup != null && SlpApp.theApp.theSetup.m_GeneralSettings.IsLogDebug == true)
            {
                InsertMsg(string.Format("{0}|D [{1}] {2}", DateTime.Now, sClassName, sMsg));
            }
        }

        /// <summary>
        /// Written as given, with no timestamp or type letter.
        /// </summary>
        public void LogAdditionalInfo(String sMsg)
        {
            if (!m_bIsEnabled)
            {
                return;
            }

            InsertMsg(sMsg);
        }

        /// <summary>
        /// Maps the event type to a single letter; an unknown type leaves the letter empty, giving
        /// a line like "time| message".
        /// </summary>
        public void LogAppEvent(int nEventType, string sMsg)
        {
            string sPrefix = "";

            if (!m_bIsEnabled)
            {
                return;
            }

            switch ((SlpIViewEvent)nEventType)
            {
                case SlpIViewEvent.General:
                    sPrefix = "G";
                    break;

                case SlpIViewEvent.StatusChange:
                    sPrefix = "S";
                    break;

                case SlpIViewEvent.Backup:
                    sPrefix = "B";
                    break;

                case SlpIViewEvent.ProgramUpdate:
                    sPrefix = "P";
                    break;

                default:
                    break;
            }

            InsertMsg(DateTime.Now.ToString() + "|" + sPrefix + " " + sMsg);
        }

        public void RequestServiceControl(SlpRequestServiceTrigger instruction)
        {
            RequestServiceControl(instruction, null);
        }

        /// <summary>
        /// The trigger files go into workDirectory's Logs folder, or into the application work
        /// directory's Logs folder when workDirectory is null or empty. Restart writes the stop
        /// trigger before the start trigger, and any other value writes nothing.
        /// </summary>
        public void RequestServiceControl(SlpRequestServiceTrigger instruction, string workDirectory)
        {
            string ReqDir = String.Empty;
            if (string.IsNullOrEmpty(workDirectory))
                ReqDir = SlpApp.theApp.m_sWorkDirectory + "\\Logs\\";
            else
                ReqDir = workDirectory + "\\Logs\\";
            switch (instruction)
            {
                case SlpRequestServiceTrigger.Stop:
                    WriteTrigger(ReqDir + ServiceStopTrigger);
                    break;

                case SlpRequestServiceTrigger.Start:
                    WriteTrigger(ReqDir + ServiceStartTrigger);
                    break;

                case SlpRequestServiceTrigger.Restart:
                    WriteTrigger(ReqDir + ServiceStopTrigger);
                    WriteTrigger(ReqDir + ServiceStartTrigger);
                    break;
                case SlpRequestServiceTrigger.ServerHost:
                    WriteTrigger(ReqDir + ServiceServerHostTrigger);
                    break;
            }
            return;
        }
        /// <summary>
        /// Appends an empty line, which creates the file if it is absent. The log entry is written
        /// only once the file has opened, and any failure is dropped silently.
        /// </summary>
        protected void WriteTrigger(string reqFileName)
        {
            FileStream FStream = null;
            StreamWriter SWriter = null;
            try
            {
                FStream = new FileStream(reqFileName
                                                                    , FileMode.Append
                                                                    , FileAccess.Write
                                                                    , FileShare.Read);
                SWriter = new StreamWriter(FStream, Encoding.UTF8);
                SWriter.WriteLine("");
                LogMessage(String.Format("Create ServiceTrigger [{0}]", Path.GetFileName(reqFileName)));
            }
            catch
            {
            }
            finally
            {
                if (SWriter != null)
                    SWriter.Close();
                if (FStream != null)
                    FStream.Close();
            }
        }

        //ログファイルサイズ判定
        protected void LogSizeRotation()
        {
            FileInfo finfo = new FileInfo(m_sLogFileName);
            if (finfo.Exists == true)
            {
                if (finfo.Length > LogMaxSize)
                {
                    string strBackUpFileName = m_sLogFileName + ".bak";
                    Teltavik.Slp.Utils.SlpUtils.DeleteFile(strBackUpFileName);
                    File.Move(m_sLogFileName, strBackUpFileName);
                }
            }
        }

        /// <summary>
        /// Builds a multi-line report of machine and runtime details plus every public property of
        /// each exception in the inner-exception chain; it has only static members.
        /// </summary>
        [DebuggerStepThrough]
        internal class SlpEventLogStackTracek
        {
            #region Fields

            private const string header = "header contents:";
            private const string summeryFor = "outline";
            private const string exceptionDetail = "exception detail:";
            private const string stackTraceDetail = "exception stack trace:";
            private const string exceptionType = "kind of exception";
            private const string lineSeparator =
                "============================================================================";
            private const string lineHeader =
                "--------------------------------------------------------------------------------------------------------------------------";
            private const string lineFooter =
                "--------------------------------------------------------------------------------------------------------------------------";

            #endregion

            #region Constructors

            private SlpEventLogStackTracek()
            {
            }

            #endregion

            #region Methods

            /// <summary>
            /// Returns an empty string for null. Otherwise it appends the machine and environment
            /// lines, then one block per exception from outermost to innermost, each with its type,
            /// properties and stack trace. Any exception while building is swallowed, and the text
            /// gathered so far is returned.
            /// </summary>
            public static string GetMessage(Exception exception)
            {
                StringBuilder strAllMessages = new StringBuilder();
                try
                {
                    if (exception == null)
                    {
                        return "";
                    }

                    NameValueCollection additionlInformations = new NameValueCollection();
                    NameValueCollection environmentInfomations = new NameValueCollection();
                    CollectAdditionalInfo(ref additionlInformations, ref environmentInfomations);
                    strAllMessages.Append(Environment.NewLine + lineHeader);
                    strAllMessages.AppendFormat(Environment.NewLine + "{0}", lineSeparator);
                    strAllMessages.AppendFormat(Environment.NewLine);
                    // Enumerating a NameValueCollection yields its keys; each stored value already
                    // carries its label, giving output like "[MachineName: X][TimeStamp: Y]".
                    foreach (string keyName in additionlInformations)
                    {
                        string strTmp = additionlInformations.Get(keyName) + "]";
                        strAllMessages.AppendFormat("[{0}", strTmp);
                    }
                    strAllMessages.AppendFormat(Environment.NewLine);
                    foreach (string keyName in environmentInfomations)
                    {
                        string strTmp = environmentInfomations.Get(keyName) + "]";
                        strAllMessages.AppendFormat("[{0}", strTmp);
                    }
                    if (exception != null)
                    {
                        Exception currentException = exception;
                        int exceptionLevel = 1;
                        do
                        {
                            strAllMessages.AppendFormat(
                                Environment.NewLine + Environment.NewLine + "{0}" + Environment.NewLine + "{1}",
                                exceptionDetail, lineSeparator);
                            strAllMessages.AppendFormat(Environment.NewLine + "{0}: {1}",
                                exceptionType, currentException.GetType().FullName);
                            ReflectException(currentException, strAllMessages);
                            if (currentException.StackTrace != null)
                            {
                                strAllMessages.AppendFormat(
                                    Environment.NewLine + Environment.NewLine + "{0} " + Environment.NewLine +
                                    "{1}",
                                    stackTraceDetail, lineSeparator);
                                strAllMessages.AppendFormat(Environment.NewLine + "{0}", currentException.StackTrace);
                            }
                            // Follows InnerException until null, so nested causes are printed
                            // after the outer one.
                            currentException = currentException.InnerException;
                            exceptionLevel++;
                        } while (currentException != null);
                    }
                    strAllMessages.Append(Environment.NewLine + lineHeader);
                }
                catch
                {
                }
                return strAllMessages.ToString();
            }

            private static void ReflectException(Exception currException, StringBuilder strEventInfo)
            {
                // Lists each public property except InnerException and StackTrace, which
                // GetMessage walks and prints itself. A getter that throws ends the whole report
                // at that point through GetMessage's catch.
                PropertyInfo[] properties = currException.GetType().GetProperties();
                foreach (PropertyInfo propinfo in properties)
                {
                    if (propinfo.Name != "InnerException" && propinfo.Name != "StackTrace")
                    {
                        if (propinfo.GetValue(currException, null) == null)
                        {
                            strEventInfo.AppendFormat(Environment.NewLine + "{0}: NULL", propinfo.Name);
                        }
                        else
                        {
                            ProcessAdditionalInfo(propinfo, currException, strEventInfo);
                        }
                    }
                }
            }

            private static void ProcessAdditionalInfo(PropertyInfo propinfo, Exception currException,
                StringBuilder stringBuilder)
            {
                NameValueCollection additionalInformations = null;
                // A property named AdditionalInformation is cast to NameValueCollection and
                // printed one key-value pair per line; every other property is printed as name and
                // value.
                if (propinfo.Name == "AdditionalInformation")
                {
                    if (propinfo.GetValue(currException, null) != null)
                    {
                        additionalInformations = (NameValueCollection)propinfo.GetValue(currException, null);
                        if (additionalInformations.Count > 0)
                        {
                            stringBuilder.AppendFormat(Environment.NewLine + "AdditionalInformation:");
                            for (int i = 0; i <= additionalInformations.Count - 1; i++)
                            {
                                stringBuilder.AppendFormat(Environment.NewLine + "{0}: {1}",
                                    additionalInformations.GetKey(i), additionalInformations[i]);
                            }
                        }
                    }
                }
                else
                {
                    stringBuilder.AppendFormat(Environment.NewLine + "{0}: {1}", propinfo.Name,
                        propinfo.GetValue(currException, null));
                }
            }

            /// <summary>
            /// The early return prevents duplicate entries if the collections were already filled;
            /// GetMessage always passes new empty ones, so all six values are added each time.
            /// </summary>
            private static void CollectAdditionalInfo(ref NameValueCollection additionalInfo,
                ref NameValueCollection environmentInfo)
            {
                if (additionalInfo["MachineName:"] != null)
                {
                    return;
                }
                additionalInfo.Add("MachineName:", "MachineName: " + Environment.MachineName);
                additionalInfo.Add("TimeStamp:",
                    "TimeStamp: " + DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture));
                additionalInfo.Add("AppDomainName:", "AppDomainName: " + AppDomain.CurrentDomain.FriendlyName);
                additionalInfo.Add("WindowsIdentity:",
                    "WindowsIdentity: " + WindowsIdentity.GetCurrent().Name);
                environmentInfo.Add("OS:", "OS: " + Environment.OSVersion.VersionString);
                environmentInfo.Add("CLI:", "CLI: " + RuntimeEnvironment.GetSystemVersion());
            }

            #endregion
        }
    }
}

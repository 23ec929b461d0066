using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.Setup
{
/// <summary>
/// Background file logger for sync runs: messages are queued by callers and appended to the log
/// file by a below-normal priority worker thread, or written directly when the thread is not
/// running.
/// </summary>
public class SlpEventLogForCompareSync
	{
		public const string	LogFileName = "SyncAllAScales.txt";
		Queue		m_MessageQueue = new Queue();
		public string		m_sLogFilePath = "";
		public int			m_nKeepDays = 30;
		
		AutoResetEvent	m_eventTrigger = new AutoResetEvent(false);
		AutoResetEvent	m_eventShutdown = new AutoResetEvent(false);
		AutoResetEvent	m_eventDone = new AutoResetEvent(false);

		public bool			m_bIsEnabled;
		Thread			m_threadEventLog;
		bool			m_bIsRunning;

		public string		ServiceStopTrigger = "StopTrigger";
		public string		ServiceStartTrigger = "StartTrigger";
		public string		ServiceServerHostTrigger = "ServerHostTrigger";

		//---------------------------------------------------------------------
		//
		//	NAME:	SlpEventLogForCompareSync
		//
		//	ABS:	Class constructor.
		//
		//	ARGS:	none.
		//
		//---------------------------------------------------------------------
		public SlpEventLogForCompareSync()
		{
			m_bIsEnabled = false;
		}

		//---------------------------------------------------------------------
		//
		//	NAME:	SlpEventLogForCompareSync
		//
		//	ABS:	Class constructor.
		//
		//	ARGS:	nKeepDays	: number of days to keep log entries
		//
		//---------------------------------------------------------------------
		public SlpEventLogForCompareSync(int nKeepDays)
		{
			// Stays true unless the configured log directory exists or could be created, in which
			// case the work-directory Logs folder is used instead.
			bool bIsNG = true;
			// Called for its side effect of setting m_bIsLiteVersion, which is read on the next
			// line.
			SlpApp.theApp.IsLiteVersion();
			if (!SlpApp.theApp.m_bIsLiteVersion)
			{
				try
				{
					if (!Directory.Exists(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir))
					{
						Directory.CreateDirectory(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir);
					}
					m_sLogFilePath = Path.Combine(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir, LogFileName);
					bIsNG = false; // success
				}
				catch (Exception)
				{
				}
			}
			if (bIsNG)
			{
				if (!Directory.Exists(SlpApp.theApp.m_sWorkDirectory + "\\Logs"))
				{
					Directory.CreateDirectory(SlpApp.theApp.m_sWorkDirectory + "\\Logs");
				}

				m_sLogFilePath = SlpApp.theApp.m_sWorkDirectory + "\\Logs\\" + LogFileName;
			}

			m_nKeepDays = nKeepDays;
			m_bIsEnabled = true;

			// do a log compression on startup
			CompactLogFile();
		}


		//**********************************************************************
		//		Public Methods
		//**********************************************************************
		
		
		//---------------------------------------------------------------------
		//
		//	NAME:	StartEventLog
		//
		//	ABS:	start the event log up.
		//
		//	ARGS:	
		//
		//	RTNS:
		//
		//---------------------------------------------------------------------
		public void StartEventLog()
		{
			if(m_bIsRunning)
				return;
			// Resets all events so a signal left from a previous run cannot wake or stop the new
			// thread at once.
			m_eventDone.Reset();
			m_eventTrigger.Reset();
			m_eventShutdown.Reset();

		  // start up the audit thread
		  m_threadEventLog = new Thread(new ThreadStart(EventLogThread));
		  m_threadEventLog.Start();
		  m_bIsRunning = true;
		}
		

		//---------------------------------------------------------------------
		//
		//	NAME:	StopEventLog
		//
		//	ABS:	stop the event log.
		//
		//	ARGS:	
		//
		//	RTNS:
		//
		//---------------------------------------------------------------------
		public void StopEventLog()
		{
			if(!m_bIsRunning)
				return;
			m_eventShutdown.Set();
			// The wait is capped at 5 seconds; after that the thread is treated as stopped even if
			// it has not finished.
			m_eventDone.WaitOne(5000, true);

			m_bIsRunning = false;
		}





		//---------------------------------------------------------------------
		//
		//	NAME:	CompactLogFile
		//
		//	ABS:	Removes old entries from log file.
		//
		//	ARGS:	None
		//
		//	RTNS:	true
		//
		//---------------------------------------------------------------------
		public bool CompactLogFile()
		{
			string	sTempFileName = m_sLogFilePath + ".Tmp";
			string	sTemp = "";
			bool	bFound = true;
			bool	bResult = true;
			// Locks on the path string itself; the writers also lock on the current path string,
			// so the two only exclude each other when they hold the same string instance.
			lock(m_sLogFilePath)
			{
				// Delete temporary file if it exists
				try
				{
					File.Delete(sTempFileName);
				}
				catch(Exception)
				{
				}

				try
				{
					using (FileStream fsMain = new FileStream(m_sLogFilePath, FileMode.Open,
						FileAccess.Read, FileShare.None))
					{
						using(BufferedStream buffMain = new BufferedStream(fsMain))
						{
							using(StreamReader fileMain = new StreamReader(buffMain))
							{
								bool	bFoundStart = false;
								// Skips lines until the first entry no older than m_nKeepDays;
								// with 30 days and now 2024/05/31 12:00:00, entries before
								// 2024/05/01 12:00:00 are dropped.
								while(!bFoundStart && fileMain.Peek() > -1)
								{
									sTemp = fileMain.ReadLine();
									// check for min string
									if(sTemp.Length > 19)			// yyyy/mm/dd hh:mm:ss
									{
										string	sTime = sTemp.Substring(0,19);
										DateTime	dtEntry = DateTime.MinValue;
										try
										{
											dtEntry = DateTime.ParseExact(sTime, "yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
										}
										catch(Exception)
										{
											// An unparsable timestamp counts as MinValue, so that
											// line is always treated as older than the keep
											// window.
											dtEntry = DateTime.MinValue;
										}

										// convert to string and check range
										TimeSpan	dtKeepDays = TimeSpan.FromDays((double)m_nKeepDays);
										DateTime	dtKeepBack = DateTime.Now - dtKeepDays;
										if(dtEntry >= dtKeepBack)
										{
											bFoundStart = true;
										}
										else
										{
											// no Discarding older entries...
											bFound = false;
										}
									}
								}

								// copy the tmp file
								if(bFoundStart && !bFound)
								{
									using (FileStream fsDest = new FileStream(sTempFileName, FileMode.Create, 
											   FileAccess.Write, FileShare.None))
									{
										using (StreamWriter destFile = new StreamWriter(
												   fsDest, System.Text.Encoding.UTF8))
										{
											// copy complete lines
											destFile.WriteLine(sTemp);

											// and the rest
											destFile.Write(fileMain.ReadToEnd());
										}
									}
								}
							}
						}
					}
				}
				catch(Exception)
				{
					// flag copy failure
					bResult = false;
				}

				try
				{
					// The main file is replaced only when the copy succeeded; a missing log file
					// makes FileStream throw, which sets bResult false and leaves everything
					// untouched.
					if(bResult && !bFound)
					{
						File.Delete(m_sLogFilePath);
						if(File.Exists(sTempFileName))
							File.Move(sTempFileName, m_sLogFilePath);
					}
				}
				catch(Exception)
				{
				}
			}
			return(true);
		}


		//******************************************************************
		//		EventLog thread
		//******************************************************************
		
		//---------------------------------------------------------------------
		//
		//	NAME:	EventLogThread
		//
		//	ABS:	Thread for managing the event log
		//
		//	ARGS:
		//
		//	RTNS:	NONE
		//
		//---------------------------------------------------------------------
        public void EventLogThread()
        {
            WaitHandle[] events = new WaitHandle[2] {m_eventTrigger, 
														m_eventShutdown};
            bool bShutdown = false;
            int nEvent;
            const int nMaxWaitTime = 60 * 1000;	// milisec
  
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

            // just wait for events and log them as they arrive
            while(!bShutdown)
            {
                // keep waiting until time out or shutdown
                nEvent = WaitHandle.WaitAny(events, nMaxWaitTime, true);

                if(nEvent == (int)0)		// trigger
                {
                    // log event
                    FlushMesageQueue();
                }
                else if((nEvent == (int)1) || (nEvent == (int)WaitHandle.WaitTimeout))
                {
                    // shutdown or time-out

                    // Flush any messages
                    FlushMesageQueue();
				

                    // The queue is flushed once more before leaving the loop, so messages queued
                    // before shutdown are written.
                    if(nEvent == (int)1)						// shutdown
                        bShutdown = true;
                }
            }

            // Signals StopEventLog, which waits at most 5 seconds for this.
            m_eventDone.Set();
        }

		//---------------------------------------------------------------------
		//
		//	NAME:	FlushMesageQueue
		//
		//	ABS:	Write any messages from the queue.
		//
		//	ARGS:	None
		//
		//	RTNS:
		//
		//---------------------------------------------------------------------
		private void FlushMesageQueue()
		{
			string	sMsg;

			lock(m_MessageQueue)
			{
				if(m_MessageQueue.Count == 0)
					return;

				/*
				* Open the file, seek to the end, write the data add a CR/LF and close the file */
				try
				{
					sMsg = string.Empty;
					// The log directory setting may change at run time, so the path is re-pointed
					// at the configured directory before each write, keeping the file name.
					if ((!SlpApp.theApp.m_bIsLiteVersion) && (SlpApp.theApp.theSetup != null) && (SlpApp.theApp.theSetup.m_GeneralSettings != null) &&
						(Path.GetDirectoryName(m_sLogFilePath) != SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir))
					{
						m_sLogFilePath = Path.Combine(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir, Path.GetFileName(m_sLogFilePath));
					}
					var lockTarget = m_sLogFilePath;
					var lockTaken = false;
					try
					{
						Monitor.Enter(lockTarget, ref lockTaken);
						{
							using (FileStream fsDest = new FileStream(m_sLogFilePath, FileMode.Append,
								FileAccess.Write, FileShare.Read))
							{
								using (StreamWriter destFile = new StreamWriter(
									fsDest, System.Text.Encoding.UTF8))
								{
									// Drains the whole queue under the queue lock, so InsertMsg
									// callers block until this write completes.
									while (m_MessageQueue.Count > 0)
									{
										sMsg = (string)m_MessageQueue.Dequeue();

										// Write data to file
										destFile.WriteLine(sMsg);
									}
								}
							}
						}
					}
					finally
					{
						// Ensure that the lock is released.
						if (lockTaken)
							Monitor.Exit(lockTarget);
					}
				}
				catch (Exception excep)
				{
					// Logging service may not be started so if exception then use alternative log file
					string sAltFileName = SlpApp.theApp.m_sWorkDirectory + "\\Logs\\" + Path.GetFileName(m_sLogFilePath);
					
					var lockTarget = sAltFileName;
					var lockTaken = false;
					try
					{
						Monitor.Enter(lockTarget, ref lockTaken);
						{
							using (FileStream fsDest = new FileStream(sAltFileName, FileMode.Append,
								FileAccess.Write, FileShare.Read))
							{
								using (StreamWriter destFile = new StreamWriter(
									fsDest, System.Text.Encoding.UTF8))
								{
									destFile.WriteLine(excep.ToString());
									while (m_MessageQueue.Count > 0)
										destFile.WriteLine((string)m_MessageQueue.Dequeue());
								}
							}
						}
					}
					finally
					{
						// Ensure that the lock is released.
						if (lockTaken)
							Monitor.Exit(lockTarget);
					}
				}
			}
		}


		//***********************************************************************
		//		private methods
		//***********************************************************************

		//---------------------------------------------------------------------
		//
		//	NAME:	InsertMsg
		//
		//	ABS:	Queue a message, or write it directly when not running.
		//
		//	ARGS:	sMsg		: message to log
		//
		//	RTNS:	none
		//
		//---------------------------------------------------------------------
		private void InsertMsg(string sMsg)
		{
			// Add message to queue
			if(m_bIsRunning)
			{
				// Flush on next wait
				lock(m_MessageQueue)
				{
					// Enqueue under the same lock the flush uses, then signal the thread so it
					// writes without waiting for the timeout.
					m_MessageQueue.Enqueue(sMsg);
				}

				m_eventTrigger.Set();
			}
			else
			{
				// Write direct as not running
				if((!SlpApp.theApp.m_bIsLiteVersion) && (SlpApp.theApp.theSetup != null) && (SlpApp.theApp.theSetup.m_GeneralSettings != null) &&
					(Path.GetDirectoryName(m_sLogFilePath) != SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir))
				{
					m_sLogFilePath = Path.Combine(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir, Path.GetFileName(m_sLogFilePath));
				}
				var lockTarget = m_sLogFilePath;
				var lockTaken = false;
				try
				{
					Monitor.Enter(lockTarget, ref lockTaken);
					try
					{
						using (FileStream fsDest = new FileStream(m_sLogFilePath, FileMode.Append, 
							FileAccess.Write, FileShare.Read))
						{
							using (StreamWriter destFile = new StreamWriter(fsDest, System.Text.Encoding.UTF8)) 
							{
								destFile.WriteLine(sMsg);
							}
						}
					}
					catch(Exception excep)
					{
						// Logging service may not be started so if exception then use alternative log file
						string	sAltFileName = SlpApp.theApp.m_sWorkDirectory + "\\Logs\\" + Path.GetFileName(m_sLogFilePath);
						lock(sAltFileName)
						{
							using (FileStream fsDest = new FileStream(sAltFileName, FileMode.Append, 
									   FileAccess.Write, FileShare.Read))
							{
								using (StreamWriter destFile = new StreamWriter(
										   fsDest, System.Text.Encoding.UTF8))
								{
									destFile.WriteLine(excep.ToString());
								}
							}
						}
					}
				}
				finally
				{
					// Ensure that the lock is released.
					if (lockTaken)
						Monitor.Exit(lockTarget);
				}
			}
		}


		//---------------------------------------------------------------------
		//
		//	NAME:	LogMessage
		//
		//	ABS:	Save status info.
		//
		//	ARGS:	sMsg		: message to log
		//
		//	RTNS:	none
		//
		//---------------------------------------------------------------------
		public void LogMessage(string sMsg)
		{
			// if logging is disabled, then bail out...
			if(!m_bIsEnabled)
				return;

			// The timestamp prefix is exactly 19 characters plus a space, matching what
			// CompactLogFile parses.
			InsertMsg(System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ", DateTimeFormatInfo.InvariantInfo) + sMsg);
		}

		//---------------------------------------------------------------------
		//
		//	NAME:	LogFreeMessage
		//
		//	ABS:	Save raw text to log.
		//
		//	ARGS:	sMsg		: message to log
		//
		//	RTNS:	none
		//
		//---------------------------------------------------------------------
		public void LogFreeMessage(string sMsg)
		{
			// if logging is disabled, then bail out...
			if(!m_bIsEnabled)
				return;

			// Text is written without a timestamp, so CompactLogFile skips it when scanning for
			// the first entry to keep.
			InsertMsg(sMsg);
		}


	} // class SlpEventLogForCompareSync


} // namespace Teltavik.Slp.Setup

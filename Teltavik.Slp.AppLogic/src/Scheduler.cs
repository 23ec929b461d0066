/*
 * Runs the application's background scheduling. A scheduler thread wakes on a setup-change signal,
 * on shutdown, or after a timeout of five seconds to two minutes, then runs due scheduled
 * operations, batch price changes, promotions and batch loads, plus periodic housekeeping. Start
 * launches that thread and, outside lite and silk builds, one watcher thread: on a head office it
 * copies the files in Transfer\Send to every store share listed in StoreList.ini, one copy thread
 * per store; on a store it imports HoPlus text files and HoNet4Images image files that arrive in
 * its receive folder. Most actions log in a fresh SlpClient as "Scheduler", open the database
 * chosen by the db mode, act, wait for the resulting scale comms by polling the request status,
 * and shut the client down. Price change and promotion times are cached in m_aBatchPriceChanges
 * and m_aPromotion, rebuilt from the database on each operations pass and read by NextExecTime to
 * size the wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Data;
using System.Text;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Scheduler is responsible for checking the schedule and 
	/// executing any scheduled operations.
	/// </summary>
	public partial class Scheduler
	{
		/// <summary>
		/// Signals when a command is available
		/// </summary>
		private AutoResetEvent m_eventCommand = new AutoResetEvent(false);

		/// <summary>
		/// Signal to have the thread terminate
		/// </summary>
		private System.Threading.AutoResetEvent	m_eventShutdown = new AutoResetEvent(false);

		/// <summary>
		/// The restart event for the watcher thread
		/// </summary>
		private AutoResetEvent m_eventRestartWatcher = new AutoResetEvent(false);

		/// <summary>
		/// The shutdown event for the watcher thread
		/// </summary>
		private AutoResetEvent m_eventWatcherShutdown = new AutoResetEvent(false);

		/// <summary>
		/// Indicates whether scheduler is running
		/// </summary>
		private bool					m_bIsRunning;

		/// <summary>
		/// Price changes parsed from database
		/// </summary>
		private ArrayList				m_aBatchPriceChanges;

		/// <summary>
		/// Promotion parsed from database
		/// </summary>
		private ArrayList				m_aPromotion;

		/// <summary>
		/// The thread monitoring the scheduler
		/// </summary>
		private Thread					m_threadScheduler;

		/// <summary>
		/// The thread monitoring the watch folder on a store
		/// </summary>
		private Thread					m_thread_StoreWatcher;

		/// <summary>
		/// The thread monitoring the safe folder on a Head Office
		/// </summary>
		private Thread m_thread_HeadOfficeWatcher;

		/// <summary>
		/// Plu summary array
		/// </summary>
		private ArrayList m_aPluSummary;

		/// <summary>
		/// Will be set to last exec time during start-up
		/// </summary>
		private DateTime				m_dtLastExecTime = DateTime.Now;

		/// <summary>
		/// House keeping will be done at 02:12am
		/// </summary>
		private TimeSpan				m_tsHouseKeepingTime = new TimeSpan(2,12,0);

		/// <summary>
		/// Zip keeping will be done at 00:01am in every week for store side.
		/// </summary>
		private TimeSpan						m_tsZipKeepingTime = new TimeSpan(0,1,0);

		/// <summary>
		/// first run
		/// </summary>
		private bool								m_bFirstRun = true;

		/// <summary>
		/// Store entries read from StoreList.ini by the head office watcher. The list is cleared
		/// and refilled whenever the ini file's write time changes, and an entry equal to one
		/// already present, as judged by StoreListData's equality, is not added twice.
		/// </summary>
		private List<StoreListData> m_sStoreDataList;

		/// <summary>
		/// Field order of a comma-separated store line in StoreList.ini. A line is used only when
		/// its field count equals the number of members here, five, and only RECV_PATH, ACCOUNT and
		/// PASSWORD are passed on to StoreListData.
		/// </summary>
		private enum StoreListColumns{
			ID,
			Name,
			RECV_PATH,
			ACCOUNT,
			PASSWORD
		}

		/// <summary>
		/// Whichever of the scheduler thread and the store watcher thread gets here first calls
		/// InitDBSetup, which clears this flag as its first step; the other thread then sleeps
		/// three seconds instead.
		/// </summary>
		private bool m_bFirstInitDbSetup = true;

		/// <summary>
		/// Per-store outcome of one distribution round. The watcher sets Unsent just before
		/// starting a store's copy thread, CopyFile replaces it with OK or NG, and the watcher does
		/// not finish the round while any store is still Unsent.
		/// </summary>
		private enum CopyFileToStoreResult{
			Unsent,
			OK,
			NG
		}

		/// <summary>
		/// Written by the per-store copy threads and read by the head office watcher thread. Each
		/// copy thread only updates its own existing key and never adds one, which is why CopyFile
		/// checks ContainsKey first.
		/// </summary>
		private Dictionary<StoreListData, CopyFileToStoreResult> m_dicCopyFileResultList;

		/// <summary>
		/// One copy thread per store. A Thread object can be started only once, so after a round
		/// the watcher replaces each finished store's thread with a new one before the next round
		/// starts them.
		/// </summary>
		private Dictionary<StoreListData, Thread> m_dicStoreCopyThreadList;

		/// <summary>
		/// Construction does no work; events are reset and threads created in Start.
		/// </summary>
		public Scheduler()
		{
		}

		/// <summary>
		/// Scheduler operations
		/// </summary>
		static public SlpOperationId [] aSlpOpIds = {	SlpOperationId.none,
												 SlpOperationId.BackupRestore,
												 SlpOperationId.BackupRestore,
												 SlpOperationId.BatchMode,
												 SlpOperationId.none,
												 SlpOperationId.none,
												 SlpOperationId.none,
												 SlpOperationId.none,
												 SlpOperationId.none,
												 SlpOperationId.none,
												 SlpOperationId.TextExport,
												 SlpOperationId.none,
												 SlpOperationId.none,
												 SlpOperationId.none,
												 SlpOperationId.none,
												 SlpOperationId.none,
												 SlpOperationId.TextExport,
												 SlpOperationId.none,
												 SlpOperationId.none};


		/// <summary>
		/// List of scheduled operations
		/// </summary>
		static public ArrayList OperationList
		{
			// A new list is built on every get, so callers may change it without affecting the
			// scheduler.
			get
			{
				ArrayList OpList = new ArrayList();
				ScheduleOpType nScheduleOpType = 0;

				// One entry is made per op type from Export through ExportPluProd. Types beyond
				// aSlpOpIds get SlpOperationId.none.
				for (nScheduleOpType = ScheduleOpType.TextExport; nScheduleOpType <= ScheduleOpType.ExportPluTotal; ++nScheduleOpType)
				{
					ScheduleOpDef ScheduleOp;
					// The op type's integer value indexes aSlpOpIds directly, so entry n belongs
					// to the op type whose value is n. The array holds 19 entries, so types with
					// values 19 and above take the else branch.
					if ((int)nScheduleOpType < aSlpOpIds.Length)
					{
						ScheduleOp = new ScheduleOpDef(nScheduleOpType, aSlpOpIds[(int)nScheduleOpType]);
					}
					else
					{
						ScheduleOp = new ScheduleOpDef(nScheduleOpType, SlpOperationId.none);
					}

					OpList.Add(ScheduleOp);
				}
				return OpList;
			}
		}

		/// <summary>
		/// Do necessary when SetupEvent raised
		/// </summary>
		public void OnSetupEvent()
		{
			// Setup events raised while the scheduler is stopped are ignored, since no thread is
			// waiting on the event.
			if (!m_bIsRunning)
			{
				return;
			}
			theApp.m_EventLog.LogMessage("Scheduler setup changed.");
			// Wakes WaitAny in SchedulerThread with index 0, which skips the time check and runs a
			// full operations pass at once, so setup changes take effect without waiting for the
			// next scheduled time.
			m_eventCommand.Set();
		}

		/// <summary>
		/// Do neccessary when GeneralSetupEvent raised
		/// </summary>
		public void OnGeneralSetupEvent()
		{
			if (!m_bIsRunning)
			{
				return;
			}
			// The watcher thread sees index 0 from WaitAny, leaves its loop and, from its finally
			// block, starts a new watcher, which rereads its paths and configuration.
			m_eventRestartWatcher.Set();
		}

		/// <summary>
		/// Gets the next operation execution time
		/// </summary>
		private DateTime NextExecTime
		{
			get
			{
				// MaxValue is the result when nothing is scheduled; an item reporting MinValue has
				// no pending run and is skipped. Example: an op due at 10:05 and a batch load due
				// at 10:02 give 10:02.
				DateTime dtNextTime = DateTime.MaxValue;

				//	Find next scheduled time out of all scheduled operations
				foreach(ScheduleItem item in (ArrayList)theApp.theSetup.m_ScheduledOps.m_aOps)
				{
					DateTime dtTime = item.NextExecTime;
					if (dtTime != DateTime.MinValue && dtTime < dtNextTime)
					{
						dtNextTime = dtTime;
					}
				}

				//	Find next scheduled time out of all scheduled price changes
				if (m_aBatchPriceChanges != null)
				{
					foreach(ScheduleItem item in m_aBatchPriceChanges)
					{
						DateTime dtTime = item.NextExecTime;
						if (dtTime != DateTime.MinValue && dtTime < dtNextTime)
						{
							dtNextTime = dtTime;
						}
					}
				}

				//	Find next scheduled time out of all scheduled promotions
				if (m_aPromotion != null)
				{
					foreach(ScheduleItem item in m_aPromotion)
					{
						DateTime dtTime = item.NextExecTime;
						if (dtTime != DateTime.MinValue && dtTime < dtNextTime)
						{
							dtNextTime = dtTime;
						}
					}
				}

				//	Find next scheduled time out of all scheduled batch loads
				DateTime dt = theApp.theBatches.NextExecTime;
				if (dt != DateTime.MinValue && dt < dtNextTime)
				{
					dtNextTime = dt;
				}
			
				return dtNextTime;
			}
		}

		/// <summary>
		/// Gets timeout value for waiting until a scheduled operation
		/// </summary>
		/// <param name="dtNextExecTime">Next execution time</param>
		/// <returns>Timeout value</returns>
		private TimeSpan GetTimeOut(DateTime dtNextExecTime)
		{
			// Converts the gap to the next run into a wait. Example: 30 s away gives 30 s; 10
			// minutes away or MaxValue gives 2 minutes; a time already passed gives a negative
			// gap, which becomes 5 s.
			TimeSpan tsTimeOut = (TimeSpan)(dtNextExecTime - DateTime.Now);

			//	Max timeout two minutes, min timeout five seconds
			if (tsTimeOut.TotalMinutes > 2)
			{
				tsTimeOut = new TimeSpan(0,2,0);
			}
			else
			{
				if (tsTimeOut.TotalSeconds <= 5)
				{
					tsTimeOut = new TimeSpan(0,0,5);
				}
			}
			return tsTimeOut;
		}

		/// <summary>
		/// Scheduler thread entry
		/// </summary>
		public void SchedulerThread()
		{
			//	Setup wait handles
			WaitHandle [] waitHandles = { m_eventCommand,
										  m_eventShutdown };

			// Loop control for the thread; only the shutdown event or a cleared m_bIsRunning sets
			// it.
			bool bShutdown = false;
			int nWaitRet;

			// Taken before the first wait so the first timeout already reflects the current
			// schedule.
			DateTime dtNextExecTime = this.NextExecTime;
			// Starts at now, so the first timeout also runs the housekeeping block.
			DateTime dtNextQueueTime = DateTime.Now;

			TimeSpan tsTimeOut = GetTimeOut(dtNextExecTime);
			// Set when the setup lock could not be taken. While true, a timeout goes straight into
			// the operations pass instead of waiting for dtNextExecTime, so the locked pass is
			// retried after the 10 s timeout.
			bool bNothingExecuted = false;

			theApp.m_EventLog.LogMessage("Starting scheduler");

			// InitDBSetup clears the flag itself, so it runs once across this thread and the store
			// watcher.
			if (m_bFirstInitDbSetup)
			{
				this.InitDBSetup();
			}
			else
			{
				Thread.Sleep(3000);
			}
			try
			{
				// Runs at startup because m_bFirstRun is still true; its finally clears
				// m_bFirstRun, after which DoKeepSalesTransData only acts in its midnight window.
				// It rethrows after logging, hence this second catch.
				this.DoLoadSalesTransData();
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
			}

			//	Loop until told to shutdown
			while(!bShutdown)
			{
				//	Wait for next scheduled execution or command to process
				nWaitRet = WaitHandle.WaitAny(waitHandles, tsTimeOut, true);

				// Housekeeping runs only on timeouts and at most once per two minutes, however
				// short the current timeout is.
				if ((nWaitRet == WaitHandle.WaitTimeout) && (DateTime.Now > dtNextQueueTime))
				{
					try
					{
						this.DoHouseKeeping();
						this.DoZipKeeping();
						this.DoKeepSalesTransData();
						this.DoRetryComms();
					}
					catch (Exception e)
					{
						theApp.m_EventLog.LogException(e);
					}
					// Measured from the end of housekeeping, so a slow pass pushes the next one
					// back.
					dtNextQueueTime = DateTime.Now + new TimeSpan(0,2,0);
				}

				// A timeout before the next scheduled time does nothing more than recompute the
				// wait. When nothing was scheduled (MaxValue) the next time is re-read, so items
				// added meanwhile are picked up.
				if (!bNothingExecuted && nWaitRet == WaitHandle.WaitTimeout && DateTime.Now < dtNextExecTime)
				{
					if(dtNextExecTime.Equals(DateTime.MaxValue))
					{
						dtNextExecTime = NextExecTime;
					}
					tsTimeOut = GetTimeOut(dtNextExecTime);
					continue;
				}
				
				// A command (0) and a timeout at or after the scheduled time both fall through to
				// the operations pass; shutdown leaves the loop without it.
				switch (nWaitRet)
				{
						//	Process operations command
					case 0:
						break;

						//	Shutdown
					case 1:
						bShutdown = true;
						continue;

						//	Wait timed out
					case WaitHandle.WaitTimeout:
						break;

					default:
						continue;
				}

				//	Operations
				try
				{
					// Reloads the cached price change times from open databases only, then applies
					// any that are due, before the general scheduled ops.
					if (theApp.theSetup.IsDataSupported(SlpDataTableId.PriceChanges))
					{
						// Load up any price changes from database
						RefreshBatchPriceChanges(true);

						//	Execute any batch price changes
						DoBatchPriceChanges();
					}

					// Promotions follow the same reload-then-execute order as price changes.
					if (theApp.theSetup.IsDataSupported(SlpDataTableId.Promotion))
					{
						// Load up any promotion from database
						this.RefreshPromotion(true);

						//	Execute any promotion
						this.DoPromotion();
					}

					//	Execute any auto batch loads
					DoLoadBatches();
					
					//	Try to get setup lock
					SlpLock lockSetup = (SlpLock)theApp.theSetup.m_aSetupLocks[(int)SlpSetupType.ScheduledOps];
					// The scheduled ops list belongs to setup and can be edited elsewhere, so it
					// is only walked while this setup lock is held.
					if (lockSetup.SetLock(true))
					{
						//	Execute any scheduled ops
						DoScheduleOps(ref lockSetup);

						//	Release lock
						lockSetup.ReleaseLock();

						//	Calc next execution time & timeout
						dtNextExecTime = NextExecTime;
						// Computed after the lock is released, from the times just updated by
						// ExecuteItem.
						tsTimeOut = GetTimeOut(dtNextExecTime);
						// Returns the loop to normal timing after a lock failure.
						bNothingExecuted = false;
					}
					else
					{
						//	Log error
						theApp.m_EventLog.LogMessage("Scheduler error: " + SlpUtils.GetErrorMessage(SlpErrCode.DataIsLocked));
						//设置一个错误锁的时间限制
						tsTimeOut = new TimeSpan(0, 0, 10);
						//	Calc next execution time
						dtNextExecTime = NextExecTime;
						// Makes the next timeout run the operations pass again after 10 s even
						// though dtNextExecTime may still lie ahead.
						bNothingExecuted = true;
					}
				}
				catch(Exception e)
				{
					// Any exception from the pass is logged and the schedule recomputed, so the
					// loop keeps running.
					theApp.m_EventLog.LogException(e);
					dtNextExecTime = NextExecTime;
					tsTimeOut = GetTimeOut(dtNextExecTime);
					bNothingExecuted = false;
				}

				//	Break out if we are no longer running
				if (!m_bIsRunning)
				{
					// Stop both sets the shutdown event and clears m_bIsRunning; this check ends
					// the loop after a command-triggered pass too.
					bShutdown = true;
				}
			}

			// Reached only after the loop ends; the thread then returns.
			theApp.m_EventLog.LogMessage("Shutting down scheduler");
		}

		private void InitDBSetup()
		{
			// Cleared first, so the other thread skips this method even if this call fails or
			// returns early.
			this.m_bFirstInitDbSetup = false;
			SlpClient slpClient = new SlpClient();
			try {
				string defaultPath = theApp.m_sWorkDirectory;
				theApp.m_EventLog.LogMessage("Path : " + defaultPath);
				//If it participates in cluster, a DefaultPath.txt file will be created under applogic by linking server.
				if (File.Exists(defaultPath + @"\DefaultPath.txt")) {
					// Only the first line, the database path, is read; the file is deleted right
					// after so the setup runs once per file.
					StreamReader fileIn = new StreamReader(defaultPath + @"\DefaultPath.txt");
					string databasePath = fileIn.ReadLine();
					fileIn.Close();
					SlpUtils.DeleteFile(defaultPath + @"\DefaultPath.txt");
					//Only continue for a Firebird single file database with a given path
					if (theApp.theSetup.m_dbSettings.GetSingleFileDbDef().m_nDbEngine != SlpDbEngine.Firebird || databasePath == "")
					{
						// Only the Firebird single-file engine is handled, and only when the file
						// held a non-empty path.
						return;
					}

					// A server-side login is needed before the setup object can be read and
					// written.
					if (slpClient.ServerSideLogin("Scheduler", null) != SlpErrCode.OK)
					{
						return;
					}

					object dbSettings;
					// The true argument pairs with the LockSetupObject(..., false) calls below, on
					// both the normal and the exception path.
					slpClient.GetSetupObject(SlpSetupType.dbSettings, true, out dbSettings);
					SlpDbDef defDatabase = ((SlpDbSettings)dbSettings).GetSingleFileDbDef();
					if (defDatabase.m_nDbEngine == SlpDbEngine.Firebird) {
						//If the path does not exist, then create one.
						if (!string.IsNullOrEmpty(defDatabase.m_sDbName) 
							&& !Directory.Exists(Path.GetDirectoryName(defDatabase.m_sDbName)))
						{
							// Creates the folder of the configured database file so the file can
							// be created there.
							Directory.CreateDirectory(Path.GetDirectoryName(defDatabase.m_sDbName));
						}

						// Writes the settings back, and only for that engine.
						slpClient.PutSetupObject(SlpSetupType.dbSettings, dbSettings);
					}
					// Releases the setup object on the normal path; the catch below releases it
					// when an exception occurs.
					slpClient.LockSetupObject(SlpSetupType.dbSettings, false);
				}
			}
			catch (Exception e) {
				theApp.m_EventLog.LogException(e);
				// Also reached when the exception came before the setup object was fetched.
				slpClient.LockSetupObject(SlpSetupType.dbSettings, false);
			}
		}

		/// <summary>
		/// Start the scheduler
		/// </summary>
		public void Start()
		{
			// Returns unless at least one of the scheduler operation, the meat cut test buy item
			// operation or promotion data is supported.
			if (!theApp.theSetup.IsOperationSupported(SlpOperationId.Scheduler) && 
				!theApp.theSetup.IsOperationSupported(SlpOperationId.MeatCutTestBuyItem) 
				&& !theApp.theSetup.IsDataSupported(SlpDataTableId.Promotion))
			{
				//	Exit if no scheduled operations are supported
				return;
			}

			//	Check not already started
			if (m_bIsRunning)
			{
				// A second Start while running is ignored, so threads are never duplicated.
				return;
			}

			//	Load up any price changes from database
			if (theApp.theSetup.IsDataSupported(SlpDataTableId.PriceChanges))
			{
				// Loads from all databases, not only the open ones, so the first NextExecTime in
				// the thread already sees pending price changes.
				RefreshBatchPriceChanges(false);
			}

			//	Init events
			m_eventCommand.Reset();
			// Clears signals left by an earlier Stop, so new threads do not exit on their first
			// wait.
			m_eventShutdown.Reset();
			// A stale restart signal would otherwise make the new watcher restart at once.
			m_eventRestartWatcher.Reset();
			// Reset together with the other events for the same reason.
			m_eventWatcherShutdown.Reset();

			// Set before the thread starts, as the thread and the event handlers test it.
			m_bIsRunning = true;
			// The thread runs SchedulerThread until shutdown.
			m_threadScheduler = new Thread(new ThreadStart(this.SchedulerThread));
			m_threadScheduler.Start();

			// Lite and silk builds run the scheduler without any folder watcher.
			if (!theApp.IsLiteVersion() && !theApp.IsSilkVersion())
			{
				// Sleeps two seconds on this thread before the watcher is created.
				StartWatcherThread();
			}

			//	Install events
			theApp.ScheduleSetupEvent += new theApp.ScheduleSetupEventDelegte(OnSetupEvent);
			// Both handlers return at once while m_bIsRunning is false.
			theApp.GeneralSetupEvent += new theApp.GeneralSetupEventDelegate(OnGeneralSetupEvent);
		}

		/// <summary>
		/// Stop the scheduler
		/// </summary>
		public void Stop()
		{
			//	Shut down only if actually running
			if (m_bIsRunning)
			{
				// Each AutoResetEvent releases one waiter: this one the scheduler thread, the next
				// one the watcher thread. Both finish their current pass before they exit.
				m_eventShutdown.Set();
				// Same effect for whichever watcher thread is running.
				m_eventWatcherShutdown.Set();
			}

			// Cleared even when the scheduler was not running, so the loops also stop at their
			// next m_bIsRunning check.
			m_bIsRunning = false;
		}

		/// <summary>
		/// Execute any comms retries
		/// </summary>
		private void DoRetryComms()
		{
			// One timestamp for the whole loop, so every item is compared with the same moment.
			DateTime dt = DateTime.Now;
			try
			{
				//	Loop through all items and do scheduled ops
				int i;
				for(i=0; i < ((ArrayList)theApp.theSetup.m_ScheduledOps.m_aOps).Count; ++i)
				{
					ScheduleItem item = (ScheduleItem)((ArrayList)theApp.theSetup.m_ScheduledOps.m_aOps)[i];
					DateTime dtExecTime = item.NextExecTime;
					// Retries are attempted for items in Retry status and also for items whose
					// next run lies in the future, such as repeating items whose last run left
					// scales to retry.
					if (item.m_nStatus == ScheduleItemSts.Retry || item.NextExecTime > dt)
					{
						//	Any scale retries still active?
						if (((ArrayList)item.m_aRetryScaleIds).Count > 0)
						{
							// DoReReceive repeats the receive for the retry scales; its comms wait
							// rebuilds m_aRetryScaleIds, so an empty list afterwards means every
							// scale answered.
							DoReReceive(item);
							if (((ArrayList)item.m_aRetryScaleIds).Count == 0)
							{
								// 再取得が成功しました
								string sLogMsg = ResourceManage.GetString("LogSchedulerCommsRetryOK");
								// Logged only when the retry list went from non-empty to empty in
								// this call.
								theApp.m_EventLog.LogMessage(sLogMsg);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				theApp.m_EventLog.LogException(e);
			}

			// Exceptions are logged and not passed on, so housekeeping continues.
			return;
		}

		/// <summary>
		/// Execute any ops that are scheduled to occur after last run
		/// </summary>
		/// <param name="setupLock">Setup lock</param>
		private void DoScheduleOps(ref SlpLock setupLock)
		{
			// Items that fall due while earlier items run wait for the next pass.
			DateTime dt = DateTime.Now;
			try
			{
				//	Loop through all items and do scheduled ops
				int i;
				for(i=0; i < ((ArrayList)theApp.theSetup.m_ScheduledOps.m_aOps).Count; ++i)
				{
					ScheduleItem item = (ScheduleItem)((ArrayList)theApp.theSetup.m_ScheduledOps.m_aOps)[i];
					DateTime dtExecTime = item.NextExecTime;
					// MinValue means the item has no pending run.
					if (dtExecTime != DateTime.MinValue && dtExecTime <= dt)
					{
						//	Execute item
						ExecuteItem(item);
						
						//	Refresh lock
						setupLock.RefreshLock(true);

						//	Delete item if required & finished
						if (item.m_bDeleteWhenFinished && item.m_nRepeatType <= ScheduleRepeatType.OnceOnly && item.m_nLastResult == SlpErrCode.OK)
						{
							((ArrayList)theApp.theSetup.m_ScheduledOps.m_aOps).Remove(item);
							// Keeps the index on the element that slid into the removed slot.
							// Example: removing index 2 of 5 moves the old index 3 to 2; --i
							// followed by ++i visits index 2 again.
							--i;
						}
					}
				}
			}
			catch(Exception e)
			{
				// Catches per pass, not per item, so an exception skips the remaining items until
				// the next pass.
				theApp.m_EventLog.LogException(e);
			}

			return;
		}

		/// <summary>
		/// Gets whether item is a database operation
		/// </summary>
		/// <param name="item">Schedule item</param>
		/// <returns>Whether 'item' is a database operation.</returns>
		static public bool IsDbOp(ScheduleItem item)
		{
			// Only backups skip opening a database, since BackupDatabase takes the db id itself;
			// every other type, even ones that do not use the database, first needs OpenDbForOp to
			// succeed.
			if (item.m_nScheduleOpType == ScheduleOpType.BackupDb)
			{
                return false;
			}

			return true;
		}

		/// <summary>
		/// Waits for comms to finish after a scheduled op
		/// </summary>
		/// <param name="slpClient">SlpClient</param>
		/// <param name="nReqId">The request id returned from the SlpServer after an asynchonous comms operation</param>
		/// <returns></returns>
		private SlpErrCode WaitForCommsToFinish(SlpClient slpClient, int nReqId)
		{
			// Overload for requests with no schedule item: it tracks no retry scales and always
			// logs.
			SlpErrCode error = SlpErrCode.OK;
			SlpErrCode scaleError = SlpErrCode.OK;
			var status = SlpScaleCmdStatus.Waiting;

			int scaleErrorCode = 0;
			Hashtable scalesSucceeded = new Hashtable();
			Hashtable scalesFailed = new Hashtable();
			Hashtable scalesNotQueued = new Hashtable();

			// Polls once a second until the status leaves Waiting and Executing, a status call
			// fails, or this SlpTimer set to 300000 runs out.
			SlpTimer slpTimer = new SlpTimer(300000L);
			while(error == SlpErrCode.OK && !slpTimer.IsTimedOut() &&
				(status == SlpScaleCmdStatus.Waiting || status == SlpScaleCmdStatus.Executing))
			{
				// A failed status call ends the loop and its error becomes the reported scale
				// error.
				if ((error = slpClient.GetScaleOpStatus(nReqId, 
					out status, out scaleError, out scaleErrorCode, out scalesSucceeded, 
					out scalesFailed, out scalesNotQueued)) != SlpErrCode.OK)
				{
					//	Networking/Other error
					scaleError = error;
				}

				// The sleep follows every status call, so even an already finished request takes
				// at least one second.
				Thread.Sleep(1000);
			}

			if (error != SlpErrCode.OK)
			{
				//	Networking/Other error
				scaleError = error;
			}

			// Values are per-scale record counts. Example: succeeded {A: 3, B: 2} gives 5.
			int totalReceiveSucceeded = 0;
			int totalReceiveFailed = 0;
			if (scalesSucceeded != null)
			{
				foreach (SlpScaleDef scaleDef in scalesSucceeded.Keys)
				{
					totalReceiveSucceeded += Convert.ToInt32(scalesSucceeded[scaleDef].ToString());
				}
			}
			if (scalesFailed != null)
			{
				foreach (SlpScaleDef scaleDef in scalesFailed.Keys)
				{
					totalReceiveFailed += Convert.ToInt32(scalesFailed[scaleDef].ToString());
				}
			}
			// The log line carries the error text, the scale error code and both totals.
			string sMsg = string.Format(ResourceManage.GetString("LogSchedulerOpComms"), SlpUtils.GetErrorMessage(scaleError), scaleErrorCode, totalReceiveSucceeded, totalReceiveFailed);

			theApp.m_EventLog.LogMessage(sMsg);

			// A networking or status error wins; otherwise the scale's own error is returned,
			// which is OK only when the scales reported OK.
			if (error == SlpErrCode.OK)
			{
				error = scaleError;
			}

			// A timeout with no error returns whatever scale error the last status call gave.
			return error;
		}

		/// <summary>
		/// Re-receives data from the scales that are still to be retried
		/// </summary>
		/// <param name="item">Schedule item</param>
		private void DoReReceive(ScheduleItem item)
		{
			try
			{
				// Nothing to retry; no login is made.
				if (((ArrayList)item.m_aRetryScaleIds).Count == 0)
				{
					return;
				}

				int reqId;

				SlpClient slpClient = new SlpClient();
				// A fresh client is used per retry and shut down below.
				if (slpClient.ServerSideLogin("Scheduler", null) == SlpErrCode.OK)
				{
					// OpenDbForOp picks the db id or file from the item according to the db mode.
					if (OpenDbForOp(slpClient, item) == SlpErrCode.OK)
					{
						switch(item.m_nScheduleOpType)
						{
							case ScheduleOpType.ReadTotalsFromScales:
								// Only the scales still listed for retry are asked again; the
								// transaction receive below takes no scale list.
								if (slpClient.ReceiveProdFromScale((ArrayList)item.m_aRetryScaleIds, out reqId) == SlpErrCode.OK &&
									reqId >= 0)
								{
									// bDoLog false keeps retries out of the event log; the
									// overload still rebuilds m_aRetryScaleIds from the scales
									// that ask to retry again.
									WaitForCommsToFinish(slpClient, item, reqId, false);
									break;
								}
								break;
							case ScheduleOpType.TransactionData:
								if (slpClient.ReceiveTransactionFromScale(out reqId) == SlpErrCode.OK
									&& reqId >= 0)
								{
									WaitForCommsToFinish(slpClient, item, reqId, false);
								}
								// Convert files to CSV if the TW county version is Alreza
								if (SlpUtils.IsTaiwanAlrezaMeatCutTest)
								{
									// Conversion runs whether or not the receive succeeded, as in
									// the scheduled TransactionData operation.
									slpClient.ConvertMeatCutFileForTWCSTC("");
								}
								else
								{
									slpClient.ConvertMeatCutFile();
								}
								break;
							default:
								break;
						}
					}
					// Closed even when OpenDbForOp failed.
					slpClient.CloseDb();
					slpClient.Shutdown();
				}
			}
			catch(Exception e)
			{
				theApp.m_EventLog.LogException(e);
			}

			return;
		}

		private bool IsNeedReReceive(ScheduleItem item, int nScaleErrorCode)
		{
			ScheduleOpType nOptype = item.m_nScheduleOpType;
			// Only the two receive operations are retried, and only for scales whose error code
			// equals SlpErrCodeScale.Retry.
			bool bRet = (nOptype == ScheduleOpType.ReadTotalsFromScales|| nOptype== ScheduleOpType.TransactionData) && 
				(nScaleErrorCode == (int)SlpErrCodeScale.Retry);
			return bRet;
		}

		/// <summary>
		/// Waits for comms to finish after a scheduled op
		/// </summary>
		/// <param name="slpClient">Slp client</param>
		/// <param name="item">Schedule item</param>
		/// <param name="nReqId">Request #</param>
		/// <param name="bDoLog">True to log the result</param>
		/// <returns></returns>
		private SlpErrCode WaitForCommsToFinish(SlpClient slpClient, ScheduleItem item, int nReqId, bool bDoLog)
		{
			// Overload used by scheduled items; item may be null, and then no scale code or retry
			// list is stored.
			SlpErrCode error = SlpErrCode.OK;
			SlpErrCode scaleError = SlpErrCode.OK;
			var status = SlpScaleCmdStatus.Waiting;

			int scaleErrorCode = 0;
			Hashtable scalesSucceeded = new Hashtable();
			Hashtable scalesFailed = new Hashtable();
			Hashtable scalesNotQueued = new Hashtable();
			// Filled by the status call with a per-scale error code for scales that did not
			// finish.
			Hashtable scalesRetry = new Hashtable();

			// Same polling rule as the other overload: once a second until done, on error, or when
			// the timer runs out.
			SlpTimer slpTimer = new SlpTimer(300000L);
			while(error == SlpErrCode.OK && !slpTimer.IsTimedOut() &&
				(status == SlpScaleCmdStatus.Waiting || status == SlpScaleCmdStatus.Executing))
			{
				if ((error = slpClient.GetScaleOpStatus(nReqId, 
					out status, out scaleError, out scaleErrorCode, out scalesSucceeded, 
					out scalesFailed, out scalesNotQueued, out scalesRetry)) != SlpErrCode.OK)
				{
					//	Networking/Other error
					scaleError = error;
				}

				Thread.Sleep(1000);
			}

			// ExecuteItem reads this code to fill the ErrorOnScale message in its end-of-run log.
			if (item != null)
				item.m_nScaleErrorCode = scaleErrorCode;

			if (error != SlpErrCode.OK)
			{
				//	Networking/Other error
				scaleError = error;
			}

			// Totals are summed the same way as in the other overload.
			int totalReceiveSucceeded = 0;
			int totalReceiveFailed = 0;
			if (scalesSucceeded != null)
			{
				foreach (SlpScaleDef scaleDef in scalesSucceeded.Keys)
				{
					totalReceiveSucceeded += Convert.ToInt32(scalesSucceeded[scaleDef].ToString());
				}
			}
			if (scalesFailed != null)
			{
				foreach (SlpScaleDef scaleDef in scalesFailed.Keys)
				{
					totalReceiveFailed += Convert.ToInt32(scalesFailed[scaleDef].ToString());
				}
			}

			// The retry list is replaced on each wait, so scales that answered this time drop out;
			// with a null retry table the old list is kept.
			if(item!=null && scalesRetry !=null)
			{
				((ArrayList)item.m_aRetryScaleIds).Clear();
				foreach (SlpScaleDef scaleDef in scalesRetry.Keys)
				{
					// The table value is unboxed as int, so the status call must store int codes.
					if (IsNeedReReceive(item, (int)scalesRetry[scaleDef]))
						((ArrayList)item.m_aRetryScaleIds).Add(scaleDef.m_nId);
				}
			}

			if (bDoLog)
			{
                string sMsg = ResourceManage.GetString("LogSchedulerOpComms");
                string errorMsg;
                // The ErrorOnScale message text holds a format slot that receives the scale error
                // code.
                if (scaleError == SlpErrCode.ErrorOnScale)
                {
                    errorMsg = string.Format(SlpUtils.GetErrorMessage(scaleError), scaleErrorCode);
                }
                else
                {
                    errorMsg = SlpUtils.GetErrorMessage(scaleError);
                }
				string msg = string.Format(sMsg, errorMsg,scaleErrorCode, totalReceiveSucceeded, totalReceiveFailed);

				theApp.m_EventLog.LogMessage(msg);
			}

			// A networking or status error takes precedence over the scale's own error.
			if (error == SlpErrCode.OK)
			{
				error = scaleError;
			}

			return error;
		}

		/// <summary>
		/// Opens the db for an operation
		/// </summary>
		///	<param name="slpClient">SlpClient</param>
		/// <param name="item">Schedule item, this must indicate a DB op</param>
		/// <returns>.</returns>
		private SlpErrCode OpenDbForOp(SlpClient slpClient, ScheduleItem item)
		{
			// DbOpenError is returned when the mode matches none of the three cases.
			SlpErrCode error = SlpErrCode.DbOpenError;

			switch(theApp.theSetup.m_dbSettings.m_nMode)
			{
				case SlpDbMode.slpDbModeSingleDb:
					// Single-db mode has one database with id 0.
					error = slpClient.OpenDb(0);
					break;

				case SlpDbMode.slpDbModeDepartment:
					// Department mode opens the item's own database id.
					error = slpClient.OpenDb(item.m_nDbId);
					break;

				case SlpDbMode.slpDbModeFileBased:
					// File-based mode opens by the item's file name.
					error = slpClient.OpenDb(item.m_sDbFileName);
					break;
			}

			return error;
		}

		/// <summary>
		/// Do scheduler operation
		/// </summary>
		/// <returns>SlpErrCode</returns>
		private SlpErrCode DoOperation(SlpClient slpClient, ScheduleItem item)
		{
			// Runs the item's operation against the already opened client; types with no case
			// return OK.
			SlpErrCode error = SlpErrCode.OK;

			switch (item.m_nScheduleOpType)
			{
				case ScheduleOpType.ReadTotalsFromScales:
					bool bIsStockServerSupported = false;
					int reqId;
					// The second output tells whether a stock server handled the receive.
					error = slpClient.ReceiveProdFromScale(out reqId, out bIsStockServerSupported);
					if (error == SlpErrCode.OK && reqId >= 0)
					{
						error = WaitForCommsToFinish(slpClient, item, reqId, true);
					}
					// Both results are kept because error is reused by the second receive; either
					// failure triggers the mail below.
					SlpErrCode error1 = error;
					SlpErrCode error2 = SlpErrCode.OK;

					// 如果没有Stock，那么就Request到EthernetMasterLink来接收SR2000
					if (!bIsStockServerSupported)
					{
						// Without a stock server a second receive is requested for the other scale
						// family. When this path runs, its result is the returned error.
						error = slpClient.ReceiveProdFromScaleSr2000(out reqId);
						if (error == SlpErrCode.OK && reqId >= 0)
						{
							error = WaitForCommsToFinish(slpClient, item, reqId, true);
						}
						error2 = error;
					}

					if (error1 != SlpErrCode.OK || error2 != SlpErrCode.OK)
					{
						string subject = @" Read Production Totals Error";
						string body = "Time:\t\t" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\r\n" +
							" Error:\tRead Production Totals from Scale";

						string strMailSendResult = theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.ReadProdTotals, subject, body);
						// Three mail outcomes are logged: an empty result as the Mail Sent OK
						// resource, "1" as the No Mail Send resource, and any other text as it
						// stands.
						if (strMailSendResult == "")
						{
							slpClient.WriteServerLog(ResourceManage.GetString("Mail Sent OK"));
						}
						else if (strMailSendResult == "1")
						{
							slpClient.WriteServerLog(ResourceManage.GetString("No Mail Send "));
						}
						else
						{
							slpClient.WriteServerLog(strMailSendResult);
						}
					}
					break;

				case ScheduleOpType.TextExport:
					TextExport textExporter = new TextExport(slpClient, (SlpSetupExport)item.m_Operation);
					// A null progress argument runs the export without progress display.
					error = textExporter.DoExport(null);
					break;

				case ScheduleOpType.TextImport:
					TextImport textImporter = new TextImport(slpClient, (SlpSetupImport)item.m_Operation);
					int nRequestId;
					ArrayList aReceiveScaleIds;
					ArrayList aSendScaleIds;
					// The returned request id is waited on only when the import itself succeeded.
					error = textImporter.DoImport(out nRequestId, null, false, out aReceiveScaleIds, out aSendScaleIds);
					if (error == SlpErrCode.OK)
					{
						error = WaitForCommsToFinish(slpClient, item, nRequestId, true);
					}
					break;

				case ScheduleOpType.CompactDb:
					// A database unknown to the app gives DbOpenError instead of an exception.
					SlpAppDb slpDb = theApp.GetDbById(item.m_nDbId);
					if (slpDb != null)
					{
						// Locks the db object so other code that locks the same object does not
						// run during the compact.
						lock (slpDb)
						{
							error = slpDb.Compact();
						}
					}
					else
					{
						error = SlpErrCode.DbOpenError;
					}
					break;

				case ScheduleOpType.BackupDb:
					// Runs without an opened database, since IsDbOp is false for this type.
					error = theApp.BackupDatabase(item.m_nDbId);
					if (error != SlpErrCode.OK)
					{
						string subject = @" Backup Database Error";
						string body = "Time:\t\t" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\r\n" +
							" Error:\tBackup Database";

						string strMailSendResult = theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.BackupDatabase, subject, body);
						if (strMailSendResult == "")
						{
							slpClient.WriteServerLog(ResourceManage.GetString("Mail Sent OK"));
						}
						else if (strMailSendResult == "1")
						{
							slpClient.WriteServerLog(ResourceManage.GetString("No Mail Send "));
						}
						else
						{
							slpClient.WriteServerLog(strMailSendResult);
						}

					}
					break;

				case ScheduleOpType.EmailScaleStatus:
					SlpArrayList aScaleStatusList;
					// The status list is logged and mailed whatever this call returns, and its
					// error is the operation result.
					error = slpClient.GetScaleStatusList(out aScaleStatusList);
					slpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, aScaleStatusList);

					string subject2 = "";
					string body2 = "";
					// GetEmailText fills both the subject and the body from the status list.
					GetEmailText(aScaleStatusList, ref subject2, ref body2);

					string strMailSendResult2 = theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.OfflineScaleCheck,
						subject2, body2);
					if (strMailSendResult2 == "")
					{
						slpClient.WriteServerLog(ResourceManage.GetString("Mail Sent OK"));
					}
					else if (strMailSendResult2 == "1")
					{
						slpClient.WriteServerLog(ResourceManage.GetString("No Mail Send "));
					}
					else
					{
						slpClient.WriteServerLog(strMailSendResult2);
					}
					break;
				case ScheduleOpType.HostImport:
					// The code is upper-cased and trimmed, and host importers are matched on it
					// exactly.
					string sCustCode = theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper().Trim();
					// DoHostImport returns OperationNotSupported for an empty code.
					error = DoHostImport(slpClient, item, sCustCode);
					break;
				case ScheduleOpType.HostImportIngredients:
					// Ingredient imports ignore the customer code and always use one importer.
					error = DoHostImportIngred(slpClient, item);
					break;
				case ScheduleOpType.LogScaleStatus:
					// Same status fetch as EmailScaleStatus, but only written to the import log.
					error = slpClient.GetScaleStatusList(out aScaleStatusList);
					slpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, aScaleStatusList);
					break;
				case ScheduleOpType.BackupAndClearLog:
					// The backup's outcome is not checked, so this type reports OK.
					slpClient.BackupAllLog();
					break;
				case ScheduleOpType.DeleteAllPlu:
					// DoDeleteAllPlu returns nothing, so this type also reports OK.
					DoDeleteAllPlu(slpClient);
					break;
				case ScheduleOpType.PromoMsg:
					// Items whose operation is not a promotion message do nothing and report OK.
					if (item.m_Operation is SlpPromoMsg)
					{
						// DoSendPromoMsg leaves reqId at -1 when nothing was sent, and the wait is
						// then skipped.
						error = DoSendPromoMsg(slpClient, item, out reqId);
						if (error == SlpErrCode.OK && reqId >= 0)
						{
							error = WaitForCommsToFinish(slpClient, item, reqId, true);
						}
					}
					break;
				case ScheduleOpType.CurrencyConvert:
					// Backs up the database first; conversion runs only after a successful backup.
					error = DoCurrenyConvert(slpClient, item.m_nDbId);
					break;
				case ScheduleOpType.TransactionData:
					error = slpClient.ReceiveTransactionFromScale(out reqId);
					// The request result is kept apart from the comms result so that either
					// failure triggers the mail.
					SlpErrCode errorReceive = error;
					if (error == SlpErrCode.OK && reqId >= 0)
					{
						error = WaitForCommsToFinish(slpClient, item, reqId, true);
					}

					// Convert files to CSV if the TW county version is Alreza
					if (SlpUtils.IsTaiwanAlrezaMeatCutTest)
					{
						slpClient.ConvertMeatCutFileForTWCSTC("");
					}
					else
					{
						// Conversion runs even when the receive failed.
						slpClient.ConvertMeatCutFile();
					}

					if (errorReceive != SlpErrCode.OK || error != SlpErrCode.OK)
					{
						string subject = @" Read Transaction Data Error";
						string body = "Time:\t\t" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\r\n" +
							" Error:\tRead Transaction Data from Scale";

						string strMailSendResult = theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.ReadTransTotals, subject, body);
						if (strMailSendResult == "")
						{
							slpClient.WriteServerLog(ResourceManage.GetString("Mail Sent OK"));
						}
						else if (strMailSendResult == "1")
						{
							slpClient.WriteServerLog(ResourceManage.GetString("No Mail Send "));
						}
						else
						{
							slpClient.WriteServerLog(strMailSendResult);
						}
					}
					break;
                case ScheduleOpType.DateTime:
                    // The request is not waited on; the result is only whether it was queued.
                    error = slpClient.SendDateTimeToScale(null, out reqId);
                    break;
                case ScheduleOpType.ScaleOperationError:
                    // Scales that are enabled and whose model keeps an error log.
                    ArrayList aEnabledScaleIdList = new ArrayList();
                    ArrayList aCmdList = new ArrayList();
                    error = slpClient.GetScaleStatusList(out aScaleStatusList);
                    if (error == SlpErrCode.OK)
                    {
                        foreach (SlpScaleSts scaleSts in (ArrayList)aScaleStatusList)
                        {
                            if (!scaleSts.m_bIsEnabled)
                                continue;

                            // Disabled scales and models without an error log are not asked.
                            if (IsScaleSupportsElog(scaleSts.m_nModel))
                            {
                                aEnabledScaleIdList.Add(scaleSts.m_nId);
                            }
                        }

                        if (aEnabledScaleIdList.Count > 0)
                        {
                            // One non-db receive command for the chosen scales; its numeric
                            // arguments are passed as they stand.
                            aCmdList.Add(new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveNonDb, 2, 0, 0));
                            error = slpClient.RequestScaleOp(aEnabledScaleIdList, aCmdList, out reqId);
                            if (error == SlpErrCode.OK)
                            {
                                // This result is replaced by the error log fetch below.
                                error = WaitForCommsToFinish(slpClient, reqId);

                                SlpArrayList aElogList;
                                error = slpClient.GetScaleElogList(out aElogList);
                                bool bIsNeedToSendEmail = false;
                                StringBuilder sbBody = new StringBuilder();
                                sbBody.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") 
                                    + "     Scale operations error(s) \r\n");
                                sbBody.Append("Scale\t\t|\tCode\t|\tLast Occured\t| Count\t|\tDescription\r\n");
                                foreach (SlpScaleElog scaleElog in (ArrayList)aElogList)
                                {
                                    string sScaleName = "";
                                    foreach (SlpScaleSts scaleSts in (ArrayList)aScaleStatusList)
                                    {
                                        // Name lookup by scale id; if several entries match, the
                                        // last one wins.
                                        if (scaleSts.m_nId == scaleElog.m_nId)
                                        {
                                            sScaleName = scaleSts.m_sName;
                                        }
                                    }

                                    if (((ArrayList)scaleElog.m_aScaleErrors).Count > 0)
                                    {
                                        foreach (SlpScaleElogEntry errorDesc in (ArrayList)scaleElog.m_aScaleErrors)
                                        {
                                            // A mail is sent only when some logged error id
                                            // matches an enabled entry in the email filter list,
                                            // yet the body lists every error, matched or not.
                                            foreach (SlpField slpField in (ArrayList)theApp.theSetup.m_Emails.m_aFilterList)
                                            {
                                                if (slpField.m_nId == errorDesc.m_nErrorId && slpField.m_bIsEnabled)
                                                {//如果包含在设置中，错误数据需要发送只自己的版本中
                                                    bIsNeedToSendEmail = true;
                                                }
                                            }
                                            // One tab-separated row per error: scale, code, last
                                            // event, count, message.
                                            sbBody.Append(sScaleName
                                                + "\t|\t" + errorDesc.m_nErrorId.ToString()
                                                + "\t|\t" + errorDesc.m_dtLastEvent.ToString()
                                                + "\t|\t" + errorDesc.m_nCount.ToString()
                                                + "\t|\t" + errorDesc.m_sErrorMsg
                                                + "\r\n");
                                        }
                                    }
                                }
                               if (bIsNeedToSendEmail)  //如果有错误的，就可以发送邮件
                               {
                                   // Sent through SendErrorOpEmail, which logs and swallows its
                                   // own exceptions.
                                   SendErrorOpEmail(sbBody.ToString(),slpClient);
                               }
                            }
                        }
                    }
                    break;
                case ScheduleOpType.DeleteAllItem:
                    //　DataImportSetupにある「全て削除」の機能と同じ

                    DoDeleteAllItem(slpClient);
                    break;
                case ScheduleOpType.CompareAndSyncPlu:
                    // Compares PLUs between database and scales and resends differences; its
                    // outcome is written to its own log, and the type reports OK.
                    DoCompareAndSync(slpClient);
                    break;
                case ScheduleOpType.ReceiveScaleData:
                    if (item.m_Operation is SlpSetupReceiveData)
                    {
                        // Receives the data type chosen in the step from the step's scale.
                        error = DoReceiveScaleData(slpClient,item, out reqId);
                        if (error == SlpErrCode.OK && reqId >= 0)
                        {
                            error = WaitForCommsToFinish(slpClient, item, reqId, true);
                        }
                    }
                    break;
                case ScheduleOpType.ExportPluTotal:
                    // Object initializer passes the client and the item to the PLU total export.
                    error = new TextExportPluProd { m_SlpClient = slpClient, m_scheduleItem = item }.DoExportPluProd(null);
                    break;
            }

			// The result of the last step in the chosen case.
			return error;
		}

        /// <summary>
        /// 发送错误Email
        /// </summary>
        /// <param name="sbody"></param>
        /// <param name="slpclient"></param>
        private void SendErrorOpEmail(string sbody, SlpClient slpclient)
        {
            // Exceptions from mailing are logged here so the calling operation is not interrupted.
            try
            {
                string subject = @" Error on Scale Operation ";
                string body = sbody;
                string strMailSendResult = theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.ErrorOnScaleOperation, subject, body);
                if (strMailSendResult == "")
                {
                    slpclient.WriteServerLog(ResourceManage.GetString("Mail Sent OK"));
                }
                else if (strMailSendResult == "1")
                {
                    slpclient.WriteServerLog(ResourceManage.GetString("No Mail Send "));
                }
                else
                {
                    slpclient.WriteServerLog(strMailSendResult);
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
            }
        }

        private bool IsScaleSupportsElog(SlpScaleModel nModel)
        {
            // Every model except these four is treated as keeping an error log.
            return nModel != SlpScaleModel.em1060
                && nModel != SlpScaleModel.em106
                && nModel != SlpScaleModel.MkScal
                && nModel != SlpScaleModel.Generic;
        }

        private void DoCompareAndSync(SlpClient slpClient)
        {
            // Compare-and-sync results go to a dedicated log kept for the client's configured
            // number of days.
            SlpEventLogForCompareSync compareSyncResult = new SlpEventLogForCompareSync(slpClient.m_nEventLogKeepDays);

            SlpEventLogForCompareSync el = compareSyncResult;
            DateTime dtNow = DateTime.Now;
            el.LogFreeMessage(dtNow.ToString() + "|G " + String.Format(ResourceManage.GetString("CompareStart"), slpClient.m_sUserName));
            // Stays false only when every enabled scale was online and nothing needed sending;
            // then AllOk is logged.
            bool isNeedToSync = false;
            SlpErrCode error;

            int reqIdHost = -1;

            // Get scale list
            SlpArrayList aScaleStatusList;
            error = slpClient.GetScaleStatusList(out aScaleStatusList);
            // No scales at all: the run logs that and stops.
            if (((ArrayList)aScaleStatusList).Count == 0)
            {
                compareSyncResult.LogMessage(ResourceManage.GetString("NoScales"));
                return;
            }

            // for source cancel plu stock
            ArrayList scaleIds = new ArrayList();
            // The PLU cancel goes to every listed scale, enabled or not, and is waited on before
            // comparing.
            foreach (SlpScaleSts scaleSts1 in (ArrayList)aScaleStatusList)
                scaleIds.Add(scaleSts1.m_nId);
            ArrayList cmdList = new ArrayList();
            SlpScaleCmd cancelPluCmd = new SlpScaleCmd(SlpScaleOp.CancelPlu, 0, 0, 0);
            cmdList.Add(cancelPluCmd);
            slpClient.RequestScaleOp(scaleIds, cmdList, out reqIdHost);
            WaitForCommsToFinish(slpClient, reqIdHost);

            // Refresh scale status
            if (slpClient.GetScaleStatusList(out aScaleStatusList) != SlpErrCode.OK)
                return;

            // compare table Id 追加はここの配列の値を変更
            List<SlpDataTableId> iTableIds = new List<SlpDataTableId>();
            // Only PLUs are compared; more tables would be added to this list.
            iTableIds.Add(SlpDataTableId.PLU);

            // enable scale id list
            ArrayList enableScaleIdList = new ArrayList();
            foreach (SlpScaleSts scaleSts in (ArrayList)aScaleStatusList)
            {
                if (scaleSts.m_bIsEnabled)
                {
                    // Enabled but offline scales are logged and left out of the compare; they also
                    // suppress the AllOk line.
                    if (!scaleSts.m_bIsConnected)
                    {
                        compareSyncResult.LogMessage(String.Format(ResourceManage.GetString("scalewasoffline"),scaleSts.m_sName));
                        isNeedToSync = true;
                        continue;
                    }
                    enableScaleIdList.Add(scaleSts.m_nId);
                }
            }
            //No enabled scale is online
            if (enableScaleIdList != null && enableScaleIdList.Count == 0)  return;

            // Sync commands data
            cmdList = new ArrayList();
            // A fresh command list for the compare phase; the -1 request id means no wait unless a
            // request is made.
            reqIdHost = -1;
            SlpScaleCmd cmd;
            foreach (SlpDataTableId iTableId in iTableIds)
            {
                compareSyncResult.LogMessage(ResourceManage.GetString("Table Name : ")+iTableId.ToString());
                // Compares all scales (null list) for one table and waits for that request before
                // reading results.
                error = slpClient.CompareScaleVsDb(null, iTableId, out reqIdHost);
                WaitForCommsToFinish(slpClient, reqIdHost);

                // Get compare results
                ArrayList aResultList = null;
                // Results are fetched only for the enabled, online scales.
                error = slpClient.GetCompareResults(enableScaleIdList, out aResultList);

                foreach (SlpScaleCompareResult result in aResultList)
                {
                    bool blnScaleNameFound = false;
                    // Is there an error of different field?
                    if (result.IsDifferent)
                    {
                        foreach(string o in (ArrayList)result.m_CompareDetails)
                        {
                            // Detail lines are comma-split. Two parts log a PLU number and one
                            // text. Three or more parts with a numeric first part log the PLU
                            // number and every part after the second, the scale name. Example:
                            // "12,S1,Price" logs PLU No.:12 then Price. Any other line logs the
                            // scale name once per result.
                            String[] a = o.ToString().Split(new char[1] { ',' });
                            if (a.Length == 2)
                            {
                                compareSyncResult.LogMessage(ResourceManage.GetString("PLU No.") + ":" + a[0]);
                                compareSyncResult.LogMessage(a[1]);
                            }
                            else if (a.Length >= 3)
                            {
                                int tmp = 0;
                                if (Int32.TryParse(a[0], out tmp))
                                {
                                    for (int i = 0; i < a.Length; i++)
                                    {
                                        if (i == 0)
                                        {
                                            compareSyncResult.LogMessage(ResourceManage.GetString("PLU No.") + ":" + a[0]);
                                        }
                                        else if (i == 1)
                                        {
                                            continue;//skip scale name
                                        }
                                        else
                                        {
                                            compareSyncResult.LogMessage(a[i]);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (!blnScaleNameFound)
                                {
                                    blnScaleNameFound = true;
                                    compareSyncResult.LogMessage(ResourceManage.GetString("Scale Name") + ":" + o);
                                }
                            }
                        }

                        // Records on the scale but not in the database become delete commands.
                        foreach (Int64 iRecNo in (ArrayList)result.m_CompareNotInDbRecList)
                        {
                            cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)iTableId, iRecNo, iRecNo);
                            cmdList.Add(cmd);
                            isNeedToSync = true;
                        }

                        // Marks where the send commands start, so the inserts below only search
                        // among sends.
                        int deletePluIndex = cmdList.Count;
                        foreach (Int64 iRecNo in (ArrayList)result.m_CompareNGRecList)
                        {
                            // Records that differ are resent.
                            cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)iTableId, iRecNo, iRecNo);
                            cmdList.Add(cmd);
                            isNeedToSync = true;
                        }

                        foreach (Int64 iRecNo in (ArrayList)result.m_CompareNotOnScaleRecList)
                        {
                            cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)iTableId, iRecNo, iRecNo);
                            bool isInsSucceed = false;

                            // Records missing from the scale go before the first send with a
                            // higher record number, keeping sorted sends in order. Example: sends
                            // [5, 9] and missing 7 give [5, 7, 9].
                            for (int j = deletePluIndex; !isInsSucceed && j < cmdList.Count; j++)
                            {
                                SlpScaleCmd tempCmd = (SlpScaleCmd)cmdList[j];
                                if (iRecNo < tempCmd.m_nStartRecNo)
                                {
                                    cmdList.Insert(j, cmd);
                                    isInsSucceed = true;
                                }
                            }

                            if (!isInsSucceed)
                            {
                                cmdList.Add(cmd);
                                isNeedToSync = true;
                            }
                        }

                        if (cmdList.Count > 0)
                        {
                            ArrayList scaleIds1 = new ArrayList();
                            scaleIds1.Add(result.m_nId);
                            // One request per differing scale; reqIdHost keeps only the latest id.
                            error = slpClient.RequestScaleOp(scaleIds1, cmdList, out reqIdHost);
                            if (error != SlpErrCode.OK)
                            {
                                compareSyncResult.LogMessage(error.ToString());
                                isNeedToSync = true;
                            }
                        }
                    }
                    
                }

            }
            if (!isNeedToSync)
            {
                compareSyncResult.LogMessage(ResourceManage.GetString("AllOk"));
            }

            // Only the last request made is waited on, and it is logged without a schedule item.
            if (error == SlpErrCode.OK && reqIdHost >= 0)
            {
                error = WaitForCommsToFinish(slpClient, null, reqIdHost, true);
            }
        }

        private void DoDeleteAllPlu(SlpClient slpClient)
        {
            #region 当オペは、DataImportSetupにある「全て削除」の機能と同じ

            long nStartRecNo, nEndRecNo;
            ArrayList cmdList = new ArrayList();
            // Without a PLU table nothing is deleted or sent.
            SlpDbTable slpDbTbl = slpClient.GetTable(SlpDataTableId.PLU);

            if (slpDbTbl == null)
                return;

            nStartRecNo = 0;

            ArrayList recs;
            ArrayList itemIDs = new ArrayList();
            // Requests only column 0, the record number, for each PLU.
            itemIDs.Add(0);
            slpClient.GetAllRecords(SlpDataTableId.PLU, itemIDs, out recs);
            // Used when the table is empty, so the delete range is 0 to 1.
            long maxPluRecNo = 1;
            if (recs.Count > 0)
            {
                IComparer myComparer = new ArrayComparerByNumeric(0);
                // Numeric sort on column 0 leaves the highest record number last.
                recs.Sort(myComparer);
                maxPluRecNo = Convert.ToInt64(((ArrayList)recs[recs.Count - 1])[0]);
            }
            // Clamps to the table's limit. Example: highest PLU 350 with a larger MaxRecNo deletes
            // 0 through 350.
            nEndRecNo = Math.Min(slpDbTbl.MaxRecNo, maxPluRecNo);

            // The deletion is logged before the records are removed.
            slpClient.LogDeletion(slpDbTbl, nStartRecNo, nEndRecNo);

            slpDbTbl.Delete(nStartRecNo, nEndRecNo);

            // Notify other scales
            SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 0, 0);
            // One delete command for the PLU table with range 0 to 0 is sent to all scales (null
            // list).
            cmdList.Add(cmd);

            int reqId;
            // The request is not waited on, unlike the Item version below.
            slpClient.RequestScaleOp(null, cmdList, out reqId);

            #endregion
        }

        private void DoDeleteAllItem(SlpClient slpClient)
        {
            #region 当オペは、DataImportSetupにある「全て削除」の機能と同じ

            long nStartRecNo, nEndRecNo;
            ArrayList cmdList = new ArrayList();
            // Same steps as DoDeleteAllPlu, applied to the Item table.
            SlpDbTable slpDbTbl = slpClient.GetTable(SlpDataTableId.Item);

            if (slpDbTbl == null)
                return;

            nStartRecNo = 0;

            ArrayList recs;
            ArrayList itemIDs = new ArrayList();
            itemIDs.Add(0);
            slpClient.GetAllRecords(SlpDataTableId.Item, itemIDs, out recs);
            long maxPluRecNo = 1;
            if (recs.Count > 0)
            {
                IComparer myComparer = new ArrayComparerByNumeric(0);
                recs.Sort(myComparer);
                maxPluRecNo = Convert.ToInt64(((ArrayList)recs[recs.Count - 1])[0]);
            }
            // Clamped the same way as for PLUs.
            nEndRecNo = Math.Min(slpDbTbl.MaxRecNo, maxPluRecNo);

            slpClient.LogDeletion(slpDbTbl, nStartRecNo, nEndRecNo);

            slpDbTbl.Delete(nStartRecNo, nEndRecNo);

            // Notify other scales
            SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.Item, 0, 0);
    		cmdList.Add(cmd);

            int reqId;
            // Here the scale request is waited on and its result logged.
            if (slpClient.RequestScaleOp(null, cmdList, out reqId) == SlpErrCode.OK && reqId >= 0)
            {
                WaitForCommsToFinish(slpClient, null, reqId, true);
            }

            #endregion
        }

        /// <summary>
        /// Receives the step's data type from the step's scale.
        /// </summary>
        private SlpErrCode DoReceiveScaleData(SlpClient slpClient, ScheduleItem item, out int reqId)
        {
            SlpSetupReceiveData receiveData = (SlpSetupReceiveData)item.m_Operation;
            // The step stores the data type as an int, cast back to a table id here.
            return slpClient.ReceiveFromScale(receiveData.m_nScaleId, (SlpDataTableId)receiveData.m_nDataType, out reqId);
        }

        private SlpErrCode DoHostImport(SlpClient slpClient, ScheduleItem item,string sCustCode)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            string errDesc = "";

            // An empty customer code has no importer.
            if (sCustCode.Trim() == "")
            {
                return SlpErrCode.OperationNotSupported;
            }

            int reqId = 0;
            // This code imports a dated daily file from HostFiles and schedules the result as a
            // batch; every other code imports the item's configured file through RunHostImport.
            if (sCustCode == "ZALVIMEX")
            {
                DateTime today = DateTime.Now;
                HostImpZalviMex hostImp = new HostImpZalviMex();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                // File name: "plumaint", year padded to width 4, two-digit month, two-digit day,
                // ".PLU"; day 5 of month 3 ends in "0305.PLU".
                hostImp.m_ImportSettings.m_sFilePath = theApp.m_sWorkDirectory +
                    string.Format("\\HostFiles\\plumaint{0,4}{1:00}{2:00}.PLU", today.Year, today.Month, today.Day);
                if (File.Exists(hostImp.m_ImportSettings.m_sFilePath))
                {
                    string sBatchName = String.Format(ResourceManage.GetString("TitleImportBatchName"), today.ToShortDateString());
                    int nBatchId = -1;
                    // The import runs inside batch mode, so its changes are collected into a new
                    // batch instead of going out at once.
                    nErrCode = slpClient.StartBatchMode(ref nBatchId, sBatchName);
                    ArrayList aReceiveScaleIds;
                    ArrayList aSendScaleIds;
                    nErrCode = hostImp.DoImport(out reqId, null, false, out aReceiveScaleIds, out aSendScaleIds);
                    slpClient.EndBatchMode();
                    if (nErrCode == SlpErrCode.OK)
                    {
                        ArrayList aBatches;
                        ArrayList aTableIds;
                        // Reads back the batch just created so its load can be scheduled.
                        nErrCode = slpClient.GetBatchInfo(nBatchId, out aBatches,out aTableIds);
                        if (nErrCode == SlpErrCode.OK && aBatches.Count > 0)
                        {
                            SlpBatchDef batchDef = (SlpBatchDef)aBatches[0];
                            batchDef.m_bScheduleLoad = true;
                            // DayOfWeek runs Sunday 0 to Saturday 6, so (8 − day) % 7 counts days
                            // to the next Monday. Examples: Monday gives 0 (today), Sunday 1,
                            // Wednesday 5.
                            batchDef.m_dtScheduleLoadTime = today + new TimeSpan((8-(int)today.DayOfWeek)%7, 0, 0, 0);
                            // Load time is 04:00 on that day; on a Monday run after 04:00 the
                            // batch is already due at the next DoLoadBatches.
                            batchDef.m_dtScheduleLoadTime = new DateTime(batchDef.m_dtScheduleLoadTime.Year, batchDef.m_dtScheduleLoadTime.Month, batchDef.m_dtScheduleLoadTime.Day, 4, 0, 0);
                            slpClient.SetBatchInfo(batchDef, null);
                        }
                    }
                    if (nErrCode == SlpErrCode.OK)
                    {
                        string sPath = theApp.m_sWorkDirectory + "\\HostArchive";
                        if (!Directory.Exists(sPath))
                        {
                            Directory.CreateDirectory(sPath);
                        }
                        string sNewPath = sPath + string.Format("\\plumaint{0,4}{1:00}{2:00}.PLU", today.Year, today.Month, today.Day);
                        // The archive keeps the same name; File.Move throws when that name already
                        // exists, and ExecuteItem's catch then records DbOpenError.
                        File.Move(hostImp.m_ImportSettings.m_sFilePath, sNewPath);

                        // Delete Files
                        SlpUtils.DeleteOldFilesByOsDate(sPath, "*.PLU", 8 * 7);

                    }
                    else
                    {
                        errDesc = SlpUtils.GetErrorMessage(nErrCode);
                    }
                }
                else
                {
                    // A missing daily file is logged and mailed, and reported as FileNotExist.
                    errDesc = String.Format("Host import failed because file not found : {0}", hostImp.m_ImportSettings.m_sFilePath);
                    theApp.m_EventLog.LogMessage(errDesc);
                    nErrCode = SlpErrCode.FileNotExist;
                }

                // Any failure text is mailed under the text import error trigger.
                if (!string.IsNullOrEmpty(errDesc))
                {
                    string subject = "Host Batch Import Error";
                    string body = "Time:" + DateTime.Now.ToString() + "\r\nFile Name:" + hostImp.m_ImportSettings.m_sFilePath + "\r\n" + errDesc;
                    theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.TextImportError, subject, body);
                }

            }
            else
            {
                // The item's operation must be a host import setup holding the file path.
                return RunHostImport(slpClient, sCustCode, ((SlpSetupHostImport)item.m_Operation).m_sFilePath, null);
            }

            return nErrCode;

        }

        /// <summary>
        /// Runs the host importer of a customer code on one file, showing the record updates on
        /// progress when it is given (the menu's Import Host Data) or none (the schedule). An
        /// unknown customer code is not supported. ZALVIMEX imports the file as it is: the schedule
        /// handles its daily file and batch itself.
        /// </summary>
        internal static SlpErrCode RunHostImport(SlpClient slpClient, string sCustCode, string sFilePath, ImportProgressShow progress)
        {
            // Shared by the schedule and the menu: progress is null from the schedule. Each branch
            // builds the code's importer with a new import setup that carries only the file path.
            SlpErrCode nErrCode;
            int reqId = 0;
            // This code's scheduled daily file and batch are handled by DoHostImport; here the
            // given file is imported as it is.
            if (sCustCode == "ZALVIMEX")
            {
                HostImpZalviMex hostImp = new HostImpZalviMex();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                // The request id is not waited on in any branch.
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);
            }
            else if (sCustCode == "JALVAVIA")
            {
                HostImpJalvavia hostImp = new HostImpJalvavia();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);

            }
            else if (sCustCode == "GALVENEX")
            {
                HostImpGalveNex hostImp = new HostImpGalveNex();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);

            }
            else if(sCustCode=="CARREASIAGOLD")
            {
                 
                    HostImpGold hostImp = new HostImpGold();
                    hostImp.m_SlpClient = slpClient;
                    hostImp.m_ImportSettings = new SlpSetupImport();
                    hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                    ArrayList aReceiveScaleIds;
                    ArrayList aSendScaleIds;
                    nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);
                
            }
            else if (sCustCode == "JMBDCAR")
            {

                HostImpArgentinaRenbenex hostImp = new HostImpArgentinaRenbenex();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);

            }
            else if (sCustCode == "CRRFRAR")
            {

                HostImpArgentinaPelsanix hostImp = new HostImpArgentinaPelsanix();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);
            }
            else if (sCustCode == "SCALEDTA")
            {
                HostImpZentaViaDta hostImp = new HostImpZentaViaDta();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);
            }
            else if (sCustCode == "SCALEDTA_LATVIA")
            {
                HostImpZentaViaDtaLatvia hostImp = new HostImpZentaViaDtaLatvia();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);
            }
            else if (sCustCode == "PNGDCPT")
            {

                HostImpAltaRel hostImp = new HostImpAltaRel();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);


            }
            else if (sCustCode == "SUREFIRE")
            {

                HostImpSurefire hostImp = new HostImpSurefire();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);

            }
            else if (sCustCode == "CYVOZA")
            {

                HostImpCyvoZa hostImp = new HostImpCyvoZa();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);
            }
            else if (sCustCode == "CALDATIX")
            {

                HostImpCaldaTix hostImp = new HostImpCaldaTix();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);
            }
            else if (sCustCode == "AVEIOENT")
            {

                HostImpQuaraLia hostImp = new HostImpQuaraLia();
                hostImp.m_SlpClient = slpClient;
                hostImp.m_ImportSettings = new SlpSetupImport();
                hostImp.m_ImportSettings.m_sFilePath = sFilePath;
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                nErrCode = hostImp.DoImport(out reqId, progress, false, out aReceiveScaleIds, out aSendScaleIds);

            }
            else if (sCustCode == "SYLAVIK")
            {

                HostImpSylaVik hostImp = new HostImpSylaVik(slpClient, new SlpSetupImport());
                ArrayList aReceiveScaleIds;
                ArrayList aSendScaleIds;
                // the file's first line holds the column titles, the lines after it the data
                using (StreamReader reader = new StreamReader(sFilePath))
                {
                    // This importer takes the header line and the remaining text separately
                    // instead of a file path.
                    nErrCode = hostImp.DoImport(reader.ReadLine(), reader.ReadToEnd(), out reqId, false, out aReceiveScaleIds, out aSendScaleIds);
                }
            }

            else
            {
                // Unknown codes import nothing.
                return SlpErrCode.OperationNotSupported;
            }

            return nErrCode;

        }

        private SlpErrCode DoHostImportIngred(SlpClient slpClient, ScheduleItem item)
        {
            int reqId = 0;
            // Ingredients always use this one importer, whatever the customer code.
            HostImpGold hostImp = new HostImpGold();
            hostImp.m_SlpClient = slpClient;
            hostImp.m_ImportSettings = new SlpSetupImport();
            hostImp.m_ImportSettings.m_sFilePath = ((SlpSetupHostImport)item.m_Operation).m_sFilePath;
            ArrayList aReceiveScaleIds;
            ArrayList aSendScaleIds;
            // Uses the ingredient import entry point of the same importer class.
            return hostImp.DoImportIngred(out reqId, null, false, out aReceiveScaleIds, out aSendScaleIds);
        }


		private void GetEmailText(SlpArrayList scaleStsList, ref string sSubject, ref string sBody)
		{
			sBody = ResourceManage.GetString("Test Result") + "(Test Result)"
				+ "At" + DateTime.Now.ToString() + "\r\n";

			// Column header line for the per-scale rows added below.
			sBody = ResourceManage.GetString("Time") + "\t" + ResourceManage.GetString("Scale") + "\t"
				+ ResourceManage.GetString("Status") + "\t" + ResourceManage.GetString("Enabled") + "\r\n";

			// Doubles make the percentages fractional, and a zero divisor gives Infinity or NaN
			// instead of an exception.
			double numTotalScales = 0;
			double numEnabledScales = 0;
			double numDisabledScales = 0;
			double numOfflineOnEnableScales = 0;
			double numOfflineOnDisableScales = 0;

			foreach (SlpScaleSts scaleSts in (ArrayList)scaleStsList)
			{
				numTotalScales++;
				// Every scale is counted once as enabled or disabled, and within that as offline
				// if not connected.
				if (scaleSts.m_bIsEnabled)
				{
					++numEnabledScales;
					if (!scaleSts.m_bIsConnected)
					{
						++numOfflineOnEnableScales;
					}
				}
				else
				{
					++numDisabledScales;
					if (!scaleSts.m_bIsConnected)
					{
						++numOfflineOnDisableScales;
					}
				}
				// One row per scale: time, name, online state, enabled state.
				string sRecord = DateTime.Now.ToString() + "|\t" + scaleSts.m_sName + "|\t"
					+ (scaleSts.m_bIsConnected ? ResourceManage.GetString("OnLine") : ResourceManage.GetString("OffLine")) + "|\t"
					+ (scaleSts.m_bIsEnabled ? ResourceManage.GetString("Enabled") : ResourceManage.GetString("Disabled"));
				sBody += sRecord + "\r\n";
			}

			sBody += "\r\n\r\n";
			sBody += ResourceManage.GetString("Total:") + numTotalScales.ToString() + " " 
				+ ResourceManage.GetString("Scale(s)") + "\r\n";
			sBody += numOfflineOnEnableScales.ToString() + " " + ResourceManage.GetString("scales are enabled but offline. >>>>> Please check these offline scales!")  + "\r\n";
			sBody += numOfflineOnDisableScales.ToString() + " "
				+ ResourceManage.GetString("scales are disabled and offline.")+ "\r\n";

			// Enabled offline scales over enabled scales. Example: 10 scales, 2 disabled, 1
			// enabled offline gives 1/(10−2)×100 = 12.5%.
			sBody += ResourceManage.GetString("Offline Rate") + "=" + numOfflineOnEnableScales.ToString() + "/(" + numTotalScales.ToString()
				+ "-" + numDisabledScales.ToString() + ")=" + (numOfflineOnEnableScales / (numTotalScales - numDisabledScales) * 100).ToString() + "%";

			// Example: 10 scales, 8 enabled, 1 enabled and 1 disabled offline gives (10−1−1)/8×100
			// = 100 in the subject.
			sSubject = ((numTotalScales - numOfflineOnEnableScales - numOfflineOnDisableScales) / numEnabledScales * 100).ToString() 
				+ "% Scale Offline<" + DateTime.Now.ToString() + ">";
		}

		/// <summary>
		/// Update schedule operation times after execution to refect any change in status
		/// </summary>
		/// <param name="item">Item to update</param>
		private void UpdateSchedOpTimes(ScheduleItem item)
		{
            // After a successful promotion message start, DoSendPromoMsg moved the run time to the
            // end time, so the item stays Waiting to run once more and ends the message.
            if (item.m_nLastResult == SlpErrCode.OK && item.m_Operation is SlpPromoMsg && ((SlpPromoMsg)item.m_Operation).m_PromoMsgStatus == SlpPromoMsgStatus.Started)
            {//メッセージが掲示開始の場合
                item.m_nStatus = ScheduleItemSts.Waiting;
                return;
            }

			// Repeat types not listed keep their status unchanged.
			switch(item.m_nRepeatType)
			{
				default:
					//Do nothing
					break;

				case ScheduleRepeatType.OnceOnly:
					// A failed one-off run is set to Retry; DoRetryComms then looks at it again.
					if (item.m_nLastResult == SlpErrCode.OK)
					{
						item.m_nStatus = ScheduleItemSts.Ended;
					}
					else
					{
						item.m_nStatus = ScheduleItemSts.Retry;
					}
					break;

				case ScheduleRepeatType.Daily:
					// Repeating items move to their next time whatever the result.
					item.ResetSchedTime();
					item.m_nStatus = ScheduleItemSts.Waiting;
					break;

				case ScheduleRepeatType.Weekly:
					item.ResetSchedTime();
					item.m_nStatus = ScheduleItemSts.Waiting;
					break;

				case ScheduleRepeatType.Monthly:
					item.ResetSchedTime();
					item.m_nStatus = ScheduleItemSts.Waiting;
					break;
			}
		}
		
		/// <summary>
		/// Execute an item
		/// </summary>
		/// <param name="item">Item to execute</param>
		private void ExecuteItem(ScheduleItem item)
		{
			// Runs one item end to end: log start, login, open db, DoOperation, close, update
			// status and times, log result.
			SlpErrCode error = SlpErrCode.OK;
			DateTime dt;

			try
			{
				// The planned time is logged, not the actual start time.
				dt = item.NextExecTime;
				string log = ResourceManage.GetString("LogSchedulerOpStart");
				string sLog1 = String.Format(log, item.m_sName, dt.ToShortDateString() + " " + dt.ToShortTimeString());
				theApp.m_EventLog.LogMessage(sLog1);

				//	Set last executed time/results
				item.m_LastExecTime = DateTime.Now;
				// Reset first so a run that throws before DoOperation does not keep the previous
				// result.
				item.m_nLastResult = SlpErrCode.OK;

				//	Login, open db & do operation then shutdown
				SlpClient slpClient = new SlpClient();
				error = slpClient.ServerSideLogin("Scheduler", null);
				if (error == SlpErrCode.OK)
				{
					// Backups run without opening a database.
					if (IsDbOp(item))
					{
						error = OpenDbForOp(slpClient, item);
					}
					
					if (error == SlpErrCode.OK)
					{
						error = DoOperation(slpClient, item);
					}
					// Closed and shut down on every path after a successful login.
					slpClient.CloseDb();
					slpClient.Shutdown();
				}
			}
			catch(Exception e)
			{
				theApp.m_EventLog.LogException(e);
				// Any exception is recorded as DbOpenError for the item.
				error = SlpErrCode.DbOpenError;
			}

			//	Set last result
			item.m_nLastResult = error;

			//	Resets times/status and log results
			UpdateSchedOpTimes(item);

			//	Report error
			dt = item.NextExecTime;
			// The end message shows the next run only for items still Waiting.
			string str = ResourceManage.GetString("LogSchedulerOpEnd");
			string sLog2;
			string errorMsg;

            // The scale error message has a slot for the code stored on the item during the comms
            // wait.
            if (error == SlpErrCode.ErrorOnScale)
            {
                errorMsg = string.Format(SlpUtils.GetErrorMessage(error), item.m_nScaleErrorCode);
            }
            else
            {
                errorMsg = SlpUtils.GetErrorMessage(error);
            }

			// Ended and Retry items show the None resource instead of a time.
			if (item.m_nStatus == ScheduleItemSts.Waiting)
			{
				sLog2 = String.Format(str, item.m_sName, errorMsg,
                    dt.ToShortDateString() + " " + dt.ToShortTimeString());
			}
			else
			{
				sLog2 = String.Format(str, item.m_sName, errorMsg, ResourceManage.GetString("TitleNone"));
			}
			theApp.m_EventLog.LogMessage(sLog2);
		}

		/// <summary>
		/// Copy required batch price change schedule items for a given db
		/// </summary>
		/// <param name="nDbId">Database id</param>
		/// <param name="aBatchPriceChanges">Batch price change schedule items</param>
		private void CopyBatchChangeSchedForDb(int nDbId, ArrayList aBatchPriceChanges)
		{
			// Appends to m_aBatchPriceChanges, so the caller must already have cleared it of this
			// db's items.
			foreach(ScheduleItem schedItem in aBatchPriceChanges)
			{
				if (schedItem.m_nDbId == nDbId)
				{
					m_aBatchPriceChanges.Add(schedItem);
				}
			}
		}

		/// <summary>
		/// Copy required Promotion schedule items for a given db
		/// </summary>
		/// <param name="nDbId">Database id</param>
		/// <param name="aPromotion">Promotion schedule items</param>
		private void CopyPromotionSchedForDb(int nDbId, ArrayList aPromotion)
		{
			// Same as CopyBatchChangeSchedForDb, for promotion times.
			foreach (ScheduleItem schedItem in aPromotion)
			{
				if (schedItem.m_nDbId == nDbId)
				{
					m_aPromotion.Add(schedItem);
				}
			}
		}

		/// <summary>
		/// Add batch price change schedule items for a db
		/// </summary>
		/// <param name="nDbId">Database ID</param>
		/// <param name="slpClient">Slp client</param>
		/// <param name="aBatchPriceChanges">Batch price change schedule items</param>
		private void AddBatchChangeSched(int nDbId, SlpClient slpClient, ArrayList aBatchPriceChanges)
		{
			// Scans every price change row; rows with a pending time become items carrying only
			// the time and db id. They size the scheduler's wait, and the actual changes are found
			// again by DoPriceChangesForDb.
			PriceChangeTable table = (PriceChangeTable)slpClient.GetTable(SlpDataTableId.PriceChanges);
			DateTime dt;
			foreach(DataRow rec in slpClient.GetDb().GetServerTable((int)(SlpDataTableId.PriceChanges)).GetDataTable().Rows)
			{
				if (table.GetNextExecTime(rec, out dt))
				{
					ScheduleItem item = new ScheduleItem();
					item.m_dtExecTime = dt;
					item.m_nDbId = nDbId;
					item.m_nStatus = ScheduleItemSts.Waiting;
					// Items are added as Waiting, so NextExecTime reports their time.
					aBatchPriceChanges.Add(item);
				}
			}

		}

		/// <summary>
		/// Add Promotion schedule items for a db
		/// </summary>
		/// <param name="nDbId">Database ID</param>
		/// <param name="slpClient">Slp client</param>
		/// <param name="aPromotion">Promotion schedule items</param>
		private void AddPromotionSched(int nDbId, SlpClient slpClient, ArrayList aPromotion)
		{
			// Same scan as AddBatchChangeSched, over the promotion table.
			PromotionTable promotionTable = (PromotionTable)slpClient.GetTable(SlpDataTableId.Promotion);
			DateTime dt;
			foreach (DataRow rec in slpClient.GetDb().GetServerTable((int)(SlpDataTableId.Promotion)).GetDataTable().Rows)
			{
				// チェック
				if (promotionTable.GetNextExecTime(rec, out dt))
				{
					ScheduleItem item = new ScheduleItem();
					item.m_dtExecTime = dt;
					item.m_nDbId = nDbId;
					item.m_nStatus = ScheduleItemSts.Waiting;
					// Each promotion row with a pending time yields one Waiting item.
					aPromotion.Add(item);
				}
			}

		}
				
		/// <summary>
		/// Refresh batch price changes
		/// </summary>
		/// <param name="bOpenDbsOnly">True to load data from opened DBs only</param>
		private void RefreshBatchPriceChanges(bool bOpenDbsOnly)
		{
			SlpClient slpClient = null;

			try
			{
				//	No batches if in single db mode
				if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeFileBased)
				{
					// File-based mode keeps no list, so NextExecTime and DoBatchPriceChanges skip
					// price changes.
					m_aBatchPriceChanges = null;
					return;
				}

				//	Login, open dbs & create batch price change schedule items
				slpClient = new SlpClient();
				if (slpClient.ServerSideLogin("Scheduler", null) != SlpErrCode.OK)
				{
					// A failed login drops the cached list instead of keeping the old times.
					m_aBatchPriceChanges = null;
					return;
				}

				ArrayList aBatchPriceChanges = new ArrayList();

				switch(theApp.theSetup.m_dbSettings.m_nMode)
				{
					case SlpDbMode.slpDbModeDepartment:
					{
						foreach(SlpDbDef dbDef in (ArrayList)theApp.theSetup.m_dbSettings.m_aDbDefs)
						{
							bool bCopy = false;

							// With bOpenDbsOnly, databases the app has not opened keep their
							// previous items instead of being opened here.
							if (!bOpenDbsOnly || theApp.IsDbOpen(dbDef.m_nId))
							{
								// Try open db and get batch price changes
								if (slpClient.OpenDb(dbDef.m_nId) == SlpErrCode.OK)
								{
									AddBatchChangeSched(dbDef.m_nId, slpClient, aBatchPriceChanges);
									slpClient.CloseDb();
								}
								else
								{
									// A database that fails to open also keeps its previous items.
									bCopy = true;
								}
							}
							else
							{
								bCopy = true;
							}

							// If had an error or we are not opening dbs then copy old schedule items to new list
							if (bCopy && m_aBatchPriceChanges != null)
							{
								// Copies the old items of this db only.
								foreach (ScheduleItem schedItem in m_aBatchPriceChanges)
								{
									if (schedItem.m_nDbId == dbDef.m_nId)
									{
										aBatchPriceChanges.Add(schedItem);
									}
								}
							}
						}
					}
						break;
					case SlpDbMode.slpDbModeSingleDb:
						// Single-db mode reloads db 0 or keeps the whole old list.
						if (!bOpenDbsOnly || theApp.IsDbOpen(0))
						{
							if (slpClient.OpenDb(0) == SlpErrCode.OK)
							{
								AddBatchChangeSched(0, slpClient, aBatchPriceChanges);
								slpClient.CloseDb();
							}
							else
							{
								aBatchPriceChanges = m_aBatchPriceChanges; // Error opening so take orig. list
							}
						}
						else
						{
							aBatchPriceChanges = m_aBatchPriceChanges; // Not opening db so take orig. list
						}
						break;
				}

				// The new list replaces the old one in one step; an exception before this leaves
				// the old list in place.
				m_aBatchPriceChanges = aBatchPriceChanges;
				return;
			}
			catch(Exception e)
			{
				theApp.m_EventLog.LogException(e);
				return;
			}
			finally
			{
				if (slpClient != null)
				{
					// Shut down on every path after the client was created, including early
					// returns.
					slpClient.Shutdown();
				}
			}
		}

		/// <summary>
		/// Refresh Promotion schedule data.
		/// </summary>
		/// <param name="bOpenDbsOnly">True to load data from opened DBs only</param>
		private void RefreshPromotion(bool bOpenDbsOnly)
		{
			SlpClient slpClient = null;

			try
			{
				//	No promotions if in single db mode
				if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeFileBased)
				{
					// File-based mode keeps no promotion list.
					m_aPromotion = null;
					return;
				}

				//	Login, open dbs & create promotion schedule items
				slpClient = new SlpClient();
				if (slpClient.ServerSideLogin("Scheduler", null) != SlpErrCode.OK)
				{
					m_aPromotion = null;
					return;
				}

				ArrayList aPromotion = new ArrayList();

				switch (theApp.theSetup.m_dbSettings.m_nMode)
				{
					case SlpDbMode.slpDbModeDepartment:
						{
							foreach (SlpDbDef dbDef in (ArrayList)theApp.theSetup.m_dbSettings.m_aDbDefs)
							{
								// Unlike price changes, a database that fails to open here loses
								// its promotion items; only databases not opened keep their old
								// ones.
								if (!bOpenDbsOnly || theApp.IsDbOpen(dbDef.m_nId))
								{
									// Try open db and get promotions
									if (slpClient.OpenDb(dbDef.m_nId) == SlpErrCode.OK)
									{
										// Reloads this db's promotion times from its table.
										AddPromotionSched(dbDef.m_nId, slpClient, aPromotion);
										slpClient.CloseDb();
									}
								}
								else if (m_aPromotion != null)
								{
									// m_aPromotion can be null here after a failed login or a
									// SingleFile pass, in which case there is nothing to copy.
									foreach (ScheduleItem schedItem in m_aPromotion)
									{
										if (schedItem.m_nDbId == dbDef.m_nId)
										{
											aPromotion.Add(schedItem);
										}
									}
								}
							}
						}
						break;
					case SlpDbMode.slpDbModeSingleDb:
						// Single-db mode reloads db 0 or keeps the whole old list.
						if (!bOpenDbsOnly || theApp.IsDbOpen(0))
						{
							if (slpClient.OpenDb(0) == SlpErrCode.OK)
							{
								AddPromotionSched(0, slpClient, aPromotion);
								slpClient.CloseDb();
							}
							else
							{
								aPromotion = m_aPromotion; // Error opening so take orig. list
							}
						}
						else
						{
							aPromotion = m_aPromotion; // Not opening db so take orig. list
						}
						break;
				}

				// Replaces the cached list in one step.
				m_aPromotion = aPromotion;
				return;
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				return;
			}
			finally
			{
				if (slpClient != null)
				{
					// Shut down whatever path was taken.
					slpClient.Shutdown();
				}
			}
		}

		/// <summary>
		/// Executes any batch price changes
		/// </summary>
		private void DoBatchPriceChanges()
		{
			SlpClient slpClient = null;

			try
			{
				//	Exit if no scheduled price changes
				if (m_aBatchPriceChanges == null)
				{
					// Nothing cached, so nothing is due.
					return;
				}

				// One timestamp decides which items are due for every database.
				DateTime dt = DateTime.Now;
				DateTime batchTime;
				bool bExec = false;

				switch(theApp.theSetup.m_dbSettings.m_nMode)
				{
					case SlpDbMode.slpDbModeDepartment:
					{
						//	New list of schedule items
						ArrayList aBatchPriceChanges = new ArrayList((ICollection)m_aBatchPriceChanges);
					
						// Clear the list
						m_aBatchPriceChanges.Clear();

						//	Loop through whole list & renew/recalc time on all for a particular 
						//	DBID
						foreach(SlpDbDef dbDef in (ArrayList)theApp.theSetup.m_dbSettings.m_aDbDefs)
						{
							
							// Per database: due when any of its items has a time at or before now.
							bExec = false;
							foreach (ScheduleItem item in aBatchPriceChanges)
							{
								batchTime = item.NextExecTime;
								if (item.m_nDbId == dbDef.m_nId && 
									batchTime != DateTime.MinValue && batchTime <= dt)
								{
									bExec = true;
								}
							}

							//	If batch changes need to be executed open db and 
							//	do changes
							if (bExec)
							{
								// One login is shared across databases and made only when the
								// first due database is found; after a failed login the next due
								// database tries again.
								if (slpClient == null)
								{
									slpClient = new SlpClient();
									if (slpClient.ServerSideLogin("Scheduler", null) != SlpErrCode.OK)
									{
										slpClient = null;
									}
								}

								//	Open db & do batch changes
								if (slpClient != null && slpClient.OpenDb(dbDef.m_nId) == SlpErrCode.OK)
								{
									// Applies the due rows, then recomputes this db's items from
									// the updated table, so executed changes drop out.
									DoPriceChangesForDb(slpClient);
									AddBatchChangeSched(dbDef.m_nId, slpClient, m_aBatchPriceChanges);
									slpClient.CloseDb();
								}
								// Else copy schedule items for this db to new list
								else
								{
									// Keeps this db's old items so the changes are tried again
									// next pass.
									CopyBatchChangeSchedForDb(dbDef.m_nId, aBatchPriceChanges);
									theApp.m_EventLog.LogMessage(SlpErrCode.DbOpenError);
								}
							}
							//	Else copy all schedule items for this db to new list
							else
							{
								// Databases with nothing due keep their items unchanged.
								CopyBatchChangeSchedForDb(dbDef.m_nId, aBatchPriceChanges);
							}
						}
					}
						break;

					case SlpDbMode.slpDbModeSingleDb:
					{
						// Find out if any batch price changes need doing
						bExec = false;
						// Single-db mode checks the whole list for a due item.
						foreach (ScheduleItem item in m_aBatchPriceChanges)
						{
							batchTime = item.NextExecTime;
							if (batchTime != DateTime.MinValue && batchTime <= dt)
							{
								bExec = true;
							}
						}

						if (bExec)
						{
							slpClient = new SlpClient();
							if (slpClient.ServerSideLogin("Scheduler", null) != SlpErrCode.OK)
							{
								slpClient = null;
							}

							// On a failed login or open the list is left as it was, so the change
							// is retried next pass.
							if (slpClient != null && slpClient.OpenDb(0) == SlpErrCode.OK)
							{
								DoPriceChangesForDb(slpClient);
								// Cleared only after the changes ran, then rebuilt from the table.
								m_aBatchPriceChanges.Clear();
								AddBatchChangeSched(0, slpClient, m_aBatchPriceChanges);
								slpClient.CloseDb();
							}
						}

						break;
					}
				}

				return;
			}
			catch(Exception e)
			{
				theApp.m_EventLog.LogException(e);
				return;
			}
			finally
			{
				if (slpClient != null)
				{
					slpClient.Shutdown();
				}
			}
		}

		/// <summary>
		/// Executes any promotion
		/// </summary>
		private void DoPromotion()
		{
			SlpClient slpClient = null;

			try
			{
				//	Exit if no scheduled data
				if (m_aPromotion == null)
				{
					// Nothing cached, so nothing is due.
					return;
				}

				DateTime dt = DateTime.Now;
				DateTime batchTime;
				bool bExec = false;

				switch (theApp.theSetup.m_dbSettings.m_nMode)
				{
					case SlpDbMode.slpDbModeDepartment:
						{
							//	New list of schedule items
							ArrayList aPromotionData = new ArrayList((ICollection)m_aPromotion);

							// Clear the list
							m_aPromotion.Clear();

							//	Loop through whole list & renew/recalc time on all for a particular 
							//	DBID
							foreach (SlpDbDef dbDef in (ArrayList)theApp.theSetup.m_dbSettings.m_aDbDefs)
							{
								// Per database: due when any of its promotion items has a time at
								// or before now.
								bExec = false;
								foreach (ScheduleItem item in aPromotionData)
								{
									batchTime = item.NextExecTime;
									if (item.m_nDbId == dbDef.m_nId &&
										batchTime != DateTime.MinValue && batchTime <= dt)
									{
										bExec = true;
									}
								}

								//	If promotions need to be executed open db and 
								//	do them
								if (bExec)
								{
									// One login is shared across databases and made only when
									// needed.
									if (slpClient == null)
									{
										slpClient = new SlpClient();
										if (slpClient.ServerSideLogin("Scheduler", null) != SlpErrCode.OK)
										{
											slpClient = null;
										}
									}

									//	Open db & do promotions
									if (slpClient != null && slpClient.OpenDb(dbDef.m_nId) == SlpErrCode.OK)
									{
										// Runs the due promotions, then rebuilds this db's items
										// from the table.
										DoPromotionForDb(slpClient);
										AddPromotionSched(dbDef.m_nId, slpClient, m_aPromotion);
										slpClient.CloseDb();
									}
									// Else copy schedule items for this db to new list
									else
									{
										// Keeps the old items so the promotions are retried next
										// pass.
										CopyPromotionSchedForDb(dbDef.m_nId, aPromotionData);
										theApp.m_EventLog.LogMessage(SlpErrCode.DbOpenError);
									}
								}
								//	Else copy all schedule items for this db to new list
								else
								{
									CopyPromotionSchedForDb(dbDef.m_nId, aPromotionData);
								}
							}
						}
						break;

					case SlpDbMode.slpDbModeSingleDb:
						{
							// Find out if any promotions need doing
							bExec = false;
							// Single-db mode checks the whole list for a due item.
							foreach (ScheduleItem item in m_aPromotion)
							{
								batchTime = item.NextExecTime;
								if (batchTime != DateTime.MinValue && batchTime <= dt)
								{
									bExec = true;
								}
							}

							if (bExec)
							{
								slpClient = new SlpClient();
								if (slpClient.ServerSideLogin("Scheduler", null) != SlpErrCode.OK)
								{
									slpClient = null;
								}

								// On a failed login or open the list is left as it was for a
								// retry.
								if (slpClient != null && slpClient.OpenDb(0) == SlpErrCode.OK)
								{
									DoPromotionForDb(slpClient);
									m_aPromotion.Clear();
									AddPromotionSched(0, slpClient, m_aPromotion);
									slpClient.CloseDb();
								}
							}

							break;
						}
				}
				return;
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				return;
			}
			finally
			{
				if (slpClient != null)
				{
					// Shut down whatever path was taken.
					slpClient.Shutdown();
				}
			}
		}

		/// <summary>
		/// Executes batch price changes for a db
		/// </summary>
		/// <param name="slpClient">Slp client</param>
		/// <returns>Error code</returns>
		private SlpErrCode DoPriceChangesForDb(SlpClient slpClient)
		{
			SlpErrCode error = SlpErrCode.OK;
			DateTime batchTime;
			DateTime dt = DateTime.Now;

			try
			{
				long nRecNo;
				SlpDb slpDb = slpClient.GetDb();
				// Rows are read directly from the server table; the PriceChangeTable wrapper
				// computes times and applies changes.
				SlpDbServerTable slpDbServTable = slpDb.GetServerTable((int)(SlpDataTableId.PriceChanges));
				PriceChangeTable changeTable = (PriceChangeTable)slpClient.GetTable(SlpDataTableId.PriceChanges);

				DataTable batchTable = slpDbServTable.GetDataTable();
				// This is IMPORTANT as you may have problems if, for example, deleted records
				// exist in the batch changes table.
				if(changeTable.CheckConsistency(slpDbServTable))
					slpDbServTable.UpdateChanges(false, "", 0);
				// Every row is checked again against one timestamp; rows not yet due are left for
				// a later pass.
				foreach(DataRow mainRow in batchTable.Rows)
				{
					//	Is it time to make batch price changes?
					if (changeTable.GetNextExecTime(mainRow, out batchTime) && batchTime <= dt)
					{
						//	Get rec no
						nRecNo = changeTable.GetRecordNo(mainRow);
						int reqId, reqIdHost;
						// Each change gives two requests: one for scales and one whose id is named
						// for the host.
						error = changeTable.DoPriceChange(slpClient.m_nSessionId, slpDb,nRecNo, out reqId, out reqIdHost);

						SlpErrCode slpErr = SlpErrCode.OK;
						if (error == SlpErrCode.OK)
						{
							// The host request is waited on only if the scale request finished OK.
							slpErr = WaitForCommsToFinish(slpClient, null, reqId, true);
						}
						if (slpErr == SlpErrCode.OK)
						{
							slpErr = WaitForCommsToFinish(slpClient, null, reqIdHost, true);
						}
						// Mail goes out only when a wait failed; an error from DoPriceChange
						// itself is returned without a mail.
						if (slpErr != SlpErrCode.OK)
						{
							string subject = @" ";
							// Column 1 of the price change row identifies the failed batch in the
							// mail.
							string body = "Time:\t\t" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\r\n" +
								@"Price Change Batch Error: " + mainRow.ItemArray[1].ToString();

							string strMailSendResult = theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.PriceChangeBatch, subject, body);
							if (strMailSendResult == "")
							{
								slpClient.WriteServerLog(ResourceManage.GetString("Mail Sent OK"));
							}
							else if (strMailSendResult == "1")
							{
								slpClient.WriteServerLog(ResourceManage.GetString("No Mail Send "));
							}
							else
							{
								slpClient.WriteServerLog(strMailSendResult);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				theApp.m_EventLog.LogException(e);
				error = SlpErrCode.DbOpenError;
			}

			// Holds the result of the last due row only.
			return error;
		}

		/// <summary>
		/// Executes promotion for a database
		/// </summary>
		/// <param name="slpClient">Slp client</param>
		/// <returns>Error code</returns>
		private SlpErrCode DoPromotionForDb(SlpClient slpClient)
		{
			SlpErrCode error = SlpErrCode.OK;
			DateTime promoTime;
			DateTime dt = DateTime.Now;

			try
			{
				long nRecNo;
				SlpDb slpDb = slpClient.GetDb();
				SlpDbServerTable slpDbServTable = slpDb.GetServerTable((int)(SlpDataTableId.Promotion));
				PromotionTable promoTable = (PromotionTable)slpClient.GetTable(SlpDataTableId.Promotion);

				DataTable batchTable = slpDbServTable.GetDataTable();
				// Scale commands gathered from every due promotion, sent together in one request
				// below.
				ArrayList notifObj = new ArrayList();
				int reqId = -1;
				foreach (DataRow mainRow in batchTable.Rows)
				{
					//	Is it time to make promotion?
					if (promoTable.GetNextExecTime(mainRow, out promoTime) && promoTime <= dt)
					{
						//	Get rec no
						nRecNo = promoTable.GetNumericValue(mainRow, 0);
                        // Adds this promotion's scale commands to notifObj.
                        error = promoTable.DoPromotion(slpClient.m_nSessionId, slpDb, nRecNo, ref notifObj);
					}
				}
				if (notifObj.Count > 0)
				{
					// A null scale list sends the commands to all scales, using the client's
					// session.
					error = theApp.RequestScaleOp(slpClient.m_nSessionId, (ArrayList)null, notifObj, out reqId);
					if (error == SlpErrCode.OK)
					{
						WaitForCommsToFinish(slpClient, null, reqId, true);
					}
				}
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				// Any exception is reported as DbOpenError.
				error = SlpErrCode.DbOpenError;
			}

			return error;
		}

		/// <summary>
		/// Loads any batches whose scheduled load time has come
		/// </summary>
		private void DoLoadBatches()
		{
			int nReqId;
			SlpClient slpClient = null;
			SlpErrCode error = SlpErrCode.OK;
			bool bSaveIndex = false;

			// File-based mode has no batches.
			if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeFileBased)
			{
				return;
			}

			// Locks the shared batch index so other code that locks it does not change it during
			// the loop and the save.
			lock(theApp.theBatches)
			{
				try
				{
					//	Loop through all batches
					foreach(SlpBatchDef batchDef in (ArrayList)theApp.theBatches.m_aBatchDefs)
					{
						//	Needs to have been loaded but not been loaded yet
						//	and its time to do it!
						if (batchDef.m_bScheduleLoad && batchDef.m_bIsPending &&
							batchDef.m_dtScheduleLoadTime <= DateTime.Now)
						{
							//	Login if not logged in
							if (slpClient == null)
							{
								// Login happens once, at the first due batch; a failure throws,
								// and the remaining batches wait for the next pass.
								slpClient = new SlpClient();
								if (slpClient.ServerSideLogin("Scheduler", null) != SlpErrCode.OK)
								{
									throw new Exception("Error logging in for scheduler batch load operation");
								}
							}

							int nDbId = 0;
							// The db id comes from the batch only in department mode; otherwise db
							// 0.
							if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
							{
								nDbId = batchDef.m_nDbId;
							}

							//	Open database
							if (slpClient.OpenDb(nDbId) != SlpErrCode.OK)
							{
								// An open failure throws and stops the loop for this pass.
								throw new Exception("Error opening DB for scheduler batch load operation");
							}

							error = theApp.LoadBatch(slpClient.m_nSessionId, slpClient.m_sUserName,
								slpClient.GetDb(), batchDef, out nReqId);
							SlpErrCode slpErrScale = SlpErrCode.OK;
							if (error == SlpErrCode.OK)
							{
								// Comms are waited on only when the load request succeeded.
								slpErrScale = WaitForCommsToFinish(slpClient, null, nReqId, true);
							}
							if (slpErrScale != SlpErrCode.OK)
							{
								string subject = @" ";
								string body = "Time:\t\t" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\r\n" +
									@"General Batch Error: " + batchDef.m_sName;

								string strMailSendResult = theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.GeneralBatch, subject, body);
								if (strMailSendResult == "")
								{
									slpClient.WriteServerLog(ResourceManage.GetString("Mail Sent OK"));
								}
								else if (strMailSendResult == "1")
								{
									slpClient.WriteServerLog(ResourceManage.GetString("No Mail Send "));
								}
								else
								{
									slpClient.WriteServerLog(strMailSendResult);
								}
							}
							// A locked database leaves the batch pending for a later pass; any
							// other result, success or failure, marks it loaded with that result.
							if (error != SlpErrCode.DataIsLocked)
							{
								//	Update batch info
								batchDef.m_dtDateLoaded = DateTime.Now;
								batchDef.m_sLoadUser = slpClient.m_sUserName;
								batchDef.m_bIsPending = false;
								// Saving the index afterwards keeps these changes.
								batchDef.m_nLoadResult = error;

								//	Update index
								bSaveIndex = true;
							}
						}
					}
				}
				catch(Exception e)
				{
					theApp.m_EventLog.LogException(e);
				}
				finally
				{
					if (slpClient != null)
					{
						// Shut down even after an exception.
						slpClient.Shutdown();
					}
				}

				//	Update index if required
				if (bSaveIndex)
				{
					((SlpSetupContainer)theApp.theBatches).Save(SlpBatchIndex.IndexFileName);
				}
			}
		}

		/// <summary>
		/// Do the promotion message scheduled item. Sets new scale plu promotion parameters.
		/// </summary>
		/// <param name="slpClient">Slp client object</param>
		/// <param name="item">The schedule item</param>
		/// <param name="nReqId">Request id from server, -1 on error</param>
		/// <returns></returns>
		public SlpErrCode DoSendPromoMsg(SlpClient slpClient, ScheduleItem item, out int nReqId)
		{
			SlpErrCode error = SlpErrCode.OK;
			// -1 tells the caller there is no request to wait on.
			nReqId = -1;
			try
			{
				SlpPromoMsg promoMsg = (SlpPromoMsg)item.m_Operation;

				// A message whose end time is not after its start time is marked Finished without
				// touching PLUs.
				if (promoMsg.m_PromoMsgStatus == SlpPromoMsgStatus.Waiting &&
					promoMsg.m_dtEndTime <= item.m_dtExecTime)
				{
					// プラグラムアップで無効と判断している場合
					promoMsg.m_PromoMsgStatus = SlpPromoMsgStatus.Finished;
					return SlpErrCode.OK;
				}

				// PLU summaries give each PLU's group code.
				ArrayList pluSummaries = slpClient.PluSummary;
				ArrayList aUpdates = new ArrayList();
				ArrayList apluScaleCmds = new ArrayList();

				// 開始時
				int msgNo = promoMsg.m_nMsgNo;
				// Two runs per message. The first sends msgNo, renames the item, moves its run
				// time to the end time and marks Started; the second sends 0 and marks Finished.
				if (promoMsg.m_PromoMsgStatus != SlpPromoMsgStatus.Started)
				{
					item.m_sName = "[End:] " + item.m_sName;
					item.m_dtExecTime = promoMsg.m_dtEndTime;
					promoMsg.m_PromoMsgStatus = SlpPromoMsgStatus.Started;
				}
				else
				{
					msgNo = 0;
					promoMsg.m_PromoMsgStatus = SlpPromoMsgStatus.Finished;
				}

				foreach (PluSummary summary in pluSummaries)
				{
					// Only PLUs whose group is in the message's group list are changed.
					if (((ArrayList)promoMsg.m_aGroups).Contains(summary.m_nGroupCode))
					{
						// Each update row holds the PLU number and the message number, matching
						// the two columns listed below.
						ArrayList data = new ArrayList();
						data.Add((int)summary.m_nPluNo);
						data.Add(msgNo);
						aUpdates.Add(data);

						// One send command per changed PLU.
						SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, summary.m_nPluNo, summary.m_nPluNo);
						apluScaleCmds.Add(cmd);
					}
				}

				// When no PLU matched, nothing is written or sent and nReqId stays -1.
				if (aUpdates.Count > 0)
				{
					ArrayList aCols = null;
					ArrayList aOutColIndexes = null;
					ArrayList aColIndexes = new ArrayList();
					aColIndexes.Add(PLU_FIELDS.Plu_No);
					aColIndexes.Add(PLU_FIELDS.PopMessage);
					// Writes the PopMessage field for the matched PLUs, then sends them to all
					// scales (null list).
					slpClient.SubmitRecordUpdates(SlpDataTableId.PLU, aColIndexes, aUpdates, (ArrayList)null, (ArrayList)null, (ImportProgressShow)null, out aCols, out aOutColIndexes);
					// Notify other scales
					error = slpClient.RequestScaleOp(null, apluScaleCmds, out nReqId);
				}
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				// Any exception is reported as DbOpenError.
				error = SlpErrCode.DbOpenError;
			}

			return error;
		}

		/// <summary>
		/// Do house keeping at 02:12am for local tasks.
		/// </summary>
		private void DoHouseKeeping()
		{
			DateTime dtNow = DateTime.Now;

			// Fires once when the clock passes 02:12 between two calls. Example: last call 02:11,
			// this one 02:13 compacts the log; calls at 02:13 and 02:15 do not.
			if (m_dtLastExecTime.TimeOfDay < m_tsHouseKeepingTime && dtNow.TimeOfDay >= m_tsHouseKeepingTime)
			{
				theApp.m_EventLog.CompactLogFile();
			}

			// Updated on every call; DoZipKeeping and the sales data methods also set it.
			m_dtLastExecTime = dtNow;
		}

		/// <summary>
		/// Zip keeping will be done shortly after midnight on the start day of every week for store side.
		/// On other days old zip files and transaction csv files are removed.
		/// </summary>
		private void DoZipKeeping()
		{
			DateTime dtNow = DateTime.Now;

			// Compares with DayOfWeek as an int, Sunday 0 to Saturday 6.
			if ((int)dtNow.DayOfWeek == theApp.theSetup.m_GeneralSettings.m_nStartDayOfWeek)
			{
                // On the week's start day, zipping needs transaction data to be enabled.
                if(theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting((int)SlpDataTableId.TransactionData))
                {
                    // Inside the first three minutes after midnight; with the two-minute
                    // housekeeping interval this can run once or twice.
                    if (dtNow.Hour == 0 && dtNow.Minute < 3)
                    {
                        SlpUtils.DoZipTransactionData();
                    }
                    m_dtLastExecTime = dtNow;
                }
            }
			else if (dtNow.Hour == 0 && dtNow.Minute < 3)
			{
                // On other days the same window removes zip files and transaction CSV files.
                SlpUtils.DoRemoveZipFile();
                SlpUtils.DoRemoveTransactionCsv();
            }
        }

        /// <summary>
        /// Do keeping sales trans data
        /// </summary>
        /// <returns>Error code</returns>
        private SlpErrCode DoKeepSalesTransData()
		{
            DateTime now = DateTime.Now;

			// && binds tighter than ||, so this runs in the first six minutes after midnight or on
			// the first run. With housekeeping every two minutes it can run up to three times a
			// night.
			if (now.Hour == 0 && now.Minute < 6 || m_bFirstRun)
			{
				SlpClient slpClient = new SlpClient();
				try
				{
                    if (slpClient.ServerSideLogin("Scheduler", null) == SlpErrCode.OK)
                    {
                        if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                        {
                            // Single-db mode opens db 0 first; the client's Shutdown in finally
                            // ends the session.
                            slpClient.OpenDb(0);
                            SlpUtils.DoKeepSalesTransDatas();
                        }
                        if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                        {
                            // Department mode calls the same routine without opening a database.
                            SlpUtils.DoKeepSalesTransDatas();
                            Thread.Sleep(100);
                        }
                    }
				}
				catch (Exception e)
				{
					theApp.m_EventLog.LogException(e);
					// Rethrown after logging; SchedulerThread's catch logs it again and skips the
					// rest of that housekeeping pass.
					throw;
				}
				finally
				{
					// Cleared even on failure, so later runs depend only on the midnight window.
					this.m_bFirstRun = false;

					if (slpClient != null)
					{
						slpClient.Shutdown();
					}
				}
				m_dtLastExecTime = now;
			}

			return SlpErrCode.OK;
		}

        /// <summary>
        /// Load sales transaction data.
        /// </summary>
        /// <returns>Error ccode</returns>
        private SlpErrCode DoLoadSalesTransData()
		{
            DateTime now = DateTime.Now;

			// Same window as DoKeepSalesTransData; SchedulerThread calls this once before its
			// loop, when m_bFirstRun is still true.
			if (now.Hour == 0 && now.Minute < 6 || m_bFirstRun)
			{
				SlpClient slpClient = new SlpClient();
				try
				{
					if (slpClient.ServerSideLogin("Scheduler", null) == SlpErrCode.OK)
					{
						if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
						{
							// Converts with db 0 open, closes it, then loads the converted data
							// before keeping it.
							slpClient.OpenDb(0);
							slpClient.ConvertSTrans();
							slpClient.CloseDb();
							slpClient.LoadSTranDb(0, "", "");
							SlpUtils.DoKeepSalesTransDatas();
							slpClient.CloseDb();
						}
						if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
						{
							//For database mode, need to convert every DB.
							for (int nDbIndex = 0; nDbIndex < ((ArrayList)(theApp.theSetup.m_dbSettings.m_aDbDefs)).Count; nDbIndex++)
							{
								// The loop index is passed as the db id, so ids 0 through count −
								// 1 are processed.
								slpClient.OpenDb(nDbIndex);
								slpClient.ConvertSTrans();
								slpClient.CloseDb();
								slpClient.LoadSTranDb(nDbIndex, "", "");
								SlpUtils.DoKeepSalesTransDatas();
								slpClient.CloseDb();
								Thread.Sleep(100);
							}
						}
					}
				}
				catch (Exception e)
				{
					theApp.m_EventLog.LogException(e);
					// Rethrown after logging; SchedulerThread's startup catch logs it again.
					throw;
				}
				finally
				{
					// Cleared on every path so the startup run happens once.
					this.m_bFirstRun = false;
					if (slpClient != null)
					{
						slpClient.Shutdown();
					}
				}
				m_dtLastExecTime = now;
			}

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Do currency convert
		/// 通貨変換を行う
		/// </summary>
		/// <param name="slpClient"></param>
		/// <param name="dbId"></param>
		/// <returns>Error code</returns>
		private SlpErrCode DoCurrenyConvert(SlpClient slpClient, int dbId)
		{
			SlpErrCode error = SlpErrCode.OK;

			// 変換前に、設定DBをバックアップとして存在しておく
			error = theApp.BackupCurrencyConvertDatabase(dbId);
			if (error == SlpErrCode.OK)
			{
				// データを変換
				error = DealWithData(slpClient);
			}

			return error;
		}

		/// <summary>
		/// Deal with data. 通貨変換を行う
		/// </summary>
		/// <param name="slpClient"></param>
		/// <returns></returns>
		private SlpErrCode DealWithData(SlpClient slpClient)
		{
			SlpErrCode error = SlpErrCode.OK;

			try
			{
				int nMarkPriceDigits = 0;
				int nUnitPriceDigits = 0;
				int nFixedPriceDigits = 0;
				int nCostPriceDigits = 0;

				#region plu文件货币转换
				// Reads the decimal digits of the four price fields from the PLU field setup; a
				// field not found keeps 0 digits.
				ArrayList pluField = SlpClient.m_Setup.m_aPluFields.m_aFields;
				for (int i = 0; i < pluField.Count; i++)
				{
					SlpField field = (SlpField)pluField[i];
					if (field.m_sDbName.Equals("UnitPrice")) nUnitPriceDigits = field.m_nDecPtDigits;
					if (field.m_sDbName.Equals("FixedPrice")) nFixedPriceDigits = field.m_nDecPtDigits;
					if (field.m_sDbName.Equals("CostPrice")) nCostPriceDigits = field.m_nDecPtDigits;
					if (field.m_sDbName.Equals("MarkPrice")) nMarkPriceDigits = field.m_nDecPtDigits;
				}

				SlpClient client = new SlpClient();
				client = slpClient;
				SlpDbTable pluTable = client.GetTable(SlpDataTableId.PLU);
				DataTable pluDataTable;
				// Loads the whole PLU table; the rows are changed in memory and written by
				// pluTable.Update at the end.
				error = pluTable.Get(out pluDataTable);
				// Summaries are searched by FindPluSummary, which expects them in ascending PLU
				// order.
				m_aPluSummary = client.PluSummary;
				foreach (DataRow pluData in pluDataTable.Rows)
				{
					pluData["UnitPrice"] = CurrencyConvert(Convert.ToInt32(pluData["UnitPrice"]), nUnitPriceDigits);
					pluData["FixedPrice"] = CurrencyConvert(Convert.ToInt32(pluData["FixedPrice"]), nFixedPriceDigits);
					pluData["CostPrice"] = CurrencyConvert(Convert.ToInt32(pluData["CostPrice"]), nCostPriceDigits);
					// MarkPrice is converted only when MarkFlag is not "0" and contains no "%",
					// since a percentage mark holds no amount.
					int nIndex = pluData["MarkFlag"].ToString().IndexOf("%");
					if (!pluData["MarkFlag"].ToString().Equals("0") && nIndex < 0)
					{
						pluData["MarkPrice"] = CurrencyConvert(Convert.ToInt32(pluData["MarkPrice"]), nMarkPriceDigits);
					}
					// Copies the converted row into the PLU's summary; a PLU without a summary
					// throws, and the method returns DbOpenError.
					FindPluSummary(Convert.ToInt32(pluData["Plu_No"])).Copy(pluData, pluTable);
				}
				#endregion

				if (error == SlpErrCode.OK)
				{
					#region sales file currency conversion
					int nDbIndex;
					DataTable prodDataTable;
					// Adds a reference to production database 0 while its tables are converted; it
					// is removed after the four table updates.
					theApp.AddRefForProdDbId(0);
					SlpProdDb prodDb = theApp.GetProdDbById(0, out nDbIndex);
					if (prodDb == null)
					{
						return SlpErrCode.OperationNotSupported;
					}

					// Production table 1 holds product prices; all amounts in these tables are
					// treated as having 0 decimal digits.
					SlpDbServerTable prodTable = prodDb.GetServerTable(1);
					if (prodTable == null)
					{
						return SlpErrCode.OperationNotSupported;
					}

					// Locks the production db while reading the data table so it is not read
					// during other code that locks it.
					lock (prodDb)
					{
						prodDataTable = prodTable.GetDataTable();
					}
					foreach (DataRow prodData in prodDataTable.Rows)
					{
						prodData["price"] = CurrencyConvert(Convert.ToInt32(prodData["price"]), 0);
					}

					// Table 4 holds discount prices, converted the same way.
					SlpDbServerTable discTable = prodDb.GetServerTable(4);
					if (discTable == null)
					{
						return SlpErrCode.OperationNotSupported;
					}

					lock (prodDb)
					{
						prodDataTable = discTable.GetDataTable();
					}
					foreach (DataRow discData in prodDataTable.Rows)
					{
						discData["price"] = CurrencyConvert(Convert.ToInt32(discData["price"]), 0);
					}

					// Table 2 holds bonus hour prices.
					SlpDbServerTable bonusHourTable = prodDb.GetServerTable(2);
					if (bonusHourTable == null)
					{
						return SlpErrCode.OperationNotSupported;
					}

					lock (prodDb)
					{
						prodDataTable = bonusHourTable.GetDataTable();
					}
					foreach (DataRow bonusHourData in prodDataTable.Rows)
					{
						bonusHourData["price"] = CurrencyConvert(Convert.ToInt32(bonusHourData["price"]), 0);
					}

					// Table 3 holds five amount columns per sales transaction.
					SlpDbServerTable stranTable = prodDb.GetServerTable(3);
					if (stranTable == null)
					{
						return SlpErrCode.OperationNotSupported;
					}

					lock (prodDb)
					{
						prodDataTable = stranTable.GetDataTable();
					}
					foreach (DataRow stranData in prodDataTable.Rows)
					{
						stranData["price"] = CurrencyConvert(Convert.ToInt32(stranData["price"]), 0);
						stranData["PurchasePrice"] = CurrencyConvert(Convert.ToInt32(stranData["PurchasePrice"]), 0);
						stranData["VoidPrice"] = CurrencyConvert(Convert.ToInt32(stranData["VoidPrice"]), 0);
						stranData["VoidPurchasePrice"] = CurrencyConvert(Convert.ToInt32(stranData["VoidPurchasePrice"]), 0);
						stranData["SubTractionPrice"] = CurrencyConvert(Convert.ToInt32(stranData["SubTractionPrice"]), 0);
					}

					// The four production tables are written before the PLU table.
					bonusHourTable.UpdateChanges(false, "", 0);
					discTable.UpdateChanges(false, "", 0);
					prodTable.UpdateChanges(false, "", 0);
					stranTable.UpdateChanges(false, "", 0);
					#endregion

					theApp.RemoveRefForProdDbId(0);

					// PLU changes are written last and decide the returned error.
					error = pluTable.Update(pluDataTable);
				}
			}
			catch (Exception e)
			{
				// An error already set is kept; otherwise an exception becomes DbOpenError.
				if (error == SlpErrCode.OK)
				{
					error = SlpErrCode.DbOpenError;
				}
				theApp.m_EventLog.LogException(e);
			}
			return error;
		}

		/// <summary>
		/// Finds plu summary
		/// </summary>
		/// <param name="nPluNo">PLU number</param>
		/// <returns>Matching summary or null</returns>
		private PluSummary FindPluSummary(long nPluNo)
		{
			// Linear scan that stops early once it passes a higher PLU number. Example: numbers
			// [1, 3, 7] searched for 5 return null at 7.
			for(int i=0; i<m_aPluSummary.Count; ++i)
			{
				PluSummary summary = (PluSummary)m_aPluSummary[i];
				if (summary.m_nPluNo == nPluNo)
				{
					return summary;
				}
				else if (nPluNo < summary.m_nPluNo)
				{
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// Currency convert
		/// </summary>
		/// <param name="ConvertVal">Price</param>
		/// <param name="nIdx">Decimal digits of the price</param>
		/// <returns></returns>
		private long CurrencyConvert(long ConvertVal, int nIdx)
		{
			// Rate settings: amount before, amount after (text), digits after conversion, and a
			// rounding code.
			int nChangeBefore = Convert.ToInt32(SlpClient.m_Setup.m_GeneralSettings.m_nChangeBefore);//　convert before value
			string sChangeLater = SlpClient.m_Setup.m_GeneralSettings.m_sChangeLater;               //　convert after value
			double dChangeLater = Convert.ToDouble(sChangeLater);
			int nPrecision = Convert.ToInt32(SlpClient.m_Setup.m_GeneralSettings.m_nDigitNumber);   //　Convert after dicimal place       
			int nRound = SlpClient.m_Setup.m_GeneralSettings.m_nBackup;                             //　Rounding code 0：normal rounding 1：Rounding down 2：round up 3：0.3.5.8 round up
			string sResult = "0";
			#region 差ゼロは処理しない
			if (ConvertVal == 0 || sChangeLater == "0")
			{
				// A zero price or a zero "after" amount returns 0 without converting.
				return ConvertVal = 0;
			}
			#endregion

			#region 変換前の小数桁を戻します
			double temp = ConvertVal;

			// Divides by 10 once per stored decimal digit. Example: 12345 with 2 digits is about
			// 123.45.
			for (int i = 0; i < nIdx; i++)
			{
				temp *= 0.1;
			}
			#endregion
			#region 変換処理
			double ConvVal = dChangeLater / nChangeBefore;
			// Divides by the ratio after/before. Example: before 1, after "2" turns 255 into
			// 127.5.
			ConvVal = temp / ConvVal;
			#endregion
			#region 処理方法によります
			sResult = ConvVal.ToString();
			// Rounding works on the text form; without a "." the value is whole and goes straight
			// to scaling.
			int nPos = sResult.IndexOf(".");
			if (nPos > 0)
			{//整数部分と小数の位置
				if (nPrecision != 0)
				{
					string s1 = null;
					int narea = 0;
					int nArea1 = 0;
					int length = sResult.Length;
					// Pads with zeros so the text holds at least nPrecision digits after the
					// point. Example: precision 2 turns "127.5" into "127.50".
					if (length < nPos + 1 + nPrecision)
					{//小数只有2位，目的是3位的情况，所以，要添加1位
						for (int i = 0; i < (nPos + 1 + nPrecision) - length; i++)
						{
							sResult = sResult.Insert(sResult.Length, "0");//添加位数
						}
					}
					// When nPrecision is 1 the character before the last digit is the point
					// itself, so the digit in front of it is taken instead.
					if (sResult.Substring(nPos + nPrecision - 1, 1).Equals("."))
					{//小数点位置				
						s1 = sResult.Substring(0, nPos + nPrecision - 2);//取得小数部分前面的字符串
						narea = Convert.ToInt32(sResult.Substring(nPos + nPrecision - 2, 1));
						nArea1 = Convert.ToInt32(sResult.Substring(nPos + nPrecision, 1));
					}
					else
					{				//整数，小数
						// Keeps everything before the last kept digit; narea is that digit and
						// nArea1 the digit after it. Example: "127.50" gives s1 "127.", narea 5,
						// nArea1 0.
						s1 = sResult.Substring(0, nPos + nPrecision - 1);
						narea = Convert.ToInt32(sResult.Substring(nPos + nPrecision - 1, 1));
						nArea1 = Convert.ToInt32(sResult.Substring(nPos + nPrecision, 1));
					}

					// Code 0 raises the last kept digit when the next digit is 5 or more.
					if (nRound == 0)
					{//round normal
						if (nArea1 > 4)
						{
							narea = narea + 1;
						}
						sResult = s1.Insert(s1.Length, narea.ToString());
					}
					else if (nRound == 2)
					{//round up
						// Code 2 raises the last kept digit whatever follows.
						narea = narea + 1;
						sResult = s1.Insert(s1.Length, narea.ToString());
					}
					else if (nRound == 3)
					{//0.3.5.8　rounding

						// Code 3 maps the next digit: 0–2 to 0, 3–7 to 5, 8–9 to 0 with the kept
						// digit raised; that digit is then kept as one more digit.
						if (nArea1 <= 2)//0参照
						{
							nArea1 = 0;
						}
						if (nArea1 <= 7 && nArea1 >= 3)//5参照
						{
							nArea1 = 5;
						}
						if (nArea1 >= 8 && nArea1 <= 9)
						{
							narea += 1;
							nArea1 = 0;
						}
						sResult = s1.Insert(s1.Length, narea.ToString());
						sResult = sResult.Insert(sResult.Length, nArea1.ToString());
					}
					else if (nRound == 1)
					{//round down
						// Code 1 drops the following digits.
						sResult = s1.Insert(s1.Length, narea.ToString());
					}
				}
				else
				{
					// With 0 digits the fractional part is simply cut.
					sResult = sResult.Substring(0, nPos);
				}
			}
			#endregion
			#region 価格を入力してから右のデシマル三番目の数に0、3、5、8（特殊なやり方）
			ConvVal = Convert.ToDouble(sResult);

			// Scaling factor back to an integer amount with nPrecision digits.
			int ConvAfter = 1;			//为1代表，4-round up，5-round down
			int ConvBefore = 1;			//为1代表没有减一用的，没有3、5、8方式。
			// Code 3 keeps one extra digit, so it scales by one fewer power of ten.
			if (nRound == 3)
			{//0.3.5.8　round
				ConvBefore = 0;	//代表有3、5、8方式
			}
			#region 装換後の小数点3桁以上の場合

			// Example: 127.5 with precision 2 and code 0 scales by 100 to 12750.
			for (int i = 0; i < nPrecision - ConvBefore; i++)
			{
				ConvAfter *= 10;
			}
			//長いサイズの数字にする　
			ConvVal *= ConvAfter;
			#endregion

			// Convert.ToInt32 on a double rounds to the nearest integer, halves to even.
			ConvertVal = Convert.ToInt32(ConvVal);
			#endregion
			return ConvertVal;
		}

		/// <summary>
		/// Starts the watcher thread
		/// </summary>
		private void StartWatcherThread()
		{
			// Need to wait for a bit of time, so we call the main application before we call the applogic dll.

			Thread.Sleep(2000);

			// One flag chooses a head office watcher or a store watcher; only one is started.
			bool isAlrezaCZM = SlpUtils.IsCPSWHO;
			if(isAlrezaCZM)
				{
					// The head office watcher distributes send files to the stores.
					m_thread_HeadOfficeWatcher = new Thread(new ThreadStart(this.HeadOfficeWatcherThread));
					m_thread_HeadOfficeWatcher.Start();
				}
			else
			{
				// The store watcher imports files that the head office copied to this store.
				m_thread_StoreWatcher = new Thread(new ThreadStart(this.StoreWatcherThread));
				m_thread_StoreWatcher.Start();
			}
		}

        /// <summary>
        /// Thread for head office watcher
        /// </summary>
        public void HeadOfficeWatcherThread()
        {
            // Setup wait handles
            WaitHandle[] waitHandles = { m_eventRestartWatcher,
                                          m_eventWatcherShutdown };

            // Set by the shutdown or restart event, or by a cleared m_bIsRunning.
            bool bShutdown = false;
            // Set only by the restart event; the finally block then starts a new watcher.
            bool bIsAlrezaCZM = false;
            int nWaitRet;
            int nReceiveDirDuration = 0;

            // These paths are set on the application object so other code and CreateResultFile
            // share them.
            theApp.m_sTransferDir = Path.Combine(theApp.m_sWorkDirectory, "Transfer");
            theApp.m_sSendDir = Path.Combine(theApp.m_sTransferDir, "Send");
            theApp.m_sUnsentDir = Path.Combine(theApp.m_sTransferDir, "Unsent");
            theApp.m_sNowExportFile = Path.Combine(theApp.m_sSendDir, "NowExport");

            // ▽ファイル送信トリガー1.監視フォルダ内にあるフラグファイル
            theApp.m_sTriggerFile = Path.Combine(theApp.m_sSendDir, "SendStartTrigger");
            // △ファイル送信トリガー

            string sBackupDir = Path.Combine(theApp.m_sTransferDir, "Backup");
            // Lists the stores that receive each distribution, plus a retention setting.
            string sIniPath = Path.Combine(theApp.m_sTransferDir, "StoreList.ini");
            // ファイル送信結果
            theApp.m_sSendStoreResultFile = Path.Combine(theApp.m_sSendDir, "Result.txt");

            // MinValue forces the first read of the store list.
            DateTime dtLastModified = DateTime.MinValue;

            try
            {
                // Check for changes to watcher directory every 3 seconds
                TimeSpan tsTimeOut = new TimeSpan(0, 0, 3);

                theApp.m_EventLog.LogMessage("Starting head office side watcher");

                // Fresh collections per watcher start, so a restart rereads the store list from
                // scratch.
                m_sStoreDataList = new List<StoreListData>();
                m_dicStoreCopyThreadList = new Dictionary<StoreListData, Thread>();
                m_dicCopyFileResultList = new Dictionary<StoreListData, CopyFileToStoreResult>();

                while (!bShutdown)
                {
                    // Checks every three seconds.
                    nWaitRet = WaitHandle.WaitAny(waitHandles, tsTimeOut, true);
                    switch (nWaitRet)
                    {
                        // Restart
                        case 0:
                            // Restart: exit the loop and let finally start a new watcher.
                            bIsAlrezaCZM = true;
                            bShutdown = true;
                            continue;

                        // Shutdown
                        case 1:
                            bShutdown = true;
                            continue;
                    }

                    // トリガーファイル存在を確認
                    if (nWaitRet != WaitHandle.WaitTimeout || !File.Exists(theApp.m_sTriggerFile))
                    {
                        // Nothing happens until the trigger file exists.
                        continue;
                    }

                    try
                    {
                        // 前回の送信結果を確認
                        if (m_dicCopyFileResultList.Count > 0)
                        {
                            // A round is in progress. While any store is still Unsent the tick
                            // ends; stores that finished get a new thread object ready for the
                            // next round.
                            bool bIsUnsent = false;
                            foreach (StoreListData data in m_sStoreDataList)
                            {
                                if (m_dicCopyFileResultList.ContainsKey(data))
                                {
                                    if (m_dicCopyFileResultList[data] == CopyFileToStoreResult.Unsent)
                                    {
                                        bIsUnsent = true;
                                    }
                                    else
                                    {
                                        m_dicStoreCopyThreadList[data] = new Thread(this.CopyFile);
                                    }
                                }
                            }

                            if (bIsUnsent)
                            {
                                continue;
                            }

                            // Taken before the backup moves the files; its first name is used in
                            // the success log.
                            string[] sAryWarnZip = Directory.GetFiles(theApp.m_sSendDir, "HoPlus_*.txt");

                            // Moves the sent files into a backup folder named from the first
                            // HoPlus file.
                            BackupSendFiles(sBackupDir);

                            // Full success needs every store OK.
                            bool bISOK = true;
                            foreach (KeyValuePair<StoreListData, CopyFileToStoreResult> pair in m_dicCopyFileResultList)
                            {
                                if (pair.Value != CopyFileToStoreResult.OK)
                                {
                                    bISOK = false;
                                    break;
                                }
                            }

                            if (bISOK)
                            {
                                theApp.m_EventLog.LogMessage(String.Format(ResourceManage.GetString("Succeeded in the file distribution of all stores.({0})"), sAryWarnZip[0]));
                            }

                            //remove trigger file after all the store files have been backed up
                            SlpUtils.DeleteFile(theApp.m_sTriggerFile);
                            // Writes True or False for the round, after the trigger file is gone.
                            CreateResultFile(bISOK);
                            // Prunes backup folders using the retention value from the store list.
                            SlpUtils.DeleteOldDirectories(sBackupDir, "*", nReceiveDirDuration);
                            // Clearing ends the round, so the next trigger file starts a new one.
                            m_dicCopyFileResultList.Clear();
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        // On any failure the round is closed as failed: files backed up, trigger
                        // removed, False written.
                        theApp.m_EventLog.LogException(e);
                        m_dicCopyFileResultList.Clear();
                        BackupSendFiles(sBackupDir);
                        SlpUtils.DeleteFile(theApp.m_sTriggerFile);
                        CreateResultFile(false);
                        continue;
                    }

                    // Without a store list the round fails at once in the same way.
                    if (!File.Exists(sIniPath))
                    {
                        string sResourceStr = ResourceManage.GetString("StoreList.ini does not exist.");
                        m_dicCopyFileResultList.Clear();
                        BackupSendFiles(sBackupDir);
                        SlpUtils.DeleteFile(theApp.m_sTriggerFile);
                        theApp.m_EventLog.LogMessage(sResourceStr);

                        CreateResultFile(false);

                        continue;
                    }

                    // storelist.iniファイルを読み込む
                    FileInfo fi = new FileInfo(sIniPath);
                    // The list is reread when no threads exist yet or the ini file's write time
                    // changed.
                    if (m_dicStoreCopyThreadList.Count == 0 || DateTime.Compare(fi.LastWriteTime, dtLastModified) != 0)
                    {
                        m_sStoreDataList.Clear();
                        m_dicStoreCopyThreadList.Clear();

                        using (StreamReader fileIn = new StreamReader(sIniPath, Encoding.Default))    
                        {
                            while (fileIn.Peek() >= 0)
                            {
                                string row = fileIn.ReadLine().Trim();
                                if (row.Length != 0 && !row.StartsWith(";"))
                                {
                                    // key=value lines set only DURATIONOFRETENTION; other keys are
                                    // ignored.
                                    string[] data = row.Split('=');
                                    if (data.Length == 2)
                                    {
                                        if (data[0].Trim().ToUpper() == "DURATIONOFRETENTION")
                                        {
                                            Int32.TryParse(data[1].Trim(), out nReceiveDirDuration);
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // Store lines need exactly five comma-separated fields; a
                                        // field containing a comma changes the count and the line
                                        // is skipped. ID and Name are not used.
                                        string[] values = row.Split(',');
                                        if (values.Length == Enum.GetValues(typeof(StoreListColumns)).Length)
                                        {
                                            StoreListData storeData = new StoreListData(values[(int)StoreListColumns.RECV_PATH], values[(int)StoreListColumns.ACCOUNT], values[(int)StoreListColumns.PASSWORD]);
                                            if (!m_sStoreDataList.Contains(storeData))
                                            {
                                                m_sStoreDataList.Add(storeData);
                                            }
                                            if (!m_dicStoreCopyThreadList.ContainsKey(storeData))
                                            {
                                                m_dicStoreCopyThreadList.Add(storeData, new Thread(this.CopyFile));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        dtLastModified = fi.LastWriteTime;
                        // Also replaces a zero or negative value.
                        if(nReceiveDirDuration <= 0)
                        {
                            nReceiveDirDuration = 31;   // default value if user does not specify a value in the StoreList.ini
                        }
                    }

                    // Starts a round: every store is marked Unsent and its copy thread started
                    // with its StoreListData as argument.
                    m_dicCopyFileResultList.Clear();
                    foreach (KeyValuePair<StoreListData, Thread> pair in m_dicStoreCopyThreadList)
                    {
                        if (!m_dicCopyFileResultList.ContainsKey(pair.Key))
                        {
                            m_dicCopyFileResultList.Add(pair.Key, CopyFileToStoreResult.Unsent);
                            pair.Value.Start(pair.Key);
                        }
                    }

                    // Break out if we are no longer running
                    if (!m_bIsRunning)
                    {
                        // Ends the loop once Stop has cleared the running flag.
                        bShutdown = true;
                    }
                }
                theApp.m_EventLog.LogMessage("Shutting down head office side watcher");
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
            }
            finally
            {
                if (bIsAlrezaCZM)
                {//自动重新启动watcher线程
                    // Started from this thread, which sleeps two seconds inside StartWatcherThread
                    // and then ends.
                    StartWatcherThread();
                }
            }
        }

		/// <summary>
		/// Watcher thread
		/// </summary>
        public void StoreWatcherThread()
		{
			// Setup wait handles
			WaitHandle [] waitHandles = { m_eventRestartWatcher, 
											   m_eventWatcherShutdown };

			// bAlrezaCZM is set only by the restart event, which makes the finally start a new
			// watcher.
			bool bShutdown = false, bAlrezaCZM = false;
			int nWaitRet;

			//	Watch directory
			theApp.m_sTransferDir = Path.Combine(theApp.m_sWorkDirectory, "Transfer");

			//	Watcher ini file
			string sCurWatchDir = Path.Combine(theApp.m_sTransferDir, "Receive");
			// Optional ini overriding the receive path and giving the share credentials.
			string sIniPath = Path.Combine(theApp.m_sTransferDir, "WatchDirectoryForStore.ini");
			// Empty credentials mean no network login is attempted.
			string sAccount = String.Empty;
			string sPassword = String.Empty;
			DateTime dtLastModified = DateTime.MinValue;

			string sMsg = String.Empty;
			// One login serves every import of this thread; databases are opened per file.
			SlpClient slpClient = new SlpClient();
			ArrayList aReceiveScaleIds = null;
			ArrayList aSendScaleIds = null;

			try
			{
				// Check for changes to watcher directory every 5 seconds
				TimeSpan tsTimeOut = new TimeSpan(0, 0, 5);

				theApp.m_EventLog.LogMessage("Starting store side watcher");

				// Have to wait for DLL's to load 3 secs should do it
				if (m_bFirstInitDbSetup)
				{
					this.InitDBSetup();
				}
				else
				{
					Thread.Sleep(3000);
				}

				SlpErrCode error;
				error = slpClient.ServerSideLogin("Scheduler", null);
				// A failed login skips the loop, and the thread ends.
				if (error == SlpErrCode.OK)
				{
					while(!bShutdown)
					{
						nWaitRet = WaitHandle.WaitAny(waitHandles, tsTimeOut, true);
						switch (nWaitRet)
						{
							// Restart
							case 0:
								bAlrezaCZM = true;
								bShutdown = true;
								continue;

							// Shutdown
							case 1:
								bShutdown = true;
								continue;
						}

						// Only timeouts do work; any other signal was handled above.
						if (nWaitRet != WaitHandle.WaitTimeout)
						{
							continue;
						}

						string sCurrentFile = string.Empty;
						try
						{
							// iniファイルを確認してwatch directoryのパスを変更する
							if (File.Exists(sIniPath))
							{
								// The ini is reread when its write time changes; values stay in
								// effect if the file is later removed.
								FileInfo fi = new FileInfo(sIniPath);
								// 変更ファイルがある場合
								if (DateTime.Compare(fi.LastWriteTime, dtLastModified) != 0)
								{
									// iniファイルを読み込んで、変更する
									using (StreamReader fileIn = new StreamReader(sIniPath, Encoding.Default))
									{
										while (fileIn.Peek() >= 0)
										{
											string sLine = fileIn.ReadLine().Trim();

											if (sLine.Length != 0 && !sLine.StartsWith(";"))
											{
												string[] arrConfigParams = sLine.Split('=');

												// Lines without exactly one "=" are skipped, so
												// values containing "=" are ignored.
												if (arrConfigParams.Length != 2)
												{
													continue;
												}

												string sParamValue = arrConfigParams[1].Trim();

												//INIファイル内によって処理を分ける
												switch (arrConfigParams[0].Trim().ToUpper())
												{
													// 監視フォルダのUNC
													case "RECEIVEPATH":
														sCurWatchDir = sParamValue;
														break;
													// アカウント
													case "ACCOUNT":
														sAccount = sParamValue;
														break;
													// パスワード
													case "PASSWORD":
														sPassword = sParamValue;
														break;
													default:
														continue;
												}
											}
										}
									}

									dtLastModified = fi.LastWriteTime;
								}
							}

							// Okボタンが押された場合
							if (theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.StoreReceiveOK))
							{
								//watch directoryが存在しない場合
								if (!Directory.Exists(sCurWatchDir))
								{
									// A missing folder without credentials is logged and the tick
									// ends. With credentials, any old connection to the share is
									// cancelled, then a new one is made.
									int nRet = 0;
									// 認証しない場合
									if (String.IsNullOrEmpty(sAccount) && String.IsNullOrEmpty(sPassword))
									{
										theApp.m_EventLog.LogMessage(string.Format(ResourceManage.GetString("A store receive folder was not found.({0})"), sCurWatchDir));
										continue;
									}

									// 認証する場合
									Win32Api.NETRESOURCE netRes = new Win32Api.NETRESOURCE();
									netRes.dwScope = 0;
									// dwType 1 is RESOURCETYPE_DISK.
									netRes.dwType = 1;
									netRes.dwDisplayType = 0;
									netRes.dwUsage = 0;
									netRes.lpLocalName = "";
									netRes.lpRemoteName = sCurWatchDir;
									netRes.lpProvider = "";

									//一応、ラインクリアをしておく
									nRet = Win32Api.WNetCancelConnection2(sCurWatchDir, 0, true);
									// WNetAddConnection2 takes the password before the user name.
									nRet = Win32Api.WNetAddConnection2(ref netRes, sPassword, sAccount, 0);

									if (nRet != 0)
									{
										StringBuilder errMsg = new StringBuilder(255);
										// 取得系のエラーMessage
										Win32Api.FormatMessage(4096, new IntPtr(), (uint)nRet, 0, errMsg, errMsg.Capacity, new IntPtr());
										StringBuilder sb = new StringBuilder();
										sb.AppendLine(ResourceManage.GetString("failed in the certification!"));
										sb.AppendLine("  Error Code = " + nRet.ToString());
										sb.AppendLine("  Error Message = " + errMsg.ToString());
										theApp.m_EventLog.LogMessage(sb.ToString());
										continue;
									}
								}

								// Image files are handled before PLU files.
								foreach (string item in Directory.GetFiles(sCurWatchDir, "HoNet4Images_*.*"))
								{
									sCurrentFile = item;
									// Net4イメージを取得する場合
									string[] arrFilters = ResourceManage.GetString("TitleNet4ImageFilter").Split('|');
									// FilterMatchFlag
									bool bFilterMatch = false;
									// Filter patterns come from the second "|" part of the
									// resource, split on ";" with "*" removed and compared
									// case-insensitively with the extension. Example: a "*.jpg"
									// pattern matches ".JPG".
									foreach (string filter in arrFilters[1].Split(';'))
									{
										if (Path.GetExtension(item).ToUpper().Equals(filter.Replace("*", "").ToUpper()))
										{
											// ファイルが99M以上の場合
											FileInfo fileInfo = new FileInfo(item);
											// Files of 99 MiB or more are refused with a size
											// message.
											if (fileInfo.Length >= 99 * 1024 * 1024L)
											{
												sMsg = ResourceManage.GetString("SelectNet4ImageMaxSizeErr");
												break;
											}

											// ファイル名のチェック
											if (Path.GetFileNameWithoutExtension(item).Length != "HoNet4Images_".Length + 8)
											{
												break;
											}

											bFilterMatch = true;
											break;
										}
									}

									// In department mode the image is imported into each database
									// in turn, stopping at the first failure.
									if (bFilterMatch)
									{
										switch (theApp.theSetup.m_dbSettings.m_nMode)
										{
											case SlpDbMode.slpDbModeSingleDb:
												// Open db & do import
												if (slpClient.OpenDb(0) == SlpErrCode.OK)
												{
													try
													{
														error = DoHoNet4ImageImport(slpClient, item);
													}
													finally
													{
														// １度開けば必ず終了させる
														slpClient.CloseDb();
													}
												}
												break;
											case SlpDbMode.slpDbModeDepartment:
												foreach (SlpDbDef dbDef in (ArrayList)theApp.theSetup.m_dbSettings.m_aDbDefs)
												{
													// Open db & do import
													if (slpClient.OpenDb(dbDef.m_nId) == SlpErrCode.OK)
													{
														try
														{
															error = DoHoNet4ImageImport(slpClient, item);
														}
														finally
														{
															// １度開けば必ず終了させる
															slpClient.CloseDb();
														}
													}

													// エラーあり、終了する
													if (error != SlpErrCode.OK)
													{
														break;
													}
												}
												break;
										}
										// 取り込めた！
										if (error == SlpErrCode.OK)
										{
											// 一度成功している場合は削除する
											SlpUtils.DeleteFile(item);
											sCurrentFile = string.Empty;
										}
										else
										{
											sMsg = SlpUtils.GetErrorMessage(error);
										}
									}
									else if (String.IsNullOrEmpty(sMsg))
									{
										sMsg = SlpUtils.GetErrorMessage(error);
									}

									// エラーメッセージありの場合
									if (!String.IsNullOrEmpty(sMsg))
									{
										// Failed files are logged and deleted, so each file gets
										// one attempt.
										theApp.m_EventLog.LogMessage(sMsg);
										if (!String.IsNullOrEmpty(sCurrentFile))
										{
                                            SlpUtils.DeleteFile(sCurrentFile);
											sCurrentFile = String.Empty;
										}
									}
								}

								// txtファイルを検索
								foreach (string item in Directory.GetFiles(sCurWatchDir, "HoPlus_*.txt"))
								{
									sCurrentFile = item;

									// データ取り込み結果
									error = SlpErrCode.DbOpenError;

									switch (theApp.theSetup.m_dbSettings.m_nMode)
									{
										case SlpDbMode.slpDbModeSingleDb:
											// Open db & do import
											if (slpClient.OpenDb(0) == SlpErrCode.OK)
											{
												try
												{
													// The scale lists are returned but not used here.
													error = DoHoPlusImport(slpClient, item, out aReceiveScaleIds, out aSendScaleIds);
												}
												finally
												{
													// １度開けば必ず終了させる
													slpClient.CloseDb();
												}
											}
											break;
										case SlpDbMode.slpDbModeDepartment:
											foreach (SlpDbDef dbDef in (ArrayList)theApp.theSetup.m_dbSettings.m_aDbDefs)
											{
												// Open db & do import
												if (slpClient.OpenDb(dbDef.m_nId) == SlpErrCode.OK)
												{
													try
													{
														// Department mode imports into each database in turn
														// and stops at the first failure.
														error = DoHoPlusImport(slpClient, item, out aReceiveScaleIds, out aSendScaleIds);
													}
													finally
													{
														// １度開けば必ず終了させる
														slpClient.CloseDb();
													}
												}

												// エラーあり、終了する
												if (error != SlpErrCode.OK)
												{
													break;
												}
											}
											break;
									}
									// 取り込めた！
									if (error == SlpErrCode.OK)
									{
										// 一度成功している場合は削除する
										SlpUtils.DeleteFile(item);
										sCurrentFile = string.Empty;
									}
									else
									{
										sMsg = SlpUtils.GetErrorMessage(error);
									}

									// エラーメッセージありの場合
									if (!String.IsNullOrEmpty(sMsg))
									{
										theApp.m_EventLog.LogMessage(sMsg);
										if (!String.IsNullOrEmpty(sCurrentFile))
										{
											// A failed file is deleted after logging, as for
											// images.
											SlpUtils.DeleteFile(sCurrentFile);
											sCurrentFile = String.Empty;
										}
									}
								}
							}
						}
						catch (Exception e)
						{
							theApp.m_EventLog.LogException(e);
							// 処理中のファイルを削除する
							if (!String.IsNullOrEmpty(sCurrentFile))
							{
								// A file that raised an exception is also deleted.
								SlpUtils.DeleteFile(sCurrentFile);
							}
						}

						// Break out if we are no longer running
						if (!m_bIsRunning)
						{
							bShutdown = true;
						}
					}
				}
				theApp.m_EventLog.LogMessage("Shutting down store side watcher");
			}
			catch(Exception e)
			{
				theApp.m_EventLog.LogException(e);
			}
			finally
			{
				if (slpClient != null)
				{
					// The single login of this thread ends here.
					slpClient.Shutdown();
				}
				if (bAlrezaCZM)
				{//自动重新启动watcher线程
					// Restarts the watcher so a changed setup is reread.
					StartWatcherThread();
				}
			}
		}

		/// <summary>
		/// Do HoPlus Import. Also determines output list of scales
		/// </summary>
		/// <param name="slpClient">Slp client object</param>
		/// <param name="sFilePath">File path</param>
		/// <param name="scalelist">Receive scaleId list</param>
		/// <param name="cmdlist">Send scaleId list</param>
		/// <returns></returns>
		private SlpErrCode DoHoPlusImport(SlpClient slpClient, string sFilePath,
			out ArrayList scalelist, out ArrayList cmdlist)
		{
			// Set up import setup
			SlpSetupImport importSetup = new SlpSetupImport();
			// Fixed import setup: PLU table, comma-separated text, sent on to scales, marked as a
			// HoPlus file.
			importSetup.m_sFilePath = sFilePath;
			importSetup.m_bSendToScales = true;
			importSetup.m_DescTextFormat = DescTextFormat.TeltavikXML;
			importSetup.m_nImportData = (int)SlpDataTableId.PLU;
			importSetup.m_TextFormat = TextFormat.comma;
			importSetup.m_bIsHoPlusImportFile = true;

			TextImport textImporter = new TextImport(slpClient, importSetup);
			int nReqId;
			// The request id is not waited on.
			return textImporter.DoImport(out nReqId, null, false,
				out scalelist, out cmdlist);
		}
        /// <summary>
        ///  write HoNet4Image to the database
        /// </summary>
        /// <param name="sFilePath"></param>
        private SlpErrCode DoHoNet4ImageImport(SlpClient slpClient, string sFilePath)
        {
            SlpErrCode error = SlpErrCode.DbOpenError;

            SlpDbTable table = slpClient.GetTable(SlpDataTableId.Net4Image);

            DataTable ds = null;
            // Loads the whole image table to find or add the row for this image.
            table.Get(out ds);

            string sPrefix = "HoNet4Images_";

            // HoNet4Images_の長さは１３
            long imageNo = 1;
            // The eight characters after the prefix are the image number. Example:
            // HoNet4Images_00000042.png gives 42, type "png", name "42:00000042.png".
            string sImageNo = Path.GetFileNameWithoutExtension(sFilePath).Substring(sPrefix.Length, 8);
            if (!long.TryParse(sImageNo, out imageNo))
            {
                // ファイル名の不正
                return SlpErrCode.InvalidParameter;
            }

            // An existing row for the number is updated; otherwise a new row with defaults is
            // added.
            DataRow[] selectRow = ds.Select(string.Format("ImageNo = {0}", imageNo.ToString()));
            // Set values
            DataRow oneRow = null;

            if (selectRow.Length == 1)
            {
                oneRow = selectRow[0];
            }
            else
            {
                oneRow = ds.NewRow();
                table.SetDefaults(oneRow, imageNo);
            }

            // typeは「.」なしです
            string imageType = Path.GetExtension(sFilePath).Substring(1);

            // imagerUrlは画像番号と「HoNet4Images_」以後の部分です
            string imagerUrl = imageNo.ToString() + ":" + Path.GetFileName(sFilePath).Substring(sPrefix.Length);

            // Stores a thumbnail created from the file, not the file itself.
            byte[] imageFile = SlpUtils.CreateThumbnailDataNet4(sFilePath);
            // Column indexes 3, 1 and 4 are the type, name and data columns.
            table.SetValue(oneRow, 3 /* ImageType */, imageType);            

            table.SetValue(oneRow, 1 /* ImageName */, imagerUrl);

            table.SetValue(oneRow, 4 /* ImageData */, imageFile);

            if (selectRow.Length != 1)
            {
                ds.Rows.Add(oneRow);
            }

            // Writes the row; copying and scale notification happen only on success.
            error = table.Update(ds);

            if (string.IsNullOrEmpty(theApp.m_sNet4ImageDirectory))
            {
                // Makes sure the image directory path is known before copying into it.
                slpClient.SetNet4ImageDirPath();
            }

            if (error == SlpErrCode.OK)
            {
                // 成功した場合、Log記録
                slpClient.LogAddition(table, imageNo);
                // ファイルコピー
                string copyPath = Path.Combine(theApp.m_sNet4ImageDirectory, imageNo.ToString() + "." + imageType);
                // 先削除
                foreach (string item in Directory.GetFiles(theApp.m_sNet4ImageDirectory, imageNo.ToString() + ".*"))
                {
                    // Removes files for the same number with any extension, so a changed image
                    // type leaves no stale copy.
                    SlpUtils.DeleteFile(item);
                }

                //コピー
                SlpUtils.CopyFile(sFilePath, copyPath, true);

                // スケール通知
                SlpArrayList aScaleStatusList = null;
                slpClient.GetScaleStatusList(out aScaleStatusList);
                ArrayList actSacleIDList = new ArrayList();
                foreach (SlpScaleSts scaleSts in (ArrayList)aScaleStatusList)
                {
                    if (scaleSts.m_bIsEnabled)
                    {
                        // Only enabled scales of these three models receive the image; the send is
                        // not waited on.
                        if (scaleSts.m_nModel == SlpScaleModel.UNI7
                            || scaleSts.m_nModel == SlpScaleModel.UNI9
                            || scaleSts.m_nModel == SlpScaleModel.UNI10)
                        {
                            actSacleIDList.Add(scaleSts.m_nId);
                        }
                    }
                }

                if (actSacleIDList.Count > 0)
                {
                    int reqId = 0;
                    slpClient.SendToScale(actSacleIDList, SlpDataTableId.Net4Image, imageNo, imageNo, out reqId);
                }
            }

            return error;
        }
		/// <summary>
		/// Copy the file to destination directory
		/// </summary>
		private void CopyFile(object oStoreData)
		{
			// Runs on its own thread per store and writes only that store's entry in the results.
			int nRet = 0;
			StoreListData data = (StoreListData)oStoreData;
			try
			{
				// The same folder the head office watcher backs up after the round.
				string sSendDir = Path.Combine(theApp.m_sWorkDirectory, @"Transfer\Send");

				if (Directory.Exists(data.ReceiveDirPath))
				{
					// Send directoryに存在するファイルをサーバーにcopyする
					foreach (string item in Directory.GetFiles(sSendDir))
					{
						// Only names with a dot after the first character are copied, so the
						// extensionless SendStartTrigger and NowExport files are not sent.
						if (Path.GetFileName(item).IndexOf(".") > 0)
						{
							string sTempPathName = Path.Combine(data.ReceiveDirPath, Path.GetFileName(item));
							// Existing files on the store side are overwritten.
							SlpUtils.CopyFile(item, sTempPathName, true);
						}
					}

					if (m_dicCopyFileResultList != null && m_dicCopyFileResultList.ContainsKey(data))
					{
						m_dicCopyFileResultList[data] = CopyFileToStoreResult.OK;
					}
					theApp.m_EventLog.LogMessage(String.Format(ResourceManage.GetString("Succeeded in the file distribution.({0})"), data.ReceiveDirPath));
				}
				else
				{
					string sErrMsg = String.Empty;

					// 認証する場合
					if (!String.IsNullOrEmpty(data.Account) || !String.IsNullOrEmpty(data.Password))
					{
						theApp.m_EventLog.LogMessage(string.Format("not found folder:{0}, start the certification", data.ReceiveDirPath));
						Win32Api.NETRESOURCE netRes = new Win32Api.NETRESOURCE();
						netRes.dwScope = 0;
						netRes.dwType = 1;
						netRes.dwDisplayType = 0;
						netRes.dwUsage = 0;
						netRes.lpLocalName = "";
						netRes.lpRemoteName = data.ReceiveDirPath;
						netRes.lpProvider = "";

						//一応、ラインクリアをしておく
						nRet = Win32Api.WNetCancelConnection2(data.ReceiveDirPath, 0, true);
						nRet = Win32Api.WNetAddConnection2(ref netRes, data.Password, data.Account, 0);

						if (nRet != 0)
						{
							// 失敗へ
							if (m_dicCopyFileResultList != null && m_dicCopyFileResultList.ContainsKey(data))
							{
								m_dicCopyFileResultList[data] = CopyFileToStoreResult.NG;
							}
							StringBuilder errMsg = new StringBuilder(255);
							// Flag 0x1000 is FORMAT_MESSAGE_FROM_SYSTEM.
							Win32Api.FormatMessage(0x1000, new IntPtr(), (uint)nRet, 0, errMsg, errMsg.Capacity, new IntPtr());
							StringBuilder sb = new StringBuilder();
							sb.AppendLine(ResourceManage.GetString("failed in the certification!") + " [Receive folder]= " + data.ReceiveDirPath + " [Account]= " + data.Account);
							sb.AppendLine("  Error Code = " + nRet.ToString());
							sb.Append("  Error Message = " + errMsg.ToString());
							theApp.m_EventLog.LogMessage(sb.ToString());
						}
						else
						{
							// Same copy rule as the direct path above.
							foreach (string item in Directory.GetFiles(sSendDir))
							{
								if (Path.GetFileName(item).IndexOf(".") > 0)
								{
									string sTempPathName = Path.Combine(data.ReceiveDirPath, Path.GetFileName(item));
									SlpUtils.CopyFile(item, sTempPathName, true);
								}
							}

							if (m_dicCopyFileResultList != null && m_dicCopyFileResultList.ContainsKey(data))
							{
								m_dicCopyFileResultList[data] = CopyFileToStoreResult.OK;
							}
							theApp.m_EventLog.LogMessage(String.Format(ResourceManage.GetString("Succeeded in the file distribution.({0})"), data.ReceiveDirPath));
						}
					}
					else
					{
						if (m_dicCopyFileResultList != null && m_dicCopyFileResultList.ContainsKey(data))
						{
							// Missing folder and no credentials: the store is marked NG.
							m_dicCopyFileResultList[data] = CopyFileToStoreResult.NG;
						}
						sErrMsg = ResourceManage.GetString("StoreShareFolderNotFound") + " [Receive folder]= " + data.ReceiveDirPath + " [Account]= " + data.Account;
						theApp.m_EventLog.LogMessage(sErrMsg);
					}
				}
			}
			catch (UnauthorizedAccessException e)
			{
				theApp.m_EventLog.LogMessage(String.Format(ResourceManage.GetString("An authorization is not set. ({0})"), data.ReceiveDirPath));
				theApp.m_EventLog.LogException(e);
				// Access denied marks the store NG, so the round reports failure.
				if (m_dicCopyFileResultList != null && m_dicCopyFileResultList.ContainsKey(data))
				{
					m_dicCopyFileResultList[data] = CopyFileToStoreResult.NG;
				}
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogMessage(string.Format("An exception has occurred!({0})", data.ReceiveDirPath));
				theApp.m_EventLog.LogException(e);
				// Any other exception also marks the store NG.
				if (m_dicCopyFileResultList != null && m_dicCopyFileResultList.ContainsKey(data))
				{
					m_dicCopyFileResultList[data] = CopyFileToStoreResult.NG;
				}
			}
		}

		/// <summary>
		/// Create the result file. It shows that succeeding or failing to send files to store side.
		/// </summary>
		/// <param name="ResultFlag">To indicate the final result.</param>
		private void CreateResultFile(bool ResultFlag)
		{
			Encoding encoding1 = null;

			// UTF-8 and Unicode settings take precedence; otherwise the country version's encoding
			// is used.
			if (SlpUtils.IsExportImportByUTF8())
			{
				encoding1 = Encoding.UTF8;
			}
			else if(SlpUtils.IsExportImportByUniCode())
			{ //UniCode时所有的数据导入都用Unicode导入
				encoding1 = Encoding.Unicode;
			}
			else
			{
				encoding1 = SlpDescTextUtils.GetEncoding(theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
			}

			using (StreamWriter fileOut = new StreamWriter(theApp.m_sSendStoreResultFile, false, encoding1))
			{
				// bool.ToString writes "True" or "False", replacing any earlier content.
				fileOut.Write(ResultFlag.ToString());
			}
		}

		/// <summary>
		/// Backup Send Files
		/// </summary>
		/// <param name="sBackupDir">Path of backup files</param>
		private void BackupSendFiles(string sBackupDir)
		{
			// Without a HoPlus file nothing is moved and the send files stay in place.
			string[] sAryWarnZip = Directory.GetFiles(theApp.m_sSendDir, "HoPlus_*.txt");
			if (sAryWarnZip.Length != 0)
			{
				// The 14 characters after the 7-character "HoPlus_" prefix name the backup folder;
				// a shorter name makes Substring throw.
				string sDateForBackup = Path.Combine(sBackupDir, Path.GetFileName(sAryWarnZip[0]).Substring(7, "yyyyMMddHHmmss".Length));
				if (!Directory.Exists(sDateForBackup))
				{
					Directory.CreateDirectory(sDateForBackup);
				}

				foreach (String item in Directory.GetFiles(theApp.m_sSendDir))
				{
					// Same dot rule as CopyFile, so the trigger file stays for the watcher to
					// delete.
					if (Path.GetFileName(item).IndexOf(".") > 0)
					{
						string sTempBackupFile = Path.Combine(sDateForBackup, Path.GetFileName(item));

						// File.Move does not overwrite, so an older backup of the same name is
						// deleted first.
						if (File.Exists(sTempBackupFile))
						{
							SlpUtils.DeleteFile(sTempBackupFile);
						}
						File.Move(item, sTempBackupFile);
					}
				}
			}
		}
	}
}

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpApp;
using System.Collections;
using System;
using System.Threading;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// Summary description for Scales.
	/// </summary>
	[Serializable]
	public class SlpScales
	{
		#region properties

		public static SlpSession session;
		public SlpArrayList m_aScales = new SlpArrayList();

		/// <summary>
		/// Request ids start at 1 and only grow; each RequestScaleOp takes the next one under the
		/// m_aRequests lock.
		/// </summary>
		private int m_nNextRequestId = 1;
		/// <summary>
		/// Request status objects for RequestScaleOp; every read or change of this list is done
		/// under lock on the list itself.
		/// </summary>
		public ArrayList m_aRequests = new ArrayList();

		#endregion

		#region Public Methods

		public SlpScales()
		{
		}

		/// <summary>
		/// Starts each scale's link thread; a scale with an empty queue gets a link check so its
		/// status is refreshed straight away. Returns false if any thread fails to start, while the
		/// other scales are still started.
		/// </summary>
		public bool StartComms()
		{
			bool bOk = true;
			try
			{
				// start the threads, force a comms log refresh and set the dat date/time change flag
				foreach (SlpScale scale in this.m_aScales)
				{
					if (scale.StartThread())
					{
						if (scale.m_aCmdQueue.Count == 0)
							scale.AddLinkCheckCommand();
						scale.TriggerCmds();
					}
					else
						bOk = false;
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				bOk = false;
			}
			return bOk;
		}

		/// <summary>
		/// Returns true when every thread has stopped or none was running, and false if some are
		/// still running after about 10 seconds.
		/// </summary>
		public bool StopComms()
		{
			bool bOk = false;
			try
			{
				// stop the threads or trigger them to ensure we force a stop
				foreach (SlpScale scale in this.m_aScales)
				{
					if (scale.IsRunning)
					{
						bOk = true;
						scale.StopThread();
					}
				}

				if (!bOk)
					return true;

				// wait for up to 10 seconds for the scales to all stop
				TimeSpan tsMaxWait = new TimeSpan(0, 0, 0, 10, 0);
				TimeSpan tsSleep = new TimeSpan(0, 0, 0, 1, 0);
				DateTime dEnd = System.DateTime.Now + tsMaxWait;
				// Polled once a second, so the wait can be up to about 11 seconds; bOk here means
				// some scale is still running.
				while (bOk && System.DateTime.Now < dEnd)
				{
					bOk = false;
					// check every time all the scales to see if any are still running
					foreach (SlpScale scale in this.m_aScales)
					{
						if (scale.IsRunning)
						{
							bOk = true;
						}
					}
					Thread.Sleep(tsSleep);
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
			return !bOk;
		}

		/// <summary>
		/// Rebuilds m_aScales from the settings, dropping the old scale objects and their queues;
		/// definitions of other types are skipped.
		/// </summary>
		public bool InitComms(SlpScaleSettings aScaleSettings, string sWorkDirectory, int nMaxLogSize)
		{
			// if it is currently running, then stop it
			bool bMsg = false;
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.IsRunning)
				{
					bMsg = true;
					scale.StopThread();
				}
			}

			if (bMsg)
				SlpApp.theApp.m_EventLog.LogMessage(
					"Internal sofware error - Active scales found when initializing comms");

			// create the scale objects
			this.m_aScales.Clear();

			// Settings are locked so CopyBackToSetup cannot change them while the scale list is
			// built.
			lock (aScaleSettings)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef is Slp4000ScaleDef)
					{
						Slp4000Scale scale = new Slp4000Scale((Slp4000ScaleDef)scaleDef, sWorkDirectory, nMaxLogSize);
						this.m_aScales.Add(scale);
					}
					else if (scaleDef is SlpNet4ScaleDef)
					{
						SlpNet4Scale scale = new SlpNet4Scale((SlpNet4ScaleDef)scaleDef, sWorkDirectory, nMaxLogSize);
						this.m_aScales.Add(scale);
					}
					else if (scaleDef is SlpIdEnqScaleDef)
					{
						SlpIdEnqScale scale = new SlpIdEnqScale((SlpIdEnqScaleDef)scaleDef, sWorkDirectory, nMaxLogSize);
						this.m_aScales.Add(scale);
					}
					else if (scaleDef is SlpFileScaleDef)
					{
						SlpFileScale scale = new SlpFileScale((SlpFileScaleDef)scaleDef, sWorkDirectory, nMaxLogSize);
						this.m_aScales.Add(scale);
					}
					else if (scaleDef is SlpIz7000ScaleDef)
					{
						SlpIz7000Scale scale = new SlpIz7000Scale((SlpIz7000ScaleDef)scaleDef, sWorkDirectory, nMaxLogSize);
						this.m_aScales.Add(scale);
					}
				}
			}  //lock

			return true;
		}

		/// <summary>
		/// Copies the enabled flag from the settings to the live scale with the same id. A disabled
		/// scale loses its queued commands, and a scale going from disabled to enabled gets a link
		/// check.
		/// </summary>
		public void RefreshEnabledFlag(SlpScaleSettings aScaleSettings)
		{
			bool bNeedsCheckCmd = false;
			// enable or disable the link
			foreach (SlpScale scale in this.m_aScales)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == scale.m_nId)
					{
						if (scale.m_bIsEnabled == false &&
							scaleDef.m_bIsEnabled == true)
						{
							bNeedsCheckCmd = true;
						}
						else
						{
							bNeedsCheckCmd = false;
						}

						//Flag change to IsEnabled save in the event log
						if (scale.m_bIsEnabled != scaleDef.m_bIsEnabled)
						{
							if (scaleDef.m_bIsEnabled)
								scale.LogEvent(SlpScaleLog.LogNotify, "Change to the Enabled.");
							else
								scale.LogEvent(SlpScaleLog.LogNotify, "Change to the Disabled.");
						}

						scale.m_bIsEnabled = scaleDef.m_bIsEnabled;
						if (!scale.m_bIsEnabled)
							scale.PurgeCommands();

						if (bNeedsCheckCmd)
							scale.AddLinkCheckCommand();
					}
				}
			}
		}

		/// <summary>
		/// Saves the live scale state into the matching definitions. Every definition queue is
		/// cleared first, so only the resend commands added below survive a save.
		/// </summary>
		public void CopyBackToSetup(SlpScaleSettings aScaleSettings, SlpDbMode nDbMode)
		{
			lock (aScaleSettings)
			{
				// clear out all the command queues ready to save down the RAMKeys, comms log, errors etc
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
					scaleDef.m_aCmdQueue.Clear();

				// save down key information to each scaleDef
				foreach (SlpScale scale in this.m_aScales)
				{
					foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
					{
						if (scaleDef.m_nId == scale.m_nId)
						{
							scaleDef.m_nKeyboardId = scale.m_nKeyboardId;
							scaleDef.m_nIndexPresetId = scale.m_nIndexPresetId;
							scaleDef.m_nMemoPresetId = scale.m_nMemoPresetId;
							scaleDef.m_nCategoryPresetId = scale.m_nCategoryPresetId;
							scaleDef.m_nConfigDataSetId = scale.m_nConfigDataSetId;
							scaleDef.m_bIsEnabled = scale.m_bIsEnabled;

							// copy back the comms errors thrown up by the link thread
							scaleDef.m_aCommsErrors.Clear();
							foreach (SlpScaleElogEntry elogEntry in scale.m_aCommsErrors)
								scaleDef.m_aCommsErrors.Add(new SlpScaleElogEntry(elogEntry));

							// scale errors thrown up by the link thread
							scaleDef.m_aScaleErrors.Clear();
							foreach (SlpScaleElogEntry elogEntry in scale.m_aScaleErrors)
								scaleDef.m_aScaleErrors.Add(new SlpScaleElogEntry(elogEntry));

							// has alarm flag
							scaleDef.m_bHasAlarm = scale.m_bHasAlarm;

							// head statuses
							scaleDef.m_aHeadSts.Clear();
							scaleDef.m_aOldHeadSts.Clear();
							if (scale.m_ScaleInfo != null)
							{
								foreach (byte hs in scale.m_ScaleInfo.m_aHeadSts)
									scaleDef.m_aHeadSts.Add(hs);

								foreach (byte hs in scale.m_ScaleInfo.m_aOldHeadSts)
									scaleDef.m_aOldHeadSts.Add(hs);
							}

							// copy the resend commands back to the setup
							// we must not save down non-finished non-db commands because
							// they will not get executed
							if (scale.m_bIsEnabled && nDbMode != 0)
							{
								foreach (SlpScaleCmd scaleCmd in scale.m_aCmdQueue)
								{
									if (scaleCmd.IsResendCommand)
									{
										// Commands are copied so the saved queue is separate from
										// the live queue.
										SlpScaleCmd resendCmd = new SlpScaleCmd(scaleCmd);
										scaleDef.m_aCmdQueue.Add(resendCmd);
									}
								}
							}

							// copy the comms health information back
							if (scaleDef.m_LastSendDateTime < scale.m_LastSendDateTime)
								scaleDef.m_LastSendDateTime = scale.m_LastSendDateTime;

							if (scaleDef.m_LastRecvDateTime < scale.m_LastRecvDateTime)
								scaleDef.m_LastRecvDateTime = scale.m_LastRecvDateTime;
						}
					}
				}
			}  //lock
		}

		public void PurgeCommands()
		{
			foreach (SlpScale scale in this.m_aScales)
				scale.PurgeCommands();
		}

		/// <summary>
		/// A null list purges every scale; otherwise the list holds scale ids.
		/// </summary>
		public void PurgeCommands(ArrayList aScales)
		{
			foreach (SlpScale scale in this.m_aScales)
			{
				if (aScales == null || aScales.Contains(scale.m_nId))
					scale.PurgeCommands();
			}
		}

		/// <summary>
		/// Order matters: threads stop first so the copied state is final, then the queues are
		/// purged after their resend commands have been saved.
		/// </summary>
		public void ShutdownComms(SlpScaleSettings aScaleSettings, SlpDbMode nDbMode)
		{
			// stop each individual thread
			StopComms();

			// copy the last remaining state of the SlpScale back to the settings
			CopyBackToSetup(aScaleSettings, nDbMode);

			// remove all the thread objects - note we shouldn't get any "nulls"
			// because the threads will have stopped by now and won't need to try and access the setup
			PurgeCommands();
		}

		/// <summary>
		/// The result of StartComms is not used; true means the scales were rebuilt, even if some
		/// thread failed to start.
		/// </summary>
		public bool RestartComms(
			SlpScaleSettings aScaleSettings,
			string sWorkDirectory,
			int nMaxCommsLogSize,
			SlpDbMode nDbMode)
		{
			ShutdownComms(aScaleSettings, nDbMode);

			// now reinit the setup in the threads
			if (InitComms(aScaleSettings, sWorkDirectory, nMaxCommsLogSize))
			{
				// and finally restart them
				StartComms();
				return true;
			}

			return false;
		}

		/// <summary>
		/// A request is finished once no scale has its commands Waiting or Executing; with no
		/// scales at all it counts as finished at once.
		/// </summary>
		private bool IsRequestFinished(SlpScaleRequestSts requestSts)
		{
			foreach (SlpScale scale in this.m_aScales)
			{
				SlpScaleCmdStatus nRequestSts = scale.GetRequestStatus(requestSts);
				if (nRequestSts == SlpScaleCmdStatus.Executing ||
					nRequestSts == SlpScaleCmdStatus.Waiting)
				{
					return false;
				}
			}
			return true;
		}

		// remvoe any finished requests that are older than 20 minutes
		private void CompactRefreshQueue()
		{
			lock (this.m_aRequests)
			{
				for (int i = 0; i < this.m_aRequests.Count; i++)
				{
					SlpScaleRequestSts requestSts = (SlpScaleRequestSts)this.m_aRequests[i];
					if (requestSts.m_dFinishTime != DateTime.MinValue)
					{
						// A finished request is kept for 20 minutes so callers can still poll its
						// final status, e.g. finished at 10:00, removed on the first compaction
						// after 10:20.
						if (requestSts.m_dFinishTime + new TimeSpan(0, 20, 0) < System.DateTime.Now)
						{
							this.m_aRequests.Remove(requestSts);
							// Step back one because Remove shifted the next entry into slot i;
							// without this every entry after a removed one would be skipped.
							i--;
						}
					}
					else if (IsRequestFinished(requestSts))
					{
						requestSts.m_dFinishTime = System.DateTime.Now;
					}
				}
			}
		}

		//return true if scale is not assigned to db
		//				or the scale is not in db list of db,
		//				or the set of scales in this list of dbs is empty
		private bool IsScaleAssignedToDb(SlpScale scale, int nDbId)
		{
			// Outside department mode every scale serves every database, so the database check
			// always passes.
			if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode != SlpDbMode.slpDbModeDepartment)
				return true;
			// A database id of -1 means no database restriction.
			if (nDbId == -1)
				return true;

			foreach (SlpDbDef def in SlpApp.theApp.theSetup.m_dbSettings.m_aDbDefs)
			{
				if (def.m_nId == nDbId)
				{
					// scale is in right database or the set of scales in this list of dbs is empty
					if (def.m_aScales == null)
						return true;
					foreach (int n in def.m_aScales)
					{
						if (n == scale.m_nId)
							return true;
					}
					return false;
				}
			}
			// An unknown database id matches no scale.
			return false;
		}

		public int RequestScaleOp(
			ArrayList aScaleIds,
			ArrayList aScaleCmds,
			int nDbId)
		{
			// remove any requests that didn't get serviced - they're either 
			// "hung" (e.g. they're in the initializing state) or the user
			// abondoned the transfer
			CompactRefreshQueue();

			int nRequestId;
			SlpScaleRequestSts requestSts;
			lock (m_aRequests)
			{
				// Id taken and request added in one lock so two callers never share an id.
				nRequestId = this.m_nNextRequestId++;
				requestSts = new SlpScaleRequestSts(nRequestId);
				this.m_aRequests.Add(requestSts);
			}

			// first add the request id to all the commands so we
			// keep track of the scale status for all the scales
			foreach (SlpScaleCmd scaleCmd in aScaleCmds)
				scaleCmd.m_RequestSts = requestSts;

			// create a "scale transfer command" for each SlpScale and queue it in its
			// command queue. If there is no scales then it only asks for the id which
			// means it will be completed in the first comms pass
			foreach (SlpScale scale in this.m_aScales)
			{
				// we have to ignore non-connected scales because their database is
				// not initialized
				bool bOk = scale.m_bIsEnabled;

				// ignore scales not enabled - this should never be the case because
				// there is a check in SlpServer.RequestScaleOp
				if (bOk)
					bOk = (aScaleIds == null || aScaleIds.Count == 0 || aScaleIds.Contains(scale.m_nId));

				// ignore scales not assigned to db
				if (bOk)
				{
					foreach (SlpScaleCmd cmd in aScaleCmds)
					{
						// One database command is enough to require the scale to be assigned to
						// nDbId; non-database commands skip the check.
						if (bOk && IsDbOp(cmd))
							bOk = IsScaleAssignedToDb(scale, nDbId);
					}
				}

				// now merge all the UNI 9/WMAI table 1 commands into one command
				// and verify we preserve all the indexes...
				ArrayList aMergeCmds = new ArrayList();
				if (bOk)
				{
					if (scale.m_nModel == SlpScaleModel.UNI9 ||
						scale.m_nModel == SlpScaleModel.WMAI ||
						scale.m_nModel == SlpScaleModel.UNI8 ||
						scale.m_nModel == SlpScaleModel.UNI10 ||
						scale.m_nModel == SlpScaleModel.WMMICRO)
					{
						// These models get all table 1 sends merged into one command, so the
						// record total below must be taken from the merged list, not the
						// originals.
						MergeUni9Cmds(aScaleCmds, ref aMergeCmds);
						bOk = scale.AddCommands(aMergeCmds);
					}
					else
					{
						bOk = scale.AddCommands(aScaleCmds);
					}
				}

				if (bOk)
				{
					long nTotal = 0;
					if (scale.m_nModel == SlpScaleModel.UNI9 ||
						scale.m_nModel == SlpScaleModel.WMAI ||
						scale.m_nModel == SlpScaleModel.UNI8 ||
						scale.m_nModel == SlpScaleModel.UNI10 ||
						scale.m_nModel == SlpScaleModel.WMMICRO)
					{
						nTotal = GetSendTotal(scale, aMergeCmds);
						// Only scales that accepted the commands are added to the request, so the
						// progress totals cover just those scales.
						requestSts.AddScale(scale.m_ScaleDef, nTotal);
					}
					else
					{
						nTotal = GetSendTotal(scale, aScaleCmds);
						requestSts.AddScale(scale.m_ScaleDef, nTotal);
					}
					scale.TriggerCmds();
				}
			}
			// The id is returned even when no scale took the commands; such a request is reported
			// as finished by the status calls.
			return nRequestId;
		}

		/// <summary>
		/// Estimates how many records a scale will be sent for a request, used only for progress,
		/// so an exact count is not needed.
		/// </summary>
		private long GetSendTotal(
			SlpScale scale,
			ArrayList aScaleCmds)
		{
			#region Speed optimizations

			long nRecCount = 0;
			if (aScaleCmds.Count < 1)
				return 0;

			if (aScaleCmds.Count == 1)
			{
				// With a single command aScaleCmds.Count - 1 is 0, so this is the only command.
				SlpScaleCmd teCmd = (SlpScaleCmd)aScaleCmds[aScaleCmds.Count - 1];

				if (scale.m_nModel == SlpScaleModel.UNI9 ||
					scale.m_nModel == SlpScaleModel.WMAI ||
					scale.m_nModel == SlpScaleModel.UNI8 ||
					scale.m_nModel == SlpScaleModel.UNI10 ||
					scale.m_nModel == SlpScaleModel.WMMICRO)
				{
					// this is true for UNI-9 and WMAI only
					if (teCmd.m_bIsSerial == false)
					{
						// In non-serial mode m_Tag holds the list of indexes; duplicates by string
						// value are removed in place and the rest are counted, e.g. 3, 5, 3 gives
						// 2. This changes the command's own list.
						ArrayList aIndexes = (ArrayList)teCmd.m_Tag;
						for (int i = 0; i < aIndexes.Count; i++)
						{
							for (int j = aIndexes.Count - 1; j > i; j--)
							{
								if (aIndexes[j].ToString() == aIndexes[i].ToString())
									aIndexes.RemoveAt(j);
							}
						}
						return (aIndexes.Count);
					}
				}
				// A single non-restore command whose start and end keys are equal is one record,
				// so the table scan below is skipped.
				if (!teCmd.IsRestoreCmd)
				{
					if (teCmd.IsStringKeyCommand)
					{
						if (teCmd.m_sStartCode == teCmd.m_sEndCode)
							return 1;
					}
					else if (teCmd.IsMultiKeyCommand)
					{
						bool bOneRec = true;
						for (int j = 0; j < teCmd.m_aStartKeyValues.Count; j++)
						{
							// The values are compared with != on object references, so boxed
							// values that are equal but separate objects count as different and
							// fall through to the full count.
							if (teCmd.m_aStartKeyValues[j] != teCmd.m_aEndKeyValues[j])
							{
								bOneRec = false;
								break;
							}
						}
						if (bOneRec)
							return 1;
					}
					else
					{
						if (teCmd.m_nStartRecNo == teCmd.m_nEndRecNo)
							return 1;
					}
				}
			}

			#endregion

			foreach (SlpScaleCmd scaleCmd in aScaleCmds)
			{
				// optimization for scale restore... we get back an exact
				// count of the restore entries from the file since the restore 
				// "command" can restore keys, display messages or data or all of them
				// - we preserved the original restore filename in the command m_StartRecNo
				// and force the sts pointer to 0 in SlpDbServer.RunExport
				if (scaleCmd.IsRestoreCmd)
				{
					// For restore commands m_nStartRecNo holds the work file id, not a record
					// number.
					SlpWorkFile workFile = SlpApp.theApp.theWorkFiles.GetWorkFile((int)scaleCmd.m_nStartRecNo);
					if (workFile != null)
					{
						if (scaleCmd.m_Tag is System.Collections.ArrayList)
						{
							SlpScaleBackup scaleBackup =
								new SlpScaleBackup(workFile.m_sFileName, scale.m_nModel);
							scaleBackup.m_aIncludeInRestore = (ArrayList)scaleCmd.m_Tag;
							scaleBackup.RefreshBackupSummary();

							// this is the total because the restore only sends back one status
							nRecCount = 0;
							for (int i = 0; i < scaleBackup.m_aRecCounts.Count; i++)
							{
								if (scaleBackup.IncludeInRestore((ScaleReceiveID)i))
									nRecCount += (int)scaleBackup.m_aRecCounts[i];
							}
							// The first restore command with a readable file and an index list
							// sets the total; any other commands are not counted.
							return nRecCount;
						}
					}
				}
			}

			// get the total number of all the comms records over all the commands - this is called before
			// the scales have a dbsts count so we can't actually get the count of valid records, however
			// we are performing the same pre-send filters as the database so it should never be wrong.
			// This is only used for the progress bar on each tab page so an incorrect value doesn't matter as 
			// it will just clock up to 100% then exit
			nRecCount = GetTotalCommsRecords(scale, aScaleCmds);

			return nRecCount;
		}

		private long GetTotalCommsRecords(SlpScale scale, ArrayList aScaleCmds)
		{
			// index caches - you always access the same table
			// multiple times when calculating the send record count
			// so we'll cache the table on the first access
			long nRecCount = 0;
			ArrayList aCache;
			Hashtable aIndexCache = new Hashtable();
			foreach (SlpScaleCmd scaleCmd in aScaleCmds)
			{
				// Commands with a negative database id are not database transfers and add nothing
				// to the total.
				if (scaleCmd.m_nDbId >= 0)
				{
					// delete, send, price change and MKD price change
					if (scaleCmd.IsSendCmd)
					{
						if (scaleCmd.m_nOp == SlpScaleOp.slpScaleOpDelete)
						{
							// UNI-9 speed optimization
							// we must have the same check as in SlpScale.ExecuteCmd_SendCommand
							if (scale.m_nModel == SlpScaleModel.UNI9 ||
								scale.m_nModel == SlpScaleModel.WMAI ||
								scale.m_nModel == SlpScaleModel.UNI8 ||
								scale.m_nModel == SlpScaleModel.UNI10 ||
								scale.m_nModel == SlpScaleModel.WMMICRO)
							{
								// this is true for UNI-9 and WMAI only
								if (scaleCmd.m_bIsSerial == false)
								{
									// Same in-place index de-duplication as in GetSendTotal;
									// continue skips the range count because these models delete
									// by index.
									ArrayList aIndexes = (ArrayList)scaleCmd.m_Tag;
									for (int i = 0; i < aIndexes.Count; i++)
									{
										for (int j = aIndexes.Count - 1; j > i; j--)
										{
											if (aIndexes[j].ToString() == aIndexes[i].ToString())
												aIndexes.RemoveAt(j);
										}
									}
									nRecCount += aIndexes.Count;
									continue;
								}
							}

							if (scaleCmd.IsStringKeyCommand)
							{
								string sCode = scaleCmd.m_sStartCode;
								// Walks the string key range through the same filter the send
								// uses, so each key that passes is counted once;
								// GetNextOkFilterKeyCode must move sCode past m_sEndCode or this
								// loop never ends.
								while (sCode.CompareTo(scaleCmd.m_sEndCode) <= 0)
								{
									nRecCount++;
									scale.GetNextOkFilterKeyCode(scaleCmd, ref sCode);
								}
							}
							else if (scaleCmd.IsMultiKeyCommand)
							{
								// assume that the caller order the key list correctly
								ArrayList aKeyValues = new ArrayList(scaleCmd.m_aStartKeyValues);
								// An empty key list stops the loop; the keys are assumed to be
								// ordered the same way CompareKeyArrayItem orders them.
								while ((0 < aKeyValues.Count) && scale.CompareKeyArrayItem(scaleCmd.m_nTableId,
									aKeyValues, scaleCmd.m_aEndKeyValues) <= 0)
								{
									// For table 145 the second key is a scale id, so only rows for
									// this scale are counted.
									if (scaleCmd.m_nTableId == 145)
									{
										if (Convert.ToInt32(aKeyValues[1]) == scale.m_nId)
											nRecCount++;
									}
									else
									{
										nRecCount++;
									}
									scale.GetNextOkFilterKeyCode(scaleCmd, ref aKeyValues);
								}
							}
							else
							{
								long n = 0;
								for (long i = scaleCmd.m_nStartRecNo; i <= scaleCmd.m_nEndRecNo; i++)
								{
									// GetNextOkFilterRecNo may jump past records the filter
									// rejects; i is moved forward only, so the loop always ends.
									n = scale.GetNextOkFilterRecNo(scaleCmd, i);
									if (n > i)
										i = n;
									nRecCount++;
								}
							}
						}

						// get the get
						if (scaleCmd.m_nOp == SlpScaleOp.slpScaleOpSend &&
							scaleCmd.m_nTableId == 118 &&
							Utils.DescBitmapUtil.IsDescBitmapData(scaleCmd.m_sStartCode))
						{
							nRecCount++;
						}
						else if (scaleCmd.m_nOp == SlpScaleOp.slpScaleOpSend ||
							scaleCmd.m_nOp == SlpScaleOp.slpScaleOpPriceChange ||
							scaleCmd.m_nOp == SlpScaleOp.slpScaleOpMkdPriceChange)
						{
							SlpAppDb db = SlpApp.theApp.GetDbById(scaleCmd.m_nDbId);
							// db is used without a null check, so m_nDbId must name a loaded
							// database.
							SlpDbServerTable table = (SlpDbServerTable)db.m_aTables[scaleCmd.m_nTableId];

							if (scaleCmd.m_nOp == SlpScaleOp.slpScaleOpSend && scaleCmd.m_nTableId == 150)
							{
								// Table 150 sends are counted from the rows of table 535.
								table = (SlpDbServerTable)db.m_aTables[535];
							}

							if (table != null)
							{
								// Cache keyed by client table index, so several commands on the
								// same table read and sort the records only once per call.
								if (aIndexCache.ContainsKey(table.m_clientTable.m_nTableIdx))
								{
									aCache = (ArrayList)aIndexCache[table.m_clientTable.m_nTableIdx];
								}
								else
								{
									table.GetAllRecords(
										SlpScales.session.m_UserSettings,
										null,
										null,
										out aCache);
									// The sort follows the kind of the first command that loads
									// the table; later commands on that table reuse that order
									// whatever their key type.
									if (scaleCmd.IsStringKeyCommand)
									{
										ArrayComparerByNumString comp = new ArrayComparerByNumString(0);
										aCache.Sort(comp);
										aIndexCache.Add(table.m_clientTable.m_nTableIdx, aCache);
									}
									else if (scaleCmd.IsMultiKeyCommand)
									{
										// refresh the info.
										ArrayList aIndexNames = new ArrayList();
										// Multi-key sort order is the main index field followed by
										// each additional index field in order.
										aIndexNames.Add(
											table.m_clientTable.GetField(table.m_sIndexName).m_nFieldId);

										for (int i = 0; i < table.m_sAdditionalIndexNames.Length; i++)
										{
											aIndexNames.Add(
												table.m_clientTable.GetField(
												table.m_sAdditionalIndexNames[i]).m_nFieldId);
										}

										ArrayComparerEx comp = new ArrayComparerEx(aIndexNames);
										aCache.Sort(comp);
										aIndexCache.Add(table.m_clientTable.m_nTableIdx, aCache);
									}
									else
									{
										IComparer comp = new ArrayComparerByNumeric(0);
										aCache.Sort(comp);
										aIndexCache.Add(table.m_clientTable.m_nTableIdx, aCache);
									}
								}

								// check if UNI9 xor WMAI, then count the indexes as records
								if (scale.m_nModel == SlpScaleModel.UNI9 ||
									scale.m_nModel == SlpScaleModel.WMAI ||
									scale.m_nModel == SlpScaleModel.UNI8 ||
									scale.m_nModel == SlpScaleModel.UNI10 ||
									scale.m_nModel == SlpScaleModel.WMMICRO)
								{
									// this is true for UNI-9 and WMAI only
									if (scaleCmd.m_bIsSerial == false)
									{
										// The table and cache are still loaded first, but these
										// models in non-serial mode count de-duplicated indexes,
										// not table rows.
										ArrayList aIndexes = (ArrayList)scaleCmd.m_Tag;
										for (int i = 0; i < aIndexes.Count; i++)
										{
											for (int j = aIndexes.Count - 1; j > i; j--)
											{
												if (aIndexes[j].ToString() == aIndexes[i].ToString())
													aIndexes.RemoveAt(j);
											}
										}
										nRecCount += aIndexes.Count;
										continue;
									}
								}

								//Pn priority is slightly different on UNI7
								//this caters for it failing a filter if the key
								//portion does not match keyboard id
								if (scale.m_nModel == SlpScaleModel.UNI7 &&
									scale.m_bUNI_3 &&
									scaleCmd.m_nTableId == 152)
								{
									foreach (ArrayList eachRecord in aCache)
									{
										if ((int)eachRecord[0] == scale.m_nKeyboardId)
										{
											nRecCount += 1;
										}

									}
									continue;
								}

								// Other tables apply the table's own send filter to the sorted
								// cache.
								nRecCount += table.m_clientTable.GetSendRecCount(
									scale, scaleCmd, aCache);
							}
						}
					}
				}
			}

			return nRecCount;
		}

		/// <summary>
		/// True unless the command targets table 116, 117, 118 or 119, in which case the record's
		/// config set column must match the table 115 row for this scale model and country version.
		/// </summary>
		private bool IsConfigDataSet(SlpScale scale, ArrayList eachRecord, SlpScaleCmd scaleCmd)
		{
			bool isConfigSet = true;
			if(scaleCmd.m_nTableId == 116 ||
				scaleCmd.m_nTableId == 118 ||
				scaleCmd.m_nTableId == 119 ||
				scaleCmd.m_nTableId == 117)
			{
				int ncommand = 0;
				// Stays -1 when no table 115 row matches, so no record compares equal and the
				// result is false.
				int nfoundindex = -1;
				int scaletype = (int)SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion;
				int scaleModel = (int)scale.m_nModel;
				ArrayList aCache;
				((SlpDbServerTable)((SlpAppDb)SlpApp.theApp.theDbs[scaleCmd.m_nDbId]).m_aTables[115]).GetAllRecords(new SlpUser(), null, null, out aCache);
				foreach (ArrayList eachCache in aCache)
				{
					if (Convert.ToInt32(eachCache[2]) == scaleModel && Convert.ToInt32(eachCache[3]) == scaletype)
					{
						nfoundindex = Convert.ToInt32(eachCache[0]);
						break;
					}
				}

				// Column holding the config set id: 1 for table 119, 2 for tables 116, 117 and
				// 118.
				switch (scaleCmd.m_nTableId)
				{
					case 116:
						ncommand = 2;
						break;
					case 118:
						ncommand = 2;
						break;
					case 119:
						ncommand = 1;
						break;
					case 117:
						ncommand = 2;
						break;
				}

				isConfigSet = (nfoundindex == Convert.ToInt32(eachRecord[ncommand]));
			}
			
			return isConfigSet;
		}

		public SlpScaleRequestSts GetRequestSts(int nRequestId)
		{
			lock (this.m_aRequests)
			{
				foreach (SlpScaleRequestSts requestSts in this.m_aRequests)
				{
					if (requestSts.m_nRequestId == nRequestId)
						return requestSts;
				}
			}
			return null;
		}

		public SlpErrCode GetCompareResults(
			ArrayList aScaleIds,
			int nDbId,
			out ArrayList aResults)
		{
			aResults = new ArrayList();

			foreach (SlpScale scale in this.m_aScales)
			{
				// ignore non connected scales because their database effective status is not valid
				bool bOk = scale.m_bIsEnabled;
				if (bOk)
					bOk = (aScaleIds == null || aScaleIds.Count == 0 || aScaleIds.Contains(scale.m_nId));
				if (bOk)
					bOk = IsScaleAssignedToDb(scale, nDbId);

				if (bOk && scale.m_CompareResult != null)
				{
					aResults.Add(scale.m_CompareResult);
					// Each compare result is handed out once and then cleared, so a second call
					// returns nothing for that scale until a new compare runs.
					scale.m_CompareResult = null;
				}
			}

			return SlpErrCode.OK;
		}

		public void CancelScaleOp(int nRequestId)
		{
			SlpScaleRequestSts requestSts = this.GetRequestSts(nRequestId);
			if (requestSts != null)
			{
				lock (this.m_aRequests)
				{
					// The request is marked cancelled and given a finish time, so compaction
					// removes it 20 minutes later; each scale then cancels its own queued
					// commands.
					requestSts.m_dFinishTime = DateTime.Now;
					requestSts.m_nStatus = SlpScaleCmdStatus.Cancelled;
				}
			}

			foreach (SlpScale scale in this.m_aScales)
			{
				scale.CancelScaleOp(nRequestId);
			}
		}

		public SlpScaleCmdStatus GetScaleOpStatus(
			int nRequestId,
			out SlpErrCode nErrorCode,
			out int nScaleErrorCode,
			out Hashtable aNumSendRecs,
			out Hashtable aNumReceiveRecs,
			out Hashtable aNumSendTotal)
		{
			SlpScaleRequestSts requestSts = GetRequestSts(nRequestId);
			nScaleErrorCode = 0;
			// An unknown or already removed request id reports None with OK and null tables, not
			// an error.
			if (requestSts == null)
			{
				aNumSendRecs = null;
				aNumReceiveRecs = null;
				aNumSendTotal = null;

				nErrorCode = SlpErrCode.OK;
				return SlpScaleCmdStatus.None;
			}

			lock (requestSts)
			{
				// The tables are handed out by reference and keep changing while the comms threads
				// run.
				aNumSendRecs = requestSts.m_aNumSendRecs;
				aNumReceiveRecs = requestSts.m_aNumReceiveRecs;
				aNumSendTotal = requestSts.m_aNumSendTotal;

				nErrorCode = requestSts.m_nErrorCode;
				nScaleErrorCode = requestSts.m_nScaleErrorCode;
			}

			// work out the overall request status
			bool bWaiting = false;
			bool bExecuting = false;
			bool bDoneNeedsResend = false;
			foreach (SlpScale scale in this.m_aScales)
			{
				SlpScaleCmdStatus nScaleSts = scale.GetRequestStatus(requestSts);
				// Priority when scales differ: Executing, then DoneNeedsResend, then Waiting; a
				// scale still at None counts as Waiting.
				switch (nScaleSts)
				{
					case SlpScaleCmdStatus.None:
					case SlpScaleCmdStatus.Waiting:
						bWaiting = true;
						break;
					case SlpScaleCmdStatus.Executing:
						bExecuting = true;
						break;
					case SlpScaleCmdStatus.DoneNeedsResend:
						bDoneNeedsResend = true;
						break;
				}
			}

			if (bExecuting)
				return SlpScaleCmdStatus.Executing;
			if (bDoneNeedsResend)
				return SlpScaleCmdStatus.DoneNeedsResend;
			if (bWaiting)
				return SlpScaleCmdStatus.Waiting;

			// have to lock requestSts because the status can be set anytime - some threads like a
			// hanging export operation wont see all the high-speed updates thrown up by the comms threads.
			if (requestSts.m_nErrorCode != SlpErrCode.OK)
				return SlpScaleCmdStatus.FinishedWithErrors;
			return SlpScaleCmdStatus.Finished;
		}

		/// <summary>
		/// Same as the overload above but also returns the per-scale error codes.
		/// </summary>
		public SlpScaleCmdStatus GetScaleOpStatus(
			int nRequestId,
			out SlpErrCode nErrorCode,
			out int nScaleErrorCode,
			out Hashtable aNumSendRecs,
			out Hashtable aNumReceiveRecs,
			out Hashtable aNumSendTotal,
			out Hashtable aScaleErrorCodes)
		{
			SlpScaleRequestSts requestSts = GetRequestSts(nRequestId);
			nScaleErrorCode = 0;
			if (requestSts == null)
			{
				aNumSendRecs = null;
				aNumReceiveRecs = null;
				aNumSendTotal = null;
				aScaleErrorCodes = null;

				nErrorCode = SlpErrCode.OK;
				return SlpScaleCmdStatus.None;
			}

			lock (requestSts)
			{
				aNumSendRecs = requestSts.m_aNumSendRecs;
				aNumReceiveRecs = requestSts.m_aNumReceiveRecs;
				aNumSendTotal = requestSts.m_aNumSendTotal;
				aScaleErrorCodes = requestSts.m_aScaleErrorCodes;

				nErrorCode = requestSts.m_nErrorCode;
				nScaleErrorCode = requestSts.m_nScaleErrorCode;
			}

			// work out the overall request status
			bool bWaiting = false;
			bool bExecuting = false;
			bool bDoneNeedsResend = false;
			foreach (SlpScale scale in this.m_aScales)
			{
				SlpScaleCmdStatus nScaleSts = scale.GetRequestStatus(requestSts);
				switch (nScaleSts)
				{
					case SlpScaleCmdStatus.None:
					case SlpScaleCmdStatus.Waiting:
						bWaiting = true;
						break;
					case SlpScaleCmdStatus.Executing:
						bExecuting = true;
						break;
					case SlpScaleCmdStatus.DoneNeedsResend:
						bDoneNeedsResend = true;
						break;
				}
			}

			if (bExecuting)
				return SlpScaleCmdStatus.Executing;
			if (bDoneNeedsResend)
				return SlpScaleCmdStatus.DoneNeedsResend;
			if (bWaiting)
				return SlpScaleCmdStatus.Waiting;

			// have to lock requestSts because the status can be set anytime - some threads like a
			// hanging export operation wont see all the high-speed updates thrown up by the comms threads.
			if (requestSts.m_nErrorCode != SlpErrCode.OK)
				return SlpScaleCmdStatus.FinishedWithErrors;
			return SlpScaleCmdStatus.Finished;
		}

		public SlpErrCode GetScaleStatusList(out SlpArrayList scaleStsList)
		{
			return GetScaleStatusList(-1, out scaleStsList);
		}

		public SlpErrCode GetScaleStatusList(int nModel, out SlpArrayList scaleStsList)
		{
			scaleStsList = new SlpArrayList();
			foreach (SlpScale scale in this.m_aScales)
			{
				// A model of -1 means any model.
				if (nModel == -1 || (int)scale.m_nModel == nModel)
				{
					SlpScaleSts scaleStatus = new SlpScaleSts(scale);
					scaleStsList.Add(scaleStatus);
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode GetScaleStatusList(SlpArrayList scaleIdList, out SlpArrayList scaleStsList)
		{
			return GetScaleStatusList(-1, scaleIdList, out scaleStsList);
		}

		public SlpErrCode GetScaleStatusList(int nModel, SlpArrayList scaleIdList, out SlpArrayList scaleStsList)
		{
			scaleStsList = new SlpArrayList();
			// Results follow the order of scaleIdList, with one entry per matching scale; an id
			// listed twice appears twice.
			for (int i = 0; i < scaleIdList.Count; i++)
			{
				foreach (SlpScale scale in this.m_aScales)
				{
					if (nModel == -1 || (int)scale.m_nModel == nModel)
					{
						// scaleIdList is used for Count before this test, so a null list has
						// already thrown and this null test never passes.
						if (scaleIdList == null || scale.m_nId == Convert.ToInt32(scaleIdList[i]))
						{
							SlpScaleSts scaleStatus = new SlpScaleSts(scale);
							scaleStsList.Add(scaleStatus);
						}
					}
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode GetScaleInfoList(ArrayList aScaleIds, out SlpArrayList aScaleInfoList)
		{
			aScaleInfoList = new SlpArrayList();

			foreach (SlpScale scale in this.m_aScales)
			{
				// Disabled scales still take a slot, holding null, so results stay aligned with
				// the selected scales.
				if (aScaleIds == null || aScaleIds.Contains(scale.m_nId))
				{
					if (scale.m_bIsEnabled)
						aScaleInfoList.Add(scale.m_ScaleInfo);
					else
						aScaleInfoList.Add(null);
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode GetScaleElogList(out SlpArrayList aScaleElogList)
		{
			aScaleElogList = new SlpArrayList();
			foreach (SlpScale scale in this.m_aScales)
			{
				// fill in the comms and scale errors
				SlpScaleElog scaleElog = new SlpScaleElog(scale);
				// Scale errors are hidden for disabled scales, while comms errors are still shown.
				if (!scale.m_bIsEnabled)
					scaleElog.m_aScaleErrors.Clear();

				aScaleElogList.Add(scaleElog);
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode ClearScaleElog(int nScaleId, bool bClearComms, bool bClearScales, bool bClearAlarmOnly)
		{
			foreach (SlpScale scale in this.m_aScales)
			{
				// A negative scale id applies the clear to every scale.
				if (nScaleId < 0 || nScaleId == scale.m_nId)
				{
					// copy the comms and scale errors
					lock (scale)
					{
						// Clearing comms errors also clears the alarm; bClearAlarmOnly clears the
						// alarm and keeps the comms error list.
						if (bClearComms || bClearAlarmOnly)
							scale.m_bHasAlarm = false;
						if (bClearComms && !bClearAlarmOnly)
							scale.m_aCommsErrors.Clear();
						if (bClearScales)
							scale.m_aScaleErrors.Clear();
					}
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode EnableScales(ArrayList aScales, SlpScaleSettings aScaleSettings, bool bEnable)
		{
			string sMsg = String.Empty;
			foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
			{
				// A null list changes every scale definition.
				if (aScales == null || aScales.Contains(scaleDef.m_nId))
				{
					scaleDef.m_bIsEnabled = bEnable;
					if (bEnable)
						sMsg = String.Format("Change to the Enabled.(scale {0})", scaleDef.m_nId);
					else
						sMsg = String.Format("Change to the Disabled. (scale {0})", scaleDef.m_nId);
					SlpApp.theApp.m_EventLog.LogMessage(sMsg);
				}
			}
			// Settings are changed first; RefreshEnabledFlag then copies the flags to the live
			// scales, purging disabled ones and queueing a link check for newly enabled ones.
			RefreshEnabledFlag(aScaleSettings);
			return SlpErrCode.OK;
		}

		public SlpErrCode AssignKeyboardToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nMachineId, int nKeyboardId)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetKeyboardId(nMachineId, nKeyboardId);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					if (scale.m_nModel == SlpScaleModel.MSCU4)
					{
						// The keyboard list is padded with zeros so nMachineId is a valid index,
						// e.g. machine 3 on an empty list gives 0, 0, 0, id.
						while (scale.m_aKeyboardIds.Count <= nMachineId)
							scale.m_aKeyboardIds.Add(0);

						scale.m_aKeyboardIds[nMachineId] = nKeyboardId;
						break;
					}
					else if (scale.m_nModel == SlpScaleModel.IPEMZ)
					{
						//iPE+MZ
						//Try assign it as memo preset
						scale.m_nMemoPresetId = nKeyboardId;
						break;
					}
					else if (scale.m_nModel == SlpScaleModel.WMAI)
					{
						//WMAiXG
						//Try assign it as memo preset
						scale.m_nMemoPresetId = nKeyboardId;
						break;
					}
					else if (scale.m_nModel == SlpScaleModel.SR2000)
					{
						scale.m_nKeyboardId = nKeyboardId;
						break;
					}
					else if (scale.m_nModel == SlpScaleModel.UNI7)
					{
						scale.m_nKeyboardId = nKeyboardId;
						break;
					}
					else if (scale.m_nModel == SlpScaleModel.WMMICRO)
					{
						scale.m_nMemoPresetId = nKeyboardId;
						break;
					}

					scale.m_nKeyboardId = nKeyboardId;
					break;
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode AssignIndexToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nIndexId)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetIndexId(nIndexId);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					if (scale.m_nModel == SlpScaleModel.IPEMZ)
					{
						scale.m_nIndexPresetId = nIndexId;
					}
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode AssignCategoryToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nCategoryId)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetCategoryId(nCategoryId);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					if (scale.m_nModel == SlpScaleModel.IPEMZ)
					{
						scale.m_nCategoryPresetId = nCategoryId;
					}					
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode AssignScrollToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nScrollId)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetScrollId(nScrollId);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					scale.m_nScrollId = nScrollId;
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode AssignUni7PresetToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nIndexId)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetUni7PresetKeyId(nIndexId);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					if (scale.m_nModel == SlpScaleModel.UNI7)
					{
						scale.m_nKeyboardId = nIndexId;
					}
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode AssignUni3PresetToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nIndexId)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetUni3PresetKeyId(nIndexId);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					// Only UNI7 scales with m_bUNI_3 set take the UNI3 preset.
					if (scale.m_nModel == SlpScaleModel.UNI7)
					{
						if (scale.m_bUNI_3)
							scale.m_nKeyboardId = nIndexId;
					}
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode AssignNet4PresetToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nIndexId)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetNet4PresetKeyId(nIndexId);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					if (scale.m_nModel == SlpScaleModel.WMAI ||
						scale.m_nModel == SlpScaleModel.UNI9 ||
						scale.m_nModel == SlpScaleModel.UNI8 ||
						scale.m_nModel == SlpScaleModel.UNI10 ||
						scale.m_nModel == SlpScaleModel.WMMICRO)
					{
						scale.m_nKeyboardId = nIndexId;
					}
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode SetNet4ScaleErrorsToScale(SlpScaleSettings aScaleSettings, int nScaleId, SlpArrayList aScaleErrors)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetNet4ScaleErrors(aScaleErrors);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					if (scale.m_nModel == SlpScaleModel.WMAI ||
						scale.m_nModel == SlpScaleModel.UNI9 ||
						scale.m_nModel == SlpScaleModel.UNI8 ||
						scale.m_nModel == SlpScaleModel.UNI10 ||
						scale.m_nModel == SlpScaleModel.WMMICRO)
					{
						// The live error list is replaced with copies of the given entries.
						scale.m_aScaleErrors.Clear();
						foreach (SlpScaleElogEntry err in aScaleErrors)
							scale.m_aScaleErrors.Add(new SlpScaleElogEntry(err));
					}
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode AssignSrPresetToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nIndexId)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetSrPresetKeyId(nIndexId);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					if (scale.m_nModel == SlpScaleModel.SR2000)
					{
						scale.m_nKeyboardId = nIndexId;
					}
				}
			}
			return SlpErrCode.OK;
		}

		public SlpErrCode AssignCasetteSettingToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nIndexId)
		{
			if (aScaleSettings != null)
			{
				foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
				{
					if (scaleDef.m_nId == nScaleId)
					{
						scaleDef.SetCassettePresetId(nIndexId);
						break;
					}
				}
			}
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					if (scale.m_nModel == SlpScaleModel.UNI7 || 
						scale.m_nModel == SlpScaleModel.UNI9 ||
						scale.m_nModel == SlpScaleModel.WMAI ||
						scale.m_nModel == SlpScaleModel.UNI8 ||
						scale.m_nModel == SlpScaleModel.UNI10 ||
						scale.m_nModel == SlpScaleModel.WMMICRO)
					{
						scale.m_nCassettePresetId = nIndexId;
					}
				}
			}
			return SlpErrCode.OK;
		}

        public SlpErrCode AssignLabSpecSettingToScale(SlpScaleSettings aScaleSettings, int nScaleId, int nIndexId)
        {
            if (aScaleSettings != null)
            {
                foreach (SlpScaleDef scaleDef in aScaleSettings.m_aScaleDefs)
                {
                    if (scaleDef.m_nId == nScaleId)
                    {
                        scaleDef.SetLabSpecPresetId(nIndexId);
                        break;
                    }
                }
            }
            foreach (SlpScale scale in this.m_aScales)
            {
                if (scale.m_nId == nScaleId)
                {
                    if (scale.m_nModel == SlpScaleModel.UNI7 ||
                        scale.m_nModel == SlpScaleModel.UNI9 ||
                        scale.m_nModel == SlpScaleModel.WMAI ||
                        scale.m_nModel == SlpScaleModel.UNI8 ||
                        scale.m_nModel == SlpScaleModel.UNI10 ||
                        scale.m_nModel == SlpScaleModel.WMMICRO)
                    {
                        scale.m_nLabSpecPresetId = nIndexId;
                    }
                }
            }
            return SlpErrCode.OK;
        }

        #endregion

        #region Private Methods

        // is if the scale command is a database operation? e.g. any operation bar the NON-DB commands
        public bool IsDbOp(SlpScaleCmd cmd)
		{
			// Table 10 receives always count as database operations, and table 15 receives do too
			// when the export-without-save setting is on.
			if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb &&
				cmd.m_nTableId == 10)
			{
				return true;
			}
			if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb &&
				cmd.m_nTableId == 15 &&
				SlpUtils.GetSetting(SlpSettingId.ExportProdTranWidthoutSaveDB))
			{
				return true;
			}
			else if (cmd.m_nOp != SlpScaleOp.slpScaleOpSendNonDb &&
				cmd.m_nOp != SlpScaleOp.slpScaleOpDeleteNonDb &&
				cmd.m_nOp != SlpScaleOp.slpScaleOpReceiveNonDb)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Merges every table 1 send into one command covering the lowest start and highest end
		/// record, with 0 treated as unset; other commands keep their order and the merged one goes
		/// last. E.g. ranges 5-9 and 2-4 become 2-9.
		/// </summary>
		private void MergeUni9Cmds(
			ArrayList aScaleCmds,
			ref ArrayList aUni9Cmds)
		{
			// combine redundant indexes into one command
			SlpScaleCmd mergeCmd = null;
			foreach (SlpScaleCmd cmd in aScaleCmds)
			{
				if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend &&
					cmd.m_nTableId == 1)
				{
					if (mergeCmd == null)
					{
						// The first command is copied so merging never changes the caller's
						// command.
						mergeCmd = new SlpScaleCmd(cmd);
					}
					else
					{
						if (mergeCmd.m_nStartRecNo == 0 || mergeCmd.m_nStartRecNo > cmd.m_nStartRecNo)
							mergeCmd.m_nStartRecNo = cmd.m_nStartRecNo;
						if (mergeCmd.m_nEndRecNo == 0 || mergeCmd.m_nEndRecNo < cmd.m_nEndRecNo)
							mergeCmd.m_nEndRecNo = cmd.m_nEndRecNo;
					}
				}
				else
				{
					aUni9Cmds.Add(cmd);
				}
			}
			if (mergeCmd != null)
				aUni9Cmds.Add(mergeCmd);

		}

		public SlpErrCode GetRemoteOperationResult(
			int nScaleId,
			out int nResult)
		{
			// nResult stays -1 when no scale has the id; OK is returned either way.
			nResult = -1;
			foreach (SlpScale scale in this.m_aScales)
			{
				if (scale.m_nId == nScaleId)
				{
					nResult = scale.m_nRemoteOperationResult;
					break;
				}
			}
			return SlpErrCode.OK;
		}

        #endregion
    }
}

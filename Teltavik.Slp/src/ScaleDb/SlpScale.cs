/*
 * SlpScale is the abstract base for one connected scale: the constructor copies its settings,
 * filters, queued commands and error logs from an SlpScaleDef, and subclasses supply the actual
 * link check, send and receive through the three abstract operations. A background thread started
 * by StartThread waits on the command and shutdown events, or a 60 second timeout, and then calls
 * ProcessCommands to work through the shared m_aCmdQueue from its head. Other threads share that
 * queue under lock(m_aCmdQueue) and poll GetRequestStatus to see how far a request has got.
 * Cancellation and shutdown travel through auto-reset events that IsCancelled and IsShutdown poll
 * without blocking. ExcludedByFilter and the PreProcess methods let callers drop records or narrow
 * a command's record range before it is sent.
 */
using System;
using System.Collections;
using System.Data;
using System.Threading;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.ScaleDb
{
  public abstract partial class SlpScale
  {
    /// <summary>
    /// Serves as the starting value of m_sSendCode.
    /// </summary>
    public const string MAX_KEYCODE = "ZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZZ";

    public string m_sName = "";
    public SlpScaleDef m_ScaleDef;
    public int m_nId;                  // unique scale Id
    public SlpScaleModel m_nModel;
    public bool m_bIsEnabled;
    public bool m_bIsConnected;
    public int m_nSendKeyNo;
    public int m_nCurrentMscuMachineId = 2;
    public int m_nKeyboardId;
    public bool m_bIsInOperation;
    public int m_nIndexPresetId;
    public int m_nMemoPresetId;
    public int m_nCategoryPresetId;
    public int m_nScrollId;
    public int m_nConfigDataSetId;
    public int m_nPriceZone;
    public bool m_SpecialTareFormat;
    public bool m_bIsLogOn;
    public long m_nMaxLogSize;
    public SlpEventLog m_HistoryLog;

    public SlpArrayList m_aKeyboardIds = new SlpArrayList();

    public string m_sLogFileName = "";

    public SlpScaleCompareResult m_CompareResult;

    private SlpScaleThreadMode m_CommsThreadMode;
    private System.Threading.Thread m_threadComms;

    private DateTime m_dtLastAutoLinkCheck = DateTime.MinValue;

    /// <summary>
    /// Setting this wakes CommsThread so that queued commands run at once instead of after the
    /// timeout.
    /// </summary>
    private System.Threading.AutoResetEvent m_eventCommand = new System.Threading.AutoResetEvent(false);
    private System.Threading.AutoResetEvent m_eventCancel = new System.Threading.AutoResetEvent(false);

    /// <summary>
    /// All three events are auto-reset, so a successful wait clears the signal. Code that only
    /// polls for shutdown sets it again so that the thread loop still sees it.
    /// </summary>
    private System.Threading.AutoResetEvent m_eventShutdown = new System.Threading.AutoResetEvent(false);

    public SlpArrayList m_aCommsErrors = new SlpArrayList();
    public SlpArrayList m_aScaleErrors = new SlpArrayList();

    public SlpArrayList m_aCmdQueue = new SlpArrayList();
    public SlpArrayList m_aFilters = new SlpArrayList();

    protected SlpScaleCmd m_ActiveCmd;

    protected SlpScaleCmdResult m_nCmdResult;
    protected int m_nScaleErrorCode;
    public SlpScaleInfo m_ScaleInfo;

    public bool m_bHasAlarm;

    /// <summary>
    /// Default size, which the constructor replaces with a larger or smaller array for some models.
    /// </summary>
    protected byte[] m_aWorkBuffer = new byte[m_nBufferSize];

    protected SlpScaleBackup m_ScaleBackup;

    // Network 4.0
    public int m_nStatus;
    public int m_nStatus2;
    protected SlpScaleCmd m_CurrentCmd;
    private int m_nCount;
    protected long m_nSendRecNo = -1;
    protected long m_nSendKeyId = -1;
    protected long m_nSendEndKeyId = -1;
    protected System.Collections.ArrayList m_aRecCounts = new ArrayList();
    protected string m_sSendCode = SlpScale.MAX_KEYCODE;
    public int m_nLookupDataId;
    protected System.Collections.ArrayList m_aSendKeyValues = new System.Collections.ArrayList();
    public int m_nMachineNo;
    public int m_nScaleType;
    public int m_nCassettePresetId;
    public int m_nLabSpecPresetId;
    public int m_nRemoteOperationResult = -1;
    public int m_nScaleLinkId = -1;
    public int nKeyboardType = 1;
    public SlpSession session;
    public DateTime m_LastSendDateTime = DateTime.MinValue;
    public DateTime m_LastRecvDateTime = DateTime.MinValue;
    public bool m_bWM_NANO = false;
    public bool m_bUNI_5 = false;
    public bool m_bUNI_3 = false;
    protected int m_nScaleErrorItemId;        // Used to identify which Product, Reporting Fields etc the scale detects as having an error
    public int m_nNet4NoSerialSendCount = 0;

    #region Abstract function definition
    public abstract bool DoLinkCheck();
    public abstract void DoSendOp();
    public abstract void DoReceiveOp();
    #endregion

    /// <summary>
    /// Builds a new SlpRecordRange and SlpScaleElogEntry for each filter and error entry of the
    /// definition rather than sharing them. Queued commands are handed to AddCommands.
    /// </summary>
    public SlpScale(SlpScaleDef scaleDef, string sWorkDirectory, int nMaxLogSize)
    {
      // Determine what the work buffer size needs to be.
      if (scaleDef.m_nModel == SlpScaleModel.UNI7) // This is the only one using this buffer size
        m_aWorkBuffer = new byte[m_nUni7BufSize];
      // Only one model can match, so at most one of the two replacement buffers is allocated.
      if (scaleDef.m_nModel == SlpScaleModel.UNI9
          || scaleDef.m_nModel == SlpScaleModel.WMAI
          || scaleDef.m_nModel == SlpScaleModel.UNI8
          || scaleDef.m_nModel == SlpScaleModel.UNI10
          || scaleDef.m_nModel == SlpScaleModel.WMMICRO)
        m_aWorkBuffer = new byte[m_nNet4BufferSize];

      m_ScaleDef = scaleDef;
      m_nId = scaleDef.m_nId;
      m_sName = scaleDef.m_sName;
      m_bIsEnabled = scaleDef.m_bIsEnabled;
      m_nModel = scaleDef.m_nModel;
      m_nKeyboardId = scaleDef.m_nKeyboardId;
      m_nIndexPresetId = scaleDef.m_nIndexPresetId;
      m_nMemoPresetId = scaleDef.m_nMemoPresetId;
      m_nCategoryPresetId = scaleDef.m_nCategoryPresetId;
      m_nConfigDataSetId = scaleDef.m_nConfigDataSetId;
      m_nScrollId = scaleDef.m_nScrollId;
      m_nPriceZone = scaleDef.m_nPriceZone;
      m_SpecialTareFormat = scaleDef.m_SpecialTareFormat;
      m_bIsLogOn = scaleDef.m_bIsLogOn;
      m_nMaxLogSize = nMaxLogSize;
      m_nScaleLinkId = scaleDef.m_nScaleLinkId;
      m_nScaleType = scaleDef.m_nScaleType;
      m_nMachineNo = scaleDef.m_nMachineNo;

      m_aFilters.Clear();
      foreach (SlpRecordRange recordRange in scaleDef.m_aFilters)
        m_aFilters.Add(new SlpRecordRange(recordRange));

      m_aKeyboardIds = new SlpArrayList(scaleDef.m_aKeyboardIds);

      AddCommands(scaleDef.m_aCmdQueue);

      foreach (SlpScaleElogEntry elogEntry in scaleDef.m_aCommsErrors)
        m_aCommsErrors.Add(new SlpScaleElogEntry(elogEntry));

      foreach (SlpScaleElogEntry elogEntry in scaleDef.m_aScaleErrors)
        m_aScaleErrors.Add(new SlpScaleElogEntry(elogEntry));

      m_bHasAlarm = scaleDef.m_bHasAlarm;

      m_nCassettePresetId = scaleDef.m_nCassettePresetId;
      m_nLabSpecPresetId = scaleDef.m_nLabSpecPresetId;
      m_bUNI_3 = scaleDef.m_bUNI_3;
      m_bUNI_5 = scaleDef.m_bUNI_5;
      m_bWM_NANO = scaleDef.m_bWM_NANO;
      nKeyboardType = scaleDef.nKeyboardType;

      m_LastSendDateTime = scaleDef.m_LastSendDateTime;
      m_LastRecvDateTime = scaleDef.m_LastRecvDateTime;
    }

    /// <summary>
    /// Becomes true as soon as StartThread sets the mode, before the thread has run any code.
    /// </summary>
    public bool IsRunning
    {
      get
      {
        bool bRetVal;
        lock (this)
        {
          bRetVal = (m_CommsThreadMode == SlpScaleThreadMode.slpScaleThreadRunning);
        }
        return (bRetVal);
      }
    }

    public bool IsShutdown
    {
      get
      {
        // A zero timeout makes this a poll, and on success it clears the auto-reset event. Setting
        // it again keeps the shutdown visible to CommsThread and IsCancelled, and the scale is
        // marked disconnected at the same moment.
        if (m_eventShutdown.WaitOne(0, false))
        {
          m_eventShutdown.Set();
          m_bIsConnected = false;
          return (true);
        }
        return (false);
      }
    }

    public virtual string GetUniqueIdString()
    {
      return string.Format("Scale{0}", m_nId);
    }

    /// <summary>
    /// Thread body. Each pass either drains the queue or ends the loop, and after every wake-up it
    /// compacts the log file once an hour has passed.
    /// </summary>
    public void CommsThread()
    {
      m_CommsThreadMode = SlpScaleThreadMode.slpScaleThreadRunning;
      WaitHandle[] aWaitHandles = new WaitHandle[] { m_eventCommand, m_eventShutdown };
      bool bAbort = false;

      int nTimeout = 60000;
      DateTime dtCompact = DateTime.Now;

      while (!bAbort)
      {
        // Index 0 means a command was signalled and 1 means shutdown. If both are set, WaitAny
        // returns the lowest index, so commands run first and the shutdown is seen on the next
        // pass. A timeout also runs ProcessCommands, so commands queued without a signal still
        // start within about a minute.
        int nEvent = WaitHandle.WaitAny(aWaitHandles, nTimeout, true);
        switch (nEvent)
        {
          case 0:
          case WaitHandle.WaitTimeout:
            ProcessCommands();
            break;
          case 1:
            bAbort = true;
            break;
        }

        // Checked only after a wake-up. A long ProcessCommands call can therefore push compaction
        // later than the hour.
        if (DateTime.Now - dtCompact > TimeSpan.FromHours(1.0))
        {
          CompactLogFile();
          dtCompact = DateTime.Now;
        }
      }
      m_CommsThreadMode = SlpScaleThreadMode.slpScaleThreadStopped;
    }

    /// <summary>
    /// The events are reset before the mode test, so stale signals from an earlier run are
    /// discarded even when the call then returns false. The mode is set to Running before Start, so
    /// a second call made before the thread runs is rejected.
    /// </summary>
    public bool StartThread()
    {
      m_eventCommand.Reset();
      m_eventShutdown.Reset();
      m_eventCancel.Reset();

      if (m_CommsThreadMode != SlpScaleThreadMode.slpScaleThreadStopped)
        return (false);

      m_threadComms = new System.Threading.Thread(new System.Threading.ThreadStart(CommsThread));
      m_CommsThreadMode = SlpScaleThreadMode.slpScaleThreadRunning;
      m_threadComms.Start();

      return (true);
    }

    /// <summary>
    /// Only signals the thread; it neither joins nor waits. The loop exits after the current
    /// ProcessCommands call returns.
    /// </summary>
    public void StopThread()
    {
      m_eventShutdown.Set();
    }

    /// <summary>
    /// Runs queued commands one by one from the head of the queue. The head is read under the lock
    /// but not removed, so it stays visible to GetRequestStatus while it executes. Removal is left
    /// to RemoveFinishedCmds after each operation.
    /// </summary>
    public void ProcessCommands()
    {
      bool bNoMoreCmds = false;
      SlpScaleCmd cmd = null;

      try
      {
        // A disabled scale discards everything queued for it instead of keeping it for later.
        if (!m_bIsEnabled)
        {
          lock (m_aCmdQueue)
            m_aCmdQueue.Clear();
          return;
        }

        // A failed link check leaves the queue untouched, and the commands are retried on the next
        // wake-up or timeout.
        if (!CheckAutoLinkCheck())
          return;

        while (!bNoMoreCmds)
        {
          // Cleared per command so that DoSendOp, DoReceiveOp and IsCancelled report on this
          // command only.
          m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultNone;
          m_nScaleErrorCode = 0;

          lock (m_aCmdQueue)
          {
            if (m_aCmdQueue.Count > 0)
              cmd = (SlpScaleCmd)m_aCmdQueue[0];
            else
              bNoMoreCmds = true;
          }

          if (!bNoMoreCmds)
          {
            OnStartCmd(cmd);

            if (cmd.IsReceiveCmd)
              DoReceiveOp();
            else
              DoSendOp();

            RemoveFinishedCmds();

            // Once the connection drops, or a WPL5000 reports error 40000, the rest of the queue
            // waits for a later pass.
            if (!m_bIsConnected || (m_nModel == SlpScaleModel.WPL5000 && m_nScaleErrorCode == 40000))
              bNoMoreCmds = true; // Cannot process outstanding commands as connection is lost.

            if(m_bIsInOperation && m_nModel == SlpScaleModel.IZ7000)
              bNoMoreCmds = true; // Cannot process outstanding command as scale is in operation.
          }
        }
      }
      catch (Exception e)
      {
        // An exception ends this pass. Commands still queued are picked up on the thread's next
        // wake-up.
        theApp.m_EventLog.LogException(e);
      }
    }

    /// <summary>
    /// Returns true when no check is due. Otherwise it returns the subclass's DoLinkCheck result.
    /// The interval setting is in minutes, and zero or less turns the check off.
    /// </summary>
    public bool CheckAutoLinkCheck()
    {
      if (theApp.theSetup.m_GeneralSettings.m_nLinkCheckInterval <= 0)
        return true; // no autolink check, carry on
      if (DateTime.Now - m_dtLastAutoLinkCheck < TimeSpan.FromMinutes((double)theApp.theSetup.m_GeneralSettings.m_nLinkCheckInterval))
        return true; // not yet time, carry on
      // The timestamp is set 30 seconds in the past before the check runs, whatever the result.
      // With a 5 minute interval the next check is therefore due about 4.5 minutes later, even
      // after a failure.
      m_dtLastAutoLinkCheck = DateTime.Now - TimeSpan.FromSeconds((double)30.0); // assume success if it takes 30 seconds, or fail
      return DoLinkCheck();
    }

    /// <summary>
    /// Non-blocking poll used during an operation. A true result also sets m_nCmdResult to Cancel.
    /// </summary>
    public bool IsCancelled()
    {
      bool bRetVal = false;

      // Both signals are consumed by this wait. The cancel signal is used up even when the scan
      // below turns the result back to false.
      switch (WaitHandle.WaitAny(new WaitHandle[] { m_eventCancel, m_eventShutdown }, 0, true))
      {
        case 0:
          bRetVal = true; // user wants to cancel
          lock (m_aCmdQueue)
          {
            for (int i = 0, count = m_aCmdQueue.Count; i < count; i++)
            {
              // If any queued command carries the same request status object as the active
              // command, the cancel is not reported. The loop ends early by setting i to count.
              if (((SlpScaleCmd)m_aCmdQueue[i]).m_RequestSts == m_ActiveCmd.m_RequestSts)
              {
                bRetVal = false; // unless we are cancelling this command
                i = count;
              }
            }
          }
          break;
        case 1:
          // Set again so that IsShutdown and CommsThread still see the pending shutdown.
          m_eventShutdown.Set();
          bRetVal = true; // pending shutdown
          break;
        case WaitHandle.WaitTimeout:
          bRetVal = false;
          break;
      }
      if (bRetVal)
      {
        m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultCancel;
      }
      return (bRetVal);
    }

    #region Send/Receive Tables
    public SlpScaleCmdStatus GetRequestStatus(SlpScaleRequestSts requestSts)
    {
      /* Approach in this function is we return "worse error" status, and we will continue to return
       * those errors until the queue is cleared by the ACTIVE_COMMS side operation, which is threaded
       * off from this call.  So one can see based on state whether or not an overall request, which
       * can consist of several commands, really was complete.
       * 
       * the priority is:  still continuing, requires resend, still waiting, finished but had errors
       */
      bool still_continuing = false;
      // Each flag records whether any queued command of this request is in that state. Example:
      // one Waiting and one FinishedWithErrors command give Waiting. A request with no matching
      // commands left in the queue reads as Finished.
      bool still_waiting = false;
      bool needs_resend = false;
      bool had_errors = false;

      lock (m_aCmdQueue)
      {
        foreach (SlpScaleCmd cmd in m_aCmdQueue)
        {
          if (cmd.m_RequestSts == requestSts)
          {
            switch (cmd.m_nStatus)
            {
              case SlpScaleCmdStatus.None:
              case SlpScaleCmdStatus.Waiting:
                still_waiting = true;
                break;
              case SlpScaleCmdStatus.Executing:
                still_continuing = true;
                break;
              case SlpScaleCmdStatus.DoneNeedsResend:
                needs_resend = true;
                break;
              case SlpScaleCmdStatus.FinishedWithErrors:
                had_errors = true;
                break;
            }
          }
        }
      }
      if (still_continuing)
        return (SlpScaleCmdStatus.Executing);
      if (needs_resend)
        return (SlpScaleCmdStatus.DoneNeedsResend);
      if (still_waiting)
        return (SlpScaleCmdStatus.Waiting);
      if (had_errors)
        return (SlpScaleCmdStatus.FinishedWithErrors);

      return (SlpScaleCmdStatus.Finished);
    }

    /// <summary>
    /// Returns true when any filter in m_aFilters excludes the record. Element 0 of aRecord is the
    /// record number. A filter whose type equals the table id matches on record number. A type of
    /// -1 matches on department number, read from element 71 for table 1 or looked up through table
    /// 1 for the mapped tables.
    /// </summary>
    public bool ExcludedByFilter(ArrayList aRecord, int nTableId)
    {
      // Convert accepts any numeric boxing, whereas the cast at element 71 below requires a boxed
      // int.
      int nRecNo = Convert.ToInt32(aRecord[0]);
      int nDeptNo = 0;
      if (SlpUtils.IsEUComms() || theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Finland)
      {
        // These remappings let tables 169 and 171 use the same filters as table 105 under the
        // given country and setting combinations.
        if (nTableId == 169)
          nTableId = 105;
      }
      if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.USA &&
          SlpUtils.GetSetting(SlpSettingId.EnableNutritionUSAFor2018) &&
          nTableId == 171)
        nTableId = 105;

      if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada &&
        SlpUtils.GetSetting(SlpSettingId.EnableNutritionCANADAFor2019) &&
        nTableId == 171)
        nTableId = 105;

      foreach (SlpRecordRange recordRange in m_aFilters)
      {
        if (nTableId == (int)recordRange.m_nFilterType
            && recordRange.m_nStartRecNo <= nRecNo
            && nRecNo <= recordRange.m_nEndRecNo)
          return true;

        // Example: a filter of type -1 with range 10 to 20 excludes a table-1 record whose element
        // 71 is 15.
        if (nTableId == 1 &&
            recordRange.m_nFilterType == -1)
        {
          nDeptNo = (int)aRecord[71];
          if (recordRange.m_nStartRecNo <= nDeptNo && nDeptNo <= recordRange.m_nEndRecNo)
            return (true);
        }

        if (nTableId == 105 ||
            (nTableId == 3 && SlpUtils.IsNzAust))
        {
          if (recordRange.m_nFilterType == -1 && SlpUtils.GetSetting(SlpSettingId.PluDeptFilter))
          {
            DataTable dataPlu = null;
            SlpDbServerTable dataServerTablePlu = null;
            // Send command with zero arguments, built only so that GetDatabase can be asked for a
            // database.
            SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 0, 0, 0);
            SlpDb dataBase = GetDatabase(cmd);
            if (dataBase != null)
              dataServerTablePlu = dataBase.GetServerTable(1);
            if (dataServerTablePlu != null)
            {
              dataPlu = dataServerTablePlu.GetDataTable();

              // A record whose number has no row in table 1 is excluded outright. Otherwise the
              // department in that row's column 71 is range-checked.
              DataRow rowPlu = dataServerTablePlu.FindRow(dataPlu, (long)(int)aRecord[0]);

              if (rowPlu == null)
                return (true);

              nDeptNo = (int)rowPlu[71];
              if (recordRange.m_nStartRecNo <= nDeptNo && nDeptNo <= recordRange.m_nEndRecNo)
                return (true);
            }
          }
        }
      }
      return (false);
    } // ExcludedByFilter

    // Modify The MSCU4 Keyboard Tables To Keep Them Within The Predefined Maximum
    public SlpScaleCmd PreProcessKbdCmd(SlpScaleCmd cmd, int nKeyboardId)
    {
      if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend || cmd.m_nOp == SlpScaleOp.slpScaleOpDelete)
      {
        // MSCU4 Has Two Keyboard Tables
        if (cmd.m_nTableId == 104 && m_nModel == SlpScaleModel.MSCU4)
        {
          if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete)
          {
            return cmd;
          }

          // For the MSCU4 keyboard table, a send is kept only if one of this scale's keyboard ids
          // passes LimitCheck against the command's range. Its range is left unchanged.
          bool bKeyboardSelected = false;
          for (int nKeyboard = 0; nKeyboard < m_aKeyboardIds.Count && !bKeyboardSelected; nKeyboard++)
          {
            if (SlpUtils.LimitCheck((int)m_aKeyboardIds[nKeyboard], (int)cmd.m_nStartRecNo, (int)cmd.m_nEndRecNo))
              bKeyboardSelected = true;
          }
          if (!bKeyboardSelected)
            return null;
        }
        else
        {
          // Delete commands for these tables are passed on unchanged
          if (cmd.m_nTableId == 122 || cmd.m_nTableId == 125)
          {
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete)
            {
              return cmd;
            }
          }
          if (cmd.m_nTableId == 152
                 || cmd.m_nTableId == 153)
          {
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete)
              return cmd;
          }
          if (cmd.m_nTableId == 150)
          {
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete)
              return cmd;
          }
          // Otherwise restrict the command to the given keyboard
          if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete && cmd.m_nStartRecNo == 0
              || nKeyboardId > 0 && SlpUtils.LimitCheck(nKeyboardId, (int)cmd.m_nStartRecNo, (int)cmd.m_nEndRecNo))
          {
            cmd.m_nStartRecNo = nKeyboardId;
            cmd.m_nEndRecNo = nKeyboardId;
          }
          else
            return null;
        }
      }
      return (cmd);
    } // PreProcessKbdCmd

    // Allows the command to be overwritten when custom start and end record
    // have been selected. This only works with the current option (there is only one in place) to only assign messages
    // to respective scales by checking this flag
    public SlpScaleCmd PreProcessScrollMessageCmd(SlpScaleCmd cmd, int nMessageNo)
    {
      // Default doesn't require modifications to be made
      if (!SlpUtils.GetSetting(SlpSettingId.AssignAdMsgByScale))
        return cmd;

      if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend || cmd.m_nOp == SlpScaleOp.slpScaleOpDelete)
      {
        if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete && cmd.m_nStartRecNo == 0
            || nMessageNo > 0 && SlpUtils.LimitCheck(nMessageNo, (int)cmd.m_nStartRecNo, (int)cmd.m_nEndRecNo))
        {
          cmd.m_nStartRecNo = nMessageNo;
          cmd.m_nEndRecNo = nMessageNo;
        }
        else
          return null;
      }
      return (cmd);
    } // PreProcessScrollMessageCmd

    /// <summary>
    /// Marks the command Executing, which GetRequestStatus then reports, and prepares per-command
    /// state before DoSendOp or DoReceiveOp runs.
    /// </summary>
    public void OnStartCmd(SlpScaleCmd cmd)
    {
      cmd.m_nStatus = SlpScaleCmdStatus.Executing;

      if (cmd.IsBackupCmd && cmd.IsReceiveCmd)
      {
        // For a backup receive, the command's start record number is used as the work file id.
        SlpWorkFile wf = theApp.theWorkFiles.GetWorkFile((int)cmd.m_nStartRecNo);

        if (wf != null)
        {
          SlpScaleBackup.InitBackupFile(wf.m_sFileName, m_nModel);
          // Leaves exactly the first 99 counters at zero. The list is reused and only grows when
          // it holds fewer than 99 entries.
          for (int i = 0; i < 99; i++)
          {
            if (i < m_aRecCounts.Count)
              m_aRecCounts[i] = 0;
            else
              m_aRecCounts.Add(0);
          }
        }
      }

      m_nSendKeyNo = 0;
      // Restores the same value as the field initializer, so each command starts from machine id
      // 2.
      m_nCurrentMscuMachineId = 2;
      // If any of the records we are sending are > MaxRecNo, then default Data value is sent.
      // Instead to save bandwidth, we restrict the number of records sent
      // (won't mess up multiple record deletes, as we still need to send default data for 1st record)

      if (cmd.m_nTableId != 0 && (cmd.m_nOp == SlpScaleOp.slpScaleOpSend || cmd.m_nOp == SlpScaleOp.slpScaleOpDelete || cmd.m_nOp == SlpScaleOp.slpScaleOpSome))
      {
        SlpDb dataBase = GetDatabase(cmd);
        if (dataBase != null)
        {
          SlpDbServerTable dataServerTable = dataBase.GetServerTable(cmd.m_nTableId);
          // String-key and multi-key commands are left alone. For the rest, an end record above
          // the client table's MaxRecNo is clamped: with a MaxRecNo of 999, an end of 5000 becomes
          // 999.
          if (!cmd.IsStringKeyCommand && !cmd.IsMultiKeyCommand
              && dataServerTable != null && cmd.m_nEndRecNo > dataServerTable.m_clientTable.MaxRecNo)
            cmd.m_nEndRecNo = dataServerTable.m_clientTable.MaxRecNo;
        }
      }
    } // OnStartCmd

    /// <summary>
    /// Lighter form of OnStartCmd. It does no backup setup and no machine id reset, and it ignores
    /// slpScaleOpSome. It clamps the end record of every send or delete, whatever its key kind.
    /// </summary>
    public void OnStartCmdIz(SlpScaleCmd cmd)
    {
      cmd.m_nStatus = SlpScaleCmdStatus.Executing;

      // If any of the records we are sending are > MaxRecNo, then default Data value is sent.
      // Instead to save bandwidth, we restrict the number of records sent
      // (won't mess up multiple record deletes, as we still need to send default data for 1st record)

      m_nSendKeyNo = 0;
      if (cmd.m_nTableId != 0 && (cmd.m_nOp == SlpScaleOp.slpScaleOpSend || cmd.m_nOp == SlpScaleOp.slpScaleOpDelete))
      {
        SlpDb dataBase = GetDatabase(cmd);
        if (dataBase != null)
        {
          SlpDbServerTable dataServerTable = dataBase.GetServerTable(cmd.m_nTableId);
          if (dataServerTable != null && cmd.m_nEndRecNo > dataServerTable.m_clientTable.MaxRecNo)
            cmd.m_nEndRecNo = dataServerTable.m_clientTable.MaxRecNo;
        }
      }
    } // OnStartCmdIz
    #endregion
  }
}

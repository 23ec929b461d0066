/*
 * Stores scheduled price-change batches and runs them against the PLU data. Each batch row has a
 * repeat type, a start/end window, weekday masks and a status, and its line rows live in the first
 * child of the batch's server table. DoPriceChange writes each line's price and sales mode into
 * the PLU and zone data and queues scale commands split by scale model. It then calls
 * UpdateAfterExecute, which moves the status on and, for repeating temporary changes, moves the
 * window to its next slot. A temporary change runs twice: from Waiting it applies the new values
 * and saves the old ones, and from Started it restores them.
 */
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Teltavik.Slp.SlpApp {
    [Serializable]
    public class PriceChangeTable : SlpDbTable {

        public const int nMaxNameLength = 60;
        public PriceChangePluTable m_tablePriceChangePlus;

        public PriceChangeTable() : base() { }

        #region Override

        public override int FieldCnt {
            get {
                return 10;
            }
        }

        public override Int64 MaxRecNo {
            get {
                return 99999999;
            }
        }

        /// <summary>
        /// Field ids double as the column indexes that the scheduling methods pass to
        /// GetNumericValue, GetDateValue and SetValue: 2 is the repeat type, 3 and 4 the window, 5
        /// and 6 the weekday masks, 7 the status, 8 the time of the last run and 9 its result code.
        /// </summary>
        public override void AddTableFields() {
            AddField("PriceChangeNo", dbType.dbInteger, 0);
            AddField("Name", dbType.dbText, 1, nMaxNameLength + 2);
            AddField("RepeatType", dbType.dbShortInt, 2);
            AddField("StartTime", dbType.dbDate, 3);
            AddField("EndTime", dbType.dbDate, 4);
            // GetStartDays and GetEndDays read each mask as one Y or N per weekday, indexed by
            // (int)DayOfWeek, so position 0 is Sunday.
            AddField("StartDays", dbType.dbText, 5, 8);
            AddField("EndDays", dbType.dbText, 6, 8);
            AddField("Status", dbType.dbShortInt, 7);
            AddField("LastSendTime", dbType.dbDate, 8);
            AddField("LastResult", dbType.dbInteger, 9);

        }

        /// <summary>
        /// Every date column gets the same current time, so a new row has its start equal to its
        /// end. Unless its repeat type is above OnceOnly, IsTemporaryChange reports it as
        /// permanent.
        /// </summary>
        public override void SetDefaults(DataRow dataRow, Int64 nRecNo) {
            base.SetDefaults(dataRow, nRecNo);

            DateTime now = DateTime.Now;
            foreach (SlpDbField field in m_aFields) {
                if (field.m_nType == dbType.dbDate) {
                    SetValue(dataRow, field.m_nFieldId, now);
                }
            }
        }

        #endregion

        #region Scheduling

        /// <summary>
        /// A change is temporary, and so gets a later revert run, when its repeat type is
        /// numerically above OnceOnly or its end lies strictly after its start. Example: a OnceOnly
        /// row from 09:00 to 17:00 is temporary, while the same row with both times at 09:00 is a
        /// permanent change applied once.
        /// </summary>
        public bool IsTemporaryChange(DataRow row) {
            ScheduleRepeatType nRepeatType = (ScheduleRepeatType)GetNumericValue(row, 2);
            if (nRepeatType > ScheduleRepeatType.OnceOnly) {
                return true;
            }
            DateTime dtStartTime = GetDateValue(row, 3);
            DateTime dtEndTime = GetDateValue(row, 4);
            if (dtStartTime < dtEndTime) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only between applying a temporary change and reverting it, that is with status
        /// Started or StartedWithError. A permanent change never counts as in progress, whatever
        /// its status.
        /// </summary>
        public bool IsInProgress(DataRow row) {
            if (IsTemporaryChange(row)) {
                ScheduleItemSts nStatus = (ScheduleItemSts)GetNumericValue(row, 7);
                if ((nStatus == ScheduleItemSts.Started) || (nStatus == ScheduleItemSts.StartedWithError)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// An unscheduled row (repeat type None) shows the no-schedule title whatever its status.
        /// Otherwise the resource key is built from the status's integer value, so status value 3
        /// looks up "ScheduleStatus3".
        /// </summary>
        public string StatusText(DataRow row) {
            if ((ScheduleRepeatType)GetNumericValue(row, 2) == ScheduleRepeatType.None) {
                return ResourceManage.GetString("TitleNoSchedule");
            }
            ScheduleItemSts nStatus = (ScheduleItemSts)GetNumericValue(row, 7);
            return ResourceManage.GetString(string.Format("ScheduleStatus{0}", (int)nStatus));
        }
        /// <summary>
        /// The status picks the text first, and the repeat type only matters while Waiting. A
        /// status or Waiting repeat type without a case returns an empty string, and so does any
        /// exception, which is logged.
        /// </summary>
        public string ScheduleDetailText(DataRow row) {
            try {
                ScheduleItemSts nStatus = (ScheduleItemSts)GetNumericValue(row, 7);
                ScheduleRepeatType nRepeatType = (ScheduleRepeatType)GetNumericValue(row, 2);
                SlpErrCode nErrCode = (SlpErrCode)GetNumericValue(row, 9);
                DateTime dtStartTime, dtEndTime;

                switch (nStatus) {
                    case ScheduleItemSts.Disabled:
                        return ResourceManage.GetString("TitleDisabled");

                    case ScheduleItemSts.StartedWithError:
                    case ScheduleItemSts.EndedWithError:
                        // Both error statuses show the message for the result code stored by the
                        // last run in column 9.
                        return SlpUtils.GetErrorMessage(nErrCode);

                    case ScheduleItemSts.Started:
                    case ScheduleItemSts.Ended:
                        DateTime dtLastSendTime = GetDateValue(row, 8); 
                        return string.Format(ResourceManage.GetString("TitleLoadedAt"), dtLastSendTime.ToShortDateString(), dtLastSendTime.ToShortTimeString());

                    case ScheduleItemSts.Waiting:
                        switch (nRepeatType) {
                            case ScheduleRepeatType.None:
                                return ResourceManage.GetString("TitleNoSchedule");

                            case ScheduleRepeatType.OnceOnly:
                            case ScheduleRepeatType.ScheduleRepeatType_End:
                                dtStartTime = GetDateValue(row, 3);
                                return string.Format(ResourceManage.GetString("TitleSchedule"), dtStartTime.ToShortDateString(), dtStartTime.ToShortTimeString());

                            case ScheduleRepeatType.Daily:
                                dtStartTime = GetDateValue(row, 3);                                
                                dtEndTime = GetDateValue(row, 4);
                                return string.Format(ResourceManage.GetString("TitleScheduleDaily"), dtStartTime.ToShortTimeString(), dtEndTime.ToShortTimeString());

                            case ScheduleRepeatType.Weekly:
                                dtStartTime = GetDateValue(row, 3);
                                dtEndTime = GetDateValue(row, 4);
                                DayOfWeek dtoStart = dtStartTime.DayOfWeek;
                                DayOfWeek dtoEnd = dtEndTime.DayOfWeek;
                                dtStartTime = GetDateValue(row, 3);
                                dtEndTime = GetDateValue(row, 4);
                                // Day names come from DayOfWeek.ToString(), so they are the enum's
                                // English names rather than resource strings, while times use the
                                // current culture's short format.
                                return string.Format(ResourceManage.GetString("TitleScheduleWeekly"), dtoStart.ToString(), dtStartTime.ToShortTimeString(),
                                                                                                      dtoEnd.ToString(), dtEndTime.ToShortTimeString());
                        }
                        break;
                }
            }
            catch (Exception e) { theApp.m_EventLog.LogException(e); }
            return "";
        }

        public char[] GetStartDays(DataRow row) {
            string sDays = GetStringValue(row, 5);
            // Uppercasing lets lowercase masks pass the 'Y' tests. Padding with 'N' to at least
            // seven characters keeps indexes 0 to 6 in range: "yn" becomes YNNNNNN, and an empty
            // mask becomes seven N's, meaning no day flagged.
            sDays = sDays.ToUpper();
            while (sDays.Length < 7) { sDays = sDays + "N"; }
            return sDays.ToCharArray();
        }
        public char[] GetEndDays(DataRow row) {
            string sDays = GetStringValue(row, 6);
            sDays = sDays.ToUpper();
            while (sDays.Length < 7) { sDays = sDays + "N"; }
            return sDays.ToCharArray();
        }
        /// <summary>
        /// NextExecTime will not be valid if GetNextExecTime returns false
        /// </summary>
        public bool GetNextExecTime(DataRow row, out DateTime dtNextExecTime) {

            // A Waiting row is next due at its window start, and a Started or StartedWithError row
            // at its window end, when the temporary change is reverted. A repeating Waiting row
            // past its end time returns false, but a once-only Waiting row stays due even after
            // its start has passed. An unscheduled row, Disabled, Ended, EndedWithError and any
            // unlisted status all return false with MinValue.
            ScheduleItemSts nSts = (ScheduleItemSts)GetNumericValue(row, 7);
            ScheduleRepeatType nRepeatType = (ScheduleRepeatType)GetNumericValue(row, 2);
            bool retv = false;
            dtNextExecTime = DateTime.MinValue;

            if (nRepeatType == ScheduleRepeatType.None) {
                return (retv);
            }
            switch (nSts) {
                case ScheduleItemSts.Disabled:
                case ScheduleItemSts.Ended:
                case ScheduleItemSts.EndedWithError:
                    return (retv);

                case ScheduleItemSts.Waiting:
                    dtNextExecTime = GetDateValue(row, 3);
                    DateTime dtEndTime = GetDateValue(row, 4);

                    if (nRepeatType > ScheduleRepeatType.OnceOnly) {
                        if (DateTime.Now > dtEndTime) {
                            return (retv);
                        }
                    }
                    retv = true;
                    break;

                case ScheduleItemSts.Started:
                case ScheduleItemSts.StartedWithError:
                    dtNextExecTime = GetDateValue(row, 4);
                    retv = true;
                    break;

                default:
                    break;
            }
            return (retv);
        }
        /// <summary>
        /// Puts the stored start time of day on today's date, then scans the mask from tomorrow (nI
        /// = 1) to the same weekday next week (nI = 7) and takes the first 'Y', so today itself is
        /// never picked. Example: today is Wednesday (3) and the mask is NYNNNNN (Monday only);
        /// indexes 4, 5, 6 and 0 give N, and nI = 5 reaches index 1, moving the start five days
        /// ahead to Monday. With no 'Y' it returns false and leaves the start on today.
        /// </summary>
        public bool GetNextWeeklyStart(char[] aStartDays, ref DateTime dtStartTime) {

            DateTime dtToday = DateTime.Now;
            int nI, nToday = (int)dtToday.DayOfWeek;
            bool found = false;

            dtStartTime = new DateTime(dtToday.Year, dtToday.Month, dtToday.Day, dtStartTime.Hour, dtStartTime.Minute, dtStartTime.Second);
            for (nI = 1; !found && nI < 8; nI++) {
                if (aStartDays[(nToday + nI) % 7] == 'Y') {
                    dtStartTime += new TimeSpan(nI, 0, 0, 0);
                    found = true;
                }
            }
            return (found);
        }
        /// <summary>
        /// Puts the stored end time of day on the start date, or on the next day if that would fall
        /// before the start, so an overnight window still ends after it begins. It then scans from
        /// that day (nI = 0, so that day counts) for the first 'Y' in the end mask. Example: a
        /// Monday 22:00 start with a 06:00 end time gives Tuesday 06:00, and if only Thursday is
        /// flagged the end moves two more days to Thursday 06:00.
        /// </summary>
        public bool GetNextWeeklyEnd(char[] aEndDays, DateTime dtStartTime, ref DateTime dtEndTime) {

            int nI;
            bool found = false;

            dtEndTime = new DateTime(dtStartTime.Year, dtStartTime.Month, dtStartTime.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
            if (dtEndTime < dtStartTime) {
                dtEndTime += new TimeSpan(1, 0, 0, 0);
            }
            int nEnd = (int)dtEndTime.DayOfWeek;
            for (nI = 0; !found && nI < 7; nI++) {
                if (aEndDays[(nEnd + nI) % 7] == 'Y') {
                    dtEndTime += new TimeSpan(nI, 0, 0, 0);
                    found = true;
                }
            }
            return (found);
        }
        /// <summary>
        /// Moves the row to its next state after a run. A Waiting temporary change becomes Started
        /// or StartedWithError depending on the result, and any other case (a permanent change, or
        /// the revert of a Started one) becomes Ended or EndedWithError. An ended repeating
        /// temporary change is then set back to Waiting with a new window, or to Disabled when a
        /// weekly mask has no flagged day. Other repeat types stay ended. The status, the current
        /// time and the result code are always written last.
        /// </summary>
        public void UpdateAfterExecute(DataRow row, SlpErrCode nResult) {

            DateTime dtStartTime = GetDateValue(row, 3);
            DateTime dtEndTime = GetDateValue(row, 4);
            ScheduleRepeatType nRepeatType = (ScheduleRepeatType)GetNumericValue(row, 2);
            ScheduleItemSts nSts = (ScheduleItemSts)GetNumericValue(row, 7);

            if (nSts == ScheduleItemSts.Waiting && IsTemporaryChange(row)) {
                //Just started
                if (nResult == SlpErrCode.OK) {
                    nSts = ScheduleItemSts.Started;
                }
                else {
                    nSts = ScheduleItemSts.StartedWithError;
                }
            }
            else {
                //Just ended
                if (nResult == SlpErrCode.OK) {
                    nSts = ScheduleItemSts.Ended;
                }
                else {
                    nSts = ScheduleItemSts.EndedWithError;
                }
            }
            if (nSts == ScheduleItemSts.Ended || nSts == ScheduleItemSts.EndedWithError) {
                // IsTemporaryChange still sees the window of the run just finished, because the
                // new start and end are only written below.
                if (nRepeatType > ScheduleRepeatType.OnceOnly && IsTemporaryChange(row)) {
                    TimeSpan span;
                    switch (nRepeatType) {
                        case ScheduleRepeatType.Daily:
                            // Daily shifts both ends by exactly one day from the previous window,
                            // not from the current time; CheckRowConsistency is what moves a past
                            // daily window onto today.
                            span = new TimeSpan(1, 0, 0, 0);
                            dtStartTime += span;
                            dtEndTime += span;
                            SetValue(row, 3, dtStartTime);
                            SetValue(row, 4, dtEndTime);
                            nSts = ScheduleItemSts.Waiting;
                            break;

                        case ScheduleRepeatType.Weekly:
                            char[] aStartDays = GetStartDays(row);
                            char[] aEndDays = GetEndDays(row);
                            bool bH = GetNextWeeklyStart(aStartDays, ref dtStartTime);
                            if (bH) {
                                bH = GetNextWeeklyEnd(aEndDays, dtStartTime, ref dtEndTime);
                            }
                            if (bH) {
                                SetValue(row, 3, dtStartTime);
                                SetValue(row, 4, dtEndTime);
                                nSts = ScheduleItemSts.Waiting;
                            }
                            else {
                                //Cannot execute more next time, so do not execute again.
                                nSts = ScheduleItemSts.Disabled;
                            }
                            break;
                    }
                }
            }
            SetValue(row, 7, nSts);
            SetValue(row, 8, DateTime.Now);
            SetValue(row, 9, (int)nResult);
        }
        /// <summary>
        /// Only Waiting temporary rows are realigned to today; all other rows are left alone and
        /// return false. A Daily or Weekly row returns true once visited, even if the values
        /// written back are the same.
        /// </summary>
        public bool CheckRowConsistency(DataRow row) {
            bool nChanged = false;
            if (GetNumericValue(row, 7) == (int)ScheduleItemSts.Waiting && IsTemporaryChange(row)) {
                DateTime dtNow = DateTime.Now;
                DateTime dtStartTime = GetDateValue(row, 3);
                DateTime dtEndTime = GetDateValue(row, 4);
                ScheduleRepeatType nRepeatType = (ScheduleRepeatType)GetNumericValue(row, 2);

                switch (nRepeatType) {
                    case ScheduleRepeatType.Daily:
                        // A start already in the past keeps its time of day but moves onto today,
                        // and the end moves with it; otherwise the end is put on the start's date.
                        // An end earlier than the start then moves to the next day. Example:
                        // 22:00–06:00 dated three days ago, checked today at 23:00, becomes today
                        // 22:00 to tomorrow 06:00.
                        if (dtStartTime < dtNow) {
                            dtStartTime = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, dtStartTime.Hour, dtStartTime.Minute, dtStartTime.Second);
                            dtEndTime = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                        }
                        else {
                            dtEndTime = new DateTime(dtStartTime.Year, dtStartTime.Month, dtStartTime.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                        }
                        if (dtEndTime < dtStartTime) {
                            TimeSpan span = new TimeSpan(1, 0, 0, 0);
                            dtEndTime += span;
                        }
                        SetValue(row, 3, dtStartTime);
                        SetValue(row, 4, dtEndTime);
                        nChanged = true;
                        break;

                    case ScheduleRepeatType.Weekly:
                        char[] aStartDays = GetStartDays(row);
                        char[] aEndDays = GetEndDays(row);
                        // A past start moves onto today, then the scan begins at the start's own
                        // weekday (nI = 0), so today can match, unlike in GetNextWeeklyStart. The
                        // end is put on the new start date and scanned the same way; it gets no
                        // extra day for an end time earlier than the start, as it does in
                        // GetNextWeeklyEnd. When a mask has no 'Y' that date is not moved.
                        if (dtStartTime < dtNow) {
                            dtStartTime = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, dtStartTime.Hour, dtStartTime.Minute, dtStartTime.Second);
                        }
                        int nStart = (int)dtStartTime.DayOfWeek;
                        bool found = false;
                        int nI;
                        for (nI = 0; !found && nI < 7; nI++) {
                            if (aStartDays[(nStart + nI) % 7] == 'Y') {
                                dtStartTime += new TimeSpan(nI, 0, 0, 0);
                                found = true;
                            }
                        }
                        nStart = (int)dtStartTime.DayOfWeek;
                        found = false;
                        dtEndTime = new DateTime(dtStartTime.Year, dtStartTime.Month, dtStartTime.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                        for (nI = 0; !found && nI < 7; nI++) {
                            if (aEndDays[(nStart + nI) % 7] == 'Y') {
                                dtEndTime += new TimeSpan(nI, 0, 0, 0);
                                found = true;
                            }
                        }
                        SetValue(row, 3, dtStartTime);
                        SetValue(row, 4, dtEndTime);
                        nChanged = true;
                        break;
                }
            }
            return (nChanged);
        }
        /// <summary>
        /// Checks every row rather than stopping at the first change, and reports whether any row
        /// was rewritten; nothing is saved here.
        /// </summary>
        public bool CheckConsistency(SlpDbServerTable serverTableChanges) {
            DataTable tablePriceChanges = serverTableChanges.GetDataTable();
            bool nChanged = false;
            foreach (DataRow row in tablePriceChanges.Rows) {
                if (CheckRowConsistency(row)) {
                    nChanged = true;
                }
            }
            return (nChanged);
        }

        /// <summary>
        /// Runs one batch: applies each line to the PLU data, saves the PLU table, requests the
        /// scale sends and advances the schedule. Each request id stays -1 when its request is not
        /// made, and a missing batch returns BatchNotExist with no changes.
        /// </summary>
        public SlpErrCode DoPriceChange(Int32 nSessionId, SlpDb db, Int64 nRecNo, out Int32 nRequestId, out Int32 nNet4RequestId) {

            SlpErrCode retv = SlpErrCode.OK;
            nRequestId = -1;
            nNet4RequestId = -1;

            try {
                // The casts and child indexes rely on the batch server table having the line table
                // as its first child, and on the PLU server table having, as its first child, the
                // table passed to GetZoneRows and AddZoneRows, with a PluTable as its client
                // table.
                SlpDbServerTable serverTablePriceChange = db.GetServerTable(110);
                SlpDbServerTable serverTablePriceChangePlus = (SlpDbServerTable)serverTablePriceChange.m_aChildTables[0];
                SlpDbServerTable serverTablePlu = db.GetServerTable(1);
                SlpDbServerTable serverTablePluPrice = (SlpDbServerTable)serverTablePlu.m_aChildTables[0];
                SlpDbTable tablePriceChangePlu = serverTablePriceChangePlus.m_clientTable;
                PluTable specialTablePlu = (PluTable)serverTablePlu.m_clientTable;

                DataTable tablePriceChange = serverTablePriceChange.GetDataTable();
                DataTable tablePriceChangePlus = serverTablePriceChangePlus.GetDataTable();
                DataTable tablePlus = serverTablePlu.GetDataTable();

                Int32 nClientPriceZone, nNewPrice, nNewSalesMode;
                Int64 nPluNo;

                ArrayList aPriceChangeCmds = new ArrayList();
                ArrayList aPriceChangeCmdsNet4 = new ArrayList();
                ArrayList aZoneRows;
                SlpScaleCmd cmdPriceChangedKeepSlipNo = null;
                SlpScaleCmd cmdPriceChangedGenerateSlipNo = null;

                SlpScaleCmd cmd;

                ArrayList aPricezonePluIdsKeepSlip = new ArrayList();
                ArrayList aPricezonePluIdsGenerateNewSlip = new ArrayList();

                string sLogMessage;
                string sLogPriceChangeDetail = ResourceManage.GetString("LogBatchPriceChangeDetail");
                ArrayList logMsgs = new ArrayList();

                bool bParentUpdates = false;
                bool bRequiredChanged = false;

                SlpPricerESL.EslSendData eslSend = null;
                List<SlpPricerESL.EslSendData> eslList = new List<SlpPricerESL.EslSendData>();

                DataRow rowPriceChange = tablePriceChange.Rows.Find(nRecNo);
                if (rowPriceChange == null) {
                    return (SlpErrCode.BatchNotExist);
                }
                Int64 nPriceChangeNo = GetRecordNo(rowPriceChange);
                string sPriceChangeName = GetStringValue(rowPriceChange, 1);
                ScheduleItemSts nStatus = (ScheduleItemSts)GetNumericValue(rowPriceChange, 7);

                //Only use the plu recs with the current price change no...
                DataRow[] aPriceChangePlusRows = serverTablePriceChangePlus.FindRows(tablePriceChangePlus, nPriceChangeNo);
                DataRow rowPlu = null;
                foreach (DataRow rowPriceChangePlu in aPriceChangePlusRows) {

                    eslSend = null;

                    nPluNo = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 1);
                    // A line whose PLU is not found is skipped entirely: no value change, command
                    // or log entry.
                    DataRow rowPluData = serverTablePlu.FindRow(tablePlus, nPluNo);

                    // rowPlu is a detached copy of the PLU row and is copied again only when the
                    // PLU number changes. Old values are read from this copy while new ones are
                    // written to rowPluData, so consecutive lines for one PLU read the row's own
                    // values from the copy rather than from the row being changed.
                    if (rowPluData != null && (rowPlu == null || specialTablePlu.GetNumericValue(rowPlu, 0) != nPluNo)) {
                        rowPlu = tablePlus.NewRow();
                        rowPlu.ItemArray = rowPluData.ItemArray;
                    }

                    if (rowPluData != null) {
                        nClientPriceZone = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 2);
                        aZoneRows = specialTablePlu.GetZoneRows(nClientPriceZone, serverTablePluPrice, nPluNo);
                        // Columns 62 and 2 are the PLU values this method reads as the old price
                        // and sales mode and later overwrites with the new ones, per zone through
                        // aZoneRows.
                        int nOldPrice = specialTablePlu.GetNumericZoneValue(rowPlu, aZoneRows, 62, nClientPriceZone);
                        int nOldSalesMode = specialTablePlu.GetNumericZoneValue(rowPlu, aZoneRows, 2, nClientPriceZone);
                        int nOldMrkdwnFlag = 0;
                        int nOldMrkdwnAmnt = 0;
                        // A Started batch is being reverted, so the values to apply come from the
                        // OldPrice and OldSalesMode columns saved on the first run; any other
                        // status applies Price and SalesMode. Both branches read the markdown
                        // columns the same way.
                        if (nStatus == ScheduleItemSts.Started || nStatus == ScheduleItemSts.StartedWithError) {
                            //We are reverting a temporary change...
                            nNewPrice = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 5);
                            nNewSalesMode = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 6);
                            nOldMrkdwnFlag = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 7);
                            nOldMrkdwnAmnt = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 8);
                        }
                        else {
                            nNewPrice = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 3);
                            nNewSalesMode = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 4);
                            nOldMrkdwnFlag = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 7);
                            nOldMrkdwnAmnt = tablePriceChangePlu.GetNumericValue(rowPriceChangePlu, 8);

                            // Only a Waiting batch stores the current values for the later revert;
                            // any other status applies the new values without saving the old ones.
                            if (nStatus == ScheduleItemSts.Waiting) {
                                //We are making a temporary change...save the old values...
                                tablePriceChangePlu.SetValue(rowPriceChangePlu, 5, nOldPrice);
                                tablePriceChangePlu.SetValue(rowPriceChangePlu, 6, nOldSalesMode);

                                bRequiredChanged = true;
                            }
                        }
                        specialTablePlu.SetZoneValue(rowPluData, aZoneRows, 62, nClientPriceZone, nNewPrice);

                        // Price zone hold
                        if (theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(34)) {
                            specialTablePlu.SetValue(rowPluData, 3, nOldMrkdwnFlag);
                            specialTablePlu.SetValue(rowPluData, 66, nOldMrkdwnAmnt);
                        }
                        // A changed sales mode needs a full send of the PLU, while an unchanged
                        // one needs only a price-change operation. Each line adds a per-PLU
                        // command to aPriceChangeCmds and also joins one grouped command of its
                        // kind, built from the first PLU of that kind. The second PLU to join
                        // clears m_bIsSerial, and the sorted list is attached later through m_Tag.
                        // Example: PLUs 30, 10 and 20 with unchanged modes give three per-PLU
                        // price-change commands and one grouped command for 30, non-serial, tagged
                        // [10, 20, 30].
                        if (nOldSalesMode != nNewSalesMode) {
                            specialTablePlu.SetZoneValue(rowPluData, aZoneRows, 2, nClientPriceZone, nNewSalesMode);
                            cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 1, nPluNo, nPluNo);
                            aPriceChangeCmds.Add(cmd);
                            if (cmdPriceChangedGenerateSlipNo == null) {
                                cmdPriceChangedGenerateSlipNo = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 1, nPluNo, nPluNo);
                                aPricezonePluIdsGenerateNewSlip.Add(nPluNo);
                            }
                            else {
                                aPricezonePluIdsGenerateNewSlip.Add(nPluNo);
                                cmdPriceChangedGenerateSlipNo.m_bIsSerial = false;
                            }
                        }
                        else {
                            cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpPriceChange, 1, nPluNo, nPluNo);
                            aPriceChangeCmds.Add(cmd);
                            if (cmdPriceChangedKeepSlipNo == null) {
                                cmdPriceChangedKeepSlipNo = new SlpScaleCmd(SlpScaleOp.slpScaleOpPriceChange, 1, nPluNo, nPluNo);
                                aPricezonePluIdsKeepSlip.Add(nPluNo);
                            }
                            else {
                                aPricezonePluIdsKeepSlip.Add(nPluNo);
                                cmdPriceChangedKeepSlipNo.m_bIsSerial = false;
                            }
                        }

                        if (theApp.m_bConnectToEslLicense && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(60)) {
                            eslSend = new SlpPricerESL.EslSendData();
                            eslSend.OpType = DataOpType.Update;
                            eslSend.PluNo = (int)nPluNo;
                            // The direct unboxing casts require these PLU columns to hold exactly
                            // a byte and ints; any other stored type throws, and the whole batch
                            // ends in the catch.
                            eslSend.PosCode = rowPluData[92].ToString();
                            eslSend.SaleMode = (byte)rowPluData[2];
                            eslSend.FixPrice = (int)rowPluData[63];
                            eslSend.UnitPrice = (int)rowPluData[62];
                            eslSend.Description = rowPluData[94].ToString();
                            eslSend.EslDispPattern = (int)rowPluData[177];
                            eslList.Add(eslSend);
                        }

                        retv = specialTablePlu.AddZoneRows(nClientPriceZone, serverTablePluPrice, nPluNo, aZoneRows, ref bParentUpdates);
                        // A zone update failure is turned into an exception so the batch stops
                        // before the tables are saved, the commands are sent or the schedule
                        // moves.
                        if (retv != SlpErrCode.OK) {
                            throw (new Exception("Error updating price zone data : " + SlpUtils.GetErrorMessage(retv)));
                        }
                        // The detail arguments are, in order, the PLU number, old and new price,
                        // and old and new sales mode; they are logged after the header below.
                        sLogMessage = string.Format(sLogPriceChangeDetail, nPluNo, nOldPrice,
                                                                                     nNewPrice,
                                                                                     nOldSalesMode,
                                                                                     nNewSalesMode);
                        logMsgs.Add(sLogMessage);
                    }
                }

                if (cmdPriceChangedGenerateSlipNo != null) {
                    aPricezonePluIdsGenerateNewSlip.Sort();
                    cmdPriceChangedGenerateSlipNo.m_Tag = aPricezonePluIdsGenerateNewSlip;
                    aPriceChangeCmdsNet4.Add(cmdPriceChangedGenerateSlipNo);
                }

                if (cmdPriceChangedKeepSlipNo != null) {
                    aPricezonePluIdsKeepSlip.Sort();
                    cmdPriceChangedKeepSlipNo.m_Tag = aPricezonePluIdsKeepSlip;
                    aPriceChangeCmdsNet4.Add(cmdPriceChangedKeepSlipNo);
                }


                // The header says start for a Waiting batch and end for any other status, and the
                // header and details are logged even when no line matched a PLU.
                if (nStatus == ScheduleItemSts.Waiting) {
                    sLogMessage = ResourceManage.GetString("LogBatchPriceChangeStart");
                }
                else {
                    sLogMessage = ResourceManage.GetString("LogBatchPriceChangeEnd");
                }
                sLogMessage = string.Format(sLogMessage, nPriceChangeNo, sPriceChangeName);
                theApp.m_EventLog.LogMessage(sLogMessage);
                foreach (string logMsg in logMsgs) {
                    theApp.m_EventLog.LogAdditionalInfo(logMsg);
                }
                logMsgs.Clear();

                // Both command lists are filled by the same matched lines, so they are empty or
                // non-empty together. Per-PLU commands go to enabled scales outside the five
                // listed models, and grouped commands go to enabled scales of those models. The
                // PLU table is saved, and the ESL file exported after it, only when some line
                // matched a PLU.
                if (aPriceChangeCmds.Count > 0) {
                    serverTablePlu.UpdateChanges(bParentUpdates, "", 0);

                    //Handle the esl...
                    if (eslList.Count > 0) {
                        //export...
                        SlpPricerESL eslExporter = new SlpPricerESL(db.m_dbDef.m_nId);
                        eslExporter.ExportFile(eslList);
                    }
                    ArrayList aNonNet4ScaleIds = new ArrayList();
                    foreach (SlpScaleDef d in theApp.theSetup.m_ScaleSettings.m_aScaleDefs) {
                        if (d.m_bIsEnabled && d.m_nModel != SlpScaleModel.WMAI && d.m_nModel != SlpScaleModel.UNI9 && d.m_nModel != SlpScaleModel.UNI8 && d.m_nModel != SlpScaleModel.UNI10 && d.m_nModel != SlpScaleModel.WMMICRO) {
                            aNonNet4ScaleIds.Add(d.m_nId);
                        }
                    }
                    // With no enabled scale in this group no request is made, nRequestId stays -1,
                    // and retv keeps the OK from the last zone update.
                    if (aNonNet4ScaleIds.Count > 0) { 
                        retv = theApp.RequestScaleOp(nSessionId, aNonNet4ScaleIds, aPriceChangeCmds, out nRequestId);
                    }
                }
                if (aPriceChangeCmdsNet4.Count > 0) {


                    ArrayList net4ScaleIds = new ArrayList();
                    foreach (SlpScaleDef d in theApp.theSetup.m_ScaleSettings.m_aScaleDefs) {
                        if (d.m_bIsEnabled) {
                            if (d.m_nModel == SlpScaleModel.WMAI || d.m_nModel == SlpScaleModel.UNI9 || d.m_nModel == SlpScaleModel.UNI8 || d.m_nModel == SlpScaleModel.UNI10 || d.m_nModel == SlpScaleModel.WMMICRO) {
                                net4ScaleIds.Add(d.m_nId);
                            }
                        }
                    }
                    if (net4ScaleIds.Count > 0) {
                        // This result is kept only when the first group's request succeeded, so a
                        // failure sending to the first group is reported.
                        SlpErrCode retvNet4 = theApp.RequestScaleOp(nSessionId, net4ScaleIds, aPriceChangeCmdsNet4, out nNet4RequestId);
                        if (retv == SlpErrCode.OK) {
                            retv = retvNet4;
                        }
                    }
                }
                // The schedule is advanced after the sends are requested, using the first failing
                // request result, or OK. It is saved with bRequiredChanged so that the saved old values on the
                // line rows are written too.
                UpdateAfterExecute(rowPriceChange, retv);
                serverTablePriceChange.UpdateChanges(bRequiredChanged, "", 0);
            }
            catch (Exception e) {
                // On this path the schedule is not advanced and the batch row is not saved, so the
                // batch keeps its status and its due time.
                theApp.m_EventLog.LogException(e);
                retv = SlpErrCode.InternalSoftError;
            }
            return (retv);
        }

        #endregion
    }
}

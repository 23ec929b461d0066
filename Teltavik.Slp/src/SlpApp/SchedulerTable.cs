/*
 * Maps a scale scheduler table between a local DataTable and a line-based text protocol used by
 * five Spectrum scale models. AddTableFields defines 45 columns in SCHEDULER_FIELDS order, and
 * SCHEDULERFIELDSIDLIST maps each protocol field id to the same index, so receiving, sending and
 * the column layout all depend on one shared order. Requests and deletes are written as a header
 * line of field ids followed by value lines, each ended by CR LF, and the request, send and delete
 * paths assign message number 105. Received records are matched on SchedulerNo and merged into the
 * table or into a detached row for comparison. Outgoing records pack dates and times into integers
 * before they are written.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections;
using System.Data;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Scheduler table of the SLP Database
    /// </summary>
    [Serializable()]
    public class SchedulerTable : SlpDbTable
    {
        /// <summary>
        /// Returned by MaxRecNo as the highest record number of this table.
        /// </summary>
        public const int nMaxSchedulerNo = 99;
        /// <summary>
        /// Caps Description in two places: as the column length in AddTableFields and as the read
        /// limit in SerializeScaleDataNet4.
        /// </summary>
        public const int nMaxDescLength = 128;
        /// <summary>
        /// Empty, because the columns come from AddTableFields rather than from the constructor.
        /// </summary>
        public SchedulerTable()
        {
        }

        /// <summary>
        /// Must equal both the 45 AddField calls below and the 45 entries of SCHEDULERFIELDSIDLIST,
        /// so changing one without the others breaks the index mapping.
        /// </summary>
        public override int FieldCnt { get { return 45; } }
        public override long MaxRecNo { get { return nMaxSchedulerNo ; } }
        
        // Add table Fields to the SlpDbTable
        public override void AddTableFields()
        {
            // The field order here follows SCHEDULER_FIELDS, and SCHEDULERFIELDSIDLIST relies on the
            // same order.
            AddField("SchedulerNo", dbType.dbInteger, (int)SCHEDULER_FIELDS.SCHEDULER_NO);
            // Description is the only text column and the only one given a length.
            AddField("Description", dbType.dbText, (int)SCHEDULER_FIELDS.DESCRIPTION, nMaxDescLength);
            // Dates and times are both stored as dbDate. On receive, the time columns get today's
            // date with the scale's hour and minute. On send, only the date part or only the hour
            // and minute part is used.
            AddField("StartDate", dbType.dbDate, (int)SCHEDULER_FIELDS.STARTDATE);
            AddField("StartTime", dbType.dbDate, (int)SCHEDULER_FIELDS.STARTTIME);
            AddField("FinishDate", dbType.dbDate, (int)SCHEDULER_FIELDS.FINISHDATE);
            AddField("FinishTime", dbType.dbDate, (int)SCHEDULER_FIELDS.FINISHTIME);
            // Repeat settings and each weekday are separate single-byte columns, one flag per day.
            AddField("RepeatFlag", dbType.dbByte, (int)SCHEDULER_FIELDS.REPEATFLAG);
            AddField("RepeatType", dbType.dbByte, (int)SCHEDULER_FIELDS.REPEATTYPE);
            AddField("Sunday", dbType.dbByte, (int)SCHEDULER_FIELDS.SUNDAY);
            AddField("Monday", dbType.dbByte, (int)SCHEDULER_FIELDS.MONDAY);
            AddField("Tuesday", dbType.dbByte, (int)SCHEDULER_FIELDS.TUESDAY);
            AddField("Wednesday", dbType.dbByte, (int)SCHEDULER_FIELDS.WEDNESDAY);
            AddField("Thursday", dbType.dbByte, (int)SCHEDULER_FIELDS.THURSDAY);
            AddField("Friday", dbType.dbByte, (int)SCHEDULER_FIELDS.FRIDAY);
            AddField("Saturday", dbType.dbByte, (int)SCHEDULER_FIELDS.SATURDAY);
            // The ten action slots repeat the same triple: ActionType as a byte, then
            // MasterDataType and DataToActive as integers. SerializeScaleDataNet4 writes them in
            // this same slot order.
            AddField("ActionType1", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE1);
            AddField("MasterDataType1", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE1);
            AddField("DataToActive1", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE1);
            AddField("ActionType2", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE2);
            AddField("MasterDataType2", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE2);
            AddField("DataToActive2", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE2);
            AddField("ActionType3", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE3);
            AddField("MasterDataType3", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE3);
            AddField("DataToActive3", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE3);
            AddField("ActionType4", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE4);
            AddField("MasterDataType4", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE4);
            AddField("DataToActive4", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE4);
            AddField("ActionType5", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE5);
            AddField("MasterDataType5", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE5);
            AddField("DataToActive5", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE5);
            AddField("ActionType6", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE6);
            AddField("MasterDataType6", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE6);
            AddField("DataToActive6", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE6);
            AddField("ActionType7", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE7);
            AddField("MasterDataType7", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE7);
            AddField("DataToActive7", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE7);
            AddField("ActionType8", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE8);
            AddField("MasterDataType8", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE8);
            AddField("DataToActive8", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE8);
            AddField("ActionType9", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE9);
            AddField("MasterDataType9", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE9);
            AddField("DataToActive9", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE9);
            AddField("ActionType10", dbType.dbByte, (int)SCHEDULER_FIELDS.ACTIONTYPE10);
            AddField("MasterDataType10", dbType.dbInteger, (int)SCHEDULER_FIELDS.MASTERDATATYPE10);
            AddField("DataToActive10", dbType.dbInteger, (int)SCHEDULER_FIELDS.DATATOACTIVE10);
        }

        /// <summary>
        /// Send a request for the scale to resend the scheduler data
        /// </summary>
        /// <returns></returns>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            // nMsgNo starts at 0, so an unsupported model returns false with no message number.
            nMsgNo = 0;
            // Only the five Spectrum models below have a scheduler request, and any other model
            // writes nothing.
            switch (ar.Model)
            {
                case SlpScaleModel.SpectrumNet4:
                case SlpScaleModel.SpectrumNet4x:
                case SlpScaleModel.SpectrumIQNet4x:
                case SlpScaleModel.SpectrumPlus:
                case SlpScaleModel.SpectrumPlusVeg:
                    nMsgNo = 105;
                    // The request is two CR LF terminated lines: a header naming three field ids,
                    // then one value for each id in the same order.
                    ar.WriteValue(":4591,");
                    ar.WriteValue(":4592,");
                    ar.WriteValue(":4593");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    // Builds the value line "0,<dept>,0". The department comes from the scale's id
                    // via GetNet4DeptNo, and the leading and trailing zeros are fixed here.
                    ar.WriteValue("0,");
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Implemented on dedicated index tables such as scheduler
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            // Uses the same two-line layout as GetCommandRequestData, except that the third value
            // is the caller's sDesc instead of 0. No model check is done here.
            nMsgNo = 105;
            ar.WriteValue(":4591,");
            ar.WriteValue(":4592,");
            ar.WriteValue(":4593");
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            ar.WriteValue("0,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            // sDesc is written exactly as given, with no quotes added.
            ar.WriteValue(sDesc);
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }


        /// <summary>
        /// Runs a linear search and returns the position in SCHEDULERFIELDSIDLIST as the
        /// SCHEDULER_FIELDS index. For example, "4593" gives 0 (SchedulerNo). Ids not in the list,
        /// such as "4591" and "4592", give -1 and are skipped by the callers. The comparison is
        /// exact and ordinal, so " 4593" or "04593" does not match.
        /// </summary>
        private int GetFieldsIdNet4(string sFieldId)
        {
            int nIndex = -1;
            for (int i = 0; i < SCHEDULERFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == SCHEDULERFIELDSIDLIST[i].ToString())
                {
                    nIndex = i;
                    break;
                }
            }
            return nIndex;
        }

        /// <summary>
        /// Merges one received record into dt. aFieldIdList and aValueList are parallel, so the
        /// value at position i belongs to the field id at position i. Returns OK, or
        /// ScaleReceiveDataInvalid when anything throws.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, 
            DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row,                                                      
            out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            try
            {
                // Get the Record Number first and see whether this is an existing record
             
                string sExpr;
                DataRow[] foundRows;
                int i;
                // The first pass only looks for the SchedulerNo id, so the row can be found before
                // any value is applied. If the id appears more than once, the last value wins. If
                // it is missing, nRecNo stays 0 and the lookup below searches for SchedulerNo = 0.
                for (i = 0; i < aFieldIdList.Count; i++)
                {
                    int nIndex = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nIndex != -1)
                    {
                        switch (nIndex)
                        {
                            case (int)SCHEDULER_FIELDS.SCHEDULER_NO:
                                // A non-numeric value throws here, and the catch below rejects the
                                // whole record.
                                nRecNo = Convert.ToInt64(aValueList[i].ToString());
                                break;
                        }
                    }
                }

                // nRecNo is a long formatted as plain digits, so the filter expression needs no
                // quoting.
                sExpr = string.Format("SchedulerNo = {0}", nRecNo);
                foundRows = dt.Select(sExpr);
                // If several rows match, only the first one is used.
                if (foundRows.Length != 0)
                {
                    // In compare mode, the received values are applied to a new detached row
                    // prepared by SetDefaults and CopyRowData with the found row. The row held in
                    // dt is therefore not changed by the SetValue calls below.
                    if (bCompare)
                    {
                        DataRow orig = dt.NewRow() ;
                        SetDefaults(orig, nRecNo);
                        SlpDbServerTable.CopyRowData(orig, foundRows[0]);
                        row = orig ;
                    }
                    else
                    {
                        row = foundRows[0];
                    }
                }
                else
                {
                    // When no row matches, a new detached row is made with defaults and the
                    // received number. It is added to dt only at the end, and only outside compare
                    // mode.
                    row = dt.NewRow() ;
                    SetDefaults(row, nRecNo);
                    // bIsNew is only ever set to true here and never cleared, so for an existing
                    // record the caller's initial value is kept.
                    bIsNew = true ;
                }

                // The second pass applies every known field, SchedulerNo included. The kind of
                // conversion is chosen by the SCHEDULER_FIELDS index.
                for (i = 0; i < aFieldIdList.Count; i++)
                {
                    int nIndex = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    
                    if (nIndex != -1)
                    {                        
                        if (IsStringValue(nIndex))
                        {
                            string sValue = aValueList[i].ToString();
                            // Double quotes are removed from the description before it is stored.
                            sValue = sValue.Replace("\"", "");
                            SetValue(row, nIndex, sValue);
                        }
                        else if (IsDateValue(nIndex))
                        {
                            string sDate = aValueList[i].ToString();
                            // A date arrives as eight digits: year in the first four, month in the
                            // next two, day in the last two. Any other length stores today's date
                            // instead. Eight digits with an impossible month or day throw, which
                            // rejects the record.
                            if (sDate.Length == 8)
                            {
                                DateTime xValue = new DateTime(Convert.ToInt32(sDate.Substring(0, 4)), Convert.ToInt32(sDate.Substring(4, 2)), Convert.ToInt32(sDate.Substring(6, 2)));
                                SetValue(row, nIndex, xValue);
                            }
                            else
                            {
                                SetValue(row, nIndex, System.DateTime.Now.Date );
                            }
                        }
                        else if (IsTimeValue(nIndex))
                        {
                             string sTime= aValueList[i].ToString();
                            int nTime;
                            // A time arrives as up to four digits, hours then minutes. For
                            // example, "930" is padded to "0930" and stored as 09:30 on today's
                            // date. A value that does not parse as an integer stores the current
                            // date and time.
                            if (Int32.TryParse(sTime, out nTime))
                            {
                                sTime = sTime.PadLeft(4, '0');
                                // Only the first four characters are read, so "12345" gives 12:34.
                                // An hour above 23 or a minute above 59, as in "2575", throws and
                                // rejects the record.
                                DateTime dValue = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day,
                                    Convert.ToInt32(sTime.Substring(0, 2)), Convert.ToInt32(sTime.Substring(2, 2)), 0);
                                SetValue(row, nIndex, dValue);
                            }
                            else
                            {
                                SetValue(row, nIndex, System.DateTime.Now);
                            }
                        }
                        else
                        {
                            // Other fields drop backslash-quote pairs first, then any remaining
                            // quotes, and are passed to SetValue as strings.
                            string sValue = aValueList[i].ToString();
                            sValue = sValue.Replace("\\\"", "");
                            sValue = sValue.Replace("\"", "");
                            SetValue(row, nIndex, sValue);
                        }
                    }
                }

                // The third received value is kept in m_sNet4RequestDesc, whatever field id it
                // belongs to. Fewer than three values throws and rejects the record.
                m_sNet4RequestDesc = aValueList[2].ToString();

                // Compare-mode rows are never added to dt, and neither are rows that already
                // existed.
                if (bIsNew && (!bCompare))
                {
                    dt.Rows.Add(row) ;
                }
                // This is set only when no exception occurs first; otherwise bUpdateChildren keeps
                // the caller's value.
                bUpdateChildren = false; // The scheduler table does not have any child tables
            }
            catch (Exception ex)
            {
                // Every failure, including bad numbers or dates, is logged and reported as
                // ScaleReceiveDataInvalid. By then, row may already be assigned and partly filled.
                theApp.m_EventLog.LogException(ex);
                nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return nErrCode;
        }

        /// <summary>
        /// Description is the only field treated as text, with only double quotes removed.
        /// </summary>
        private bool IsStringValue(int nfieldId)
        {
            if (nfieldId == (int)SCHEDULER_FIELDS.DESCRIPTION)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start and finish dates go through the eight-digit date parse in
        /// ProcessReceivedRecordNet4.
        /// </summary>
        private bool IsDateValue(int nfieldId)
        {
            if (nfieldId == (int)SCHEDULER_FIELDS.STARTDATE || nfieldId == (int)SCHEDULER_FIELDS.FINISHDATE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start and finish times go through the four-digit time parse. They are separate columns
        /// from the dates, even though both are dbDate.
        /// </summary>
        private bool IsTimeValue(int nfieldId)
        {
            if (nfieldId == (int)SCHEDULER_FIELDS.STARTTIME || nfieldId == (int)SCHEDULER_FIELDS.FINISHTIME)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the scaled send data embedded within the RequestedDataTable
        /// </summary>
        /// <param name="nMsgNo">the the CPP message number to assign to this command</param>
        /// <returns>return true if the command is available or false if the command is not supported for this scale type</returns>
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            // Supports the same five models as the request. Other models return false with nMsgNo
            // 0 and write nothing.
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.SpectrumNet4:
                case SlpScaleModel.SpectrumNet4x:
                case SlpScaleModel.SpectrumIQNet4x:
                case SlpScaleModel.SpectrumPlus:
                case SlpScaleModel.SpectrumPlusVeg:
                    nMsgNo = 105;
                    SerializeScaleDataNet4(ar, row, nScaleId) ;
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one record line, ended by CR LF. The order of calls here is the order on the
        /// wire, so moving a call moves that value to another position. The date and time values
        /// are taken from row whether the serializer is reading or writing.
        /// </summary>
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                // The first value is always 1, not the row's SchedulerNo, which comes after the
                // department number.
                int nRecNo = 1;

                DateTime StartDate = GetDateValue(row, (int)SCHEDULER_FIELDS.STARTDATE);
                DateTime FinishDate = GetDateValue(row, (int)SCHEDULER_FIELDS.FINISHDATE);
                DateTime StartTime = GetDateValue(row, (int)SCHEDULER_FIELDS.STARTTIME);
                DateTime FinishTime = GetDateValue(row, (int)SCHEDULER_FIELDS.FINISHTIME);

                // Dates become yyyymmdd integers (Year*10000 + Month*100 + Day) and times become
                // hhmm integers. For example, 14:05 becomes 14*100+5 = 1405, and seconds are
                // dropped. This is the reverse of the parsing in ProcessReceivedRecordNet4.
                int nStartDate = (StartDate.Year * 10000) + (StartDate.Month * 100) + StartDate.Day;
                int nFinishDate = (FinishDate.Year * 10000) + (FinishDate.Month * 100) + FinishDate.Day;
                int nStartTime = (StartTime.Hour * 100) + StartTime.Minute;
                int nFinishTime = (FinishTime.Hour * 100) + FinishTime.Minute;


                SerializeEmzValueDirect(ar, nRecNo);
                int nDeptNo = GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nDeptNo);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.SCHEDULER_NO);
                // When writing, the description is wrapped in double quotes, followed by a comma
                // and written as UTF-8. When reading, SerializeEmzStringValue reads at most
                // nMaxDescLength characters.
                if (ar.IsWriting)
                {
                    string sRemoveCtrlChars = GetStringValue(row, (int)SCHEDULER_FIELDS.DESCRIPTION);
                    // CR and LF are removed because each record ends with CR LF, so either
                    // character inside the text would split the line.
                    sRemoveCtrlChars = sRemoveCtrlChars.Replace("\r", "").Replace("\n", ""); //Alpha description bug
                    ar.WriteUTF8Value("\"" + sRemoveCtrlChars + "\"" + ",");
                }
                else
                {
                    SerializeEmzStringValue(ar, row, (int)SCHEDULER_FIELDS.DESCRIPTION, nMaxDescLength);
                }

                // The packed integers from above are written in the order start date, start time,
                // finish date, finish time.
                SerializeEmzValueDirect(ar, nStartDate);
                SerializeEmzValueDirect(ar, nStartTime);
                SerializeEmzValueDirect(ar, nFinishDate);
                SerializeEmzValueDirect(ar, nFinishTime);

                // The remaining values follow the AddTableFields order from RepeatFlag through
                // DataToActive10.
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.REPEATFLAG);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.REPEATTYPE);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.SUNDAY);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MONDAY);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.TUESDAY);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.WEDNESDAY);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.THURSDAY);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.FRIDAY);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.SATURDAY);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE1);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE1);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE1);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE2);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE2);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE2);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE3);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE3);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE3);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE4);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE4);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE4);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE5);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE5);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE5);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE6);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE6);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE6);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE7);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE7);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE7);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE8);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE8);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE8);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE9);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE9);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE9);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.ACTIONTYPE10);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.MASTERDATATYPE10);
                SerializeEmzValue(ar, row, (int)SCHEDULER_FIELDS.DATATOACTIVE10);
                // CR LF ends the record line.
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                // A failure while reading is reported as bad received data, and a failure while
                // writing as an internal error.
                if (ar.IsReading)
                {
                    nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErrCode = SlpErrCode.InternalSoftError;
                }

            }
            return nErrCode;
        }

        /// <summary>
        /// Retrieve the comma delimited list of Net4 field names to send within the ScheduleDataRequest message
        /// </summary>
        /// <returns>True if ok, false if the message should not be sent</returns>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            // Ids 4591 and 4592 are sent first with the flag false. Every scheduler id then
            // follows with the flag true, in the same order as SCHEDULERFIELDSIDLIST. This list
            // and the array have to be kept in step by hand.
            SerializeFieldId(ar, "4591", false);
            SerializeFieldId(ar, "4592", false);
            SerializeFieldId(ar, "4593", true);
            SerializeFieldId(ar, "4595", true);
            SerializeFieldId(ar, "4596", true);
            SerializeFieldId(ar, "4597", true);
            SerializeFieldId(ar, "4598", true);
            SerializeFieldId(ar, "4599", true);
            SerializeFieldId(ar, "4601", true);
            SerializeFieldId(ar, "4602", true);
            SerializeFieldId(ar, "4604", true);
            SerializeFieldId(ar, "4605", true);
            SerializeFieldId(ar, "4606", true);
            SerializeFieldId(ar, "4607", true);
            SerializeFieldId(ar, "4608", true);
            SerializeFieldId(ar, "4609", true);
            SerializeFieldId(ar, "4610", true);
            SerializeFieldId(ar, "4616", true);
            SerializeFieldId(ar, "4617", true);
            SerializeFieldId(ar, "4618", true);
            SerializeFieldId(ar, "4625", true);
            SerializeFieldId(ar, "4626", true);
            SerializeFieldId(ar, "4627", true);
            SerializeFieldId(ar, "4628", true);
            SerializeFieldId(ar, "4629", true);
            SerializeFieldId(ar, "4630", true);
            SerializeFieldId(ar, "4631", true);
            SerializeFieldId(ar, "4632", true);
            SerializeFieldId(ar, "4633", true);
            SerializeFieldId(ar, "4634", true);
            SerializeFieldId(ar, "4635", true);
            SerializeFieldId(ar, "4636", true);
            SerializeFieldId(ar, "4637", true);
            SerializeFieldId(ar, "4638", true);
            SerializeFieldId(ar, "4639", true);
            SerializeFieldId(ar, "4640", true);
            SerializeFieldId(ar, "4641", true);
            SerializeFieldId(ar, "4642", true);
            SerializeFieldId(ar, "4643", true);
            SerializeFieldId(ar, "4644", true);
            SerializeFieldId(ar, "4645", true);
            SerializeFieldId(ar, "4646", true);
            SerializeFieldId(ar, "4647", true);
            SerializeFieldId(ar, "4648", true);
            SerializeFieldId(ar, "4649", true);
            SerializeFieldId(ar, "4650", true);
            SerializeFieldId(ar, "4651", true);
            // CR LF ends the line of field ids.
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }
        /// <summary>
        /// Passes 0 as the last argument to SerializeFieldsId for every id of this table.
        /// </summary>
        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }
        /// <summary>
        /// The position of each id is used as the SCHEDULER_FIELDS value. Entry 0 must be the
        /// SchedulerNo id, and the order must follow SCHEDULER_FIELDS exactly. The 45 entries match
        /// FieldCnt. Inserting, removing or reordering an id shifts every later field into the
        /// wrong column when records are received.
        /// </summary>
        public static string[] SCHEDULERFIELDSIDLIST = new string[] { "4593",
                                                            "4595",
                                                            "4596",
                                                            "4597",
                                                            "4598",
                                                            "4599",
                                                            "4601",
                                                            "4602",
                                                            "4604",
                                                            "4605",
                                                            "4606",
                                                            "4607",
                                                            "4608",
                                                            "4609",
                                                            "4610",
                                                            "4616",
                                                            "4617",
                                                            "4618",
                                                            "4625",
                                                            "4626",
                                                            "4627",
                                                            "4628",
                                                            "4629",
                                                            "4630",
                                                            "4631",
                                                            "4632",
                                                            "4633",
                                                            "4634",
                                                            "4635",
                                                            "4636",
                                                            "4637",
                                                            "4638",
                                                            "4639",
                                                            "4640",
                                                            "4641",
                                                            "4642",
                                                            "4643",
                                                            "4644",
                                                            "4645",
                                                            "4646",
                                                            "4647",
                                                            "4648",
                                                            "4649",
                                                            "4650",
                                                            "4651"
        };

        /// <summary>
        /// Send the scale a message to delete a record
        /// </summary>
        /// <returns></returns>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            // Delete is supported only on the same five models, with nMsgNo set to 105 for them
            // and 0 otherwise.
            switch (ar.Model)
            {
                case SlpScaleModel.SpectrumNet4:
                case SlpScaleModel.SpectrumNet4x:
                case SlpScaleModel.SpectrumIQNet4x:
                case SlpScaleModel.SpectrumPlus:
                case SlpScaleModel.SpectrumPlusVeg:
                    nMsgNo = 105;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one delete line per call. The header of field ids is written only when bFirst is
        /// true, so a run of deletes shares a single header; pass bFirst as true on the first call
        /// only.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                // Writes the same three ids as the request header, as one string.
                ar.WriteValue(":4591,:4592,:4593");
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            // Builds the value line "9,<dept>,<record number>". The department comes from the
            // scale's id, and nSendRecNo takes the position that the request fills with 0 or
            // sDesc.
            ar.WriteValue("9,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString()); ;
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
        }
    }
}

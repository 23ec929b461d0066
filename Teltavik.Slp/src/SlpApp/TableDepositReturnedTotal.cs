/*
 * Keeps a per-scale log of returned-deposit totals: read date, scale id, PLU number, quantity,
 * weight and price per received record. UNI7 scales exchange positional records. UNI8, UNI9,
 * UNI10, WMAI and WMMICRO exchange field-ID/value lists, mapped to columns through
 * DEPOSITRETURNEDTOTALFIELDSIDLIST. Every received record becomes a new row numbered after the
 * current row count and stamped with today's date. Compact trims the log by age: rows older than
 * the configured keep days donate their record numbers to newer data. Leftover rows are deleted
 * before the changes are written back.
 */
using System;
using System.Text;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

using System.Data;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class TableDepositReturnedTotal : SlpDbTable
    {
        /// <summary>
        /// Column i has scale field ID DEPOSITRETURNEDTOTALFIELDSIDLIST[i]. The first three entries
        /// pad the locally filled Record_No, ReadDate and ScaleId, so IDs 4284 to 4287 map to
        /// Plu_No, Quantity, Weight and Price (indexes 3 to 6).
        /// </summary>
        public static string[] DEPOSITRETURNEDTOTALFIELDSIDLIST = { "0000", "0000", "0000", "4284", "4285", "4286", "4287" };
        public TableDepositReturnedTotal() : base()
        {
        }

        public override int FieldCnt
        {
            get
            {
                // Matches the seven AddField calls, indexes 0 to 6.
                return 7;
            }
        }
        public override long MaxRecNo
        {
            get
            {
                // Record numbers come from Rows.Count + 1 on receipt, so the only ceiling is the
                // largest int.
                return (Int32.MaxValue);
            }
        }

        public override SlpErrCode Compact(SlpDbServerTable table)
        {
            SlpErrCode ErrCode = SlpErrCode.OK;

            try
            {
                int nDepositReturnedTotalDataKeepDays = theApp.theSetup.m_GeneralSettings.m_nDepositReturnedTotalDataKeepDays;
                // A row is old when its ReadDate is before today minus the keep days. With 30 keep
                // days, a row read 30 days ago stays and one read 31 days ago is compacted. Both
                // the cutoff and ReadDate are whole dates, since the receive paths store
                // DateTime.Now.Date.
                DateTime dateDelete = DateTime.Now.Date - new TimeSpan(nDepositReturnedTotalDataKeepDays, 0, 0, 0);

                DataTable dt = table.GetDataTable();
                //-------
                SlpDbField fieldDate = GetField(1); //ReadDate
                SlpDbField fieldRecNo = GetField(0);// record number

                string filterstr;
                string sortstr;

                //-------
                filterstr = string.Format("{0} < '{1}'", fieldDate.m_sName, dateDelete.ToShortDateString());
                theApp.m_EventLog.LogMessage(string.Format("[Compact {0}] Condition = {1}", table.m_sName, filterstr));

                sortstr = fieldRecNo.m_sName + " ASC";
                // Old rows, sorted by record number. Their record numbers are reused first for the
                // data that is kept. If there are none, nothing is changed or written.
                DataRow[] rows = dt.Select(filterstr, sortstr);
                if (rows.Length == 0)
                    return SlpErrCode.OK;     // nothing to delete
                //--------
                //nothing to do, just save current data and delete the old data 
                filterstr = string.Format("{0} >= '{1}'", fieldDate.m_sName, dateDelete.ToShortDateString());
                sortstr = fieldRecNo.m_sName + " ASC";
                // Recent rows, also in record-number order. They supply all the data that survives
                // compaction.
                DataRow[] nextrow = dt.Select(filterstr, sortstr);

                int j;
                // Copies recent row j into old row j, every column except Record_No, for min(old,
                // recent) rows. Example: old rows 1 and 2 and recent rows 3, 4 and 5 give row 1
                // the data of 3 and row 2 that of 4, leaving nTemp at 2.
                for (j = 0; j < nextrow.Length && j < rows.Length; j++)
                {
                    foreach (SlpDbField column in m_aFields)
                    {
                        if (column.m_nColumnIdx != 0)// skip record no
                            rows[j][column.m_nColumnIdx] = nextrow[j][column.m_nColumnIdx];
                    }
                }
                int nTemp = j;
                int nDelCount = 0;
                // When there are more old rows than recent ones, the old rows left without new
                // data are deleted. With three old rows and one recent row, rows 2 and 3 go here.
                for (j = nTemp; j < rows.Length; j++)
                {
                    rows[j].Delete();
                    nDelCount++;
                }
                int nLoop = 0;
                // Recent rows whose data has not been copied yet move to the front of nextrow. In
                // the example, row 3 receives the data of row 5 and nLoop ends at 1. When every
                // recent row was already copied, this loop does nothing and nLoop stays 0.
                for (j = nTemp; j < nextrow.Length; j++, nLoop++)
                {
                    foreach (SlpDbField column in m_aFields)
                    {
                        if (column.m_nColumnIdx != 0) // skip record no
                            nextrow[nLoop][column.m_nColumnIdx] = nextrow[j][column.m_nColumnIdx];
                    }
                }
                // delete the rest
                for (; nLoop < nextrow.Length; nLoop++)
                {
                    // Recent rows from nLoop on now duplicate data held elsewhere and are deleted;
                    // in the example rows 4 and 5 go. Across both delete loops, nDelCount ends
                    // equal to the number of old rows.
                    nextrow[nLoop].Delete();
                    nDelCount++;
                }
                //-------
                theApp.m_EventLog.LogMessage(string.Format("Target rows count: {0}", nDelCount.ToString()));
                //-------
                table.UpdateChanges(false, "", 0);
                string sLog = string.Format(ResourceManage.GetString("MsgLogCompactProdData"), this.m_sName);
                theApp.m_EventLog.LogMessage(sLog);
            }
            catch (Exception ex)
            {
                // Any failure, UpdateChanges included, is logged and reported as
                // InternalSoftError. Edits already made to the DataTable are not undone here.
                theApp.m_EventLog.LogException(ex);
                ErrCode = SlpErrCode.InternalSoftError;
            }
            return ErrCode;
        }

        public override void AddTableFields()
        {
            //-- DepositReturnedTotal

            AddField("Record_No", dbType.dbInteger, 0);
            // Compact filters on ReadDate, which every receive path sets to today's date. ScaleId
            // is filled from the sending scale.
            AddField("ReadDate", dbType.dbDate, 1);
            AddField("ScaleId", dbType.dbInteger, 2);

            AddField("Plu_No", dbType.dbInteger, 3);
            AddField("Quantity", dbType.dbInteger, 4);        // Total Quantity sold of this product
            AddField("Weight", dbType.dbInteger, 5);   // Total Weight sold of this product
            AddField("Price", dbType.dbInteger, 6);
        }

        /// <summary>
        /// Only UNI7 has a delete here: message 94 with the record number as its only value. Other
        /// models get false and message 0.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.UNI7)       // default scale model supported
            {
                nMsgNo = 94;
                SerializeEmzValueDirect(ar, nSendRecNo);
                return true;
            }
            return false;
        }


        /// <summary>
        /// UNI7 requests totals with message 2094 and "0,". The listed Net4 models get message 94
        /// as a header line with field IDs 4282, 4283 and 4284, then a command line
        /// "0,&lt;department&gt;,0", each ended by CR LF. Other models return false.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 2094;      // Send-Cmd deposit returned total
                    ar.WriteValue("0,");
                    break;
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:// UNI8
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 94;
                    ar.WriteValue(":4282,");
                    ar.WriteValue(":4283,");
                    ar.WriteValue(":4284");
                    ar.WriteByteValue(13);     // CR, LF
                    ar.WriteByteValue(10);
                    ar.WriteValue("0,");
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    ar.WriteValue("0");           // dummy net desc
                    ar.WriteByteValue(13);     // CR, LF
                    ar.WriteByteValue(10);


                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Follow-up Net4 request, identical to the Net4 branch above but with sDesc as the last
        /// value. There is no model check, so it always sets message 94 and returns true.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = 94;
            ar.WriteValue(":4282,");
            ar.WriteValue(":4283,");
            ar.WriteValue(":4284");
            ar.WriteByteValue(13);     // CR, LF
            ar.WriteByteValue(10);

            ar.WriteValue("0,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue(13);     // CR, LF
            ar.WriteByteValue(10);
            return true;
        }

        /// <summary>
        /// Does not parse aRcvData. Every receipt is a new row numbered Rows.Count + 1 and filled
        /// by SetDefaults, but the row is not added to the table here.
        /// </summary>
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
        {
            nRecNo = 0;
            row = null;
            bNew = true;

            DataTable dt = table.GetDataTable();

            // create a row for update
            nRecNo = dt.Rows.Count + 1;
            row = dt.NewRow();
            SetDefaults(row, nRecNo);
            return SlpErrCode.OK;
        }

        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            if (ar.Model == SlpScaleModel.UNI7)       // default scale model supported
            {
                // Only UNI7 records are decoded; other models return OperationNotSupported and
                // leave row untouched.
                return SerializeScaleDataUni7(ar, row);
            }
            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// PLU number, quantity, weight and price are serialized in this order, which fixes the
        /// layout. The row is then stamped with today's date and the scale id. Failures are logged
        /// and become ScaleReceiveDataInvalid when reading, InternalSoftError when writing.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode ErrCode = SlpErrCode.OK;
            try
            {
                SerializeEmzValue(ar, row, 3);  // PluNo
                SerializeEmzValue(ar, row, 4);
                SerializeEmzValue(ar, row, 5);
                SerializeEmzValue(ar, row, 6);

                // additional fields
                DateTime dateNow = DateTime.Now.Date;
                SetValue(row, 1, dateNow);
                SetValue(row, 2, ar.m_Scale.m_nId);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                    ErrCode = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    ErrCode = SlpErrCode.InternalSoftError;
            }
            return ErrCode;
        }
        //-------- methods for NET4 scales
        /// <summary>
        /// Get the field index of Net4 received field index
        /// </summary>
        /// <param name="sFieldId"></param>
        /// <returns></returns>
        private int GetFieldsIdNet4(string sFieldId)
        {
            // Linear search returning the first matching position, or -1 for IDs this table does
            // not store.
            int ret = -1;// invalid value
            for (int i = 0; i < DEPOSITRETURNEDTOTALFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == DEPOSITRETURNEDTOTALFIELDSIDLIST[i].ToString())
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        // UniScale sends: <data type> , <machine no> , <department no>, <ID no> , <done> , <field id> , <value> , . . . < 0D0A >
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, System.Data.DataTable dt, System.Collections.ArrayList aFieldIdList, System.Collections.ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            // Each field ID from the scale that is in the ID list has its value stripped of quotes
            // and escaped quotes and stored as an int. For instance, ID "4286" with value
            // "\"250\"" sets Weight to 250. Unknown IDs are ignored. An unparsable value aborts
            // the record as ScaleReceiveDataInvalid.
            SlpErrCode ErrCode = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            // bIsNew is forced true, so the row is always appended and bCompare plays no part.
            bIsNew = true;
            try
            {
                // create a row for update
                nRecNo = dt.Rows.Count + 1;// auto add record number
                row = dt.NewRow();
                SetDefaults(row, nRecNo);
                SetValue(row, 1, System.DateTime.Now.Date);// default add the read date
                SetValue(row, 2, ar.m_Scale.m_nId);// scale id no

                // IDs are matched in order, so a repeated ID leaves the last of its values in the
                // column.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int Idx = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (Idx != -1)
                    {
                        Int32 iValue = Convert.ToInt32(aValueList[i].ToString().Replace("\\\"", "").Replace("\"", ""));
                        //field name = value
                        SetValue(row, Idx, iValue);
                    }
                }
                //dummy net description, for delete function use
                m_sNet4RequestDesc = aValueList[2].ToString();

                // complete updates
                if (bIsNew)
                    dt.Rows.Add(row);

                // The third raw value was stored in m_sNet4RequestDesc before the row was
                // appended. A list with fewer than three values throws first and leaves the table
                // unchanged.
                bUpdateChildren = false;
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                ErrCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            return ErrCode;
        }

        /// <summary>
        /// Net4 models only, with message 94; others get false and message 0.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            switch (ar.Model)// must be used Uni_Serie model to call it.
            {
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:// UNI8
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 94;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes a per-record delete line of command 9, department number and record number, ended
        /// by CR LF. The field-ID header comes first only when bFirst, so a batch shares one
        /// header. Department 3 and record 12 give "9,3,12".
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {

            // wite header only once
            if (bFirst)
            {
                ar.WriteValue(":4282,:4283,:4284");// field ids

                ar.WriteByteValue(13);     // CR, LF
                ar.WriteByteValue(10);
            }

            ar.WriteValue("9,");// cmd= 9 -> delete record from scale (based on description)
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");// dept no
            ar.WriteValue(nSendRecNo.ToString());// net desc, used for delete function
            ar.WriteByteValue(13);     // CR, LF
            ar.WriteByteValue(10);
        }
    }
}

/*
 * Records markdown totals per PLU received from scales, as one row per received record stamped
 * with today's date and the scale ID. Rows older than a configured number of days are trimmed.
 * UNI7 scales use the older message path: GetReceiveRow creates the row, and
 * SerializeScaleDataUni7 reads four values into it. WMAI, UNI8, UNI9, UNI10 and WMMICRO scales use
 * Net4 messages numbered 92, whose header lines list ':'-prefixed field IDs. Their received values
 * are mapped through MARKDOWNPLUTOTALFIELDSIDLIST in ProcessReceivedRecordNet4. Compact moves
 * retained rows down into the slots of expired ones and deletes the leftovers, leaving as many
 * rows as were retained.
 */
using System;
using System.Collections;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class TableMarkdownPluTotal : SlpDbTable
    {
        #region Costructor

        public TableMarkdownPluTotal()
        {
        }

        #endregion

        #region Properties

        public override int FieldCnt
        {
            get { return (7); }
        }

        public override long MaxRecNo
        {
            // Record numbers may run up to Int32.MaxValue.
            get { return (Int32.MaxValue); }
        }
        #endregion

        public override SlpErrCode Compact(SlpDbServerTable table)
        {
            SlpErrCode err = SlpErrCode.OK;
            try
            {
                // The cutoff is today's date minus the keep days. With 30 keep days, rows dated
                // more than 30 days before today expire, while a row dated exactly 30 days ago is
                // kept.
                int nDays = theApp.theSetup.m_GeneralSettings.m_nMarkdownPluTotalDataKeepDays;

                DateTime dtCompact = DateTime.Now.Date - new TimeSpan(nDays, 0, 0, 0);
                DataTable dt = table.GetDataTable();
                SlpDbField fld = GetField((int)MARKDOWNPLUTOTAL_FIELD.DATE);

                //Move Record in the Former part////////////////////////////////////////////////////////////
                SlpDbField fldRecno = GetField((int)MARKDOWNPLUTOTAL_FIELD.RECORD_NO);

                // Both filters compare ReadDate with the cutoff written as a short date string.
                // Both lists are sorted by Record_No so that rows pair up in record order.
                string cond1 = string.Format("{0} < '{1}'", fld.m_sName, dtCompact.ToShortDateString());
                theApp.m_EventLog.LogMessage(string.Format("[Compact {0}] Condition = {1}", table.m_sName, cond1));
                string sort1 = fldRecno.m_sName + " ASC";
                DataRow[] rows1 = dt.Select(cond1, sort1);
                // With no expired rows, the table is left untouched and only the condition has
                // been logged.
                if (rows1.Length == 0)
                {
                    return SlpErrCode.OK;
                }
                string cond2 = string.Format("{0} >= '{1}'", fld.m_sName, dtCompact.ToShortDateString());
                string sort2 = fldRecno.m_sName + " ASC";
                DataRow[] rows2 = dt.Select(cond2, sort2);

                // Expired rows are not deleted in place. Instead, this loop overwrites each
                // expired row, in record order, with the next retained row, copying every field
                // except column 0.
                int i1 = 0;
                for (; i1 < rows2.Length && i1 < rows1.Length; i1++)
                {
                    foreach (SlpDbField field in m_aFields)
                    {
                        if (field.m_nColumnIdx != 0) //0 is autonumber in MSAccess
                        {
                            rows1[i1][field.m_nColumnIdx] = rows2[i1][field.m_nColumnIdx];
                        }
                    }
                }

                // Example with 3 expired and 5 retained rows: the three expired slots take
                // retained rows 1-3 and none is deleted here. The next loop then shifts retained
                // rows 4-5 into retained slots 1-2, and retained slots 3-5 are deleted, leaving 5
                // rows and a delete count of 3. With 5 expired and 2 retained rows, 2 slots are
                // filled, the other 3 expired rows are deleted here, and both retained rows are
                // deleted below, leaving 2 rows.
                int nPos = i1;
                int nCntDel = 0;
                for (i1 = nPos; i1 < rows1.Length; i1++)
                {
                    rows1[i1].Delete();
                    nCntDel++;
                }

                i1 = nPos;
                int i2 = 0;
                // Retained rows not yet moved are shifted to the front of the retained list, with
                // i2 trailing i1 by nPos.
                while (i1 < rows2.Length)
                {
                    foreach (SlpDbField field in m_aFields)
                    {
                        if (field.m_nColumnIdx != 0) //0 is autonumber in MSAccess
                        {
                            rows2[i2][field.m_nColumnIdx] = rows2[i1][field.m_nColumnIdx];
                        }
                    }
                    i1 += 1;
                    i2 += 1;
                }

                // Every row past the shifted ones holds data already copied elsewhere, so it is
                // deleted.
                for (; i2 < rows2.Length; i2++)
                {
                    rows2[i2].Delete();
                    nCntDel++;
                }

                theApp.m_EventLog.LogMessage(string.Format("Target rows count: {0}", nCntDel.ToString()));
                // The rearranged rows are written back through UpdateChanges only after all moves
                // and deletes are done.
                table.UpdateChanges(false);

                string sMsg = string.Format(ResourceManage.GetString("MsgLogCompactProdData"), m_sName);
                theApp.m_EventLog.LogMessage(sMsg);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                err = SlpErrCode.InternalSoftError;
            }
            return err;
        }

        public override void AddTableFields()
        {
            this.AddField("Record_No", dbType.dbInteger, (int)MARKDOWNPLUTOTAL_FIELD.RECORD_NO);
            this.AddField("ReadDate", dbType.dbDate, (int)MARKDOWNPLUTOTAL_FIELD.DATE);
            this.AddField("ScaleID", dbType.dbInteger, (int)MARKDOWNPLUTOTAL_FIELD.SCALE_ID);
            this.AddField("Plu_No", dbType.dbInteger, (int)MARKDOWNPLUTOTAL_FIELD.PLU_NO);
            this.AddField("Quantity", dbType.dbInteger, (int)MARKDOWNPLUTOTAL_FIELD.QUANTITY);
            this.AddField("Weight", dbType.dbInteger, (int)MARKDOWNPLUTOTAL_FIELD.WEIGHT);
            this.AddField("Price", dbType.dbInteger, (int)MARKDOWNPLUTOTAL_FIELD.PRICE);
        }

        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            // Only UNI7 deletes through this path, using message 92 with the record number as its
            // value.
            if (ar.Model == SlpScaleModel.UNI7)
            {
                nMsgNo = 92;
                SerializeEmzValueDirect(ar, nSendRecNo);
                return true;
            }

            return false;
        }

        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            // UNI7 requests with message 2092 and '0,'. The Net4 models share message 92, with a
            // header of fields 4270, 4271 and 4272 and the values 0, the department and 0. Any
            // other model returns false.
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 2092;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 92;
                    ar.WriteValue(":4270,");
                    ar.WriteValue(":4271,");
                    ar.WriteValue(":4272");
                    ar.WriteByteValue(SlpCommsSerialize.CR);
                    ar.WriteByteValue(SlpCommsSerialize.LF);
                    ar.WriteValue("0,");
                    ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue(SlpCommsSerialize.CR);
                    ar.WriteByteValue(SlpCommsSerialize.LF);
                    break;

                default:
                    return false;
            }
            return true;
        }

        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            // Repeats the Net4 request with sDesc as the third value instead of 0, writing message
            // 92 for any model.
            nMsgNo = 92;
            ar.WriteValue(":4270,");
            ar.WriteValue(":4271,");
            ar.WriteValue(":4272");
            ar.WriteByteValue(SlpCommsSerialize.CR);
            ar.WriteByteValue(SlpCommsSerialize.LF);
            ar.WriteValue("0,");
            ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue(SlpCommsSerialize.CR);
            ar.WriteByteValue(SlpCommsSerialize.LF);
            return true;
        }


        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo,
                                                out DataRow row, out bool bNew)
        {
            nRecNo = 0;
            row = null;
            bNew = true;

            DataTable dt = table.GetDataTable();
            // The record number is the current row count plus one, e.g. 41 for a table of 40 rows.
            // The new row gets defaults here but is not added to the table.
            nRecNo = dt.Rows.Count + 1;
            row = dt.NewRow();
            SetDefaults(row, nRecNo);

            return SlpErrCode.OK;
        }

        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            if (ar.Model == SlpScaleModel.UNI7)
            {
                // Only UNI7 is read on this path; other models get OperationNotSupported.
                return this.SerializeScaleDataUni7(ar, row);
            }

            return (SlpErrCode.OperationNotSupported);
        }


        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode err = SlpErrCode.OK;

            try
            {
                // The four values are read in the order PLU, quantity, weight, price. ReadDate is
                // set to today's date without time, and ScaleID to the sending scale.
                SerializeEmzValue(ar, row, (int)MARKDOWNPLUTOTAL_FIELD.PLU_NO);
                SerializeEmzValue(ar, row, (int)MARKDOWNPLUTOTAL_FIELD.QUANTITY);
                SerializeEmzValue(ar, row, (int)MARKDOWNPLUTOTAL_FIELD.WEIGHT);
                SerializeEmzValue(ar, row, (int)MARKDOWNPLUTOTAL_FIELD.PRICE);

                DateTime dt = DateTime.Now.Date;
                this.SetValue(row, (int)MARKDOWNPLUTOTAL_FIELD.DATE, dt);
                this.SetValue(row, (int)MARKDOWNPLUTOTAL_FIELD.SCALE_ID, ar.m_Scale.m_nId);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    err = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    err = SlpErrCode.InternalSoftError;
                }
            }

            return err;
        }

        /// <summary>
        /// A position in this list is a field index: GetFieldsIdNet4 returns the position of a
        /// matching ID, so the list must follow the MARKDOWNPLUTOTAL_FIELD order. '0000' fills the
        /// fields that this class sets locally.
        /// </summary>
        public static string[] MARKDOWNPLUTOTALFIELDSIDLIST = new string[]
            {
                "0000", //Record_No
                "0000", //ReadDate
                "0000", //ScaleID
                "4272", //Plu_No
                "4273", //Quantity
                "4274", //Weight
                "4275"  //Price
            };

        private int GetFieldsIdNet4(string sFieldId)
        {
            int nFieldFieldIdx = -1;

            // The first match wins and ends the search; an unknown ID returns -1.
            for (int i = 0; i < MARKDOWNPLUTOTALFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == MARKDOWNPLUTOTALFIELDSIDLIST[i].ToString())
                {
                    nFieldFieldIdx = i;
                    break;
                }
            }

            return nFieldFieldIdx;
        }

        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList,
            ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode err = SlpErrCode.OK;
            nRecNo = 0L;
            row = null;
            bIsNew = true;

            try
            {
                // Every received record becomes a new row, numbered row count plus one and stamped
                // with today's date and the scale. bIsNew is forced true, so the row is always
                // added.
                nRecNo = dt.Rows.Count + 1;
                row = dt.NewRow();
                this.SetDefaults(row, nRecNo);

                DateTime dtNow = DateTime.Now.Date;

                this.SetValue(row, (int)MARKDOWNPLUTOTAL_FIELD.DATE, dtNow);
                this.SetValue(row, (int)MARKDOWNPLUTOTAL_FIELD.SCALE_ID, ar.m_Scale.m_nId);

                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nIdx = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nIdx != -1)
                    {
                        // Escaped and plain quotes are stripped before conversion, so '"250"'
                        // becomes 250. A non-numeric value throws, and the record is reported as
                        // ScaleReceiveDataInvalid.
                        int nValue = Convert.ToInt32(aValueList[i].ToString().Replace("\\\"", "").Replace("\"", ""));
                        this.SetValue(row, nIdx, nValue);
                    }
                }

                // The third received value is kept in m_sNet4RequestDesc.
                m_sNet4RequestDesc = aValueList[2].ToString();

                if (bIsNew)
                {
                    dt.Rows.Add(row);
                }

                bUpdateChildren = false;
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                err = SlpErrCode.ScaleReceiveDataInvalid;
            }


            return err;
        }

        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 92;
                    this.SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;

                default:
                    nMsgNo = 0;
                    return false;
            }

            return true;
        }

        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            // The field-ID header goes only before the first delete line of a batch. Each line is
            // then 9, the department and the record number, e.g. record 12 on department 3 gives
            // '9,3,12'.
            if (bFirst)
            {
                ar.WriteValue(":4270,:4271,:4272");
                ar.WriteByteValue(SlpCommsSerialize.CR);
                ar.WriteByteValue(SlpCommsSerialize.LF);
            }
            ar.WriteValue("9,");
            ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue(SlpCommsSerialize.CR);
            ar.WriteByteValue(SlpCommsSerialize.LF);
        }


    }

}

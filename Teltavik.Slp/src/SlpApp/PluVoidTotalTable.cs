/*
 * Stores per-scale void totals (PLU number, void quantity, void price) in six columns, talks to
 * scales to request and delete those totals, and turns their answers into rows. UNI7 scales use
 * positional messages: 74 for deletes and 2074 for requests. WMAI, UNI8, UNI9, UNI10 and WMMICRO
 * scales use message 74 with a line of field ids followed by a comma-separated data line, each
 * ending in CR LF. Received Net4 values reach columns through PLUVOIDPRODFIELDSIDLIST, and the
 * third value is stored for the next request to send back. Compact drops rows older than the
 * configured keep period by moving newer data into the lowest record slots.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public partial class PluVoidTotalTable : SlpDbTable
    {
        /// <summary>
        /// Column positions, the same as PLUVOIDTOTAL_FIELD.
        /// </summary>
        public enum FieldName
        {
            /// <summary>
            /// Each member takes its value from PLUVOIDTOTAL_FIELD, so casting a member to int
            /// gives the field index passed to GetField, SetValue and AddField.
            /// </summary>
            RECNO = PLUVOIDTOTAL_FIELD.RECORD_NO,
            READDATE = PLUVOIDTOTAL_FIELD.DATE,
            SCALEID = PLUVOIDTOTAL_FIELD.SCALE_ID,
            PLUCODE = PLUVOIDTOTAL_FIELD.PLUNO,
            VOIDQTY = PLUVOIDTOTAL_FIELD.VOIDQUANTITY,
            VOIDPRICE = PLUVOIDTOTAL_FIELD.VOIDPRICE
        }

        public PluVoidTotalTable()
        {
        }

        #region variables

        /// <summary>
        /// Matches the six AddField calls in AddTableFields.
        /// </summary>
        public override int FieldCnt
        {
            get { return 6; }
        }

        /// <summary>
        /// Equals int.MaxValue.
        /// </summary>
        public override long MaxRecNo
        {
            get { return 2147483647; }
        }

        #endregion variables

        /// <summary>
        /// Removes rows dated before the cutoff without renumbering: newer rows are copied into the
        /// old rows' slots, then the surplus rows are deleted, so surviving data keeps the lowest
        /// record numbers of each group. Returns InternalSoftError if anything throws.
        /// </summary>
        public override SlpErrCode Compact(SlpDbServerTable table)
        {
            SlpErrCode eRetCd = SlpErrCode.OK;
            try
            {
                int nDays = theApp.theSetup.m_GeneralSettings.m_nPluVoidTotalDataKeepDays;
                // With nDays = 30 the cutoff is midnight 30 days before today; rows dated before
                // it count as old, rows on or after it are kept.
                DateTime dtDate = DateTime.Now.Date - new TimeSpan(nDays, 0, 0, 0);
	            DataTable dt = table.GetDataTable();
		        SlpDbField fldRecNo = GetField( (int)FieldName.RECNO );
		        SlpDbField fldDate = GetField( (int)FieldName.READDATE );

		        // DataTable filter expression; the cutoff is written with ToShortDateString and
		        // quoted, so its format follows the current culture.
		        string strCondtn = String.Format("{0} < '{1}'", fldDate.m_sName, dtDate.ToShortDateString());
                theApp.m_EventLog.LogMessage(String.Format("[Compact {0}] Condition = {1}", table.m_sName, strCondtn));

		        string sSort = fldRecNo.m_sName + " ASC";
                DataRow[] rows1 = dt.Select(strCondtn, sSort);
		        // Nothing old means nothing changes and UpdateChanges is not called.
		        if ( rows1.Length == 0 ) return SlpErrCode.OK;		// if no records to compact, exit

		        strCondtn = String.Format("{0} >= '{1}'", fldDate.m_sName, dtDate.ToShortDateString());

		        DataRow[] rows2 = dt.Select(strCondtn, sSort);

		        int i1;
                // Copies the oldest kept rows, in record order, over the old rows, one slot per
                // row, until either list runs out.
                for (i1 = 0; i1 < rows2.Length && i1 < rows1.Length; i1++)
                {
                    foreach (SlpDbField f in m_aFields)
                    {
                        // Fields at column index 0 are not copied, so that column keeps each
                        // slot's own value.
                        if (f.m_nColumnIdx == 0) continue;

                        rows1[i1][f.m_nColumnIdx] = rows2[i1][f.m_nColumnIdx];
                    }
                }

                // Equals the smaller of the two row counts and marks where each list's leftovers
                // begin.
                int nStart2Rec = i1;

                int nTotal = 0;
                // Runs only when there are more old rows than kept rows; the old slots left over
                // are deleted.
                for (i1 = nStart2Rec; i1 < rows1.Length; i1++, nTotal++)
                {
                    rows1[i1].Delete();
                }

                // Kept rows not yet moved (from nStart2Rec on) slide down to the start of rows2,
                // whose first entries were already copied into old slots.
                int i2 = nStart2Rec;
                for (i1 = 0; i2 < rows2.Length; i1++, i2++)
                {
                    foreach (SlpDbField f in m_aFields)
                    {
                        if (f.m_nColumnIdx == 0) continue;

                        rows2[i1][f.m_nColumnIdx] = rows2[i2][f.m_nColumnIdx];
                    }
                }

                // Deletes the rows2 slots past the shifted data. Trace with 3 old and 5 kept rows:
                // 3 copied into old slots, 2 shifted down, 3 deleted. With 5 old and 2 kept: 2
                // copied, 3 old deleted, then both rows2 deleted. Either way nTotal equals the old
                // row count.
                for (; i1 < rows2.Length; i1++)
                {
                    rows2[i1].Delete();
                    nTotal++;
                }

                theApp.m_EventLog.LogMessage(String.Format("Target rows count: {0}", nTotal.ToString()));
                // Writes the edits and deletions back through the server table.
                table.UpdateChanges(false, "", 0);

                string sMsg = String.Format(ResourceManage.GetString("MsgLogCompactProdData"), m_sName);

                theApp.m_EventLog.LogMessage(sMsg);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                eRetCd = SlpErrCode.InternalSoftError;
            }
            return eRetCd;
        }

        public override void AddTableFields()
        {
            AddField("Record_No", dbType.dbInteger, (int)PluVoidTotalTable.FieldName.RECNO);
            AddField("ReadDate", dbType.dbDate, (int)PluVoidTotalTable.FieldName.READDATE);
            AddField("ScaleId", dbType.dbInteger, (int)PluVoidTotalTable.FieldName.SCALEID);
            AddField("Plu_No", dbType.dbInteger, (int)PluVoidTotalTable.FieldName.PLUCODE);
            AddField("VoidQuantity", dbType.dbInteger, (int)PluVoidTotalTable.FieldName.VOIDQTY);
            AddField("VoidPrice", dbType.dbInteger, (int)PluVoidTotalTable.FieldName.VOIDPRICE);
        }

        #region methods

        /// <summary>
        /// Only UNI7 supports this delete, sent as message 74 carrying nSendRecNo; any other model
        /// returns false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    {
                        nMsgNo = 74;
                        SerializeEmzValueDirect(ar, nSendRecNo);
                        break;
                    }
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the first request for void totals. UNI7 sends message 2074 with "0,". Net4 models
        /// send message 74 with ids 4468, 4469 and 4470 and data "0,&lt;dept&gt;,0". Other models
        /// get false.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                {
                    // ---COMMAND REQUEST--- F12
                    nMsgNo = 2074;
                    ar.WriteValue("0,");
                    break;
                }
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                
                {
                    // ---COMMAND REQUEST--- F12
                    nMsgNo = 74;
                    // fields id
                    ar.WriteValue(":4468,");
                    ar.WriteValue(":4469,");
                    ar.WriteValue(":4470");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);

                    // data
                    ar.WriteValue("0,");
                    // Department number for the scale, looked up by the scale's id.
                    ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);					
                    break;
                }
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same message as the Net4 request in GetCommandRequestData, but the third value is sDesc,
        /// normally the description that ProcessReceivedRecordNet4 stored from the previous reply.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {

            // ---COMMAND NEXT REQUEST--- F12
            nMsgNo = 74;

            // fields id
            ar.WriteValue(":4468,");
            ar.WriteValue(":4469,");
            ar.WriteValue(":4470");
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);

            // data
            ar.WriteValue("0,");
            ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);

            return true;
        }

        /// <summary>
        /// Linear search of PLUVOIDPRODFIELDSIDLIST; returns the first matching position, used
        /// directly as a field index, or -1 when the id is not listed. For example "4471" returns
        /// 4.
        /// </summary>
        private int GetFieldsIdNet4(string sFieldId)
        {
            int nRetVal = -1;
            for (int i = 0; i < PluVoidTotalTable.PLUVOIDPRODFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == PluVoidTotalTable.PLUVOIDPRODFIELDSIDLIST[i].ToString())
                {
                    nRetVal = i;
                    break;
                }
            }
            return nRetVal;
        }

        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo, 
                                                             ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode eRetCd = SlpErrCode.OK;

            nRecNo = 0;
            row = null;
            bIsNew = true;

            try
            {
                // Record number is the current row count plus one, so a table holding 10 rows
                // gives 11.
                nRecNo = dt.Rows.Count + 1;

                // create new
                row = dt.NewRow();

                // default values
                SetDefaults(row, nRecNo);


                SetValue(row, (int)FieldName.READDATE, DateTime.Now.Date);
                SetValue(row, (int)FieldName.SCALEID, ar.m_Scale.m_nId);

                // get REQUEST DESCRIPTION
                // get all values and add new in the array list

                for (int cont = 0; cont < aFieldIdList.Count; cont++)
                {
                    // Ids not in the list, such as 4468 and 4469, are skipped.
                    int nArrayIndex = this.GetFieldsIdNet4(aFieldIdList[cont].ToString());
                    if (nArrayIndex != -1)
                    {
                        // Removes escaped and plain quotes before converting; a non-numeric value
                        // throws and the method returns ScaleReceiveDataInvalid.
                        int nVal = Convert.ToInt32(aValueList[cont].ToString().Replace("\\\"", "").Replace("\"", ""));
                        SetValue(row, nArrayIndex, nVal);
                    }
                    else
                    {
                        continue;
                    }
                }

                // Needs at least three received values, otherwise the index throws and is caught
                // below.
                m_sNet4RequestDesc = aValueList[2].ToString();

                // add
                if (bIsNew)
                {
                    // bIsNew is set to true at the start, so every processed reply adds one new
                    // row.
                    dt.Rows.Add(row);
                }

                bUpdateChildren = false;
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                eRetCd = SlpErrCode.ScaleReceiveDataInvalid;
            }
            return eRetCd;
        }

        /// <summary>
        /// Net4 delete as message 74; other models return false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                {
                    nMsgNo = 74;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                }
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        #region serialize

        /// <summary>
        /// Writes the field-id line only for the first record of a delete batch; every call appends
        /// one data line naming nSendRecNo.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                ar.WriteValue(":4468,:4469,:4470");
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }

            // Data line: a leading 9, the scale's department number, then the record number to
            // delete.
            ar.WriteValue("9,");
            ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
        }

        /// <summary>
        /// Creates a fresh row numbered one past the current row count and fills its defaults, but
        /// does not add it to the table; bNew is always true.
        /// </summary>
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo, out DataRow row,
                                                 out bool bNew)
        {
            nRecNo = 0;
            row = null;
            bNew = true;

            DataTable dt = table.GetDataTable();

            nRecNo = dt.Rows.Count + 1;

            // create new
            row = dt.NewRow();

            // default values
            SetDefaults(row, nRecNo);
            return SlpErrCode.OK;
        }

        /// <summary>
        /// Only UNI7 records are parsed here; other models get OperationNotSupported.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                {
                    return SerializeScaleDataUni7(ar, row);
                }
                default:
                    break;
            }

            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// Reads or writes PLU number, void quantity and void price in that fixed order, then
        /// stamps the row with today's date and the scale id.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode eRetCd = SlpErrCode.OK;
            try
            {
                SerializeEmzValue(ar, row, (int)FieldName.PLUCODE);
                SerializeEmzValue(ar, row, (int)FieldName.VOIDQTY);
                SerializeEmzValue(ar, row, (int)FieldName.VOIDPRICE);

                SetValue(row, (int)FieldName.READDATE, DateTime.Now.Date);
                SetValue(row, (int)FieldName.SCALEID, ar.m_Scale.m_nId);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);

                // A failure while reading is reported as bad scale data; while writing, as an
                // internal error.
                if (ar.IsReading)
                {
                    eRetCd = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    eRetCd = SlpErrCode.InternalSoftError;
                }
            }
            return eRetCd;
        }

        #endregion serialize
        #endregion methods

        #region Fields
        /// <summary>
        /// The list position is the field index. The first three entries are "0000", so 4470, 4471
        /// and 4472 fall at indices 3 to 5.
        /// </summary>
        static public string[] PLUVOIDPRODFIELDSIDLIST = {"0000", "0000", "0000", 
                                                   "4470",
                                                   "4471",
                                                   "4472"};
        #endregion
    }
}

/*
 * Keeps per-scale, per-operator void totals in a six-column table and trims rows older than a
 * configured number of days. UNI7 scales use fixed messages: GetReceiveRow creates an unattached
 * row and ProcessReceivedRecord fills it in field order. The networked models (WMAI, UNI8, UNI9,
 * UNI10, WMMICRO) exchange text lines made of a field-id header and a comma-separated data line.
 * ProcessReceivedRecordNet4 maps each received field id to a column through
 * OPVOIDPRODFIELDSIDLIST. Compact copies the values of kept rows into the lowest record numbers
 * and deletes the surplus rows.
 */
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using System;
using System.Collections;
using System.Data;

namespace Teltavik.Slp.SlpApp
{
    [Serializable()]

    public class OperatorVoidTotalTable : SlpDbTable
    {
        #region Internal Constants

        /// <summary>
        /// Column indexes; each one matches a position in OPVOIDPRODFIELDSIDLIST and the third
        /// argument passed to AddField in AddTableFields.
        /// </summary>
        private const int RecordNo = 0;
        private const int ReadDate = 1;
        private const int ScaleId = 2;
        private const int OperatorNo = 3;
        private const int VoidQuantity = 4;
        private const int VoidPrice = 5;

        /// <summary>
        /// Position i holds the network field id for column constant i. FieldCnt reports this
        /// array's length, and GetFieldsIdNet4 searches it to turn a received id into a column.
        /// </summary>
        public static string[] OPVOIDPRODFIELDSIDLIST ={ "0000",                //Record No
                                               "0000",          //ReadDate
                                               "0000",          //ScaleID
                                               "4465",          //OperatorNo
                                               "4466",          //VoidQuantity
                                               "4467" };        //VoidPrice

        #endregion
        #region Constructors

        //---------------------------------------------------------------
        public OperatorVoidTotalTable()
        //---------------------------------------------------------------
        {
        }
        #endregion
        #region Public Properties      
        //---------------------------------------------------------------
        public override int FieldCnt
        //---------------------------------------------------------------
        {
            get
            {
                // Six, one for each entry in OPVOIDPRODFIELDSIDLIST.
                return OPVOIDPRODFIELDSIDLIST.Length;
            }
        }
        #endregion

        #region Public Methods
        //---------------------------------------------------------------
        public override long MaxRecNo
        //---------------------------------------------------------------
        {
            get
            {
                // int.MaxValue widened to long, so the record number has no smaller limit here.
                return int.MaxValue;
            }
        }
        /// <summary>
        /// Deletes the records older than the configured keep days.
        /// </summary>
        /// <param name="table">Table Name</param>
        public override SlpErrCode Compact(SlpDbServerTable table)
        {
            SlpErrCode err = SlpErrCode.OK;
            try
            {
                // With 7 keep days, the cutoff is midnight seven days before today, because
                // DateTime.Now.Date drops the time of day.
                int nKeepDays = theApp.theSetup.m_GeneralSettings.m_nOperatorVoidTotalDataKeepDays;

                DateTime dtDelDate = DateTime.Now.Date - new TimeSpan(nKeepDays, 0, 0, 0);

                int nFirstRow = 0;

                DataTable tmpTbl = table.GetDataTable();

                SlpDbField ReadDateField = GetField(ReadDate);

                SlpDbField IdField = GetField(RecordNo);

                // The cutoff is written into the filter with ToShortDateString, so its text
                // follows the current culture's short date format.
                String strDelFilter = string.Format("{0} < '{1}'", ReadDateField.m_sName, dtDelDate.ToShortDateString());

                theApp.m_EventLog.LogMessage(string.Format("[Compact {0}] Condition = {1}", table.m_sName, strDelFilter));

                //delete oldest entry

                String strKeepSort = IdField.m_sName + " ASC";

                // Rows older than the cutoff, sorted by record number ascending; these are the
                // record slots that get reused or removed.
                DataRow[] deleteRows = tmpTbl.Select(strDelFilter, strKeepSort);

                //nothing to delete 

                if (deleteRows.Length == 0)
                {
                    // If no row is old enough, the method returns without changing the table or
                    // calling UpdateChanges.
                    return SlpErrCode.OK;
                }

                String strKeepFilter = string.Format("{0} >= '{1}'", ReadDateField.m_sName, dtDelDate.ToShortDateString());

                // Rows on or after the cutoff, in the same record-number order, so the kept data
                // keeps its relative order.
                DataRow[] staySortRows = tmpTbl.Select(strKeepFilter, strKeepSort);

                //transfer from top to keep row values up to the last keep 
                for (nFirstRow = 0; nFirstRow < staySortRows.Length && nFirstRow < deleteRows.Length; nFirstRow++)
                {
                    // Copies every column except index 0, so each row keeps its own Record_No
                    // while taking a kept row's data. Example: old records 1-3 and kept records
                    // 4-8, so records 1-3 receive the data of 4-6.
                    foreach (SlpDbField field in m_aFields)
                    {
                        if (field.m_nColumnIdx != 0)
                        {
                            deleteRows[nFirstRow][field.m_nColumnIdx] = staySortRows[nFirstRow][field.m_nColumnIdx];
                        }
                    }
                }

                // Equals the smaller of the old and kept counts, which is the number of old slots
                // already refilled.
                int nFirstDelRow = nFirstRow;
                int nDelCount = 0;

                //delete remaining deleted rows
                for (nFirstRow = nFirstDelRow; nFirstRow < deleteRows.Length; nFirstRow++)
                {
                    // Old rows beyond the kept count have no data to receive and are deleted. In
                    // the 3-old/5-kept example, none are deleted here.
                    deleteRows[nFirstRow].Delete();
                    nDelCount++;
                }

                // Resumes with the first kept row whose data has not yet been moved into an old
                // slot.
                nFirstRow = nFirstDelRow;

                int i = 0;

                //start from the first keep row value
                while (nFirstRow < staySortRows.Length)
                {
                    //transfer values to top deleted entries
                    foreach (SlpDbField field in m_aFields)
                    {
                        if (field.m_nColumnIdx != 0)
                        {
                            // Shifts the remaining kept data to the front of the kept rows. In the
                            // example, records 4 and 5 receive the data of 7 and 8.
                            staySortRows[i][field.m_nColumnIdx] = staySortRows[nFirstRow][field.m_nColumnIdx];
                        }
                    }
                    nFirstRow++;
                    i++;
                }


                //delete last remaining rows 
                for (; i < staySortRows.Length; i++)
                {
                    // Deletes the kept rows whose data now lives in lower record numbers. In the
                    // example, records 6-8 go, giving 3 deletions. In every case the total deleted
                    // equals the number of old rows.
                    staySortRows[i].Delete();
                    nDelCount++;
                }

                theApp.m_EventLog.LogMessage(string.Format("Target rows count: {0}",nDelCount.ToString()));

                // Writes the edited and deleted rows back through the server table; until this
                // call the changes exist only in the DataTable.
                table.UpdateChanges(false, "",0);

                string sMsg = string.Format(ResourceManage.GetString("MsgLogCompactProdData"), m_sName);

                theApp.m_EventLog.LogMessage(sMsg);
            }

            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);

                // Any failure is logged and reported as InternalSoftError. Edits made to the
                // DataTable before the failure are not undone here.
                err = SlpErrCode.InternalSoftError;
            }

            return err;
        }
        //---------------------------------------------------------------
        public override void AddTableFields()
        //---------------------------------------------------------------
        {
            // The third argument binds each named column to the index constant used by GetField
            // and SetValue.
            AddField("Record_No", dbType.dbInteger, RecordNo);
            AddField("ReadDate", dbType.dbDate, ReadDate);
            AddField("ScaleId", dbType.dbInteger, ScaleId);
            AddField("OperatorNo", dbType.dbInteger, OperatorNo);
            AddField("VoidQuantity", dbType.dbInteger, VoidQuantity);
            AddField("VoidPrice", dbType.dbInteger, VoidPrice);
        }
        //---------------------------------------------------------------
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        //---------------------------------------------------------------
        {
            // Only UNI7 is handled here, with message 73 and the record number serialized
            // directly. Every other model returns false with nMsgNo left at 0.
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 73;

                    SerializeEmzValueDirect(ar, nSendRecNo);
                    break;
                default:
                    return false;
            }
            return true;
        }
   
        //---------------------------------------------------------------
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        //---------------------------------------------------------------
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    // UNI7 requests use message 2073 and carry only a data count of zero.
                    nMsgNo = 2073;
                    ar.WriteValue("0,"); //Data Count
                    break;

                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    // Networked models send a header line of field ids ending in CRLF, then the
                    // data line "0,<dept>,0" ending in CRLF.
                    nMsgNo = 73;
                    //data description

                    ar.WriteValue(":4463,");
                    ar.WriteValue(":4464,");
                    ar.WriteValue(":4465");
                   
                    ar.WriteByteValue(0x0d);
                    ar.WriteByteValue(0x0a);

                    ar.WriteValue("0,"); //Data Count

                    // The department number comes from GetNet4DeptNo for this scale's id.
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");

                    ar.WriteValue("0"); 

                    ar.WriteByteValue(0x0d);
                    ar.WriteByteValue(0x0a);
                    break;
                default:
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// Command send to scale by each record on Scale totalizer networking
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            // Builds the same header and data line as the networked branch of
            // GetCommandRequestData, except that the last value is sDesc instead of "0".
            nMsgNo = 73;

            //data description
            ar.WriteValue(":4463,");
            ar.WriteValue(":4464,");
            ar.WriteValue(":4465");
            ar.WriteByteValue(0x0d);
            ar.WriteByteValue(0x0a);

            ar.WriteValue("0,"); //Data Count

            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");

            ar.WriteValue(sDesc);

            ar.WriteByteValue(0x0d);
            ar.WriteByteValue(0x0a);

            return true;
        }

        /// <summary>
        /// A linear search that returns the first matching index, or -1 if the id is absent.
        /// Because the first three entries share one id, that id always resolves to index 0.
        /// </summary>
        private int GetFieldsIdNet4(string sFieldId)
        {
            int nRetInd = -1;

            for (int i = 0; i < OPVOIDPRODFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == OPVOIDPRODFIELDSIDLIST[i].ToString())
                {
                    nRetInd = i;
                    break;
                }
            }

            return nRetInd;
        }

        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList,ArrayList aValueList, out DataRow row, out long nRecNo, 
                                                        ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode err = SlpErrCode.OK;

            nRecNo = 0;
            row = null;
            bIsNew = true;

            try
            {
                // The new record number is the current row count plus one; with 12 rows the new
                // record is 13.
                nRecNo = dt.Rows.Count + 1;
                row = dt.NewRow();
                SetDefaults(row, nRecNo);
                // ReadDate and ScaleId are set locally rather than taken from the received values.
                SetValue(row, ReadDate, DateTime.Now.Date);
                SetValue(row, ScaleId, ar.m_Scale.m_nId);

                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    //quote is removed on aValueList[i]
                    int val = GetFieldsIdNet4(aFieldIdList[i].ToString());

                    // Field ids not in OPVOIDPRODFIELDSIDLIST are skipped, so unknown fields cause
                    // no failure.
                    if (val != -1)
                    {
                        // Removes escaped and plain double quotes before conversion, so a value of
                        // "25" in quotes becomes 25. Non-numeric text throws and is reported as
                        // ScaleReceiveDataInvalid.
                        int nValue = Convert.ToInt32(aValueList[i].ToString().Replace("\\\"","").Replace("\"",""));

                        SetValue(row, val, nValue);
                    }
                }

                // Takes the third received value whatever its field id. With fewer than three
                // values this throws, and the row is not added.
                m_sNet4RequestDesc = aValueList[2].ToString();

                // bIsNew is set to true at the start of this method, so the row is always
                // appended.
                if (bIsNew)
                {
                    dt.Rows.Add(row);
                }

                // The caller is told that no child data needs updating.
                bUpdateChildren = false;
            }

            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);

                err = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return err;
        }   
        /// <summary>
        /// Only the networked models build delete data; all others get nMsgNo 0 and false.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 73;

                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Serializes delete command data
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="nSendRecNo"></param>
        /// <param name="bFirst"></param>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            // The header line is written only for the first delete, so a batch of deletes shares
            // one header.
            if (bFirst)
            {
                ar.WriteValue(":4463,:4464,:4465");


                ar.WriteByteValue(0x0d);
                ar.WriteByteValue(0x0a);
            }
            // Command 9, then department and record number. Department 2 and record 15 give
            // "9,2,15" followed by CRLF.
            ar.WriteValue("9,"); //Command as DELETE

            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
             
            ar.WriteValue(nSendRecNo.ToString());

            ar.WriteByteValue(0x0d);
            ar.WriteByteValue(0x0a);
        }
    
        //----------------------------------------------------------------------
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table,
        byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
        //----------------------------------------------------------------------
        {
            nRecNo = 0;
            row = null;
            bNew = true;

            DataTable dt = table.GetDataTable();

            // Numbered like ProcessReceivedRecordNet4, but the row is returned without being added
            // to the table.
            nRecNo = dt.Rows.Count + 1;
            row = dt.NewRow();
            SetDefaults(row, nRecNo);

            return SlpErrCode.OK;
        }
        //---------------------------------------------------------------
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        //---------------------------------------------------------------
        {
            // Only UNI7 records are parsed; every other model gets OperationNotSupported.
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    return SerializeScaleDataUni7(ar, row);

                default:
                    break;
            }

            return SlpErrCode.OperationNotSupported;
        }
        //---------------------------------------------------------------
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        //---------------------------------------------------------------
        {
            SlpErrCode err = SlpErrCode.OK;
            try
            {  
                // The three calls must stay in this order because it is the order of the values in
                // the message.
                SerializeEmzValue(ar, row, OperatorNo);

                //Emz.ValueQuantity
                SerializeEmzValue(ar, row, VoidQuantity);

                //Emz.ValuePrice
                SerializeEmzValue(ar, row, VoidPrice);
                
                // The date and scale id are set after the serialized values, from the current date
                // and the scale object.
                SetValue(row, ReadDate, DateTime.Now.Date);

                SetValue(row, ScaleId, ar.m_Scale.m_nId);
                
            }

            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);

                // Failures while reading a scale message are reported as invalid received data;
                // failures while writing are internal errors.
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
        #endregion
        #region Private Methods

        #endregion
    }
}

/*
 * Defines a two-column scale table, keyed by menu number and holding a protect flag, and converts
 * its rows to and from scale messages. UNI7 scales move the two fields through SerializeEmzValue
 * calls, and that one routine both writes outgoing records and reads incoming ones. The WMAI,
 * UNI8, UNI9, UNI10 and WMMICRO models exchange lines that end in bytes 13 and 10: a header line
 * of colon-prefixed field ids comes first, then data lines that start with an operation value and
 * the department number from GetNet4DeptNo. For incoming lines, ProcessReceivedRecordNet4 matches
 * the menu number against a DataTable. It then edits the existing row, edits a copy of it in
 * compare mode, or builds a new row from defaults.
 */
using System;
using System.Data;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class TableMenuProtectedPas : SlpDbTable
    {
        #region ' Define
        /// <summary>
        /// Used as MaxRecNo, so record numbers, which here are menu numbers, run up to 9999.
        /// </summary>
        public const int nMaxMenuNo = 9999;
        #endregion

        #region ' Constructors
        public TableMenuProtectedPas() :
            base()
        {
        }
        #endregion

        #region ' Properties
        public override int FieldCnt
        {
            // Matches the two AddField calls in AddTableFields; the field indexes 0 and 1 used by
            // every serializer below refer to that order.
            get { return 2; }
        }
        public override long MaxRecNo
        {
            get { return nMaxMenuNo; }
        }
        #endregion

        #region ' Methods
        public override void AddTableFields()
        {
            AddField("Menu_No", dbType.dbInteger, 0);			// NOTE: ANY params must be added in same order as Field Dictionary
            AddField("Protect_flag", dbType.dbByte, 1);			// NOTE: ANY params must be added in same order as Field Dictionary
        }

        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            // Only UNI7 builds send data here; every other model returns false with nMsgNo left at
            // 0, and the Net4 models are handled by GetScaleSendDataNet4.
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 0x42F;
                    return (this.SerializeScaleDataUni7(ar, row) ==  SlpErrCode.OK);
            }

            return false;
        }

        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar,
                                                      DataRow row)
        {
            // The same two calls write fields 0 and 1 when sending and fill them when receiving,
            // so ar.IsReading only decides which error code a failure reports. Any exception is
            // logged rather than rethrown.
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                SerializeEmzValue(ar, row, 0);   // Menu No
                SerializeEmzValue(ar, row, 1);   // Protect flag
            }
            catch (System.Exception e)
            {
                theApp.m_EventLog.LogException(e);

                if (ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        public override SlpErrCode ReadReceiveRecNo(SlpScale scale,
                                                    SlpDbServerTable table,
                                                    byte[] aRcvData, out long nRecNo)
        {
            // UNI7 defers to the base reader. Any other model leaves nRecNo at 0, and the result
            // then depends only on whether IsValidRecNo accepts 0.
            nRecNo = 0;
            if (scale.m_nModel == SlpScaleModel.UNI7)
                return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);

            if (IsValidRecNo(nRecNo))
            {
                return SlpErrCode.OK;
            }
            else
            {
                return SlpErrCode.ScaleReceiveDataInvalid;
            }
        }

        public override bool GetScaleDeleteData(SlpCommsSerialize ar,
                                                int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    // The UNI7 delete message carries nothing but the record number, which is the
                    // menu number.
                    nMsgNo = 0x47;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;
            }

            return false;
        }

        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar,
           DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            // UNI7 receiving reuses the send serializer with ar in reading mode, which fills row
            // directly; bUpdateChildren is left unchanged.
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    return SerializeScaleDataUni7(ar, row);
            }
            return SlpErrCode.OperationNotSupported;
        }


        public override bool GetCommandRequestData(SlpCommsSerialize ar,
                                                  SlpScaleCmd cmd, out int nMsgNo)

        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 0x817;
                    // The UNI7 request carries only a record count of 0.
                    ar.WriteValue("0,");       // No of record
                    break;


                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 0x47;
                    // Net4 request: the header line names the three field ids, and the data line
                    // "0,<dept>,0" follows, each line closed by bytes 13 and 10.
                    ar.WriteValue(":4055,"); // menu menuNo  // no of record receive option
                    ar.WriteValue(":4056,");  // protect flag
                    ar.WriteValue(":4057");  //  Barcode No 
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);

                    ar.WriteValue("0,");                 // No of record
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


        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar,
                                                       SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            // Builds the same two lines as the Net4 branch of GetCommandRequestData, but sDesc
            // takes the place of the final 0. It does no model check and always returns true.
            nMsgNo = 0x47;
            ar.WriteValue(":4055,"); // menu menuNo  // no of record receive option
            ar.WriteValue(":4056,");  // protect flag
            ar.WriteValue(":4057");  //  Barcode No 
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);

            ar.WriteValue("0,");                 // No of record
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }

        private int GetFieldsIdNet4(string sFieldId)
        {
            // Only "4057" and "4058" map to columns, to Menu_No (0) and Protect_flag (1); any
            // other id returns -1 and its value is ignored.
            int nFieldNo = -1;
            switch (sFieldId)
            {
                case "4057": nFieldNo = 0; break;
                case "4058": nFieldNo = 1; break;
                default: break;
            }
            return nFieldNo;
        }
        // 4057,4058  ---> 0,1
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar,
                                                            DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo,
                                                             ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            nRecNo = 0;
            row = null;

            try
            {
                // The first pass only finds the key, because the row lookup needs the menu number
                // before any value can be stored. It stops at the first "4057" entry, and nRecNo
                // stays 0 if none is present. A non-numeric value makes Convert.ToInt64 throw,
                // which ends in ScaleReceiveDataInvalid.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nFieldIndex = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nFieldIndex != -1)
                    {
                        if (nFieldIndex == 0)
                        {
                            nRecNo = Convert.ToInt64(aValueList[i].ToString());
                            break;
                        }
                    }
                }
                // Check existing row or not
                DataRow[] rows = dt.Select("Menu_No = " + nRecNo.ToString());

                // Only the first matching row is used if the filter returns several.
                if (rows.Length != 0)
                {
                    if (bCompare)
                    {
                        // If the row already exists then make a copy before updating it
                        DataRow tem = dt.NewRow();
                        // Defaults are set first and the stored values are copied over them. The
                        // second loop then overwrites only the received fields, so the detached
                        // copy reflects the merged record while the row in dt stays untouched.
                        this.SetDefaults(tem, nRecNo);
                        SlpDbServerTable.CopyRowData(tem, rows[0]); //1.0.2.764: copy original data from record
                        row = tem;
                    }
                    else
                    {
                        // Without compare mode the stored row itself is edited in place.
                        row = rows[0];
                    }
                }
                else
                {
                    row = dt.NewRow();          // New Row. not found in old(orignal) copy 
                    this.SetDefaults(row, nRecNo); // even if its a copy.. we will set defauld for not found 
                    // bIsNew is only ever set to true here, never cleared, so its incoming value
                    // carries through for existing rows.
                    bIsNew = true;
                }

                // The second pass writes every recognised field, Menu_No included, into whichever
                // row was chosen.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nFieldIndex = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nFieldIndex != -1)
                    {
                        string sValue = aValueList[i].ToString();
                        // Escaped quotes are removed before bare ones, so a received \"12\"
                        // becomes 12; reversing the order would leave the backslashes behind.
                        sValue = sValue.Replace("\\\"", "");
                        sValue = sValue.Replace("\"", "");

                        this.SetValue(row, nFieldIndex, sValue);
                    }
                }
                // The third received value is kept whatever its field id. With fewer than three
                // values, the index throws and the whole record reports ScaleReceiveDataInvalid.
                m_sNet4RequestDesc = aValueList[2].ToString();

                //Now the row contains compared/updated/new record that will included
                if (bIsNew && !bCompare)
                {
                    // Only new rows outside compare mode join dt. In compare mode, new rows and
                    // copies stay detached and reach the caller only through row.
                    dt.Rows.Add(row);
                }
                bUpdateChildren = false;                      /// we dont have chiledren  
            }
            catch (System.Exception e)
            {
                theApp.m_EventLog.LogException(e);
                nErr = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return nErr;
        }

        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                    // The same five models are accepted here as in GetScaleDeleteDataNet4 and the
                    // Net4 branch of GetCommandRequestData.
                    nMsgNo = 0x47;
                    SerializeScaleDataNet4(ar, row, nScaleId);
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }



        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar,
                                                      DataRow row, int nScaleId)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                // The data line is written as 1, the department, field 0 and field 1, then bytes
                // 13 and 10; the delete line in SerializeNetDeleteData starts with 9 instead.
                SerializeEmzValueDirect(ar, 1);

                // The department comes from nScaleId here rather than from ar.m_Scale as in the
                // request and delete builders.
                int nDept = GetNet4DeptNo(nScaleId);

                SerializeEmzValueDirect(ar, nDept);   // Dept


                SerializeEmzValue(ar, row, 0);   // Menu No                        
                SerializeEmzValue(ar, row, 1);   // Protect flag                          

                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            catch (System.Exception e)
            {
                theApp.m_EventLog.LogException(e);

                if (ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            // Writes the field-id header for sending. Only 4057 and 4058, the two ids
            // GetFieldsIdNet4 maps to columns, pass bIncFlag as true.
            SerializeFieldId(ar, "4055", false);
            SerializeFieldId(ar, "4056", false);
            SerializeFieldId(ar, "4057", true);
            SerializeFieldId(ar, "4058", true);

            ar.WriteByteValue(13);
            ar.WriteByteValue(10);

            return true;
        }

        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, Boolean bIncFlag)
        {
            // Always passes 0 as the last argument to SerializeFieldsId.
            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar,
                                                      int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            // nMsgNo is assigned on both branches because it is an out parameter with no default
            // set earlier in this method.
            switch (ar.Model)
            {
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                    nMsgNo = 0x47;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                default:
                    nMsgNo = 0;
                    return false;

            }
            return true;
        }

        public void SerializeNetDeleteData(SlpCommsSerialize ar,
                                                      int nSendRecNo, bool bFirst)
        {
            // 9,<Dept>,<Record No>
            // Means delete the given record.

            if (bFirst)
            {
                // The header line is written only once, before the first delete of a batch. For
                // example, with bFirst true, department 3 and record 12, the output is
                // ":4055,:4056,:4057", bytes 13 and 10, then "9,3,12", bytes 13 and 10.
                ar.WriteValue(":" + "4055");
                ar.WriteValue(",");
                ar.WriteValue(":" + "4056");
                ar.WriteValue(",");
                ar.WriteValue(":" + "4057");

                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }

            ar.WriteValue("9" + ",");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString());

            ar.WriteByteValue(13);
            ar.WriteByteValue(10);

        }

        #endregion
    }
}

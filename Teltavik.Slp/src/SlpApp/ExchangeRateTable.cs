/*
 * Keeps a single exchange rate record, with integer columns for the rate and its decimal position,
 * and turns it into the text messages sent to the five YAMATO_MODEL scale types over the Net4
 * path. A send is two parts: GetSendFieldsIdNet4 writes the field-id line, and
 * GetScaleSendDataNet4 writes the data line through SerializeScaleDataNet4. Deletes go through
 * GetScaleDeleteDataNet4 and SerializeNetDeleteData. Every line written here ends with a carriage
 * return and line feed byte pair. The non-Net4 send, delete, receive and record-processing
 * overrides produce no data. They return false, zero record numbers or error codes instead.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /////////////////////////////////////////////////////////////////////////////////////////////

    [Serializable]
    public class ExchangeRateTable : SlpDbTable
    {
        public ExchangeRateTable():base()
        {
        }

        /// <summary>
        /// Column count comes from the end marker of EXCHANGERATE_FIELDS, so it follows that enum
        /// when members are added before the marker.
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return (int)EXCHANGERATE_FIELDS.EXCHANGERATE_FIELDS_END;
            }
        }

        /// <summary>
        /// MinRecNo and MaxRecNo are both 1, so record number 1 is the only valid one and the table
        /// holds one row.
        /// </summary>
        public override long MaxRecNo
        {
            get
            {
                return 1;
            }
        }

        public override int MinRecNo
        {
            get
            {
                return 1;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////

        public override void AddTableFields()
        {
            // Each column is registered under its EXCHANGERATE_FIELDS index.
            // SerializeScaleDataNet4 reads the rate and decimal position back by those same
            // indexes, so these calls and the enum must stay in step.
            AddField("RecNo", dbType.dbInteger, (int)EXCHANGERATE_FIELDS.REC_NO);
            AddField("ExchangeRate", dbType.dbInteger, (int)EXCHANGERATE_FIELDS.EXCHANGERATE);
            AddField("DecimalPosition", dbType.dbInteger, (int)EXCHANGERATE_FIELDS.DECIMALPOSITION);
        }

        /////////////////////////////////////////////////////////////////////////////////////////////

        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            // Incoming data is never accepted for this table: the record number is reported as 0
            // and the data as invalid.
            nRecNo = 0;

            return SlpErrCode.ScaleReceiveDataInvalid;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////

        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            // The non-Net4 send path builds nothing here. nMsgNo stays 0, and false tells the
            // caller no message was produced.
            nMsgNo = 0;

            return false;
        }

        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            // The non-Net4 delete path is refused in the same way as the send path above.
            nMsgNo = 0;

            return false;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////

        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            // nMsgNo starts at 0 so that a model outside the list returns 0 together with false.
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.YAMATO_MODEL_1:
                case SlpScaleModel.YAMATO_MODEL_2:
                case SlpScaleModel.YAMATO_MODEL_3:
                case SlpScaleModel.YAMATO_MODEL_4:
                case SlpScaleModel.YAMATO_MODEL_5:
                    // For the listed models the request is message 34, made of two lines:
                    // ":12001,:13001," and then "0,<GetNet4DeptNo value>,0". For example, a
                    // GetNet4DeptNo value of 7 gives the second line "0,7,0".
                    nMsgNo = 34;
                    ar.WriteValue(":12001,");                        // 1
                    ar.WriteValue(":13001,");                        // 2
                    ar.WriteByteValue(0x0D);                         // 3
                    ar.WriteByteValue(0x0A);                         // 4
                    ar.WriteValue("0,");                             // 5
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");              // 6
                    ar.WriteValue("0");                              // 7
                    ar.WriteByteValue(0x0D);                         // 8
                    ar.WriteByteValue(0x0A);                         // 9
                    break;


                // Any other model gets no request bytes and false.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same two-line layout as GetCommandRequestData, but with no model check and with
        /// sDesc in place of the final 0. With sDesc "X" and a GetNet4DeptNo value of 7, the second
        /// line is "0,7,X".
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = 34;
            ar.WriteValue(":12001,");                        // 1
            ar.WriteValue(":13001,");                        // 2
            ar.WriteByteValue(0x0D);                         // 3
            ar.WriteByteValue(0x0A);                         // 4
            ar.WriteValue("0,");                             // 5
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");              // 6
            // sDesc is written as given, with nothing added before the closing CR LF.
            ar.WriteValue(sDesc);                            // 7
            ar.WriteByteValue(0x0D);                         // 8
            ar.WriteByteValue(0x0A);                         // 9

            return true;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////

        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            // Records received on the non-Net4 path are not processed for this table.
            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// Returns -1 for every field id string.
        /// </summary>
        private int GetFieldsIdNet4(string sFieldId)
        {
            return -1;
        }

        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo,
                                                            ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            // Net4 receive is refused too. The out parameters are set to 0 and null because C#
            // requires them to be assigned before returning.
            nRecNo = 0;
            row = null;
            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// Reports no field index as a string value.
        /// </summary>
        private bool IsStringValue(int nfieldId)
        {
            return false;
        }

        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            nMsgNo = 0;
            // Uses the same model gate as GetCommandRequestData. The five YAMATO models get
            // message 34 and one data line for row. Other models get nothing written, nMsgNo 0 and
            // false.
            switch (ar.Model)
            {
                case SlpScaleModel.YAMATO_MODEL_1:
                case SlpScaleModel.YAMATO_MODEL_2:
                case SlpScaleModel.YAMATO_MODEL_3:
                case SlpScaleModel.YAMATO_MODEL_4:
                case SlpScaleModel.YAMATO_MODEL_5:
                    nMsgNo = 34;
                    SerializeScaleDataNet4(ar, row, nScaleId);
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes four values and then CR LF: the constant 1, the GetNet4DeptNo value for nScaleId,
        /// the exchange rate and the decimal position. These match, in count and order, the four
        /// ids written by GetSendFieldsIdNet4.
        /// </summary>
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode rc = SlpErrCode.OK;
            try
            {

                int nValue;
                nValue = 1;
                SerializeEmzValueDirect(ar, nValue);

                int nDeptNo;
                nDeptNo = GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nDeptNo);

                // Both columns are read from row by their EXCHANGERATE_FIELDS index.
                SerializeEmzValue(ar, row, (int)EXCHANGERATE_FIELDS.EXCHANGERATE);
                SerializeEmzValue(ar, row, (int)EXCHANGERATE_FIELDS.DECIMALPOSITION);
                ar.WriteByteValue(0x0D);
                ar.WriteByteValue(0x0A);


            }
            catch (Exception e)
            {
                // Failures are logged and then mapped by direction: ScaleReceiveDataInvalid when
                // ar is reading, InternalSoftError when it is writing. Anything already written to
                // ar before the exception stays there.
                theApp.m_EventLog.LogException(e);

                if (ar.IsReading)
                {
                    rc = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    rc = SlpErrCode.InternalSoftError;
                }
            }
            return rc;
        }

        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {

            // Writes the field-id line: 12001 and 13001 with the flag false, 13051 and 13052 with
            // it true. This method always returns true.
            SerializeFieldId(ar, "12001", false);
            SerializeFieldId(ar, "13001", false);
            SerializeFieldId(ar, "13051", true);
            SerializeFieldId(ar, "13052", true);

            ar.WriteByteValue(0x0D);
            ar.WriteByteValue(0x0A);


            return true;
        }

        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            // Forwards to SerializeFieldsId with 0 as the last argument.
            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        /////////////////////////////////////////////////////////////////////////////////////////////

        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            // Same model gate as GetScaleSendDataNet4. nMsgNo is assigned on both branches because
            // it is an out parameter.
            switch (ar.Model)
            {
                case SlpScaleModel.YAMATO_MODEL_1:
                case SlpScaleModel.YAMATO_MODEL_2:
                case SlpScaleModel.YAMATO_MODEL_3:
                case SlpScaleModel.YAMATO_MODEL_4:
                case SlpScaleModel.YAMATO_MODEL_5:
                    nMsgNo = 34;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////

        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            // Only the call with bFirst set writes the ":12001,:13001" line. A run of calls with
            // bFirst set on the first one only therefore writes that line once, followed by one
            // delete line per call.
            if (bFirst)
            {
                ar.WriteValue(":12001,:13001");
                ar.WriteByteValue(0x0D);
                ar.WriteByteValue(0x0A);
            }
            // Each delete line is "9,<GetNet4DeptNo value>,<nSendRecNo>", taking the scale from
            // ar.m_Scale.m_nId. A value of 3 and record 1 give "9,3,1" and then CR LF.
            ar.WriteValue("9,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue(0x0D);
            ar.WriteByteValue(0x0A);
        }

        /////////////////////////////////////////////////////////////////////////////////////////////



    }
}

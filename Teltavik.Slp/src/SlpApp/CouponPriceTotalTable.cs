/*
 * Keeps a per-scale log of coupon sales totals, one row per received record with read date, scale
 * id, coupon number, quantity and price. UNI7 scales use positional records, read and written by
 * SerializeScaleDataUni7. UNI8, UNI9, UNI10, WMAI and WMMICRO use text requests: a header line of
 * field IDs, then a command line. Their answers come back as field-ID/value lists that
 * ProcessReceivedRecordNet4 maps to columns through COUPONPRICETOTALFIELDSIDLIST. Every received
 * record becomes a new row numbered after the current row count and stamped with today's date and
 * the sending scale's id. Deletes are sent per record number.
 */
using System;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

using System.Data;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class CouponPriceTotalTable : SlpDbTable
    {
        /// <summary>
        /// Position i holds the scale field ID for column i, and GetFieldsIdNet4 returns the first
        /// matching position. The first three entries pad Record_No, ReadDate and ScaleId, which
        /// are filled locally, so IDs 4418, 4419 and 4420 land in CouponNo, Quantity and Price
        /// (indexes 3 to 5).
        /// </summary>
        public static string[] COUPONPRICETOTALFIELDSIDLIST = {"0000", "0000", "0000", "4418", "4419", "4420"};

        public CouponPriceTotalTable() : base()
        {
        }

        /// <summary>
        /// Must equal the number of AddField calls below: six columns, indexes 0 to 5.
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return 6;
            }
        }
        /// <summary>
        /// Received rows are numbered Rows.Count + 1, so the only ceiling is the largest int.
        /// </summary>
        public override long MaxRecNo
        {
            get
            {
                return (Int32.MaxValue);
            }
        }

        public override void AddTableFields()
        {
            //-- CouponPriceTotal

            AddField("Record_No", dbType.dbInteger, 0);
            // The scale does not send ReadDate or ScaleId; both receive paths set them to today's
            // date and the sending scale's id.
            AddField("ReadDate", dbType.dbDate, 1);
            AddField("ScaleId", dbType.dbInteger, 2);

            AddField("CouponNo", dbType.dbInteger, 3);        // The sold Coupon's Coupon-No
            AddField("Quantity", dbType.dbInteger, 4);        // Total Quantity sold of this Coupon
            AddField("Price", dbType.dbInteger, 5);
        }

        /// <summary>
        /// Only UNI7 has a delete here: message 98 carrying the record number itself. Any other
        /// model gets false and message 0.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.UNI7)       // default scale model supported
            {
                nMsgNo = 98;
                SerializeEmzValueDirect(ar, nSendRecNo);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the read request. UNI7 gets message 2098 with the single argument "0,". The
        /// listed Net4 models get message 98 as two CR LF-terminated lines: the field-ID header,
        /// then command 0, the department number and a description of "0". Other models return
        /// false with message 0.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 2098;      // Send-Cmd Coupon Price Total
                    ar.WriteValue("0,");
                    break;
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 98;
                    ar.WriteValue(":4416,");
                    ar.WriteValue(":4417,");
                    ar.WriteValue(":4418");
                    ar.WriteByteValue(13);     // CR, LF
                    ar.WriteByteValue(10);
                    ar.WriteValue("0,");
                    // For a scale whose department number is 3, the second line reads "0,3,0"
                    // followed by CR LF.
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
        /// Writes the same two lines as the Net4 branch of GetCommandRequestData, but with sDesc as
        /// the last value. The model is not checked, so this always writes, sets message 98 and
        /// returns true.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = 98;
            ar.WriteValue(":4416,");
            ar.WriteValue(":4417,");
            ar.WriteValue(":4418");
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
        /// Ignores aRcvData and always reports a new row. The row number is the current row count
        /// plus one, so five rows give 6. SetDefaults fills the row, but the row is not added to
        /// the table here.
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

        /// <summary>
        /// Only UNI7 records are decoded; other models return OperationNotSupported without
        /// touching row.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            if (ar.Model == SlpScaleModel.UNI7)       // default scale model supported
            {
                return SerializeScaleDataUni7 (ar, row);
            }
            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// Serializes CouponNo, Quantity and Price in this order, which fixes the record layout. It
        /// then stamps today's date without time and the scale id over whatever those columns held.
        /// An exception is logged and becomes ScaleReceiveDataInvalid while reading or
        /// InternalSoftError while writing.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode ErrCode = SlpErrCode.OK;
            try
            {
                SerializeEmzValue(ar, row, 3);  // CouponNo
                SerializeEmzValue(ar, row, 4);
                SerializeEmzValue(ar, row, 5);

                // additional fields
                SetValue(row, 1, System.DateTime.Now.Date);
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
            // Linear search that stops at the first match. -1 means the ID is not a column of this
            // table, and the caller skips such values.
            int ret = -1;// invalid value
            for (int i = 0; i < CouponPriceTotalTable.COUPONPRICETOTALFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == CouponPriceTotalTable.COUPONPRICETOTALFIELDSIDLIST[i].ToString())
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
            // Pairs aFieldIdList[i] with aValueList[i]. Each known ID has its value stripped of
            // quotes and escaped quotes and stored as an int in the matching column. For example,
            // ID "4419" with value "\"12\"" sets Quantity to 12. A value that does not parse as an
            // int throws, and the record is reported as ScaleReceiveDataInvalid.
            SlpErrCode ErrCode = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            // bIsNew is forced true, so the row is always appended below. No existing row is
            // looked up and bCompare plays no part.
            bIsNew = true;
            try
            {
                // create a row for update
                nRecNo = dt.Rows.Count + 1;// auto add record number
                row = dt.NewRow();
                SetDefaults(row, nRecNo);
                SetValue(row, 1, System.DateTime.Now.Date);// default add the read date
                SetValue(row, 2, ar.m_Scale.m_nId);// scale id no

                // IDs are matched one by one, so a later duplicate ID overwrites the earlier value
                // in the same column.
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

                // Before the row was appended, the third raw value, aValueList[2], was stored in
                // m_sNet4RequestDesc. A list with fewer than three values throws at that point and
                // leaves the table unchanged.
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
        /// Only the listed Net4 models can delete here, all with message 98; the rest get false and
        /// message 0.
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
                    nMsgNo = 98;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one delete line per call: command 9, the department number and nSendRecNo in the
        /// place where the read request puts its description. bFirst adds the field-ID header
        /// first, so a batch shares one header. Department 3 and record 12 give "9,3,12" plus CR
        /// LF.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {

            // wite header only once
            if (bFirst)
            {
                ar.WriteValue(":4416,:4417,:4418");// field ids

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

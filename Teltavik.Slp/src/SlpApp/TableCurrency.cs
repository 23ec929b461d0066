/*
 * Stores the currency table of BC4000 scales, seven columns per record, and exchanges it only with
 * that model. SerializeScaleDataBC4000 handles both directions: GetScaleSendData uses it to write
 * a row as message 1017, and ProcessReceivedRecord uses it to read one. Deletes (message 17) carry
 * just the record number, and read requests (message 2017) the argument "0,". For other models,
 * the send, delete and request methods return false and the receive method returns
 * OperationNotSupported.
 */
using System;
using System.Windows.Forms;
using System.Data;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class TableCurrency : SlpDbTable
    {
        public TableCurrency() : base()
        {
        }

        public override int FieldCnt
        {
            get
            {
                // Seven columns are defined, but only the first six travel to and from the scale;
                // StringNoText stays local.
                return 7;
            }
        }
        public override long MaxRecNo
        {
            get
            {
                return 999999;
            }
        }

        public override void AddTableFields()
        {
            // TableA
            AddField("CurrencyNo", dbType.dbInteger, 0);			// 1
            AddField("DecimalPosition", dbType.dbInteger, 1);       // 2
            AddField("ConversionRate", dbType.dbInteger, 2);		// 3
            AddField("RateDecimal", dbType.dbInteger, 3);           // 4
            AddField("DecimalSymbol", dbType.dbByte, 4);			// 5
            AddField("StringNo", dbType.dbInteger, 5);              // 6
            AddField("StringNoText", dbType.dbText, 6, 100);        // 7
        }

        /// <summary>
        /// Returns true only when the row serializes without error. A failure still leaves nMsgNo
        /// at 1017 but yields false.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.BC4000)
            {
                nMsgNo = 1017;
                return (this.SerializeScaleDataBC4000(ar, row) == SlpErrCode.OK);
            }
            return false;
        }

        /// <summary>
        /// BC4000 records carry no key field, so the record number comes from the base
        /// implementation rather than from reading field values. Other models leave nRecNo at 0,
        /// and the result is whatever IsValidRecNo says about 0.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            nRecNo = 0;
            if (scale.m_nModel == SlpScaleModel.BC4000)
            {
                // Currency has no key-field
                // if GetFieldValues() would be used then all table fields would be requested
                return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
            }
            if (this.IsValidRecNo(nRecNo))
            {
                return SlpErrCode.OK;       // main table so Record_No must be valid
            }
            return SlpErrCode.ScaleReceiveDataInvalid;
        }

        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            // The delete sends only the record number under message 17.
            if (ar.Model == SlpScaleModel.BC4000)       // default scale model supported
            {
                nMsgNo = 17;
                SerializeEmzValueDirect(ar, nSendRecNo);
                return true;
            }
            return false;
        }

        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            if (ar.Model == SlpScaleModel.BC4000)       // default scale model supported
            {
                return this.SerializeScaleDataBC4000(ar, row);
            }
            return SlpErrCode.OperationNotSupported;
        }

        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.BC4000)       // default scale model supported
            {
                nMsgNo = 2017;          // get currency
                ar.WriteValue("0,");
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// One method serves sending and receiving, chosen by ar. The order of fields 0 to 5 is the
        /// record layout both ways, so changing it changes the layout for both. An exception is
        /// logged and becomes ScaleReceiveDataInvalid while reading, InternalSoftError while
        /// writing.
        /// </summary>
        public SlpErrCode SerializeScaleDataBC4000(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode ErrCode = SlpErrCode.OK;
            try
            {
                SerializeEmzValue(ar, row, 0);
                SerializeEmzValue(ar, row, 1);
                SerializeEmzValue(ar, row, 2);
                SerializeEmzValue(ar, row, 3);
                SerializeEmzValue(ar, row, 4);
                SerializeEmzValue(ar, row, 5);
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
    }
}

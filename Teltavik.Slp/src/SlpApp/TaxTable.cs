using System;
using System.Data;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Tax rate table for the UNI7 model. Tax numbers are stored 0-based in the table and sent
	/// 1-based on the wire.
	/// </summary>
	[Serializable]
	public class TaxTable : SlpDbTable
	{
        //====================================================================================
        // Field ids.
        private enum TableField
        {
            TaxNo = 0,
            TaxType = 1,
            TaxRate = 2
        }

		//====================================================================================
		public TaxTable()
		{}

        //====================================================================================
        // Access methods.
        public const int nMaxTaxNo      = 9;
        /// <summary>
        /// Upper bound for the tax rate value held in the TaxRate field.
        /// </summary>
        public const int nMaxTaxRate    = 9999;

        //====================================================================================
        // PATTERN METHODS TO BE OVERRIDDEN
        #region pattern

        //====================================================================================
        // Return FieldCnt.
        public override int FieldCnt
        {
            get { return 3; }
        }

        //====================================================================================
        // Return MinRecNo.
        public override int MinRecNo
        {
            // The MinRecNo override is needed because tax numbers start at 0, so record 0 is a
            // valid record.
            get { return 0; }
        }

        //====================================================================================
        // Return MaxRecNo.
        // There are 10 taxes made up of taxno 0 to taxno 9.
        public override long MaxRecNo
        {
            // Together with MinRecNo 0 this allows 10 records, numbered 0 to 9.
            get { return (long)(nMaxTaxNo); }
        }

        //====================================================================================
        // Add fields.
        public override void AddTableFields()
        {
            AddField("TaxNo", dbType.dbInteger, (int)TableField.TaxNo);
            AddField("TaxType", dbType.dbByte, (int)TableField.TaxType);
            AddField("TaxRate", dbType.dbInteger, (int)TableField.TaxRate);
        }

        //====================================================================================
        // Read the record number from the response buffer.
        // Record No is 0-based.
        // This is called in full or selective comms to get the record no of the data just sent.
        // It must be overridden if a scale uses a different message structure.
        // NB Change in Record No must be reflected in GetScaleSendData() and WriteSerializedPluRecord().
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            nRecNo = 0;
            switch (scale.m_nModel)
            {
                case SlpScaleModel.UNI7:
                    base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    // The scale sends 1 for the first tax; subtracting 1 maps it to stored record
                    // 0. A received 0 becomes -1, which IsValidRecNo rejects.
                    nRecNo = nRecNo - 1;      // Returned No is 1-based, record No is 0-based
                    // The converted number must lie between 0 and 9, or the record is refused.
                    if (IsValidRecNo(nRecNo))
                        return SlpErrCode.OK;
                    else
                        return SlpErrCode.ScaleReceiveDataInvalid;
            }

            // Only UNI7 reports tax record numbers; every other model is treated as sending
            // invalid data.
            return SlpErrCode.ScaleReceiveDataInvalid;
        }

        //====================================================================================
        // Get the data to send to the scale upon transmission/full transmission.
        // For take out tables, nRecNo is 0; there is no Record No value.
        // This default method only caters for scale models that use standard PLU-based comms.
        // The overriding method is used if a scale uses a different protocol.
        // nMsgNo is 0 if there is no data to send.
        // Returns TRUE if there is data.
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 1076;
                    // Returns true only when serialization succeeded, so a failed write is
                    // reported as no data to send.
                    return (SerializeScaleDataUni7(ar, row) == SlpErrCode.OK);
            }

            return false;
        }

        //====================================================================================
        // Get the data to send to the scale upon selective deletion.
        // Function returns true if the scale model has the delete cmd
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    nMsgNo = 76;
                    // No is stored as 0-based; scale accepts No as 1-based
                    String sValue = String.Format("{0},", nSendRecNo + 1);
                    // Example: stored tax 0 is deleted on the scale as "1,".
                    ar.WriteValue(sValue);
                    break;
                default:
                    return false;
            }

            return true;
        }

        //====================================================================================
        // Get the data to send to the scale upon command request.
        // Function returns true if the scale model has the cmd request
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                // Get the latest No.
                case SlpScaleModel.UNI7:
                    nMsgNo = 2076;
                    // The request body is the fixed text "0,", with no start number taken from
                    // cmd.
                    ar.WriteValue("0,");
                    break;
                default:
                    return false;
            }

            return true;
        }

        //====================================================================================
        // Process a received record.
        // The row that this data updates has been obtained in GetReceiveRow(),
        // and the nRecNo for this table is returned from ReadReceiveRecNo().
        // This default method only caters for scale models that use standard PLU-based comms.
        // The overriding method must be provided if a scale uses a different protocol.
        // The function returns true if the data is ok.
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    return SerializeScaleDataUni7(ar, row);
            }

            // Models not listed here cannot deliver tax records, so the record is rejected.
            return SlpErrCode.OperationNotSupported;
        }
        #endregion

        //====================================================================================
        // Serialize scale data for Uni7.
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            try
            {
                // The field order is fixed by the message: tax number, then type, then rate,
                // followed by 7 trailing values.
                SerializeTaxNoValue(ar, row, (int)TableField.TaxNo);
                SerializeEmzValue(ar, row, (int)TableField.TaxType);
                SerializeEmzValue(ar, row, (int)TableField.TaxRate);
                // Seven more values in the message are not stored by this table; they are skipped
                // on read so the fields stay aligned.
                SkipEmzValue(ar, 7);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                // A failure while reading blames the received data; a failure while writing is an
                // internal error.
                if (ar.IsReading)
                    errCode = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    errCode = SlpErrCode.InternalSoftError;
            }

            return errCode;
        }

        //====================================================================================
        // Serialise tax no to/from a comms message.
        // This TaxNo is 0- based on table, 1-based on comms messages.
        public void SerializeTaxNoValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
        {
            string sValue;

            if (ar.IsWriting)
            {
                // Example: stored tax number 2 is written as "3,".
                sValue = String.Format("{0},", GetNumericValue(dataRow, nFieldId) + 1);
                ar.WriteValue(sValue);
            }
            else
            {
                Int32 value = 0;
                // If the value cannot be read the field keeps its old value, and no error is
                // raised here.
                if (ar.ReadNumValue(ref value))
                {
                    SetValue(dataRow, nFieldId, value - 1);
                }
            }
        }
    }
}

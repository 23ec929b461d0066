using System;
using System.Data;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Second system master block, with the same single-record rules as SystemMasterOneTable but
	/// different message numbers and block length.
	/// </summary>
	[Serializable]
	public class SystemMasterTwoTable : SlpDbTable
	{
        //====================================================================================
        // Field ids.
        private enum TableField
        {
            RecordNo = 0,
            Data = 1
        }

		//====================================================================================
		public SystemMasterTwoTable()
		{}

        //====================================================================================
        // PATTERN METHODS TO BE OVERRIDDEN
        #region pattern

        //====================================================================================
        // Return FieldCnt.
        public override int FieldCnt
        {
            get { return 2; }
        }

        //====================================================================================
        // Return MaxRecNo.
        public override long MaxRecNo
        {
            // The limit is taken from the general PLU number setting, although this table only
            // ever holds record 1.
            get { return theApp.theSetup.m_GeneralSettings.m_nMaxPluNo; }
        }

        //====================================================================================
        // Add fields.
        public override void AddTableFields()
        {
            AddField("Record_No", dbType.dbInteger, (int)TableField.RecordNo);
            AddField("Data", dbType.dbBinImage, (int)TableField.Data);
        }

        //====================================================================================
        // Get the data to send to the scale upon full transmission/transmission.
        // This default method only caters for scale models that use standard PLU-based comms.
        // The overriding method must be provided if a scale uses a different protocol.
        // Parameter nMsgNo is set to 0 if there is no data to send.
        // Returns TRUE if there is data.
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            // Set before the switch so that unsupported models leave nMsgNo at 0, which callers
            // read as nothing to send.
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC306:
                case SlpScaleModel.AC306DZ:
                    nMsgNo = 1035;
                    // Returns true only when serialization succeeded, so a failed write is
                    // reported as no data to send.
                    return (SerializeScaleDataWpl5000(ar, row) == SlpErrCode.OK);
            }

            return false;
        }

        //====================================================================================
        // Get the data to send to the scale upon command request.
        // This default method only caters for scale models that use standard PLU-based comms.
        // The overriding method must be provided if a scale uses a different protocol.
        // Function returns true if the scale model has the cmd request
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC306:
                case SlpScaleModel.AC306DZ:
                    nMsgNo = 2035;
                    // The request body is the fixed text "0,", because only one record exists.
                    ar.WriteValue("0,");
                    break;
                default:
                    return false;
            }

            return true;
        }

        //====================================================================================
        // Process a received record.
        // The row that this data updates has been obtained in GetReceiveRow().
        // This default method only caters for scale models that use standard PLU-based comms.
        // The overriding method must be provided if a scale uses a different protocol.
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.AC306:
                case SlpScaleModel.AC306DZ:
                    return SerializeScaleDataWpl5000(ar, row);
            }

            // Models not listed here cannot deliver this table, so the record is rejected.
            return SlpErrCode.OperationNotSupported;
        }

        //====================================================================================
        // Get the record that this serialized row updates.
        // Derived classes can override the fn if there are >1 received PLU msgs, e.g. AstraX and Pc Comms.
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
        {
            nRecNo = 0;
            bNew = false;
            row = null;

            // Whatever record number the scale reports is ignored; the single row is always the
            // target.
            DataTable dt = table.GetDataTable();
            if (dt.Rows.Count == 0)
            {
                // When the table is empty a new row is created with defaults; bNew tells the
                // caller that it still has to be added to the table.
                nRecNo = 1;     // System master item rec no is always 1
                row = dt.NewRow();
                SetDefaults(row, nRecNo);
                bNew = true;
            }
            else
            {
                row = dt.Rows[0];
                bNew = false;
            }

            return SlpErrCode.OK;
        }

        //====================================================================================
        // Serialize scale data for Wpl5000.
        public SlpErrCode SerializeScaleDataWpl5000(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            try
            {
                // This block is 637 bytes long, which differs from the 1537 bytes of the first
                // system master table.
                SerializeBinValue(ar, row, (int)TableField.Data, 637);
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

        #endregion
	}
}

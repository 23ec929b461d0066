using System;
using System.Collections;
using System.Data;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using System.Diagnostics;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Field titles stored per data set. Records are keyed by title number together with data set
	/// number, so the same title number can exist in several data sets.
	/// </summary>
	[Serializable]
	public class FieldTitleTable : SlpDbTable
	{
        //====================================================================================
        // Field ids.
        private enum TableField
        {
            TitleNo = 0,
            DataSetNo = 1,
            TitleText = 2
        }

        //====================================================================================
        // Access methods.
        public const int nMaxTitleLength = 128;

        /// <summary>
        /// This must be set before comms run, because the send count and receive lookups use it to
        /// find the scale's data set.
        /// </summary>
        public ConfigDataSetTable m_ConfigDataSetTable;

		//====================================================================================
		public FieldTitleTable()
		{}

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
        // Return MaxRecNo.
        public override long MaxRecNo
        {
            get { return 999; }
        }

        //====================================================================================
        // Add one field.
        public override void AddTableFields()
        {
            AddField("Title_No",        dbType.dbInteger,   (int)TableField.TitleNo);
            AddField("DataSet_No",      dbType.dbInteger,   (int)TableField.DataSetNo);
            // Title text is held as binary up to 130 bytes, while at most nMaxTitleLength (128) is
            // serialized to the scale.
            AddField("TitleText",       dbType.dbLongBinary, (int)TableField.TitleText, 130);
        }

        //====================================================================================
        // Set default values for this row.
        public void SetDefaults(DataRow row, long nLabelNo, int nDataSetId)
        {
            // The base defaults are applied first, and the data set is then stamped so the row
            // falls under the scale's data set key.
            SetDefaults(row, nLabelNo);
            SetValue(row, (int)TableField.DataSetNo, nDataSetId);
        }

        //====================================================================================
        // Log a record update once only.
        public override bool LogRecUpdOnceOnly()
        {
            return true;
        }

        //====================================================================================
        // Update a value for a Setup update, including logging for changes.
        // This is an override where checks are made to avoid creating extra log records.
        // Function returns true if the field value has changed, or false if not (i.e. same value).
        public override bool UpdateAndLogValue(SlpEventLog eventLog, string sUserName, int nFieldId, DataRow oldRow, ref ArrayList aZoneValues, int nPriceZone, object oValue, bool bIsNew, ref bool bIsRowModified)
        {
            // don't pass eventLog; we don't need another log each time this is set from a dataset
            return base.UpdateAndLogValue((SlpEventLog)null, sUserName, nFieldId, oldRow, ref aZoneValues, nPriceZone, oValue, bIsNew, ref bIsRowModified);
        }

        //====================================================================================
        // Log the deletion of a set of data records in the same table.
        public override void LogDeletion(SlpEventLog eventLog, string sUserName, string sRecNo)
        {
            // not needed for titles, because they are deleted from Setup table WriteChildValues
        }

        //====================================================================================
        // Return the number of records about to be sent for full transmission/selective comms
        // If cmd is not FullTx/SelectiveTx, then result is 0.
        public override long GetSendRecCount(SlpScale scale, SlpScaleCmd scaleCmd, ArrayList aAllRecords)
        {
            long nSendRecCount = 0;
            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, false);
            // A scale with no data set (id 0 or less) is sent no titles at all.
            if (nDataSetId <= 0)
                return 0;

            // Each entry is read as [record number, data set, ...]. The early exit below assumes
            // the entries are sorted by record number.
            foreach (ArrayList aValues in aAllRecords)
            {
                int nRecNo      = Convert.ToInt32(aValues[0]);
                int nDataSet    = Convert.ToInt32(aValues[1]);
                if ((nDataSetId == nDataSet) && (nRecNo >= scaleCmd.m_nStartRecNo) && (nRecNo <= scaleCmd.m_nEndRecNo) && (!scale.ExcludedByFilter(aValues, scaleCmd.m_nTableId)))
                {
                    nSendRecCount++;
                }
                // Once the record number passes the end of the range, no later entry can match, so
                // the loop stops.
                if (nRecNo > scaleCmd.m_nEndRecNo)
                    break;
            }

            return nSendRecCount;
        }

        //====================================================================================
        // Read the record number from the response buffer.
        // This is called in full or selective comms to get the record no of the data just sent.
        // It must be overridden if a scale uses a different message structure.
        // NB Change in Record No must be reflected in GetScaleSendData() and WriteSerializedPluRecord().
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            int nCurrent = 0;
            nRecNo = 0;

            SlpScaleModel nModel = scale.m_nModel;
            switch (nModel)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                    return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                case SlpScaleModel.BC4000:
                    // China BC4000 units use a 2-byte BCD record number; other BC4000 units use
                    // the standard layout.
                    if (SlpUtils.IsChinaBc4000(nModel))
                        nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nCurrent, 2);
                    else
                        return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    break;
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    // The record number is read as 2 bytes of BCD from the start of the buffer.
                    nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nCurrent, 2);
                    break;
                default:
                    return SlpErrCode.ScaleReceiveDataInvalid;
            }

            // Only the BCD paths reach this check; the paths that call the base method return its
            // result directly.
            if (IsValidRecNo(nRecNo))
                return SlpErrCode.OK;
            else
                return SlpErrCode.ScaleReceiveDataInvalid;
        }

        //====================================================================================
        // Get the record that this serialized row updates.
        // Derived classes can override the fn if there are >1 received PLU msgs, e.g. AstraX and Pc Comms.
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            nRecNo = 0;
            row = null;
            bNew = false;

            try
            {
                // get the record no first
                errCode = ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                if (errCode == SlpErrCode.OK)
                {
                    // The lookup key pairs the record number with this scale's data set, so a
                    // title is only matched within that data set.
                    int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
                    DataTable dt = table.GetDataTable();
                    object[] findKey = { (int)nRecNo, nDataSetId };
                    DataRow[] findRows = table.FindRows(dt, findKey, findKey);

                    // If more than one row matches, the first is used.
                    if ((findRows.Length > 0))
                    {
                        row = findRows[0];
                        bNew = false;
                    }
                    else
                    {
                        row = dt.NewRow();
                        SetDefaults(row, nRecNo, nDataSetId);
                        bNew = true;
                    }
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                errCode = SlpErrCode.InternalSoftError;
            }

            return errCode;
        }

        //====================================================================================
        // Get the data to send to the scale upon transmission/full transmission.
        // Parameter nMsgNo is set to 0 if there is no data to send.
        // Returns TRUE if there is data.
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                // Titles for IPEMZ are sent with data set 0 traffic instead, so this table sends
                // nothing for that model.
                case SlpScaleModel.IPEMZ:   // Titles are handled through dataset 0 comms
                    return false;

                case SlpScaleModel.AC4000:
                    nMsgNo = 1022;
                    return (SerializeScaleDataEmz(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.BC4000:
                    // China BC4000 units use the AstraXT BCD message (48); other BC4000 units use
                    // the EMZ text message (1022).
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 48;
                        return (SerializeScaleDataAstraXt(ar, row) == SlpErrCode.OK);
                    }
                    else
                    {
                        nMsgNo = 1022;
                        return (SerializeScaleDataEmz(ar, row) == SlpErrCode.OK);
                    }

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 48;
                    return (SerializeScaleDataAstraXt(ar, row) == SlpErrCode.OK);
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
                case SlpScaleModel.IPEMZ:   // Titles are handled through dataset 0 comms
                    return false;

                case SlpScaleModel.AC4000:
                    nMsgNo = 22;
                    // The EMZ delete message carries the record number as sent, without any
                    // 1-based conversion.
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    break;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 17;
                        // The delete record number goes out as 2 bytes of BCD.
                        SerializeBcdValueDirect(ar, nSendRecNo, 2);
                    }
                    else
                    {
                        nMsgNo = 22;
                        SerializeEmzValueDirect(ar, nSendRecNo);
                    }
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 17;
                    SerializeBcdValueDirect(ar, nSendRecNo, 2);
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
                case SlpScaleModel.IPEMZ:   // Titles are handled through dataset 0 comms
                    return false;

                case SlpScaleModel.AC4000:
                    nMsgNo = 2022;
                    ar.WriteValue(cmd.m_nStartRecNo.ToString() + ",");
                    break;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 68;
                        // The start number is sent as 2 bytes of BCD.
                        SerializeBcdValueDirect(ar, (int)cmd.m_nStartRecNo, 2);
                        // Six zero BCD bytes fill the barcode part of the request.
                        SerializeBcdValueDirect(ar, 0, 6); // No barcode
                    }
                    else
                    {
                        nMsgNo = 2022;
                        ar.WriteValue(cmd.m_nStartRecNo.ToString() + ",");
                    }
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 68;
                    SerializeBcdValueDirect(ar, (int)cmd.m_nStartRecNo, 2);
                    SerializeBcdValueDirect(ar, 0, 6); // No barcode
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
                case SlpScaleModel.IPEMZ:       // Titles are handled through dataset 0 comms
                    // The IPEMZ case falls through to OperationNotSupported, because titles for
                    // that model arrive through data set 0 comms.
                    break;

                case SlpScaleModel.AC4000:
                    return SerializeScaleDataEmz(ar, row);

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                        return SerializeScaleDataAstraXt(ar, row);
                    else
                        return SerializeScaleDataEmz(ar, row);

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    return SerializeScaleDataAstraXt(ar, row);
            }

            return SlpErrCode.OperationNotSupported;
        }
        #endregion

        //====================================================================================
        // Serialize scale data for AstraXT.
        public SlpErrCode SerializeScaleDataAstraXt(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            try
            {
                // The title number is 2 bytes of BCD, followed by text capped at 128.
                SerializeBcdValue(ar, row, (int)TableField.TitleNo, 2);
                SerializeAstraXtDescription(ar, row, (int)TableField.TitleText, nMaxTitleLength);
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
        // Serialize scale data for Emz.
        public SlpErrCode SerializeScaleDataEmz(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            try
            {
                // The EMZ layout carries the title number as a text value, followed by a
                // description capped at 128.
                SerializeEmzValue(ar, row, (int)TableField.TitleNo);
                SerializeSr2000Description(ar, row, (int)TableField.TitleText, nMaxTitleLength);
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
    }
}

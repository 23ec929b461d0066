using System;
using System.Data;
using System.Collections;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Scale configuration adjustment scale database table
    /// </summary>
    [Serializable]
    public class ScaleConfigAdjustTable : SlpDbTable
    {
        /// <summary>
        /// Not referenced in this class; Net4 sends use the stored block's own length.
        /// </summary>
        public const int nMaxDataLength = 8192;
        public const int nMaxNameLength = 40;

        // References tables
        public ConfigDataSetTable m_ConfigDataSetTable;

        /// <summary>
        /// Constructor
        /// </summary>
        public ScaleConfigAdjustTable() { }

        /// <summary>
        /// Number of fields
        /// </summary>
        public override int FieldCnt { get { return 2; }}
        public override long MaxRecNo { get { return 999; }}

        /// <summary>
        /// Add table fields to scale database
        /// </summary>
        public override void AddTableFields()
        {
            // Config_No holds the scale id, so there is one adjustment block per scale and no data
            // set key.
            AddField("Config_No",   dbType.dbInteger,   0);
            AddField("ConfigData",  dbType.dbBinImage,  1);
        }

        /// <summary>
        /// Get record number of received data (the scale id)
        /// </summary>
        /// <param name="scale"></param>
        /// <param name="table"></param>
        /// <param name="aRcvData"></param>
        /// <param name="nRecNo"></param>
        /// <returns></returns>
        public override SlpErrCode ReadReceiveRecNo
        (   SlpScale scale,
            SlpDbServerTable table,
            byte[] aRcvData,
            out long nRecNo
        )
        {
            // The scale id is the record number, which ties each received adjustment block to the
            // scale that sent it.
            nRecNo = scale.m_nId;
            return SlpErrCode.OK;
        }

        /// <summary>
        /// Find or create the row for received data
        /// </summary>
        public override SlpErrCode GetReceiveRow
        (   SlpScale scale,
            SlpDbServerTable table,
            byte[] aRcvData,
            out long nRecNo,
            out DataRow row,
            out bool bNew
        )
        {
            SlpErrCode errCode = SlpErrCode.OK;

            nRecNo = 0;
            row = null;
            bNew = false;

            try
            {
                errCode = ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);

                if (errCode == SlpErrCode.OK)
                {
                    DataTable    dataTable = table.GetDataTable();
                    // The key is the record number only; values beyond the int range would
                    // overflow in this cast.
                    object[]    aKeys  = { (int)nRecNo };
                    DataRow[]    aRows  = table.FindRows(dataTable, aKeys, aKeys);

                    if (aRows.Length > 0)
                    {
                        row = aRows[0];
                        bNew = false;
                    }
                    else
                    {
                        // Only the key is set on the new row; the data block is filled when the
                        // received record is processed.
                        row = dataTable.NewRow();
                        SetValue(row, 0, nRecNo);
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

        /// <summary>
        /// Network 4 not used for this table
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            // Returning true with nothing written means "no field ids needed" rather than a
            // failure.
            return true;
        }

        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        /// <summary>
        /// Serialize table to XPM using Network Version 4 protocol
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="row"></param>
        /// <param name="nRecNo"></param>
        /// <param name="nMsgNo"></param>
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                case SlpScaleModel.BC4000:
                    nMsgNo = 106;
                    // The error code from serializing is ignored here, so this method returns true
                    // even when writing the block failed.
                    SerializeScaleDataNet4(ar, row, nScaleId);
                    break;

                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Table converted form SLPDB3 scale does not update on scale delete
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="nSendRecNo"></param>
        /// <param name="nMsgNo"></param>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            // Returning false means no delete message is sent, so deleting a scale leaves its
            // adjustment data on the scale.
            nMsgNo = 0;
            return false;
        }

        /// <summary>
        /// Get message to retrieve scale data
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                case SlpScaleModel.BC4000:
                    nMsgNo = 106;
                    // These are Network 4 record range fields written in the same layout as the
                    // configuration table's message 34 request, but with their own field ids.
                    ar.WriteValue(":14001,");       // Start Record Number - null terminator not serialized
                    ar.WriteValue(":15001");        // End Record Number - null terminator not serialized
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    ar.WriteValue("0,");            // 0 = send all records
                    ar.WriteValue("1");             // Trailing comma ignore empty record
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    break;

                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Read scale data to table
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="nRecNo"></param>
        /// <param name="bUpdateChildren"></param>
        /// <returns></returns>
        public override SlpErrCode ProcessReceivedRecordNet4
        (   SlpCommsSerialize ar,
            DataRow row,
            long nRecNo,
            ArrayList aValueList,
            ref bool bUpdateChildren
        )
        {
            SlpErrCode errCode = SlpErrCode.OK;

            // Adjustment data has no child tables, so the caller is never asked to update
            // children.
            bUpdateChildren = false;

            try
            {
                if (row != null)
                {
                    // The first received value becomes the adjustment block; if the list is empty,
                    // the exception is reported as invalid receive data.
                    SetValue(row, 1, aValueList[0]);
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                errCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            return errCode;
        }

        /// <summary>
        /// Serialize configuration adjustment data block using Network Version 4 protocol
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="row"></param>
        /// <param name="nScaleId"></param>
        /// <returns></returns>
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            try
            {
                // The length is the stored block's own size; a null or non-byte[] value throws and
                // becomes an error code.
                SerializeBinValue(ar, row, 1, ((byte[])(row.ItemArray[1])).Length);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                // A failed read is reported as bad data from the scale, and a failed write as an
                // internal error.
                if (ar.IsReading)
                {
                    errCode = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    errCode = SlpErrCode.InternalSoftError;
                }
            }
            return errCode;
        }

    }
}

/*
 * Stores one configuration data block per data set and moves it between the database and scales
 * over the older message protocol and Network Version 4. m_ConfigDataSetTable must be assigned
 * before use, because both GetSendRecCount and GetReceiveRow ask it for the scale's data set id.
 * Received data always maps to record 1 of that data set. On sending, GetScaleSendData or
 * GetScaleSendDataNet4 picks the message number by scale model and serialises the binary block. On
 * retrieval, GetCommandRequestData builds the request, and ProcessReceivedRecord or
 * ProcessReceivedRecordNet4 then stores the returned block in the ConfigData field.
 */
using System;
using System.Data;
using System.Collections;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Scale configuration information scale database table
    /// </summary>
    [Serializable]
    public class ScaleConfigTable : SlpDbTable
    {
        /// <summary>
        /// The write length limits used by SerializeScaleDataAll: UNI7 scales get the larger 8192
        /// byte limit and every other model gets 1024.
        /// </summary>
        public const int nMaxDataLength = 1024;
        public const int nMaxDataLengthUni7 = 8192;
        public const int nMaxNameLength = 40;

        // References tables
        public ConfigDataSetTable m_ConfigDataSetTable;

        /// <summary>
        /// Constructor
        /// </summary>
        public ScaleConfigTable() { }

        /// <summary>
        /// Number of fields
        /// </summary>
        public override int FieldCnt { get { return 4; }}
        /// <summary>
        /// Received rows always use record 1, so each data set uses only the lowest number of this
        /// range.
        /// </summary>
        public override long MaxRecNo { get { return 999; }}

        /// <summary>
        /// Add table fields to scale database
        /// </summary>
        public override void AddTableFields()
        {
            // Field indexes matter: SetValue uses index 2 for the data set and 3 for the data
            // block, and GetSendRecCount reads positions 0 and 2 of each record list, so
            // reordering these fields breaks those methods.
            AddField("Config_No",   dbType.dbInteger,   0);
            AddField("ConfigName",  dbType.dbText,      1, nMaxNameLength + 2);
            AddField("DataSet_No",  dbType.dbInteger,   2);
            AddField("ConfigData",  dbType.dbBinImage,  3);
        }

        /// <summary>
        /// Set defaults
        /// </summary>
        /// <param name="nDataSetId"></param>
        /// <param name="row"></param>
        /// <param name="nConfigNo"></param>
        public void SetDefaults(DataRow row, long nConfigNo, int nDataSetId)
        {
            SetDefaults(row, nConfigNo);
            // The data set id is written after the general defaults so that a new row belongs to
            // the scale's data set, which GetReceiveRow uses as the second key.
            SetValue(row, 2, nDataSetId);
        }

        /// <summary>
        /// Get Network 3 send record count
        /// </summary>
        /// <param name="scaleCmd"></param>
        /// <param name="aAllRecords"></param>
        /// <returns></returns>
        public override long GetSendRecCount(SlpScale scale, SlpScaleCmd scaleCmd, ArrayList aAllRecords)
        {
            long nRecords = 0;
            // Counts only records in the scale's data set; a missing or non-positive id means
            // nothing is sent for this scale.
            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, false);

            if (nDataSetId <= 0)
            {
                return 0;
            }

            // Each entry is a field value list in the order added by AddTableFields.
            foreach (ArrayList aRec in aAllRecords)
            {
                int nRecNo =      Convert.ToInt32(aRec[0]);
                int nRecDataSet = Convert.ToInt32(aRec[2]);

                // Example: data set 2 with a command range of 1 to 5 and records 1(ds 2), 3(ds 2),
                // 4(ds 7), 6(ds 2) gives a count of 2; record 4 is skipped by the data set test.
                if (nDataSetId == nRecDataSet
                    && nRecNo >= scaleCmd.m_nStartRecNo 
                    && nRecNo <= scaleCmd.m_nEndRecNo)
                {
                    nRecords++;
                }

                // Stops at the first record past the range, so the count is only correct if
                // aAllRecords is in ascending record number order; in the example above the loop
                // ends at record 6.
                if (nRecNo > scaleCmd.m_nEndRecNo)
                {
                    break;
                }
            }
            return nRecords;
        }

        /// <summary>
        /// Get record number of received data (always record 1)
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
            // There is one configuration record per data set, so the data set id rather than the
            // record number tells rows apart.
            nRecNo = 1;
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
                    int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
                    DataTable    dataTable = table.GetDataTable();
                    // The lookup key is the fixed record number 1 plus the scale's data set id,
                    // which matches the key columns Config_No and DataSet_No.
                    object[]    aKeys  = { (int)nRecNo, nDataSetId };
                    DataRow[]    aRows  = table.FindRows(dataTable, aKeys, aKeys);

                    if (aRows.Length > 0)
                    {
                        row = aRows[0];
                        bNew = false;
                    }
                    else
                    {
                        // NewRow creates a detached row that is not added to the table here; bNew
                        // = true tells the caller to add it after filling in the received data.
                        row = dataTable.NewRow();
                        SetDefaults(row, nRecNo, nDataSetId);
                        bNew = true;
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception the out values stay as they were when it was thrown, so row may
                // be null and bNew false.
                theApp.m_EventLog.LogException(e);
                errCode = SlpErrCode.InternalSoftError;
            }
            return errCode;
        }

        /// <summary>
        /// Serialize table to scale
        /// Scale message format: 
        /// STX  - Message type (unsigned integer)
        /// Data - Message type dependent
        /// ETX  - CRC
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="row"></param>
        /// <param name="nRecNo"></param>
        /// <param name="nMsgNo"></param>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                // IPEMZ scales take this message only under EU communications or the Finnish
                // country version; otherwise false means no message is sent.
                case SlpScaleModel.IPEMZ:
                    if (SlpUtils.IsEUComms(ar)
                        || ar.m_nCountryVersion == SlpCountryVersion.Finland)
                    {
                        nMsgNo = 1034;
                        return SerializeScaleDataAll(ar, row) == SlpErrCode.OK;
                    }
                    else
                    {
                        return false;
                    }

                case SlpScaleModel.UNI7:
                    nMsgNo = 1034;
                    return SerializeScaleDataAll(ar, row) == SlpErrCode.OK;

                case SlpScaleModel.AC4000:
                    nMsgNo = 1034;
                    return SerializeScaleDataAll(ar, row) == SlpErrCode.OK;

                case SlpScaleModel.BC4000:
                    // Within BC4000, the China check picks message 22, the same one used for
                    // AstraXT and AC4000XT; otherwise message 1034 is used, as for AC4000.
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 22;
                        return SerializeScaleDataAll(ar, row) == SlpErrCode.OK;
                    }
                    else
                    {
                        nMsgNo = 1034;
                        return SerializeScaleDataAll(ar, row) == SlpErrCode.OK;
                    }

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 22;
                    return SerializeScaleDataAll(ar, row) == SlpErrCode.OK;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Network 4 not used for this table
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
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
                    // Message 34 is used for all four Network 4 models, while the adjustment table
                    // sends its block as message 106.
                    nMsgNo = 34;
                    // The method returns false when writing the block failed.
                    return SerializeScaleDataNet4(ar, row, nScaleId) == SlpErrCode.OK;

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
            // Returning false with message 0 means deleting a scale record sends nothing to the
            // scale for this table.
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
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.UNI7:
                    // The older request sends "0," as its only payload; the scale replies with the
                    // block that ProcessReceivedRecord parses.
                    nMsgNo = 2034;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        // The message 27 request, used for China BC4000, AstraXT and AC4000XT,
                        // carries no payload.
                        nMsgNo = 27;
                    }
                    else
                    {
                        nMsgNo = 2034;
                        ar.WriteValue("0,");
                    }
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 27;
                    break;

                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    // This request is made of two CR LF terminated lines, a record range header
                    // followed by the request values.
                    nMsgNo = 34;
                    ar.WriteValue(":12001,");       // Start Record Number - null terminator not serialized
                    ar.WriteValue(":13001");        // End Record Number - null terminator not serialized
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
        /// Serialize table from scale
        /// Scale message format: 
        /// STX  - Message type (unsigned integer)
        /// Data - Message type dependent
        /// ETX  - CRC
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord
        (   SlpCommsSerialize ar,
            DataRow row,
            long nRecNo,
            ref bool bUpdateChildren
        )
        {
            // Models accepted here match those GetScaleSendData can send to, except that both
            // BC4000 variants are parsed the same way.
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                case SlpScaleModel.BC4000:
                case SlpScaleModel.UNI7:
                    return SerializeScaleDataAll(ar, row);

                case SlpScaleModel.IPEMZ:
                    if (SlpUtils.IsEUComms(ar)
                        || ar.m_nCountryVersion == SlpCountryVersion.Finland)
                    {
                        return SerializeScaleDataAll(ar, row);
                    }
                    else
                    {
                        return SlpErrCode.OperationNotSupported;
                    }

                default:
                    return SlpErrCode.OperationNotSupported;
            }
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

            bUpdateChildren = false;

            try
            {
                // A null row is skipped and still returns OK. An empty aValueList makes the
                // ArrayList index throw, and that is reported as ScaleReceiveDataInvalid.
                if (row != null)
                {
                    // Only the first received value is stored, and it goes into ConfigData at
                    // index 3.
                    SetValue(row, 3, aValueList[0]);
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
        /// Serialize configuration data block to or from scale
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public SlpErrCode SerializeScaleDataAll(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            try
            {
                int nMaxLen;
                
                // On writing, the limit depends on the model; the reading branch below replaces
                // it.
                if (ar.Model == SlpScaleModel.UNI7)
                {
                    nMaxLen = nMaxDataLengthUni7;
                }
                else
                {
                    nMaxLen = nMaxDataLength;
                }

                if (ar.IsReading)
                {
                    // On reading, the block takes every byte left in the message; for example, a
                    // 600 byte buffer at offset 20 gives a length of 580.
                    nMaxLen = ar.m_aData.Length - ar.m_nOffset;
                }
                SerializeBinValue(ar, row, 3, nMaxLen);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                // The same catch handles both directions, so the error code depends on whether a
                // received message or a database value failed.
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

        /// <summary>
        /// Serialize configuration data block using Network Version 4 protocol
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
                // The length is the stored byte array's own length, so the whole current block is
                // used. A DBNull ConfigData value makes the cast throw, and that ends as an error
                // code.
                SerializeBinValue(ar, row, 3, ((byte[])(row.ItemArray[3])).Length);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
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

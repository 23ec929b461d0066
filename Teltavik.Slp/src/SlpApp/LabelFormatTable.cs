/*
 * Converts stored label formats to and from the byte layouts that different scale models send and
 * receive, and to and from per-label files. The table has 26 columns, and its rows are looked up
 * by label number together with the data-set id that m_ConfigDataSetTable gives for a scale, so
 * that field must be set before any lookup. Most comms methods switch on the scale model to pick a
 * layout: EMZ text with a leading record number, BCD-numbered binary, the Net4 text header with a
 * department number, or the IZ CSV line. Receiving runs through ReadReceiveRecNo and GetReceiveRow
 * to find or create a row, and ProcessReceivedRecord or its Net4 variant then fills it. Sending
 * runs through GetScaleSendData or GetScaleSendDataNet4, and Convert4000Emz reshapes the first 32
 * bytes of the label blob in both directions.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using System.Text;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public partial class LabelFormatTable : SlpDbTable
    {
        // Label format parameters
        public const int nMaxNameLength     = 40;
        /// <summary>
        /// Default label blob length for models that are not matched below, and also the size of
        /// the scratch buffer handed to SlpLabelFormat.ConvertToScale.
        /// </summary>
        public const int nMaxDataLength     = 3200;
        public const int nMaxDataLengthAc4000 = 3200;
        /// <summary>
        /// Blob length written for IPEMZ, SR2000 and WPL5000 by SerializeScaleDataEmz.
        /// </summary>
        public const int nMaxDataLengthEmz  = 2048;
        /// <summary>
        /// Fixed blob length written for AstraXT, AC4000XT and China BC4000 scales. When reading,
        /// the whole received buffer is used instead.
        /// </summary>
        public const int nMaxDataLengthAstraXt = 1024;
        /// <summary>
        /// Nominal UNI7 blob length. SerializeScaleDataEmz passes it on as the length argument of
        /// Convert4000Emz.
        /// </summary>
        public const int nMaxDataLengthUni7 = 2048;
        /// <summary>
        /// Upper label number reported by MaxRecNo for every model. GetMaxRecNo narrows it for
        /// IZ7000 only.
        /// </summary>
        public const int nMaxRecNo          = 999;

        /// <summary>
        /// Gives the data-set id for a scale and is used by every send, receive and file method. If
        /// it is left null, those methods throw a NullReferenceException.
        /// </summary>
        public ConfigDataSetTable m_ConfigDataSetTable; // Bidirectional data link (set by code after object creation)

        public LabelFormatTable() : base() { }

        /// <summary>
        /// Must equal the number of AddField calls in AddTableFields, which is 3 key fields, 6
        /// background fields, 16 sub-label fields and the blob, so 26.
        /// </summary>
        public override int FieldCnt { get { return 26; } }
        public override long MaxRecNo { get { return nMaxRecNo; } }
        /// <summary>
        /// Returns 99 for IZ7000 and 999 for any other model. WriteToFileIz uses the digit count of
        /// the IZ7000 value as the zero-pad width of its file names.
        /// </summary>
        public static int GetMaxRecNo(SlpScaleModel nModel)
        {
            int nMaxRecNo = LabelFormatTable.nMaxRecNo;
            if (nModel == SlpScaleModel.IZ7000)
            {
                nMaxRecNo = 99;
            }
            return nMaxRecNo;
        }
        
        /// <summary>
        /// Column order here follows the LABFMT_FIELDS ids passed as the third argument. SetValue,
        /// GetValue and GetFieldColumnIdx address columns through those ids. Text columns get
        /// nMaxNameLength+2 (42) characters.
        /// </summary>
        public override void AddTableFields()
        {
            AddField("Label_No",       dbType.dbInteger,    (int)LABFMT_FIELDS.LABEL_NO);
            AddField("LabelName",      dbType.dbText, (int)LABFMT_FIELDS.NAME,       nMaxNameLength+2);
            AddField("DataSet_No",     dbType.dbInteger,    (int)LABFMT_FIELDS.DATASET);

            AddField("ShowBkgBmp",     dbType.dbByte,       (int)LABFMT_FIELDS.SHOW_BKG_BMP);
            AddField("BackgroundBmp",  dbType.dbInteger,    (int)LABFMT_FIELDS.BKG_BMP);
            AddField("BkgBmpSizeX",    dbType.dbInteger,    (int)LABFMT_FIELDS.BKG_BMP_SIZE_X);
            AddField("BkgBmpSizeY",    dbType.dbInteger,    (int)LABFMT_FIELDS.BKG_BMP_SIZE_Y);
            AddField("BkgBmpOffsetX",  dbType.dbInteger,    (int)LABFMT_FIELDS.BKG_BMP_OFFSET_X);
            AddField("BkgBmpOffsetY",  dbType.dbInteger,    (int)LABFMT_FIELDS.BKG_BMP_OFFSET_Y);

            AddField("SubLabelName1", dbType.dbText, (int)LABFMT_FIELDS.SUB_LABEL_NAME1,   nMaxNameLength+2);
            AddField("SubLabelName2", dbType.dbText, (int)LABFMT_FIELDS.SUB_LABEL_NAME2,   nMaxNameLength+2);
            AddField("SubLabelName3", dbType.dbText, (int)LABFMT_FIELDS.SUB_LABEL_NAME3,   nMaxNameLength+2);
            AddField("SubLabelName4", dbType.dbText, (int)LABFMT_FIELDS.SUB_LABEL_NAME4,   nMaxNameLength+2);
            AddField("SubLabelName5", dbType.dbText, (int)LABFMT_FIELDS.SUB_LABEL_NAME5,   nMaxNameLength+2);
            AddField("SubLabelName6", dbType.dbText, (int)LABFMT_FIELDS.SUB_LABEL_NAME6,   nMaxNameLength+2);
            AddField("SubLabelName7", dbType.dbText, (int)LABFMT_FIELDS.SUB_LABEL_NAME7,   nMaxNameLength+2);
            AddField("SubLabelName8", dbType.dbText, (int)LABFMT_FIELDS.SUB_LABEL_NAME8,   nMaxNameLength+2);

            AddField("ShowSubLabel1",  dbType.dbByte, (int)LABFMT_FIELDS.SHOW_SUB_LABEL1);
            AddField("ShowSubLabel2",  dbType.dbByte, (int)LABFMT_FIELDS.SHOW_SUB_LABEL2);
            AddField("ShowSubLabel3",  dbType.dbByte, (int)LABFMT_FIELDS.SHOW_SUB_LABEL3);
            AddField("ShowSubLabel4",  dbType.dbByte, (int)LABFMT_FIELDS.SHOW_SUB_LABEL4);
            AddField("ShowSubLabel5",  dbType.dbByte, (int)LABFMT_FIELDS.SHOW_SUB_LABEL5);
            AddField("ShowSubLabel6",  dbType.dbByte, (int)LABFMT_FIELDS.SHOW_SUB_LABEL6);
            AddField("ShowSubLabel7",  dbType.dbByte, (int)LABFMT_FIELDS.SHOW_SUB_LABEL7);
            AddField("ShowSubLabel8",  dbType.dbByte, (int)LABFMT_FIELDS.SHOW_SUB_LABEL8);

            AddField("LabelData",     dbType.dbBinImage,   (int)LABFMT_FIELDS.LABEL_DATA);
        }

        /// <summary>
        /// Returning true means the base logging records only the first change to a new record, as
        /// the comment inside notes.
        /// </summary>
        public override bool LogRecUpdOnceOnly()
        {
            // Only log the first change to a new record (description for the Edit Record dialog.)
            return true;
        }

        /// <summary>
        /// Forwards to the base with null in place of eventLog, so the caller's log object is not
        /// handed on for label format edits.
        /// </summary>
        public override bool UpdateAndLogValue(  // Edit of existing record
            SlpEventLog eventLog,
            string      sUserName,
            int         nFieldId,
            DataRow     oldRow,
            ref ArrayList aZoneValues,
            int         nPriceZone,
            object      oValue,
            bool        bIsNew,      // Log every numeric change for new record
            ref bool    bIsRowModified)
        {
            return base.UpdateAndLogValue(null, sUserName, nFieldId, oldRow, ref aZoneValues, nPriceZone, oValue, bIsNew, ref bIsRowModified);
        }

        /// <summary>
        /// Deliberately empty, so removing a label format writes no event log entry.
        /// </summary>
        public override void LogDeletion(SlpEventLog eventLog, string sUserName, string sRecNo)
        {
            // Do nothing (don't want to log deletions.)
        }

        /// <summary>
        /// The two-argument SetDefaults runs first, so the data-set id and the eight "Sub-Label n"
        /// names set afterwards overwrite whatever it put in those columns.
        /// </summary>
        public void SetDefaults(DataRow row, long nLabelNo, int nDataSetId)
        {
            SetDefaults(row, nLabelNo);

            SetValue(row, (int)LABFMT_FIELDS.DATASET,    nDataSetId);
            SetValue(row, (int)LABFMT_FIELDS.SUB_LABEL_NAME1, "Sub-Label 1");
            SetValue(row, (int)LABFMT_FIELDS.SUB_LABEL_NAME2, "Sub-Label 2");
            SetValue(row, (int)LABFMT_FIELDS.SUB_LABEL_NAME3, "Sub-Label 3");
            SetValue(row, (int)LABFMT_FIELDS.SUB_LABEL_NAME4, "Sub-Label 4");
            SetValue(row, (int)LABFMT_FIELDS.SUB_LABEL_NAME5, "Sub-Label 5");
            SetValue(row, (int)LABFMT_FIELDS.SUB_LABEL_NAME6, "Sub-Label 6");
            SetValue(row, (int)LABFMT_FIELDS.SUB_LABEL_NAME7, "Sub-Label 7");
            SetValue(row, (int)LABFMT_FIELDS.SUB_LABEL_NAME8, "Sub-Label 8");
        }


        ////////////////////////////////////////////////////////////////////////////
        #region VALVIFEN specific code

        // How many records will be sent based on the current setup and command?
        public override long GetSendRecCount(SlpScale scale, SlpScaleCmd scaleCmd, ArrayList aAllRecords)
        {
            // A missing data set (id 0 or less) gives a count of zero without scanning the
            // records.
            long nSendCount = 0L;

            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, false);
            if (nDataSetId <= 0)
            {
                return 0;
            }

            // Export only those records belonging to the same DataSet as the selected scale
            // and with the relevant language Pack 
            foreach (ArrayList row in aAllRecords)
            {
                // Each entry in aAllRecords is an ArrayList of column values, indexed by the
                // LABFMT_FIELDS ids.
                int nRecNo     = Convert.ToInt32(row[(int)LABFMT_FIELDS.LABEL_NO]);
                int nDataSetNo = Convert.ToInt32(row[(int)LABFMT_FIELDS.DATASET]);
                // A record counts only when all three tests pass. For example, with start 5 and
                // end 10, records 3, 5, 7 and 12 of the scale's data set count 5 and 7, and the
                // loop stops at 12.
                if (nDataSetId == nDataSetNo &&
                    nRecNo >= scaleCmd.m_nStartRecNo && nRecNo <= scaleCmd.m_nEndRecNo
                    && !scale.ExcludedByFilter(row, scaleCmd.m_nTableId)) // Excluded by filter.
                {
                    nSendCount++;
                }
                // Stops at the first number above the range, so records that come later in
                // aAllRecords are not examined. The early stop relies on the list being ordered by
                // label number.
                if (nRecNo > scaleCmd.m_nEndRecNo)
                {
                    break;
                }
            }

            return nSendCount;
        }


        /// <summary>
        /// EMZ-family models and non-China BC4000 use the base parser and return its result
        /// directly. China BC4000, AstraXT and AC4000XT read the number as BCD from the first bytes
        /// of aRcvData; only these are range-checked by IsValidRecNo below. Any other model is
        /// rejected.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            int nPos = 0;
            nRecNo = 0;

            switch (scale.m_nModel)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(scale.m_nModel))
                    {
                        // nPos starts at 0, so the record number is taken from the very start of
                        // the received data.
                        nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nPos, 2);
                    }
                    else
                    {
                        return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    }
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nPos, 2);
                    break;

                default:
                    return SlpErrCode.ScaleReceiveDataInvalid;
            }
            // Is the label number valid?
            if (IsValidRecNo(nRecNo))
            {
                return SlpErrCode.OK;
            }
            //else
            return SlpErrCode.ScaleReceiveDataInvalid;
        }


        /// <summary>
        /// Returns the existing row for the record number and the scale's data set, or a new
        /// defaulted row. A new row is not added to the table here; bNew tells the caller to add
        /// it.
        /// </summary>
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, 
            out long nRecNo, out DataRow row, out bool bNew)
        {
            SlpErrCode err = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            bNew = false;

            try
            {
                // Read the Record No from the received data
                err = ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                // When the record number cannot be read, row stays null and bNew stays false, and
                // the error code from ReadReceiveRecNo is returned.
                if (err == SlpErrCode.OK)
                {
                    // Find the selected scale's DataSet record
                    int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
                    DataTable dataTable = table.GetDataTable();
                    // Equal from and to keys limit FindRows to the single (label number, data set)
                    // pair.
                    object[] oKeyFrom = new object[] { (int)nRecNo, nDataSetId };
                    object[] oKeyTo   = new object[] { (int)nRecNo, nDataSetId };
                    DataRow[] rows = table.FindRows(dataTable, oKeyFrom, oKeyTo);
                    if (rows.Length > 0)
                    {
                        row = rows[0];
                        bNew = false;
                    }
                    else // Create new row
                    {
                        row = dataTable.NewRow();
                        // The three-argument overload is used so a row created from scale data
                        // carries the data-set id and the sub-label names.
                        SetDefaults(row, nRecNo, nDataSetId);
                        bNew = true;
                    }
                }
            }
            // Sanity check - just incase we got a strange exception
            catch (Exception x)
            {
                // Any exception is logged and reported as InternalSoftError, leaving row null.
                theApp.m_EventLog.LogException(x);
                err = SlpErrCode.InternalSoftError;
            }

            return err;
        }

        /// <summary>
        /// Writes the Net4 field-id header line: three ids, with the flag set only on the last one,
        /// then CR LF. It always returns true.
        /// </summary>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            // command for label specification
            // ["0245";"3781", "0246"]
            SerializeFieldId(ar, "0245", false);
            SerializeFieldId(ar, "3781", false);
            SerializeFieldId(ar, "0246", true);
            ar.WriteByteValue(0x0D);
            ar.WriteByteValue(0x0A);

            return true;

        }

        /// <summary>
        /// Passes 0 as the fourth argument of SerializeFieldsId for every id.
        /// </summary>
        private void SerializeFieldId(SlpCommsSerialize ar, String sVal, bool bIncFlag)
        {
            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        // Create data structure to send to the scale
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int  nScaleId, out int nMsgNo)
        {
            nMsgNo = 0;
            SlpScaleModel nModel = ar.Model;

            if (nModel == SlpScaleModel.WMAI ||
                nModel == SlpScaleModel.UNI9 ||
                nModel == SlpScaleModel.UNI8 ||
                nModel == SlpScaleModel.UNI10 ||
                nModel == SlpScaleModel.WMMICRO
                )
            {
                nMsgNo = 21;
                return SerializeScaleDataNet4(ar, row, nScaleId) == SlpErrCode.OK;
            }
            else
            {
                nMsgNo = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a Net4 label record in three steps: a header line (model id 1, department number,
        /// label number) padded with zeros to offset 128; the label blob decoded and re-encoded for
        /// the scale model; and a closing CR LF. Exceptions are logged and mapped to an error that
        /// depends on the direction.
        /// </summary>
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode err = SlpErrCode.OK;
            try
            {
                int nModelId = 1;
                SerializeEmzValueDirect(ar, nModelId);
                // The department number comes from the scale id through GetNet4DeptNo, not from
                // the row.
                int nDeptNo = GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nDeptNo);
                SerializeEmzValue(ar, row, (int)LABFMT_FIELDS.LABEL_NO);

                ar.WriteByteValue((Byte)0x0D);
                ar.WriteByteValue((Byte)0x0A);
                // Align data part to beginning of buffer since there is no record no tag at start
                if (ar.m_nOffset < 128)
                {
                    for (int i = ar.m_nOffset; i < 128; i++)
                    {
                        ar.WriteByteValue(0);
                    }
                }

                // Start offset of the blob. It is passed to Convert4000Emz, whose Net4 branch uses
                // this value as the position of the first byte to shift.
                int nStart = ar.m_nOffset;
                // Get the label data from the database
                byte[] aLabelData = GetBinValue(row, (int)LABFMT_FIELDS.LABEL_DATA);
                SlpSetupLabel pLabelSetup = theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(ar.Model);
                // The data set is built in memory from the current country version and the target
                // model. It is not read from m_ConfigDataSetTable.
                SlpConfigDataSet cfgDataSet = new SlpConfigDataSet();
                cfgDataSet.m_nCountryVersion = theApp.theSetup.m_GeneralSettings.m_nCountryVersion;
                cfgDataSet.m_nModel = ar.Model;
                cfgDataSet.m_sName = SlpUtils.GetScaleModelName(cfgDataSet.m_nModel);
                SlpLabelFormat labelFormat = new SlpLabelFormat();
                labelFormat.m_LabelSetup = pLabelSetup;
                labelFormat.m_cfgDataSet = cfgDataSet;
                labelFormat.m_aTitles = cfgDataSet.m_aTitles;

                // Decode into a destinct object
                labelFormat.ConvertFromScale(aLabelData, aLabelData.Length, cfgDataSet.m_nModel);

                // Height and width of every fixed-text unit are set to 0 before encoding. Other
                // unit types keep their stored properties.
                foreach (SlpLabelUnit labelUnit in labelFormat.m_aUnits)
                {
                    if (labelUnit is SlpFixedTextUnit)
                    {
                        labelUnit.SetPropByType(SlpLabelProp.Height, 0);
                        labelUnit.SetPropByType(SlpLabelProp.Width, 0);
                    }
                }

                // Now recode it, ready to send to the scale
                // Conversion data will be placed into pSerializeOut - caller is responsible for deleting
                SlpCommsSerialize ar2 = null;

                byte[] pData = new byte[nMaxDataLength]; // Conversion utility wants this
                // The re-encoded bytes come back in ar2. pData only satisfies the converter's
                // buffer parameter.
                err = labelFormat.ConvertToScale(pData, pData.Length, labelFormat.m_nModel, out ar2);

                // The number of bytes copied into the outgoing stream is taken from the model's
                // label setup, not from the length of the encoded data.
                int nLength = labelFormat.m_LabelSetup.GetMaxDataLength();
                SerializeBinValueDirect(ar, ar2.GetByteData(0, nLength), nLength);
                // Reworks the first 32 bytes of the blob just written, starting at nStart. For
                // example, with padding to 128, bytes 129 to 159 move down one place and byte 159
                // becomes 0x2C.
                Convert4000Emz(ar, row, nStart);
                ar.WriteByteValue((Byte)0x0D);
                ar.WriteByteValue((Byte)0x0A);
            }
            // Sanity check - just incase we got a strange exception
            catch (Exception x)
            {
                theApp.m_EventLog.LogException(x);
                // A failure while reading is reported as invalid scale data. A failure while
                // writing is reported as an internal error.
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


        /// <summary>
        /// Picks the message number and the serializer by model: EMZ-family models and non-China
        /// BC4000 use message 1021 with the EMZ layout, while China BC4000, AstraXT and AC4000XT
        /// use message 37 with the BCD layout. Unknown models return false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    nMsgNo = 1021;
                    return SerializeScaleDataEmz(ar, row) == SlpErrCode.OK;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 37;
                        return SerializeScaleDataAstraXt(ar, row) == SlpErrCode.OK;
                    }
                    nMsgNo = 1021;
                    return SerializeScaleDataEmz(ar, row) == SlpErrCode.OK;


                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 37;
                    return SerializeScaleDataAstraXt(ar, row) == SlpErrCode.OK;
            }
            return false;
        }

        /// <summary>
        /// Writes the delete request for one label. EMZ-family models use message 21 with the
        /// number written as an EMZ value. BCD models use message 7 with the number as 2 BCD
        /// digits. Other models write nothing and return false.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    nMsgNo = 21;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    break;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 7;
                        SerializeBcdValueDirect(ar, nSendRecNo, 2);
                    }
                    else
                    {
                        nMsgNo = 21;
                        SerializeEmzValueDirect(ar, nSendRecNo);
                    }
                    break;
    
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 7;
                    SerializeBcdValueDirect(ar, nSendRecNo, 2);
                    break;

                default:
                    return false;
            }
            return true;
        }

        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            SlpScaleModel nModel = ar.Model;
            if (nModel == SlpScaleModel.UNI9 ||
                nModel == SlpScaleModel.UNI8 ||
                nModel == SlpScaleModel.WMAI ||
                nModel == SlpScaleModel.UNI10 ||
                nModel == SlpScaleModel.WMMICRO
                )
            {
                nMsgNo = 21;
                if (bFirst)
                {
                    ar.WriteValue(":0245,:3781,:0246");
                    ar.WriteByteValue(0x0D);
                    ar.WriteByteValue(0x0A);
                }
                // 9,0,1041
                // 9 - delete command, 0 - dept no, 1041 label number
                ar.WriteValue("9,");
                // The department number comes from the scale attached to the serializer, so
                // ar.m_Scale must be set.
                ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                ar.WriteValue(nSendRecNo.ToString());
                ar.WriteByteValue(0x0D);
                ar.WriteByteValue(0x0A);
            }
            else
            {
                nMsgNo = 0;
                return false;
            }

            return true;
        }

        // This method is used when downloading data to the PC from the SLP (III)
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {

                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
					// The trailing comma closes the EMZ value, for example 12, for record 12.
					nMsgNo = 2021;
					ar.WriteValue(cmd.m_nStartRecNo.ToString() + ",");
                    break;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 57;
                        SerializeBcdValueDirect(ar, (int)cmd.m_nStartRecNo, 8);
                    }
                    else
                    {
                        nMsgNo = 2021;
                        ar.WriteValue(cmd.m_nStartRecNo.ToString() + ",");
                    }
                    break;
    
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 57;
                    SerializeBcdValueDirect(ar, (int)cmd.m_nStartRecNo, 8);
                    break;

                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 21;
                    ar.WriteValue(":0245,:3781,:0246");
                    ar.WriteByteValue(0x0D);
                    ar.WriteByteValue(0x0A);
                    // send 3 fields, 
                    ar.WriteValue("0,");
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    // A start number of 0 is written as the single character 0. For example,
                    // department 3 and start 0 give 0,3,0.
                    if (cmd.m_nStartRecNo == 0)
                    {
                        ar.WriteValue("0");
                    }
                    else
                    {
                        ar.WriteValue(cmd.m_nStartRecNo.ToString());
                    }
                    ar.WriteByteValue(0x0D);
                    ar.WriteByteValue(0x0A);
                    break;

                default:
                    return false;
            }
            return true;
        }

        // This method is used when downloading data to the PC from the SLP (III)
        public override bool GetCommandRequestData(SlpCommsSerialize ar, int nNextRecNo, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            SlpScaleModel nModel = ar.Model;

            if (nModel == SlpScaleModel.UNI9 ||
                nModel == SlpScaleModel.UNI8 ||
                nModel == SlpScaleModel.WMAI ||
                nModel == SlpScaleModel.UNI10 ||
                nModel == SlpScaleModel.WMMICRO
                )
            {
                // 0,2,1012
                // 0 - request label specification for label, 2 - dept no, 1012 label number 
                nMsgNo = 21;
                ar.WriteValue(":0245,:3781,:0246");
                ar.WriteByteValue(0x0D);
                ar.WriteByteValue(0x0A);
                ar.WriteValue("0,");
                ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                ar.WriteValue(nNextRecNo.ToString());
                ar.WriteByteValue(0x0D);
                ar.WriteByteValue(0x0A);
            }
            else
            {
                return false;
            }

            return true;
        }
        

        /// <summary>
        /// Parses or builds one label record by model family. When reading, the label number at the
        /// start of the buffer is first checked against the model's min/max range; if it is out of
        /// range, LabelNoErr is returned and the row is left untouched. When writing, no check is
        /// made. Unknown models give OperationNotSupported.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    if (ar.IsReading)
                    {
                        if (CheckLabelNo(ar))
                        {
                            return SerializeScaleDataEmz(ar, row);
                        }
                        else
                        {
                            return SlpErrCode.LabelNoErr;
                        }
                    }
                    else
                    {
                        return SerializeScaleDataEmz(ar, row);
                    }

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        if (ar.IsReading)
                        {
                            if (CheckLabelNo(ar))
                            {
                                return SerializeScaleDataAstraXt(ar, row);
                            }
                            else
                            {
                                return SlpErrCode.LabelNoErr;
                            }
                        }
                        else
                        {
                            return SerializeScaleDataAstraXt(ar, row);
                        }
                    }
                    if (ar.IsReading)
                    {
                        if (CheckLabelNo(ar))
                        {
                            return SerializeScaleDataEmz(ar, row);
                        }
                        else
                        {
                            return SlpErrCode.LabelNoErr;
                        }
                    }
                    else
                    {
                        return SerializeScaleDataEmz(ar, row);
                    }
    
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    if (ar.IsReading)
                    {
                        if (CheckLabelNo(ar))
                        {
                            return SerializeScaleDataAstraXt(ar, row);
                        }
                        else
                        {
                            return SlpErrCode.LabelNoErr;
                        }
                    }
                    else
                    {
                        return SerializeScaleDataAstraXt(ar, row);
                    }

                default:
                    return SlpErrCode.OperationNotSupported;
            }
        }

        /// <summary>
        /// Handles one received Net4 label record. It finds the label number among the field ids,
        /// looks up or creates the row for the scale's data set, copies the text field values,
        /// reads the binary label data from offset 162 onward, and fills in a default name. With
        /// bCompare set, the stored row is copied into a detached row, so the table itself is not
        /// changed.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList,
            out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode err = SlpErrCode.OK;
            nRecNo = 0;
            row = null;

            try
            {
                // Find Label No.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    // Only field id 0246 maps to a column, which is the label number. If no such
                    // field arrives, nRecNo stays 0 and the lookup below searches for Label_No =
                    // 0.
                    int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nfieldId != -1 && nfieldId == 0)
                    {
                        nRecNo = Convert.ToInt64(aValueList[i].ToString());
                        break;
                    }
                }

                int nDataSetId = m_ConfigDataSetTable.GetDataSetId(ar.m_Scale, true);
                // The filter string is built from numbers only, so it needs no quoting.
                DataRow[] oRows = dt.Select(string.Format("Label_No = {0} and DataSet_No = {1}", nRecNo.ToString(), nDataSetId.ToString()));
                if (oRows.Length > 0)
                {
                    if (bCompare)  // compare scale data with current data in buffer
                    {
                        // The detached copy starts from defaults and then takes the stored values.
                        // The received values below overwrite it for comparison without touching
                        // oRows[0].
                        DataRow row2 = dt.NewRow();
                        SetDefaults(row2, nRecNo, nDataSetId);
                        SlpDbServerTable.CopyRowData(row2, oRows[0]);
                        row = row2;
                    }
                    else
                    {
                        row = oRows[0];
                    }
                }
                else
                {
                    // bIsNew is only ever set to true here. The caller must reset it before each
                    // call, because this method never clears it.
                    row = dt.NewRow();
                    SetDefaults(row, nRecNo, nDataSetId);
                    bIsNew = true;
                }
                
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nfieldId != -1)
                    {
                        if (nfieldId != (int)LABFMT_FIELDS.LABEL_NO || !IsBinValue(nfieldId + 5))
                        {
                            // remove "\"" inside str
                            String sVal = aValueList[i].ToString();
                            // Removes backslash-escaped quotes first and then any remaining
                            // quotes. For example, the value "12" becomes 12.
                            sVal = sVal.Replace("\\\"", "");
                            sVal = sVal.Replace("\"", "");
                            SetValue(row, nfieldId, sVal);
                        }
                    }
                }

                // skip field id "0245" & "3781" (offset 162)
                ar.m_nOffset = 162;
                // The blob runs from offset 162 to two bytes before the end of the buffer. For
                // example, a 1000-byte buffer gives 1000 - 162 - 2 = 836 bytes.
                int nLength = ar.m_aData.Length - ar.m_nOffset - 2;
                SerializeBinValue(ar, row, (int)LABFMT_FIELDS.LABEL_DATA, nLength);
                // Reading direction: shifts the first 31 blob bytes up by one and writes the label
                // number, as BCD, into the start.
                Convert4000Emz(ar, row, nLength);
                
                byte[] aLabelData = GetBinValue(row, (int)LABFMT_FIELDS.LABEL_DATA);
                
                // Update the default record name
                string sName = GetStringValue(row, (int)LABFMT_FIELDS.NAME);
                if (sName == "")
                {
                    sName = ResourceManage.GetString("TitleLabel") + string.Format(" {0}", GetNumericValue(row, (int)LABFMT_FIELDS.LABEL_NO));
                    SetValue(row, (int)LABFMT_FIELDS.NAME, sName);
                }

                // In compare mode the detached row is never added. Otherwise only a newly created
                // row is added, since an existing row is already in the table.
                if (bIsNew && !bCompare)
                {
                    dt.Rows.Add(row);
                }

                // Label formats have no dependent child records to refresh, so the flag is
                // cleared.
                bUpdateChildren = false;
            }
            // Sanity check - just incase we got a strange exception
            catch (Exception x)
            {
                // Any failure, including a non-numeric label number, is logged and reported as
                // invalid scale data.
                theApp.m_EventLog.LogException(x);
                err = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return err;
        }

        /// <summary>
        /// Maps a Net4 field-id string to a field index: 0246 gives 0, and every other string gives
        /// -1, meaning the field is ignored.
        /// </summary>
        private int GetFieldsIdNet4(String sFieldId)
        {
            int nFieldId = -1;
            if (sFieldId == "0246")
            {
                nFieldId = 0;
            }
            return nFieldId;
        }

        /// <summary>
        /// True only for the LABEL_DATA field id.
        /// </summary>
        private bool IsBinValue(int nfieldId)
        {
            if (nfieldId == (int)LABFMT_FIELDS.LABEL_DATA)
                return true;
            return false;
        }

        /// <summary>
        /// Reads the label number at the start of the received buffer and reports whether it lies
        /// within the model's inclusive min/max label range. The read offset is put back to 0 so
        /// that the parse that follows starts again from the beginning. A missing label setup gives
        /// false.
        /// </summary>
        private bool CheckLabelNo(SlpCommsSerialize ar)
        {
            SlpSetupLabel pLabelSetup = theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(ar.Model);
            if (pLabelSetup == null)
            {
                return false;
            }
            int nMaxLabelNo = pLabelSetup.m_nMaxLabelNo;
            int nMinLabelNo = pLabelSetup.m_nMinLabelNo;

            // Is the label number valid?
            int nRecNo = 0;

            SlpScaleModel nModel = ar.Model;
            // China BC4000 follows the AC4000XT path, so its number is read as BCD.
            if (SlpUtils.IsChinaBc4000(nModel))
            {
                nModel = SlpScaleModel.AC4000XT;
            }

            switch (nModel)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.BC4000:   // EMZ protocol
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    // Link-label models carry an extra 2-digit BCD value after the number, which
                    // counts hundreds. For example, number 5 with extra 3 gives 305.
                    if (SlpUtils.IsSupportLinkLabel(nModel))
                    {
                        ar.ReadNumValue(ref nRecNo);
                        int nRecNoExtra = 0;
                        ar.ReadBcdValue(ref nRecNoExtra, 2);
                        // The offset is reset here whether or not the reads succeeded. In the
                        // branch below it is reset only after a successful read.
                        ar.m_nOffset = 0;
                        if (nRecNoExtra > 0)
                        {
                            nRecNo = nRecNo + nRecNoExtra * 100;
                        }
                    }
                    else 
                    {
                        if (ar.ReadNumValue(ref nRecNo))
                        {
                            // reset offset
                            ar.m_nOffset = 0;
                        }
                    }
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    int nPos = 0;
                    // The number is read straight from the buffer, so the stream offset is not
                    // advanced; it is still reset to 0 for the caller.
                    nRecNo = SlpConvert.Bcd2Num(ar.m_aData, ref nPos, 2);
                    ar.m_nOffset = 0;
                    break;
            }
            // Models not listed leave nRecNo at 0, so they pass only if the setup's minimum is 0
            // or less.
            return (nRecNo >= nMinLabelNo) && (nRecNo <= nMaxLabelNo);
        }

        /// <summary>
        /// Reads or writes the BCD-model blob as one binary value. Reading takes the whole received
        /// buffer, and writing always emits nMaxDataLengthAstraXt bytes. Exceptions are logged and
        /// mapped by direction.
        /// </summary>
        public SlpErrCode SerializeScaleDataAstraXt(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode err = SlpErrCode.OK;
            try
            {
                int nLength;
                if (ar.IsReading)
                {
                    nLength = ar.m_aData.Length;
                }
                else
                {
                    nLength = nMaxDataLengthAstraXt;
                }

                SerializeBinValue(ar, row, (int)LABFMT_FIELDS.LABEL_DATA, nLength);

                if (ar.IsReading)
                {
                    byte[] aLabelData = GetBinValue(row, (int)LABFMT_FIELDS.LABEL_DATA);

                    int nPos = 0;
                    // The label number is taken from the first 2 BCD digits of the received blob
                    // itself and stored in the row.
                    int nRecNo = SlpConvert.Bcd2Num(aLabelData, ref nPos, 2);
                    SetValue(row, (int)LABFMT_FIELDS.LABEL_NO, nRecNo);

                    // Update the default record name
                    string sName = GetStringValue(row, (int)LABFMT_FIELDS.NAME);
                    // An empty name is replaced by the localized title plus the number. For
                    // example, label 12 gets TitleLabel 12, and a name that already exists is
                    // kept.
                    if (sName == "")
                    {
                        sName = ResourceManage.GetString("TitleLabel") + string.Format(" {0}", nRecNo);
                        SetValue(row, (int)LABFMT_FIELDS.NAME, sName);
                    }
                }
            }
            // Sanity check - just incase we got a strange exception
            catch (Exception x)
            {
                theApp.m_EventLog.LogException(x);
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

        // Add record no at start and remove last char (to convert 4000 to emz)
        public void Convert4000Emz(SlpCommsSerialize ar, DataRow row, int  nLength)
        {
            if (nLength < 32)
            {
                return;
            }

            if (ar.IsReading)
            {
                byte[] aLabelData = GetBinValue(row, (int)LABFMT_FIELDS.LABEL_DATA);
                // Link-label models split the number into hundreds and remainder. For example, 305
                // gives link label 3 and label 5, while numbers below 100 keep link 0.
                int nLabelNo = GetNumericValue(row, (int)LABFMT_FIELDS.LABEL_NO);
                int nLinkLabel = 0;
                if (nLabelNo >= 100 && SlpUtils.IsSupportLinkLabel(ar.Model))
                {
                    nLinkLabel = nLabelNo / 100;
                    nLabelNo = nLabelNo % 100;
                }
                
                // Moves bytes 0 to 30 up to 1 to 31, from the top down so that nothing is
                // overwritten before it is copied. The original byte 31 is lost and byte 0 is
                // freed for the number.
                for (int i = 30; i >= 0; i--)
                {
                    aLabelData[i + 1] = aLabelData[i]; 
                }
                // Edits the array returned by GetBinValue in place. The link number, if any, is
                // written starting at position 1.
                SlpConvert.Num2Bcd(aLabelData, nLabelNo, 0, 2); // Add label No
                if (nLinkLabel > 0 && SlpUtils.IsSupportLinkLabel(ar.Model))
                {
                    SlpConvert.Num2Bcd(aLabelData, nLinkLabel, 1, 2); // Add label No. for linking            
                }
            }
            else
            {
                int i;
                // When writing, the blob was just written ending at m_nOffset, so m_nOffset minus
                // nLength is its first byte.
                int offset = ar.m_nOffset - nLength;
                if (ar.m_Scale.m_nModel == SlpScaleModel.UNI9 ||
                    ar.m_Scale.m_nModel == SlpScaleModel.WMAI ||
                    ar.m_Scale.m_nModel == SlpScaleModel.UNI8 ||
                    ar.m_Scale.m_nModel == SlpScaleModel.UNI10 ||
                    ar.m_Scale.m_nModel == SlpScaleModel.WMMICRO
                    )
                {
                    // For Net4 models the caller passes the blob's start position as nLength, so
                    // it is used directly as the offset.
                    offset = nLength;
                    // Moves bytes 1 to 31 down to 0 to 30, dropping the leading record byte, and
                    // then fills byte 31 with 0x2C.
                    for (i = 0; i < 31; i++)
                    {
                        ar.m_aData[offset + i] = ar.m_aData[offset + i + 1];
                    }
                    ar.m_aData[offset + 31] = 0x2C; // Should really be Bcd but the next rec nibble is not 0
                }
                else
                {
                    for (i = 0; i < 31; i++)
                    {
                        ar.m_aData[offset + i] = ar.m_aData[offset + i + 1];
                    }
                    ar.m_aData[offset + 31] = 0x2C; // Should really be Bcd but the next rec nibble is not 0
                }

                // Link-label models then have their first shifted byte cleared.
                if (SlpUtils.IsSupportLinkLabel(ar.Model))
                {
                    ar.m_aData[offset] = 0;
                }
            }
        }

        /// <summary>
        /// Reads or writes an EMZ label record: the label number, the blob and a trailing comma. On
        /// link-label models the number is written as plain text followed by a comma, and as UTF-8
        /// for UNI7 when the general setting EnableUnicodeRecNoEncoding is on. UNI7 blobs are
        /// decoded, adjusted and re-encoded before sending, as in the Net4 path. Exceptions are
        /// logged and mapped by direction.
        /// </summary>
        public SlpErrCode SerializeScaleDataEmz(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode err = SlpErrCode.OK;
            try
            {
                if (ar.IsWriting)
                {
                    if (SlpUtils.IsSupportLinkLabel(ar.Model))
                    {
                        int nRecNo = GetNumericValue(row, (int)LABFMT_FIELDS.LABEL_NO);
                        string s = string.Format("{0},", nRecNo);
                        if (ar.Model == SlpScaleModel.UNI7 && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)GeneralSetting.EnableUnicodeRecNoEncoding))
                        {
                            ar.WriteUTF8Value(s);
                        }
                        else
                        {
                            ar.WriteValue(s);
                        }
                    }
                    else
                    {
                        SerializeEmzValue(ar, row, (int)LABFMT_FIELDS.LABEL_NO);
                    }
                }
                else
                {
                    SerializeEmzValue(ar, row, (int)LABFMT_FIELDS.LABEL_NO);
                }

                // Write length by model: 2048 for IPEMZ, SR2000 and WPL5000, 2048 for UNI7, and
                // 3200 for all others, including BC4000 and AC4000.
                int nLength;
                if (ar.Model == SlpScaleModel.IPEMZ ||
                    ar.Model == SlpScaleModel.SR2000 || 
                    ar.Model == SlpScaleModel.WPL5000)
                {
                    nLength = nMaxDataLengthEmz;
                }
                else if (ar.Model == SlpScaleModel.UNI7)
                {
                    nLength = nMaxDataLengthUni7;
                }
                else
                {
                    nLength = nMaxDataLength;
                }
                
                if (ar.IsReading)
                {
                    // When reading, everything after the label number except the final comma byte
                    // is blob. For example, 3300 received bytes with the offset at 4 give 3295.
                    nLength = ar.m_aData.Length - ar.m_nOffset - 1;
                }

                if (ar.IsWriting && ar.Model == SlpScaleModel.UNI7)
                {
                    // Same decode, adjust and re-encode steps as SerializeScaleDataNet4, with
                    // fixed-text height and width set to 0. The number of bytes written comes from
                    // the label setup's maximum length.
                    byte[] aLabelData = GetBinValue(row, (int)LABFMT_FIELDS.LABEL_DATA);

                    SlpSetupLabel pLabelSetup = theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(ar.Model);
                    SlpConfigDataSet cfgDataSet = new SlpConfigDataSet();
                    cfgDataSet.m_nCountryVersion = theApp.theSetup.m_GeneralSettings.m_nCountryVersion;
                    cfgDataSet.m_nModel = ar.Model;
                    cfgDataSet.m_sName = SlpUtils.GetScaleModelName(cfgDataSet.m_nModel);
                    SlpLabelFormat labelFormat = new SlpLabelFormat();
                    labelFormat.m_LabelSetup = pLabelSetup;
                    labelFormat.m_cfgDataSet = cfgDataSet;
                    labelFormat.m_aTitles = cfgDataSet.m_aTitles;

                    // Decode into a destinct object
                    labelFormat.ConvertFromScale(aLabelData, aLabelData.Length, cfgDataSet.m_nModel);

                    foreach (SlpLabelUnit labelUnit in labelFormat.m_aUnits)
                    {
                        if (labelUnit is SlpFixedTextUnit)
                        {
                            labelUnit.SetPropByType(SlpLabelProp.Height, 0);
                            labelUnit.SetPropByType(SlpLabelProp.Width, 0);
                        }
                    }

                    // Now recode it, ready to send to the scale
                    // Conversion data will be placed into pSerializeOut - caller is responsible for deleting
                    SlpCommsSerialize ar2 = null;

                    byte[] pData = new byte[nMaxDataLength]; // Conversion utility wants this
                    err = labelFormat.ConvertToScale(pData, pData.Length, labelFormat.m_nModel ,out ar2);

                    int nLength2 = labelFormat.m_LabelSetup.GetMaxDataLength();
                    SerializeBinValueDirect(ar, ar2.GetByteData(0, nLength2), nLength2);
                    Convert4000Emz(ar, row, nLength);
                }
                else
                {
                    SerializeBinValue(ar, row, (int)LABFMT_FIELDS.LABEL_DATA, nLength);
                    Convert4000Emz(ar, row, nLength);
                }

                if (ar.IsReading)
                {
                    // Update the default record name
                    string sName = GetStringValue(row, (int)LABFMT_FIELDS.NAME);
                    // Only rows that have no name receive the default title, so names entered by
                    // the user survive a receive.
                    if (sName == "")
                    {
                        sName = ResourceManage.GetString("TitleLabel") + string.Format(" {0}", GetNumericValue(row, (int)LABFMT_FIELDS.LABEL_NO));
                        SetValue(row, (int)LABFMT_FIELDS.NAME, sName);
                    }
                }

                // Skip comma
                SkipEmzValue(ar, 1);
            }
            // Sanity check - just incase we got a strange exception
            catch (Exception x)
            {
                theApp.m_EventLog.LogException(x);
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

        ////////////////////////////////////////////////////////////////////////
        public override SlpErrCode WriteToFile(SlpScaleCmd cmd, SlpFileScale scale)
        {
            SlpErrCode err = SlpErrCode.OK;
            long nFirstRecNo = cmd.m_nStartRecNo;
            long nLastRecNo  = cmd.m_nEndRecNo;

            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
            if (nDataSetId <= 0)
            {
                return SlpErrCode.NoConfigDataSet;
            }

            try
            {
                DataTable dataTable = m_serverTable.GetDataTable();
                object[] oKeyFrom = new object[] { nFirstRecNo, nDataSetId };
                object[] oKeyTo   = new object[] { nLastRecNo,  nDataSetId };
                // FindRows is given (number, data set) bounds, so only rows of this scale's data
                // set within the number range are exported.
                DataRow[] filledRows  = m_serverTable.FindRows(dataTable, oKeyFrom, oKeyTo);
                SlpSetupLabel pLabelSetup = theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(scale.m_nModel);
                if (pLabelSetup == null)
                {
                    return SlpErrCode.NoSetupData;
                }

                string sSearchPattern;
                if (pLabelSetup.m_nMaxLabelNo < 100)
                {
                    sSearchPattern = "01F*.BIN"; // Delete all legacy FO files from the 'from' folder
                }
                else
                {
                    sSearchPattern = "FO*.BIN"; // Delete all FO files from the 'from' folder
                }

                // Delete all FO files from the destination directory
                string[] sFiles = Directory.GetFiles(scale.m_sSendFolderPath, sSearchPattern);
                // Deletion happens before the blob column is checked, so the folder is already
                // emptied of matching files even when InternalSoftError is returned below.
                foreach (string file in sFiles)
                {
                    File.Delete(file);
                }

                int nColIdx = this.GetFieldColumnIdx((int)LABFMT_FIELDS.LABEL_DATA);
                if (nColIdx >= 0)
                {
                    foreach (DataRow row in filledRows)
                    {
                        long nRecNo = this.GetRecordNo(row);
                        string fileName;
                        if (pLabelSetup.m_nMaxLabelNo < 100)
                        {
                            // For example, label 7 becomes 01FOMT07.BIN. With the four-digit
                            // pattern below, it becomes FOMT0007.BIN.
                            fileName = scale.m_sSendFolderPath + string.Format(@"\01FOMT{0:00}.BIN", nRecNo);
                        }
                        else
                        {
                            fileName = scale.m_sSendFolderPath + string.Format(@"\FOMT{0:0000}.BIN", nRecNo);
                        }
                        
                        // FileMode.Create replaces any file of the same name, and FileShare.None
                        // blocks other access while writing.
                        using (FileStream fs = new FileStream(
                            fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            // A row whose blob is DBNull makes this cast throw, which ends the
                            // export in the catch with InternalSoftError.
                            byte[] aData = (byte[])row[nColIdx];
                            fs.Write(aData, 0, aData.Length);
                        }
                    }
                }
                else
                {
                    err = SlpErrCode.InternalSoftError;
                }
            }
            // Sanity check - just incase we got a strange exception
            catch (Exception x)
            {
                theApp.m_EventLog.LogException(x);
                err = SlpErrCode.InternalSoftError;
            }

            return err;
        }


        /// <summary>
        /// Imports label blobs from the receive folder for every number in the command range that
        /// has a matching file. Existing rows of the scale's data set get the new blob, missing
        /// ones are created with a default name, and changes are committed only if at least one
        /// file was loaded.
        /// </summary>
        public override SlpErrCode ReadFromFile(SlpScaleCmd cmd, SlpFileScale scale)
        {
            SlpErrCode err = SlpErrCode.OK;
            long nFirstRecNo = cmd.m_nStartRecNo;
            long nLastRecNo  = cmd.m_nEndRecNo;

            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
            if (nDataSetId <= 0)
            {
                return SlpErrCode.NoConfigDataSet;
            }

            try
            {
                // A null setup is not checked here; it throws on first use, and the catch reports
                // it as InternalSoftError.
                SlpSetupLabel pLabelSetup = theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(scale.m_nModel);
                string fileName;
                bool bIsNewRecord;
                DataRow row;
                int nLabelColIdx = GetFieldColumnIdx((int)LABFMT_FIELDS.LABEL_DATA);
                int nRowsReceived = 0;

                // Holds the database lock across all lookups, inserts and the commit, so other
                // users of m_slpDb do not see a partly imported range.
                lock (this.m_serverTable.m_slpDb)
                {
                    DataTable dataTable = m_serverTable.GetDataTable();
                    // Every number in the range is probed. Numbers with no file are skipped
                    // silently and do not count toward nRowsReceived.
                    for (long nRecNo = nFirstRecNo; nRecNo <= nLastRecNo; nRecNo++)
                    {
                        // Look for the file
                        if (pLabelSetup.m_nMaxLabelNo < 100)
                        {
                            fileName = scale.m_sReceiveFolderPath + string.Format(@"\01FOMT{0:00}.BIN", nRecNo);
                        }
                        else
                        {
                            fileName = scale.m_sReceiveFolderPath + string.Format(@"\FOMT{0:0000}.BIN", nRecNo);
                        }
                        if (File.Exists(fileName))
                        {
                            // Found data file- now load it
                            byte[] aData = SlpUtils.GetByteFromFile(fileName);

                            // Find send data
                            object[] keys = new object[] { nRecNo, nDataSetId };
                            // Rows.Find uses the table's primary key, which must be (label number,
                            // data set) in that order to match these keys.
                            row = dataTable.Rows.Find(keys);
                            bIsNewRecord = false;
                            if (row == null)
                            {
                                row = dataTable.NewRow();
                                // The two-argument SetDefaults is used and the data set is set
                                // afterwards, so sub-label names are not given the Sub-Label n
                                // defaults on this path.
                                SetDefaults(row, nRecNo);
                                SetValue(row, (int)LABFMT_FIELDS.DATASET, nDataSetId);
                                bIsNewRecord = true;
                            }

                            // Update its data
                            row[nLabelColIdx] = aData;
                            
                            // Only new rows get the default name and are added. Existing rows keep
                            // their name and other fields; only the blob is replaced.
                            if (bIsNewRecord)
                            {
                                // Set the default record name
                                string sName = ResourceManage.GetString("TitleLabel") + string.Format(" {0}", nRecNo);
                                SetValue(row, (int)LABFMT_FIELDS.NAME, sName);
                                dataTable.Rows.Add(row);
                            }

                            nRowsReceived++;
                        }
                    }

                    // UpdateChanges is called only when something was loaded, and its error code
                    // becomes the result.
                    if (nRowsReceived > 0)
                    {
                        err = m_serverTable.UpdateChanges(false, "", 0);
                    }
                }
            }
            // Sanity check - just incase we got a strange exception
            catch (Exception x)
            {
                theApp.m_EventLog.LogException(x);
                err = SlpErrCode.InternalSoftError;
            }

            return err;
        }

        /// <summary>
        /// True only when the data-set row exists and its model and country version both equal the
        /// given model and the current general setting. An unknown data set gives false.
        /// </summary>
        public bool IsMatchCurrentCountry(int nDataSetId, SlpScaleModel nModel)
        {
            DataRow row = m_ConfigDataSetTable.GetDataRowByDataSetId(nDataSetId);
            if(row != null)
            {
                int nCountryVersion = GetNumericValue(row, (int)ConfigDataSetTable.DataFields.CountryVersion);
                int nScaleId = GetNumericValue(row, (int)ConfigDataSetTable.DataFields.Model);
                return (((int)nModel == nScaleId)
                    && nCountryVersion == (int)theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            }

            return false;
        }

        /// <summary>
        /// Writes one IZ CSV line: the label number and the name, each through
        /// WriteUTF8ValueDoubleQuotes, separated by a comma and ended with Environment.NewLine. Any
        /// exception is logged and gives false.
        /// </summary>
        public override bool GetScaleSendDataIz(SlpCommsSerialize ar, DataRow row, long nRecNo, ScaleSpecification spec)
        {
            //#FIELDNAME No.,Label Name

            try
            {
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)LABFMT_FIELDS.LABEL_NO));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)LABFMT_FIELDS.NAME));
                ar.WriteValue(Environment.NewLine);
            }
            catch (Exception x)
            {
                theApp.m_EventLog.LogException(x);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes each label blob of the selected range and the scale's data set to its own file
        /// named sDataPath, a dash, and the label number zero-padded to 2 digits. The list returns
        /// the paths in the order written. Unlike WriteToFile, no existing files are deleted first.
        /// </summary>
        public SlpErrCode WriteToFileIz(SlpScaleCmd cmd, SlpScale scale, string sDataPath, out List<string> sDataPathList)
        {
            SlpErrCode err = SlpErrCode.OK;
            sDataPathList = new List<string>();
            long nFirstRecNo = cmd.m_nStartRecNo;
            long nLastRecNo = cmd.m_nEndRecNo;

            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
            if (nDataSetId <= 0)
            {
                return SlpErrCode.NoConfigDataSet;
            }

            try
            {
                DataTable dataTable = m_serverTable.GetDataTable();
                object[] oKeyFrom = new object[] { nFirstRecNo, nDataSetId };
                object[] oKeyTo = new object[] { nLastRecNo, nDataSetId };
                DataRow[] filledRows = m_serverTable.FindRows(dataTable, oKeyFrom, oKeyTo);
                SlpSetupLabel pLabelSetup = theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(scale.m_nModel);
                if (pLabelSetup == null)
                {
                    return SlpErrCode.NoSetupData;
                }

                int nColIdx = this.GetFieldColumnIdx((int)LABFMT_FIELDS.LABEL_DATA);
                if (nColIdx >= 0)
                {
                    foreach (DataRow row in filledRows)
                    {
                        long nRecNo = this.GetRecordNo(row);
                        string fileName;
                        // The pad width is the digit count of the IZ7000 maximum, 99, which is 2.
                        // For example, label 7 gives path-07, and label 123 stays path-123, since
                        // PadLeft does not truncate.
                        var nMaxRecNo = LabelFormatTable.GetMaxRecNo(SlpScaleModel.IZ7000).ToString();
                        var nApndLength = nMaxRecNo.Length;
                        fileName = sDataPath + "-" + nRecNo.ToString().PadLeft(nApndLength, '0');

                        using (FileStream fs = new FileStream(
                            fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            byte[] aData = (byte[])row[nColIdx];
                            fs.Write(aData, 0, aData.Length);
                        }
                        // A path is added only after its file has been written, so after a failure
                        // the list holds only the files that were completed.
                        sDataPathList.Add(fileName);
                    }
                }
                else
                {
                    err = SlpErrCode.InternalSoftError;
                }
            }
            // Sanity check - just incase we got a strange exception
            catch (Exception x)
            {
                theApp.m_EventLog.LogException(x);
                err = SlpErrCode.InternalSoftError;
            }

            return err;
        }

        /// <summary>
        /// Writes the label number to delete. A non-zero number is followed by CR LF, and 0 is
        /// written without a line end. It always returns true.
        /// </summary>
        public override bool GetScaleDeleteDataIz(SlpCommsSerialize ar, int nSendRecNo, ScaleSpecification spec)
        {
            // delete all label
            //, accept 1-99
            ar.WriteValue(nSendRecNo.ToString());
            if (nSendRecNo != 0)
            {
                ar.WriteByteValue((Byte)0x0D);
                ar.WriteByteValue((Byte)0x0A);
            }

            return true;
        }

        #endregion

    }
}

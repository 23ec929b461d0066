/*
 * Keeps the logo table, whose rows hold a bitmap keyed by logo number and data set, and moves
 * those rows between the database and scales of several models. Bitmaps received in a scale
 * message are checked by a trial decode, compressed with SlpUtils.CompressBitmap and stored with a
 * compression flag and length. Outgoing paths decompress before writing bytes to a message or
 * file. Each protocol entry point switches on the scale model and picks a message number and an
 * encoding: EMZ values, two-byte BCD, Net4 field-id lines, BMP files in a folder, or numbered
 * files for IZ7000. The data set for the lookups comes from m_ConfigDataSetTable, so that field
 * must be set before these calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Data;
using System.Reflection.Emit;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Serializable table of logos. AddTableFields defines six columns indexed by LOGO_FIELDS
    /// values, and the other members translate rows to and from scale messages and files.
    /// </summary>
    [Serializable]
    public class LogoTable : SlpDbTable
    {
        /// <summary>
        /// Resolves the data set id for a scale. GetSendRecCount, GetReceiveRow,
        /// ProcessReceivedRecordNet4, WriteToFile, ReadFromFile and WriteToFileIz dereference it,
        /// and the constructor leaves it null, so it must be assigned after construction.
        /// </summary>
        public ConfigDataSetTable m_ConfigDataSetTable;

        public LogoTable()
            : base()
        {
        }

        /// <summary>
        /// Maximum logo name length; the LogoName column is created two characters wider than this.
        /// </summary>
        public const int nMaxNameLength = 40;
        /// <summary>
        /// Highest logo number the table reports through MaxRecNo. It is also the limit GetMaxRecNo
        /// grants UNI9 and UNI10 when four-digit logos are enabled.
        /// </summary>
        public const int nMaxRecNo = 9999;
        /// <summary>
        /// Width used when the logo number is written as a string without double quotes in
        /// SerializeScaleDataDescBitmap.
        /// </summary>
        public const int DESC_BITMAP_LOGO_NO_LEN = 8;
        /// <summary>
        /// Taken from LOGO_FIELDS_END rather than counted from AddTableFields, so the enum and the
        /// column list must be kept in step.
        /// </summary>
        public override int FieldCnt
        {
            get { return (int)LOGO_FIELDS.LOGO_FIELDS_END; }
        }
        public override long MaxRecNo
        {
            get { return nMaxRecNo; }
        }

        /// <summary>
        /// Gives the highest logo number a model can hold. The default is 999 and IZ7000 gets 99.
        /// UNI9 or UNI10 get 9999 only when the SupportSending4DigitLogo setting is on, so UNI10
        /// with the setting off still gets 999. WriteToFileIz uses the IZ7000 value only for its
        /// digit count.
        /// </summary>
        public static int GetMaxRecNo(SlpScaleModel nModel)
        {
            int nMax = 999;

            switch (nModel)
            {
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI10:
                    {
                        if (SlpUtils.GetSetting(SlpSettingId.SupportSending4DigitLogo) == true) {
                            nMax = (int)nMaxRecNo;
                        }
                    } break;
                
                case SlpScaleModel.IZ7000:
                    {
                        nMax = 99;
                    } break;

                default: break;
            }
            return nMax;
        }

        /// <summary>
        /// Logo_No and DataSet_No must match the names used in the dt.Select filter of
        /// ProcessReceivedRecordNet4. The last argument ties each column to the LOGO_FIELDS index
        /// used by GetValue and SetValue.
        /// </summary>
        public override void AddTableFields()
        {
            AddField("Logo_No", dbType.dbInteger, (int)LOGO_FIELDS.LOGO_NO);
            AddField("LogoName", dbType.dbText, (int)LOGO_FIELDS.NAME, nMaxNameLength + 2);
            AddField("DataSet_No", dbType.dbInteger, (int)LOGO_FIELDS.DATASET);
            AddField("IsCompressData", dbType.dbByte, (int)LOGO_FIELDS.BMP_COMPRESSION);
            AddField("DataLength", dbType.dbInteger, (int)LOGO_FIELDS.BMP_DATA_LENGTH);
            AddField("BmpData", dbType.dbBinImage, (int)LOGO_FIELDS.BITMAP_DATA);
        }

        public override bool LogRecUpdOnceOnly()
        {
            return true;
        }

        /// <summary>
        /// Passes null to the base in place of the supplied event log; the user name and all other
        /// arguments go through unchanged.
        /// </summary>
        public override bool UpdateAndLogValue(SlpEventLog eventLog, string sUserName, int nFieldId, DataRow oldRow, ref ArrayList aZoneValues,
                int nPriceZone, object oValue, bool bIsNew, ref bool bIsRowModified)
        {
            return (base.UpdateAndLogValue(null, sUserName, nFieldId, oldRow, ref aZoneValues, nPriceZone,
                    oValue, bIsNew, ref bIsRowModified));
        }

        /// <summary>
        /// Empty override: deleting a logo writes no entry here.
        /// </summary>
        public override void LogDeletion(SlpEventLog eventLog, string sUserName, String sRecNo)
        {
        }

        /// <summary>
        /// Applies the base defaults for the logo number, then sets the data set, which together
        /// with the number forms the row's lookup key.
        /// </summary>
        public void SetDefaults(DataRow row, long nLogoNo, int nDataSetId)
        {
            SetDefaults(row, nLogoNo);
            SetValue(row, (int)LOGO_FIELDS.DATASET, nDataSetId);
        }

        /// <summary>
        /// Replaces the bitmap column with its compressed form and records flag 1 and the
        /// compressed length. If SlpUtils.CompressBitmap returns null, the raw bytes are kept with
        /// flag 0 and their own length, and InternalSoftError is returned. The receive callers
        /// ignore this result, so such a row is stored uncompressed and DecompressBitmap later
        /// passes it through unchanged.
        /// </summary>
        public SlpErrCode CompressBitmap(DataRow row)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            byte[] byteReceiveData = GetBinValue(row, (int)LOGO_FIELDS.BITMAP_DATA);

            byte[] byteCompressData = SlpUtils.CompressBitmap(byteReceiveData);
            if (byteCompressData != null)
            {
                SetValue(row, (int)LOGO_FIELDS.BITMAP_DATA, byteCompressData);
                SetValue(row, (int)LOGO_FIELDS.BMP_COMPRESSION, (int)1);
                SetValue(row, (int)LOGO_FIELDS.BMP_DATA_LENGTH, byteCompressData.Length);
            }
            else
            {
                SetValue(row, (int)LOGO_FIELDS.BITMAP_DATA, byteReceiveData);
                SetValue(row, (int)LOGO_FIELDS.BMP_COMPRESSION, (int)0);
                SetValue(row, (int)LOGO_FIELDS.BMP_DATA_LENGTH, byteReceiveData.Length);
                nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }

        /// <summary>
        /// Logoが白黒であること
        /// <return>false/true : 白黒/その他</return>
        /// </summary>
        private bool CheckBmpColor(DataRow row)
        {
            // Any failure below, including missing bitmap data or an undecodable stream, is logged
            // and ends at the final return true, so callers treat it the same as a non-monochrome
            // logo.
            System.Drawing.Bitmap oBmp = null;
            try
            {
                byte[] byteReceiveData = GetBinValue(row, (int)LOGO_FIELDS.BITMAP_DATA);
                using (MemoryStream msReceiveBitmap = new MemoryStream(byteReceiveData))
                {
                    using (BinaryReader br = new BinaryReader(msReceiveBitmap))
                    {
                        //2バイトスキップ
                        br.ReadInt16();

                        // Bytes 2 to 5 of a BMP file header hold the whole file size as a
                        // little-endian 32-bit value. Comparing it with the stored length catches
                        // truncated or padded data before any decoding.
                        int nSize = br.ReadInt32();//BMPのサイズ
                        if (nSize != byteReceiveData.Length)
                        {
                            //サイズが不一致の場合は正しいファイルが受信していないと判断する。
                            return true;
                        }
                        oBmp = new System.Drawing.Bitmap(msReceiveBitmap);
                        // Only 1-bit indexed pixel data counts as monochrome; an 8-bit image using
                        // only black and white still returns true.
                        if (oBmp.PixelFormat != PixelFormat.Format1bppIndexed)
                        {
                            row.ItemArray[(int)LOGO_FIELDS.BMP_DATA_LENGTH] = 0;
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
            }
            finally
            {
                // The Bitmap is disposed here rather than by a using block so that the early
                // returns and the exception path all release it.
                if (oBmp != null)
                    oBmp.Dispose();
            }
            return true;
        }
        /// <summary>
        /// Returns the stored bytes decompressed when the flag is 1, otherwise exactly as stored,
        /// which may be null. The Net4, EMZ and AstraXT writers read the result's Length, so a row
        /// without bitmap data sends them into their catch blocks.
        /// </summary>
        public byte[] DecompressBitmap(DataRow row)
        {
            int nCompress = GetNumericValue(row, (int)LOGO_FIELDS.BMP_COMPRESSION);
            byte[] byteReceiveData = GetBinValue(row, (int)LOGO_FIELDS.BITMAP_DATA);

            if (byteReceiveData != null && nCompress == 1)
            {
                return SlpUtils.DecompressBitmap(byteReceiveData);
            }
            else
                return byteReceiveData;
        }
        /// <summary>
        /// Counts the logos that would be sent: same data set as the scale, number within the
        /// command range, and not excluded by the scale's filter. Returns 0 when the scale has no
        /// configured data set.
        /// </summary>
        public override long GetSendRecCount(SlpScale scale, SlpScaleCmd scaleCmd, ArrayList aAllRecords)
        {
            long nCount = 0;
            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, false);
            if (nDataSetId <= 0)
            {
                //No configured data set.
                return 0;
            }
            // The loop stops at the first record numbered above the end, so aAllRecords must be in
            // ascending logo order. For example, range 5 to 10 over numbers 3, 5, 7, 12 counts 5
            // and 7 and stops at 12. A record of another data set beyond the end also stops the
            // scan.
            foreach (ArrayList record in aAllRecords)
            {
                int nRecNo = Convert.ToInt32(record[(int)LOGO_FIELDS.LOGO_NO]);
                int nDataSet = Convert.ToInt32(record[(int)LOGO_FIELDS.DATASET]);
                if (nDataSetId == nDataSet && nRecNo >= scaleCmd.m_nStartRecNo
                    && nRecNo <= scaleCmd.m_nEndRecNo && !scale.ExcludedByFilter(record, scaleCmd.m_nTableId))
                {
                    nCount++;
                }
                if (nRecNo > scaleCmd.m_nEndRecNo)
                    break;
            }
            return nCount;
        }

        /// <summary>
        /// Works out the received logo number. The EMZ-family models defer to the base reader,
        /// while the China BC4000 variant, AstraXT and AC4000XT take two BCD bytes from the start
        /// of the data. Only those BCD results are range-checked with IsValidRecNo here, and
        /// unlisted models are rejected as invalid data.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            int nOffset = 0;
            nRecNo = 0;
            switch (scale.m_nModel)
            {
                case SlpScaleModel.AC4000://Emz code
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                case SlpScaleModel.BC4000:
                    {
                        // This China check also picks the message family in GetScaleSendData,
                        // GetScaleDeleteData, GetCommandRequestData and ProcessReceivedRecord, so
                        // all of them switch between BCD and EMZ together.
                        if (SlpUtils.IsChinaBc4000(scale.m_nModel))
                        {
                            nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 2);
                        }
                        else
                        {
                            return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                        }
                    }
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    {
                        nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 2);
                    } break;

                default:
                    return SlpErrCode.ScaleReceiveDataInvalid;
            }
            if (IsValidRecNo(nRecNo))
                return SlpErrCode.OK;
            else
                return SlpErrCode.ScaleReceiveDataInvalid;
        }

        /// <summary>
        /// Finds or creates the row for a received logo. The same (number, data set) pair is passed
        /// as both bounds of FindRows, giving an exact match. A new row gets defaults and the data
        /// set but is not added to the table here; bNew tells the caller to add it. Any exception
        /// is logged and reported as InternalSoftError.
        /// </summary>
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData,
                out long nRecNo, out DataRow row, out bool bNew)
        {
            SlpErrCode ret = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            bNew = false;
            try
            {
                ret = ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                if (ret == SlpErrCode.OK)
                {
                    int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
                    DataTable dt = table.GetDataTable();
                    object[] obFindFrom = { (int)nRecNo, nDataSetId };
                    DataRow[] foundRows = table.FindRows(dt, obFindFrom, obFindFrom);
                    if (foundRows.Length > 0)
                    {
                        row = foundRows[0];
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
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                ret = SlpErrCode.InternalSoftError;
            }
            return ret;
        }

        /// <summary>
        /// Chooses the send message number and encoder per model. The EMZ group uses 1020, and
        /// AC4000 and the non-China BC4000 use 1036, both written by SerializeScaleDataEmz.
        /// AstraXT, AC4000XT and the China BC4000 use 38 with the BCD encoder. Other models return
        /// false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    {
                        nMsgNo = 1020;
                        return SerializeScaleDataEmz(ar, row) == SlpErrCode.OK;
                    }
                case SlpScaleModel.AC4000:
                    {
                        nMsgNo = 1036;
                        return SerializeScaleDataEmz(ar, row) == SlpErrCode.OK;
                    }
                case SlpScaleModel.BC4000:
                    {
                        if (SlpUtils.IsChinaBc4000(ar.Model))
                        {
                            nMsgNo = 38;
                            return SerializeScaleDataAstraXt(ar, row) == SlpErrCode.OK;
                        }
                        else
                        {
                            nMsgNo = 1036;
                            return SerializeScaleDataEmz(ar, row) == SlpErrCode.OK;
                        }
                    }

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    {
                        nMsgNo = 38;
                        return SerializeScaleDataAstraXt(ar, row) == SlpErrCode.OK;
                    }
            }
            return false;
        }

        /// <summary>
        /// Variant used when a send code is given. Only UNI7 is handled, with message 1020 and the
        /// description-bitmap layout; every other model returns false.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, String sSendCode, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI7:
                    {
                        nMsgNo = 1020;
                        return SerializeScaleDataDescBitmap(ar, row) == SlpErrCode.OK;
                    }
            }
            return false;
        }

        /// <summary>
        /// Builds a delete request for one logo. The EMZ group and AC4000 write the number as an
        /// EMZ value under messages 20 and 36, and the BCD models write it as two BCD bytes under
        /// message 8. Unlisted models return false before anything is written.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    {
                        nMsgNo = 20;
                        SerializeEmzValueDirect(ar, nSendRecNo);
                    } break;
                case SlpScaleModel.AC4000:
                    {
                        nMsgNo = 36;
                        SerializeEmzValueDirect(ar, nSendRecNo);
                    } break;
                case SlpScaleModel.BC4000:
                    {
                        if (SlpUtils.IsChinaBc4000(ar.Model))
                        {
                            nMsgNo = 8;
                            SerializeBcdValueDirect(ar, nSendRecNo, 2);
                        }
                        else
                        {
                            nMsgNo = 36;
                            SerializeEmzValueDirect(ar, nSendRecNo);
                        }
                    } break;
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    {
                        nMsgNo = 8;
                        SerializeBcdValueDirect(ar, nSendRecNo, 2);
                    } break;
                default: return false;
            }
            return true;
        }


        /// <summary>
        /// Writes the request for logo data. EMZ models send a zero record count, BCD models send a
        /// zero BCD number, and the Net4 models (WMAI, UNI8, UNI9, UNI10, WMMICRO) send a field-id
        /// line followed by a value line.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    {
                        nMsgNo = 2020;
                        ar.WriteValue("0,");//num of records - not required so 0
                    } break;

                case SlpScaleModel.AC4000:
                    {
                        nMsgNo = 2036;
                        ar.WriteValue("0,");//num of records - not required so 0
                    } break;
                case SlpScaleModel.BC4000:
                    {
                        if (SlpUtils.IsChinaBc4000(ar.Model))
                        {
                            nMsgNo = 58;
                            SerializeBcdValueDirect(ar, 0, 2);
                        }
                        else
                        {
                            nMsgNo = 2036;
                            ar.WriteValue("0,");//num of records - not required so 0
                        }
                    } break;
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    {
                        nMsgNo = 58;
                        SerializeBcdValueDirect(ar, 0, 2);
                    } break;
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    {
                        nMsgNo = 20;
                        // The Net4 request is two lines, each ended by CR LF. The first names
                        // three field ids; the second gives the values in the same order: 0, the
                        // department number and logo 0.
                        ar.WriteValue(":0247,");//send field Id: Logo number.
                        ar.WriteValue(":3779,");//send field Id: Dept. number.
                        ar.WriteValue(":0249");//send field Id: Image.  
                        ar.WriteByteValue(13);
                        ar.WriteByteValue(10);

                        ar.WriteValue("0,");
                        ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                        ar.WriteValue("0");
                        ar.WriteByteValue(13);
                        ar.WriteByteValue(10);
                    } break;

                default: return false;
            }
            return true;
        }

        public override bool GetCommandRequestData(SlpCommsSerialize ar, int nNextRecNo, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    {
                        nMsgNo = 20;
                        ar.WriteValue(":0247,");//send field Id: Logo number.
                        ar.WriteValue(":3779,");//send field Id: Dept. number.
                        ar.WriteValue(":0249");//send field Id: Image.            
                        ar.WriteByteValue(13);
                        ar.WriteByteValue(10);

                        ar.WriteValue("0,");
                        ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                        ar.WriteValue(nNextRecNo.ToString());
                        ar.WriteByteValue(13);
                        ar.WriteByteValue(10);
                    }
                    break;
                default: return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the Net4 field-id header through SerializeFieldId, where only the last id passes
        /// true as its flag, then closes the line with CR LF.
        /// </summary>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            SerializeFieldId(ar, "0247", false);//Logo number
            SerializeFieldId(ar, "3779", false);//Dept.No
            SerializeFieldId(ar, "0249", true);//Image
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }
        /// <summary>
        /// Wrapper that always passes 0 as the last argument of SerializeFieldsId.
        /// </summary>
        void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        /// <summary>
        /// Maps a Net4 field id to a LOGO_FIELDS index. Only "0249" is recognised, returning the
        /// LOGO_NO index; every other id returns -1, so callers skip it.
        /// </summary>
        int GetFieldsIdNet4(string sFieldId)
        {
            int nRet = -1;
            switch (sFieldId)
            {
                case "0249": nRet = (int)LOGO_FIELDS.LOGO_NO; break;//0249
            }

            return nRet;
        }

        /// <summary>
        /// Turns one received Net4 record into a row. The logo number comes from the first
        /// recognised field id, and the row is found by number and data set or created. The bitmap
        /// is then read from a fixed offset, checked, compressed and named. A new row is added to
        /// dt only when not comparing. Errors are logged and reported as ScaleReceiveDataInvalid.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row,
                out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode ret = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            try
            {
                int nVal;
                // The loop breaks after the first recognised field id, so only one value sets
                // nRecNo. If none is recognised, nRecNo stays 0 and the lookup below searches for
                // logo 0.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    nVal = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nVal != -1)
                    {
                        switch (nVal)
                        {
                            case (int)LOGO_FIELDS.LOGO_NO:
                                nRecNo = Convert.ToInt64(aValueList[i].ToString());
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                }
                int nDataSetId = m_ConfigDataSetTable.GetDataSetId(ar.m_Scale, true);

                // Both key values are integers, so they are formatted into the filter without
                // quotes.
                DataRow[] foundRows = dt.Select(String.Format("Logo_No = {0} and DataSet_No = {1}",
                    nRecNo.ToString(), nDataSetId.ToString()));
                if (foundRows.Length > 0)
                {
                    // With bCompare the caller gets a separate new row, passed with the stored row
                    // to CopyRowData, instead of the stored row itself.
                    if (bCompare)
                    {
                        DataRow newRow = dt.NewRow();
                        SetDefaults(newRow, nRecNo, nDataSetId);
                        SlpDbServerTable.CopyRowData(newRow, foundRows[0]);
                        row = newRow;
                    }
                    else
                    {
                        row = foundRows[0];
                    }
                }
                else
                {
                    row = dt.NewRow();
                    SetDefaults(row, nRecNo, nDataSetId);
                    // bIsNew is only ever set to true here, so the caller must pass it in as
                    // false.
                    bIsNew = true;
                }

                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    nVal = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nVal != -1)
                    {
                        // A recognised value is written unless nVal is 0 and IsBinValue accepts
                        // nVal plus the BITMAP_DATA index. Written values have escaped and plain
                        // double quotes removed first.
                        if ((nVal == 0 && IsBinValue(nVal + (int)LOGO_FIELDS.BITMAP_DATA)) == false)
                        {
                            String sVal = aValueList[i].ToString();
                            sVal = sVal.Replace("\\\"", "");
                            sVal = sVal.Replace("\"", "");
                            SetValue(row, nVal, sVal);
                        }
                    }
                }

                //バイナリデータは受信時データを領域に入れるためのオフセットが必要。
                ar.m_nOffset = 154 + 8;
                // Binary data starts at offset 162 and runs to two bytes before the end of the
                // message; a 10,000-byte message yields 9,836 bitmap bytes.
                int nBinLength = ar.m_aData.Length - ar.m_nOffset - 2;
                SerializeBinValue(ar, row, (int)LOGO_FIELDS.BITMAP_DATA, nBinLength);
                // A bitmap that fails the monochrome check sets the shared m_bLogoBad flag and
                // returns OK at once. It is then neither compressed, named nor added to dt.
                if (CheckBmpColor(row))
                {
                    theApp.m_bLogoBad = true;
                    row.ItemArray[(int)LOGO_FIELDS.BMP_DATA_LENGTH] = 0;
                    return ret;
                }
                // After compression, the bytes are decompressed again, decoded as an image, and a
                // blank Bitmap of the same size is created. The empty using body means this only
                // tests that decoding works; a failure sets m_bLogoBad without rejecting the row.
                this.CompressBitmap(row);
                try
                {
                    int nCompress = GetNumericValue(row, (int)LOGO_FIELDS.BMP_COMPRESSION);
                    using (System.IO.MemoryStream stm = new System.IO.MemoryStream((DecompressBitmap(row))))
                    using (System.Drawing.Image picture = System.Drawing.Image.FromStream(stm))
                    using (System.Drawing.Bitmap bm = new Bitmap(picture.Width, picture.Height))
                    {
                    }
                }
                catch
                {
                    theApp.m_bLogoBad = true;
                }

                // A blank name is replaced by the LogoItemName resource text, a space and the logo
                // number, so logo 12 becomes that text followed by " 12". A name already on the
                // row is kept.
                String sLogoName = GetStringValue(row, (int)LOGO_FIELDS.NAME);
                if (sLogoName == "")
                {
                    sLogoName = ResourceManage.GetString("LogoItemName") + String.Format(" {0}", GetNumericValue(row, (int)LOGO_FIELDS.LOGO_NO));
                    SetValue(row, (int)LOGO_FIELDS.NAME, sLogoName);
                }
                if (bIsNew && !bCompare)
                {
                    dt.Rows.Add(row);
                }
                // Reached only when the bitmap passed the monochrome check; the early return above
                // leaves bUpdateChildren as the caller passed it.
                bUpdateChildren = false; //No need to do child updates
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                ret = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return ret;
        }

        /// <summary>
        /// True only for field index 5.
        /// </summary>
        bool IsBinValue(int nfieldId)
        {
            if (nfieldId == 5)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends one logo to a Net4 model under message 20; other models return false.
        /// </summary>
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    {
                        nMsgNo = 20;
                        SerializeScaleDataNet4(ar, row, nScaleId);
                    }
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the Net4 send layout: read type 1, the department number for nScaleId and the
        /// logo number as EMZ values, zero padding up to offset 128, then the decompressed bitmap
        /// and CR LF.
        /// </summary>
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode ret = SlpErrCode.OK;
            try
            {
                int nReadType = 1;
                SerializeEmzValueDirect(ar, nReadType);
                int nValue = GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nValue);
                SerializeEmzValue(ar, row, (int)LOGO_FIELDS.LOGO_NO);

                //Serialize sendcode data.
                int nOffset = ar.m_nOffset;
                // Padding brings the data to offset 128 before the bitmap starts. An offset of 15
                // after the three values adds 113 zero bytes; if the values already reach 128, the
                // bitmap follows directly.
                if (ar.m_nOffset < 128)
                {
                    for (int i = nOffset; i < 128; i++)
                    {
                        //send "0" data.
                        ar.WriteByteValue(0);
                    }
                }

                //Serialize bmp data.
                byte[] byteSendBmp = DecompressBitmap(row);
                SerializeBinValueDirect(ar, byteSendBmp, byteSendBmp.Length);
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                // Every serializer in this class splits errors this way: ScaleReceiveDataInvalid
                // when reading, InternalSoftError when writing.
                if (ar.IsReading)
                {
                    ret = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    ret = SlpErrCode.InternalSoftError;
                }
            }

            return ret;
        }

        /// <summary>
        /// Net4 delete for one logo under message 20. bFirst decides whether the field-id header is
        /// written, so a run of deletes can share one header.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    {
                        nMsgNo = 20;
                        SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    } break;

                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                ar.WriteValue(":0247,");//send field Id: Logo number.
                ar.WriteValue(":3779,");//send field Id: Dept. number.
                ar.WriteValue(":0249");//send field Id: Image.
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            ar.WriteValue("9,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
        }

        /// <summary>
        /// Decodes a received record into an existing row using the same bidirectional serializer
        /// chosen for sending that model. Unlisted models get OperationNotSupported.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            SlpErrCode ret = SlpErrCode.OK;
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    {
                        ret = SerializeScaleDataEmz(ar, row);
                    } break;
                case SlpScaleModel.BC4000:
                    {
                        if (SlpUtils.IsChinaBc4000(ar.Model))
                        {
                            ret = SerializeScaleDataAstraXt(ar, row);
                        }
                        else
                        {
                            ret = SerializeScaleDataEmz(ar, row);
                        }
                    } break;
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    {
                        ret = SerializeScaleDataAstraXt(ar, row);
                    } break;
                default:
                    ret = SlpErrCode.OperationNotSupported;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Bidirectional BCD layout: the logo number as two BCD bytes, then the bitmap. Writing
        /// sends the decompressed bitmap. Reading takes every remaining byte as the bitmap,
        /// compresses it, test-decodes it and names it, without the monochrome check applied by the
        /// EMZ and Net4 readers.
        /// </summary>
        public SlpErrCode SerializeScaleDataAstraXt(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode ret = SlpErrCode.OK;
            try
            {
                SerializeBcdValue(ar, row, (int)LOGO_FIELDS.LOGO_NO, 2);
                if (ar.IsWriting)
                {
                    byte[] byteBmp = DecompressBitmap(row);
                    SerializeBinValueDirect(ar, byteBmp, byteBmp.Length);
                }
                else
                {
                    // No trailing separator is taken off the length here, unlike the EMZ reader.
                    int nBinLength = ar.m_aData.Length - ar.m_nOffset;
                    SerializeBinValue(ar, row, (int)LOGO_FIELDS.BITMAP_DATA, nBinLength);
                    CompressBitmap(row);
                    try
                    {
                        using (System.IO.MemoryStream stm = new System.IO.MemoryStream((DecompressBitmap(row))))
                        using (System.Drawing.Image picture = System.Drawing.Image.FromStream(stm))
                        using (System.Drawing.Bitmap bm = new Bitmap(picture.Width, picture.Height))
                        {
                        }
                    }
                    catch
                    {
                        theApp.m_bLogoBad = true;
                    }
                    String sLogoName = GetStringValue(row, (int)LOGO_FIELDS.NAME);
                    if (sLogoName == "")
                    {
                        // This path names new logos from the Logo resource key, while the EMZ and
                        // Net4 readers use LogoItemName.
                        sLogoName = ResourceManage.GetString("Logo") + String.Format(" {0}", GetNumericValue(row, (int)LOGO_FIELDS.LOGO_NO));
                        SetValue(row, (int)LOGO_FIELDS.NAME, sLogoName);
                    }
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    ret = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    ret = SlpErrCode.InternalSoftError;
                }
            }
            return ret;
        }

        /// <summary>
        /// Bidirectional EMZ layout: the logo number as an EMZ value, the bitmap, then a
        /// SkipEmzValue call. Reading adds size limits, the monochrome check, compression, a decode
        /// test and a default name.
        /// </summary>
        public SlpErrCode SerializeScaleDataEmz(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode ret = SlpErrCode.OK;
            try
            {
                SerializeEmzValue(ar, row, (int)LOGO_FIELDS.LOGO_NO);
                if (ar.IsWriting)
                {
                    byte[] byteBmp = DecompressBitmap(row);
                    SerializeBinValueDirect(ar, byteBmp, byteBmp.Length);
                }
                else
                {
                    // Every model except AC4000 and BC4000 ends the binary value with a comma,
                    // which is dropped from the length.
                    int nBinLength = ar.m_aData.Length - ar.m_nOffset;
                    if (ar.Model != SlpScaleModel.AC4000 && ar.Model != SlpScaleModel.BC4000)
                    {
                        nBinLength--;//"," MUST be sent on end of binary value.
                    }
                    switch (ar.Model)
                    {
                        case SlpScaleModel.SR2000:
                        case SlpScaleModel.WPL5000:
                        case SlpScaleModel.IPEMZ:
                            {
                                // The limit is 25 KB, 25,600 bytes, so a 30,000-byte SR2000 logo
                                // is rejected. A rejected logo returns OK before its bytes are
                                // read into the row, and the trailing SkipEmzValue is not run.
                                int nSize = 25 * 1024;
                                if (nBinLength > nSize)
                                {
                                    //Too large to send.
                                    //Multiply ＝V28 画像ファイルは25KByteを使用して下さい。
                                    row.ItemArray[(int)LOGO_FIELDS.BMP_DATA_LENGTH] = 0;
                                    return ret;
                                }
                            }
                            break;
                        case SlpScaleModel.UNI7:
                            {
                                // UNI7 allows less than 512 KB; 524,288 bytes or more is rejected
                                // in the same way.
                                if (nBinLength >= 512 * 1024)
                                {
                                    //Too large to send.
                                    row.ItemArray[(int)LOGO_FIELDS.BMP_DATA_LENGTH] = 0;
                                    return ret;
                                }
                            }
                            break;
                    }
                    SerializeBinValue(ar, row, (int)LOGO_FIELDS.BITMAP_DATA, nBinLength);
                    // A non-monochrome bitmap sets m_bLogoBad and returns OK before compression,
                    // naming and the trailing skip.
                    if (CheckBmpColor(row))
                    {
                        theApp.m_bLogoBad = true;
                        row.ItemArray[(int)LOGO_FIELDS.BMP_DATA_LENGTH] = 0;
                        return ret;
                    }

                    CompressBitmap(row);
                    try
                    {
                        int nCompress = GetNumericValue(row, (int)LOGO_FIELDS.BMP_COMPRESSION);
                        using (System.IO.MemoryStream stm = new System.IO.MemoryStream((DecompressBitmap(row))))
                        using (System.Drawing.Image picture = System.Drawing.Image.FromStream(stm))
                        using (System.Drawing.Bitmap bm = new Bitmap(picture.Width, picture.Height))
                        {
                        }
                    }
                    catch
                    {
                        theApp.m_bLogoBad = true;
                    }

                    String sLogoName = GetStringValue(row, (int)LOGO_FIELDS.NAME);
                    if (sLogoName == "")
                    {
                        sLogoName = ResourceManage.GetString("LogoItemName") + String.Format(" {0}", GetNumericValue(row, (int)LOGO_FIELDS.LOGO_NO));
                        SetValue(row, (int)LOGO_FIELDS.NAME, sLogoName);
                    }
                }
                // Runs after the bitmap whether writing or reading; the early returns above bypass
                // it.
                SkipEmzValue(ar, 1);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    ret = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    ret = SlpErrCode.InternalSoftError;
                }
            }
            return ret;
        }

        /// <summary>
        /// Write-only layout for the UNI7 send-code message. It writes the logo number as an
        /// 8-character string without double quotes, then the stored bitmap bytes as they are,
        /// without DecompressBitmap, then SkipEmzValue. When reading it does nothing and returns
        /// OK.
        /// </summary>
        public SlpErrCode SerializeScaleDataDescBitmap(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode ret = SlpErrCode.OK;
            try
            {
                if (ar.IsWriting)
                {
                    SerializeEmzStringValueNoDoubleQuotes(ar, row, (int)LOGO_FIELDS.LOGO_NO, DESC_BITMAP_LOGO_NO_LEN);

                    byte[] byteBmp = GetBinValue(row, (int)LOGO_FIELDS.BITMAP_DATA);
                    SerializeBinValueDirect(ar, byteBmp, byteBmp.Length);

                    SkipEmzValue(ar, 1);
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    ret = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    ret = SlpErrCode.InternalSoftError;
                }
            }
            return ret;
        }

        /// <summary>
        /// Exports the logos of the scale's data set in the command range as BMP files in the send
        /// folder. Returns NoConfigDataSet when the scale has none.
        /// </summary>
        public override SlpErrCode WriteToFile(SlpScaleCmd cmd, SlpFileScale scale)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            long nStartRecNo = cmd.m_nStartRecNo;
            long nEndRecNo = cmd.m_nEndRecNo;

            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
            if (nDataSetId <= 0)
            {
                return SlpErrCode.NoConfigDataSet;
            }

            try
            {
                DataTable dt = m_serverTable.GetDataTable();
                object[] obFindFrom = { nStartRecNo, nDataSetId };
                object[] obFindTo = { nEndRecNo, nDataSetId };

                DataRow[] dRows = m_serverTable.FindRows(dt, obFindFrom, obFindTo);

                // All existing 01IM1*.BMP files in the send folder are deleted first, so logos
                // outside this range are not left from an earlier export.
                string sName = "01IM1" + "*.BMP";
                //Remove exsisting file(s)
                foreach (string sFile in Directory.GetFiles(scale.m_sSendFolderPath, sName))
                {
                    File.Delete(sFile);
                }
                int nIdx = GetFieldColumnIdx((int)LOGO_FIELDS.BITMAP_DATA);
                if (nIdx >= 0)
                {
                    foreach (DataRow dr in dRows)
                    {
                        long nRecNo = GetRecordNo(dr);
                        // File names pad the number to at least three digits: logo 7 gives
                        // 01IM1007.BMP and logo 1234 gives 01IM11234.BMP.
                        using (FileStream fsFile = new FileStream(
                                scale.m_sSendFolderPath + String.Format("\\01IM1{0:000}.BMP", nRecNo), FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            byte[] byteDecompressBmp = SlpUtils.DecompressBitmap((byte[])dr[nIdx]);
                            fsFile.Write(byteDecompressBmp, 0, byteDecompressBmp.Length);
                        }
                    }
                }
                else
                {
                    nRet = SlpErrCode.InternalSoftError;
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }

        /// <summary>
        /// Imports BMP files from the receive folder, probing one path per number in the command
        /// range, so a range of 1 to 9999 checks 9999 paths. The work is done under a lock on the
        /// server table's database object.
        /// </summary>
        public override SlpErrCode ReadFromFile(SlpScaleCmd cmd, SlpFileScale scale)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            long nStartRecNo = cmd.m_nStartRecNo;
            long nEndRecNo = cmd.m_nEndRecNo;

            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
            if (nDataSetId <= 0)
            {
                return SlpErrCode.NoConfigDataSet;
            }

            try
            {
                int nFileCount = 0;
                int nBmpIdx = GetFieldColumnIdx((int)LOGO_FIELDS.BITMAP_DATA);
                int nBmpLenIdx = GetFieldColumnIdx((int)LOGO_FIELDS.BMP_DATA_LENGTH);
                int nCompressIdx = GetFieldColumnIdx((int)LOGO_FIELDS.BMP_COMPRESSION);

                lock (m_serverTable.m_slpDb)
                {
                    DataTable dt = m_serverTable.GetDataTable();
                    for (long nRecNo = nStartRecNo; nRecNo <= nEndRecNo; nRecNo++)
                    {
                        String sFilePath = scale.m_sReceiveFolderPath + String.Format("\\01IM1{0:000}.BMP", nRecNo);
                        if (File.Exists(sFilePath))
                        {
                            // Files are stored compressed and flagged 1; unlike scale receives, no
                            // monochrome or decode check is made.
                            byte[] byteCompressData = SlpUtils.CompressBitmap(SlpUtils.GetByteFromFile(sFilePath));
                            bool bAdd = false;
                            object[] obFind = { nRecNo, nDataSetId };//Primary keys
                            // dt.Rows.Find needs the table's primary key to be logo number then
                            // data set, matching this array order.
                            DataRow row = dt.Rows.Find(obFind);
                            if (row == null)
                            {
                                row = dt.NewRow();
                                SetDefaults(row, nRecNo);
                                SetValue(row, (int)LOGO_FIELDS.DATASET, nDataSetId);
                                bAdd = true;
                            }
                            row[nBmpIdx] = byteCompressData;
                            row[nBmpLenIdx] = byteCompressData.Length;
                            row[nCompressIdx] = (int)1;//Is compression
                            // Only new rows get a default name from the Logo resource key;
                            // existing rows keep their name and only their bitmap is replaced.
                            if (bAdd)
                            {
                                String sLogoName = ResourceManage.GetString("Logo") + String.Format(" {0}", nRecNo);
                                SetValue(row, (int)LOGO_FIELDS.NAME, sLogoName);
                                dt.Rows.Add(row);
                            }
                            nFileCount++;
                        }
                    }

                    // UpdateChanges is called only when at least one file was read, and its result
                    // becomes the return value.
                    if (nFileCount > 0)
                    {
                        nRet = m_serverTable.UpdateChanges(false, "", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }

        /// <summary>
        /// Writes one text line for the IZ path: the logo number and the name, each as UTF-8 in
        /// double quotes, then a newline. Any exception is logged and returns false.
        /// </summary>
        public override bool GetScaleSendDataIz(SlpCommsSerialize ar, DataRow row, long nRecNo, ScaleSpecification spec)
        {
            // Recordは指定されていない。LogoTableは送らない。
            // WriteToFileIzで送っている。

            try
            {
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)LOGO_FIELDS.LOGO_NO));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)LOGO_FIELDS.NAME));
                ar.WriteValue(Environment.NewLine);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes each logo in the range to its own file, named sDataPath, a dash and the logo
        /// number, and returns the paths in sDataPathList. The list is empty rather than null on
        /// the early return.
        /// </summary>
        public SlpErrCode WriteToFileIz(SlpScaleCmd cmd, SlpScale scale, string sDataPath, out List<string> sDataPathList)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            sDataPathList = new List<string>();

            long nStartRecNo = cmd.m_nStartRecNo;
            long nEndRecNo = cmd.m_nEndRecNo;

            int nDataSetId = m_ConfigDataSetTable.GetDataSetId(scale, true);
            if (nDataSetId <= 0)
            {
                return SlpErrCode.NoConfigDataSet;
            }

            try
            {
                DataTable dt = m_serverTable.GetDataTable();
                object[] obFindFrom = { nStartRecNo, nDataSetId };
                object[] obFindTo = { nEndRecNo, nDataSetId };

                DataRow[] dRows = m_serverTable.FindRows(dt, obFindFrom, obFindTo);

                int nIdx = GetFieldColumnIdx((int)LOGO_FIELDS.BITMAP_DATA);
                if (nIdx >= 0)
                {
                    foreach (DataRow dr in dRows)
                    {
                        long nRecNo = GetRecordNo(dr);

                        // The padding width is the digit count of the IZ7000 maximum, 99, so two
                        // digits: logo 5 gives <sDataPath>-05 and logo 123 gives <sDataPath>-123.
                        int nMaxRecNoLength = GetMaxRecNo(SlpScaleModel.IZ7000).ToString().Length;
                        string sFileName = sDataPath + "-" + nRecNo.ToString().PadLeft(nMaxRecNoLength, '0');

                        using (FileStream fsFile = new FileStream(
                            sFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            byte[] byteDecompressBmp = SlpUtils.DecompressBitmap((byte[])dr[nIdx]);
                            fsFile.Write(byteDecompressBmp, 0, byteDecompressBmp.Length);
                        }
                        sDataPathList.Add(sFileName);
                    }
                }
                else
                {
                    nRet = SlpErrCode.InternalSoftError;
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }

        /// <summary>
        /// Writes only the logo number for an IZ delete; the CR LF line ending follows unless the
        /// number is 0.
        /// </summary>
        public override bool GetScaleDeleteDataIz(SlpCommsSerialize ar, int nSendRecNo, ScaleSpecification spec)
        {
            // Recordは指定されていない。LogoTableは送らない。。

            ar.WriteValue(nSendRecNo.ToString());
            if (nSendRecNo != 0)//全件削除時は改行を送らないのが正しいと思われるが念のため
            {
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            return true;
        }
    }
}

/*
 * Converts operator records (number, name, passwords, logoff timer, access and admin levels)
 * between a DataTable row and the byte or text formats of several scale models. Each public entry
 * point switches on the scale model to pick a message number and a serializer. The Serialize*
 * methods handle both directions, checking ar.IsWriting where the two sides differ, so one field
 * order defines both the sent and the received layout. Net4-style models (UNI8/9/10, CTSR2000 and,
 * in the Net4 calls, SR2000) use text lines instead: a header of field ids, then comma-separated
 * value lines ending in CR LF, which ProcessReceivedRecordNet4 maps back to columns through
 * OPERATORFIELDSIDLIST. Exceptions inside the serializers are logged and returned as error codes
 * rather than rethrown.
 */
using System;
using System.Data;
using System.Data.Common;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Every override below switches on the scale model. A model missing from a switch gets false,
    /// OperationNotSupported or ScaleReceiveDataInvalid, depending on the method, so a new model
    /// must be added to each switch it should reach. The BC4000 cases split on IsChinaBc4000 in the
    /// same way in every method: one branch takes the AstraXT/AC4000XT path and the other takes the
    /// AC4000 path.
    /// </summary>
    [Serializable()]
    public class OperatorTable: SlpDbTable
    {
        /// <summary>
        /// Command value that starts a Net4 operator data line: 1 writes the record (read
        /// requests start with 0, deletes with 9).
        /// </summary>
        public enum OperatorType
        {
            Txt = 1
        }

        /// <summary>
        /// Operator message numbers. The AC3000 ones are the headers the serializers write ("63"
        /// data, "28" delete). The others follow the tables' patterns: EMZ, WPL5000 and Net4 send
        /// 1000+n, request 2000+n, delete and Net4 n; AstraXT delete d, send d+30, request d+50.
        /// n and d are not in the code: 28 sits between the Net4 field ids of its neighbours
        /// (":3860" before the scroll message's ":3934", 29), and 9 is a free AstraXT number.
        /// </summary>
        public enum SCALE_MSG_NO
        {
            EMZ_ONLY = 28,
            DATA_SEND = 1028,
            DATA_RETRIEVE = 2028,
            DELETE_SEND_WPL5K = EMZ_ONLY,
            DATA_SEND_WPL5K = DATA_SEND,
            DATA_RETRIEVE_WPL5K = DATA_RETRIEVE,
            BCD_ONLY = 9,
            DATA_SEND_AC4KXT = 39,
            DATA_RETRIEVE_AC4KXT = 59,
            DELETE_SEND_AC3K = 28,
            DATA_SEND_AC3K = 63,
        }

        /// <summary>
        /// nMaxOperatorNo is the value MaxRecNo reports. The name and password caps are passed to
        /// the serializers as length limits, and some are reused across models: the AC3000 name cap
        /// sets the SR2000 and WPL5000 write length, the WPL5000 cap sets the AstraXT/AC4000XT
        /// write length, and the UNI7 password cap sets the UNI7 UTF-8 name length.
        /// </summary>
        public const int nMaxOperatorNo = 9999;
        public const int nMaxNameLength = 30;
        public const int nMaxNameCharsAc4000 = 16;
        public const int nMaxPasswordCharsAc4000 = 6;
        public const int nMaxNameCharsAstraXt = 16;
        public const int nMaxNameCharsAc3000 = 12;
        public const int nMaxNameCharsCTSr2000 = 14;
        public const int nMaxNameCharsSr2000 = 20;
        public const int nMaxNameCharsLength = 24;
        public const int nMaxNameCharsUni7 = 24;
        public const int nMaxNameCharsWpl5000 = 22;
        public const int nMaxPasswordCharsUni7 = 4;
        public const int nMaxNameCharsUni9 = 24;

        public static int MaxTextLength
        {
            // Max Character Length using 2 bytes for Ascii charset
            get { return OperatorTable.nMaxNameCharsLength; }
        }

        /// <summary>
        /// Net4 field ids by column index, in the same order as AddTableFields. "0000" fills
        /// columns with no id. GetFieldsIdNet4 returns the first match, so a received "0000" always
        /// resolves to index 2.
        /// </summary>
        public static String[] OPERATORFIELDSIDLIST = new String[] { "3862", "3863", "0000", "0000", "0000", "3864", "0000", "0000" };

        public OperatorTable()
        {}

        public override int FieldCnt
        {
            get { return 8; }
        }

        public override long MaxRecNo
        {
            get { return OperatorTable.nMaxOperatorNo; }
        }

        /// <summary>
        /// Column indices are the numbers used by row[...] and every Serialize helper in this
        /// class: 0 number, 1 name, 2 password, 3 logoff timer, 4 access level, 5 UNI7 password, 6
        /// WPL5000 password, 7 admin level. Reordering them would shift every wire layout.
        /// </summary>
        public override void AddTableFields()
        {
            AddField("Operator_No", dbType.dbInteger, 0);
            AddField("OperatorName", dbType.dbText, 1, 32);
            AddField("OperatorPwd", dbType.dbText, 2, 32);
            AddField("LogoffTimer", dbType.dbInteger, 3);
            AddField("AccessLevel", dbType.dbInteger, 4);

            // Special Strings for UNI7
            AddField("OperatorPwdUni7", dbType.dbText, 5, 32);

            // Special strings for 5000 4.1
            AddField("OperatorPwdWpl5k", dbType.dbText, 6, 32);

            AddField("AdminLevel", dbType.dbInteger, 7);
        }
        
        /// <summary>
        /// Extracts the record number from a received reply. EMZ-style models defer entirely to the
        /// base class and return its result directly. The AstraXT/AC4000XT family decodes it
        /// locally, and any other model is rejected as invalid data.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            int nOffset = 0;

            nRecNo = 0;

            switch (scale.m_nModel)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                case SlpScaleModel.BC4000:
                    // The China BC4000 variant uses the XT reply layout, so it decodes the record
                    // number here instead of in the base class.
                    if (SlpUtils.IsChinaBc4000(scale.m_nModel))
                    {
                        nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 2);
                        break;
                    }
                    else
                    {
                        return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    }

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    // The record number sits at the start of the reply as a two-byte value read by
                    // Bcd2Num; nOffset starts at 0 for this reason.
                    nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 2);
                    break;

                default:
                    return SlpErrCode.ScaleReceiveDataInvalid;
            }

            // Only the locally decoded numbers reach this check, because the delegated cases
            // return before it.
            if (!IsValidRecNo(nRecNo))
            {
                return SlpErrCode.ScaleReceiveDataInvalid;
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Picks the message number for sending one operator row and writes the row with the
        /// model's serializer. It returns true only when that serializer reports OK; unknown models
        /// return false with nMsgNo left at 0.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                    nMsgNo = (int)SCALE_MSG_NO.DATA_SEND;
                    return (SerializeScaleDataAc4000(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = (int)SCALE_MSG_NO.DATA_SEND_AC4KXT;
                        return (SerializeScaleDataAc4000Xt(ar, row) == SlpErrCode.OK);
                    }
                    else
                    {
                        nMsgNo = (int)SCALE_MSG_NO.DATA_SEND;
                        return (SerializeScaleDataAc4000(ar, row) == SlpErrCode.OK);
                    }

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = (int)SCALE_MSG_NO.DATA_SEND_AC4KXT;
                    return (SerializeScaleDataAc4000Xt(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.AC3000:
                    nMsgNo = (int)SCALE_MSG_NO.DATA_SEND_AC3K;
                    return (SerializeScaleDataAc3000(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                    nMsgNo = (int)SCALE_MSG_NO.DATA_SEND;
                    return (SerializeScaleDataSr2000(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.WPL5000:
                    nMsgNo = (int)SCALE_MSG_NO.DATA_SEND_WPL5K;
                    return (SerializeScaleDataWpl5000(ar, row) == SlpErrCode.OK);
            }

            return false;
        }

        /// <summary>
        /// Writes a delete request for one record number. EMZ-style models send just the number,
        /// the XT family sends it as a two-byte value, and AC3000 adds a text header in front.
        /// Every listed model returns true, because the Serialize*Direct helpers here report no
        /// status.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                    nMsgNo = (int)SCALE_MSG_NO.EMZ_ONLY;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = (int)SCALE_MSG_NO.BCD_ONLY;
                        SerializeBcdValueDirect(ar, nSendRecNo, 2);
                    }
                    else
                    {
                        nMsgNo = (int)SCALE_MSG_NO.EMZ_ONLY;
                        SerializeEmzValueDirect(ar, nSendRecNo);
                    }
                    return true;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = (int)SCALE_MSG_NO.BCD_ONLY;
                    SerializeBcdValueDirect(ar, nSendRecNo, 2);
                    return true;

                case SlpScaleModel.AC3000:
                    nMsgNo = (int)SCALE_MSG_NO.DELETE_SEND_AC3K;
                    // AC3000 puts its own header in the payload on top of nMsgNo; non-default
                    // country versions append "02" to it.
                    if (ar.m_nCountryVersion == SCALE_COUNTRY_VERSION.SCALE_CV_DEFAULT)
                    {
                        ar.WriteValue("28");
                    }
                    else
                    {
                        ar.WriteValue("2802");
                    }

                    // The record number follows the header, written by the ASCII helper with width
                    // argument 2.
                    SerializeAsciiValueDirect(ar, nSendRecNo, 2);
                    return true;

                case SlpScaleModel.WPL5000:
                    nMsgNo = (int)SCALE_MSG_NO.DELETE_SEND_WPL5K;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the body of a read request that starts the download of all operators. EMZ-style
        /// models send "0," and the XT family sends a two-byte zero. Net4 models send a header line
        /// of field ids and then a data line.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                    nMsgNo = (int)SCALE_MSG_NO.DATA_RETRIEVE;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.WPL5000:
                    nMsgNo = (int)SCALE_MSG_NO.DATA_RETRIEVE_WPL5K;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = (int)SCALE_MSG_NO.DATA_RETRIEVE_AC4KXT;
                        ar.WriteBcdValue(0, 2);
                    }
                    else
                    {
                        nMsgNo = (int)SCALE_MSG_NO.DATA_RETRIEVE;
                        ar.WriteValue("0,");
                    }
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = (int)SCALE_MSG_NO.DATA_RETRIEVE_AC4KXT;
                    ar.WriteBcdValue(0, 2);
                    break;

                // Net4 request: the header line names ids 3860 to 3862, and the data line is
                // "0,<dept>,0", each line ended by CR LF. GetNextCommandRequestNet4 builds the
                // same request but replaces the last 0.
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                    nMsgNo = (int)SCALE_MSG_NO.EMZ_ONLY;
                    ar.WriteValue(":3860,");
                    ar.WriteValue(":3861,");
                    ar.WriteValue(":3862");
                    ar.WriteByteValue(0x0D);
                    ar.WriteByteValue(0x0A);
                    ar.WriteValue("0,");
                    // The department comes from the scale's own id through GetNet4DeptNo, so the
                    // request is scoped to that scale's department.
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue(0x0D);
                    ar.WriteByteValue(0x0A);
                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Follow-on Net4 read request, built like the one in GetCommandRequestData except that the
        /// third value is sDesc instead of 0. ProcessReceivedRecordNet4 stores the third received
        /// value in m_sNet4RequestDesc.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {

            nMsgNo = (int)SCALE_MSG_NO.EMZ_ONLY;
            ar.WriteValue(":3860,");
            ar.WriteValue(":3861,");
            ar.WriteValue(":3862");
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            ar.WriteValue("0,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }

        /// <summary>
        /// Reads one received operator record into row by running the same serializers as the send
        /// path in read mode. AC3000 has no case here, so its replies end in OperationNotSupported,
        /// and nRecNo and bUpdateChildren are not used.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                    return SerializeScaleDataAc4000(ar, row);

                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                    return SerializeScaleDataSr2000(ar, row);

                case SlpScaleModel.WPL5000:
                    return SerializeScaleDataWpl5000(ar, row);

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        return SerializeScaleDataAc4000Xt(ar, row);
                    }
                    else
                    {
                        return SerializeScaleDataAc4000(ar, row);
                    }

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    return SerializeScaleDataAc4000Xt(ar, row);
            }
            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// Shared read/write layout for AC4000 and the non-China BC4000: number, name, password,
        /// logoff timer and access level, in that order. Only the name is handled asymmetrically.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc4000(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;
            try
            {
                SerializeEmzValue(ar, row, 0);
                if (!ar.IsWriting)
                {
                    String sName = "";
                    ar.ReadStringValue(ref sName);
                    // A received name that starts with "\x" or "\X" has its first 8 characters
                    // dropped, for example "\x0D\x03Smith" becomes "Smith". A name shorter than 2
                    // characters makes Substring throw, and the catch then reports
                    // ScaleReceiveDataInvalid.
                    if (sName.Substring(0, 2) == "\\x" || sName.Substring(0, 2) == "\\X")
                    {
                        row[1] = sName.Substring(8, sName.Length - 8);
                    }
                    else
                    {
                        row[1] = sName;
                    }
                }
                else
                {
                    SerializeEmzStringValue(ar, row, 1, nMaxNameCharsAc4000);
                }
                // The password, timer and access level follow the name in both directions, so this
                // order must match what the scale sends.
                SerializeEmzStringValue(ar, row, 2, nMaxPasswordCharsAc4000);
                SerializeEmzValue(ar, row, 3);
                SerializeEmzValue(ar, row, 4);
            }
            catch (Exception e)
            {
                // The error code depends on the direction: bad incoming data becomes
                // ScaleReceiveDataInvalid and a failure while building outgoing data becomes
                // InternalSoftError. The other serializers below repeat this pattern.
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

        /// <summary>
        /// SR2000/UNI7 layout: number, then a name carrying an 8-character "\x0D\x03" prefix, then,
        /// for UNI7 only, the UNI7 password from column 5. The Uni7UTF8Comm setting switches UNI7
        /// name traffic to UTF-8 in both directions.
        /// </summary>
        public SlpErrCode SerializeScaleDataSr2000(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;
            try
            {
                SerializeEmzValue(ar, row, 0);

                if (ar.IsWriting)
                {
                    String sName = "\\x0D\\x03" + GetStringValue(row, 1);

                    if (ar.Model == SlpScaleModel.UNI7 && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.Uni7UTF8Comm))
                    {
                        // The UTF-8 length limit is nMaxPasswordCharsUni7 * 8, which is 4 * 8 =
                        // 32.
                        SerializeUTF8StringValueDirect(ar, sName, nMaxPasswordCharsUni7 * 8);
                    }
                    else
                    {
                        // The length limit is 12 * 2 + 4 = 28.
                        SerializeEmzStringValueDirect(ar, sName, nMaxNameCharsAc3000 * 2 + 4);
                    }
                }
                else
                {
                    String sName = "";

                    if (ar.Model == SlpScaleModel.UNI7 && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.Uni7UTF8Comm))
                    {
                        ar.ReadUTF8StringValue(ref sName);
                    }
                    else
                    {
                        ar.ReadStringValue(ref sName);
                    }

                    // Only names carrying the "\x" prefix are copied into row[1]; any other
                    // received name leaves the column unchanged. A name shorter than 2 characters
                    // throws, which is reported as invalid data.
                    if (sName.Substring(0, 2) == "\\x" || sName.Substring(0, 2) == "\\X")
                    {
                        row[1] = sName.Substring(8, sName.Length - 8);
                    }
                }


                // Runs in both directions, so UNI7 records always carry this field after the name.
                if (ar.Model == SlpScaleModel.UNI7)
                {
                    SerializeEmzNumStringValue(ar, row, 5);
                }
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

        /// <summary>
        /// AstraXT/AC4000XT layout (also used for the China BC4000): a two-byte record number, then
        /// the name. On write, the name is prefixed with a font code and the record is zero-filled.
        /// On read, 4 filler bytes are skipped before the name.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc4000Xt(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;
            try
            {
                SerializeBcdValue(ar, row, 0, 2);

                if (ar.IsWriting)
                {
                    String sName = GetStringValue(row, 1);

                    // The font code is written as two lowercase hex digits, so a code of 5 gives
                    // the prefix "\x0d\x05". Without a configured font, "\x03" is used.
                    SlpScaleFont font = theApp.theSetup.m_ScaleFontSettings.FindAstraXtFont(0);
                    if (font != null)
                        sName = "\\x0d\\x" + font.m_nAc4000Code.ToString("x2") + sName;
                    else
                        sName = "\\x0d\\x03" + sName;

                    // The name is written with the WPL5000 cap (22). Then zero bytes are added
                    // while the serializer's offset is below 24, so a shorter record is padded out
                    // to that offset.
                    ar.WriteAstraXtDescription(sName, nMaxNameCharsWpl5000);

                    // Fill to end
                    while (ar.m_nOffset < 24)
                        SerializeByteValueDirect(ar, 0);
                }
                else
                {
                    // The read side skips these 4 bytes without storing them and reads the name
                    // with the AstraXT cap of 16.
                    SerializeByteFiller(ar, 4);
                    SerializeAstraStringValue(ar, row, 1, nMaxNameCharsAstraXt);
                }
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

        /// <summary>
        /// AC3000 layout: a "63" header ("6302" for non-default country versions), the record
        /// number through the ASCII helper with width argument 2, then the name within 12
        /// characters, using the space character as the padding argument. This is reached only
        /// through GetScaleSendData, because ProcessReceivedRecord has no AC3000 case.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc3000(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;
            try
            {
                if (ar.m_nCountryVersion == SCALE_COUNTRY_VERSION.SCALE_CV_DEFAULT)
                {
                    ar.WriteValue("63");
                }
                else
                {
                    ar.WriteValue("6302");
                }
                SerializeAsciiValue(ar, row, 0, 2);
                SerializeAsciiStringValue(ar, row, 1, nMaxNameCharsAc3000, true, ' ');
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

        /// <summary>
        /// WPL5000 layout: number, name, admin level from column 7, then the WPL5000 password from
        /// column 6. On write, the name gets the 8-character "\x0d\x06" prefix and the 28-character
        /// limit.
        /// </summary>
        public SlpErrCode SerializeScaleDataWpl5000(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;
            try
            {
                SerializeEmzValue(ar, row, 0);

                if (ar.IsWriting)
                {
                    String sName = "\\x0d\\x06" + GetStringValue(row, 1);
                    SerializeEmzStringValueDirect(ar, sName, nMaxNameCharsAc3000 * 2 + 4);
                }
                else
                {
                    String sName = "";
                    String sString = "";

                    ar.ReadStringValue(ref sName);

                    // Names under 8 characters cannot hold the prefix and are stored as they are.
                    // Longer ones go through GetNameWithoutFont, which reads their first 8
                    // characters.
                    if (sName.Length < 8)
                    {
                        sString = sName;
                    }
                    else
                    {
                        sString = GetNameWithoutFont(sName);
                    }

                    row[1] = sString;
                }

                // The admin level comes before the password here, unlike the column order, and
                // both directions follow this sequence.
                SerializeEmzValue(ar, row, 7);
                SerializeEmzNumStringValue(ar, row, 6);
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

        /// <summary>
        /// Requires at least 8 characters, which the caller checks. When the name starts with
        /// "\x0d\x06", the method drops that prefix, cuts at the next "\x0d\x06", and then deletes
        /// each remaining "\x" together with the two characters after it. For example,
        /// "\x0d\x06Al\x0dex\x0d\x06" becomes "Al\x0dex", then "Alex". Other names are only
        /// trimmed.
        /// </summary>
        private String GetNameWithoutFont(String sName)
        {
            if (sName.Substring(0, 8) == "\\x0d\\x06")
            {
                // strip font codes 
                sName = sName.Substring(8, sName.Length - 8).Trim();

                int nPos = sName.IndexOf("\\x0d\\x06");
                if (nPos != -1)
                {
                    sName = sName.Substring(0, nPos).Trim();
                }

                // Each pass removes 4 characters starting at the first "\x". A "\x" within the
                // last 3 characters makes Substring throw, which the calling serializer reports as
                // invalid data.
                while (sName.IndexOf("\\x") != -1)
                {
                    int nPos2 = sName.IndexOf("\\x");
                    sName = sName.Substring(0, nPos2) + sName.Substring(nPos2 + 4, sName.Length - nPos2 - 4);
                }
            }
            return sName.Trim();
        }

        /// <summary>
        /// Linear search that returns the column index of a Net4 field id, or -1 if the id is not
        /// in OPERATORFIELDSIDLIST.
        /// </summary>
        private int GetFieldsIdNet4(String sFieldId)
        {
            int nFieldId = -1;
            for (int nIdx = 0; nIdx < OPERATORFIELDSIDLIST.Length; nIdx++)
            {
                if (sFieldId == OPERATORFIELDSIDLIST[nIdx])
                {
                    nFieldId = nIdx;
                    break;
                }
            }
            return nFieldId;

        }
       
        /// <summary>
        /// Builds or updates an operator row from one parsed Net4 line, where aFieldIdList and
        /// aValueList are parallel lists. It first finds the record number, then picks the target
        /// row, then assigns every recognised field. With bCompare it fills a detached copy, so the
        /// table is not changed. Ids mapping to -1 are ignored.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, System.Collections.ArrayList aFieldIdList, System.Collections.ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode ret = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            try
            {
                // retrieve the record number
                for (int nIdx = 0; nIdx < aFieldIdList.Count; nIdx++)
                {
                    int nFieldId = GetFieldsIdNet4(aFieldIdList[nIdx].ToString());

                    if (nFieldId != -1)
                    {
                        if (nFieldId == 0)
                        {
                            // A value that is not an integer throws here, and the catch turns it
                            // into ScaleReceiveDataInvalid.
                            nRecNo = Convert.ToInt64(aValueList[nIdx].ToString());
                            break;
                        }
                    }
                }

                // If no "3862" id arrived, nRecNo stays 0 and the lookup searches for operator 0.
                DataRow[] matchingRows = dt.Select("Operator_No = " + nRecNo);
                if (matchingRows.Length > 0)
                {
                    // For comparison, a new detached row is filled from defaults and then passed
                    // with the stored match to CopyRowData. It is never added to dt, so later
                    // assignments do not touch the stored row.
                    if (bCompare)
                    {
                        // Create a temp row for comparison
                        DataRow rowTemp = dt.NewRow();
                        SetDefaults(rowTemp, nRecNo);
                        SlpDbServerTable.CopyRowData(rowTemp, matchingRows[0]);
                        row = rowTemp;
                    }
                    else
                    {
                        row = matchingRows[0];
                    }
                }
                else
                {
                    // No row exists for this number: a new row with defaults is created and marked
                    // with bIsNew. It is added to dt only after all fields are set.
                    row = dt.NewRow();
                    SetDefaults(row, nRecNo);
                    bIsNew = true;
                }

                // Get the parameter values from the scale 
                for (int nIdx = 0; nIdx < aFieldIdList.Count; nIdx++)
                {
                    int nFieldId = GetFieldsIdNet4(aFieldIdList[nIdx].ToString());

                    if (nFieldId != -1)
                    {
                        // Column 5 is the UNI7 password: quotes are removed and the value is
                        // left-padded to 4 digits, for example "\"12\"" becomes "0012".
                        if (nFieldId == 5)
                        {
                            // Pad to 4 digits 
                            string sVal = aValueList[nIdx].ToString();

                            sVal = sVal.Replace(@"\""", "");
                            sVal = sVal.Replace(@"""", "");

                            SetValue(row, nFieldId, sVal.PadLeft(4, '0'));
                        }
                        else
                        {
                            // Numeric columns only have their quote marks stripped before
                            // SetValue. The escaped form \" is removed first, so no stray
                            // backslash is left behind.
                            if (!IsStringValue(nFieldId))
                            {
                                // For numeric only
                                string sVal = aValueList[nIdx].ToString();
                                sVal = sVal.Replace(@"\""", "");
                                sVal = sVal.Replace(@"""", "");
                                SetValue(row, nFieldId, sVal);
                            }
                            else
                            {
                                // For Strings only
                                string sVal = aValueList[nIdx].ToString();
                                // The name column is decoded by ReadNet4Description, and its first
                                // 8 characters are then dropped. A decoded value shorter than 8
                                // characters throws, which is reported as invalid data.
                                sVal = SlpConvert.ReadNet4Description(sVal);
                                sVal = sVal.Substring(8, sVal.Length - 8);
                                SetValue(row, nFieldId, sVal);
                            }
                        }
                    }
                }
                // Stores the line's third value. A line with fewer than 3 values throws here and
                // the record is reported as invalid.
                this.m_sNet4RequestDesc = aValueList[2].ToString();

                // Add the row to the table if new
                if (bIsNew && bCompare == false)
                {
                    dt.Rows.Add(row);
                }

                bUpdateChildren = false;
            }
            catch (Exception e)
            {

                theApp.m_EventLog.LogException(e);
                ret = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return ret;
        }

        /// <summary>
        /// Column 1, the operator name, is the only column treated as Net4-encoded text. All other
        /// recognised columns are handled as plain values.
        /// </summary>
        private bool IsStringValue(int nfieldId)
        {
            switch (nfieldId)
            {
                case 1:
                    return true;

            }
            return false;


        }

        /// <summary>
        /// Net4 send for UNI9, CTSR2000 and SR2000. The message number is set and the line is
        /// written by SerializeScaleDataNet4; other models return false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {

                
                case SlpScaleModel.UNI9:
                case SlpScaleModel.CTSR2000:
                case SlpScaleModel.SR2000:
                    nMsgNo = (int)SCALE_MSG_NO.EMZ_ONLY;
                    SerializeScaleDataNet4(ar, row, nScaleId);
                    break;
                default:
                    nMsgNo = (int)0;
                    return false;

            }


            return true;
        }

        /// <summary>
        /// Writes one Net4 data line: type 1, the department of nScaleId, the operator number, the
        /// quoted encoded name followed by a comma, and the UNI7 password from column 5, ending in
        /// CR LF.
        /// </summary>
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode errCode = SlpErrCode.OK;
            try
            {

                int nType = (int)OperatorType.Txt;
                SerializeEmzValueDirect(ar, nType);//Type
                // Locate the department
                int nDeptNo = GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nDeptNo);//Dept No
                SerializeEmzValue(ar, row, 0);//FL
                // Send text encoded string
                string sString = SlpConvert.WriteNet4Description(@"\x0d\x0d" + GetStringValue(row, 1), 24);

                // The encoded name is written as UTF-8 inside double quotes, with a trailing comma
                // to separate it from the next value.
                ar.WriteUTF8Value(@"""" + sString + @""",");

                SerializeEmzNumStringValue(ar, row, 5);

                ar.WriteByteValue(0x0D);
                ar.WriteByteValue(0x0A);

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
        /// <summary>
        /// Writes the Net4 header line of field ids 3860 to 3864. The last three pass true as the
        /// flag argument of SerializeFieldsId and the first two pass false. The line ends in CR LF.
        /// </summary>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            SerializeFieldId(ar, "3860", false);
            SerializeFieldId(ar, "3861", false);
            SerializeFieldId(ar, "3862", true);
            SerializeFieldId(ar, "3863", true);//type
            SerializeFieldId(ar, "3864", true);//dept no
           


            ar.WriteByteValue(0x0D);
            ar.WriteByteValue(0x0A);

            return true;
        }

        /// <summary>
        /// Passes 0 as the last argument of SerializeFieldsId for every id in this table.
        /// </summary>
        private void SerializeFieldId(SlpCommsSerialize ar, String sVal, bool bIncFlag)
        {
            SerializeFieldsId(ar, sVal, bIncFlag, 0);

        }


        /// <summary>
        /// Net4 delete for the same three models as the Net4 send. bFirst decides whether the
        /// header line is written, and other models return false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {

            switch (ar.Model)
            {
               
                case SlpScaleModel.UNI9:
                case SlpScaleModel.CTSR2000:
                case SlpScaleModel.SR2000:
                    nMsgNo = (int)SCALE_MSG_NO.EMZ_ONLY;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
               
                default:
                    nMsgNo = 0;
                    return false;

            }
            return true;
        }

        /// <summary>
        /// The header line is written only when bFirst is true, so several deletes can share one
        /// message with a single header. Each call adds "9,&lt;dept&gt;,&lt;record&gt;" plus CR LF;
        /// for example, if the department is 3 and the record is 12, the line is "9,3,12".
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            // Send first
            if (bFirst == true)
            {
                ar.WriteValue(":3860,");
                ar.WriteValue(":3861,");
                ar.WriteValue(":3862");
                ar.WriteByteValue(0x0D);
                ar.WriteByteValue(0x0A);
            }
            // The command value 9 marks the line as a delete.
            ar.WriteValue("9,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue(0x0D);
            ar.WriteByteValue(0x0A);


        }
    }
}

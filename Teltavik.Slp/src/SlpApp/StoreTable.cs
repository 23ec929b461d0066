/*
 * Keeps the store records (number, name, address, price and print settings) and moves them between
 * the database and the scales. The send, receive and delete entry points switch on ar.Model and
 * hand the row to a per-model Serialize method. Several of those methods also read into the row
 * when ar is reading, so one field order serves both directions. IsTextLengthOk checks name and
 * address against the limits of every scale family in the setup. Settings come from
 * theApp.theSetup, and with advert mode on, store 1 is addressed as 0x270f in several send and
 * delete layouts.
 */
namespace Teltavik.Slp.SlpApp
{
    using Teltavik.Slp.ScaleDb;
    using Teltavik.Slp.Setup;
    using Teltavik.Slp.Utils;
    using System;
    using System.Collections;
    using System.Data;
    using System.Text;

    /// <summary>
    /// Marked Serializable, so an instance can be serialized along with whatever holds it. The
    /// overrides below supply what SlpDbTable declares for a table: the field layout, the record
    /// range, defaults, load fixes and the per-model message handling.
    /// </summary>
    [Serializable]
    public class StoreTable : SlpDbTable
    {
        /// <summary>
        /// Limits on name and address text, one set per scale family or country version, used by
        /// IsTextLengthOk. The Serialize methods write the same numbers as literals (0x60, 0x63,
        /// 0x2a, 0x34, 0x38, 100, 0x48, 0x24, 0x2f). Changing a constant here alone therefore
        /// changes the check but not what is sent.
        /// </summary>
        public const int nMaxNameLengthAc4000Emz = 0x60;
        public const int nMaxNameLengthWM4000 = 0x63;
        public const int nMaxNameLengthAstraXt = 0x63;
        /// <summary>
        /// A single budget shared by name and address together. The address may use only what the
        /// name left of these 100 bytes.
        /// </summary>
        public const int nMaxNameAddrLenChina = 100;
        public const int nMaxNameLenThai = 0x48;
        public const int nMaxNameLenNzProg = 0x2f;
        public const int nMaxNameLenStd = 0x24;
        public const int nMaxAddrLenStd = 0x2f;
        public const int nMaxNameLengthSr2000 = 0x63;
        public const int nMaxNameLengthBc4000 = 0x2a;
        public const int nMaxAddrLengthBc4000 = 0x34;
        public const int nMaxNameLengthUni9 = 0x63;
        public const int nMaxAddrLengthUni9 = 0x63;
        /// <summary>
        /// The 300-byte limits apply only to UNI8 outside the USATest and Canada versions, and
        /// every other Net4 case uses the 0x63 pair above. Such text is measured in aNet4Buffer,
        /// since aBuffer holds only 0x100 bytes.
        /// </summary>
        public const int nMaxNameLengthUni8 = 300;
        public const int nMaxAddrLengthUni8 = 300;
        /// <summary>
        /// Applied to name and address separately, each from offset zero, when a WPL5000 is in the
        /// setup.
        /// </summary>
        public const int nMaxNameAddrWpl5000 = 0x38;
        /// <summary>
        /// Net4 field ids indexed by store field number, so entry i belongs to the field registered
        /// with number i in AddTableFields. GetFieldNet4Flag and GetFieldsIdNet4 search it front to
        /// back and stop at the first match. Example: "2177" is entry 6, the TopFormat field.
        /// </summary>
        public static string[] STOREFIELDSIDLIST;

        /// <summary>
        /// Runs once, before the class is first used, so the id list is filled before any lookup.
        /// </summary>
        static StoreTable()
        {
            // Index is the field number. The "0000" entries mark fields with no Net4 id. Because a
            // lookup returns the first match, "0000" always maps to 3.
            string[] textArray1 = new string[] { 
                "0201", "0202", "0203", "0000", "0000", "0000", "2177", "2178", "2179", "0000",
                "0000", "0000", "0000", "0000", "0000", "0000", "0000", "0000", "0000", "0000",
                "0000"
            };
            STOREFIELDSIDLIST = textArray1;
        }

        /// <summary>
        /// Does no setup of its own. The columns come from AddTableFields, and the row values come
        /// from SetDefaults or from loaded data.
        /// </summary>
        public StoreTable()
        {
        }

        /// <summary>
        /// This must equal the number of fields added in AddTableFields (21).
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return 0x15;
            }
        }

        /// <summary>
        /// Read from the general settings on every access, so a change to the maximum store number
        /// takes effect without rebuilding the table.
        /// </summary>
        public override long MaxRecNo
        {
            get
            {
                return theApp.theSetup.m_GeneralSettings.m_nMaxStoreNo;
            }
        }

        /// <summary>
        /// Registers the 21 columns. The third argument is the field number that every other method
        /// uses to reach a column, such as 3 for PriceId or 20 for UnderLabelPrintSel. The numbers
        /// must stay 0 to 20 in this order to match FieldCnt and the indexes of STOREFIELDSIDLIST.
        /// Name and Address are long binary columns with a size argument of 360.
        /// </summary>
        public override void AddTableFields()
        {
            base.AddField("Store_No", dbType.dbInteger, 0);
            base.AddField("Name", dbType.dbLongBinary, 1, 360);
            base.AddField("Address", dbType.dbLongBinary, 2, 360);
            base.AddField("PriceId", dbType.dbShortInt, 3);
            base.AddField("PrintFlag", dbType.dbByte, 4);
            base.AddField("BottomPrintFlag", dbType.dbByte, 5);
            base.AddField("TopFormat", dbType.dbInteger, 6);
            base.AddField("BottomFormat", dbType.dbInteger, 7);
            base.AddField("PrinterSel", dbType.dbByte, 8);
            base.AddField("PosFlagSel", dbType.dbByte, 9);
            base.AddField("PosFlagNon13", dbType.dbShortInt, 10);
            base.AddField("PosFlagNon8", dbType.dbShortInt, 11);
            base.AddField("PosFlagPlu13", dbType.dbShortInt, 12);
            base.AddField("PosFlagPlu8", dbType.dbShortInt, 13);
            base.AddField("RegCode", dbType.dbShortInt, 14);
            base.AddField("PosCodeType", dbType.dbByte, 15);
            base.AddField("BottomType", dbType.dbByte, 0x10);
            base.AddField("TopBar", dbType.dbByte, 0x11);
            base.AddField("PriceMaster", dbType.dbByte, 0x12);
            base.AddField("StoreNamePrintSel", dbType.dbByte, 0x13);
            base.AddField("UnderLabelPrintSel", dbType.dbByte, 20);
        }

        /// <summary>
        /// Runs over the loaded rows and repairs PriceId. An empty table skips the loop and returns
        /// false. If Rows is null or an exception occurs, the result is also false. When an
        /// exception is thrown, rows fixed before it keep their new value, and the exception is
        /// logged.
        /// </summary>
        public override bool OnLoad(DataTable dataTable)
        {
            bool bChanged = false;
            try
            {
                if (dataTable.Rows == null)
                {
                    return false;
                }
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // A PriceId of 0 is replaced with 1. The result is true only when some row
                    // changed, so the caller can tell whether the loaded data needs saving.
                    if (this.GetNumericValue(dataRow, 3) == 0)
                    {
                        this.SetValue(dataRow, 3, 1);
                        bChanged = true;
                    }
                }
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                bChanged = false;
            }
            return bChanged;
        }

        /// <summary>
        /// Returns true when name and address fit every scale family present in the setup, and
        /// false at the first family whose limit they exceed. The SlpConvert writers are called
        /// only for the length they measure. They write into the scratch buffers, advance the
        /// offset passed by ref and set bTooLong, and the buffer contents are then discarded. The
        /// encoding follows the country version, so the same text can pass in one version and fail
        /// in another when its encoded size differs.
        /// </summary>
        public static bool IsTextLengthOk(string sName, string sAddress)
        {
            bool bTooLong = false;
            int nNameOffset = 0;
            int nAddrOffset = 0;
            byte[] aBuffer = new byte[0x100];
            byte[] aNet4Buffer = new byte[0x3e8];
            SlpCountryVersion nCountryVersion = theApp.theSetup.m_GeneralSettings.m_nCountryVersion;
            Encoding encoding = SlpDescTextUtils.GetEncoding(nCountryVersion);
            // AC3000 and MSCU4 share the IdEnq limits. These depend on the country version, as in
            // SerializeScaleDataAc3000.
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC3000) || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.MSCU4))
            {
                if (((nCountryVersion == SlpCountryVersion.China) || (nCountryVersion == SlpCountryVersion.HongKong)) || (nCountryVersion == SlpCountryVersion.Taiwan))
                {
                    // The name is measured from offset zero against the full 100, and nNameOffset
                    // then holds the number of bytes it used.
                    SlpConvert.WriteIdEnqDescription(encoding, aBuffer, ref nNameOffset, sName, nMaxNameAddrLenChina, out bTooLong);
                    if (!bTooLong)
                    {
                        // The address limit is what remains of the shared 100 after the name.
                        // Example: a 30-byte name leaves 70 for the address. nAddrOffset starts at
                        // zero here.
                        SlpConvert.WriteIdEnqDescription(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxNameAddrLenChina - nNameOffset, out bTooLong);
                    }
                }
                else if (nCountryVersion == SlpCountryVersion.Thailand)
                {
                    // Thailand gives name and address 0x48 each. Both offsets start at zero, so
                    // neither text eats into the other's limit.
                    SlpConvert.WriteIdEnqDescription(encoding, aBuffer, ref nNameOffset, sName, nMaxNameLenThai, out bTooLong);
                    if (!bTooLong)
                    {
                        SlpConvert.WriteIdEnqDescription(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxNameLenThai, out bTooLong);
                    }
                }
                else
                {
                    // The name limit is 0x24, or 0x2f for NZ with the prog format setting. The
                    // address limit stays nMaxAddrLenStd either way.
                    int nNameLength = nMaxNameLenStd;
                    if ((nCountryVersion == SlpCountryVersion.NZ) && SlpUtils.GetSetting(SlpSettingId.UseNzProgFormatStoreName))
                    {
                        nNameLength = nMaxNameLenNzProg;
                    }
                    if (SlpUtils.GetSetting(SlpSettingId.UseFontsInStoreName))
                    {
                        // With fonts, the IdEnq writer measures the whole text in encoded bytes
                        // rather than counting the characters of the first line.
                        SlpConvert.WriteIdEnqDescription(encoding, aBuffer, ref nNameOffset, sName, nNameLength, out bTooLong);
                        if (!bTooLong)
                        {
                            SlpConvert.WriteIdEnqDescription(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxAddrLenStd, out bTooLong);
                        }
                    }
                    else
                    {
                        // Without fonts only the first line of the text counts, and its length is
                        // measured in characters, not encoded bytes.
                        string sNameLine = SlpDescTextUtils.GetNextLineText(sName.ToCharArray(), 0);
                        if (sNameLine.Length > nNameLength)
                        {
                            bTooLong = true;
                        }
                        if (!bTooLong)
                        {
                            string sAddressLine = SlpDescTextUtils.GetNextLineText(sAddress.ToCharArray(), 0);
                            if (sAddressLine.Length > nMaxAddrLenStd)
                            {
                                bTooLong = true;
                            }
                        }
                    }
                }
            }
            // Each scale family present in the setup is checked in turn, and the first failure
            // ends the check. The offsets are reset before every family because each write starts
            // at the front of the buffer.
            if (bTooLong)
            {
                return false;
            }
            nNameOffset = 0;
            nAddrOffset = 0;
            // WPL5000 is checked here with its own writer at 0x38 for each text. It is checked
            // again further down with the SR2000 writer at 0x63, so its texts must pass both
            // checks.
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.WPL5000))
            {
                SlpConvert.WriteWPL5000Description(encoding, aBuffer, ref nNameOffset, sName, nMaxNameAddrWpl5000, out bTooLong);
                if (!bTooLong)
                {
                    SlpConvert.WriteWPL5000Description(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxNameAddrWpl5000, out bTooLong);
                }
            }
            if (bTooLong)
            {
                return false;
            }
            nNameOffset = 0;
            nAddrOffset = 0;
            // AstraXT and AC4000XT allow 0x63 for each text, the same limit that
            // SerializeScaleDataAstraXt uses.
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC4000XT) || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AstraXT))
            {
                SlpConvert.WriteAstraXtDescription(encoding, aBuffer, ref nNameOffset, sName, nMaxNameLengthAstraXt, out bTooLong);
                if (!bTooLong)
                {
                    SlpConvert.WriteAstraXtDescription(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxNameLengthAstraXt, out bTooLong);
                }
            }
            if (bTooLong)
            {
                return false;
            }
            nNameOffset = 0;
            nAddrOffset = 0;
            // China BC4000 uses its own limits. Non-China BC4000 is checked with the AC4000 limits
            // in the next block, matching the split in GetScaleSendData.
            if ((theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.China) && theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000))
            {
                // China BC4000 uses different limits for the two texts, 0x2a for the name and 0x34
                // for the address. These match SerializeScaleDataBc4000 outside the Thailand
                // version.
                SlpConvert.WriteBc4000Description(encoding, aBuffer, ref nNameOffset, sName, nMaxNameLengthBc4000, out bTooLong);
                if (!bTooLong)
                {
                    SlpConvert.WriteBc4000Description(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxAddrLengthBc4000, out bTooLong);
                }
            }
            if (bTooLong)
            {
                return false;
            }
            nNameOffset = 0;
            nAddrOffset = 0;
            // AC4000, and BC4000 outside China, are checked against 0x60 for each text.
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC4000) || ((theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.China) && theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000)))
            {
                SlpConvert.WriteAc4000Description(encoding, aBuffer, ref nNameOffset, sName, nMaxNameLengthAc4000Emz, out bTooLong);
                if (!bTooLong)
                {
                    SlpConvert.WriteAc4000Description(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxNameLengthAc4000Emz, out bTooLong);
                }
            }
            if (bTooLong)
            {
                return false;
            }
            nNameOffset = 0;
            nAddrOffset = 0;
            // For IPEMZ, a WM4000 is measured with the SR2000 writer at 0x63, the same writer
            // SerializeScaleDataWM4000 uses. Other IPEMZ scales are checked by EmzScaleDataLength
            // against 0x60 without a buffer. The name is checked first, and the address only if
            // the name fits.
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.IPEMZ))
            {
                if (SlpUtils.IsWm4000(SlpScaleModel.IPEMZ))
                {
                    SlpConvert.WriteSr2000Description(encoding, aBuffer, ref nNameOffset, sName, nMaxNameLengthWM4000, out bTooLong);
                    if (!bTooLong)
                    {
                        SlpConvert.WriteSr2000Description(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxNameLengthWM4000, out bTooLong);
                    }
                }
                else if (SlpConvert.EmzScaleDataLength(encoding, sName) > nMaxNameLengthAc4000Emz)
                {
                    bTooLong = true;
                }
                else if (SlpConvert.EmzScaleDataLength(encoding, sAddress) > nMaxNameLengthAc4000Emz)
                {
                    bTooLong = true;
                }
            }
            if (bTooLong)
            {
                return false;
            }
            nNameOffset = 0;
            nAddrOffset = 0;
            // SR2000 and UNI7 allow 0x63 for each text, the same limit SerializeScaleDataSr2000
            // writes with.
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.SR2000) || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI7))
            {
                SlpConvert.WriteSr2000Description(encoding, aBuffer, ref nNameOffset, sName, nMaxNameLengthSr2000, out bTooLong);
                if (!bTooLong)
                {
                    SlpConvert.WriteSr2000Description(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxNameLengthSr2000, out bTooLong);
                }
            }
            if (bTooLong)
            {
                return false;
            }
            nNameOffset = 0;
            nAddrOffset = 0;
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.WPL5000))
            {
                SlpConvert.WriteSr2000Description(encoding, aBuffer, ref nNameOffset, sName, nMaxNameLengthSr2000, out bTooLong);
                if (!bTooLong)
                {
                    SlpConvert.WriteSr2000Description(encoding, aBuffer, ref nAddrOffset, sAddress, nMaxNameLengthSr2000, out bTooLong);
                }
            }
            // This block has no reset of its own, so it relies on the offsets being zero after the
            // WPL5000 block above. The buffer is larger (0x3e8) because the limits can reach 300.
            if (((theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI9) || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI8)) || (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI10) || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.WMAI))) || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.WMMICRO))
            {
                // UNI8 gets the 300-byte limits except in the USATest and Canada versions, which
                // keep the 0x63 limits. SerializeScaleDataNet4 uses the same rule.
                if (((theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.USATest) && (theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Canada)) && theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI8))
                {
                    SlpConvert.WriteNet4Description(encoding, aNet4Buffer, ref nNameOffset, sName, nMaxNameLengthUni8, out bTooLong);
                    if (!bTooLong)
                    {
                        // The address continues at nNameOffset, after the name in the same buffer,
                        // so it is checked from where the name ended, not from zero.
                        SlpConvert.WriteNet4Description(encoding, aNet4Buffer, ref nNameOffset, sAddress, nMaxAddrLengthUni8, out bTooLong);
                    }
                }
                else
                {
                    // The other Net4 cases allow 0x63 for the name, and the address follows in the
                    // same buffer, as in the UNI8 branch.
                    SlpConvert.WriteNet4Description(encoding, aNet4Buffer, ref nNameOffset, sName, nMaxNameLengthUni9, out bTooLong);
                    if (!bTooLong)
                    {
                        SlpConvert.WriteNet4Description(encoding, aNet4Buffer, ref nNameOffset, sAddress, nMaxAddrLengthUni9, out bTooLong);
                    }
                }
                if (bTooLong)
                {
                    return false;
                }
            }
            // If the Net4 block was not entered, bTooLong still holds the result of the second
            // WPL5000 check. The return is therefore false if that check failed.
            return !bTooLong;
        }

        /// <summary>
        /// Returns the row to send for nSendRecNo. A stored row is returned as it is in the table.
        /// A missing one is built with NewRow and never added, so it stays detached from dataTable.
        /// A null result means the lookup, or the copy from store 1, threw.
        /// </summary>
        public override DataRow GetSendRow(long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
        {
            try
            {
                DataTable dataTable = table.GetDataTable();
                DataRow[] rows = table.FindRows(dataTable, nSendRecNo);
                if (rows.Length < 1)
                {
                    DataRow dataRow = dataTable.NewRow();
                    this.SetDefaults(dataRow, nSendRecNo);
                    // A store that is not in the table is sent with default values but takes its
                    // name and address from store 1. This assumes store 1 exists; if it does not,
                    // the exception is logged and null is returned.
                    DataRow firstStoreRow = table.FindRows(dataTable, 1L)[0];
                    this.SetValue(dataRow, 1, firstStoreRow[1]);
                    this.SetValue(dataRow, 2, firstStoreRow[2]);
                    return dataRow;
                }
                return rows[0];
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                return null;
            }
        }

        /// <summary>
        /// Builds the request that asks a scale for its store records, with the message number and
        /// layout chosen by model. AC4000, IPEMZ, SR2000, UNI7, WPL5000 and non-China BC4000 get
        /// the text "0,". AstraXT, AC4000XT and China BC4000 get four BCD digits of zero. The Net4
        /// models get a header line and a data line. Unsupported models return false, with nMsgNo
        /// left at 0.
        /// </summary>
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
                    nMsgNo = 0x7d2;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.BC4000:
                    // China BC4000 uses the BCD request like AstraXT. Other BC4000 scales use the
                    // AC4000 text request.
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 0x33;
                        ar.WriteBcdValue(0, 4);
                    }
                    else
                    {
                        nMsgNo = 0x7d2;
                        ar.WriteValue("0,");
                    }
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 0x33;
                    ar.WriteBcdValue(0, 4);
                    break;

                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    // The first line names the field ids 0200, 3746 and 0201. The second line
                    // gives a value for each of them in that order: 0, the department number for
                    // this scale, and 0. Each line ends with CR (13) and LF (10).
                    nMsgNo = 2;
                    ar.WriteValue(":0200,");
                    ar.WriteValue(":3746,");
                    ar.WriteValue(":0201");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    ar.WriteValue("0,");
                    ar.WriteValue(((int) this.GetNet4DeptNo(ar.m_Scale.m_nId)) + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    break;

                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the same two Net4 lines as GetCommandRequestData, except that sDesc takes the
        /// place of the final 0. ProcessReceivedRecordNet4 keeps the third received value in
        /// m_sNet4RequestDesc, the same position that sDesc fills here. Always returns true with
        /// message number 2.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = 2;
            ar.WriteValue(":0200,");
            ar.WriteValue(":3746,");
            ar.WriteValue(":0201");
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            ar.WriteValue("0,");
            ar.WriteValue(((int) this.GetNet4DeptNo(ar.m_Scale.m_nId)) + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }

        /// <summary>
        /// Writes the delete message for one store record. The record number goes out in the
        /// model's own encoding: EMZ values, four BCD digits, or two ASCII characters after a
        /// command prefix. nMsgNo is set per model, and the result is false for models with no
        /// delete layout.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.WPL5000:
                    nMsgNo = 2;
                    this.SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.IPEMZ:
                    nMsgNo = 2;
                    if ((SlpUtils.IsWm4000(ar.Model) && (nSendRecNo == 1)) && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(GeneralSettingsField.advert_mode))
                    {
                        // In advert mode, store 1 is addressed on the scale as record 0x270f.
                        // Delete, send and receive must all use the same mapping, or they would
                        // refer to different records.
                        nSendRecNo = 0x270f;
                    }
                    this.SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                    nMsgNo = 2;
                    // Unlike IPEMZ, there is no WM4000 test here, so SR2000 and UNI7 remap store 1
                    // whenever advert mode is on.
                    if ((nSendRecNo == 1) && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(GeneralSettingsField.advert_mode))
                    {
                        nSendRecNo = 0x270f;
                    }
                    this.SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 1;
                        this.SerializeBcdValueDirect(ar, nSendRecNo, 4);
                        return true;
                    }
                    nMsgNo = 2;
                    this.SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 1;
                    this.SerializeBcdValueDirect(ar, nSendRecNo, 4);
                    return true;

                // AC3000 and MSCU4 share message 0x17 and a two-character record number. This is
                // the same length SerializeScaleDataAc3000 uses for Store_No.
                case SlpScaleModel.AC3000:
                    nMsgNo = 0x17;
                    // USATest omits the "02" suffix on the command prefix. MSCU4 always uses the
                    // short form.
                    if (ar.m_nCountryVersion == SlpCountryVersion.USATest)
                    {
                        ar.WriteValue("23");
                    }
                    else
                    {
                        ar.WriteValue("2302");
                    }
                    this.SerializeAsciiValueDirect(ar, nSendRecNo, 2);
                    return true;

                case SlpScaleModel.MSCU4:
                    nMsgNo = 0x17;
                    ar.WriteValue("23");
                    this.SerializeAsciiValueDirect(ar, nSendRecNo, 2);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles the Net4 models only. bFirst is passed through so that the caller can delete
        /// several records in one message with a single header.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 2;
                    this.SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Each delete line holds 9, the department number and the record number, in the field
        /// order given by the header. The request lines in GetCommandRequestData hold 0 in that
        /// first position. In advert mode, store 1 becomes 0x270f here as well.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                // The field-id header is written only before the first record of a batch. Each
                // later delete adds just its own line.
                ar.WriteValue(":0200,:3746,:0201");
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            if ((nSendRecNo == 1) && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(GeneralSettingsField.advert_mode))
            {
                nSendRecNo = 0x270f;
            }
            ar.WriteValue("9,");
            ar.WriteValue(((int) this.GetNet4DeptNo(ar.m_Scale.m_nId)) + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
        }

        /// <summary>
        /// Picks the serializer and message number for sending one row. The result is true only
        /// when that serializer returns OK. nMsgNo is set before the call, so it keeps its value
        /// even when the serializer fails. Non-China BC4000 goes through the AC4000 layout, as it
        /// does in IsTextLengthOk and in the delete path.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    nMsgNo = 0x7d2;
                    if (SlpUtils.IsWm4000(ar.Model))
                    {
                        return (this.SerializeScaleDataWM4000(ar, row) == SlpErrCode.OK);
                    }
                    return (this.SerializeScaleDataAc4000(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.AC4000:
                    nMsgNo = 0x7d2;
                    return (this.SerializeScaleDataAc4000(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                    nMsgNo = 0x7d2;
                    return (this.SerializeScaleDataSr2000(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 0x1f;
                    return (this.SerializeScaleDataAstraXt(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 0x1f;
                        return (this.SerializeScaleDataBc4000(ar, row) == SlpErrCode.OK);
                    }
                    nMsgNo = 0x7d2;
                    return (this.SerializeScaleDataAc4000(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.MSCU4:
                case SlpScaleModel.AC3000:
                    nMsgNo = 0x22;
                    return (this.SerializeScaleDataAc3000(ar, row, nMsgNo) == SlpErrCode.OK);

                case SlpScaleModel.WPL5000:
                    nMsgNo = 0x7d2;
                    return (this.SerializeScaleDataWpl5000(ar, row) == SlpErrCode.OK);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Only the five Net4 models are handled, and any other model returns false with nMsgNo at
        /// 0. nScaleId selects the department number written into the record.
        /// </summary>
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            nMsgNo = 0;
            SlpScaleModel model = ar.Model;
            switch (model)
            {
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                {
                    nMsgNo = 2;
                    this.SerializeScaleDataNet4(ar, row, nScaleId);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the header naming, in order, the values that SerializeScaleDataNet4 writes. 0200
        /// is for the constant 1, 3746 for the department, 0201 for Store_No, 0202 for Name and
        /// 0203 for Address, and 2177 to 2179 are for fields 6 to 8. Name, address and fields 6 to
        /// 8 are dropped here under the same skip flags the data line checks, so header and values
        /// stay in step.
        /// </summary>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            this.SerializeFieldId(ar, "0200", false);
            this.SerializeFieldId(ar, "3746", false);
            this.SerializeFieldId(ar, "0201", true);
            this.SerializeFieldId(ar, "0202", true);
            this.SerializeFieldId(ar, "0203", true);
            this.SerializeFieldId(ar, "2177", true);
            this.SerializeFieldId(ar, "2178", true);
            this.SerializeFieldId(ar, "2179", true);
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }

        /// <summary>
        /// Looks up the store field for a Net4 id, returns its update flag and sets bSkip from the
        /// model's skip flag. If the id is in the list but no configured field has that number, the
        /// result is 0 and bSkip stays false.
        /// </summary>
        private int GetFieldNet4Flag(SlpCommsSerialize ar, string sVal, out bool bSkip)
        {
            int nFieldId = -1;
            bSkip = false;
            // An unknown id leaves nFieldId at -1. No store field matches it, so the flag is 0 and
            // the field is not skipped.
            for (int i = 0; i < STOREFIELDSIDLIST.Length; i++)
            {
                if (sVal == STOREFIELDSIDLIST[i])
                {
                    nFieldId = i;
                    break;
                }
            }
            int nUpdateFlag = 0;
            // m_aStoreFields is searched by m_nId, and the first match wins.
            foreach (SlpField field in theApp.theSetup.m_aStoreFields.m_aFields)
            {
                if (field.m_nId == nFieldId)
                {
                    // UNI models use the Net4 skip flag and every other model uses the AI flag.
                    // IsSkipScaleSend applies the same split.
                    if (((ar.m_Scale.m_nModel == SlpScaleModel.UNI10) || (ar.m_Scale.m_nModel == SlpScaleModel.UNI9)) || (ar.m_Scale.m_nModel == SlpScaleModel.UNI8))
                    {
                        bSkip = field.m_bSkipSendNet4;
                    }
                    else
                    {
                        bSkip = field.m_bSkipSendAI;
                    }
                    nUpdateFlag = field.m_nFieldUpdateFlag;
                    break;
                }
            }
            return nUpdateFlag;
        }

        /// <summary>
        /// Maps a Net4 id back to a store field number, or to -1 when the id is not in
        /// STOREFIELDSIDLIST. Example: "0203" gives 2 (Address). "3746" gives -1, so
        /// ProcessReceivedRecordNet4 ignores that value.
        /// </summary>
        private int GetFieldsIdNet4(string sFieldId)
        {
            int nFieldId = -1;
            for (int i = 0; i < STOREFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == STOREFIELDSIDLIST[i])
                {
                    nFieldId = i;
                    break;
                }
            }
            return nFieldId;
        }

        /// <summary>
        /// Only Name (1) and Address (2) are text. ProcessReceivedRecordNet4 decodes these two as
        /// Net4 descriptions and strips quotes from every other value.
        /// </summary>
        private bool IsStringValue(int nfieldId)
        {
            return ((nfieldId == 1) || (nfieldId == 2));
        }

        /// <summary>
        /// Reads one received record into row using the same serializer that sends it. With ar in
        /// read mode, each Serialize call fills the row instead of writing it. AC3000 and MSCU4
        /// have a send layout but return OperationNotSupported here. nRecNo and bUpdateChildren are
        /// left untouched.
        /// </summary>
        public override Teltavik.Slp.Setup.SlpErrCode ProcessReceivedRecord(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    if (SlpUtils.IsWm4000(ar.Model))
                    {
                        return this.SerializeScaleDataWM4000(ar, row);
                    }
                    return this.SerializeScaleDataAc4000(ar, row);

                case SlpScaleModel.AC4000:
                    return this.SerializeScaleDataAc4000(ar, row);

                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                    return this.SerializeScaleDataSr2000(ar, row);

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    return this.SerializeScaleDataAstraXt(ar, row);

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        return this.SerializeScaleDataBc4000(ar, row);
                    }
                    return this.SerializeScaleDataAc4000(ar, row);

                case SlpScaleModel.WPL5000:
                    return this.SerializeScaleDataWpl5000(ar, row);

                default:
                    return SlpErrCode.OperationNotSupported;
            }
        }

        /// <summary>
        /// Builds or updates a row from one Net4 record given as two parallel lists, with each
        /// field id and its value at the same index. A first pass finds Store_No to pick the row,
        /// and a second pass writes every value whose id maps to a store field. Example: ids
        /// "0200", "3746", "0201", "0202" with values "1", "5", "12", ... give nRecNo 12. Ids 0200
        /// and 3746 map to -1 and are skipped. Any exception is logged and the result is
        /// ScaleReceiveDataInvalid, with row possibly already set.
        /// </summary>
        public override Teltavik.Slp.Setup.SlpErrCode ProcessReceivedRecordNet4(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataTable dt, System.Collections.ArrayList aFieldIdList, System.Collections.ArrayList aValueList, out System.Data.DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode eOk = SlpErrCode.OK;
            nRecNo = 0L;
            row = null;
            try
            {
                DataRow[] rows;
                int m;
                for (m = 0; m < aFieldIdList.Count; m++)
                {
                    int nFieldIdx = this.GetFieldsIdNet4(aFieldIdList[m].ToString());
                    // Only Store_No (list index 0) picks the record number. If no Store_No
                    // arrives, nRecNo stays 0 and the select looks for store 0.
                    if ((nFieldIdx != -1) && (nFieldIdx == 0))
                    {
                        nRecNo = Convert.ToInt64(aValueList[m].ToString());
                        break;
                    }
                }
                // nRecNo is a long, so the filter compares Store_No with a plain number and needs
                // no quoting.
                rows = dt.Select("Store_No = " + nRecNo.ToString());
                if (rows.Length != 0)
                {
                    // In compare mode a detached copy is filled, so the existing row stays
                    // unchanged for the comparison.
                    if (bCompare)
                    {
                        DataRow dataRow = dt.NewRow();
                        this.SetDefaults(dataRow, nRecNo);
                        SlpDbServerTable.CopyRowData(dataRow, rows[0]);
                        row = dataRow;
                    }
                    else
                    {
                        row = rows[0];
                    }
                }
                else
                {
                    // The new row stays detached until it is added further down, which happens
                    // only outside compare mode. bIsNew tells the caller either way.
                    row = dt.NewRow();
                    this.SetDefaults(row, nRecNo);
                    bIsNew = true;
                }
                // Store_No is written again in this pass, as a quote-stripped string, because its
                // id is also in the list.
                for (m = 0; m < aFieldIdList.Count; m++)
                {
                    int fieldsIdNet = this.GetFieldsIdNet4(aFieldIdList[m].ToString());
                    if (fieldsIdNet != -1)
                    {
                        if (this.IsStringValue(fieldsIdNet))
                        {
                            string str = aValueList[m].ToString();
                            str = SlpConvert.ReadNet4Description(str);
                            // Outside UNI8 (or in USATest or Canada), received text is cut to 120
                            // characters before it is stored.
                            if (((theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.USATest) || (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)) || !theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI8))
                            {
                                if (str.Length > 120)
                                {
                                    str = str.Substring(0, 120);
                                }
                            }
                            this.SetValue(row, fieldsIdNet, str);
                            continue;
                        }
                        string sValue = aValueList[m].ToString();
                        // Escaped quotes are removed first, and then any bare quotes, so the
                        // numeric fields get clean values.
                        sValue = sValue.Replace("\\\"", "");
                        sValue = sValue.Replace("\"", "");
                        this.SetValue(row, fieldsIdNet, sValue);
                    }
                }
                // This assumes at least three values. With fewer, an exception is thrown and the
                // result is ScaleReceiveDataInvalid.
                this.m_sNet4RequestDesc = aValueList[2].ToString();
                if (bIsNew && !bCompare)
                {
                    dt.Rows.Add(row);
                }
                // Store records never request child updates from this path.
                bUpdateChildren = false;
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                eOk = SlpErrCode.ScaleReceiveDataInvalid;
            }
            return eOk;
        }

        /// <summary>
        /// Extracts the record number from a received message. AC4000, IPEMZ, SR2000, UNI7, WPL5000
        /// and non-China BC4000 defer to the base class, which also decides validity. The other
        /// handled models read the number here and must then pass IsValidRecNo. MSCU4 and every
        /// model not listed return ScaleReceiveDataInvalid.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            int nOffset = 0;
            nRecNo = 0L;
            switch (scale.m_nModel)
            {
                case SlpScaleModel.AC3000:
                    // AC3000 reads with a length of 2, matching the two-character number in the
                    // AC3000 send and delete layouts.
                    this.ReadReceiveIdEnqRecNo(aRcvData, 2, out nRecNo);
                    break;

                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);

                case SlpScaleModel.BC4000:
                    if (!SlpUtils.IsChinaBc4000(scale.m_nModel))
                    {
                        return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    }
                    // Reads four BCD digits from the start of the data. nOffset starts at zero,
                    // and only this read moves it.
                    nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 4);
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 4);
                    break;

                default:
                    return SlpErrCode.ScaleReceiveDataInvalid;
            }
            if (!this.IsValidRecNo(nRecNo))
            {
                return SlpErrCode.ScaleReceiveDataInvalid;
            }
            return SlpErrCode.OK;
        }

        /// <summary>
        /// Returns true only when writing to WMAI, WMMICRO, UNI9, UNI8 or UNI10 and the field's
        /// flag for that family is set. WMAI and WMMICRO use the AI flag, and the UNI models use
        /// the Net4 flag. A field number not configured in m_aStoreFields never skips.
        /// </summary>
        public bool IsSkipScaleSend(SlpCommsSerialize ar, int nFieldId)
        {
            // Skip flags apply only to sending. When reading, every field is processed so the
            // message stays aligned.
            if (ar.IsWriting)
            {
                SlpField field = theApp.theSetup.m_aStoreFields.GetSlpField(nFieldId);
                if (field == null)
                {
                    return false;
                }
                switch (ar.m_Scale.m_nModel)
                {
                    case SlpScaleModel.WMAI:
                    case SlpScaleModel.WMMICRO:
                        return field.m_bSkipSendAI;

                    case SlpScaleModel.UNI9:
                    case SlpScaleModel.UNI8:
                    case SlpScaleModel.UNI10:
                        return field.m_bSkipSendNet4;
                }
            }
            return false;
        }

        /// <summary>
        /// For the Net4 models, a skipped field writes nothing at all, and no placeholder keeps its
        /// place. The header from GetSendFieldsIdNet4 must drop the same ids. All other models
        /// always serialize the field.
        /// </summary>
        public override void SerializeEmzValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId)
        {
            if ((((ar.Model == SlpScaleModel.UNI9) || (ar.Model == SlpScaleModel.WMAI)) || ((ar.Model == SlpScaleModel.UNI8) || (ar.Model == SlpScaleModel.UNI10))) || (ar.Model == SlpScaleModel.WMMICRO))
            {
                if (!this.IsSkipScaleSend(ar, nFieldId))
                {
                    base.SerializeEmzValue(ar, dataRow, nFieldId);
                }
            }
            else
            {
                base.SerializeEmzValue(ar, dataRow, nFieldId);
            }
        }

        /// <summary>
        /// Fills a new row from the configured store fields. Only fields listed in m_aStoreFields
        /// get a value, and a column with no configured field keeps whatever NewRow gave it.
        /// Store_No takes the record number, and numeric values are passed as decimal.
        /// </summary>
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            foreach (SlpField field in theApp.theSetup.m_aStoreFields.m_aFields)
            {
                if (field.m_nId == 0)
                {
                    this.SetValue(dataRow, field.m_nId, (decimal) nRecNo);
                    continue;
                }
                if (field.m_nId == 1)
                {
                    int nDefStoreNameFont = theApp.theSetup.m_ScaleFontSettings.m_nDefStoreNameFont;
                    int nDefaultDescWidth = theApp.theSetup.m_LabelSizeSettings.m_nDefaultDescWidth;
                    // Name and address start as an empty description line that carries the default
                    // font and label width. Every other field takes its configured default value.
                    string str = SlpDescTextUtils.AppendDescLine("", "", nDefStoreNameFont, null, nDefaultDescWidth);
                    this.SetValue(dataRow, field.m_nId, str);
                    continue;
                }
                if (field.m_nId == 2)
                {
                    int nDefStoreAddrFont = theApp.theSetup.m_ScaleFontSettings.m_nDefStoreAddrFont;
                    int nDescWidth = theApp.theSetup.m_LabelSizeSettings.m_nDefaultDescWidth;
                    string sDescText = SlpDescTextUtils.AppendDescLine("", "", nDefStoreAddrFont, null, nDescWidth);
                    this.SetValue(dataRow, field.m_nId, sDescText);
                    continue;
                }
                this.SetValue(dataRow, field.m_nId, (decimal) field.m_nDefaultValue);
            }
        }

        /// <summary>
        /// Writes one id to the Net4 header unless its field is skipped. bIncFlag and the field's
        /// update flag are passed on to SerializeFieldsId.
        /// </summary>
        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            bool bSkip = false;
            int fieldNet4Flag = this.GetFieldNet4Flag(ar, sVal, out bSkip);
            if (!bSkip)
            {
                this.SerializeFieldsId(ar, sVal, bIncFlag, fieldNet4Flag);
            }
        }

        /// <summary>
        /// Sends or reads the AC3000 and MSCU4 layout: a command prefix, Store_No as two ASCII
        /// characters, then name and address in a layout set by the country version. The prefix is
        /// the short "34" for USATest or MSCU4, and "3401" otherwise. GetScaleDeleteData makes the
        /// same split between "23" and "2302". Errors are logged and reported as
        /// ScaleReceiveDataInvalid when reading and InternalSoftError when writing.
        /// </summary>
        public Teltavik.Slp.Setup.SlpErrCode SerializeScaleDataAc3000(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row, int nMsgNo)
        {
            SlpErrCode eOk = SlpErrCode.OK;
            try
            {
                if ((ar.m_nCountryVersion == SlpCountryVersion.USATest) || (ar.m_Scale.m_nModel == SlpScaleModel.MSCU4))
                {
                    ar.WriteValue("34");
                }
                else
                {
                    ar.WriteValue("3401");
                }
                this.SerializeAsciiValue(ar, row, 0, 2);
                // nOffset marks where the name begins, so the address budget below can subtract
                // what the name used.
                int nOffset = ar.m_nOffset;
                if (((ar.m_nCountryVersion == SlpCountryVersion.China) || (ar.m_nCountryVersion == SlpCountryVersion.HongKong)) || (ar.m_nCountryVersion == SlpCountryVersion.Taiwan))
                {
                    this.SerializeIdEnqDescription(ar, row, 1, 100);
                    // The address gets only the bytes the name left unused out of the shared 100.
                    // Example: a name that took 30 bytes leaves 70 for the address. The same
                    // budget applies in IsTextLengthOk.
                    this.SerializeIdEnqDescription(ar, row, 2, 100 - (ar.m_nOffset - nOffset));
                }
                else if (ar.m_nCountryVersion == SlpCountryVersion.Thailand)
                {
                    this.SerializeIdEnqDescription(ar, row, 1, 0x48);
                    this.SerializeIdEnqDescription(ar, row, 2, 0x48);
                }
                else
                {
                    // 0x24 and 0x2f equal nMaxNameLenStd and nMaxNameLenNzProg. The address uses
                    // 0x2f, which equals nMaxAddrLenStd.
                    int nLength = 0x24;
                    if ((ar.m_nCountryVersion == SlpCountryVersion.NZ) && SlpUtils.GetSetting(SlpSettingId.UseNzProgFormatStoreName))
                    {
                        nLength = 0x2f;
                    }
                    if (SlpUtils.GetSetting(SlpSettingId.UseFontsInStoreName))
                    {
                        string str = "";
                        nOffset = ar.m_nOffset;
                        this.SerializeIdEnqDescription(ar, row, 1, nLength);
                        // With fonts in use, the text is padded with spaces to its full fixed
                        // width, so the address always starts at the same offset.
                        if ((ar.m_nOffset - nOffset) < nLength)
                        {
                            // Example: if the name used 30 of the 0x24 (36) bytes, 6 spaces are
                            // appended.
                            str = str.PadRight(nLength - (ar.m_nOffset - nOffset), ' ');
                            ar.WriteValue(str);
                        }
                        str = "";
                        nOffset = ar.m_nOffset;
                        this.SerializeIdEnqDescription(ar, row, 2, 0x2f);
                        if ((ar.m_nOffset - nOffset) < 0x2f)
                        {
                            str = str.PadRight(0x2f - (ar.m_nOffset - nOffset), ' ');
                            ar.WriteValue(str);
                        }
                    }
                    else
                    {
                        string s = this.GetStringValue(row, 1);
                        s = SlpDescTextUtils.GetNextLineText(s.ToCharArray(), 0);
                        // Plain text is cut or padded to exactly nLength characters.
                        if (s.Length > nLength)
                        {
                            s = s.Substring(0, nLength);
                        }
                        else
                        {
                            s = s.PadRight(nLength, ' ');
                        }
                        ar.WriteValue(s);
                        // The address gets the same treatment at 0x2f. Example: a 50-character
                        // first line is cut to 47, and a 20-character one gets 27 spaces.
                        s = this.GetStringValue(row, 2);
                        s = SlpDescTextUtils.GetNextLineText(s.ToCharArray(), 0);
                        if (s.Length > 0x2f)
                        {
                            s = s.Substring(0, 0x2f);
                        }
                        else
                        {
                            s = s.PadRight(0x2f, ' ');
                        }
                        ar.WriteValue(s);
                    }
                }
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                if (ar.IsReading)
                {
                    eOk = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    eOk = SlpErrCode.InternalSoftError;
                }
            }
            return eOk;
        }

        /// <summary>
        /// Shared layout for AC4000, non-WM4000 IPEMZ and non-China BC4000: Store_No, name and
        /// address, then a tail that depends on the model. Errors are logged and mapped as in the
        /// other Serialize methods.
        /// </summary>
        public Teltavik.Slp.Setup.SlpErrCode SerializeScaleDataAc4000(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row)
        {
            SlpErrCode eOk = SlpErrCode.OK;
            try
            {
                this.SerializeEmzValue(ar, row, 0);
                // NZ BC4000 takes the longer 0x63 limit. IsTextLengthOk checks non-China BC4000
                // against 0x60.
                if (SlpUtils.IsNzBc4000(ar.Model))
                {
                    this.SerializeAc4000Description(ar, row, 1, 0x63);
                    this.SerializeAc4000Description(ar, row, 2, 0x63);
                }
                else
                {
                    this.SerializeAc4000Description(ar, row, 1, 0x60);
                    this.SerializeAc4000Description(ar, row, 2, 0x60);
                }
                // AC4000 skips 15 values, the same count as fields 3 to 17 that IPEMZ sends next.
                // BC4000 sends nothing after the address.
                if (ar.Model == SlpScaleModel.AC4000)
                {
                    this.SkipEmzValue(ar, 15);
                }
                else if (ar.Model != SlpScaleModel.BC4000)
                {
                    int numericValue = this.GetNumericValue(row, 3);
                    // The scale counts PriceId from one higher than the stored value: a stored 1
                    // goes out as 2, and a received 2 comes back as 1 after the decrement below.
                    numericValue = this.SerializeEmzValueDirect(ar, numericValue + 1);
                    numericValue--;
                    if (ar.IsReading)
                    {
                        // Only reading stores the decremented value. On writing, the row's PriceId
                        // is left as it was.
                        this.SetValue(row, 3, numericValue);
                    }
                    this.SerializeEmzValue(ar, row, 4);
                    this.SerializeEmzValue(ar, row, 5);
                    this.SerializeEmzValue(ar, row, 6);
                    this.SerializeEmzValue(ar, row, 7);
                    this.SerializeEmzValue(ar, row, 8);
                    this.SerializeEmzValue(ar, row, 9);
                    this.SerializeEmzValue(ar, row, 10);
                    this.SerializeEmzValue(ar, row, 11);
                    this.SerializeEmzValue(ar, row, 12);
                    this.SerializeEmzValue(ar, row, 13);
                    this.SerializeEmzValue(ar, row, 14);
                    this.SerializeEmzValue(ar, row, 15);
                    this.SerializeEmzValue(ar, row, 0x10);
                    this.SerializeEmzValue(ar, row, 0x11);
                }
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                if (ar.IsReading)
                {
                    eOk = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    eOk = SlpErrCode.InternalSoftError;
                }
            }
            return eOk;
        }

        /// <summary>
        /// Store_No goes out as four BCD digits, followed by the name and the address. The padding
        /// below gives each text a fixed field of 0x65 bytes.
        /// </summary>
        public Teltavik.Slp.Setup.SlpErrCode SerializeScaleDataAstraXt(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row)
        {
            SlpErrCode eOk = SlpErrCode.OK;
            try
            {
                this.SerializeBcdValue(ar, row, 0, 4);
                int nOffset = ar.m_nOffset;
                this.SerializeAstraXtDescription(ar, row, 1, 0x63);
                // Pads the name to a fixed field of 0x65 bytes. The BCD writer takes a digit
                // count, so two digits fill each byte. Example: a name that used 40 bytes is
                // followed by 2 * (101 - 40) = 122 zero digits, which is 61 bytes.
                this.SerializeBcdValueDirect(ar, 0, 2 * (0x65 - (ar.m_nOffset - nOffset)));
                nOffset = ar.m_nOffset;
                this.SerializeAstraXtDescription(ar, row, 2, 0x63);
                // The address is padded the same way, measured from where it began.
                this.SerializeBcdValueDirect(ar, 0, 2 * (0x65 - (ar.m_nOffset - nOffset)));
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                if (ar.IsReading)
                {
                    eOk = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    eOk = SlpErrCode.InternalSoftError;
                }
            }
            return eOk;
        }

        /// <summary>
        /// China BC4000 layout. It keeps the AstraXT shape of four BCD digits and two padded
        /// 0x65-byte text fields. Only the description writer and its limits change with the
        /// country version.
        /// </summary>
        public Teltavik.Slp.Setup.SlpErrCode SerializeScaleDataBc4000(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row)
        {
            SlpErrCode eOk = SlpErrCode.OK;
            try
            {
                // In the Thailand version the texts use the AstraXT writer and the 0x63 limits, so
                // this branch writes what SerializeScaleDataAstraXt writes.
                if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Thailand)
                {
                    this.SerializeBcdValue(ar, row, 0, 4);
                    int nOffset = ar.m_nOffset;
                    this.SerializeAstraXtDescription(ar, row, 1, 0x63);
                    this.SerializeBcdValueDirect(ar, 0, 2 * (0x65 - (ar.m_nOffset - nOffset)));
                    nOffset = ar.m_nOffset;
                    this.SerializeAstraXtDescription(ar, row, 2, 0x63);
                    this.SerializeBcdValueDirect(ar, 0, 2 * (0x65 - (ar.m_nOffset - nOffset)));
                }
                else
                {
                    this.SerializeBcdValue(ar, row, 0, 4);
                    int nOffset = ar.m_nOffset;
                    this.SerializeBc4000Description(ar, row, 1, 0x2a);
                    // Pads to the same 0x65-byte field as the AstraXT layout, even though the text
                    // limit here is only 0x2a for the name and 0x34 for the address.
                    this.SerializeBcdValueDirect(ar, 0, 2 * (0x65 - (ar.m_nOffset - nOffset)));
                    nOffset = ar.m_nOffset;
                    this.SerializeBc4000Description(ar, row, 2, 0x34);
                    this.SerializeBcdValueDirect(ar, 0, 2 * (0x65 - (ar.m_nOffset - nOffset)));
                }
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                if (ar.IsReading)
                {
                    eOk = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    eOk = SlpErrCode.InternalSoftError;
                }
            }
            return eOk;
        }

        /// <summary>
        /// Writes one Net4 data line whose values follow the header from GetSendFieldsIdNet4. These
        /// are the constant 1, the department number for nScaleId, Store_No, the quoted name and
        /// address, and fields 6 to 8, ending with CR LF. In this class only GetScaleSendDataNet4
        /// calls it. Received Net4 records go through ProcessReceivedRecordNet4 instead.
        /// </summary>
        public Teltavik.Slp.Setup.SlpErrCode SerializeScaleDataNet4(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row, int nScaleId)
        {
            SlpErrCode errCode = SlpErrCode.OK;
            try
            {
                int nNameMaxLen;
                int nAddrMaxLen;
                // 1 is the value under id 0200 in the header.
                this.SerializeEmzValueDirect(ar, 1);
                this.SerializeEmzValueDirect(ar, (int) this.GetNet4DeptNo(nScaleId));
                int numericValue = this.GetNumericValue(row, 0);
                // Applied only when writing. On reading, a received 0x270f is stored as it is.
                if (((numericValue == 1) && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(GeneralSettingsField.advert_mode)) && ar.IsWriting)
                {
                    numericValue = 0x270f;
                }
                this.SerializeEmzValueDirect(ar, numericValue);
                // These are the same length limits that IsTextLengthOk checks for the Net4 models.
                if (((theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.USATest) || (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)) || (ar.m_Scale.m_nModel != SlpScaleModel.UNI8))
                {
                    nNameMaxLen = 0x63;
                    nAddrMaxLen = 0x63;
                }
                else
                {
                    nNameMaxLen = 300;
                    nAddrMaxLen = 300;
                }
                string str;
                if (!this.IsSkipScaleSend(ar, 1))
                {
                    // The text is converted with the chosen limit, wrapped in double quotes and
                    // followed by a comma. It is written through WriteUTF8Value, not in the
                    // country encoding that IsTextLengthOk measures with.
                    str = SlpConvert.WriteNet4Description(this.GetStringValue(row, 1), nNameMaxLen);
                    ar.WriteUTF8Value("\"" + str + "\",");
                }
                if (!this.IsSkipScaleSend(ar, 2))
                {
                    str = SlpConvert.WriteNet4Description(this.GetStringValue(row, 2), nAddrMaxLen);
                    ar.WriteUTF8Value("\"" + str + "\",");
                }
                // Only fields 6 to 8 follow the text. They match the ids 2177 to 2179 sent in
                // GetSendFieldsIdNet4.
                this.SerializeEmzValue(ar, row, 6);
                this.SerializeEmzValue(ar, row, 7);
                this.SerializeEmzValue(ar, row, 8);
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                errCode = ar.IsReading ? SlpErrCode.ScaleReceiveDataInvalid : SlpErrCode.InternalSoftError;
            }
            return errCode;
        }

        /// <summary>
        /// SR2000 and UNI7 layout: Store_No, then name and address at 0x63 each, and no other
        /// fields. With advert mode on, store 1 goes out as 0x270f, as in the delete path.
        /// </summary>
        public Teltavik.Slp.Setup.SlpErrCode SerializeScaleDataSr2000(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row)
        {
            SlpErrCode eOk = SlpErrCode.OK;
            try
            {
                int numericValue = GetNumericValue(row, 0);
                if (((numericValue == 1) && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(GeneralSettingsField.advert_mode)) && ar.IsWriting)
                {
                    numericValue = 0x270f;
                }
                SerializeEmzValueDirect(ar, numericValue);
                // When reading, the received number overwrites Store_No. With advert mode on, this
                // can be 0x270f rather than 1.
                if (ar.IsReading)
                {
                    SetValue(row, 0, numericValue);
                }
                SerializeSr2000Description(ar, row, 1, 0x63);
                SerializeSr2000Description(ar, row, 2, 0x63);
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                if (ar.IsReading)
                {
                    eOk = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    eOk = SlpErrCode.InternalSoftError;
                }
            }
            return eOk;
        }

        /// <summary>
        /// WM4000 layout. It starts like SerializeScaleDataSr2000 and then adds PriceId, the flag
        /// fields 4 to 13, and field 15.
        /// </summary>
        public Teltavik.Slp.Setup.SlpErrCode SerializeScaleDataWM4000(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row)
        {
            SlpErrCode eOk = SlpErrCode.OK;
            try
            {
                int numericValue = GetNumericValue(row, 0);
                if (((numericValue == 1) && theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(GeneralSettingsField.advert_mode)) && ar.IsWriting)
                {
                    numericValue = 0x270f;
                }
                SerializeEmzValueDirect(ar, numericValue);
                if (ar.IsReading)
                {
                    SetValue(row, 0, numericValue);
                }
                SerializeSr2000Description(ar, row, 1, 0x63);
                SerializeSr2000Description(ar, row, 2, 0x63);
                // The message never carries a PriceId of 0. This matches the defaulting in OnLoad.
                if (ar.IsWriting && (GetNumericValue(row, 3) == 0))
                {
                    // This writes into row itself, so a row from the table keeps the 1 after
                    // sending.
                    SetValue(row, 3, 1);
                }
                SerializeEmzValue(ar, row, 3);
                SerializeEmzValue(ar, row, 4);
                SerializeEmzValue(ar, row, 5);
                SerializeEmzValue(ar, row, 6);
                SerializeEmzValue(ar, row, 7);
                SerializeEmzValue(ar, row, 8);
                SerializeEmzValue(ar, row, 9);
                SerializeEmzValue(ar, row, 10);
                SerializeEmzValue(ar, row, 11);
                SerializeEmzValue(ar, row, 12);
                SerializeEmzValue(ar, row, 13);
                // The order of values and skips is fixed by the message. Field 14 is skipped here
                // and two trailing values follow field 15. Changing the order misaligns every
                // later field.
                SkipEmzValue(ar, 1);
                SerializeEmzValue(ar, row, 15);
                SkipEmzValue(ar, 2);
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                if (ar.IsReading)
                {
                    eOk = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    eOk = SlpErrCode.InternalSoftError;
                }
            }
            return eOk;
        }

        /// <summary>
        /// WPL5000 layout. It sends Store_No, then name and address at 0x38 each
        /// (nMaxNameAddrWpl5000), then PriceMaster (18) and StoreNamePrintSel (19). PrinterSel (8)
        /// and UnderLabelPrintSel (20) follow between skipped slots, and the skips cover 11
        /// positions in all.
        /// </summary>
        public Teltavik.Slp.Setup.SlpErrCode SerializeScaleDataWpl5000(Teltavik.Slp.Utils.SlpCommsSerialize ar, System.Data.DataRow row)
        {
            SlpErrCode eOk = SlpErrCode.OK;
            try
            {
                this.SerializeEmzValue(ar, row, 0);
                this.SerializeWPL5000Description(ar, row, 1, 0x38);
                this.SerializeWPL5000Description(ar, row, 2, 0x38);
                this.SerializeEmzValue(ar, row, 0x12);
                this.SerializeEmzValue(ar, row, 0x13);
                // The WPL5000 message interleaves the used fields with unused slots. The skip
                // counts keep field 8 and field 20 in their positions.
                this.SkipEmzValue(ar, 3);
                this.SerializeEmzValue(ar, row, 8);
                this.SkipEmzValue(ar, 7);
                this.SerializeEmzValue(ar, row, 20);
                this.SkipEmzValue(ar, 1);
            }
            catch (Exception exception)
            {
                theApp.m_EventLog.LogException(exception);
                if (ar.IsReading)
                {
                    eOk = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    eOk = SlpErrCode.InternalSoftError;
                }
            }
            return eOk;
        }
    }
}

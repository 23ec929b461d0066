/*
 * Builds and decodes the PLU record messages exchanged with scales, and picks the encoding from
 * the scale model in ar.Model. The Get* methods write a delete, request or price-change payload
 * into the serializer and return the message number through nMsgNo. They return false, with nMsgNo
 * left at 0, for models or operations that need no message. ProcessReceivedRecord chooses a
 * model-specific record serializer, then merges zone rows and, for WPL5000 reads, child rows. The
 * Serialize* helpers run in both directions: fields are stored back only when ar.IsReading, so
 * field order and widths must match the scale layout in both directions.
 */
using System;
using System.Collections;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;
using System.Data;

namespace Teltavik.Slp.SlpApp
{
    public partial class PluTable : SlpDbTable
    {
        /// <summary>
        /// Encodes the record number to delete in the form each model family expects. AC4000-style
        /// models use an EMZ value, Astra-type models use an 8-digit BCD value, and AC3000 and
        /// MSCU4 use a literal prefix followed by a 6-character ASCII field.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                case SlpScaleModel.UNI7:
                case SlpScaleModel.WPL5000:
                    nMsgNo = 1;		// EMZ 2 Byte Comms Record No.
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    break;
                case SlpScaleModel.BC4000:
                    // BC4000 is split by IsChinaBc4000: that variant uses the Astra BCD form with
                    // message 0, and the rest use the EMZ form with message 1.
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 0;	// Astra
                        SerializeBcdValueDirect(ar, nSendRecNo, 8);
                    }
                    else
                    {
                        nMsgNo = 1;		// EMZ 2 Byte Comms Record No.
                        SerializeEmzValueDirect(ar, nSendRecNo);
                    }
                    break;
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 0;
                    SerializeBcdValueDirect(ar, nSendRecNo, 8);
                    break;
                case SlpScaleModel.AC3000:
                    nMsgNo = 10;
                    // British AC3000 scales take the shorter literal prefix and other countries
                    // the longer one; the record number follows in both cases.
                    if (ar.m_nCountryVersion == SlpCountryVersion.British)
                        ar.WriteValue("10");
                    else
                        ar.WriteValue("1001");
                    SerializeAsciiValueDirect(ar, nSendRecNo, 6);
                    break;
                // MSCU4 always uses the short prefix, whatever the country version.
                case SlpScaleModel.MSCU4:
                    nMsgNo = 10;
                    ar.WriteValue("10");
                    SerializeAsciiValueDirect(ar, nSendRecNo, 6);
                    break;
                default:
                    nMsgNo = 0;
                    return (false);	// Not Required
            }
            return (true);
        }

        /// <summary>
        /// Only the five Net4 models get a delete payload here. bFirst is passed straight through
        /// so that the header line appears once per batch.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 1;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                default:
                    nMsgNo = 0;
                    return (false);	// Not Required
            }
            return (true);
        }

        /// <summary>
        /// Writes one CR LF-terminated, comma-separated delete line,
        /// "9,&lt;dept&gt;,&lt;record&gt;,1", where dept comes from GetNet4DeptNo for the current
        /// scale. For example, department 3 and record 120 give "9,3,120,1". A header line is
        /// written first when bFirst is set.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                // The header is written only when bFirst is true, so the caller must set it for
                // the first record of a batch and clear it afterwards. Otherwise the header is
                // missing or repeated between data lines.
                ar.WriteValue(":0020,:0021,:0022,:0100");
                // Bytes 13 and 10 are CR and LF and end each line.
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);
            }
            // The first column is 9 on delete lines, whereas the request lines written by
            // GetNextCommandRequestNet4 and GetCommandRequestData start with 0.
            ar.WriteValue("9,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString() + ",");
            ar.WriteValue("1");
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
        }

        /// <summary>
        /// Dispatches non-record operations for the serial models. Zone and price rows for nRecNo
        /// are loaded before the switch, so this happens even for operations that return false.
        /// </summary>
        public override bool GetScaleOtherData(SlpCommsSerialize ar, DataRow row, long nRecNo, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            ArrayList aZoneRows = GetZoneRows(ar, nRecNo);
            ArrayList aPriceRows = GetPriceRows(ar, nRecNo);
            switch (cmd.m_nOp)
            {
                case SlpScaleOp.slpScaleOpPriceChange:
                    // The tag is compared through ToString, so any tag whose text is "1" selects
                    // GetPriceChangeData2. A null tag or any other text falls back to
                    // GetPriceChangeData.
                    if ((cmd.m_Tag != null) && (cmd.m_Tag.ToString() == "1"))
                        return GetPriceChangeData2(ar, row, aZoneRows, aPriceRows, nRecNo, out nMsgNo);
                    else
                        return GetPriceChangeData(ar, row, aZoneRows, aPriceRows, nRecNo, out nMsgNo);

                case SlpScaleOp.slpScaleOpMkdPriceChange:
                    // The markdown change passes 0 where the Net4 variant passes the real scale
                    // id.
                    return GetMkdPriceChangeData(ar, row, aZoneRows, aPriceRows, 0, out nMsgNo);
                default:
                    return (false);	// Not Required
            }
        }

        /// <summary>
        /// Net4 counterpart of GetScaleOtherData, which also takes the target scale id.
        /// </summary>
        public override bool GetScaleOtherDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, SlpScaleCmd cmd, int nScaleId, out int nMsgNo)
        {
            nMsgNo = 0;
            ArrayList aZoneRows = GetZoneRows(ar, nRecNo);
            ArrayList aPriceRows = GetPriceRows(ar, nRecNo);
            switch (cmd.m_nOp)
            {
                case SlpScaleOp.slpScaleOpPriceChange:
                    // Send to all price masters
                    if(SlpUtils.GetSetting(SlpSettingId.ShowMarkdownPriceChange))
                    {
                        nMsgNo = 1;
                        // Price masters 1 to 5 are covered. With a single price master configured,
                        // the loop stops after i = 1, so only one copy is written.
                        for (int i = 1; i < 6; i++)
                        {
                            if (theApp.theSetup.IsSinglePriceMaster && i > 1)
                                break;
                            SerializeScaleDataNET4(ar, row, aZoneRows, aPriceRows, nScaleId, i);
                        }
                        return true;
                    }
                    else
                        return GetPriceChangeData3(ar, row, aZoneRows, aPriceRows, nRecNo, out nMsgNo);

                case SlpScaleOp.slpScaleOpMkdPriceChange:
                    return GetMkdPriceChangeData(ar, row, aZoneRows, aPriceRows, nScaleId, out nMsgNo);
                default:
                    return (false);	// Not Required
            }
        }

        /// <summary>
        /// Writes the Net4 header line, then "0,&lt;dept&gt;," followed by sDesc and CR LF. It
        /// always reports message 1 and returns true.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = 1;
            ar.WriteValue(":0020,");
            ar.WriteValue(":0021,");
            ar.WriteValue(":0022,");
            ar.WriteValue(":0100");
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
            ar.WriteValue("0,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            // sDesc is written exactly as given, with no separator added, so it must supply its
            // own commas for the remaining columns. GetCommandRequestData writes "0,0" in this
            // position.
            ar.WriteValue(sDesc);
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
            return true;
        }

        /// <summary>
        /// Builds the request that asks a scale to send data, with a different message number and
        /// payload per model family. Models not listed return false with nMsgNo 0.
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
                    // EMZ-style models use message 2001 with a single "0," value.
                    nMsgNo = 2001;          // Equal EMZE Request
                    ar.WriteValue("0,");	// EMZ 2 Byte Comms Record No.
                    break;
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    // Net4 models send the same header and "0,<dept>," prefix as
                    // GetNextCommandRequestNet4, with a fixed "0,0" tail.
                    nMsgNo = 1;
                    ar.WriteValue(":0020,");
                    ar.WriteValue(":0021,");
                    ar.WriteValue(":0022,");
                    ar.WriteValue(":0100");
                    ar.WriteByteValue((byte)13);
                    ar.WriteByteValue((byte)10);
                    ar.WriteValue("0,");
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    ar.WriteValue("0,");
                    ar.WriteValue("0");
                    ar.WriteByteValue((byte)13);
                    ar.WriteByteValue((byte)10);
                    break;
                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 50;		// Astra
                        ar.WriteBcdValue(0, 8);
                    }
                    else
                    {
                        nMsgNo = 2001;          // Equal EMZE Request
                        ar.WriteValue("0,");	// EMZ 2 Byte Comms Record No.
                    }
                    break;
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    // Message 28, which takes two BCD values, is used only when m_bUseMsg28forXT
                    // is set and the model is AstraXT. AC4000XT, and AstraXT without the setting,
                    // use message 50 with one BCD zero.
                    if (theApp.theSetup.m_GeneralSettings.m_bUseMsg28forXT &&
                        ar.Model == SlpScaleModel.AstraXT)
                    {
                        nMsgNo = 28;
                        ar.WriteBcdValue(0, 8);		// Unit No.
                        ar.WriteBcdValue(100, 8);	// Min
                    }
                    else
                    {
                        nMsgNo = 50;
                        ar.WriteBcdValue(0, 8);
                    }
                    break;
                case SlpScaleModel.AC3000:
                    // AC3000 uses message 50 with a fixed literal payload. British scales get the
                    // shorter literal, as in GetScaleDeleteData.
                    nMsgNo = 50;
                    if (ar.m_nCountryVersion == SlpCountryVersion.British)
                        ar.WriteValue("50000000");
                    else
                        ar.WriteValue("500200000000");
                    break;
                default:
                    return (false);	// Not Required
            }
            return (true);
        }

        /// <summary>
        /// Decodes or encodes one PLU record with the model's serializer. err starts as
        /// OperationNotSupported, so any model without a case returns that code and the zone and
        /// child rows are left untouched.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            SlpErrCode err = SlpErrCode.OperationNotSupported;
            ArrayList aZoneValues = GetZoneRows(ar, nRecNo);
            ArrayList aPriceValues = GetPriceRows(ar, nRecNo);
            // WPL rows are fetched for every model, but only the WPL5000 branch and the child-row
            // update use them.
            ArrayList aWPLValues = GetWPLRows(ar, nRecNo);
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    // IPEMZ picks its layout by country: Taiwan and Hong Kong use the EMZ layout,
                    // EU comms or Finland use the WM4000 EU layout, and the rest use plain WM4000.
                    // Only IPEMZ updates price rows afterwards.
                    if (ar.m_nCountryVersion == SlpCountryVersion.Taiwan ||
                        ar.m_nCountryVersion == SlpCountryVersion.HongKong)
                        err = SerializeScaleDataEmz(ar, row, aZoneValues, aPriceValues);
                    // Check for EU version
                    else if (SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland)
                        err = SerializeScaleDataWM4000EU(ar, row, aZoneValues, aPriceValues);
                    else
                        err = SerializeScaleDataWM4000(ar, row, aZoneValues, aPriceValues);
                    if (err == SlpErrCode.OK)
                        err = UpdatePriceRows(ar, nRecNo, aPriceValues, ref bUpdateChildren);
                    break;

                case SlpScaleModel.AC4000:
                    err = SerializeScaleDataAc4000(ar, row, aZoneValues);
                    break;

                case SlpScaleModel.SR2000:
                    // The SR2000 choice comes from IsSr2000CT, which takes no argument. Only the
                    // CT layout also handles price rows.
                    if (SlpUtils.IsSr2000CT())
                        err = SerializeScaleDataSr2000CT(ar, row, aZoneValues, aPriceValues);
                    else
                        err = SerializeScaleDataSr2000(ar, row, aZoneValues);
                    break;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                        err = SerializeScaleDataAstraXt(ar, row, aZoneValues);
                    else
                        err = SerializeScaleDataAc4000(ar, row, aZoneValues);
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    err = SerializeScaleDataAstraXt(ar, row, aZoneValues);
                    break;

                case SlpScaleModel.AC3000:
                    err = SerializeScaleDataAc3000(ar, row, aZoneValues);
                    break;

                case SlpScaleModel.UNI7:
                    err = SerializeScaleDataUni7(ar, row, aZoneValues);
                    break;

                case SlpScaleModel.WPL5000:
                    err = SerializeScaleDataWpl5000(ar, row, aZoneValues, aWPLValues);
                    break;
            }
            // Zone rows are merged only after the record serialized without error. WPL child rows
            // are updated only when reading from a WPL5000.
            if (err == SlpErrCode.OK)
                err = AddZoneRows(ar, nRecNo, aZoneValues, ref bUpdateChildren);
            if (err == SlpErrCode.OK && ar.Model == SlpScaleModel.WPL5000 && ar.IsReading)
                err = UpdateWPLChildRows(ar, nRecNo, aWPLValues, ref bUpdateChildren);
            return (err);
        }

        /// <summary>
        /// Reconciles child tables 5 to 21 of the current table with received rows at the same
        /// indexes, so aChildRows needs at least 22 entries. An existing row with no received
        /// counterpart is deleted, and a received row with no existing one is added. When both
        /// exist, nothing is changed here.
        /// </summary>
        public SlpErrCode UpdateWPLChildRows(SlpCommsSerialize ar, long nRecNo, ArrayList aChildRows, ref bool bUpdateChildren)
        {
            for (int i = 5; i < 22; i++)
            {
                SlpDbServerTable childTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[i];
                DataTable childDt = childTable.GetDataTable();
                DataRow row = childTable.FindRow(childDt, nRecNo);
                DataRow childRow = (DataRow)aChildRows[i];
                // If both rows are null, the index is skipped. bUpdateChildren is still set on
                // every pass.
                if (row != null && childRow == null)
                    row.Delete();
                if (row == null && childRow != null)
                    childDt.Rows.Add(childRow);
                // bUpdateChildren ends up true whenever this method runs, even when no row
                // changed.
                bUpdateChildren = true;
            }
            return (SlpErrCode.OK);
        }

        /// <summary>
        /// Writes or reads tare as 4 ASCII digits. When the scale uses the special tare format and
        /// EnableSingleRangeUSA is off, the value goes in tenths: it is divided by 10 rounding half
        /// up, and multiplied by 10 on read. For example, 1234 is sent as 123 and read back as
        /// 1230, so the last digit is lost.
        /// </summary>
        public void SerializeAsciiTare(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nZone)
        {
            // Handle special tare format
            if (ar.m_Scale.m_SpecialTareFormat && 
                !SlpUtils.GetSetting(SlpSettingId.EnableSingleRangeUSA))
            {
                // On a read, this value is only a starting point; the value returned by
                // SerializeAsciiValueDirect replaces it.
                int nData = GetNumericZoneValue(row, aZoneValues, FieldId.TARE, nZone);
                nData = (nData + 5) / 10;
                nData = SerializeAsciiValueDirect(ar, nData, 4);
                if (ar.IsReading)
                {
                    nData *= 10;
                    SetZoneValue(row, aZoneValues, FieldId.TARE, nZone, nData);
                }
            }
            else
                SerializeAsciiValue(ar, row, aZoneValues, FieldId.TARE, 4, nZone);
        }

        /// <summary>
        /// EMZ counterpart of SerializeAsciiTare, with the same divide-by-10 rounding in the
        /// special tare format. For example, 995 is sent as 100 and read back as 1000.
        /// </summary>
        public void SerializeAc4000Tare(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nFieldId, int nZone)
        {
            // Handle special tare format
            if (ar.m_Scale.m_SpecialTareFormat && 
                !SlpUtils.GetSetting(SlpSettingId.EnableSingleRangeUSA))
            {
                // When this field is skipped for this scale, it still takes up one EMZ value.
                if (IsSkipScaleSend(ar, nFieldId))
                {
                    // Nothing is stored on read when the field is skipped, so the row keeps its
                    // current tare.
                    SkipEmzValue(ar, 1);
                    return;
                }
                int nData = GetNumericZoneValue(row, aZoneValues, nFieldId, nZone);
                nData = (nData + 5) / 10;
                nData = SerializeEmzValueDirect(ar, nData);
                if (ar.IsReading)
                {
                    nData *= 10;
                    SetZoneValue(row, aZoneValues, nFieldId, nZone, nData);
                }
            }
            else
                SerializeEmzValue(ar, row, aZoneValues, nFieldId, nZone);
        }

        /// <summary>
        /// Stored 0 is sent as 2, and a received 2 is stored as 0, so stored values 0 and 2 both
        /// reach the scale as 2. When the field is skipped on read, the existing value, or 2 if it
        /// was 0, goes through the same mapping and is written back.
        /// </summary>
        public void SerializeEmz2ndLabelFlag(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nFieldId, int nZone)
        {
            int	nData = GetNumericZoneValue(row, aZoneValues, nFieldId, nZone);
            if (nData == 0)
                nData = 2;	// Default
            if (IsSkipScaleSend(ar, nFieldId))
                SkipEmzValue(ar, 1);
            else
                nData = SerializeEmzValueDirect(ar, nData);
            if (ar.IsReading)
            {
                if (nData == 2)
                    nData = 0;
                SetZoneValue(row, aZoneValues, nFieldId, nZone, nData);
            }
        }

        /// <summary>
        /// Places a 4-digit shelf-life field next to 4 zero characters. NZ puts the zeros first and
        /// other countries put them after.
        /// </summary>
        public void SerializeAsciiShelflife(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nZone)
        {
            if (ar.m_nCountryVersion == SlpCountryVersion.NZ)
            {
                if (ar.IsWriting)
                {
                    int nData4 = GetNumericZoneValue(row, aZoneValues, 4, nZone);
                    // When writing for NZ, a value of 1 or 2 in zone field 4 replaces the whole 8
                    // characters with zeros, so no shelf life is sent.
                    if (nData4 == 1 || nData4 == 2)
                    {
                        ar.WriteValue("00000000");
                        return;
                    }
                    ar.WriteValue("0000");
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.PLU_SHELFLIFE, 4, nZone);
                }
                else
                {
                    // The NZ read path always takes the zero-prefixed layout, whatever field 4
                    // holds.
                    ar.WriteValue("0000");
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.PLU_SHELFLIFE, 4, nZone);
                }
            }
            else
            {
                SerializeAsciiValue(ar, row, aZoneValues, FieldId.PLU_SHELFLIFE, 4, nZone);
                ar.WriteValue("0000");
            }
        }

        /// <summary>
        /// Walks the fixed-width ASCII PLU record for AC3000 and MSCU4 in layout order, using the
        /// scale's price zone for zone fields. Any exception is logged and turned into
        /// ScaleReceiveDataInvalid on read or InternalSoftError on write.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc3000(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues)
        {
            SlpErrCode err = SlpErrCode.OK;
            int nData = 0;
            try
            {
                int nZone = ar.m_Scale.m_nPriceZone;
                // NZ MSCU4 scales whose customer code is "NO-NUTR", compared after ToUpper, get
                // the "84" header and a different field order later in the record. British or
                // MSCU4 scales get "65", and the rest get "6502".
                if (ar.m_nCountryVersion == SlpCountryVersion.NZ && 
                    ar.m_Scale.m_nModel == SlpScaleModel.MSCU4 &&
                    theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "NO-NUTR")
                {
                    ar.WriteValue("84");
                }
                else if (ar.m_nCountryVersion == SlpCountryVersion.British ||
                         ar.m_Scale.m_nModel == SlpScaleModel.MSCU4)	// Don't see country on MSCU4
                    ar.WriteValue("65");
                else
                    ar.WriteValue("6502");
                SerializeAsciiValue(ar, row, aZoneValues, FieldId.PLU, 6, nZone);
                SerializeAsciiValue(ar, row, aZoneValues, FieldId.UNIT_PRICE, 2, nZone);
                // A UNIT_PRICE of 1 moves the sell price into an 8-digit field after six zeros.
                // Otherwise the sell price takes 6 digits followed by eight zeros. Both branches
                // fill 14 characters.
                if (GetNumericZoneValue(row, aZoneValues, FieldId.UNIT_PRICE, nZone) == 1)
                {
                    ar.WriteValue("000000");
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.SELL_PRICE, 8, nZone);
                }
                else
                {
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.SELL_PRICE, 6, nZone);
                    ar.WriteValue("00000000");
                }

                SerializeAsciiValue(ar, row, aZoneValues, FieldId.UNIT_WEIGHT, 6, nZone);

                // The Philippines sends a 1-digit shelf-life field and three zeros; other
                // countries send a zero and 3 digits of field 42. Both fill 4 characters.
                if (ar.m_nCountryVersion == SlpCountryVersion.Phillipines)
                {
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.SHELFLIFE_DAYS, 1, nZone);
                    ar.WriteValue("000");
                }
                else
                {
                    ar.WriteValue("0");
                    SerializeAsciiValue(ar, row, aZoneValues, 42, 3, nZone);
                }

                SerializeAsciiValue(ar, row, aZoneValues, FieldId.BEST_BEFORE, 6, nZone);
                SerializeAsciiValue(ar, row, aZoneValues, FieldId.PACKED_ON, 2, nZone);
                SerializeAsciiValue(ar, row, aZoneValues, FieldId.USE_BY, 6, nZone);

                // Handle special tare format
                SerializeAsciiTare(ar, row, aZoneValues, nZone);

                // Handle different datecodes
                int nWeekVal = 0, nShelfVal = 0, nDateVal = 0;
                // Date flags are collected into three values. When writing, they pass through
                // GetShelfLifeAndBestBefore before being sent as 2, 4 and 4 digits, and on read
                // they are stored back via Set3000DateFlags.
                Get3000DateFlags(ar, row, aZoneValues, nZone, out nWeekVal, out nShelfVal, out nDateVal);
                // Allow compat with old shelflife value
                if (ar.IsWriting)
                    GetShelfLifeAndBestBefore(ref nShelfVal, ref nDateVal);
                nWeekVal = SerializeAsciiValueDirect(ar, nWeekVal, 2);
                nShelfVal = SerializeAsciiValueDirect(ar, nShelfVal, 4);
                nDateVal = SerializeAsciiValueDirect(ar, nDateVal, 4);
                if (ar.IsReading)
                    Set3000DateFlags(ar, row, aZoneValues, nZone, nWeekVal, nShelfVal, nDateVal);

                // The NO-NUTR variant sends ORIG_CODE before BARCODE_SYMBOL and always includes
                // EXTRA_BARCODE. The other path fills the last 4-character slot with EXTRA_BARCODE
                // for British and Australian scales and with ORIG_CODE for the rest.
                if (ar.m_nCountryVersion == SlpCountryVersion.NZ && 
                    ar.m_Scale.m_nModel == SlpScaleModel.MSCU4 &&
                    theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "NO-NUTR")
                {
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.NEG_ID, 2, nZone);
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.ORIG_CODE, 4, nZone);
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.BARCODE_SYMBOL, 2, nZone);
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.EXTRA_BARCODE, 4, nZone);
                }
                else
                {
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.NEG_ID, 2, nZone);
                    SerializeAsciiValue(ar, row, aZoneValues, FieldId.BARCODE_SYMBOL, 2, nZone);
                    if (ar.m_nCountryVersion == SlpCountryVersion.British || 
                        ar.m_nCountryVersion == SlpCountryVersion.Australia)
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.EXTRA_BARCODE, 4, nZone);
                    else
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.ORIG_CODE, 4, nZone);
                }
                SerializeAsciiValue(ar, row, aZoneValues, FieldId.KEY_PRIORITY, 2, nZone);
                SerializeAsciiValue(ar, row, aZoneValues, FieldId.NUTRITION_ID, 2, nZone);

                SerializeAsciiStringValue(ar, row, FieldId.SHORT_DESC, 10, false, '0');
                SerializeAsciiValue(ar, row, aZoneValues, FieldId.PRINT_MSG, 4, nZone);

                // 8 Byte Item Code
                if (ar.IsWriting)
                {
                    // The 8-digit item code is built and restored through GetFullItemCode and
                    // SetFullItemCode rather than as a single column.
                    int nItemCode = GetFullItemCode(row, aZoneValues, nZone);
                    SerializeAsciiValueDirect(ar, nItemCode, 8);
                }
                else
                {
                    int nItemCode = 0;
                    nItemCode = SerializeAsciiValueDirect(ar, nItemCode, 8);
                    SetFullItemCode(row, aZoneValues, nZone, nItemCode);
                }

                SerializeAsciiValue(ar, row, aZoneValues, FieldId.TARE_ID, 2, nZone);
                // The tail after TARE_ID depends on the country version, with literal zero fillers
                // keeping each field at its fixed position.
                switch (ar.m_nCountryVersion)
                {
                    case SlpCountryVersion.Australia:
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.ExtraMsg1);
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.Coupon);
                        ar.WriteValue("00");
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.USER_DATA_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.FRESH_ID, 2, nZone);
                        ar.WriteValue("0000000000");
                        break;
                    case SlpCountryVersion.NZ:
                        if (ar.IsWriting)
                        {
                            // On write, NZ FRESH_ID values 1 and 2 are swapped unless
                            // DisableAc3OpenPriceInvert is set; the read path applies the same
                            // swap back. For example, stored 2 is sent as 1 and read back as 2,
                            // and other values pass through unchanged.
                            nData = GetNumericZoneValue(row, aZoneValues, FieldId.FRESH_ID, nZone);
                            if (!SlpUtils.GetSetting(SlpSettingId.DisableAc3OpenPriceInvert))
                            {
                                if (nData == 2)
                                    nData = 1;
                                else if (nData == 1)
                                    nData = 2;
                            }
                        }
                        if (ar.m_Scale.m_nModel == SlpScaleModel.MSCU4 && 
                            theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "NO-NUTR")
                        {
                            SerializeAsciiValue(ar, row, aZoneValues, FieldId.NET_WEIGHT_DESC_ID, 2, nZone);
                            SerializeAsciiValue(ar, row, aZoneValues, FieldId.WEIGHT_UNIT_ID, 2, nZone);
                            ar.WriteValue("0000");
                            nData = SerializeAsciiValueDirect(ar, nData, 2);
                            SerializeAsciiValue(ar, row, aZoneValues, FieldId.TARE_UNIT_ID, 2, nZone);
                            ar.WriteValue("0000000000000000");
                        }
                        else
                        {
                            SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.ExtraMsg1);
                            SerializeAsciiValue(ar, row, aZoneValues, 75, 4, nZone);
                            nData = SerializeAsciiValueDirect(ar, nData, 2);
                            SerializeAsciiValue(ar, row, aZoneValues, FieldId.ALT1_TARE_ID, 4, nZone);
                            // When writing, the PLU number is repeated in this 6-digit slot; on
                            // read, the slot is treated as zero filler.
                            if (ar.IsWriting)
                                SerializeAsciiValue(ar, row, aZoneValues, FieldId.PLU, 6, nZone);
                            else
                                ar.WriteValue("000000");
                            // A SEASONING_ID of 1 causes the PLU to be sent a further time;
                            // otherwise, and on every read, the slot is zeros.
                            int nExtraData1 = GetNumericZoneValue(row, aZoneValues, FieldId.SEASONING_ID, nZone);
                            if (ar.IsWriting && nExtraData1 == 1)
                                SerializeAsciiValue(ar, row, aZoneValues, FieldId.PLU, 6, nZone);
                            else
                                ar.WriteValue("000000");
                            // MSCU4 adds a 2-digit TARE_UNIT_ID at the end of this tail.
                            if (ar.m_Scale.m_nModel == SlpScaleModel.MSCU4)
                                SerializeAsciiValue(ar, row, aZoneValues, FieldId.TARE_UNIT_ID, 2, nZone);
                        }
                        if (ar.IsReading)
                        {
                            if (!SlpUtils.GetSetting(SlpSettingId.DisableAc3OpenPriceInvert))
                            {
                                if (nData == 2)
                                    nData = 1;
                                else if (nData == 1)
                                    nData = 2;
                            }
                            SetZoneValue(row, aZoneValues, FieldId.FRESH_ID, nZone, nData);
                        }
                        break;
                    case SlpCountryVersion.Taiwan:
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.ExtraMsg1);
                        ar.WriteValue("0000");
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.FRESH_ID, 2, nZone);
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.ExtraMsg2);
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.ExtraMsg3);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.SHELFLIFE_DAYS, 2, nZone);
                        ar.WriteValue("0000");
                        break;
                    case SlpCountryVersion.USA:
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.ExtraMsg1);
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.Coupon);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.SEASONING_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.USER_DATA_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.FRESH_ID, 2, nZone);
                        ar.WriteValue("00");
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.LANG_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.CONSIST_ID, 2, nZone);
                        ar.WriteValue("0000");
                        break;
                    case SlpCountryVersion.SouthAmerica:
                    case SlpCountryVersion.Mexico:
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.ExtraMsg1);
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.Coupon);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.SEASONING_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.USER_DATA_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.FRESH_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.AIP_ID, 2, nZone);
                        ar.WriteValue("00000000");
                        break;
                    case SlpCountryVersion.China:
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.ExtraMsg1);
                        // The China layout depends on m_nNumExMsgDigits. Values from 1 to 4 add
                        // the coupon message number, and exactly 4 also adds SEASONING_ID; 0 or
                        // values above 4 send neither.
                        if (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits > 0)
                        {
                            if (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits <= 4)
                                SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.Coupon);
                            if (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits == 4)
                                SerializeAsciiValue(ar, row, aZoneValues, FieldId.SEASONING_ID, 2, nZone);
                        }
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.USER_DATA_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.FRESH_ID, 2, nZone);
                        if (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits == 0 ||
                            theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits == 6)
                            ar.WriteValue("0000000000");
                        else
                            ar.WriteValue("0000000000");
                        break;
                    default:
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.ExtraMsg1);
                        SerializeMappedMsgNoAc3000(ar, row, aZoneValues, MsgTextType.Coupon);
                        // In the default layout, SEASONING_ID is included whenever
                        // m_nNumExMsgDigits is 4 or less, including 0.
                        if (theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits <= 4)
                            SerializeAsciiValue(ar, row, aZoneValues, FieldId.SEASONING_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.USER_DATA_ID, 2, nZone);
                        SerializeAsciiValue(ar, row, aZoneValues, FieldId.FRESH_ID, 2, nZone);
                        ar.WriteValue("0000000000");
                        break;
                }
                // The description comes last and is limited to nMaxDescLengthAc3000 characters.
                SerializeIdEnqDescription(ar, row, FieldId.DESCRIPTION, nMaxDescLengthAc3000);
            }
            catch (Exception ex)
            {
                // Exceptions from any field, including a malformed received record, end the walk
                // at that point; only the error code reports the failure.
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                    err = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    err = SlpErrCode.InternalSoftError;
            }
            return (err);
        }
    }
}

/*
 * Converts one PLU row (a DataRow plus its per-price-zone values in aZoneValues) to and from
 * fixed-layout scale records. SerializeScaleDataMscu2000 only writes an ASCII record.
 * SerializeScaleDataAstraXt runs one call sequence for both directions, with
 * ar.IsReading/IsWriting deciding whether each helper takes a value from the row or stores a
 * decoded value into it. Because a read consumes fields in the same order they are written, the
 * order of calls in each method defines the record layout. Date settings are not copied directly
 * but pass through the Get…DateFlags/Set…DateFlags pairs, which translate between the row's
 * date-flag encoding and the scale's split date, best-before and shelf-life fields. Exceptions are
 * logged and turned into an SlpErrCode rather than rethrown.
 */
namespace Teltavik.Slp.SlpApp
{
    using System;
    using System.Collections;
    using System.Data;
    using Teltavik.Slp.Setup;
    using Teltavik.Slp.Utils;

    public partial class PluTable
    {
        /// <summary>
        /// Builds the ASCII record field by field in a fixed order; the argument after each field
        /// id is the character width, as the 5-character trim of field 92 paired with width 5
        /// shows.
        /// </summary>
        public SlpErrCode SerializeScaleDataMscu2000(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues)
        {
            // Reading is rejected before anything is consumed from ar, so the caller gets
            // OperationNotSupported and the stream position is unchanged.
            if (ar.IsReading) return SlpErrCode.OperationNotSupported;
            var nRetCode = SlpErrCode.OK;
            try
            {
                // The scale's price zone picks which zone's entry in aZoneValues each zone-aware
                // helper uses, so every field in this record comes from the same zone.
                var nPriceZone = ar.m_Scale.m_nPriceZone;
                // Literal prefix emitted before the first field; the literal fillers below keep
                // later fields at their fixed offsets.
                ar.WriteValue("3000");
                SerializeAsciiValue(ar, row, aZoneValues, 0, 4, nPriceZone);
                ar.WriteValue("000");

                if (ar.IsWriting) {
                    // Only the last five characters of field 92 are sent here, for example
                    // "1234567" becomes "34567"; shorter strings go through unchanged and the
                    // direct call pads them to five with '0'.
                    var sValue = GetStringValue(row, 92);
                    if (sValue.Length > 5) 
                        sValue = sValue.Substring(sValue.Length - 5, 5);
                    SerializeAsciiStringValueDirect(ar, sValue, 5, false, '0');
                }
                else 
                    SerializeAsciiStringValue(ar, row, 92, 5, false, '0');
                SerializeAsciiValue(ar, row, aZoneValues, 47, 2, nPriceZone);
                
                // Field 92 is sent a second time, now at its full 10-character width, so the
                // record holds both the short and the long form.
                SerializeAsciiStringValue(ar, row, 92, 10, false, '0');
                SerializeAsciiValue(ar, row, aZoneValues, 62, 6, nPriceZone);
                SerializeAsciiValue(ar, row, aZoneValues, 64, 6, nPriceZone);
                SerializeAsciiValue(ar, row, aZoneValues, 65, 5, nPriceZone);
                SerializeAsciiValue(ar, row, aZoneValues, 3, 1, nPriceZone);
                SerializeAsciiValue(ar, row, aZoneValues, 66, 6, nPriceZone);
                SerializeAsciiTare(ar, row, aZoneValues, nPriceZone);

                // When field 4 holds 2, the literal "FFFF0000" replaces field 4, field 44 and the
                // "0000" filler; both branches emit 8 characters (8 versus 1 + 3 + 4), so the
                // fields after this keep their offsets.
                if (GetNumericZoneValue(row, aZoneValues, 4, nPriceZone) == 2)
                    ar.WriteValue("FFFF0000");
                else {
                    SerializeAsciiValue(ar, row, aZoneValues, 4, 1, nPriceZone);
                    SerializeAsciiValue(ar, row, aZoneValues, 44, 3, nPriceZone);
                    ar.WriteValue("0000");
                }
                    SerializeAsciiValue(ar, row, aZoneValues, 2, 1, nPriceZone);
                SerializeAsciiValue(ar, row, aZoneValues, 6, 1, nPriceZone);
                SerializeAsciiValue(ar, row, aZoneValues, 46, 4, nPriceZone);
                SerializeAsciiValue(ar, row, aZoneValues, 89, 1, nPriceZone);
                SerializeAsciiValue(ar, row, aZoneValues, 74, 2, nPriceZone); 

                ar.WriteValue("00000000");

                // Field 7 values 1 and 2 are swapped before sending (2 is sent as 1, 1 as 2); any
                // other value goes out unchanged as a single character.
                var nDate = GetNumericZoneValue(row, aZoneValues, 7, nPriceZone);
                if (nDate == 2)
                    nDate = 1;
                else if (nDate == 1)
                    nDate = 2;
                SerializeAsciiValueDirect(ar, nDate, 1);

                ar.WriteValue("0000");

                // The description from field 94 is written last and is capped at
                // nMaxDescLengthAc3000.
                SerializeIdEnqDescription(ar, row, 94, nMaxDescLengthAc3000);
            }
            catch (Exception ex)
            {
                // A failure partway through leaves whatever was already written in ar; the caller
                // learns of it only through the returned code.
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading) nRetCode = SlpErrCode.ScaleReceiveDataInvalid;
                else nRetCode = SlpErrCode.InternalSoftError;
            }
            return nRetCode;
        }

        /// <summary>
        /// Serves both directions: each helper either sends the row's value or replaces it with the
        /// decoded one, so reading and writing walk the same field list in the same order.
        /// </summary>
        public SlpErrCode SerializeScaleDataAstraXt(SlpCommsSerialize ar,
                                                    DataRow row,
                                                    ArrayList aZoneValues)
        {
            var nRetCode = SlpErrCode.OK;
            try
            {
                var nPriceZone = ar.m_Scale.m_nPriceZone;
                // Field 0 uses the overload without zone arguments, so it is taken from the row
                // itself rather than from a price zone.
                SerializeBcdValue(ar, row, 0, 8);

                SerializeBcdValue(ar, row, aZoneValues, 2, 2, nPriceZone);
                SerializeBcdValue(ar, row, aZoneValues, 62, 8, nPriceZone);
                SerializeByteValue(ar, row, aZoneValues, 3, nPriceZone);
                // For a percent markdown (as judged by SlpUtils.IsPercentMarkdown on field 3),
                // field 66 is scaled by ten: writing 125 sends 12 because of integer division, and
                // reading 12 stores 120, so the last digit does not survive a round trip.
                if (SlpUtils.IsPercentMarkdown(GetNumericZoneValue(row, aZoneValues, 3, nPriceZone))) {
                    var iTmp = 0;
                    if (ar.IsWriting) {
                        iTmp = GetNumericZoneValue(row, aZoneValues, 66, nPriceZone);
                        iTmp /= 10;
                        SerializeBcdValueDirect(ar, iTmp, 6);
                    }
                    else {
                        iTmp = SerializeBcdValueDirect(ar, iTmp, 6);
                        iTmp *= 10;
                        SetZoneValue(row, aZoneValues, 66, nPriceZone, iTmp);
                    }
                } else
                    SerializeBcdValue(ar, row, aZoneValues, 66, 6, nPriceZone);

                SerializeBcdValue(ar, row, aZoneValues, 64, 6, nPriceZone);

                // 2011/03/11 BC4000 - Add a workaround
                // this will serialize 3 digits of Pack Qty.
                if ((ar.Model == SlpScaleModel.BC4000) && SlpUtils.GetSetting(SlpSettingId.UseBC4000Supports3DigitsPackQty))
                    SerializeBcdValue(ar, row, aZoneValues, 42, 3, nPriceZone);
                else
                    SerializeBcdValue(ar, row, aZoneValues, 42, 2, nPriceZone);

                // Field 43 ends the block of plain price and quantity fields; the date block below
                // has its own translation step.
                SerializeBcdValue(ar, row, aZoneValues, 43, 4, nPriceZone);

                //Date
                var iTmpByte = 0; 
                
                //Get date fields
                //Even though DateFlag,SellByDateFlag and BestBeforeFlag are Int16 values, we read them as bytes
                //to quickly convert them to BCD. This isn't a problem since only the values from 0-5 are used.
                //See also ScsModel.cs
                //Similarly ShelfLife and BestBefore are Int32 values, but only 2 bytes are used.
                int nDateFlag = 0;
                int nBestBeforeFlag = 0;
                int nShelfLife = 0;
                int nBestBefore = 0;
                // Runs in both directions; on a read its outputs only seed the direct calls below,
                // whose return values replace them with what the scale sent.
                Get4000DateFlags(ar, row, aZoneValues, nPriceZone, out nDateFlag, out nBestBeforeFlag, out nShelfLife, out nBestBefore);
                //AstraXT - The 'New' line indicator flag is merged into the OpenPriceFlag in the protocol.
                //Unpack the OpenPriceFlag and the 'New' indicator information ...
                if ((ar.Model == SlpScaleModel.AstraXT) && ar.IsWriting)
                {
                    // Only an AstraXT write fills iTmpByte from field 7; otherwise it stays 0
                    // until a read overwrites it with the decoded byte.
                    GetAstraXTFieldChange(ar, row, aZoneValues, nPriceZone, out iTmpByte);
                }

                // Wire order here is date flag (byte), shelf life (4 BCD digits), best-before flag
                // (byte), best before (4 BCD digits); each direct call returns the decoded value
                // when reading.
                nDateFlag = SerializeByteValueDirect(ar, nDateFlag);
                nShelfLife = SerializeBcdValueDirect(ar, nShelfLife, 4);
                nBestBeforeFlag = SerializeByteValueDirect(ar, nBestBeforeFlag);
                nBestBefore = SerializeBcdValueDirect(ar, nBestBefore, 4);
                // On a read the four decoded values are translated back into the row's date
                // fields; on a write nothing is stored back.
                if (ar.IsReading)
                {
                    //Fix any discrepancies in settings between decal screen and server speicific settings 
                    Set4000DateFlags(ar, row, aZoneValues, nPriceZone, nDateFlag, nBestBeforeFlag, nShelfLife, nBestBefore);
                }

                SerializeByteValue(ar, row, aZoneValues, 5, nPriceZone);
                SerializeBcdValue(ar, row, aZoneValues, 46, 4, nPriceZone);
                SerializeByteValue(ar, row, aZoneValues, 8, nPriceZone);
                SerializeBcdValue(ar, row, aZoneValues, 45, 4, nPriceZone);
                if (ar.IsWriting)
                {
                    // The write path sends the value composed by GetFullItemCode as 8 BCD digits.
                    int nFullItemCode = GetFullItemCode(row, aZoneValues, nPriceZone);
                    nFullItemCode = SerializeBcdValueDirect(ar, nFullItemCode, 8);
                } else
                {
                    int nFullItemCode = 0;
                    // On a read, 0 is only a placeholder; SetFullItemCode splits the decoded
                    // 8-digit value back into the row.
                    nFullItemCode = SerializeBcdValueDirect(ar, 0, 8);
                    SetFullItemCode(row, aZoneValues, nPriceZone, nFullItemCode);
                }
                SerializeByteValue(ar, row, aZoneValues, 6, nPriceZone);

                // Serialize the decal screen full item code
                {
                    // Field 92 is split into a 6-digit high part and a 4-digit low part, for
                    // example "1234567890" becomes 123456 and 7890; a non-numeric string makes
                    // Convert.ToInt64 throw into the outer catch, and because the parse runs
                    // before the read, a non-numeric stored value makes reading fail as well.
                    string sValue = GetStringValue(row, 92);
                    long lValue = Convert.ToInt64(sValue);
                    int nHigh = (int)(lValue / 10000);
                    int nLow = (int)(lValue % 10000);
                    nHigh = SerializeBcdValueDirect(ar, nHigh, 6);
                    nLow = SerializeBcdValueDirect(ar, nLow, 4);
                    if (ar.IsReading) 
                    {
                        // The 10000L literal keeps the rebuild in long arithmetic; the result is
                        // stored as a plain decimal string without leading zeros.
                        lValue = nHigh * 10000L + nLow;
                        sValue = lValue.ToString();
                        SetValue(row, 92, sValue);
                    }
                }

                SerializeBcdValue(ar, row, aZoneValues, 47, 2, nPriceZone);
                SerializeBcdValue(ar, row, aZoneValues, 16, 2, nPriceZone);

                //Fix the OpenPriceFlag overwriting to avoid overlap 'blend' field ...
                if (ar.Model == SlpScaleModel.AstraXT)
                    iTmpByte = SerializeByteValueDirect(ar, iTmpByte);
                else
                    SerializeByteValue(ar, row, aZoneValues, 7, nPriceZone);
                // The byte decoded in the step above is mapped back into field 7 only after it has
                // been read, which is why this call follows the serialization.
                if ((ar.Model == SlpScaleModel.AstraXT) && ar.IsReading)
                {
                    SetAstraXTFieldChange(ar, row, aZoneValues, nPriceZone, iTmpByte);
                }

                // The four mapped message numbers are sent in this fixed order: three extra
                // messages, then the coupon.
                SerializeMappedMsgNoAstraXt(ar, row, aZoneValues, MsgTextType.ExtraMsg1);
                SerializeMappedMsgNoAstraXt(ar, row, aZoneValues, MsgTextType.ExtraMsg2);
                SerializeMappedMsgNoAstraXt(ar, row, aZoneValues, MsgTextType.ExtraMsg3);
                SerializeMappedMsgNoAstraXt(ar, row, aZoneValues, MsgTextType.Coupon);

                SerializeBcdValue(ar, row, aZoneValues, 53, 2, nPriceZone);
                SerializeBcdValue(ar, row, aZoneValues, 54, 2, nPriceZone);
                SerializeBcdValue(ar, row, aZoneValues, 59, 2, nPriceZone);
                // Writing sends the composed nutrition value from GetNutrValue; reading stores the
                // decoded 8 digits directly into field 78.
                if (ar.IsWriting) {
                    int nNutr = GetNutrValue(row, aZoneValues, nPriceZone);
                    SerializeBcdValueDirect(ar, nNutr, 8);
                }
                else {
                    SerializeBcdValue(ar, row, aZoneValues, 78, 8, nPriceZone);
                }
                SerializeBcdValue(ar, row, aZoneValues, 55, 4, nPriceZone);
                SerializeBcdValue(ar, row, aZoneValues, 69, 6, nPriceZone);
                SerializeBcdValue(ar, row, aZoneValues, 70, 6, nPriceZone);

                // The country version decides which trailing fields come before the description;
                // byte fillers pad the block where a country sends fewer fields.
                switch (ar.m_nCountryVersion)
                {
                    case SlpCountryVersion.China:
                        SerializeBcdValue(ar, row, aZoneValues, 89, 2, nPriceZone);
                        SerializeByteFiller(ar, 4);
                        break;
                    case SlpCountryVersion.Thailand:
                        // Under SlpUtils.EnableSlpVFunc, Thailand also sends field 174 and pads
                        // with one filler byte less.
                        if (SlpUtils.EnableSlpVFunc)
                        {
                            SerializeBcdValue(ar, row, aZoneValues, 17, 2, nPriceZone);
                            SerializeBcdValue(ar, row, aZoneValues, 174, 2, nPriceZone);
                            SerializeByteFiller(ar, 3);
                        }
                        else
                        {
                            SerializeBcdValue(ar, row, aZoneValues, 17, 2, nPriceZone);
                            SerializeByteFiller(ar, 4);
                        }
                        break;
                    case SlpCountryVersion.HongKong:
                    case SlpCountryVersion.Phillipines:
                    case SlpCountryVersion.SouthAfrica:
                        SerializeBcdValue(ar, row, aZoneValues, 17, 2, nPriceZone);
                        SerializeByteFiller(ar, 4);
                        break;
                    case SlpCountryVersion.Taiwan:
                        SerializeBcdValue(ar, row, aZoneValues, 17, 2, nPriceZone);
                        SerializeBcdValue(ar, row, aZoneValues, 89, 2, nPriceZone);
                        SerializeBcdValue(ar, row, aZoneValues, 91, 4, nPriceZone);
                        SerializeBcdValue(ar, row, aZoneValues, 48, 2, nPriceZone);
                        SerializeBcdValue(ar, row, aZoneValues, 39, 2, nPriceZone);
                        SerializeBcdValue(ar, row, aZoneValues, 40, 2, nPriceZone);
                        break;
                    default:
                        SerializeByteFiller(ar, 5);
                        break;
                }

                // The description from field 94 is capped at nMaxDescLengthAstraXt.
                SerializeAstraXtDescription(ar, row, 94, nMaxDescLengthAstraXt);

                // Only a South Africa BC4000 record has field 117 appended after the description.
                if ((ar.m_nCountryVersion == SlpCountryVersion.SouthAfrica) && (ar.Model == SlpScaleModel.BC4000))
                {
                    SerializeEmzValue(ar, row, aZoneValues, 117, nPriceZone);
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading) nRetCode = SlpErrCode.ScaleReceiveDataInvalid;
                else nRetCode = SlpErrCode.InternalSoftError;
            }
            return nRetCode;
        }

        /// <summary>
        /// Get the date flags and shelf life and best before for the AstraXT and BC4000 scales
        /// </summary>
        /// <param name="nDateFlag">Date flag</param>
        /// <param name="nBestBeforeFlag">Best before flag</param>
        /// <param name="nShelfLife">Shelf life flag</param>
		private void Get4000DateFlags(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nPriceZone, out int nDateFlag, out int nBestBeforeFlag, out int nShelfLife, out int nBestBefore)
		{
            // Reads the row's date flag (4), best-before flag (18), shelf life (44) and best
            // before (56) for the zone, then translates them in two stages whose order matters:
            // the model switch below sees the date flag as the merge switch has already rewritten
            // it.
            nDateFlag = GetNumericZoneValue(row, aZoneValues, 4, nPriceZone);
            nBestBeforeFlag = GetNumericZoneValue(row, aZoneValues, 18, nPriceZone);
            nShelfLife = GetNumericZoneValue(row, aZoneValues, 44, nPriceZone);
            nBestBefore = GetNumericZoneValue(row, aZoneValues, 56, nPriceZone);

            theApp.m_EventLog.LogDebug(GetType().Name, $"Convert 4000 DateFlag [PLU_NO={GetRecordNo(row)}][SCALE_ID={ar.m_Scale.m_nId}]");
            theApp.m_EventLog.LogDebug(GetType().Name, $"  nDateFlag={nDateFlag},  nBestBeforeFlag={nBestBeforeFlag},  nShelfLife={nShelfLife},  nBestBefore={nBestBefore}");

            // Both values are adjusted by reference before any remapping, so the cases below work
            // on the adjusted numbers.
            GetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

            // With MergeBBandDateFlag, the row keeps one date flag from 0 to 7 that is split here
            // into a date flag plus a best-before flag; for example, row flag 3 with shelf life 5
            // outside NZ gives date flag 1, best-before flag 2, best before 5 and shelf life 0.
            // Values outside 0 to 7 pass through unchanged.
            if (SlpUtils.GetSetting(SlpSettingId.MergeBBandDateFlag))
            {
                switch (nDateFlag)
                {
                    case 0:
                        //No BB
                        nBestBeforeFlag = 0;
                        break;

                    case 1:
                        //Ignore ShelfLife or BestBefore
                        nBestBeforeFlag = 1;
                        nShelfLife = 0;
                        nBestBefore = 0;
                        break;

                    case 2:
                        //Ignore ShelfLife or BestBefore
                        nBestBeforeFlag = 1;
                        nShelfLife = 0;
                        nBestBefore = 0;
                        break;

                    case 3:
                        // NZ keeps date flag 3 (and 4 in the next case) where other countries fall
                        // back to 1 (and 2).
                        if (ar.m_nCountryVersion == SlpCountryVersion.NZ)
                        {
                            nDateFlag = 3;
                        } else {
                            nDateFlag = 1;
                        }
                        nBestBeforeFlag = 2;
                        nBestBefore = nShelfLife;
                        nShelfLife = 0;
                        break;

                    case 4:
                        if (ar.m_nCountryVersion == SlpCountryVersion.NZ)
                        {
                            nDateFlag = 4;
                        }
                        else
                        {
                            nDateFlag = 2;
                        }
                        nBestBeforeFlag = 2;
                        nBestBefore = nShelfLife;
                        nShelfLife = 0;
                        break;

                    case 5:
                        // Cases 5 and 6 keep the shelf life and clear only best before; case 7
                        // keeps both.
                        nDateFlag = 3;
                        nBestBeforeFlag = 1;
                        nBestBefore = 0;
                        break;
                    case 6:
                        nDateFlag = 4;
                        nBestBeforeFlag = 1;
                        nBestBefore = 0;
                        break;

                    case 7:
                        nDateFlag = 4;
                        nBestBeforeFlag = 2;
                        break;
                }
            }

            //For model 0 and the BC4000, translate date settings between the old and new scale software version

			if (((int)ar.Model == 0) || (ar.Model == SlpScaleModel.BC4000))
			{
                // For model 0 or BC4000 with UseDateFlagToUseSellByOrUseBy, flags 1 to 4 force
                // best-before flag 1, while 5 and 6 become date flags 1 and 2 with the shelf life
                // moved into best before.
                if (SlpUtils.GetSetting(SlpSettingId.UseDateFlagToUseSellByOrUseBy))
                {
                    switch (nDateFlag)
                    {
                        case 0:
                            nBestBeforeFlag = 0;
                            break;

                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            nBestBeforeFlag = 1;
                            break;

                        case 5:
                            nDateFlag = 1;
                            nBestBeforeFlag = 2;
                            nBestBefore = nShelfLife;
                            nShelfLife = 0;
                            break;

                        case 6:
                            nDateFlag = 2;
                            nBestBeforeFlag = 2;
                            nBestBefore = nShelfLife;
                            nShelfLife = 0;
                            break;
                    }
                }
            }

            // Logs the translated values so they can be compared with the raw ones logged on
            // entry.
            theApp.m_EventLog.LogDebug(GetType().Name, $"    -> nDateFlag={nDateFlag},  nBestBeforeFlag={nBestBeforeFlag},  nShelfLife={nShelfLife},  nBestBefore={nBestBefore}");

		}

        /// <summary>
        /// Get the new/changed indicator flag for the AstraXT
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="row"></param>
        /// <param name="aZoneValues"></param>
        /// <param name="nPriceZone"></param>
        /// <param name="nOpenPriceFlag"></param>
        private void GetAstraXTFieldChange(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nPriceZone, out int nOpenPriceFlag)
        {
            // Field 7 values 0 and 2 are both sent as 0 and 1 is sent as 1; any other value is
            // sent unchanged.
            nOpenPriceFlag = 0;
            nOpenPriceFlag = GetNumericZoneValue(row, aZoneValues, 7, nPriceZone);
            switch (nOpenPriceFlag)
            {
                case 0:
                    nOpenPriceFlag = 0;
                    break;
                case 1:
                    nOpenPriceFlag = 1; 
                    break;
                case 2:
                    nOpenPriceFlag = 0; 
                    break;
            }
        }

        /// <summary>
        /// Set the date flags and shelf life and best before for the AstraXT and BC4000 scales
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="row"></param>
        /// <param name="aZoneValues"></param>
        /// <param name="nPriceZone"></param>
        /// <param name="nDateFlag"></param>
        /// <param name="nBestBeforeFlag"></param>
        /// <param name="nShelfLife"></param>
        /// <param name="nBestBefore"></param>
		private void Set4000DateFlags(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nPriceZone, 
                                                            int nDateFlag, int nBestBeforeFlag, int nShelfLife, int nBestBefore)
		{
            // Reverses Get4000DateFlags for data read from the scale: the wire values are
            // adjusted, recombined into the row's date-flag encoding, and then written into the
            // zone fields.
            theApp.m_EventLog.LogDebug(GetType().Name, $"Convert 4000 DateFlag [PLU_NO={GetRecordNo(row)}][SCALE_ID={ar.m_Scale.m_nId}]");
            theApp.m_EventLog.LogDebug(GetType().Name, $"  nDateFlag={nDateFlag},  nBestBeforeFlag={nBestBeforeFlag},  nShelfLife={nShelfLife}");

            // The values are adjusted before the switches, mirroring GetShelfLifeAndBestBefore on
            // the write side.
            SetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

            // Rebuilds the merged flag; for example, outside NZ and Australia, date flag 1 with
            // best-before flag 2 becomes 3 with shelf life taken from best before, reversing
            // Get4000DateFlags case 3, and in NZ, date flag 3 with shelf life 0 and best-before
            // flag 2 returns to 3.
            if (SlpUtils.GetSetting(SlpSettingId.MergeBBandDateFlag))
            {
                switch (nDateFlag)
                {
                    // Date flag 0 and any flag above 4 are stored as received.
                    case 0:
                        break;

                    case 1:
                        if (((ar.m_nCountryVersion != SlpCountryVersion.NZ) &&
                             (ar.m_nCountryVersion != SlpCountryVersion.Australia)) &&
                             (nBestBeforeFlag == 2))
                        {
                            nDateFlag = 3;
                            nShelfLife = nBestBefore;
                        }
                        else
                        {
                            nDateFlag = 1;
                        }
                        break;

                    case 2:
                        if (((ar.m_nCountryVersion != SlpCountryVersion.NZ) &&
                             (ar.m_nCountryVersion != SlpCountryVersion.Australia)) &&
                             (nBestBeforeFlag == 2))
                        {
                            nDateFlag = 4;
                            nShelfLife = nBestBefore;
                        } else
                        {
                            nDateFlag = 2;
                        }
                        break;

                    case 3:
                        if (((ar.m_nCountryVersion == SlpCountryVersion.NZ) ||
                             (ar.m_nCountryVersion == SlpCountryVersion.Australia)) &&
                              (nShelfLife == 0) &&
                              (nBestBeforeFlag == 2))
                        {
                            nDateFlag = 3;
                            nShelfLife = nBestBefore;
                        } else
                        {
                            nDateFlag = 5;
                        }
                        break;

                    case 4:
                        if (((ar.m_nCountryVersion == SlpCountryVersion.NZ) ||
                             (ar.m_nCountryVersion == SlpCountryVersion.Australia)) &&
                            (nShelfLife == 0) &&
                            (nBestBeforeFlag == 2))
                        {
                            nDateFlag = 4;
                            nShelfLife = nBestBefore;
                        } else
                        {
                            // Outside the NZ/Australia best-before case, best-before flag 2 gives
                            // merged flag 7 and anything else gives 6, the reverse of
                            // Get4000DateFlags cases 7 and 6.
                            if (nBestBeforeFlag == 2)
                            {
                                nDateFlag = 7;
                            } else
                            {
                                nDateFlag = 6;
                            }
                        }
                        break;
                }
            }

            //For model 0 and the BC4000, translate date settings between the old and new scale software version

			if (((int)ar.Model == 0) || (ar.Model == SlpScaleModel.BC4000))
			{
                // Reverses the model-specific step of Get4000DateFlags: date flag 1 or 2 with a
                // best-before flag other than 1 returns to 5 or 6, and the shelf life is restored
                // from best before.
                if (SlpUtils.GetSetting(SlpSettingId.UseDateFlagToUseSellByOrUseBy))
                {
                    switch (nDateFlag)
                    {
                        case 0:
                        case 3:
                        case 4:
                            break;

                        case 1:
                            if (nBestBeforeFlag == 1)
                                nDateFlag = 1;
                            else {
                                nDateFlag = 5;
                                nShelfLife = nBestBefore;
                            }
                            break;

                        case 2:
                            if (nBestBeforeFlag == 1)
                                nDateFlag = 2; 
                            else {
                                nDateFlag = 6; 
                                nShelfLife = nBestBefore;
                            }
                            break;
                    }
                }
            }

            // A setup field that is missing or disabled leaves the matching zone value untouched,
            // so fields 18 and 56 are written only when configured.
            Slp.Setup.SlpField fldBestBeforeFlag = theApp.theSetup.m_aPluFields.GetSlpField(18);
            Slp.Setup.SlpField fldBestBefore = theApp.theSetup.m_aPluFields.GetSlpField(56);

			// Date flag and shelf life are always written back, whatever the setup says.
			SetZoneValue(row, aZoneValues, 4, nPriceZone, nDateFlag);
            if ((fldBestBeforeFlag != null) && (fldBestBeforeFlag.m_bIsEnabled))
            {
                SetZoneValue(row, aZoneValues, 18, nPriceZone, nBestBeforeFlag);
            }
			SetZoneValue(row, aZoneValues, 44, nPriceZone, nShelfLife);
            if ((fldBestBefore != null) && (fldBestBefore.m_bIsEnabled))
            {
                SetZoneValue(row, aZoneValues, 56, nPriceZone, nBestBefore);
            }

            theApp.m_EventLog.LogDebug(GetType().Name, $"    -> DateFlag={nDateFlag},  ShelfLife={nShelfLife}");
		}

        /// <summary>
        /// Set the new/changed indicator flag for the AstraXT
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="row"></param>
        /// <param name="aZoneValues"></param>
        /// <param name="nPriceZone"></param>
        /// <param name="nOpenPriceFlag"></param>
        private void SetAstraXTFieldChange(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nPriceZone, int nOpenPriceFlag)
        {
            // A received 0 is stored as 2, 1 stays 1, and any other byte is stored as read.
            switch (nOpenPriceFlag)
            {
                case 0:
                    nOpenPriceFlag = 2;
                    break;
                case 1:
                    nOpenPriceFlag = 1;
                    break;
            }

            SetZoneValue(row, aZoneValues, 7, nPriceZone, nOpenPriceFlag);
        }

        /// <summary>
        /// Get the date flags and shelf life for the MSCU series of scales
        /// </summary>
        /// <param name="nDateFlag">Date flag</param>
        /// <param name="nShelfLife">Shelf life flag</param>
		private void Get3000DateFlags(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nPriceZone, out int nDateFlag, out int nShelfLife, out int nBestBefore)
		{
            // Reads date flag, shelf life and best before for the zone; only NZ gets translated
            // values, and every other country returns best before as 0 with the date flag and
            // shelf life as read.
            nDateFlag = GetNumericZoneValue(row, aZoneValues, 4, nPriceZone);
            nShelfLife = GetNumericZoneValue(row, aZoneValues, 44, nPriceZone);
            nBestBefore = GetNumericZoneValue(row, aZoneValues, 56, nPriceZone);

            // The customer code is compared in upper case, so any casing of "NO-NUTR" selects this
            // branch, and only together with NZ and an MSCU4 scale.
            if ((ar.m_nCountryVersion == SlpCountryVersion.NZ) &&
                (ar.m_Scale.m_nModel == SlpScaleModel.MSCU4) &&
                (theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "NO-NUTR"))
            {
                // In this branch the date flag is returned as read and only shelf life and best
                // before are rewritten; flag 2 and unlisted flags force shelf life 999.
                switch (nDateFlag)
                {
                    case 1:
                        nShelfLife = 0;
                        nBestBefore = 0;
                        break;

                    case 2:
                        nShelfLife = 999;
                        nBestBefore = 0;
                        break;

                    case 3:
                        nShelfLife = nMaxDescLengthAc3000 + nShelfLife;
                        nBestBefore = 0;
                        break;

                    case 4:
                        nBestBefore = 0;
                        break;

                    //Default
                    default:
                        nShelfLife = 999;
                        nBestBefore = 0;
                        break;
                }
            } else
                if (ar.m_nCountryVersion == SlpCountryVersion.NZ)
            {
                // NZ flags 5 and 6 are folded to 3 and 4, and 7 or more becomes 4, before the
                // switch; for example, flag 6 with shelf life 10 ends as flag 4, best before 10
                // and shelf life 0.
                if ((nDateFlag > 4) && (nDateFlag < 7))
                     nDateFlag = nDateFlag - 2;
                else 
                    if (nDateFlag >= 7)
                        nDateFlag = 4;

                // Flags 0 to 2 clear both periods; flags 3 and 4 move the shelf life into best
                // before.
                switch (nDateFlag)
                {
                    case 0:
                    case 1:
                    case 2:
                        nShelfLife = 0;
                        nBestBefore = 0;
                        break;

                    case 3:
                    case 4:
                        nBestBefore = nShelfLife;
                        nShelfLife = 0;
                        break;

                    case 5:
                    case 6:
                        nBestBefore = 0;
                        break;
                }
            }
			else
			{
				// Outside NZ the best-before value is always dropped.
				nBestBefore = 0;
			}
		}
        /// <summary>
        /// Set the date flags and shelf life for the MSCU series of scales
        /// </summary>
        /// <param name="nDateFlag">Date flag</param>
        /// <param name="nShelfLife">Shelf life flag</param>
        private void Set3000DateFlags(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, int nPriceZone, int nDateFlag, int nShelfLife, int nBestBefore)
		{
            // Turns the MSCU date values into the best-before-flag form that Set4000DateFlags
            // expects, then passes them on to store them.
            int nBestBeforeFlag;
            // Adjusted copies are used only for the decisions; the unadjusted values go to
            // Set4000DateFlags, which applies SetShelfLifeAndBestBefore itself, so the adjustment
            // is not applied twice.
            int nTempShelfLife = nShelfLife;
            int nTempBestBefore = nBestBefore;

            SetShelfLifeAndBestBefore(ref nTempShelfLife, ref nTempBestBefore);

            // Best-before flag 2 needs both an adjusted best before above 0 and a date flag of 3
            // or more; every other case gives 1.
            if ((nTempBestBefore > 0) && (nDateFlag >= 3))
            {
                nBestBeforeFlag = 2;
            }  else
            {
                nBestBeforeFlag = 1;
            }
            // With no shelf life or best before, a flag of 3 or more is lowered by two, for
            // example 4 becomes 2.
            if ((nTempShelfLife == 0) && (nTempBestBefore == 0) && (nDateFlag >= 3))
            {
                nDateFlag = nDateFlag - 2;
            }

            Set4000DateFlags(ar, row, aZoneValues, nPriceZone, nDateFlag, nBestBeforeFlag, nShelfLife, nBestBefore);
		}
        /// <summary>
        /// Get the pack date, time, best before and shelf life flags.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="aZoneValues"></param>
        /// <param name="nPriceZone"></param>
        /// <param name="nPackDateFlag"></param>
        /// <param name="nPackTimeFlag"></param>
        /// <param name="nTimeSourceFlag"></param>
        /// <param name="nBestBeforeFlag"></param>
        /// <param name="nExpiryTimeFlag"></param>
        /// <param name="nExpiryTimeSourceFlag"></param>
        /// <param name="nShelfLifeFlag"></param>
        private void GetEmzDateFlags(DataRow row, 
                                     ArrayList aZoneValues, 
                                     int nPriceZone,
                                     out int nPackDateFlag,
                                     out int nPackTimeFlag,
                                     out int nTimeSourceFlag,
                                     out int nBestBeforeFlag,
                                     out int nExpiryTimeFlag,
                                     out int nExpiryTimeSourceFlag,
                                     out int nShelfLifeFlag,
                                     out int nShelfLife,
                                     out int nBestBefore)
        {
            // Reads date flag (4), time flag (5), sell-by flag (18), expiry flag (8), shelf life
            // (44) and best before (56) for the zone; every flag output is set to 1 or 2.
            int nDateFlag = GetNumericZoneValue(row, aZoneValues, 4, nPriceZone);
            int nTimeFlag = GetNumericZoneValue(row, aZoneValues, 5, nPriceZone);
            int nSellByDateFlag = GetNumericZoneValue(row, aZoneValues, 18, nPriceZone);
            int nExpFlag = GetNumericZoneValue(row, aZoneValues, 8, nPriceZone);
            nShelfLife = GetNumericZoneValue(row, aZoneValues, 44, nPriceZone);
            nBestBefore = GetNumericZoneValue(row, aZoneValues, 56, nPriceZone);

            GetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

            // start with default values
            nPackDateFlag = nShelfLifeFlag = 1;
            // The time and expiry defaults here are always overwritten below; only the pack-date,
            // shelf-life and best-before defaults survive, when the date flag matches no case.
            nPackTimeFlag = nTimeSourceFlag = nExpiryTimeFlag = nExpiryTimeSourceFlag = nBestBeforeFlag = 2;

            // Time flag 2 or 3 enables pack time, and only 3 also sets the time source, so time
            // flag 2 gives pack time 1 and time source 2.
            if (nTimeFlag > 1)
                nPackTimeFlag = 1;
            else
                nPackTimeFlag = 2;

            if (nTimeFlag == 3)
                nTimeSourceFlag = 1;
            else
                nTimeSourceFlag = 2;

            // Expiry flag 3 sets the expiry time and expiry flag 2 sets the expiry time source;
            // any other value leaves both at 2.
            if (nExpFlag == 3)
                nExpiryTimeFlag = 1;
            else
                nExpiryTimeFlag = 2;

            if (nExpFlag == 2)
                nExpiryTimeSourceFlag = 1;
            else
                nExpiryTimeSourceFlag = 2;

            // The merged date flag fixes all three date outputs; for example, flag 3 gives pack
            // date 2, best-before flag 1, shelf-life flag 2, and moves the shelf life into best
            // before.
            if (SlpUtils.GetSetting(SlpSettingId.MergeBBandDateFlag))
            {
                switch (nDateFlag)
                {
                    case 0:
                        nPackDateFlag = 1;
                        nBestBeforeFlag = 2;
                        nShelfLifeFlag = 2;
                        nBestBefore = 0;
                        nShelfLife = 0;
                        break;

                    case 1:
                        nPackDateFlag = 2;
                        nBestBeforeFlag = 2;
                        nShelfLifeFlag = 2;
                        nBestBefore = 0;
                        nShelfLife = 0;
                        break;

                    case 2:
                        nPackDateFlag = 1;
                        nBestBeforeFlag = 2;
                        nShelfLifeFlag = 2;
                        nBestBefore = 0;
                        nShelfLife = 0;
                        break;

                    case 3:
                        nPackDateFlag = 2;
                        nBestBeforeFlag = 1;
                        nShelfLifeFlag = 2;
                        nBestBefore = nShelfLife;
                        nShelfLife = 0;
                        break;

                    case 4:
                        nPackDateFlag = 1;
                        nBestBeforeFlag = 1;
                        nShelfLifeFlag = 2;
                        nBestBefore = nShelfLife;
                        nShelfLife = 0;
                        break;

                    case 5:
                        nPackDateFlag = 2;
                        nBestBeforeFlag = 2;
                        nShelfLifeFlag = 1;
                        nBestBefore = 0;
                        break;

                    case 6:
                        nPackDateFlag = 1;
                        nBestBeforeFlag = 2;
                        nShelfLifeFlag = 1;
                        nBestBefore = 0;
                        break;

                    case 7:
                        nPackDateFlag = 1;
                        nBestBeforeFlag = 1;
                        nShelfLifeFlag = 1;
                        break;
                }
            } else
            {
                // Without merging, the date flag sets only the pack-date and shelf-life flags, and
                // shelf life and best before keep their adjusted values.
                switch (nDateFlag)
                {
                    case 0:
                        nPackDateFlag = 1;
                        nShelfLifeFlag = 2;
                        break;

                    case 1:
                        nPackDateFlag = 2;
                        nShelfLifeFlag = 2;
                        break;

                    case 2:
                        nPackDateFlag = 1;
                        nShelfLifeFlag = 2;
                        break;

                    case 3:
                        nPackDateFlag = 2;
                        nShelfLifeFlag = 1;
                        break;

                    case 4:
                        nPackDateFlag = 1;
                        nShelfLifeFlag = 1;
                        break;
                }

                // Only sell-by flag 2 gives best-before flag 1; 0, 1 and unlisted values leave it
                // at 2.
                switch (nSellByDateFlag)
                {
                    case 0:
                        nBestBeforeFlag = 2;
                        break;

                    case 1:
                        nBestBeforeFlag = 2;
                        break;

                    case 2:
                        nBestBeforeFlag = 1;
                        break;
                }
            }
        }

    }
}

/*
 * Describes a 70-column scroll message table and converts its rows to and from the messages each
 * scale model expects. The scale model picks the format, and the country version and a few
 * settings then change prefixes, field widths and text limits. Older models go through
 * SerializeScaleData* methods that both read and write, with the direction taken from ar. UNI8,
 * UNI9 and UNI10 use a line-based "Net4" exchange: a header line of field ids, then
 * comma-separated value lines, and received values are matched to columns through
 * SCROLLMSGFIELDSIDLIST and GetFieldsIdNet4. Column numbers used everywhere are the indices given
 * in AddTableFields, so that method, the id list and the per-model serializers must be changed
 * together.
 */
using System;
using System.Data;
using System.Collections;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// This class is for representing Scroll messages.
    /// </summary>
    [Serializable]
    public class ScrollMsgTable : SlpDbTable
    {
        /// <summary>
        /// Sets the general text limit. AddTableFields uses it to size the MessageData column,
        /// which gets 100 + 2 = 102 characters. The model-specific limits below are what
        /// MaxTextLength returns and what the serializers pass when they write or read the message
        /// text.
        /// </summary>
        public const int nMaxScrollMsgChars = 100;
        public const int nMaxScrollMsgCharsAc4000 = 94;
        public const int nMaxScrollMsgCharsAc4000Xt = 94;
        public const int nMaxScrollMsgCharsAc3000 = 96;
        public const int nMaxScrollMsgCharsAc3000China = 100;
        public const int nMaxScrollMsgCharsSr2000 = 96;	
        public const int nMaxScrollMsgCharsBc4000 = 94;
        public const int nMaxScrollMsgCharsUni7 = 60;
        /// <summary>
        /// Limit shared by the UNI8, UNI9 and UNI10 serializers and by the matching branches of
        /// MaxTextLength.
        /// </summary>
        public const int nMaxscrollMsgCharsNet4 = 300;
        public const int nMaxScrollMsgCharsUni7Expand95 = 95;

        /// <summary>
        /// Constructor
        /// </summary>
        public ScrollMsgTable()
        {

        }

        /// <summary>
        /// Must equal the number of AddField calls in AddTableFields, which define columns 0 to 69.
        /// It must also equal the length of SCROLLMSGFIELDSIDLIST, whose position n describes
        /// column n.
        /// </summary>
        public override int FieldCnt
        {
            get{ return 70; }
        }

        /// <summary>
        /// The highest record number comes from the general settings, so the allowed range follows
        /// the configuration rather than being fixed in this class.
        /// </summary>
        public override long MaxRecNo
        {
            get { return theApp.theSetup.m_GeneralSettings.m_nMaxScrollMsgNo; }
        }

        /// <summary>
        /// Returns the text limit for the configured installation, not for a single scale. The
        /// branches are tested in order and the first model found wins, so a setup with both AC4000
        /// and UNI9 gets 94, not 300.
        /// </summary>
        public static int MaxTextLength
        {
            get
            {
                // AC4000 always takes this branch. BC4000 takes it only outside China; a China
                // BC4000 with no other listed model goes on to the later BC4000 branch.
                if ((theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC4000)) ||
                    ((theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.China) &&
                        (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000))))
                {
                    return nMaxScrollMsgCharsAc4000;
                }
                else if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.SR2000))
                {
                        return nMaxScrollMsgCharsSr2000;
                }
                else if ((theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC3000)) || (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.MSCU4)))
                {
                    // AC3000 and MSCU4 share this branch. Only the country version picks between
                    // 100 characters for China and 96 otherwise.
                    if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.China)
                    {
                        return nMaxScrollMsgCharsAc3000China;
                    }
                    else
                    {
                        return nMaxScrollMsgCharsAc3000;
                    }
                }
                else if ((theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.China) &&
                         (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000)))
                {
                    return nMaxScrollMsgCharsBc4000;
                }
                else if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI7))
                {
                     // The same setting widens the limit inside SerializeScaleDataUni7, so both
                     // places give 95 instead of 60 when it is on.
                     if (!SlpUtils.GetSetting(SlpSettingId.Use95charsInScrollMsgForUni3))
                     {
                         return nMaxScrollMsgCharsUni7;

                     }
                     else
                     {
                         return nMaxScrollMsgCharsUni7Expand95;
                     }
                }
                else if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI9))
                {
                     return nMaxscrollMsgCharsNet4;
                }
                else if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI8))
                {
                     return nMaxscrollMsgCharsNet4;
                }
                else if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI10))
                {
                     return nMaxscrollMsgCharsNet4;
                }
                else if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC4000XT) ||
                         theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AstraXT))
                {
                    return nMaxScrollMsgCharsAc4000Xt;
                }

                // With no matching model the result is still 94, the same value the
                // AC4000XT/AstraXT branch returns.
                return nMaxScrollMsgCharsAc4000Xt;
            }
        }

        /// <summary>
        /// Add all SLP database fields to the scroll message table
        /// </summary>
        public override void AddTableFields()
        {
            // The third argument is the column index used by GetNumericValue, GetStringValue,
            // SetValue and the Serialize* helpers throughout this class. Renumbering a field here
            // moves every wire position that refers to it.
            this.AddField("Message_No", dbType.dbInteger, 0);
            this.AddField("IsScroll", dbType.dbShortInt, 1);
            this.AddField("DispMode", dbType.dbShortInt, 2);
            this.AddField("DispDate", dbType.dbShortInt, 3);
            this.AddField("DispTime", dbType.dbShortInt, 4);
            this.AddField("ConseqMsg", dbType.dbShortInt, 5);
            this.AddField("ReveseFont", dbType.dbShortInt, 6);
            // Column 7 is the only text column, as IsStringValue also assumes. Its width of 102 is
            // nMaxScrollMsgChars plus 2.
            this.AddField("MessageData", dbType.dbText, 7, nMaxScrollMsgChars + 2);
            // Columns 8 to 11 are used only by SerializeScaleDataSr2000, which sends them in the
            // order 9, 10, 8, 11.
            this.AddField("SrDisplay", dbType.dbShortInt, 8);
            this.AddField("SrSize", dbType.dbShortInt, 9);
            this.AddField("SrSpeed", dbType.dbShortInt, 10);
            this.AddField("NoTimeFlash", dbType.dbShortInt, 11);

            // Columns 12 to 21 belong to the UNI7 layout in SerializeScaleDataUni7.
            this.AddField("TextMovingSpeed", dbType.dbShortInt, 12);
            this.AddField("TextDisplayType", dbType.dbShortInt, 13);
            this.AddField("TextWaitingTime", dbType.dbInteger, 14);
            this.AddField("ImageChangeSpeed", dbType.dbShortInt, 15);
            this.AddField("Image1", dbType.dbInteger, 16);
            this.AddField("Image2", dbType.dbInteger, 17);
            this.AddField("Image3", dbType.dbInteger, 18);
            this.AddField("Image4", dbType.dbInteger, 19);
            this.AddField("Image5", dbType.dbInteger, 20);
            this.AddField("Image6", dbType.dbInteger, 21);

            //UNI9
            this.AddField("Uni9TextMovingSpeed", dbType.dbShortInt, 22);
            // Columns 22 to 37 form the UNI9 block. SerializeScaleDataNet4 writes them, and
            // GetFieldsIdNet4 maps received ids to them when the model is UNI9.
            this.AddField("Uni9TextDisplayType", dbType.dbShortInt, 23);
            this.AddField("Uni9TextWaitingTime", dbType.dbInteger, 24);
            this.AddField("Uni9ImageChangeSpeed", dbType.dbShortInt, 25);
            this.AddField("Media1", dbType.dbInteger, 26);
            this.AddField("Media2", dbType.dbInteger, 27);
            this.AddField("Media3", dbType.dbInteger, 28);
            this.AddField("Media4", dbType.dbInteger, 29);
            this.AddField("Media5", dbType.dbInteger, 30);
            this.AddField("Media6", dbType.dbInteger, 31);
            this.AddField("MediaType1", dbType.dbByte, 32);
            this.AddField("MediaType2", dbType.dbByte, 33);
            this.AddField("MediaType3", dbType.dbByte, 34);
            this.AddField("MediaType4", dbType.dbByte, 35);
            this.AddField("MediaType5", dbType.dbByte, 36);
            this.AddField("MediaType6", dbType.dbByte, 37);

            //UNI8
            this.AddField("Uni8TextMovingSpeed", dbType.dbShortInt, 38);
            // Columns 38 to 53 form the UNI8 block. They hold the same values as the UNI9 block,
            // shifted by 16, so the same Net4 ids can land in different columns for each model.
            this.AddField("Uni8TextDisplayType", dbType.dbShortInt, 39);
            this.AddField("Uni8TextWaitingTime", dbType.dbInteger, 40);
            this.AddField("Uni8ImageChangeSpeed", dbType.dbShortInt, 41);
            this.AddField("Uni8Media1", dbType.dbInteger, 42);
            this.AddField("Uni8Media2", dbType.dbInteger, 43);
            this.AddField("Uni8Media3", dbType.dbInteger, 44);
            this.AddField("Uni8Media4", dbType.dbInteger, 45);
            this.AddField("Uni8Media5", dbType.dbInteger, 46);
            this.AddField("Uni8Media6", dbType.dbInteger, 47);
            this.AddField("Uni8MediaType1", dbType.dbByte, 48);
            this.AddField("Uni8MediaType2", dbType.dbByte, 49);
            this.AddField("Uni8MediaType3", dbType.dbByte, 50);
            this.AddField("Uni8MediaType4", dbType.dbByte, 51);
            this.AddField("Uni8MediaType5", dbType.dbByte, 52);
            this.AddField("Uni8MediaType6", dbType.dbByte, 53);

            //UNI10
            this.AddField("Uni10TextMovingSpeed", dbType.dbShortInt, 54);
            // Columns 54 to 69 form the UNI10 block, shifted by 32 from the UNI9 block. Column 69
            // is the last, which is why FieldCnt is 70.
            this.AddField("Uni10TextDisplayType", dbType.dbShortInt, 55);
            this.AddField("Uni10TextWaitingTime", dbType.dbInteger, 56);
            this.AddField("Uni10ImageChangeSpeed", dbType.dbShortInt, 57);
            this.AddField("Uni10Media1", dbType.dbInteger, 58);
            this.AddField("Uni10Media2", dbType.dbInteger, 59);
            this.AddField("Uni10Media3", dbType.dbInteger, 60);
            this.AddField("Uni10Media4", dbType.dbInteger, 61);
            this.AddField("Uni10Media5", dbType.dbInteger, 62);
            this.AddField("Uni10Media6", dbType.dbInteger, 63);
            this.AddField("Uni10MediaType1", dbType.dbByte, 64);
            this.AddField("Uni10MediaType2", dbType.dbByte, 65);
            this.AddField("Uni10MediaType3", dbType.dbByte, 66);
            this.AddField("Uni10MediaType4", dbType.dbByte, 67);
            this.AddField("Uni10MediaType5", dbType.dbByte, 68);
            this.AddField("Uni10MediaType6", dbType.dbByte, 69);
        }

        /// <summary>
        /// Extracts the record number from a received frame, with the decoding chosen by scale
        /// model. Branches that return the base class result skip the IsValidRecNo check at the
        /// end. Any model not listed, including MSCU4 and the Net4 models, is reported as invalid
        /// data with nRecNo left at 0.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            // The record number is read from the very start of aRcvData in both BCD branches.
            int nOffset = 0;
            nRecNo = 0;

            switch (scale.m_nModel)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                    return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);

                case SlpScaleModel.UNI7:
                    // A UNI7 with the nano flag set takes no scroll messages, so its data is
                    // rejected before any decoding. The send, delete and request builders apply
                    // the same rule.
                    if (scale.m_bWM_NANO)
                    {
                        return SlpErrCode.ScaleReceiveDataInvalid;
                    }

                    return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(scale.m_nModel))
                    {
                        // A China BC4000 uses the same two-wide BCD number as AC4000XT. Any other
                        // BC4000 falls back to the base class decoding.
                        nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 2);
                    }
                    else
                    {
                        return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    }
                    break;

                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nRecNo = SlpConvert.Bcd2Num(aRcvData, ref nOffset, 2);
                    break;

                case SlpScaleModel.AC3000:
                    if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.JapanOsaka)
                    {
                        // JapanOsaka and China read a record number two wide; every other country
                        // reads one only one wide. This matches the ASCII widths used in
                        // SerializeScaleDataAc3000 and GetScaleDeleteData.
                        ReadReceiveIdEnqRecNo(aRcvData, 2, out nRecNo);
                    }
                    else if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.China)
                    {
                        ReadReceiveIdEnqRecNo(aRcvData, 2, out nRecNo);
                    }
                    else
                    {
                        ReadReceiveIdEnqRecNo(aRcvData, 1, out nRecNo);
                    }
                    break;


                default:
                    return SlpErrCode.ScaleReceiveDataInvalid;

            }

            // Only numbers decoded in this method reach this check, so a BCD or AC3000 value
            // outside the valid range becomes ScaleReceiveDataInvalid even though it decoded.
            if (IsValidRecNo(nRecNo))
            {
                return SlpErrCode.OK;
            }
            return SlpErrCode.ScaleReceiveDataInvalid;
        }

        /// <summary>
        /// Fill the byte arrays necessary to send data to a scale
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            // nMsgNo stays 0 whenever false is returned, so callers cannot mistake a refused model
            // for a valid message.
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                    // The EMZ-style models (AC4000, BC4000 outside China, SR2000 and UNI7) all
                    // send message 1029. The BCD-style models (AC4000XT and China BC4000) send
                    // message 21.
                    nMsgNo = 1029;
                    return(SerializeScaleDataAc4000(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 21;
                        return (SerializeScaleDataAc4000Xt(ar, row) == SlpErrCode.OK);
                    }
                    else
                    {
                        nMsgNo = 1029;
                        return (SerializeScaleDataAc4000(ar, row) == SlpErrCode.OK);
                    }

                case SlpScaleModel.AC4000XT:
                    nMsgNo = 21;
                    return (SerializeScaleDataAc4000Xt(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.SR2000:
                    nMsgNo = 1029;
                    return (SerializeScaleDataSr2000(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.UNI7:
                    if (ar.m_Scale.m_bWM_NANO)
                    {
                        return false;
                    }
                    nMsgNo = 1029;
                    return (SerializeScaleDataUni7(ar, row) == SlpErrCode.OK);


                case SlpScaleModel.AC3000:
                case SlpScaleModel.MSCU4:
                    // AC3000 and MSCU4 do not have a fixed message number here.
                    // SerializeScaleDataAc3000 picks 68 or 36 depending on the country version and
                    // model, and hands it back through nMsgNo.
                    return (SerializeScaleDataAc3000(ar, row, out nMsgNo) == SlpErrCode.OK);
            }
            // Any other model, including the Net4 models handled by GetScaleSendDataNet4, produces
            // nothing and returns false.
            return false;
        }



        /// <summary>
        /// The delete message carries only the record number. AC3000 puts "14" in front for
        /// JapanOsaka and "1401" for other countries; MSCU4 always uses "14". The record number is
        /// then written as two ASCII digits for JapanOsaka, China and MSCU4, and as one otherwise.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.SR2000:
                    // For the EMZ-style models the delete request carries only the record number
                    // as one EMZ value under message 29.
                    nMsgNo = 29;
                    this.SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.UNI7:
                    if (ar.m_Scale.m_bWM_NANO)
                    {
                        return false;
                    }

                    nMsgNo = 29;
                    this.SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        // BCD-style scales delete under message 19, with the record number written
                        // two wide, the same width used to read it back in ReadReceiveRecNo.
                        nMsgNo = 19;
                        this.SerializeBcdValueDirect(ar, nSendRecNo, 2);
                    }
                    else
                    {
                        nMsgNo = 29;
                        this.SerializeEmzValueDirect(ar, nSendRecNo);
                    }

                    return true;

                case SlpScaleModel.AC4000XT:
                    nMsgNo = 19;
                    this.SerializeBcdValueDirect(ar, nSendRecNo, 2);
                    return true;

                case SlpScaleModel.AC3000:
                    // AC3000 and MSCU4 both use message 14. The prefix text is written before the
                    // record number, so the order of these two writes is part of the format.
                    nMsgNo = 14;
                    if (ar.m_nCountryVersion == SlpCountryVersion.JapanOsaka)
                    {
                        ar.WriteValue("14");
                    }
                    else
                    {
                        ar.WriteValue("1401");
                    }

                    this.SerializeAsciiValueDirect(ar, nSendRecNo,
                        (ar.m_nCountryVersion == SlpCountryVersion.JapanOsaka || ar.m_nCountryVersion == SlpCountryVersion.China) ? 2 : 1);
                    return true;

                case SlpScaleModel.MSCU4:
                    nMsgNo = 14;
                    ar.WriteValue("14");

                    this.SerializeAsciiValueDirect(ar, nSendRecNo, 2);
                    return true;

            }
            return false;
        }


        /// <summary>
        /// Builds the request that asks a scale for its scroll messages. EMZ-style models send the
        /// text "0,", BCD-style models send a zero two wide, and the Net4 models send a header line
        /// followed by a data line. Models not listed, and a nano UNI7, return false with nMsgNo 0.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                case SlpScaleModel.SR2000:
                    nMsgNo = 2029;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.UNI7:
                    if (ar.m_Scale.m_bWM_NANO)
                    {
                        return false;
                    }
                    nMsgNo = 2029;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 26;
                        ar.WriteBcdValue(0, 2);
                    }
                    else
                    {
                        nMsgNo = 2029;
                        ar.WriteValue("0,");
                    }
                    break;

                case SlpScaleModel.AC4000XT:
                    nMsgNo = 26;
                    ar.WriteBcdValue(0, 2);
                    break;

                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                    nMsgNo = 29;
                    // The header names ids 3934, 3935 and 3936, the first three ids
                    // GetSendFieldsIdNet4 writes. In SCROLLMSGFIELDSIDLIST, 3936 maps to column 0
                    // (Message_No).
                    ar.WriteValue(":3934,");
                    ar.WriteValue(":3935,");
                    ar.WriteValue(":3936");
                    ar.WriteByteValue((byte)13);
                    ar.WriteByteValue((byte)10);
                    // The data line fills those three ids in order. For department 3 it reads
                    // "0,3,0" followed by CR LF, with the department taken from the scale id
                    // through GetNet4DeptNo.
                    ar.WriteValue("0,");
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue((byte)13);
                    ar.WriteByteValue((byte)10);
                    break;

                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the same header and data line as the Net4 branch of GetCommandRequestData, with
        /// message 29. The only difference is that the last value is sDesc instead of "0". It does
        /// not check the model, so it assumes the caller only uses it for a Net4 scale.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = 29;
            ar.WriteValue(":3934,");
            ar.WriteValue(":3935,");
            ar.WriteValue(":3936");
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
            ar.WriteValue("0,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
            return true;
        }

        /// <summary>
        /// Parse data read from the scale
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            // Reuses the same serializers as sending, this time in reading mode, so each model's
            // read and write layouts cannot drift apart. AC3000, MSCU4 and the Net4 models are not
            // handled here and give OperationNotSupported.
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                    return SerializeScaleDataAc4000(ar, row);

                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        return SerializeScaleDataAc4000Xt(ar, row);
                    }
                    else
                    {
                        return SerializeScaleDataAc4000(ar, row);
                    }

                case SlpScaleModel.AC4000XT:
                    return SerializeScaleDataAc4000Xt(ar, row);

                case SlpScaleModel.SR2000:
                    return SerializeScaleDataSr2000(ar, row);

                case SlpScaleModel.UNI7:
                    return SerializeScaleDataUni7(ar, row);
            }

            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// Reads or writes one AC4000-format record, depending on ar. The field order is record
        /// number, columns 2, 3 and 4, the text, then column 5 last. Reading and writing walk the
        /// same sequence, so a reorder must keep both directions in step.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc4000(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                // With AssignAdMsgByScale on, a write always sends record number 1 instead of the
                // row's Message_No, while a read still stores the received number in column 0. The
                // same rule appears in every older-model serializer.
                if (SlpUtils.GetSetting(SlpSettingId.AssignAdMsgByScale))
                {
                    if (ar.IsWriting)
                    {
                        this.SerializeEmzValueDirect(ar, 1);
                    }
                    else
                    {
                        this.SerializeEmzValue(ar, row, 0);
                    }
                }
                else
                {
                    this.SerializeEmzValue(ar, row, 0);
                }
                this.SerializeEmzValue(ar, row, 2);
                this.SerializeEmzValue(ar, row, 3);
                this.SerializeEmzValue(ar, row, 4);

                if (ar.m_nCountryVersion == SlpCountryVersion.JapanOsaka)
                {
                    // Applies only for JapanOsaka when ReveseFont (column 6) equals 1. The text is
                    // then sent with the four literal characters \x06 placed in front of it.
                    if (this.GetNumericValue(row, 6) == 1)
                    {
                        String strValue = "\\x06" + GetStringValue(row, 7);
                        this.SerializeEmzStringValueDirect(ar, strValue, nMaxScrollMsgCharsAc4000);
                    }
                    else
                    {
                        this.SerializeEmzStringValue(ar, row, 7, nMaxScrollMsgCharsAc4000);
                    }
                }
                else
                {
                    this.SerializeEmzStringValue(ar, row, 7, nMaxScrollMsgCharsAc4000);
                }

                this.SerializeEmzValue(ar, row, 5);
            }

            catch (Exception e)
            {
                // Every failure is logged and turned into an error code instead of being thrown.
                // The code depends on direction: a read blames the received data, a write reports
                // an internal error.
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        /// <summary>
        /// Reads or writes one SR2000 record. The order is record number, two skipped EMZ values,
        /// the four SR columns in the order 9, 10, 8, 11, then the text. Writing adds a fixed
        /// prefix to the text; reading converts the received text with SlpDescTextUtils.GetAsText
        /// before storing it.
        /// </summary>
        public SlpErrCode SerializeScaleDataSr2000(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                if (SlpUtils.GetSetting(SlpSettingId.AssignAdMsgByScale))
                {
                    if (ar.IsWriting)
                    {
                        this.SerializeEmzValueDirect(ar, 1);
                    }
                    else
                    {
                        this.SerializeEmzValue(ar, row, 0);
                    }
                }
                else
                {
                    this.SerializeEmzValue(ar, row, 0);

                }
                // The two skipped values occupy wire positions between the record number and
                // SrSize. Removing this call would shift every following field.
                this.SkipEmzValue(ar, 2);

                this.SerializeEmzValue(ar, row, 9);
                this.SerializeEmzValue(ar, row, 10);
                this.SerializeEmzValue(ar, row, 8);
                this.SerializeEmzValue(ar, row, 11);

                if (ar.IsWriting)
                {
                    // The prefix is the literal text \x0D\x03 placed in front of column 7. Because
                    // the 96-character limit is applied to the combined string, it also counts the
                    // prefix characters.
                    const String sFontIdAndOptions = "\\x0D\\x03";
                    String strValue = sFontIdAndOptions + GetStringValue(row, 7);
                    this.SerializeEmzStringValueDirect(ar, strValue, nMaxScrollMsgCharsSr2000);
                }
                else
                {
                    String strTemp = "";
                    // In reading mode the helper returns the text it consumed; only this return
                    // value, after conversion, ends up in column 7.
                    strTemp = this.SerializeEmzStringValueDirect(ar, strTemp, nMaxScrollMsgCharsSr2000);
                    SetValue(row, 7, SlpDescTextUtils.GetAsText(strTemp));
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        /// <summary>
        /// Reads or writes one record in the BCD layout shared by AC4000XT and China BC4000. The
        /// fields are BCD values of widths 2, 2, 2 and 4, then two bytes before the text. Writing
        /// pads the record with zero bytes to a fixed length; reading only consumes what the fields
        /// need.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc4000Xt(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                if (SlpUtils.GetSetting(SlpSettingId.AssignAdMsgByScale))
                {
                    if (ar.IsWriting)
                    {
                        this.SerializeBcdValueDirect(ar, 1, 2);
                    }
                    else
                    {
                        this.SerializeBcdValue(ar, row, 0, 2);
                    }
                }
                else
                {
                    this.SerializeBcdValue(ar, row, 0, 2);
                }

                this.SerializeBcdValue(ar, row, 2, 2);
                this.SerializeBcdValue(ar, row, 3, 2);
                this.SerializeBcdValue(ar, row, 4, 4);

                if (ar.IsWriting)
                {
                    // The bytes 13 and 3 come before the text when writing. When reading,
                    // SerializeByteFiller steps over those same two bytes, so the text starts at
                    // the same offset in both directions.
                    this.SerializeByteValueDirect(ar, 13);
                    this.SerializeByteValueDirect(ar, 3);
                    this.SerializeAstraStringValue(ar, row, 7, nMaxScrollMsgCharsAc4000Xt);

                    // Pads with zero bytes until the write offset reaches 102, so every record has
                    // the same length. For example, if the text ends at offset 90, twelve zeros
                    // are added; if it already reaches 102 or more, nothing is added.
                    while (ar.m_nOffset < 102)
                    {
                        this.SerializeByteValueDirect(ar, 0);
                    }
                }
                else
                {
                    this.SerializeByteFiller(ar, 2);
                    this.SerializeAstraStringValue(ar, row, 7, nMaxScrollMsgCharsAc4000Xt);
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if(ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        /// <summary>
        /// Builds the AC3000/MSCU4 record as ASCII text: a number prefix, the record number, any
        /// extra fields, then the message text cut to the branch's limit. The country version is
        /// tested before the model, so an MSCU4 set to JapanOsaka or China takes those branches,
        /// not the MSCU4 one.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc3000(SlpCommsSerialize ar, DataRow row, out int nMsgNo)
        {
            int nMaxCharsToExtract = 0;
            SlpErrCode nErr = SlpErrCode.OK;
            nMsgNo = 0;

            try
            {
                if (ar.m_nCountryVersion == SlpCountryVersion.JapanOsaka)
                {
                    // JapanOsaka is the only branch that uses message 68 and sends display fields.
                    // Those are columns 2 and 3 two wide, column 4 four wide, and column 5 two
                    // wide, placed after the record number.
                    nMsgNo = 68;
                    ar.WriteValue("68");
                    if (SlpUtils.GetSetting(SlpSettingId.AssignAdMsgByScale))
                    {
                        if (ar.IsWriting)
                        {
                            this.SerializeAsciiValueDirect(ar, 1, 2);
                        }
                        else
                        {
                            this.SerializeAsciiValue(ar, row, 0, 2);
                        }
                    }
                    else
                    {
                        this.SerializeAsciiValue(ar, row, 0, 2);
                    }
                    this.SerializeAsciiValue(ar, row, 2, 2);
                    this.SerializeAsciiValue(ar, row, 3, 2);
                    this.SerializeAsciiValue(ar, row, 4, 4);
                    this.SerializeAsciiValue(ar, row, 5, 2);
                    nMaxCharsToExtract = nMaxScrollMsgCharsAc3000;
                }
                else if (ar.m_nCountryVersion == SlpCountryVersion.China)
                {
                    nMsgNo = 36;
                    // China uses prefix "3601" with a two-wide record number and a 100-character
                    // text limit. The other non-Japanese branches use 96 characters.
                    ar.WriteValue("3601");
                    if (SlpUtils.GetSetting(SlpSettingId.AssignAdMsgByScale))
                    {
                        if (ar.IsWriting)
                        {
                            this.SerializeAsciiValueDirect(ar, 1, 2);
                        }
                        else
                        {
                            this.SerializeAsciiValue(ar, row, 0, 2);
                        }
                    }
                    else
                    {
                        this.SerializeAsciiValue(ar, row, 0, 2);
                    }
                    nMaxCharsToExtract = nMaxScrollMsgCharsAc3000China;
                }
                else if (ar.m_Scale.m_nModel == SlpScaleModel.MSCU4)
                {
                    nMsgNo = 36;
                    ar.WriteValue("36");
                    if (SlpUtils.GetSetting(SlpSettingId.AssignAdMsgByScale))
                    {
                        if (ar.IsWriting)
                        {
                            this.SerializeAsciiValueDirect(ar, 1, 2);
                        }
                        else
                        {
                            this.SerializeAsciiValue(ar, row, 0, 2);
                        }
                    }
                    else
                    {
                        this.SerializeAsciiValue(ar, row, 0, 2);
                    }
                    nMaxCharsToExtract = nMaxScrollMsgCharsAc3000;
                }
                else
                {
                    nMsgNo = 36;
                    ar.WriteValue("3601");
                    if (SlpUtils.GetSetting(SlpSettingId.AssignAdMsgByScale))
                    {
                        if (ar.IsWriting)
                        {
                            // In this fallback branch the record number is written one wide,
                            // matching the one-wide decoding ReadReceiveRecNo uses for these
                            // countries.
                            this.SerializeAsciiValueDirect(ar, 1, 1);
                        }
                        else
                        {
                            this.SerializeAsciiValue(ar, row, 0, 1);
                        }
                    }
                    else
                    {
                        this.SerializeAsciiValue(ar, row, 0, 1);
                    }
                    nMaxCharsToExtract = nMaxScrollMsgCharsAc3000;
                }
                String strScrollMsg = GetStringValue(row, 7);
                // The text is cut, not rejected. For example, a 120-character message in the China
                // branch is written as its first 100 characters, and shorter text is written
                // unchanged.
                if (strScrollMsg.Length > nMaxCharsToExtract)
                {
                    strScrollMsg = strScrollMsg.Substring(0, nMaxCharsToExtract);
                }
                ar.WriteValue(strScrollMsg);
            }

            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        /// <summary>
        /// Reads or writes one UNI7 record. The order is record number, columns 12 and 13, then
        /// columns 14 and 15 each preceded by one skipped EMZ value, another skip, then columns 16
        /// to 21, and finally the text. The skipped slots stand for wire positions that have no
        /// column here.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                if (SlpUtils.GetSetting(SlpSettingId.AssignAdMsgByScale))
                {
                    if (ar.IsWriting)
                    {
                        this.SerializeEmzValueDirect(ar, 1);
                    }
                    else
                    {
                         this.SerializeEmzValue(ar, row, 0);
                    }
                }
                else
                {
                    this.SerializeEmzValue(ar, row, 0);
                }
                this.SerializeEmzValue(ar, row, 12);
                this.SerializeEmzValue(ar, row, 13);
                this.SkipEmzValue(ar, 1);
                this.SerializeEmzValue(ar, row, 14);
                this.SkipEmzValue(ar, 1);
                this.SerializeEmzValue(ar, row, 15);
                this.SkipEmzValue(ar, 1);
                this.SerializeEmzValue(ar, row, 16);

                this.SerializeEmzValue(ar, row, 17);
                this.SerializeEmzValue(ar, row, 18);
                this.SerializeEmzValue(ar, row, 19);
                this.SerializeEmzValue(ar, row, 20);
                this.SerializeEmzValue(ar, row, 21);
                int nMaxChars = nMaxScrollMsgCharsUni7;
                // Uses the same setting as MaxTextLength, so the UNI7 limit is 60 characters
                // normally and 95 when the setting is on.
                if (SlpUtils.GetSetting(SlpSettingId.Use95charsInScrollMsgForUni3))
                {
                    nMaxChars = nMaxScrollMsgCharsUni7Expand95;
                }

                if (ar.IsWriting)
                {
                    String strValue = GetStringValue(row, 7);
                    this.SerializeEmzStringValueDirect(ar, strValue, nMaxChars);
                }
                else
                {
                    String strTemp = "";
                    strTemp = this.SerializeEmzStringValueDirect(ar, strTemp, nMaxChars);
                    // As for SR2000, received text passes through GetAsText before it is stored,
                    // while sent text goes out as it is in the row.
                    SetValue(row, 7, SlpDescTextUtils.GetAsText(strTemp));
                }
            }

            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        /// <summary>
        /// Maps a Net4 field id to a column index for the given model, or returns -1 when the id is
        /// not in SCROLLMSGFIELDSIDLIST. Ids that appear once (3936 for column 0, 3950 for column
        /// 7) return their position through the default case. Ids that appear once per UNI block
        /// are sent through the inner switch, which picks the block by model. For example, "3940"
        /// gives 24 for UNI9, 40 for UNI8 and 56 for UNI10.
        /// </summary>
        private int GetFieldsIdNet4(String sFieldId, SlpScaleModel nModel)
        {
            int nFieldIndex = -1;
            string[] aFieldIds = SCROLLMSGFIELDSIDLIST;
            // The scan does not stop at the first match. A block id is matched three times, and
            // each match writes the same value, so the result does not depend on which copy is
            // found.
            for (int x = 0; x < SCROLLMSGFIELDSIDLIST.Length; x++)
            {
                if (sFieldId == aFieldIds[x])
                {
                    switch (sFieldId)
                    {
                        case "3937":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 22;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 38;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 54;
                                    break;
                            }
                            break;
                        case "3938":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 23;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 39;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 55;
                                    break;
                            }
                            break;
                        case "3940":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 24;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 40;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 56;
                                    break;
                            }
                            break;
                        case "3942":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 25;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 41;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 57;
                                    break;
                            }
                            break;
                        case "3944":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 26;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 42;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 58;
                                    break;
                            }
                            break;
                        case "3945":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 27;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 43;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 59;
                                    break;
                            }
                            break;
                        case "3946":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 28;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 44;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 60;
                                    break;
                            }
                            break;
                        case "3947":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 29;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 45;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 61;
                                    break;
                            }
                            break;
                        case "3948":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 30;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 46;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 62;
                                    break;
                            }
                            break;
                        case "3949":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 31;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 47;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 63;
                                    break;
                            }
                            break;
                        case "4585":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 32;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 48;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 64;
                                    break;
                            }
                            break;
                        case "4586":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 33;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 49;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 65;
                                    break;
                            }
                            break;
                        case "4587":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 34;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 50;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 66;
                                    break;
                            }
                            break;
                        case "4588":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 35;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 51;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 67;
                                    break;
                            }
                            break;
                        case "4589":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 36;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 52;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 68;
                                    break;
                            }
                            break;
                        case "4590":
                            switch (nModel)
                            {
                                case SlpScaleModel.UNI9:
                                    nFieldIndex = 37;
                                    break;
                                case SlpScaleModel.UNI8:
                                    nFieldIndex = 53;
                                    break;
                                case SlpScaleModel.UNI10:
                                    nFieldIndex = 69;
                                    break;
                            }
                            break;
                        default:
                            nFieldIndex = x;
                            break;
                    }
                }
            }
            return nFieldIndex;
        }


        /// <summary>
        /// Merges one received Net4 line into dt. aFieldIdList and aValueList are parallel lists,
        /// so value i belongs to id i. The record number is found first, then the matching row is
        /// fetched or created, every known id is written into it, and the third value is kept for
        /// later requests.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            try
            {
                // Only id 3936 maps to column 0. If it is missing, nRecNo stays 0 and the lookup
                // below searches for Message_No 0. A value that is not a number makes
                // Convert.ToInt64 throw, which is reported as ScaleReceiveDataInvalid.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nFieldIndex = GetFieldsIdNet4(aFieldIdList[i].ToString(), ar.Model);
                    if (nFieldIndex != -1 && nFieldIndex == 0)
                    {
                        nRecNo = Convert.ToInt64(aValueList[i].ToString());//get record number
                        break;
                    }
                }

                DataRow[] rows;

                rows = dt.Select("Message_No = " + nRecNo.ToString());

                if (rows.Length > 0)
                {
                    // In compare mode the received values go into a detached row built from
                    // NewRow, SetDefaults and CopyRowData with the stored row. The stored row
                    // itself receives no SetValue calls, so the caller can compare the two.
                    if (bCompare == true)
                    {
                        DataRow tempRow = dt.NewRow();
                        this.SetDefaults(tempRow, nRecNo);
                        SlpDbServerTable.CopyRowData(tempRow, rows[0]);
                        row = tempRow;
                    }
                    else
                    {
                        row = rows[0];
                    }
                }
                else
                {
                    // A record not yet in the table gets a fresh row with defaults for the columns
                    // the line does not carry. bIsNew tells the caller it was created here.
                    row = dt.NewRow();
                    SetDefaults(row, nRecNo);
                    bIsNew = true;
                }

                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nFieldIndex = GetFieldsIdNet4(aFieldIdList[i].ToString(), ar.Model);
                    if (nFieldIndex != -1)
                    {
                        if (IsStringValue(nFieldIndex) == false)
                        {
                            // For number and media columns every backslash-quote pair and every
                            // plain quote is removed. For example, a received "\"12\"" is stored
                            // as 12.
                            String sData = aValueList[i].ToString();
                            sData = sData.Replace("\\\"", "");
                            sData = sData.Replace("\"", "");
                            SetValue(row, nFieldIndex, sData);
                        }
                        else
                        {
                            String sData = aValueList[i].ToString();
                            // For the message text only plain quotes are removed, so backslashes
                            // are kept. For example, Say \"hi\" is stored as Say \hi\.
                            sData = sData.Replace("\"", "");
                            SetValue(row, nFieldIndex, sData);
                        }
                    }
                }
                // A new row is added to dt only outside compare mode; in compare mode it stays
                // detached.
                if (bIsNew && !bCompare)
                {
                    dt.Rows.Add(row);
                }

                bUpdateChildren = false;
                // Keeps the third received value in m_sNet4RequestDesc. With fewer than three
                // values this index throws, and the line is reported as invalid data.
                m_sNet4RequestDesc = aValueList[2].ToString();

            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                nErr = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return nErr;
        }

        /// <summary>
        /// Column 7 (MessageData) is the only column treated as text when received Net4 values are
        /// cleaned up.
        /// </summary>
        private bool IsStringValue(int nfieldId)
        {
            switch (nfieldId)
            {
                case 7:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Chooses the Net4 serializer for the model, with message 29 for all three. nScaleId is
        /// passed on so the serializer can look up the department with GetNet4DeptNo. Any other
        /// model returns false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.UNI10:
                    nMsgNo = 29;
                    SerializeScaleDataUni10(ar, row, nScaleId);
                    break;

                case SlpScaleModel.UNI9:
                    nMsgNo = 29;
                    SerializeScaleDataNet4(ar, row, nScaleId);
                    break;

                case SlpScaleModel.UNI8:
                    nMsgNo = 29;
                    SerializeScaleDataUni8(ar, row, nScaleId);
                    break;

                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one UNI9 value line. The order is command 1, department code, Message_No, columns
        /// 22 to 31, the text, columns 32 to 37, then CR LF. This is exactly the order of ids
        /// written by GetSendFieldsIdNet4 (3934, 3935, 3936, 3937 to 3949, 3950, 4585 to 4590), so
        /// any change must be made in both places.
        /// </summary>
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                int nCommand = 1;
                // The command value 1 fills the 3934 slot. The delete line written by
                // SerializeNetDeleteData puts 9 in the same slot.
                SerializeEmzValueDirect(ar, nCommand);

                int nScaleDeptCode = GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nScaleDeptCode);

                SerializeEmzValue(ar, row, 0);
                SerializeEmzValue(ar, row, 22);
                SerializeEmzValue(ar, row, 23);
                SerializeEmzValue(ar, row, 24);
                SerializeEmzValue(ar, row, 25);
                SerializeEmzValue(ar, row, 26);
                SerializeEmzValue(ar, row, 27);
                SerializeEmzValue(ar, row, 28);
                SerializeEmzValue(ar, row, 29);
                SerializeEmzValue(ar, row, 30);
                SerializeEmzValue(ar, row, 31);

                // The text comes after the ten numeric UNI9 columns because its id, 3950, sits
                // between 3949 and 4585 in the header. It is limited to 300 characters.
                SerializeEmzStringValue(ar, row, 7, nMaxscrollMsgCharsNet4);
                SerializeEmzValue(ar, row, 32);
                SerializeEmzValue(ar, row, 33);
                SerializeEmzValue(ar, row, 34);
                SerializeEmzValue(ar, row, 35);
                SerializeEmzValue(ar, row, 36);
                SerializeEmzValue(ar, row, 37);
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        /// <summary>
        /// Writes one UNI8 value line in the same layout as SerializeScaleDataNet4, but with
        /// columns 38 to 53, which are the UNI9 columns shifted by 16.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni8(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                int nCommand = 1;
                SerializeEmzValueDirect(ar, nCommand);

                int nScaleDeptCode = GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nScaleDeptCode);
                //Message_No
                SerializeEmzValue(ar, row, 0);
                SerializeEmzValue(ar, row, 38);
                SerializeEmzValue(ar, row, 39);
                SerializeEmzValue(ar, row, 40);
                SerializeEmzValue(ar, row, 41);
                SerializeEmzValue(ar, row, 42);
                SerializeEmzValue(ar, row, 43);
                SerializeEmzValue(ar, row, 44);
                SerializeEmzValue(ar, row, 45);
                SerializeEmzValue(ar, row, 46);
                SerializeEmzValue(ar, row, 47);

                SerializeEmzStringValue(ar, row, 7, nMaxscrollMsgCharsNet4);
                SerializeEmzValue(ar, row, 48);
                SerializeEmzValue(ar, row, 49);
                SerializeEmzValue(ar, row, 50);
                SerializeEmzValue(ar, row, 51);
                SerializeEmzValue(ar, row, 52);
                SerializeEmzValue(ar, row, 53);
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        /// <summary>
        /// Writes one UNI10 value line in the same layout as SerializeScaleDataNet4, but with
        /// columns 54 to 69, which are the UNI9 columns shifted by 32.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni10(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                int nCommand = 1;
                SerializeEmzValueDirect(ar, nCommand);

                int nScaleDeptCode = GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nScaleDeptCode);
                //Message_No
                SerializeEmzValue(ar, row, 0);
                SerializeEmzValue(ar, row, 54);
                SerializeEmzValue(ar, row, 55);
                SerializeEmzValue(ar, row, 56);
                SerializeEmzValue(ar, row, 57);
                SerializeEmzValue(ar, row, 58);
                SerializeEmzValue(ar, row, 59);
                SerializeEmzValue(ar, row, 60);
                SerializeEmzValue(ar, row, 61);
                SerializeEmzValue(ar, row, 62);
                SerializeEmzValue(ar, row, 63);

                SerializeEmzStringValue(ar, row, 7, nMaxscrollMsgCharsNet4);
                SerializeEmzValue(ar, row, 64);
                SerializeEmzValue(ar, row, 65);
                SerializeEmzValue(ar, row, 66);
                SerializeEmzValue(ar, row, 67);
                SerializeEmzValue(ar, row, 68);
                SerializeEmzValue(ar, row, 69);
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nErr = SlpErrCode.InternalSoftError;
                }
            }

            return nErr;
        }

        /// <summary>
        /// Writes the header line that names, in order, the fields carried by each following value
        /// line. The value order in the three Net4 serializers must match this id order exactly.
        /// The first two ids are passed with the flag false and all the others with true.
        /// </summary>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            this.SerializeFieldId(ar, "3934", false); //TransNo
            this.SerializeFieldId(ar, "3935", false); //TransDept         
            
            this.SerializeFieldId(ar, "3936", true); // field 1          
            this.SerializeFieldId(ar, "3937", true);   // field 2         
            this.SerializeFieldId(ar, "3938", true);   // field 3           
            this.SerializeFieldId(ar, "3940", true);    // field 4           
            this.SerializeFieldId(ar, "3942", true);  // field 5
            this.SerializeFieldId(ar, "3944", true);     // field 6
            this.SerializeFieldId(ar, "3945", true);     // field 7
            this.SerializeFieldId(ar, "3946", true);     // field 8
            this.SerializeFieldId(ar, "3947", true);     // field 9
            this.SerializeFieldId(ar, "3948", true);     // field 10
            this.SerializeFieldId(ar, "3949", true);     // field 11            
            this.SerializeFieldId(ar, "3950", true);  // field 12                                                                                 
            this.SerializeFieldId(ar, "4585", true);   // field 13
            this.SerializeFieldId(ar, "4586", true);   // field 14
            this.SerializeFieldId(ar, "4587", true);   // field 15
            this.SerializeFieldId(ar, "4588", true);   // field 16
            this.SerializeFieldId(ar, "4589", true);   // field 17
            this.SerializeFieldId(ar, "4590", true); // field 18

            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
            return true;
        }

        /// <summary>
        /// A wrapper that always passes 0 as the last argument of SerializeFieldsId, so every
        /// header id in this class uses the same setting.
        /// </summary>
        private void SerializeFieldId(SlpCommsSerialize ar, String sVal, bool bIncFlag)
        {
            this.SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }



        /// <summary>
        /// Only the three Net4 models can delete this way, all with message 29. Any other model
        /// returns false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                    nMsgNo = 29;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                default:
                    nMsgNo = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one delete line: command 9, the department, then the record number. The header is
        /// written only when bFirst is set, so a run of deletes shares one header. For example,
        /// department 2 and record 15 with bFirst set give ":3934,:3935,:3936", CR LF, "9,2,15", CR
        /// LF; later calls add only the second line.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                ar.WriteValue(":3934,:3935,:3936");
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);
            }
            ar.WriteValue("9,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
        }

        /// <summary>
        /// Position n holds the Net4 id for column n, and the list has 70 entries to match
        /// FieldCnt. "0000" marks columns with no Net4 id. The three rows of eight ids after the
        /// first 22 entries repeat the same ids for the UNI9, UNI8 and UNI10 blocks;
        /// GetFieldsIdNet4 tells them apart by model.
        /// </summary>
        public static string[] SCROLLMSGFIELDSIDLIST = new String[]{
                                                                            "3936", "0000", "0000", "0000", "0000", "0000", "0000", "3950",
                                                                            "0000", "0000", "0000", "0000", "0000", "0000", "0000",
                                                                            "0000", "0000", "0000", "0000", "0000", "0000", "0000",
                                                                            "3937", "3938", "3940", "3942", "3944", "3945", "3946", "3947",
                                                                            "3948", "3949", "4585", "4586", "4587", "4588", "4589", "4590",
                                                                            "3937", "3938", "3940", "3942", "3944", "3945", "3946", "3947",
                                                                            "3948", "3949", "4585", "4586", "4587", "4588", "4589", "4590",
                                                                            "3937", "3938", "3940", "3942", "3944", "3945", "3946", "3947",
                                                                            "3948", "3949", "4585", "4586", "4587", "4588", "4589", "4590"
        };

    }
}

/*
 * Stores up to 39 text lines per record, keyed by the same record number as a PLU, and moves them
 * between the table and scales in three wire formats. The IPEMZ, SR2000 and BC4000 path packs all
 * lines into one quoted description built by GetNutrText and splits it back into fields in
 * ReceiveScaleDataEmz. The UNI7 path sends and receives each of the 39 text fields separately
 * through SerializeScaleDataUni7. The Net4 path (UNI8, UNI9, UNI10, WMAI, WMMICRO) writes a header
 * line of field ids followed by comma-separated value lines. From the fourth line on, each line is
 * split into a 20-character title and a 27-character content part, and m_TitleFieldList and
 * m_ContentFieldList pair those parts by index for both packing and unpacking. The
 * IPEMZ/SR2000/BC4000 and UNI7 send, request and receive paths and the Net4 command request run
 * only on EU comms or the Finland country version; deletes and the other Net4 paths are not gated
 * this way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class CustomTextTable : SlpDbTable
    {
        /// <summary>
        /// Must equal the number of fields added in AddTableFields: the record number plus 39 text
        /// fields.
        /// </summary>
        public override int FieldCnt
        {
            get { return 40; }
        }
        public override long MaxRecNo
        {
            // Record numbers share the PLU number range, because IsActive looks up the PLU that
            // has the same number as this record.
            get { return theApp.theSetup.m_GeneralSettings.m_nMaxPluNo; }
        }

        #region VirtualOverrides

        public override void AddTableFields()
        {
            // The third argument is the field id that SetValue and GetStringValue use later, and
            // the fourth is the stored length. Every text field is declared with 40 characters,
            // even though the title and content columns are later cut to 20 and 27.
            AddField("TextNo", dbType.dbInteger, (int)CUSTOMTEXT_FIELDS.SlpDbFieldId);

            // EMZ and SR2000 fields
            AddField("CustomTextNo1", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_1, 40);  // EMZ line 1
            AddField("CustomTextNo2", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_2, 40);  // EMZ line 2
            AddField("CustomTextNo3", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_3, 40);  // EMZ line 3
            // From A4 onward the A, C and E fields hold the 20-character title part of a line and
            // the B, D and F fields hold the 27-character content part. A4/B4 are handled by name,
            // and the rest go through m_TitleFieldList and m_ContentFieldList.
            AddField("CustomTextA4", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_A4, 40);  // EMZ line A4
            AddField("CustomTextA5", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_A5, 40);  // EMZ line A5
            AddField("CustomTextA6", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_A6, 40);  // EMZ line A6
            AddField("CustomTextA7", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_A7, 40);  // EMZ line A7
            AddField("CustomTextA8", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_A8, 40);  // EMZ line A8
            AddField("CustomTextA9", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_A9, 40);  // EMZ line A9
            AddField("CustomTextB4", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_B4, 40);  // EMZ line B4
            AddField("CustomTextB5", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_B5, 40);  // EMZ line B5
            AddField("CustomTextB6", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_B6, 40);  // EMZ line B6
            AddField("CustomTextB7", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_B7, 40);  // EMZ line B7
            AddField("CustomTextB8", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_B8, 40);  // EMZ line B8
            AddField("CustomTextB9", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_B9, 40);  // EMZ line B9
            AddField("CustomTextC4", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_C4, 40);  // EMZ line C4
            AddField("CustomTextC5", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_C5, 40);  // EMZ line C5
            AddField("CustomTextC6", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_C6, 40);  // EMZ line C6
            AddField("CustomTextC7", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_C7, 40);  // EMZ line C7
            AddField("CustomTextC8", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_C8, 40);  // EMZ line C8
            AddField("CustomTextC9", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_C9, 40);  // EMZ line C9
            AddField("CustomTextD4", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_D4, 40);  // EMZ line D4
            AddField("CustomTextD5", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_D5, 40);  // EMZ line D5
            AddField("CustomTextD6", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_D6, 40);  // EMZ line D6
            AddField("CustomTextD7", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_D7, 40);  // EMZ line D7
            AddField("CustomTextD8", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_D8, 40);  // EMZ line D8
            AddField("CustomTextD9", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_D9, 40);  // EMZ line D9
            AddField("CustomTextE4", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_E4, 40);  // EMZ line E4
            AddField("CustomTextE5", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_E5, 40);  // EMZ line E5
            AddField("CustomTextE6", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_E6, 40);  // EMZ line E6
            AddField("CustomTextE7", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_E7, 40);  // EMZ line E7
            AddField("CustomTextE8", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_E8, 40);  // EMZ line E8
            AddField("CustomTextE9", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_E9, 40);  // EMZ line E9
            AddField("CustomTextF4", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_F4, 40);  // EMZ line F4
            AddField("CustomTextF5", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_F5, 40);  // EMZ line F5
            AddField("CustomTextF6", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_F6, 40);  // EMZ line F6
            AddField("CustomTextF7", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_F7, 40);  // EMZ line F7
            AddField("CustomTextF8", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_F8, 40);  // EMZ line F8
            AddField("CustomTextF9", dbType.dbText, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_F9, 40);  // EMZ line F9


        }
        /// <summary>
        /// A record counts as active only when the PLU table holds a row with the same record
        /// number and that row is active. Without a server table it is treated as active.
        /// </summary>
        public override bool IsActive(DataRow row)
        {
            // Find the parent in the PLU table: a custom text has the number of its PLU.
            if (m_serverTable == null) return true;

            // Reaches the PLU table through the database that owns this table's server table.
            SlpDbServerTable theComponentServerTable = m_serverTable.m_slpDb.GetServerTable((int)SlpDataTableId.PLU);
            DataTable theComponentServerDataTable = theComponentServerTable.GetDataTable();
            // Looks up the PLU by this row's record number, so a custom text whose PLU row is
            // missing counts as inactive.
            DataRow theComponentServerRow = theComponentServerTable.FindRow(theComponentServerDataTable, GetRecordNo(row));
            if (theComponentServerRow == null) return false;

            // Defers to the PLU client table's own activity rule, so any change there changes
            // which custom texts count as active.
            return (theComponentServerTable.m_clientTable.IsActive(theComponentServerRow));

        }

        /// <summary>
        /// Chooses the message id and serializer by scale model. nMsgNo stays 0 whenever false is
        /// returned. IPEMZ, SR2000 and BC4000 share the packed-description serializer but use
        /// different message ids.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                    // Sends only on EU comms or the Finland country version; otherwise the record
                    // is skipped by returning false.
                    if (!SlpUtils.IsEUComms(ar) && theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Finland) return false;
                    nMsgNo = SlpMessageId.Message1044;
                    return (SerializeScaleDataEmz(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.BC4000:
                    if (!SlpUtils.IsEUComms(ar) && theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Finland) return false;
                    nMsgNo = SlpMessageId.Message1005;
                    return (SerializeScaleDataEmz(ar, row) == SlpErrCode.OK);

                case SlpScaleModel.UNI7:
                    if (!SlpUtils.IsEUComms(ar) && theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Finland) return false;
                    nMsgNo = SlpMessageId.Message1091;
                    return (SerializeScaleDataUni7(ar, row) == SlpErrCode.OK);

                default:
                    return false;
            }
        }

        /// <summary>
        /// A delete body is just the record number. Unlike sending, it is not gated on EU comms or
        /// country version, and it always succeeds for the three listed model groups.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                    nMsgNo = SlpMessageId.Message44;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.BC4000:
                    nMsgNo = SlpMessageId.Message5;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.UNI7:
                    nMsgNo = SlpMessageId.Message91;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds the request body for an upload from the scale. The IPEMZ, SR2000, BC4000 and UNI7
        /// cases write the single value "0,".
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.SR2000:
                    if (!SlpUtils.IsEUComms(ar) && theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Finland) return false;
                    nMsgNo = SlpMessageId.Message2044;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.BC4000:
                    if (!SlpUtils.IsEUComms(ar) && theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Finland) return false;
                    nMsgNo = SlpMessageId.Message2005;
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.UNI7:
                    if (!SlpUtils.IsEUComms(ar) && theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Finland) return false;
                    nMsgNo = SlpMessageId.Message2091;
                    ar.WriteValue("0,");
                    break;
                // The Net4 models share one request layout, which is also built by
                // GetNextCommandRequestNet4.
                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:

                    nMsgNo = SlpMessageId.Message91;
                    if (!SlpUtils.IsEUComms(ar) && theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Finland) return false;
                    // The header line names three field ids. The value line after it fills the
                    // same three positions with 0, the department number and 0; for department 3
                    // it reads "0,3,0".
                    ar.WriteValue(":3335,");
                    ar.WriteValue(":3336,");
                    ar.WriteValue(":3295");
                    ar.WriteByteValue(SlpConvert.m_chrCR);
                    ar.WriteByteValue(SlpConvert.m_chrLF);

                    ar.WriteValue("0,");
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
                    ar.WriteValue("0");

                    ar.WriteByteValue(SlpConvert.m_chrCR);
                    ar.WriteByteValue(SlpConvert.m_chrLF);
                    break;


                default:
                    return false;
            }
            return true;
        }

        #endregion VirtualOverrides

        #region FieldOperations


        /// <summary>
        /// Writes the record number and then the whole text as one quoted description. Exceptions
        /// are logged and mapped to a receive error or an internal error depending on the direction
        /// of ar.
        /// </summary>
        public SlpErrCode SerializeScaleDataEmz(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            try
            {
                SerializeEmzValue(ar, row, (int)CUSTOMTEXT_FIELDS.SlpDbFieldId);

                // Quotes inside the text have already been doubled by AddEuNutrLine, so the
                // surrounding quote pair written here stays balanced.
                string sNutrText = GetNutrText(row);

                ar.WriteValue("\"");
                switch (ar.Model)
                {
                    // BC4000 and SR2000 are capped at m_nMaxExMsg3LenBC4000 (1025). IPEMZ falls to
                    // the default branch with the 2049 cap.
                    case SlpScaleModel.BC4000:
                        ar.WriteAc4000Description(sNutrText, m_nMaxExMsg3LenBC4000);
                        break;
                    case SlpScaleModel.SR2000:
                        ar.WriteSr2000Description(sNutrText, m_nMaxExMsg3LenBC4000);
                        break;
                    default:
                        ar.WriteAc4000Description(sNutrText, m_nMaxExMsg3LenEmz);
                        break;
                }
                ar.WriteValue("\",");
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading) errCode = SlpErrCode.ScaleReceiveDataInvalid;
                else errCode = SlpErrCode.InternalSoftError;
            }
            return errCode;

        }
        /// <summary>
        /// Reverses GetNutrText. It reads the record number, then one description string, and
        /// spreads its lines over the fields by line position.
        /// </summary>
        public SlpErrCode ReceiveScaleDataEmz(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;
            string sLine = string.Empty;

            try
            {
                SerializeEmzValue(ar, row, (int)CUSTOMTEXT_FIELDS.SlpDbFieldId);

                ar.ReadStringValue(ref sLine);
                string sNutrText = SlpDescTextUtils.GetAsText(sLine);

                // Firstly set all fields as blank up to char position 47
                for (int i = 0; i < m_TitleFieldList.Count; i++)
                {
                    // Every title and content field is reset to 27 spaces first, so lines missing
                    // from the message don't keep text from an earlier receive.
                    SetValue(row, (int)m_TitleFieldList[i], new String(' ', 27));
                }
                for (int i = 0; i < m_ContentFieldList.Count; i++)
                {
                    SetValue(row, (int)m_ContentFieldList[i], new String(' ', 27));
                }

                // Splits on CRLF with empty entries kept, so a blank line still uses up a line
                // position and the lines after it land in the correct fields.
                string[] sLines = sNutrText.Split(new string[] { "\r\n" }, StringSplitOptions.None);

                int lineCount = 1;
                foreach (string line in sLines)
                {
                    if (lineCount == 1)
                        SetValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_1, line); // 40 chars
                    else if (lineCount == 2)
                        SetValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_2, line); // 40 chars
                    else if (lineCount == 3)
                        SetValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_3, line); // 40 chars
                    else if (lineCount == 4)
                    {
                        // Padding and then cutting to 47 makes both Substring calls safe for short
                        // lines. For example, "Energy" padded to 47 puts "Energy" plus 14 spaces
                        // into A4 and 27 spaces into B4. Characters past position 47 are dropped.
                        sLine = line.PadRight(47, ' ').Substring(0, 47); // Ensure line is 47 chars

                        SetValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_A4, sLine.Substring(0, 20)); // 20 chars
                        SetValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_B4, sLine.Substring(20, 27)); // 27 chars
                    }
                    else if (lineCount > 4 && lineCount < 22)
                    {
                        sLine = line.PadRight(47, ' ').Substring(0, 47); // Ensure line is 47 chars
                        SetValue(row, (int)m_TitleFieldList[lineCount - 5], sLine.Substring(0, 20)); // 20 chars
                        SetValue(row, (int)m_ContentFieldList[lineCount - 5], sLine.Substring(20, 27)); // 27 chars
                    }

                    lineCount++;
                }

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                errCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            return errCode;
        }

        public string GetNutrText(DataRow row)
        {
            string sLine = null;
            string sNonPhillipsLine = null;  // stores line / non-phillips font line
            string sNutrText = string.Empty;

            sLine = GetStringValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_1);
            AddEuNutrLine(1, sLine, ref sNutrText);

            sLine = GetStringValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_2);
            AddEuNutrLine(1, sLine, ref sNutrText);

            sLine = GetStringValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_3);
            AddEuNutrLine(1, sLine, ref sNutrText);

            sLine = GetStringValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_A4);
            // The title is forced to exactly 20 characters, so the content always starts at column
            // 20, which is where ReceiveScaleDataEmz splits it back. Only trailing spaces of the
            // content are trimmed.
            sNonPhillipsLine = sLine.PadRight(20, ' ').Substring(0, 20);

            sLine = GetStringValue(row, (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_B4);
            sNonPhillipsLine += sLine.TrimEnd();
            AddEuNutrLine(1, sNonPhillipsLine, ref sNutrText);

            for (int i = 0; i < m_TitleFieldList.Count; i++)
            {
                sLine = GetStringValue(row, (int)m_TitleFieldList[i]);
                sNonPhillipsLine = sLine.PadRight(20, ' ').Substring(0, 20);

                sLine = GetStringValue(row, (int)m_ContentFieldList[i]);
                sNonPhillipsLine += sLine.TrimEnd();

                if (sNonPhillipsLine.Trim().Length == 0)
                    break;

                AddEuNutrLine(1, sNonPhillipsLine, ref sNutrText);
            }

            return sNutrText;
        }
        /// <summary>
        /// The format string is verbatim, so the prefix is literal backslash text, not control
        /// characters. The font code is written as two lowercase hex digits; for font 1 and the
        /// line Salt, the result is \x0d\x01Salt.
        /// </summary>
        public void AddEuNutrLine(int nFontCode, string sLine, ref string sNutrText)
        {
            string sFormattedLine = string.Format(@"\x0d\x{0}{1}", nFontCode.ToString("x2"), sLine);

            // Double quotes are doubled because SerializeScaleDataEmz wraps the whole text in one
            // pair of quotes.
            sNutrText += sFormattedLine.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Serves both sending and receiving; ProcessReceivedRecord calls it for UNI7 with a
        /// reading ar. The loop steps through the enum by integer value, so it depends on
        /// CUSTOMTEXT_1 to CUSTOMTEXT_F9 being consecutive and in the scale's field order.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            try
            {
                string txt = string.Empty;
                SerializeEmzValue(ar, row, (int)CUSTOMTEXT_FIELDS.SlpDbFieldId);

                for (int i = (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_1; i <= (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_F9; i++)
                {
                    switch ((CUSTOMTEXT_FIELDS)i)
                    {
                        // The A, C and E fields, including A4, are sent without trailing spaces.
                        // When reading, they go through the row-bound serializer like every other
                        // field.
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A4:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A5:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A6:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A7:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A8:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A9:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C4:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C5:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C6:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C7:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C8:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C9:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E4:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E5:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E6:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E7:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E8:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E9:
                        {
                            if (ar.IsWriting)
                            {
                                // UNI wants trailing space chars removed
                                txt = GetStringValue(row, i);
                                SerializeEmzStringValueDirect(ar, txt.TrimEnd(), 40);
                            }
                            else
                            {
                                SerializeEmzStringValue(ar, row, i, 40);
                            }
                        }
                        break;
                        default:
                        {
                            SerializeEmzStringValue(ar, row, i, 40);
                        }
                        break;

                    }

                }

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                    errCode = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    errCode = SlpErrCode.InternalSoftError;
            }

            return errCode;
        }

        #endregion FieldOperations

        #region Net4

        /// <summary>
        /// Writes the same header and value layout as the Net4 case in GetCommandRequestData, but
        /// puts sDesc in the third position instead of 0. There is no model check here, and nMsgNo
        /// is always Message91.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = SlpMessageId.Message91;

            ar.WriteValue(":3335,");
            ar.WriteValue(":3336,");
            ar.WriteValue(":3295");
            ar.WriteByteValue(SlpConvert.m_chrCR);
            ar.WriteByteValue(SlpConvert.m_chrLF);

            ar.WriteValue("0,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId) + ",");
            ar.WriteValue(sDesc);

            ar.WriteByteValue(SlpConvert.m_chrCR);
            ar.WriteByteValue(SlpConvert.m_chrLF);

            return true;
        }

        /// <summary>
        /// Fills the given row in place from the scale data. The IPEMZ, BC4000 and SR2000 models
        /// use ReceiveScaleDataEmz, while UNI7 reuses SerializeScaleDataUni7 with a reading ar.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.BC4000:
                case SlpScaleModel.SR2000:
                    if (!SlpUtils.IsEUComms(ar) && theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Finland)
                        return SlpErrCode.OperationNotSupported;

                    return ReceiveScaleDataEmz(ar, row);

                case SlpScaleModel.UNI7:
                    if (SlpUtils.IsEUComms(ar) || theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Finland)
                        return SerializeScaleDataUni7(ar, row);
                    else
                        return SlpErrCode.OperationNotSupported;

                default:
                    return SlpErrCode.OperationNotSupported;
            }
        }

        /// <summary>
        /// Writes the header line for a Net4 send. The first two ids are written with the flag
        /// false, and the next 40 ids are written with true in the same order as
        /// CUSTOMTEXTFIELDSLIST. The line ends with CRLF.
        /// </summary>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            SerializeFieldId(ar, "3335", false);
            SerializeFieldId(ar, "3336", false);
            SerializeFieldId(ar, "3295", true);
            SerializeFieldId(ar, "3296", true);
            SerializeFieldId(ar, "3297", true);
            SerializeFieldId(ar, "3298", true);
            SerializeFieldId(ar, "3299", true);
            SerializeFieldId(ar, "3300", true);
            SerializeFieldId(ar, "3301", true);
            SerializeFieldId(ar, "3302", true);
            SerializeFieldId(ar, "3303", true);
            SerializeFieldId(ar, "3304", true);
            SerializeFieldId(ar, "3305", true);
            SerializeFieldId(ar, "3306", true);
            SerializeFieldId(ar, "3307", true);
            SerializeFieldId(ar, "3308", true);
            SerializeFieldId(ar, "3309", true);
            SerializeFieldId(ar, "3310", true);
            SerializeFieldId(ar, "3311", true);
            SerializeFieldId(ar, "3312", true);
            SerializeFieldId(ar, "3313", true);
            SerializeFieldId(ar, "3314", true);
            SerializeFieldId(ar, "3315", true);
            SerializeFieldId(ar, "3316", true);
            SerializeFieldId(ar, "3317", true);
            SerializeFieldId(ar, "3318", true);
            SerializeFieldId(ar, "3319", true);
            SerializeFieldId(ar, "3320", true);
            SerializeFieldId(ar, "3321", true);
            SerializeFieldId(ar, "3322", true);
            SerializeFieldId(ar, "3323", true);
            SerializeFieldId(ar, "3324", true);
            SerializeFieldId(ar, "3325", true);
            SerializeFieldId(ar, "3326", true);
            SerializeFieldId(ar, "3327", true);
            SerializeFieldId(ar, "3328", true);
            SerializeFieldId(ar, "3329", true);
            SerializeFieldId(ar, "3330", true);
            SerializeFieldId(ar, "3331", true);
            SerializeFieldId(ar, "3332", true);
            SerializeFieldId(ar, "3333", true);
            SerializeFieldId(ar, "3334", true);

            ar.WriteByteValue(SlpConvert.m_chrCR);
            ar.WriteByteValue(SlpConvert.m_chrLF);

            return true;
        }

        /// <summary>
        /// Forwards to the base serializer with 0 as the last argument.
        /// </summary>
        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        /// <summary>
        /// Linear search that returns the index in CUSTOMTEXTFIELDSLIST or -1. The index itself is
        /// used as the field id, so "3296" gives 1. Ids outside the list, such as the first two
        /// header ids, give -1 and are skipped.
        /// </summary>
        private int GetFieldsIdNet4(String sFieldId)
        {
            int retVal = -1;

            for (int i = 0; i < CUSTOMTEXTFIELDSLIST.Length; i++)
            {
                if (sFieldId == CUSTOMTEXTFIELDSLIST[i].ToString())
                {
                    retVal = i;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// aFieldIdList and aValueList are parallel lists: the value at position i belongs to the
        /// id at position i.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            nRecNo = 0;
            row = null;

            try
            {
                // A first pass looks for the record number, which is the field at index 0. If that
                // field is absent, nRecNo stays 0 and record 0 is the one looked up.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nfieldId != -1 && nfieldId == 0)
                    {
                        nRecNo = Convert.ToInt64(aValueList[i].ToString());

                        break;
                    }
                }


                // Looks up an existing record by the TextNo column.
                DataRow[] aRows = dt.Select("TextNo = " + nRecNo);
                if (aRows.Length > 0)
                {
                    // In compare mode the stored data is copied into a detached new row. Incoming
                    // values then overwrite only the copy, and the stored row stays unchanged for
                    // comparison.
                    if (bCompare)
                    {
                        DataRow datarow = dt.NewRow();
                        SetDefaults(datarow, nRecNo);
                        SlpDbServerTable.CopyRowData(datarow, aRows[0]);
                        row = datarow;
                    }
                    else
                    {
                        // Outside compare mode the stored row is edited in place.
                        row = aRows[0];
                    }

                }
                else
                {
                    // An unknown record number gives a new row with default values, and bIsNew is
                    // set for the caller.
                    row = dt.NewRow();
                    SetDefaults(row, nRecNo);
                    bIsNew = true;
                }

                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nfieldId != -1)
                    {
                        // Only index 0, the record number, is numeric. Escaped quotes are removed
                        // before bare quotes so no backslash is left over. Text fields are decoded
                        // by ReadNet4Description.
                        if (!IsStringValue(nfieldId))
                        {
                            string strVal = aValueList[i].ToString();
                            strVal = strVal.Replace("\\\"", "");
                            strVal = strVal.Replace("\"", "");
                            SetValue(row, nfieldId, strVal);

                        }
                        else
                        {

                            String sNonPhillipsLineVal = aValueList[i].ToString();

                            sNonPhillipsLineVal = SlpConvert.ReadNet4Description(sNonPhillipsLineVal);
                            SetValue(row, nfieldId, sNonPhillipsLineVal); //full PluDesc
                        }
                    }
                }
                // Keeps the third received value, the same position where
                // GetNextCommandRequestNet4 writes sDesc.
                m_sNet4RequestDesc = aValueList[2].ToString();

                // A new row is added to dt only outside compare mode, so compare rows always stay
                // detached.
                if (bIsNew)
                {
                    if (!bCompare)
                        dt.Rows.Add(row);
                }

                bUpdateChildren = false;
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                errCode = SlpErrCode.ScaleReceiveDataInvalid;
            }
            return errCode;
        }

        /// <summary>
        /// Index 0 is the record number; every other index is a text field.
        /// </summary>
        private bool IsStringValue(int nfieldId)
        {
            if (nfieldId == 0)//int value
                return false;

            return true;
        }

        /// <summary>
        /// Sends only to the Net4 models, with no EU comms or country-version gate. Every other
        /// model gets false and nMsgNo 0.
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
                    nMsgNo = SlpMessageId.Message91;

                    return (SerializeScaleDataNet4(ar, row, nScaleId) == SlpErrCode.OK);

                default:
                    nMsgNo = 0;
                    return false;
            }
        }

        /// <summary>
        /// Writes one value line: record type 1, the department number, the record number and the
        /// 39 text fields, ending with CRLF. These 42 values line up with the 42 ids that
        /// GetSendFieldsIdNet4 writes in its header.
        /// </summary>
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode errCode = SlpErrCode.OK;

            try
            {
                string txt = string.Empty;

                int nRecordType = 1; //New Record
                SerializeEmzValueDirect(ar, nRecordType);

                int nDeptNumber = GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nDeptNumber);

                SerializeEmzValue(ar, row, (int)CUSTOMTEXT_FIELDS.SlpDbFieldId);

                for (int i = (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_1; i <= (int)CUSTOMTEXT_FIELDS.CUSTOMTEXT_F9; i++)
                {
                    switch ((CUSTOMTEXT_FIELDS)i)
                    {
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A4:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A5:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A6:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A7:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A8:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_A9:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C4:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C5:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C6:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C7:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C8:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_C9:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E4:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E5:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E6:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E7:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E8:
                        case CUSTOMTEXT_FIELDS.CUSTOMTEXT_E9:
                        {
                            // This path only writes, so the A, C and E fields are always trimmed
                            // here.
                            txt = GetStringValue(row, i);
                            SerializeEmzStringValueDirect(ar, txt.TrimEnd(), 40);
                        }
                        break;
                        default:
                        {
                            SerializeEmzStringValue(ar, row, i, 40);
                        }
                        break;
                    }

                }
                ar.WriteByteValue(SlpConvert.m_chrCR);
                ar.WriteByteValue(SlpConvert.m_chrLF);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                    errCode = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    errCode = SlpErrCode.InternalSoftError;
            }

            return errCode;
        }
        /// <summary>
        /// Deletes on the Net4 models only. Every other model gets false and nMsgNo 0.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = SlpMessageId.Message91;

                    SerializeNet4DeleteData(ar, nSendRecNo, bFirst);
                    break;

                default:
                    nMsgNo = 0;
                    return false;
            }

            return true;
        }
        /// <summary>
        /// The header is written only when bFirst is set, so several deletes can share one header.
        /// Each delete line is "9,&lt;dept&gt;,&lt;record&gt;"; department 2 and record 15 give
        /// "9,2,15".
        /// </summary>
        public void SerializeNet4DeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                ar.WriteValue(":3335,:3336,:3295");
                ar.WriteByteValue(SlpConvert.m_chrCR);
                ar.WriteByteValue(SlpConvert.m_chrLF);
            }

            ar.WriteValue("9,");

            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId) + ","); //Dept Num

            ar.WriteValue(nSendRecNo.ToString());

            ar.WriteByteValue(SlpConvert.m_chrCR);
            ar.WriteByteValue(SlpConvert.m_chrLF);
        }
        #endregion Net4

        #region Message2044Fields
        /// <summary>
        /// The position of each id is its field id, as GetFieldsIdNet4 returns the index. The order
        /// must match both the field ids of the table and the header order in GetSendFieldsIdNet4.
        /// </summary>
        public static string[] CUSTOMTEXTFIELDSLIST = new string[] { "3295", "3296", "3297", "3298", "3299", "3300", "3301", "3302", "3303", "3304", "3305", "3306",
                "3307", "3308", "3309", "3310", "3311", "3312", "3313", "3314", "3315","3316", "3317", "3318", "3319", "3320", "3321", "3322", "3323", "3324", "3325", "3326",
                "3327", "3328", "3329", "3330", "3331", "3332", "3333", "3334"};

        /// <summary>
        /// Caps passed to the description writers in SerializeScaleDataEmz; BC4000 and SR2000 use
        /// the first, IPEMZ the second.
        /// </summary>
        int m_nMaxExMsg3LenBC4000 = 1025;
        int m_nMaxExMsg3LenEmz = 2049;

        List<CUSTOMTEXT_FIELDS> m_TitleFieldList = new List<CUSTOMTEXT_FIELDS>()
            {
            CUSTOMTEXT_FIELDS.CUSTOMTEXT_A5, CUSTOMTEXT_FIELDS.CUSTOMTEXT_A6, CUSTOMTEXT_FIELDS.CUSTOMTEXT_A7, CUSTOMTEXT_FIELDS.CUSTOMTEXT_A8,CUSTOMTEXT_FIELDS.CUSTOMTEXT_A9,
            CUSTOMTEXT_FIELDS.CUSTOMTEXT_C4,CUSTOMTEXT_FIELDS.CUSTOMTEXT_C5,CUSTOMTEXT_FIELDS.CUSTOMTEXT_C6,CUSTOMTEXT_FIELDS.CUSTOMTEXT_C7,CUSTOMTEXT_FIELDS.CUSTOMTEXT_C8,CUSTOMTEXT_FIELDS.CUSTOMTEXT_C9,
            CUSTOMTEXT_FIELDS.CUSTOMTEXT_E4, CUSTOMTEXT_FIELDS.CUSTOMTEXT_E5, CUSTOMTEXT_FIELDS.CUSTOMTEXT_E6, CUSTOMTEXT_FIELDS.CUSTOMTEXT_E7,CUSTOMTEXT_FIELDS.CUSTOMTEXT_E8,CUSTOMTEXT_FIELDS.CUSTOMTEXT_E9
        };

        /// <summary>
        /// The 17 content fields matching m_TitleFieldList entry by entry; for example, index 5
        /// pairs C4 with D4.
        /// </summary>
        List<CUSTOMTEXT_FIELDS> m_ContentFieldList = new List<CUSTOMTEXT_FIELDS>()
            {
                CUSTOMTEXT_FIELDS.CUSTOMTEXT_B5, CUSTOMTEXT_FIELDS.CUSTOMTEXT_B6, CUSTOMTEXT_FIELDS.CUSTOMTEXT_B7, CUSTOMTEXT_FIELDS.CUSTOMTEXT_B8, CUSTOMTEXT_FIELDS.CUSTOMTEXT_B9,
                CUSTOMTEXT_FIELDS.CUSTOMTEXT_D4,CUSTOMTEXT_FIELDS.CUSTOMTEXT_D5,CUSTOMTEXT_FIELDS.CUSTOMTEXT_D6,CUSTOMTEXT_FIELDS.CUSTOMTEXT_D7,CUSTOMTEXT_FIELDS.CUSTOMTEXT_D8,CUSTOMTEXT_FIELDS.CUSTOMTEXT_D9,
                CUSTOMTEXT_FIELDS.CUSTOMTEXT_F4, CUSTOMTEXT_FIELDS.CUSTOMTEXT_F5, CUSTOMTEXT_FIELDS.CUSTOMTEXT_F6, CUSTOMTEXT_FIELDS.CUSTOMTEXT_F7, CUSTOMTEXT_FIELDS.CUSTOMTEXT_F8,CUSTOMTEXT_FIELDS.CUSTOMTEXT_F9
            };

        #endregion
    }
}

/*
 * Reads a fixed-width host file into the PLU, extra message, ingredient, nutrition, department and
 * group tables, or a comma-separated price file into PLU prices, and then asks the configured
 * scales to load the changed records. DoImport checks the header line and loads the stored PLU
 * records into m_aPluRecords. It then routes each following line by its first character to a Read
 * method, which adds a value list to that table's record list and fills the table's field-id list
 * as it goes. Each non-empty table is then submitted. Scale commands are built in two shapes: one
 * command per record for most scales, and one tagged list command per table for the scales
 * collected in m_aNet4ScaleList. GetScaleList has to fill both scale id lists before anything is
 * sent, and the DisablePosFileOutput user property is set around the submits and erased in every
 * finally block.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Callers set m_SlpClient and m_ImportSettings before DoImport or DoImportPrice. Both entry
    /// points return InternalSoftError when m_ImportSettings is null, and they read the path to
    /// open from m_ImportSettings.m_sFilePath.
    /// </summary>
    public class HostImpZalviMex
    {
        /// <summary>
        /// One PLU number with a price and sale mode. CreateRestoreBatch writes one scale price row
        /// for each entry of m_aOldPrices, putting the price into columns 3 and 5 and the sale mode
        /// into columns 4 and 6.
        /// </summary>
        public class OldPriceInfo
        {
            public int m_nPluNo;
            public int m_nOldPrice;
            public int m_nOldSaleMode;

            public OldPriceInfo(int nPluNo, int nOldPrice, int nOldSaleMode)
            {
                m_nPluNo = nPluNo;
                m_nOldPrice = nOldPrice;
                m_nOldSaleMode = nOldSaleMode;
            }
        }

        /// <summary>
        /// Holds the message of the last exception caught by DoImport or DoImportPrice, so callers
        /// can show more than the returned SlpErrCode.
        /// </summary>
        public String m_sErrorMsg = "";
        public SlpClient m_SlpClient;
        public SlpSetupImport m_ImportSettings;
        /// <summary>
        /// Position of the value in an imported PLU value list that ReadPluNameRecord and
        /// GetDeptForPlu treat as the department. ReadPluRecord sets it to 1 because field 71 is
        /// always the second value it adds, right after the PLU number. The field is static, so
        /// every instance shares it.
        /// </summary>
        private static int m_nDeptIdx = 1;
        /// <summary>
        /// Scale font ids for each description line of m_nOldPlu, in the order their markers appear
        /// in the stored description. SaveOldPluInfo fills it and ReadPluNameRecord reads it by
        /// line number.
        /// </summary>
        private ArrayList m_aLineFonts = new ArrayList();
        /// <summary>
        /// Existing PLU records loaded by GetAllRecords in DoImport with fields 0, 62, 2 and 94.
        /// SaveOldPluInfo reads indexes 0 to 3 of each loaded list.
        /// </summary>
        private ArrayList m_aPluRecords;
        /// <summary>
        /// PLU number that m_aLineFonts belongs to. It changes only when SaveOldPluInfo finds a
        /// stored record, so ReadPluNameRecord compares against it before using any stored font.
        /// </summary>
        private int m_nOldPlu;
        private int m_nOldPrice;
        private int m_nOldSaleMode;
        /// <summary>
        /// Set from the header line by SetUpdateCurrentPrice. ReadPluRecord fills field 62 from the
        /// file only when this is true; otherwise it stores null for that field.
        /// </summary>
        private bool m_bUpdateCurrentPrice;
        private ArrayList m_aOldPrices = new ArrayList();
        /// <summary>
        /// Ids of enabled scales whose model is one of the five listed in GetScaleList. These
        /// scales are sent the tagged list commands.
        /// </summary>
        private ArrayList m_aNet4ScaleList = new ArrayList();
        /// <summary>
        /// Ids of every other enabled scale. These scales are sent one command per record.
        /// </summary>
        private ArrayList m_aOtherScaleList = new ArrayList();

        public HostImpZalviMex()
        {

        }
        
        /// <summary>
        /// Sorts each enabled scale definition into one of two id lists by model; disabled scales
        /// go into neither. For example, an enabled scale of model NET2404 goes to
        /// m_aNet4ScaleList, and any model not in the five-way test goes to m_aOtherScaleList. Both
        /// entry points call this before they open the file.
        /// </summary>
        private void GetScaleList()
        {
            for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scaleDef = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
                if (scaleDef.m_bIsEnabled)
                {
                    if (scaleDef.m_nModel == SlpScaleModel.NET2501 || scaleDef.m_nModel == SlpScaleModel.NET2501_1224 ||
                        scaleDef.m_nModel == SlpScaleModel.NET2504 || scaleDef.m_nModel == SlpScaleModel.NET2504_1224 ||
                        scaleDef.m_nModel == SlpScaleModel.NET2404)
                    {
                        m_aNet4ScaleList.Add(scaleDef.m_nId);
                    }
                    else
                    {
                        m_aOtherScaleList.Add(scaleDef.m_nId);
                    }
                }
            }
        }
       
        //  File record processing functions.

        private int ReadNumericVal(char[] aChars, int nOffset, int nLength)
        {
            bool bIsOk;
            // The slice runs from nOffset for nLength chars, and String2Int is called with 0 as
            // its second argument. Unlike ReadVal, a failed parse throws. In DoImport that
            // exception reaches the catch while nErrCode is still OK, so the import ends with
            // InternalSoftError.
            int nVal = SlpConvert.String2Int(new String(aChars, nOffset, nLength), 0, out bIsOk);
            if (!bIsOk)
            {
                throw new Exception(String.Format("Invalid data in import field"));
            }
            return nVal;
        }

        /// <summary>
        /// Appends one parsed value to aRecValues, or null when the text does not parse, and
        /// returns the value or 0. A field id is added only while aFieldIds is shorter than
        /// aRecValues, so the first record built fixes the id list. Every later record must add its
        /// values in the same order, because they are matched to ids by position. For example, the
        /// first P line grows the ids to 0, 71, 72 and so on, and the second P line adds none.
        /// </summary>
        private int ReadVal(char[] aChars, ref ArrayList aFieldIds, ref ArrayList aRecValues, int nFieldId, int nOffset, int nLength)
        {
            bool bIsOk;
            int nVal = SlpConvert.String2Int(new String(aChars, nOffset, nLength), 0, out bIsOk);
            if (bIsOk)
            {
                aRecValues.Add(nVal);
            }
            else
            {
                aRecValues.Add(null);
                nVal = 0;
            }
            if (aFieldIds.Count < aRecValues.Count)
            {
                aFieldIds.Add(nFieldId);
            }
            return nVal;
        }

        /// <summary>
        /// Same positional rule as ReadVal, but stores a computed integer without parsing. It adds
        /// a field id only while the record is the first one to reach this position.
        /// </summary>
        private void SetVal(ref ArrayList aFieldIds, ref ArrayList aRecValues, int nFieldId, int nValue)
        {
            aRecValues.Add(nValue);
            if (aFieldIds.Count < aRecValues.Count)
            {
                aFieldIds.Add(nFieldId);
            }
        }

        /// <summary>
        /// String overload of SetVal. Description texts and raw text fields go through here so they
        /// keep their string type in the record.
        /// </summary>
        private void SetVal(ref ArrayList aFieldIds, ref ArrayList aRecValues, int nFieldId, string sValue)
        {
            aRecValues.Add(sValue);
            if (aFieldIds.Count < aRecValues.Count)
            {
                aFieldIds.Add(nFieldId);
            }
        }

        /// <summary>
        /// Stores null for a field so its position in the record, and in the shared id list, is
        /// still taken. This keeps later values lined up with their ids.
        /// </summary>
        private void SetMissingVal(ref ArrayList aFieldIds, ref ArrayList aRecValues, int nFieldId)
        {
            aRecValues.Add(null);
            if (aFieldIds.Count < aRecValues.Count)
            {
                aFieldIds.Add(nFieldId);
            }
        }

        //  This methods initialises the stored PLU information.
        private void SaveOldPluInfo(int nPluNo)
        {
            // Linear search over the stored PLU records. Index 0 goes through Convert.ToInt32
            // rather than a direct unbox, so it compares correctly whatever numeric type
            // GetAllRecords returned.
            foreach (ArrayList aRecData in m_aPluRecords)
            {
                if (Convert.ToInt32(aRecData[0]) == nPluNo)
                {
                    // Only a matching stored PLU updates this state. For a PLU that is not yet
                    // stored, m_nOldPlu keeps the previous number, and the equality test in
                    // ReadPluNameRecord stops those fonts being used for the new PLU.
                    m_nOldPlu = nPluNo;
                    // The list is cleared before it is refilled so fonts from the previous PLU
                    // cannot shift the line numbering.
                    m_aLineFonts.Clear();
                    m_nOldPrice = (int)aRecData[1];
                    // The cast unboxes index 2 as a Byte, so the loaded sale mode value must be a
                    // boxed byte; any other boxed type throws InvalidCastException.
                    m_nOldSaleMode = (Byte)aRecData[2];
                    if (aRecData[3] is string)
                    {
                        char[] Name = ((string)aRecData[3]).ToCharArray();
                        for (int j = 0; j < Name.Length; j++)
                        {
                            // Looks for a control char whose value is 13 and that has another
                            // control char four positions later. The value of that second char
                            // selects the font through FindAc4000Font, and its id is appended. The
                            // j += 7 plus the loop's own increment moves past eight chars of
                            // marker, so the next scan starts after it.
                            if (SlpDescTextUtils.IsControlChar(Name, j) && SlpDescTextUtils.ControlCharValue(Name, j) == 13 && SlpDescTextUtils.IsControlChar(Name, j + 4))
                            {
                                int nFontVal = SlpDescTextUtils.ControlCharValue(Name, j + 4);
                                SlpScaleFont scaleFont = SlpApp.theApp.theSetup.m_ScaleFontSettings.FindAc4000Font(nFontVal);
                                m_aLineFonts.Add(scaleFont.m_nId);
                                j += 7;
                            }
                        }
                    }
                    return;
                }
            }
        }
        
        /// <summary>
        /// Parses one 'P' line into a new PLU value list. Lines under 107 chars return
        /// TextFormatError, which ends the read loop in DoImport. A PLU number of zero or less
        /// skips the line and returns OK. SaveOldPluInfo runs before the other fields are read, so
        /// the name lines that follow can reuse the stored fonts.
        /// </summary>
        private SlpErrCode ReadPluRecord(char[] aChars, ref ArrayList aPluFieldIds, ref ArrayList aPluRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            if (aChars.Length < 107)
            {
                return SlpErrCode.TextFormatError;
            }
            ArrayList aRecValues = new ArrayList();
            // The PLU number comes from the six chars at offset 1. If they do not parse, ReadVal
            // stores null and the (int) unbox on the next line throws, which ends the import
            // through the catch in DoImport.
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 0, 1, 6);
            int nPluNo = (int)aRecValues[0];
            if (nPluNo <= 0)
            {
                return nErrCode;
            }
            SaveOldPluInfo(nPluNo);
            // Field 71 becomes index 1 of every PLU value list, which is the position m_nDeptIdx
            // points at.
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 71, 25, 3);
            m_nDeptIdx = 1;
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 72, 28, 3);
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 2, 35, 4);
            // Any parsed value above 1 for field 2 is stored as 0. For example, "0003" gives 3 and
            // is stored as 0, while "0001" stays 1. A null from a failed parse makes this unbox
            // throw.
            if ((int)aRecValues[aRecValues.Count - 1] > 1)
            {
                aRecValues[aRecValues.Count - 1] = 0;
            }
            // Field 42 is always stored as 1 for imported PLUs.
            SetVal(ref aPluFieldIds, ref aRecValues, 42, 1);
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 65, 43, 6);
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 44, 59, 3);
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 56, 62, 3);
            // Flag chars 65 and 67 give field 4: both set gives 4, only 65 set gives 2, only 67
            // set gives 3, and both '0' leaves 1. Any char other than '0' counts as set.
            int nPriceType = 1;
            if (aChars[65] != '0' && aChars[67] != '0')
            {
                nPriceType = 4;
            }
            else if (aChars[65] != '0' && aChars[67] == '0')
            {
                nPriceType = 2;
            }
            else if (aChars[65] == '0' && aChars[67] != '0')
            {
                nPriceType = 3;
            }
            SetVal(ref aPluFieldIds, ref aRecValues, 4, nPriceType);

            // nPriceType is reused here. Char 66 gives 1 for field 18 when it is anything but '0',
            // and 0 otherwise.
            if (aChars[66] != '0')
            {
                nPriceType = 1;
            }
            else
            {
                nPriceType = 0;
            }
            SetVal(ref aPluFieldIds, ref aRecValues, 18, nPriceType);

            int nCtrlFlags = 0;
            if (aChars[69] == 'T')
            {
                nCtrlFlags = SlpApp.PluTable.ChangeControlFlag(nCtrlFlags, SlpApp.PluCtrlFlagIdx.CF_IDX_USE_THRESHOLDS, true);
            }
            else
            {
                nCtrlFlags = SlpApp.PluTable.ChangeControlFlag(nCtrlFlags, SlpApp.PluCtrlFlagIdx.CF_IDX_USE_THRESHOLDS, false);
            }
            // The two digits at offset 70 go to field 75, and the same number is copied to field
            // 84. When they do not parse, field 75 gets null and field 84 gets 0.
            int nDecimalPlaces = ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 75, 70, 2);
            SetVal(ref aPluFieldIds, ref aRecValues, 84, nDecimalPlaces);
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 66, 80, 6);
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 47, 86, 2);
            // The five chars at offset 88 are stored unchanged as text for field 92, with no
            // numeric check.
            String sSellByDate = new String(aChars, 88, 5);
            SetVal(ref aPluFieldIds, ref aRecValues, 92, sSellByDate);
            ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 43, 98, 3);
            // Field 62 takes the six digits at offset 101 only when the header asked for a price
            // update. Non-numeric digits throw here, and a price of zero or less is stored as
            // null. For example, "000250" stores 250 and "000000" stores null.
            if (m_bUpdateCurrentPrice)
            {
                int nPrice = ReadNumericVal(aChars, 101, 6);
                if (nPrice > 0)
                {
                    SetVal(ref aPluFieldIds, ref aRecValues, 62, nPrice);
                }
                else
                {
                    SetMissingVal(ref aPluFieldIds, ref aRecValues, 62);
                }
            }
            else
            {
                SetMissingVal(ref aPluFieldIds, ref aRecValues, 62);
            }
            // Lines of at least 110 chars carry field 77 in the four chars at offset 108. Shorter
            // lines store 0 for it.
            if (aChars.Length >= 110)
            {
                if (aChars[107] == 'T')
                {
                    nCtrlFlags = SlpApp.PluTable.ChangeControlFlag(nCtrlFlags, SlpApp.PluCtrlFlagIdx.CF_IDX_USE_TARE_FILE, false);
                }
                else
                {
                    nCtrlFlags = SlpApp.PluTable.ChangeControlFlag(nCtrlFlags, SlpApp.PluCtrlFlagIdx.CF_IDX_USE_TARE_FILE, true);
                }
                ReadVal(aChars, ref aPluFieldIds, ref aRecValues, 77, 108, 4);
            }
            else
            {
                SetVal(ref aPluFieldIds, ref aRecValues, 77, 0);
            }

            // Fields 68 and 41 take null placeholders. ReadNutritionRecords later finds field 41
            // by its position in the id list and sets it to 1 when a V line exists for the PLU.
            SetMissingVal(ref aPluFieldIds, ref aRecValues, 68);
            SetMissingVal(ref aPluFieldIds, ref aRecValues, 41);

            // The description, field 94, must be the last value in the list, because
            // ReadPluNameRecord reads and replaces it at Count - 1. It starts as an empty
            // description built with the default PLU font and the default description width.
            int nDefaultFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, -1);
            int nDefaultDescWidth = SlpClient.m_Setup.m_LabelSizeSettings.m_nDefaultDescWidth;
            string sDescText = SlpDescTextUtils.AppendDescLine("", "", nDefaultFont, null, nDefaultDescWidth);
            SetVal(ref aPluFieldIds, ref aRecValues, 94, sDescText);

            aPluRecords.Add(aRecValues);
            return nErrCode;
        }

        /// <summary>
        /// Joins the text of every line already in the description and appends the new text. It
        /// then rebuilds the whole description as one text in the default font at the default label
        /// width for this PLU and department, and lets AppendDescLine break it into lines. For
        /// example, lines "FRESH" and "BEEF" plus new text "MINCE" give "FRESH BEEF MINCE": a space
        /// is added after each line unless the joined text already ends in one.
        /// </summary>
        private String DoWordWrap(int nPluNo, int nDept, string sDescText, string sNewText)
        {
            char[] DescText = sDescText.ToCharArray();
            int nOffset = 0;
            string sLongText = "";
            while (nOffset < DescText.Length)
            {
                sLongText += SlpDescTextUtils.GetNextLineText(DescText, ref nOffset);
                if (sLongText.Length > 0 && sLongText[sLongText.Length - 1] != ' ')
                {
                    sLongText += " ";
                }
            }
            sLongText += sNewText;

            int nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, -1);
            bool[] aIsNewLine = { true };
            int nDefaultWidth = SlpApp.theApp.theSetup.m_LabelSizeSettings.GetDefaultLabelWidth(nPluNo, nDept);
            string sNewDescText = SlpDescTextUtils.AppendDescLine("", sLongText, nFont, aIsNewLine, nDefaultWidth);
            return sNewDescText;
        }

        /// <summary>
        /// Applies one 'N' line to the last P record read for the same PLU. The PLU number is at
        /// offset 1 (six chars), the line number at offset 7 (two chars) and the text from offset
        /// 13. Lines under 14 chars, a PLU of zero or less, and a PLU with no P record before it
        /// are all ignored and return OK.
        /// </summary>
        private SlpErrCode ReadPluNameRecord(char[] aChars, ref ArrayList aPluFieldIds, ref ArrayList aPluRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            if (aChars.Length < 14)
            {
                return SlpErrCode.OK;
            }
            int nPluNo = ReadNumericVal(aChars, 1, 6);
            if (nPluNo <= 0)
            {
                return nErrCode;
            }

            int nLineNo = ReadNumericVal(aChars, 7, 2);

            int nFont;
            if (nPluNo == m_nOldPlu && 0 < nLineNo && nLineNo <= m_aLineFonts.Count)
            {
                nFont = (int)m_aLineFonts[nLineNo - 1];
            }
            else if (0 < nLineNo)
            {
                nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, nLineNo - 1, -1);
            }
            else
            {
                nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, -1);
            }

            ArrayList aRecValues = null;
            bool bFoundMatching = false;
            // Searches from the end so the most recent P record for a PLU gets the text when the
            // file repeats a PLU.
            for (int i = aPluRecords.Count - 1; !bFoundMatching && i >= 0; i--)
            {
                aRecValues = (ArrayList)aPluRecords[i];
                if ((int)aRecValues[0] == nPluNo)
                {
                    bFoundMatching = true;
                }
            }
            if (!bFoundMatching)
            {
                return nErrCode;
            }

            // Converts the 1-based file line number to a 0-based index. A line number of 0 stays
            // 0.
            if (nLineNo > 0)
            {
                nLineNo--;
            }

            int nDeptNo = 0;
            if (m_nDeptIdx < aRecValues.Count)
            {
                nDeptNo = (int)aRecValues[m_nDeptIdx];
            }
            string sDescText = (string)aRecValues[aRecValues.Count - 1];
            bool[] aIsNewLine = { true };
            int nLen = aChars.Length;
            // Trailing spaces are cut back, but never into the first 13 chars. If nothing but
            // spaces follows offset 13, the description is left as it is.
            while (nLen > 13 && aChars[nLen - 1] == ' ')
                nLen--;
            if (nLen > 13)
            {
                String sLineText = new String(aChars, 13, nLen - 13);
                sLineText = sLineText.Trim();
                if (nLineNo <= 1)
                {
                    aRecValues[aRecValues.Count - 1] = SlpDescTextUtils.CopyDescLine(SlpDataTableId.PLU, sDescText, sLineText, nFont, aIsNewLine, nLineNo);
                }
                else
                {
                    aRecValues[aRecValues.Count - 1] = DoWordWrap(nPluNo, nDeptNo, sDescText, sLineText);
                }
            }
            return nErrCode;
        }

        /// <summary>
        /// Builds ingredient text from 'I' lines, which hold the PLU at offset 1 (six chars), the
        /// line number at offset 7 (two chars) and text from offset 13. The record is found from
        /// the end by PLU number, or created with fields 0, 1 and 4 in that order. The label number
        /// stored in field 1 here uses department -1, and ConvertIngredRecords replaces it once the
        /// department is known.
        /// </summary>
        private SlpErrCode ReadIngredRecord(char[] aChars, ref ArrayList aMsgFieldIds, ref ArrayList aIngredRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            if (aChars.Length < 14)
            {
                return SlpErrCode.OK;
            }
            int nPluNo = ReadNumericVal(aChars, 1, 6);
            int nLineNo = ReadNumericVal(aChars, 7, 2);

            ArrayList aRecValues = null;
            bool bFoundMatching = false;
            for (int i = aIngredRecords.Count - 1; !bFoundMatching && i >= 0; i--)
            {
                aRecValues = (ArrayList)aIngredRecords[i];
                if ((int)aRecValues[0] == nPluNo)
                {
                    bFoundMatching = true;
                }
            }
            if (!bFoundMatching)
            {
                aRecValues = new ArrayList();
                SlpLabelSize labelSize = SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelSize(nPluNo, -1);
                SetVal(ref aMsgFieldIds, ref aRecValues, 0, nPluNo);
                SetVal(ref aMsgFieldIds, ref aRecValues, 1, labelSize.m_nLabelNo);
                SetVal(ref aMsgFieldIds, ref aRecValues, 4, "");
                aIngredRecords.Add(aRecValues);
            }

            string sIngredText = (string)aRecValues[aRecValues.Count - 1];
            int nLen = aChars.Length;
            while (nLen > 13 && aChars[nLen - 1] == ' ')
                nLen--;
            if (nLen > 13)
            {
                if (nLineNo == 1)
                {
                    aRecValues[aRecValues.Count - 1] = new String(aChars, 13, nLen - 13);
                }
                else
                {
                    aRecValues[aRecValues.Count - 1] = sIngredText + new string(aChars, 13, nLen - 13);
                }
            }
            return nErrCode;
        }
        
        /// <summary>
        /// Reads an 'M' line of at least 155 chars, with the message number in the four chars at
        /// offset 151 and the text in the first 100 chars after the type char. Shorter lines are
        /// ignored with OK. This search runs from the start of the list, so it finds the first
        /// record with the number and reuses it.
        /// </summary>
        private SlpErrCode ReadExMsgRecords(char[] aChars, ref ArrayList aMsgFieldIds, ref ArrayList aMsgRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            if (aChars.Length < 155)
            {
                return SlpErrCode.OK;
            }

            int nMsgNo = ReadNumericVal(aChars, 151, 4);
            ArrayList aRecValues = null;
            bool bFoundMatching = false;
            for (int i = 0; i < aMsgRecords.Count && !bFoundMatching; i++)
            {
                aRecValues = (ArrayList)aMsgRecords[i];
                if ((int)aRecValues[0] == nMsgNo)
                {
                    bFoundMatching = true;
                }
            }
            if (!bFoundMatching)
            {
                aRecValues = new ArrayList();
                SetVal(ref aMsgFieldIds, ref aRecValues, 0, nMsgNo);
                SetVal(ref aMsgFieldIds, ref aRecValues, 4, "");
                aMsgRecords.Add(aRecValues);
            }

            // nLen ends one past the last non-space char within offsets 1 to 100. For example,
            // text "ABC" at offsets 1 to 3 followed by spaces gives nLen 4 and a 3-char text. An
            // all-space text leaves nLen 1 and yields an empty string.
            int nLen = 1;
            for (var i = 1; i < 101 && i < aChars.Length; i++)
            {
                if (aChars[i] != ' ')
                {
                    nLen = i+1;
                }
            }

            int nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.ExtraMsg1, 0, 0);
            int nDefaultDescWidth = SlpClient.m_Setup.m_LabelSizeSettings.m_nDefaultDescWidth;
            String sLineText = new String(aChars, 1, nLen-1);
            // Index 1 holds the field 4 text and is replaced, not appended, so when several M
            // lines share a number only the last one's text is kept.
            aRecValues[1] = SlpDescTextUtils.AppendDescLine("", sLineText, nFont, null, nDefaultDescWidth);
            
            return nErrCode;
        }

        /// <summary>
        /// Each 'D' line of at least 9 chars adds a new department record, with no check for
        /// repeats. The number comes from the three chars at offset 1 and the name from offset 8
        /// with trailing spaces removed. For example, "D012    BAKERY  " gives department 12 named
        /// "BAKERY", formatted as one description line at the default width.
        /// </summary>
        private SlpErrCode ReadDeptRecord(char[] aChars, ref ArrayList aDeptFieldIds, ref ArrayList aDeptRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            if (aChars.Length < 9)
            {
                return SlpErrCode.OK;
            }
            int nDeptNo = ReadNumericVal(aChars, 1, 3);
            ArrayList aRecValues = new ArrayList();
            SetVal(ref aDeptFieldIds, ref aRecValues, 0, nDeptNo);
            int nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.DeptName, 0, 0);

            int nDefaultDescWidth = SlpClient.m_Setup.m_LabelSizeSettings.m_nDefaultDescWidth;
            int nLen = aChars.Length;
            while (nLen > 8 && aChars[nLen - 1] == ' ')
                nLen--;
            String sLineText = new String(aChars, 8, nLen - 8);
            SetVal(ref aDeptFieldIds, ref aRecValues, 4, SlpDescTextUtils.AppendDescLine("", sLineText, nFont, null, nDefaultDescWidth));

            aDeptRecords.Add(aRecValues);
            return nErrCode;
        }

        /// <summary>
        /// Each 'S' line of at least 5 chars adds a new GroupName record. The number comes from the
        /// three chars at offset 1, and the name from offset 20 onward with trailing spaces
        /// removed, formatted in the default GroupName font.
        /// </summary>
        private SlpErrCode ReadSubDeptRecord(char[] aChars, ref ArrayList aSubDeptFieldIds, ref ArrayList aSubDeptRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            if (aChars.Length < 5)
            {
                return SlpErrCode.OK;
            }
            int nSubDeptNo = ReadNumericVal(aChars, 1, 3);
            ArrayList aRecValues = new ArrayList();
            SetVal(ref aSubDeptFieldIds, ref aRecValues, 0, nSubDeptNo);
            int nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.GroupName, 0, 0);

            int nDefaultDescWidth = SlpClient.m_Setup.m_LabelSizeSettings.m_nDefaultDescWidth;
            int nLen = aChars.Length;
            while (nLen > 4 && aChars[nLen - 1] == ' ')
                nLen--;
            String sLineText = new String(aChars, 20, nLen - 20);
            SetVal(ref aSubDeptFieldIds, ref aRecValues, 4, SlpDescTextUtils.AppendDescLine("", sLineText, nFont, null, nDefaultDescWidth));

            aSubDeptRecords.Add(aRecValues);
            return nErrCode;
        }

        /// <summary>
        /// Handles a 'V' line of at least 23 chars: the PLU at offset 1, a nutrient selector in the
        /// two chars at offset 11, one value from offset 13 and a second from offset 23. It also
        /// sets field 41 to 1 on the last P record for the PLU. It keeps one nutrition record per
        /// PLU, which is created the first time with every slot filled so the positional id list is
        /// complete.
        /// </summary>
        private SlpErrCode ReadNutritionRecords(char[] aChars, ref ArrayList aNutrFieldIds, ref ArrayList aNutrRecords,
                                                        /* Plu fields for NP.   */ ref ArrayList aPluFieldIds, ref ArrayList aPluRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            // Indexed by nutrient selector; entries 5 to 13 add to the base ids 9, 29, 49 and 69.
            // For example, selector 5 has offset 12 and gives fields 21, 41, 61 and 81. Entries 0
            // to 4 are never read by the creation loop.
            int[] nNutrFieldOffsets = { 0, 0, 0, 0, 0, 12, 6, 0, 1, 4, 7, 3, 13, 14 };

            if (aChars.Length < 23)
            {
                return SlpErrCode.OK;
            }
            int nPluNo = ReadNumericVal(aChars, 1, 6);
            ArrayList aPluRecData = null;
            bool bFoundMatching = false;
            for (int i = aPluRecords.Count - 1; !bFoundMatching && i >= 0; i--)
            {
                aPluRecData = (ArrayList)aPluRecords[i];
                if ((int)aPluRecData[0] == nPluNo)
                {
                    bFoundMatching = true;
                }
            }
            if (bFoundMatching)
            {
                // The position of field 41 is looked up in the shared id list instead of being
                // assumed, because it depends on how many values the first P record added before
                // it.
                int nFieldIdx = aPluFieldIds.IndexOf(41);
                if (nFieldIdx >= 0 && nFieldIdx < aPluRecData.Count)
                {
                    aPluRecData[nFieldIdx] = 1;
                }
            }
            
            ArrayList aNutrRecord = null;
            bFoundMatching = false;
            for (int i = aNutrRecords.Count - 1; !bFoundMatching && i >= 0; i--)
            {
                aNutrRecord = (ArrayList)aNutrRecords[i];
                if ((int)aNutrRecord[0] == nPluNo)
                {
                    bFoundMatching = true;
                }
            }
            if (!bFoundMatching)
            {
                // New records hold the PLU at index 0, field 2 at index 1, field 1 at index 2, and
                // fields 7 and 8 at indexes 3 and 4. Then come four values per selector 5 to 13:
                // two strings followed by two integers, starting at index 5.
                aNutrRecord = new ArrayList();
                SetVal(ref aNutrFieldIds, ref aNutrRecord, 0, nPluNo);
                aNutrRecords.Add(aNutrRecord);
                SetVal(ref aNutrFieldIds, ref aNutrRecord, 2, "");
                SetVal(ref aNutrFieldIds, ref aNutrRecord, 1, "");
                SetVal(ref aNutrFieldIds, ref aNutrRecord, 7, "");
                SetVal(ref aNutrFieldIds, ref aNutrRecord, 8, "");
                for (int i = 5; i <= 13; i++)
                {
                    SetVal(ref aNutrFieldIds, ref aNutrRecord, 9 + nNutrFieldOffsets[i], "");
                    SetVal(ref aNutrFieldIds, ref aNutrRecord, 29 + nNutrFieldOffsets[i], "");
                    SetVal(ref aNutrFieldIds, ref aNutrRecord, 49 + nNutrFieldOffsets[i], 0);
                    SetVal(ref aNutrFieldIds, ref aNutrRecord, 69 + nNutrFieldOffsets[i], 0);
                }
            }

            int nNutrValue = ReadNumericVal(aChars, 11, 2);
            // Selector 2 fills index 1 with up to 3 non-space chars from offset 13 and index 2
            // with up to 4 from offset 23. An empty value leaves the earlier text in place.
            if (nNutrValue == 2)
            {
                int i = 0;
                for (; 13 + i < aChars.Length && aChars[13 + i] != ' ' && i < 3; i++)
                    ;
                if (i > 0)
                {
                    aNutrRecord[1] = new String(aChars, 13, i);
                }
                i = 0;
                for (; 23 + i < aChars.Length && aChars[23 + i] != ' ' && i < 4; i++)
                    ;
                if (i > 0)
                {
                    aNutrRecord[2] = new String(aChars, 23, i);
                }
            }
            else if (5 <= nNutrValue && nNutrValue <= 13)
            {
                // Each selector owns four slots from 5 + (selector - 5) * 4. For example, selector
                // 7 owns indexes 13 to 16: the two texts at 13 and 14 and the two unit codes at 15
                // and 16.
                int nOffset = 5 + (nNutrValue - 5) * 4;
                int i = 0;
                for (; 13 + i < aChars.Length && aChars[13 + i] != ' ' && i < 8; i++)
                    ;
                aNutrRecord[nOffset] = new string(aChars, 13, i);
                // The value scan stops at the first space or after 8 chars. The extra increment
                // moves past that stop char to the unit: "mg" gives 0, "g" gives 1, and anything
                // else gives 0. For example, "12.5 g" reads "12.5", and the unit test finds 'g' at
                // offset 18, giving 1.
                i++;
                if (14 + i < aChars.Length && aChars[13 + i] == 'm' && aChars[14 + i] == 'g')
                {
                    aNutrRecord[nOffset + 2] = 0;
                }
                else if (13 + i < aChars.Length && aChars[13 + i] == 'g')
                {
                    aNutrRecord[nOffset + 2] = 1;
                }
                else
                {
                    aNutrRecord[nOffset + 2] = 0;
                }
                i = 0;
                for (; 23 + i < aChars.Length && aChars[23 + i] != ' ' && i < 8; i++)
                    ;
                aNutrRecord[nOffset + 1] = new string(aChars, 23, i);
                i++;
                if (24 + i < aChars.Length && aChars[23 + i] == 'm' && aChars[24 + i] == 'g')
                {
                    aNutrRecord[nOffset + 3] = 0;
                }
                else if (23 + i < aChars.Length && aChars[23 + i] == 'g')
                {
                    aNutrRecord[nOffset + 3] = 1;
                }
                else
                {
                    aNutrRecord[nOffset + 3] = 0;
                }
                // Only selector 12 (offset 13) puts the text from offsets 33 to 47 into index 3,
                // and only selector 13 (offset 14) puts it into index 4. In both cases trailing
                // spaces are cut, and text that is all spaces is skipped.
                if (nNutrFieldOffsets[nNutrValue] == 13 && aChars.Length > 33)
                {
                    int nLen = 33;
                    for (i = 33; i < 48 && i < aChars.Length; i++)
                    {
                        if (aChars[i] != ' ')
                        {
                            nLen = i + 1;
                        }
                    }
                    if (nLen > 33)
                    {
                        aNutrRecord[3] = new string(aChars, 33, nLen - 33);
                    }
                }
                if (nNutrFieldOffsets[nNutrValue] == 14 && aChars.Length > 33)
                {
                    int nLen = 33;
                    for (i = 33; i < 48 && i < aChars.Length; i++)
                    {
                        if (aChars[i] != ' ')
                        {
                            nLen = i + 1;
                        }
                    }
                    if (nLen > 33)
                    {
                        aNutrRecord[4] = new string(aChars, 33, nLen - 33);
                    }
                }
            }

            return nErrCode;
        }
        
        /// <summary>
        /// Stores the entries of m_aOldPrices as a new batch. It returns OK straight away when the
        /// list is empty, and InternalSoftError when either table is missing or the read gives no
        /// DataTable. The batch row takes an unused record number and the table defaults, sets
        /// column 7 to 1, and names itself from a localized pattern filled with today's short date.
        /// Its price rows are written as child rows of that batch number.
        /// </summary>
        public SlpErrCode CreateRestoreBatch()
        {
            if (m_aOldPrices.Count == 0)
                return SlpErrCode.OK;

            SlpErrCode nErrCode = SlpErrCode.OK;
            SlpDbTable batchTable = m_SlpClient.GetTable(SlpDataTableId.SLP_TABLE_BATCH);
            SlpDbTable priceTable = m_SlpClient.GetTable(SlpDataTableId.SLP_TABLE_SCALE_PRICE);
            
            if (batchTable == null || priceTable == null)
            {
                return SlpErrCode.InternalSoftError;
            }

            DataTable dataTable;
            nErrCode = batchTable.Get(0, out dataTable);
            if (nErrCode != SlpErrCode.OK || dataTable == null)
            {
                if (nErrCode == SlpErrCode.OK)
                {
                    nErrCode = SlpErrCode.InternalSoftError;
                }
                return nErrCode;
            }
            DataRow dtrow = dataTable.NewRow();
            long nBatchNo = m_SlpClient.GetUnusedRecordNo(SlpDataTableId.SLP_TABLE_BATCH);
            batchTable.SetDefaults(dtrow, nBatchNo);
            batchTable.SetValue(dtrow, 7, 1);
            string sBatchName = String.Format(ResourceManage.GetString("TitleRestoreBatchName"), DateTime.Now.ToShortDateString());
            batchTable.SetValue(dtrow, 1, sBatchName);
            dataTable.Rows.Add(dtrow);
            batchTable.Update(dataTable);

            // The batch row has to be stored first: the price rows are fetched and written as
            // children of nBatchNo, so they rely on the batch that the Update call just added.
            nErrCode = priceTable.GetChildRows(nBatchNo, out dataTable);
            if (nErrCode != SlpErrCode.OK || dataTable == null)
            {
                if (nErrCode == SlpErrCode.OK)
                {
                    nErrCode = SlpErrCode.InternalSoftError;
                }
                return nErrCode;
            }
            foreach (OldPriceInfo priceInfo in m_aOldPrices)
            {
                dtrow = dataTable.NewRow();
                priceTable.SetDefaults(dtrow, nBatchNo);
                priceTable.SetValue(dtrow, 1, priceInfo.m_nPluNo);
                priceTable.SetValue(dtrow, 3, priceInfo.m_nOldPrice);
                priceTable.SetValue(dtrow, 5, priceInfo.m_nOldPrice);
                priceTable.SetValue(dtrow, 4, priceInfo.m_nOldSaleMode);
                priceTable.SetValue(dtrow, 6, priceInfo.m_nOldSaleMode);
                dataTable.Rows.Add(dtrow);
            }
            nErrCode = priceTable.UpdateChildRows(nBatchNo, dataTable);

            return nErrCode;
        }
        
        /// <summary>
        /// Returns the department for a PLU. It takes the first imported P record with that number,
        /// searching from the start of the list, and reads its value at m_nDeptIdx. Failing that it
        /// uses the client's PLU summary, and it returns -1 when neither has the PLU.
        /// </summary>
        private int GetDeptForPlu(ArrayList aPluRecords, int nPluNo)
        {
            foreach (ArrayList aPluRecord in aPluRecords)
            {
                if (nPluNo == (int)aPluRecord[0] && m_nDeptIdx < aPluRecord.Count)
                {
                    return (int)aPluRecord[m_nDeptIdx];
                }
            }
            SlpApp.PluSummary pluSummary = m_SlpClient.GetPluSummary(nPluNo);
            if (pluSummary != null)
            {
                return pluSummary.m_nDeptCode;
            }
            return -1;
        }
        
        //  Performs post-processing steps on the ingredient records.
        //  Line texts need to be converted to multi-line descriptions
        //  using suitable label & text properties.
        private void ConvertIngredRecords(ref ArrayList aIngredRecords, ArrayList aPluRecords)
        {
            // Has to run after every line is read, because the department a record needs can come
            // from a P line anywhere in the file. The raw joined ingredient text is wrapped at the
            // description width of the label chosen for that PLU and department. The label number
            // at Count - 2 (field 1) is replaced with the one from that label.
            int nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.Ingredients, 0, 0);
            foreach (ArrayList aIngredRecord in aIngredRecords)
            {
                int nDeptNo = GetDeptForPlu(aPluRecords, (int)aIngredRecord[0]);
                SlpLabelSize labelSize = SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelSize((int)aIngredRecord[0], nDeptNo);
                string sOldDescText = (string)aIngredRecord[aIngredRecord.Count - 1];
                aIngredRecord[aIngredRecord.Count - 1] = SlpDescTextUtils.AppendDescLine("", sOldDescText, nFont, null, labelSize.m_nDescWidth);
                aIngredRecord[aIngredRecord.Count - 2] = labelSize.m_nLabelNo;
            }
        }

        /// <summary>
        /// Splits a line at commas into start offsets and lengths, and returns false only for an
        /// empty line. For example, "12,,5" gives starts 0, 3 and 4 with lengths 2, 0 and 1, and a
        /// trailing comma in "123," gives start 0 with length 3 and no empty last field.
        /// </summary>
        private bool ParseLine(char[] aChars, out ArrayList aFieldIdxs, out ArrayList aFieldLens)
        {
            aFieldIdxs = new ArrayList();
            aFieldLens = new ArrayList();
            if (aChars.Length == 0)
            {
                return false;
            }
            char Quote = ',';
            aFieldIdxs.Add(0);
            int i, nOldOffset = 0;
            for (i = 0; i < aChars.Length; i++)
            {
                if (aChars[i] == Quote)
                {
                    // End of field
                    aFieldLens.Add(i - nOldOffset);
                    if (i + 1 < aChars.Length)
                    {
                        // Start of next field
                        aFieldIdxs.Add(i + 1);
                        nOldOffset = i + 1;
                    }
                }
            }
            // The last field has no closing comma. Its length is added here, unless a trailing
            // comma already closed it and no new start was added.
            if (aFieldLens.Count < aFieldIdxs.Count)
            {
                aFieldLens.Add(i - nOldOffset);
            }
            return true;
        }
        
        /// <summary>
        /// Reads one price line of at least two comma-separated fields: the PLU number and a price.
        /// Extra fields are ignored. Fewer than two fields gives TextFormatError, which ends the
        /// read loop in DoImportPrice. A non-numeric PLU throws inside the try and also becomes
        /// TextFormatError.
        /// </summary>
        private SlpErrCode ReadPriceRecord(char[] aChars, ref ArrayList aPluRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            ArrayList aFieldIdxs, aFieldLens;
            if (!ParseLine(aChars, out aFieldIdxs, out aFieldLens) || aFieldIdxs.Count < 2)
            {
                return SlpErrCode.TextFormatError;
            }
            try
            {
                bool bIsOk;
                ArrayList aRecValues = new ArrayList();
                String sField = new String(aChars, (int)aFieldIdxs[0], (int)aFieldLens[0]);
                aRecValues.Add(Convert.ToInt32(sField));

                sField = new String(aChars, (int)aFieldIdxs[1], (int)aFieldLens[1]);
                // The price is checked with String2Int using 2 as its second argument, but the
                // stored value comes from Convert.ToInt32 on the raw text. A price that fails the
                // check drops the line without an error.
                SlpConvert.String2Int(sField, 2, out bIsOk);
                if (bIsOk)
                {
                    aRecValues.Add(Convert.ToInt32(sField));
                    aPluRecords.Add(aRecValues);
                }
            }
            catch
            {
                nErrCode = SlpErrCode.TextFormatError;
            }
            return nErrCode;
        }
        
        /// <summary>
        /// Does nothing in batch mode and leaves nReqId at -1. Each changed PLU gets a per-record
        /// command: a price change when bIsCurrentPrice is true, a send otherwise. The same numbers
        /// are also gathered into one sorted, tagged command per kind with a record range of 1 to
        /// 1. The listed-model scales get the tagged commands and the others get the per-record
        /// commands. When both groups exist, the returned code and nReqId come from the second
        /// request.
        /// </summary>
        private SlpErrCode SendPricesToScales(ArrayList aModifiedRecords, bool bIsCurrentPrice, out int nReqId)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            nReqId = -1;
            if (m_SlpClient.IsBatchMode)
            {
                return nErrCode;
            }
            ArrayList aScaleCmds = new ArrayList();
            SlpScaleCmd scaleCmd;
            ArrayList aNew = new ArrayList();
            ArrayList aOld = new ArrayList();
            // The foreach unboxes each entry as long, so aModifiedRecords must hold boxed long
            // values.
            foreach (long nPluNo in aModifiedRecords)
            {
                if (bIsCurrentPrice)
                {
                    aNew.Add(nPluNo);
                    scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpPriceChange, 1, nPluNo, nPluNo);
                }
                else
                {
                    aOld.Add(nPluNo);
                    scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 1, nPluNo, nPluNo);
                }
                aScaleCmds.Add(scaleCmd);
            }
            if (aScaleCmds.Count > 0)
            {
                ArrayList newCmdlist = new ArrayList();
                if (aNew.Count > 0)
                {
                    aNew.Sort();
                    SlpScaleCmd _newCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpPriceChange, 1, (long)1, (long)1);
                    _newCmd.m_bIsSerial = false;
                    _newCmd.m_Tag = aNew;
                    newCmdlist.Add(_newCmd);
                }
                if (aOld.Count > 0)
                {
                    aOld.Sort();
                    SlpScaleCmd _oldCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, 1, (long)1, (long)1);
                    _oldCmd.m_bIsSerial = false;
                    _oldCmd.m_Tag = aOld;
                    newCmdlist.Add(_oldCmd);
                }
                if (m_aNet4ScaleList.Count > 0)
                {
                    nErrCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, newCmdlist, out nReqId);
                }
                if (m_aOtherScaleList.Count > 0)
                {
                    nErrCode = m_SlpClient.RequestScaleOp(m_aOtherScaleList, aScaleCmds, out nReqId);
                }
            }
            return nErrCode;
        }

        /// <summary>
        /// Adds a delete command for each deleted record and then a send command for each modified
        /// one, each covering a single record number, in list order. In batch mode nothing is
        /// added.
        /// </summary>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            if (m_SlpClient.IsBatchMode)
            {
                return nErrCode;
            }
            SlpScaleCmd scaleCmd;
            foreach (long nRecNo in aDeletedRecords)
            {
                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, nRecNo, nRecNo);
                aScaleCmds.Add(scaleCmd);
            }
            foreach (long nRecNo in aModifiedRecords)
            {
                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, nRecNo, nRecNo);
                aScaleCmds.Add(scaleCmd);
            }
            return nErrCode;
        }
        
        /// <summary>
        /// Builds four groups in order: table deletes, table sends, PLU sends for the modified
        /// numbers and PLU sends for the deleted numbers. Each group is kept in ascending record
        /// order by inserting every command before the first command in its own group with a higher
        /// start number. For example, deletes 7 then 3 give [3, 7]. The groups are then appended to
        /// aScaleCmds. In batch mode nothing is added.
        /// </summary>
        private SlpErrCode AddScaleNutrIngredCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            if (m_SlpClient.IsBatchMode)
            {
                return nErrCode;
            }
            ArrayList aTempCmds = new ArrayList();
            SlpScaleCmd scaleCmd, tempCmd;
            bool bInserted = false;
            int i;
            foreach (long nRecNo in aDeletedRecords)
            {
                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, nRecNo, nRecNo);
                bInserted = false;
                for (i = 0; !bInserted && i < aTempCmds.Count; i++)
                {
                    tempCmd = (SlpScaleCmd)aTempCmds[i];
                    if (nRecNo < tempCmd.m_nStartRecNo)
                    {
                        aTempCmds.Insert(i, scaleCmd);
                        bInserted = true;
                    }
                }
                if (!bInserted)
                {
                    aTempCmds.Add(scaleCmd);
                }
            }
            // nOffset marks where the current group starts, so the insertion search never moves a
            // command into an earlier group.
            int nOffset = aTempCmds.Count;
            foreach (long nRecNo in aModifiedRecords)
            {
                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, nRecNo, nRecNo);
                bInserted = false;
                for (i = nOffset; !bInserted && i < aTempCmds.Count; i++)
                {
                    tempCmd = (SlpScaleCmd)aTempCmds[i];
                    if (nRecNo < tempCmd.m_nStartRecNo)
                    {
                        aTempCmds.Insert(i, scaleCmd);
                        bInserted = true;
                    }
                }
                if (!bInserted)
                {
                    aTempCmds.Add(scaleCmd);
                }
            }
            nOffset = aTempCmds.Count;
            foreach (long nRecNo in aModifiedRecords)
            {
                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, nRecNo, nRecNo);
                bInserted = false;
                for (i = nOffset; !bInserted && i < aTempCmds.Count; i++)
                {
                    tempCmd = (SlpScaleCmd)aTempCmds[i];
                    if (nRecNo < tempCmd.m_nStartRecNo)
                    {
                        aTempCmds.Insert(i, scaleCmd);
                        bInserted = true;
                    }
                }
                if (!bInserted)
                {
                    aTempCmds.Add(scaleCmd);
                }
            }
            nOffset = aTempCmds.Count;
            foreach (long nRecNo in aDeletedRecords)
            {
                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, nRecNo, nRecNo);
                bInserted = false;
                for (i = nOffset; !bInserted && i < aTempCmds.Count; i++)
                {
                    tempCmd = (SlpScaleCmd)aTempCmds[i];
                    if (nRecNo < tempCmd.m_nStartRecNo)
                    {
                        aTempCmds.Insert(i, scaleCmd);
                        bInserted = true;
                    }
                }
                if (!bInserted)
                {
                    aTempCmds.Add(scaleCmd);
                }
            }

            foreach (SlpScaleCmd cmd in aTempCmds)
            {
                aScaleCmds.Add(cmd);
            }
            return nErrCode;
        }
        
        /// <summary>
        /// Reads the flag from the header line. The char checked is the second one after the
        /// 18-char keyword, so "UpdateCurrentPrice=Y" or "=y" turns it on. A keyword at position 0,
        /// a missing keyword, or a line too short to hold that char leaves it off.
        /// </summary>
        public void SetUpdateCurrentPrice(String sLine)
        {
            int nOffset = sLine.IndexOf("UpdateCurrentPrice");
            if (nOffset > 0 && nOffset + 19 < sLine.Length)
            {
                m_bUpdateCurrentPrice = (sLine[nOffset + 19] == 'Y' || sLine[nOffset + 19] == 'y');
            }
            else
            {
                m_bUpdateCurrentPrice = false;
            }
        }

        //  This entry point performs the following tasks :
        //      1. Reads in the PLU, name, ingredient, message, nutrition and department records from the data file.
        //      2. Submits the record updates.
        //      3. Sends the changed records to the scales.
        public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            // nErrCode carries the last reader or submit result. The catch block uses it to tell a
            // known error from an unexpected exception.
            SlpErrCode nErrCode = SlpErrCode.OK;
            FileStream aStream = null;
            StreamReader aReader = null;
            string sLine, sLogEntry;
            char[] aChars;
            int nRecordsUpdated = 0;
            ArrayList aPluFieldIds = new ArrayList();
            ArrayList aPluRecords = new ArrayList();
            ArrayList aDeptFieldIds = new ArrayList();
            ArrayList aDeptRecords = new ArrayList();
            ArrayList aSubDeptFieldIds = new ArrayList();
            ArrayList aSubDeptRecords = new ArrayList();
            ArrayList aMsgFieldIds = new ArrayList();
            ArrayList aMsgRecords = new ArrayList();
            ArrayList aNutrFieldIds = new ArrayList();
            ArrayList aNutrRecords = new ArrayList();
            ArrayList aIngredFieldIds = new ArrayList();
            ArrayList aIngredRecords = new ArrayList();
            ArrayList aModifiedRecords = new ArrayList();
            ArrayList aDeletedRecords = new ArrayList();
            ArrayList aScaleCmds = new ArrayList();
            // Initialise output parameters
            scalelist = new ArrayList();
            cmdlist = new ArrayList();
            nReqId = -1;
            // Holds one tagged command per submitted table that changed anything, for the scales
            // in m_aNet4ScaleList.
            ArrayList aNet25ScaleCmds = new ArrayList();


            GetScaleList();
            if (m_ImportSettings == null)
                return SlpErrCode.InternalSoftError;

            if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
                return SlpErrCode.OperationNotAllowed;
            try
            {
                //  Open the file for read access
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    nErrCode = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nErrCode));
                }
                aStream = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                aReader = new StreamReader(aStream);

                //  The first line of the file should contain the record type
                sLine = aReader.ReadLine();
                // The header must start with "HPLU". An empty file gives a null line and a header
                // under 4 chars makes Substring throw; both end in InternalSoftError through the
                // catch.
                if (sLine.Substring(0, 4) != "HPLU")
                {
                    nErrCode = SlpErrCode.TextFormatError;
                    throw new Exception("Unrecognized file format - Line 1 dos not start with HPLU");
                }

                SetUpdateCurrentPrice(sLine);

                sLogEntry = ResourceManage.GetString("LogTextImport");
                sLogEntry = String.Format(sLogEntry, m_SlpClient.m_sUserName, "Norrelia Auckland host import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLogEntry);
                m_SlpClient.WriteServerLog(sLogEntry);

                // Loads the stored PLU records with fields 0, 62, 2 and 94, so SaveOldPluInfo can
                // look up the stored fonts. If this fails, nErrCode is no longer OK, so the read
                // loop does not run.
                ArrayList aRequiredFields = new ArrayList();
                aRequiredFields.Add(0);
                aRequiredFields.Add(62);
                aRequiredFields.Add(2);
                aRequiredFields.Add(94);
                nErrCode = m_SlpClient.GetAllRecords(SlpDataTableId.PLU, aRequiredFields, out m_aPluRecords);
                //  Read lines from the file
                sLine = aReader.ReadLine();
                // Reading stops at the first reader that returns a non-OK code. Line types other
                // than those listed are skipped without error. P lines must come before the N and
                // V lines for the same PLU, because those lines search the PLU records already
                // read.
                while (nErrCode == SlpErrCode.OK && sLine != null)
                {
                    aChars = sLine.ToCharArray();
                    if (aChars.Length == 0)
                    {
                        nErrCode = SlpErrCode.TextFormatError;
                        throw new Exception("Unrecognized file format - blank line in file");
                    }
                    switch (aChars[0])
                    {
                        case 'P':
                            {
                                nErrCode = ReadPluRecord(aChars, ref aPluFieldIds, ref aPluRecords);
                                break;
                            }
                        case 'N':
                            {
                                nErrCode = ReadPluNameRecord(aChars, ref aPluFieldIds, ref aPluRecords);
                                break;
                            }
                        case 'I':
                            {
                                nErrCode = ReadIngredRecord(aChars, ref aIngredFieldIds, ref aIngredRecords);
                                break;
                            }
                        case 'M':
                            {
                                nErrCode = ReadExMsgRecords(aChars, ref aMsgFieldIds, ref aMsgRecords);
                                break;
                            }
                        case 'V':
                            {
                                nErrCode = ReadNutritionRecords(aChars, ref aNutrFieldIds, ref aNutrRecords,
                                                                    /* Plu fields for NP. */ ref aPluFieldIds, ref aPluRecords);
                                break;
                            }
                        case 'D':
                            {
                                nErrCode = ReadDeptRecord(aChars, ref aDeptFieldIds, ref aDeptRecords);
                                break;
                            }
                        case 'S':
                            {
                                nErrCode = ReadSubDeptRecord(aChars, ref aSubDeptFieldIds, ref aSubDeptRecords);
                                break;
                            }
                    }
                    sLine = aReader.ReadLine();
                }
                // Ingredient text is wrapped only here, after every P line is known, so the
                // department can be taken from the imported records.
                ConvertIngredRecords(ref aIngredRecords, aPluRecords);
                if (aPluRecords.Count > 0)
                {
                    // Set only when there are PLU records to submit. The finally block erases it
                    // in every case.
                    m_SlpClient.SetUserProperty("DisablePosFileOutput", "true");
                    // A failed submit of any table ends the import with its error.
                    nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, aPluFieldIds, aPluRecords,
                                                                    null, null, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nErrCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrCode)); }
                    AddScaleCmds(SlpDataTableId.PLU, aModifiedRecords, aDeletedRecords, ref aScaleCmds);
                    nRecordsUpdated += aModifiedRecords.Count;
                    if (aModifiedRecords.Count > 0)
                    {
                        // Record range 1 to 1 with m_bIsSerial off, and a sorted copy of the
                        // changed record numbers in m_Tag, form the single list command for this
                        // table.
                        SlpScaleCmd _cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, (long)1, (long)1);
                        _cmd.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        _cmd.m_Tag = (ArrayList)aModifiedRecords.Clone();
                        aNet25ScaleCmds.Add(_cmd);
                    }
                    // The modified and deleted lists are reused for every table, so they are
                    // cleared after each one. m_Tag holds a copy, so Clear leaves the command's
                    // list as it is.
                    aModifiedRecords.Clear();
                    aDeletedRecords.Clear();
                }
                if (aMsgRecords.Count > 0)
                {
                    // Extra messages use the same submit, per-record command and tagged command
                    // steps as the PLU table.
                    nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.ExtraMsg1, aMsgFieldIds, aMsgRecords,
                                                                    null, null, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nErrCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrCode)); }

                    AddScaleCmds(SlpDataTableId.ExtraMsg1, aModifiedRecords, aDeletedRecords, ref aScaleCmds);
                    nRecordsUpdated += aModifiedRecords.Count;
                    if (aModifiedRecords.Count > 0)
                    {
                        SlpScaleCmd _cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.ExtraMsg1, (long)1, (long)1);
                        _cmd.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        _cmd.m_Tag = (ArrayList)aModifiedRecords.Clone();
                        aNet25ScaleCmds.Add(_cmd);
                    }
                    aModifiedRecords.Clear();
                    aDeletedRecords.Clear();
                }

                if (aIngredRecords.Count > 0)
                {
                    nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.Ingredients, aIngredFieldIds, aIngredRecords,
                                                                    null, null, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nErrCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrCode)); }

                    // Ingredients use AddScaleNutrIngredCmds, so each changed number is also sent
                    // as a PLU record after the ingredient commands.
                    AddScaleNutrIngredCmds(SlpDataTableId.Ingredients, aModifiedRecords, aDeletedRecords, ref aScaleCmds);
                    nRecordsUpdated += aModifiedRecords.Count;
                    if (aModifiedRecords.Count > 0)
                    {
                        SlpScaleCmd _cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.Ingredients, (long)1, (long)1);
                        _cmd.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        _cmd.m_Tag = (ArrayList)aModifiedRecords.Clone();
                        aNet25ScaleCmds.Add(_cmd);
                    }
                    aModifiedRecords.Clear();
                    aDeletedRecords.Clear();
                }

                if (aNutrRecords.Count > 0)
                {
                    nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.Nutrition, aNutrFieldIds, aNutrRecords,
                                                                    null, null, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nErrCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrCode)); }

                    // Nutrition records follow the same path as ingredients, including the PLU
                    // resend for their numbers.
                    AddScaleNutrIngredCmds(SlpDataTableId.Nutrition, aModifiedRecords, aDeletedRecords, ref aScaleCmds);
                    nRecordsUpdated += aModifiedRecords.Count;
                    if (aModifiedRecords.Count > 0)
                    {
                        SlpScaleCmd _cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.Nutrition, (long)1, (long)1);
                        _cmd.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        _cmd.m_Tag = (ArrayList)aModifiedRecords.Clone();
                        aNet25ScaleCmds.Add(_cmd);
                    }
                    aModifiedRecords.Clear();
                    aDeletedRecords.Clear();
                }
                if (aDeptRecords.Count > 0)
                {
                    // Departments use the plain per-record commands.
                    nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.DeptName, aDeptFieldIds, aDeptRecords,
                                                                    null, null, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nErrCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrCode)); }

                    AddScaleCmds(SlpDataTableId.DeptName, aModifiedRecords, aDeletedRecords, ref aScaleCmds);
                    nRecordsUpdated += aModifiedRecords.Count;
                    if (aModifiedRecords.Count > 0)
                    {
                        SlpScaleCmd _cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.DeptName, (long)1, (long)1);
                        _cmd.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        _cmd.m_Tag = (ArrayList)aModifiedRecords.Clone();
                        aNet25ScaleCmds.Add(_cmd);
                    }
                    aModifiedRecords.Clear();
                    aDeletedRecords.Clear();
                }
                if (aSubDeptRecords.Count > 0)
                {
                    // Group names from S lines go to the GroupName table with plain per-record
                    // commands.
                    nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.GroupName, aSubDeptFieldIds, aSubDeptRecords,
                                                                    null, null, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nErrCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrCode)); }

                    AddScaleCmds(SlpDataTableId.GroupName, aModifiedRecords, aDeletedRecords, ref aScaleCmds);
                    nRecordsUpdated += aModifiedRecords.Count;
                    if (aModifiedRecords.Count > 0)
                    {
                        SlpScaleCmd _cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.GroupName, (long)1, (long)1);
                        _cmd.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        _cmd.m_Tag = (ArrayList)aModifiedRecords.Clone();
                        aNet25ScaleCmds.Add(_cmd);
                    }
                    aModifiedRecords.Clear();
                    aDeletedRecords.Clear();
                }

                // Other scales get the per-record commands. The listed-model scales get the tagged
                // commands at this point only when no other scales exist. With both groups present
                // and bSplitCmd off, a second request goes to the listed models; nReqId is then
                // that request's id, and the code keeps the first failure.
                if (!m_SlpClient.IsBatchMode && aScaleCmds.Count > 0)
                {
                    if (m_aOtherScaleList.Count > 0)
                    {
                        nErrCode = m_SlpClient.RequestScaleOp(m_aOtherScaleList, aScaleCmds, out nReqId);
                    }
                    else if (m_aNet4ScaleList.Count > 0)
                    {
                        nErrCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aNet25ScaleCmds, out nReqId);
                    }
                    
                    if (!bSplitCmd)
                    {
                        if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                        {
                            SlpErrCode nErrCode2 = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aNet25ScaleCmds, out nReqId);
                            if (nErrCode == SlpErrCode.OK)
                                nErrCode = nErrCode2;
                        }
                    }
                    else
                    {
                        if (m_aOtherScaleList.Count > 0)
                        {
                            scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                            cmdlist = (ArrayList)aNet25ScaleCmds.Clone();
                        }
                    }
                }                
                // The done entry logs the total number of modified records across all tables.
                if (nErrCode == SlpErrCode.OK)
                {
                    sLogEntry = ResourceManage.GetString("LogTextImportDone");
                    sLogEntry = String.Format(sLogEntry, nRecordsUpdated, 0);
                    SlpClient.m_EventLog.LogMessage(sLogEntry);
                    m_SlpClient.WriteServerLog(sLogEntry);
                }

            }
            catch (Exception ex)
            {
                // An exception raised while nErrCode is still OK, such as a parse failure in
                // ReadNumericVal, is reported as InternalSoftError.
                if (nErrCode == SlpErrCode.OK)
                {
                    nErrCode = SlpErrCode.InternalSoftError;
                }
                SlpClient.m_EventLog.LogException(ex);
                m_sErrorMsg = ex.Message;
            }
            finally
            {
                // Erased even when it was never set. The reader is closed before its stream.
                m_SlpClient.EraseUserProperty("DisablePosFileOutput");

                if (aReader != null)
                {
                    aReader.Close();
                }
                if (aStream != null)
                {
                    aStream.Close();
                }
            }
            //  Log errors
            if (nErrCode != SlpErrCode.OK)
            {
                // The error entry is written after the finally block, so the file is already
                // closed when it is logged.
                sLogEntry = ResourceManage.GetString("LogTextImportError");
                sLogEntry = String.Format(sLogEntry, SlpUtils.GetErrorMessage(nErrCode));
                SlpClient.m_EventLog.LogMessage(sLogEntry);
                m_SlpClient.WriteServerLog(sLogEntry);
            }

            return nErrCode;
        }
        
        /// <summary>
        /// Imports prices from a file with no header line, where every line is one price record.
        /// bIsCurrentPrice selects field 62 or field 65 as the target. Changed PLUs are sent to the
        /// scales only when the submit succeeds.
        /// </summary>
        public SlpErrCode DoImportPrice(bool bIsCurrentPrice, out int nReqId)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            FileStream aStream = null;
            StreamReader aReader = null;
            string sLine;
            string sLogEntry;
            char[] aChars;
            ArrayList aPluFieldIds = new ArrayList();
            ArrayList aPluRecords = new ArrayList();
            // Initialise output parameters
            nReqId = -1;
            

            GetScaleList();
            if (m_ImportSettings == null)
                return SlpErrCode.InternalSoftError;

            if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
                return SlpErrCode.OperationNotAllowed;

            try
            {
                //  Open the file for read access
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    nErrCode = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nErrCode));
                }
                aStream = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                aReader = new StreamReader(aStream);

                // The id list is fixed here rather than built by SetVal, so each record from
                // ReadPriceRecord must hold exactly the PLU number and then the price.
                aPluFieldIds.Add(0);
                if (bIsCurrentPrice)
                {
                    aPluFieldIds.Add(62);
                }
                else
                {
                    aPluFieldIds.Add(65);
                }
                sLogEntry = ResourceManage.GetString("LogTextImport");
                sLogEntry = String.Format(sLogEntry, m_SlpClient.m_sUserName, "Norrelia Auckland price import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLogEntry);
                m_SlpClient.WriteServerLog(sLogEntry);
                //  Read lines from the file
                sLine = aReader.ReadLine();
                while (nErrCode == SlpErrCode.OK && sLine != null)
                {
                    aChars = sLine.ToCharArray();
                    if (aChars.Length == 0)
                    {
                        nErrCode = SlpErrCode.TextFormatError;
                        throw new Exception("Unrecognized file format - blank line in file");
                    }
                    // A non-OK result ends the loop. The records read before that line are still
                    // submitted below, and the submit's code replaces this one.
                    nErrCode = ReadPriceRecord(aChars, ref aPluRecords);
                    sLine = aReader.ReadLine();
                }
                int nRecordsUpdated = 0;
                if (aPluRecords.Count > 0)
                {
                    m_SlpClient.SetUserProperty("DisablePosFileOutput", "true");
                    // No progress display is passed here, unlike the submits in DoImport.
                    nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, aPluFieldIds, aPluRecords,
                                                                null, null, null, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords);
                    nRecordsUpdated = aModifiedRecords.Count;
                    if (nErrCode == SlpErrCode.OK)
                    {
                        // The modified list goes to SendPricesToScales, which also sets nReqId
                        // when it makes a request.
                        SendPricesToScales(aModifiedRecords, bIsCurrentPrice, out nReqId);
                    }
                }
                if (nErrCode == SlpErrCode.OK)
                {
                    sLogEntry = ResourceManage.GetString("LogTextImportDone");
                    sLogEntry = String.Format(sLogEntry, nRecordsUpdated, 0);
                    SlpClient.m_EventLog.LogMessage(sLogEntry);
                    m_SlpClient.WriteServerLog(sLogEntry);
                }
            }
            catch (Exception ex)
            {
                if (nErrCode == SlpErrCode.OK)
                {
                    nErrCode = SlpErrCode.InternalSoftError;
                }
                SlpClient.m_EventLog.LogException(ex);
                m_sErrorMsg = ex.Message;
            }
            finally
            {
                // Erased even when no records were submitted and the property was never set.
                m_SlpClient.EraseUserProperty("DisablePosFileOutput");
                if (aReader != null)
                {
                    aReader.Close();
                }
                if (aStream != null)
                {
                    aStream.Close();
                }
            }
            //  Log errors
            if (nErrCode != SlpErrCode.OK)
            {
                // Uses the same error log entry as DoImport, filled with the text for the final
                // error code.
                sLogEntry = ResourceManage.GetString("LogTextImportError");
                sLogEntry = String.Format(sLogEntry, SlpUtils.GetErrorMessage(nErrCode));
                SlpClient.m_EventLog.LogMessage(sLogEntry);
                m_SlpClient.WriteServerLog(sLogEntry);
            }

            return nErrCode;
        }
    }
}

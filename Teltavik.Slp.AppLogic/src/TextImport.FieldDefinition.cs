/*
 * Maps the columns of a text import onto fields of a scale database table, checks the resulting
 * column map, reads the first data line and turns the imported record numbers into scale commands.
 * DefineImportFields appends one ImportField, or null, per column to m_aImpFields.
 * CheckImportFields then reads that list to find the record-number, label-width and department
 * columns. SendToScales builds two command lists. Net4 scales get a short list of batch commands
 * that each carry a sorted record list. Other scales get per-record commands kept in ascending
 * record order, with all deletes ahead of sends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.AppLogic
{
    public partial class TextImport
    {
        /// <summary>
        /// Fills m_aImpFields so that entry n describes input column n, with null for a column that
        /// is ignored. It appends to the list rather than clearing it. With column titles, each
        /// title is matched to a special kind, a description field or a table field. Without
        /// titles, the column order comes from the configured field ids or, if none are configured,
        /// from the table's own field order. Import settings can change along the way, because the
        /// header titles choose m_DescTextFormat.
        /// </summary>
        protected SlpErrCode DefineImportFields(StreamReader streamReader, SlpDbTable slpTable)
        {
            int n, m, m2;
            string str, fieldName, bareFieldName;
            bool bMatchAnyField;
            bool bMatchStringField = false;
            // Holds the last field looked at by the matching loops and is carried over between
            // columns. The type check and ImportField setup further down read whatever was left
            // here.
            SlpDbField field = null;
            ImportField importField;
            // These four tables are each fetched at most once per call, only when a suffixed
            // column needs them, and are then shared by every column that maps to them.
            SlpDbTable parentEmzPriceTable = null;
            SlpDbTable childEmzPriceTable = null;
            SlpDbTable nutritionTable = null;
            SlpDbTable ingredientTable = null;

            if (m_ImportSettings.m_bColumnTitles)
            {
                // The header is the first line the reader returns. An empty stream gives null,
                // which ends the call with OK and no columns defined.
                str = streamReader.ReadLine();
                if (str == null)
                {
                    return SlpErrCode.OK;
                }
                char[] lineChars = str.ToCharArray();
                // ParseLine yields the start offset and length of each column within lineChars.
                // The title text is cut out of the same char array.
                if (!this.ParseLine(lineChars, out ArrayList aFieldLocs, out ArrayList aFieldLens))
                {
                    return SlpErrCode.TextFormatError;
                }
                for (n = 0; n < aFieldLocs.Count; n++)
                {
                    fieldName = new string(lineChars, (int)aFieldLocs[n], (int)aFieldLens[n]);
                    bMatchAnyField = false;
                    // Price zone, price zone flag, command and price master titles count as
                    // matched without any table field. They are flagged on the ImportField below.
                    if (this.IsPriceZoneTitle(fieldName) || this.IsPriceZoneFlagTitle(fieldName) || this.IsCommandTitle(fieldName) || this.IsPriceMasterTitle(fieldName))
                    {
                        bMatchAnyField = true;
                    }
                    // Any description-style title needs the table to have a description (long
                    // text) field, and takes the first. Seeing one also sets bMatchStringField,
                    // which stays set for every later column in the header.
                    if (fieldName == "Font1" || fieldName == "Line1" || fieldName == "FontType1" || fieldName == "Desc")
                    {
                        // Runs only if no special title matched. It stops at the first long-binary
                        // field, so that field stays in field and the general field search below
                        // is skipped.
                        for (m = 0; !bMatchAnyField && m < slpTable.m_aFields.Count; m++)
                        {
                            field = (SlpDbField)slpTable.m_aFields[m];
                            if (field.m_nType == dbType.dbLongBinary)
                            {
                                bMatchAnyField = true;
                            }
                        }
                        bMatchStringField = true;
                        // The formats combine across titles regardless of column order. A header
                        // with Font1 and FontType1 ends as LineByLineWithFontAndType in either
                        // order, because Font1 never downgrades that format. Line1 only sets
                        // LineByLine when no font format is already chosen.
                        if (fieldName == "Font1" && m_ImportSettings.m_DescTextFormat != DescTextFormat.LineByLineWithFontAndType)
                        {
                            m_ImportSettings.m_DescTextFormat = DescTextFormat.LineByLineWithFont;
                        }
                        if (fieldName == "FontType1")
                        {
                            m_ImportSettings.m_DescTextFormat = DescTextFormat.LineByLineWithFontAndType;
                        }
                        if (fieldName == "Desc")
                        {
                            m_ImportSettings.m_DescTextFormat = DescTextFormat.Text;
                        }
                        if (fieldName == "Line1" && m_ImportSettings.m_DescTextFormat != DescTextFormat.LineByLineWithFont && m_ImportSettings.m_DescTextFormat != DescTextFormat.LineByLineWithFontAndType)
                        {
                            m_ImportSettings.m_DescTextFormat = DescTextFormat.LineByLine;
                        }
                    }
                    // TraceText changes the format only when the import data id is 135. DescText
                    // changes it for any import.
                    if (fieldName == "TraceText" && (int)m_nImportData == 135)
                    {
                        m_ImportSettings.m_DescTextFormat = DescTextFormat.DescTraceText;
                    }
                    if (fieldName == "DescText")
                    {
                        m_ImportSettings.m_DescTextFormat = DescTextFormat.DescTraceText;
                    }
                    // For table index 147 this column is skipped and gets a null entry in
                    // m_aImpFields, which keeps later columns aligned with the header.
                    if (slpTable.m_nTableIdx == (int)SlpDataTableId.Scheduler && fieldName == "RepeatFlag")
                    {
                        m_aImpFields.Add(null);
                        continue;
                    }

                    string suffix = string.Empty;
                    // For a PLU title ending in _2 to _5, the title minus its last two characters
                    // is also tried as a field name. For example, a title "Price_3" is matched
                    // against "Price" if "Price_3" itself matches no field.
                    if (m_nImportData == SlpDataTableId.PLU && fieldName.Length > 2 && Regex.IsMatch(fieldName, "_[2-5]$"))
                    {
                        suffix = fieldName.Substring(0, fieldName.Length - 2);
                    }
                    // Takes the first table field that matches either the full title or the
                    // shortened one. A full-title match on a later field does not beat a shortened
                    // match on an earlier field.
                    for (m = 0; !bMatchAnyField && m < slpTable.m_aFields.Count; m++)
                    {
                        field = (SlpDbField)slpTable.m_aFields[m];
                        if (SlpUtils.IsMatchingField(field, fieldName, m_nImportData))
                        {
                            bMatchAnyField = true;
                        }
                        else if (!string.IsNullOrEmpty(suffix) && SlpUtils.IsMatchingField(field, suffix, m_nImportData))
                        {
                            bMatchAnyField = true;
                        }
                    }
                    // After any description-style title, every later matched column must land on a
                    // text or long-binary field. Otherwise the whole header is rejected.
                    if (bMatchAnyField && bMatchStringField && field.m_nType != dbType.dbText && field.m_nType != dbType.dbLongBinary)
                    {
                        return SlpErrCode.TextFormatError;
                    }
                    if (bMatchAnyField)
                    {
                        importField = new ImportField();
                        // The special kinds are tested in the same order as above. The first that
                        // applies sets a flag, and such a column gets no database field.
                        if (this.IsPriceZoneTitle(fieldName))
                        {
                            importField.m_bIsPriceZone = true;
                        }
                        else if (this.IsPriceZoneFlagTitle(fieldName))
                        {
                            importField.m_bIsPriceZoneFlag = true;
                        }
                        else if (this.IsCommandTitle(fieldName))
                        {
                            importField.m_bIsCommand = true;
                        }
                        else if (this.IsPriceMasterTitle(fieldName))
                        {
                            importField.m_bIsPriceMaster = true;
                        }
                        else
                        {
                            importField.m_DbField = field;
                            importField.m_SlpField = this.GetSlpFieldDef(field.m_nFieldId);
                            // Only a suffixed title whose field belongs to the price master is
                            // redirected. A suffixed title whose field is not a price master field
                            // imports into the main table like an unsuffixed one.
                            if (!string.IsNullOrEmpty(suffix) && importField.m_SlpField.IsInPriceMaster())
                            {
                                importField.m_bIsEmzPriceField = true;
                                // The regex guarantees the last character is a digit from 2 to 5.
                                // So 2, 3, 4 and 5 pick TBL_EMZPRICE1, TBL_EMZPRICE2,
                                // TBL_EMZPRICE3 and TBL_EMZPRICE4 respectively.
                                switch (int.Parse(fieldName.Substring(fieldName.Length - 1)))
                                {
                                    case 2:
                                        if (parentEmzPriceTable == null)
                                        {
                                            parentEmzPriceTable = m_SlpClient.GetTable(SlpDataTableId.TBL_EMZPRICE1);
                                        }
                                        importField.m_Table = parentEmzPriceTable;
                                        break;
                                    case 3:
                                        if (childEmzPriceTable == null)
                                        {
                                            childEmzPriceTable = m_SlpClient.GetTable(SlpDataTableId.TBL_EMZPRICE2);
                                        }
                                        importField.m_Table = childEmzPriceTable;
                                        break;
                                    case 4:
                                        if (nutritionTable == null)
                                        {
                                            nutritionTable = m_SlpClient.GetTable(SlpDataTableId.TBL_EMZPRICE3);
                                        }
                                        importField.m_Table = nutritionTable;
                                        break;
                                    case 5:
                                        if (ingredientTable == null)
                                        {
                                            ingredientTable = m_SlpClient.GetTable(SlpDataTableId.TBL_EMZPRICE4);
                                        }
                                        importField.m_Table = ingredientTable;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }

                        m_aImpFields.Add(importField);
                    }
                    else
                    {
                        // Unmatched titles still take a slot, so column positions in data lines
                        // keep lining up with m_aImpFields.
                        m_aImpFields.Add(null);
                    }
                }
            }
            else
            {
                // Each configured id becomes one column in the order given. An id that is not in
                // the table yields a null entry rather than an error.
                if (m_ImportSettings.m_aFieldIds != null && m_ImportSettings.m_aFieldIds.Count > 0)
                {
                    for (n = 0; n < m_ImportSettings.m_aFieldIds.Count; n++)
                    {
                        m2 = (int)m_ImportSettings.m_aFieldIds[n];
                        bMatchAnyField = false;
                        for (m = 0; !bMatchAnyField && m < slpTable.m_aFields.Count; m++)
                        {
                            field = (SlpDbField)slpTable.m_aFields[m];
                            if (field.m_nFieldId == m2)
                            {
                                bMatchAnyField = true;
                            }
                        }
                        if (bMatchAnyField)
                        {
                            importField = new ImportField();
                            importField.m_DbField = field;
                            importField.m_SlpField = this.GetSlpFieldDef(field.m_nFieldId);
                            m_aImpFields.Add(importField);
                        }
                        else
                        {
                            m_aImpFields.Add(null);
                        }
                    }
                }
                else
                {
                    // With no titles and no configured ids, the file is expected to carry every
                    // table field in the table's field order.
                    for (m = 0; m < slpTable.m_aFields.Count; m++)
                    {
                        field = (SlpDbField)slpTable.m_aFields[m];
                        importField = new ImportField();
                        importField.m_DbField = field;
                        importField.m_SlpField = this.GetSlpFieldDef(field.m_nFieldId);
                        m_aImpFields.Add(importField);
                    }
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Scans m_aImpFields, which DefineImportFields fills, and records column indexes in
        /// m_nLabelWidthIdx and m_nDeptIdx. Both reset to -1 and stay -1 when no column matches.
        /// Null entries and field-less special columns are skipped. If several columns match, the
        /// last one wins. The only failure is the lack of a field-id-0 column: sMsg then gets a
        /// resource text and the result is TextFormatError. Otherwise sMsg is empty.
        /// </summary>
        protected SlpErrCode CheckImportFields(out string sMsg)
        {
            SlpErrCode nSlpError = SlpErrCode.OK;
            sMsg = "";
            int n;
            int nRecNoIdx = -1;

            m_nLabelWidthIdx = -1;
            m_nDeptIdx = -1;
            for (n = 0; n < m_aImpFields.Count; n++)
            {
                ImportField impField = (ImportField)m_aImpFields[n];
                if (impField != null && impField.m_DbField != null)
                {
                    if (impField.m_DbField.m_nFieldId == 0)
                    {
                        nRecNoIdx = n;
                    }

                    if (m_nImportData == SlpDataTableId.PLU)
                    {
                        // For PLU imports, general setting 23 decides which field id marks the
                        // label width column: 59 when the setting is on, 51 when it is off.
                        if (SlpClient.m_Setup.m_GeneralSettings.m_aSettings.GetSetting(23))
                        {
                            if (impField.m_DbField.m_nFieldId == 59)
                            {
                                m_nLabelWidthIdx = n;
                            }
                        }
                        else if (impField.m_DbField.m_nFieldId == 51)
                        {
                            m_nLabelWidthIdx = n;
                        }
                        if (impField.m_DbField.m_nFieldId == 71)
                        {
                            m_nDeptIdx = n;
                        }
                    }
                    else
                    {
                        // Outside PLU imports, only message-text tables set a label width column,
                        // from field id 1. No department column is tracked for them.
                        if (MsgTextTable.IsMsgTable(m_nImportData) && impField.m_DbField.m_nFieldId == 1)
                        {
                            m_nLabelWidthIdx = n;
                        }
                    }
                }
            }

            if (nRecNoIdx < 0)
            {
                sMsg = ResourceManage.GetString("MsgNoRecNoInImport");
                nSlpError = SlpErrCode.TextFormatError;
            }

            return nSlpError;
        }

        /// <summary>
        /// With column titles on, returns the next line unchanged. Without titles, it returns null
        /// if the line does not parse or has no columns. A line whose first column holds anything
        /// other than spaces and digits is taken as a non-data line, and the following line, which
        /// may be null, is returned instead. For example, "Name,Price" is skipped, while "
        /// 12,3.50" is returned. An empty first column counts as data.
        /// </summary>
        protected string GetFirstLine(StreamReader streamReader)
        {
            string sLine = streamReader.ReadLine();
            if (m_ImportSettings.m_bColumnTitles || sLine == null)
            {
                return sLine;
            }

            char[] lineChars = sLine.ToCharArray();
            if (!this.ParseLine(lineChars, out ArrayList aFieldLocs, out ArrayList aFieldLens))
            {
                return null;
            }
            if (aFieldLocs.Count == 0)
            {
                return null;
            }
            for (int n = (int)aFieldLocs[0]; n < (int)aFieldLocs[0] + (int)aFieldLens[0]; n++)
            {
                if (lineChars[n] != ' ' && !Char.IsDigit(lineChars[n]))
                {
                    sLine = streamReader.ReadLine();
                    break;
                }
            }

            return sLine;
        }

        /// <summary>
        /// Sends nothing in batch mode and returns OK with nReqId -1. Otherwise scaleCmds2 goes to
        /// m_aNet4ScaleList and scaleCmds4 to m_aOtherScaleList. Both record lists are sorted in
        /// place when non-empty, so the caller sees them reordered. A bitmap helper error returns
        /// early with nothing requested.
        /// </summary>
        protected SlpErrCode SendToScales(ArrayList aModifiedRecords, ArrayList aDeletedRecords, out int nReqId)
        {
            SlpErrCode nSlpError = SlpErrCode.OK;
            nReqId = -1;
            if (m_SlpClient.IsBatchMode)
            {
                return nSlpError;
            }
            ArrayList scaleCmds4 = new ArrayList();
            ArrayList scaleCmds2 = new ArrayList();

            SlpScaleCmd scaleCmd, scaleCmd2, scaleCmd3;
            bool bInserted = false;
            int n;

            // Called before m_aNet4ScaleList and m_aOtherScaleList are read at the end.
            GetScaleList();

            // A delete with range 0 to 0 is put first in both lists, ahead of the per-record
            // commands.
            if (m_ImportSettings.m_bDelScaleBefSend && m_nImportData == SlpDataTableId.PLU)
            {
                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, 0, 0);
                scaleCmds4.Add(scaleCmd);
                scaleCmd2 = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, 0, 0);
                scaleCmds2.Add(scaleCmd2);
            }

            foreach (long nRecNo in aDeletedRecords)
            {
                // For message tables with bitmap creation, no per-record deletes are queued here.
                // The bitmap block below adds its own commands. The Net4 batch delete is still
                // built.
                if (m_nImportData == SlpDataTableId.TBL_MSG && DescBitmapUtil.IsCreateBitmap())
                {
                    break;
                }

                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, nRecNo, nRecNo);

                bInserted = false;
                // Insertion sort: the command goes before the first queued command with a larger
                // start record, so scaleCmds4 stays ascending. A record equal to an existing start
                // goes after it.
                for (n = 0; !bInserted && n < scaleCmds4.Count; n++)
                {
                    scaleCmd2 = (SlpScaleCmd)(scaleCmds4[n]);
                    if (nRecNo < scaleCmd2.m_nStartRecNo)
                    {
                        scaleCmds4.Insert(n, scaleCmd);
                        bInserted = true;
                    }
                }
                if (!bInserted)
                {
                    scaleCmds4.Add(scaleCmd);
                }
            }
            if (aDeletedRecords.Count > 0)
            {
                // One non-serial command stands for all deletes. The range 1 to 1 is nominal, and
                // m_Tag carries the sorted record list.
                scaleCmd3 = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, 1, 1);
                scaleCmd3.m_bIsSerial = false;
                aDeletedRecords.Sort();
                scaleCmd3.m_Tag = aDeletedRecords;
                scaleCmds2.Add(scaleCmd3);
            }
            int nStartIdx = scaleCmds4.Count;

            // For IZ blend imports, each modified record is also deleted first. These deletes are
            // merged into the same ascending order as the ordinary deletes.
            if (IsIzBlendImport)
            {
                foreach (long nRecNo in aModifiedRecords)
                {
                    scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, nRecNo, nRecNo);

                    bInserted = false;
                    for (n = 0; !bInserted && n < scaleCmds4.Count; n++)
                    {
                        scaleCmd2 = (SlpScaleCmd)(scaleCmds4[n]);
                        if (nRecNo < scaleCmd2.m_nStartRecNo)
                        {
                            scaleCmds4.Insert(n, scaleCmd);
                            bInserted = true;
                        }
                    }
                    if (!bInserted)
                    {
                        scaleCmds4.Add(scaleCmd);
                    }
                }
            }

            // Later commands are sorted only from nStartIdx on, so they form their own ascending
            // run after every delete. For example, deletes 5 and 9 with modified records 7 and 3
            // give delete 5, delete 9, send 3, send 7.
            nStartIdx = scaleCmds4.Count;

            foreach (long nRecNo in aModifiedRecords)
            {
                if (m_nImportData == SlpDataTableId.TBL_MSG && DescBitmapUtil.IsCreateBitmap())
                {
                    break;
                }

                // A price import in Normal format targets the PLU table, whatever table is being
                // imported. Other price formats target the import table. Markdown imports use the
                // markdown price operation, and everything else is a plain send.
                if (IsPriceImport && m_ImportSettings.m_TextFormat == TextFormat.Normal)
                {
                    scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpPriceChange, (int)SlpDataTableId.PLU, nRecNo, nRecNo);
                }
				else if (IsPriceImport && m_ImportSettings.m_TextFormat != TextFormat.Normal)
                {
                    scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpPriceChange, (int)m_nImportData, nRecNo, nRecNo);
                }
                else if (IsMkdPriceImport)
                {
                    scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpMkdPriceChange, (int)m_nImportData, nRecNo, nRecNo);
                }
                else
                {
                    scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)m_nImportData, nRecNo, nRecNo);
                }

                bInserted = false;
                for (n = nStartIdx; !bInserted && n < scaleCmds4.Count; n++)
                {
                    scaleCmd2 = (SlpScaleCmd)(scaleCmds4[n]);
                    if (nRecNo < scaleCmd2.m_nStartRecNo)
                    {
                        scaleCmds4.Insert(n, scaleCmd);
                        bInserted = true;
                    }
                }
                if (!bInserted)
                {
                    scaleCmds4.Add(scaleCmd);
                }
            }
            if (aModifiedRecords.Count > 0)
            {
                aModifiedRecords.Sort();
                // Uses the same operation choice as the per-record loop, but as a single
                // non-serial command tagged with the now-sorted record list for Net4 scales.
                if (IsPriceImport && m_ImportSettings.m_TextFormat == TextFormat.Normal)
                {
                    scaleCmd3 = new SlpScaleCmd(SlpScaleOp.slpScaleOpPriceChange, (int)SlpDataTableId.PLU, 1, 1);
                    scaleCmd3.m_bIsSerial = false;
                    scaleCmd3.m_Tag = aModifiedRecords;
                    scaleCmds2.Add(scaleCmd3);
                }
                else if (IsPriceImport && m_ImportSettings.m_TextFormat != TextFormat.Normal)
                {
                    scaleCmd3 = new SlpScaleCmd(SlpScaleOp.slpScaleOpPriceChange, (int)m_nImportData, 1, 1);
                    scaleCmd3.m_bIsSerial = false;
                    scaleCmd3.m_Tag = aModifiedRecords;
                    scaleCmds2.Add(scaleCmd3);
                }
                else if (IsMkdPriceImport)
                {
                    scaleCmd3 = new SlpScaleCmd(SlpScaleOp.slpScaleOpMkdPriceChange, (int)m_nImportData, 1, 1);
                    scaleCmd3.m_bIsSerial = false;
                    scaleCmd3.m_Tag = aModifiedRecords;
                    scaleCmds2.Add(scaleCmd3);
                }
                else
                {
                    scaleCmd3 = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)m_nImportData, 1, 1);
                    scaleCmd3.m_bIsSerial = false;
                    scaleCmd3.m_Tag = aModifiedRecords;
                    scaleCmds2.Add(scaleCmd3);
                }
            }
            // Price zone imports, and quantity-price table 3 imports when IsNzAust holds, also
            // resend each modified record as a PLU, to non-Net4 scales only. The list was sorted
            // just above, so each command is appended at the end of its run.
            if (m_nImportData == SlpDataTableId.PriceZone || (SlpUtils.IsNzAust && m_nImportData == SlpDataTableId.TBL_PLU_QTYPRICE3))
            {
                nStartIdx = scaleCmds4.Count;

                foreach (long nRecNo in aModifiedRecords)
                {
                    scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, nRecNo, nRecNo);

                    bInserted = false;
                    for (n = nStartIdx; !bInserted && n < scaleCmds4.Count; n++)
                    {
                        scaleCmd2 = (SlpScaleCmd)(scaleCmds4[n]);
                        if (nRecNo < scaleCmd2.m_nStartRecNo)
                        {
                            scaleCmds4.Insert(n, scaleCmd);
                            bInserted = true;
                        }
                    }
                    if (!bInserted)
                    {
                        scaleCmds4.Add(scaleCmd);
                    }
                }
            }

            // For PLU imports with bitmap creation, the helpers collect extra commands. These are
            // sorted with SlpScaleCmdComparer and inserted one by one at indexes 0, 1 and onward,
            // so they form an ordered block ahead of every other queued command.
            if (m_nImportData == SlpDataTableId.PLU && DescBitmapUtil.IsCreateBitmap())
            {
                List<SlpScaleCmd> emptyBitmapCmds = new List<SlpScaleCmd> {};
                if (aDeletedRecords.Count > 0)
                {
                    GetPluEmptyBitmapCmd(aDeletedRecords, emptyBitmapCmds);
                }
                if (aModifiedRecords.Count > 0)
                {
                    nSlpError = GetPluBitmapCmd(aModifiedRecords, emptyBitmapCmds);
                    if (nSlpError != SlpErrCode.OK)
                    {
                        return nSlpError;
                    }
                }

                if (emptyBitmapCmds.Count > 0)
                {
                    emptyBitmapCmds.Sort(new SlpScaleCmdComparer());
                    for (int i = 0; i < emptyBitmapCmds.Count; i++)
                    {
                        scaleCmds4.Insert(i, emptyBitmapCmds[i]);
                    }
                }
            }

            // The message-table counterpart of the PLU bitmap step. Here an error from either
            // helper stops the call before any request.
            if (m_nImportData == SlpDataTableId.TBL_MSG && DescBitmapUtil.IsCreateBitmap())
            {
                List<SlpScaleCmd> emptyBitmapCmds = new List<SlpScaleCmd> { };
                if (aDeletedRecords.Count > 0)
                {
                    nSlpError = GetExtraMsgEmptyBitmapCmd(aDeletedRecords, emptyBitmapCmds);
                    if (nSlpError != SlpErrCode.OK)
                    {
                        return nSlpError;
                    }
                }
                if (aModifiedRecords.Count > 0)
                {
                    nSlpError = GetExtraMsgBitmapCmd(aModifiedRecords, emptyBitmapCmds);
                    if (nSlpError != SlpErrCode.OK)
                    {
                        return nSlpError;
                    }
                }

                if (emptyBitmapCmds.Count > 0)
                {
                    emptyBitmapCmds.Sort(new SlpScaleCmdComparer());
                    for (int i = 0; i < emptyBitmapCmds.Count; i++)
                    {
                        scaleCmds4.Insert(i, emptyBitmapCmds[i]);
                    }
                }
            }
			
            // IZ instruction imports throw away every per-record command. Non-Net4 scales instead
            // get a full delete followed by a send of the table's whole range from MinRecNo to
            // MaxRecNo. scaleCmds2 is left as built.
            if (IsIzInstructionImport)
            {
                scaleCmds4 = new ArrayList();
                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)m_nImportData, 0, 0);
                scaleCmds4.Add(scaleCmd);
                SlpDbTable aTable = m_SlpClient.GetTable(m_nImportData);
                scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)m_nImportData, aTable.MinRecNo, aTable.MaxRecNo);
                scaleCmds4.Add(scaleCmd);
            }

            // The per-record list decides whether anything is sent at all. If it is empty, Net4
            // scales get nothing even when batch commands were built.
            if (scaleCmds4.Count > 0)
            {
                if (m_aNet4ScaleList.Count > 0)
                {
                    nSlpError = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, scaleCmds2, out nReqId);
                }
                if (m_aOtherScaleList.Count > 0)
                {
                    // When both scale groups exist, the returned error and nReqId come from this
                    // second request, and the Net4 request's values are overwritten.
                    nSlpError = m_SlpClient.RequestScaleOp(m_aOtherScaleList, scaleCmds4, out nReqId);
                }
            }

            return nSlpError;
        }
    }
}

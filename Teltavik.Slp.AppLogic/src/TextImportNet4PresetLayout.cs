/*
 * Imports keyboard preset layouts from a delimited text file, then replaces or merges the layout
 * rows of each keyboard on the server. DoNet4PresetsImport opens and decodes the file and builds
 * the import field list with InitImportFieldList. It parses each data line with
 * ReadNet4ImportLines and splits the rows into preset and layout records with
 * PostProcessNet4PresetsImport. Before submitting, it clears old layout rows per keyboard:
 * entirely in Update mode, otherwise through DeleteRecord. The shared m_aImpFields list fixes the
 * column and record positions used by every step, so it must be built before any line is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Windows.Forms;

using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;
using System.Security.Cryptography;
using NET4_PRESETS_DEF_LAYOUT_FIELDS = Teltavik.Slp.SlpApp.NET4_PRESETS_DEF_LAYOUT_FIELDS;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Import of the Net4 preset default layout tables; one instance carries settings and error
    /// state (m_sErrorMsg, m_nErrorLineNo, m_sErrorLine) through a whole DoNet4PresetsImport call.
    /// </summary>
    public class TextImportNet4PresetLayout : TextImport
    {
        private ArrayList m_aUsedKbdNos = new ArrayList();
        /// <summary>
        /// Emptied at the start of every DoNet4PresetsImport call.
        /// </summary>
        private ArrayList m_aScalesToUpdate = new ArrayList();

        public TextImportNet4PresetLayout(SlpClient slpClient, SlpSetupImport importSettings)
            : base(slpClient, importSettings)
        {
        }

        /// <summary>
        /// Gets the database table being imported
        /// </summary>
        /// <param name="nTableId">Table identifier</param>
        /// <returns>The SLP database table</returns>
        private SlpDbTable GetDbTable(SlpDataTableId nTableId)
        {
            SlpDbTable table = m_SlpClient.GetTable(nTableId);
            // Throwing here rather than returning null lets callers use the table directly; in
            // DoNet4PresetsImport the exception lands in the outer catch and is reported as a
            // failed import.
            if (null == table)
            {
                // Table not found
                throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
            }
            return table;
        }

        /// <summary>
        /// Runs the whole import and returns an error code rather than throwing; every exception is
        /// caught below. On success with data, aModifiedRecords and aDeletedRecords come from
        /// SubmitRecordUpdates; otherwise they stay null and nReqId stays -1.
        /// </summary>
        public SlpErrCode DoNet4PresetsImport(out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            string logText = null;
            FileStream fs = null;
            StreamReader streamReader = null;
            SlpDbTable net4PresetTable = null;
            SlpDbTable net4PresetLayoutTable = null;

            SlpErrCode nErrCode = SlpErrCode.OK;
            aModifiedRecords = null;
            aDeletedRecords = null;
            nReqId = -1;

            m_aScalesToUpdate.Clear();
            // Set first so the log text and later error reports name the layout table being
            // imported.
            m_nImportData = SlpDataTableId.Net4PresetDefLayout;
            m_ImportSettings.m_bColumnTitles = true; //Always include column titles

            try
            {
                #region Open file
                // The error code is set before throwing so the outer catch keeps FileNotExist
                // instead of substituting its own code.
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    nErrCode = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nErrCode));
                }
                fs = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                TextImportException importException;
                Encoding encoding = null;
                // UTF-8 wins over Unicode when both settings are on; with neither, the code page
                // comes from the configured country version.
                if (SlpUtils.IsExportImportByUTF8())
                    encoding = Encoding.UTF8;
                else if (SlpUtils.IsExportImportByUniCode())
                    encoding = Encoding.Unicode;
                else
                    encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

                streamReader = new StreamReader(fs, encoding);
                // Both tables are fetched up front; if either is missing, GetDbTable throws and
                // nothing is read.
                net4PresetTable = GetDbTable(SlpDataTableId.Net4PresetDefLayout);
                net4PresetLayoutTable = GetDbTable(SlpDataTableId.Net4DefLayoutAssign);

                logText = ResourceManage.GetString("LogTextImport");
                logText = string.Format(logText, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName(m_nImportData), m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(logText);
                m_SlpClient.WriteServerLog(logText);

                // The first line is the column title row; a file with no lines at all returns OK
                // from inside the try, so the finally block still closes the streams but no import
                // error is logged.
                string firstLine = streamReader.ReadLine();
                if (firstLine == null)
                    return SlpErrCode.OK;
                
                // Must run before the lines are read, because the reader and the post-processing
                // both index records by positions in m_aImpFields.
                InitImportFieldList(net4PresetTable, net4PresetLayoutTable);

                ArrayList aRecords = new ArrayList();
                // ReadNet4ImportLines never assigns this list, so it reaches SubmitRecordUpdates
                // as null.
                ArrayList aPriceZones = null;
                ArrayList aOps = new ArrayList();
                #region Read the file and fill in record arrays
                m_nErrorLineNo = 0;
                m_sErrorLine = string.Empty;
                // The inner handlers only record a user-facing message and the failing line, then
                // rethrow; the outer catch sets the error code and logs.
                try
                {
                    if (nErrCode == SlpErrCode.OK)
                    {
                        nErrCode = ReadNet4ImportLines(streamReader, ref aRecords, ref aPriceZones, ref aOps, out importException);
                        // The reader reports line errors through its out parameter; throwing it
                        // here routes them into the catch handlers below.
                        if (importException != null)
                            throw importException;
                    }
                }
                catch (TextImportException lineException)
                {
                    m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    m_nErrorLineNo = lineException.CurrentLineNo;
                    m_sErrorLine = lineException.CurrentLine;
                    throw;
                }
                catch (Exception)
                {
                    m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    throw;
                }
                #endregion

                // No data lines means nothing is deleted or submitted; the finally block still
                // closes the file.
                if (aRecords.Count == 0)
                {
                    return nErrCode;
                }

                //Post-process records
                ArrayList aNet4PresetFieldIds;
                ArrayList aNet4PresetLayoutFieldIds;
                ArrayList aNet4PresetRecords;
                ArrayList aNet4PresetLayoutRecords;
                // Splits each parsed row into a preset record (one per keyboard) and a layout
                // record (one per row).
                nErrCode = PostProcessNet4PresetsImport(aRecords, out aNet4PresetFieldIds, out aNet4PresetLayoutFieldIds, out aNet4PresetRecords, out aNet4PresetLayoutRecords);

                //Submit the update to SlpServer
                if (nErrCode == SlpErrCode.OK && aNet4PresetRecords.Count > 0)
                {
                    //Before submitting the import record the server must
                    //clear existing records.
                    ArrayList aRecOpTypes = new ArrayList();
                    // One operation type per layout record, all equal to the configured import
                    // mode, matching SubmitRecordUpdates' per-record list.
                    for (int i = 0; i < aNet4PresetLayoutRecords.Count; i++)
                        aRecOpTypes.Add(m_ImportSettings.m_TextImportOpType);
                    // Get the keyboard numbers of all preset records
                    ArrayList aKeybNos = new ArrayList();
                    // Position 0 of each preset record is the keyboard number; a keyboard whose
                    // rows are not contiguous in the file yields more than one preset record and
                    // appears here more than once.
                    foreach (System.Collections.ArrayList aPresetRecord in aNet4PresetRecords)
                    {
                        aKeybNos.Add(Convert.ToInt64(aPresetRecord[0]));
                    }
                    if (nErrCode == SlpErrCode.OK && aNet4PresetLayoutRecords.Count > 0)
                    {
                        // Update mode removes every existing layout row of the keyboard; any other
                        // mode goes through DeleteRecord, which removes only the keys present in
                        // the import and, for UpdateOnlyExisting, renumbers the rest.
                        if (m_ImportSettings.m_TextImportOpType == DataOpType.Update)
                        {
                            //Overwrite
                            if (m_ImportSettings.m_bIsSingleKeyboard)
                                nErrCode = net4PresetLayoutTable.Delete((long)m_ImportSettings.m_nKeyboardNo);
                            else
                            {
                                // The loop stops at the first keyboard that fails, leaving later
                                // keyboards untouched; the submission below is then skipped.
                                foreach (long keyboardNo in aKeybNos)
                                {
                                    nErrCode = net4PresetLayoutTable.Delete(keyboardNo);
                                    if (nErrCode != SlpErrCode.OK)
                                        break;
                                }
                            }
                        }
                        else
                        {
                            //Overwrite Changed
                            if (m_ImportSettings.m_bIsSingleKeyboard)
                                nErrCode = DeleteRecord(net4PresetLayoutTable, m_ImportSettings.m_nKeyboardNo, aNet4PresetLayoutRecords);
                            else
                            {
                                // DeleteRecord can rewrite values inside aNet4PresetLayoutRecords,
                                // so it has to run before the records are submitted.
                                foreach (long keyboardNo in aKeybNos)
                                {
                                    nErrCode = DeleteRecord(net4PresetLayoutTable, keyboardNo, aNet4PresetLayoutRecords);
                                    if (nErrCode != SlpErrCode.OK)
                                        break;
                                }
                            }
                        }

                        if (nErrCode == SlpErrCode.OK)
                        {
                            // Only the layout records go to the server; the preset records serve
                            // here to supply the keyboard numbers whose rows are cleared.
                            nErrCode = m_SlpClient.SubmitRecordUpdates(
                                SlpDataTableId.Net4DefLayoutAssign,
                                aNet4PresetLayoutFieldIds,
                                aNet4PresetLayoutRecords,
                                aPriceZones,
                                aRecOpTypes,
                                null,
                                out aModifiedRecords,
                                out aDeletedRecords);
                        }
                    }
                }
            #endregion

            }
            catch (Exception e)
            {
                // Exceptions that arrive with no specific code are reported as FileNotExist.
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.FileNotExist;
                SlpClient.m_EventLog.LogException(e);
                // A message already set by the line-parsing handlers is kept in preference to the
                // raw exception text.
                if (string.IsNullOrEmpty(m_sErrorMsg))
                    m_sErrorMsg = e.Message;
            }
            finally
            {
                // Runs on the early returns as well, so the file handle is released on every path.
                if (streamReader != null)
                    streamReader.Close();
                if (fs != null)
                    fs.Close();
                if (null != net4PresetTable)
                    net4PresetTable = null;
                if (null != net4PresetLayoutTable)
                    net4PresetLayoutTable = null;
            }

            // Determine if import was successful
            if (nErrCode != SlpErrCode.OK)
            {
                // Error logging is reached only after the try block ends; the early OK returns
                // never get here.
                logText = ResourceManage.GetString("LogTextImportError");
                logText = string.Format(logText, SlpUtils.GetErrorMessage(nErrCode));
                SlpClient.m_EventLog.LogError(logText);
                m_SlpClient.WriteServerLog(logText);

                // The failing line is logged only when a line-level error recorded it.
                if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                    SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
            }
            return nErrCode;
        }

        /// <summary>
        /// Returns the field ids that the records built for the given table are submitted with, or
        /// null for any other table.
        /// </summary>
        private ArrayList GetDbTableFieldIdList(SlpDataTableId nTableId)
        {
            ArrayList aFieldIds = new ArrayList();
            switch (nTableId)
            {
                case SlpDataTableId.Net4PresetDefLayout:
                    // Seven fixed ids for the preset table, one per value
                    // PostProcessNet4PresetsImport puts in each preset record.
                    aFieldIds.Add(0);
                    aFieldIds.Add(1);
                    aFieldIds.Add(2);
                    aFieldIds.Add(3);
                    aFieldIds.Add(4);
                    aFieldIds.Add(5);
                    aFieldIds.Add(6);
                    break;
                case SlpDataTableId.Net4DefLayoutAssign:
                    // Enum.GetValues yields the values sorted by value, and the loop stops at the
                    // END marker, so only ids below it are listed.
                    foreach (int field in Enum.GetValues(typeof(NET4_PRESETS_DEF_LAYOUT_FIELDS)))
                    {
                        if (field == (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.NET4_PRESETS_DEF_LAYOUT_FIELDS_END)
                            break;
                        aFieldIds.Add(field);
                    }
                    break;
                default:
                    // An unknown table yields null rather than an empty list.
                    aFieldIds = null;
                    break;
            }
            return aFieldIds;
        }

        /// <summary>
        /// Walks m_aImpFields over every parsed row. A preset record is emitted whenever the
        /// keyboard number changes, and each row gives a layout record that starts with the
        /// keyboard number, followed by the layout field values. Always returns OK; conversion
        /// errors surface as exceptions to the caller.
        /// </summary>
        private SlpErrCode PostProcessNet4PresetsImport(ArrayList aRecords, out ArrayList aNet4PresetFieldIds, out ArrayList aNet4PresetLayoutFieldIds,
                                                            out ArrayList aNet4PresetRecords, out ArrayList aNet4PresetLayoutRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            ImportField importField = null;
            int keyboardNo = 0;
            int presetKbdNo = 0;
            string presetName = "";
            // Offset between a layout field's id and its position in a parsed row: a layout field
            // with id 1 is read from row position 7, right after the keyboard number and six
            // preset values.
            int netPresentKeybNoIdx = 6;
            int presetKeybIntValue = 0;
            string presetNameKeybValue = "";
            // Never changed in this method, so the offsets below reduce to the plain field id.
            int jump_counter = 0;

            aNet4PresetFieldIds = GetDbTableFieldIdList(SlpDataTableId.Net4PresetDefLayout);
            aNet4PresetLayoutFieldIds = GetDbTableFieldIdList(SlpDataTableId.Net4DefLayoutAssign);

            aNet4PresetRecords = new ArrayList();
            aNet4PresetLayoutRecords = new ArrayList();

            for (int i = 0; i < aRecords.Count; i++)
            {
                ArrayList aThisRecord = (ArrayList)aRecords[i];

                ArrayList aNet4PresetLayoutRecord = new ArrayList();

                for (int j = 0; j < m_aImpFields.Count; j++)
                {
                    importField = (ImportField)m_aImpFields[j];
                    if (importField == null)
                        continue;

                    // Only the preset table's first field matches both the id and the name; it
                    // triggers the preset record and heads the layout record.
                    if (importField.m_DbField.m_nFieldId == 0 && importField.m_DbField.m_sName == "KeyboardNo")
                    {
                        keyboardNo = Convert.ToInt32(aThisRecord[(int)importField.m_DbField.m_nFieldId + jump_counter]);
                        if (m_ImportSettings.m_bIsSingleKeyboard)
                        {
                            // In single-keyboard mode the configured keyboard number replaces
                            // whatever the row carries.
                            keyboardNo = m_ImportSettings.m_nKeyboardNo;
                        }
                        // presetKbdNo starts at 0, so a first row with keyboard number 0 adds no
                        // preset record; rows are grouped only while equal numbers are adjacent.
                        if (keyboardNo != presetKbdNo)
                        {
                            // We have a new preset keyboard no now
                            int nBaseIdx = (int)importField.m_DbField.m_nFieldId + jump_counter;
                            // The six values after the keyboard number are taken by position: with
                            // the keyboard field at 0, the name is at 1 and the last text at 6.
                            presetName = aThisRecord[nBaseIdx + 1].ToString();
                            int presetValue1 = Convert.ToInt32(aThisRecord[nBaseIdx + 2]);
                            int presetValue2 = Convert.ToInt32(aThisRecord[nBaseIdx + 3]);
                            string presetText1 = aThisRecord[nBaseIdx + 4].ToString();
                            int presetValue3 = Convert.ToInt32(aThisRecord[nBaseIdx + 5]);
                            string presetText2 = aThisRecord[nBaseIdx + 6].ToString();

                            // Add preset record
                            ArrayList aPresetRec = new ArrayList();
                            aPresetRec.Add(keyboardNo);
                            aPresetRec.Add(presetName);
                            aPresetRec.Add(presetValue1);
                            aPresetRec.Add(presetValue2);
                            aPresetRec.Add(presetText1);
                            aPresetRec.Add(presetValue3);
                            aPresetRec.Add(presetText2);

                            aNet4PresetRecords.Add(aPresetRec);

                            presetKbdNo = keyboardNo;
                        }

                        // Every layout record starts with the keyboard number, which DeleteRecord
                        // reads back at position 0.
                        aNet4PresetLayoutRecord.Add(keyboardNo);
                    }
                    else
                    {
                        // Import fields at positions 0 to 6 belong to the preset table, so only
                        // later fields contribute layout values.
                        if (j > netPresentKeybNoIdx)
                        {
                            dbType importType = importField.m_DbField.m_nType;
                            // Byte and integer fields become ints; text and long binary become
                            // strings.
                            if ((importType != dbType.dbByte)
                                && (importType != dbType.dbInteger)
                                && (importType != dbType.dbByte))
                            {
                                if ((importType != dbType.dbText)
                                    && (importType != dbType.dbLongBinary))
                                {
                                    // Fields of any other type add nothing, which moves every
                                    // later value one position left in the layout record.
                                    continue;
                                }
                                presetNameKeybValue = Convert.ToString(aThisRecord[((int)importField.m_DbField.m_nFieldId) + netPresentKeybNoIdx]);
                                presetNameKeybValue = presetNameKeybValue.Trim();
                                // The four-character sequence backslash, x, 0, d written in the
                                // file is turned back into a CRLF line break.
                                presetNameKeybValue = presetNameKeybValue.Replace("\\x0d", "\r\n");
                                aNet4PresetLayoutRecord.Add(presetNameKeybValue);
                                continue;
                            }
                            // Convert.ToInt32 throws on a non-numeric value; the exception
                            // propagates to DoNet4PresetsImport's outer catch.
                            presetKeybIntValue = Convert.ToInt32(aThisRecord[((int)importField.m_DbField.m_nFieldId) + netPresentKeybNoIdx]);
                            aNet4PresetLayoutRecord.Add(presetKeybIntValue);
                        }
                    }
                   
                }
                aNet4PresetLayoutRecords.Add(aNet4PresetLayoutRecord);
            }
            return nErrCode;
        }

        /// <summary>
        /// Init a list of fields to be imported and their respective locations.
        /// The import list should normally be in the same order as the database
        /// columns.
        /// </summary>
        /// <param name="net4Preset">Preset database table</param>
        /// <param name="net4PresetLayout">Preset layout database table</param>
        public void InitImportFieldList(SlpDbTable net4Preset, SlpDbTable net4PresetLayout)
        {
            // Init Field list
            m_aImpFields.Clear();

            // Preset fields come first in table order; their positions 0 to 6 are what the reader
            // and post-processing assume.
            foreach (SlpDbField field in net4Preset.m_aFields)
                m_aImpFields.Add(new ImportField(field, net4Preset));

            foreach (SlpDbField field in net4PresetLayout.m_aFields)
            {
                // The layout table's own keyboard field is left out because each row's keyboard
                // number comes from the first preset column.
                if (field.m_nFieldId != (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.KEYBOARD_NO)
                    m_aImpFields.Add(new ImportField(field, net4PresetLayout));
            }
        }

        /// <summary>
        /// Processes each lines of the import file. The file is parsed an
        /// checked for correctness. Import field values are also validated.
        /// The fields are formated for storage if they pass.
        /// </summary>
        /// <param name="streamReader">File data source</param>
        /// <param name="aRecords">Returns array of parsed Preset records</param>
        /// <param name="aPriceZones">Returns array of parsed price zones</param>
        /// <param name="aOps">Returns array of record operation types</param>
        private SlpErrCode ReadNet4ImportLines(StreamReader streamReader, ref ArrayList aRecords, ref ArrayList aPriceZones, ref ArrayList aOps, out TextImportException e)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            e = null;
            // Skip column headers row
            int lineNoCount = 0;
            // Line numbers are counted only for error reporting; with the header counted, the
            // first data line is number 2.
            if (m_ImportSettings.m_bColumnTitles)
                lineNoCount = 1;
            // Get the first data line
            string line = GetFirstLine(streamReader);
            lineNoCount++;

            // Reading stops at end of file or at the first empty line; any lines after an empty
            // one are ignored.
            while ((line != null) && (line != ""))
            {
                try
                {
                    // Get each field
                    char[] linechars = line.ToCharArray();

                    ArrayList lengths, indices;
                    // Split the text line into the index & length of each field.
                    if (!ParseLine(linechars, out indices, out lengths))
                    {
                        // A line that ParseLine cannot split aborts the whole import; records from
                        // earlier lines are left in aRecords.
                        nErrCode = SlpErrCode.TextFormatError;
                        e = new TextImportException(SlpUtils.GetErrorMessage(nErrCode), lineNoCount, line);
                        return nErrCode;
                    }

                    // With N import fields, the line is rejected if it has fewer field starts than
                    // N, or exactly N fields in multi-keyboard mode, or exactly N+1 in
                    // single-keyboard mode.
                    if (m_ImportSettings.m_bIsSingleKeyboard && lengths.Count == (m_aImpFields.Count + 1)
                        || !m_ImportSettings.m_bIsSingleKeyboard && lengths.Count == m_aImpFields.Count
                        || (m_aImpFields.Count > indices.Count))
                    {
                        string sMsg = ResourceManage.GetString("Net4ImpErrMsg");
                        e = new TextImportException(sMsg, lineNoCount, line);
                        return SlpErrCode.TextFormatError;
                    }

                    // Create a new database aRecord
                    int nIdx = 0;

                    DataOpType opType = m_ImportSettings.m_TextImportOpType;
                    ArrayList aRecord = new ArrayList();
                    // The first column always holds the keyboard number in the file.
                    string sValue = new string(linechars, (int)indices[nIdx], (int)lengths[nIdx]);
                    if (!m_ImportSettings.m_bIsSingleKeyboard)
                    {
                        // A non-numeric keyboard number throws here and is turned into a line
                        // error by the catch below.
                        aRecord.Add(Convert.ToInt32(sValue)); //presetKeyboardNo
                    }
                    else
                    {
                        // In single-keyboard mode the column is read but its value is replaced by
                        // the configured keyboard number.
                        aRecord.Add(m_ImportSettings.m_nKeyboardNo); //presetKeyboardNo
                    }
                    // nRecIdx is the column position in the line and nIdx the position in
                    // m_aImpFields; the two diverge once a column is skipped.
                    int nRecIdx = 1;
                    //No need to parse preset fields
                    nIdx++;
                    
                    while (nIdx < m_aImpFields.Count)
                    {
                        if (!m_ImportSettings.m_bIsSingleKeyboard)
                        {
                            const int jump_counter_position = 7;
                            // In multi-keyboard mode, column 7 is skipped once; from then on,
                            // import field k is read from column k+1, so field 7 comes from column
                            // 8.
                            if ((nIdx == jump_counter_position) && (nRecIdx == jump_counter_position))
                            {
                                // When all preset keyboards, then no need to read id for this yet, it will be added when new preset layout is found
                                // so we have to jump this one layout read but still keep counters aligned
                                nRecIdx++;
                                continue;
                            }
                        }
                        ImportField importField = (ImportField)m_aImpFields[nIdx];
                        if (importField != null)
                        {
                            // Empty (null) import fields still consume a column, since nRecIdx
                            // advances for them too.
                            sValue = new string(linechars, (int)indices[nRecIdx], (int)lengths[nRecIdx]);

                            if (importField.IsDataField)
                            {
                                // Long binary fields carry line breaks as tabs in the file; they
                                // are turned back into newlines before conversion.
                                if (importField.m_DbField.m_nType == dbType.dbLongBinary)
                                {
                                    sValue = sValue.Replace("\t", "\n");
                                }
                                // Only data fields add a value to the record; AddToRecordValues
                                // appends to the record's end.
                                AddToRecordValues(importField, sValue, ref aRecord);
                            }
                        }
                        nRecIdx++;
                        nIdx++;
                    }
                    aRecords.Add(aRecord);
                    aOps.Add((int)opType);

                    // Get the next data line
                    line = streamReader.ReadLine();
                    lineNoCount++;
                }
                catch (Exception ex)
                {
                    // Any conversion or indexing failure is reported as FileNotExist, with the
                    // line and its number kept for the error log.
                    nErrCode = SlpErrCode.FileNotExist;
                    e = new TextImportException(SlpUtils.GetErrorMessage(nErrCode), ex, lineNoCount, line);
                    return nErrCode;
                }
            }
            return nErrCode;
        }

        /// <summary>
        /// Loads the stored layout rows of one keyboard and deletes those whose key location,
        /// group, page and key numbers match an imported row, then writes the rows back with
        /// UpdateChildRows. For UpdateOnlyExisting it first renumbers the remaining rows and
        /// offsets the imported records to follow them.
        /// </summary>
        private SlpErrCode DeleteRecord(SlpDbTable net4PresetLayoutTable, long nKeyboardNo, ArrayList aNet4PresetLayoutRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            DataTable dt = null;

            // A failed load returns its code; the caller then stops processing further keyboards.
            nErrCode = net4PresetLayoutTable.Get(nKeyboardNo, out dt);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            // -1 marks a field not found in m_aImpFields.
            int keybNoColIdx = -1;
            int groupNoColIdx = -1;
            int pageNoColIdx = -1;
            int keyNoColIdx = -1;
            int keyLocationColIdx = -1;
            int labelEnabledColIdx = -1;
            int itemVisualNoColIdx = -1;
            int presetLabelColIdx = -1;

            // The search goes by field id alone across all import fields, from both tables.
            for (int i = 0; i < m_aImpFields.Count; i++)
            {
                switch (((ImportField)m_aImpFields[i]).m_DbField.m_nFieldId)
                {
                    case (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.KEYBOARD_NO:
                        keybNoColIdx = i;
                        break;
                    case (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.KEYAREA_TYPE:
                        keyLocationColIdx = i;
                        break;
                    case (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.GROUP_NO:
                        groupNoColIdx = i;
                        break;
                    case (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.PAGE_NO:
                        pageNoColIdx = i;
                        break;
                    case (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.KEY_NO:
                        keyNoColIdx = i;
                        break;
                    case (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.KEY_ID:
                        itemVisualNoColIdx = i;
                        break;
                    
                    case (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.LABEL_ENABLED:
                        labelEnabledColIdx = i;
                        break;

                    case (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.PRESET_LABEL:
                        presetLabelColIdx = i;
                        break;
                    default: 
                        break;
                }
            }

            // A missing field is not returned as an error code; the exception goes to
            // DoNet4PresetsImport's outer catch.
            if (keybNoColIdx == -1 || keyLocationColIdx == -1 || groupNoColIdx == -1 || pageNoColIdx == -1 || keyNoColIdx == -1 || itemVisualNoColIdx == -1 || labelEnabledColIdx == -1 || presetLabelColIdx == -1)
            {
                string sMsg = ResourceManage.GetString("Net4ImpErrMsg");
                nErrCode = SlpErrCode.TextFormatError;
                throw new Exception(sMsg);
            }

            // Imported layout records are read by fixed positions: 0 is the keyboard number, and 2
            // to 5 are the key location, group, page and key numbers.
            foreach (ArrayList aPresetLayout in aNet4PresetLayoutRecords)
            {
                if (((int)aPresetLayout[0]) == nKeyboardNo)
                {
                    // Remove selected preset layout
                    string keyLocationValue = aPresetLayout[2].ToString();
                    string groupNoValue = aPresetLayout[3].ToString();
                    string pageNoValue = aPresetLayout[4].ToString();
                    string keyNoValue = aPresetLayout[5].ToString();

                    // For example, values 1, 2, 1 and 5 give the filter KeyLocation = 1 and
                    // GroupNo = 2 and PageNo = 1 and KeyNo = 5; the values are inserted unquoted
                    // as numbers.
                    DataRow[] keyRow = dt.Select(string.Format("KeyLocation = {0} and GroupNo = {1} and PageNo = {2} and KeyNo = {3}", keyLocationValue, groupNoValue, pageNoValue, keyNoValue));

                    for (int k = 0; k < keyRow.Length; k++)
                    {
                        // Several imported records can match the same stored row; a row already
                        // marked deleted is skipped.
                        if (keyRow[k].RowState == DataRowState.Deleted)
                            continue;
                        keyRow[k].Delete();
                    }
                }
            }

            // Only UpdateOnlyExisting renumbers; every other mode just writes the remaining rows
            // back.
            if (m_ImportSettings.m_TextImportOpType == DataOpType.UpdateOnlyExisting)
            {
                // Select with only a filter and sort returns current rows, so rows deleted above
                // are excluded; the sort fixes the order for renumbering.
                DataRow[] row = dt.Select("1=1", "KeyLocation, GroupNo, PageNo, KeyNo");

                if (row.Length > 0)
                {
                    int itemNo = 0;

                    List<List<int>> aPresetReNumbers = new List<List<int>>();
                    for (int j = 0; j < row.Length; j++)
                    {
                        int nKeyLocation = net4PresetLayoutTable.GetNumericValue(row[j], (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.KEYAREA_TYPE);
                        int nGroupNo = net4PresetLayoutTable.GetNumericValue(row[j], (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.GROUP_NO);
                        itemNo++;

                        // The remaining rows get KEY_ID values 1, 2, 3 and so on in the sorted
                        // order.
                        net4PresetLayoutTable.SetValue(row[j], (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.KEY_ID, itemNo);

                        // Determine whether we need to renumber any preset labels
                        if (net4PresetLayoutTable.GetNumericValue(row[j], (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.LABEL_ENABLED) == 1)
                        {
                            // Find group
                            int nGroupIdx = 0;
                            // Each entry is a triple: key location, group number and the running
                            // count of label-enabled rows in that group.
                            foreach (List<int> tmp in aPresetReNumbers)
                            {
                                if (tmp[0] == nKeyLocation && tmp[1] == nGroupNo)
                                    break;
                                nGroupIdx++;
                            }
                            // For example, three label-enabled rows in location 1 and group 2 get
                            // preset labels 1, 2 and 3; a row in another group starts again at 1.
                            if (nGroupIdx < aPresetReNumbers.Count)
                            {
                                // Increment counter
                                aPresetReNumbers[nGroupIdx][2]++;
                            }
                            else
                            {
                                // Create new group
                                List<int> presetGroup = new List<int>();
                                presetGroup.Add(nKeyLocation);
                                presetGroup.Add(nGroupNo);
                                presetGroup.Add(1);
                                aPresetReNumbers.Add(presetGroup);
                            }
                            net4PresetLayoutTable.SetValue(row[j], (int)NET4_PRESETS_DEF_LAYOUT_FIELDS.PRESET_LABEL, aPresetReNumbers[nGroupIdx][2]);
                        }
                    }
                    // Update Net4 Preset Layout records
                    net4PresetLayoutTable.UpdateChildRows(nKeyboardNo, dt);

                    // Update the import array to contain the label numbers
                    if (aPresetReNumbers.Count > 0)
                    {
                        // Imported records for this keyboard continue the numbering after the
                        // stored rows; this happens only when at least one stored row had labels
                        // enabled.
                        foreach (ArrayList aNet4PresetLayout in aNet4PresetLayoutRecords)
                        {
                            if (((int)aNet4PresetLayout[0]) == nKeyboardNo)
                            {
                                int nKeyLocation = (int)aNet4PresetLayout[2];
                                int nGroupNo = (int)aNet4PresetLayout[3];

                                itemNo++;
                                // Position 1 of an imported record receives the next number; with
                                // four stored rows, the first imported record gets 5.
                                aNet4PresetLayout[1] = itemNo;

                                // Position 33 is tested for 1 and position 31 is offset by that
                                // group's count; for example, a group with 2 stored labels turns
                                // an imported value of 1 into 3.
                                if ((int)aNet4PresetLayout[33] == 1)
                                {
                                    // Find group
                                    int nGroupIdx = 0;
                                    foreach (List<int> tmp in aPresetReNumbers)
                                    {
                                        if (tmp[0] == nKeyLocation && tmp[1] == nGroupNo)
                                            break;
                                        nGroupIdx++;
                                    }
                                    int nPresetValue = 0;
                                    // An imported record whose group had no stored label-enabled
                                    // rows keeps its value, since 0 is added.
                                    if (nGroupIdx < aPresetReNumbers.Count)
                                    {
                                        nPresetValue = aPresetReNumbers[nGroupIdx][2];
                                    }
                                    aNet4PresetLayout[31] = (int)(aNet4PresetLayout[31]) + nPresetValue;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Update Net4 Preset Layout records
                    net4PresetLayoutTable.UpdateChildRows(nKeyboardNo, dt);
                }
            }
            else
            {
                // Update Net4 Preset Layout records
                net4PresetLayoutTable.UpdateChildRows(nKeyboardNo, dt);
            }

            // Reached only on success; failures before this either returned early or threw.
            return nErrCode;
        }
    }
}

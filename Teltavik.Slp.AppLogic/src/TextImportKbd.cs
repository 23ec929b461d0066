/*
 * Imports keyboard layouts from a delimited text file into the Keyboard and KeyboardKeys tables,
 * then reassigns the affected keyboards to scales. DoKbdImport drives each run: it opens the file
 * and checks the header prefix against the mode set in the import settings. It then builds the
 * column-to-field map in m_aImpFields, a fixed map for a single keyboard and a header-driven one
 * otherwise, reads the data lines through the base class, and hands the rows to
 * PostProcessSingleKbdImport or PostProcessMultiKbdImport. Those split each row into a keyboard
 * record and a key record, converting colours, key numbers, boldness, font size and key text on
 * the way. In multi mode, GetKbdNo resolves each row's keyboard number, may rewrite scale
 * definitions in the shared setup, and collects scales in m_aScalesToUpdate, which DoKbdImport
 * clears at the start and walks at the end.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    ///     Description of ImportKbd.
    /// </summary>
    public class TextImportKbd : TextImport
    {
        /// <summary>
        /// Ids for the SCALE and SCALEID pseudo-columns, which ParseColumnHeaders builds with no
        /// table behind them. PostProcessMultiKbdImport finds those columns by a null table
        /// together with one of these ids. The values match the third argument given to the
        /// SlpDbField built for each of those headers, so changing only one side breaks the lookup.
        /// </summary>
        private enum KbdFieldId
        {
            ScaleName = 0,
            ScaleId = 1,
            KbdFieldId_end,
        }

        /// <summary>
        ///     Field is set, if imported data comes from SLP3 dump.
        /// </summary>
        private bool m_bIsSlp3KbdFormat;

        /// <summary>
        ///     Container for keyboard numbers used in the last import.
        /// </summary>
        private ArrayList m_aUsedKbdNos = new ArrayList();

        /// <summary>
        /// Scale definitions that GetKbdNo found bound to an imported keyboard number. DoKbdImport
        /// clears the list at the start of each run and calls AssignKeyboardToScale for each entry
        /// at the end. Contains is checked before each add, so an entry is added once.
        /// </summary>
        private ArrayList m_aScalesToUpdate = new ArrayList();

        /// <summary>
        /// All state used by the import (m_SlpClient, m_ImportSettings, m_aImpFields) is held by
        /// the base class and set up through its constructor.
        /// </summary>
        public TextImportKbd(SlpClient slpClient, SlpSetupImport importSettings) : base(slpClient, importSettings)
        {
        }

        /// <summary>
        ///     Get column field types
        /// </summary>
        /// <param name="sColumnTitles"></param>
        /// <param name="keyboardTable"></param>
        /// <param name="kbdKeysTable"></param>
        /// <returns></returns>
        public SlpErrCode ParseColumnHeaders(string sColumnTitles, SlpDbTable keyboardTable, SlpDbTable kbdKeysTable)
        {
            // Rebuilds m_aImpFields with one entry per header column, in column order, so later
            // code can index it by column position. Each name is tried in turn as SCALE, SCALEID,
            // a Keyboard table field, then a KeyboardKeys field. The first match wins, so a name
            // that both tables share maps to the Keyboard table. A line that ParseLine rejects, or
            // any exception, gives TextFormatError; exceptions are also logged.
            SlpErrCode sec = SlpErrCode.OK;
            char cDelimiter = GetDelimiter();
            char[] s = sColumnTitles.ToCharArray();
            string elem;
            ArrayList aFirsts;
            ArrayList aLengths;
            bool isFound;
            SlpDbField dbField = null;
            ImportField impField = null;
            SlpDbTable dbTable = null;

            try
            {
                // The map is rebuilt from scratch on every call, so a failed parse leaves only the
                // columns handled before the failure.
                m_aImpFields.Clear();
                if (!ParseLine(s, out aFirsts, out aLengths))
                {
                    return SlpErrCode.TextFormatError;
                }

                // Firsts and Lengths have same Count
                for (int i = 0; i < aFirsts.Count; i++)
                {
                    // ParseLine supplies start offsets and lengths into s, so each header name is
                    // cut out of the original characters without splitting the line again.
                    elem = new String(s, (int)aFirsts[i], (int)aLengths[i]);
                    isFound = false;
                    dbTable = null;

                    // Header names are compared in upper case, so "Scale" and "scale" both match.
                    // The scale pseudo-fields leave dbTable null, which is how later code tells
                    // them apart from real table fields.
                    if (elem.ToUpper() == "SCALE")
                    {
                        dbField = new SlpDbField(elem, dbType.dbText, 0, 0);
                        isFound = true;
                    }

                    if (elem.ToUpper() == "SCALEID")
                    {
                        dbField = new SlpDbField(elem, dbType.dbInteger, 1, 0);
                        isFound = true;
                    }

                    // The !isFound condition stops the scan at the first matching field and skips
                    // it entirely for the scale pseudo-columns. When nothing matches, dbField is
                    // left on the last field examined, but it goes unused because isFound stays
                    // false.
                    for (int j = 0; !isFound && j < keyboardTable.m_aFields.Count; j++)
                    {
                        dbField = (SlpDbField)keyboardTable.m_aFields[j];
                        if (SlpUtils.IsMatchingField(dbField, elem, m_nImportData))
                        {
                            isFound = true;
                            dbTable = keyboardTable;
                        }
                    }

                    // KeyboardKeys is searched only when neither a scale pseudo-column nor a
                    // Keyboard field matched.
                    for (int j = 0; !isFound && j < kbdKeysTable.m_aFields.Count; j++)
                    {
                        dbField = (SlpDbField)kbdKeysTable.m_aFields[j];
                        if (SlpUtils.IsMatchingField(dbField, elem, m_nImportData))
                        {
                            isFound = true;
                            dbTable = kbdKeysTable;
                        }
                    }

                    if (isFound)
                    {
                        impField = new ImportField(dbField, dbTable);
                        m_aImpFields.Add(impField);
                    }
                    else
                    {
                        // A null placeholder keeps later column indexes aligned with the header;
                        // the post-processing code skips null entries.
                        m_aImpFields.Add(null);
                    }
                }
            }
            catch (Exception ex)
            {
                // DoKbdImport reads the data lines only when this method returns OK, so a partly
                // built map is never used.
                sec = SlpErrCode.TextFormatError;
                SlpApp.theApp.m_EventLog.LogException(ex);
            }

            return sec;
        }

        /// <summary>
        ///     Initialize import field collection to import corresponding CSLP5 file.
        ///     This import could be triggered from Import page, just from Keyboard Detail Page.
        /// </summary>
        /// <param name="keyboardTable"></param>
        /// <param name="kbdKeysTable"></param>
        public void InitKeyboardFields(SlpDbTable keyboardTable, SlpDbTable kbdKeysTable)
        {
            // Builds the fixed column map for a single-keyboard file, whose header is only checked
            // by prefix. The columns are: key number, keyboard type, key fields 2 and 3, sixteen
            // consecutive Keyboard fields starting at BackgroundColour, then key fields 4 through
            // 18, 35 columns in all. PostProcessSingleKbdImport indexes row values by these
            // positions, and DoKbdImport's CheckKbdType call reads column 1 as the keyboard type,
            // so this order must match the file. No entry is null.
            m_aImpFields.Clear();

            // Init keyboardKeys fields.
            m_aImpFields.Add(new ImportField(kbdKeysTable.GetField((int)SlpApp.KBDKEY_FIELDS.KEY_NO), kbdKeysTable));

            // Init Keyboard fields.
            m_aImpFields.Add(new ImportField(keyboardTable.GetField((int)KEYBOARD_FIELDS.KeyboardType), keyboardTable));
            m_aImpFields.Add(new ImportField(kbdKeysTable.GetField(2), kbdKeysTable));

            // Init Again addition keyboardKeys fields.
            m_aImpFields.Add(new ImportField(kbdKeysTable.GetField(3), kbdKeysTable));

            // Init Rest of keyboard filed.
            for (int i = 0; i < 16; i++)
            {
                // The sixteen Keyboard fields are taken by id offset, so they are expected to be
                // contiguous from BackgroundColour.
                m_aImpFields.Add(
                    new ImportField(keyboardTable.GetField((int)KEYBOARD_FIELDS.BackgroundColour + i), keyboardTable));
            }

            // fi runs from 4 to 18: fifteen KeyboardKeys fields that follow the ones added above.
            for (int fi = 4; fi < 19; fi++)
            {
                m_aImpFields.Add(new ImportField(kbdKeysTable.GetField(fi), kbdKeysTable));
            }
        }

        /// <summary>
        ///     Convert color type data to VB6 - CSLP4 version.
        /// </summary>
        /// <param name="nColor"></param>
        /// <returns></returns>
        public int ConvertColor(int nColor)
        {
            // Swaps the lowest and third bytes of the colour value and subtracts 2^24. For
            // non-negative input the result always lies between -16777216 and -1, and anything
            // above the third byte is dropped by the modulo. Example: 255 gives red 255, green 0
            // and blue 0, so 255*65536 - 16777216 = -65536. Both post-processing methods apply it
            // to every keyboard and key colour column.
            int nRed = nColor % 256;
            int nGreen = (nColor / 256) % 256;
            int nBlue = (nColor / (256 * 256)) % 256;
            return (nRed * 256 * 256) + (nGreen * 256) + nBlue - (256 * 256 * 256);
        }

        /// <summary>
        /// Returns a keyboard number that the server reports as unused, that no scale definition is
        /// bound to, and that this instance has not handed out before. The numbers already handed
        /// out are kept in m_aUsedKbdNos, which DoKbdImport does not clear. On a clash it asks the
        /// server for the next unused number above the rejected one and tries again. The loop only
        /// ends by returning, after recording the number in m_aUsedKbdNos.
        /// </summary>
        public int GetUnusedRecordNo()
        {
            bool bIsFound = false;
            int nNewKbdNo = (int)m_SlpClient.GetUnusedRecordNo(SlpDataTableId.Keyboard);

            while (!bIsFound)
            {
                if (m_aUsedKbdNos.Contains(nNewKbdNo))
                {
                    bIsFound = true;
                }

                // This scan is skipped when the number was already found in m_aUsedKbdNos.
                for (int i = 0;
                     !bIsFound && i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count;
                     i++)
                {
                    if (((SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i]).m_nKeyboardId
                        == nNewKbdNo)
                    {
                        bIsFound = true;
                    }
                }
                
                if (!bIsFound)
                {
                    m_aUsedKbdNos.Add(nNewKbdNo);
                    return nNewKbdNo;
                }

                // The server search restarts just above the rejected number, and the flag is
                // cleared so the new candidate goes through both checks again.
                nNewKbdNo = (int)m_SlpClient.GetNextUnusedRecordNo(SlpDataTableId.Keyboard, nNewKbdNo + 1);
                bIsFound = false;
            }

            return -1;
        }

        /// <summary>
        ///     Get Keyboard number and Scale Model by Keyboard-No and Scale-Id.
        /// </summary>
        /// <param name="aRecordValues"></param>
        /// <param name="nKbdNoIdx"></param>
        /// <param name="nScaleModelIdx"></param>
        /// <param name="nScaleIdIdx"></param>
        /// <param name="nScaleModel"></param>
        /// <returns></returns>
        public int GetKbdNo(ArrayList aRecordValues, int nKbdNoIdx, int nScaleModelIdx, int nScaleIdIdx, int nScaleNameIdx, out int nScaleModel)
        {
            // Resolves the keyboard number and scale model for one multi-keyboard row; an index
            // below 0 means that column is absent. A keyboard number in the row wins. Otherwise
            // the scale definition found through the row's scale id supplies one, and
            // GetUnusedRecordNo replaces it when it is 0 or below or shared with another scale.
            // Returns -1 when the row has neither a keyboard number nor a known scale id, and the
            // caller skips such rows. Writes keyboard ids and names into the shared scale setup
            // and adds scales to m_aScalesToUpdate.
            SlpScaleDef scaleDef = null;
            int nKbdNo = -1;

            // Each read checks the index, the row length and null, so an absent or short column
            // leaves the default in place.
            if (nKbdNoIdx >= 0 && aRecordValues.Count > nKbdNoIdx && aRecordValues[nKbdNoIdx] != null)
            {
                nKbdNo = (int)aRecordValues[nKbdNoIdx];
            }

            // get ScaleDef/ScaleModel/ScaleName by Scale-Id for SLP3 format only.
            if (nScaleIdIdx >= 0 && aRecordValues.Count > nScaleIdIdx && aRecordValues[nScaleIdIdx] != null)
            {
                int nScaleId = (int)aRecordValues[nScaleIdIdx];
                // When no scale definition has this id, the row is handled as if no scale id were
                // given: the row's keyboard number and type column are used.
                scaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
                if (scaleDef != null)
                {
                    string name = "";
                    if (nScaleNameIdx >= 0 && aRecordValues.Count > nScaleNameIdx && aRecordValues[nScaleNameIdx] != null)
                    {
                        name = (string)aRecordValues[nScaleNameIdx];
                    }

                    if (nKbdNo >= 0)
                    {
                        // A keyboard number in the row is written straight into the scale
                        // definition, binding that scale to it.
                        scaleDef.m_nKeyboardId = nKbdNo;
                    }

                    // An empty name is written back only when the row also has a keyboard number.
                    // Example: keyboard 5 with an empty Scale column clears the scale's name,
                    // while a row with neither keeps the old name.
                    if (nKbdNo >= 0 || name.Length > 0)
                    {
                        scaleDef.m_sName = name;
                    }
                }
            }

            // Fet ScaleModel.
            if (scaleDef != null)
            {
                // A known scale's model takes precedence over any type column in the row.
                nScaleModel = (int)scaleDef.m_nModel;
            }
            else if (nScaleModelIdx >= 0)
            {
                nScaleModel = (int)aRecordValues[nScaleModelIdx];
                if (m_bIsSlp3KbdFormat)
                {
                    // SLP3 type values are mapped: 0 to ML3i_Pro, 6 to Single_Pro, and 8 and 10 to
                    // Counter_Pro. Any other value passes through unchanged, as in the
                    // post-processing methods and CheckKbdType.
                    switch (nScaleModel)
                    {
                        case 0: // AWS1
                            nScaleModel = (int)SlpScaleModel.ML3i_Pro;
                            break;
                        case 6: // Single Floor
                            nScaleModel = (int)SlpScaleModel.Single_Pro;
                            break;
                        case 8: // Counter
                        case 10:
                            nScaleModel = (int)SlpScaleModel.Counter_Pro;
                            break;
                    }
                }
            }
            else
            {
                // With neither a known scale nor a type column, the model is 0.
                nScaleModel = 0;
            }

            // Example: the row has no keyboard number, scale 3 is bound to keyboard 5, and scale 4
            // is also bound to 5. The loop finds scale 4, so scale 3 gets a new number from
            // GetUnusedRecordNo. Had only scale 3 used 5, the row would go to keyboard 5.
            if (nKbdNo < 0 && scaleDef != null)
            {
                if (scaleDef.m_nKeyboardId > 0)
                {
                    nKbdNo = scaleDef.m_nKeyboardId;

                    // Don't use any keyboard which is used by another scale.
                    bool bIsFound = false;
                    foreach (SlpScaleDef scaleDef1 in SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs)
                    {
                        // The reference comparison keeps the row's own scale definition out of the
                        // clash check.
                        if (scaleDef1.m_nKeyboardId == nKbdNo && scaleDef1 != scaleDef)
                        {
                            bIsFound = true;
                            break;
                        }
                    }

                    if (bIsFound)
                    {
                        nKbdNo = GetUnusedRecordNo();
                        scaleDef.m_nKeyboardId = nKbdNo;
                    }
                }
                else
                {
                    nKbdNo = GetUnusedRecordNo();
                    scaleDef.m_nKeyboardId = nKbdNo;
                }
            }

            // Only a positive number collects scales. Every scale of model AWS2, Counter_Pro,
            // ML3i_Pro or Single_Pro now bound to this keyboard is queued once, including scales
            // other than the row's own.
            if (nKbdNo > 0)
            {
                // Add to scale to be updated.
                foreach (SlpScaleDef scaleDef1 in SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs)
                {
                    if ((scaleDef1.m_nModel == SlpScaleModel.AWS2)
                        || (scaleDef1.m_nModel == SlpScaleModel.Counter_Pro)
                        || (scaleDef1.m_nModel == SlpScaleModel.ML3i_Pro)
                        || (scaleDef1.m_nModel == SlpScaleModel.Single_Pro))
                    {
                        if ((scaleDef1.m_nKeyboardId == nKbdNo) && !m_aScalesToUpdate.Contains(scaleDef1))
                        {
                            m_aScalesToUpdate.Add(scaleDef1);
                        }
                    }
                }
            }

            return nKbdNo;
        }

        /// <summary>
        /// Turns rows from a headed multi-keyboard file into Keyboard and KeyboardKeys records,
        /// plus the field id lists that describe their columns. Keyboard records hold the number,
        /// the model, then every mapped Keyboard column except the keyboard number, in column
        /// order. Key records hold the keyboard number, then every mapped KeyboardKeys column. A
        /// new keyboard record starts only when a row's keyboard number differs from the previous
        /// accepted row's, so a keyboard's rows are expected to be adjacent. Any exception yields
        /// TextFormatError, with the out lists as far as they were built.
        /// </summary>
        private SlpErrCode PostProcessMultiKbdImport(ArrayList aRecords,
            SlpDbTable keyboardTable, SlpDbTable kbdKeysTable,
            out ArrayList aKeyboardFieldIds,
            out ArrayList aKbdKeyFieldIds,
            out ArrayList aKeyboardRecords,
            out ArrayList aKbdKeyRecords)
        {
            SlpErrCode sec = SlpErrCode.OK;
            ImportField impField = null;
            ArrayList aKeyboardRecord;
            ArrayList aKbdKeyRecord;
            int z;
            int nKbdNoFieldIdx = -1;
            int nScaleIdFieldIdx = -1;
            int nScaleTypeFieldIdx = -1;
            int nScaleNameFieldIdx = -1;
            int nKbdNo;
            int nScaleModel;
            int nOldKbdNo = -1;

            aKeyboardFieldIds = null;
            aKbdKeyFieldIds = null;
            aKeyboardRecords = null;
            aKbdKeyRecords = null;

            try
            {
                // The first pass finds the column positions of the keyboard number, the type, the
                // scale name and the scale id. A missing column leaves its index at -1, which
                // GetKbdNo treats as absent.
                for (int i = 0; i < m_aImpFields.Count; i++)
                {
                    impField = (ImportField)m_aImpFields[i];
                    if (impField != null)
                    {
                        if (impField.m_Table == keyboardTable && impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.KEYBOARD_NO)
                        {
                            nKbdNoFieldIdx = i; // for "Keyboard No.
                        }
                        else if (impField.m_Table == keyboardTable && impField.m_DbField.m_nFieldId == (int)KEYBOARD_FIELDS.KeyboardType)
                        {
                            nScaleTypeFieldIdx = i; // for SLP3
                        }
                        else if (impField.m_Table == null && impField.m_DbField.m_nFieldId == (int)KbdFieldId.ScaleName)
                        {
                            nScaleNameFieldIdx = i; // for SLP3
                        }
                        else if (impField.m_Table == null && impField.m_DbField.m_nFieldId == (int)KbdFieldId.ScaleId)
                        {
                            nScaleIdFieldIdx = i; // for SLP3
                        }
                    }
                }

                // Keyboard import records.
                aKeyboardFieldIds = new ArrayList();
                aKbdKeyFieldIds = new ArrayList();

                // Record positions 0 and 1 are always filled with the number and the model, so the
                // field list starts with the same two ids to match them.
                aKeyboardFieldIds.Add((int)KEYBOARD_FIELDS.KeyboardNo); // = KbdKeyId
                aKeyboardFieldIds.Add((int)KEYBOARD_FIELDS.KeyboardType);
                aKbdKeyFieldIds.Add((int)SlpApp.KBDKEY_FIELDS.KEYBOARD_NO);

                // The field lists are built in the same column order the record loops use below,
                // which keeps list and record positions aligned.
                foreach (ImportField field in m_aImpFields)
                {
                    if (field != null)
                    {
                        if (field.m_Table == keyboardTable && field.m_DbField.m_nFieldId != (int)SlpApp.KBDKEY_FIELDS.KEYBOARD_NO) // != KbdKeyId 
                        {
                            aKeyboardFieldIds.Add(field.m_DbField.m_nFieldId);
                        }
                        else if (field.m_Table == kbdKeysTable)
                        {
                            aKbdKeyFieldIds.Add(field.m_DbField.m_nFieldId);
                        }
                    }
                }

                aKeyboardRecords = new ArrayList();
                aKbdKeyRecords = new ArrayList();
                foreach (ArrayList aRecordValues in aRecords)
                {
                    // Get keyboard no and scale model
                    nKbdNo = GetKbdNo(aRecordValues, nKbdNoFieldIdx, nScaleTypeFieldIdx, nScaleIdFieldIdx, nScaleNameFieldIdx, out nScaleModel);
                    // Rows with no resolvable keyboard number are dropped without raising an
                    // error.
                    if (nKbdNo < 0)
                    {
                        continue; // keyboards detail line is not allowed.
                    }

                    // Keyboard-level values come from the first row of each keyboard; later rows
                    // of the same keyboard only add keys.
                    if (nKbdNo != nOldKbdNo)
                    {
                        // Init array.
                        aKeyboardRecord = new ArrayList();

                        // Save last keyboard number.
                        nOldKbdNo = nKbdNo;

                        // Set 0: Barchart Record ID.
                        aKeyboardRecord.Add(nKbdNo);

                        // Set 1: Keyboard type.
                        aKeyboardRecord.Add(nScaleModel);

                        // z counts only mapped columns, so row values are read by their position
                        // among the non-null entries of m_aImpFields. The loop also stops once z
                        // reaches the row's length, so a short row contributes fewer values.
                        z = 0;
                        for (int i = 0; i < m_aImpFields.Count && z < aRecordValues.Count; i++)
                        {
                            impField = (ImportField)m_aImpFields[i];
                            if (impField != null)
                            {
                                if (impField.m_Table == keyboardTable &&
                                    impField.m_DbField.m_nFieldId != (int)SlpApp.KBDKEY_FIELDS.KEYBOARD_NO) // != KbdKeyId
                                {
                                    // A Keyboard field id between BackgroundColour and
                                    // PageTextColour is treated as a colour and passed through
                                    // ConvertColor.
                                    if (impField.m_DbField.m_nFieldId >= (int)KEYBOARD_FIELDS.BackgroundColour
                                        && impField.m_DbField.m_nFieldId <= (int)KEYBOARD_FIELDS.PageTextColour)
                                    {
                                        // chaning Color Data
                                        aKeyboardRecord.Add(ConvertColor((int)aRecordValues[z]));
                                    }
                                    else if (impField.m_DbField.m_nFieldId == (int)KEYBOARD_FIELDS.KeyboardType)
                                    {
                                        // CSLP3 keyboard type setting
                                        int nVal = (int)aRecordValues[z];
                                        // The same SLP3 type mapping as in GetKbdNo applies; for
                                        // example, 10 becomes Counter_Pro.
                                        if (m_bIsSlp3KbdFormat)
                                        {
                                            switch (nVal)
                                            {
                                                case 0: // AWS1
                                                    nVal = (int)SlpScaleModel.ML3i_Pro;
                                                    break;
                                                case 6: // Single Floor Stnd
                                                    nVal = (int)SlpScaleModel.Single_Pro;
                                                    break;
                                                case 8: // Counter
                                                case 10:
                                                    nVal = (int)SlpScaleModel.Counter_Pro;
                                                    break;
                                            }
                                        }

                                        aKeyboardRecord.Add(nVal);
                                    }
                                    else
                                    {
                                        aKeyboardRecord.Add(aRecordValues[z]);
                                    }
                                }

                                // z advances for every mapped column, including the KeyboardKeys
                                // columns skipped here, so it stays in step with the row values.
                                z++;
                            }
                        }

                        aKeyboardRecords.Add(aKeyboardRecord);
                    }

                    // Init keyboards array.
                    aKbdKeyRecord = new ArrayList();

                    // Set 0: Keyboard no.
                    aKbdKeyRecord.Add(nOldKbdNo);

                    z = 0;
                    for (int i = 0; i < m_aImpFields.Count && z < aRecordValues.Count; i++)
                    {
                        impField = (ImportField)m_aImpFields[i];
                        if (impField != null)
                        {
                            if (impField.m_Table == kbdKeysTable)
                            {
                                if (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.KEY_NO)
                                {
                                    // KeyType(KbdType-field-id == 1) 241==>240, 240==>0 
                                    int nVal = (int)aRecordValues[z];
                                    // Key numbers shift down by one, with 0 and -1 as special
                                    // cases: 1 becomes 0 and 37 becomes 36, while 0 becomes 240
                                    // and -1 becomes 241.
                                    if (nVal == 0)
                                    {
                                        nVal = 240;
                                    }
                                    else if (nVal == -1)
                                    {
                                        nVal = 241;
                                    }
                                    else
                                        nVal--;

                                    aKbdKeyRecord.Add(nVal);
                                }
                                else if ((impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.BKGCOLOR) ||
                                         (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.CHARCOLOR))
                                {
                                    // text color
                                    aKbdKeyRecord.Add(ConvertColor((int)aRecordValues[z]));
                                }
                                else if (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.IS_BOLD) // 13 fieldId = isStreched
                                {
                                    int nVal = 0;
                                    // A value above 500 counts as set: for example, 700 gives 1
                                    // and 400 gives 0.
                                    if ((int)aRecordValues[z] > 500)
                                    {
                                        nVal = 1;
                                    }

                                    aKbdKeyRecord.Add(nVal);
                                }
                                else if (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.FONTSIZE) // 12
                                {
                                    int nVal = (int)aRecordValues[z];
                                    // Font size is scaled by ten, so 12 becomes 120.
                                    nVal *= 10;
                                    aKbdKeyRecord.Add(nVal);
                                }
                                else if (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.KEYTEXT)
                                {
                                    string text = (string)aRecordValues[z];
                                    // Missing text becomes empty, and each "~~" pair becomes a
                                    // line break, so "BIG~~APPLE" turns into two lines.
                                    if (text == null)
                                        text = "";
                                    text = text.Replace("~~", "\n");
                                    aKbdKeyRecord.Add(text);
                                }
                                else
                                {
                                    aKbdKeyRecord.Add(aRecordValues[z]);
                                }
                            }

                            z++;
                        }
                    }

                    // Every accepted row yields one key record, including the row that started its
                    // keyboard.
                    aKbdKeyRecords.Add(aKbdKeyRecord);
                }
            }
            catch (Exception ex)
            {
                sec = SlpErrCode.TextFormatError;
                SlpClient.m_EventLog.LogException(ex);
                // m_sErrorMsg is set here for display. DoKbdImport skips the record submission on
                // a non-OK code.
                m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
            }

            return sec;
        }
        
        /// <summary>
        /// Check the value of the KeyboardType/Scale Model acceptance.
        /// </summary>
        /// <param name="aKbdRecord"></param>
        /// <param name="nFieldId"></param>
        /// <returns>
        ///     True    : Accept.
        ///     False   : DontAccept.
        /// </returns>
        private bool CheckKbdType(ArrayList aKbdRecord, int nFieldId)
        {
            // free style is acceptance always.
            if (m_ImportSettings.m_nKeyboardType == (int)SlpScaleModel.AWS) 
            {
                // With the AWS keyboard type configured, any type in the file is accepted without
                // reading the record.
                return true;
            }

            // Get typeValue.
            int nValue = Convert.ToInt32(aKbdRecord[nFieldId]);

            // SLP3 format is needed to convert. 
            if (m_bIsSlp3KbdFormat)
            {
                // SLP3 file values are mapped before the comparison, so an SLP3 value of 6 matches
                // a configured Single_Pro.
                switch (nValue)
                {
                    case 0: // AWS1
                        nValue = (int)SlpScaleModel.ML3i_Pro;
                        break;
                    case 6: // Single Floor Stnd
                        nValue = (int)SlpScaleModel.Single_Pro;
                        break;
                    case 8: // Counter
                    case 10:
                        nValue = (int)SlpScaleModel.Counter_Pro;
                        break;
                }
            }

            // Only same.
            if (m_ImportSettings.m_nKeyboardType == nValue)
            {
                return true;
            }

            // Any other value rejects the file, which DoKbdImport reports as a keyboard type
            // mismatch.
            return false;
        }

        /// <summary>
        /// Turns rows from a single-keyboard file into one Keyboard record and one key record per
        /// row, all under one keyboard number. Row values are indexed directly by column position,
        /// which works because InitKeyboardFields maps every column with no null entries. The
        /// number comes from the settings when positive, otherwise from the server's next unused
        /// number; a result of 0 or less aborts with TextFormatError. An empty row list also
        /// returns TextFormatError, after the field id lists are already built.
        /// </summary>
        private SlpErrCode PostProcessSingleKbdImport(ArrayList aRecords,
            SlpDbTable keyboardTable, SlpDbTable kbdKeysTable,
            out ArrayList aKeyboardFieldIds,
            out ArrayList aKbdKeyFieldIds,
            out ArrayList aKeyboardRecords,
            out ArrayList aKbdKeyRecords)
        {
            SlpErrCode sec = SlpErrCode.OK;
            ArrayList aKeyboardRecord;
            ArrayList aKbdKeyRecord;

            aKeyboardFieldIds = null;
            aKbdKeyFieldIds = null;
            aKeyboardRecords = null;
            aKbdKeyRecords = null;

            try
            {
                int nKbdNo;
                if (m_ImportSettings.m_nKeyboardNo > 0)
                {
                    nKbdNo = m_ImportSettings.m_nKeyboardNo;
                }
                else
                {
                    nKbdNo = (int)m_SlpClient.GetUnusedRecordNo(SlpDataTableId.Keyboard);
                }

                if (nKbdNo <= 0)
                {
                    // Raised as an exception so the catch below logs it and sets the message shown
                    // to the user.
                    throw new Exception(String.Format("Keyboard import error - Keyboard table full!"));
                }

                // Keyboard import records.
                aKeyboardFieldIds = new ArrayList();
                aKbdKeyFieldIds = new ArrayList();

                // The type column has no fixed second slot here. It follows the number at position
                // 1 only because InitKeyboardFields lists KeyboardType first among the Keyboard
                // fields.
                aKeyboardFieldIds.Add((int)KEYBOARD_FIELDS.KeyboardNo); // = KbdKeyId
                aKbdKeyFieldIds.Add((int)SlpApp.KBDKEY_FIELDS.KEYBOARD_NO); // = KbdKeyId

                foreach (ImportField impField in m_aImpFields)
                {
                    if (impField.m_Table == keyboardTable)
                    {
                        aKeyboardFieldIds.Add(impField.m_DbField.m_nFieldId);
                    }
                    else if (impField.m_Table == kbdKeysTable)
                    {
                        aKbdKeyFieldIds.Add(impField.m_DbField.m_nFieldId);
                    }
                }

                aKeyboardRecords = new ArrayList();
                aKbdKeyRecords = new ArrayList();

                // Get keyboard settings.
                if (aRecords.Count == 0)
                {
                    return SlpErrCode.TextFormatError;
                }

                // Keyboard-level settings come from the first row only; keyboard columns in later
                // rows are ignored.
                ArrayList aRecordValues = (ArrayList)aRecords[0];

                aKeyboardRecord = new ArrayList();

                // Set 0: Barchart Record ID.
                aKeyboardRecord.Add(nKbdNo);

                // Set keyboards type
                for (int i = 0; i < m_aImpFields.Count; i++)
                {
                    ImportField impField = (ImportField)m_aImpFields[i];

                    if (impField.m_Table == keyboardTable)
                    {
                        // A null value is copied through unchanged and skips all conversion.
                        if (aRecordValues[i] != null && impField.m_DbField.m_nFieldId == (int)KEYBOARD_FIELDS.KeyboardType)
                        {
                            int nVal = (int)aRecordValues[i];
                            if (m_bIsSlp3KbdFormat)
                            {
                                switch (nVal)
                                {
                                    case 0: // AWS1
                                        nVal = (int)SlpScaleModel.ML3i_Pro;
                                        break;
                                    case 6: // Single Floor Stnd
                                        nVal = (int)SlpScaleModel.Single_Pro;
                                        break;
                                    case 8: // Counter
                                    case 10:
                                        nVal = (int)SlpScaleModel.Counter_Pro;
                                        break;
                                }
                            }
                            // change "keyboard type"
                            aKeyboardRecord.Add(nVal);
                        }
                        else if ((aRecordValues[i] != null) && (impField.m_DbField.m_nFieldId >= (int)KEYBOARD_FIELDS.BackgroundColour
                            && impField.m_DbField.m_nFieldId <= (int)KEYBOARD_FIELDS.PageTextColour))
                        {
                            // chaning Color Data
                            aKeyboardRecord.Add(ConvertColor((int)aRecordValues[i]));
                        }
                        else
                        {
                            aKeyboardRecord.Add(aRecordValues[i]);
                        }
                    }
                }

                aKeyboardRecords.Add(aKeyboardRecord);

                // Each row, the first one included, becomes one key record.
                foreach (ArrayList aRecordValue in aRecords)
                {
                    // Init keyboards array.
                    aKbdKeyRecord = new ArrayList();

                    // Set 0: Keyboard no.
                    aKbdKeyRecord.Add(nKbdNo);

                    for (int i = 0; i < m_aImpFields.Count; i++)
                    {
                        ImportField impField = (ImportField)m_aImpFields[i];
                        if (impField.m_Table == kbdKeysTable)
                        {
                            // A null value is added as it is, so the KEYTEXT branch below never
                            // sees a null.
                            if (aRecordValue[i] != null)
                            {
                                if (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.KEY_NO)
                                {
                                    // KeyType(KbdType-field-id == 1) 241 ==> 240, 240 ==> 0 
                                    int nVal = (int)aRecordValue[i];
                                    // The same key-number shift as in the multi path applies: 0
                                    // becomes 240, -1 becomes 241, and any other value drops by
                                    // one.
                                    if (nVal == 0)
                                    {
                                        nVal = 240;
                                    }
                                    else if (nVal == -1)
                                    {
                                        nVal = 241;
                                    }
                                    else
                                    {
                                        nVal--;
                                    }

                                    aKbdKeyRecord.Add(nVal);
                                }
                                else if ((impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.BKGCOLOR) ||
                                         (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.CHARCOLOR))
                                {
                                    // edit color setting
                                    aKbdKeyRecord.Add(ConvertColor((int)aRecordValue[i]));
                                }
                                else if (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.IS_BOLD)
                                {
                                    // is Stretched
                                    int nVal = 0;
                                    // A value above 500 gives 1, anything else 0.
                                    if ((int)aRecordValue[i] > 500)
                                    {
                                        nVal = 1;
                                    }

                                    aKbdKeyRecord.Add(nVal);
                                }
                                else if (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.FONTSIZE)
                                {
                                    int nVal = (int)aRecordValue[i];
                                    // Multiplied by ten, so a size of 9 becomes 90.
                                    nVal *= 10;
                                    aKbdKeyRecord.Add(nVal);
                                }
                                else if (impField.m_DbField.m_nFieldId == (int)SlpApp.KBDKEY_FIELDS.KEYTEXT)
                                {
                                    string text = (string)aRecordValue[i];
                                    // Each "~~" in the key text becomes a line break.
                                    text = text.Replace("~~", "\n");
                                    aKbdKeyRecord.Add(text);
                                }
                                else
                                {
                                    aKbdKeyRecord.Add(aRecordValue[i]);
                                }
                            }
                            else
                            {
                                aKbdKeyRecord.Add(aRecordValue[i]);
                            }
                        }
                    }

                    aKbdKeyRecords.Add(aKbdKeyRecord);
                }
            }
            catch (Exception ex)
            {
                sec = SlpErrCode.TextFormatError;
                SlpClient.m_EventLog.LogException(ex);
                m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
            }

            return sec;
        }

        /// <summary>
        /// Reads every Keyboard record and returns the first column of each as an int. Returns null
        /// rather than an empty list when the table gives nothing.
        /// </summary>
        private ArrayList GetKbdNoListFromDb()
        {
            ArrayList aKbdNoDbList = null;
            ArrayList aKbdNoList = new ArrayList();

            m_SlpClient.GetAllRecords(SlpDataTableId.Keyboard, null, out aKbdNoDbList);

            if (aKbdNoDbList == null || aKbdNoDbList.Count == 0)
            {
                return null;
            }

            foreach (ArrayList aNoList in aKbdNoDbList)
            {
                aKbdNoList.Add(Convert.ToInt32(aNoList[0]));
            }

            if (aKbdNoList.Count > 0)
            {
                return aKbdNoList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Decides whether the import may proceed as far as updating goes. If any imported keyboard
        /// number (position 0 of a keyboard record) equals the first value of an existing record in
        /// aRecList, the server must support updating Keyboard data; otherwise the answer is true.
        /// Example: importing keyboards 3 and 9 with 9 already present needs update support. The
        /// break only leaves the inner loop, but the flag is never reset, so one match is enough.
        /// </summary>
        private Boolean IsAllowUpdate(ArrayList aKeyboardRecords, ArrayList aRecList)
        {
            Boolean isReturnValue = false;
            Boolean isAllow = true;

            if (aRecList != null && aRecList.Count > 0)
            {
                // Check is modified keyboards.
                foreach (ArrayList KeyboardRecord in aKeyboardRecords)
                {
                    int nKbdNo = Convert.ToInt32(KeyboardRecord[0]);
                    foreach (ArrayList aValue in aRecList)
                    {
                        if (Convert.ToInt32(aValue[0]) == nKbdNo)
                        {
                            isReturnValue = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Exist Kbd None.
                isReturnValue = false;
            }

            if (isReturnValue)
            {
                if (m_SlpClient.IsDataUpdateSupported(SlpDataTableId.Keyboard) == true)
                {
                    isAllow = true;
                }
                else
                {
                    isAllow = false;
                }
            }

            return isAllow;
        }
        
        /// <summary>
        /// Decides whether adding keyboards is permitted. With no existing records, the server must
        /// support adding Keyboard data. Otherwise the outer loop reassigns the flag for every
        /// keyboard record, so the value left at the end comes from the last record. It is true
        /// when that number is absent from aRecList, which then requires add support, and false
        /// when it is present, which allows the import without asking.
        /// </summary>
        private Boolean IsAllowAddNew(ArrayList aKeyboardRecords, ArrayList aRecList)
        {
            Boolean isReturnValue = false;
            Boolean isAllow = true;

            if (aRecList != null && aRecList.Count > 0)
            {
               // Check is modified keyboards.
               foreach (ArrayList KeyboardRecord in aKeyboardRecords)
               {
                    int nKbdNo = Convert.ToInt32(KeyboardRecord[0]);
                    foreach (ArrayList aValue in aRecList)
                    {
                        if (Convert.ToInt32(aValue[0]) == nKbdNo)
                        {
                            isReturnValue = false;
                            break;
                        }
                        else
                        {
                            isReturnValue = true;
                        }
                    }
               }
            }
            else
            {
                // Exist Kbd None.
                isReturnValue = true;
            }

            if (isReturnValue)
            {
                if (m_SlpClient.IsDataAddSupported(SlpDataTableId.Keyboard) == true)
                {
                    isAllow = true;
                }
                else
                {
                    isAllow = false;
                }
            }

            return isAllow;
        }


        /// <summary>
        /// Runs a whole keyboard import from the file named in the settings and returns an error
        /// code. Failures are logged and leave m_sErrorMsg set rather than throwing. When sending
        /// to scales is on, nReqId carries the request id of the last scale assignment; otherwise
        /// it is -1. The record lists carry the result of the last SubmitRecordUpdates call. Early
        /// returns for an empty file, an empty data list or a refused permission bypass the error
        /// logging at the end.
        /// </summary>
        public SlpErrCode DoKbdImport(out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            SlpErrCode sec = SlpErrCode.OK;
            string sMsg;
            FileStream fsSrce = null;
            StreamReader srceFile = null;
            SlpDbTable keyboardTable = null;
            SlpDbTable kbdKeysTable = null;

            aModifiedRecords = null;
            aDeletedRecords = null;
            nReqId = -1;

            // Cleared on every run, so only scales touched by this file get reassigned.
            m_aScalesToUpdate.Clear();

            m_nImportData = SlpDataTableId.Keyboard;
            // The first line is always read below as a header, and the column-titles setting is
            // forced on to match.
            m_ImportSettings.m_bColumnTitles = true;

            try
            {
                // Check if file exists, open for read.
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    // sec is set before throwing, so the catch keeps FileNotExist instead of
                    // replacing it with TextFormatError.
                    sec = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(sec));
                }

                fsSrce = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read,
                    FileShare.Read);
                
                // The UTF-8 and Unicode settings take priority; otherwise the encoding follows the
                // configured country version.
                Encoding enc = null;
                if (SlpUtils.IsExportImportByUTF8())
                {
                    enc = Encoding.UTF8;
                }
                else if (SlpUtils.IsExportImportByUniCode())
                {
                    enc = System.Text.Encoding.Unicode;
                }
                else
                {
                    enc = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }
                srceFile = new StreamReader(fsSrce, enc);

                // Initialize Keyboard table.
                keyboardTable = m_SlpClient.GetTable(SlpDataTableId.Keyboard);
                if (keyboardTable == null)
                {
                    throw new Exception(String.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
                }

                // Initialize kbdKeys table.
                kbdKeysTable = m_SlpClient.GetTable(SlpDataTableId.KeyboardKeys);
                if (kbdKeysTable == null)
                {
                    throw new Exception(String.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
                }

                // LOG: Importing text file.
                sMsg = ResourceManage.GetString("LogTextImport");
                sMsg = String.Format(sMsg, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName(m_nImportData),
                    m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sMsg);
                m_SlpClient.WriteServerLog(sMsg);

                // Gel first line.
                string sRecordValues = srceFile.ReadLine();
                if (sRecordValues == null)
                {
                    // An empty file ends the import with OK and no changes.
                    return SlpErrCode.OK;
                }

                // Judge format
                string isNewKbdLayout = "KeyNo,SysType,Type";
                string isOldKbdLayout = "KeyNo,KeyboardType,KeyType";
                string isSlp3 = "Keyboard_No,ScaleId,Scale";

                // True only when the header is longer than, and begins with, "KeyNo,SysType,Type".
                // Multi mode requires the "Keyboard_No,ScaleId,Scale" prefix, so this flag can
                // only be set in single-keyboard mode. The flag switches on the SLP3 type mapping
                // in post-processing and in CheckKbdType.
                m_bIsSlp3KbdFormat = (sRecordValues.Length > isNewKbdLayout.Length && sRecordValues.Substring(0, isNewKbdLayout.Length) == isNewKbdLayout); 

                // check the layout
                bool flgIllegalFormat = false;
                // Single mode accepts either keyboard-file prefix, and multi mode only the
                // scale-aware one. Example: a header starting "KeyNo,KeyboardType,KeyType" passes
                // in single mode and fails in multi mode.
                if (m_ImportSettings.m_bIsSingleKeyboard == true)
                {
                    if ((sRecordValues.Length < isNewKbdLayout.Length || sRecordValues.Substring(0, isNewKbdLayout.Length) != isNewKbdLayout)
                        && (sRecordValues.Length < isOldKbdLayout.Length || sRecordValues.Substring(0, isOldKbdLayout.Length) != isOldKbdLayout))
                    {
                        flgIllegalFormat = true;
                    }
                }
                else
                {
                    if (sRecordValues.Length < isSlp3.Length || sRecordValues.Substring(0, isSlp3.Length) != isSlp3)
                    {
                        flgIllegalFormat = true;
                    }
                }
                
                if (flgIllegalFormat == true)
                {
                    // sec is set before throwing, for the same reason as in the missing-file case.
                    sec = SlpErrCode.TextFormatError;
                    throw new Exception(ResourceManage.GetString(String.Format("MsgImportKbdTypeMismatch")));
                }

                if (m_ImportSettings.m_bIsSingleKeyboard)
                {
                    // m_aImpFields must be built before the data lines are read below.
                    InitKeyboardFields(keyboardTable, kbdKeysTable);
                }
                else
                {
                    // make field definition array
                    sec = ParseColumnHeaders(sRecordValues, keyboardTable, kbdKeysTable);
                }

                ArrayList aValueList = new ArrayList();
                ArrayList aRecKeyIdList = null;
                ArrayList aTableInfoList = null;
                ArrayList aUpdRecInfoList = new ArrayList();
                // The error line details are reset so the final log reports only a line recorded
                // in this run's read.
                m_nErrorLineNo = 0;
                m_sErrorLine = String.Empty;

                try
                {
                    if (sec == SlpErrCode.OK)
                    {
                        // The read loop reports a parse failure through its out parameter.
                        // Rethrowing it sends it into the TextImportException handler below.
                        sec = ReadImportLines(srceFile, ref aValueList, ref aRecKeyIdList, ref aTableInfoList, ref aUpdRecInfoList, out TextImportException teiLoopException);
                        if (teiLoopException != null)
                        {
                            throw teiLoopException;
                        }

                        // Check mismatch KeyboardType and Scales.Model .
                        if (m_ImportSettings.m_bIsSingleKeyboard && aValueList.Count > 0)
                        {
                            // Only the first row's column 1, the keyboard type in the fixed single
                            // layout, is checked against the configured type.
                            ArrayList aKbdRecord = (ArrayList)aValueList[0]; // only first data in Single mode.
                            if (CheckKbdType(aKbdRecord, 1) == false)
                            {
                                sec = SlpErrCode.TextFormatError;
                                throw new Exception(ResourceManage.GetString(String.Format("MsgImportKbdTypeMismatch")));
                            }
                        }
                    }
                }
                catch (TextImportException ex)
                {
                    // The failing line number and text are kept for the error log, then the
                    // exception goes on to the outer catch.
                    m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    m_nErrorLineNo = ex.CurrentLineNo;
                    m_sErrorLine = ex.CurrentLine;
                    throw;
                }

                if (aValueList.Count == 0)
                {
                    // With no data rows there is nothing to write, and sec is returned as it is.
                    return sec;
                }

                ArrayList aImpRecKeyIdList = new ArrayList();
                ArrayList aKeyboardFieldIds;
                ArrayList aKbdKeyFieldIds;
                ArrayList aKeyboardRecords;
                ArrayList aKbdKeyRecords;
                if (m_ImportSettings.m_bIsSingleKeyboard)
                {
                    sec = PostProcessSingleKbdImport(aValueList, keyboardTable, kbdKeysTable,
                        out aKeyboardFieldIds,
                        out aKbdKeyFieldIds,
                        out aKeyboardRecords,
                        out aKbdKeyRecords);

                    ArrayList aKeyboardRecord = (ArrayList)aKeyboardRecords[0];
                }
                else
                {
                    sec = PostProcessMultiKbdImport(aValueList, keyboardTable, kbdKeysTable,
                        out aKeyboardFieldIds,
                        out aKbdKeyFieldIds,
                        out aKeyboardRecords,
                        out aKbdKeyRecords);
                }

                foreach (ArrayList aRecord in aKeyboardRecords)
                {
                    // The keyboard numbers from position 0 of each keyboard record are kept as
                    // longs. They are later used as the keys whose existing KeyboardKeys rows get
                    // deleted.
                    aImpRecKeyIdList.Add(Convert.ToInt64(aRecord[0]));
                }

                // Nothing is written when post-processing failed or produced no keyboards.
                if (sec == SlpErrCode.OK && aKeyboardRecords.Count > 0)
                {
                    ArrayList aRecList = null;
                    m_SlpClient.GetAllRecords(SlpDataTableId.Keyboard, null, out aRecList);
                    
                    // Both permission checks run against the same snapshot of existing Keyboard
                    // records, and either refusal returns OperationNotAllowed directly.
                    if (IsAllowUpdate(aKeyboardRecords, aRecList) == false || IsAllowAddNew(aKeyboardRecords, aRecList) == false)
                    {
                        return SlpErrCode.OperationNotAllowed;
                    }

                    ArrayList aDataOpList = new ArrayList();
                    // One operation per keyboard record: Add when the configured keyboard type is
                    // AWS, Update for any other type.
                    for (int i = 0; i < aKeyboardRecords.Count; i++)
                    {
                        if (m_ImportSettings.m_nKeyboardType != (int)SlpScaleModel.AWS)
                        {
                            aDataOpList.Add(DataOpType.Update);
                        }
                        else
                        {
                            aDataOpList.Add(DataOpType.Add);
                        }
                    }

                    // Set keyboards settings and do update.
                    // Don't needed delete others.
                    sec = m_SlpClient.SubmitRecordUpdates(m_nImportData, aKeyboardFieldIds, aKeyboardRecords, aRecKeyIdList,
                        aDataOpList, null, out aModifiedRecords, out aDeletedRecords);

                    // Set keyboards detail and do update.
                    if (sec == SlpErrCode.OK && aKeyboardRecords.Count > 0)
                    {
                        // Delete existing keyboards detail.
                        SlpDbTable subTable = m_SlpClient.GetTable(SlpDataTableId.KeyboardKeys);
                        // The existing keys of every imported keyboard are deleted before the new
                        // key records go in, so the file replaces a keyboard's keys rather than
                        // merging with them. The first failing delete stops the loop and skips the
                        // key submission.
                        foreach (long recKeyId in aImpRecKeyIdList)
                        {
                            sec = subTable.Delete(recKeyId); // KbdKeyId
                            if (sec != SlpErrCode.OK)
                            {
                                break;
                            }
                        }

                        subTable = null;

                        if (sec == SlpErrCode.OK)
                        {
                            // This second call overwrites aModifiedRecords and aDeletedRecords, so
                            // the counts logged on success describe the KeyboardKeys submission.
                            sec = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.KeyboardKeys, aKbdKeyFieldIds, aKbdKeyRecords, aRecKeyIdList,
                                aDataOpList, null, out aModifiedRecords, out aDeletedRecords);
                        }
                    }
                }

                // Assign Keyboard to Scales.
                foreach (SlpScaleDef scaleDef in m_aScalesToUpdate)
                {
                    // This loop does not check sec, so scales collected by GetKbdNo are reassigned
                    // even after a failed submission. nReqId keeps only the id from the last call.
                    m_SlpClient.AssignKeyboardToScale(scaleDef.m_nId, 0, scaleDef.m_nKeyboardId, m_ImportSettings.m_bSendToScales, out nReqId);
                }

                if (!m_ImportSettings.m_bSendToScales)
                {
                    nReqId = -1;
                }

                if (sec == SlpErrCode.OK && aKeyboardRecords.Count > 0)
                {
                    // LOG: Import done.
                    sMsg = ResourceManage.GetString("LogTextImportDone");
                    sMsg = String.Format(sMsg, aModifiedRecords.Count, aDeletedRecords.Count);
                    SlpClient.m_EventLog.LogMessage(sMsg);
                    m_SlpClient.WriteServerLog(sMsg);
                }
            }
            catch (Exception ex)
            {
                if (sec == SlpErrCode.OK)
                {
                    // A code set before the throw, such as FileNotExist, is kept; anything else
                    // becomes TextFormatError.
                    sec = SlpErrCode.TextFormatError;
                }
                SlpClient.m_EventLog.LogException(ex);
                m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
            }
            finally
            {
                if (srceFile != null)
                {
                    // The reader and then the stream are closed on every path, including the early
                    // returns inside the try.
                    srceFile.Close();
                }

                if (fsSrce != null)
                {
                    fsSrce.Close();
                }

                if (keyboardTable != null)
                {
                    keyboardTable = null;
                }

                if (kbdKeysTable != null)
                {
                    kbdKeysTable = null;
                }
            }

            if (sec != SlpErrCode.OK)
            {
                // LOG: Import error.
                sMsg = ResourceManage.GetString("LogTextImportError");
                // Failures are logged with the message for the code, plus the line number and text
                // when the read recorded them.
                sMsg = String.Format(sMsg, SlpUtils.GetErrorMessage(sec));
                SlpClient.m_EventLog.LogError(sMsg);
                m_SlpClient.WriteServerLog(sMsg);
                if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }
            }

            return sec;
        }
    }
}

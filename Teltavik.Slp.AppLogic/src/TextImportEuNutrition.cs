/*
 * Imports nutrition and ingredient texts from a delimited text file, or from an in-memory stream,
 * into the client's custom text table, and can then send the changes to scales.
 * DoEuNutritionImport picks the encoding and opens the source, optionally backing up or copying
 * the file first. It then calls InitImportOp, which maps the title columns to EuNutritionFields
 * numbers and requires a TextNo column. Next, ReadImportLines turns each line into a 76-entry
 * field dictionary plus an operation, and ConvToCustomText packs that dictionary into one custom
 * text record after SqueezeInputItem has compacted empty columns and rows. Parsing errors come
 * back as TextImportException out-parameters and are rethrown. They end up in m_sErrorMsg,
 * m_nErrorLineNo, m_sErrorLine and the event log, and the public method reports them as an
 * SlpErrCode rather than throwing. The title line has to be read by DefineImportFields before
 * ReadImportLines runs, because both read from the same StreamReader position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Microsoft.VisualBasic;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Text importer for the nutrition layout: reads lines through ParseLine, GetFirstLine,
    /// IsCommandTitle and GetOperation, and stores results through m_SlpClient according to
    /// m_ImportSettings.
    /// </summary>
    public class TextImportEuNutrition : TextImport
    {
        /// <summary>
        /// ms may be null, and then DoEuNutritionImport reads the file named by
        /// m_ImportSettings.m_sFilePath instead of the stream.
        /// </summary>
        public TextImportEuNutrition(SlpClient slpClient, SlpSetupImport importSettings, MemoryStream ms)
            : base(slpClient,importSettings)
        {
            this.m_MemoryStream = ms;
        }

        /// <summary>
        /// Looks up a table through the client and raises an exception on a null result instead of
        /// returning null to the caller.
        /// </summary>
        SlpDbTable GetDbTable(SlpDataTableId nTableId)
        {
            SlpDbTable slpTable = this.m_SlpClient.GetTable(nTableId);

            if (slpTable == null)
                throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)this.m_nImportData));
            return slpTable;
        }
        /// <summary>
        /// Runs a whole import and returns the outcome as a code. aModifiedRecords and
        /// aDeletedRecords stay null unless the submission ran, nReqId stays -1 unless sending to
        /// scales ran, and scalelist and cmdlist start as empty lists.
        /// </summary>
        public SlpErrCode DoEuNutritionImport(ImportProgressShow progress, out int nReqId,
           out ArrayList aModifiedRecords, out ArrayList aDeletedRecords, bool bSplitCmd, out ArrayList scalelist,out ArrayList cmdlist)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            string sMsg;

            FileStream fileStream = null;
            StreamReader streamReader = null;
            SlpDbTable slpTable = null;

            aModifiedRecords = null;
            aDeletedRecords = null;
            nReqId = -1;
            scalelist = new ArrayList();
            cmdlist = new ArrayList();

            // Set before anything else because the support check, SubmitRecordUpdates,
            // SendNutrIngredToScales and the log messages all use this table id.
            m_nImportData = SlpDataTableId.CustomText;
            // Returns before any file is opened, backed up or copied; the out parameters already
            // have their default values at this point.
            if (this.m_SlpClient.IsDataUpdateSupported(SlpDataTableId.CustomText) == false)
                return SlpErrCode.OperationNotSupported;

            TextImportException tie;
            ArrayList aFieldIdxs = new ArrayList();
            // Lists every custom text field number from 0 to CUSTOMTEXT_FIELDS_END - 1, telling
            // SubmitRecordUpdates that each record holds all fields in the order ConvToCustomText
            // adds them.
            for (int i = 0; i < (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_FIELDS_END; i++)
            {
                aFieldIdxs.Add(i);
            }

            try
            {
                Encoding encoding = null;
                // UTF-8 takes priority over Unicode (UTF-16), and the country-specific encoding
                // applies only when neither export/import option is set.
                if (SlpUtils.IsExportImportByUTF8())
                {
                    encoding = Encoding.UTF8;
                }
                else if (SlpUtils.IsExportImportByUniCode())
                {
                    encoding = Encoding.Unicode;
                }
                else
                {
                    encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }
                // A supplied memory stream takes precedence, so the file existence check, the
                // backup and the copy to Temp are all skipped for it.
                if (m_MemoryStream != null)
                {
                    streamReader = new StreamReader(m_MemoryStream, encoding);
                }
                else
                {
                    if (!File.Exists(m_ImportSettings.m_sFilePath))
                    {
                        // nErr is set before throwing so the outer catch keeps FileNotExist
                        // instead of replacing it with TextFormatError.
                        nErr = SlpErrCode.FileNotExist;
                        throw new Exception(SlpUtils.GetErrorMessage(nErr));
                    }

                    string importpath = m_ImportSettings.m_sFilePath;

                    //If needed, back up the import file to the backup folder.
                    if (m_ImportSettings.m_bIsBackupFile)
                    {
                        string directoryPath = string.Empty;
                        // The Lite version backs up beside the executable, while other versions
                        // use the configured backup directory; either folder is created when
                        // missing.
                        if (SlpApp.theApp.m_bIsLiteVersion)
                        {
                            //In the Lite version, back up the file to the folder of the executable.
                            directoryPath = Path.GetDirectoryName(Application.ExecutablePath) + @"\Backup\ImportedFile";
                        }
                        else
                        {
                            directoryPath = SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir + Path.DirectorySeparatorChar + "ImportedFile";
                        }
                        if (!Directory.Exists(directoryPath))
                        {
                            Directory.CreateDirectory(directoryPath);
                        }
                        string sFname = Path.GetFileName(importpath);
                        // Splits at the first dot, so for "nutri.v2.txt" the base is "nutri" and
                        // the extension is ".v2.txt". A name without a dot gets an empty
                        // extension.
                        int nDotIdx = sFname.IndexOf(".");
                        if (nDotIdx < 0)
                            nDotIdx = sFname.Length;
                        string newFname = sFname.Substring(0, nDotIdx) +"_";

                        string FileExtention = sFname.Substring(nDotIdx, sFname.Length - nDotIdx);

                        // The copy is named base + "_" + a year, month, day, hour, minute, second
                        // stamp + extension. With overwrite set to true, two imports within the
                        // same second replace the earlier backup.
                        File.Copy(importpath, directoryPath + "\\" + newFname + DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00")+ DateTime.Now.Second.ToString("00")+ FileExtention, true);
                    }

                    //If requested, move the import file to the TEMP folder.
                    if (m_ImportSettings.m_bIsMoveFile)
                    {
                        // We take the drive letter of the system folder (it is guaranteed to be there)
                        // and add TEMP so we now have e.g. C:\Temp, which is created if missing
                        string newLocationPath = Environment.SystemDirectory.Substring(0, 1) + @":\Temp";
                        // The folder is the system drive's Temp directory, created on demand.
                        if (!Directory.Exists(newLocationPath))
                        {
                            Directory.CreateDirectory(newLocationPath);
                        }
                        newLocationPath = newLocationPath + "\\" + Path.GetFileName(importpath);
                        // Copies rather than moves, so the original file stays in place; the rest
                        // of the import reads the copy because importpath is switched to it.
                        File.Copy(importpath, newLocationPath, true);
                        importpath = newLocationPath;
                    }

                    // FileShare.Read lets other processes keep reading the file while the import
                    // holds it open.
                    fileStream = new FileStream(importpath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    streamReader = new StreamReader(fileStream, encoding);
                }

                ArrayList aRecords = new ArrayList();
                ArrayList aOps = new ArrayList();

                // Clears the error position so the error log at the end reports only a line
                // recorded during this run.
                this.m_nErrorLineNo = 0;
                this.m_sErrorLine = string.Empty;

                try
                {
                    List<int> nImpFieldIdList;
                    // Reads the title line, when titles are enabled, and advances the reader, so
                    // this call must come before ReadImportLines.
                    nErr = InitImportOp(streamReader, ref slpTable, out nImpFieldIdList, out tie);

                    // Parsing helpers report layout problems through an out exception; throwing it
                    // here sends every such problem through the catch blocks below.
                    if (tie != null)
                        throw tie;

                    if (nErr == SlpErrCode.OK)
                    {
                        nErr = ReadImportLines(streamReader, nImpFieldIdList, out aRecords, out aOps, out tie);

                        if (tie != null)
                            throw tie;
                    }
                }
                catch (TextImportException tex)
                {
                    // A TextImportException carries the failing line number and text, which are
                    // kept for the error log written at the end.
                    this.m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    this.m_nErrorLineNo = tex.CurrentLineNo;
                    this.m_sErrorLine = tex.CurrentLine;
                    // Rethrown so the outer catch sets the error code and logs the exception; the
                    // layout message set here is not overwritten there.
                    throw;
                }
                catch (Exception)
                {
                    this.m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    throw;
                }

                if (nErr == SlpErrCode.OK)
                {
                    // aRecords and aOps are parallel lists, so record n is applied with operation
                    // n; aFieldIdxs says every record holds all custom text fields.
                    nErr = m_SlpClient.SubmitRecordUpdates(this.m_nImportData, aFieldIdxs, aRecords, null, null, aOps, progress, out aModifiedRecords, out aDeletedRecords);
                }
                // Sending to scales happens only after a successful submission and only when the
                // import settings ask for it.
                if (nErr == SlpErrCode.OK && this.m_ImportSettings.m_bSendToScales == true)
                {
                    nErr = this.m_SlpClient.SendNutrIngredToScales(aModifiedRecords, aDeletedRecords, this.m_nImportData, out nReqId, bSplitCmd, out scalelist,out cmdlist);
                }
                if (nErr == SlpErrCode.OK)
                {
                    sMsg = ResourceManage.GetString("LogTextImportDone");
                    // The log text takes two placeholders: the number of modified records and the
                    // number of deleted records.
                    sMsg = string.Format(sMsg, aModifiedRecords.Count, aDeletedRecords.Count);
                    SlpClient.m_EventLog.LogMessage(sMsg);
                }

            }
            catch (Exception ex)
            {
                // Keeps a code already set, such as FileNotExist, and otherwise reports a text
                // format error.
                if (nErr == SlpErrCode.OK)
                {
                    nErr = SlpErrCode.TextFormatError;
                }
                SlpClient.m_EventLog.LogException(ex);
                // A message already set by the inner catch, for example the layout message, wins
                // over the raw exception text.
                if (string.IsNullOrEmpty(this.m_sErrorMsg))
                {
                    this.m_sErrorMsg = ex.Message;
                }

            }
            finally
            {
                if (streamReader != null)
                {
                    // Closing the StreamReader also closes its underlying stream, so a
                    // MemoryStream passed to the constructor is closed after the import.
                    streamReader.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (slpTable != null)
                {
                    slpTable = null;
                }
            }

            // Failures are written both to the local event log and, through the client, to the
            // server log.
            if (nErr != SlpErrCode.OK)
            {
                sMsg = ResourceManage.GetString("LogTextImportError");
                sMsg = string.Format(sMsg, SlpUtils.GetErrorMessage(nErr));
                SlpClient.m_EventLog.LogError(sMsg);
                this.m_SlpClient.WriteServerLog(sMsg);
                // The failing line is logged only when a line number or line text was recorded by
                // a TextImportException.
                if (!string.IsNullOrEmpty(this.m_sErrorLine) || this.m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }

            }


            return nErr;
        }

        /// <summary>
        /// Prepares the import: fetches the custom text table, maps the title columns to field
        /// numbers and checks that the mapping is usable. Each failure returns a non-OK code
        /// together with an exception in e.
        /// </summary>
        SlpErrCode InitImportOp(StreamReader streamReader,
              ref SlpDbTable slpTable, out List<int> nImpFieldIdList, out TextImportException e)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            e = null;

            // The table is handed back through the ref parameter so the caller can release it in
            // its finally block.
            slpTable = this.m_SlpClient.GetTable(SlpDataTableId.CustomText);
            if (slpTable == null)
                throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)this.m_nImportData));

            // May read the first line from streamReader, which moves the reader past the title
            // row.
            nErr = DefineImportFields(streamReader, slpTable, out nImpFieldIdList);

            if (nErr != SlpErrCode.OK)
            {
                e = new TextImportException(string.Format("Error determining text import data fields: {0}",
                    SlpUtils.GetErrorMessage(nErr)));
                return nErr;
            }
            string sMsg;
            // Runs only when the field definition succeeded, so nImpFieldIdList is complete here.
            nErr = CheckImportFields(nImpFieldIdList, out sMsg);
            if (nErr != SlpErrCode.OK)
            {
                e = new TextImportException(sMsg);
                return nErr;
            }

            // The start-of-import message is logged only after both checks pass; it shows
            // m_sFilePath even when the data comes from a memory stream.
            sMsg = ResourceManage.GetString("LogTextImport");
            sMsg = string.Format(sMsg, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName(SlpDataTableId.CustomText), m_ImportSettings.m_sFilePath);
            SlpClient.m_EventLog.LogMessage(sMsg);


            return nErr;
        }

        // ---------------------------------------------------------------------------
        // Read the title line (if present) and set up a list of field numbers
        // indicating which table field each import field corresponds to.
        // On entry:    streamReader contains the stream of characters presumed to be
        //                  the import text
        //              slpTable is a table of possible fields
        // On exit:     nImpFieldIdList contains a list of table field numbers in the
        //                  same order as the fields in the first import text line
        // ---------------------------------------------------------------------------
        SlpErrCode DefineImportFields(StreamReader streamReader,
            SlpDbTable slpTable, out List<int> nImpFieldIdList)
        {
            int nFieldNo;
            int i;
            nImpFieldIdList = new List<int>();

            if (this.m_ImportSettings.m_bColumnTitles)
            {
                string sTitle;
                sTitle = streamReader.ReadLine();
                // An empty input returns OK with an empty list; CheckImportFields then rejects it
                // because no TextNo column is present.
                if (sTitle == null)
                {
                    return SlpErrCode.OK;
                }
                char[] aTitleChars = sTitle.ToCharArray();
                ArrayList aFieldIdxs;
                ArrayList aFieldLengths;
                if (!ParseLine(aTitleChars, out aFieldIdxs, out aFieldLengths))
                {
                    return SlpErrCode.TextFormatError;
                }
                for (nFieldNo = 0; nFieldNo < aFieldIdxs.Count; nFieldNo++)
                {
                    // ParseLine supplies parallel lists of start offsets and lengths, which are
                    // used to cut each title out of the character array.
                    string sField = new String(aTitleChars, (int)aFieldIdxs[nFieldNo], (int)aFieldLengths[nFieldNo]);
                    bool bFound = false;

                    // A command title is recognised before field names and maps to -1, so a
                    // command column never matches a field.
                    if (IsCommandTitle(sField))
                    {
                        bFound = true;
                    }

                    // Title text is compared with the enum member names ignoring case, so
                    // "TITLE_0" or "title_0" maps to field 4. Titles "TextNo,Foo,Content1_0" give
                    // the list [0, -2, 5].
                    for (i = 0; !bFound && i < (int)EuNutritionFields.EuNutritionFields_End; ++i)
                    {
                        if (((EuNutritionFields)i).ToString().ToUpper() == sField.ToUpper())
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        // Unknown titles map to -2 so the column keeps its position but its values
                        // are skipped.
                        nImpFieldIdList.Add(-2); // column to be ignored
                    }
                    else
                    {
                        if (IsCommandTitle(sField))
                        {
                            nImpFieldIdList.Add(-1);    // field number for command
                        }
                        else
                        {
                            // i is the EuNutritionFields value, which ReadImportLines uses
                            // directly as a dictionary key.
                            nImpFieldIdList.Add(i);    // field number in the POS custom text table
                        }
                    }
                }
            }
            else
            {
                {
                    // Without a title row the columns are positional: column n holds field n, in
                    // enum order from TextNo (0) to Content3_17 (75).
                    for (i = 0; i < (int)EuNutritionFields.EuNutritionFields_End; ++i)
                    {
                        nImpFieldIdList.Add(i);    // field number in the POS nutrition and ingredient text table
                    }
                }
            }
            return SlpErrCode.OK;
        }

        // ---------------------------------------------------------------------------
        // Check there are no fatal problems with the import fields
        // On entry:    nImpFieldIdList is the list of field numbers for the import fields
        // On exit:     sMsg is an error message if an error is reported
        // ---------------------------------------------------------------------------
        SlpErrCode CheckImportFields(List<int> nImpFieldIdList, out string sMsg)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            sMsg = "";

            // Field 0 is TextNo, the record key, so an import without a TextNo column is rejected
            // before any data line is read.
            if (nImpFieldIdList.IndexOf(0) < 0)
            {
                sMsg = ResourceManage.GetString("MsgNoRecNoInImport");
                nErr = SlpErrCode.TextFormatError;
            }


            return nErr;
        }

        // ---------------------------------------------------------------------------
        // Read the import file and create fields and operations for the
        // record updates
        // On entry:    streamReader contains the stream of characters presumed to be
        //                  the import text
        //              nImpFieldIdList is a list of table field numbers in the
        //                  same order as the fields in the first import text line
        // On exit:     aRecords is an ArrayList, each element of which is a record to be
        //                  sent to the POS database
        //              aOps is an ArrayList, each element of which is the operation
        //                  requested for the record
        // ---------------------------------------------------------------------------
        SlpErrCode ReadImportLines(StreamReader streamReader,
              List<int> nImpFieldIdList, out ArrayList aRecords, out ArrayList aOps, out TextImportException e)
        {
            // Converts every data line into one custom text record plus one operation. The first
            // line that fails stops the whole read, and that failure is reported through e with
            // its line number and text.
            SlpErrCode nErr = SlpErrCode.OK;
            char[] aTemplateChars;
            ArrayList aFieldIdxs;
            ArrayList aFieldLengths;
            Dictionary<int, string> dicRecordValues = new Dictionary<int, string>();
            ArrayList aRec;

            int nFieldId;
            int nVal;
            int iLineCounter = 0;
            e = null;

            aRecords = new ArrayList();
            aOps = new ArrayList();

            if (this.m_ImportSettings.m_bColumnTitles)
            {
                iLineCounter = 1;
            }

            string sLine = GetFirstLine(streamReader);
            iLineCounter += 1;
            while (sLine != null)
            {
                try
                {
                    aTemplateChars = sLine.ToCharArray();

                    // read the line
                    if (!ParseLine(aTemplateChars, out aFieldIdxs, out aFieldLengths))
                    {
                        nErr = SlpErrCode.TextFormatError;
                        e = new TextImportException(SlpUtils.GetErrorMessage(nErr), iLineCounter, sLine);
                        return nErr;
                    }


                    // build the database values
                    DataOpType thisRecOp = this.m_ImportSettings.m_TextImportOpType;
                    // Every field is reset to an empty string for each line. Fields missing from a
                    // short line then come out blank instead of carrying values from the previous
                    // line, and ConvToCustomText can rely on every key existing.
                    dicRecordValues.Clear();
                    for (int ft = 0; ft < (int)EuNutritionFields.EuNutritionFields_End; ++ft)
                    {
                        dicRecordValues.Add(ft, "");
                    }

                    // update the record with the field values from the import line
                    string itemval;
                    // Stops at whichever is shorter, the parsed fields or the column map, so extra
                    // trailing columns are ignored.
                    for (int fieldnum = 0; fieldnum < aFieldIdxs.Count && fieldnum < nImpFieldIdList.Count; fieldnum++)
                    {
                        bool rc = false;
                        nFieldId = nImpFieldIdList[fieldnum];
                        if (nFieldId == -1)    // command
                        {
                            itemval = GetStringValue(nImpFieldIdList, fieldnum, aTemplateChars, aFieldIdxs, aFieldLengths);
                            // The current operation is passed in along with the command text, and
                            // the result becomes this line's operation.
                            thisRecOp = GetOperation(itemval, thisRecOp);
                        }
                        else if (nFieldId >= 0) // a real field
                        {
                            itemval = GetStringValue(nImpFieldIdList, fieldnum, aTemplateChars, aFieldIdxs, aFieldLengths);

                            // Removes the first and last characters of a value that starts with a
                            // quote, so "\"abc\"" becomes "abc". A single quote character on its
                            // own makes Substring throw, and the catch below turns that into a
                            // format error.
                            if (itemval.StartsWith("\""))
                            {
                                itemval = itemval.Substring(1, itemval.Length - 2);
                            }
                            // In comma format a doubled quote becomes a single one ("a\"\"b" gives
                            // "a\"b"); otherwise any remaining lone quotes are removed ("a\"b"
                            // gives "ab").
                            if (this.m_ImportSettings.m_TextFormat == TextFormat.comma)
                            {
                                if (itemval.Contains("\"\""))
                                {
                                    itemval = itemval.Replace("\"\"", "\"");
                                }
                                else if (itemval.Contains("\""))
                                {
                                    itemval = itemval.Replace("\"", "");
                                }
                            }

                            // the TextNo column in each line is the Key (text number)
                            if (nFieldId == (int)EuNutritionFields.TextNo)
                            {
                                // TextNo must convert to an integer; the stored value is the text
                                // of the converted number.
                                nVal = SlpConvert.String2Int(itemval, 0, out rc);
                                if (rc)
                                {
                                    dicRecordValues[nFieldId] = nVal.ToString();
                                }
                                else
                                {
                                    // One bad key aborts the whole import rather than skipping the
                                    // line.
                                    nErr = SlpErrCode.TextFormatError;
                                    e = new TextImportException(SlpUtils.GetErrorMessage(nErr), iLineCounter, sLine);
                                    return nErr;
                                }
                            }
                            else
                            {
                                // If two columns map to the same field, the later column's value
                                // wins.
                                dicRecordValues[nFieldId] = itemval;
                            }
                        }
                    } // next template index

                    //Convert from Eu nutrition to custom text data
                    aRec = ConvToCustomText(dicRecordValues);

                    // Records and operations are added together so that their indexes always stay
                    // matched.
                    aRecords.Add(aRec);
                    aOps.Add(thisRecOp);

                    sLine = streamReader.ReadLine();
                    iLineCounter += 1;
                }
                catch (Exception ex)
                {
                    // Any other failure on this line, for example an Enum.Parse or Convert error
                    // during conversion, is reported as a text format error with the current line
                    // number and text.
                    e = new TextImportException(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError), ex, iLineCounter, sLine);

                    return SlpErrCode.TextFormatError;
                }
            }

            return nErr;
        }
        string GetStringValue(List<int> nImpFieldIdList, int nFieldIdx, char[] aChars, ArrayList aFieldIdxs, ArrayList aFieldLengths)
        {
            // Ignored (-2), command-less, or out-of-range columns give an empty string instead of
            // an index error.
            if (nFieldIdx >= nImpFieldIdList.Count || nImpFieldIdList[nFieldIdx] < 0)
                return "";
            else if (this.m_ImportSettings.m_TextFormat == TextFormat.tab && aChars[(int)aFieldIdxs[nFieldIdx]] == '"')
            {
                if ((int)aFieldLengths[nFieldIdx] >= 2)
                {
                    return new string(aChars, (int)aFieldIdxs[nFieldIdx] + 1, (int)aFieldLengths[nFieldIdx] - 2);
                }
                else
                {
                    return "";
                }
            }
            else
                return new string(aChars, (int)aFieldIdxs[nFieldIdx], (int)aFieldLengths[nFieldIdx]);
        }

        ArrayList ConvToCustomText(Dictionary<int,string> dicRecordValues)
        {
            //Squeeze the Empty Title or Content Item
            //Pack contents to left
            SqueezeInputItem(dicRecordValues);

            string sAddValue = string.Empty;
            ArrayList aRec = new ArrayList();
            // Elements are added in CUSTOMTEXT_FIELDS order, which matches the field list given to
            // SubmitRecordUpdates; a field without a case adds no element.
            for (int j = 0; j < (int)SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_FIELDS_END; j++)
            {
                switch ((SlpApp.CUSTOMTEXT_FIELDS)j)
                {
                    case SlpApp.CUSTOMTEXT_FIELDS.TEXT_NO:
                        // A line that has no TextNo value leaves "", and Convert.ToInt32("")
                        // throws a FormatException, which ReadImportLines reports as a text format
                        // error for that line.
                        aRec.Add(Convert.ToInt32(dicRecordValues[(int)EuNutritionFields.TextNo]));
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_NO1:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.NutritionText1]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_NO2:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.NutritionText2]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_NO3:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.NutritionText3]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A4:
                        // Titles of rows 0 to 5 go to A4 through A9, rows 6 to 11 to C4 through
                        // C9, and rows 12 to 17 to E4 through E9.
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_0]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A5:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_1]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A6:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_2]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A7:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_3]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A8:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_4]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_A9:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_5]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B4:
                        // Each content row packs its three columns into 27 characters as three
                        // right-aligned 9-character cells. "12.5g" becomes "    12.5g", and a
                        // longer value keeps only its last 9 characters, so "1234567890" becomes
                        // "234567890".
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_0].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_0].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_0].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B5:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_1].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_1].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_1].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B6:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_2].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_2].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_2].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B7:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_3].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_3].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_3].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B8:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_4].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_4].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_4].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_B9:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_5].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_5].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_5].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    // Rows 6 to 11 follow the same pattern: titles in C fields, packed contents in
                    // D fields.
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C4:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_6]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C5:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_7]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C6:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_8]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C7:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_9]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C8:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_10]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_C9:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_11]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D4:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_6].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_6].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_6].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D5:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_7].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_7].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_7].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D6:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_8].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_8].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_8].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D7:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_9].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_9].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_9].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D8:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_10].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_10].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_10].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_D9:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_11].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_11].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_11].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E4:
                        // Rows 12 to 17 follow the same pattern: titles in E fields, packed
                        // contents in F fields.
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_12]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E5:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_13]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E6:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_14]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E7:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_15]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E8:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_16]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_E9:
                        aRec.Add(dicRecordValues[(int)EuNutritionFields.Title_17]);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F4:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_12].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_12].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_12].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F5:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_13].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_13].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_13].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F6:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_14].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_14].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_14].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F7:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_15].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_15].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_15].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F8:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_16].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_16].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_16].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    case SlpApp.CUSTOMTEXT_FIELDS.CUSTOMTEXT_F9:
                        sAddValue = Strings.Right(dicRecordValues[(int)EuNutritionFields.Content1_17].PadLeft(9, ' '), 9)
                            + Strings.Right(dicRecordValues[(int)EuNutritionFields.Content2_17].PadLeft(9, ' '), 9) +
                            Strings.Right(dicRecordValues[(int)EuNutritionFields.Content3_17].PadLeft(9, ' '), 9);
                        aRec.Add(sAddValue);
                        break;
                    default:
                        break;
                }
            }

            return aRec;
        }

        /// <summary>
        /// Compacts the record in place. The first pass moves non-empty content columns to the
        /// left, and the second moves non-empty rows up. Member names are built from the patterns
        /// "Content{column}_{row}" and "Title_{row}", so renaming enum members makes Enum.Parse
        /// throw.
        /// </summary>
        void SqueezeInputItem(Dictionary<int, string> dicRecordValues)
        {
            EuNutritionFields title;
            EuNutritionFields content;
            EuNutritionFields title_prev;
            EuNutritionFields content_prev;

            int i;
            // Holds the first empty slot still waiting to be filled, or -1 while none has been
            // seen.
            int empty_idx = -1;
            // Content columns are numbered 1 to 3 across 18 rows; a column counts as empty only
            // when all 18 of its cells are empty.
            for (i = 1; i < 4; i++)
            {
                bool is_empty = true;
                for (int j = 0; j < 18; j++)
                {
                    content = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content" + i.ToString() + "_" + j.ToString());
                    if (!string.IsNullOrEmpty(dicRecordValues[(int)content]))
                    {
                        is_empty = false;
                        break;
                    }
                }

                // Columns start at 1, hence the test for greater than 0. With column 1 empty and
                // columns 2 and 3 filled, column 2 moves into 1, empty_idx becomes 2, and column 3
                // then moves into 2.
                if (!is_empty && empty_idx > 0 && empty_idx < i)
                {
                    for (int j = 0; j < 18; j++)
                    {
                        content_prev = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content" + empty_idx.ToString() + "_" + j.ToString());

                        content = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content" + i.ToString() + "_" + j.ToString());

                        dicRecordValues[(int)content_prev] = dicRecordValues[(int)content];
                        dicRecordValues[(int)content] = string.Empty;
                    }
                    // After a move every slot from empty_idx to i is empty, so the next free slot
                    // is always empty_idx + 1.
                    empty_idx++;
                }

                // Only the first empty slot is recorded; later empty columns are simply passed
                // over.
                if (is_empty && empty_idx < 0)
                {
                    empty_idx = i;
                }
            }

            i = 0;
            empty_idx = -1;
            // Rows start at 0, hence the test for empty_idx of 0 or more in the move condition.
            // This pass runs after the column pass, so emptiness reflects the columns that have
            // already moved.
            for (i = 0; i < 18; i++)
            {
                bool is_empty = true;

                // A row counts as empty only when its title and all three content cells are empty.
                title = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Title_" + i.ToString());

                if (!string.IsNullOrEmpty(dicRecordValues[(int)title]))
                {
                    is_empty = false;
                }

                content = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content1" + "_" + i.ToString());
                if (!string.IsNullOrEmpty(dicRecordValues[(int)content]))
                {
                    is_empty = false;
                }

                content = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content2" + "_" + i.ToString());
                if (!string.IsNullOrEmpty(dicRecordValues[(int)content]))
                {
                    is_empty = false;
                }

                content = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content3" + "_" + i.ToString());
                if (!string.IsNullOrEmpty(dicRecordValues[(int)content]))
                {
                    is_empty = false;
                }


                // Moves the whole row (title plus three contents) into the first empty row and
                // clears the source. With rows 0 and 3 filled, row 3 moves to row 1 and empty_idx
                // becomes 2.
                if (!is_empty && empty_idx >= 0 && empty_idx < i)
                {
                    title = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Title_" + i.ToString());
                    title_prev = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Title_" + empty_idx.ToString());

                    dicRecordValues[(int)title_prev] = dicRecordValues[(int)title];
                    dicRecordValues[(int)title] = string.Empty;

                    content = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content1" + "_" + i.ToString());
                    content_prev = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content1" + "_" + empty_idx.ToString());
                    dicRecordValues[(int)content_prev] = dicRecordValues[(int)content];
                    dicRecordValues[(int)content] = string.Empty;

                    content = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content2" + "_" + i.ToString());
                    content_prev = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content2" + "_" + empty_idx.ToString());
                    dicRecordValues[(int)content_prev] = dicRecordValues[(int)content];
                    dicRecordValues[(int)content] = string.Empty;

                    content = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content3" + "_" + i.ToString());
                    content_prev = (EuNutritionFields)Enum.Parse(typeof(EuNutritionFields), "Content3" + "_" + empty_idx.ToString());
                    dicRecordValues[(int)content_prev] = dicRecordValues[(int)content];
                    dicRecordValues[(int)content] = string.Empty;

                    empty_idx++;
                }

                // Only the first empty row is remembered; later empty rows before the next filled
                // one leave it unchanged.
                if (is_empty && empty_idx < 0)
                {
                    empty_idx = i;
                }
            }
        }

        // Field definitions of POS nutrition and ingredient text table.
        public enum EuNutritionFields
        {
            /// <summary>
            /// Member order matters: the values are dictionary keys and give the column order when
            /// there is no title row, and the names are matched against title text and built by
            /// SqueezeInputItem.
            /// </summary>
            TextNo,
            NutritionText1,
            NutritionText2,
            NutritionText3,
            /// <summary>
            /// Each of the 18 rows is four consecutive members (title, then content columns 1 to
            /// 3), so Title_k has the value 4 + 4k.
            /// </summary>
            Title_0,
            Content1_0,
            Content2_0,
            Content3_0,
            Title_1,
            Content1_1,
            Content2_1,
            Content3_1,
            Title_2,
            Content1_2,
            Content2_2,
            Content3_2,
            Title_3,
            Content1_3,
            Content2_3,
            Content3_3,
            Title_4,
            Content1_4,
            Content2_4,
            Content3_4,
            Title_5,
            Content1_5,
            Content2_5,
            Content3_5,
            Title_6,
            Content1_6,
            Content2_6,
            Content3_6,
            Title_7,
            Content1_7,
            Content2_7,
            Content3_7,
            Title_8,
            Content1_8,
            Content2_8,
            Content3_8,
            Title_9,
            Content1_9,
            Content2_9,
            Content3_9,
            Title_10,
            Content1_10,
            Content2_10,
            Content3_10,
            Title_11,
            Content1_11,
            Content2_11,
            Content3_11,
            Title_12,
            Content1_12,
            Content2_12,
            Content3_12,
            Title_13,
            Content1_13,
            Content2_13,
            Content3_13,
            Title_14,
            Content1_14,
            Content2_14,
            Content3_14,
            Title_15,
            Content1_15,
            Content2_15,
            Content3_15,
            Title_16,
            Content1_16,
            Content2_16,
            Content3_16,
            Title_17,
            Content1_17,
            Content2_17,
            Content3_17,
            /// <summary>
            /// Equals the member count, 76, and bounds the loops that build the column map and
            /// reset the field dictionary.
            /// </summary>
            EuNutritionFields_End
        }

    }
}

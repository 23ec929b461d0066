/*
 * Reads a fixed-width text file whose name starts with SCALE, a digit and .TXT, turns its lines
 * into PLU and message records keyed by PLU number, stores them in the database and queues
 * commands for the scales. DoImport drives the run: it loads the enabled scales into two groups,
 * the font map, a default PLU row and the field-id lists, then hands each line to GetPluRecord or
 * GetDescRecord by its six-character prefix. Those helpers share per-number dictionaries, so every
 * line for one PLU number merges into a single record. After parsing, the message tables are
 * submitted first and the PLU table last, and the changed and deleted record ids become per-record
 * commands for one scale group and bulk send commands for the other. Line parse failures are
 * collected as text and logged without changing the result code.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Text;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Holds the state for one import run. DoImport fills the scale lists, font map, PLU defaults
    /// and field-id lists before any line is parsed, and the private parse helpers read that state,
    /// so they only work after DoImport's setup steps.
    /// </summary>
    public class HostImpCyvoZa
    {
        /// <summary>
        /// Position of each value inside a PLU record ArrayList. InitID stores the database field
        /// id for each position in m_aPluFieldIds, so record indexes and field-id indexes must stay
        /// aligned. COL_END equals the column count (18) and sizes both lists.
        /// </summary>
        private enum PLU_COL
        {
            PLU_NO = 0,
            GROUP,
            DEPT,
            POS_CODE,
            UNIT_PRICE,
            SALES_MODE,
            MARK_PRICE,
            MARK_FLAG,
            TARE,
            SHELF_LIFE,
            BEST_BEFORE,
            PACK_QUANT,
            DATE_FLAG,
            BEST_BEFORE_FLAG,
            LOGO1,
            EX_MESSAGE1,
            FREE_MSG1,
            DESC_TEXT,
            COL_END
        }

        /// <summary>
        /// Must be set before DoImport runs, because every table access, log write and scale
        /// request goes through it.
        /// </summary>
        public SlpClient m_SlpClient;
        /// <summary>
        /// When null, DoImport returns UserCancel before it opens any file.
        /// </summary>
        public SlpSetupImport m_ImportSettings;
        /// <summary>
        /// Receives the message of any exception that DoImport catches.
        /// </summary>
        public string m_sErrorMsg = "";

        /// <summary>
        /// Filled by GetPluDefault and read by SetPluDefault to supply default values for new PLU
        /// records.
        /// </summary>
        private SlpDbTable m_PluTable;
        private DataRow m_defDataRow;

        /// <summary>
        /// Field id for each PLU_COL position, passed with the PLU records to SubmitRecordUpdates.
        /// </summary>
        private ArrayList m_aPluFieldIds = new ArrayList();
        /// <summary>
        /// Each message field-id list holds 0 followed by the description field, matching the
        /// two-element records [PLU number, text] that GetMsgDesc builds.
        /// </summary>
        private ArrayList m_aExtraMsg1FieldIds = new ArrayList();
        private ArrayList m_aExtraMsg2FieldIds = new ArrayList();
        private ArrayList m_aFreeMsg1FieldIds = new ArrayList();
        /// <summary>
        /// Ids of the enabled scales whose model is in the list checked in GetScaleList. They
        /// receive the bulk send commands.
        /// </summary>
        private ArrayList m_aNet4ScaleList = new ArrayList();
        /// <summary>
        /// Ids of the remaining enabled scales. They receive the per-record delete and send
        /// commands.
        /// </summary>
        private ArrayList m_aOtherScaleList = new ArrayList();

        /// <summary>
        /// Maps a character size key of the form height x width, for example "30x15", to a font id.
        /// GetFontList fills it and GetPluFontId reads it.
        /// </summary>
        private Dictionary<string, int> m_aFontDic = new Dictionary<string, int>();
        /// <summary>
        /// The four size keys that GetPluFontId looks up for size codes 1 to 4. GetFontList makes
        /// sure each key is present.
        /// </summary>
        private const string F_20_10 = "20x10";
        private const string F_30_15 = "30x15";
        private const string F_40_20 = "40x20";
        private const string F_60_30 = "60x30";

        /// <summary>
        /// Checks only the file-name part, uppercased. The pattern is anchored at the start but not
        /// at the end, so "c:\in\scale3.txt" and "SCALE3.TXT.OLD" both match, while "SCALE12.TXT"
        /// does not, because its second character after SCALE is a digit and not a dot.
        /// </summary>
        public static bool CheckTargetFileName(string sFileName)
        {
            sFileName = Path.GetFileName(sFileName).ToUpper();

            Regex regex = new Regex("^SCALE[0-9]\\.TXT");
            if (regex.IsMatch(sFileName.ToUpper()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public HostImpCyvoZa()
        {
        }

        /// <summary>
        /// Rebuilds both scale lists from setup. Disabled scales go into neither list, and every
        /// enabled scale goes into exactly one.
        /// </summary>
        private void GetScaleList()
        {
            m_aNet4ScaleList.Clear();
            m_aOtherScaleList.Clear();
            for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
                if (scale.m_bIsEnabled)
                {
                    if (scale.m_nModel == SlpScaleModel.NTEP_CyvoZa_Net4 ||
                        scale.m_nModel == SlpScaleModel.NTEP_liveSmart_4 ||
                        scale.m_nModel == SlpScaleModel.NTEP_liveSmart_6 ||
                        scale.m_nModel == SlpScaleModel.NTEP_liveSmart_4c_U ||
                        scale.m_nModel == SlpScaleModel.NTEP_liveSmart_4nc_U)
                    {
                        m_aNet4ScaleList.Add(scale.m_nId);
                    }
                    else
                    {
                        m_aOtherScaleList.Add(scale.m_nId);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the size key from the character height and then the width, so a font 40 high and
        /// 20 wide gives "40x20". Only enabled fonts allowed for the PLU table are used. The first
        /// such font for a key is kept, because existing keys are not overwritten.
        /// </summary>
        private void GetFontList()
        {
            int nDefaultFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, 0);
            string key;

            foreach (SlpScaleFont scaleFont in SlpApp.theApp.theSetup.m_ScaleFontSettings.m_aScaleFonts)
            {
                key = scaleFont.m_nCharY.ToString() + "x" + scaleFont.m_nCharX.ToString();

                if (scaleFont.m_bIsEnabled &&
                    scaleFont.IsEnabledForTable(SlpDataTableId.PLU) &&
                    (!m_aFontDic.ContainsKey(key)))
                {
                    m_aFontDic[key] = scaleFont.m_nId;
                }
            }

            // Any of the four sizes with no matching font falls back to the default PLU font, so
            // later dictionary lookups in GetPluFontId find a key.
            if (!m_aFontDic.ContainsKey(F_20_10)) { m_aFontDic[F_20_10] = nDefaultFont; }
            if (!m_aFontDic.ContainsKey(F_30_15)) { m_aFontDic[F_30_15] = nDefaultFont; }
            if (!m_aFontDic.ContainsKey(F_40_20)) { m_aFontDic[F_40_20] = nDefaultFont; }
            if (!m_aFontDic.ContainsKey(F_60_30)) { m_aFontDic[F_60_30] = nDefaultFont; }
        }

        /// <summary>
        /// The DataTable returned by Get is used only to create a row with the PLU columns.
        /// SetDefaults fills that row, and NewRow does not add the row to the table.
        /// </summary>
        private void GetPluDefault()
        {
            DataTable dt;
            m_PluTable = m_SlpClient.GetTable(SlpDataTableId.PLU);
            m_PluTable.Get(0, out dt);
            m_defDataRow = dt.NewRow();
            m_PluTable.SetDefaults(m_defDataRow, 0);
        }

        /// <summary>
        /// Returns OK or the first error code. nReqId holds the id of the last scale request made,
        /// or -1 when none was made. scalelist and cmdlist stay empty unless bSplitCmd is set and
        /// other-model scales exist. In that case they carry the m_aNet4ScaleList scales and the
        /// bulk commands back to the caller instead of sending them here.
        /// </summary>
        public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            SlpErrCode nErrorCode = SlpErrCode.OK;
            FileStream fs = null;
            StreamReader sr = null;

            string sLine, sOutMsg;

            int nPluCnt = 0;
            int nMsgCnt = 0;

            Dictionary<int, ArrayList> aPluRecordList = new Dictionary<int, ArrayList>();
            Dictionary<int, ArrayList> aExtraMsg1RecordList = new Dictionary<int, ArrayList>();
            Dictionary<int, ArrayList> aExtraMsg2RecordList = new Dictionary<int, ArrayList>();
            Dictionary<int, ArrayList> aFreeMsg1RecordList = new Dictionary<int, ArrayList>();

            ArrayList aPluChangedRecords = new ArrayList();
            ArrayList aPluDeletedRecords = new ArrayList();
            ArrayList aExtraMsg1ChangedRecords = new ArrayList();
            ArrayList aExtraMsg1DeletedRecords = new ArrayList();
            ArrayList aExtraMsg2ChangedRecords = new ArrayList();
            ArrayList aExtraMsg2DeletedRecords = new ArrayList();
            ArrayList aFreeMsg1ChangedRecords = new ArrayList();
            ArrayList aFreeMsg1DeletedRecords = new ArrayList();
            ArrayList aDescTextChangedRecords = new ArrayList();
            ArrayList aDescTextDeletedRecords = new ArrayList();
            ArrayList aMessage2ChangedRecords = new ArrayList();
            ArrayList aMessage2DeletedRecords = new ArrayList();
            ArrayList aErrorRecords = new ArrayList();
            ArrayList aScaleCmds2Send = new ArrayList();

            scalelist = new ArrayList();
            cmdlist = new ArrayList();

            // Keeps -1 on every path that issues no scale request, including batch mode and the
            // early returns.
            nReqId = -1;
            ArrayList aScaleCmds = new ArrayList();

            GetScaleList();

            // These early returns happen before the try block, so no file is opened and the error
            // log at the end of the method is not written.
            if (m_ImportSettings == null)
            {
                return SlpErrCode.UserCancel;
            }

            if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
            {
                return SlpErrCode.OperationNotSupported;
            }

            try
            {
                // Sets the code before throwing, so the catch block keeps FileNotExist instead of
                // turning the failure into UserCancel.
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    nErrorCode = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nErrorCode));
                }

                // FileShare.Read lets other readers open the file during the import. The finally
                // block closes both the reader and the stream.
                fs = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                sr = new StreamReader(fs);

                // The start of the import is logged before the file name is checked, so a rejected
                // file still leaves this entry.
                sOutMsg = ResourceManage.GetString("LogTextImport");
                sOutMsg = string.Format(sOutMsg, m_SlpClient.m_sUserName, "Surefire host import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sOutMsg);
                m_SlpClient.WriteServerLog(sOutMsg);

                // Returning from inside try runs finally, which closes the reader, but skips the
                // error logging after it. A wrongly named file therefore gives FileNotExist with
                // no error log line.
                if (!CheckTargetFileName(m_ImportSettings.m_sFilePath))
                {
                    return SlpErrCode.FileNotExist;
                }

                // Order matters here: SetPluDefault needs m_PluTable, m_defDataRow and the field
                // ids from InitID, and GetPluDesc needs the font map. All of these must be ready
                // before the first line is parsed.
                GetScaleList();
                GetFontList();
                GetPluDefault();

                InitID(ref m_aPluFieldIds, ref m_aExtraMsg1FieldIds, ref m_aExtraMsg2FieldIds, ref m_aFreeMsg1FieldIds);
                sLine = sr.ReadLine();

                // One-based line counter used in the error texts. Blank lines are counted too, so
                // the numbers match the file.
                int nCount = 1;
                string sKind = string.Empty;

                // The parse helpers report bad lines through aErrorRecords and do not touch
                // nErrorCode, so reading continues to the end of the file.
                while (nErrorCode == SlpErrCode.OK && sLine != null)
                {
                    if (!string.Empty.Equals(sLine))
                    {
                        // A non-empty line shorter than six characters throws here, outside the
                        // helpers' own catch blocks. That ends the whole import through the outer
                        // catch with UserCancel.
                        sKind = sLine.Substring(0, 6);

                        switch (sKind)
                        {
                            // KADP01 lines carry the base PLU fields. KADP02 to KADP11 lines carry
                            // description and message blocks. Any other prefix is logged as
                            // incompatible and skipped.
                            case "KADP01":
                                GetPluRecord(sLine, nCount, ref aPluRecordList, ref aErrorRecords);
                                break;
                            case "KADP02":
                            case "KADP03":
                            case "KADP04":
                            case "KADP05":
                            case "KADP06":
                            case "KADP07":
                            case "KADP08":
                            case "KADP09":
                            case "KADP10":
                            case "KADP11":
                                GetDescRecord(sLine, nCount, ref aPluRecordList, ref aExtraMsg1RecordList, ref aExtraMsg2RecordList, ref aFreeMsg1RecordList, ref aErrorRecords);
                                break;
                            default:
                                aErrorRecords.Add(string.Format("  Command Not Compatible(line:{0}) {1}", nCount.ToString(), sLine));
                                break;
                        }
                    }

                    sLine = sr.ReadLine();
                    nCount++;
                }

                // Collected line errors only go to the event log. The import still continues and
                // can still return OK.
                if (aErrorRecords.Count > 0)
                {
                    SlpClient.m_EventLog.LogMessage(string.Format(ResourceManage.GetString("Import error {0} records."), aErrorRecords.Count));
                    foreach (string sError in aErrorRecords)
                    {
                        SlpClient.m_EventLog.LogMessage(sError);
                    }
                }

                // The ExtraMsg1 records are submitted to three tables in turn: ExtraMsg1, DESCTEXT
                // and ExtraMsg2, each with the same field ids and record list. Each submission
                // yields its own changed and deleted ids and commands.
                if (aExtraMsg1RecordList.Count > 0)
                {
                    // One record per PLU number, because the dictionary key merges all message
                    // blocks for that number.
                    ArrayList arrayExtraMsg1RecordList = new ArrayList(aExtraMsg1RecordList.Values);
                    // Returns the ids of records that were changed or deleted through the out
                    // lists. A failing code is thrown so the catch block logs it and keeps it as
                    // the result.
                    nErrorCode = m_SlpClient.SubmitRecordUpdates(
                                                     SlpDataTableId.ExtraMsg1,
                                                     m_aExtraMsg1FieldIds,
                                                     arrayExtraMsg1RecordList,
                                                     null,
                                                     null,
                                                     progress,
                                                     out aExtraMsg1ChangedRecords,
                                                     out aExtraMsg1DeletedRecords);
                    if (nErrorCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrorCode)); }
                    // Sorting puts the per-record commands in ascending id order. The same sorted
                    // list also becomes the tag of the bulk command below.
                    aExtraMsg1ChangedRecords.Sort();

                    // Appends delete then send commands for each affected id to aScaleCmds2Send,
                    // which goes to the other-model scales.
                    AddScaleCmds(SlpDataTableId.ExtraMsg1, aExtraMsg1ChangedRecords, aExtraMsg1DeletedRecords, ref aScaleCmds2Send);
                    // nPluCnt adds up changed records across every table, not just PLU, and is
                    // reported in the completion message.
                    nPluCnt += aExtraMsg1ChangedRecords.Count;

                    if (aExtraMsg1ChangedRecords.Count > 0)
                    {
                        // One bulk send command per table, with range 1 to 1 and the changed ids
                        // in m_Tag. It is queued for the m_aNet4ScaleList scales only when
                        // something changed.
                        SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.ExtraMsg1, 1, 1);
                        scaleCmd.m_bIsSerial = false;
                        scaleCmd.m_Tag = aExtraMsg1ChangedRecords; ;
                        aScaleCmds.Add(scaleCmd);
                    }

                    nErrorCode = m_SlpClient.SubmitRecordUpdates(
                                                     SlpDataTableId.DESCTEXT,
                                                     m_aExtraMsg1FieldIds,
                                                     arrayExtraMsg1RecordList,
                                                     null,
                                                     null,
                                                     progress,
                                                     out aDescTextChangedRecords,
                                                     out aDescTextDeletedRecords);
                    if (nErrorCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrorCode)); }
                    aDescTextChangedRecords.Sort();

                    AddScaleCmds(SlpDataTableId.DESCTEXT, aDescTextChangedRecords, aDescTextDeletedRecords, ref aScaleCmds2Send);
                    nPluCnt += aDescTextChangedRecords.Count;

                    if (aDescTextChangedRecords.Count > 0)
                    {
                        SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.DESCTEXT, 1, 1);
                        scaleCmd.m_bIsSerial = false;
                        scaleCmd.m_Tag = aDescTextChangedRecords; ;
                        aScaleCmds.Add(scaleCmd);
                    }

                    nErrorCode = m_SlpClient.SubmitRecordUpdates(
                                                     SlpDataTableId.ExtraMsg2,
                                                     m_aExtraMsg1FieldIds,
                                                     arrayExtraMsg1RecordList,
                                                     null,
                                                     null,
                                                     progress,
                                                     out aMessage2ChangedRecords,
                                                     out aMessage2DeletedRecords);
                    if (nErrorCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrorCode)); }
                    aMessage2ChangedRecords.Sort();

                    AddScaleCmds(SlpDataTableId.ExtraMsg2, aMessage2ChangedRecords, aMessage2DeletedRecords, ref aScaleCmds2Send);
                    nPluCnt += aMessage2ChangedRecords.Count;

                    if (aMessage2ChangedRecords.Count > 0)
                    {
                        SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.ExtraMsg2, 1, 1);
                        scaleCmd.m_bIsSerial = false;
                        scaleCmd.m_Tag = aMessage2ChangedRecords; ;
                        aScaleCmds.Add(scaleCmd);
                    }
                }

                if (aExtraMsg2RecordList.Count > 0)
                {
                    // ExtraMsg2 records built from size code 5 blocks are submitted with their own
                    // field-id list, after the ExtraMsg1 set has already written to the ExtraMsg2
                    // table.
                    ArrayList arrayExtraMsg2RecordList = new ArrayList(aExtraMsg2RecordList.Values);
                    nErrorCode = m_SlpClient.SubmitRecordUpdates(
                                                     SlpDataTableId.ExtraMsg2,
                                                     m_aExtraMsg2FieldIds,
                                                     arrayExtraMsg2RecordList,
                                                     null,
                                                     null,
                                                     progress,
                                                     out aExtraMsg2ChangedRecords,
                                                     out aExtraMsg2DeletedRecords);
                    if (nErrorCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrorCode)); }
                    aExtraMsg2ChangedRecords.Sort();

                    AddScaleCmds(SlpDataTableId.ExtraMsg2, aExtraMsg2ChangedRecords, aExtraMsg2DeletedRecords, ref aScaleCmds2Send);
                    nPluCnt += aExtraMsg2ChangedRecords.Count;

                    if (aExtraMsg2ChangedRecords.Count > 0)
                    {
                        SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.ExtraMsg2, 1, 1);
                        scaleCmd.m_bIsSerial = false;
                        scaleCmd.m_Tag = aExtraMsg2ChangedRecords; ;
                        aScaleCmds.Add(scaleCmd);
                    }
                }

                if (aFreeMsg1RecordList.Count > 0)
                {
                    // FreeMsg1 records come from size code 7 blocks. Their PLUs point to them
                    // through FREE_MSG1.
                    ArrayList arrayFreeMsg1RecordList = new ArrayList(aFreeMsg1RecordList.Values);
                    nErrorCode = m_SlpClient.SubmitRecordUpdates(
                                                     SlpDataTableId.FreeMsg1,
                                                     m_aFreeMsg1FieldIds,
                                                     arrayFreeMsg1RecordList,
                                                     null,
                                                     null,
                                                     progress,
                                                     out aFreeMsg1ChangedRecords,
                                                     out aFreeMsg1DeletedRecords);
                    if (nErrorCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrorCode)); }
                    aFreeMsg1ChangedRecords.Sort();

                    AddScaleCmds(SlpDataTableId.FreeMsg1, aFreeMsg1ChangedRecords, aFreeMsg1DeletedRecords, ref aScaleCmds2Send);
                    nPluCnt += aFreeMsg1ChangedRecords.Count;

                    if (aFreeMsg1ChangedRecords.Count > 0)
                    {
                        SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.FreeMsg1, 1, 1);
                        scaleCmd.m_bIsSerial = false;
                        scaleCmd.m_Tag = aFreeMsg1ChangedRecords; ;
                        aScaleCmds.Add(scaleCmd);
                    }
                }

                // PLU base
                if (aPluRecordList.Count > 0)
                {
                    // The PLU table is submitted after all message tables. Its changed ids are the
                    // ones used for the summary and custom logs further down.
                    ArrayList arrayPluRecordList = new ArrayList(aPluRecordList.Values);
                    nErrorCode = m_SlpClient.SubmitRecordUpdates(
                                                     SlpDataTableId.PLU,
                                                     m_aPluFieldIds,
                                                     arrayPluRecordList,
                                                     null,
                                                     null,
                                                     progress,
                                                     out aPluChangedRecords,
                                                     out aPluDeletedRecords);
                    if (nErrorCode != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErrorCode)); }
                    aPluChangedRecords.Sort();

                    AddScaleCmds(SlpDataTableId.PLU, aPluChangedRecords, aPluDeletedRecords, ref aScaleCmds2Send);
                    nPluCnt += aPluChangedRecords.Count;

                    if (aPluChangedRecords.Count > 0)
                    {
                        SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                        scaleCmd.m_bIsSerial = false;
                        scaleCmd.m_Tag = aPluChangedRecords; ;
                        aScaleCmds.Add(scaleCmd);
                    }
                }

                // No scale request is made in batch mode or when nothing changed. Other-model
                // scales take precedence and get the per-record commands. Only when there are none
                // do the m_aNet4ScaleList scales get the bulk commands here.
                if ((!m_SlpClient.IsBatchMode) && aScaleCmds2Send.Count > 0)
                {
                    if (m_aOtherScaleList.Count > 0)
                    {
                        nErrorCode = m_SlpClient.RequestScaleOp(m_aOtherScaleList, aScaleCmds2Send, out nReqId);
                    }
                    else
                    if (m_aNet4ScaleList.Count > 0)
                    {
                        nErrorCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleCmds, out nReqId);
                    }

                    // When both groups exist and splitting is off, the m_aNet4ScaleList scales are
                    // sent their bulk commands as a second request, and nReqId ends up with that
                    // second request's id.
                    if (!bSplitCmd)
                    {
                        if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                        {
                            // The second result replaces the code only when the first request
                            // succeeded, so the first failure is the one reported.
                            SlpErrCode nErrorCode2 = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleCmds, out nReqId);
                            if (nErrorCode == SlpErrCode.OK)
                                nErrorCode = nErrorCode2;
                        }
                    }
                    else if (m_aOtherScaleList.Count > 0)
                    {
                        // With splitting on, the bulk commands are not sent here. Shallow copies
                        // of the list and commands are returned for the caller to issue.
                        scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                        cmdlist = (ArrayList)aScaleCmds.Clone();
                    }
                }

                SlpArrayList aScaleStatusList;
                // The status list is read whether or not a request was made, and it feeds every
                // import log below.
                m_SlpClient.GetScaleStatusList(out aScaleStatusList);

                // Prefers the name of the current database definition and falls back to the last
                // database name when there is no definition.
                string sDatabasePath = "";
                if (m_SlpClient.m_DbDef != null)
                {
                    sDatabasePath = m_SlpClient.m_DbDef.m_sDbName;
                }
                else
                {
                    sDatabasePath = m_SlpClient.m_sLastDb;
                }

                // The summary and the PLU and text-import logs are written only when PLU records
                // changed and their setup switches are on.
                if ((aPluChangedRecords.Count > 0) && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary)
                {
                    m_SlpClient.WriteImportSummaryLog(sDatabasePath, m_ImportSettings.m_sFilePath, aPluChangedRecords.Count, aPluDeletedRecords.Count, aScaleStatusList);
                }

                if (SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aPluChangedRecords.Count > 0)
                {
                    ArrayList logData = m_SlpClient.GetLogData(aPluChangedRecords, sDatabasePath, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, logData, null);
                }

                if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aPluChangedRecords.Count > 0)
                {
                    ArrayList logData = m_SlpClient.GetLogData(aPluChangedRecords, sDatabasePath, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, logData, aScaleStatusList);
                }
                // The scale status log is written on every run that gets this far, even when
                // nothing changed.
                m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, aScaleStatusList);

                SlpUtils.RewriteCustomLogLastWriteTime(progress);

                // The completion message is written only for a fully successful run, with the
                // total of changed records across all tables.
                if (nErrorCode == SlpErrCode.OK)
                {
                    sOutMsg = ResourceManage.GetString("LogTextImportDone");
                    sOutMsg = string.Format(sOutMsg, nPluCnt, nMsgCnt);

                    SlpClient.m_EventLog.LogMessage(sOutMsg);
                    m_SlpClient.WriteServerLog(sOutMsg);
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown after a specific code was set keep that code. Any other
                // exception, such as a short line prefix, becomes UserCancel.
                if (nErrorCode == SlpErrCode.OK)
                {
                    nErrorCode = SlpErrCode.UserCancel;
                }

                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                // The reader is closed first and then the underlying stream. Either can be null
                // when the failure happened before it was opened.
                if (sr != null)
                {
                    sr.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }

            // Reached after a caught failure or a failed scale request, but not after the early
            // returns inside or before the try block.
            if (nErrorCode != SlpErrCode.OK)
            {
                sOutMsg = ResourceManage.GetString("LogTextImportError");
                sOutMsg = string.Format(sOutMsg, SlpUtils.GetErrorMessage(nErrorCode));

                SlpClient.m_EventLog.LogMessage(sOutMsg);
                m_SlpClient.WriteServerLog(sOutMsg);
            }
            return nErrorCode;
        }

        /// <summary>
        /// In batch mode no commands are added. Otherwise every deleted id gets a delete command
        /// before every modified id gets a send command, each covering the single id as both range
        /// ends. The elements must be boxed long values for the foreach casts. The method returns
        /// OK on both paths.
        /// </summary>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
        {
            SlpErrCode nErrorCode = SlpErrCode.OK;
            SlpScaleCmd scaleCmd;

            if (m_SlpClient.IsBatchMode)
            {
                return nErrorCode;
            }

            foreach (long mnRecId in aDeletedRecords)
            {
                scaleCmd = new SlpScaleCmd(
                                        SlpScaleOp.slpScaleOpDelete,
                                        (int)nTableId,
                                        mnRecId,
                                        mnRecId);
                aScaleCmds.Add(scaleCmd);
            }

            foreach (long mnRecId in aModifiedRecords)
            {
                scaleCmd = new SlpScaleCmd(
                                        SlpScaleOp.slpScaleOpSend,
                                        (int)nTableId,
                                        mnRecId,
                                        mnRecId);
                aScaleCmds.Add(scaleCmd);
            }
            return nErrorCode;
        }

        /// <summary>
        /// Appends to the lists it is given. The PLU list is first padded with COL_END zeros so
        /// that each PLU_COL position can then be assigned its field id. Each message list gets 0
        /// followed by the description field.
        /// </summary>
        private void InitID(
                ref ArrayList aPluFiledIds,
                ref ArrayList aExtraMsg1FieldIds,
                ref ArrayList aExtraMsg2FieldIds,
                ref ArrayList aFreeMsg1FieldIds)
        {
            for (int i = 0; i < (int)PLU_COL.COL_END; i++)
            {
                aPluFiledIds.Add(0);
            }

            aPluFiledIds[(int)PLU_COL.PLU_NO      ] = (int)SlpApp.PLU_FIELDS.PLUNO;          //  0  PLU NO
            aPluFiledIds[(int)PLU_COL.GROUP       ] = (int)SlpApp.PLU_FIELDS.GROUP;        //  1  GROUP No
            aPluFiledIds[(int)PLU_COL.DEPT        ] = (int)SlpApp.PLU_FIELDS.DEPT;          //  2  DEPT
            aPluFiledIds[(int)PLU_COL.POS_CODE    ] = (int)SlpApp.PLU_FIELDS.POSCODE;          //  3  POS CODE
            aPluFiledIds[(int)PLU_COL.UNIT_PRICE  ] = (int)SlpApp.PLU_FIELDS.UNITPRICE;       //  4  UNIT PRICE
            aPluFiledIds[(int)PLU_COL.SALES_MODE  ] = (int)SlpApp.PLU_FIELDS.SALEMODE;          //  5  SALES MODE
            aPluFiledIds[(int)PLU_COL.MARK_PRICE  ] = (int)SlpApp.PLU_FIELDS.MKDPRICE;     //  6  MARK PRICE
            aPluFiledIds[(int)PLU_COL.MARK_FLAG   ] = (int)SlpApp.PLU_FIELDS.MKDFLAG;      //  7  MARK FLAG
            aPluFiledIds[(int)PLU_COL.TARE        ] = (int)SlpApp.PLU_FIELDS.TARE;          //  8  TARE
            aPluFiledIds[(int)PLU_COL.SHELF_LIFE  ] = (int)SlpApp.PLU_FIELDS.SHELFLIFE;         //  9  SHELF LIFE
            aPluFiledIds[(int)PLU_COL.BEST_BEFORE ] = (int)SlpApp.PLU_FIELDS.BESTBEFORE;         // 10  BEST BEFORE
            aPluFiledIds[(int)PLU_COL.PACK_QUANT  ] = (int)SlpApp.PLU_FIELDS.PACKQUANT;        // 11  PAC QUANT
            aPluFiledIds[(int)PLU_COL.DATE_FLAG   ] = (int)SlpApp.PLU_FIELDS.DATEFLG;     // 12  DATE FLAG
            aPluFiledIds[(int)PLU_COL.BEST_BEFORE_FLAG] = (int)SlpApp.PLU_FIELDS.BESTBEFOREFLAG; // 13  BEST BEFORE FLAG
            aPluFiledIds[(int)PLU_COL.LOGO1       ] = (int)SlpApp.PLU_FIELDS.LOGO1;       // 14  LOGO1
            aPluFiledIds[(int)PLU_COL.EX_MESSAGE1 ] = (int)SlpApp.PLU_FIELDS.EXTRAMSG1;  // 15  EX MESSAGE1
            aPluFiledIds[(int)PLU_COL.FREE_MSG1   ] = (int)SlpApp.PLU_FIELDS.FREEMSG1;       // 16  FREE MSG1
            aPluFiledIds[(int)PLU_COL.DESC_TEXT   ] = (int)SlpApp.PLU_FIELDS.DESCRIPTION;       // 17  DESCRIPTION TEXT

            aExtraMsg1FieldIds.Add(0);
            aExtraMsg1FieldIds.Add((int)SlpApp.MSG_FIELDS.DESCRIPTION);

            aExtraMsg2FieldIds.Add(0);
            aExtraMsg2FieldIds.Add((int)SlpApp.MSG_FIELDS.DESCRIPTION);

            aFreeMsg1FieldIds.Add(0);
            aFreeMsg1FieldIds.Add((int)SlpApp.MSG_FIELDS.DESCRIPTION);
        }

        /// <summary>
        /// Parses one KADP01 line by fixed columns: PLU number at 6 (4 digits), POS code at 10 (6
        /// characters, kept as text), group at 16, department at 17, unit price at 19, mark price
        /// at 25, second price at 31, tare at 37, shelf life at 40, best before at 43, pack
        /// quantity at 46, date code at 49 and logo at 58. The line must therefore be at least 60
        /// characters long.
        /// </summary>
        private void GetPluRecord(
                string sLine,
                int nCount,
                ref Dictionary<int, ArrayList> aPluRecordList,
                ref ArrayList aErrorRecords)
        {
            try
            {
                ArrayList aPluRecord;

                int nCom_PluNum = Convert.ToInt32(sLine.Substring(6, 4));
                // Reuses a record that an earlier line created for the same number. A KADP01 line
                // after description lines overwrites the base fields but keeps the description and
                // message links.
                if (aPluRecordList.ContainsKey(nCom_PluNum))
                {
                    aPluRecord = aPluRecordList[nCom_PluNum];
                }
                else
                {
                    // The new record is stored before its fields are parsed. A line that fails
                    // part way still leaves a record holding the defaults and the fields read so
                    // far, and that record is submitted.
                    aPluRecord = new ArrayList();
                    SetPluDefault(ref aPluRecord);
                    aPluRecordList[nCom_PluNum] = aPluRecord;
                }

                aPluRecord[(int)PLU_COL.PLU_NO] = nCom_PluNum;                                          // PLU NO
                aPluRecord[(int)PLU_COL.POS_CODE] = sLine.Substring(10, 6);                           // POS CODE
                aPluRecord[(int)PLU_COL.GROUP] = Convert.ToInt32(sLine.Substring(16, 1));                // GROUP No
                aPluRecord[(int)PLU_COL.DEPT] = Convert.ToInt32(sLine.Substring(17, 2));                // DEPT

                // The unit price wins when it is positive and gives sales mode 0. Otherwise a
                // positive second price is used with mode 1, so "000000" and "000250" give price
                // 250 and mode 1. When both are zero, price and mode keep their default or earlier
                // values.
                int nCom_UnitPrice = Convert.ToInt32(sLine.Substring(19, 6));
                int nCom_AvHpPrice = Convert.ToInt32(sLine.Substring(31, 6));
                if (nCom_UnitPrice > 0)
                {
                    aPluRecord[(int)PLU_COL.UNIT_PRICE] = nCom_UnitPrice;                           //  4  UNIT PRICE
                    aPluRecord[(int)PLU_COL.SALES_MODE] = 0;                               // SALES MODE
                }
                else if (nCom_AvHpPrice > 0)
                {
                    aPluRecord[(int)PLU_COL.UNIT_PRICE] = nCom_AvHpPrice;                           //  4  UNIT PRICE
                    aPluRecord[(int)PLU_COL.SALES_MODE] = 1;                               // SALES MODE
                }

                // A zero mark price clears both the price and the flag. Any other value is stored
                // with the flag set to 1.
                int nCom_MarkPrice = Convert.ToInt32(sLine.Substring(25, 6));
                if (nCom_MarkPrice == 0)
                {
                    aPluRecord[(int)PLU_COL.MARK_PRICE] = 0;                               //  6  MARK PRICE
                    aPluRecord[(int)PLU_COL.MARK_FLAG] = 0;                               //  7  MARK FLAG
                }
                else
                {
                    aPluRecord[(int)PLU_COL.MARK_PRICE] = nCom_MarkPrice;                           //  6  MARK PRICE
                    aPluRecord[(int)PLU_COL.MARK_FLAG] = 1;                               //  7  MARK FLAG

                }

                // When the setup skips tare, the record keeps its default or earlier tare.
                if (!SlpClient.m_Setup.m_GeneralSettings.m_bCoolSkipTare)
                {
                    aPluRecord[(int)PLU_COL.TARE] = Convert.ToInt32(sLine.Substring(37, 3));               //  8  TARE
                }

                aPluRecord[(int)PLU_COL.SHELF_LIFE] = Convert.ToInt32(sLine.Substring(40, 3));                   //  9  SHELF LIFE

                aPluRecord[(int)PLU_COL.BEST_BEFORE] = Convert.ToInt32(sLine.Substring(43, 3));                  // 10  BEST BEFORE

                aPluRecord[(int)PLU_COL.PACK_QUANT] = Convert.ToInt32(sLine.Substring(46, 2));                  // 11  PAC QUANT

                // Maps the single date code character to a pair of date flag and best-before flag
                // values. A character outside 1 to 7 leaves both flags unchanged.
                switch (sLine.Substring(49, 1))
                {
                    case "1": //"YYMMDD"
                        aPluRecord[(int)PLU_COL.DATE_FLAG] = 2;                              // 12  DATE FLAG
                        aPluRecord[(int)PLU_COL.BEST_BEFORE_FLAG] = 1;                      // 13  BEST BEFORE FLAG
                        break;
                    case "2": //"MMDDYY"
                        aPluRecord[(int)PLU_COL.DATE_FLAG] = 3;                              // 12  DATE FLAG
                        aPluRecord[(int)PLU_COL.BEST_BEFORE_FLAG] = 1;                      // 13  BEST BEFORE FLAG
                        break;
                    case "3": //"DDMMYY"
                        aPluRecord[(int)PLU_COL.DATE_FLAG] = 4;                              // 12  DATE FLAG
                        aPluRecord[(int)PLU_COL.BEST_BEFORE_FLAG] = 1;                      // 13  BEST BEFORE FLAG
                        break;
                    case "4": //"YYMMDD DATE FIX"
                        aPluRecord[(int)PLU_COL.DATE_FLAG] = 1;                              // 12  DATE FLAG
                        aPluRecord[(int)PLU_COL.BEST_BEFORE_FLAG] = 2;                      // 13  BEST BEFORE FLAG
                        break;
                    case "5": //"MMDDYY DATE FIX"
                        aPluRecord[(int)PLU_COL.DATE_FLAG] = 2;                              // 12  DATE FLAG
                        aPluRecord[(int)PLU_COL.BEST_BEFORE_FLAG] = 2;                      // 13  BEST BEFORE FLAG
                        break;
                    case "6": //"DDMMYY DATE FIX"
                        aPluRecord[(int)PLU_COL.DATE_FLAG] = 3;                              // 12  DATE FLAG
                        aPluRecord[(int)PLU_COL.BEST_BEFORE_FLAG] = 2;                      // 13  BEST BEFORE FLAG        
                        break;
                    case "7": //BEST BEFORE
                        aPluRecord[(int)PLU_COL.DATE_FLAG] = 4;                              // 12  DATE FLAG
                        aPluRecord[(int)PLU_COL.BEST_BEFORE_FLAG] = 2;                      // 13  BEST BEFORE FLAG
                        break;
                }

                // The logo field is offset by 10 and clamped at zero, so "13" gives logo 3 and
                // "05" gives 0.
                int nCom_LogoNum = Convert.ToInt32(sLine.Substring(58, 2)) - 10;
                if (nCom_LogoNum < 0)
                {
                    nCom_LogoNum = 0;
                }
                aPluRecord[(int)PLU_COL.LOGO1] = nCom_LogoNum;                                  // 14  LOGO1
            }
            catch (ArgumentOutOfRangeException)
            {
                // A line too short for a column throws ArgumentOutOfRangeException here. Each
                // error text holds the one-based line number and the raw line.
                aErrorRecords.Add(string.Format("  Analysis error(line:{0}) {1}", nCount.ToString(), sLine));
            }
            catch (FormatException)
            {
                // Raised when a numeric column holds non-digit text.
                aErrorRecords.Add(string.Format("  Numeric conversion error(line:{0}) {1}", nCount.ToString(), sLine));
            }
            catch (Exception e)
            {
                aErrorRecords.Add(string.Format("  Exception error:{0}(line:{1}) {2}", e.Message, nCount.ToString(), sLine));
            }
        }

        /// <summary>
        /// Parses a description line: PLU number at 6, a size digit at 10 and font kind at 11. Five
        /// 102-character blocks follow from column 13, each made of one size-code character and 101
        /// characters of text, so the line needs at least 523 characters. Blocks handled before a
        /// failure stay applied.
        /// </summary>
        private void GetDescRecord(
                string sLine,
                int nCount,
                ref Dictionary<int, ArrayList> aPluRecordList,
                ref Dictionary<int, ArrayList> aExtraMsg1RecordList,
                ref Dictionary<int, ArrayList> aExtraMsg2RecordList,
                ref Dictionary<int, ArrayList> aFreeMsg1RecordList,
                ref ArrayList aErrorRecords)
        {
            try
            {
                // The message record variables start as null on each line, so GetMsgDesc looks up
                // or creates each message record once per line and reuses it for later blocks of
                // the same kind.
                ArrayList aPluRecord = null;
                ArrayList aExtraMsg1Record = null;
                ArrayList aExtraMsg2Record = null;
                ArrayList aFreeMsg1Record = null;

                int nCommand = Convert.ToInt32(sLine.Substring(6, 4));
                int nSize = Convert.ToInt32(sLine.Substring(10, 1));
                int nFontKind = Convert.ToInt32(sLine.Substring(11, 2));
                if (aPluRecordList.ContainsKey(nCommand))
                {
                    aPluRecord = aPluRecordList[nCommand];
                }
                else
                {
                    // A PLU seen first in a description line gets defaults plus its number. The
                    // size digit is stored in GROUP and the font kind in DEPT. A later KADP01 line
                    // for the same number overwrites these.
                    aPluRecord = new ArrayList();
                    SetPluDefault(ref aPluRecord);
                    aPluRecordList[nCommand] = aPluRecord;

                    aPluRecord[(int)PLU_COL.PLU_NO] = nCommand;                                    // PLU NO
                    aPluRecord[(int)PLU_COL.GROUP] = nSize;                                      // GROUP No
                    aPluRecord[(int)PLU_COL.DEPT] = nFontKind;                                   // DEPT
                }

                string sCharSize = "";
                string sDesc = "";

                // Block 0 has its code at column 13 and its text at 14 to 114. Block 1 starts at
                // 115, and so on in steps of 102.
                int nPos = 13;
                for (int i = 0; i < 5; i++)
                {
                    sCharSize = sLine.Substring(nPos, 1);
                    sDesc = sLine.Substring(nPos + 1, 101);
                    nPos += 102;

                    // For any code other than "0", the text is cut at the first '^', so "HAM^"
                    // followed by padding gives "HAM". Without a '^', trailing padding is kept.
                    if (sCharSize != "0")
                    {
                        int nDotPos = sDesc.IndexOf("^");
                        if (nDotPos >= 0)
                        {
                            sDesc = sDesc.Substring(0, nDotPos);
                        }
                    }

                    // Codes 1 to 4 append to the PLU description in the matching character size.
                    // Code 5 fills ExtraMsg2 without linking the PLU. Code 6 fills ExtraMsg1 and
                    // code 7 fills FreeMsg1, and each of those links the PLU to a message numbered
                    // like the PLU itself. Other codes are ignored.
                    switch (sCharSize)
                    {
                        case "0":
                            // no message
                            break;
                        case "1":
                        case "2":
                        case "3":
                        case "4":
                            GetPluDesc(nCommand, nFontKind, sCharSize, sDesc, ref aPluRecord);
                            break;
                        case "5":
                            GetMsgDesc(nCommand, sDesc, SlpDataTableId.ExtraMsg2, ref aExtraMsg2RecordList, ref aExtraMsg2Record);
                            break;
                        case "6":
                            GetMsgDesc(nCommand, sDesc, SlpDataTableId.ExtraMsg1, ref aExtraMsg1RecordList, ref aExtraMsg1Record);
                            aPluRecord[(int)PLU_COL.EX_MESSAGE1] = nCommand;                                   // EX MESSAGE1
                            break;
                        case "7":
                            GetMsgDesc(nCommand, sDesc, SlpDataTableId.FreeMsg1, ref aFreeMsg1RecordList, ref aFreeMsg1Record);
                            aPluRecord[(int)PLU_COL.FREE_MSG1] = nCommand;                                   // FREE_MSG1
                            break;
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                aErrorRecords.Add(string.Format("  Analysis error(line:{0}) {1}", nCount.ToString(), sLine));
            }
            catch (FormatException)
            {
                aErrorRecords.Add(string.Format("  Numeric conversion error(line:{0}) {1}", nCount.ToString(), sLine));
            }
            catch (Exception e)
            {
                aErrorRecords.Add(string.Format("  Exception error:{0}(line:{1}) {2}", e.Message, nCount.ToString(), sLine));
            }
        }

        /// <summary>
        /// Appends one default value per field id in m_aPluFieldIds order, so the indexes match
        /// PLU_COL. It expects an empty list. The POS code and description are trimmed strings, and
        /// every other field is numeric.
        /// </summary>
        private void SetPluDefault(ref ArrayList aPluRecord)
        {
            foreach (int nFieldId in m_aPluFieldIds)
            {
                if (nFieldId == (int)SlpApp.PLU_FIELDS.POSCODE || nFieldId == (int)SlpApp.PLU_FIELDS.DESCRIPTION)
                {
                    aPluRecord.Add(m_PluTable.GetStringValue(m_defDataRow, nFieldId).Trim());
                }
                else
                {
                    aPluRecord.Add(m_PluTable.GetNumericValue(m_defDataRow, nFieldId));
                }
            }
        }

        /// <summary>
        /// Size codes 1 to 4 choose the 20x10, 30x15, 40x20 or 60x30 font, and any other code keeps
        /// the default PLU font. The lookups succeed because GetFontList adds all four keys.
        /// </summary>
        private int GetPluFontId(string sCharSize)
        {
            int nFontId = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, 0);
            switch (sCharSize)
            {
                case "1":
                    nFontId = m_aFontDic[F_20_10];
                    break;
                case "2":
                    nFontId = m_aFontDic[F_30_15];
                    break;
                case "3":
                    nFontId = m_aFontDic[F_40_20];
                    break;
                case "4":
                    nFontId = m_aFontDic[F_60_30];
                    break;
            }
            return nFontId;
        }

        private void GetPluDesc(int nPluNo, int nDeptNo, string sCharSize, string sDesc, ref ArrayList aPluRecord)
        {
            int nFontId = GetPluFontId(sCharSize);
            string sOut = string.Empty;
            string sFontString = string.Empty;

            SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelSize(nPluNo, nDeptNo);

            // A description with no text part is replaced by an empty string before appending, so
            // the imported text starts clean instead of following default content.
            if (SlpDescTextUtils.GetAsText(aPluRecord[(int)PLU_COL.DESC_TEXT].ToString()).Length == 0)
            {
                aPluRecord[(int)PLU_COL.DESC_TEXT] = string.Empty;
            }

            sFontString = SlpDescTextUtils.GetScaleFontString(nFontId);
            // Each block adds its own font string before its text. Several size blocks for one PLU
            // therefore join into a single description with a font change before each part.
            sOut = aPluRecord[(int)PLU_COL.DESC_TEXT].ToString() + sFontString + sDesc;

            aPluRecord[(int)PLU_COL.DESC_TEXT] = sOut;
        }

        /// <summary>
        /// Message records have two elements, the PLU number and the text. aMsgRecord caches the
        /// record for the current line. Records from earlier lines are found through the
        /// dictionary, so text for the same number keeps growing across lines.
        /// </summary>
        private void GetMsgDesc(
                        int nPluNo,
                        string sDesc,
                        SlpDataTableId tblId,
                        ref Dictionary<int, ArrayList> aMsgRecordList,
                        ref ArrayList aMsgRecord)
        {
            if (aMsgRecord == null)
            {
                if (aMsgRecordList.ContainsKey(nPluNo))
                {
                    aMsgRecord = aMsgRecordList[nPluNo];
                }
                else
                {
                    aMsgRecord = new ArrayList();
                    aMsgRecord.Add(nPluNo);
                    aMsgRecord.Add("");

                    aMsgRecordList[nPluNo] = aMsgRecord;
                }
            }

            string sOut = string.Empty;
            string sFontString = string.Empty;

            // The font string depends only on the table, so every appended block in a message uses
            // the same default message font.
            sFontString = SlpUtils.GetDefaultMsgFont(tblId);

            sOut = aMsgRecord[1].ToString() + sFontString + sDesc;

            aMsgRecord[1] = sOut;
        }
    }
}

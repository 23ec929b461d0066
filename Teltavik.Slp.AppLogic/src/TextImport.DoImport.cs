/*
 * Runs text-file imports. DoImport picks one importer from the import settings and runs it, then
 * handles the source file according to the delete and move options. On failure it mails a notice;
 * on success it writes the summary and custom logs. Most importers are separate classes that take
 * the client and the settings, but the custom item and batch price imports run here.
 * DoImportCustomItem can import from a copy placed in a Temp folder, and DelImportFile later
 * rebuilds that same path to delete the copy. Both local importers turn exceptions into a status
 * code, keep the first error message in m_sErrorMsg, and log the failing line when one was
 * recorded.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using System.Data;
using System.ServiceProcess;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpApp;
using System.Windows.Forms;
using SlpRes = Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
    public partial class TextImport
    {
        /// <summary>
        /// Imports a custom item file through TextItemImport and, when sending is on, queues scale
        /// commands. Returns OK or the first error code. nReqId stays -1 when no scale request was
        /// made.
        /// </summary>
        private SlpErrCode DoImportCustomItem(ImportProgressShow progress, 
                                                out int nReqId, 
                                                out ArrayList aModifiedRecords, 
                                                out ArrayList aDeletedRecords)
        {
            SlpErrCode nSts = SlpErrCode.OK;
            // The outputs get defaults first, so an early exit by exception still leaves them
            // assigned (-1 and null).
            nReqId = -1;
            aModifiedRecords = null;
            aDeletedRecords = null;
            String sErrInfo;
            TextItemImport te = new TextItemImport(m_SlpClient);
            try
            {
                // A missing file sets FileNotExist before throwing. The catch below keeps that
                // code, because it only replaces a status that is still OK.
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    nSts = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nSts));
                }
                string sTempFile = m_ImportSettings.m_sFilePath;
                // The backup copy is only a record. The import still reads the original path
                // unless the move option below swaps in a copy.
                if (m_ImportSettings.m_bIsBackupFile)
                {
                    String sImportedPath = String.Empty;
                    // 純粋なクライアントモードでは実行ファイルディレクトリ直下にBackup\ImportedFileディレクトリに保存する
                    if (SlpApp.theApp.m_bIsLiteVersion)
                    {
                        sImportedPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\Backup\\ImportedFile";
                    }
                    else
                    {
                        // Outside that mode the copy goes into ImportedFile under the configured
                        // backup directory.
                        sImportedPath = SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir + Path.DirectorySeparatorChar + "ImportedFile";
                    }

                    // CreateDirectory also makes any missing parent folders, so a fresh backup
                    // directory works.
                    if (!Directory.Exists(sImportedPath))
                    {
                        Directory.CreateDirectory(sImportedPath);
                    }

                    // The copy keeps the base name and extension with a 14-digit local timestamp
                    // between them. For example, items.txt becomes items_ followed by the
                    // yyyyMMddHHmmss digits and .txt. Two imports in the same second share a name,
                    // and File.Copy is told to overwrite.
                    String sImportBackupFileName = String.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(sTempFile), DateTime.Now.ToString("yyyyMMddHHmmss"), Path.GetExtension(sTempFile));

                    String sCopiedFilepath = Path.Combine(sImportedPath, sImportBackupFileName);

                    SlpClient.m_EventLog.LogMessage($"Back up the import file. ({sCopiedFilepath})");

                    File.Copy(sTempFile, sCopiedFilepath, true);
                }

                if (m_ImportSettings.m_bIsMoveFile)
                {
                    // The Temp folder sits at the root of the drive that holds the system
                    // directory, so C:\Windows\system32 gives C:\Temp. DelImportFile rebuilds the
                    // same path to delete the copy, so the two must stay in step.
                    string sTempFolder = Environment.SystemDirectory.Substring(0, 1) + ":\\Temp";
                    if (!Directory.Exists(sTempFolder))
                    {
                        Directory.CreateDirectory(sTempFolder);
                    }
                    sTempFolder = sTempFolder + "\\" + Path.GetFileName(sTempFile);
                    // The copy overwrites any earlier file of the same name. From here on the
                    // import reads the copy, not the source.
                    File.Copy(sTempFile, sTempFolder, true);
                    sTempFile = sTempFolder;
                }
                // Only a true setting is passed on; otherwise the importer keeps its own default.
                if (m_ImportSettings.m_bDelScaleBefSend)
                {
                    te.m_bDeleteScaleDataBefSend = true;
                }
                te.m_sFilePath = sTempFile;
                te.m_TextImportOpType = m_ImportSettings.m_TextImportOpType;

                int nCount = 0;
                // nCount is passed by ref. Together with the command tag records, it decides how
                // many deleted ids are sent below.
                nSts = te.DoItemImport( progress, 
                                        out nReqId, 
                                        out aModifiedRecords, 
                                        out aDeletedRecords, 
                                        out ArrayList aCommandTagModifiyRecords, 
                                        ref nCount);

                // When command tag records came back, item and command tag commands go out as one
                // scale request. Otherwise the plain item send path is used.
                if (aCommandTagModifiyRecords != null && aCommandTagModifiyRecords.Count > 0 && nSts == SlpErrCode.OK &&
                    m_ImportSettings.m_bSendToScales)
                {
                    ArrayList scaleCmds = new ArrayList();
                    ArrayList aCommandTagDeletedRecords = new ArrayList();
                    int i = 0;
                    // Only the first nCount deleted ids are taken as item deletions. Any later
                    // entries in aDeletedRecords are not sent as item deletes here.
                    for (i = 0; i < nCount; ++i)
                    {
                        aCommandTagDeletedRecords.Add(aDeletedRecords[i]);
                    }
                    AddScaleCmds(SlpDataTableId.SLP_ITEM, aModifiedRecords, aCommandTagDeletedRecords, ref scaleCmds);
                    // Command tag records are passed as the deleted list with an empty modified
                    // list, so AddScaleCmds makes delete commands for them. These come after the
                    // item commands already in scaleCmds.
                    AddScaleCmds(SlpDataTableId.SLP_COMMAND_TAG, new ArrayList(), aCommandTagModifiyRecords, ref scaleCmds);
                    // null is passed as the first argument, and nReqId receives the id of the
                    // request made.
                    nSts = m_SlpClient.RequestScaleOp(null, scaleCmds, out nReqId);
                }
                else if (nSts == SlpErrCode.OK &&
                    m_ImportSettings.m_bSendToScales)
                {
                    m_nImportData = SlpDataTableId.SLP_ITEM;
                    nSts = SendToScales(aModifiedRecords, aDeletedRecords, out nReqId);
                }
            }
            catch (Exception e)
            {
                // A status that is already set, such as FileNotExist or an importer error, is
                // kept. Only an exception thrown while the status is still OK becomes
                // TextFormatError.
                if (nSts == SlpErrCode.OK)
                {
                    nSts = SlpErrCode.TextFormatError;
                }
                SlpClient.m_EventLog.LogException(e);
                // A message set earlier, for example by a parser, wins over the exception text.
                if (String.IsNullOrEmpty(m_sErrorMsg))
                {
                    m_sErrorMsg = e.Message;
                }
            }
            // Both kinds of failure, a returned code or an exception, are logged with the resource
            // format text filled with the code's message.
            if (nSts != SlpErrCode.OK)
            {
                sErrInfo = SlpRes.ResourceManage.GetString("LogTextImportError");
                sErrInfo = String.Format(sErrInfo, SlpUtils.GetErrorMessage(nSts));
                SlpClient.m_EventLog.LogError(sErrInfo);
                // The line detail is logged only when a line text or a positive line number was
                // recorded.
                if (!String.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(String.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }

            }
            return nSts;
        }

        /// <summary>
        /// Appends one scale command per record id, deletes first and then sends, each covering the
        /// range from that id to itself. In batch mode nothing is added and OK is returned. The
        /// lists must hold boxed long values, because the foreach casts each element. For example,
        /// deleted {7} and modified {3,4} add Delete 7-7, Send 3-3 and Send 4-4.
        /// </summary>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, 
                                                        ArrayList aModifiedRecords,
                                                        ArrayList aDeletedRecords,
                                                        ref ArrayList aScaleCmds)
        {
            SlpErrCode nSts = SlpErrCode.OK;
            if (m_SlpClient.IsBatchMode)
            {
                return nSts;
            }

            foreach (long nDelRec in aDeletedRecords)
            {
                SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, nDelRec, nDelRec);
                aScaleCmds.Add(scaleCmd);
            }
            foreach (long nModRec in aModifiedRecords)
            {
                SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, nModRec, nModRec);
                aScaleCmds.Add(scaleCmd);
            }

            return nSts;
        }

        /// <summary>
        /// Like AddScaleCmds, but adds at most two commands, one delete and one send. Each has
        /// range 1-1, m_bIsSerial set to false, and the whole id list in m_Tag. Both lists are
        /// sorted in place, so the caller's lists change order and stay referenced by the commands.
        /// An empty list adds nothing.
        /// </summary>
        private SlpErrCode AddScaleCmds2(SlpDataTableId nTableId, 
                                        ArrayList aModifiedRecords,
                                        ArrayList aDeletedRecords,
                                        ref ArrayList aScaleCmds)
        {
            SlpErrCode nSts = SlpErrCode.OK;

            if (m_SlpClient.IsBatchMode)
            {
                return nSts;
            }

            if (aDeletedRecords.Count > 0)
            {
                aDeletedRecords.Sort();
                SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, 1, 1);
                scaleCmd.m_Tag = aDeletedRecords;
                scaleCmd.m_bIsSerial = false;
                aScaleCmds.Add(scaleCmd);
            }

            if (aModifiedRecords.Count > 0)
            {
                aModifiedRecords.Sort();
                SlpScaleCmd scaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, 1, 1);
                scaleCmd.m_Tag = aModifiedRecords;
                scaleCmd.m_bIsSerial = false;
                aScaleCmds.Add(scaleCmd);
            }

            return nSts;
        }

        /// <summary>
        /// Imports a batch price change file into the price change table and the price plan item
        /// relation table. It reads the column titles, checks them against the expected fields,
        /// parses the data lines, builds read and submit record lists, and submits each table in
        /// turn.
        /// </summary>
        public SlpErrCode DoBatchPriceImport(out int nReqId,
                                                out ArrayList aModifiedRecords, 
                                                out ArrayList aDeletedRecords)
        {
            aModifiedRecords = null;
            aDeletedRecords = null;
            SlpErrCode nSts = SlpErrCode.OK;
            String sInfoData;

            FileStream fs = null;
            StreamReader sr = null;
            SlpDbTable slpTable = null;
            SlpDbTable slpTablePricePlanItemRel = null;
            nReqId = -1;

            // m_nImportData is set before the support check, so the later log line names the price
            // change table.
            m_nImportData = SlpDataTableId.PriceChanges;
            // An unsupported update returns OperationNotAllowed at once, without logging or
            // opening the file.
            if (!m_SlpClient.IsDataUpdateSupported(m_nImportData))
            {
                return SlpErrCode.OperationNotAllowed;
            }

            try
            {
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    nSts = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nSts));
                }
                // FileShare.Read lets other readers open the file meanwhile but blocks writers.
                // The reader and stream are closed in finally on every path.
                fs = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                sr = new StreamReader(fs);

                slpTable = m_SlpClient.GetTable(SlpDataTableId.PriceChanges);
                if (slpTable == null)
                {
                    throw new Exception(String.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
                }

                slpTablePricePlanItemRel = m_SlpClient.GetTable(SlpDataTableId.SLP_PRICE_PLAN_ITEM_REL);
                if (slpTablePricePlanItemRel == null)
                {
                    throw new Exception(String.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
                }

                // m_aImpFields is filled from both tables before the title line is read.
                InitBatchPriceChangeFields(slpTable, slpTablePricePlanItemRel, ref m_aImpFields);

                // A non-OK status is turned into an exception so the outer catch logs it. The
                // status survives there because it is no longer OK.
                nSts = ReadBatchPriceColumnTitles(sr, slpTable, slpTablePricePlanItemRel);
                if (nSts != SlpErrCode.OK)
                {
                    throw new Exception(String.Format("Error reading batch price column titles {0}", SlpUtils.GetErrorMessage(nSts)));
                }

                // Ensure import file column order, and exit without importing if not exact match.
                nSts = CheckBatchPriceFields(slpTable, slpTablePricePlanItemRel, out sInfoData);
                if (nSts != SlpErrCode.OK)
                {
                    throw new Exception(sInfoData);
                }

                sInfoData = SlpRes.ResourceManage.GetString("LogTextImport");
                sInfoData = String.Format(sInfoData, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName(m_nImportData), m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sInfoData);

                // aHackedAdvanceSkuImportRecords and aImpTags start as null and are filled, if at
                // all, by ReadImportLines through ref.
                ArrayList aPriceRecords = new ArrayList();
                ArrayList aHackedAdvanceSkuImportRecords = null;
                ArrayList aImpTags = null;
                ArrayList aReadPricePlanItemRelRecords = new ArrayList();
                try
                {
                    if (nSts == SlpErrCode.OK)
                    {
                        // ReadImportLines hands parse errors back in ex1 rather than throwing.
                        // Rethrowing it lets the catch below record the failing line.
                        nSts = ReadImportLines(sr, ref aPriceRecords, ref aHackedAdvanceSkuImportRecords, ref aImpTags, ref aReadPricePlanItemRelRecords, out TextImportException ex1);
                        if (ex1 != null)
                        {
                            throw ex1;
                        }
                    }
                }
                catch (TextImportException te)
                {
                    // The resource lookup uses the English sentence itself as its key. The line
                    // number and text are kept so the error logging here and DoImport's mail can
                    // report them. throw; passes the same exception to the outer catch.
                    m_sErrorMsg = SlpRes.ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    m_nErrorLineNo = te.CurrentLineNo;
                    m_sErrorLine = te.CurrentLine;
                    throw;
                }
                catch (Exception)
                {
                    // Other exceptions get the same message but no line details.
                    m_sErrorMsg = SlpRes.ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    throw;
                }

                // Its status is checked only at the submit step, so the op type list below is
                // built either way.
                nSts = PostProcessBatchPriceImport(aPriceRecords, slpTable, slpTablePricePlanItemRel, out ArrayList arReadPriceRecords, out ArrayList arReadPricePlanItemRelRecords, out ArrayList aSubmitPriceRecords, out ArrayList aSubmitPricePlanItemRelRecords);

                ArrayList arUpdateOpTypes = new ArrayList();
                // Adds one op type per submit record: all Delete when the import op type is
                // Delete, all Update otherwise. For example, three records under Delete give three
                // Delete entries.
                for (int i = 0; i < aSubmitPriceRecords.Count; ++i)
                {
                    if (m_ImportSettings.m_TextImportOpType == DataOpType.Delete)
                    {
                        arUpdateOpTypes.Add(DataOpType.Delete);
                    }
                    else
                    {
                        arUpdateOpTypes.Add(DataOpType.Update);
                    }
                }

                if (nSts == SlpErrCode.OK)
                {
                    // Price change records are submitted first; the relation table follows only if
                    // this succeeds.
                    nSts = m_SlpClient.SubmitRecordUpdates(m_nImportData, 
                                                            arReadPriceRecords, 
                                                            aSubmitPriceRecords, 
                                                            aHackedAdvanceSkuImportRecords, 
                                                            aImpTags, 
                                                            arUpdateOpTypes, 
                                                            null, 
                                                            out aModifiedRecords, 
                                                            out aDeletedRecords);
                }
                if (nSts == SlpErrCode.OK)
                {
                    // The relation submit passes null op types and writes into the same out lists.
                    // The counts logged and returned afterwards therefore come from this second
                    // call.
                    nSts = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.SLP_PRICE_PLAN_ITEM_REL,
                                                            arReadPricePlanItemRelRecords,
                                                            aSubmitPricePlanItemRelRecords,
                                                            aHackedAdvanceSkuImportRecords,
                                                            aImpTags,
                                                            null,
                                                            null,
                                                            out aModifiedRecords,
                                                            out aDeletedRecords);
                }

                if (nSts == SlpErrCode.OK)
                {
                    // Schedules are refreshed only after both tables were submitted.
                    m_SlpClient.OnModifiedSchedules();
                }

                if (nSts == SlpErrCode.OK)
                {
                    sInfoData = SlpRes.ResourceManage.GetString("LogTextImportDone");

                    sInfoData = String.Format(sInfoData, aModifiedRecords.Count, aDeletedRecords.Count);

                    SlpClient.m_EventLog.LogMessage(sInfoData);
                }
            }
            catch (Exception e)
            {
                // Same rule as in DoImportCustomItem: a status that is already set is kept, and an
                // earlier message wins.
                if (nSts == SlpErrCode.OK)
                {
                    nSts = SlpErrCode.TextFormatError;
                }
                SlpClient.m_EventLog.LogException(e);
                if (String.IsNullOrEmpty(m_sErrorMsg))
                {
                    m_sErrorMsg = e.Message;
                }
            }
            finally
            {
                // The reader is closed before its stream. Each close is guarded, because an early
                // throw can leave either one unopened.
                if (sr != null)
                {
                    sr.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }

            // Returned failures and caught exceptions are logged alike, with the line detail when
            // one was recorded.
            if (nSts != SlpErrCode.OK)
            {
                sInfoData = SlpRes.ResourceManage.GetString("LogTextImportError");
                sInfoData = String.Format(sInfoData, SlpUtils.GetErrorMessage(nSts));
                SlpClient.m_EventLog.LogError(sInfoData);

                if (!String.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(String.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }
            }
            return nSts;
        }

        /// <summary>
        /// Entry point. It picks the first importer whose condition matches, in the order listed,
        /// so a campaign import, for example, never reaches the custom PLU or numeric table checks.
        /// If no branch matches, the status stays OK and the record lists stay null. scalelist and
        /// cmdlist start empty, and only some importers fill them. After the import it handles the
        /// file, then either mails an error notice and returns, or writes the summary and custom
        /// logs.
        /// </summary>
        public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd,
            out ArrayList scalelist, out ArrayList cmdlist)
        {
            SlpErrCode nSts = SlpErrCode.OK;
            nReqId = -1;
            ArrayList aModifiedRecords = null;
            ArrayList aDeletedRecords = null;
            int nAdd = 0;
            int nMod = 0;
            scalelist = new ArrayList();
            cmdlist = new ArrayList();

            GetScaleList();

            if (IsBatchPriceImport)
            {
                nSts = DoBatchPriceImport(out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            else if (IsCampaignImport)
            {
                TextImportCampaigns te = new TextImportCampaigns(m_SlpClient, m_ImportSettings, m_MemoryStream);
                nSts = te.DoCampaignImport(progress, out nReqId, out aModifiedRecords, out aDeletedRecords, bSplitCmd, out scalelist, out cmdlist);
            }
            else if (IsKeyboardImport)
            {
                TextImportKbd te = new TextImportKbd(m_SlpClient, m_ImportSettings);
                nSts = te.DoKbdImport(out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            else if (IsUni7PresetsImport)
            {
                TextImportUni7Kbd te = new TextImportUni7Kbd(m_SlpClient, m_ImportSettings);
                nSts = te.DoUni7PresetsImport(out nReqId, out aModifiedRecords, out aDeletedRecords);
                // A non-empty message from the importer object is copied into this instance's
                // m_sErrorMsg, so the reporting below sees it.
                if (te.m_sErrorMsg != "")
                {
                    m_sErrorMsg = te.m_sErrorMsg;
                }
            }
            else if (IsUni3PresetsImport || IsUni3SelfPresetsImport)
            {
                TextImportUni3Kbd te = new TextImportUni3Kbd(m_SlpClient, m_ImportSettings);
                nSts = te.DoUni3PresetsImport(out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            else if (IsNet4PresetsImport)
            {
                TextImportNet4Kbd te = new TextImportNet4Kbd(m_SlpClient, m_ImportSettings);
                nSts = te.DoNet4PresetsImport(out nReqId, out aModifiedRecords, out aDeletedRecords);
                if (te.m_sErrorMsg != "")
                {
                    m_sErrorMsg = te.m_sErrorMsg;
                }
            }
            else if (IsNet4PresetDefLayoutImport)
            {
                TextImportNet4PresetLayout te = new TextImportNet4PresetLayout(m_SlpClient, m_ImportSettings);
                nSts = te.DoNet4PresetsImport(out nReqId, out aModifiedRecords, out aDeletedRecords);
                if (te.m_sErrorMsg != "")
                {
                    m_sErrorMsg = te.m_sErrorMsg;
                }
            }
            else if(IsEUNutrition)
            {
                TextImportEuNutrition te = new TextImportEuNutrition(m_SlpClient, m_ImportSettings, m_MemoryStream);
                nSts = te.DoEuNutritionImport(progress, out nReqId, out aModifiedRecords, out aDeletedRecords, bSplitCmd, out scalelist, out cmdlist);
                if (te.m_sErrorMsg != "")
                {
                    m_sErrorMsg = te.m_sErrorMsg;
                }
            }
            else if (IsLabelSpecifitionImport)
            {
                TextImportLabelSpecifitionSetting te = new TextImportLabelSpecifitionSetting(m_SlpClient, m_ImportSettings);
                nSts = te.DoLabelSpecImport(out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            else if (IsCassetteImport)
            {
                TextImportCassetteSetting te = new TextImportCassetteSetting(m_SlpClient, m_ImportSettings);
                nSts = te.DoCassetteImport(out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            else if (IsCustomer)
            {
                TextImportCustomer te = new TextImportCustomer(m_SlpClient, m_ImportSettings, m_MemoryStream);
                nSts = te.DoCustomerImport(progress, out nReqId, out aModifiedRecords, out aDeletedRecords, bSplitCmd, out scalelist, out cmdlist);
                if (te.m_sErrorMsg != "")
                {
                    m_sErrorMsg = te.m_sErrorMsg;
                }
            }
            else if (IsExchangeRate)
            {
                TextImportExchangeRate te = new TextImportExchangeRate(m_SlpClient, m_ImportSettings, m_MemoryStream);
                nSts = te.DoExchangeRateImport(out nReqId, out aModifiedRecords, out aDeletedRecords);
                if (te.m_sErrorMsg != "")
                {
                    m_sErrorMsg = te.m_sErrorMsg;
                }
            }
            else if (m_ImportSettings.m_nImportData == (int)SlpDataTableId.SLP_SHELFTAG_LOT ||
                m_ImportSettings.m_nImportData == (int)SlpDataTableId.SLP_YIELD_LOT ||
                m_ImportSettings.m_nImportData == (int)SlpDataTableId.SLP_ITM_PLUORDER)
            {
                // Three table ids share the tray importer; they are matched by id rather than by a
                // flag.
                TextImportWmTray te = new TextImportWmTray(m_SlpClient, m_ImportSettings, m_MemoryStream);
                nSts = te.DoWmTrayImport(progress, out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            else if (IsIzBlendImport)
            {
                // The values give the primary key column indexes of each table: one column for the
                // blend table, two for the ingredient relation.
                Dictionary<SlpDataTableId, List<int>> dictTableAndPriKey = new Dictionary<SlpDataTableId, List<int>>(){
                    { SlpDataTableId.SLP_IZ_BLEND, new List<int>(){0} },
                    { SlpDataTableId.SLP_IZ_BLEND_ING_REL, new List<int>(){0,1} }
                };
                SlpTableRelation relation = new SlpTableRelation();
                // Column 0 of the ingredient relation table refers to column 0 of the blend table.
                relation.AddRelation((int)SlpDataTableId.SLP_IZ_BLEND_ING_REL, 0, (int)SlpDataTableId.SLP_IZ_BLEND, 0);
                nSts = DoImportMultiTable(dictTableAndPriKey, relation, progress, out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            else if (IsIzInstructionImport)
            {
                Dictionary<SlpDataTableId, List<int>> dictTableAndPriKey = new Dictionary<SlpDataTableId, List<int>>() {
                    { SlpDataTableId.SLP_IZ_UNIT, new List<int>(){0} },
                    { SlpDataTableId.SLP_IZ_UNIT_ING_REL, new List<int>(){0,1} },
                    { SlpDataTableId.SLP_IZ_PROD, new List<int>(){0,1} }
                };
                SlpTableRelation relation = new SlpTableRelation();
                relation.AddRelation((int)SlpDataTableId.SLP_IZ_UNIT_ING_REL, 0, (int)SlpDataTableId.SLP_IZ_UNIT, 0);
                // Product rows link to two parents: column 0 to the unit's column 0, and column 1
                // to the ingredient relation's column 1.
                relation.AddRelation((int)SlpDataTableId.SLP_IZ_PROD, 0, (int)SlpDataTableId.SLP_IZ_UNIT, 0);
                relation.AddRelation((int)SlpDataTableId.SLP_IZ_PROD, 1, (int)SlpDataTableId.SLP_IZ_UNIT_ING_REL, 1);
                nSts = DoImportMultiTable(dictTableAndPriKey, relation, progress, out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            else if (m_ImportSettings.m_bCustomPluImport)
            {
                // The custom PLU and custom item flags are checked before the text format and the
                // numeric table ranges, so they take precedence over both.
                nSts = DoImportCustomPlu(progress,
                                        out nReqId,
                                        out aModifiedRecords,
                                        out aDeletedRecords,
                                        out nAdd,
                                        out nMod,
                                        bSplitCmd,
                                        out scalelist,
                                        out cmdlist);
            }
            else if (m_ImportSettings.m_bCustomItemImport)
            {
                nSts = DoImportCustomItem(progress, out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            else if (m_ImportSettings.m_TextFormat == TextFormat.SeAsia)
            {
                // The SeAsia checks are separate ifs on one id, so at most one runs. For any other
                // id, nSts stays OK and the record lists stay null.
                m_nImportData = (SlpDataTableId)m_ImportSettings.m_nImportData;
                ImportSeAsia seAsia = new ImportSeAsia(m_SlpClient, m_ImportSettings);
                if (m_ImportSettings.m_nImportData == (int)SlpDataTableId.SLP_PRICE)
                {
                    nSts = seAsia.DoPriceChange(progress, out nReqId, out aModifiedRecords, out aDeletedRecords);
                }
                if (m_ImportSettings.m_nImportData == (int)SlpDataTableId.PLU)
                {
                    nSts = seAsia.DoPlu(progress, out nReqId, out aModifiedRecords, out aDeletedRecords);
                }
                if (m_ImportSettings.m_nImportData == (int)SlpDataTableId.SLP_TEXT1 || m_ImportSettings.m_nImportData == (int)SlpDataTableId.SLP_MQ_DATAMSG1)
                {
                    nSts = seAsia.DoMessage(out nReqId, out aModifiedRecords, out aDeletedRecords);
                }
                if (nSts == SlpErrCode.OK && m_ImportSettings.m_bSendToScales)
                {
                    if (m_ImportSettings.m_bIncludePriceZone && m_ImportSettings.m_nImportData == (int)SlpDataTableId.SLP_PRICE)
                    {
                        // With price zones, modified records are ArrayLists whose first column is
                        // converted to a long id.
                        ArrayList B007Records = new ArrayList();
                        foreach (ArrayList record in aModifiedRecords)
                        {
                            if (record != null)
                            {
                                B007Records.Add(Convert.ToInt64(record[0]));
                            }
                        }
                        // Only runs of equal adjacent ids collapse, and the list is not sorted
                        // first. For example, ids 5,5,7,5 give 5,7,5.
                        long nRecord = -1;
                        ArrayList recordTemp = new ArrayList();
                        foreach (long record in B007Records)
                        {
                            if (record != nRecord)
                            {
                                nRecord = record;
                                recordTemp.Add(record);
                            }
                        }

                        // The reduced ids replace the modified list for sending; deletions pass
                        // through unchanged.
                        nSts = SendToScales(recordTemp, aDeletedRecords, out nReqId);
                    }
                    else
                    {
                        nSts = SendToScales(aModifiedRecords, aDeletedRecords, out nReqId);
                    }
                }
            }
            else if (m_ImportSettings.m_nImportData < 500)
            {
                // Ids below 500 go to the standard table importer. Price and markdown price
                // imports reuse it below after their fields are set up.
                nSts = DoImportStdTable(progress,
                                        out nReqId,
                                        out aModifiedRecords,
                                        out aDeletedRecords,
                                        out nAdd,
                                        out nMod,
                                        bSplitCmd,
                                        out scalelist,
                                        out cmdlist);
            }
            else if (IsPriceImport || IsMkdPriceImport)
            {
                // The price fields are set up before the shared standard table import runs.
                InitPriceFields();
                nSts = DoImportStdTable(progress,
                                        out nReqId,
                                        out aModifiedRecords,
                                        out aDeletedRecords,
                                        out nAdd,
                                        out nMod,
                                        bSplitCmd,
                                        out scalelist,
                                        out cmdlist);
            }
            else if (1000 <= m_ImportSettings.m_nImportData &&
                this.m_ImportSettings.m_nImportData < 1500 &&
                IsIzTransactionImport)
            {
                // A transaction import needs both an id from 1000 to 1499 and the flag.
                nSts = DoImportIzProdTable(out nReqId, out aModifiedRecords, out aDeletedRecords);
            }
            // The file is handled on every path, failures included. DelImportFile itself does
            // nothing unless the status is OK.
            DelImportFile(nSts);
                
            if (nSts != SlpErrCode.OK)
            {
                string mailSubject = "Text Import Error";
                string mailBody = "Text Import Error:\r\n";
                // DateTime.Now.ToString() uses the current culture's format.
                mailBody += "Time:" + DateTime.Now.ToString() + "\r\n"
                        + "Text Import Error / File Name:" + m_ImportSettings.m_sFilePath;
                // When a line was recorded, the mail adds m_sErrorMsg under the Error Line label.
                // The line number and line text themselves are not added.
                if (!String.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    mailBody += "Error Line:" + m_sErrorMsg;
                }
                // As handled here, an empty return means the mail was sent, "1" means none was
                // sent, and any other text is an error to log.
                string errMail = SlpApp.theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.TextImportError, mailSubject, mailBody);
                if (errMail == "")
                {
                    m_SlpClient.WriteServerLog(SlpRes.ResourceManage.GetString("Mail Sent OK"));
                }
                else if (errMail == "1")
                {
                    m_SlpClient.WriteServerLog(SlpRes.ResourceManage.GetString("No Mail Send "));
                }
                else
                {
                    m_SlpClient.WriteServerLog(errMail);
                }

                // Failures return before any summary or custom logging.
                return nSts;
            }

            // ダウンロード＆Text Import Summary（インポート側）で利用するため、スケールステータスリスト取得
            SlpArrayList scalestslist = null;
            // The scale status is read once and shared by the summary log and each log call below
            // that takes it.
            m_SlpClient.GetScaleStatusList(out scalestslist);

            // Get the Database name
            string sDbName = "";
            // The database name comes from the loaded definition; without one, the last used name
            // is taken.
            if (m_SlpClient.m_DbDef != null)
            {
                sDbName = m_SlpClient.m_DbDef.m_sDbName;
            }
            else
            {
                sDbName = m_SlpClient.m_sLastDb;
            }

            // A null modified list becomes empty, so the counts and the Count checks below cannot
            // throw.
            if (aModifiedRecords == null)
            {
                aModifiedRecords = new ArrayList();
            }
            // A count of zero means the importer did not report one. The add count then falls back
            // to the number of modified records and the modify count to the number of deleted
            // records. A null deleted list counts as empty.
            if (nAdd == 0)
            {
                nAdd = aModifiedRecords.Count;
            }
            if (nMod == 0)
            {
                nMod = aDeletedRecords != null ? aDeletedRecords.Count : 0;
            }

            // The summary is written only when at least one record counts as added and the summary
            // option is on.
            if (nAdd > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary)
            {
                m_SlpClient.WriteImportSummaryLog(sDbName, m_ImportSettings.m_sFilePath, nAdd, nMod, scalestslist);
            }

            // PLU and item imports each get their own custom log when it is enabled and records
            // changed. A PLU import may also get the send log below.
            if (m_ImportSettings.m_nImportData == (int)SlpDataTableId.PLU &&
                SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aModifiedRecords.Count > 0)
            {
                ArrayList adds = m_SlpClient.GetLogData(aModifiedRecords, sDbName, m_ImportSettings.m_sFilePath);

                m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, adds, null);
            }

            if (m_ImportSettings.m_nImportData == (int)SlpDataTableId.SLP_ITEM &&
                SlpApp.theApp.theSetup.m_CustLog.m_bItemImport && aModifiedRecords.Count > 0)
            {
                ArrayList adds = m_SlpClient.GetItemLogData(aModifiedRecords, sDbName, m_ImportSettings.m_sFilePath);

                m_SlpClient.WriteImportLog(SlpCustLogType.ITEM_IMPORT, adds, null);
            }

            if (m_ImportSettings.m_nImportData == (int)SlpDataTableId.PLU &&
                SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aModifiedRecords.Count > 0)
            {
                ArrayList adds = m_SlpClient.GetLogData(aModifiedRecords, sDbName, m_ImportSettings.m_sFilePath);

                m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, adds, scalestslist);
            }

            // The scale status log is written on every successful import, whatever the table.
            m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, scalestslist);

            // Rewrite lastWriteTime
            SlpUtils.RewriteCustomLogLastWriteTime(progress);

            return nSts;
        }
        /// <summary>
        /// Removes the import file after a successful import. Returns true only when the status is
        /// OK, the delete or move option is on, and no step fails. With the delete option on, the
        /// file must still exist at that point. Exceptions are logged and give false.
        /// </summary>
        public bool DelImportFile(SlpErrCode nSts)
        {
            bool retVal = true;

            try
            {
                if (nSts == SlpErrCode.OK)
                {
                    if (m_ImportSettings.m_bIsDelImportFile || m_ImportSettings.m_bIsMoveFile)
                    {
                        if (m_ImportSettings.m_bIsMoveFile)
                        {
                            // Same Temp path as built in DoImportCustomItem. The copy there is
                            // deleted, and then the source at the original path.
                            string sTempFolder = Environment.SystemDirectory.Substring(0, 1) + ":\\Temp";
                            if (Directory.Exists(sTempFolder))
                            {
                                SlpUtils.DeleteFile(sTempFolder + "\\" + Path.GetFileName(m_ImportSettings.m_sFilePath));
                            }
                            SlpUtils.DeleteFile(m_ImportSettings.m_sFilePath);
                        }

                        // With both options on, the move branch has already deleted the source, so
                        // this branch finds no file and the method returns false.
                        if (m_ImportSettings.m_bIsDelImportFile)
                        {
                            if (File.Exists(m_ImportSettings.m_sFilePath))
                            {
                                SlpUtils.DeleteFile(m_ImportSettings.m_sFilePath);
                                // Only this branch writes a server log line; the move branch
                                // deletes without logging.
                                m_SlpClient.WriteServerLog(string.Format("[{0}] has been deleted when import file is completed!",
                                m_ImportSettings.m_sFilePath));
                            }
                            else
                            {
                                retVal = false;
                            }
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
                else
                {
                    retVal = false;
                }
            }

            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                retVal = false;
            }
            return retVal;
        }
    }
}

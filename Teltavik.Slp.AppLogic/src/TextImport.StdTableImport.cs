/*
 * Imports a text table into the host database and then queues the changed records for the scales,
 * with one path for the standard layout and one for a custom PLU definition. In the standard path
 * the data goes through these steps in order: resolve the target table, pick the text encoding,
 * and open either a memory stream or the file, which may first be backed up or copied to a temp
 * folder. InitImportOp then reads the header and ReadImportLines fills index-aligned row and
 * operation lists. After that come PLU column and operation adjustments, an optional wipe, the
 * main submit, follow-up submits to linked tables, scale requests, the automated preset key step
 * and logging. Both methods share m_ImportSettings, m_nImportData, m_sErrorMsg, the error-line
 * fields and the two scale lists, and both report failures as an SlpErrCode instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using System.Text;

namespace Teltavik.Slp.AppLogic
{
    public partial class TextImport
    {
        // the method for text import.
        public SlpErrCode DoImportStdTable(ImportProgressShow progress,
            out Int32 nReqId,
            out ArrayList aModifiedRecords,
            out ArrayList aDeletedRecords,
            out Int32 nModifiedRecCount,
            out Int32 nDeletedRecCount,
            bool bSplitCmd,
            out ArrayList scaleList,
            out ArrayList cmdList
            )
        {
            // Outputs are set first so every early return and every failure still leaves defined
            // values for the caller.
            aModifiedRecords = null;
            aDeletedRecords = null;
            nModifiedRecCount = 0;
            nDeletedRecCount = 0;

            SlpErrCode nErrCode = 0;
            String sLogMsg;

            FileStream fs = null;
            StreamReader sr = null;

            SlpDbTable slpDbTable = null;
            ArrayList dbFields = null;
            Dictionary<SlpDataTableId, ArrayList> descFieldList = null;

            scaleList = new ArrayList();
            cmdList = new ArrayList();

            nReqId = -1;
            // Values below 500 are cast straight to a table id, and 501 or 502 both import into
            // PLU. For example, 501 maps to PLU, while exactly 500 or 503 throws. This throw
            // happens before the try block, so it reaches the caller without being logged or
            // turned into an error code.
            if (m_ImportSettings.m_nImportData < 500)
            {
                m_nImportData = (SlpDataTableId)m_ImportSettings.m_nImportData;
            }
            else if (500 < m_ImportSettings.m_nImportData && m_ImportSettings.m_nImportData <= 502)
            {
                m_nImportData = SlpDataTableId.PLU;
            }
            else
            {
                throw new Exception(string.Format("Invalid import data type : {0}", m_ImportSettings.m_nImportData));
            }

            // This returns before any stream is opened, so nothing needs closing on this path.
            if (m_SlpClient.IsDataUpdateSupported(m_nImportData) == false)
            {
                return SlpErrCode.InvalidParameter;
            }
            try
            {
                Encoding encoding = null;
                // The encoding settings are checked in priority order: UTF-8 first, then Unicode,
                // then a customer-code case that applies only to PLU, and finally the encoding for
                // the configured country version.
                if (SlpUtils.IsExportImportByUTF8())
                {
                    encoding = Encoding.UTF8;
                }
                else if (SlpUtils.IsExportImportByUniCode())
                {
                    encoding = Encoding.Unicode;
                }
                else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_sCustomerCode == "THDNQ" && m_nImportData == SlpDataTableId.PLU)
                {
                    encoding = Encoding.UTF8;
                }
                else
                {
                    encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }

                // When m_MemoryStream is set it replaces the file entirely, so the file checks,
                // backup and temp copy below are all skipped for it.
                if (m_MemoryStream != null)
                {
                    sr = new StreamReader(m_MemoryStream, encoding);
                }
                else
                {
                    // exit if file not found.
                    if (File.Exists(m_ImportSettings.m_sFilePath) == false)
                    {
                        // The code is stored before throwing so that the outer catch keeps
                        // FileNotExist instead of replacing it with TextFormatError.
                        nErrCode = SlpErrCode.FileNotExist;
                        throw new Exception(SlpUtils.GetErrorMessage(nErrCode));
                    }

                    string sFile = m_ImportSettings.m_sFilePath;
                    if (m_ImportSettings.m_bIsBackupFile)
                    {
                        string backupdir = "";
                        // The lite build keeps backups under the executable's folder, and other
                        // builds use the configured backup directory.
                        if (SlpApp.theApp.m_bIsLiteVersion)
                        {
                            backupdir = Path.GetDirectoryName(Application.ExecutablePath) + "\\Backup\\ImportedFile";
                        }
                        else
                        {
                            backupdir = SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir + Path.DirectorySeparatorChar + "ImportedFile";
                        }

                        if (!Directory.Exists(backupdir))
                        {
                            Directory.CreateDirectory(backupdir);
                        }
                        // The backup name gets a timestamp before the extension, so "items.txt"
                        // becomes "items_<yyyyMMddHHmmss>.txt". A repeat within the same second
                        // overwrites the earlier copy because overwrite is true.
                        string backupfilename = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(sFile),
                            DateTime.Now.ToString("yyyyMMddHHmmss"), Path.GetExtension(sFile));
                        string backupfilepath = Path.Combine(backupdir, backupfilename);
                        SlpClient.m_EventLog.LogMessage(string.Format("Back up the import file. ({0})", backupfilepath));
                        File.Copy(sFile, backupfilepath, true);
                    }

                    if (m_ImportSettings.m_bIsMoveFile)
                    {
                        // The temp folder sits on the drive letter of the system directory, for
                        // example "C:\Temp" when that directory is on C. The file is copied there
                        // and all later reading uses the copy, while the source file stays where
                        // it is.
                        string sTmpPath = Environment.SystemDirectory.Substring(0, 1) + @":\Temp";
                        if (!Directory.Exists(sTmpPath))
                        {
                            Directory.CreateDirectory(sTmpPath);
                        }

                        sTmpPath = sTmpPath + @"\" + Path.GetFileName(sFile);

                        File.Copy(sFile, sTmpPath, true);
                        sFile = sTmpPath;
                    }
                    // FileShare.Read lets other processes read the file while it is open here, but
                    // not write to it.
                    fs = new System.IO.FileStream(sFile, System.IO.FileMode.Open,
                        System.IO.FileAccess.Read,
                        System.IO.FileShare.Read);

                    sr = new StreamReader(fs, encoding);
                }

                // aKeyLists holds one value row per data line and aOpTypes holds one operation per
                // row at the same index. Every insertion below has to keep these two lists
                // aligned.
                ArrayList aKeyLists = new ArrayList();
                ArrayList aKeyFields = null;
                ArrayList aNonKeyFields = null;
                ArrayList aNonKeyValues = null;

                ArrayList aOpTypes = new ArrayList();

                Dictionary<SlpDataTableId, ArrayList> HACCPLists = null;

                // The error-line fields are cleared so that the log at the end only reports a line
                // from this run.
                m_nErrorLineNo = 0;
                m_sErrorLine = string.Empty;

                // This inner handler exists only to set the layout error message and, for
                // TextImportException, the failing line number and text. It then rethrows, so the
                // outer catch still logs the exception and sets the error code.
                try
                {
                    // Read the list of export fields from the file and initialize
                    // the variable containing the list of import fields.
                    nErrCode = InitImportOp(sr, ref slpDbTable, ref dbFields, ref descFieldList, out TextImportException ex);

                    // InitImportOp and ReadImportLines return their exceptions through out
                    // parameters rather than throwing them, so each one is thrown here to reach
                    // the catch blocks.
                    if (ex != null)
                    {
                        throw ex;
                    }

                    if (nErrCode == SlpErrCode.OK)
                    {
                        nErrCode = ReadImportLines(sr, ref aKeyLists, ref aKeyFields, ref aNonKeyFields, ref aNonKeyValues, ref HACCPLists, ref aOpTypes, out ex);

                        if (ex != null)
                        {
                            throw ex;
                        }
                    }
                }
                catch (TextImportException ex)
                {
                    m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    m_nErrorLineNo = ex.CurrentLineNo;
                    m_sErrorLine = ex.CurrentLine;
                    throw;
                }
                catch (Exception)
                {
                    m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    throw;
                }

                // These are copied before the loop below can turn Update into Delete. That way
                // CheckDoAutomatedPresetKey and DoAutomatedPresetKey see the operations as they
                // were read from the file.
                ArrayList auto_op_types = new ArrayList();
                auto_op_types.AddRange(aOpTypes);

                ArrayList pluList = new ArrayList();
                // This runs only when field 68 is among the imported columns. Field 0's column
                // gives each row's key, and field 68's column holds the flag value that the checks
                // below read.
                if (dbFields.IndexOf(68) >= 0)
                {
                    int nPluNoIndex = dbFields.IndexOf(0);
                    int nScaleUpdHOPlusIndex = dbFields.IndexOf(68);
                    SlpDbTable pluTable = m_SlpClient.GetTable(SlpDataTableId.PLU);
                    DataTable dt = null;
                    for (int i = 0; i < aKeyLists.Count; i++)
                    {
                        if (m_ImportSettings.m_bIsHoPlusImportFile)
                        {   // [Ho Plus Import File]
                            ArrayList aPluLine = (ArrayList)aKeyLists[i];
                            // The (long)(int) cast only succeeds if the parsed key is a boxed int.
                            // Any other type throws InvalidCastException, which the outer catch
                            // turns into TextFormatError.
                            nErrCode = pluTable.Get((long)(int)aPluLine[nPluNoIndex], out dt);
                            // For HO Plus files, the value read from the file for field 68 is
                            // replaced by the stored one, but only when the existing record's
                            // field 62 is greater than zero. Rows with no stored record keep the
                            // value from the file.
                            if (nErrCode == 0 && dt != null && dt.Rows.Count > 0 &&
                                pluTable.GetNumericValue(dt.Rows[0], 62) > 0)
                            {
                                // This call's status stays in nErrCode, so the last lookup's
                                // result is what the checks further down see.
                                aPluLine[nScaleUpdHOPlusIndex] = pluTable.GetNumericValue(dt.Rows[0], 68);
                            }
                        }
                        else
                        {   // [UI Import File]
                            if (m_ImportSettings.m_nImportData == (int)SlpDataTableId.PLU && !SlpUtils.IsCPSWHO)
                            {
                                ArrayList aPluLine = (ArrayList)aKeyLists[i];
                                // With DATA_PLUID_CHANGE_NG set, an Update row whose field 68
                                // equals 1 is turned into a Delete and its key is collected.
                                // Without that setting, Add, Delete or Reset rows with field 68
                                // equal to 1 are collected and keep their operation.
                                if (SlpUtils.GetSetting(SlpSettingId.DATA_PLUID_CHANGE_NG))
                                {
                                    if ((DataOpType)aOpTypes[i] == DataOpType.Update
                                        && (int)aPluLine[nScaleUpdHOPlusIndex] == 1
                                        )
                                    {
                                        //change to delete
                                        aOpTypes[i] = DataOpType.Delete;
                                        // pluList entries are later moved from the modified list
                                        // to the deleted list before SendToScales, but only on the
                                        // plain send branch.
                                        pluList.Add(Convert.ToInt64(aPluLine[nPluNoIndex]));
                                    }
                                }
                                else
                                {
                                    if (((DataOpType)aOpTypes[i] == DataOpType.Add ||
                                        (DataOpType)aOpTypes[i] == DataOpType.Delete ||
                                        (DataOpType)aOpTypes[i] == DataOpType.Reset) && (int)aPluLine[nScaleUpdHOPlusIndex] == 1
                                        )
                                    {
                                        pluList.Add(Convert.ToInt64(aPluLine[nPluNoIndex]));
                                    }
                                }
                            }
                        }
                    }
                }

                // When the setting asks for field 68 and the file lacks it, a column of zeros is
                // inserted at position 0 of every row. A matching ImportField is inserted at
                // position 0 of m_aImpFields, so field ids, row values and import fields stay
                // index-aligned.
                if (m_nImportData == SlpDataTableId.PLU
                    && SlpUtils.GetSetting(SlpSettingId.DATA_SCLUPD_HOPLUS_ADD)
                    && dbFields.IndexOf(68) < 0)
                {
                    dbFields.Insert(0, 68);

                    for (int i = 0; i < aKeyLists.Count; i++)
                    {
                        ((ArrayList)aKeyLists[i]).Insert(0, 0);
                    }

                    m_aImpFields.Insert(0, new ImportField((SlpDbField)slpDbTable.m_aFields[68], slpDbTable));
                }

                //check if DoAutomatedPresetKey command is needed to send to scales.
                bool bIsSendDoAutomatedPresetKeyCommand = CheckDoAutomatedPresetKey(aKeyLists, auto_op_types);

                // For label-type setups with automatic preset reflection, field 59 is added at
                // position 0 and every row gets the client's label format number in that column.
                if (SlpUtils.GetSetting(SlpSettingId.AUTO_PRESET_REFLECT)
                    && SlpUtils.GetSetting(SlpSettingId.TYPE_LABEL)
                    && m_nImportData == SlpDataTableId.PLU
                    && dbFields.IndexOf(59) < 0)
                {
                    dbFields.Insert(0, 59);

                    for (int i = 0; i < aKeyLists.Count; i++)
                    {
                        ((ArrayList)aKeyLists[i]).Insert(0, m_SlpClient.m_DbDef.m_nLabelFormatNo);
                    }
                }

                //delete all Plu data of scale before import start when data is Plu.
                if (nErrCode == SlpErrCode.OK)
                {
                    if (m_ImportSettings.m_bDelScaleBefSend && m_nImportData == SlpDataTableId.PLU)
                    {
                        SlpDbTable table = m_SlpClient.GetTable(m_nImportData);
                        // When m_bDelScaleBefSend is set for a PLU import, the whole record range
                        // from 0 to MaxRecNo is deleted before the new rows are submitted.
                        nErrCode = table.Delete(0, table.MaxRecNo);
                    }
                }

                //update data
                if (nErrCode == SlpErrCode.OK)
                {
                    // This is the main write. It applies each row with its operation and returns
                    // the ids of modified and deleted records along with their counts.
                    nErrCode = m_SlpClient.SubmitRecordUpdates(m_nImportData, dbFields, aKeyLists,
                        aKeyFields, aNonKeyFields, aNonKeyValues, aOpTypes,
                        progress,
                        out aModifiedRecords, out aDeletedRecords,
                        out nModifiedRecCount, out nDeletedRecCount);
                }

                // When EMZ price fields were read and neither price zones nor price master are
                // included, PriceMaster2 through PriceMaster5 are each submitted with their own
                // field list and value rows. All of them reuse the main operation list.
                if (nErrCode == SlpErrCode.OK
                    && m_bIncludeEmzPriceField
                    && !m_ImportSettings.m_bIncludePriceZone
                    && !m_ImportSettings.m_bIncludePriceMaster)
                {
                    SlpDataTableId dataId = SlpDataTableId.none;
                    ArrayList modifiedRecordIds = null;
                    ArrayList deletedRecordIds = null;

                    for (Int32 id = (Int32)SlpDataTableId.PriceMaster2; id <= (Int32)SlpDataTableId.PriceMaster5; id++)
                    {
                        dataId = (SlpDataTableId)id;
                        // A failed submit for one table is only logged: nErrCode is left unchanged
                        // and the loop moves on to the next table.
                        if (m_SlpClient.SubmitRecordUpdates(dataId, (ArrayList)descFieldList[dataId], (ArrayList)HACCPLists[dataId],
                            null, aOpTypes, progress, out modifiedRecordIds, out deletedRecordIds) == SlpErrCode.OK)
                        {
                            sLogMsg = string.Format("Text import complete {0} records added, {1} records deleted. ({2})", modifiedRecordIds.Count, deletedRecordIds.Count, Enum.GetName(typeof(SlpDataTableId), id));
                            SlpClient.m_EventLog.LogMessage(sLogMsg);
                        }
                        else
                        {
                            sLogMsg = string.Format("Text import error ({0}) : {1}", Enum.GetName(typeof(SlpDataTableId), id), SlpUtils.GetErrorMessage(nErrCode));
                            SlpClient.m_EventLog.LogError(sLogMsg);
                        }

                        //merge aModifiedRecords and modifiedRecordIds
                        HashSet<long> mergedModifiedRecordIds = new HashSet<long>((long[])aModifiedRecords.ToArray(typeof(long)));
                        mergedModifiedRecordIds.UnionWith((long[])modifiedRecordIds.ToArray(typeof(long)));
                        long[] modifiedRecIds = new long[mergedModifiedRecordIds.Count];
                        mergedModifiedRecordIds.CopyTo(modifiedRecIds);
                        aModifiedRecords = new ArrayList(modifiedRecIds);
                    }
                }

                // For this build, updating one of PLU or Message also updates the record with the
                // same number in the other table. The extra scale commands are built per scale
                // family: AddScaleCmds builds them for m_aOtherScaleList and AddScaleCmds2 for
                // m_aNet4ScaleList.
                if (nErrCode == SlpErrCode.OK
                    && SlpUtils.IsArPelsanix
                    && (m_nImportData == SlpDataTableId.Message || m_nImportData == SlpDataTableId.PLU))
                {
                    ArrayList desckeyFields = new ArrayList();
                    ArrayList desckeyValues = new ArrayList();
                    ArrayList descRecordIds = new ArrayList();
                    ArrayList descKeyOptypes = new ArrayList();
                    Int32 key_no = 0;

                    SlpDbTable tableplu = m_SlpClient.GetTable(SlpDataTableId.PLU);
                    SlpDbTable tableMessage = m_SlpClient.GetTable(SlpDataTableId.Message);

                    ArrayList otherScaleCmds = new ArrayList();
                    ArrayList net4ScaleCmds = new ArrayList();

                    DataTable dt;
                    String strFilter;
                    ArrayList onevalue;

                    // For a Message import, each Update row's key (column 0) is looked up as
                    // Plu_No in the full PLU table. Every match produces a PLU row with fields 0
                    // and 74 set to the key and 0, submitted with operation Delete.
                    if (m_nImportData == SlpDataTableId.Message)
                    {
                        // Process "Message" import table case.
                        desckeyFields.Add(0);
                        desckeyFields.Add(74);

                        tableplu.Get(out dt);

                        for (Int32 i = 0; i < aKeyLists.Count; i++)
                        {
                            if ((DataOpType)aOpTypes[i] == DataOpType.Update)
                            {
                                key_no = Convert.ToInt32(((ArrayList)aKeyLists[i])[0]);
                                strFilter = string.Format("Plu_No = {0}", key_no);
                                if (dt.Select(strFilter).Length != 0)
                                {
                                    descKeyOptypes.Add(DataOpType.Delete);
                                    onevalue = new ArrayList();
                                    onevalue.Add(key_no);
                                    onevalue.Add(0);
                                    desckeyValues.Add(onevalue);
                                    descRecordIds.Add((long)key_no);
                                }
                            }
                        }

                        // The Message commands are built from the main submit results before the
                        // linked submit below replaces aModifiedRecords and aDeletedRecords.
                        AddScaleCmds(SlpDataTableId.Message, aModifiedRecords, aDeletedRecords, ref otherScaleCmds);
                        AddScaleCmds2(SlpDataTableId.Message, aModifiedRecords, aDeletedRecords, ref net4ScaleCmds);

                        if (desckeyValues.Count > 0)
                        {
                            // From here on the out lists hold the linked PLU submit's results, not
                            // the Message ones.
                            nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, desckeyFields, desckeyValues,
                                null, descKeyOptypes, progress, out aModifiedRecords, out aDeletedRecords);
                            AddScaleCmds(SlpDataTableId.PLU, descRecordIds, new ArrayList(), ref otherScaleCmds);
                            AddScaleCmds2(SlpDataTableId.PLU, aModifiedRecords, aDeletedRecords, ref net4ScaleCmds);

                            if (nErrCode == SlpErrCode.OK && m_ImportSettings.m_bSendToScales)
                            {
                                // Only one request goes out here: to the other scales if that list
                                // has entries, otherwise to the Net4 scales.
                                if (m_aOtherScaleList.Count > 0)
                                {
                                    nErrCode = m_SlpClient.RequestScaleOp(m_aOtherScaleList, otherScaleCmds, out nReqId);
                                }
                                else if (m_aNet4ScaleList.Count > 0)
                                {
                                    nErrCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, net4ScaleCmds, out nReqId);
                                }

                                // Without splitting, Net4 gets its own request too when both lists
                                // have entries, and nReqId then holds the id of that second
                                // request. With splitting, the Net4 scales and their commands are
                                // cloned into the out lists for the caller to send. For example,
                                // if both lists are non-empty and bSplitCmd is true, one request
                                // is sent and the Net4 part is returned.
                                if (!bSplitCmd)
                                {
                                    if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                                    {
                                        nErrCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, net4ScaleCmds, out nReqId);
                                    }
                                }
                                else if (m_aOtherScaleList.Count > 0)
                                {
                                    scaleList = (ArrayList)m_aNet4ScaleList.Clone();
                                    cmdList = (ArrayList)net4ScaleCmds.Clone();
                                }
                            }
                        }
                        else if (nErrCode == SlpErrCode.OK && m_ImportSettings.m_bSendToScales)
                        {
                            // With no linked records found, the standard send is used for the main
                            // submit's results.
                            nErrCode = SendToScales(aModifiedRecords, aDeletedRecords, out nReqId, bSplitCmd, out scaleList, out cmdList);
                        }
                    }
                    else
                    {
                        // Process "Plu" import table case.
                        desckeyFields.Add(0);

                        // For a PLU import the reverse lookup is used: each Update row's key is
                        // matched against Message_No. Every match produces a Message row that
                        // carries only field 0 and is submitted as an Update.
                        tableMessage.Get(out dt);

                        for (Int32 i = 0; i < aKeyLists.Count; i++)
                        {
                            if ((DataOpType)aOpTypes[i] == DataOpType.Update)
                            {
                                key_no = Convert.ToInt32(((ArrayList)aKeyLists[i])[0]);
                                strFilter = string.Format("Message_No = {0}", key_no);
                                if (dt.Select(strFilter).Length != 0)
                                {
                                    descKeyOptypes.Add(DataOpType.Update);
                                    onevalue = new ArrayList();
                                    onevalue.Add(key_no);
                                    desckeyValues.Add(onevalue);
                                    descRecordIds.Add((long)key_no);
                                }
                            }
                        }

                        AddScaleCmds(SlpDataTableId.PLU, aModifiedRecords, aDeletedRecords, ref otherScaleCmds);
                        AddScaleCmds2(SlpDataTableId.PLU, aModifiedRecords, aDeletedRecords, ref net4ScaleCmds);

                        if (descKeyOptypes.Count > 0)
                        {
                            nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.Message, desckeyFields, desckeyValues,
                                null, descKeyOptypes, progress, out aModifiedRecords, out aDeletedRecords);
                            // The linked Message ids are passed as deletions to both command
                            // builders, while the Message submit above uses Update.
                            AddScaleCmds(SlpDataTableId.Message, new ArrayList(), descRecordIds, ref otherScaleCmds);
                            AddScaleCmds2(SlpDataTableId.Message, new ArrayList(), descRecordIds, ref net4ScaleCmds);

                            if (nErrCode == SlpErrCode.OK && m_ImportSettings.m_bSendToScales)
                            {
                                if (m_aOtherScaleList.Count > 0)
                                {
                                    nErrCode = m_SlpClient.RequestScaleOp(m_aOtherScaleList, otherScaleCmds, out nReqId);
                                }
                                else if (m_aNet4ScaleList.Count > 0)
                                {
                                    nErrCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, net4ScaleCmds, out nReqId);
                                }

                                if (!bSplitCmd)
                                {
                                    if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                                    {
                                        nErrCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, net4ScaleCmds, out nReqId);
                                    }
                                }
                                else if (m_aOtherScaleList.Count > 0)
                                {
                                    scaleList = (ArrayList)m_aNet4ScaleList.Clone();
                                    cmdList = (ArrayList)net4ScaleCmds.Clone();
                                }
                            }
                        }
                        else if (nErrCode == SlpErrCode.OK && m_ImportSettings.m_bSendToScales)
                        {
                            nErrCode = SendToScales(aModifiedRecords, aDeletedRecords, out nReqId, bSplitCmd, out scaleList, out cmdList);
                        }
                    }
                }
                else if (nErrCode == SlpErrCode.OK && m_ImportSettings.m_bSendToScales)
                {
                    // Nutrition and ingredient tables, together with the NZ/AUST item master, go
                    // through SendNutrIngredToScales instead of the record-based send.
                    if ((m_nImportData == SlpDataTableId.SP_RESOURCE) ||
                        (SlpUtils.IsNzAust && m_nImportData == SlpDataTableId.ItemMaster))  /*NZ_AUST Specific*/
                    {
                        // Send to scales the Plu Nutrition/Ingredients or Item Nutrition/Ingredients table changes
                        nErrCode = m_SlpClient.SendNutrIngredToScales(aModifiedRecords, aDeletedRecords, m_nImportData, out nReqId, bSplitCmd, out scaleList, out cmdList);
                    }
                    else if ((SlpUtils.IsEUComms() || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.CountryLIT)
                        && (m_nImportData == SlpDataTableId.Nutr_Ingred || (SlpApp.theApp.theSetup.m_GeneralSettings.m_bEnableVitaminsMinerals && m_nImportData == SlpApp.theApp.theSetup.m_GeneralSettings.m_nVitaminsMineralsLink)))
                    {
                        nErrCode = m_SlpClient.SendNutrIngredToScales(aModifiedRecords, aDeletedRecords, m_nImportData, out nReqId, bSplitCmd, out scaleList, out cmdList);
                    }
                    else
                    {
                        // The ids collected from field 68 are moved into the deleted list, so a
                        // flagged key goes to the scales as a deletion. For example, with pluList
                        // {5} and modified {4,5}, the lists become modified {4} and deleted {…,5}.
                        // ArrayList.Remove and IndexOf match by value, so they find only ids
                        // stored as boxed longs.
                        foreach (long id in pluList)
                        {
                            if (aModifiedRecords != null)
                                aModifiedRecords.Remove(id);

                            if (aDeletedRecords == null)
                                aDeletedRecords = new ArrayList();

                            if (aDeletedRecords.IndexOf(id) < 0)
                                aDeletedRecords.Add(id);
                        }
                        nErrCode = SendToScales(aModifiedRecords, aDeletedRecords, out nReqId, bSplitCmd, out scaleList, out cmdList);
                    }
                }

                //if it's left to do automated preset key command, then send it to scales.
                if (nErrCode == SlpErrCode.OK)
                {
                    // This runs after the scale requests and uses the original operation list.
                    if (bIsSendDoAutomatedPresetKeyCommand)
                    {
                        nErrCode = DoAutomatedPresetKey(aKeyLists, auto_op_types, progress);
                    }
                }

                if (nErrCode == SlpErrCode.OK)
                {
                    sLogMsg = ResourceManage.GetString("LogTextImportDone");
                    // If the submit reported zero counts, the sizes of the returned lists are
                    // logged instead.
                    if (nModifiedRecCount == 0 && nDeletedRecCount == 0)
                    {
                        nModifiedRecCount = aModifiedRecords.Count;
                        nDeletedRecCount = aDeletedRecords.Count;
                    }
                    sLogMsg = string.Format(sLogMsg, nModifiedRecCount.ToString(), nDeletedRecCount.ToString());
                    SlpClient.m_EventLog.LogMessage(sLogMsg);
                }
            }
            catch (Exception exc)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.TextFormatError;

                SlpClient.m_EventLog.LogException(exc);

                if (string.IsNullOrEmpty(m_sErrorMsg))
                {
                    m_sErrorMsg = exc.Message;
                }
            }
            finally
            {
                // The memory stream is closed here as well, so a stream supplied through
                // m_MemoryStream can be read by only one import.
                if (sr != null)
                    sr.Close();
                if (fs != null)
                    fs.Close();
                if (m_MemoryStream != null)
                    m_MemoryStream.Close();
            }

            // On failure the error message and, when present, the failing line number and text are
            // logged. The code is then returned to the caller.
            if (nErrCode != SlpErrCode.OK)
            {
                sLogMsg = ResourceManage.GetString("LogTextImportError");
                sLogMsg = string.Format(sLogMsg, SlpUtils.GetErrorMessage(nErrCode));

                // Display the attempted import file 
                SlpClient.m_EventLog.LogError(sLogMsg);

                if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Imports PLUs through TextPluImport using the custom definition chosen in the settings,
        /// and returns NoSetupData when that definition has no settings. The file checks, backup
        /// and temp copy follow the same rules as the standard import, but there is no memory
        /// stream input and no finally block here. bSplitCmd is only used on the plain SendToScales
        /// branch.
        /// </summary>
        private SlpErrCode DoImportCustomPlu(ImportProgressShow progress,
            out Int32 nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords,
            out Int32 nModifiedRecCount, out Int32 nDeletedRecCount, bool bSplitCmd, out ArrayList aScaleList, out ArrayList aCmdList)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            nReqId = -1;
            aModifiedRecords = null;
            aDeletedRecords = null;
            nModifiedRecCount = 0;
            nDeletedRecCount = 0;
            aScaleList = new ArrayList();
            aCmdList = new ArrayList();

            TextPluImport textPluImport = new TextPluImport(m_SlpClient, m_ImportSettings.m_nCustomPluImportDefinition);
            if (textPluImport.m_ImportSettings == null)
            {
                // This returns before the try block, so nothing is logged for missing setup data.
                return SlpErrCode.NoSetupData;
            }
            try
            {
                // exit if file not found.
                if (File.Exists(m_ImportSettings.m_sFilePath) == false)
                {
                    // The code is stored before throwing so that the catch below keeps
                    // FileNotExist instead of replacing it with TextFormatError.
                    nErrCode = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nErrCode));
                }

                string sFile = m_ImportSettings.m_sFilePath;
                if (m_ImportSettings.m_bIsBackupFile)
                {
                    string backupdir = "";
                    if (SlpApp.theApp.m_bIsLiteVersion)
                    {
                        backupdir = Path.GetDirectoryName(Application.ExecutablePath) + "\\Backup\\ImportedFile";
                    }
                    else
                    {
                        backupdir = SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir + Path.DirectorySeparatorChar + "ImportedFile";
                    }

                    if (!Directory.Exists(backupdir))
                    {
                        Directory.CreateDirectory(backupdir);
                    }
                    string backupfilename = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(sFile),
                        DateTime.Now.ToString("yyyyMMddHHmmss"), Path.GetExtension(sFile));
                    string backupfilepath = Path.Combine(backupdir, backupfilename);
                    SlpClient.m_EventLog.LogMessage(string.Format("Back up the import file. ({0})", backupfilepath));
                    File.Copy(sFile, backupfilepath, true);
                }

                if (m_ImportSettings.m_bIsMoveFile)
                {
                    string sTmpPath = Environment.SystemDirectory.Substring(0, 1) + @":\Temp";

                    if (!Directory.Exists(sTmpPath))
                    {
                        Directory.CreateDirectory(sTmpPath);
                    }

                    sTmpPath = sTmpPath + @"\" + Path.GetFileName(sFile);

                    File.Copy(sFile, sTmpPath, true);

                    sFile = sTmpPath;
                }
                // The delete-before-send flag, the file path (which may be the temp copy) and the
                // operation type are handed to TextPluImport before DoPluImport runs.
                if (m_ImportSettings.m_bDelScaleBefSend)
                {
                    textPluImport.m_bDeleteScaleDataBefSend = true;
                }
                textPluImport.m_sFilePath = sFile;
                textPluImport.m_TextImportOpType = m_ImportSettings.m_TextImportOpType;

                ArrayList aKeyLists; Int32 nNormalCount = 0;
                // DoPluImport fills aKeyLists and nNormalCount in addition to the usual outputs.
                // Both are used below to build the scale commands.
                nErrCode = textPluImport.DoPluImport(progress, out nReqId, out aModifiedRecords, out aDeletedRecords,
                    out aKeyLists, ref nNormalCount, out nModifiedRecCount, out nDeletedRecCount);

                // Only the first nNormalCount deleted ids are sent as PLU deletions, and every
                // entry in aKeyLists is sent as a Message deletion. For example, with nNormalCount
                // 2 and deleted {7,8,9}, only 7 and 8 go out as PLU deletions. The indexing
                // assumes nNormalCount does not exceed the size of aDeletedRecords.
                if (aKeyLists != null && aKeyLists.Count > 0 && nErrCode == 0 && m_ImportSettings.m_bSendToScales)
                {
                    ArrayList pluScaleList = new ArrayList();
                    ArrayList messageScaleList = new ArrayList();
                    ArrayList aDeletedDelRecords = new ArrayList();
                    int iLoop;
                    for (iLoop = 0; iLoop < nNormalCount; iLoop++)
                    {
                        aDeletedDelRecords.Add(aDeletedRecords[iLoop]);
                    }
                    // pluScaleList is filled by AddScaleCmds and sent to the other scales, while
                    // messageScaleList is filled by AddScaleCmds2 and sent to the Net4 scales.
                    AddScaleCmds(SlpDataTableId.PLU, aModifiedRecords, aDeletedDelRecords, ref pluScaleList);
                    AddScaleCmds(SlpDataTableId.Message, new ArrayList(), aKeyLists, ref pluScaleList);

                    AddScaleCmds2(SlpDataTableId.PLU, aModifiedRecords, aDeletedDelRecords, ref messageScaleList);
                    AddScaleCmds2(SlpDataTableId.Message, new ArrayList(), aKeyLists, ref messageScaleList);

                    // Unlike the standard path, both scale families get a request whenever their
                    // list has entries. nReqId ends up holding the id of the last request sent.
                    if (m_aOtherScaleList.Count > 0)
                    {
                        nErrCode = m_SlpClient.RequestScaleOp(m_aOtherScaleList, pluScaleList, out nReqId);
                    }

                    if (m_aNet4ScaleList.Count > 0)
                    {
                        nErrCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, messageScaleList, out nReqId);
                    }
                }
                else if (nErrCode == SlpErrCode.OK && m_ImportSettings.m_bSendToScales)
                {
                    // m_nImportData is shared with SendToScales, so it is set to PLU first to make
                    // the send target the PLU table.
                    m_nImportData = SlpDataTableId.PLU;
                    nErrCode = SendToScales(aModifiedRecords, aDeletedRecords, out nReqId, bSplitCmd, out aScaleList, out aCmdList);
                }
            }
            catch (Exception e)
            {
                // Any exception becomes TextFormatError unless a more specific code was already
                // stored, and an earlier error message is kept if one exists.
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.TextFormatError;

                SlpClient.m_EventLog.LogException(e);
                if (string.IsNullOrEmpty(m_sErrorMsg))
                    m_sErrorMsg = e.Message;
            }
            // Failures are logged in the same way as in the standard import, including the error
            // line when one was recorded.
            if (nErrCode != SlpErrCode.OK)
            {
                string sLogMsg = ResourceManage.GetString("LogTextImportError");
                sLogMsg = string.Format(sLogMsg, SlpUtils.GetErrorMessage(nErrCode));

                // Display the attempted import file 
                SlpClient.m_EventLog.LogError(sLogMsg);

                if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }
            }

            return nErrCode;
        }
    }
}

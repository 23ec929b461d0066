/*
 * Reads a comma-separated host file and writes its rows into the scale database, then queues the
 * resulting changes for the connected scales. DoImport parses item lines with DealWithItem into
 * PLU update rows, PLU delete rows and promotion rows. DoImportIngred parses ingredient lines with
 * DealWithItemIngred into message-text rows, then builds linking PLU rows from them. Both methods
 * submit through m_SlpClient, turn the returned record IDs into scale commands, request those
 * commands per scale group found by GetScaleList, write the configured logs and, on success, move
 * the source file into a fixed temp folder. Field mappings, parsed rows and scale lists live in
 * instance lists that these steps fill in sequence and that nothing here clears, so m_SlpClient
 * and m_ImportSettings must be set before either import runs.
 */
namespace Teltavik.Slp.AppLogic {
    using System;
    using System.Text;
    using System.Data;
    using System.IO;
    using System.Collections;
    using Teltavik.Slp;
    using Teltavik.Slp.Setup;
    using Teltavik.Slp.SlpApp;
    using Teltavik.Slp.Resource;
    using Teltavik.Slp.ScaleDb;
    using Teltavik.Slp.Utils;

    public class HostImpGold {

        private const int AMOUNT_COL = 30;
        private const int PROMOTION_MARKDOWN_COL = 35;
        private const int PLU_MARKDOWN_COL = 36;
        private const int MSG_DESC_COL = 12;
        /// <summary>
        /// Columns 25 to 28 hold the promotion start date, start time, end date and end time.
        /// START_DATE_COL is also the minimum column count an item line must have.
        /// </summary>
        private const int START_DATE_COL = 25;
        private const int START_TIME_COL = 26;
        private const int END_DATE_COL = 27;
        private const int END_TIME_COL = 28;
        private const int RESERVED = 3;
        private const int UPLOAD_FLAG_COL = 4;
        private const int TOTAL_COLS = 51;

        /// <summary>
        /// Holds the message of the last exception caught by either import method. Nothing here
        /// resets it.
        /// </summary>
        public string m_sErrorMsg = "";
        public SlpClient m_SlpClient;
        /// <summary>
        /// Must be set before importing: either import returns InvalidParameter when it is null.
        /// m_sFilePath names the file that is read and, after a successful import, moved.
        /// </summary>
        public SlpSetupImport m_ImportSettings;

        /// <summary>
        /// Parallel to m_aPluLocation: entry i pairs a PLU field id with its source column, which
        /// is either an int column index or an ArrayList of column indexes. Each parsed record is
        /// an ArrayList of values in this field order, and the ops lists run parallel to the record
        /// lists.
        /// </summary>
        private ArrayList m_aPluFieldIds = new ArrayList();
        private ArrayList m_aPluLocation = new ArrayList();
        private ArrayList m_aPluRecords = new ArrayList();
        /// <summary>
        /// Rows whose upload flag asks for deletion are kept apart from the update rows. Only their
        /// first value, the PLU number, is used later.
        /// </summary>
        private ArrayList m_aPluDelRecords = new ArrayList();
        private ArrayList m_aPluOps = new ArrayList();
        private ArrayList m_aPluDelOps = new ArrayList();

        /// <summary>
        /// Same parallel layout as the PLU lists. The -1 location for field 7 is never read,
        /// because that field is computed from the date checks.
        /// </summary>
        private ArrayList m_aPromotionFieldIds = new ArrayList();
        private ArrayList m_aPromotionLocation = new ArrayList();
        private ArrayList m_aPromotionRecords = new ArrayList();
        private ArrayList m_aPromotionOps = new ArrayList();

        /// <summary>
        /// Filled only by DoImportIngred: field ids 0 and 4, with field 4 built from several
        /// columns.
        /// </summary>
        private ArrayList m_aMsgFieldIds = new ArrayList();
        private ArrayList m_aMsgLocation = new ArrayList();
        private ArrayList m_aMsgRecords = new ArrayList();
        private ArrayList m_aMsgOps = new ArrayList();

        /// <summary>
        /// Enabled scale IDs, split by model in GetScaleList. Both lists are appended to on each
        /// import and never emptied here.
        /// </summary>
        private ArrayList m_aNet4ScaleList = new ArrayList();
        private ArrayList m_aOtherScaleList = new ArrayList();

        public HostImpGold() {
        }

        /// <summary>
        /// Order matters: DealWithItem writes one value per entry in this order, and the same id
        /// list goes to SubmitRecordUpdates. Fields 18, 4 and 44 ignore their column because
        /// DealWithItem computes them, and field 4 appears twice, so each record carries two values
        /// for it.
        /// </summary>
        private void InitPluFields() {
            this.m_aPluFieldIds.Add( 0 );
            this.m_aPluLocation.Add( 0 );
            this.m_aPluFieldIds.Add( 72 );
            this.m_aPluLocation.Add( 1 );
            this.m_aPluFieldIds.Add( 67 );
            this.m_aPluLocation.Add( 2 );
            this.m_aPluFieldIds.Add( 4 );
            this.m_aPluLocation.Add( 4 );
            this.m_aPluFieldIds.Add( 2 );
            this.m_aPluLocation.Add( 5 );
            this.m_aPluFieldIds.Add( 62 );
            this.m_aPluLocation.Add( 12 );
            this.m_aPluFieldIds.Add( 56 );
            this.m_aPluLocation.Add( 17 );
            this.m_aPluFieldIds.Add( 18 );
            this.m_aPluLocation.Add( 17 );
            this.m_aPluFieldIds.Add( 45 );
            this.m_aPluLocation.Add( 18 );
            this.m_aPluFieldIds.Add( 44 );
            this.m_aPluLocation.Add( 19 );
            this.m_aPluFieldIds.Add( 4 );
            this.m_aPluLocation.Add( 19 );
            this.m_aPluFieldIds.Add( 93 );
            this.m_aPluLocation.Add( 20 );
            this.m_aPluFieldIds.Add( 59 );
            this.m_aPluLocation.Add( 22 );
            this.m_aPluFieldIds.Add( 47 );
            this.m_aPluLocation.Add( 24 );
            this.m_aPluFieldIds.Add( 92 );
            // Field 92 also reads column 0, the PLU number column, padded by DealWithItem.
            this.m_aPluLocation.Add( 0 );
            // Field 94 is the only PLU entry with a list location. GetPluDescription casts it, so
            // it must stay an ArrayList.
            this.m_aPluFieldIds.Add( 94 );
            ArrayList aTemp = new ArrayList();
            aTemp.Add( 11 );
            this.m_aPluLocation.Add( aTemp );
        }

        /// <summary>
        /// The start (1) and end (2) date fields each take a two-column list of date then time,
        /// which GetDateTime joins. Field 7 must come after both because its value depends on
        /// whether either date failed.
        /// </summary>
        private void InitPromotionFields() {
            this.m_aPromotionFieldIds.Add( 0 );
            this.m_aPromotionLocation.Add( 0 );
            this.m_aPromotionFieldIds.Add( 1 );
            ArrayList aTemp = new ArrayList();
            aTemp.Add( 25 );
            aTemp.Add( 26 );
            this.m_aPromotionLocation.Add( aTemp );
            this.m_aPromotionFieldIds.Add( 2 );
            ArrayList aTemp2 = new ArrayList();
            aTemp2.Add( 27 );
            aTemp2.Add( 28 );
            this.m_aPromotionLocation.Add( aTemp2 );
            this.m_aPromotionFieldIds.Add( 6 );
            this.m_aPromotionLocation.Add( 30 );
            this.m_aPromotionFieldIds.Add( 7 );
            this.m_aPromotionLocation.Add( -1 );
        }

        /// <summary>
        /// Logs and deletes the single-key range [nPluNo, nPluNo] from the PLU table, ignoring that
        /// Delete's result. It returns only what DeletePriceMaster reports.
        /// </summary>
        private SlpErrCode DoDeletePlu( long nPluNo ) {
            SlpDbTable aSlpTable = this.m_SlpClient.GetTable( SlpDataTableId.PLU );
            this.m_SlpClient.LogDeletion( aSlpTable, nPluNo, nPluNo );
            aSlpTable.Delete( nPluNo, nPluNo );
            return this.DeletePriceMaster( SlpDataTableId.PLU, nPluNo );
        }

        /// <summary>
        /// For PLU deletes, and only when general setting 1 is off, also removes the same key from
        /// the tables with ids 501 through 504. The returned code is that of the last of those
        /// deletes, or OK if none ran.
        /// </summary>
        private SlpErrCode DeletePriceMaster( SlpDataTableId nTableId, long nPluNo ) {
            SlpErrCode nErr = SlpErrCode.OK;
            if ( nTableId == SlpDataTableId.PLU ) {
                object generalSetup;
                this.m_SlpClient.GetSetupObject( SlpSetupType.GeneralSettings, false, out generalSetup );
                if ( !((SlpGeneralSetup)generalSetup).m_aSettings.GetSetting( 1 ) ) {
                    for ( int nTable = 501; nTable <= 504; nTable++ ) {
                        nErr = this.m_SlpClient.GetTable( (SlpDataTableId)nTable ).Delete( nPluNo, nPluNo );
                    }
                }
            }
            return nErr;
        }

        /// <summary>
        /// Walks the configured scale definitions and skips disabled ones. The five models listed
        /// below go to m_aNet4ScaleList and every other model to m_aOtherScaleList. The two lists
        /// later receive different command sets.
        /// </summary>
        private void GetScaleList()
        {
            SlpScaleDef aSlpScaleDef;

            for (int index = 0; index < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; index++)
            {
                aSlpScaleDef = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[index];
                if (aSlpScaleDef.m_bIsEnabled)
                {
                    if (aSlpScaleDef.m_nModel == SlpScaleModel.YAMA_NETFOUR ||
                        aSlpScaleDef.m_nModel == SlpScaleModel.YAMA_NF_LAB_WRAP_15 ||
                        aSlpScaleDef.m_nModel == SlpScaleModel.Y_NET_KILO_LABELER ||
                        aSlpScaleDef.m_nModel == SlpScaleModel.Y_NET_KILO_WRAPPER||
                        aSlpScaleDef.m_nModel == SlpScaleModel.YAMA_NF_DN_15)
                    {
                        m_aNet4ScaleList.Add(aSlpScaleDef.m_nId);
                    }
                    else
                    {
                        m_aOtherScaleList.Add(aSlpScaleDef.m_nId);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the item import end to end. It parses the whole file first, so a format error
        /// submits nothing. Then it submits PLU updates, performs PLU deletes, dispatches scale
        /// commands, writes logs and submits promotions. With bSplitCmd true and other-model scales
        /// present, the commands for the first scale group are not sent; they come back in
        /// scalelist/cmdlist for the caller to request. nReqId stays -1 unless a scale request is
        /// made.
        /// </summary>
        public SlpErrCode DoImport( out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist ) {
            SlpErrCode nErr = SlpErrCode.OK;
            FileStream fileStream = null;
            StreamReader streamReader = null;
            string sLog;
            ArrayList aAddedRecordIdValues = new ArrayList();
            ArrayList aModifiedRecordIdValues = new ArrayList();
            ArrayList aScaleCmds = new ArrayList();
            scalelist = new ArrayList();
            cmdlist = new ArrayList();
            nReqId = -1;
            ArrayList aScaleCmds2 = new System.Collections.ArrayList();

            this.GetScaleList();
            if (m_ImportSettings == null) {
                return SlpErrCode.InvalidParameter;
            }

            // Must run before DealWithItem, which walks these lists by index.
            InitPluFields();
            InitPromotionFields();

            if ( !this.m_SlpClient.IsOperationSupported( SlpOperationId.HostImport ) ) {
                return SlpErrCode.OperationNotSupported;
            }

            try
            {
                // Returning here still runs the finally block. nErr is OK, but the file is absent,
                // so the move step finds nothing.
                if ( !File.Exists( m_ImportSettings.m_sFilePath ) ) {
                    return SlpErrCode.FileNotExist;
                }

                sLog = ResourceManage.GetString("LogTextImport");
                sLog = string.Format(sLog, m_SlpClient.m_sUserName, "Brarito Gold host import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLog);
                this.m_SlpClient.WriteServerLog(sLog);

                // FileShare.Read lets other readers open the file, while writers are refused
                // during the import.
                fileStream = new FileStream( m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read );
                // The text encoding comes from the configured country version, so non-ASCII
                // descriptions decode correctly only when that setting matches the file.
                Encoding aEncoding = SlpDescTextUtils.GetEncoding( SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
                streamReader = new StreamReader( fileStream, aEncoding );

                // On failure this return skips every submit. The finally block sees a non-OK code
                // and leaves the file in place.
                nErr = this.DealWithItem( streamReader );
                if ( nErr != SlpErrCode.OK ) {
                    return nErr;
                }

                if ( this.m_aPluRecords.Count > 0 ) {
                    aAddedRecordIdValues.Clear();
                    aModifiedRecordIdValues.Clear();
                    // The returned lists receive the IDs of inserted and of changed records. A
                    // failure is rethrown so the catch block keeps this specific error code
                    // instead of substituting InvalidParameter.
                    nErr = this.m_SlpClient.SubmitRecordUpdates( SlpDataTableId.PLU, this.m_aPluFieldIds, this.m_aPluRecords, null,
                       this.m_aPluOps, progress, out aAddedRecordIdValues, out aModifiedRecordIdValues );
                    if ( nErr != SlpErrCode.OK ) { throw new Exception( SlpUtils.GetErrorMessage( nErr ) ); }
                    // Builds per-record commands: changed IDs each get a delete command, then
                    // added IDs each get a send command, for scales outside the first group.
                    AddScaleCmds( SlpDataTableId.PLU,
                       aAddedRecordIdValues, aModifiedRecordIdValues, ref aScaleCmds );

                    // The first scale group instead gets one batched command per kind. The fixed
                    // range is 1..1, m_bIsSerial is false, and a sorted copy of the IDs rides in
                    // m_Tag. The clone keeps the tag intact when the shared list is cleared by the
                    // delete block below.
                    if (aModifiedRecordIdValues.Count > 0)
                    {
                        SlpScaleCmd aChangeCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 1, 1);
                        aChangeCmd.m_bIsSerial = false;
                        aModifiedRecordIdValues.Sort();
                        System.Collections.ArrayList change = new System.Collections.ArrayList();
                        change = (ArrayList)aModifiedRecordIdValues.Clone();
                        aChangeCmd.m_Tag = change;
                        aScaleCmds2.Add(aChangeCmd);
                    }
                    // Same batching for newly added IDs, as a single send command.
                    if (aAddedRecordIdValues.Count > 0)
                    {
                        SlpScaleCmd aChangeCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                        aChangeCmd.m_bIsSerial = false;
                        aAddedRecordIdValues.Sort();
                        System.Collections.ArrayList change = new System.Collections.ArrayList();
                        change = (ArrayList)aAddedRecordIdValues.Clone();
                        aChangeCmd.m_Tag = change;
                        aScaleCmds2.Add(aChangeCmd);
                    }
                    if ( nErr == SlpErrCode.OK ) {
                        sLog = ResourceManage.GetString( "LogTextImportDone" ) + "-PLU";
                        sLog = string.Format( sLog, aAddedRecordIdValues.Count, aModifiedRecordIdValues.Count );
                        SlpClient.m_EventLog.LogMessage( sLog );
                        this.m_SlpClient.WriteServerLog( sLog );
                    }
                }

                //Delete Cmd
                if ( this.m_aPluDelRecords.Count > 0 ) {
                    aAddedRecordIdValues.Clear();
                    aModifiedRecordIdValues.Clear();
                    foreach ( ArrayList aKeys in this.m_aPluDelRecords ) {
                        // The first value of each delete row is the PLU number taken from column
                        // 0.
                        nErr = this.DoDeletePlu( Convert.ToInt64( aKeys[0] ) );
                        if ( nErr == SlpErrCode.OK ) {
                            aModifiedRecordIdValues.Add( Convert.ToInt64( aKeys[0] ) );
                        }
                    }
                    // The added list is empty here, so only delete commands are produced.
                    AddScaleCmds( SlpDataTableId.PLU,
                       aAddedRecordIdValues, aModifiedRecordIdValues, ref aScaleCmds );
                    if (aModifiedRecordIdValues.Count > 0)
                    {
                        SlpScaleCmd aChangeCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 1, 1);
                        aChangeCmd.m_bIsSerial = false;
                        aModifiedRecordIdValues.Sort();
                        System.Collections.ArrayList change = new System.Collections.ArrayList();
                        change = (ArrayList)aModifiedRecordIdValues.Clone();
                        aChangeCmd.m_Tag = change;
                        aScaleCmds2.Add(aChangeCmd);
                    }
                    if (aAddedRecordIdValues.Count > 0)
                    {
                        SlpScaleCmd aChangeCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                        aChangeCmd.m_bIsSerial = false;
                        aAddedRecordIdValues.Sort();
                        System.Collections.ArrayList change = new System.Collections.ArrayList();
                        change = (ArrayList)aAddedRecordIdValues.Clone();
                        aChangeCmd.m_Tag = change;
                        aScaleCmds2.Add(aChangeCmd);
                    }
                    if ( nErr == SlpErrCode.OK ) {
                        sLog = ResourceManage.GetString( "LogTextImportDone" ) + "-PLU";
                        sLog = string.Format( sLog, aAddedRecordIdValues.Count, aModifiedRecordIdValues.Count );
                        SlpClient.m_EventLog.LogMessage( sLog );
                        this.m_SlpClient.WriteServerLog( sLog );
                    }
                }

                // Nothing is sent in batch mode, or when no per-record command exists. Other-model
                // scales get the per-record commands. The first scale group gets the batched ones
                // directly only when no other-model scale is enabled.
                if ( !this.m_SlpClient.IsBatchMode && aScaleCmds.Count > 0 ) {
                    if (m_aOtherScaleList.Count > 0)
                    {
                        nErr = this.m_SlpClient.RequestScaleOp(m_aOtherScaleList, aScaleCmds, out nReqId);
                    }
                    else if (m_aNet4ScaleList.Count > 0)
                    {
                        nErr = this.m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleCmds2, out nReqId);
                    }

                    // With no split and both scale kinds present, the second request overwrites
                    // nReqId, and nErr only when the first request succeeded.
                    if (bSplitCmd == false)
                    {
                        if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                        {
                            SlpErrCode nErr2 = this.m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleCmds2, out nReqId);
                            if (nErr == SlpErrCode.OK)
                                nErr = nErr2;
                        }
                    }
                    else
                    {
                        // In split mode the batched commands for the first scale group are handed
                        // back unsent, and only when other-model scales took the per-record
                        // request above.
                        if (m_aOtherScaleList.Count > 0)
                        {
                            scalelist = (System.Collections.ArrayList)m_aNet4ScaleList.Clone();
                            cmdlist = (System.Collections.ArrayList)aScaleCmds2.Clone();
                        }
                    }
                }

                // Current scale states feed the status and send logs below.
                SlpArrayList aStatusList = null;
                this.m_SlpClient.GetScaleStatusList( out aStatusList );

                // The log source is the open database name, or the last used one when no
                // definition is loaded.
                string sSource = "";
                if ( this.m_SlpClient.m_DbDef != null ) {
                    sSource = this.m_SlpClient.m_DbDef.m_sDbName;
                } else {
                    sSource = this.m_SlpClient.m_sLastDb;
                }

                // These checks see whatever the last PLU block left in the ID lists. After the
                // delete block the added list is empty, so the add-based logs are skipped.
                if ( aAddedRecordIdValues.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary ) {
                    this.m_SlpClient.WriteImportSummaryLog( sSource, m_ImportSettings.m_sFilePath, aAddedRecordIdValues.Count,
                                aModifiedRecordIdValues.Count, aStatusList );
                }

                if ( SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aAddedRecordIdValues.Count > 0 ) {
                    ArrayList aLogData = this.m_SlpClient.GetLogData( aAddedRecordIdValues, sSource, m_ImportSettings.m_sFilePath );
                    this.m_SlpClient.WriteImportLog( SlpCustLogType.PLU_IMPORT, aLogData, null );
                }
                if ( SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aAddedRecordIdValues.Count > 0 ) {
                    ArrayList aLogData = this.m_SlpClient.GetLogData( aAddedRecordIdValues, sSource, m_ImportSettings.m_sFilePath );
                    this.m_SlpClient.WriteImportLog( SlpCustLogType.TEXT_IMPORT_SEND, aLogData, aStatusList );
                }
                // The scale-status log is written on every run that gets this far, even when
                // nothing was imported.
                this.m_SlpClient.WriteImportLog( SlpCustLogType.SCALE_STATUS, null, aStatusList );
                SlpUtils.RewriteCustomLogLastWriteTime( progress );

                // Promotions are submitted after the PLU work and skipped in standalone mode. A
                // failure here is not rethrown, so its code is returned as is. Schedules are
                // refreshed whatever the result.
                if ( this.m_aPromotionRecords.Count > 0 && !SlpApp.theApp.m_bStandAlone) {
                    aAddedRecordIdValues.Clear();
                    aModifiedRecordIdValues.Clear();
                    nErr = this.m_SlpClient.SubmitRecordUpdates( SlpDataTableId.Promotion, this.m_aPromotionFieldIds,
                       this.m_aPromotionRecords, null, this.m_aPromotionOps, progress, out aAddedRecordIdValues, out aModifiedRecordIdValues );
                    if ( nErr == SlpErrCode.OK ) {
                        sLog = ResourceManage.GetString( "LogTextImportDone" ) + "-Promotion";
                        sLog = string.Format( sLog, aAddedRecordIdValues.Count, aModifiedRecordIdValues.Count );
                        SlpClient.m_EventLog.LogMessage( sLog );
                        this.m_SlpClient.WriteServerLog( sLog );
                    }

                    this.m_SlpClient.OnModifiedSchedules();
                }
            } catch ( Exception ex ) {
                // Exceptions that carry no code, such as a failed parse or file I/O, are reported
                // as InvalidParameter. A code set just before a rethrow is kept.
                if (nErr == SlpErrCode.OK) {
                    nErr = SlpErrCode.InvalidParameter;
                }

                SlpClient.m_EventLog.LogException( ex );
                this.m_sErrorMsg = ex.Message;
            } finally {
                if ( streamReader != null ) {
                    streamReader.Close();
                }
                if ( fileStream != null ) {
                    fileStream.Close();
                }

                // Runs even for early returns inside try. On success the source file is copied
                // into the temp folder, overwriting a same-named file, then deleted, unless it
                // already lives there.
                if (nErr == SlpErrCode.OK) {
                    if (!Directory.Exists(@"C:\temp")) {
                        Directory.CreateDirectory(@"C:\temp");
                    }

                    FileInfo aFile = new System.IO.FileInfo(m_ImportSettings.m_sFilePath);
                    if (System.IO.File.Exists(m_ImportSettings.m_sFilePath) 
                        && m_ImportSettings.m_sFilePath != System.IO.Path.Combine(@"C:\temp", aFile.Name)) {
                        System.IO.File.Copy(m_ImportSettings.m_sFilePath, System.IO.Path.Combine(@"C:\temp", aFile.Name), true);
                        System.IO.File.Delete(m_ImportSettings.m_sFilePath);
                    }
                }
            }
            // Reached only when no early return happened, so the parse and missing-file returns
            // above are not logged here.
            if ( nErr != SlpErrCode.OK ) {
                sLog = ResourceManage.GetString( "LogTextImportError" );
                sLog = string.Format( sLog, SlpUtils.GetErrorMessage( nErr ) ); 
                SlpClient.m_EventLog.LogMessage( sLog );
                this.m_SlpClient.WriteServerLog( sLog );
            }

            return nErr;
        }

        /// <summary>
        /// Parses every line of the item file into the PLU, PLU-delete and promotion lists. The
        /// first bad line stops the parse with TextFormatError, but rows already added stay in the
        /// lists. Any exception, from a non-numeric PLU number, a short column or a bad number,
        /// also yields TextFormatError.
        /// </summary>
        private SlpErrCode DealWithItem( StreamReader streamReader ) {
            PluTable aTable = new PluTable();
            PromotionTable aPromotionTable = new PromotionTable();
            long nPluNo = 0;
            ArrayList aValues = null;
            ArrayList aPromoValues = null;
            string[] aItem;
            SlpDbField aField;
            string sFieldValue = "";
            string sLine;
            bool bValidDate = true;

            try {
                while ( ( sLine = streamReader.ReadLine() ) != null ) {
                    bValidDate = true;
                    // Plain comma split with no quoting, so a comma inside a value shifts every
                    // later column.
                    aItem = sLine.Split( ",".ToCharArray() );
                    // Blank lines, and any line without a comma, split into one element and are
                    // skipped.
                    if ( aItem.Length == 1 ) {
                        continue;
                    }
                    // A line with 2 to 24 columns aborts the whole parse.
                    if ( aItem.Length < START_DATE_COL ) {
                        return SlpErrCode.TextFormatError;
                    }

                    aValues = new ArrayList();
                    aPromoValues = new ArrayList();
                    PluSummary aPluSummary = null;
                    // The operation comes from the upload flag in column 4.
                    DataOpType nOp = this.GetOperation( aItem );
                    if ( nOp == DataOpType.NONE ) {
                        continue;
                    }

                    for ( int i = 0; i < this.m_aPluFieldIds.Count; i++ ) {
                        sFieldValue = "";
                        int nFieldId = (int)this.m_aPluFieldIds[i];
                        if ( nFieldId == 94 ) {
                            sFieldValue = this.GetPluDescription( aItem, i, this.m_aPluLocation );
                        } else if ( nFieldId == 0 ) {
                            // A missing or non-numeric PLU number throws into the catch. The
                            // summary is null when the PLU is not yet in the database, which
                            // selects the defaults used for fields 4 and 44 below.
                            sFieldValue = aItem[Convert.ToInt32( this.m_aPluLocation[i] )].Trim();
                            nPluNo = Convert.ToInt64( sFieldValue );
                            aPluSummary = this.m_SlpClient.GetPluSummary( nPluNo );
                        } else if ( nFieldId == 8 ) {
                            if ( this.CheckIndexForArrayList( aItem, Convert.ToInt32( this.m_aPluLocation[i] ) ) ) {
                                sFieldValue = aItem[Convert.ToInt32( this.m_aPluLocation[i] )].Trim();
                                if ( sFieldValue == "0" ) {
                                    sFieldValue = "3";
                                }
                                if ( sFieldValue == "1" ) {
                                    sFieldValue = "1";
                                }
                            }
                        } else if ( nFieldId == 5 ) {
                            if ( this.CheckIndexForArrayList( aItem, Convert.ToInt32( this.m_aPluLocation[i] ) ) ) {
                                sFieldValue = aItem[Convert.ToInt32( this.m_aPluLocation[i] )].Trim();
                                if ( sFieldValue == "0" ) {
                                    sFieldValue = "2";
                                }
                                if ( sFieldValue == "1" ) {
                                    sFieldValue = "1";
                                }
                            }
                        } else if ( nFieldId == 18 ) {
                            // Field 18 is always written as 2; its column is ignored.
                            sFieldValue = "2";
                        } else if ( nFieldId == 56 ) {
                            if ( this.CheckIndexForArrayList( aItem, Convert.ToInt32( this.m_aPluLocation[i] ) ) ) {
                                // Field 56 is taken untrimmed, and an empty column becomes 0.
                                sFieldValue = aItem[Convert.ToInt32( this.m_aPluLocation[i] )];
                                if ( sFieldValue == "" ) {
                                    sFieldValue = "0";
                                }
                            }
                        } else if ( nFieldId == 4 ) {
                            // Field 4 keeps the stored date flag of an existing PLU; a new PLU
                            // gets 1.
                            if ( aPluSummary != null ) {
                                sFieldValue = aPluSummary.m_nDateFlg.ToString();
                            } else {
                                sFieldValue = "1";
                            }
                        } else if ( nFieldId == 44 ) {
                            if ( aPluSummary != null ) {
                                sFieldValue = aPluSummary.m_nShelfLife.ToString();
                            } else {
                                sFieldValue = "0";
                            }
                        } else if ( nFieldId == 62 ) {
                            if ( this.CheckIndexForArrayList( aItem, Convert.ToInt32( this.m_aPluLocation[i] ) ) ) {
                                // Column 12 is divided by 10, so "125" becomes "12.5". A
                                // non-numeric value throws and fails the parse.
                                sFieldValue = ( Convert.ToDouble( aItem[Convert.ToInt32( this.m_aPluLocation[i] )] ) / 10d ).ToString();
                            }
                        } else if ( nFieldId == 47 ) {
                            if ( this.CheckIndexForArrayList( aItem, Convert.ToInt32( this.m_aPluLocation[i] ) ) ) {
                                // Takes the first two characters of column 24. A shorter value
                                // throws, so such a line fails the whole parse.
                                sFieldValue = aItem[Convert.ToInt32( this.m_aPluLocation[i] )].Substring( 0, 2 );
                            }
                        } else if ( nFieldId == 92 ) {
                            if ( this.CheckIndexForArrayList( aItem, Convert.ToInt32( this.m_aPluLocation[i] ) ) ) {
                                string sCode = aItem[Convert.ToInt32( this.m_aPluLocation[i] )].Trim();
                                // Codes of up to four characters get a trailing zero, so "123"
                                // becomes "1230". Longer codes pass unchanged.
                                if ( sCode.Length <= 4 ) {
                                    sFieldValue = sCode + "0";
                                } else {
                                    sFieldValue = sCode;
                                }
                            }
                        } else if ( this.CheckIndexForArrayList( aItem, Convert.ToInt32( this.m_aPluLocation[i] ) ) ) {
                            // Every other field takes its column text untrimmed, or stays empty
                            // when the column is absent.
                            sFieldValue = aItem[Convert.ToInt32( this.m_aPluLocation[i] )];
                        }
                        aField = aTable.GetField( Convert.ToInt32( this.m_aPluFieldIds[i] ) );
                        this.AddFieldValue( aField, sFieldValue, ref aValues );
                    }

                    // Delete rows never reach SubmitRecordUpdates; DoImport removes them key by
                    // key.
                    if ( nOp == DataOpType.Delete ) {
                        this.m_aPluDelRecords.Add( aValues );
                        this.m_aPluDelOps.Add( nOp );
                    } else {
                        this.m_aPluRecords.Add( aValues );
                        this.m_aPluOps.Add( nOp );
                    }

                    // A promotion row is built only when columns 25 to 28 exist and the start date
                    // column is non-blank.
                    if ( this.CheckIndexForArrayList( aItem, START_DATE_COL ) && this.CheckIndexForArrayList( aItem, START_TIME_COL )
                        && this.CheckIndexForArrayList( aItem, END_DATE_COL ) && this.CheckIndexForArrayList( aItem, END_TIME_COL )
                        && aItem[START_DATE_COL].Trim() != "" ) {
                        for ( int j = 0; j < this.m_aPromotionFieldIds.Count; j++ ) {
                            sFieldValue = "";
                            int nPromoFieldId = (int)this.m_aPromotionFieldIds[j];
                            if ( nPromoFieldId == 1 ) {
                                // The placeholder value marks a date that could not be assembled
                                // or parsed, and clears bValidDate.
                                sFieldValue = this.GetDateTime( aItem, j );
                                if ( sFieldValue == "0000-00-00 00:00" ) {
                                    bValidDate = false;
                                }
                            } else if ( nPromoFieldId == 0 ) {
                                sFieldValue = aItem[Convert.ToInt32( this.m_aPromotionLocation[j] )].Trim();
                            } else if ( nPromoFieldId == 6 ) {
                                // Column 30 is indexed without a bounds check, so a promotion line
                                // with fewer than 31 columns throws and fails the parse. An empty
                                // value becomes null in AddFieldValue.
                                if ( aItem[Convert.ToInt32( this.m_aPromotionLocation[j] )] != "" ) {
                                    sFieldValue = ( Convert.ToDouble( aItem[Convert.ToInt32( this.m_aPromotionLocation[j] )] ) / 10d ).ToString();
                                } else {
                                    sFieldValue = "";
                                }
                            } else if ( nPromoFieldId == 2 ) {
                                sFieldValue = this.GetDateTime( aItem, j );
                                if ( sFieldValue == "0000-00-00 00:00" ) {
                                    bValidDate = false;
                                }
                            } else if ( nPromoFieldId == 7 ) {
                                // Relies on fields 1 and 2 coming earlier in the list. A row with
                                // any invalid date gets 0, otherwise 1.
                                if ( !bValidDate ) {
                                    sFieldValue = "0";
                                } else {
                                    sFieldValue = "1";
                                }
                            } else if ( this.CheckIndexForArrayList( aItem, Convert.ToInt32( this.m_aPromotionLocation[j] ) ) ) {
                                sFieldValue = aItem[Convert.ToInt32( this.m_aPromotionLocation[j] )];
                            }
                            aField = aPromotionTable.GetField( Convert.ToInt32( this.m_aPromotionFieldIds[j] ) );
                            this.AddFieldValue( aField, sFieldValue, ref aPromoValues );
                        }
                        this.m_aPromotionRecords.Add( aPromoValues );
                        // The promotion row carries the same operation as its PLU row, including
                        // Delete.
                        this.m_aPromotionOps.Add( nOp );
                    }
                }
                return SlpErrCode.OK;
            } catch {
                return SlpErrCode.TextFormatError;
            }
        }

        /// <summary>
        /// Column 4 equal to 0 means Update; any other integer means Delete. A non-integer throws,
        /// which the caller turns into TextFormatError.
        /// </summary>
        private DataOpType GetOperation( string[] aItem ) {
            if ( Convert.ToInt32( aItem[4] ) == 0 ) {
                return DataOpType.Update;
            }
            return DataOpType.Delete;
        }

        /// <summary>
        /// Concatenates the date and time columns for promotion entry nLocation into a 12-digit
        /// string and formats it as yyyy-MM-dd HH:mm. A 3-character column is left-padded with one
        /// zero first, so a time of "930" contributes "0930". Columns outside the line are skipped.
        /// </summary>
        private string GetDateTime( string[] aItem, int nLocation ) {
            ArrayList aLocations = (ArrayList)this.m_aPromotionLocation[nLocation];
            string sDigits = "";
            string sDateTime = "";
            string sInvalid = "0000-00-00 00:00";

            foreach ( int nColumn in aLocations ) {
                if ( this.CheckIndexForArrayList( aItem, nColumn ) ) {
                    if ( aItem[nColumn].ToString().Length == 3 ) {
                        sDigits = sDigits + "0" + aItem[nColumn].ToString();
                    } else {
                        sDigits += aItem[nColumn].ToString();
                    }
                }
            }

            // A date of 8 digits plus a short time is left-padded to 4 time digits. For a 2-digit
            // time "45", the 10 digits become 8 + "0045".
            if ( sDigits.Length > 8 && sDigits.Length < 12 ) {
                string sTime = sDigits.Substring( 8, sDigits.Length - 8 );
                for ( int i = 0; i < 12 - sDigits.Length; i++ ) {
                    sTime = "0" + sTime;
                }
                sDigits = sDigits.Substring( 0, 8 ) + sTime;
            }

            // Anything not exactly 12 digits, for example a missing time column, yields the
            // invalid marker.
            if ( sDigits.Length != 12 ) {
                return sInvalid;
            }

            sDateTime = sDigits.Substring( 0, 4 ) + "-" + sDigits.Substring( 4, 2 ) + "-" + sDigits.Substring( 6, 2 ) + " "
                + sDigits.Substring( 8, 2 ) + ":" + sDigits.Substring( 10, 2 );
            // The formatted text must also parse as a real date and time, so a month of 13 yields
            // the invalid marker.
            if ( this.CheckDateTime( sDateTime ) ) {
                return sDateTime;
            }
            return sInvalid;
        }

        /// <summary>
        /// Uses Convert.ToDateTime, which parses with the current culture's rules, and treats any
        /// exception as invalid.
        /// </summary>
        private bool CheckDateTime( string sDateTime ) {
            try {
                Convert.ToDateTime( sDateTime );
                return true;
            } catch {
                return false;
            }
        }

        private string GetPluDescription( string[] aItem, int nLocation, ArrayList aLocationList ) {
            ArrayList aLocations = (ArrayList)aLocationList[nLocation];
            string sDesc = "";
            int nLine = 0;
            string sFont = "";

            foreach ( int nColumn in aLocations ) {
                if ( this.CheckIndexForArrayList( aItem, nColumn ) && aItem[nColumn].ToString().Trim() != "" ) {
                    int nFont = SlpDescTextUtils.GetDefaultFont( SlpDataTableId.PLU, nLine, -1 );
                    bool[] aAttributes = new bool[8];
                    aAttributes[0] = SlpApp.theApp.theSetup.m_ScaleFontSettings.m_bPluDefaultBold;
                    sFont = SlpDescTextUtils.GetScaleFontString( nFont, aAttributes );
                    sDesc = sDesc + sFont + aItem[nColumn].ToString() + SlpDescTextUtils.GetScaleFontAttributesString( aAttributes );
                    nLine++;
                }
            }
            return sDesc;
        }

        /// <summary>
        /// True when nLocation is a valid index into the split line. Negative or too-large indexes
        /// raise an exception, which is caught and reported as false.
        /// </summary>
        private bool CheckIndexForArrayList( string[] aItem, int nLocation ) {
            try {
                aItem[nLocation].ToString();
                return true;
            } catch {
                return false;
            }
        }

        private string GetMsgDescription( string[] aItem, int nLocation, ArrayList aLocationList ) {
            ArrayList aLocations = (ArrayList)aLocationList[nLocation];
            string sDesc = "";
            string sFont = "";

            foreach ( int nColumn in aLocations ) {
                if ( this.CheckIndexForArrayList( aItem, nColumn ) && aItem[nColumn].ToString().Trim() != "" ) {
                    sFont = SlpDescTextUtils.GetScaleFontString( SlpDescTextUtils.GetDefaultFont( SlpDataTableId.SLP_DBT_MESSAGE, 0, -1 ) );
                    sDesc = sDesc + sFont + aItem[nColumn].ToString();
                }
            }
            return sDesc;
        }

        private string GetPromotionMkdFlag( string[] aItem, int nLocation ) {
            return "2";
        }

        private string GetPluMkdFlag( string[] aItem, int nLocation ) {
            return "1";
        }

        /// <summary>
        /// Appends one typed value per field to the record. Text is kept as is and dates go through
        /// SlpConvert. Fields 62 and 6 become a double, or null when empty; a non-numeric value
        /// throws to the caller. Every other field becomes an int when SlpConvert reports it valid,
        /// else null, so "abc" yields null rather than an error.
        /// </summary>
        private void AddFieldValue( SlpDbField dbField, string sValue, ref ArrayList aEachRecord ) {
            bool bValid = false;
            int nValue;

            switch ( dbField.m_nType ) {
                case dbType.dbText:
                    aEachRecord.Add( sValue );
                    break;
                case dbType.dbDate:
                    aEachRecord.Add( SlpConvert.String2DateTime( sValue ) );
                    break;
                default:
                    if ( dbField.m_nFieldId == 62 || dbField.m_nFieldId == 6 ) {
                        if ( sValue != "" ) {
                            double dValue = Convert.ToDouble( sValue );
                            aEachRecord.Add( dValue );
                        } else {
                            aEachRecord.Add( null );
                        }
                        break;
                    }
                    nValue = SlpConvert.String2Int( sValue, 0, out bValid );
                    if ( bValid ) {
                        aEachRecord.Add( nValue );
                    } else {
                        aEachRecord.Add( null );
                    }
                    break;
            }
        }

        /// <summary>
        /// In batch mode no commands are added. Otherwise every ID in aDeletedRecords gets a
        /// single-record delete command first, then every ID in aModifiedRecords gets a send
        /// command. Callers pass added IDs first and changed IDs second, so changed records are
        /// deleted and added ones sent.
        /// </summary>
        private SlpErrCode AddScaleCmds( SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds ) {
            SlpErrCode nErr = SlpErrCode.OK;
            if ( this.m_SlpClient.IsBatchMode ) {
                return nErr;
            }

            SlpScaleCmd aCmd;
            foreach ( long nId in aDeletedRecords ) {
                aCmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpDelete, (int)nTableId, nId, nId );
                aScaleCmds.Add( aCmd );
            }
            foreach ( long nId in aModifiedRecords ) {
                aCmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpSend, (int)nTableId, nId, nId );
                aScaleCmds.Add( aCmd );
            }
            return nErr;
        }

		/// <summary>
		/// Runs the ingredient import. It parses the file, submits ingredient texts, then submits
		/// PLU rows that point at those texts with an action code chosen from columns 3 and 4.
		/// Scale dispatch, logging, the file move and error handling match DoImport, except that
		/// there are no promotions or deletes.
		/// </summary>
		public SlpErrCode DoImportIngred( out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist ) {
			SlpErrCode nErr = SlpErrCode.OK;
			FileStream fileStream = null;
			StreamReader streamReader = null;
			string sLog;
			ArrayList aAddedRecordIdValues = new ArrayList();
			ArrayList aModifiedRecordIdValues = new ArrayList();
			ArrayList aScaleCmds = new ArrayList();
			ArrayList aDateList = new ArrayList();
			scalelist = new ArrayList();
			cmdlist = new ArrayList();
			nReqId = -1;
			ArrayList aScaleCmds2 = new System.Collections.ArrayList();

			this.GetScaleList();
			if ( m_ImportSettings == null ) {
				return SlpErrCode.InvalidParameter;
			}

			// Message field 0 comes from column 0, and field 4 is the description built from
			// columns 6, 8, 10 and 12.
			m_aMsgFieldIds.Add( 0 );
			m_aMsgLocation.Add( 0 );
			m_aMsgFieldIds.Add( 4 );
			ArrayList aList = new ArrayList();
			aList.Add( 6 );
			aList.Add( 8 );
			aList.Add( 10 );
			aList.Add( 12 );
			m_aMsgLocation.Add( aList );

			// The PLU rows built after the ingredient submit hold four values in this field order.
			m_aPluFieldIds.Add( 0 );
			m_aPluFieldIds.Add( 44 );
			m_aPluFieldIds.Add( 4 );
            m_aPluFieldIds.Add(73);

			if ( !this.m_SlpClient.IsOperationSupported( SlpOperationId.HostImport ) ) {
				return SlpErrCode.OperationNotSupported;
			}

			try
			{
				if ( !File.Exists( m_ImportSettings.m_sFilePath ) ) {
					return SlpErrCode.FileNotExist;
				}

				sLog = ResourceManage.GetString("LogTextImport");
				sLog = string.Format(sLog, m_SlpClient.m_sUserName, "Brarito Gold host import", m_ImportSettings.m_sFilePath);
				SlpClient.m_EventLog.LogMessage(sLog);
				this.m_SlpClient.WriteServerLog(sLog);

				fileStream = new FileStream( m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read );
				Encoding aEncoding = SlpDescTextUtils.GetEncoding( SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
				streamReader = new StreamReader( fileStream, aEncoding );

				// aDateList receives one entry per parsed record, in the same order as
				// m_aMsgRecords.
				nErr = this.DealWithItemIngred( streamReader, aDateList );
				if ( nErr != SlpErrCode.OK ) {
					return nErr;
				}

				if ( this.m_aMsgRecords.Count > 0 ) {
					aAddedRecordIdValues.Clear();
					aModifiedRecordIdValues.Clear();
					// A failure is rethrown so the catch keeps this error code.
					nErr = this.m_SlpClient.SubmitRecordUpdates( SlpDataTableId.SLP_DBT_MSG_TEXT, this.m_aMsgFieldIds, this.m_aMsgRecords, null,
					   this.m_aMsgOps, progress, out aAddedRecordIdValues, out aModifiedRecordIdValues );
					if ( nErr != SlpErrCode.OK ) { throw new Exception( SlpUtils.GetErrorMessage( nErr ) ); }
					AddScaleCmds( SlpDataTableId.SLP_DBT_MSG_TEXT,
					   aAddedRecordIdValues, aModifiedRecordIdValues, ref aScaleCmds );

					if (aModifiedRecordIdValues.Count > 0)
					{
						SlpScaleCmd aChangeCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.SLP_DBT_MSG_TEXT, 1, 1);
						aChangeCmd.m_bIsSerial = false;
						aModifiedRecordIdValues.Sort();
						ArrayList change = new ArrayList();
						change = (ArrayList)aModifiedRecordIdValues.Clone();
						aChangeCmd.m_Tag = change;
						aScaleCmds2.Add(aChangeCmd);
					}
					if (aAddedRecordIdValues.Count > 0)
					{
						SlpScaleCmd aChangeCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.SLP_DBT_MSG_TEXT, 1, 1);
						aChangeCmd.m_bIsSerial = false;
						aAddedRecordIdValues.Sort();
						ArrayList change = new ArrayList();
						change = (ArrayList)aAddedRecordIdValues.Clone();
						aChangeCmd.m_Tag = change;
						aScaleCmds2.Add(aChangeCmd);
					}

					if ( nErr == SlpErrCode.OK ) {
						sLog = ResourceManage.GetString( "LogTextImportDone" ) + "-Ingredients";
						sLog = string.Format( sLog, aAddedRecordIdValues.Count, aModifiedRecordIdValues.Count );
						SlpClient.m_EventLog.LogMessage( sLog );
						this.m_SlpClient.WriteServerLog( sLog );
					}

					aAddedRecordIdValues.Clear();
					aModifiedRecordIdValues.Clear();
					ArrayList aValues = null;
					// Puts each row's column 3 and 4 pair at index 1 of its ingredient record.
					// This relies on aDateList and m_aMsgRecords staying index-aligned.
					for ( int i = 0; i < this.m_aMsgRecords.Count; i++ ) {
						( (ArrayList)this.m_aMsgRecords[i] ).Insert( 1, aDateList[i] );
					}
					// Each PLU row is the key, a number, an action code, then the key again. With
					// both columns set and column 4 "2", the row is key, 3, 4, key. Column 3 only
					// gives 0, 2; column 4 only gives its value plus 1 and 3; neither gives 0, 1.
					// A non-numeric column 4 throws into the catch.
					foreach ( ArrayList aKeys in this.m_aMsgRecords ) {
						aValues = new ArrayList();
						aValues.Add( aKeys[0] );
						if( ((ArrayList)aKeys[1])[0].ToString() != "" && ((ArrayList)aKeys[1])[1].ToString() != ""){
							aValues.Add( Convert.ToInt32( ((ArrayList)aKeys[1])[1] ) + 1 );
							aValues.Add( 4 ); //Update
						}else if( ((ArrayList)aKeys[1])[0].ToString() != "" && ((ArrayList)aKeys[1])[1].ToString() == "" ){
							aValues.Add( 0 );
							aValues.Add( 2 );//Add
						}else if( ((ArrayList)aKeys[1])[0].ToString() == "" && ((ArrayList)aKeys[1])[1].ToString() != "" ){
							aValues.Add( Convert.ToInt32( ((ArrayList)aKeys[1])[1] ) + 1 );
							aValues.Add( 3 );//Delete
						}else{
							aValues.Add( 0 );
							aValues.Add( 1 );//Prepare Delete
						}
						aValues.Add( aKeys[0] );
						this.m_aPluRecords.Add( aValues );
					}
					// m_aMsgOps holds one Update per ingredient row, so its count matches the PLU
					// rows built above.
					nErr = this.m_SlpClient.SubmitRecordUpdates( SlpDataTableId.PLU, this.m_aPluFieldIds, this.m_aPluRecords, null,
					   this.m_aMsgOps, progress, out aAddedRecordIdValues, out aModifiedRecordIdValues );
					if ( nErr != SlpErrCode.OK ) { throw new Exception( SlpUtils.GetErrorMessage( nErr ) ); }
					AddScaleCmds( SlpDataTableId.PLU,
					   aAddedRecordIdValues, aModifiedRecordIdValues, ref aScaleCmds );

					if (aModifiedRecordIdValues.Count > 0)
					{
						SlpScaleCmd aChangeCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 1, 1);
						aChangeCmd.m_bIsSerial = false;
						aModifiedRecordIdValues.Sort();
						ArrayList change = new ArrayList();
						change = (ArrayList)aModifiedRecordIdValues.Clone();
						aChangeCmd.m_Tag = change;
						aScaleCmds2.Add(aChangeCmd);
					}
					if (aAddedRecordIdValues.Count > 0)
					{
						SlpScaleCmd aChangeCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
						aChangeCmd.m_bIsSerial = false;
						aAddedRecordIdValues.Sort();
						ArrayList change = new ArrayList();
						change = (ArrayList)aAddedRecordIdValues.Clone();
						aChangeCmd.m_Tag = change;
						aScaleCmds2.Add(aChangeCmd);
					}

					if ( nErr == SlpErrCode.OK ) {
						sLog = ResourceManage.GetString( "LogTextImportDone" ) + "-PLU";
						sLog = string.Format( sLog, aAddedRecordIdValues.Count, aModifiedRecordIdValues.Count );
						SlpClient.m_EventLog.LogMessage( sLog );
						this.m_SlpClient.WriteServerLog( sLog );
					}
				}

				// Same dispatch rules as in DoImport. Per-record commands cover both the
				// ingredient and the PLU submits.
				if (!this.m_SlpClient.IsBatchMode && aScaleCmds.Count > 0)
				{
					if (m_aOtherScaleList.Count > 0)
					{
						nErr = this.m_SlpClient.RequestScaleOp(m_aOtherScaleList, aScaleCmds, out nReqId);
					}
					else if (m_aNet4ScaleList.Count > 0)
					{
						nErr = this.m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleCmds2, out nReqId);
					}

					if (bSplitCmd == false)
					{
						if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
						{
							SlpErrCode nErr2 = this.m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleCmds2, out nReqId);
							if (nErr == SlpErrCode.OK)
								nErr = nErr2;
						}
					}
					else
					{
						if (m_aOtherScaleList.Count > 0)
						{
							scalelist = (System.Collections.ArrayList)m_aNet4ScaleList.Clone();
							cmdlist = (System.Collections.ArrayList)aScaleCmds2.Clone();
						}
					}
				}

				SlpArrayList aStatusList = null;
				this.m_SlpClient.GetScaleStatusList( out aStatusList );

				string sSource = "";
				if ( this.m_SlpClient.m_DbDef != null ) {
					sSource = this.m_SlpClient.m_DbDef.m_sDbName;
				} else {
					sSource = this.m_SlpClient.m_sLastDb;
				}

				if ( aAddedRecordIdValues.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary ) {
					this.m_SlpClient.WriteImportSummaryLog( sSource, m_ImportSettings.m_sFilePath, aAddedRecordIdValues.Count,
								aModifiedRecordIdValues.Count, aStatusList );
				}

				if ( SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aAddedRecordIdValues.Count > 0 ) {
					ArrayList aLogData = this.m_SlpClient.GetLogData( aAddedRecordIdValues, sSource, m_ImportSettings.m_sFilePath );
					this.m_SlpClient.WriteImportLog( SlpCustLogType.PLU_IMPORT, aLogData, null );
				}
				if ( SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aAddedRecordIdValues.Count > 0 ) {
					ArrayList aLogData = this.m_SlpClient.GetLogData( aAddedRecordIdValues, sSource, m_ImportSettings.m_sFilePath );
					this.m_SlpClient.WriteImportLog( SlpCustLogType.TEXT_IMPORT_SEND, aLogData, aStatusList );
				}
				this.m_SlpClient.WriteImportLog( SlpCustLogType.SCALE_STATUS, null, aStatusList );
				SlpUtils.RewriteCustomLogLastWriteTime( progress );

			} catch ( Exception ex ) {
				if ( nErr == SlpErrCode.OK ) {
					nErr = SlpErrCode.InvalidParameter;
				}
	
				SlpClient.m_EventLog.LogException( ex );
				this.m_sErrorMsg = ex.Message;
			} finally {
				if ( streamReader != null ) {
					streamReader.Close();
				}
				if ( fileStream != null ) {
					fileStream.Close();
				}

				// On success the source file is moved into the temp folder, exactly as in
				// DoImport.
				if ( nErr == SlpErrCode.OK ) {
					if (!Directory.Exists(@"C:\temp")) {
						Directory.CreateDirectory(@"C:\temp");
					}

					FileInfo aFile = new System.IO.FileInfo( m_ImportSettings.m_sFilePath );
					if ( System.IO.File.Exists( m_ImportSettings.m_sFilePath )
						&& m_ImportSettings.m_sFilePath != System.IO.Path.Combine(@"C:\temp", aFile.Name) ) {
						System.IO.File.Copy(m_ImportSettings.m_sFilePath, System.IO.Path.Combine(@"C:\temp", aFile.Name), true);
						System.IO.File.Delete( m_ImportSettings.m_sFilePath );
					}
				}
			}

			if ( nErr != SlpErrCode.OK ) {
				sLog = ResourceManage.GetString( "LogTextImportError" );
				sLog = string.Format( sLog, SlpUtils.GetErrorMessage( nErr ) ); 
				SlpClient.m_EventLog.LogMessage( sLog );
				this.m_SlpClient.WriteServerLog( sLog );
			}

			return nErr;
		}

		/// <summary>
		/// Parses the ingredient file into message-text rows. Any exception, or a line with 2 to 12
		/// columns, ends the parse with TextFormatError.
		/// </summary>
		private SlpErrCode DealWithItemIngred( StreamReader streamReader, ArrayList aDateList ) {
			MsgTextTable aTable = new MsgTextTable( MsgTextType.Ingredients );
			ArrayList aValues = null;
			string[] aItem;
			SlpDbField aField;
			string sFieldValue = "";

			try {

				// The first line is read and discarded, so the file is expected to start with a
				// header.
				string sFirstLine = streamReader.ReadLine();

				while ( (sFirstLine = streamReader.ReadLine() ) != null ) {
					aItem = sFirstLine.Split( ",".ToCharArray() );
					if ( aItem.Length == 1 ) {
						continue;
					}
					// A line must reach column 12, the last description column.
					if ( aItem.Length < 13 ) {
						return SlpErrCode.TextFormatError;
					}

					aValues = new ArrayList();

					// Column 3 and 4 values are kept aside for DoImportIngred to pick the PLU
					// action. They are stored only for lines that also become records, which keeps
					// the two lists aligned.
					ArrayList aDates = new ArrayList();
					aDates.Add( aItem[3].Trim() );
					aDates.Add( aItem[4].Trim() );
					aDateList.Add( aDates );

					for ( int i = 0; i < this.m_aMsgFieldIds.Count; i++ ) {
						sFieldValue = "";
						if ( (int)this.m_aMsgFieldIds[i] == 4 ) {
							sFieldValue = this.GetMsgDescription( aItem, i, this.m_aMsgLocation );
						} else {
							// Field 0 takes column 0 untrimmed. AddFieldValue then converts it by
							// field type.
							sFieldValue = aItem[Convert.ToInt32( this.m_aMsgLocation[i] )];
						}
						aField = aTable.GetField( Convert.ToInt32( this.m_aMsgFieldIds[i] ) );
						this.AddFieldValue( aField, sFieldValue, ref aValues );
					}
					this.m_aMsgRecords.Add( aValues );
					// Every ingredient row is submitted as an update; DoImportIngred reuses this
					// list for the PLU rows.
					this.m_aMsgOps.Add( DataOpType.Update );
				}
				return SlpErrCode.OK;
			} catch {
				return SlpErrCode.TextFormatError;
			}

		}

    }
}

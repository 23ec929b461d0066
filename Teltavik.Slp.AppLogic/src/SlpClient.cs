/*
 * Client-side front for the setup, database and scale servers. The servers are reached through
 * .NET remoting over TCP, or, when m_bIsRemoteServer is false, through
 * SlpApp.theApp.StartStandalone. Start-up runs in a fixed order. LoadSetup reads the client
 * settings and registers the three remote types. WebFormInitialize or WinFormPreLoginInitialize
 * then create the server objects. UserLogin gets a session id, RefreshSetup copies the server
 * setup into m_Setup and SlpApp.theApp, and InitializeDb opens the database the user may use. Most
 * other methods forward one call, with m_nSessionId, to m_DbServer, m_ScaleServer or
 * m_SetupServer, and turn exceptions into an SlpErrCode through HandleException, which rethrows
 * socket failures as SlpServerLostException. Scale work is built as lists of SlpScaleCmd and
 * always leaves through RequestScaleOp. Shared state includes the open-database flag, the table
 * list from OpenDb and the lazily loaded PLU and item summaries.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Threading;
using System.Text;
using System.Drawing;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Runtime.Remoting;
using System.ServiceProcess;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpApp;
namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Holds the connection settings that SlpSerialize reads and writes, the session and database
	/// state of one login, and the three server proxies. Callers are expected to run the start-up
	/// sequence before the data, scale or setup methods, because those read m_nSessionId,
	/// m_DbServer, m_ScaleServer, m_SetupServer and m_Setup without further checks in many places.
	/// </summary>
	public class SlpClient : SlpSetupContainer
	{
		/// <summary>
		/// Static, so every SlpClient instance sees the same setup. RefreshSetup replaces it with
		/// the server's copy, and ServerSideLogin and ResetSetup point it at
		/// SlpApp.theApp.theSetup. The scale command builders, the access-control checks and
		/// UpdateServiceJournal read it, so it has to be set by one of those calls first.
		/// </summary>
		public static SlpSetup			            m_Setup                = null;
        /// <summary>
        /// Static log shared by all instances and usually also published as
        /// SlpApp.theApp.m_EventLog. It is created lazily with the name from GetLogFileName and the
        /// keep-days setting by SlpSerialize, WebFormInitialize, WinFormPreLoginInitialize or
        /// InitializeRemoting. Several catch blocks write to it directly, so one of those calls
        /// must have run first.
        /// </summary>
        public static SlpEventLog                   m_EventLog             = null;

		public string                               m_sServerHost          = "localhost";
		public int                                  m_nServerPort          = 50203;
		/// <summary>
		/// When false, InitializeRemoting starts the server through SlpApp.theApp instead of
		/// registering TCP endpoints, and Shutdown stops it again. GetSetupObject passes results
		/// through SlpArchive.MakeObjectCopy, and UpdateServiceJournal returns at once.
		/// </summary>
		public bool                                 m_bIsRemoteServer      = true;
		/// <summary>
		/// Read by the initialize methods, which create m_DbServer when true and set it to null
		/// when false; InitializeDb then skips opening a database. Changing it through
		/// EnableDbSupport takes effect only on the next initialize call. It is serialized with the
		/// other settings.
		/// </summary>
		public bool                                 m_bUseDb               = true;
		/// <summary>
		/// Name of the logged-in user. InitializeDb uses it as the user-property key for the last
		/// database index, the log methods record it as the author of each change, and Shutdown
		/// writes it into the logout message. A password-less web login sets it to "".
		/// </summary>
		public string                               m_sUserName            = "";
		/// <summary>
		/// File opened last in file-based mode. OpenDb stores it only after a successful open,
		/// InitializeDb passes it back to OpenDb, and GetDBName shows its file-name part. The other
		/// database modes ignore it.
		/// </summary>
		public string                               m_sLastDb              = "";
		/// <summary>
		/// Id of the last department database, with -1 meaning none. InitializeDb reloads it from
		/// the user properties and checks it against the user's allowed list, OpenDb records it
		/// after a successful department open, and IsScaleAssignedToDb uses it to find the current
		/// definition.
		/// </summary>
		public int                                  m_nLastDbIdx           = -1;
        /// <summary>
        /// Number of days of log files to keep. It is passed to every SlpEventLog created for
        /// m_EventLog and is serialized after the other settings, so SlpSerialize already has the
        /// loaded value when it creates the log.
        /// </summary>
        public int                                  m_nEventLogKeepDays    = 10;

		/// <summary>
		/// Path given to LoadSetup. Save writes the settings back to this path, and GetLogFileName
		/// builds the log file name from it, so it should be set before the first log is created.
		/// </summary>
		public string                               m_sSetupFile           = "";
		/// <summary>
		/// Filled from the setup server after a successful login, and only when IsLocalHost holds;
		/// otherwise it keeps its previous value, "" by default.
		/// </summary>
		public string                               m_sServerWorkDirectory = "";
		/// <summary>
		/// Text of the last connection, login, remoting, database or shutdown error. The
		/// initialize, remoting, InitializeDb and Shutdown methods clear it at the start; the login
		/// methods only overwrite it on failure.
		/// </summary>
		public string                               m_sLastError           = "";
		/// <summary>
		/// Session id from the setup server, handed to the server calls that need a session. -1
		/// means no session. Shutdown closes the database and logs out only when it is 0 or more,
		/// and then resets it to -1.
		/// </summary>
		public int        		                    m_nSessionId           = -1;
		public string                               m_sTitle               = "";

		/// <summary>
		/// Server objects. After InitializeRemoting has registered them as well-known client types,
		/// `new` on these types gives remoting proxies for the endpoints on m_sServerHost, which is
		/// standard .NET remoting behaviour. Existing objects are reused by the initialize methods.
		/// </summary>
		public SlpDbServer                          m_DbServer             = null;
		public SetupServer                          m_SetupServer          = null;
		public SlpScaleServer                       m_ScaleServer          = null;
		/// <summary>
		/// True between a successful OpenDb and CloseDb. GetProdTable, GetSTranTable,
		/// StartBatchMode and IsScaleAssignedToDb depend on it, and OpenDb and CloseDb clear it
		/// before asking the server to close, so it is false even when that call fails.
		/// </summary>
		bool                                        m_bIsDbOpen            = false;
        /// <summary>
        /// Receives server events for this session. It is created after the first successful login
        /// with that session id and not recreated later. PutSetupObject sets its
        /// m_bIgnoreSetupRefresh flag around its own setup writes, and Shutdown removes its event.
        /// </summary>
        public SlpServerEventHandler                m_ClientEventHandler   = null;
        public const bool EnableDbAccess           = true;
        public const bool DisableDbAccess          = false;
        /// <summary>
        /// Database settings from the server; m_nMode selects how OpenDb, GetDBName, DbMode,
        /// AllowChangeDb and IsSelectDbAllowed behave. It stays null until InitializeDb or
        /// ServerSideLogin sets it, and while it is null DbMode reports slpDbModeNone.
        /// </summary>
        SlpDbSettings                               m_dbSettings           = null;
        /// <summary>
        /// Definition of the open database. OpenDb sets it in single and department modes and sets
        /// it to null in file-based mode, and CloseDb clears it. GetProdTable, GetSTranTable,
        /// DeleteProdData and the image-folder setters need it to be non-null.
        /// </summary>
        public SlpDbDef                             m_DbDef                = null;
        /// <summary>
        /// Permissions of the logged-in user, filled by the setup server at login or supplied to
        /// ServerSideLogin. While it is null the access-control methods allow everything and OpenDb
        /// lets any department database id through.
        /// </summary>
        public SlpUser                              m_UserSettings         = null;
        /// <summary>
        /// Set only by a successful StartBatchMode and cleared by EndBatchMode. While it is true,
        /// RequestScaleOp, GetCompareResults, LoadBatch, DeleteBatch and the image-folder setters
        /// refuse with OpNotOkInBatchMode, and SendNutrIngredToScales returns without sending.
        /// </summary>
        bool                                        m_bIsBatchMode         = false;
        /// <summary>
        /// Client tables of the open database, indexed by SlpDataTableId. OpenDb rebuilds the list
        /// and binds each non-null entry to m_DbServer and the session id; GetTable and
        /// ConvertSTrans read it by position.
        /// </summary>
        public ArrayList                            m_aTables              = null;
        /// <summary>
        /// Cached PLU summaries, searched with ArrayList.BinarySearch, so they must be in the order
        /// PluSummaryComparer expects. The PluSummary property loads them lazily; assigning null,
        /// StartBatchMode and EndBatchMode clear them, and GetLogData refetches them directly.
        /// </summary>
        public ArrayList                            m_aPluSummary          = null;
        /// <summary>
        /// Cached item summaries with the same lazy-load and reset-by-null rules as the PLU cache.
        /// They are searched with IzItemSummaryComparer and refetched by GetItemLogData.
        /// </summary>
        public ArrayList                            m_aIzItemSummary       = null;

        /// <summary>
        /// Separate static log written only by WriteTotalDataLog. It is created on first use and
        /// then shared by every instance.
        /// </summary>
        static SlpEventLog m_TotalDataLog = null;

        #region 販売ターミナル
        /// <summary>
        /// 販売ターミナルトランデータの削除
        /// </summary>
        /// <param name="nStartNo">削除開始のレコード番号</param>
        /// <param name="nEndNo">削除終了のレコード番号</param>
        public void DeleteSTransData(int nStartNo, int nEndNo)
        {
            // Gets a freshly built client table for sales transaction data; GetSTranTable returns
            // null unless a database with a definition is open. Every exception in this method is
            // only logged, so callers get no sign that the range was not deleted.
            try
            {
                //テーブルのインスタンスを取得
                SlpDbTable table = GetSTranTable(SlpSTranTableId.SalesTransactionData);

                // Loads the sales transaction database with id 0 and empty user name and password
                // on the server, so that the table read below returns current rows. The returned
                // code is not looked at.
                LoadSTranDb(0, "", "");

                //トランテーブルのインスタンス
                table.slpDbServer = m_DbServer;
                // GetSTranTable builds the table without a server binding, so the proxy and the
                // session id must be set before GetSTran or DeleteSTran can reach the server.
                table.SessionId = m_nSessionId;
                DataTable dataTable;
                table.GetSTran(out dataTable);
                // The record range is passed to DeleteSTran only when the table holds at least one
                // row. With an empty table nothing is sent; e.g. a range 1..100 on an empty table
                // does nothing.
                if (dataTable.Rows.Count > 0)
                {
                    table.DeleteSTran(nStartNo, nEndNo);
                }
            }
            catch (Exception excep)
            {
                //ログイベント
                m_EventLog.LogException(excep);
            }
        }
        #endregion 販売ターミナル


        #region 商品DB
        /// <summary>
        /// 商品データの削除
        /// </summary>
        /// <param name="nStartNo">削除開始のレコード番号</param>
        /// <param name="nEndNo">削除終了のレコード番号</param>
        public void DeleteProdData(int nStartNo, int nEndNo)
        {
            // Same steps as DeleteSTransData, applied to the CatCut product table. The product
            // database is loaded for the open definition's id, so m_DbDef must be set; otherwise
            // the exception is only logged.
            try
            {
                SlpDbTable table = GetProdTable(SlpProdTableId.CatCut);
                LoadProdDb(m_DbDef.m_nId, "", "");

                //テーブルのインスタンス
                table.slpDbServer = m_DbServer;
                // The table built by GetProdTable is unbound, so it needs the proxy and session id
                // before GetProd and DeleteProd talk to the server.
                table.SessionId = m_nSessionId;

                DataTable dataTable;
                table.GetProd(out dataTable);
                // Deletion is requested only when the product table has at least one row; the
                // range itself is not checked here.
                if (dataTable.Rows.Count > 0)
                {
                    table.DeleteProd(nStartNo, nEndNo);
                }
            }
            catch (Exception excep)
            {
                //ログイベント
                m_EventLog.LogException(excep);
            }
        }
        #endregion 商品DB


        /// <summary>
        /// Moves every row of the table at position 138 of m_aTables into the sales transaction
        /// table. Each row is copied into a new transaction row and then marked deleted, after
        /// which both tables are written back. It returns without doing anything when no tables are
        /// loaded, the entry is null, or reading it does not give OK.
        /// </summary>
        public void ConvertSTrans()
        {
            if (m_aTables == null)
            {
                return;
            }

            // The entry is taken by fixed position and cast, so it must be an SlpDbTable or null.
            SlpDbTable slpDbTable = (SlpDbTable)m_aTables[138];

            if (slpDbTable == null)
            {
                return;
            }
            DataTable sTranMgmtTable;
            SlpErrCode slpErrCode = slpDbTable.Get(out sTranMgmtTable);

            // A null table or any code other than OK stops the move before anything is changed.
            if (sTranMgmtTable == null || slpErrCode != SlpErrCode.OK)
            {
                return;
            }
            // When the source table is empty no transaction database is loaded and nothing is
            // written.
            if (sTranMgmtTable.Rows.Count > 0)
            {
                SlpDbTable sTranTable = GetSTranTable(SlpSTranTableId.SalesTransactionData);

                // The transaction database is loaded before its table is read, so that the new
                // rows are appended to the current contents returned by GetSTran.
                LoadSTranDb(0, "", "");

                sTranTable.slpDbServer = m_DbServer;
                sTranTable.SessionId = m_nSessionId;

                DataTable dataTable;
                sTranTable.GetSTran(out dataTable);

                foreach (DataRow r in sTranMgmtTable.Rows)
                {
                    // NewRow gives a row with the destination schema. CopyRowValues fills it from
                    // the source row before it is added, so the two tables must have compatible
                    // columns.
                    DataRow newRow = dataTable.NewRow();
                    slpDbTable.CopyRowValues(newRow, r);
                    dataTable.Rows.Add(newRow);

                    // Delete marks a row read from the database as Deleted without taking it out
                    // of the collection, which lets the loop keep going; the removal reaches the
                    // database only with the Update call below.
                    r.Delete();
                }
                // The copies are written first and the deletions second. If the second write
                // fails, the rows exist in both tables rather than in neither.
                sTranTable.UpdateTrans(dataTable);

                slpDbTable.Update(sTranMgmtTable);

            }
        }

        /// <summary>
        /// These four checks forward to the setup server without a try block, so a lost connection
        /// reaches the caller as a raw exception rather than through HandleException.
        /// </summary>
        public bool IsLogoSizeTooLarge()
        {
            return m_SetupServer.IsLogoSizeTooLarge();
        }
        public bool IsImageSizeTooLargeSr2000() 
        {
            return m_SetupServer.IsImageSizeTooLargeSr2000();
        }
        public bool IsImageSizeTooLargeUni7()
        {
            return m_SetupServer.IsImageSizeTooLargeUni7();
        }
        public bool IsLogoBad()
        {
            return m_SetupServer.IsLogoBad();
        }

        /// <summary>
        /// Wraps a non-empty site name in square brackets, e.g. "Shop1" becomes "[Shop1]"; an empty
        /// name comes back as "". The server is asked twice in either case, once for the test and
        /// once for the value.
        /// </summary>
        public string GetSiteName()
        {
            if (m_SetupServer.GetSiteName() != "")
                return "[" + m_SetupServer.GetSiteName() + "]";
            return m_SetupServer.GetSiteName();
        }

        /// <summary>
        /// Builds one log row per modified PLU number for an import log. Each row holds the file
        /// name, the database name, then PLU number, price, sales mode, shelf life and first
        /// description line, or five empty strings when the number is not in the summary. The
        /// summary is fetched again from the server first, so lookups see the data after the
        /// import.
        /// </summary>
        public ArrayList GetLogData(ArrayList aModifiedRecords, string sDbName, string sFileName)
        {
            m_DbServer.GetPluSummary(m_nSessionId, out m_aPluSummary);
            ArrayList resultArray = new ArrayList();
            // Each element must be a boxed long; any other element type makes the foreach cast
            // throw.
            foreach (long lPluNo in aModifiedRecords)
            {
                ArrayList aItemRow = new ArrayList();
                aItemRow.Add(sFileName);
                aItemRow.Add(sDbName);

                // Binary search in the summary just fetched; null when the number is absent or the
                // summary is empty.
                PluSummary plu = GetPluSummary(lPluNo);
                if (plu != null)
                {
                    // Plu only.
                    aItemRow.Add(plu.m_nPluNo.ToString());
                    aItemRow.Add(plu.m_nPrice.ToString());
                    aItemRow.Add(plu.m_nSalesMode.ToString());
                    aItemRow.Add(plu.m_nShelfLife.ToString());
                    aItemRow.Add(plu.m_sDescLine1);
                }
                else
                {
                    // The padding keeps every row at seven columns, e.g. an unknown PLU 42 gives
                    // [file, db, "", "", "", "", ""], so the log columns stay aligned.
                    aItemRow.Add("");
                    aItemRow.Add("");
                    aItemRow.Add("");
                    aItemRow.Add("");
                    aItemRow.Add("");
                }
                resultArray.Add(aItemRow);
            }

            return resultArray;
        }

        /// <summary>
        /// Item counterpart of GetLogData. Rows hold the file name, the database name, then item
        /// number, item code and item name, or three empty strings for numbers missing from the
        /// freshly loaded item summary.
        /// </summary>
        public ArrayList GetItemLogData(ArrayList aModifiedRecords, string sDbName, string sFileName)
        {
            m_DbServer.GetIzItemSummary(m_nSessionId, out m_aIzItemSummary);
            ArrayList resultArray = new ArrayList();
            foreach (long lPluNo in aModifiedRecords)
            {
                ArrayList aItemRow = new ArrayList();
                aItemRow.Add(sFileName);
                aItemRow.Add(sDbName);

                // Looked up by the number from the modified list; null when the item summary has
                // no such entry.
                IzItemSummary izitem = GetIzItemSummary(lPluNo);
                if (izitem != null)
                {
                    // IzItem only.
                    aItemRow.Add(izitem.m_nItemNo.ToString());
                    aItemRow.Add(izitem.m_sItemCode.ToString());
                    aItemRow.Add(izitem.m_sItemName.ToString());
                }
                else
                {
                    // Keeps each row at five columns when the item is not found.
                    aItemRow.Add("");
                    aItemRow.Add("");
                    aItemRow.Add("");
                }
                resultArray.Add(aItemRow);
            }

            return resultArray;
        }

        /// <summary>
        /// Only stored here; the proxy is created or dropped on the next initialize call.
        /// </summary>
        public bool EnableDbSupport
        {
            get { return m_bUseDb; }
            set { m_bUseDb = value; }
        }

        public bool bIsDbOpen
        {
            get { return m_bIsDbOpen; }
        }

        /// <summary>
        /// File-based mode allows switching only when connected to localhost, department mode
        /// always allows it, and single-database mode, no settings (slpDbModeNone) and any other
        /// mode do not.
        /// </summary>
        public bool AllowChangeDb
        {
            get
            {
                switch (DbMode)
                {
                    case SlpDbMode.slpDbModeFileBased:
                        return IsLocalHost;

                    case SlpDbMode.slpDbModeDepartment:
                        return true;

                    default:
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// Exact, case-sensitive text comparison; "LOCALHOST" or an IP address is treated as a
        /// remote server.
        /// </summary>
        public bool IsLocalHost
        {
            get { return (m_sServerHost == "localhost"); }
        }

        /// <summary>
        /// Reports slpDbModeNone until database settings have been received from InitializeDb or
        /// ServerSideLogin.
        /// </summary>
        public SlpDbMode DbMode
        {
            get
            {
                if (m_dbSettings != null)
                {
                    return m_dbSettings.m_nMode;
                }
                else
                {
                    return SlpDbMode.slpDbModeNone;
                }
            }
        }

        /// <summary>
        /// Display name of the open database, followed by a space and the bracketed site name.
        /// Single mode uses the file name of the definition, department mode the definition name,
        /// and file-based mode the file name of m_sLastDb. E.g. department "Meat" with site "Shop1"
        /// gives "Meat [Shop1]"; without settings only " [Shop1]" remains.
        /// </summary>
        public string GetDBName
        {
            get
            {
                string sDbName = "";

                if (m_dbSettings != null)
                {
                    // Single mode reads m_DbDef, so a database must have been opened in that mode.
                    if (m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                    {
                        sDbName = Path.GetFileName(m_DbDef.m_sDbName);
                    }

                    if (m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    {
                        sDbName = m_DbDef.m_sName;
                    }

                    // File-based mode also needs a non-null definition list before the last file
                    // name is used.
                    if (m_dbSettings.m_nMode == SlpDbMode.slpDbModeFileBased && m_dbSettings.m_aDbDefs != null)
                    {
                        sDbName = Path.GetFileName(m_sLastDb);
                    }
                }

                sDbName += " " + GetSiteName();

                return sDbName;
            }
        }

        /// <summary>
        /// Lazily fetched PLU summary. A failed fetch is logged and replaced by an empty list, so
        /// later lookups return null and do not retry until null is assigned. Only a socket failure
        /// escapes, as SlpServerLostException from HandleException.
        /// </summary>
        public ArrayList PluSummary
        {
            get 
            {
                if(m_aPluSummary==null)
                {
                    try
                    {
                        m_DbServer.GetPluSummary(m_nSessionId, out m_aPluSummary);
                    }
                    catch (System.Exception e)
                    {
                        HandleException(e);
                        m_aPluSummary = new ArrayList();
                    }
                }
                return m_aPluSummary;
            }
            // Only null may be assigned, which drops the cache so the next read fetches again; any
            // other value throws.
            set 
            {
                if (value == null)
                    m_aPluSummary = null;
                else
                	throw(new Exception("Only permitted value for setting to SlpClient.PluDataRows is null"));  
            }
        }

        /// <summary>
        /// Same lazy load and reset rules as PluSummary, applied to the item summaries.
        /// </summary>
        public ArrayList IzItemSummary
        {
            get
            {
                if (m_aIzItemSummary == null)
                {
                    try
                    {
                        m_DbServer.GetIzItemSummary(m_nSessionId, out m_aIzItemSummary);
                    }
                    catch (System.Exception e)
                    {
                        HandleException(e);
                        m_aIzItemSummary = new ArrayList();
                    }
                }
                return m_aIzItemSummary;
            }
            set
            {
                if (value == null)
                    m_aIzItemSummary = null;
                else
                    throw (new Exception("Only permitted value for setting to SlpClient.ItemDataRows is null"));
            }
        }

        /// <summary>
        /// Overload for callers that do not need the index; the out value is discarded.
        /// </summary>
        public PluSummary GetPluSummary(long nPluNo)
        {
            int nIdx;
            return GetPluSummary(nPluNo, out nIdx);
        }

        public IzItemSummary GetIzItemSummary(long nItemNo)
        {
            int nIdx;
            return GetIzItemSummary(nItemNo, out nIdx);
        }

        /// <summary>
        /// Binary-searches the item summary with IzItemSummaryComparer, which has to compare a
        /// summary entry with the long number. On a hit nIdx is the entry's position; on a miss it
        /// is the insertion point and null is returned. For a null or empty list nIdx stays 0.
        /// </summary>
        public IzItemSummary GetIzItemSummary(long nItemNo, out int nIdx)
        {
            nIdx = 0;

            // Goes through the property, so the summary is fetched on first use.
            ArrayList aSummary = IzItemSummary;
            if (aSummary == null || aSummary.Count == 0) return null;

            IzItemSummaryComparer theComparer = new IzItemSummaryComparer();
            nIdx = aSummary.BinarySearch(nItemNo, theComparer);
            if (nIdx < 0)
            {
                // BinarySearch returns the bitwise complement of the insertion point when the
                // value is absent, and (n * -1) - 1 equals ~n. E.g. -3 becomes 2, the position
                // where the number would be inserted to keep the order.
                nIdx = (nIdx * -1) - 1;
                return null;
            }

            return (IzItemSummary)aSummary[nIdx];
        }

        /// <summary>
        /// PLU version of the same search with PluSummaryComparer; nIdx follows the same hit, miss
        /// and empty rules.
        /// </summary>
        public PluSummary GetPluSummary(long nPluNo, out int nIdx)
        {
            nIdx = 0;

            ArrayList aSummary = PluSummary;
            if (aSummary == null || aSummary.Count == 0) return null;

            PluSummaryComparer theComparer = new PluSummaryComparer();
            nIdx = aSummary.BinarySearch(nPluNo, theComparer);
            if (nIdx < 0)
            {
                // Converts the negative result to the insertion point, e.g. -1 becomes 0 for a
                // number below every entry.
                nIdx = (nIdx * -1) - 1;
                return null;
            }

            return (PluSummary)aSummary[nIdx];
        }

        /// <summary>
        /// Log name derived from the settings file: the text between the last backslash and the
        /// last dot, plus ".log.txt". E.g. "C:\Slp\Client.set" gives "Client.log.txt". Without a
        /// backslash, or when the last dot comes before it, "ClientLog.txt" is used; forward
        /// slashes are not recognised.
        /// </summary>
        public string GetLogFileName
        {
            get
            {
                int n = m_sSetupFile.LastIndexOf('\\');
                if (n >= 0)
                {
                    int n2 = m_sSetupFile.LastIndexOf('.');
                    if (n2 > n)
                    {
                        return m_sSetupFile.Substring(n + 1, n2 - (n + 1)) + ".log.txt";
                    }
                }
                return "ClientLog.txt";
            }
        }

        /// <summary>
        /// Reads or writes the client settings after CheckVersion(100), in a fixed field order that
        /// has to be the same for writing and reading. After the fields are handled it creates the
        /// shared event log if none exists, using the just-handled file name and keep days, and
        /// publishes it to SlpApp.theApp.
        /// </summary>
        public override void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);
            ar.SerializeString(ref m_sServerHost);
            ar.SerializeInt32(ref m_nServerPort);
            ar.SerializeBoolean(ref m_bIsRemoteServer);
            ar.SerializeBoolean(ref m_bUseDb);
            ar.SerializeString(ref m_sUserName);
            ar.SerializeString(ref m_sLastDb);
            ar.SerializeInt32(ref m_nLastDbIdx);
            ar.SerializeInt32(ref m_nEventLogKeepDays);
            // The log is created here, after m_nEventLogKeepDays has been read, so the loaded
            // keep-days value is used.
            if (m_EventLog == null)
            {
                m_EventLog = new SlpEventLog(GetLogFileName, m_nEventLogKeepDays);
                SlpApp.theApp.m_EventLog = m_EventLog;
            }
        }

        /// <summary>
        /// Central catch handler. It logs the exception when a log exists, turns a SocketException
        /// into SlpServerLostException so callers higher up can react to a lost server, and maps
        /// every other exception to InternalSoftError. Because of the rethrow, catch blocks that
        /// call it can themselves throw.
        /// </summary>
        public SlpErrCode HandleException(Exception theExcep)
        {
            if (m_EventLog != null)
            {
                m_EventLog.LogException(theExcep);
            }

            if (theExcep is SocketException)
            {
                throw new SlpServerLostException("Server connection lost");
            }
            else
            {
                return SlpErrCode.InternalSoftError;
            }
        }

        /// <summary>
        /// Remembers the file, loads the settings through the base Load and then sets up remoting.
        /// A load failure returns SetupLoadError without touching remoting; otherwise the result of
        /// InitializeRemoting is returned.
        /// </summary>
        public SlpErrCode LoadSetup(string sFileName)
        {
            m_sSetupFile = sFileName;
            if (!Load(sFileName))
            {
                return SlpErrCode.SetupLoadError;
            }

            SlpErrCode nErrCode = InitializeRemoting();
            return nErrCode;
        }

        public SlpErrCode WebFormInitialize(out bool bNeedLogin)
        {
            // Web start-up. It makes sure the log and server proxies exist and asks the setup
            // server whether a password is needed. When none is needed it logs in with an empty
            // name and password, refreshes the setup and opens the database. bNeedLogin stays true
            // when the server cannot be reached, and any exception is logged and reported as
            // ServerConnectError with m_sLastError set.
            m_sLastError = "";
            bNeedLogin = true;

            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_EventLog == null)
                {
                    m_EventLog = new SlpEventLog(GetLogFileName, m_nEventLogKeepDays);
                    SlpApp.theApp.m_EventLog = m_EventLog;
                }
                // Existing proxies are reused, so calling this more than once does not create new
                // server objects.
                if (m_SetupServer == null)
                {
                    m_SetupServer = new SetupServer();
                }
                // The database proxy follows m_bUseDb and is dropped when database support is off.
                if (m_bUseDb)
                {
                    if (m_DbServer == null)
                    {
                        m_DbServer = new SlpDbServer();
                    }
                }
                else
                {
                    m_DbServer = null;
                }
                if (m_ScaleServer == null)
                {
                    m_ScaleServer = new SlpScaleServer();
                }

                // A null answer is treated as a server that is not running and goes to the catch
                // block.
                SlpUserInfo userInfo = GetSetupUserInfo();
                if (userInfo == null)
                {
                    throw new Exception("Server not running");
                }
                bNeedLogin = userInfo.m_bNeedsPassword;
                if (bNeedLogin == false)
                {
                    // Password-less login with an empty user name; false is passed as the last
                    // flag, as UserLogin does when it writes the success message.
                    nErrCode = m_SetupServer.UserLogin("", "", out m_nSessionId, out m_UserSettings, false);
                    m_sUserName = "";
                                        
                    if (nErrCode == SlpErrCode.OK)
                    {
                        nErrCode = RefreshSetup();
                        
                        // The server work directory is only fetched when the server is on
                        // localhost.
                        if (IsLocalHost)
                        {
                            m_sServerWorkDirectory = m_SetupServer.GetServerWorkDirectory();
                        }
                        // The database is opened only when the setup refresh returned OK;
                        // otherwise the refresh code is returned.
                        if (nErrCode == SlpErrCode.OK)
                        {
                            nErrCode = InitializeDb();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_EventLog.LogException(e);
                m_sLastError = "Error connecting to server : " + e.Message;
                nErrCode = SlpErrCode.ServerConnectError;
            }

            return nErrCode;
        }

        bool IsOnServer
        {
            // True when SlpApp.theApp has a session list. ServerSideLogin and GetDb require it,
            // and WinFormPreLoginInitialize then reuses the application's log.
            get { return (SlpApp.theApp.theSessions != null); }
        }

        public SlpErrCode ServerSideLogin(string sUserName, SlpUser userSettings)
        {
            // Creates a session directly in SlpApp.theApp for a user name without a password
            // check, and only where IsOnServer holds; elsewhere it returns OperationNotAllowed. It
            // prepares the proxies, takes the database settings and setup from the application and
            // registers the session. When no user object is supplied, a new one is made and, in
            // department mode, given every database id, so that user may open any of them.
            SlpErrCode nErrCode = SlpErrCode.OK;

            if (!IsOnServer)
            {
                return SlpErrCode.OperationNotAllowed;
            }

            try
            {
                SlpUserInfo userInfo = null;
                nErrCode = WinFormPreLoginInitialize(out userInfo);
                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }

                // Taken from the application setup directly, since InitializeDb is not called on
                // this path.
                m_dbSettings = SlpApp.theApp.theSetup.m_dbSettings;

                bool bSetupUserObject = false;
                if (userSettings == null)
                {
                    userSettings = new SlpUser();
                    bSetupUserObject = true;
                }

                // The given name is written into the user object and overwrites any name it held.
                userSettings.m_sName = sUserName;
                // Create server session with provided userSettings object.
                m_nSessionId = SlpApp.theApp.AddSession(sUserName, userSettings, false);
                m_Setup = (SlpSetup)SlpApp.theApp.theSetup;
                m_UserSettings = userSettings;

                if (bSetupUserObject == true)
                {
                    // Only a user object created here gets the full list of database ids; a
                    // supplied object keeps its own list.
                    if (m_Setup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    {
                        foreach (SlpDbDef dbDef in m_Setup.m_dbSettings.m_aDbDefs)
                        {
                            userSettings.m_aDbIds.Add(dbDef.m_nId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (m_EventLog != null)
                {
                    m_EventLog.LogException(e);
                }
                nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }

        /// <summary>
        /// Prepares the server objects before a login. Needed for ServerSideLogin.
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public SlpErrCode WinFormPreLoginInitialize(out SlpUserInfo userInfo)
        {
            m_sLastError = "";
            SlpErrCode nErrCode = SlpErrCode.OK;
            userInfo = null;
            try
            {
                // Inside the server process the application's log is reused; otherwise a client
                // log is created once and published to the application.
                if (IsOnServer)
                {
                    m_EventLog = SlpApp.theApp.m_EventLog;
                }
                else if (m_EventLog == null)
                {
                    m_EventLog = new SlpEventLog(GetLogFileName, m_nEventLogKeepDays);
                    SlpApp.theApp.m_EventLog = m_EventLog;
                }
                if (m_SetupServer == null)
                {
                    m_SetupServer = new SetupServer();
                }
                // Same proxy rules as WebFormInitialize: reused when present, and the database
                // proxy follows m_bUseDb.
                if (m_bUseDb)
                {
                    if (m_DbServer == null)
                    {
                        m_DbServer = new SlpDbServer();
                    }
                }
                else
                {
                    m_DbServer = null;
                }
                if (m_ScaleServer == null)
                {
                    m_ScaleServer = new SlpScaleServer();
                }

                // The user info goes back to the caller, e.g. to decide whether a password prompt
                // is needed; null means the server did not answer and becomes ServerConnectError,
                // with userInfo left null.
                userInfo = GetSetupUserInfo();
                if (userInfo == null)
                {
                    throw new Exception("Server not running");
                }
            }
            catch (Exception e)
            {
                m_EventLog.LogException(e);
                m_sLastError = "Error connecting to server : " + e.Message;
                nErrCode = SlpErrCode.ServerConnectError;
            }

            return nErrCode;
        }

        public SlpErrCode UserLogin(string sUserName, string sPassword, bool bOK, bool bSetupUtil)
        {
            // Desktop login. On success it stores the user name, logs the login unless bOK is
            // true, refreshes the setup, creates the server event handler once, and opens the
            // database unless bSetupUtil is true. A refused login returns the server's code.
            // Exceptions are logged and become ServerConnectError.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                // The setup server fills the session id and the user's permissions on success.
                nErrCode = m_SetupServer.UserLogin(sUserName, sPassword, out m_nSessionId, out m_UserSettings, bOK);
                if (nErrCode == SlpErrCode.OK)
                {
                    m_sUserName = sUserName;
                    string sLogMes = string.Empty;
                    if ((nErrCode == SlpErrCode.OK) && (bOK == false))
                    {
                        sLogMes = "Successful login by user : " + m_sUserName;
                        m_EventLog.LogMessage(sLogMes);
                    }
                    else if (nErrCode != SlpErrCode.OK)
                    {
                        m_sLastError = "Unsuccessful login : Error = " + SlpUtils.GetErrorMessage(nErrCode);
                        m_EventLog.LogMessage(m_sLastError);
                        sLogMes = m_sLastError;
                    }

                    // The refresh replaces m_Setup and SlpApp.theApp.theSetup, which the steps
                    // below and the log-directory check read.
                    nErrCode = RefreshSetup();

                    // The work directory is only fetched for a localhost server.
                    if (IsLocalHost)
                    {
                        m_sServerWorkDirectory = m_SetupServer.GetServerWorkDirectory();
                    }
                    if (nErrCode == SlpErrCode.OK)
                    {
                        // The handler is created once per client and keeps the session id of the
                        // first login; later logins reuse it.
                        if (m_ClientEventHandler == null)
                        {
                            m_ClientEventHandler = new SlpServerEventHandler(m_SetupServer, m_nSessionId);
                        }

                        // Setup-utility logins skip opening the database; the refresh code is
                        // returned as it is.
                        if (bSetupUtil == false)
                        {
                            nErrCode = InitializeDb();
                        }

                    }

                    // The login message is written to the log again when the directory of the
                    // client log differs from the log directory in the refreshed setup; with bOK
                    // true that message is empty.
                    if (Path.GetDirectoryName(m_EventLog.m_sLogFileName) != SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir)
                    {
                        m_EventLog.LogMessage(sLogMes);
                    }
                }
            }
            catch (Exception e)
            {
                m_EventLog.LogException(e);
                m_sLastError = "Error connecting to server : " + e.Message;
                nErrCode = SlpErrCode.ServerConnectError;
            }
            return nErrCode;
        }

        public SlpErrCode UserLogin(string sUserName, string sPassword, bool bOK)
        {
            // Same sequence as the four-argument overload, but the database is always opened after
            // a successful refresh.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                string sLogMes = string.Empty;
                nErrCode = m_SetupServer.UserLogin(
                        sUserName,
                        sPassword,
                        out m_nSessionId,
                        out m_UserSettings,
                        bOK);

                if (nErrCode == SlpErrCode.OK)
                {
                    m_sUserName = sUserName;
                    if ((nErrCode == SlpErrCode.OK) && (bOK == false))
                    {
                        sLogMes = "Successful login by user : " + m_sUserName;
                        m_EventLog.LogMessage(sLogMes);
                    }
                    else if (nErrCode != SlpErrCode.OK)
                    {
                        m_sLastError = "Unsuccessful login : Error = " + SlpUtils.GetErrorMessage(nErrCode);
                        m_EventLog.LogMessage(m_sLastError);
                        sLogMes = m_sLastError;
                    }

                    // Replaces m_Setup and the application-wide setup before the event handler and
                    // database steps.
                    nErrCode = RefreshSetup();

                    if (IsLocalHost)
                    {
                        m_sServerWorkDirectory = m_SetupServer.GetServerWorkDirectory();
                    }
                    if (nErrCode == SlpErrCode.OK)
                    {
                        if (m_ClientEventHandler == null)
                        {
                            m_ClientEventHandler = new SlpServerEventHandler(m_SetupServer, m_nSessionId);
                        }

                        // Runs only when the refresh returned OK, and its code becomes the result.
                        nErrCode = InitializeDb();

                    }
                    // Same second log write as the other overload, depending on where the client
                    // log lives compared with the configured log directory.
                    if (Path.GetDirectoryName(m_EventLog.m_sLogFileName) != SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir)
                    {
                        m_EventLog.LogMessage(sLogMes);
                    }
                }
            }
            catch (Exception e)
            {
                m_EventLog.LogException(e);
                m_sLastError = "Error connecting to server : " + e.Message;
                nErrCode = SlpErrCode.ServerConnectError;
            }
            return nErrCode;
        }

        public SlpUserInfo GetSetupUserInfo()
        {
            // Forwarded without a try block; the initialize methods catch any exception and treat
            // a null result as a server that is not running.
            return m_SetupServer.GetSetupUserInfo();
        }

        public SlpErrCode InitializeRemoting()
        {
            m_sLastError = "";

            if (!m_bIsRemoteServer)
            {
                if (SlpApp.theApp.StartStandalone())
                {
                    return SlpErrCode.OK;
                }
                else
                {
                    return SlpErrCode.SetupLoadError;
                }
            }

            // In standalone mode the method returns before this point, so no log is created there.
            if (m_EventLog == null)
            {
                m_EventLog = new SlpEventLog(GetLogFileName, m_nEventLogKeepDays);
            }

            try
            {
                // The server formatter sink handles calls coming in on this channel;
                // TypeFilterLevel.Low limits deserialization to the basic remoting types.
                BinaryServerFormatterSinkProvider BinarySinkProvider = new BinaryServerFormatterSinkProvider();
                BinarySinkProvider.TypeFilterLevel = TypeFilterLevel.Low;

                IDictionary properties = new Hashtable();
                // Port 0 lets the system choose the listening port, and rejectRemoteRequests false
                // accepts connections from other machines as well as this one.
                properties["port"] = 0;
                properties["rejectRemoteRequests"] = false;
                properties["name"] = "SlpTcp";

                TcpChannel channel = new TcpChannel(properties, null, BinarySinkProvider);
                // IsWellKnownClientType returns null until the type is registered, so this block
                // runs once per process even if the method is called again.
                if (RemotingConfiguration.IsWellKnownClientType(typeof(SetupServer)) == null)
                {
                    ChannelServices.RegisterChannel(channel);
                    m_EventLog.LogMessage(string.Format("Client side Runtime version: {0} {1}", SlpApp.theApp.sSoftName, "Version 2.65d"));

                    string sUrlPrefix = "tcp://" + m_sServerHost + ":" + m_nServerPort.ToString() + "/";
                    RemotingConfiguration.RegisterWellKnownClientType(typeof(SetupServer), sUrlPrefix + "SlpSetupServerEndpoint");
                    RemotingConfiguration.RegisterWellKnownClientType(typeof(SlpDbServer), sUrlPrefix + "SlpDbServerEndpoint");
                    RemotingConfiguration.RegisterWellKnownClientType(typeof(SlpScaleServer), sUrlPrefix + "SlpScaleServerEndpoint");
                }
            }
            catch (Exception e)
            {
                m_EventLog.LogException(e);
                m_sLastError = "Error initializing remoting : " + e.Message;
                return SlpErrCode.ServerConnectError;
            }

            return SlpErrCode.OK;
        }

        public SlpErrCode InitializeDb()
        {
            // Opens the user's database. It reads the last database index stored under the user's
            // name, fetches the database settings without locking them, checks the index against
            // the user's allowed databases in department mode, and calls OpenDb with m_sLastDb and
            // that index. With database support off it returns OK without doing anything;
            // exceptions are logged and become DbOpenError.
            m_sLastError = "";
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (nErrCode == SlpErrCode.OK)
                {
                    if (m_bUseDb)
                    {
                        bool bTest = false;
                        // The user name is the property key; a null value means no stored index.
                        string sLastDbIdx = GetUserProperty(m_sUserName);

                        if (sLastDbIdx == null)
                        {
                            m_nLastDbIdx = -1;
                        }
                        else
                        {
                            // A value that String2Int cannot convert also falls back to -1.
                            m_nLastDbIdx = SlpConvert.String2Int(sLastDbIdx, 0, out bTest);
                            if (!bTest)
                            {
                                m_nLastDbIdx = -1;
                            }
                        }

                        object dbDefs;
                        // false reads the settings without taking the setup lock; an error code
                        // ends the method before m_dbSettings changes.
                        nErrCode = GetSetupObject(SlpSetupType.dbSettings, false, out dbDefs);
                        if (nErrCode != SlpErrCode.OK)
                        {
                            return nErrCode;
                        }
                        m_dbSettings = (SlpDbSettings)dbDefs;
                        // Check that the last database is still allowed
                        if ((m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment) && (m_UserSettings != null))
                        {
                            if (m_nLastDbIdx >= 0)
                            {
                                if (m_UserSettings.m_aDbIds.Count == 1)
                                {
                                    // The allowed-id list holds boxed ints, hence the cast.
                                    m_nLastDbIdx = (int)m_UserSettings.m_aDbIds[0];
                                }
                                else if (!m_UserSettings.IsDbAllowed(m_nLastDbIdx))
                                {
                                    m_nLastDbIdx = -1;
                                }
                            }
                        }

                        // In file-based mode the index is ignored and the remembered file is
                        // opened; an empty m_sLastDb gives InvalidParameter.
                        nErrCode = OpenDb(m_sLastDb, m_nLastDbIdx);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
                m_sLastError = "Error opening database : " + e.Message;
                nErrCode = SlpErrCode.DbOpenError;
            }
            return nErrCode;
        }

        public SlpErrCode Shutdown()
        {
            // Ends the session. It removes the event handler, closes the database and logs out
            // when a session exists, writes the logout message, resets the session id to -1 and,
            // in standalone mode, stops the application's server. Errors become InternalSoftError
            // with m_sLastError set.
            m_sLastError = "";
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_ClientEventHandler != null)
                {
                    m_ClientEventHandler.RemoveEvent();
                }

                // The database is closed before logout, because CloseDb needs the session that
                // UserLogout ends.
                if (m_nSessionId >= 0)
                {
                    CloseDb();
                    m_SetupServer.UserLogout(m_nSessionId);
                }

                // The logout message is written even when no session was open.
                string sLogMes = "Successful logout by user : " + m_sUserName;
                m_EventLog.LogMessage(sLogMes);
                m_nSessionId = -1;

                if (!m_bIsRemoteServer)
                {
                    SlpApp.theApp.Stop();
                }
            }
            catch (Exception e)
            {
                if (m_EventLog != null)
                {
                    m_EventLog.LogException(e);
                }
                nErrCode = SlpErrCode.InternalSoftError;
                m_sLastError = "Error ending server session : " + e.Message;
            }
            return nErrCode;
        }

        /// <summary>
        /// Writes the settings back to the file they were loaded from; before LoadSetup that path
        /// is "".
        /// </summary>
        public bool Save()
        {
            return Save(m_sSetupFile);
        }

        /// <summary>
        /// Points m_Setup back at the application's setup object; a failure is mapped by
        /// HandleException.
        /// </summary>
        public SlpErrCode ResetSetup()
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                m_Setup = (SlpSetup)SlpApp.theApp.theSetup;
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        #region 販売ターミナル.オーバーライド
        /// <summary>
        /// Narrows a record range to what the user may use, but only for the PLU table and only
        /// when a user object exists; for any other table, or without a user, the range is left
        /// unchanged.
        /// </summary>
        void GetNextPermittedRecRange(SlpUser user, SlpDbTable clientTable, ref long nStartRecNo, ref long nEndRecNo)
        {
            if (user != null && clientTable.m_nTableIdx == (int)SlpDataTableId.PLU)
            {
                user.GetNextPermittedRecRange(ref nStartRecNo, ref nEndRecNo);
            }
        }
        #endregion

        #region 販売ターミナル.オーバーライド
        /// <summary>
        /// Uses the logged-in user's settings for the table check above.
        /// </summary>
        public void GetNextPermittedRecRange(SlpDbTable clientTable, ref long nStartRecNo, ref long nEndRecNo)
        {
            GetNextPermittedRecRange(m_UserSettings, clientTable, ref nStartRecNo, ref nEndRecNo);
        }

        #region 商品DB
        /// <summary>
        /// PLU range narrowing without a table check; the range is left unchanged when no user is
        /// set.
        /// </summary>
        public void GetNextPermittedPluRecRange(ref long nStartRecNo, ref long nEndRecNo)
        {
            if (m_UserSettings != null)
            {
                m_UserSettings.GetNextPermittedRecRange(ref nStartRecNo, ref nEndRecNo);
            }
        }
        #endregion 商品DB
        #endregion

        #region 商品DB
        /// <summary>
        /// Item version of the range narrowing; it uses the user's item rule and also leaves the
        /// range unchanged without a user.
        /// </summary>
        public void GetNextPermittedItemRecRange(ref long nStartRecNo, ref long nEndRecNo)
        {
            if (m_UserSettings != null)
            {
                m_UserSettings.GetNextPermittedRecRangeItem(ref nStartRecNo, ref nEndRecNo);
            }
        }
        #endregion 商品DB

        /// <summary>
        /// Asks the server for an unused record number in the table. It returns -1 when there is no
        /// database proxy or the call fails with a non-socket error.
        /// </summary>
        public long GetUnusedRecordNo(SlpDataTableId nTableId)
        {
            try
            {
                if (m_DbServer == null)
                {
                    return -1;
                }
                return m_DbServer.GetUnusedRecordNo(m_nSessionId, nTableId);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            return -1;
        }

        /// <summary>
        /// Same as GetUnusedRecordNo, but the search starts at nStartRec; -1 on the same
        /// conditions.
        /// </summary>
        public long GetNextUnusedRecordNo(SlpDataTableId nTableId, long nStartRec)
        {
            try
            {
                if (m_DbServer == null)
                {
                    return -1;
                }
                return m_DbServer.GetNextUnusedRecordNo(m_nSessionId, nTableId, nStartRec);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            return -1;
        }

        #region 商品DB
        /// <summary>
        /// Without user settings everything is permitted; the department number is cast to int
        /// before the check.
        /// </summary>
        public bool IsPermittedByProfile(long nRecNo, long nDeptNo)
        {
            return m_UserSettings == null ? true : m_UserSettings.IsPermittedByProfile(nRecNo, (int)nDeptNo);
        }
        #endregion 商品DB

        #region 商品DB
        public bool IsPermittedByProfileItem(long nRecNo, long nDeptNo)
        {
            // Item version of the profile check, with the same allow-all rule when no user is set.
            return m_UserSettings == null ? true : m_UserSettings.IsPermittedByProfileItem(nRecNo, (int)nDeptNo);
        }
        #endregion 商品DB

        /// <summary>
        /// Tells the database server that schedules have changed; it is skipped without a database
        /// proxy, and errors are only logged.
        /// </summary>
        public void OnModifiedSchedules()
        {
            try
            {
                if (m_DbServer == null)
                {
                    return;
                }
                m_DbServer.OnModifiedSchedules(m_nSessionId);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public SlpErrCode BackupDb(int nDbId)
        {
            // Returns InternalSoftError when database support is off, otherwise the server's
            // backup result.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_DbServer == null)
                {
                    return SlpErrCode.InternalSoftError;
                }
                nErrCode = m_DbServer.BackupDb(m_nSessionId, nDbId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode BackupCurrencyConvertDb(int nDbId)
        {
            // Same guard as BackupDb, for the server's currency-convert backup.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_DbServer == null)
                {
                    return SlpErrCode.InternalSoftError;
                }
                nErrCode = m_DbServer.BackupCurrencyConvertDb(m_nSessionId, nDbId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode RestoreDb(int nDbId, string sFileName, string sUserName, string sPassword)
        {
            // Restores a database on the server and, on success, replaces the files in that
            // database's image folder with the image backup that belongs to the chosen backup
            // file. The backup folder name comes from the backup file name and the target folder
            // from the database definition. Every file in the target is deleted, and the backup
            // folder is copied in when it exists. With m_bIsSilkVersion set, the folder prefixes
            // have "Net4" replaced by "880Auto".
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_DbServer == null)
                {
                    return SlpErrCode.InternalSoftError;
                }
                nErrCode = m_DbServer.RestoreDb(m_nSessionId, nDbId, sFileName, sUserName, sPassword);
                if (nErrCode == SlpErrCode.OK)
                {
                    // Net4画像データベースのメンテナンス
                    string DbNo = String.Empty;
                    string DbDate = String.Empty;
                    string backupDir = String.Empty;
                    string filename = Path.GetFileNameWithoutExtension(sFileName);
                    // Looks for a name of the form <db>SqlBackup<8 characters>. "SqlBackup" is 9
                    // characters and the suffix 8, so the marker needs 17 characters from its
                    // start to the end of the name and may not begin the name.
                    int leng = filename.LastIndexOf("SqlBackup");
                    string imgDir = SlpApp.theApp.m_sNet4ImageDirNamePrefix;
                    string imgSqlDir = SlpApp.theApp.m_sNet4ImageSqlDirNamePrefix;
                    if (SlpApp.theApp.m_bIsSilkVersion)
                    {
                        imgDir = imgDir.Replace("Net4", "880Auto");
                        imgSqlDir = imgSqlDir.Replace("Net4", "880Auto");
                    }

                    if ((0 < leng) && ((leng + 9 + 8) <= filename.Length))
                    {
                        // E.g. "Store1SqlBackup12345678" gives DbNo "Store1", DbDate "12345678"
                        // from the last 8 characters, and the folder <SQL image
                        // prefix>Store1Backup12345678 beside the backup file.
                        DbNo = filename.Substring(0, leng);
                        DbDate = filename.Substring(filename.Length - 8, 8);
                        backupDir = Path.Combine(Path.GetDirectoryName(sFileName), imgSqlDir + DbNo + "Backup" + DbDate);
                    }
                    else
                    {
                        // Otherwise it looks for <db>Backup<8 characters> ("Backup" is 6
                        // characters) and uses the plain image prefix. E.g. "Store1Backup12345678"
                        // gives <image prefix>Store1Backup12345678; here DbDate is taken right
                        // after the marker.
                        leng = filename.LastIndexOf("Backup");
                        if ((0 < leng) && ((leng + 6 + 8) <= filename.Length))
                        {
                            DbNo = filename.Substring(0, leng);
                            DbDate = filename.Substring(leng + 6, 8);
                            backupDir = Path.Combine(Path.GetDirectoryName(sFileName), imgDir + DbNo + "Backup" + DbDate);
                        }
                        else
                        {
                            // With neither marker the whole name is used, e.g. "Store1" gives
                            // <image prefix>Store1. The extension was already removed, so a name
                            // such as "a.b" loses ".b" here.
                            DbNo = Path.GetFileNameWithoutExtension(filename);
                            backupDir = Path.Combine(Path.GetDirectoryName(sFileName), imgDir + DbNo);
                        }
                    }

                    // 現在のデータベースフォルダー名を取得
                    string Net4ImageSqlDir = String.Empty;
                    SlpDbDef dbDef = null;
                    // The definition comes from the application setup: the single definition in
                    // single-database mode, or the one with nDbId in department mode.
                    if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                    {
                        dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
                    }
                    else if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    {
                        dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetDbDef(nDbId);
                    }
                    // Jet databases keep images in a folder beside the database file; other
                    // engines use a folder under the application work directory with the SQL image
                    // prefix. E.g. Jet file "D:\Db\Store1.mdb" gives D:\Db\<image prefix>Store1.
                    if (dbDef.m_nDbEngine == SlpDbEngine.Jet)
                    {
                        Net4ImageSqlDir = Path.Combine(Path.GetDirectoryName(dbDef.m_sDbName), imgDir + Path.GetFileNameWithoutExtension(dbDef.m_sDbName));
                    }
                    else
                    {
                        Net4ImageSqlDir = Path.Combine(SlpApp.theApp.m_sWorkDirectory, imgSqlDir + Path.GetFileNameWithoutExtension(dbDef.m_sDbName));
                    }

                    // 現在のフォルダーのファイルを削除
                    string[] files;
                    // All files in the current folder are removed before the copy, so no images of
                    // the replaced database remain. A missing folder makes GetFiles throw, and the
                    // method then returns an error code although the database restore has already
                    // succeeded.
                    files = Directory.GetFiles(Net4ImageSqlDir);
                    foreach (string file in files)
                    {
                        SlpUtils.DeleteFile(file);
                    }

                    // backupをコピー
                    if (!String.IsNullOrEmpty(backupDir))
                    {
                        // Copied only when the derived backup folder exists; CopyDirectory with
                        // overwrite true replaces files of the same name.
                        if (Directory.Exists(backupDir))
                        {
                            Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(backupDir, Net4ImageSqlDir, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode RestoreUni8Db(int nDbId, string sFileName, string sUserName, string sPassword)
        {
            // Same restore and image-folder replacement as RestoreDb, with the Uni8 prefixes,
            // which m_bIsSilkVersion rewrites from "Uni8" to "880Auto".
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_DbServer == null)
                {
                    return SlpErrCode.InternalSoftError;
                }
                nErrCode = m_DbServer.RestoreDb(m_nSessionId, nDbId, sFileName, sUserName, sPassword);
                if (nErrCode == SlpErrCode.OK)
                {
                    // Uni8画像データベースのメンテナンス
                    string DbNo = String.Empty;
                    string DbDate = String.Empty;
                    string backupDir = String.Empty;
                    string filename = Path.GetFileNameWithoutExtension(sFileName);
                    // Same name parsing as RestoreDb: the "SqlBackup" marker with an 8-character
                    // suffix first, then "Backup", then the bare name.
                    int leng = filename.LastIndexOf("SqlBackup");
                    string imgDir = SlpApp.theApp.m_sUni8ImageDirNamePrefix;
                    string imgSqlDir = SlpApp.theApp.m_sUni8ImageSqlDirNamePrefix;
                    if (SlpApp.theApp.m_bIsSilkVersion)
                    {
                        imgDir = imgDir.Replace("Uni8", "880Auto");
                        imgSqlDir = imgSqlDir.Replace("Uni8", "880Auto");
                    }

                    if ((0 < leng) && ((leng + 9 + 8) <= filename.Length))
                    {
                        DbNo = filename.Substring(0, leng);
                        DbDate = filename.Substring(filename.Length - 8, 8);
                        backupDir = Path.Combine(Path.GetDirectoryName(sFileName), imgSqlDir + DbNo + "Backup" + DbDate);
                    }
                    else
                    {
                        leng = filename.LastIndexOf("Backup");
                        if ((0 < leng) && ((leng + 6 + 8) <= filename.Length))
                        {
                            DbNo = filename.Substring(0, leng);
                            DbDate = filename.Substring(leng + 6, 8);
                            backupDir = Path.Combine(Path.GetDirectoryName(sFileName), imgDir + DbNo + "Backup" + DbDate);
                        }
                        else
                        {
                            DbNo = Path.GetFileNameWithoutExtension(filename);
                            backupDir = Path.Combine(Path.GetDirectoryName(sFileName), imgDir + DbNo);
                        }
                    }

                    // 現在のデータベースフォルダー名を取得
                    string ImageSqlDir = String.Empty;
                    SlpDbDef dbDef = null;
                    if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                    {
                        dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
                    }
                    else if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    {
                        dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetDbDef(nDbId);
                    }
                    // Jet databases use a folder beside the database file, other engines one under
                    // the work directory.
                    if (dbDef.m_nDbEngine == SlpDbEngine.Jet)
                    {
                        ImageSqlDir = Path.Combine(Path.GetDirectoryName(dbDef.m_sDbName), imgDir + Path.GetFileNameWithoutExtension(dbDef.m_sDbName));
                    }
                    else
                    {
                        ImageSqlDir = Path.Combine(SlpApp.theApp.m_sWorkDirectory, imgSqlDir + Path.GetFileNameWithoutExtension(dbDef.m_sDbName));
                    }

                    // 現在のフォルダーのファイルを削除
                    string[] files;
                    // The current Uni8 image files are removed before the backup is copied in; a
                    // missing folder throws and ends the method with an error code.
                    files = Directory.GetFiles(ImageSqlDir);
                    foreach (string file in files)
                    {
                        SlpUtils.DeleteFile(file);
                    }

                    // backupをコピー
                    if (!String.IsNullOrEmpty(backupDir))
                    {
                        if (Directory.Exists(backupDir))
                        {
                            Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(backupDir, ImageSqlDir, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode RestoreUni10Db(int nDbId, string sFileName, string sUserName, string sPassword)
        {
            // Same restore and image-folder replacement as RestoreDb, with the Uni10 prefixes,
            // which m_bIsSilkVersion rewrites from "Uni10" to "880Auto".
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_DbServer == null)
                {
                    return SlpErrCode.InternalSoftError;
                }
                nErrCode = m_DbServer.RestoreDb(m_nSessionId, nDbId, sFileName, sUserName, sPassword);
                if (nErrCode == SlpErrCode.OK)
                {
                    // Uni10画像データベースのメンテナンス
                    string DbNo = String.Empty;
                    string DbDate = String.Empty;
                    string backupDir = String.Empty;
                    string filename = Path.GetFileNameWithoutExtension(sFileName);
                    // Parses the backup file name with the same marker rules as the other restore
                    // methods.
                    int leng = filename.LastIndexOf("SqlBackup");
                    string imgDir = SlpApp.theApp.m_sUni10ImageDirNamePrefix;
                    string imgSqlDir = SlpApp.theApp.m_sUni10ImageSqlDirNamePrefix;
                    if (SlpApp.theApp.m_bIsSilkVersion)
                    {
                        imgDir = imgDir.Replace("Uni10", "880Auto");
                        imgSqlDir = imgSqlDir.Replace("Uni10", "880Auto");
                    }

                    if ((0 < leng) && ((leng + 9 + 8) <= filename.Length))
                    {
                        DbNo = filename.Substring(0, leng);
                        DbDate = filename.Substring(filename.Length - 8, 8);
                        backupDir = Path.Combine(Path.GetDirectoryName(sFileName), imgSqlDir + DbNo + "Backup" + DbDate);
                    }
                    else
                    {
                        leng = filename.LastIndexOf("Backup");
                        if ((0 < leng) && ((leng + 6 + 8) <= filename.Length))
                        {
                            DbNo = filename.Substring(0, leng);
                            DbDate = filename.Substring(leng + 6, 8);
                            backupDir = Path.Combine(Path.GetDirectoryName(sFileName), imgDir + DbNo + "Backup" + DbDate);
                        }
                        else
                        {
                            DbNo = Path.GetFileNameWithoutExtension(filename);
                            backupDir = Path.Combine(Path.GetDirectoryName(sFileName), imgDir + DbNo);
                        }
                    }

                    // 現在のデータベースフォルダー名を取得
                    string ImageSqlDir = String.Empty;
                    SlpDbDef dbDef = null;
                    if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                    {
                        dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
                    }
                    else if (SlpApp.theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    {
                        dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetDbDef(nDbId);
                    }
                    // Target folder chosen by database engine, as in RestoreDb.
                    if (dbDef.m_nDbEngine == SlpDbEngine.Jet)
                    {
                        ImageSqlDir = Path.Combine(Path.GetDirectoryName(dbDef.m_sDbName), imgDir + Path.GetFileNameWithoutExtension(dbDef.m_sDbName));
                    }
                    else
                    {
                        ImageSqlDir = Path.Combine(SlpApp.theApp.m_sWorkDirectory, imgSqlDir + Path.GetFileNameWithoutExtension(dbDef.m_sDbName));
                    }

                    // 現在のフォルダーのファイルを削除
                    string[] files;
                    // Clears the current Uni10 image folder before the copy.
                    files = Directory.GetFiles(ImageSqlDir);
                    foreach (string file in files)
                    {
                        SlpUtils.DeleteFile(file);
                    }

                    // backupをコピー
                    if (!String.IsNullOrEmpty(backupDir))
                    {
                        if (Directory.Exists(backupDir))
                        {
                            Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(backupDir, ImageSqlDir, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode RestoreProdDb(int nDbId, string sFileName, string sUserName, string sPassword)
        {
            // Restores only the product database; no image folders are touched. Without a database
            // proxy it returns InternalSoftError.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_DbServer == null)
                {
                    return SlpErrCode.InternalSoftError;
                }
                nErrCode = m_DbServer.RestoreProdDb(m_nSessionId, nDbId, sFileName, sUserName, sPassword);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode RestoreSTranDb(int nDbId, string sFileName, string sUserName, string sPassword)
        {
            // Restores only the sales transaction database, with the same proxy guard.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_DbServer == null)
                {
                    return SlpErrCode.InternalSoftError;
                }
                nErrCode = m_DbServer.RestoreSTranDb(m_nSessionId, nDbId, sFileName, sUserName, sPassword);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode LoadSTranDb(int nDbId, string sUserName, string sPassword)
        {
            // Returns InternalSoftError without a database proxy. The callers in this class pass
            // id 0 and empty credentials.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_DbServer == null)
                {
                    return SlpErrCode.InternalSoftError;
                }

                nErrCode = m_DbServer.LoadSTranDb(m_nSessionId, nDbId, sUserName, sPassword);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode LoadProdDb(int nDbId, string sUserName, string sPassword)
        {
            // Same guard; callers in this class pass the open definition's id.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_DbServer == null)
                {
                    return SlpErrCode.InternalSoftError;
                }

                nErrCode = m_DbServer.LoadProdDb(m_nSessionId, nDbId, sUserName, sPassword);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        SlpErrCode OpenDb(string sFileName, int nDbId)
        {
            // Opens a database according to the mode in m_dbSettings and rebinds the table list.
            // Any open database is closed first, even when the new request then fails its
            // parameter check, so a failed call leaves m_bIsDbOpen false. File-based mode needs a
            // file name, and department mode a non-negative id the user is allowed. On success
            // m_DbDef, the remembered file or id, m_aTables and m_bIsDbOpen are updated.
            if ((m_DbServer == null) || (m_dbSettings == null))
            {
                return SlpErrCode.InternalSoftError;
            }

            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                // The flag is cleared before CloseDb, so it stays false even if that call throws.
                if (m_bIsDbOpen)
                {
                    m_bIsDbOpen = false;
                    m_DbServer.CloseDb(m_nSessionId);
                }

                if ((m_dbSettings.m_nMode == SlpDbMode.slpDbModeFileBased) &&
                    (sFileName == ""))
                {
                    return SlpErrCode.InvalidParameter;
                }

                if ((m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment) &&
                    (nDbId < 0))
                {
                    return SlpErrCode.InvalidParameter;
                }

                switch (m_dbSettings.m_nMode)
                {
                    // Single mode ignores both parameters and uses the one configured definition.
                    case SlpDbMode.slpDbModeSingleDb:
                        nErrCode = m_DbServer.OpenDb(m_nSessionId);
                        m_DbDef = m_dbSettings.GetSingleFileDbDef();
                        break;

                    // The file name is remembered only after a successful open. m_DbDef is null in
                    // this mode, so GetProdTable and GetSTranTable return null.
                    case SlpDbMode.slpDbModeFileBased:
                        nErrCode = m_DbServer.OpenDb(m_nSessionId, sFileName);

                        if (nErrCode == SlpErrCode.OK)
                        {
                            m_sLastDb = sFileName;
                        }
                        m_DbDef = null;
                        break;

                    // A user limited to a set of databases gets OperationNotAllowed for any other
                    // id; without user settings any id is tried.
                    case SlpDbMode.slpDbModeDepartment:
                        // Check that the database is allowed for this user
                        if ((m_UserSettings != null) && !m_UserSettings.IsDbAllowed(nDbId))
                        {
                            return SlpErrCode.OperationNotAllowed;
                        }

                        nErrCode = m_DbServer.OpenDb(m_nSessionId, nDbId);

                        if (nErrCode == SlpErrCode.OK)
                        {
                            m_nLastDbIdx = nDbId;
                        }

                        // The definition is looked up by id whether or not the open succeeded.
                        m_DbDef = m_dbSettings.GetDbDef(nDbId);
                        break;

                    default:
                        return SlpErrCode.InternalSoftError;
                }

                if (nErrCode == SlpErrCode.OK)
                {
                    // The list is cleared before the fetch, so a fetch that throws leaves no
                    // tables of the previous database behind.
                    m_aTables = null;
                    nErrCode = m_DbServer.GetTables(m_nSessionId, out m_aTables);
                }

                if (nErrCode == SlpErrCode.OK)
                {
                    // Each client table needs the proxy and session id to reach the server; null
                    // entries are allowed and skipped.
                    foreach (SlpDbTable table in m_aTables)
                    {
                        if (table != null)
                        {
                            table.slpDbServer = m_DbServer;
                            table.SessionId = m_nSessionId;
                        }
                    }
                    // Marked open only after every table has been bound.
                    m_bIsDbOpen = true;
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode OpenDb(string sDbName)
        {
            // Opens a database by name. In file-based mode the name is a file path. In department
            // mode it is matched exactly against definition names, and FileNotExist is returned
            // when none matches. Other modes give InvalidParameter.
            try
            {
                if (m_dbSettings.m_nMode == SlpDbMode.slpDbModeFileBased)
                {
                    // Id 0 is passed only to satisfy the signature; file-based mode does not use
                    // it.
                    return OpenDb(sDbName, 0);
                }

                if (m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                {
                    foreach (SlpDbDef dbDef in m_dbSettings.m_aDbDefs)
                    {
                        if (dbDef.m_sName == sDbName)
                        {
                            return OpenDb("", dbDef.m_nId);
                        }
                    }
                    return SlpErrCode.FileNotExist;
                }
                return SlpErrCode.InvalidParameter;
            }
            catch (Exception e)
            {
                return HandleException(e);
            }
        }

        public SlpErrCode OpenDb(int nDbId)
        {
            // Department open by id, with an empty file name.
            return OpenDb("", nDbId);
        }

        public SlpErrCode CloseDb()
        {
            // Closes only when a database is open; the flag and the definition are cleared before
            // the server call, so they stay cleared if it fails.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_bIsDbOpen)
                {
                    m_bIsDbOpen = false;
                    m_DbDef = null;
                    nErrCode = m_DbServer.CloseDb(m_nSessionId);
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpArrayList GetDeptDbDefs()
        {
            // Department definitions visible to the user: filtered by the user's allowed ids, or
            // all of them (null filter) without user settings. The list is empty in other modes or
            // when an error occurs.
            SlpArrayList aDbDefs = new SlpArrayList();

            try
            {
                if ((m_dbSettings != null) && (m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment))
                {
                    if (m_UserSettings != null)
                    {
                        aDbDefs = m_dbSettings.GetDeptDbDefs(m_UserSettings.m_aDbIds);
                    }
                    else
                    {
                        aDbDefs = m_dbSettings.GetDeptDbDefs(null);
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }

            return aDbDefs;
        }

        public SlpDb GetDb()
        {
            // The server-side database object for this session; null when the application has no
            // session list.
            if (!IsOnServer)
            {
                return null;
            }

            return SlpApp.theApp.GetDb(m_nSessionId);
        }

        public bool IsSelectDbAllowed
        {
            // Whether the user may pick a database: never in single mode, always in file-based
            // mode, and in department mode only without user settings or with more than one
            // allowed database. E.g. a user with ids [3] cannot choose, one with [3, 4] can.
            get
            {
                if (m_dbSettings == null)
                {
                    return false;
                }

                switch (m_dbSettings.m_nMode)
                {
                    case SlpDbMode.slpDbModeSingleDb:
                        return false;

                    case SlpDbMode.slpDbModeFileBased:
                        return true;

                    case SlpDbMode.slpDbModeDepartment:
                        if (m_UserSettings == null)
                        {
                            return true;
                        }

                        if (m_UserSettings.m_aDbIds.Count > 1)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    default:
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive table name. It returns null when no table
        /// matches, or when m_aTables is null, in which case the resulting exception is logged.
        /// </summary>
        public SlpDbTable GetTable(string sTableName)
        {
            try
            {
                foreach (SlpDbTable slpDbTable in m_aTables)
                {
                    if ((slpDbTable != null) && (slpDbTable.m_sName == sTableName))
                    {
                        return slpDbTable;
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            return null;
        }

        public SlpDbTable GetTable(SlpDataTableId nTableId)
        {
            // The enum value is the list index, so an id at or beyond the list length gives null.
            // m_aTables must have been loaded by OpenDb.
            if ((int)nTableId < m_aTables.Count)
            {
                return (SlpDbTable)m_aTables[(int)nTableId];
            }
            else
            {
                return null;
            }
        }

        public SlpDbTable GetProdTable(SlpProdTableId nTableId)
        {
            // Builds a new product database object from the open definition on each call, adds its
            // tables and returns the client table for the id. The result is null with no open
            // database, in file-based mode or for an unknown id, and it is not bound to the
            // server, so callers set slpDbServer and SessionId themselves.
            if (m_bIsDbOpen && (m_DbDef != null))
            {
                SlpProdDb prodDb = new SlpProdDb(m_DbDef);
                prodDb.AddTables();
                SlpDbServerTable serverTable = ((SlpDb)prodDb).GetServerTable((int)nTableId);
                if (serverTable != null)
                {
                    return serverTable.m_clientTable;
                }
            }
            return null;
        }

        public SlpDbTable GetSTranTable(SlpSTranTableId nTableId)
        {
            // Same as GetProdTable, for the sales transaction database; callers bind the returned
            // table before use.
            if (m_bIsDbOpen && (m_DbDef != null))
            {
                SlpSTranDb sTranDb = new SlpSTranDb(m_DbDef);
                sTranDb.AddTables();
                SlpDbServerTable serverTable = ((SlpDb)sTranDb).GetServerTable((int)nTableId);
                if (serverTable != null)
                {
                    return serverTable.m_clientTable;
                }
            }
            return null;
        }

        public SlpErrCode GetAllRecords(SlpDataTableId nTableId, ArrayList aRecordFieldIds, out ArrayList aRecords)
        {
            // Fetches the listed fields of every record in the table; aRecords stays null when the
            // call fails.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aRecords = null;
            try
            {
                nErrCode = m_DbServer.GetAllRecords(m_nSessionId, nTableId, aRecordFieldIds, out aRecords);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode SubmitRecordUpdates(SlpDataTableId nTableId, ArrayList aRecordFieldIds, ArrayList aRecords)
        {
            // Simplest overload: no price zones, flags, masters, operations or progress dialog, so
            // the update runs synchronously and only the code is returned.
            ArrayList aModifiedRecords, aDeletedRecords;
            int nModifiedRecCount, nDeletedRecCount;

            SlpErrCode nErrCode = SubmitRecordUpdates(nTableId, aRecordFieldIds, aRecords, null, null, null, null, null,
                out aModifiedRecords, out aDeletedRecords, out nModifiedRecCount, out nDeletedRecCount);

            return nErrCode;
        }

        public SlpErrCode SubmitRecordUpdates(SlpDataTableId nTableId, ArrayList aRecordFieldIds, ArrayList aRecords, ArrayList aPriceZones, ArrayList aOps, ImportProgressShow progress, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            // Passes price zones and operations, with no zone flags or price masters.
            int nModifiedRecCount, nDeletedRecCount;

            SlpErrCode nErrCode = SubmitRecordUpdates(nTableId, aRecordFieldIds, aRecords, aPriceZones, null, null, aOps, 
                progress, out aModifiedRecords, out aDeletedRecords, out nModifiedRecCount, out nDeletedRecCount);

            return nErrCode;
        }

        public SlpErrCode SubmitRecordUpdates(SlpDataTableId nTableId, ArrayList aRecordFieldIds, ArrayList aRecords, ArrayList aPriceZones, ArrayList aPriceZoneFlags, ArrayList aOps, ImportProgressShow progress,
            out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            // Adds price-zone flags; price masters are still null.
            int nModifiedRecCount, nDeletedRecCount;

            SlpErrCode nErrCode = SubmitRecordUpdates(nTableId, aRecordFieldIds, aRecords, aPriceZones, aPriceZoneFlags, null, aOps, progress, 
                                     out aModifiedRecords, out aDeletedRecords, out nModifiedRecCount, out nDeletedRecCount);

            return nErrCode;
        }

        public SlpErrCode SubmitRecordUpdates(SlpDataTableId nTableId, ArrayList aRecordFieldIds, ArrayList aRecords, ArrayList aPriceZones, ArrayList aPriceZoneFlags, ArrayList aPriceMasters, ArrayList aOps, ImportProgressShow progress,
            out ArrayList aModifiedRecords, out ArrayList aDeletedRecords, out int nModifiedRecCount, out int nDeletedRecCount)
        {
            // Full update. Without a progress dialog the server call runs here and the lists and
            // counts come back directly. With one, all inputs are handed to the dialog. ShowDialog
            // blocks until the dialog closes, after which the modified and deleted lists, counts
            // and result are read from its fields.
            if (progress == null)
            {
                SlpErrCode nErrCode = SlpErrCode.OK;
                aModifiedRecords = null;
                aDeletedRecords = null;
                nModifiedRecCount = 0;
                nDeletedRecCount = 0;
                try
                {
                    nErrCode = m_DbServer.SubmitRecordUpdates(m_nSessionId, nTableId,
                        aRecordFieldIds, aRecords, aPriceZones, aPriceZoneFlags, aPriceMasters, aOps, out aModifiedRecords, out aDeletedRecords, out nModifiedRecCount, out nDeletedRecCount);
                }
                catch (Exception e)
                {
                    nErrCode = HandleException(e);
                }
                return nErrCode;
            }

            progress.m_nSessionId = m_nSessionId;
            progress.m_aFields = aRecordFieldIds;
            progress.m_aRecords = aRecords;
            progress.m_DbServer = m_DbServer;
            progress.m_TableId = nTableId;
            progress.m_aOps = aOps;
            progress.m_aZones = aPriceZones;
            progress.m_aPriceZoneFlags = aPriceZoneFlags;
            progress.m_aPriceMasters = aPriceMasters;
            // Fresh lists for the dialog to fill, so results of an earlier run cannot leak in.
            progress.m_aModified = new ArrayList();
            progress.m_aDeleted = new ArrayList();

            progress.ShowDialog();
            aModifiedRecords = progress.m_aModified;
            aDeletedRecords = progress.m_aDeleted;
            nModifiedRecCount = progress.m_nModifiedRecCount;
            nDeletedRecCount = progress.m_nDeletedRecCount;

            return progress.m_Result;
        }

        public SlpErrCode SubmitRecordAddsIzProd(SlpProdTableId nTableId, ArrayList aRecordFieldIds,
            ArrayList aRecords, ArrayList aOps, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            // Both out lists start empty and are replaced by the server's lists when the call
            // returns.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aModifiedRecords = new ArrayList();
            aDeletedRecords = new ArrayList();

            try
            {
                nErrCode = m_DbServer.SubmitRecordAddsIzProd(m_nSessionId, nTableId,
                    aRecordFieldIds, aRecords, aOps, out aModifiedRecords, out aDeletedRecords);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }

            return nErrCode;
        }

        public SlpErrCode SetTableValue(SlpDataTableId nTableId, long nRecNo, int nFieldId, int nValue)
        {
            // Updates one integer field of one record through a two-column update, where field 0
            // holds the record number and nFieldId the value. E.g. record 12, field 5, value 3
            // sends fields [0, 5] and one record [12, 3]. The record number is cast to int.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                ArrayList aRecordFieldIds = new ArrayList();
                ArrayList aRecords = new ArrayList();
                ArrayList aRecord = new ArrayList();

                aRecordFieldIds.Add((int)0);
                aRecordFieldIds.Add(nFieldId);

                aRecords.Add(aRecord);
                aRecord.Add((int)nRecNo);
                aRecord.Add(nValue);

                nErrCode = SubmitRecordUpdates(nTableId, aRecordFieldIds, aRecords);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetProdDataTable(SlpProdTableId nTableId, out SlpDbTable clientTable, out DataTable newDataTable)
        {
            // Returns both the client table and its data from the server; both stay null when the
            // call fails.
            SlpErrCode nErrCode = SlpErrCode.OK;
            newDataTable = null;
            clientTable = null;
            try
            {
                nErrCode = m_DbServer.GetProdTable(m_nSessionId, nTableId, out clientTable, out newDataTable);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode UpdateProdDataTable(SlpProdTableId nTableId, PluProdTable pluProdTable, bool IsExist)
        {
            // Writes one product table entry; IsExist is passed through to the server unchanged.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_DbServer.UpdateProdTable(m_nSessionId, nTableId, pluProdTable, IsExist);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        public SlpErrCode UpdateTransProdTable(SlpProdTableId nTableId, TableTranProd transProdTable, bool IsExist)
        {
            // Same pattern for transaction product data.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_DbServer.UpdateTransTable(m_nSessionId, nTableId, transProdTable, IsExist);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        public SlpErrCode GetSelectProdRecords(SlpProdTableId nTableId, ArrayList aRecordFieldIds, string sStartDate, string sEndDate, out ArrayList aRecords)
        {
            // Date-bounded product query; the date strings are passed to the server unchanged and
            // aRecords stays null on failure.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aRecords = null;
            try
            {
                nErrCode = m_DbServer.GetSelProdRecords(m_nSessionId, nTableId, aRecordFieldIds, sStartDate, sEndDate, out aRecords);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetSelectIzProdRecords(SlpProdTableId nTableId, ArrayList aRecordFieldIds, string sStartDate, string sEndDate, out ArrayList aRecords)
        {
            // Same date-bounded query for the IzProd records.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aRecords = null;
            try
            {
                nErrCode = m_DbServer.GetSelIzProdRecords(m_nSessionId, nTableId, aRecordFieldIds, sStartDate, sEndDate, out aRecords);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetSelectRecords(SlpDataTableId nTableId, ArrayList aRecordFieldIds, string sStartDate, string sEndDate, out ArrayList aRecords)
        {
            // Same date-bounded query for a data table.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aRecords = null;
            try
            {
                nErrCode = m_DbServer.GetSelRecords(m_nSessionId, nTableId, aRecordFieldIds, sStartDate, sEndDate, out aRecords);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetSelSTranRecords(SlpSTranTableId nTableId, ArrayList aRecordFieldIds, string sStartDate, string sEndDate, out ArrayList aRecords)
        {
            // Date-bounded sales transaction query. When more than 10000 records come back, a full
            // garbage collection is forced.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aRecords = null;
            try
            {
                nErrCode = m_DbServer.GetSelSTranRecords(m_nSessionId, nTableId, aRecordFieldIds, sStartDate, sEndDate, out aRecords);
                if (aRecords.Count > 10000)
                {
                    GC.Collect();
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }



        public SlpErrCode GetAllProdRecords(SlpProdTableId nTableId, ArrayList aRecordFieldIds, out ArrayList aRecords)
        {
            // All records of a product table with the listed fields.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aRecords = null;
            try
            {
                nErrCode = m_DbServer.GetAllProdRecords(m_nSessionId, nTableId, aRecordFieldIds, out aRecords);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode DeleteProdOnDb()
        {
            // Asks the server to delete the product data of this session's database.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_DbServer.DeleteProdData(m_nSessionId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode LoadBatchPriceChange(long nPriceChangeNo, out int nRequestId, out int nNet4RequestId)
        {
            // Both request ids stay -1 when the call fails.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nRequestId = -1;
            nNet4RequestId = -1;
            try
            {
                nErrCode = m_DbServer.LoadBatchPriceChange(m_nSessionId, nPriceChangeNo, out nRequestId, out nNet4RequestId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetPriceChangePlus(out Hashtable htCampaignPlus, out Hashtable htPriceChangePlus)
        {
            // Both tables stay null when the call fails.
            SlpErrCode nErrCode = SlpErrCode.OK;
            htCampaignPlus = null;
            htPriceChangePlus = null;
            try
            {
                nErrCode = m_DbServer.GetPriceChangePlus(m_nSessionId, out htCampaignPlus, out htPriceChangePlus);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetDataSetId(int nScaleId, bool bCreateIfMissing, out int nDataSetId)
        {
            // Looks up the data set of a scale, creating it when bCreateIfMissing is true;
            // nDataSetId stays -1 on failure.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nDataSetId = -1;
            try
            {
                nErrCode = m_DbServer.GetDataSetId(m_nSessionId, nScaleId, bCreateIfMissing, out nDataSetId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetDataSetId(SlpScaleModel nModel, bool bCreateIfMissing, out int nDataSetId)
        {
            // Same lookup by scale model instead of scale id.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nDataSetId = -1;
            try
            {
                nErrCode = m_DbServer.GetDataSetId(m_nSessionId, nModel, bCreateIfMissing, out nDataSetId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        /// <summary>
        /// 商品データ画像を取得
        /// </summary>
        public Image GetUni7Image(int nImageNo)
        {
            // Reads the key image record numbered nImageNo and turns its byte column, chosen by
            // the Uni8 image field enum, into an Image. It returns null when the record is missing
            // or any error occurs.
            Image bitmapImage = null;
            try
            {
                DataTable imageTable;
                // GetTable returns null when the image table is not loaded, which ends in the
                // catch block and gives null.
                GetTable(SlpDataTableId.Uni7KeyImage).Get(nImageNo, nImageNo, out imageTable);

                if (imageTable.Rows.Count > 0)
                {
                    bitmapImage = SlpUtils.GetImageFromBytes((byte[])imageTable.Rows[0][(int)UNI8IMAGE_FIELDS.IMAGEDATA]);
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            return bitmapImage;
        }

        #region Scale commands
        /// <summary>
        /// Builds one send command for a record range and passes it to RequestScaleOp; the other
        /// SendToScale overloads follow the same pattern. A null scale list is passed through to
        /// the scale server as it is.
        /// </summary>
        public SlpErrCode SendToScale(ArrayList aScales, SlpDataTableId nTable, long nStartRecNo, long nEndRecNo, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTable, nStartRecNo, nEndRecNo);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }

        /// <summary>
        /// Key-code range form, with start and end codes instead of record numbers.
        /// </summary>
        public SlpErrCode SendToScale(ArrayList aScales, SlpDataTableId nTable, string sStartCode, string sEndCode, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTable, sStartCode, sEndCode);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }
        /// <summary>
        /// Multi-value key form, with start and end key value lists.
        /// </summary>
        public SlpErrCode SendToScale(ArrayList aScales, SlpDataTableId nTable, ArrayList aStartKeyValueList, ArrayList aEndKeyValueList, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTable, aStartKeyValueList, aEndKeyValueList);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }


        /// <summary>
        /// Range form that also carries nSelRecNo in the command's m_Tag.
        /// </summary>
        public SlpErrCode SendToScale(ArrayList aScales, SlpDataTableId nTable, long nStartRecNo, long nEndRecNo, long nSelRecNo, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTable, nStartRecNo, nEndRecNo);
            slpCmd.m_Tag = nSelRecNo;
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }

        /// <summary>
        /// Any operation code for a record range, for callers that need something other than send.
        /// </summary>
        public SlpErrCode SendCmdToScale(ArrayList aScales, SlpScaleOp scaleOpCmd, SlpDataTableId nTableId, long nStartRecNo, long nEndRecNo, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(scaleOpCmd, (int)nTableId, nStartRecNo, nEndRecNo);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }

        /// <summary>
        /// Single record with a null scale list; the request id is discarded, so the caller cannot
        /// wait for completion.
        /// </summary>
        public SlpErrCode SendToScale(SlpDataTableId nTable, long nRecNo)
        {
            int nReqId;
            return SendToScale(null, nTable, nRecNo, nRecNo, out nReqId);
        }

        /// <summary>
        /// Single key with a null scale list; the key is used as both start and end.
        /// </summary>
        public SlpErrCode SendToScale(SlpDataTableId nTable, string sKeyValue)
        {
            int nReqId;
            return SendToScale(null, nTable, sKeyValue, sKeyValue, out nReqId);
        }

        /// <summary>
        /// Single key list used as both start and end.
        /// </summary>
        public SlpErrCode SendToScale(SlpDataTableId nTable, ArrayList aKeyValueList)
        {
            int nReqId;
            return SendToScale(null, nTable, aKeyValueList, aKeyValueList, out nReqId);
        }

        /// <summary>
        /// Single record plus the tag value, through the tagged range overload.
        /// </summary>
        public SlpErrCode SendToScale(SlpDataTableId nTable, long nRecNo, long nSecRecNo)
        {
            int nReqId;
            return SendToScale(null, nTable, nRecNo, nRecNo, nSecRecNo, out nReqId);
        }

        public SlpErrCode SendEmptyBitmapToScale(string sKeyValue)
        {
            return SendEmptyBitmapToScale(null, sKeyValue);
        }
        /// <summary>
        /// Sends a legend-table command built with the key and the flag true; the request id is
        /// discarded.
        /// </summary>
        public SlpErrCode SendEmptyBitmapToScale(ArrayList aScales, string sKeyValue)
        {
            int nReqId;
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.SlpLegend, sKeyValue, true);
            theCommands.Add(slpCmd);
            return RequestScaleOp(aScales, theCommands, out nReqId);
        }

        /// <summary>
        /// Delete-command counterparts of the SendToScale overloads, with the same range, key-code,
        /// key-list and tag forms.
        /// </summary>
        public SlpErrCode DeleteOnScale(ArrayList aScales, SlpDataTableId nTable, long nStartRecNo, long nEndRecNo, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTable, nStartRecNo, nEndRecNo);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }

        public SlpErrCode DeleteOnScale(ArrayList aScales, SlpDataTableId nTable, string sStartKeyCode, string sEndKeyCode, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTable, sStartKeyCode, sEndKeyCode);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }
        public SlpErrCode DeleteOnScale(ArrayList aScales, SlpDataTableId nTable, ArrayList aStartKeyValues, ArrayList aEndKeyValues, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTable, aStartKeyValues, aEndKeyValues);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }

        /// <summary>
        /// Range delete carrying nSelRecNo in m_Tag.
        /// </summary>
        public SlpErrCode DeleteOnScale(ArrayList aScales, SlpDataTableId nTable, long nStartRecNo, long nEndRecNo, long nSelRecNo, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTable, nStartRecNo, nEndRecNo);
            slpCmd.m_Tag = nSelRecNo;
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }


        /// <summary>
        /// Single-record delete with a null scale list; the request id is discarded.
        /// </summary>
        public SlpErrCode DeleteOnScale(SlpDataTableId nTable, long nRecNo)
        {
            int nReqId;
            return DeleteOnScale(null, nTable, nRecNo, nRecNo, out nReqId);
        }

        public SlpErrCode DeleteOnScale(SlpDataTableId nTable, long nRecNo, long nSelRecNo)
        {
            int nReqId;
            return DeleteOnScale(null, nTable, nRecNo, nRecNo, nSelRecNo, out nReqId);
        }

        public SlpErrCode DeleteOnScale(SlpDataTableId nTable, string sKeyValue)
        {
            int nReqId;
            return DeleteOnScale(null, nTable, sKeyValue, sKeyValue, out nReqId);
        }

        public SlpErrCode DeleteOnScale(SlpDataTableId nTable, ArrayList aKeyValues)
        {
            return DeleteOnScale(null, nTable, aKeyValues);
        }

        /// <summary>
        /// The same key list is used as start and end of the delete.
        /// </summary>
        public SlpErrCode DeleteOnScale(ArrayList aScales, SlpDataTableId nTable, ArrayList aKeyValues)
        {
            int nReqId;
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTable, aKeyValues, aKeyValues);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }


        /// <summary>
        /// Price change command for table 1, range nStartRecNo to nEndRecNo, with the string "1" as
        /// tag.
        /// </summary>
        public SlpErrCode PriceChangeOnScale(ArrayList aScales, long nStartRecNo, long nEndRecNo, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpPriceChange, 1, nStartRecNo, nEndRecNo);
            slpCmd.m_Tag = "1";
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }

        /// <summary>
        /// Single-record price change with a null scale list.
        /// </summary>
        public SlpErrCode PriceChangeOnScale(long nRecNo)
        {
            int nReqId;
            return PriceChangeOnScale(null, nRecNo, nRecNo, out nReqId);
        }

        /// <summary>
        /// Non-database send for table 1 with range 1 to 1.
        /// </summary>
        public SlpErrCode SendDateTimeToScale(ArrayList aScales, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSendNonDb, 1, 1, 1);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }
        #endregion

        /// <summary>
        /// Starts a comparison of the table on the scales with the database; the results are read
        /// later with GetCompareResults.
        /// </summary>
        public SlpErrCode CompareScaleVsDb(ArrayList aScales, SlpDataTableId nTable, out int nReqId)
        {
            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpCompare, (int)nTable, 0, 0);
            theCommands.Add(slpCmd);

            return RequestScaleOp(aScales, theCommands, out nReqId);
        }

        public SlpErrCode ReceiveFromScale(int nId, SlpDataTableId nTable, out int nReqId)
        {
            // Receive command for one scale, range 0 to 0; the scale id is boxed into a
            // one-element list.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nReqId = 0;
            try
            {
                ArrayList theScales = new ArrayList();
                theScales.Add(nId);
                ArrayList theCommands = new ArrayList();
                SlpScaleCmd slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, (int)nTable, 0, 0);
                theCommands.Add(slpCmd);
                nErrCode = RequestScaleOp(theScales, theCommands, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ReceiveProdFromScale(out int nReqId, out bool bOnlySr2000)
        {
            // Chooses the scales to receive product data from. Every scale whose model is neither
            // SLP_APOLLO nor SR2000 gets the general command list. When no such scale exists, the
            // SR2000 path runs and bOnlySr2000 is set. E.g. a UNI7 and an SR2000 send to the UNI7
            // only; an SR2000 alone takes the SR2000 path. The enabled state is not checked here,
            // only in the SR2000 path.
            nReqId = -1;

            bOnlySr2000 = false;

            SlpArrayList scaleStsList;
            SlpErrCode nErrCode = GetScaleStatusList(out scaleStsList);
            if (nErrCode != SlpErrCode.OK)
            {
                return nErrCode;
            }

            ArrayList aScales = new ArrayList();

            foreach (SlpScaleSts scaleSts in scaleStsList)
            {
                if ((scaleSts.m_nModel != SlpScaleModel.SLP_APOLLO) &&
                    (scaleSts.m_nModel != SlpScaleModel.SR2000))
                {
                    aScales.Add(scaleSts.m_nId);
                }
            }
            if (aScales.Count > 0)
            {
                return ReceiveProdFromScale(aScales, out nReqId);
            }
            else
            {
                bOnlySr2000 = true;
                return ReceiveProdFromScaleSr2000(out nReqId);
            }
        }

        public SlpErrCode ReceiveProdFromScale(out int nReqId, out bool bOnlySr2000, out bool bExistSr2000)
        {
            // Like the two-output overload, but only enabled scales count, and it also reports
            // whether any enabled SR2000 exists. The SR2000 path runs only when enabled SR2000
            // scales exist and no other eligible scale does; with no eligible scale at all, the
            // general request goes out with an empty list.
            nReqId = -1;

            bOnlySr2000 = false;
            bExistSr2000 = false;

            SlpArrayList scaleStsList;
            SlpErrCode nErrCode = GetScaleStatusList(out scaleStsList);
            if (nErrCode != SlpErrCode.OK)
            {
                return nErrCode;
            }

            ArrayList aScales = new ArrayList();

            foreach (SlpScaleSts scaleSts in scaleStsList)
            {
                if ((scaleSts.m_nModel != SlpScaleModel.SLP_APOLLO) && scaleSts.m_bIsEnabled)
                {
                    if (scaleSts.m_nModel != SlpScaleModel.SR2000)
                    {
                        aScales.Add(scaleSts.m_nId);
                    }
                    else
                    {
                        bExistSr2000 = true;
                    }
                }
            }
            if ((aScales.Count > 0) || (!bExistSr2000))
            {
                return ReceiveProdFromScale(aScales, out nReqId);
            }
            else
            {
                bOnlySr2000 = true;
                return ReceiveProdFromScaleSr2000(out nReqId);
            }
        }

        public SlpErrCode ReceiveProdFromScaleSr2000(out int nReqId)
        {
            // Receives product data from enabled SR2000 scales only; returns OK with nReqId -1
            // when there are none.
            nReqId = -1;

            SlpArrayList scaleStsList;
            SlpErrCode nErrCode = GetScaleStatusList(out scaleStsList);
            if (nErrCode != SlpErrCode.OK)
            {
                return nErrCode;
            }

            ArrayList aScales = new ArrayList();

            foreach (SlpScaleSts scaleSts in scaleStsList)
            {
                if (scaleSts.m_bIsEnabled && (scaleSts.m_nModel == SlpScaleModel.SR2000))
                {
                    aScales.Add(scaleSts.m_nId);
                }
            }
            if (aScales.Count > 0)
            {
                return ReceiveProdFromScaleSr2000(aScales, out nReqId);
            } 
            else
            {
                return SlpErrCode.OK;
            }
        }

        public SlpErrCode ReceiveProdFromScale(ArrayList aScales, out int nReqId)
        {
            // General product receive: receive and delete pairs for tables 1, 3 and 2 in that
            // order, then the shared pairs from AddReceiveProdCommands. Each receive is
            // immediately followed by its delete.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nReqId = 0;
            try
            {
                ArrayList theCommands = new ArrayList();
                SlpScaleCmd slpCmd;
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, 1, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 1, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, 3, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 3, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, 2, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 2, 0, 0);
                theCommands.Add(slpCmd);

                AddReceiveProdCommands(theCommands);

                nErrCode = RequestScaleOp(aScales, theCommands, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ReceiveProdFromScaleSr2000(ArrayList aScales, out int nReqId)
        {
            // Same tables as the general request, but all three receives come before the three
            // deletes, followed by the shared pairs.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nReqId = 0;
            try
            {
                ArrayList theCommands = new ArrayList();
                SlpScaleCmd slpCmd;
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, 1, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, 3, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, 2, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 1, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 3, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 2, 0, 0);
                theCommands.Add(slpCmd);

                AddReceiveProdCommands(theCommands);

                nErrCode = RequestScaleOp(aScales, theCommands, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        // Adds the commands shared by both product receive requests, each as a receive/delete pair.
        void AddReceiveProdCommands(ArrayList theCommands)
        {
            // Table 4 is added only when a TW2000 or MZ2000 model is configured.
            if (m_Setup.m_ScaleSettings.SysTypeExist(SlpScaleModel.SLP_TW2000) ||
                m_Setup.m_ScaleSettings.SysTypeExist(SlpScaleModel.SLP_MZ2000))
            {
                AddReceiveProdPair(theCommands, 4);
            }
            // Tables that depend on a report need it enabled in both the general settings and the
            // setup's own report permissions.
            if (m_Setup.m_GeneralSettings.m_aReportPermissions.GetSetting((int)SlpReportId.DeptGroupProduct) &&
                m_Setup.m_aReportPermissions.GetSetting((int)SlpReportId.DeptGroupProduct))
            {
                AddReceiveProdPair(theCommands, 5);
            }
            // Table 6 is added only when SlpUtils.IsIPEMZHK is set.
            if (SlpUtils.IsIPEMZHK)
            {
                AddReceiveProdPair(theCommands, 6);
            }
            // Tables 7 to 10, then 11 and 14 to 16, are always added; 12 and 13 sit between 10 and
            // 11 when their reports are allowed.
            AddReceiveProdPair(theCommands, 7);
            AddReceiveProdPair(theCommands, 8);
            AddReceiveProdPair(theCommands, 9);
            AddReceiveProdPair(theCommands, 10);
            if (m_Setup.m_GeneralSettings.m_aReportPermissions.GetSetting((int)SlpReportId.NutritionReport) &&
                m_Setup.m_aReportPermissions.GetSetting((int)SlpReportId.NutritionReport))
            {
                AddReceiveProdPair(theCommands, 12);
            }
            if (m_Setup.m_GeneralSettings.m_aReportPermissions.GetSetting((int)SlpReportId.IngredientSequenceReport) &&
                m_Setup.m_aReportPermissions.GetSetting((int)SlpReportId.IngredientSequenceReport))
            {
                AddReceiveProdPair(theCommands, 13);
            }
            AddReceiveProdPair(theCommands, 11);
            AddReceiveProdPair(theCommands, 14);
            AddReceiveProdPair(theCommands, 15);
            AddReceiveProdPair(theCommands, 16);
        }

        /// <summary>
        /// Appends a receive command and then a delete command for the same table, range 0 to 0.
        /// </summary>
        void AddReceiveProdPair(ArrayList theCommands, int nTable)
        {
            theCommands.Add(new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, nTable, 0, 0));
            theCommands.Add(new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, nTable, 0, 0));
        }
     
        public SlpErrCode ReceiveTransactionFromScale(out int nReqId)
        {
            // Builds the transaction receive list from what the setup supports. Table 17 is added
            // when sending transactions is supported, table 15 when the log table is supported,
            // product table 1 when discount codes are supported, and product table 200 always. The
            // list is sent with a null scale list.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nReqId = 0;

            try
            {
                ArrayList theCommands = new ArrayList();
                SlpScaleCmd slpCmd;

                if (m_Setup.IsOperationSupported(SlpOperationId.SlpOpSendTransactions))
                {
                    slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveNonDb, 17, 0, 0);
                    theCommands.Add(slpCmd);
                    slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveTrans, 17, 0, 0);
                    theCommands.Add(slpCmd);
                }
                if (m_Setup.IsDataSupported(SlpDataTableId.SlpLogTable))
                {
                    // Product table 6 is received when bulk meat-cut auto-receive is off or the
                    // meat-cut test flag in SlpUtils is set; otherwise a non-database receive of
                    // table 15 is used. Either way a transaction receive of table 15 follows.
                    if (!SlpUtils.GetSetting(SlpSettingId.SlpBulkTrsMeatcutAutoReceive) || SlpUtils.IsTaiwanAlrezaMeatCutTest)
                    {
                        slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, 6, 0, 0);
                        theCommands.Add(slpCmd);
                    }
                    else
                    {
                        slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveNonDb, 15, 0, 0);
                        theCommands.Add(slpCmd);
                    }
                    slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveTrans, 15, 0, 0);
                    theCommands.Add(slpCmd);
                }
                if (m_Setup.IsDataSupported(SlpDataTableId.SlpDiscountCodeTable))
                {
                    slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, 1, 0, 0);
                    theCommands.Add(slpCmd);
                }
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceiveProd, 200, 0, 0);
                theCommands.Add(slpCmd);
                nErrCode = RequestScaleOp(null, theCommands, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }


        public SlpErrCode ReceiveCassetteListFromScale(out int nReqId)
        {
            // Receive and then delete for table 127, with a null scale list.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nReqId = 0;
            try
            {
                ArrayList theCommands = new ArrayList();
                SlpScaleCmd slpCmd;
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, 127, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 127, 0, 0);
                theCommands.Add(slpCmd);
                nErrCode = RequestScaleOp(null, theCommands, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ReceiveLblSpecificationFromScale(out int nReqId)
        {
            // Receive and then delete for table 517, with a null scale list.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nReqId = 0;
            try
            {
                ArrayList theCommands = new ArrayList();
                SlpScaleCmd slpCmd;
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpReceive, 517, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, 517, 0, 0);
                theCommands.Add(slpCmd);
                nErrCode = RequestScaleOp(null, theCommands, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode DeleteProdOnScale(out int nReqId)
        {
            // Deletes product tables 1, 3 and 2 on the scales, plus 5 when the department-group
            // report is allowed in both permission sets; nothing is received first.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nReqId = 0;
            try
            {
                ArrayList theCommands = new ArrayList();
                SlpScaleCmd slpCmd;
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 1, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 3, 0, 0);
                theCommands.Add(slpCmd);
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 2, 0, 0);
                theCommands.Add(slpCmd);
                if (m_Setup.m_GeneralSettings.m_aReportPermissions.GetSetting((int)SlpReportId.DeptGroupProduct) &&
                    m_Setup.m_aReportPermissions.GetSetting((int)SlpReportId.DeptGroupProduct))
                {
                    slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDeleteProd, 5, 0, 0);
                    theCommands.Add(slpCmd);
                }
                nErrCode = RequestScaleOp(null, theCommands, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode RequestScaleOp(ArrayList aScales, ArrayList aScaleCmds, out int nReqId)
        {
            // The single exit for every scale request built above. It is refused with
            // OpNotOkInBatchMode while batch mode is on, and nReqId is then 0; otherwise the
            // commands go to the scale server with the session id.
            nReqId = 0;

            if (IsBatchMode)
            {
                return SlpErrCode.OpNotOkInBatchMode;
            }

            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.RequestScaleOp(m_nSessionId, aScales, aScaleCmds, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode CancelScaleOp(int nReqId)
        {
            // Cancels a request started through RequestScaleOp.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.CancelScaleOp(m_nSessionId, nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetScaleOpStatus(int nReqId, out SlpScaleCmdStatus nStatus, out SlpErrCode nErrorCode,
            out int nScaleErrorCode,
            out Hashtable aNumSendRecs, out Hashtable aNumReceiveRecs, out Hashtable aNumSendTotal)
        {
            // Overload that drops the per-scale error codes.
            Hashtable aScaleErrorCodes;

            return GetScaleOpStatus(nReqId, out nStatus, out nErrorCode, out nScaleErrorCode,
                out aNumSendRecs, out aNumReceiveRecs, out aNumSendTotal,
                out aScaleErrorCodes);
        }

        public SlpErrCode GetScaleOpStatus(int nReqId, out SlpScaleCmdStatus nStatus, out SlpErrCode nErrorCode,
            out int nScaleErrorCode,
            out Hashtable aNumSendRecs, out Hashtable aNumReceiveRecs, out Hashtable aNumSendTotal,
            out Hashtable aScaleErrorCodes)
        {
            // Outputs start at Finished, OK and 0. When an exception occurs, the four count and
            // error tables are set to null and the mapped error code is returned.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nStatus = SlpScaleCmdStatus.Finished;
            nErrorCode = SlpErrCode.OK;
            nScaleErrorCode = 0;

            try
            {
                nErrCode = m_ScaleServer.GetScaleOpStatus(m_nSessionId, nReqId, out nStatus, out nErrorCode, out nScaleErrorCode, out aNumSendRecs, out aNumReceiveRecs, out aNumSendTotal, out aScaleErrorCodes);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
                aNumSendRecs = null;
                aNumReceiveRecs = null;
                aNumSendTotal = null;
                aScaleErrorCodes = null;
            }
            return nErrCode;
        }

        public SlpErrCode WaitForCommsToFinish(int nReqId, int nTimeout)
        {
            // Polls the request status about once a second until it leaves Executing or Waiting, a
            // status call returns an error, or nTimeout seconds pass. A request still running at
            // the end gives CommsTimeout and a cancelled one UserCancel. The timeout is checked
            // before each poll and the sleep follows it, so the total wait can pass nTimeout by
            // about a second plus the call time.
            SlpErrCode nErrCode = SlpErrCode.OK;
            SlpErrCode nStatCode = SlpErrCode.OK;
            SlpScaleCmdStatus nStatus = SlpScaleCmdStatus.Executing;
            int nScaleErrorCode = 0;
            Hashtable aNumSendRecs = new Hashtable();
            Hashtable aNumReceiveRecs = new Hashtable();
            Hashtable aNumSendTotal = new Hashtable();

            // nTimeout is in seconds and is scaled by 1000, e.g. 30 becomes 30000.
            SlpTimer timer = new SlpTimer(nTimeout * 1000);

            while (nErrCode == SlpErrCode.OK &&
                !timer.IsTimedOut() &&
                (nStatus == SlpScaleCmdStatus.Executing || nStatus == SlpScaleCmdStatus.Waiting))
            {
                nErrCode = GetScaleOpStatus(nReqId, out nStatus, out nStatCode,
                    out nScaleErrorCode, out aNumSendRecs, out aNumReceiveRecs, out aNumSendTotal);
                Thread.Sleep(1000);
            }

            if (nStatus == SlpScaleCmdStatus.Executing || nStatus == SlpScaleCmdStatus.Waiting)
            {
                nErrCode = SlpErrCode.CommsTimeout;
            }

            if (nErrCode == SlpErrCode.OK && nStatus == SlpScaleCmdStatus.Cancelled)
            {
                nErrCode = SlpErrCode.UserCancel;
            }
            return nErrCode;
        }

        public SlpErrCode GetCompareResults(ArrayList aScales, out ArrayList aResults)
        {
            // Refused in batch mode like other scale requests; aResults stays null then.
            aResults = null;

            if (IsBatchMode)
            {
                return SlpErrCode.OpNotOkInBatchMode;
            }

            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.GetCompareResults(m_nSessionId, aScales, out aResults);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode LogCompareResults(string sFileName, ArrayList aResults)
        {
            // Writes compare results to a new file in the encoding of the configured country
            // version. Each result gives its detail lines indented by five spaces, then a totals
            // line with the three counts right-aligned to width 8, then two blank lines. E.g.
            // counts 3, 0 and 12 give "Totals : No. not in DB =        3, No. not in scale =
            // 0, ...".
            SlpErrCode nErrCode = SlpErrCode.OK;
            FileStream file = null;
            StreamWriter writer = null;

            try
            {
                // FileMode.Create replaces an existing file, and FileShare.None keeps others from
                // opening it while it is written.
                file = new FileStream(sFileName, FileMode.Create, FileAccess.Write, FileShare.None);
                Encoding enc = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                writer = new StreamWriter(file, enc);

                string sDetailLine = "";
                foreach (SlpScaleCompareResult result in aResults)
                {
                    SlpScaleDef scaleDef = m_Setup.m_ScaleSettings.GetScaleDef(result.m_nId);
                    foreach (string sLine in result.m_CompareDetails)
                    {
                        writer.WriteLine("     " + sLine);
                    }

                    sDetailLine = "Totals : No. not in DB = " + result.m_CompareNotInDbRecList.Count.ToString().PadLeft(8, ' ') +
                        ", No. not in scale = " + result.m_CompareNotOnScaleRecList.Count.ToString().PadLeft(8, ' ') +
                        ", No. with differences = " + result.m_CompareNGRecList.Count.ToString().PadLeft(8, ' ');

                    writer.WriteLine(sDetailLine);
                    writer.WriteLine("");
                    writer.WriteLine("");
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            finally
            {
                // The writer is closed before the stream it wraps; both are closed even after an
                // error.
                if (writer != null) writer.Close();
                if (file != null) file.Close();
            }

            return nErrCode;
        }

        public string GetScaleName(int nScaleId)
        {
            // Name from the current status list, or the localized "Unknown" text when the id is
            // absent.
            SlpArrayList scaleStsList;
            GetScaleStatusList(out scaleStsList);

            foreach (SlpScaleSts scaleSts in scaleStsList)
            {
                if (scaleSts.m_nId == nScaleId)
                {
                    return scaleSts.m_sName;
                }
            }

            return ResourceManage.GetString("Unknown");
        }

        public SlpErrCode GetScaleStatusList(out SlpArrayList scaleStsList)
        {
            // In department mode, with a definition that lists its scales, only those scales are
            // queried; otherwise the server's whole list is returned.
            scaleStsList = null;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if ((m_DbDef != null) && (m_DbDef.m_aScales != null) &&
                    (m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment))
                {
                    nErrCode = m_ScaleServer.GetScaleStatusList(m_nSessionId, m_DbDef.m_aScales, out scaleStsList);
                }
                else
                {
                    nErrCode = m_ScaleServer.GetScaleStatusList(m_nSessionId, out scaleStsList);
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetScaleStatusList(SlpScaleModel nModel, out SlpArrayList scaleStsList)
        {
            // Model-filtered version, with the same department rule for restricting the scales.
            scaleStsList = null;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if ((m_DbDef != null) && (m_DbDef.m_aScales != null) &&
                    (m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment))
                {
                    nErrCode = m_ScaleServer.GetScaleStatusList(m_nSessionId, (int)nModel, m_DbDef.m_aScales, out scaleStsList);
                }
                else
                {
                    nErrCode = m_ScaleServer.GetScaleStatusList(m_nSessionId, (int)nModel, out scaleStsList);
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetScaleElogList(out SlpArrayList aScaleElogList)
        {
            // Event log entries of the scales; the list stays null on failure.
            aScaleElogList = null;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.GetScaleElogList(m_nSessionId, out aScaleElogList);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ClearScaleElog(int nScaleId, bool bClearComms, bool bClearScales, bool bClearAlarmOnly)
        {
            // Clears scale event log entries of one scale; the three flags are passed through
            // unchanged.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.ClearScaleElog(m_nSessionId, nScaleId, bClearComms, bClearScales, bClearAlarmOnly);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetScaleInfoList(ArrayList aScaleIds, out SlpArrayList aScaleInfoList)
        {
            // Information for the listed scale ids.
            aScaleInfoList = null;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.GetScaleInfoList(m_nSessionId, aScaleIds, out aScaleInfoList);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode EnableScales(ArrayList aScales, bool bEnable)
        {
            // Enables or disables the listed scales on the scale server.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.EnableScales(m_nSessionId, aScales, bEnable);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ClearWaitingData(ArrayList aScales)
        {
            // Clears data still waiting to be sent to the listed scales.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.ClearWaitingData(m_nSessionId, aScales);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode UpdateServiceJournal()
        {
            // Copies the service journal entries of each locally known scale onto the scale with
            // the same id in a freshly fetched, locked copy of the server's scale settings, writes
            // that copy back and unlocks it. Scales missing on either side are left alone. It does
            // nothing in standalone mode.
            SlpErrCode nErrCode = SlpErrCode.OK;
            int i;
            int j;
            bool bFound = false;
            if (m_bIsRemoteServer == false)
            {
                return nErrCode;
            }
            object aScaleDefs;
            // true takes the lock on the scale settings, so no other session changes them between
            // this read and the write below.
            nErrCode = GetSetupObject(SlpSetupType.ScaleSettings, true, out aScaleDefs);
            if (nErrCode != SlpErrCode.OK)
            {
                return nErrCode;
            }
            SlpScaleSettings scaleSettings = (SlpScaleSettings)aScaleDefs;
            // Carry the service journal entries over to the server's scale settings
            for (i = 0; i < m_Setup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scaleDef = (SlpScaleDef)m_Setup.m_ScaleSettings.m_aScaleDefs[i];
                bFound = false;
                // The inner search stops at the first matching id.
                for (j = 0; ((bFound == false) && (j < scaleSettings.m_aScaleDefs.Count)); j++)
                {
                    SlpScaleDef scaleDef2 = (SlpScaleDef)scaleSettings.m_aScaleDefs[j];
                    if (scaleDef2.m_nId == scaleDef.m_nId)
                    {
                        scaleDef2.m_ServiceJournal.m_aJournalEntries = scaleDef.m_ServiceJournal.m_aJournalEntries;
                        bFound = true;
                    }
                }
            }
            nErrCode = PutSetupObject(SlpSetupType.ScaleSettings, scaleSettings);
            // The lock is released whatever PutSetupObject returned, and the put's result is what
            // the method returns.
            LockSetupObject(SlpSetupType.ScaleSettings, false);
            return nErrCode;
        }

        public SlpErrCode UpdateScaleConfigTable(int nDataSetId, SlpScaleConfig scaleConfig)
        {
            // Stores the scale configuration as record 1 of the ScaleConfig table: number 1, the
            // model's enum name as text, the data set id and the serialized configuration bytes.
            ArrayList aFields = new ArrayList();
            ArrayList aRecords = new ArrayList();
            ArrayList aRecord = new ArrayList();

            SlpErrCode nErrCode = SlpErrCode.OK;

            try
            {
                aFields.Add(SCALE_CONFIG_FIELDS.CONFIG_NO);
                aFields.Add(SCALE_CONFIG_FIELDS.NAME);
                aFields.Add(SCALE_CONFIG_FIELDS.DATASET);
                aFields.Add(SCALE_CONFIG_FIELDS.CONFIG_DATA);

                aRecord.Add(1);
                aRecord.Add(scaleConfig.m_ScaleConfigSetup.m_nModel.ToString());
                aRecord.Add(nDataSetId);

                SlpCommsSerialize theScaleConfigSerialize = null;
                byte[] dummyOut = new byte[1024];

                // ConvertToScale fills a 1024-byte work buffer and returns a serializer whose
                // first DataSize bytes are stored; any error is returned before the table is
                // updated.
                nErrCode = scaleConfig.ConvertToScale(dummyOut, dummyOut.Length, scaleConfig.m_ScaleConfigSetup.m_nModel, out theScaleConfigSerialize);
                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                aRecord.Add(theScaleConfigSerialize.GetByteData(0, theScaleConfigSerialize.DataSize));
                aRecords.Add(aRecord);

                nErrCode = SubmitRecordUpdates(SlpDataTableId.ScaleConfig, aFields, aRecords);
            }
            catch (Exception e)
            {
                m_EventLog.LogException(e);
                nErrCode = SlpErrCode.DbUpdateError;
            }
            return nErrCode;
        }
        public SlpErrCode UpdateUni7ScaleConfigTable(int nDataSetId, SlpScaleUni7Config scaleConfig)
        {
            // Uni-7 version of UpdateScaleConfigTable: same record layout.
            ArrayList aFields = new ArrayList();
            ArrayList aRecords = new ArrayList();
            ArrayList aRecord = new ArrayList();

            SlpErrCode nErrCode = SlpErrCode.OK;

            try
            {
                aFields.Add(SCALE_CONFIG_FIELDS.CONFIG_NO);
                aFields.Add(SCALE_CONFIG_FIELDS.NAME);
                aFields.Add(SCALE_CONFIG_FIELDS.DATASET);
                aFields.Add(SCALE_CONFIG_FIELDS.CONFIG_DATA);

                aRecord.Add(1);
                aRecord.Add(scaleConfig.m_ScaleConfigSetup.m_nModel.ToString());
                aRecord.Add(nDataSetId);

                SlpCommsSerialize theScaleConfigSerialize = null;
                // The Uni-7 configuration needs a larger buffer than the other models
                byte[] dummyOut = new byte[8192];
                nErrCode = scaleConfig.ConvertToScale(dummyOut, dummyOut.Length, scaleConfig.m_ScaleConfigSetup.m_nModel, out theScaleConfigSerialize);
                if (nErrCode != SlpErrCode.OK)
                {
                    return nErrCode;
                }
                aRecord.Add(theScaleConfigSerialize.GetByteData(0, theScaleConfigSerialize.DataSize));
                aRecords.Add(aRecord);

                nErrCode = SubmitRecordUpdates(SlpDataTableId.ScaleConfig, aFields, aRecords);
            }
            catch (Exception e)
            {
                m_EventLog.LogException(e);
                nErrCode = SlpErrCode.DbUpdateError;
            }
            return nErrCode;
        }

        public SlpErrCode UpdateNet4ScaleConfigTable(int nScaleId, int nDataSetId, SlpScaleNet4Config scaleConfig)
        {
            // Writes two records: the cached configuration data as record 1 of ScaleConfig, and
            // the cached adjustment data under the scale id in ScaleConfigAdjust.
            ArrayList aFields = new ArrayList();
            ArrayList aRecords = new ArrayList();
            ArrayList aRecord = new ArrayList();

            SlpErrCode nErrCode = SlpErrCode.OK;

            try
            {
                aFields.Add(SCALE_CONFIG_FIELDS.CONFIG_NO);
                aFields.Add(SCALE_CONFIG_FIELDS.NAME);
                aFields.Add(SCALE_CONFIG_FIELDS.DATASET);
                aFields.Add(SCALE_CONFIG_FIELDS.CONFIG_DATA);

                aRecord.Add(1);
                aRecord.Add(scaleConfig.m_ScaleConfigSetup.m_nModel.ToString());
                aRecord.Add(nDataSetId);
                aRecord.Add(scaleConfig.m_aAllDataCache);
                aRecords.Add(aRecord);

                nErrCode = SubmitRecordUpdates(SlpDataTableId.ScaleConfig, aFields, aRecords);


                // The lists are cleared and reused for the second submit, whose code replaces the
                // first one's as the result.
                aFields.Clear();
                aRecord.Clear();
                aRecords.Clear();

                aFields.Add(SCALE_CONFIG_ADJUST_FIELDS.CONFIG_NO);
                aFields.Add(SCALE_CONFIG_ADJUST_FIELDS.CONFIG_DATA);

                aRecord.Add(nScaleId);
                aRecord.Add(scaleConfig.m_aAllDataCache_Adjust);
                aRecords.Add(aRecord);

                nErrCode = SubmitRecordUpdates(SlpDataTableId.ScaleConfigAdjust, aFields, aRecords);
            }
            catch (Exception e)
            {
                m_EventLog.LogException(e);
                nErrCode = SlpErrCode.DbUpdateError;
            }
            return nErrCode;
        }

        public SlpErrCode AssignKeyboardToScale(int nScaleId, int nMachineId, int nKeyboardId, bool bSendToScales, out int nReqId)
        {
            // Forwards a keyboard assignment; the following Assign methods follow the same
            // pattern. Each returns a request id for tracking the scale work, which stays 0 when
            // the call fails.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignKeyboardToScale(m_nSessionId, nScaleId, nMachineId, nKeyboardId, bSendToScales, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode AssignIndexToScale(int nScaleId, int nIndexId, out int nReqId)
        {
            // Index assignment for one scale.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignIndexToScale(m_nSessionId, nScaleId, nIndexId, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode AssignCategoryToScale(int nScaleId, int nCategoryId, out int nReqId)
        {
            // Category assignment for one scale.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignCategoryToScale(m_nSessionId, nScaleId, nCategoryId, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode AssignScrollToScale(int nScaleId, int nScrollId, out int nReqId)
        {
            // Scroll assignment for one scale.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignScrollToScale(m_nSessionId, nScaleId, nScrollId, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode AssignUni7PresetToScale(int nScaleId, int nIndexId, long nRecNo, out int nReqId)
        {
            // Uni-7 preset assignment also names the record number.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignUni7PresetToScale(m_nSessionId, nScaleId, nIndexId, nRecNo, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode AssignUni3PresetToScale(int nScaleId, int nIndexId, long nRecNo, bool bSendToScales, out int nReqId)
        {
            // Uni-3 preset assignment can also ask for an immediate send to the scales.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignUni3PresetToScale(m_nSessionId, nScaleId, nIndexId, nRecNo, bSendToScales, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode AssignNet4PresetToScale(int nScaleId, int nIndexId, long nRecNo, int nScaleType, out int nReqId)
        {
            // Net-4 preset assignment passes the scale type as well.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignNet4PresetToScale(m_nSessionId, nScaleId, nIndexId, nRecNo, nScaleType, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode SetNet4ScaleErrorsToScale(int nScaleId, SlpArrayList aScaleErrors)
        {
            // Sets the error list of one Net-4 scale; no request id is involved.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.SetNet4ScaleErrorsToScale(m_nSessionId, nScaleId, aScaleErrors);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode AssignSrPresetToScale(int nScaleId, int nIndexId, out int nReqId)
        {
            // SR preset assignment for one scale.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignSrPresetToScale(m_nSessionId, nScaleId, nIndexId, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode AssignLabelSpecSettingToScale(int nScaleId, int nIndexId, out int nReqId)
        {
            // Label specification assignment for one scale.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignLabSpecSettingToScale(m_nSessionId, nScaleId, nIndexId, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        public SlpErrCode AssignCasetteSettingToScale(int nScaleId, int nIndexId, out int nReqId)
        {
            // Cassette setting assignment for one scale.
            nReqId = 0;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.AssignCasetteSettingToScale(m_nSessionId, nScaleId, nIndexId, out nReqId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        public bool IsScaleAssignedToDb(int nScaleId)
        {
            // Outside department mode every scale counts as assigned. In department mode the scale
            // must be in the scale list of the definition whose id is m_nLastDbIdx, and a
            // definition with no list accepts all scales. With no open database or no matching
            // definition the answer is false.
            try
            {
                if (m_dbSettings.m_nMode != SlpDbMode.slpDbModeDepartment)
                {
                    return true;
                }
                if (!m_bIsDbOpen)
                {
                    return false;
                }

                foreach (SlpDbDef dbDef in m_dbSettings.m_aDbDefs)
                {
                    if (dbDef.m_nId == m_nLastDbIdx)
                    {
                        if (dbDef.m_aScales == null)
                        {
                            return true;
                        }

                        foreach (int nId in dbDef.m_aScales)
                        {
                            if (nId == nScaleId)
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }

            return false;
        }
        public SlpErrCode AddWorkFile(string sFileName, out int nFileId)
        {
            // Registers an existing file path with the scale server. This is allowed only with a
            // localhost server; remote clients get FileNotExist and use the block upload in
            // SendFileToServer instead.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nFileId = -1;
            if (!IsLocalHost)
            {
                return SlpErrCode.FileNotExist;
            }
            try
            {
                nErrCode = m_ScaleServer.AddWorkFile(m_nSessionId, sFileName, out nFileId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode AddWorkFile(out int nFileId)
        {
            // Creates an empty work file on the server, to be filled with WriteToWorkFile.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nFileId = -1;
            try
            {
                nErrCode = m_ScaleServer.AddWorkFile(m_nSessionId, "", out nFileId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode WriteToWorkFile(int nFileId, byte[] aData)
        {
            // Appends one block of data to the work file.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.WriteToWorkFile(m_nSessionId, nFileId, aData);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ReadFromWorkFile(int nFileId, ref int nOffset, out byte[] aData, out bool bEof)
        {
            // The ref offset lets successive calls continue where the previous one stopped, and
            // bEof marks the last block.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aData = null;
            bEof = false;
            try
            {
                nErrCode = m_ScaleServer.ReadFromWorkFile(m_nSessionId, nFileId, ref nOffset, out aData, out bEof);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode RemoveWorkFile(int nFileId)
        {
            // Removes a work file from the server.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.RemoveWorkFile(m_nSessionId, nFileId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode SendFileToServer(string sFileName, out int nFileId)
        {
            // Makes a local file available to the server as a work file. A localhost server is
            // only given the path; a remote one gets the contents in blocks of at most
            // SlpWorkFileList.nMaxBlockSize bytes. A missing file gives FileNotExist.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nFileId = -1;

            if (!File.Exists(sFileName))
            {
                return SlpErrCode.FileNotExist;
            }
            try
            {
                if (IsLocalHost)
                {
                    nErrCode = AddWorkFile(sFileName, out nFileId);
                }
                else
                {
                    nErrCode = AddWorkFile(out nFileId);
                    if (nErrCode == SlpErrCode.OK)
                    {
                        FileStream readFile = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
                        long nFileSize = readFile.Length;

                        int nReadSize;
                        int nTotalSize = 0;
                        // E.g. a 2500-byte file with a 1000-byte maximum is sent as 1000, 1000 and
                        // then a new 500-byte buffer; the loop ends when the total reaches the
                        // file size. An empty file sends nothing.
                        if (nFileSize > SlpWorkFileList.nMaxBlockSize)
                        {
                            nReadSize = SlpWorkFileList.nMaxBlockSize;
                        }
                        else
                        {
                            nReadSize = (int)nFileSize;
                        }
                        byte[] aData = new byte[nReadSize];
                        while (nTotalSize < nFileSize)
                        {
                            readFile.Read(aData, 0, nReadSize);
                            WriteToWorkFile(nFileId, aData);
                            nTotalSize += nReadSize;

                            if (nFileSize - nTotalSize < SlpWorkFileList.nMaxBlockSize)
                            {
                                nReadSize = (int)(nFileSize - nTotalSize);
                                if (nReadSize > 0)
                                {
                                    aData = new byte[nReadSize];
                                }
                            }
                        }
                        readFile.Close();
                    }
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetFileFromServer(int nFileId, string sFileName)
        {
            // Counterpart of SendFileToServer. With a localhost server it only checks that the
            // file exists at the path; otherwise it reads the work file block by block from offset
            // 0 until the server reports end of file, writing each non-empty block.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (IsLocalHost)
                {
                    if (!File.Exists(sFileName))
                    {
                        nErrCode = SlpErrCode.FileNotExist;
                    }
                }
                else
                {
                    FileStream writeFile = new FileStream(sFileName, FileMode.Create, FileAccess.Write);
                    bool bEof = false;
                    int nOffset = 0;
                    byte[] aData;
                    while (!bEof)
                    {

                        ReadFromWorkFile(nFileId, ref nOffset, out aData, out bEof);
                        if (aData.Length > 0)
                        {
                            writeFile.Write(aData, 0, aData.Length);
                        }
                    }
                    writeFile.Close();
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }


        public SlpErrCode SendNutrIngredToScales(ArrayList aModifiedRecords, ArrayList aDeletedRecords, SlpDataTableId nImportData, out int nReqId, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            // Sends imported changes to the scales in two forms. Ordinary scales get one command
            // per record: deletes of the import table, sends of the import table, then PLU sends
            // for modified and deleted records, each group in ascending record order.
            // Image-capable models (SpectrumNet4, UNI7, UNI8, UNI10, UNI9) get list commands whose
            // m_Tag holds the sorted record list. In batch mode it returns at once with nReqId -1.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nReqId = -1;
            scalelist = new ArrayList();
            cmdlist = new ArrayList();
            if (IsBatchMode)
            {
                return nErrCode;
            }

            ArrayList theCommands = new ArrayList();
            SlpScaleCmd slpCmd, slpNewCmd;
            bool bFound = false;
            scalelist = new ArrayList();
            cmdlist = new ArrayList();
            int i;

            // Image-capable scales receive list commands instead of per-record commands
            ArrayList aApoScales = new ArrayList();
            ArrayList aNormalScales = new ArrayList();
            for (i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scaleDef = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
                if (scaleDef.m_nModel == SlpScaleModel.SpectrumNet4 || scaleDef.m_nModel == SlpScaleModel.UNI7 || scaleDef.m_nModel == SlpScaleModel.UNI8 || scaleDef.m_nModel == SlpScaleModel.UNI10 || scaleDef.m_nModel == SlpScaleModel.UNI9)
                {
                    aApoScales.Add(scaleDef.m_nId);
                }
                else
                {
                    aNormalScales.Add(scaleDef.m_nId);
                }
            }
            ArrayList aCmdList = new ArrayList();

            // Insertion into place by start record number, e.g. deleted 5, 2 and 9 end up as 2, 5,
            // 9.
            foreach (long nRecNo in aDeletedRecords)
            {
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nImportData, nRecNo, nRecNo);
                bFound = false;
                for (i = 0; (bFound == false) && (i < theCommands.Count); i++)
                {
                    slpNewCmd = (SlpScaleCmd)theCommands[i];
                    if (nRecNo < slpNewCmd.m_nStartRecNo)
                    {
                        theCommands.Insert(i, slpCmd);
                        bFound = true;
                    }
                }
                if (bFound == false)
                {
                    theCommands.Add(slpCmd);
                }
            }
            // List form of the deletes: one non-serial delete command tagged with the sorted
            // deleted numbers and, for non-PLU imports, a PLU send tagged with the same list.
            if (aDeletedRecords.Count > 0)
            {
                SlpScaleCmd slpCmd2;
                slpCmd2 = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nImportData, 1, 1);
                slpCmd2.m_bIsSerial = false;
                aDeletedRecords.Sort();
                slpCmd2.m_Tag = aDeletedRecords;
                aCmdList.Add(slpCmd2);
                if (nImportData != SlpDataTableId.PLU)
                {
                    SlpScaleCmd cmdPluDel;
                    cmdPluDel = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                    cmdPluDel.m_bIsSerial = false;
                    aModifiedRecords.Sort();
                    cmdPluDel.m_Tag = aDeletedRecords;
                    aCmdList.Add(cmdPluDel);
                }
            }
            // Each later group searches only from its own start index, so it stays after the
            // earlier groups; e.g. with deletes [2, 5, 9], a modified 3 goes after 9, not before
            // 5.
            int nNormalCmdCount = theCommands.Count;
            foreach (long nRecNo in aModifiedRecords)
            {
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nImportData, nRecNo, nRecNo);
                bFound = false;
                for (i = nNormalCmdCount; (bFound == false) && (i < theCommands.Count); i++)
                {
                    slpNewCmd = (SlpScaleCmd)theCommands[i];
                    if (nRecNo < slpNewCmd.m_nStartRecNo)
                    {
                        theCommands.Insert(i, slpCmd);
                        bFound = true;
                    }
                }
                if (bFound == false)
                {
                    theCommands.Add(slpCmd);
                }
            }
            // List form of the modifications, plus a PLU send of them for non-PLU imports.
            if (aModifiedRecords.Count > 0)
            {
                SlpScaleCmd slpCmd1;
                slpCmd1 = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nImportData, 1, 1);
                slpCmd1.m_bIsSerial = false;
                aModifiedRecords.Sort();
                slpCmd1.m_Tag = aModifiedRecords;
                aCmdList.Add(slpCmd1);
                if (nImportData != SlpDataTableId.PLU)
                {
                    SlpScaleCmd cmdPluSave;
                    cmdPluSave = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                    cmdPluSave.m_bIsSerial = false;
                    aModifiedRecords.Sort();
                    cmdPluSave.m_Tag = aModifiedRecords;
                    aCmdList.Add(cmdPluSave);
                }
            }
            // The PLU sends for modified records form their own sorted group after the
            // import-table sends.
            nNormalCmdCount = theCommands.Count;
            foreach (long nRecNo in aModifiedRecords)
            {
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, nRecNo, nRecNo);
                bFound = false;
                for (i = nNormalCmdCount; (bFound == false) && (i < theCommands.Count); i++)
                {
                    slpNewCmd = (SlpScaleCmd)theCommands[i];
                    if (nRecNo < slpNewCmd.m_nStartRecNo)
                    {
                        theCommands.Insert(i, slpCmd);
                        bFound = true;
                    }
                }
                if (bFound == false)
                {
                    theCommands.Add(slpCmd);
                }
            }
            // Deleted records are also followed by PLU sends, in their own sorted group at the
            // end.
            nNormalCmdCount = theCommands.Count;
            foreach (long nRecNo in aDeletedRecords)
            {
                slpCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, nRecNo, nRecNo);
                bFound = false;
                for (i = nNormalCmdCount; (bFound == false) && (i < theCommands.Count); i++)
                {
                    slpNewCmd = (SlpScaleCmd)theCommands[i];
                    if (nRecNo < slpNewCmd.m_nStartRecNo)
                    {
                        theCommands.Insert(i, slpCmd);
                        bFound = true;
                    }
                }
                if (bFound == false)
                {
                    theCommands.Add(slpCmd);
                }
            }
            // When ordinary scales exist they get the per-record list; otherwise image-capable
            // scales get the list commands. Without splitting, when both kinds exist, the
            // image-capable scales then get the list commands as a second request whose id
            // replaces nReqId. With splitting, those scale ids and commands are returned in
            // scalelist and cmdlist instead.
            if (theCommands.Count > 0)
            {
                if (aNormalScales.Count > 0)
                {
                    nErrCode = RequestScaleOp(aNormalScales, theCommands, out nReqId);
                }
                else if (aApoScales.Count > 0)
                {
                    nErrCode = RequestScaleOp(aApoScales, aCmdList, out nReqId);
                }

                if (bSplitCmd == false)
                {
                    if ((aApoScales.Count > 0) && (aNormalScales.Count > 0))
                    {
                        nErrCode = RequestScaleOp(aApoScales, aCmdList, out nReqId);
                    }
                }
                else
                {
                    if (aNormalScales.Count > 0)
                    {
                        scalelist = (ArrayList)aApoScales.Clone();
                        cmdlist = (ArrayList)aCmdList.Clone();
                    }
                }
            }
            return nErrCode;
        }

        public SlpErrCode SetNet4ImageDirPath()
        {
            // Passes the open definition to the scale server to set its Net-4 image folder;
            // refused in batch mode.
            if (IsBatchMode)
            {
                return SlpErrCode.OpNotOkInBatchMode;
            }

            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                m_ScaleServer.SetNet4ImageDirPath(m_DbDef);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        public SlpErrCode SetUni8ImageDirPath()
        {
            // Uni-8 version of the image folder setting, with the same batch-mode refusal.
            if (IsBatchMode)
            {
                return SlpErrCode.OpNotOkInBatchMode;
            }

            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                m_ScaleServer.SetUni8ImageDirPath(m_DbDef);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        public SlpErrCode SetUni10ImageDirPath()
        {
            // Uni-10 version of the image folder setting.
            if (IsBatchMode)
            {
                return SlpErrCode.OpNotOkInBatchMode;
            }

            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                m_ScaleServer.SetUni10ImageDirPath(m_DbDef);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        #region Event recording
        public void LogAddition(SlpDbTable table, long nRecNo)
        {
            // The logging helpers hand the shared event log and the current user name to the
            // table's own log methods; record numbers are turned into strings first, and failures
            // are only logged.
            try
            {
                table.LogAddition(m_EventLog, m_sUserName, Convert.ToString(nRecNo));
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void LogAddition(SlpDbTable table, string sKeyValue)
        {
            // Logs an addition identified by a key value.
            try
            {
                table.LogAddition(m_EventLog, m_sUserName, sKeyValue);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void LogAddition(SlpDbTable table, ArrayList aRecNo)
        {
            // Logs additions for a list of record numbers.
            try
            {
                table.LogAddition(m_EventLog, m_sUserName, aRecNo);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void LogUpdate(SlpDbTable table, long nRecNo)
        {
            // Logs an update of one numbered record.
            try
            {
                table.LogUpdate(m_EventLog, m_sUserName, Convert.ToString(nRecNo));
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void LogUpdate(SlpDbTable table, string sKeyValue)
        {
            try
            {
                table.LogUpdate(m_EventLog, m_sUserName, sKeyValue);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void LogUpdate(SlpDbTable table, ArrayList aRecNo)
        {
            try
            {
                table.LogUpdate(m_EventLog, m_sUserName, aRecNo);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void LogDeletionAll(SlpDbTable table)
        {
            try
            {
                table.LogDeletionAll(m_EventLog, m_sUserName);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void LogDeletion(SlpDbTable table, long nStartRec, long nEndRec)
        {
            // Range form, with both ends as strings; a single key below is logged as both start
            // and end.
            try
            {
                table.LogDeletion(m_EventLog, m_sUserName, Convert.ToString(nStartRec), Convert.ToString(nEndRec));
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void LogDeletion(SlpDbTable table, string sKeyValue)
        {
            try
            {
                table.LogDeletion(m_EventLog, m_sUserName, sKeyValue, sKeyValue);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void LogDeletion(SlpDbTable table, ArrayList aRecNo)
        {
            try
            {
                table.LogDeletion(m_EventLog, m_sUserName, aRecNo);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
        #endregion

        #region Client access control

        public bool IsOperationSupported(SlpOperationId nOperation)
        {
            // Both the setup and the user must allow the operation. Before login, with no user or
            // no setup, everything is allowed; the same rule applies to the checks below.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                return m_Setup.IsOperationSupported(nOperation) && m_UserSettings.IsOperationSupported(nOperation);
            }
        }

        public bool IsDataViewSupported(SlpDataTableId nTableId)
        {
            // View right: the table must be supported by the setup and viewable by the user.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                return m_Setup.IsDataSupported(nTableId) && m_UserSettings.IsDataViewSupported(nTableId);
            }
        }

        public bool IsDataUpdateSupported(SlpDataTableId nTableId)
        {
            // Update right, combined with setup support in the same way.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                return m_Setup.IsDataSupported(nTableId) && m_UserSettings.IsDataUpdateSupported(nTableId);
            }
        }

        public bool IsDataDeleteSupported(SlpDataTableId nTableId)
        {
            // Delete right, combined with setup support.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                return m_Setup.IsDataSupported(nTableId) && m_UserSettings.IsDataDeleteSupported(nTableId);
            }
        }

        public bool IsDataAddSupported(SlpDataTableId nTableId)
        {
            // Add right, combined with setup support.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                return m_Setup.IsDataSupported(nTableId) && m_UserSettings.IsDataAddSupported(nTableId);
            }
        }

        public bool IsReportSupported(SlpReportId nReportId)
        {
            // Report availability from the setup and the user together.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                return m_Setup.IsReportSupported(nReportId) && m_UserSettings.IsReportSupported(nReportId);
            }
        }

        public bool IsDisplayPluField(int nFieldId)
        {
            // A PLU field is shown only when it exists, is enabled and set for display in the
            // setup, and the user may see it.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                SlpField slpField = m_Setup.m_aPluFields.GetSlpField(nFieldId);
                return (slpField != null) && slpField.m_bIsEnabled && slpField.m_bIsDisplay && m_UserSettings.IsDisplayPluField(nFieldId);
            }
        }

        public bool IsDisplayItemField(int nFieldId)
        {
            // Same rule for item fields.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                SlpField slpField = m_Setup.m_aItemFields.GetSlpField(nFieldId);
                return (slpField != null) && slpField.m_bIsEnabled && slpField.m_bIsDisplay && m_UserSettings.IsDisplayItemField(nFieldId);
            }
        }


        public bool IsDisplayPriceZones(int nFieldId)
        {
            // Only the user's setting decides here once logged in.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            return m_UserSettings.IsDisplayPriceZones(nFieldId);
        }

        public bool IsScaleStatusButtonSupported(ScaleStatusButtons nScaleStatusButton)
        {
            // The button must be allowed by the general scale-status permissions and by the user.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                return m_Setup.m_GeneralSettings.m_aScaleStatusPermissions.GetSetting((int)nScaleStatusButton) && m_UserSettings.IsScaleStatusButtonSupported(nScaleStatusButton);
            }
        }

        public bool IsDataSendReceiveSupported(SlpDataTableId nTableId)
        {
            // When the SlpOldVisibleSetting setting is off, every table is allowed; only when it
            // is on do setup support and user rights decide.
            if ((m_UserSettings == null) || (m_Setup == null))
            {
                return true;
            }
            else
            {
                if (m_Setup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.SlpOldVisibleSetting) == false)
                {
                    return true;
                }

                return m_Setup.IsDataSupported(nTableId) && m_UserSettings.IsDataSendReceiveSupported(nTableId);
            }
        }
        #endregion

        #region User properties

        /// <summary>
        /// Saves the size (Width and Height properties arranged as string.) for the requested form using SetUserProperty().
        /// </summary>
        /// <param name="form"></param>
        public void SaveFormSizeForUser(Form form)
        {
            // The key is the form's full type name plus "_SizeInfo", e.g. "App.MainForm_SizeInfo"
            // stored with the value "800,600".
            string key = form.GetType().ToString() + "_SizeInfo";
            string val = string.Format("{0},{1}", form.Size.Width, form.Size.Height);
            SetUserProperty(key, val);
        }

        /// <summary>
        /// Resets the form size by obtaining size values using GetUserProperty().
        /// </summary>
        /// <param name="form"></param>
        public void RestoreFormSizeForUser(Form form)
        {
            string key = form.GetType().ToString() + "_SizeInfo";
            string val = GetUserProperty(key);

            // A missing value, or one without exactly two parts, leaves the size unchanged; a
            // non-numeric part makes Convert.ToInt32 throw to the caller.
            if (val != null)
            {
                char[] separator = new char[] { ',' };
                string[] valArray = val.Split(separator);
                if (valArray.Length == 2)
                {
                    form.Size = new Size(Convert.ToInt32(valArray[0]), Convert.ToInt32(valArray[1]));
                }
            }
        }

        public string GetUserProperty(string sKey)
        {
            // Returns "" when the call fails with a non-socket error, otherwise whatever the
            // server returns; InitializeDb treats null as no stored value.
            string mSetValue = "";
            try
            {
                mSetValue = m_SetupServer.GetUserProperty(m_nSessionId, sKey);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            return mSetValue;
        }

        public void SetUserProperty(string sKey, string sValue)
        {
            // Stores a per-user value on the setup server under the session's user.
            try
            {
                m_SetupServer.SetUserProperty(m_nSessionId, sKey, sValue);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void EraseUserProperty(string sKey)
        {
            // Removes a per-user value; failures are only logged.
            try
            {
                m_SetupServer.EraseUserProperty(m_nSessionId, sKey);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
        #endregion

        #region Batch file operations
        public SlpErrCode StartBatchMode(ref int nBatchId, string sBatchName)
        {
            // Needs an open database. On success batch mode starts and the PLU summary cache is
            // dropped, so the next read fetches it again.
            SlpErrCode nErrCode = SlpErrCode.OK;
            if (!m_bIsDbOpen)
            {
                return SlpErrCode.DbNotOpen;
            }
            try
            {
                nErrCode = m_DbServer.StartBatchMode(m_nSessionId, ref nBatchId, sBatchName);
                if (nErrCode == SlpErrCode.OK)
                {
                    m_bIsBatchMode = true;
                    m_aPluSummary = null;
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode LoadBatch(int nBatchId, out int nRequestId)
        {
            // Loading a batch is refused while in batch mode; nRequestId stays -1 then.
            nRequestId = -1;

            if (IsBatchMode)
            {
                return SlpErrCode.OpNotOkInBatchMode;
            }

            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_DbServer.LoadBatch(m_nSessionId, nBatchId, out nRequestId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode EndBatchMode()
        {
            // The flag is cleared before the server call, so the client leaves batch mode even
            // when the call fails; the PLU cache is dropped only after a call that returns.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                m_bIsBatchMode = false;
                nErrCode = m_DbServer.EndBatchMode(m_nSessionId);
                m_aPluSummary = null;
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetBatchInfo(int nBatchId, out ArrayList batchDefs, out ArrayList batchSummaries)
        {
            // Both lists stay null when the call fails.
            batchSummaries = null;
            batchDefs = null;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_DbServer.GetBatchInfo(m_nSessionId, nBatchId, out batchDefs, out batchSummaries);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode SetBatchInfo(SlpBatchDef batchDef, SlpBatchSummary batchSummary)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_DbServer.SetBatchInfo(m_nSessionId, batchDef, batchSummary);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode DeleteBatch(int nBatchId)
        {
            // Deleting a batch is refused while in batch mode.
            if (IsBatchMode)
            {
                return SlpErrCode.OpNotOkInBatchMode;
            }

            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_DbServer.DeleteBatch(m_nSessionId, nBatchId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public bool IsBatchMode
        {
            get { return m_bIsBatchMode; }
        }
        #endregion

        public SlpErrCode RefreshSetup()
        {
            // Fetches the full setup for the session and, on success, makes it the
            // application-wide setup and publishes this client's log to the application. Many
            // checks in this class read m_Setup afterwards.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_SetupServer.RefreshSetup(m_nSessionId, out m_Setup);
                if (nErrCode == SlpErrCode.OK)
                {
                    SlpApp.theApp.theSetup = m_Setup;
                    SlpApp.theApp.m_EventLog = m_EventLog;
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ApplySetupToScales()
        {
            // Asks the scale server to push the current setup to the scales.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.ApplySetupToScales(m_nSessionId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetSetupObject(SlpSetupType nSetupType, bool bLock, out object setupObject)
        {
            // With bLock true the object is locked on the server for this session until
            // LockSetupObject releases it. In standalone mode the result is passed through
            // SlpArchive.MakeObjectCopy before it is returned.
            setupObject = null;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_SetupServer.GetSetupObject(m_nSessionId, nSetupType, bLock, out setupObject);

                if (((nErrCode == SlpErrCode.OK) && (m_bIsRemoteServer == false)))
                {
                    setupObject = SlpArchive.MakeObjectCopy((ISlpSetupItem)setupObject);
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode LockSetupObject(SlpSetupType nSetupType, bool bLock)
        {
            // Locks or unlocks one setup object type for this session.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_SetupServer.LockSetupObject(m_nSessionId, nSetupType, bLock);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode PutSetupObject(SlpSetupType nSetupType, object setupObject)
        {
            // Non-admin write.
            return PutSetupObject(nSetupType, setupObject, false);
        }

        public SlpErrCode PutSetupObject(SlpSetupType nSetupType, object setupObject, bool bAdminFlag)
        {
            // Sets the event handler's m_bIgnoreSetupRefresh for the time of the write and the
            // following RefreshSetup, and resets it in finally. The refresh result is not part of
            // the returned code.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                if (m_ClientEventHandler != null)
                {
                    m_ClientEventHandler.m_bIgnoreSetupRefresh = true;
                }
                nErrCode = m_SetupServer.PutSetupObject(m_nSessionId, nSetupType, setupObject, bAdminFlag);
                RefreshSetup();
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            finally
            {
                if (m_ClientEventHandler != null)
                {
                    m_ClientEventHandler.m_bIgnoreSetupRefresh = false;
                }
            }
            return nErrCode;
        }

        public SlpErrCode SaveSetupToFile(string sFileName)
        {
            // Writes the server's setup image bytes to the file, replacing any existing one.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                byte[] aSetupImage;
                nErrCode = m_SetupServer.GetSetupImage(m_nSessionId, out aSetupImage);
                if (nErrCode == SlpErrCode.OK)
                {
                    FileStream file = new FileStream(sFileName, FileMode.Create, FileAccess.Write);
                    file.Write(aSetupImage, 0, aSetupImage.Length);
                    file.Close();
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode LoadSetupFromFile(string sFileName)
        {
            // Reads the whole file and sends it as the new setup image. On success it writes a
            // server log entry and refreshes the setup; DoAddScaleFirmware is called whether or
            // not the image was accepted.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                FileStream file = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
                byte[] aSetupImage = new byte[file.Length];
                file.Read(aSetupImage, 0, (int)(file.Length));
                file.Close();

                nErrCode = m_SetupServer.PutSetupImage(m_nSessionId, aSetupImage);
                if (nErrCode == SlpErrCode.OK)
                {
                    string sLogMes = string.Format(ResourceManage.GetString("LogUpdatedSetup"), "from file: " + sFileName, m_sUserName);
                    WriteServerLog(sLogMes);
                    RefreshSetup();
                }
                m_SetupServer.DoAddScaleFirmware();
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public string GetErrorMessage(SlpErrCode nErrorId)
        {
            // Text for an error code from SlpUtils, or else the localized "MissingErrorId" format
            // filled with the numeric value as {0} and the enum name as {1}; "" when both are
            // empty or an error occurs.
            try
            {
                string sErrorMessage = SlpUtils.GetErrorMessage(nErrorId);
                if (sErrorMessage != "")
                {
                    return sErrorMessage;
                }

                sErrorMessage = ResourceManage.GetString("MissingErrorId");
                if (sErrorMessage != "")
                {
                    return string.Format(sErrorMessage, (int)nErrorId, nErrorId);
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            return "";
        }

        public void WriteServerLog(string sMsg)
        {
            // Writes a message to the server log under this session.
            try
            {
                m_SetupServer.WriteServerLog(m_nSessionId, sMsg);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
        public SlpErrCode GetScaleStatusListNoLogin(out SlpArrayList scaleStsList)
        {
            // Scale status without a session, e.g. before login.
            scaleStsList = null;
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.GetScaleStatusListNoLogin(out scaleStsList);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode WriteImportLog(SlpCustLogType type, ArrayList aAllRow, SlpArrayList scaleStsList)
        {
            // Import log writes go straight to the database server without a session id.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_DbServer.WriteImportLog(type, aAllRow, scaleStsList);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public void WriteImportSummaryLog(string sDbName, string sImportFile, int nModifyCount, int nDeletionCount, SlpArrayList scaleStsList)
        {
            // Summary line for an import, also without a session id.
            try
            {
                m_DbServer.WriteImportSummaryLog(sDbName, sImportFile, nModifyCount, nDeletionCount, scaleStsList);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void BackupAllLog()
        {
            // Backs up all logs on the database server; errors are only logged.
            try
            {
                m_DbServer.BackupAllLog();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        public void CompactAllLogFile()
        {
            // Compacts all log files on the database server.
            try
            {
                m_DbServer.CompactAllLogFile();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
        public void CompactSalesTransData()
        {
            // Compacts the sales transaction data on the database server.
            try
            {
                m_DbServer.CompactSalesTransData();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
        public void ConvertMeatCutFile()
        {
            // Forwarded without a try block, so failures reach the caller directly.
            m_DbServer.ConvertMeatCutFile();
        }

        /// <summary>
        /// Converts the meat cut file into the product table, then deletes the converted rows.
        /// </summary>
        /// <param name="sOutputDir"></param>
        public void ConvertMeatCutFileForTWCSTC(string sOutputDir = "")
        {
            // Needs an open definition, and loads the product database for it before the table is
            // read.
            LoadProdDb(m_DbDef.m_nId, "", "");
            SlpDbTable slpProdTable;
            DataTable prodTable;
            GetProdDataTable(SlpProdTableId.CatCut, out slpProdTable, out prodTable);

            // The table from GetProdDataTable is bound here before the conversion uses it.
            slpProdTable.slpDbServer = m_DbServer;
            slpProdTable.SessionId = m_nSessionId;

            m_DbServer.ConvertMeatCutFileForTWCSTC(slpProdTable, prodTable, sOutputDir);
            // After conversion every row still in the product table is deleted one record at a
            // time in ascending order of the first column; e.g. rows 7, 3 and 5 are deleted as 3,
            // 5, 7. Each DeleteProdData call loads the product database and reads the table again
            // on the server.
            foreach (int nRecNo in prodTable.AsEnumerable().OrderBy(x => x[0]).Select(x => Convert.ToInt32(x[0])))
            {
                DeleteProdData(nRecNo, nRecNo);
            }
        }

        public SlpErrCode ExportPlusToServer(SlpDbTable tablePlus, SlpDbTable tableNet4Images, long nRecNo, bool bDelFlag)
        {
            // Reads the PLU row, follows its IMAGE_NO to the image row, and passes both tables and
            // rows with the PLU field setup to the scale server; MissingRow when the PLU cannot be
            // read.
            DataTable rowPlus = null;
            DataTable rowNet4Images = null;
            if (tablePlus.Get(nRecNo, out rowPlus) != SlpErrCode.OK)
            {
                return SlpErrCode.MissingRow;
            }
            // The image number is read from the first returned row, so Get must return at least
            // one row for this record.
            long nImage = tablePlus.GetNumericValue(rowPlus.Rows[0], (int)PLU_FIELDS.IMAGE_NO);
            tableNet4Images.Get(nImage, out rowNet4Images);

            return m_ScaleServer.ExportPlusToServer(tablePlus, tableNet4Images, rowPlus, rowNet4Images, nRecNo, m_Setup.m_aPluFields, bDelFlag);
        }

        public SlpErrCode AllDistribution(SlpDbTable tablePlus, SlpDbTable tableNet4Images, out bool bProcessing)
        {
            // Reads both full tables, then asks the scale server to create its trigger. If that
            // returns false, bProcessing is set and OK is returned without a distribution.
            // Otherwise the distribution runs with the wait cursor shown.
            SlpErrCode nErrCode = SlpErrCode.OK;
            DataTable newTablePlu = null;
            DataTable newTableNet4Image = null;
            bProcessing = false;
            tablePlus.Get(out newTablePlu);
            tableNet4Images.Get(out newTableNet4Image);

            try
            {
                if (m_ScaleServer.CreateTrigger() == false)
                {
                    bProcessing = true;
                    return nErrCode;
                }
                Cursor.Current = Cursors.WaitCursor;
                nErrCode = m_ScaleServer.AllDistribution(m_nSessionId, tablePlus, tableNet4Images, newTablePlu, newTableNet4Image, m_Setup.m_aPluFields);
            }
            catch (Exception excep)
            {
                nErrCode = SlpErrCode.InternalSoftError;
                // Exceptions are rethrown to the caller rather than mapped, and the cursor is
                // restored in finally.
                throw excep;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return nErrCode;
        }

        public SlpErrCode PartDistribution(out bool bNotUnsentData)
        {
            // Partial distribution with the same cursor and rethrow handling; bNotUnsentData comes
            // from the server.
            SlpErrCode nErrCode = SlpErrCode.OK;
            bNotUnsentData = false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                nErrCode = m_ScaleServer.PartDistribution(m_nSessionId, out bNotUnsentData);
            }
            catch (Exception excep)
            {
                nErrCode = SlpErrCode.InternalSoftError;
                throw excep;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return nErrCode;
        }


        // モバイルリソースファイルを取得
        public SlpErrCode ReadFromResourceFile(out byte[] aData, out string fileName)
        {
            // File contents and name come back from the scale server; both stay null on failure.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aData = null;
            fileName = null;
            try
            {
                nErrCode = m_ScaleServer.ReadFromResourceFile(m_nSessionId, out aData, out fileName);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ReadFromMenuXmlFile(out byte[] aData, out string fileName)
        {
            // Same pattern for the menu XML file.
            SlpErrCode nErrCode = SlpErrCode.OK;
            aData = null;
            fileName = null;
            try
            {
                nErrCode = m_ScaleServer.ReadFromMenuXmlFile(m_nSessionId, out aData, out fileName);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        // 画像ファイルの存在確認
        public SlpErrCode ExistsNet4ImageFile(string sFileName, out bool bExists)
        {
            // bExists stays false when the call fails.
            SlpErrCode nErrCode = SlpErrCode.OK;
            bExists = false;
            try
            {
                nErrCode = m_ScaleServer.ExistsNet4ImageFile(m_nSessionId, sFileName, out bExists);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        // Net-4画像フォルダーの存否を確認
        public SlpErrCode ExistsImageDirectory(out string sImageDirPath, out bool bExists)
        {
            // Returns the image folder path and whether it exists; the path stays "" on failure.
            SlpErrCode nErrCode = SlpErrCode.OK;
            sImageDirPath = string.Empty;
            bExists = false;
            try
            {
                nErrCode = m_ScaleServer.ExistsImageDirectory(m_nSessionId, out sImageDirPath, out bExists);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        #region Uni-8 Method
        // 画像ファイルの存在確認
        public SlpErrCode ExistsUni8ImageFile(string sFileName, out bool bExists)
        {
            // Uni-8 image file check with the same failure defaults.
            SlpErrCode nErrCode = SlpErrCode.OK;
            bExists = false;
            try
            {
                nErrCode = m_ScaleServer.ExistsUni8ImageFile(m_nSessionId, sFileName, out bExists);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ExistsUni8ImageDirectory(out string sImageDirPath, out bool bExists)
        {
            // Uni-8 image folder check.
            SlpErrCode nErrCode = SlpErrCode.OK;
            sImageDirPath = string.Empty;
            bExists = false;
            try
            {
                nErrCode = m_ScaleServer.ExistsUni8ImageDirectory(m_nSessionId, out sImageDirPath, out bExists);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        #endregion Uni-8 Method

        #region Uni-10 Method
        // 画像ファイルの存在確認
        public SlpErrCode ExistsUni10ImageFile(string sFileName, out bool bExists)
        {
            // Uni-10 image file check.
            SlpErrCode nErrCode = SlpErrCode.OK;
            bExists = false;
            try
            {
                nErrCode = m_ScaleServer.ExistsUni10ImageFile(m_nSessionId, sFileName, out bExists);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode ExistsUni10ImageDirectory(out string sImageDirPath, out bool bExists)
        {
            // Uni-10 image folder check.
            SlpErrCode nErrCode = SlpErrCode.OK;
            sImageDirPath = string.Empty;
            bExists = false;
            try
            {
                nErrCode = m_ScaleServer.ExistsUni10ImageDirectory(m_nSessionId, out sImageDirPath, out bExists);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        #endregion Uni-10 Method

        // マーチャンダイジングファイルを削除 -- Begin
        public SlpErrCode DeleteResultOfSendStore()
        {
            // Asks the scale server to delete the result files of a store send.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.DeleteResultOfSendStore(m_nSessionId);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        // マーチャン 実績送受信用チェック
        public SlpErrCode GetResultOfSendStore(out bool bExists, out bool bResult)
        {
            // Both flags stay false when the call fails.
            SlpErrCode nErrCode = SlpErrCode.OK;
            bExists = false;
            bResult = false;
            try
            {
                nErrCode = m_ScaleServer.GetResultOfSendStore(m_nSessionId, out bExists, out bResult);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        // マーチャンダイジングファイルを削除 -- End
        
        public SlpErrCode SaveNet4Image(byte[] bytImage, long nRecNo, string sType)
        {
            // The image methods below forward to the scale server per model; each maps exceptions
            // through HandleException and leaves its out value at the empty default on failure.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.SaveNet4Image(m_nSessionId, bytImage, nRecNo, sType);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode DeleteNet4Image(long nRecNo)
        {
            // Deletes the Net-4 image for one record number.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.DeleteNet4Image(m_nSessionId, nRecNo);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode CopyNet4Image(string sSrcFileName, string sDestFileName)
        {
            // Copies a Net-4 image file on the server.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.CopyNet4Image(m_nSessionId, sSrcFileName, sDestFileName);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetNet4ImageInfo(string sFileName, bool bSizeShowFlg, out string sImageInfo)
        {
            // Image information text, with size details when bSizeShowFlg is set.
            SlpErrCode nErrCode = SlpErrCode.OK;
            sImageInfo = string.Empty;
            try
            {
                nErrCode = m_ScaleServer.GetNet4ImageInfo(m_nSessionId, sFileName, bSizeShowFlg, out sImageInfo);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetNet4ImageBinaryData(string sFileName, out MemoryStream ms)
        {
            // Image bytes as a MemoryStream; null on failure.
            SlpErrCode nErrCode = SlpErrCode.OK;
            ms = null;
            try
            {
                nErrCode = m_ScaleServer.GetNet4ImageBinaryData(m_nSessionId, sFileName, out ms);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        #region Uni-8 Function
        public SlpErrCode SaveUni8Image(byte[] bytImage, long nRecNo, string sType)
        {
            // Uni-8 version of the image save.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.SaveUni8Image(m_nSessionId, bytImage, nRecNo, sType);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode DeleteUni8Image(long nRecNo)
        {
            // Uni-8 version of the image delete.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.DeleteUni8Image(m_nSessionId, nRecNo);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode CopyUni8Image(string sSrcFileName, string sDestFileName)
        {
            // Uni-8 version of the image copy.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.CopyUni8Image(m_nSessionId, sSrcFileName, sDestFileName);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetUni8ImageInfo(string sFileName, bool bSizeShowFlg, out string sImageInfo)
        {
            // Uni-8 version of the image information.
            SlpErrCode nErrCode = SlpErrCode.OK;
            sImageInfo = string.Empty;
            try
            {
                nErrCode = m_ScaleServer.GetUni8ImageInfo(m_nSessionId, sFileName, bSizeShowFlg, out sImageInfo);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetUni8ImageBinaryData(string sFileName, out MemoryStream ms)
        {
            // Uni-8 version of the image bytes.
            SlpErrCode nErrCode = SlpErrCode.OK;
            ms = null;
            try
            {
                nErrCode = m_ScaleServer.GetUni8ImageBinaryData(m_nSessionId, sFileName, out ms);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        #endregion Uni-8 Function

        #region Uni-10 Function
        public SlpErrCode SaveUni10Image(byte[] bytImage, long nRecNo, string sType)
        {
            // Uni-10 version of the image save.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.SaveUni10Image(m_nSessionId, bytImage, nRecNo, sType);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode DeleteUni10Image(long nRecNo)
        {
            // Uni-10 version of the image delete.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.DeleteUni10Image(m_nSessionId, nRecNo);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode CopyUni10Image(string sSrcFileName, string sDestFileName)
        {
            // Uni-10 version of the image copy.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.CopyUni10Image(m_nSessionId, sSrcFileName, sDestFileName);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetUni10ImageInfo(string sFileName, bool bSizeShowFlg, out string sImageInfo)
        {
            // Uni-10 version of the image information.
            SlpErrCode nErrCode = SlpErrCode.OK;
            sImageInfo = string.Empty;
            try
            {
                nErrCode = m_ScaleServer.GetUni10ImageInfo(m_nSessionId, sFileName, bSizeShowFlg, out sImageInfo);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetUni10ImageBinaryData(string sFileName, out MemoryStream ms)
        {
            // Uni-10 version of the image bytes.
            SlpErrCode nErrCode = SlpErrCode.OK;
            ms = null;
            try
            {
                nErrCode = m_ScaleServer.GetUni10ImageBinaryData(m_nSessionId, sFileName, out ms);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        #endregion Uni-10 Function

        #region Fetch SERVER binary data for BINARY FILE FETCH 

        public SlpErrCode GetBinaryDataInServer(string sServerFilePath, out MemoryStream ms)
        {
            // Reads any file by its server path into a MemoryStream; null on failure.
            SlpErrCode nErrCode = SlpErrCode.OK;
            ms = null;
            try
            {
                nErrCode = m_ScaleServer.GetBinaryData(m_nSessionId, sServerFilePath, out ms);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        #endregion Fetch SERVER binary data for BINARY FILE FETCH

        public void WriteTotalDataLog(string sMsg)
        {
            // Writes only when the SlpTotalDataLog setting is on in the application setup. The log
            // "TotalDataLog.txt" is created on first use with keep days -1 and KEEP_ONE_FILE.
            if (!SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.SlpTotalDataLog))
            {
                return;
            }

            if (m_TotalDataLog == null)
            {
                m_TotalDataLog = new SlpEventLog("TotalDataLog.txt", -1, SlpLogKeepType.KEEP_ONE_FILE);
            }

            m_TotalDataLog.LogMessage(sMsg);
        }

        public SlpErrCode SetConnectToEslLicense(bool bIsAllow)
        {
            // Sets the ESL connection licence flag on the scale server.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_ScaleServer.SetConnectToEslLicense(m_nSessionId, bIsAllow);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode GetConnectToEslLicense(out bool bIsAllow)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            // Reads the same flag; it stays false on failure.
            bIsAllow = false;
            try
            {
                nErrCode = m_ScaleServer.GetConnectToEslLicense(m_nSessionId, out bIsAllow);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        public SlpErrCode SendToPricerEslAllPlus(bool bIsFirstTime)
        {
            // Asks the database server to send all PLUs to the ESL system; bIsFirstTime is passed
            // through unchanged.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_DbServer.SendToPricerEslAllPlus(m_nSessionId, bIsFirstTime);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }

        public SlpErrCode CheckPricerEslLicense(bool bAllowTrial)
        {
            // Checks the ESL licence on the setup server, passing whether the server is local and
            // whether a trial is acceptable. It logs OK or NG to the application log and shows a
            // connection error message box when the check returns InternalSoftError.
            SlpErrCode nErrCode = SlpErrCode.OK;
            try
            {
                nErrCode = m_SetupServer.CheckPricerEslLicense(m_nSessionId, IsLocalHost, bAllowTrial);
                if (nErrCode == SlpErrCode.OK)
                {
                    SlpApp.theApp.m_EventLog.LogMessage("PricerESL license: OK");
                }
                else
                {
                    SlpApp.theApp.m_EventLog.LogMessage("PricerESL license: NG");
                    if (nErrCode == SlpErrCode.InternalSoftError)
                    {
                        System.Windows.Forms.MessageBox.Show(ResourceManage.GetString("SocketConnectionError of PricerEsl License"), SlpApp.theApp.sSoftName);
                    }
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
        public SlpErrCode DecorateDescriptionForAllergen(SlpDataTableId nMyTableId, string sSrcDesc, out string sDestDesc)
        {
            // Returns the description unchanged unless allergen settings are supported, the
            // calling table may be viewed, and the allergen table marks that table for decoration.
            // Otherwise it sorts the allergen item rows with DataRowComparer, takes column 1 of
            // each as the allergen word list, and passes it with the decoration settings to
            // SlpDescTextUtils.AddAllergenDecoration.
            SlpErrCode nErrCode = SlpErrCode.OK;
            sDestDesc = sSrcDesc;
            try
            {
                if (!IsOperationSupported(SlpOperationId.EUAllergenSettings))
                    return nErrCode;

                SlpDbTable sdt = GetTable(SlpDataTableId.Allergen);

                if (!IsDataViewSupported(nMyTableId))
                    return nErrCode;

                bool bIsDecorate;
                // The cast requires the Allergen table to be an AllergenTable; it says whether
                // descriptions of this table are decorated.
                nErrCode = ((AllergenTable)sdt).IsDecorationDB(nMyTableId, out bIsDecorate);

                if (!bIsDecorate)
                    return nErrCode;

                string[] sDecoration;
                bool bAllDecoration;

                nErrCode = ((AllergenTable)sdt).GetAllergenDecorationStr(out sDecoration, out bAllDecoration);
                if (nErrCode == SlpErrCode.OK)
                {
                    DataTable dt;
                    nErrCode = GetTable(SlpDataTableId.AllergenItems).Get(out dt);
                    if (nErrCode == SlpErrCode.OK)
                    {
                        ArrayList rows = new ArrayList();
                        ArrayList list = new ArrayList();

                        foreach (DataRow dtRow in dt.Rows)
                        {
                            rows.Add(dtRow);
                        }

                        IComparer rowComparer = new Teltavik.Slp.Utils.DataRowComparer();
                        // Sorted before extraction, so the word list follows the comparer's order
                        // rather than the order from the server.
                        rows.Sort(rowComparer);

                        foreach (DataRow dtRow in rows)
                        {
                            list.Add(dtRow[1].ToString());
                        }

                        string[] sAllergenStr = (string[])list.ToArray(typeof(string));
                        sDestDesc = SlpDescTextUtils.AddAllergenDecoration(sSrcDesc, sAllergenStr, sDecoration, bAllDecoration);
                    }
                }
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;

        }

        public bool RestartService(bool showConfirmMsg, Form owner)
        {
            // Restarts the service through the RestartService form. With confirmation it shows a
            // notice and then the form as a modal dialog; without, it calls Execute directly. The
            // form's IsRestartSuccess is returned, and the using block disposes the form
            // afterwards.
            if (showConfirmMsg)
            {
                MessageBox.Show(ResourceManage.GetString("There Will be Restart Service, Please wait a minute"),SlpApp.theApp.sSoftName, MessageBoxButtons.OK);
            }
            bool bIsSuccess = false;
            using (RestartService control = new RestartService(this))
            {
                if (showConfirmMsg)
                {
                    control.ShowDialog(owner);
                }
                else
                {
                    control.Execute(showConfirmMsg);
                }
                bIsSuccess = control.IsRestartSuccess;
            }
            return bIsSuccess;
        } 

        public SlpErrCode GetRemoteOperationResult(int nScaleId, out int nResult)
        {
            // Result of a remote operation on one scale; nResult stays -1 on failure.
            SlpErrCode nErrCode = SlpErrCode.OK;
            nResult = -1;
            try
            {
                nErrCode = m_ScaleServer.GetRemoteOperationResult(m_nSessionId, nScaleId, out nResult);
            }
            catch (Exception e)
            {
                nErrCode = HandleException(e);
            }
            return nErrCode;
        }
    }
}

/*
 * Keeps the server's shared state in static members of theApp and manages it: the loaded setup,
 * the client sessions, three slot lists of open databases (main, prod and STran) and a slot list
 * of open batches. A remoting call names its session by a random id, and FindSession maps that id
 * to an SlpSession whose m_nDbIdx and m_nBatchIdx index into those lists. Databases are shared
 * between sessions through AddRef/RemoveRef counts, and a slot is set to null and later reused
 * once its database is no longer in use. StartServer must run before any of this, since it loads
 * the setup, creates the lists, starts the event log and scale communications and registers the
 * remoting endpoints. Stop reverses it: it ends every session, compacts, saves the setup and nulls
 * the lists.
 */
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System;
using System.Collections;
using IO = System.IO;
using Text = System.Text;
using Teltavik.Slp.ScaleDb;
using System.IO;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// This is the class which controls the logical part of the application. It has static members
	/// so that all of this info is shared between the different instances of the remotable
	/// objects. It is actually an object within the Server's application domain
	/// </summary>
	public class theApp
	{
        /// <summary>
        /// Static event, so a subscriber hears of a schedule change whichever object instance made
        /// it. It is raised only through FireScheduleSetupEvent.
        /// </summary>
        public delegate void ScheduleSetupEventDelegte();
        public static event ScheduleSetupEventDelegte ScheduleSetupEvent;

        /// <summary>
        /// Static event for general setup changes, raised through FireGeneralSetupEvent.
        /// </summary>
        public delegate void GeneralSetupEventDelegate();
        public static event GeneralSetupEventDelegate GeneralSetupEvent;


        /// <summary>
        /// The two base names that sSoftName picks between; it appends " Lite" for the lite build.
        /// </summary>
        private const string sSoftStandardName = "ScaleLink Pro 5";
        private const string sSoftSilkName = "800 Series Data Management";
        /// <summary>
        /// Built on each read from m_bIsSilkVersion and m_bIsLiteVersion. Both flags can be true,
        /// which gives the silk name with " Lite" appended. Until IsSilkVersion or IsLiteVersion
        /// has run, both flags are false and the standard name is returned.
        /// </summary>
        public static string sSoftName
        {
            get
            {
                string sName = string.Empty;

                if (m_bIsSilkVersion)
                {
                    sName = sSoftSilkName;
                }
                else
                {
                    sName = sSoftStandardName;
                }

                if (m_bIsLiteVersion)
                {
                    sName += " Lite";
                }

                return sName;
            }
        }

        /// <summary>
        /// Written to the event log next to sSoftName when remoting is configured.
        /// </summary>
        public const string sVersion     = "Version 2.65d";

        public static ArrayList m_sScheduleLog;
        public static string m_sTransferDir;
        public static string m_sUnsentDir;
        public static string m_sSendDir;
        public static string m_sNowExportFile;
        public static string m_sTriggerFile;
        public static string m_sSendStoreResultFile;

        /// <summary>
        /// StartServer replaces this with a full path under m_sWorkDirectory. Stop saves the setup
        /// back to whatever path it holds then.
        /// </summary>
        public static string m_sSetupFileName = "Setup.ser";
        /// <summary>
        /// Set only by StartStandalone, before it starts the server without remoting.
        /// </summary>
        public static bool m_bStandAlone  = false;

        /// <summary>
        /// Replaced by a fresh instance in StartServer. If that load fails, the previous instance
        /// is put back so callers still see the old setup.
        /// </summary>
        public static SlpSetup theSetup      = null;
		/// <summary>
		/// Created by StartServer, or lazily by AddSession, and set to null by Stop. Every add,
		/// remove and scan happens under lock on this list. AddSession inserts new sessions at the
		/// front.
		/// </summary>
		public static ArrayList theSessions  = null;

		/// <summary>
		/// Slot list of open main databases. A session's m_nDbIdx is an index into it. A null entry
		/// is a free slot that AddDbToList reuses before appending. In single-db mode slot 0 holds
		/// the only database, and that database's definition id is set to its slot index.
		/// </summary>
		public static ArrayList theDbs       = null;
		/// <summary>
		/// Same slot scheme as theDbs, but filled by AddProdDbToList. GetProdDb indexes it with the
		/// session's m_nDbIdx from theDbs, so that lookup depends on both lists giving matching
		/// slot positions.
		/// </summary>
		public static ArrayList theProdDbs   = null;
		/// <summary>
		/// Same slot scheme for STran databases. GetSTranDb also indexes it with the session's
		/// main-database slot index.
		/// </summary>
		public static ArrayList theSTranDbs  = null;

		/// <summary>
		/// Created in StartServer, which calls InitComms and StartComms on it; Stop shuts the comms
		/// down and sets the field to null.
		/// </summary>
		public static SlpAppScales theScales = null;
        /// <summary>
        /// Loaded from SlpBatchIndex.IndexFileName at start. When that load fails, StartServer
        /// replaces it with an empty index and saves it.
        /// </summary>
        public static SlpBatchIndex theBatches = null;
		/// <summary>
		/// Slot list of open batches, indexed by a session's m_nBatchIdx. Unlike the database
		/// lists, it is created once at type load and is not reset by StartServer or Stop.
		/// </summary>
		public static ArrayList theBatchDbs  = new ArrayList();

        public static SlpWorkFileList theWorkFiles = new SlpWorkFileList();
        public static SlpResourceFileList theResourceFiles = new SlpResourceFileList();
        public static SlpMenuXmlFile theMenuXmlFile = new SlpMenuXmlFile();

        public static int m_nSetupVersion    = 100;
		public static SlpEventLog m_EventLog = null;
		/// <summary>
		/// Starts as the process's current directory. StartServer switches it to the executable's
		/// folder when no Setup.ser is found there. It is the base for the setup file, the
		/// sequence-number file, PortNo.slp, the SQL image directories and the lite backup folder.
		/// </summary>
		public static string m_sWorkDirectory = IO.Directory.GetCurrentDirectory();

        /// <summary>
        /// Overwritten by IsLiteVersion and IsSilkVersion when their marker files exist. If both
        /// exist, the one called last decides the name.
        /// </summary>
        public static string m_sAppName = APPNAME_STANDARD;
        /// <summary>
        /// Image directory names are a prefix followed by the database file name without its
        /// extension. The Sql prefixes are used for non-Jet engines. In the silk build the "Net4"
        /// part of the prefix is replaced at backup time.
        /// </summary>
        public static string m_sNet4ImageDirNamePrefix = "Net4Images_";
        public static string m_sNet4ImageSqlDirNamePrefix = "Net4ImagesSql_";
        public static string m_sNet4ImageDirectory = "";

        public static string m_sUni8ImageDirNamePrefix = "Uni8Images_";
        public static string m_sUni8ImageSqlDirNamePrefix = "Uni8ImagesSql_";
        public static string m_sUni8ImageDirectory = "";

        public static string m_sUni10ImageDirNamePrefix = "Uni10Images_";
        public static string m_sUni10ImageSqlDirNamePrefix = "Uni10ImagesSql_";
        public static string m_sUni10ImageDirectory = "";

        /// <summary>
        /// Set only at the end of a successful StartServer and cleared first thing in Stop. While
        /// it is false, CheckSessionId(int) answers ServerNotRunning.
        /// </summary>
        public static bool m_bIsRunning      = false;
        /// <summary>
        /// Guards ConfigureRemoting so the TCP channel and the service types are registered at most
        /// once per process. A standalone start sets it without registering anything, so a later
        /// ConfigureRemoting call then returns true without registering.
        /// </summary>
        private static bool m_bIsRemotingConfigured = false;

        /// <summary>
        /// Written from the first decoded line of a licence file by each Check…LicenceValid method,
        /// even when that check then fails.
        /// </summary>
        public static string m_sSiteName = "";

        public const string APPNAME_STANDARD = "S00001";
        public const string APPNAME_LITE = "S00004";
        public const string APPNAME_SILK = "M00001";
        public static bool m_bIsLiteVersion = false;
        public static bool m_bIsSilkVersion = false;

        public const string SETUP_SER_TEMP_NAME = "SetupTemp.ser";


        public static int m_nLogoNoSaveCount = 0;
        public static int m_nImageNoSaveCountSr2000 = 0;
        public static int m_nImageNoSaveCountUni7 = 0;
        public static bool m_bLogoBad = false;
        public static bool m_bNoUseNet4 = true;
        public static bool m_bConnectToEslLicense = false;

        /// <summary>
        /// Starts at 1. StartServer overwrites it from the sequence-number file in the work
        /// directory when that file's first line parses as an int, and Stop writes the current
        /// value back to the same file.
        /// </summary>
        public static int m_nSeqNoForPFI = 1;

        /// <summary>
        /// This proc fires any event listeners to the scheduler setup being changed.
        /// </summary>
        public static void FireScheduleSetupEvent()
        {
            // A static event with no subscribers is null, and invoking it would throw a
            // NullReferenceException.
            if (ScheduleSetupEvent != null)
            {
                ScheduleSetupEvent();
            }
        }

        /// <summary>
        /// This proc fires any event listeners to the general setup being changed.
        /// </summary>
        public static void FireGeneralSetupEvent()
        {
            // Same null guard as FireScheduleSetupEvent, here for the general setup event.
            if (GeneralSetupEvent != null)
            {
                GeneralSetupEvent();
            }
        }

        /// <summary>
        /// Re-creates sessions from an earlier list in theSessions, keeping their original ids.
        /// Only entries with no open database (m_nDbIdx &lt; 0) are taken, and only if their user
        /// name still exists in the current setup. Returns OK only when nSessionId is among the
        /// re-added sessions, otherwise InvalidUserName. theSessions must already exist, because
        /// the add locks on it.
        /// </summary>
        public static SlpErrCode ResurectUserSessions(ArrayList oldSessions, int nSessionId)
        {
            SlpUser slpUser;
            SlpErrCode status = SlpErrCode.InvalidUserName;

            foreach (SlpSession slpSession in oldSessions)
            {
                // Sessions holding a database slot are skipped, since their slot indexes would not
                // be valid in the current theDbs.
                if (slpSession != null && slpSession.m_nDbIdx < 0)
                {
                    // The user settings come from the current setup, not from the old session, so
                    // any changed rights take effect for the re-created session.
                    if (theSetup.m_UserSettings.FindUser(slpSession.m_sUserName, out slpUser))
                    {
                        lock (theSessions)
                            theSessions.Add(new SlpSession(slpUser, slpSession.m_sUserName, slpSession.m_nDbIdx, slpSession.m_nId));

                        // For example, if nSessionId is 42 and a session with id 42 is re-added,
                        // the result becomes OK; later sessions in the loop do not change it back.
                        if (slpSession.m_nId == nSessionId)
                        {
                            status = SlpErrCode.OK;
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Ends the sessions that hold an open database when switching to the new settings would
        /// change which single database is meant. It acts only when the new mode is single-db. It
        /// closes when the old mode was not single-db, or when the engine or data source of the
        /// single definition differs. The result is OK when nothing is closed; otherwise it is the
        /// status of the last EndSession call.
        /// </summary>
        public static SlpErrCode CloseDbIfModified(SlpDbSettings newDbSettings)
        {
            SlpErrCode status = SlpErrCode.OK;
            bool bClose = false;

            // Any new mode other than single-db leaves open databases alone.
            if (newDbSettings.m_nMode != SlpDbMode.slpDbModeSingleDb)
                return status;

            // Switching from department or file-based mode into single-db always closes, without
            // comparing definitions.
            if (theSetup.m_dbSettings.m_nMode != SlpDbMode.slpDbModeSingleDb)
            {
                bClose = true;
            }
            else
            {
                SlpDbDef newDef = newDbSettings.GetSingleFileDbDef();
                SlpDbDef oldDef = theSetup.m_dbSettings.GetSingleFileDbDef();

                // Both checks only ever set bClose; a change to either the engine or the data
                // source is enough.
                if (newDef.m_nDbEngine != oldDef.m_nDbEngine)
                {
                    bClose = true;
                }

                if (newDef.m_sDataSource != oldDef.m_sDataSource)
                {
                    bClose = true;
                }
            }

            if (bClose == false)
            {
                return status;
            }

            // Iterates over a snapshot because EndSession removes entries from theSessions, and
            // changing the live list during a foreach over it would throw
            // InvalidOperationException.
            foreach (SlpSession slpSession in theSessions.ToArray())
            {
                // Sessions without a database (m_nDbIdx < 0) and the session named "Scheduler" are
                // kept open.
                if (slpSession != null && slpSession.m_nDbIdx >= 0 && slpSession.m_sUserName != "Scheduler")
                {
                    status = EndSession(slpSession.m_nId);
                }
            }
            
            return status;
        }

		/// <summary>
		/// Resolves a session id to the main database in its slot. Returns null for an unknown
		/// session or for an index outside 0..Count-1 as judged by SlpUtils.LimitCheck, which
		/// covers a session with no database (-1). FindSession also refreshes the session's last
		/// access time.
		/// </summary>
		public static SlpAppDb GetDb(int nSessionId)
		{
			SlpSession slpSession = FindSession(nSessionId);

			if (slpSession == null)
				return null;

            lock(theDbs)
            {
                if (SlpUtils.LimitCheck(slpSession.m_nDbIdx, 0, theDbs.Count-1))
                {
                    return (SlpAppDb)theDbs[slpSession.m_nDbIdx];
                }
            }

			return null;
		}

        /// <summary>
        /// Same lookup as GetDb, but the session's main-database slot index selects the entry in
        /// theSTranDbs.
        /// </summary>
        public static SlpSTranDb GetSTranDb(int nSessionId)
        {
            SlpSession slpSession = FindSession(nSessionId);

            if (slpSession == null)
                return null;

            lock (theSTranDbs)
            {
                if (SlpUtils.LimitCheck(slpSession.m_nDbIdx, 0, theSTranDbs.Count - 1))
                {
                    return (SlpSTranDb)theSTranDbs[slpSession.m_nDbIdx];
                }
            }

            return null;
        }

		/// <summary>
		/// Same lookup as GetDb, but against theProdDbs, again using the session's main-database
		/// slot index.
		/// </summary>
		public static SlpProdDb GetProdDb(int nSessionId)
		{
			SlpSession slpSession = FindSession(nSessionId);

			if (slpSession == null)
				return null;

            lock(theProdDbs)
            {
                if (SlpUtils.LimitCheck(slpSession.m_nDbIdx, 0, theProdDbs.Count-1))
                {
                    return (SlpProdDb)theProdDbs[slpSession.m_nDbIdx];
                }
            }

			return null;
		}

		/// <summary>
		/// Single-db mode looks only at slot 0, whatever nDbId is. Department mode searches by
		/// definition id. File-based mode, and any mode not listed, report false.
		/// </summary>
		public static bool IsDbOpen(int nDbId)
		{
			switch (theSetup.m_dbSettings.m_nMode)
			{
			case SlpDbMode.slpDbModeSingleDb:
			{
				if (theDbs.Count > 0)
					return (theDbs[0] != null);
				else
					return false;
			}

			case SlpDbMode.slpDbModeDepartment:
			{
				return (GetDbById(nDbId) != null);
			}

			case SlpDbMode.slpDbModeFileBased: break;
			}
			
			return false;
		}

		/// <summary>
		/// Finds an open main database by definition id and returns its slot through nDbIdx, or -1
		/// when nothing matches. In single-db mode the id is ignored: nDbIdx is always 0 and slot 0
		/// is returned, which may itself be null. With an empty list, the result is null while
		/// nDbIdx is still 0.
		/// </summary>
		public static SlpAppDb GetDbById(int nDbId, out int nDbIdx)
		{
			lock(theDbs)
			{
				if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
				{
					nDbIdx = 0;

					if (theDbs.Count > 0)
					{
						return (SlpAppDb)theDbs[0];
					}
					else
					{
						return null;
					}
				}

				nDbIdx = -1;

				// Linear scan that skips free (null) slots and returns the first database whose
				// definition id matches.
				for (int i=0; i<theDbs.Count; i++)
				{
					SlpAppDb slpDb = (SlpAppDb) theDbs[i];

					if (slpDb != null && slpDb.m_dbDef.m_nId == nDbId)
					{
						nDbIdx = i;
						return slpDb;
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Convenience overload that discards the slot index.
		/// </summary>
		public static SlpAppDb GetDbById(int nDbId)
		{
			int nDbIdx;
			return GetDbById(nDbId, out nDbIdx);		
		}

		/// <summary>
		/// Same id search as GetDbById, but with no single-db special case, so in that mode it
		/// depends on the id having been set to the slot index when the database was opened.
		/// </summary>
		public static int GetDbIdx(int nDbId)
		{
			lock(theDbs)
			{
				for (int i=0; i<theDbs.Count; i++)
				{
					SlpAppDb slpDb = (SlpAppDb) theDbs[i];

					if (slpDb != null && slpDb.m_dbDef.m_nId == nDbId)
					{
						return i;
					}
				}
			}
			
			return -1;
		}

		/// <summary>
		/// Matches the definition's m_sDbName against sFileName without regard to case, by
		/// comparing ToUpper of both. Returns -1 when no slot matches.
		/// </summary>
		public static int GetDbIdx(string sFileName)
		{
			lock(theDbs)
			{
				for (int i=0; i<theDbs.Count; i++)
				{
					SlpAppDb slpDb = (SlpAppDb) theDbs[i];

					if (slpDb != null && slpDb.m_dbDef.m_sDbName.ToUpper() == sFileName.ToUpper())
					{
						return i;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Opens the main database for nDbId and stores it in a slot of theDbs. The definition
		/// comes from the single-file definition (only nDbId 0 is accepted) or from the department
		/// definitions. File-based mode returns OpNotOkInThisDbMode. It does not look for an
		/// already open instance, so callers such as AddRefForDbId search first. The caller takes
		/// the reference count; this method does not call AddRef.
		/// </summary>
		public static SlpErrCode OpenDbById(int nDbId, out SlpAppDb db)
		{
			SlpDbDef dbDef = null;

			db = null;

			switch (theSetup.m_dbSettings.m_nMode)
			{
			case SlpDbMode.slpDbModeSingleDb:
			{
				if (nDbId != 0)
				{
					return SlpErrCode.OpNotOkInThisDbMode;
				}

				dbDef = theSetup.m_dbSettings.GetSingleFileDbDef();

				break;
			}

			case SlpDbMode.slpDbModeDepartment:
			{
				dbDef = theSetup.m_dbSettings.GetDbDef(nDbId);

				if (dbDef == null)
				{
					return SlpErrCode.OpNotOkInThisDbMode;
				}

				break;
			}

			case SlpDbMode.slpDbModeFileBased: 
			{
				return SlpErrCode.OpNotOkInThisDbMode;
			}
			}
			
			// Also catches a mode value outside the three listed cases, since the switch has no
			// default, and a single-file definition that comes back null.
			if (dbDef == null)
			{
				return SlpErrCode.OpNotOkInThisDbMode;
			}


			SlpAppDb newDb = new SlpAppDb(dbDef);

			// Tables are added before Open is called.
			newDb.AddTables();

			SlpErrCode status = newDb.Open();

			// On failure db stays null and nothing is added to theDbs.
			if (status == SlpErrCode.OK)
			{
				db = newDb;

				int nDbIdx = AddDbToList(db);

				// In single-db mode the database's definition id is set to its slot, so later id
				// lookups such as GetDbIdx(int) find it; with an empty list that slot is 0.
				if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
				{
					db.m_dbDef.m_nId = nDbIdx;
				}
			}
			
			return status;
		}

		/// <summary>
		/// Puts db into the first free (null) slot of theDbs, or appends it, and returns the index
		/// used. For example, [A, null, C] gets the database at 1 and returns 1, while [A, C] grows
		/// to [A, C, db] and returns 2.
		/// </summary>
		public static int AddDbToList(SlpDb db)
		{
			bool bFound = false;

			int nDbIdx;

			int nRet = 0;

			lock(theDbs)
			{
				// The !bFound test stops the loop after the first free slot is filled. Because the
				// for statement still increments nDbIdx after that, the index is kept in nRet.
				for (nDbIdx=0; nDbIdx<theDbs.Count && !bFound; nDbIdx++)
				{
					if (theDbs[nDbIdx] == null)
					{
						bFound = true;
						theDbs[nDbIdx] = db;
						nRet = nDbIdx;
					}
				}

				if (!bFound)
				{
					theDbs.Add(db);
					nRet = theDbs.Count-1;
				}
			}

			return nRet;
		}

		/// <summary>
		/// Id search over theProdDbs; it has no single-db shortcut, unlike GetDbById.
		/// </summary>
		public static SlpProdDb GetProdDbById(int nDbId, out int nDbIdx)
		{
			lock(theProdDbs)
			{
				nDbIdx = -1;

				for (int i=0; i<theProdDbs.Count; i++)

				{
					SlpProdDb slpProdDb = (SlpProdDb) theProdDbs[i];

					if (slpProdDb != null && slpProdDb.m_dbDef.m_nId == nDbId)
					{
						nDbIdx = i;
						return slpProdDb;
					}
				}
			}
			
			return null;
		}

		public static SlpProdDb GetProdDbById(int nDbId)
		{
			int nDbIdx;
			return GetProdDbById(nDbId, out nDbIdx);		
		}

		/// <summary>
		/// Opens the prod database that belongs to definition nDbId and stores it in theProdDbs.
		/// Mode handling matches OpenDbById. The database is opened from a copy of the definition,
		/// renamed to ProdDbName and flagged with m_bIsProdDb, so the setup's own definition keeps
		/// the main name. After a successful open, each table's client table is compacted.
		/// </summary>
		public static SlpErrCode OpenProdDbById(int nDbId, out SlpProdDb db)
		{
			SlpDbDef dbDef = null;

			db = null;

			switch (theSetup.m_dbSettings.m_nMode)
			{
			case SlpDbMode.slpDbModeSingleDb:
			{
				if (nDbId != 0)
				{
					return SlpErrCode.OpNotOkInThisDbMode;
				}

				dbDef = theSetup.m_dbSettings.GetSingleFileDbDef();

				break;
			}

			case SlpDbMode.slpDbModeDepartment:
			{
				dbDef = theSetup.m_dbSettings.GetDbDef(nDbId);

				if (dbDef == null)
				{
					return SlpErrCode.OpNotOkInThisDbMode;
				}

				break;
			}

			case SlpDbMode.slpDbModeFileBased: 
			{
				return SlpErrCode.OpNotOkInThisDbMode;
			}
			}
			
			if (dbDef == null)
			{
				return SlpErrCode.OpNotOkInThisDbMode;
			}


			// Working on a copy keeps the rename and the flag out of theSetup's definition list.
			SlpDbDef defCopy = new SlpDbDef();

			defCopy.Copy(dbDef);

			defCopy.m_sDbName = defCopy.ProdDbName;
			defCopy.m_bIsProdDb = true;

			SlpProdDb prodDb = new SlpProdDb(defCopy);

			prodDb.AddTables();

			SlpErrCode status = prodDb.Open();

			if (status == SlpErrCode.OK)
			{
				db = prodDb;

				int nDbIdx = AddProdDbToList(db);

				// In single-db mode the copy's id becomes the slot index in theProdDbs, so
				// GetProdDbById can find it by that number.
				if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
				{
					db.m_dbDef.m_nId = nDbIdx;
				}

				// Free entries in m_aTables are skipped; each other table's client table compacts
				// itself against the server table.
				foreach( SlpDbServerTable slpTable in db.m_aTables )
				{
					if (slpTable != null)
					{
						slpTable.m_clientTable.Compact(slpTable);
					}
				}
			}
			
			return status;
		}

		/// <summary>
		/// Same first-free-slot placement as AddDbToList, applied to theProdDbs.
		/// </summary>
		public static int AddProdDbToList(SlpDb db)
		{
			bool bFound = false;

			int nDbIdx;

			int nRet = 0;

			lock(theProdDbs)
			{
				for (nDbIdx=0; nDbIdx<theProdDbs.Count && !bFound; nDbIdx++)
				{
					if (theProdDbs[nDbIdx] == null)
					{
						bFound = true;
						theProdDbs[nDbIdx] = db;
						nRet = nDbIdx;
					}
				}

				if (!bFound)
				{
					theProdDbs.Add(db);
					nRet = theProdDbs.Count-1;
				}
			}

			return nRet;
		}

        /// <summary>
        /// Id search over theSTranDbs; slot -1 and null when no open database has that definition
        /// id.
        /// </summary>
        public static SlpSTranDb GetSTranDbById(int nDbId, out int nDbIdx)
        {
            lock (theSTranDbs)
            {
                nDbIdx = -1;

                for (int i = 0; i < theSTranDbs.Count; i++)
                {
                    SlpSTranDb slpSTranDb = (SlpSTranDb)theSTranDbs[i];

                    if (slpSTranDb != null && slpSTranDb.m_dbDef.m_nId == nDbId)
                    {
                        nDbIdx = i;
                        return slpSTranDb;
                    }
                }
            }

            return null;
        }

        public static SlpSTranDb GetSTranDbById(int nDbId)
		{
			int nDbIdx;
            return GetSTranDbById(nDbId, out nDbIdx);		
		}

        /// <summary>
        /// Opens the STran database for definition nDbId, following the same steps as
        /// OpenProdDbById but with STranDbName and m_bIsSTranDb. The optional sScaleID, nMsgNo and
        /// bExportToText are used only for progress log lines. Those lines are written when nMsgNo
        /// is 49 and bExportToText is false.
        /// </summary>
        public static SlpErrCode OpenSTranDbById(int nDbId, out SlpSTranDb db,
                                                        string sScaleID = "",
                                                        int nMsgNo = 0,
                                                        bool bExportToText = false)
        {
            SlpDbDef dbDef = null;

			db = null;

			switch (theSetup.m_dbSettings.m_nMode)
			{
			case SlpDbMode.slpDbModeSingleDb:
			{
				if (nDbId != 0)
				{
					return SlpErrCode.OpNotOkInThisDbMode;
				}

				dbDef = theSetup.m_dbSettings.GetSingleFileDbDef();

				break;
			}

			case SlpDbMode.slpDbModeDepartment:
			{
				dbDef = theSetup.m_dbSettings.GetDbDef(nDbId);

				if (dbDef == null)
				{
					return SlpErrCode.OpNotOkInThisDbMode;
				}

				break;
			}

			case SlpDbMode.slpDbModeFileBased: 
			{
				return SlpErrCode.OpNotOkInThisDbMode;
			}
			}
			
			if (dbDef == null)
			{
				return SlpErrCode.OpNotOkInThisDbMode;
			}


			SlpDbDef defCopy = new SlpDbDef();

			defCopy.Copy(dbDef);

			defCopy.m_sDbName = defCopy.STranDbName;
			defCopy.m_bIsSTranDb = true;

			SlpSTranDb sTranDb = new SlpSTranDb(defCopy);

			sTranDb.AddTables();

			SlpErrCode status = sTranDb.Open();

			if (status == SlpErrCode.OK)
			{
				db = sTranDb;

                // Progress markers 1-4 and 1-5 bracket the insertion into theSTranDbs, continuing
                // the 1-2 and 1-3 markers written by AddRefForSTranDbId.
                if (nMsgNo == 49 && !bExportToText)
                {
                    theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID +
                                                "  [Message]= 1-4.");
                }

                int nDbIdx = AddSTranDbToList(db);

                if (nMsgNo == 49 && !bExportToText)
                {
                    theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID +
                                                "  [Message]= 1-5.");
                }

                // In single-db mode the copied definition's id is replaced by the slot index.
                if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
				{
					db.m_dbDef.m_nId = nDbIdx;
				}

				foreach( SlpDbServerTable slpTable in db.m_aTables )
				{
					if (slpTable != null)
					{
						slpTable.m_clientTable.Compact(slpTable);
					}
				}
			}
			
			return status;
        }

        /// <summary>
        /// Same first-free-slot placement as AddDbToList, applied to theSTranDbs.
        /// </summary>
        public static int AddSTranDbToList(SlpDb db)
		{
			bool bFound = false;

			int nDbIdx;

			int nRet = 0;

			lock(theSTranDbs)
			{
				for (nDbIdx=0; nDbIdx<theSTranDbs.Count && !bFound; nDbIdx++)
				{
					if (theSTranDbs[nDbIdx] == null)
					{
						bFound = true;
						theSTranDbs[nDbIdx] = db;
						nRet = nDbIdx;
					}
				}

				if (!bFound)
				{
					theSTranDbs.Add(db);
					nRet = theSTranDbs.Count-1;
				}
			}

			return nRet;
		}

		/// <summary>
		/// Returns a new SlpUser filled from the session's user settings through Copy, with its
		/// name taken from the session's user name. Returns null for an unknown session id.
		/// </summary>
		public static SlpUser GetUser(int nSessionId)
		{
			SlpSession slpSession = FindSession(nSessionId);

			if (slpSession == null)
				return null;

			SlpUser slpUser = new SlpUser();

			slpUser.Copy(slpSession.m_UserSettings);
			slpUser.m_sName = slpSession.m_sUserName;

			return slpUser;
		}

		/// <summary>
		/// Looks up a session by id, and as a side effect stamps the session's last access time
		/// with now, so every lookup counts as activity. Returns null before StartServer or after
		/// Stop, when theSessions is null.
		/// </summary>
		public static SlpSession FindSession(int nSessionId)
		{
			if (theSessions != null)
			{
				// The lock covers the whole foreach, so an insert or remove by another thread
				// cannot change the list during the scan.
				lock (theSessions)
				foreach (SlpSession slpSession in theSessions)
				{
					if (slpSession != null && slpSession.m_nId == nSessionId)
					{
                        slpSession.m_dSessionLastAccessTime = DateTime.Now; ;
						return slpSession;
					}
				}
			}

			return null;
 		}
        	
		/// <summary>
		/// Creates a session for sUserName with no open database (index -1) and returns its id. The
		/// id is a random positive Int32 from a cryptographic generator, redrawn while it is 0 or
		/// already used by a session in the list. theSessions is created here if StartServer has
		/// not yet made it.
		/// </summary>
		public static int AddSession(string sUserName, SlpUser userSettings, bool bLog)
		{
			int nId = -1;

			if (theSessions == null)
			{
				theSessions = new ArrayList();
			}

			SlpSession session;

			// Holding the lock over both the uniqueness scan and the insert stops two callers from
			// being given the same id.
			lock (theSessions)
			{
			using (System.Security.Cryptography.RandomNumberGenerator ro = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				byte[] aBytes = new byte[4];

				while (nId < 0)
				{
					ro.GetBytes(aBytes);
					// The mask clears the sign bit, so the id is in 0..Int32.MaxValue. For
					// example, bytes that read as -5 (0xFFFFFFFB) become 0x7FFFFFFB, which is
					// 2147483643.
					nId = BitConverter.ToInt32(aBytes, 0) & Int32.MaxValue;

					// 0 is rejected as well, so valid ids start at 1; setting nId to -1 keeps the
					// while loop drawing.
					if (nId == 0)
					{
						nId = -1;
						continue;
					}

					foreach (SlpSession slpSession in theSessions)
					{
						if (slpSession != null && slpSession.m_nId == nId)
						{
							nId = -1;
							break;
						}
					}
				}
			}

			session = new SlpSession(userSettings, sUserName, -1, nId);
			session.m_bLog = bLog;
			// Inserting at index 0 puts new sessions first, so FindSession reaches recent sessions
			// earliest. Stop ends sessions from the end of the list, which is the oldest first.
			theSessions.Insert(0, session);
			}

			// Logging happens after the lock is released. A session with no user settings is
			// logged as "Default user".
			if (session.m_bLog)
			{
				if (userSettings != null)
				{
					m_EventLog.LogMessage(SlpErrCode.UserLogin, sUserName, "", "");
				}
				else
				{
					m_EventLog.LogMessage(SlpErrCode.UserLogin, "Default user", "", "");
				}
			}

			return nId;
		}

		/// <summary>
		/// Ends a session: releases its database (and any batch it holds), logs the logout when the
		/// session was created with logging on, and removes it from theSessions. Returns
		/// BadSessionId when the id is unknown.
		/// </summary>
		public static SlpErrCode EndSession(int nSessionId)
		{
			SlpSession session = FindSession(nSessionId);

			if (session == null)
				return SlpErrCode.BadSessionId;

			// The result is ignored, so a session with no open database, for which this returns
			// InternalSoftError, still ends normally.
			RemoveDbFromSession(nSessionId);

			if (session.m_bLog)
			{
				if (session.m_UserSettings != null)
				{
					m_EventLog.LogMessage(SlpErrCode.UserLogout, session.m_sUserName, "", "");
				}
				else
				{
					m_EventLog.LogMessage(SlpErrCode.UserLogout, "Default user", "", "");
				}
			}

			lock (theSessions)
			{
				theSessions.Remove(session);
			}

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Validates a session id for calls that need no operation check. While the server is not
		/// running it answers ServerNotRunning without looking at the id. An unknown id is logged
		/// and the reply is held back for two seconds before BadSessionId is returned.
		/// </summary>
		public static SlpErrCode CheckSessionId(int nSessionId)
		{	
			if (!m_bIsRunning)
			{
				return SlpErrCode.ServerNotRunning;
			}

			SlpSession slpSession = FindSession(nSessionId);

			if (slpSession == null)
			{
				m_EventLog.LogError(SlpErrCode.BadSessionId);
				// Blocks the calling thread for 2000 ms on every failed lookup.
				System.Threading.Thread.Sleep(2000);
				return SlpErrCode.BadSessionId;
			}

            return SlpErrCode.OK;
        }

		/// <summary>
		/// Checks the session and its right to nOperation, without the admin bypass.
		/// </summary>
		public static SlpErrCode CheckSessionId(int nSessionId, SlpOperationId nOperation)
		{
			return CheckSessionId(nSessionId, nOperation, false);
		}

		/// <summary>
		/// Unlike CheckSessionId(int), this overload does not test m_bIsRunning. With bAdminFlag
		/// true, only the session's existence is checked; otherwise the setup's user settings must
		/// allow nOperation for the session's user settings.
		/// </summary>
		public static SlpErrCode CheckSessionId(int nSessionId, SlpOperationId nOperation, bool bAdminFlag)
		{	
			SlpSession slpSession = FindSession(nSessionId);

			if (slpSession == null)
			{
				m_EventLog.LogError(SlpErrCode.BadSessionId);
				System.Threading.Thread.Sleep(2000);
				return SlpErrCode.BadSessionId;
			}

			if (!bAdminFlag && !theSetup.m_UserSettings.IsOperationSupported(slpSession.m_UserSettings, nOperation))
			{
				return SlpErrCode.OperationNotAllowed;
			}

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Same first-free-slot placement as AddDbToList, applied to theBatchDbs, and returns the
		/// slot index used.
		/// </summary>
		public static int AddBatchToList(SlpBatch batch)
		{
			bool bFound = false;

			int nIdx;

			int nRet = 0;

			lock(theBatchDbs)
			{
				for (nIdx=0; nIdx<theBatchDbs.Count && !bFound; nIdx++)
				{
					if (theBatchDbs[nIdx] == null)
					{
						bFound = true;
						theBatchDbs[nIdx] = batch;
						nRet = nIdx;
					}
				}

				if (!bFound)
				{
					theBatchDbs.Add(batch);
					nRet = theBatchDbs.Count-1;
				}
			}

			return nRet;
		}

		/// <summary>
		/// Places batch in theBatchDbs, records the slot in the session and takes a reference on
		/// the batch's database. RemoveBatchFromSession undoes all three. The start is logged with
		/// the user and batch names.
		/// </summary>
		public static SlpErrCode AddBatchToSession(int nSessionId, SlpBatch batch)
		{
			SlpSession slpSession = FindSession(nSessionId);

			if (slpSession == null)
				return SlpErrCode.BadSessionId;

			slpSession.m_nBatchIdx = AddBatchToList(batch);

			batch.m_BatchDb.AddRef();

			m_EventLog.LogMessage(ResourceManage.GetString("LogStartBatchMode"), 
									slpSession.m_sUserName, 
									batch.m_BatchDef.m_sName, 
									"");

			return SlpErrCode.OK;
		}

		/// <summary>
		/// Releases the session's batch: drops the reference on its database and calls OnEndBatch
		/// for the user. When the batch database is no longer in use, its tables are cleared and
		/// the slot is freed. The session's m_nBatchIdx is reset to -1. Any exception is logged and
		/// reported as InternalSoftError.
		/// </summary>
		public static SlpErrCode RemoveBatchFromSession(int nSessionId)
		{
            SlpErrCode status = SlpErrCode.OK;

            try
            {
                SlpSession slpSession = FindSession(nSessionId);

                if (slpSession == null)
                    return SlpErrCode.BadSessionId;

                lock (theBatchDbs)
                {
                    // A session with no batch (index -1) falls out of range here and gets
                    // InternalSoftError, with nothing changed.
                    if (!SlpUtils.LimitCheck(slpSession.m_nBatchIdx, 0, theBatchDbs.Count - 1))
                    {
                        return SlpErrCode.InternalSoftError;
                    }

                    SlpBatch batch = (SlpBatch)theBatchDbs[slpSession.m_nBatchIdx];

                    if (batch != null)
                    {
                        // The reference is removed before OnEndBatch, so IsInUse below reflects
                        // this session having let go.
                        batch.m_BatchDb.RemoveRef();

                        batch.OnEndBatch(slpSession.m_sUserName);

                        if (!batch.m_BatchDb.IsInUse)
                        {
                            batch.m_BatchDb.ClearTables();
                            theBatchDbs[slpSession.m_nBatchIdx] = null;
                        }

                        m_EventLog.LogMessage(ResourceManage.GetString("LogEndBatchMode"),
                                                slpSession.m_sUserName,
                                                batch.m_BatchDef.m_sName,
                                                "");
                    }

                    // Reset even when the slot was already null, so the session never keeps
                    // pointing at a freed or reused slot.
                    slpSession.m_nBatchIdx = -1;
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                status = SlpErrCode.InternalSoftError;
            }

            return status;
		}

		/// <summary>
		/// Finds an open batch by its definition id and returns its slot through nBatchIdx, or -1
		/// and null. LoadBatch uses this to refuse opening a batch twice.
		/// </summary>
		public static SlpBatch GetBatchById(int nBatchId, out int nBatchIdx)
		{
			lock(theBatchDbs)
			{
				nBatchIdx = -1;

				for (int i=0; i<theBatchDbs.Count; i++)
				{
					SlpBatch slpBatch = (SlpBatch) theBatchDbs[i];

					if (slpBatch != null && slpBatch.m_BatchDef.m_nId == nBatchId)
					{
						nBatchIdx = i;
						return slpBatch;
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Returns the batch in the session's slot, or null for an unknown session, a session with
		/// no batch (index below 0) or an index past the end of theBatchDbs.
		/// </summary>
		public static SlpBatch GetBatch(int nSessionId)
		{
			SlpSession slpSession = FindSession(nSessionId);

			if (slpSession == null || slpSession.m_nBatchIdx < 0)
				return null;

			lock(theBatchDbs)
			{
				if (SlpUtils.LimitCheck(slpSession.m_nBatchIdx, 0, theBatchDbs.Count-1))
				{
					return (SlpBatch)theBatchDbs[slpSession.m_nBatchIdx];
				}
			}

			return null;
		}

		/// <summary>
		/// Places a newly opened database in a slot, points the session at it and takes one
		/// reference. In single-db mode the database's definition id is set to the slot, as
		/// OpenDbById does.
		/// </summary>
		public static SlpErrCode AddDbToSession(int nSessionId, SlpDb db)
		{
			SlpSession slpSession = FindSession(nSessionId);

			if (slpSession == null)
				return SlpErrCode.BadSessionId;

			slpSession.m_nDbIdx = AddDbToList(db);

			if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
			{
				db.m_dbDef.m_nId = slpSession.m_nDbIdx;
			}

			db.AddRef();

			m_EventLog.LogMessage(SlpErrCode.OpenDb, db.m_dbDef.m_sDbName, "", "");
			
			return SlpErrCode.OK;
		}


		/// <summary>
		/// Attaches the session to a database that is already in theDbs at nDbIdx and takes a
		/// reference on it. An index outside 0..Count-1 gives InternalSoftError and leaves the
		/// session unchanged.
		/// </summary>
		public static SlpErrCode AddDbToSession(int nSessionId, int nDbIdx)
		{
			SlpSession slpSession = FindSession(nSessionId);

			if (slpSession == null)
				return SlpErrCode.BadSessionId;

			SlpAppDb db;

			lock(theDbs)
			{
				if (nDbIdx < 0 || nDbIdx >= theDbs.Count)
				{
					return SlpErrCode.InternalSoftError;
				}

				// The index is stored and the reference taken under the same lock, so
				// RemoveDbFromSession cannot free the slot in between.
				slpSession.m_nDbIdx = nDbIdx;
				
				db = (SlpAppDb)theDbs[nDbIdx];

				db.AddRef();
			}

			m_EventLog.LogMessage(SlpErrCode.OpenDb, db.m_dbDef.m_sDbName, "", "");
			
			return SlpErrCode.OK;
		}


		/// <summary>
		/// Detaches the session from its database. Any batch is released first; OnCloseDb and
		/// RemoveRef follow, and if no one uses the database any more its tables are cleared and
		/// its slot freed. A session with no database gets InternalSoftError. Exceptions are logged
		/// and reported as InternalSoftError.
		/// </summary>
		public static SlpErrCode RemoveDbFromSession(int nSessionId)
		{
            SlpErrCode status = SlpErrCode.OK;

            try
            {
                SlpSession slpSession = FindSession(nSessionId);

                if (slpSession == null)
                    return SlpErrCode.BadSessionId;

                lock (theDbs)
                {
                    if (!SlpUtils.LimitCheck(slpSession.m_nDbIdx, 0, theDbs.Count - 1))
                    {
                        return SlpErrCode.InternalSoftError;
                    }

                    // RemoveBatchFromSession locks theBatchDbs while theDbs is still locked here,
                    // so these two locks are taken in the order theDbs, then theBatchDbs.
                    if (slpSession.m_nBatchIdx >= 0)
                    {
                        RemoveBatchFromSession(nSessionId);
                    }

                    SlpAppDb db = (SlpAppDb)theDbs[slpSession.m_nDbIdx];

                    if (db != null)
                    {
                        // OnCloseDb runs while this session's reference is still counted;
                        // RemoveRef follows it.
                        db.OnCloseDb(slpSession.m_sUserName);

                        db.RemoveRef();

                        if (!db.IsInUse)
                        {
                            db.ClearTables();
                            theDbs[slpSession.m_nDbIdx] = null;

                            // In single-db mode the whole list is emptied once the only database
                            // is released, so the next open lands at slot 0 again.
                            if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                            {
                                theDbs.Clear();
                            }
                        }
                    }

                    slpSession.m_nDbIdx = -1;
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                status = SlpErrCode.InternalSoftError;
            }

            return status;
		}

		/// <summary>
		/// Takes a reference on the main database with definition id nDbId, opening it into theDbs
		/// first when it is not open. An id of -1 means "no database" and succeeds without doing
		/// anything. Returns false only when the open fails. Pair each true result with
		/// RemoveRefForDbId.
		/// </summary>
		public static bool AddRefForDbId(int nDbId)
		{
			if (nDbId == -1)
			{
				return true;
			}

			int nDbIdx;

			SlpAppDb db = GetDbById(nDbId, out nDbIdx);

			if (db == null)
			{
				if (OpenDbById(nDbId, out db) != SlpErrCode.OK)
					return false;
			}

			db.AddRef();

			return true;
		}

		/// <summary>
		/// Drops a reference taken by AddRefForDbId and frees the slot once the database is no
		/// longer in use. -1 succeeds as a no-op; an id that is not open returns false.
		/// </summary>
		public static bool RemoveRefForDbId(int nDbId)
		{
			if (nDbId == -1)
			{
				return true;
			}

			int nDbIdx;

			SlpAppDb db = GetDbById(nDbId, out nDbIdx);

			if (db == null)
			{
				return false;
			}

			db.RemoveRef();

			if (!db.IsInUse)
			{
				lock(theDbs)
				{
					theDbs[nDbIdx] = null;
				}
			}

			return true;
		}

		/// <summary>
		/// AddRefForDbId's counterpart for theProdDbs, opening through OpenProdDbById when needed.
		/// </summary>
		public static bool AddRefForProdDbId(int nDbId)
		{
			if (nDbId == -1)
			{
				return true;
			}

			int nDbIdx;

			SlpProdDb db = GetProdDbById(nDbId, out nDbIdx);

			if (db == null)
			{
				if (OpenProdDbById(nDbId, out db) != SlpErrCode.OK)
					return false;
			}

			db.AddRef();

			return true;
		}

		/// <summary>
		/// Releases a prod reference and nulls its slot in theProdDbs once it is unused; -1 is a
		/// no-op.
		/// </summary>
		public static bool RemoveRefForProdDbId(int nDbId)
		{
			if (nDbId == -1)
			{
				return true;
			}

			int nDbIdx;

			SlpProdDb db = GetProdDbById(nDbId, out nDbIdx);

			if (db == null)
			{
				return false;
			}

			db.RemoveRef();

			if (!db.IsInUse)
			{
				lock(theProdDbs)
				{
					theProdDbs[nDbIdx] = null;
				}
			}

			return true;
		}

		/// <summary>
		/// AddRefForDbId's counterpart for theSTranDbs. The optional scale id, message number and
		/// export flag are passed on to OpenSTranDbById for its progress logging.
		/// </summary>
		public static bool AddRefForSTranDbId(int nDbId,
                                                string sScaleID = "",
                                                int nMsgNo = 0,
                                                bool bExportToText = false)
        {
            if (nDbId == -1)
			{
				return true;
			}

            // Markers 1-2 and 1-3 are logged around the lookup only when nMsgNo is 49 and
            // bExportToText is false; OpenSTranDbById continues with 1-4 and 1-5.
            if (nMsgNo == 49 && !bExportToText)
            {
                theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID +
                                                "  [Message]= 1-2.");
            }

            int nDbIdx;

            SlpSTranDb db = GetSTranDbById(nDbId, out nDbIdx);

            if (nMsgNo == 49 && !bExportToText)
            {
                theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sScaleID +
                                                "  [Message]= 1-3.");
            }
            
            if (db == null)
            {
                if (OpenSTranDbById(nDbId, out db, sScaleID, nMsgNo, bExportToText) != SlpErrCode.OK)
                    return false;
            }

			db.AddRef();

			return true;
		}

        /// <summary>
        /// Releases an STran reference and nulls its slot in theSTranDbs once it is unused; -1 is a
        /// no-op.
        /// </summary>
        public static bool RemoveRefForSTranDbId(int nDbId)
        {
            if (nDbId == -1)
            {
                return true;
            }

            int nDbIdx;

            SlpSTranDb db = GetSTranDbById(nDbId, out nDbIdx);

            if (db == null)
            {
                return false;
            }

            db.RemoveRef();

            if (!db.IsInUse)
            {
                lock (theSTranDbs)
                {
                    theSTranDbs[nDbIdx] = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Hands scale commands to theScales for the session's scales and returns the request id
        /// from theScales. Commands that theScales classes as database operations are stamped with
        /// the id of the session's open database. Other commands get -1. Exceptions are logged and
        /// reported as InternalSoftError, with nRequestId left at -1.
        /// </summary>
        public static SlpErrCode RequestScaleOp(int nSessionId, ArrayList aScaleIds, ArrayList aScaleCmds, out int nRequestId)
		{
			SlpErrCode status = SlpErrCode.OK;

			nRequestId = -1;

			try
			{
				SlpSession slpSession = FindSession(nSessionId);

				if (slpSession == null)
					return SlpErrCode.BadSessionId; 
					
				int nDbId = -1;

				// The open database's definition id is read under lock; it stays -1 when the
				// session has no database slot in range.
				lock(theDbs)
				{
					if (SlpUtils.LimitCheck(slpSession.m_nDbIdx, 0, theDbs.Count-1))
					{
						nDbId = ((SlpDb)theDbs[slpSession.m_nDbIdx]).m_dbDef.m_nId;
					}
				}

                // The stamping changes the caller's command objects in place. If a database
                // command is met with no database open, DbNotOpen is returned, and commands
                // earlier in the list may already have been stamped.
                foreach (SlpScaleCmd slpCmd in aScaleCmds)
                {
                    if (theScales.IsDbOp(slpCmd))
                    {
                        if (nDbId == -1)
                            return SlpErrCode.DbNotOpen;

                        slpCmd.m_nDbId = nDbId;
                    }
                    else
                    {
                        slpCmd.m_nDbId = -1;
                    }
                }

                // SlpScales.session is a single static value, so it is set just before the request
                // that uses it, and a later request from another session overwrites it.
                SlpScales.session = slpSession;

				nRequestId = theScales.RequestScaleOp(aScaleIds, aScaleCmds, nDbId);
			}
			catch (Exception e)
			{
				m_EventLog.LogException(e);
				status = SlpErrCode.InternalSoftError;
			}

			return status;
		}

        /// <summary>
        /// Resolves the session's open database id (-1 when there is none) and asks theScales for
        /// the compare results of aScaleIds against it. aResults stays null on a bad session or an
        /// exception.
        /// </summary>
        public static SlpErrCode GetCompareResults(int nSessionId, ArrayList aScaleIds, out ArrayList aResults)
		{
			SlpErrCode status = SlpErrCode.OK;

			aResults = null;

			try
			{
				SlpSession slpSession = FindSession(nSessionId);

				if (slpSession == null)
					return SlpErrCode.BadSessionId; 
					
				int nDbId = -1;

				lock(theDbs)
				{
					if (SlpUtils.LimitCheck(slpSession.m_nDbIdx, 0, theDbs.Count-1))
					{
						nDbId = ((SlpDb)theDbs[slpSession.m_nDbIdx]).m_dbDef.m_nId;
					}
				}

				status = theScales.GetCompareResults(aScaleIds, nDbId, out aResults);
			}
			catch (Exception e)
			{
				m_EventLog.LogException(e);
				status = SlpErrCode.InternalSoftError;
			}

			return status;
		}

		/// <summary>
		/// Compacts Jet databases whose definitions flag that they need it, in department mode
		/// only; other modes return OK at once. Each database is reached through
		/// AddRef…/RemoveRef…, which opens it if needed and frees its slot afterwards when nothing
		/// else holds it. Only the main database's compact result affects the returned status; prod
		/// and STran compact results are not checked.
		/// </summary>
		public static SlpErrCode CompactDatabases()
		{
			if (theSetup.m_dbSettings.m_nMode != SlpDbMode.slpDbModeDepartment)
			{
				return SlpErrCode.OK;
			}

			SlpAppDb db;
			SlpProdDb prodDb;
			SlpSTranDb sTranDb;
			SlpErrCode status = SlpErrCode.OK;
			SlpErrCode oneErr;

			foreach (SlpDbDef dbDef in theSetup.m_dbSettings.m_aDbDefs)
			{
				// AddRefForDbId runs last in the condition, so a reference is taken only when the
				// engine and the flag already qualify, and the matching RemoveRefForDbId is inside
				// the same block.
				if (dbDef.m_nDbEngine == SlpDbEngine.Jet && dbDef.m_bMainDbNeedsCompact && AddRefForDbId(dbDef.m_nId))
				{
					db = GetDbById(dbDef.m_nId);

					if (db != null)
					{
						oneErr = db.Compact();

						if (oneErr != SlpErrCode.OK)
							status = oneErr;
					}

					RemoveRefForDbId(dbDef.m_nId);
				}

				if (dbDef.m_nDbEngine == SlpDbEngine.Jet && dbDef.m_bProdDbNeedsCompact && AddRefForProdDbId(dbDef.m_nId))
				{
					prodDb = GetProdDbById(dbDef.m_nId);

					if (prodDb != null)
					{
						prodDb.Compact();
					}

					RemoveRefForProdDbId(dbDef.m_nId);
				}

                if (dbDef.m_nDbEngine == SlpDbEngine.Jet && dbDef.m_bSTranDbNeedsCompact && AddRefForSTranDbId(dbDef.m_nId))
                {
                    sTranDb = GetSTranDbById(dbDef.m_nId);

                    if (sTranDb != null)
                    {
                        sTranDb.Compact();
                    }

                    RemoveRefForSTranDbId(dbDef.m_nId);
                }
            }

			return status;
		}
		
		/// <summary>
		/// Backs up the database set for nDbId: the single-file definition in single-db mode, the
		/// matching department definition otherwise. Jet databases are copied as files, and SQL
		/// Server databases use BackupDbSql. The Net4, Uni8 and Uni10 image directories go with the
		/// main database, and prod and STran follow when ReadTotalsFromScales is supported. Errors
		/// are collected into one status, and m_dtLastBackupDate is set only when everything
		/// succeeded.
		/// </summary>
		public static SlpErrCode BackupDatabase(int nDbId)
		{
            SlpErrCode status = SlpErrCode.OK;

            if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeFileBased)
			{
				return SlpErrCode.OpNotOkInThisDbMode;
			}

            try
            {
                SlpDbDef dbDef = null;

                if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                {
                    dbDef = theSetup.m_dbSettings.GetSingleFileDbDef();
                }
                else if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                {
                    dbDef = theSetup.m_dbSettings.GetDbDef(nDbId);
                }

                if (dbDef == null)
                {
                    return SlpErrCode.DbSetupError;
                }

                SlpAppDb db = null;
                SlpProdDb prodDb = null;
                SlpSTranDb sTranDb = null;

                bool bSaved;

                // Jet backups do not take a reference: an already open database is locked while
                // its file is copied, and a closed one is copied directly.
                if (dbDef.m_nDbEngine == SlpDbEngine.Jet)
                {
                    db = GetDbById(dbDef.m_nId);

                    if (db != null)
                    {
                        lock (db)
                        {
                            // The image directory copies run in order and stop at the first
                            // failure; for example, a failed Net4 copy skips Uni8 and Uni10 and
                            // leaves bSaved false.
                            bSaved = SlpUtils.BackupFile(dbDef.m_sDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, true);

                            if (bSaved == true)
                            {
                                bSaved = BackupNet4ImageDirectory(dbDef);
                            }

                            if (bSaved == true)
                            {
                                bSaved = BackupUni8ImageDirectory(dbDef);
                            }

                            if (bSaved == true)
                            {
                                bSaved = BackupUni10ImageDirectory(dbDef);
                            }
                        }
                    }
                    else
                    {
                        bSaved = SlpUtils.BackupFile(dbDef.m_sDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, true);

                        if (bSaved == true)
                        {
                            bSaved = BackupNet4ImageDirectory(dbDef);
                        }

                        if (bSaved == true)
                        {
                            bSaved = BackupUni8ImageDirectory(dbDef);
                        }

                        if (bSaved == true)
                        {
                            bSaved = BackupUni10ImageDirectory(dbDef);
                        }
                    }

                    // A failure sets DbSaveAsError and processing continues, so the prod and STran
                    // backups below still run.
                    if (bSaved)
                    {
                        string sMsg = String.Format(ResourceManage.GetString("MsgDbBackup"), dbDef.m_sDbName);
                        m_EventLog.LogMessage(sMsg);
                    }
                    else
                    {
                        status = SlpErrCode.DbSaveAsError;
                    }

                    // Prod and STran files are copied only when the setup supports
                    // ReadTotalsFromScales; their failures also set DbSaveAsError but never reset
                    // an earlier error.
                    if (theSetup.m_GeneralSettings.IsOperationSupported(SlpOperationId.ReadTotalsFromScales))
                    {
                        prodDb = GetProdDbById(dbDef.m_nId);

                        if (prodDb != null)
                        {
                            lock (prodDb)
                            {
                                bSaved = SlpUtils.BackupFile(dbDef.ProdDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, true);
                            }
                        }
                        else
                        {
                            bSaved = SlpUtils.BackupFile(dbDef.ProdDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, true);
                        }

                        if (bSaved)
                        {
                            string sMsg = String.Format(ResourceManage.GetString("MsgDbBackup"), dbDef.ProdDbName);
                            m_EventLog.LogMessage(sMsg);
                        }
                        else
                        {
                            status = SlpErrCode.DbSaveAsError;
                        }

                        // The STran file goes through the same lock-if-open pattern, and its
                        // result is reported on its own.
                        sTranDb = GetSTranDbById(dbDef.m_nId);

                        if (sTranDb != null)
                        {
                            lock (sTranDb)
                            {
                                bSaved = SlpUtils.BackupFile(dbDef.STranDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, true);
                            }
                        }
                        else
                        {
                            bSaved = SlpUtils.BackupFile(dbDef.STranDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, true);
                        }

                        if (bSaved)
                        {
                            string sMsg = String.Format(ResourceManage.GetString("MsgDbBackup"), dbDef.STranDbName);
                            m_EventLog.LogMessage(sMsg);
                        }
                        else
                        {
                            status = SlpErrCode.DbSaveAsError;
                        }
                    }
                }
                else if (dbDef.m_nDbEngine == SlpDbEngine.SqlServer)
                {
                    // For SQL Server the database is referenced (opening it if needed) so
                    // BackupDbSql has a live instance, then released. When the reference cannot be
                    // taken, the result is DbNotOpen.
                    if (AddRefForDbId(dbDef.m_nId))
                    {
                        db = GetDbById(dbDef.m_nId);

                        if (db != null)
                        {
                            status = db.BackupDbSql(true);
                        }

                        RemoveRefForDbId(dbDef.m_nId);

                        // The image directories are copied only after a successful SQL backup.
                        // Each failure sets DbSaveAsError and skips the directories after it.
                        if (status == SlpErrCode.OK)
                        {
                            bSaved = BackupNet4ImageDirectory(dbDef);

                            if (bSaved == false)
                            {
                                status = SlpErrCode.DbSaveAsError;
                            }
                            else
                            {
                                bSaved = BackupUni8ImageDirectory(dbDef);
                            }

                            if (bSaved == false)
                            {
                                status = SlpErrCode.DbSaveAsError;
                            }
                            else
                            {
                                bSaved = BackupUni10ImageDirectory(dbDef);
                            }

                            if (bSaved == false)
                            {
                                status = SlpErrCode.DbSaveAsError;
                            }
                        }
                    }
                    else
                    {
                        status = SlpErrCode.DbNotOpen;
                    }

                    // Prod and STran backups each take and release their own reference. A failing
                    // result replaces status, so the last error seen is the one returned.
                    if (theSetup.m_GeneralSettings.IsOperationSupported(SlpOperationId.ReadTotalsFromScales)
                            && AddRefForProdDbId(dbDef.m_nId))
                    {
                        prodDb = GetProdDbById(dbDef.m_nId);

                        if (prodDb != null)
                        {
                            SlpErrCode oneErr = prodDb.BackupDbSql(true);

                            if (oneErr != SlpErrCode.OK)
                                status = oneErr;
                        }

                        RemoveRefForProdDbId(dbDef.m_nId);
                    }

                    if (theSetup.m_GeneralSettings.IsOperationSupported(SlpOperationId.ReadTotalsFromScales)
                            && AddRefForSTranDbId(dbDef.m_nId))
                    {
                        sTranDb = GetSTranDbById(dbDef.m_nId);

                        if (sTranDb != null)
                        {
                            SlpErrCode oneErr = sTranDb.BackupDbSql(true);

                            if (oneErr != SlpErrCode.OK)
                                status = oneErr;
                        }

                        RemoveRefForSTranDbId(dbDef.m_nId);
                    }
                }

                // The last backup date is set on the definition in memory; it is persisted only
                // when the setup is saved later, as Stop does.
                if (status == SlpErrCode.OK)
                {
                    dbDef.m_dtLastBackupDate = DateTime.Now;
                }
            }
            catch (Exception e)
            {
                // An error already recorded is kept; only a status still at OK is turned into
                // InternalSoftError by the exception.
                if (status == SlpErrCode.OK)
                {
                    status = SlpErrCode.InternalSoftError;
                }

                m_EventLog.LogException(e);
            }

            return status;
		}

        #region Backup Net4ImageDirectory
        /// <summary>
        /// Copies the Net4 image directory that belongs to dbDef into a folder under the backup
        /// directory whose name ends in today's date, then prunes older copies past the keep-days
        /// setting. For Jet the source folder sits next to the database file. For other engines it
        /// sits in the work directory under the Sql prefix. Any exception is logged and gives
        /// false.
        /// </summary>
        public static bool BackupNet4ImageDirectory(SlpDbDef dbDef)
        {
            try
            {
                string backupDir = theSetup.m_GeneralSettings.m_sBackupDir;
                // The lite build always backs up to a Backup folder under the work directory
                // instead of the configured one.
                if (m_bIsLiteVersion)
                {
                    backupDir = m_sWorkDirectory + @"\Backup";
                }

                if (!System.IO.Directory.Exists(backupDir))
                {
                    System.IO.Directory.CreateDirectory(backupDir);
                }

                string ImgDirectory = string.Empty;
                string ImgBackupDirectory = string.Empty;

                string dirNamePrefix = m_sNet4ImageDirNamePrefix;
                string SqlDirNamePrefix = m_sNet4ImageSqlDirNamePrefix;

                // The silk build swaps the "Net4" part of both prefixes for "880Auto".
                if (m_bIsSilkVersion)
                {
                    dirNamePrefix = dirNamePrefix.Replace("Net4", "880Auto");
                    SqlDirNamePrefix = SqlDirNamePrefix.Replace("Net4", "880Auto");
                }



                // For example, a Jet database named Data\Shop.mdb gives the folder name
                // Net4Images_Shop, looked for inside Data.
                if (dbDef.m_nDbEngine == SlpDbEngine.Jet)
                {
                    ImgDirectory = dirNamePrefix + System.IO.Path.GetFileNameWithoutExtension(dbDef.m_sDbName);
                    ImgBackupDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dbDef.m_sDbName), ImgDirectory);
                }
                else
                {
                    ImgDirectory = SqlDirNamePrefix + System.IO.Path.GetFileNameWithoutExtension(dbDef.m_sDbName);
                    ImgBackupDirectory = System.IO.Path.Combine(m_sWorkDirectory, ImgDirectory);
                }

                DateTime now = System.DateTime.Now;
                // The year is right-aligned in four characters and the month and day take two
                // digits each, so month 3 and day 7 end the name in 0307 after the year.
                string date = string.Format("Backup{0,4}{1:00}{2:00}", now.Year, now.Month, now.Day);

                // A copy from earlier the same day is deleted and replaced. This branch copies
                // without checking that the source exists, and returns before the pruning step.
                if (System.IO.Directory.Exists(System.IO.Path.Combine(backupDir, ImgDirectory + date)))
                {
                    SlpUtils.DeleteDirectory(System.IO.Path.Combine(backupDir, ImgDirectory + date));
                    Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(ImgBackupDirectory,
                                                            System.IO.Path.Combine(backupDir, ImgDirectory + date),
                                                            true);
                    return true;
                }
                else
                {
                    // When the source folder does not exist, nothing is copied and the call still
                    // counts as success.
                    if (System.IO.Directory.Exists(ImgBackupDirectory))
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(ImgBackupDirectory,
                                                        System.IO.Path.Combine(backupDir, ImgDirectory + date),
                                                        true);
                    }
                }


                // Removes backup folders matching this image folder's name plus "Backup*",
                // according to m_nDbBackupKeepDays.
                SlpUtils.DeleteOldDirectories(backupDir, ImgDirectory + "Backup*", theSetup.m_GeneralSettings.m_nDbBackupKeepDays);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                return false;
            }

            return true;
        }
        #endregion Backup Net4ImageDirectory

        #region Backup Uni8ImageDirectory
        /// <summary>
        /// Same steps as BackupNet4ImageDirectory, using the Uni8 prefixes; the silk build replaces
        /// "Uni8" with "880Auto".
        /// </summary>
        public static bool BackupUni8ImageDirectory(SlpDbDef dbDef)
        {
            try
            {
                string backupDir = theSetup.m_GeneralSettings.m_sBackupDir;
                if (m_bIsLiteVersion)
                {
                    backupDir = m_sWorkDirectory + @"\Backup";
                }

                if (!System.IO.Directory.Exists(backupDir))
                {
                    System.IO.Directory.CreateDirectory(backupDir);
                }

                string ImgDirectory = string.Empty;
                string ImgBackupDirectory = string.Empty;

                string dirNamePrefix = m_sUni8ImageDirNamePrefix;
                string SqlDirNamePrefix = m_sUni8ImageSqlDirNamePrefix;

                if (m_bIsSilkVersion)
                {
                    dirNamePrefix = dirNamePrefix.Replace("Uni8", "880Auto");
                    SqlDirNamePrefix = SqlDirNamePrefix.Replace("Uni8", "880Auto");
                }

                if (dbDef.m_nDbEngine == SlpDbEngine.Jet)
                {
                    ImgDirectory = dirNamePrefix + System.IO.Path.GetFileNameWithoutExtension(dbDef.m_sDbName);
                    ImgBackupDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dbDef.m_sDbName), ImgDirectory);
                }
                else
                {
                    ImgDirectory = SqlDirNamePrefix + System.IO.Path.GetFileNameWithoutExtension(dbDef.m_sDbName);
                    ImgBackupDirectory = System.IO.Path.Combine(m_sWorkDirectory, ImgDirectory);
                }

                DateTime now = System.DateTime.Now;
                string date = string.Format("Backup{0,4}{1:00}{2:00}", now.Year, now.Month, now.Day);

                if (System.IO.Directory.Exists(System.IO.Path.Combine(backupDir, ImgDirectory + date)))
                {
                    SlpUtils.DeleteDirectory(System.IO.Path.Combine(backupDir, ImgDirectory + date));
                    Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(ImgBackupDirectory,
                                                            System.IO.Path.Combine(backupDir, ImgDirectory + date),
                                                            true);
                    return true;
                }
                else
                {
                    if (System.IO.Directory.Exists(ImgBackupDirectory))
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(ImgBackupDirectory,
                                                        System.IO.Path.Combine(backupDir, ImgDirectory + date),
                                                        true);
                    }
                }

                SlpUtils.DeleteOldDirectories(backupDir, ImgDirectory + "Backup*", theSetup.m_GeneralSettings.m_nDbBackupKeepDays);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                return false;
            }

            return true;
        }
        #endregion Backup Uni8ImageDirectory

        #region Backup Uni10ImageDirectory
        /// <summary>
        /// Same steps as BackupNet4ImageDirectory, using the Uni10 prefixes; the silk build
        /// replaces "Uni10" with "880Auto".
        /// </summary>
        public static bool BackupUni10ImageDirectory(SlpDbDef dbDef)
        {
            try
            {
                string backupDir = theSetup.m_GeneralSettings.m_sBackupDir;
                if (m_bIsLiteVersion)
                {
                    backupDir = m_sWorkDirectory + @"\Backup";
                }

                if (!System.IO.Directory.Exists(backupDir))
                {
                    System.IO.Directory.CreateDirectory(backupDir);
                }

                string ImgDirectory = string.Empty;
                string ImgBackupDirectory = string.Empty;

                string dirNamePrefix = m_sUni10ImageDirNamePrefix;
                string SqlDirNamePrefix = m_sUni10ImageSqlDirNamePrefix;

                if (m_bIsSilkVersion)
                {
                    dirNamePrefix = dirNamePrefix.Replace("Uni10", "880Auto");
                    SqlDirNamePrefix = SqlDirNamePrefix.Replace("Uni10", "880Auto");
                }

                if (dbDef.m_nDbEngine == SlpDbEngine.Jet)
                {
                    ImgDirectory = dirNamePrefix + System.IO.Path.GetFileNameWithoutExtension(dbDef.m_sDbName);
                    ImgBackupDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dbDef.m_sDbName), ImgDirectory);
                }
                else
                {
                    ImgDirectory = SqlDirNamePrefix + System.IO.Path.GetFileNameWithoutExtension(dbDef.m_sDbName);
                    ImgBackupDirectory = System.IO.Path.Combine(m_sWorkDirectory, ImgDirectory);
                }

                DateTime now = System.DateTime.Now;
                string date = string.Format("Backup{0,4}{1:00}{2:00}", now.Year, now.Month, now.Day);

                if (System.IO.Directory.Exists(System.IO.Path.Combine(backupDir, ImgDirectory + date)))
                {
                    SlpUtils.DeleteDirectory(System.IO.Path.Combine(backupDir, ImgDirectory + date));
                    Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(ImgBackupDirectory,
                                                            System.IO.Path.Combine(backupDir, ImgDirectory + date),
                                                            true);
                    return true;
                }
                else
                {
                    if (System.IO.Directory.Exists(ImgBackupDirectory))
                    {
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(ImgBackupDirectory,
                                                        System.IO.Path.Combine(backupDir, ImgDirectory + date),
                                                        true);
                    }
                }

                SlpUtils.DeleteOldDirectories(backupDir, ImgDirectory + "Backup*", theSetup.m_GeneralSettings.m_nDbBackupKeepDays);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                return false;
            }

            return true;
        }
        #endregion Backup Uni10ImageDirectory

        /// <summary>
        /// Variant of BackupDatabase built on SlpUtils.BackupCurrencyConvertFile, for the main and
        /// prod databases only. It copies no image directories and no STran database. In the SQL
        /// Server branch, a reference that cannot be taken leaves status unchanged instead of
        /// reporting DbNotOpen.
        /// </summary>
        public static SlpErrCode BackupCurrencyConvertDatabase(int nDbId)
        {
            SlpErrCode status = SlpErrCode.OK;

            if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeFileBased)
            {
                return SlpErrCode.OpNotOkInThisDbMode;
            }

            try
            {
                SlpDbDef dbDef = null;

                if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                {
                    dbDef = theSetup.m_dbSettings.GetSingleFileDbDef();
                }
                else if (theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                {
                    dbDef = theSetup.m_dbSettings.GetDbDef(nDbId);
                }

                if (dbDef == null)
                {
                    return SlpErrCode.DbSetupError;
                }

                SlpAppDb db = null;
                SlpProdDb prodDb = null;

                bool bSaved;

                if (dbDef.m_nDbEngine == SlpDbEngine.Jet)
                {
                    db = GetDbById(dbDef.m_nId);

                    if (db != null)
                    {
                        lock (db)
                        {
                            // The third argument is true for the main database file and false for
                            // the prod file below.
                            bSaved = SlpUtils.BackupCurrencyConvertFile(dbDef.m_sDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, true);
                        }
                    }
                    else
                    {
                        bSaved = SlpUtils.BackupCurrencyConvertFile(dbDef.m_sDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, true);
                    }

                    if (bSaved)
                    {
                        string sMsg = String.Format(ResourceManage.GetString("MsgDbBackup"), dbDef.m_sDbName);
                        m_EventLog.LogMessage(sMsg);
                    }
                    else
                    {
                        status = SlpErrCode.DbSaveAsError;
                    }

                    if (theSetup.m_GeneralSettings.IsOperationSupported(SlpOperationId.ReadTotalsFromScales))
                    {
                        prodDb = GetProdDbById(dbDef.m_nId);

                        if (prodDb != null)
                        {
                            lock (prodDb)
                            {
                                bSaved = SlpUtils.BackupCurrencyConvertFile(dbDef.ProdDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, false);
                            }
                        }
                        else
                        {
                            bSaved = SlpUtils.BackupCurrencyConvertFile(dbDef.ProdDbName, theSetup.m_GeneralSettings.m_nDbBackupKeepDays, false);
                        }

                        if (bSaved)
                        {
                            string sMsg = String.Format(ResourceManage.GetString("MsgDbBackup"), dbDef.ProdDbName);
                            m_EventLog.LogMessage(sMsg);
                        }
                        else
                        {
                            status = SlpErrCode.DbSaveAsError;
                        }
                    }
                }
                else if (dbDef.m_nDbEngine == SlpDbEngine.SqlServer)
                {
                    if (AddRefForDbId(dbDef.m_nId))
                    {
                        db = GetDbById(dbDef.m_nId);

                        if (db != null)
                        {
                            status = db.BackupDbSql(true);
                        }

                        RemoveRefForDbId(dbDef.m_nId);
                    }

                    if (theSetup.m_GeneralSettings.IsOperationSupported(SlpOperationId.ReadTotalsFromScales)
                            && AddRefForProdDbId(dbDef.m_nId))
                    {
                        prodDb = GetProdDbById(dbDef.m_nId);

                        if (prodDb != null)
                        {
                            SlpErrCode oneErr = prodDb.BackupDbSql(true);

                            if (oneErr != SlpErrCode.OK)
                                status = oneErr;
                        }

                        RemoveRefForProdDbId(dbDef.m_nId);
                    }
                }

                // As in BackupDatabase, the in-memory last backup date is updated only on full
                // success.
                if (status == SlpErrCode.OK)
                {
                    dbDef.m_dtLastBackupDate = DateTime.Now;
                }
            }
            catch (Exception e)
            {
                if (status == SlpErrCode.OK)
                {
                    status = SlpErrCode.InternalSoftError;
                }

                m_EventLog.LogException(e);
            }

            return status;
        }

		/// <summary>
		/// Opens a batch and sends its commands to the scales under nSessionId, returning the
		/// request id through RequestScaleOp. DataIsLocked is returned when a batch with the same
		/// definition id already occupies a slot in theBatchDbs. Each step runs only if the
		/// previous one returned OK, and an exception becomes InternalSoftError.
		/// </summary>
		static public SlpErrCode LoadBatch(int nSessionId, string sUser, SlpDb db, SlpBatchDef batchDef, out int nRequestId)
		{
			SlpErrCode status = SlpErrCode.OK;

			nRequestId = -1;

			try
			{
				int nBatchIdx;

				SlpBatch batch = GetBatchById(batchDef.m_nId, out nBatchIdx);

				if (batch != null)
				{
					return SlpErrCode.DataIsLocked; 
				}

				// The new batch is built on the database db that the caller passes in.
				batch = new SlpBatch(batchDef, db);

				status = batch.Open();

				if (status == SlpErrCode.OK)
				{
					ArrayList aScaleCmds;

					status = batch.Load(sUser, out aScaleCmds);

					if (status == SlpErrCode.OK)
					{
						string sMsg = String.Format(ResourceManage.GetString("LogLoadBatch"),
													batchDef.m_sName,
													sUser);
						
						m_EventLog.LogMessage(sMsg);

						// A null scale id list is passed, so the choice of scales is left to
						// theScales and the commands produced by Load.
						status = theApp.RequestScaleOp(nSessionId, null, aScaleCmds, out nRequestId);
					}
				}
			}
			catch (Exception e)
			{
				status = SlpErrCode.InternalSoftError;
				m_EventLog.LogException(e);
			}

			return status;
		}

		/// <summary>
		/// Runs after a setup file loads. It refreshes the supported functions, then merges the
		/// field definitions of each table from a throwaway SlpAppDb into the setup's field lists.
		/// The database is built from an empty definition and is never opened; only its table field
		/// definitions are used. Scale assignments are checked last.
		/// </summary>
		static public void OnLoadSetup()
		{	
			SlpAppDb aDb = new SlpAppDb(new SlpDbDef());

            theSetup.UpdateSupportedFunctions();

            aDb.AddTables();
			// Each table's fields go into the setup list of the same kind; the extra arguments
			// passed for PLU and item fields are handed to MergeFieldDefs as they stand.
			theSetup.m_aPluFields.MergeFieldDefs(aDb.m_tablePlus.m_aFields, 2);
            theSetup.m_aStoreFields.MergeFieldDefs(aDb.m_tableStores.m_aFields);
            theSetup.m_aTrayFields.MergeFieldDefs(aDb.m_tableTrays.m_aFields);
            theSetup.m_aWmNanoTrayFields.MergeFieldDefs(aDb.m_tableWMNANOTray.m_aFields);
            theSetup.m_aWMAITrayFields.MergeFieldDefs(aDb.m_tableWMAITray.m_aFields);
            theSetup.m_aWMMICROTrayFields.MergeFieldDefs(aDb.m_tableWMMICROTray.m_aFields);
            theSetup.m_aSalesTransDataFields.MergeFieldDefs(aDb.m_tableTableSalesTransactionData.m_aFields);
            theSetup.m_aItemFields.MergeFieldDefs(aDb.m_tableItem.m_aFields, 0, true);
			
			// the client will not have this info so make sure
			// the server can use it
			theSetup.m_dbSettings.CheckScaleAssignments();
		}

		/// <summary>
		/// Starts the server with remoting endpoints.
		/// </summary>
		public static bool Start()
		{
			return StartServer(true);
		}

        /// <summary>
        /// Marks the process as stand-alone and starts without registering remoting.
        /// </summary>
        public static bool StartStandalone()
        {
            m_bStandAlone = true;
            return StartServer(false);
        }

		/// <summary>
		/// Brings the server up once; a second call while running returns true at once. Order
		/// matters: setup load, then the fresh session and database lists, then the event log, the
		/// sequence number, the file backups and the batch index, then scale comms, and remoting
		/// last. m_bIsRunning becomes true only after all of these have run. If the setup fails to
		/// load, the previous setup is restored and false is returned before anything else changes.
		/// </summary>
		public static bool StartServer(bool bUseRemoting)
		{
			if (m_bIsRunning)
			{
				return true;
			}

			bool bRet = true;

			try
			{
                // backup setup instance so we can restore in case of error
                SlpSetup oldSetup = theSetup;

                // A new instance is loaded so that a failed load cannot leave a half-filled setup
                // in place.
                theSetup = new SlpSetup();

                m_sSetupFileName = m_sWorkDirectory + "\\Setup.ser";

                // When no setup file is in the work directory, the folder of the running
                // executable becomes the work directory; a fixed default path is the fallback when
                // the executable path has no backslash.
                if (!File.Exists(m_sSetupFileName))
                {
                    // This only occurs when the server was started in DEBUG mode from out of the
                    // installation directory. We just assign the directory containing the exe to the
                    // global application vars.

                    string sExePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;

                    int nIdx = sExePath.LastIndexOf('\\');

                    if (nIdx > 0)
                    {
                        m_sWorkDirectory = sExePath.Substring(0, nIdx);
                    }
                    else
                    {
                        m_sWorkDirectory = @"C:\Teltavik\ScaleLink Pro 5";
                    }

                    m_sSetupFileName = m_sWorkDirectory + "\\Setup.ser";
                }

                if (theSetup.Load(m_sSetupFileName))
				{
					OnLoadSetup();
				}
				else
				{
                    theSetup = oldSetup;
                    return false;
				}

				// All session and database lists start empty, dropping whatever a previous run
				// left. theBatchDbs is not among them.
				theSessions = new ArrayList();
				theDbs      = new ArrayList();
				theProdDbs  = new ArrayList();
                theSTranDbs = new ArrayList();
                theScales   = new SlpAppScales();
                theBatches = new SlpBatchIndex();

                SlpUtils.LogAndBackupDirAuthentication();

                // The event log is created and started only on the first start. Its enabled state
                // comes from the log level, and level none disables it. On a later stand-alone
                // start the existing log is restarted, since Stop stops it.
                if (m_EventLog == null)
				{
					m_EventLog = new SlpEventLog("ServerLog.txt", 
						theSetup.m_GeneralSettings.m_nEventLogKeepDays);

					m_EventLog.StartEventLog();

					m_EventLog.m_bIsEnabled = (theSetup.m_GeneralSettings.m_nEventLogLevel == EventLogLevel.none) ? false : true;
				}
				else if (!bUseRemoting)
				{
					m_EventLog.StartEventLog();
				}

				m_EventLog.LogMessage(ResourceManage.GetString("LogStartServer"));

                // The saved sequence number, if present and parsable, replaces the default of 1;
                // an unparsable first line leaves the current value.
                string sSeqNoFilePath = IO.Path.Combine(m_sWorkDirectory, @"PricerEslSeqNo.slp");

                if (IO.File.Exists(sSeqNoFilePath))
                {
                    using (IO.FileStream ios = new IO.FileStream(sSeqNoFilePath, IO.FileMode.Open, IO.FileAccess.Read, IO.FileShare.None))
                    {
                        using (IO.StreamReader rd = new IO.StreamReader(ios, Text.Encoding.Default))
                        {
                            string sLine = rd.ReadLine().Trim();

                            int nSeqNo = 0;

                            if (int.TryParse(sLine, out nSeqNo))
                            { 
                                theApp.m_nSeqNoForPFI = nSeqNo;
                            }
                        }
                    }
                }

                // Keeps dated copies of the setup file, with 7 passed as the keep-days value.
                SlpUtils.BackupFile(m_sSetupFileName, 7, true);
                SlpUtils.DeleteOldFiles2();

                // A missing or unreadable batch index is replaced by an empty one saved to disk,
                // creating the batch folder if needed. The failure is logged either way and
                // startup continues.
                if (!theBatches.Load(SlpBatchIndex.IndexFileName))
                {
                    try
                    {
                        if (!IO.Directory.Exists(SlpBatchIndex.BatchFolder))
                            IO.Directory.CreateDirectory(SlpBatchIndex.BatchFolder);

                        theBatches = new SlpBatchIndex();
                        theBatches.Save(SlpBatchIndex.IndexFileName);
                    }
                    catch (Exception e)
                    {
                        m_EventLog.LogException(e);
                    }

					m_EventLog.LogMessage(ResourceManage.GetString("LogBatchIdxLoadError"));
				}

                // Communications are initialised with the scale settings, the work directory and
                // the maximum comms log size, then started.
                theScales.InitComms(theSetup.m_ScaleSettings, m_sWorkDirectory, 
                                                theSetup.m_GeneralSettings.m_nMaxCommsLogSize);

                theScales.StartComms();

				// A remoting failure makes the call return false, but the server is still marked
				// as running.
				if (bUseRemoting)
				{
					bRet = ConfigureRemoting();
				}
				else
				{
					m_bIsRemotingConfigured = true;
				}

				m_bIsRunning = true;
			}
			catch (Exception e)
			{
				// The log call relies on m_EventLog, which exists once any start has reached its
				// creation.
				m_EventLog.LogException(e);
				bRet = false;
				m_bIsRunning = false;
			}

			return bRet;
		}

		/// <summary>
		/// Shuts the server down if it is running. The running flag is cleared first, so
		/// CheckSessionId(int) starts refusing calls. Then comms are shut down, Jet databases
		/// compacted, every session ended, the setup and sequence number saved, and the log
		/// stopped. Last, the session and database lists and theScales are set to null.
		/// </summary>
		public static void Stop()
		{
			if (!m_bIsRunning)
			{
				return;
			}

			m_bIsRunning = false;

            // Comms stop before the compact, so no scale traffic holds databases open while they
            // are compacted.
            theScales.ShutdownComms(theSetup.m_ScaleSettings, theSetup.m_dbSettings.m_nMode);

            CompactDatabases();

			m_EventLog.LogMessage(ResourceManage.GetString("LogStopServer"));

            // Ends sessions from the end of the list, which releases their databases and batches.
            // Null entries are removed directly so the loop always shrinks the list.
            while (theSessions.Count > 0)
            {
				SlpSession slpSession = (SlpSession)theSessions[theSessions.Count-1];

				if (slpSession != null)
				{
					EndSession(slpSession.m_nId);
				}
				else
				{
					theSessions.RemoveAt(theSessions.Count-1);
				}
            }
			
			if (theSetup != null)
			{
				theSetup.Save(m_sSetupFileName);
			}

            // Overwrites the sequence-number file in the work directory with the current value,
            // which the next StartServer reads back.
            using (IO.FileStream ios = new IO.FileStream(IO.Path.Combine(m_sWorkDirectory, @"PricerEslSeqNo.slp"), IO.FileMode.Create, IO.FileAccess.Write, IO.FileShare.None))
            using (IO.StreamWriter wr = new IO.StreamWriter(ios, Text.Encoding.Default))
            {
                wr.WriteLine(theApp.m_nSeqNoForPFI.ToString());
            }

            m_EventLog.StopEventLog();

			// Later calls that reach these lists before the next start see null; FindSession
			// handles this by returning null.
			theSessions = null;
			theDbs      = null;
			theProdDbs  = null;
            theSTranDbs = null;
            theScales   = null;
		}

		/// <summary>
		/// Registers a TCP channel and three singleton endpoints for the setup, database and scale
		/// servers. It runs at most once per process because of m_bIsRemotingConfigured. On an
		/// exception it logs and returns false, leaving the flag unset so a later call tries again.
		/// </summary>
		public static bool ConfigureRemoting() 
		{
			if (m_bIsRemotingConfigured)
			{
				return true;
			}

			try
			{
				System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider sinkProvider = new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
				sinkProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

				System.Collections.IDictionary channelData = new System.Collections.Hashtable();
				// The port comes from PortNo.slp in the work directory, and the channel is named
				// "SlpTcp".
				channelData["port"] = GetPortNoFromFile();
				channelData["name"] = "SlpTcp";

                m_EventLog.LogMessage(string.Format("Runtime version: {0} {1}", sSoftName, sVersion));
				m_EventLog.LogMessage(string.Format("Register Remoting setting. [Port]={0}, [Name]={1}", 
					channelData["port"].ToString(), channelData["name"].ToString()));

				System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(new System.Runtime.Remoting.Channels.Tcp.TcpChannel(
					channelData, null,  sinkProvider));

				// Singleton mode means one server object per endpoint, which all clients share; it
				// reads state from theApp's static members.
				System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(
					typeof(Teltavik.Slp.Setup.SetupServer),
					"SlpSetupServerEndpoint",
					System.Runtime.Remoting.WellKnownObjectMode.Singleton);

				System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(
					typeof(Teltavik.Slp.ScaleDb.SlpDbServer),
					"SlpDbServerEndpoint",
					System.Runtime.Remoting.WellKnownObjectMode.Singleton);

				System.Runtime.Remoting.RemotingConfiguration.RegisterWellKnownServiceType(
					typeof(Teltavik.Slp.ScaleDb.SlpScaleServer),
					"SlpScaleServerEndpoint",
					System.Runtime.Remoting.WellKnownObjectMode.Singleton);

				m_bIsRemotingConfigured = true;
			}
			catch (Exception e)
			{
				m_EventLog.LogException(e);
				return false;
			}

			return true;
		
		} // ConfigureRemoting

		/// <summary>
		/// Reads the remoting port from the first line of PortNo.slp. 50203 is returned when the
		/// file is missing, and also when reading or converting throws, because the empty catch
		/// keeps the default.
		/// </summary>
		private static int GetPortNoFromFile()
		{
			int nPort = 50203;

			string sFile = m_sWorkDirectory + @"\PortNo.slp";

			if (!IO.File.Exists(sFile)) return nPort;

			IO.StreamReader sr = null;

			try
			{
				sr = new IO.StreamReader(sFile);

				// Convert.ToInt32 on a null line (empty file) yields 0, so an empty file gives
				// port 0.
				nPort = Convert.ToInt32(sr.ReadLine());
			}
			catch
			{
			}
			finally
			{
				if (sr != null)
				{
					sr.Close();
				}
			}

			return nPort;
		}

		/// <summary>
		/// The lite build is detected by a FirstTime.slp file in the install path. The result is
		/// stored in m_bIsLiteVersion, which sSoftName and the backup folder choice read, and the
		/// app name is switched to APPNAME_LITE.
		/// </summary>
		public static bool IsLiteVersion()
		{
			m_bIsLiteVersion = IO.File.Exists(IO.Path.Combine(SlpUtils.GetInstallPath(),@"FirstTime.slp"));

			if (m_bIsLiteVersion)
			{
				m_sAppName = APPNAME_LITE;
			}

			return m_bIsLiteVersion;
		}

        /// <summary>
        /// The silk build is detected by a help file in the install path. The flag changes
        /// sSoftName and the image folder prefixes, and the app name is switched to APPNAME_SILK.
        /// </summary>
        public static bool IsSilkVersion()
		{
			m_bIsSilkVersion = IO.File.Exists(IO.Path.Combine(SlpUtils.GetInstallPath(),"800SeriesSoftwareHelp.chm"));

            if (m_bIsSilkVersion)
            {
                m_sAppName = APPNAME_SILK;
            }

            return m_bIsSilkVersion;
		}

        /// <summary>
        /// Reads four lines from sFile, each passed through SlpEncode.Decode: the site name (kept
        /// in m_sSiteName), an expiry date, a CPU id and a flag string. Character 0 of the flag
        /// string must be "1". A blank or "0" CPU id skips the CPU comparison.
        /// </summary>
        private static bool CheckLicenceValid(string sFile)
        {
            IO.StreamReader sr = null;
            try
            { 
                sr = new IO.StreamReader(sFile,
                    System.Text.Encoding.Default);

                m_sSiteName = SlpEncode.Decode(sr.ReadLine());

                DateTime dateexpired = Convert.ToDateTime(SlpEncode.Decode(sr.ReadLine()));

                string sCpuID = SlpEncode.Decode(sr.ReadLine());

                bool bUnlimitedFlag = (SlpEncode.Decode(sr.ReadLine()).Substring(0, 1) == "1");

                bool flag;

                // The licence is valid when the site name is non-empty, the expiry day is today or
                // later (a date equal to today still passes) and the flag is set.
                if (sCpuID == "" || sCpuID == "0")
                {
                    flag = (m_sSiteName != "" && DateTime.Compare(dateexpired.Date, DateTime.Now.Date) >= 0) && bUnlimitedFlag;
                }
                else
                {
                    // With a CPU id present, it must also equal HardInfo.GetCpuId().
                    flag = (m_sSiteName != "" && DateTime.Compare(dateexpired.Date,
                        DateTime.Now.Date) >= 0) && (sCpuID == HardInfo.GetCpuId()) && bUnlimitedFlag;
                }

                return flag;
            }
            catch
            {
                // A missing file, a line too short for Substring, an unparsable date or any other
                // exception gives false.
                return false;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }
        /// <summary>
        /// Same four-line layout and rules as CheckLicenceValid, but the flag is taken from
        /// character 2 of the fourth decoded line.
        /// </summary>
        private static bool CheckIViewLicenceValid(string sFile)
        {
            IO.StreamReader sr = null;
            try
            {
                sr = new IO.StreamReader(sFile,
                    System.Text.Encoding.Default);

                m_sSiteName = SlpEncode.Decode(sr.ReadLine());

                DateTime dateexpired = Convert.ToDateTime(SlpEncode.Decode(sr.ReadLine()));

                string sCpuID = SlpEncode.Decode(sr.ReadLine());

                // Needs at least three characters on the decoded line; a shorter one throws and
                // the check returns false.
                bool bUnlimitedFlag = (SlpEncode.Decode(sr.ReadLine()).Substring(2, 1) == "1");

                bool flag;

                if (sCpuID == "" || sCpuID == "0")
                {
                    flag = (m_sSiteName != "" && DateTime.Compare(dateexpired.Date, DateTime.Now.Date) >= 0) && bUnlimitedFlag;
                }
                else
                {
                    flag = (m_sSiteName != "" && DateTime.Compare(dateexpired.Date,
                        DateTime.Now.Date) >= 0) && (sCpuID == HardInfo.GetCpuId()) && bUnlimitedFlag;
                }

                return flag;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }
        /// <summary>
        /// Same layout and rules as CheckLicenceValid, but the flag is taken from character 1 of
        /// the fourth decoded line.
        /// </summary>
        private static bool CheckILabelLicenceValid(string sFile)
        {
            IO.StreamReader sr = null;
            try
            {
                sr = new IO.StreamReader(sFile,
                    System.Text.Encoding.Default);

                m_sSiteName = SlpEncode.Decode(sr.ReadLine());

                DateTime dateexpired = Convert.ToDateTime(SlpEncode.Decode(sr.ReadLine()));

                string sCpuID = SlpEncode.Decode(sr.ReadLine());

                // A decoded flag line shorter than two characters throws here, and the check
                // returns false.
                bool bUnlimitedFlag = (SlpEncode.Decode(sr.ReadLine()).Substring(1, 1) == "1");

                bool flag;

                if (sCpuID == "" || sCpuID == "0")
                {
                    flag = (m_sSiteName != "" && DateTime.Compare(dateexpired.Date, DateTime.Now.Date) >= 0) && bUnlimitedFlag;
                }
                else
                {
                    flag = (m_sSiteName != "" && DateTime.Compare(dateexpired.Date,
                        DateTime.Now.Date) >= 0) && (sCpuID == HardInfo.GetCpuId()) && bUnlimitedFlag;
                }

                return flag;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }
    }
}

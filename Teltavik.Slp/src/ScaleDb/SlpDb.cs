/*
 * Manages a set of server tables stored either in a Jet .mdb file over OLE DB or in a SQL Server
 * database. Open picks the engine from the copied SlpDbDef, builds m_connJet or m_connSql, checks
 * the VERSION table and loads every registered table into the shared m_dataSet. When the stored
 * version differs from CurrentVersion, the schema is rebuilt in the same order each time: drop all
 * tables, recreate them, write the version row, then refill them from m_dataSet through each
 * client table's ConvertRowVersion. All connections are left closed between calls, and each method
 * opens and closes them itself. Backups and compaction write the in-memory data into a template
 * .mdb copied from the work directory.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// Base Class for AppDb and StatDb
	/// </summary>
	public abstract class SlpDb
	{
		/// <summary>
		/// Server tables stored by table index, which is also the id GetServerTable(int) looks up;
		/// unused indexes hold null, and every loop over this list skips them.
		/// </summary>
		public ArrayList m_aTables = new ArrayList();
		/// <summary>
		/// Filled by Copy into a new instance rather than holding the caller's reference; its
		/// engine, names, credentials and flags drive every open, save and backup path.
		/// </summary>
		public SlpDbDef m_dbDef;
		/// <summary>
		/// Replaced by a new DataSet on each LoadDb; it also serves as the source of old rows when
		/// SaveDbAsJet or SaveDbAsSql rebuilds the tables.
		/// </summary>
		public DataSet m_dataSet;
		/// <summary>
		/// Created only in OpenDbJet; when both connections are set, OpenConnection and
		/// CloseConnection use this one and ignore m_connSql.
		/// </summary>
		public OleDbConnection m_connJet;
		public SqlConnection m_connSql;
		/// <summary>
		/// Rebuilt on every OpenDbJet or OpenDbSql call, and includes the password from m_dbDef
		/// when one is set.
		/// </summary>
		public string m_sConnectString = null;
		/// <summary>
		/// Changed only under lock(this); IsInUse reports whether it is above zero.
		/// </summary>
		private int m_RefCnt = 0;

		/// <summary>
		/// returns true if nVersion compatible
		/// </summary>
		public abstract bool IsCompatibleVersion(int nVersion);

		/// <summary>
		/// constuctor
		/// </summary>
		public SlpDb(SlpDbDef dbDef)
		{
			// Open and LoadDb only act on tables already registered through AddTable, so derived
			// classes add their tables before opening.
			m_dbDef = new SlpDbDef();
			m_dbDef.Copy(dbDef);
		}

		/// <summary>
		/// add a ref
		/// </summary>
		public void AddRef()
		{
			// Locks on this instance, the same monitor that the open, save and conversion methods
			// take, so a count change waits for them to finish.
			lock(this)
			{
				m_RefCnt++;
			}
		}

		/// <summary>
		/// remove a ref
		/// </summary>
		public void RemoveRef()
		{
			lock(this)
			{
				m_RefCnt--;
			}
		}

		/// <summary>
		/// returns true if there are any refs
		/// </summary>
		public bool IsInUse
		{
			// Read without taking the lock; a count of zero or below reports not in use.
			get {return m_RefCnt > 0;}
		}

		/// <summary>
		/// opens conn
		/// </summary>
		public void OpenConnection()
		{
			// Does nothing when neither connection has been created yet.
			if(m_connJet != null)
			{
				m_connJet.Open();
			}
			else if(m_connSql != null)
			{
				m_connSql.Open();
			}
		}

		/// <summary>
		/// closes conn
		/// </summary>
		public void CloseConnection()
		{
			// Closes only an open connection, so calling this on a closed or never-opened
			// connection does nothing.
			if(m_connJet != null)
			{
				if(m_connJet.State == ConnectionState.Open)
				{ 
					m_connJet.Close();
				}
			}
			else if(m_connSql != null)
			{
				if(m_connSql.State == ConnectionState.Open)
				{
					m_connSql.Close();
				}
			}
		}

		/// <summary>
		/// adds a new service table
		/// </summary>
		public SlpDbServerTable AddTable(SlpDbTable dbTable, int nTableIdx, string sName, string sIndexName, int nVersion)
		{
			// Registers a table with no additional indexes and a parent table id of -1.
			return AddTable(dbTable, nTableIdx, sName, sIndexName, null, -1, nVersion);
		}

		/// <summary>
		/// adds a new service table
		/// </summary>
		public SlpDbServerTable AddTable(SlpDbTable dbTable, int nTableIdx, string sName, string sIndexName, string[] sAdditionalIndexNames, int nParentTableId, int nVersion)
		{
			// Writes the name and index into the passed client table, so the client table and its
			// server wrapper agree on both.
			dbTable.m_sName = sName;
			dbTable.m_nTableIdx = nTableIdx;
			SlpDbServerTable sdbTable = new SlpDbServerTable(dbTable, sName, sIndexName, sAdditionalIndexNames, nVersion, this);

			sdbTable.m_ParentTableId = nParentTableId;

			// Pads with nulls until the index exists: with 2 entries and index 5, nulls go into
			// slots 2 to 5 and slot 5 is then overwritten. Adding the same index again replaces
			// the earlier table.
			while(m_aTables.Count <= nTableIdx)
			{
				m_aTables.Add(null);
			}
			m_aTables[nTableIdx] = sdbTable;
			return sdbTable;
		}
		
		/// <summary>
		/// returns the server table with the given name
		/// </summary>
		public SlpDbServerTable GetServerTable(string sTableName)
		{
			// Linear scan that returns the first entry whose name matches exactly, case included;
			// null when none matches.
			foreach(SlpDbServerTable sdbTable in m_aTables)
			{
				if(sdbTable != null &&
					sdbTable.m_sName == sTableName)
				{
					return sdbTable;
				}	
			}
			return null;
		}

		/// <summary>
		/// returns the server table with the given id
		/// </summary>
		public SlpDbServerTable GetServerTable(int nTableId)
		{
			// The id is the list position; an out-of-range id or an unused slot both give null.
			if(nTableId >= 0 && nTableId < m_aTables.Count)
			{
				return (SlpDbServerTable)m_aTables[nTableId];
			}
			return null;
		}

		/// <summary>
		/// returns the client table with the given name
		/// </summary>
		public SlpDbTable GetTable(string sTableName)
		{
			SlpDbServerTable sdbTable = GetServerTable(sTableName);
			if(sdbTable == null) return null;
			return sdbTable.m_clientTable;
		}

		/// <summary>
		/// db version
		/// </summary>
		public virtual int CurrentVersion
		{
			// The base returns 0; the version checks and rebuilds compare against whatever a
			// derived class returns here.
			get{return 0;}
		}

		/// <summary>
		/// get version number from connection
		/// </summary>
		public SlpErrCode GetVersion(object connection, out int nVersion)
		{
			// The caller does not need to open the connection first, because DataAdapter.Fill
			// opens a closed connection and closes it again afterwards.
			DataSet dataSetTemp = null;
			DataRow	row;

			nVersion = 0;
			
			try
			{
				string sSelect = "SELECT * FROM VERSION";
				DbDataAdapter da;
				// Any other connection type yields InternalSoftError with nVersion left at 0.
				if(connection is OleDbConnection)
				{
					da = new OleDbDataAdapter(sSelect, (OleDbConnection)connection);
				}
				else if(connection is SqlConnection)
				{
					da = new SqlDataAdapter(sSelect, (SqlConnection)connection);
				}
				else
					return SlpErrCode.InternalSoftError;

				dataSetTemp = new DataSet();
				da.Fill(dataSetTemp, "VERSION");
				// Reads the first column of the first row. A missing or empty VERSION table throws
				// here, which is logged and reported as DbFormatBad.
				row = dataSetTemp.Tables[0].Rows[0];
				nVersion = Convert.ToInt32(row[0]);
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return SlpErrCode.DbFormatBad;
			}
			// A readable but unsupported version also gives DbFormatBad, while nVersion still
			// carries the value that was read.
			if(!IsCompatibleVersion(nVersion))
			{
				return SlpErrCode.DbFormatBad;
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// clears the client tables
		/// </summary>
		public void ClearTables()
		{
			// Only the client references are cleared; the server table entries stay registered at
			// their indexes.
			foreach(SlpDbServerTable sdbTable in m_aTables)
			{
				if(sdbTable != null)
				{
					sdbTable.m_clientTable = null;
				}
			}
		}

		/// <summary>
		/// loads or creates db
		/// </summary>
		public SlpErrCode Open()
		{
			return Open(false);
		}

		/// <summary>
		/// loads or creates db
		/// </summary>
		public SlpErrCode Open(bool bIsNew)
		{
			// bIsNew only reaches the Jet path, and the SQL path ignores it. An unknown engine
			// returns InternalSoftError.
			if(m_dbDef.m_nDbEngine == SlpDbEngine.Jet)
			{
				return OpenDbJet(bIsNew);
			}
			else if(m_dbDef.m_nDbEngine == SlpDbEngine.SqlServer)
			{
				return OpenDbSql();
			}
			return SlpErrCode.InternalSoftError;
		}

		/// <summary>
		/// compacts MDB
		/// </summary>
		public SlpErrCode Compact()
		{
			// An unknown engine returns before the setup flag is touched; the needs-compact flag
			// is cleared only when the engine call returns OK.
			SlpErrCode err = SlpErrCode.OK;
			if(m_dbDef.m_nDbEngine == SlpDbEngine.Jet)
			{
				err = CompactDbJet();
			}
			else if(m_dbDef.m_nDbEngine == SlpDbEngine.SqlServer)
			{
				err = CompactDbSql();				
			}
			else
			{ 
				return SlpErrCode.InternalSoftError;
			}

			if ((int)err == (int)SlpErrCode.OK)
				SlpApp.theApp.theSetup.m_dbSettings.SetNeedsCompact(m_dbDef, false);

			return err;
		}

		/// <summary>
		/// loads or creates MDB
		/// </summary>
		public SlpErrCode OpenDbJet(bool bIsNew)
		{
			// Runs under lock: optional backup, open, version read, load, close, log, then a
			// rebuild and reload when the file is new or out of date.
			int nVersion = 0;
			SlpErrCode err = SlpErrCode.OK;
			
			lock(this)
			{
				m_sConnectString = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;
								User Id={0};Password={1};Data Source ={2}", 
					m_dbDef.m_sUserName,
					m_dbDef.m_sPassword,
					m_dbDef.m_sDbName
					);

				try
				{
					// Short-circuit order matters: BackupFile runs only for an existing database
					// that NeedsBackup, and each image directory backup runs only when the one
					// before it returned true.
					if (!bIsNew &&	NeedsBackup &&
									SlpUtils.BackupFile(m_dbDef.m_sDbName, SlpApp.theApp.theSetup.m_GeneralSettings.m_nDbBackupKeepDays, true))
					{
						//	Backup the image directory too - do this only once a day
						if (SlpApp.theApp.BackupNet4ImageDirectory(m_dbDef))
						{
							if (SlpApp.theApp.BackupUni8ImageDirectory(m_dbDef))
								SlpApp.theApp.BackupUni10ImageDirectory(m_dbDef);
						}

						// Writes the date into the setup's copy of this definition, which restarts
						// the NeedsBackup interval.
						LastBackupDate = System.DateTime.Now;
						string s = string.Format(ResourceManage.GetString("MsgDbBackup"), m_dbDef.m_sDbName);
						SlpApp.theApp.m_EventLog.LogMessage(s);
					}

					m_connJet = new OleDbConnection(m_sConnectString);
					m_connJet.Open();
					// A new file still has its version read, but LoadDb is skipped, so its tables
					// come from the rebuild below.
					err = GetVersion(m_connJet, out nVersion);
					if(!bIsNew && err == SlpErrCode.OK)
					{
						err = LoadDb(m_connJet);
					}
					m_connJet.Close();
					if(err == SlpErrCode.OK)
					{
						string sMessage = "{0} version= {1}";
						string sAppDb = "AppDb";
						if(m_dbDef.m_bIsProdDb)
						{
							sAppDb = "ProdDb";
						}
						else if(m_dbDef.m_bIsSTranDb)
						{
							sAppDb = "STranDb";
						}
						sMessage = string.Format(sMessage, sAppDb, CurrentVersion.ToString());
						SlpApp.theApp.m_EventLog.LogMessage(sMessage);
						// Example: stored version 470 with a CurrentVersion of 480 makes
						// UpdateDbVersionJet copy the file and rebuild it. The reload then rebinds
						// the adapters and m_dataSet to the rebuilt tables, and the log reads
						// 'updated to 480 from 470'.
						if(bIsNew || nVersion != CurrentVersion)
						{
							err = UpdateDbVersionJet(nVersion, bIsNew);
							if(err == SlpErrCode.OK)
							{
								m_connJet.Open();
								err = LoadDb(m_connJet);
								m_connJet.Close();
							sMessage = string.Format("{0} version was updated to {1} from {2}.", sAppDb, CurrentVersion.ToString(), nVersion.ToString());
							SlpApp.theApp.m_EventLog.LogMessage(sMessage);
							}
						}
					}
				}
				catch(Exception e)
				{
					// Keeps an error code already set before the exception, and replaces only OK
					// with DbOpenError.
					if(err == SlpErrCode.OK)
					{
						err = SlpErrCode.DbOpenError;
					}
					SlpApp.theApp.m_EventLog.LogException(e);
				}
				finally
				{
					// Closes the connection if an exception was thrown while it was open.
					if(m_connJet.State == ConnectionState.Open)
					{
						m_connJet.Close();
					}
				}
			}
			return err;
		}

		/// <summary>
		/// loads from SQL
		/// </summary>
		public SlpErrCode OpenDbSql()
		{
			int nVersion = 0;
			SlpErrCode err = SlpErrCode.OK;

			lock(this)
			{
				// An empty user name selects Windows integrated security. Otherwise a SQL login is
				// used, and the password is appended only when it is non-empty.
				if(m_dbDef.m_sUserName == "")
				{
					m_sConnectString = string.Format("Data Source={0};Integrated Security=SSPI;Initial Catalog={1};",
						m_dbDef.m_sDataSource, 
						m_dbDef.m_sDbName
						);
				}
				else
				{
					m_sConnectString = string.Format("Data Source={0};Initial Catalog={1};Persist Security Info=True;User Id={2};",
						m_dbDef.m_sDataSource, 
						m_dbDef.m_sDbName,
						m_dbDef.m_sUserName
						);
					if(m_dbDef.m_sPassword != "")
					{
						m_sConnectString += string.Format("Password={0};", 
							m_dbDef.m_sPassword);
					}
				}
				try
				{
					m_connSql = new SqlConnection(m_sConnectString);
					m_connSql.Open();
					// LoadDb fills m_dataSet from the old schema first; SaveDbAsSql below relies
					// on those in-memory rows to refill the recreated tables.
					err = GetVersion(m_connSql, out nVersion);
					if(err == SlpErrCode.OK)
					{
						err = LoadDb(m_connSql);
					}
					m_connSql.Close();
					//	if the database version is old, compare table structure
					if(err == SlpErrCode.OK)
					{
						string sMessage = "{0} version= {1}";
						string sAppDb = "AppDb";
						if(m_dbDef.m_bIsProdDb)
						{
							sAppDb = "ProdDb";
						}
						else if(m_dbDef.m_bIsSTranDb)
						{
							sAppDb = "STranDb";
						}
						sMessage = string.Format(sMessage, sAppDb, CurrentVersion.ToString());
						SlpApp.theApp.m_EventLog.LogMessage(sMessage);

						// SQL Server databases are rebuilt in place without a file copy;
						// SaveDbAsSql drops and recreates every table and writes nVersion back to
						// CurrentVersion.
						if(nVersion != CurrentVersion)
						{
							err = SaveDbAsSql(CurrentVersion, nVersion);
							if(err == SlpErrCode.OK)
							{
								m_connSql.Open();
								err = LoadDb(m_connSql);
								m_connSql.Close();
								sMessage = string.Format("{0} version was updated to {1} from {2}.", sAppDb, CurrentVersion.ToString(), nVersion.ToString());
								SlpApp.theApp.m_EventLog.LogMessage(sMessage);
							}
						}
					}

					// Unlike the Jet path, the backup happens after a successful open and load,
					// because BackupDbSql writes the in-memory tables; it also records
					// LastBackupDate itself.
					if(err == SlpErrCode.OK && NeedsBackup)
					{
						if(BackupDbSql(true) == SlpErrCode.OK)
						{
							//	Backup the image directory too - do this only once a day
							if (SlpApp.theApp.BackupNet4ImageDirectory(m_dbDef))
							{
								if (SlpApp.theApp.BackupUni8ImageDirectory(m_dbDef))
									SlpApp.theApp.BackupUni10ImageDirectory(m_dbDef);
							}
						}
					}
				}
				catch(Exception e)
				{
					if(err == SlpErrCode.OK)
					{
						err = SlpErrCode.DbOpenError;
					}
					SlpApp.theApp.m_EventLog.LogException(e);
				}
				finally
				{
					if(m_connSql.State == ConnectionState.Open)
					{
						m_connSql.Close();
					}
				}
			}
			return err;
		}

		/// <summary>
		/// returns TRUE if db needs backup
		/// </summary>
		public bool NeedsBackup
		{
			// Example: with m_nAutoBackupDays of 3, a last backup 3.5 days ago gives true, while
			// exactly 3.0 days gives false because the comparison is strict.
			get
			{
				if(SlpUtils.GetSetting(SlpSettingId.AutoBackupDb) && !m_dbDef.m_bIsBatchDb)
				{
					// If setup has no definition for this id, LastBackupDate returns Now, so the
					// elapsed time is about zero and this stays false for a non-negative setting.
					return (System.DateTime.Now - LastBackupDate).TotalDays > SlpApp.theApp.theSetup.m_GeneralSettings.m_nAutoBackupDays;
				}
				return false;
			}
		}

		/// <summary>
		/// returns and sets last time we backed up
		/// </summary>
		private DateTime LastBackupDate
		{
			get
			{
				// Looks the date up in setup by m_nId rather than in m_dbDef, so it is shared with
				// the setup record. The setter silently does nothing when that record is missing.
				SlpDbDef dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetDbDef(m_dbDef.m_nId);
				if(dbDef != null)
				{
					return dbDef.m_dtLastBackupDate;
				}
				return System.DateTime.Now;
			}

			set
			{
				SlpDbDef dbDef = SlpApp.theApp.theSetup.m_dbSettings.GetDbDef(m_dbDef.m_nId);
				if(dbDef != null)
				{
					dbDef.m_dtLastBackupDate = value;
				}
			}
		}

		/// <summary>
		/// backup from Sql to an MDB
		/// </summary>
		public SlpErrCode BackupDbSql(bool bPurgeOldBackups)
		{
			SlpErrCode err = SlpErrCode.OK;

			try
			{
				System.DateTime dtNow = System.DateTime.Now; 
				// The backup name is the database name plus 'SqlBackup', a four-character year, a
				// two-digit month and a two-digit day, then '.mdb'.
				string sNameOnly = string.Format("{0}SqlBackup", m_dbDef.m_sDbName);
                // When the name contains a directory separator, only its file-name part is used,
                // which keeps the backup inside sBackupDir.
                if (m_dbDef.m_sDbName.IndexOf(Path.DirectorySeparatorChar) >= 0)
				{
                    sNameOnly = string.Format("{0}SqlBackup", Path.GetFileName(m_dbDef.m_sDbName));
				}

				string sBackupName = string.Format("{0}{1,4}{2:00}{3:00}.mdb", 
					sNameOnly,
					dtNow.Year,
					dtNow.Month,
					dtNow.Day
					);

				string sBackupDir = SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir;
				// The lite version always writes to a Backup folder under the work directory,
				// whatever the configured backup directory is.
				if(SlpApp.theApp.m_bIsLiteVersion)
				{
					sBackupDir = Path.Combine(SlpApp.theApp.m_sWorkDirectory, "Backup");
				}
				string sBackupPath = Path.Combine(sBackupDir, sBackupName);
				string sDbConnectString = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;User Id=;Password=;Data Source ={0}", sBackupPath);
				// Overwrites any existing file of the same name, so a second backup on the same
				// day replaces the first one.
				File.Copy(SlpApp.theApp.m_sWorkDirectory+ "\\SlpDummy.Mdb.Wrk", sBackupPath, true);

				lock(this)
				{
					OleDbConnection oleDb = new OleDbConnection(sDbConnectString);
					// Passing CurrentVersion as both versions skips the legacy table drops, and
					// every table is refilled from m_dataSet under its current name.
					err = SaveDbAsJet(oleDb, CurrentVersion, CurrentVersion);
					oleDb.Dispose();
					oleDb = null;
					LastBackupDate = dtNow;
				}

				string s = string.Format(ResourceManage.GetString("MsgDbBackup"), m_dbDef.m_sDbName);
				SlpApp.theApp.m_EventLog.LogMessage(s);

				// Deletes earlier backups that match this database's name prefix and are older
				// than the keep-days setting.
				if(bPurgeOldBackups)
				{
					SlpUtils.DeleteOldFiles(sBackupDir, 
						sNameOnly + "*.mdb", 
						SlpApp.theApp.theSetup.m_GeneralSettings.m_nDbBackupKeepDays, 
						true);
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				err = SlpErrCode.DbSaveAsError;
			}

			return err;
		}

		/// <summary>
		/// Compacts and copies current open MDB
		/// </summary>
		public SlpErrCode CompactDbJet()
		{
			// Writes all in-memory tables into a fresh copy of a template file, then copies that
			// copy over the live .mdb, which leaves the live file compacted.
			SlpErrCode err = SlpErrCode.OK;

			try
			{
				string sTempPath = String.Empty;
				// The template and temporary file are chosen by database kind: production, STran,
				// or any other.
				if (m_dbDef.m_bIsProdDb)
				{
					sTempPath = SlpApp.theApp.m_sWorkDirectory +"\\WrkProdDb.mdb";
					if (! File.Exists(SlpApp.theApp.m_sWorkDirectory+ "\\SlpDummyProd.Mdb.Wrk"))
					{
						// A missing template returns at once, skipping the logging at the end.
						return SlpErrCode.DbSaveAsError;
					}
					File.Copy(SlpApp.theApp.m_sWorkDirectory+ "\\SlpDummyProd.Mdb.Wrk", sTempPath, true);
				}
				else if (m_dbDef.m_bIsSTranDb)
				{
					sTempPath = SlpApp.theApp.m_sWorkDirectory +"\\WrkSTranDb.mdb";
					if (! File.Exists(SlpApp.theApp.m_sWorkDirectory +"\\SlpDummySTran.Mdb.Wrk"))
					{
						return SlpErrCode.DbSaveAsError;
					}
					File.Copy(SlpApp.theApp.m_sWorkDirectory + "\\SlpDummySTran.Mdb.Wrk", sTempPath, true);
				}
				else
				{
					sTempPath = SlpApp.theApp.m_sWorkDirectory +"\\WrkDb.mdb";
					if (! File.Exists(SlpApp.theApp.m_sWorkDirectory +"\\SlpDummy.Mdb.Wrk"))
					{
						return SlpErrCode.DbSaveAsError;
					}
					File.Copy(SlpApp.theApp.m_sWorkDirectory + "\\SlpDummy.Mdb.Wrk", sTempPath, true);
				}

				string sDbConnectString = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;
																					User Id={0};Password={1};Data Source ={2}", 
					m_dbDef.m_sUserName,
					m_dbDef.m_sPassword,
					sTempPath
					);

				OleDbConnection oleDb = new OleDbConnection(sDbConnectString);
				// Both versions are CurrentVersion, so the tables are recreated with their current
				// schema and refilled with current rows.
				err = SaveDbAsJet(oleDb, CurrentVersion, CurrentVersion);
				oleDb.Dispose();
				oleDb = null;
				if((int)err == (int)SlpErrCode.OK)
				{
					lock(this)
					{
						// The live file is replaced only after a successful save, and under the
						// lock so the locked open and save methods cannot reach it mid-copy. A
						// failed delete of the temporary file is ignored.
						File.Copy(sTempPath, m_dbDef.m_sDbName, true);
						try
						{
							File.Delete(sTempPath);
						}
						catch{}
					}
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				err = SlpErrCode.DbSaveAsError;
			}
			if((int)err == (int)SlpErrCode.OK)
			{
				SlpApp.theApp.m_EventLog.LogMessage(ResourceManage.GetString("LogCompactedDb") + m_dbDef.m_sDbName);
			}
			else
			{
				string sMessage = string.Format(ResourceManage.GetString("LogCompactDbErr"), SlpUtils.GetErrorMessage(err), m_dbDef.m_sDbName);
				SlpApp.theApp.m_EventLog.LogMessage(sMessage);
			}

			return err;
		}

		/// <summary>
		/// Compacts and backs up a Sql DB - does nothing at present
		/// </summary>
		public SlpErrCode CompactDbSql()
		{
			// Always returns OK, so Compact still clears the needs-compact flag for SQL Server
			// databases.
			SlpErrCode err = SlpErrCode.OK;

			return err;
		}

		/// <summary>
		/// Loads Mdb File from given location
		/// </summary>
		public SlpErrCode LoadDbFromJet(string sDbFilePath, string sUserName, string sPassword)
		{
			// Imports another .mdb into this database: it loads the source into m_dataSet, then
			// writes it out through this database's own engine and reloads from it when the
			// version changed.
			int nVersion = 0;
			SlpErrCode err = SlpErrCode.OK;

			string sConnectString = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0;
								User Id={0};Password={1};Data Source ={2}", 
				sUserName,
				sPassword,
				sDbFilePath
				);

			lock(this)
			{
				// pause between opening and saving to avoid errors with big files
				int nSleepTimeMs = 500;

				try
				{
					OleDbConnection oleDb = new OleDbConnection(sConnectString);
					oleDb.Open();
					err = GetVersion(oleDb, out nVersion);
					// Version 400 is rejected as DbFormatBad even when IsCompatibleVersion
					// accepted it.
					if(err==SlpErrCode.OK && nVersion == 400)
					{
						err = SlpErrCode.DbFormatBad;
					}
					if(err == SlpErrCode.OK)
					{
						err = LoadDb(oleDb);
					}

					// Runs whatever the result so far; it does nothing for versions of 400 and
					// above.
					LoadOldTables(oleDb, nVersion);	
					oleDb.Close();

					System.Threading.Thread.Sleep(nSleepTimeMs);

					if(err == SlpErrCode.OK)
					{
						if(m_dbDef.m_nDbEngine == SlpDbEngine.Jet)
						{
							// The source rows now live in m_dataSet, and the save recreates this
							// database's tables and converts them from nVersion.
							err = SaveDbAsJet(m_connJet, CurrentVersion, nVersion);
						}
						else if(m_dbDef.m_nDbEngine == SlpDbEngine.SqlServer)
						{
							err = SaveDbAsSql(CurrentVersion, nVersion);
						}
						else
						{
							err = SlpErrCode.InternalSoftError;
						}

						System.Threading.Thread.Sleep(nSleepTimeMs);

						// reload if converting
						if(err == SlpErrCode.OK && nVersion != CurrentVersion)
						{
							if(m_dbDef.m_nDbEngine == SlpDbEngine.Jet)
							{
								m_connJet.Open();
								err = LoadDb(m_connJet);
								m_connJet.Close();
							}
							else if(m_dbDef.m_nDbEngine == SlpDbEngine.SqlServer)
							{
								m_connSql.Open();
								err = LoadDb(m_connSql);
								m_connSql.Close();
							}
						}
					}
				}
				catch(Exception e)
				{
					if(err == SlpErrCode.OK)
					{
						err = SlpErrCode.DbOpenError;
					}
					SlpApp.theApp.m_EventLog.LogException(e);
				}
				finally
				{
					if(m_dbDef.m_nDbEngine == SlpDbEngine.Jet)
					{
						if(m_connJet.State == ConnectionState.Open)
						{
							m_connJet.Close();
						}
					}
					else if(m_dbDef.m_nDbEngine == SlpDbEngine.SqlServer)
					{
						if(m_connSql.State == ConnectionState.Open)
						{
							m_connSql.Close();
						}
					}
				}
			}
			return err;
		}

		/// <summary>
		/// loads tables from connection
		/// </summary>
		public SlpErrCode LoadDb(object connection)
		{
			// Makes two passes. The first creates an adapter and command builder for each table
			// and fills the tables that are not load-on-demand. The second lets each client table
			// adjust its data, writing back any changes.
			SlpErrCode err = SlpErrCode.OK;

			try
			{
				m_dataSet = new DataSet();
				string sCommand;
				
				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						sCommand ="SELECT * FROM "+sdbTable.m_sName;
						try
						{
							if(connection is OleDbConnection)
							{
								// A table whose load throws is only logged, and the loop goes on
								// to the next table.
								sdbTable.m_da = new OleDbDataAdapter(sCommand, (OleDbConnection)connection);
								if(!sdbTable.m_bIsLoadOnDemand)
								{
									sdbTable.LoadData(m_dataSet, sdbTable.m_da);
								}
								// The command builder attaches to the adapter, so later
								// m_da.Update calls get generated insert, update and delete
								// commands.
								sdbTable.m_custJetCB = new OleDbCommandBuilder((OleDbDataAdapter)sdbTable.m_da);
							}
							else if(connection is SqlConnection)
							{
								sdbTable.m_da = new SqlDataAdapter(sCommand, (SqlConnection)connection);
								if(!sdbTable.m_bIsLoadOnDemand)
								{
									sdbTable.LoadData(m_dataSet, sdbTable.m_da);
								}
								sdbTable.m_custSqlCB = new SqlCommandBuilder((SqlDataAdapter)sdbTable.m_da);
								// Disposes any Jet builder left from an earlier Jet load, so only
								// the SQL builder stays attached to this table.
								if(sdbTable.m_custJetCB != null)
								{
									sdbTable.m_custJetCB.Dispose();
									sdbTable.m_custJetCB = null;
								}
							}
							else
							{
								// An unsupported connection type returns at once, after m_dataSet
								// has already been replaced.
								return SlpErrCode.InternalSoftError;
							}
						}
						catch(Exception e)
						{
							SlpApp.theApp.m_EventLog.LogException(e);
						}
					}
				}

				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						// Any exception in this second pass stops it and yields DbOpenError.
						// OnLoad returning true means the table was changed and must be written
						// back.
						sdbTable.InitDbFields();
						DataTable dataTable = sdbTable.GetDataTable();					
						if(sdbTable.m_clientTable.OnLoad(dataTable))
						{
							sdbTable.m_da.Update(dataTable);
						}
					}
				}

			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				err = SlpErrCode.DbOpenError;
			}
			return err;
		}

		/// <summary>
		/// backs up the MDB and saves it with the current version
		/// </summary>
		public SlpErrCode UpdateDbVersionJet(int nOldVersion, bool bIsNew)
		{
			SlpErrCode err = SlpErrCode.OK;

			if(!bIsNew)
			{
				string sBackupFolder;
				int nlastPeriod;

				// Example: 'Shop.mdb' with old version 470 is copied to 'Shop.Ver470.Backup.mdb'.
				// A name with no dot, or only a leading dot, becomes the whole name plus
				// '.Ver470.Backup.MDB'.
				nlastPeriod = m_dbDef.m_sDbName.LastIndexOf(".");
				if(nlastPeriod > 0)
				{
					sBackupFolder = m_dbDef.m_sDbName.Substring(0, nlastPeriod);
				}
				else
				{
					sBackupFolder = m_dbDef.m_sDbName;

				}
				sBackupFolder += string.Format(".Ver{0}.Backup", nOldVersion);
				if(nlastPeriod > 0)
				{
					sBackupFolder += m_dbDef.m_sDbName.Substring(nlastPeriod, m_dbDef.m_sDbName.Length - nlastPeriod);
				}
				else
				{
					sBackupFolder += ".MDB";
				}
									
				// Overwrites an earlier backup of the same version.
				File.Copy(m_dbDef.m_sDbName, sBackupFolder, true);
			}

			lock(this)
			{
				// For a new file LoadDb was never called, so m_dataSet is normally null and
				// GetOldDataTable returns null for every table, leaving all tables created empty.
				err = SaveDbAsJet(m_connJet, CurrentVersion, nOldVersion);
			}
			return err;
		}

		/// <summary>
		/// Picks which in-memory table supplies the old rows for a rebuilt table, or returns null
		/// when there is none to copy.
		/// </summary>
		private DataTable GetOldDataTable(SlpDbServerTable table, int nOldVersion)
		{
			if(m_dataSet == null)return null;
			// For versions below 400 with IsNzAust set, table index 3 takes its rows from 'Coupon'
			// and table index 5 gets no rows.
			if(nOldVersion < 400 && SlpUtils.IsNzAust)
			{
				if(table.m_clientTable.m_nTableIdx == 3)
				{
					return m_dataSet.Tables["Coupon"];
				}
				else if(table.m_clientTable.m_nTableIdx == 5)
				{
					return null;
				}
			}

			// A table of the same name wins. For old versions below 400 only, 'ExtraMsg1' falls
			// back to 'ExtraMsg', which LoadOldTables loads.
			if(m_dataSet.Tables.Contains(table.m_sName))
			{
				return m_dataSet.Tables[table.m_sName];
			}
			if(nOldVersion >= 400)
			{
				return null;
			}
			if(table.m_sName == "ExtraMsg1")
			{
				return m_dataSet.Tables["ExtraMsg"];
			}
			return null;
		}
		/// <summary>
		/// loads tables of old db versions
		/// </summary>
		public SlpErrCode LoadOldTables(OleDbConnection connection, int nOldVersion)
		{
			// Only versions below 400 read 'ExtraMsg'; it is filled into the current m_dataSet, so
			// LoadDb must have created that dataset first.
			if(nOldVersion >= 400)
			{
				return SlpErrCode.OK;
			}
			SlpErrCode err = SlpErrCode.OK;
			try
			{
				OleDbDataAdapter da =new OleDbDataAdapter("SELECT * FROM ExtraMsg", connection);
				// AddWithKey brings in the primary key as well, so the loaded table keeps its key
				// information.
				da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				da.Fill(m_dataSet, "ExtraMsg");
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				err = SlpErrCode.InternalSoftError;
			}
			return err;
		}

		/// <summary>
		/// gets tables not loaded on demand
		/// </summary>
		public SlpErrCode LoadNonResidentTables()
		{
			// Runs before every save so that load-on-demand tables take part in the rebuild. Each
			// one is filled through the adapter LoadDb last bound to it.
			SlpErrCode err = SlpErrCode.OK;

			// Does nothing and returns OK when no load has happened yet.
			if(m_dataSet == null)return err;
			try
			{
				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						if(sdbTable.m_bIsLoadOnDemand)
						{
							// Tables that are already present are skipped, so calling this twice
							// does not load rows twice.
							if(!m_dataSet.Tables.Contains(sdbTable.m_sName))
							{
								sdbTable.LoadData(m_dataSet, sdbTable.m_da);
							}
						}
					}
				}
			}

			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				err = SlpErrCode.InternalSoftError;
			}
			return err;
		}

		/// <summary>
		/// save to an MDB
		/// </summary>
		public SlpErrCode SaveDbAsJet(OleDbConnection connJet, int nNewVersion, int nOldVersion)
		{
			// Drop failures are tolerated, but a failed CREATE aborts the whole save with
			// DbSaveAsError, leaving the file with whatever was created up to then.
			OleDbCommand oleCmd;
			DataSet dataSetTemp = new DataSet();
			OleDbDataAdapter da;
			DataTable dataTable;
			DataTable oldTable;
			DataRow row;
			SlpErrCode err = SlpErrCode.OK;

			try
			{
				LoadNonResidentTables();

				connJet.Open();

				// A failed drop of VERSION is logged; failed drops of the registered tables below
				// are ignored silently.
				oleCmd = new OleDbCommand("DROP TABLE VERSION;", connJet);
				try{oleCmd.ExecuteNonQuery();}
				catch(Exception e){SlpApp.theApp.m_EventLog.LogException(e);}

				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						oleCmd = new OleDbCommand("DROP TABLE "+sdbTable.m_sName+";", connJet);
						try{oleCmd.ExecuteNonQuery();}
						catch{}
					}
				}

				// The fixed list of older table names is dropped only when converting from another
				// version.
				if(nOldVersion != CurrentVersion)
				{
					string[] oldTableName = {"Stores", "Campaign", 
												"CampData", "ExtraMsg", 
												"KeyData", "PluPriceZone"};

					foreach(string sTableName in oldTableName)
					{
						oleCmd = new OleDbCommand("DROP TABLE "+sTableName+";", connJet);
						try{oleCmd.ExecuteNonQuery();}
						catch{}
					}
				}

				if(m_dbDef.m_bIsSTranDb)
				{
					oleCmd = new OleDbCommand("DROP VIEW SaleTransactionData_Link", connJet);
					try
					{
						oleCmd.ExecuteNonQuery();
					}
					catch(Exception)
					{
					}
				}

				// VERSION is created before the data tables, and the STran view below depends on
				// it.
				oleCmd = new OleDbCommand("CREATE TABLE VERSION(Version INTEGER);", connJet);
				oleCmd.ExecuteNonQuery();

				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						// GetCreateCmd(true) gives the Jet form of each table's CREATE statement,
						// which SaveDbAsSql asks for with false.
						oleCmd = new OleDbCommand(sdbTable.GetCreateCmd(true), connJet);
						oleCmd.ExecuteNonQuery();
					}
				}

				string sCommand;
				sCommand ="SELECT * FROM VERSION";

				da = new OleDbDataAdapter(sCommand, connJet);
				da.Fill(dataSetTemp, "VERSION");
				// The builder is not kept, but it stays attached to the adapter, which lets Update
				// generate the INSERT for the new row.
				new OleDbCommandBuilder(da);
				dataTable = dataSetTemp.Tables["VERSION"];
				row = dataTable.NewRow();
				row[0] = nNewVersion;
				dataTable.Rows.Add(row);
				da.Update(dataTable);

				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						sCommand ="SELECT * FROM "+sdbTable.m_sName;
						da = new OleDbDataAdapter(sCommand, connJet);
						sdbTable.LoadData(dataSetTemp, da);
						new OleDbCommandBuilder((OleDbDataAdapter)da);
						dataTable = dataSetTemp.Tables[sdbTable.m_sName];

						// Filling the new, empty table gives the right schema; the rows then come
						// from the old table, copied by column name and adjusted by
						// ConvertRowVersion.
						oldTable = GetOldDataTable(sdbTable, nOldVersion);
						if(oldTable != null)
						{
							// Tables of up to 300000 rows are added and written in a single
							// Update; larger tables go through the chunked loop below.
							int nNaxChunk = 300000;
							int nMaxRows = oldTable.Rows.Count;
							if(nMaxRows <= nNaxChunk)
							{
								// The key number counts up from 1 for each table and is passed to
								// ConvertRowVersion with every row.
								UInt32 uiKeyNo = 1;
								DataRow[] aRows;
								// For IZBLENDDATA from versions below 469, rows are sorted by the
								// main index and then the first additional index. The key number
								// restarts at 1 whenever column 0 changes, so column 0 values 7,
								// 7, 9 get keys 1, 2, 1. Column 0 must hold Int32 values.
								if(sdbTable.m_sName.ToUpper() == "IZBLENDDATA" && nOldVersion < 469)
								{
									aRows = oldTable.Select("", sdbTable.m_sIndexName+","+sdbTable.m_sAdditionalIndexNames[0]);
									for(int i = 0; i < aRows.Length; ++i)
									{
										row = dataTable.NewRow();
										sdbTable.CopyRowDataByName(row, aRows[i]);
										if(uiKeyNo >= 2 && i >= 1 && (Int32)aRows[i][0] != (Int32)aRows[i-1][0])
										{
											uiKeyNo = 1;
										}
										sdbTable.m_clientTable.ConvertRowVersion(row, aRows[i], nOldVersion, uiKeyNo);
										++uiKeyNo;
										dataTable.Rows.Add(row);
									}
								}
								else
								{
									foreach(DataRow oldRow in oldTable.Rows)
									{
										row = dataTable.NewRow();
										sdbTable.CopyRowDataByName(row, oldRow);
										sdbTable.m_clientTable.ConvertRowVersion(row, oldRow, nOldVersion, uiKeyNo);
										++uiKeyNo;
										dataTable.Rows.Add(row);
									}
								}
								da.Update(dataTable);
							}
							else
							{
								// Example with 700000 rows: rows 0 to 299999 are written, then
								// 300000 to 599999, leaving 100000, which is below the chunk size,
								// so the end moves to 700000. The last pass writes the rest and
								// nRest goes negative, which ends the loop.
								int nCurrentRows = nNaxChunk;
								int nIndex = 0;
								int nRest = (int)oldTable.Rows.Count;
								do
								{
									// The key number restarts at 1 with each chunk rather than
									// continuing across chunks.
									UInt32 uiKeyNo = 1;
									for(; nIndex < nCurrentRows; ++nIndex)
									{
										DataRow oldRow = oldTable.Rows[nIndex];
										row = dataTable.NewRow();
										sdbTable.CopyRowDataByName(row, oldRow);
										sdbTable.m_clientTable.ConvertRowVersion(row, oldRow, nOldVersion, uiKeyNo);
										++uiKeyNo;
										dataTable.Rows.Add(row);
									}
									da.Update(dataTable);
									// Clearing the written rows keeps memory bounded and makes the
									// next Update send only the new chunk's inserts.
									dataTable.Rows.Clear();
									
									nRest -= nNaxChunk;
									if(nRest > 0 && nRest < nNaxChunk)
									{
										nCurrentRows += nRest;
									}
									else
									{
										nCurrentRows += nNaxChunk;
									}
								}
								while(nRest > 0);
							}
						}
					}
				}

				if(m_dbDef.m_bIsSTranDb)
				{
					// The STran view is recreated on top of VERSION; a failure here is only logged
					// and does not fail the save.
					oleCmd = new OleDbCommand("CREATE VIEW SaleTransactionData_Link AS SELECT SaleTransactionData.* FROM SaleTransactionData LEFT JOIN VERSION ON SaleTransactionData.TransactionNo = VERSION.Version",connJet);
					try
					{
						oleCmd.ExecuteNonQuery();
					}
					catch(Exception e)
					{
						SlpApp.theApp.m_EventLog.LogException(e);
					}
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				err = SlpErrCode.DbSaveAsError;
			}
			finally
			{
				// Always leaves connJet closed, including after an exception.
				if(connJet.State == ConnectionState.Open)
				{
					connJet.Close();
				}
			}
			return err;
		}

		/// <summary>
		/// ensures db exists
		/// </summary>
		public SlpErrCode CreateEmptySql(out bool bExistDB)
		{
			// bExistDB is true only when a database with this name already exists; nothing is
			// changed in that case, and the result is still OK.
			bExistDB = false;
			string sMasterConn;
			// Uses the same authentication rule as OpenDbSql, but against master so the database
			// can be created.
			if(m_dbDef.m_sUserName == "")
			{
				sMasterConn = string.Format("Data Source={0};Integrated Security=SSPI;Initial Catalog=master;",
					m_dbDef.m_sDataSource
					);
			}
			else
			{
				sMasterConn = string.Format("Data Source={0};Initial Catalog=master;Persist Security Info=True;User Id={1};",
					m_dbDef.m_sDataSource,
					m_dbDef.m_sUserName
					);
				if(m_dbDef.m_sPassword != "")
				{
					sMasterConn += string.Format("Password={0};", 
						m_dbDef.m_sPassword);
				}
			}

			try
			{
				SqlConnection sqlMaster = new SqlConnection(sMasterConn);

				/*	Begin	If same name db exists, do not create db and exist						*/
				sqlMaster.Open();
				// The name is passed as a parameter, and any row returned means the database
				// exists.
				SqlCommand myCommand =new SqlCommand("SELECT 1 FROM sys.databases WHERE name = @name;",sqlMaster);
				myCommand.Parameters.AddWithValue("@name", m_dbDef.m_sDbName);
				object obj = myCommand.ExecuteScalar();
				if (obj != null)
				{
					bExistDB = true;
					SlpApp.theApp.m_EventLog.LogMessage("The process of creating a new database is aborted because the database exists.");
					return SlpErrCode.OK;
				}
				/*	End		If same name db exists, do not create db and exist						*/

				myCommand =new SqlCommand("CREATE DATABASE ["+m_dbDef.m_sDbName.Replace("]", "]]")+"]", sqlMaster);
				myCommand.ExecuteNonQuery();
				sqlMaster.Close();

				if(m_dbDef.m_sUserName == "")
				{
					sMasterConn = string.Format("Data Source={0};Integrated Security=SSPI;Initial Catalog={1};",
						m_dbDef.m_sDataSource,
						m_dbDef.m_sDbName
						);
				}
				else
				{
					sMasterConn = string.Format("Data Source={0};Initial Catalog={1};Persist Security Info=True;User Id={2};",
						m_dbDef.m_sDataSource, 
						m_dbDef.m_sDbName,
						m_dbDef.m_sUserName
						);
					if(m_dbDef.m_sPassword != "")
					{
						sMasterConn += string.Format("Password={0};", 
							m_dbDef.m_sPassword);
					}
				}
				// Reconnects to the new catalog so that VERSION and the tables are created inside
				// it rather than in master.
				sqlMaster = new SqlConnection(sMasterConn);

				sqlMaster.Open();
				myCommand =new SqlCommand("CREATE TABLE VERSION(Version INTEGER);", sqlMaster);
				myCommand.ExecuteNonQuery();

				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						myCommand =new SqlCommand(sdbTable.GetCreateCmd(false), sqlMaster);
						myCommand.ExecuteNonQuery();
					}
				}

				string sCommand;
				sCommand ="SELECT * FROM VERSION";
				DataSet dataSetTemp = new DataSet();
				SqlDataAdapter da = new SqlDataAdapter(sCommand, sqlMaster);
				da.Fill(dataSetTemp, "VERSION");
				new SqlCommandBuilder(da);
				DataTable	dataTable;
				DataRow		row;

				dataTable = dataSetTemp.Tables["VERSION"];
				row = dataTable.NewRow();
				// A new database is stamped with CurrentVersion, so a later OpenDbSql sees no
				// version change and skips the rebuild.
				row[0] = CurrentVersion;
				dataTable.Rows.Add(row);
				da.Update(dataTable);

				// The view is created only when the upper-cased name contains 'STRAN' after its
				// first character, for example 'SHOPSTRAN' at index 4.
				if(m_dbDef.m_sDbName.ToUpper().IndexOf("STRAN")>0)
				{
					myCommand =new SqlCommand("CREATE VIEW SaleTransactionData_Link AS SELECT * FROM SaleTransactionData", sqlMaster);
					myCommand.ExecuteNonQuery();
				}

				sqlMaster.Close(); 
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				// Any failure returns DbOpenError, even if the database itself was already created
				// before the failing step.
				return SlpErrCode.DbOpenError;
			}

			return SlpErrCode.OK;
		}

		/// <summary>
		/// save to a Sql DB
		/// </summary>
		public SlpErrCode SaveDbAsSql(int nNewVersion, int nOldVersion)
		{
			// Follows the same rebuild order as SaveDbAsJet, but on m_connSql, with every drop
			// failure logged, no legacy-table drops and no chunking. All old rows must already be
			// in m_dataSet, because the same database is dropped and refilled.
			SqlCommand oleCmd;
			DataSet dataSetTemp = new DataSet();
			SqlDataAdapter da;
			DataTable dataTable;
			DataTable oldTable;
			DataRow row;
			SlpErrCode err = SlpErrCode.OK;

			try
			{
				LoadNonResidentTables();

				m_connSql.Open();

				oleCmd = new SqlCommand("DROP TABLE VERSION;", m_connSql);
				try{oleCmd.ExecuteNonQuery();}
				catch(Exception e){SlpApp.theApp.m_EventLog.LogException(e);}

				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						oleCmd = new SqlCommand("DROP TABLE "+sdbTable.m_sName+";", m_connSql);
						try{oleCmd.ExecuteNonQuery();}
						catch(Exception e){SlpApp.theApp.m_EventLog.LogException(e);}
					}
				}

				// The catalog name from the connection decides whether this is the STran database;
				// the check ignores case.
				if(m_connSql.Database.ToUpper().EndsWith("STRAN"))
				{
					oleCmd = new SqlCommand("DROP VIEW SaleTransactionData_Link", m_connSql);
					try{oleCmd.ExecuteNonQuery();}
					catch(Exception e){SlpApp.theApp.m_EventLog.LogException(e);}
				}

				oleCmd = new SqlCommand("CREATE TABLE VERSION(Version INTEGER);", m_connSql);
				oleCmd.ExecuteNonQuery();

				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						oleCmd = new SqlCommand(sdbTable.GetCreateCmd(false), m_connSql);
						oleCmd.ExecuteNonQuery();
					}
				}

				string sCommand;
				sCommand ="SELECT * FROM VERSION";

				da = new SqlDataAdapter(sCommand, m_connSql);
				da.Fill(dataSetTemp, "VERSION");
				new SqlCommandBuilder(da);
				dataTable = dataSetTemp.Tables["VERSION"];
				row = dataTable.NewRow();
				row[0] = nNewVersion;
				dataTable.Rows.Add(row);
				da.Update(dataTable);

				foreach(SlpDbServerTable sdbTable in m_aTables)
				{
					if(sdbTable != null)
					{
						sCommand ="SELECT * FROM "+sdbTable.m_sName;
						da = new SqlDataAdapter(sCommand, m_connSql);
						// Filling the new table gives the schema, and the attached builder lets
						// the Update below insert the converted rows.
						sdbTable.LoadData(dataSetTemp, da);
						new SqlCommandBuilder(da);
						dataTable = dataSetTemp.Tables[sdbTable.m_sName];

						oldTable = GetOldDataTable(sdbTable, nOldVersion);
						if(oldTable != null)
						{
							UInt32 uiKeyNo = 1;
							foreach(DataRow oldRow in oldTable.Rows)
							{
								row = dataTable.NewRow();
								sdbTable.CopyRowDataByName(row, oldRow);
								sdbTable.m_clientTable.ConvertRowVersion(row, oldRow, nOldVersion, uiKeyNo);
								++uiKeyNo;
								dataTable.Rows.Add(row);
							}
							da.Update(dataTable);
						}
					}
				}

				if(m_connSql.Database.ToUpper().EndsWith("STRAN"))
				{
					// The view is recreated after the data, and a failure is only logged.
					oleCmd = new SqlCommand("CREATE VIEW SaleTransactionData_Link AS SELECT SaleTransactionData.* FROM SaleTransactionData LEFT JOIN VERSION ON SaleTransactionData.TransactionNo = VERSION.Version;", m_connSql);
					try{oleCmd.ExecuteNonQuery();}
					catch(Exception e){SlpApp.theApp.m_EventLog.LogException(e);}
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				err = SlpErrCode.DbSaveAsError;
			}
			finally
			{
				if(m_connSql.State == ConnectionState.Open)
				{
					m_connSql.Close();
				}
			}
			return err;
		}

		/// <summary>
		/// drops sales tran table
		/// </summary>
		public SlpErrCode DropSalesTranTable()
		{
			SlpErrCode err = SlpErrCode.OK;

			try
			{
				// this db format is not current.
				// drop the sales tran table, it will be recreated with current columns.
				string sOleCmd;
				sOleCmd = "DROP TABLE SaleTransactionData;";

				// The Jet connection runs first. An exception there skips the SQL statement, and
				// the finally block closes whichever connection is open.
				if(m_connJet != null)
				{
					m_connJet.Open();
					new OleDbCommand(sOleCmd, m_connJet).ExecuteNonQuery();
				}

				if(m_connSql != null)
				{
					m_connSql.Open();
					new SqlCommand(sOleCmd, m_connSql).ExecuteNonQuery();
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				err = SlpErrCode.DbOpenError;
			}
			finally
			{
				if(m_connJet != null && m_connJet.State == ConnectionState.Open)
				{
					m_connJet.Close();
				}
				if(m_connSql != null && m_connSql.State == ConnectionState.Open)
				{
					m_connSql.Close();
				}
			}

			return err;
		}

		/// <summary>
		/// Convert the fileds of some table by SQLserver or JET
		/// </summary>
		public SlpErrCode ConvertTableByRestore()
		{
			// The result starts as InternalSoftError and becomes OK only after every statement on
			// every present connection has run.
			SlpErrCode err = SlpErrCode.InternalSoftError;
			// Holds the statement being run, so the exception log names the one that failed.
			string sSql = "";

			try
			{
				SlpApp.theApp.m_EventLog.LogMessage("started table convert:Plus/WM-Tray/Cassette Settings.");

				List<string> sSqls = new List<string>();
				//All tables
				sSqls.Add("UPDATE Plus SET TopPrintFlag = 1 WHERE TopPrintFlag=0;");
				sSqls.Add("UPDATE Plus SET SafeHandlingFlag = 1 WHERE SafeHandlingFlag=0;");
				sSqls.Add("UPDATE Plus SET TargetFlag = 1 WHERE TargetFlag=0;");
				sSqls.Add("UPDATE Plus SET WrappingMode = 1 WHERE WrappingMode=0;");
				sSqls.Add("UPDATE Plus SET TrayFlag = 2 WHERE TrayFlag=0;");
				sSqls.Add("UPDATE Plus SET LabellingMode = 1 WHERE LabellingMode=0;");
				// For WMAITRAY table
				sSqls.Add("UPDATE WMAITray SET TrayMaterial = 1 WHERE TrayMaterial=0;");
				sSqls.Add("UPDATE WMAITray SET TrayShape = 1 WHERE TrayShape=0;");
				sSqls.Add("UPDATE WMAITray SET TrayCenter = 2 WHERE TrayCenter=0;");
				sSqls.Add("UPDATE WMAITray SET FilmSelect = 1 WHERE FilmSelect=0;");
				sSqls.Add("UPDATE WMAITray SET LiftSelect = 1 WHERE LiftSelect=0;");
				sSqls.Add("UPDATE WMAITray SET FeedRate = 1 WHERE FeedRate=0;");
				sSqls.Add("UPDATE WMAITray SET TrayDetCorrectDirect = 2 WHERE TrayDetCorrectDirect=0;");
				//////// First piece
				sSqls.Add("UPDATE WMAITray SET LabelPosSel_1 = 1 WHERE LabelPosSel_1=0;");
				sSqls.Add("UPDATE WMAITray SET HorizontalLabelPos_1 = 5 WHERE HorizontalLabelPos_1=0;");
				sSqls.Add("UPDATE WMAITray SET VerticalLabelPos_1 = 1 WHERE VerticalLabelPos_1=0;");

				sSqls.Add("UPDATE WMAITray SET LabelPos1_1 = 1 WHERE LabelPos1_1=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos2_1 = 2 WHERE LabelPos2_1=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos3_1 = 3 WHERE LabelPos3_1=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos4_1 = 4 WHERE LabelPos4_1=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos5_1 = 5 WHERE LabelPos5_1=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos6_1 = 6 WHERE LabelPos6_1=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos7_1 = 7 WHERE LabelPos7_1=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos8_1 = 8 WHERE LabelPos8_1=0;");
				//////// Second piece
				sSqls.Add("UPDATE WMAITray SET LabelPosSel_2 = 1 WHERE LabelPosSel_2=0;");
				sSqls.Add("UPDATE WMAITray SET HorizontalLabelPos_2 = 5 WHERE HorizontalLabelPos_2=0;");
				sSqls.Add("UPDATE WMAITray SET VerticalLabelPos_2 = 1 WHERE VerticalLabelPos_2=0;");

				sSqls.Add("UPDATE WMAITray SET LabelPos1_2 = 1 WHERE LabelPos1_2=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos2_2 = 2 WHERE LabelPos2_2=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos3_2 = 3 WHERE LabelPos3_2=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos4_2 = 4 WHERE LabelPos4_2=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos5_2 = 5 WHERE LabelPos5_2=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos6_2 = 6 WHERE LabelPos6_2=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos7_2 = 7 WHERE LabelPos7_2=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos8_2 = 8 WHERE LabelPos8_2=0;");
				//////// Third piece
				sSqls.Add("UPDATE WMAITray SET LabelPosSel_3 = 1 WHERE LabelPosSel_3=0;");
				sSqls.Add("UPDATE WMAITray SET HorizontalLabelPos_3 = 5 WHERE HorizontalLabelPos_3=0;");
				sSqls.Add("UPDATE WMAITray SET VerticalLabelPos_3 = 1 WHERE VerticalLabelPos_3=0;");

				sSqls.Add("UPDATE WMAITray SET LabelPos1_3 = 1 WHERE LabelPos1_3=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos2_3 = 2 WHERE LabelPos2_3=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos3_3 = 3 WHERE LabelPos3_3=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos4_3 = 4 WHERE LabelPos4_3=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos5_3 = 5 WHERE LabelPos5_3=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos6_3 = 6 WHERE LabelPos6_3=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos7_3 = 7 WHERE LabelPos7_3=0;");
				sSqls.Add("UPDATE WMAITray SET LabelPos8_3 = 8 WHERE LabelPos8_3=0;");

				// for Cassettes table
				sSqls.Add("UPDATE Cassettes SET LabelFmtNo = 1 WHERE LabelFmtNo=0;");
				sSqls.Add("UPDATE Cassettes SET LabelSpecNo = 1 WHERE LabelSpecNo=0;");
				sSqls.Add("UPDATE Cassettes SET MainGroupNo = 1 WHERE MainGroupNo=0;");
				sSqls.Add("UPDATE Cassettes SET MainPageNo = 1 WHERE MainPageNo=0;");
				sSqls.Add("UPDATE Cassettes SET FuncGroupNo = 1 WHERE FuncGroupNo=0;");
				sSqls.Add("UPDATE Cassettes SET FuncPageNo = 1 WHERE FuncPageNo=0;");

				// Statements run one at a time with no transaction, so updates that ran before a
				// failing statement stay in place.
				if(m_connJet != null)
				{
					m_connJet.Open();

					foreach(string sCommand in sSqls)
					{
						sSql = sCommand;
						new OleDbCommand(sCommand, m_connJet).ExecuteNonQuery();
					}
				}

				// When neither connection exists, nothing runs, yet the finish message is logged
				// and OK is returned.
				if(m_connSql != null)
				{
					m_connSql.Open();

					foreach(string sCommand in sSqls)
					{
						sSql = sCommand;
						new SqlCommand(sCommand, m_connSql).ExecuteNonQuery();
					}
				}


				err = SlpErrCode.OK;
				SlpApp.theApp.m_EventLog.LogMessage("finished table convert:Plus/WM-Tray/Cassette Settings.");
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e, sSql);
				err = SlpErrCode.DbOpenError;
			}
			finally
			{
				if(m_connJet != null && m_connJet.State == ConnectionState.Open)
				{
					m_connJet.Close();
				}
				if(m_connSql != null && m_connSql.State == ConnectionState.Open)
				{
					m_connSql.Close();
				}
			}

			return err;
		}

		/// <summary>
		/// Field ids of the PLU table (PluTable) under the column names of the AC4000/SR2000 PLU
		/// record layout. A name with no column in this database is NoColumn: it reads as 0 and a
		/// value set on it is dropped, as for any unknown field id.
		/// </summary>
		public static class PluTableColumns
		{
			/// <summary>
			/// Every mapped id in this class is zero or greater, so -1 never collides with a real
			/// field id.
			/// </summary>
			public const int NoColumn = -1;

			public const int ActivationFlag               = NoColumn;
			public const int Air_Flag                     = NoColumn;
			public const int Allergen                     = NoColumn;
			public const int Barcode_ID                   = 16;	// BarCodeNum
			public const int Commodity_Code               = 67;	// ItemCode
			public const int Container_Filled_With        = NoColumn;
			public const int Cost_price                   = 65;	// CostPrice
			public const int Coupon                       = 77;	// Coupon
			public const int CurrencyFlag                 = NoColumn;
			public const int Export                       = NoColumn;
			public const int FixedMonth                   = NoColumn;
			public const int FixedPrice                   = 63;	// FixedPrice
			public const int FixedTransport               = NoColumn;
			public const int Fixed_Pack_Tare              = NoColumn;
			public const int Fixed_Pack_Tare_Value        = NoColumn;
			public const int Fixed_Pack_Tare_Value_UseCW  = NoColumn;
			public const int IngredientRef                = 73;	// Ingredients
			public const int LLPValidation                = NoColumn;
			public const int Label_ID                     = 59;	// LabelFormatNo1
			public const int Market_price                 = NoColumn;
			public const int MasterDescription            = 94;	// DescText
			public const int Msg_Matrix_No                = NoColumn;
			public const int Multiple_Printing_Flag       = NoColumn;
			public const int Multiple_Printing_Number     = NoColumn;
			public const int NetWeightIsW                 = NoColumn;
			public const int Net_Weight                   = 64;	// Weight
			public const int Nutritional                  = 78;	// NutritionID
			public const int PLU_No                       = 0;	// Plu_No
			public const int PackTare                     = 43;	// Tare
			public const int PluImageFilename             = 97;	// ImageNo
			public const int Preparation                  = NoColumn;
			public const int RdCountry                    = NoColumn;
			public const int RdNutrExtraLblText           = NoColumn;
			public const int RdNutrMeat                   = NoColumn;
			public const int RefPlu1                      = NoColumn;
			public const int Rotation                     = 15;	// Rotate
			public const int Sell_By_Type                 = NoColumn;
			public const int Shelf_Life                   = 44;	// ShelfLife
			public const int Stacking_Code                = NoColumn;
			public const int StandardTare                 = NoColumn;
			public const int StandardTareValue            = NoColumn;
			public const int Station                      = NoColumn;
			public const int Symbol                       = 17;	// Unit
			public const int Type                         = NoColumn;
			public const int UnitPrice                    = 62;	// UnitPrice
			public const int UnitPriceQQ1                 = NoColumn;
			public const int UnitPriceQQ2                 = NoColumn;
			public const int Unknown_106_128              = NoColumn;
			public const int Unknown_116_137              = NoColumn;
			public const int Unknown_171                  = NoColumn;
			public const int Unknown_57_66                = NoColumn;
			public const int Unknown_82                   = NoColumn;
			public const int Use1_UnitPriceZone1          = NoColumn;
			public const int Use_Cust1_Label_Flag         = NoColumn;
			public const int Use_Scale_Code               = NoColumn;
			public const int Use_Std_Shelf_Life           = NoColumn;
			public const int Valid                        = NoColumn;
			public const int WeightAlteration             = NoColumn;
			public const int WineCountry                  = NoColumn;
			public const int Wine_Grape                   = NoColumn;
			public const int Wine_Grape2                  = NoColumn;
		}
	}
}

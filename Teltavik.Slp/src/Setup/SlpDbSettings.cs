/*
 * Keeps a list of database definitions and a mode, archives both, and prepares the files and
 * folders each definition needs. Definitions are looked up by id, and scale ids are attached to a
 * definition's m_aScales list. CreateDatabases reads directory prefixes and the work directory
 * from SlpApp.theApp. It creates Jet files from template files, probes SQL Server catalogs and
 * builds the missing ones, and logs failures instead of throwing. Compact flags are set on the
 * stored definition found by id, not on the instance passed in.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using Microsoft.VisualBasic;
using Microsoft.Win32;
namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Summary description for SlpDbSettings.
	/// </summary>
	[Serializable]
	public class SlpDbSettings : ISlpSetupItem
	{
		public SlpArrayList m_aDbDefs = new SlpArrayList();
		public int Count 
		{
			get
			{
				return m_aDbDefs.Count;
			}
		}

		public void SlpSerialize(SlpArchive ar)
		{
			// The mode is archived as an int before the definition list, and loading depends on
			// this order.
			ar.CheckVersion(100);

			int tempInt = (int)m_nMode;
			ar.SerializeInt32(ref tempInt);
			m_nMode = (SlpDbMode)tempInt;

			m_aDbDefs.SlpSerialize(ar);
		}

		/// <summary>
		/// Returns one more than the highest id, starting from -1 so that an empty list yields 0;
		/// ids 0 and 3 give 4. Gaps left by removals are not reused.
		/// </summary>
		public int FreeDbId
		{
			get
			{
				int nRetVal = -1;
				foreach( SlpDbDef dbDef in this.m_aDbDefs )
				{
					if ( dbDef.m_nId > nRetVal  )
						nRetVal = dbDef.m_nId;
				}

				return nRetVal + 1;
			}
		}

		/// <summary>
		/// The list receives a new SlpDbDef filled by Copy, so the caller's object is not the one
		/// stored.
		/// </summary>
		public void AddDbDef( SlpDbDef dbDef )
		{
			SlpDbDef theDef = new SlpDbDef();
			theDef.Copy( dbDef );
			m_aDbDefs.Add( theDef );
		}

		public void RemoveDbDef( int nDbId )
		{
			for ( int i = 0; i < m_aDbDefs.Count; i++ )
			{
				if ( ((SlpDbDef)m_aDbDefs[i]).m_nId == nDbId )
				{
					m_aDbDefs.RemoveAt( i );
				}
			}
		}

		/// <summary>
		/// Returns the first definition in list order, or null when there are none.
		/// </summary>
		public SlpDbDef GetSingleFileDbDef()
		{
			if ( m_aDbDefs.Count > 0 )
				return  (SlpDbDef)m_aDbDefs[0];
			else
				return null;
		}

		public SlpDbMode m_nMode;

		public SlpErrCode CreateDatabases()
		{
			string Net4DirNamePrefix = Teltavik.Slp.SlpApp.theApp.m_sNet4ImageDirNamePrefix;
			string sqlNet4DirNamePrefix = Teltavik.Slp.SlpApp.theApp.m_sNet4ImageSqlDirNamePrefix;
			string Uni8DirNamePrefix = Teltavik.Slp.SlpApp.theApp.m_sUni8ImageDirNamePrefix;
			string sqlUni8DirNamePrefix = Teltavik.Slp.SlpApp.theApp.m_sUni8ImageSqlDirNamePrefix;
			string Uni10DirNamePrefix = Teltavik.Slp.SlpApp.theApp.m_sUni10ImageDirNamePrefix;
			string sqlUni10DirNamePrefix = Teltavik.Slp.SlpApp.theApp.m_sUni10ImageSqlDirNamePrefix;
			// In the Silk version the Net4 prefixes are rewritten to use 880Auto. Only the
			// Net4-derived folder is then created below; the Uni8 and Uni10 folders are skipped.
			if (SlpApp.theApp.m_bIsSilkVersion)
			{
				Net4DirNamePrefix = Net4DirNamePrefix.Replace("Net4", "880Auto");
				sqlNet4DirNamePrefix = sqlNet4DirNamePrefix.Replace("Net4", "880Auto");
			}
			foreach( SlpDbDef dbDef in m_aDbDefs )
			{
				if ( dbDef.m_nDbEngine == SlpDbEngine.Jet )
				{
					// The folder names sit beside the database file: the directory of m_sDbName
					// joined with a prefix plus the file name without its extension.
					string sMdbName = Path.Combine(Path.GetDirectoryName(dbDef.m_sDbName), Net4DirNamePrefix + Path.GetFileNameWithoutExtension(dbDef.m_sDbName));
					string sMdbName1 = Path.Combine(Path.GetDirectoryName(dbDef.m_sDbName), Uni8DirNamePrefix + Path.GetFileNameWithoutExtension(dbDef.m_sDbName));
					string sMdbName8 = Path.Combine(Path.GetDirectoryName(dbDef.m_sDbName), Uni10DirNamePrefix + Path.GetFileNameWithoutExtension(dbDef.m_sDbName));
					// A missing database file is created by copying SlpDummy.Mdb.Wrk from the work
					// directory. If that template is also absent, nothing is copied and the else
					// branch only creates missing folders.
					if (!File.Exists(dbDef.m_sDbName) && File.Exists( Teltavik.Slp.SlpApp.theApp.m_sWorkDirectory + @"\" + "SlpDummy.Mdb.Wrk" ))
					{
						File.Copy( Teltavik.Slp.SlpApp.theApp.m_sWorkDirectory + @"\SlpDummy.Mdb.Wrk", dbDef.m_sDbName, true );
                        if (File.Exists(sMdbName))
                        {
                            Directory.Delete(sMdbName);
                        }
                        Directory.CreateDirectory(sMdbName);
						if (!SlpApp.theApp.m_bIsSilkVersion)
                        {
                            if (File.Exists(sMdbName1))
                            {
                                Directory.Delete(sMdbName1);
                            }
                            Directory.CreateDirectory(sMdbName1);
                            if (File.Exists(sMdbName8))
                            {
                                Directory.Delete(sMdbName8);
                            }
                            Directory.CreateDirectory(sMdbName8);
                        }
					}
					else
					{
						if ( !File.Exists(sMdbName) )
						{
                            Directory.CreateDirectory(sMdbName);
						}
						if (!SlpApp.theApp.m_bIsSilkVersion)
                        {
                            if (!File.Exists(sMdbName1))
                            {
                                Directory.CreateDirectory(sMdbName1);
                            }
                            if (!File.Exists(sMdbName8))
                            {
                                Directory.CreateDirectory(sMdbName8);
                            }
                        }
					}
					// The prod and STran files are handled independently of the main file, each
					// copied from its own template only when it is missing and the template
					// exists.
					if ( !File.Exists( dbDef.ProdDbName ) && File.Exists( Teltavik.Slp.SlpApp.theApp.m_sWorkDirectory + @"\" + "SlpDummyProd.Mdb.Wrk" ) )
					{
						File.Copy( Teltavik.Slp.SlpApp.theApp.m_sWorkDirectory + @"\SlpDummyProd.Mdb.Wrk", dbDef.ProdDbName, true ); 
					}
					if ( !File.Exists( dbDef.STranDbName ) && File.Exists( Teltavik.Slp.SlpApp.theApp.m_sWorkDirectory + @"\" + "SlpDummySTran.Mdb.Wrk" ) )
					{
						File.Copy( Teltavik.Slp.SlpApp.theApp.m_sWorkDirectory + @"\SlpDummySTran.Mdb.Wrk", dbDef.STranDbName, true ); 
					}
				}
				if ( dbDef.m_nDbEngine == SlpDbEngine.SqlServer )
				{
					// SQL Server catalogs are probed by opening a connection with integrated
					// security. Only a SqlException marks the catalog as missing; any other error
					// is logged and the catalog is treated as present.
					System.Data.SqlClient.SqlConnection connHost = new System.Data.SqlClient.SqlConnection( 
						string.Format( "Data Source={0};Integrated Security=SSPI;Initial Catalog={1};", 
										dbDef.m_sDataSource,
										dbDef.m_sDbName ) );

					bool bConnectionOk = true;
					try
					{
						connHost.Open();
					}
					catch( System.Exception e )
					{
						if ( e.GetType() == typeof( System.Data.SqlClient.SqlException ) )
						{
							bConnectionOk = false;
						}

						Teltavik.Slp.SlpApp.theApp.m_EventLog.LogException( e ); 
					}
					finally
					{
						connHost.Close();
					}

                    // These folders are built under the work directory from the SQL prefixes and
                    // the catalog name, not beside a file.
                    string sMdfName = Path.Combine(SlpApp.theApp.m_sWorkDirectory, sqlNet4DirNamePrefix + dbDef.m_sDbName);
					string sMdfName1 = Path.Combine(SlpApp.theApp.m_sWorkDirectory, sqlUni8DirNamePrefix + dbDef.m_sDbName);
					string sMdfName8 = Path.Combine(SlpApp.theApp.m_sWorkDirectory, sqlUni10DirNamePrefix + dbDef.m_sDbName);
					if (!bConnectionOk)
					{
						try
						{
							// Tables are added before CreateEmptySql runs. The folders are created
							// only when CreateEmptySql reports false through blnReturn, and any
							// exception here is logged while the loop continues.
							SlpApp.SlpAppDb db = new SlpApp.SlpAppDb(dbDef);
							db.AddTables();
                            //create the sql
                            bool blnReturn;
                            db.CreateEmptySql(out blnReturn);
							if (!blnReturn)
							{
								if (File.Exists( sMdfName ))
								{
									Directory.Delete(sMdfName);
								}
								Directory.CreateDirectory(sMdfName);
								if (!SlpApp.theApp.m_bIsSilkVersion)
								{
									if (File.Exists(sMdfName1))
									{
										Directory.Delete(sMdfName1);
									}
									Directory.CreateDirectory(sMdfName1);
									if (File.Exists(sMdfName8))
									{
										Directory.Delete(sMdfName8);
									}
									Directory.CreateDirectory(sMdfName8);
								}
							}
						}
						catch (System.Exception e)
						{
							SlpApp.theApp.m_EventLog.LogException( e ); 
						}
					}
					else
					{
                        if (!File.Exists(sMdfName))
                        {
                            Directory.CreateDirectory(sMdfName);
                        }
                        if (!SlpApp.theApp.m_bIsSilkVersion)
                        {
                            if (!File.Exists(sMdfName1))
                            {
                                Directory.CreateDirectory(sMdfName1);
                            }
                            if (!File.Exists(sMdfName8))
                            {
                                Directory.CreateDirectory(sMdfName8);
                            }
                        }
					}

					// prod db
					connHost = new System.Data.SqlClient.SqlConnection( 
						string.Format( "Data Source={0};Integrated Security=SSPI;Initial Catalog={1};", 
										dbDef.m_sDataSource,
										dbDef.ProdDbName ) );

					// The prod and STran probes log nothing on failure. A missing catalog is built
					// from a copy of the definition whose m_sDbName is switched to the prod or
					// STran name.
					bConnectionOk = true;
					try
					{
						connHost.Open();
					}
					catch( System.Exception e )
					{
						if ( e.GetType() == typeof( System.Data.SqlClient.SqlException ) )
						{
							bConnectionOk = false;
						}
					}
					finally
					{
						connHost.Close();
					}
					if (!bConnectionOk)
					{
						try
						{
							SlpDbDef prodDef = new SlpDbDef();
							prodDef.Copy( dbDef );
							prodDef.m_sDbName = prodDef.ProdDbName;
							SlpApp.SlpProdDb prodDb = new SlpApp.SlpProdDb( prodDef );
							prodDb.AddTables();
                            //create the sql
                            bool blnReturn;
                            prodDb.CreateEmptySql(out blnReturn);
						}
						catch (System.Exception e)
						{
							SlpApp.theApp.m_EventLog.LogException( e ); 
						}
					}

					// stran db
					connHost = new System.Data.SqlClient.SqlConnection( 
						string.Format( "Data Source={0};Integrated Security=SSPI;Initial Catalog={1};", 
										dbDef.m_sDataSource,
										dbDef.STranDbName ) );

					bConnectionOk = true;
					try
					{
						connHost.Open();
					}
					catch( System.Exception e )
					{
						if ( e.GetType() == typeof( System.Data.SqlClient.SqlException ) )
						{
							bConnectionOk = false;
						}
					}
					finally
					{
						connHost.Close();
					}
					if (!bConnectionOk)
					{
						try
						{
							SlpDbDef STranDef = new SlpDbDef();
							STranDef.Copy( dbDef );
							STranDef.m_sDbName = STranDef.STranDbName;
							SlpApp.SlpSTranDb STranDb = new SlpApp.SlpSTranDb( STranDef );
							STranDb.AddTables();
                            //create the sql
                            bool blnReturn;
                            STranDb.CreateEmptySql(out blnReturn);
						}
						catch (System.Exception e)
						{
							SlpApp.theApp.m_EventLog.LogException( e ); 
						}
					}
				}

			}
			// Returns OK in every case, so errors reach only the event log.
			return SlpErrCode.OK;
		}
		public void CheckScaleAssignments()
		{
			// Scale checks run only in department mode and are delegated to each definition.
			if ( m_nMode != SlpDbMode.slpDbModeDepartment )
				return;

			foreach( object obj in m_aDbDefs )
			{
				((SlpDbDef)obj).CheckScaleAssignments();
			}
		}
		/// <summary>
		/// Linear search that returns the first definition with the id, or null when none matches.
		/// </summary>
		public SlpDbDef GetDbDef( int nDbId )
		{
			for (int i = 0; i < m_aDbDefs.Count; i++ )
			{
				SlpDbDef dbDef = (SlpDbDef)m_aDbDefs[i];
				if ( dbDef.m_nId == nDbId )
					return dbDef;
			}
			return null;
		}
		public SlpDbDef GetDbDefForScale( int nScaleId )
		{
			// Definitions with a null m_aScales are skipped. Entries are cast to int, so the list
			// is expected to hold boxed ints.
			foreach( SlpDbDef dbDef in m_aDbDefs )
			{
				if ( dbDef.m_aScales != null )
				{
					foreach( object obj in dbDef.m_aScales )
					{
						if ( (int)obj == nScaleId )
							return dbDef;
					}
				}
			}
			return null;
		}
		public void AddScaleToDb( int nDbId, int nScaleId )
		{
			SlpDbDef dbDef = GetDbDef( nDbId );
			if ( dbDef == null )
				return;
			// A null m_aScales is left null rather than created, so the scale is not added; an id
			// already present is not added twice.
			if ( dbDef.m_aScales == null )
				return;

			for ( int i = 0; i < dbDef.m_aScales.Count; i++ )
			{
				if ( (int)dbDef.m_aScales[i] == nScaleId )
					return;
			}
			dbDef.m_aScales.Add( nScaleId );
		}
		public void RemoveScaleFromDb( int nDbId, int nScaleId )
		{
			SlpDbDef dbDef = GetDbDef( nDbId );
			if ( dbDef == null )
				return;
			if ( dbDef.m_aScales == null )
				return;

			for ( int i = 0; i < dbDef.m_aScales.Count; i++ )
			{
				if ( (int)dbDef.m_aScales[i] == nScaleId )
				{
					dbDef.m_aScales.RemoveAt( i );
					i--;				// so the next item is not skipped
				}
			}
		}
		public SlpArrayList GetDeptDbDefs( SlpArrayList aDbIds)
		{
			SlpArrayList aDbDefs = new SlpArrayList();
			for ( int i = 0; i < this.m_aDbDefs.Count; i++ )
			{
				SlpDbDef dbDef = (SlpDbDef)m_aDbDefs[i];
				// A null id list selects every definition. Otherwise definitions are kept in
				// m_aDbDefs order, and a repeated id in aDbIds does not add a definition twice.
				if ( aDbIds == null )		// all of them
				{
					aDbDefs.Add( dbDef );
				}
				else
				{
					bool bNeedsDb = false;
					for ( int j = 0; !bNeedsDb && j < aDbIds.Count; j++ )
					{
						if ( dbDef.m_nId == (int)aDbIds[j] )
							bNeedsDb = true;
					}
					if ( bNeedsDb == true )
						aDbDefs.Add( dbDef );
				}
			}
			return aDbDefs;
		}
		public void SetNeedsCompact( SlpDbDef dbDef, bool bNewValue )
		{
			SlpDbDef realDef = GetDbDef( dbDef.m_nId );
			if ( realDef == null )
				return;
			// The role of the passed definition picks the flag: prod is checked first, then STran,
			// else the main flag. A definition with both role flags set updates only the prod
			// flag.
			if ( dbDef.m_bIsProdDb == true )
			{
				realDef.m_bProdDbNeedsCompact = bNewValue;
				return;
			}
			if ( dbDef.m_bIsSTranDb == true )
			{
				realDef.m_bSTranDbNeedsCompact = bNewValue;
				return;
			}
			realDef.m_bMainDbNeedsCompact = bNewValue;
		}
	}
}

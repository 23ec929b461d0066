// SlpBatch.cs

using System;
using System.Data;
using System.Collections;
using System.IO;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.Setup
{
	// This class encapsulates both a database batch
	// A batch contains a database which holds the changes.
	// The batch Db consists of:
	//	1) A number of data tables which hold changes made
	//  2) A special deletions table which hold deletions made

	public class SlpBatch
	{
		/// <summary>
		/// OnEndBatch refreshes the summary and marks the batch pending only when this is true.
		/// Nothing in this class sets it.
		/// </summary>
		public bool m_bIsModified;
		public SlpBatchDef m_BatchDef;
		public SlpDb m_MasterDb;
		/// <summary>
		/// Stays null until Open runs, so every method that reads batch tables must be called after
		/// Open.
		/// </summary>
		public SlpDb m_BatchDb;
		/// <summary>
		/// Open creates this table and links it to its server table. Its rows are reached through
		/// GetDeletionsDataTable.
		/// </summary>
		public DeletionsTable m_tableDeletions;

		public SlpBatch( SlpBatchDef batchDef, SlpDb masterDb )
		{
			m_BatchDef = batchDef;
			m_MasterDb = masterDb;
		}

		public DataTable GetDeletionsDataTable()
		{
			// Open registers the deletions table at index 0. That is why Load and
			// RefreshBatchSummary skip index 0 when they walk the data tables.
			SlpDbServerTable DeletionsTable = m_BatchDb.GetServerTable( 0 );
			if( DeletionsTable == null )
				throw new Exception( "Error getting batch deletions table" );
			return DeletionsTable.GetDataTable();
		}

		public DataTable GetBatchDataTable( int nTableId )
		{
			SlpDbServerTable serverTable = m_BatchDb.GetServerTable( nTableId );
			if( serverTable == null )
				throw new Exception( "Error getting batch table" );
			return serverTable.GetDataTable();
		}

		public int GetDelTableId( DataRow row )
		{
			// Convert.ToInt32 accepts whatever numeric type the column holds, so callers get an
			// int either way.
			return Convert.ToInt32( row[ (int) DeletionsTable.DELETION_FIELDS.TABLE_ID ] );
		}

		public int GetDelRecNo( DataRow row )
		{
			return Convert.ToInt32( row[ (int) DeletionsTable.DELETION_FIELDS.REC_NO ] );
		}

		public SlpErrCode Open()
		{
			// Adds the application's data tables to a new batch database, then adds the deletions
			// table at index 0, then opens the database file.
			SlpErrCode errCode = SlpErrCode.OK;

			try
			{
				m_BatchDb = new SlpApp.SlpAppDb( m_BatchDef.DbDef );

				( (SlpApp.SlpAppDb) m_BatchDb ).AddTables();

				SlpDbServerTable serverTable = m_BatchDb.AddTable( m_tableDeletions = new DeletionsTable(), 0, "Deletions", "SlpTableId", new string[] { "DelRecNo" }, 0, m_BatchDb.CurrentVersion );
				// Links the table object back to its server table.
				m_tableDeletions.ServerTable = serverTable;

				bool bBridgeDbCopied = false;
				// If the batch database file does not exist yet but the work-directory template
				// does, the template is copied in as the starting file. The flag tells
				// m_BatchDb.Open that the copy happened.
				if( ( !File.Exists( m_BatchDb.m_dbDef.m_sDbName ) ) && File.Exists( SlpApp.theApp.m_sWorkDirectory + "\\SlpDummy.Mdb.Wrk" ) )
				{
					File.Copy( SlpApp.theApp.m_sWorkDirectory + "\\SlpDummy.Mdb.Wrk", m_BatchDb.m_dbDef.m_sDbName, true );

					bBridgeDbCopied = true;
				}

				errCode = m_BatchDb.Open( bBridgeDbCopied );
			}
			catch( Exception e )
			{
				// Any exception, including a failed copy, is logged and becomes DbOpenError. Error
				// codes returned by m_BatchDb.Open are passed back unchanged.
				errCode = SlpErrCode.DbOpenError;

				SlpApp.theApp.m_EventLog.LogException( e );
			}

			return errCode;
		}

		// Loads a batch into a live database.
		public SlpErrCode Load( string sUserName, out ArrayList aScaleCmds )
		{
			// Copies every included batch row into the matching master table, then applies
			// included deletions. It then calls OnModifyEnd and UpdateChanges on each touched
			// master table. A scale command is built for every record written or deleted.
			SlpErrCode errCode = SlpErrCode.OK;
			SlpDbServerTable serverTable;
			// Holds the index of each master table touched. It drives both the final
			// OnModifyEnd/UpdateChanges pass and the rollback in the catch block.
			ArrayList ModifiedTables = new ArrayList();

			// Reset out parameters
			aScaleCmds = new ArrayList();

			SlpScaleCmd cmd;

			// Start index of the sorted run currently being built in a presort list. The insertion
			// search below never looks at commands before it.
			int nScaleCmdPresort = 0;
			bool bFoundSortPosition = false;

			try
			{
				bool bUpdateManualPackLink = false;

				SlpBatchSummary batchSummary = SlpApp.theApp.theBatches.GetBatchSummary( m_BatchDef.m_nId );
				// Nothing in the master database is touched when the batch has no summary entry.
				if( batchSummary == null )
					return SlpErrCode.BatchNotExist;

				// Go through each table in batch database
				foreach( SlpDbServerTable dbServerTable in m_BatchDb.m_aTables )
				{
					// Index 0 is the deletions table, which is applied after all data tables.
					if( ( dbServerTable == null ) || ( dbServerTable.m_clientTable.m_nTableIdx == 0 ) )
						continue;

					DataTable batchTable = dbServerTable.GetDataTable();

					if( batchTable.Rows.Count <= 0 )
						continue;

					// Get Core table for this table
					serverTable = m_MasterDb.GetServerTable( dbServerTable.m_clientTable.m_nTableIdx );
					DataTable coreTable = serverTable.GetDataTable();

					int nRecNo;

					DataRow srcRow;

					// For table 105, rows are copied as usual, but two sorted runs of commands are
					// built. The first run holds a table-105 send per included record, in
					// ascending record order. The second run holds a table-1 send for the same
					// numbers. For example, rows 7, 3, 5 give 105:3, 105:5, 105:7, then 1:3, 1:5,
					// 1:7.
					if( dbServerTable.m_clientTable.m_nTableIdx == 105 )
					{
						// Follow Db record number orders
						ArrayList aPresortRecords = new ArrayList();
						// The list is empty here, so the first run starts at index 0.
						nScaleCmdPresort = aPresortRecords.Count;

						foreach( DataRow row in batchTable.Rows )
						{
							srcRow = row;
							nRecNo = (int) serverTable.m_clientTable.GetRecordNo( srcRow );

							if( IsRecIncluded( batchSummary, dbServerTable, nRecNo ) )
							{
								DataRow coreRow = null;

								// Child tables skip the lookup and OnModifyRow. Their coreRow
								// stays null, so each child row is always added as a new master
								// row.
								if( !dbServerTable.IsChildTable )
								{
									// Find uses the master table's primary key and returns null
									// when the record is new. In that case OnModifyRow receives a
									// null core row.
									coreRow = coreTable.Rows.Find( nRecNo );

									// OnModifyRow runs before CopyRowValues, so it still sees the
									// master row's old values next to the batch row.
									serverTable.m_clientTable.OnModifyRow( sUserName, false, (long) nRecNo, srcRow, coreRow );
								}

								if( coreRow == null )
								{
									coreRow = coreTable.NewRow();

									serverTable.m_clientTable.CopyRowValues( coreRow, srcRow );
									coreTable.Rows.Add( coreRow );
								}
								else
								{
									serverTable.m_clientTable.CopyRowValues( coreRow, srcRow );
								}
								// Once the parent row is written, each child table deletes its
								// rows for this record number. bUpdateManualPackLink is
								// accumulated across every call in this method.
								foreach( SlpDbServerTable childServerTable in serverTable.m_aChildTables )
								{
									childServerTable.DeleteChildRows( nRecNo, ref bUpdateManualPackLink );
								}

								cmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpSend, serverTable.m_clientTable.m_nTableIdx, nRecNo, nRecNo );
								bFoundSortPosition = false;
								// Inserts before the first command in the current run with a
								// larger start number. The comparison is strict, so equal numbers
								// keep their row order. Appending happens only when no larger
								// number is found.
								for( int ii = nScaleCmdPresort; !bFoundSortPosition && ii < aPresortRecords.Count; ii++ )
								{
									SlpScaleCmd SortPositionCmd = (SlpScaleCmd) aPresortRecords[ ii ];
									if ( nRecNo < SortPositionCmd.m_nStartRecNo )
									{
										aPresortRecords.Insert( ii, cmd );
										bFoundSortPosition = true;
									}
								}
								if ( bFoundSortPosition == false )
								{
									aPresortRecords.Add( cmd );
								}

							}
						}

						// Moves the run start to the end of the table-105 run, so the second pass
						// sorts only its own table-1 commands.
						nScaleCmdPresort = aPresortRecords.Count;

						// This second pass builds commands only; the rows were already written in
						// the first pass.
						foreach( DataRow row in batchTable.Rows )
						{
							nRecNo = (int) serverTable.m_clientTable.GetRecordNo( row );
							// If Plu and presort included send to scale if in sort range
							if( IsRecIncluded( batchSummary, dbServerTable, nRecNo ) )
							{
								cmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpSend, 1, nRecNo, nRecNo );
								bFoundSortPosition = false;
								for( int ii = nScaleCmdPresort; !bFoundSortPosition && ii < aPresortRecords.Count; ii++ )
								{
									SlpScaleCmd SortPositionCmd = (SlpScaleCmd) aPresortRecords[ ii ];
									if ( nRecNo < SortPositionCmd.m_nStartRecNo )
									{
										aPresortRecords.Insert( ii, cmd );
										bFoundSortPosition = true;
									}
								}
								if ( bFoundSortPosition == false )
								{
									aPresortRecords.Add( cmd );
								}
							}
						}
						// Send commands to controller in correct order
						foreach( SlpScaleCmd scaleCmd in aPresortRecords )
						{
							aScaleCmds.Add( scaleCmd );
						}
					}							// End if table = presorts
					else if ( SlpUtils.IsNzAust && dbServerTable.m_clientTable.m_nTableIdx == 3 )
					{
						// Follow Db record number orders
						ArrayList aImageRecords = new ArrayList();
						nScaleCmdPresort = aImageRecords.Count;

						foreach( DataRow row in batchTable.Rows )
						{
							srcRow = row;
							nRecNo = (int) serverTable.m_clientTable.GetRecordNo( srcRow );

							if( IsRecIncluded( batchSummary, dbServerTable, nRecNo ) )
							{
								DataRow coreRow = null;

								if( !dbServerTable.IsChildTable )
								{
									coreRow = coreTable.Rows.Find( nRecNo );

									serverTable.m_clientTable.OnModifyRow( sUserName, false, (long) nRecNo, srcRow, coreRow );
								}

								if( coreRow == null )
								{
									coreRow = coreTable.NewRow();

									serverTable.m_clientTable.CopyRowValues( coreRow, srcRow );
									coreTable.Rows.Add( coreRow );
								}
								else
								{
									serverTable.m_clientTable.CopyRowValues( coreRow, srcRow );
								}
								foreach( SlpDbServerTable childServerTable in serverTable.m_aChildTables )
								{
									childServerTable.DeleteChildRows( nRecNo, ref bUpdateManualPackLink );
								}

								cmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpSend, serverTable.m_clientTable.m_nTableIdx, nRecNo, nRecNo );
								bFoundSortPosition = false;
								for( int ii = nScaleCmdPresort; !bFoundSortPosition && ii < aImageRecords.Count; ii++ )
								{
									SlpScaleCmd SortPositionCmd = (SlpScaleCmd) aImageRecords[ ii ];
									if ( nRecNo < SortPositionCmd.m_nStartRecNo )
									{
										aImageRecords.Insert( ii, cmd );
										bFoundSortPosition = true;
									}
								}
								if ( bFoundSortPosition == false )
								{
									aImageRecords.Add( cmd );
								}

							}
						}

						nScaleCmdPresort = aImageRecords.Count;

						foreach( DataRow row in batchTable.Rows )
						{
							nRecNo = (int) serverTable.m_clientTable.GetRecordNo( row );
							if( IsRecIncluded( batchSummary, dbServerTable, nRecNo ) )
							{
								cmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpSend, 1, nRecNo, nRecNo );
								bFoundSortPosition = false;
								for( int ii = nScaleCmdPresort; !bFoundSortPosition && ii < aImageRecords.Count; ii++ )
								{
									SlpScaleCmd SortPositionCmd = (SlpScaleCmd) aImageRecords[ ii ];
									if ( nRecNo < SortPositionCmd.m_nStartRecNo )
									{
										aImageRecords.Insert( ii, cmd );
										bFoundSortPosition = true;
									}
								}
								if ( bFoundSortPosition == false )
								{
									aImageRecords.Add( cmd );
								}
							}
						}
						// Send commands to controller in correct order
						foreach( SlpScaleCmd scaleCmd in aImageRecords )
						{
							aScaleCmds.Add( scaleCmd );
						}
					}							// End if table = images - NZAust
					else
					{
						foreach( DataRow row in batchTable.Rows )
						{
							srcRow = row;
							nRecNo = (int) serverTable.m_clientTable.GetRecordNo( srcRow );

							if( IsRecIncluded( batchSummary, dbServerTable, nRecNo ) )
							{
								DataRow coreRow = null;

								if( !dbServerTable.IsChildTable )
								{
									coreRow = coreTable.Rows.Find( nRecNo );

									serverTable.m_clientTable.OnModifyRow( sUserName, false, (long) nRecNo, srcRow, coreRow );
								}

								if( coreRow == null )
								{
									coreRow = coreTable.NewRow();

									serverTable.m_clientTable.CopyRowValues( coreRow, srcRow );
									coreTable.Rows.Add( coreRow );
								}
								else
								{
									serverTable.m_clientTable.CopyRowValues( coreRow, srcRow );
								}
								foreach( SlpDbServerTable childServerTable in serverTable.m_aChildTables )
								{
									childServerTable.DeleteChildRows( nRecNo, ref bUpdateManualPackLink );
								}

								cmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpSend, serverTable.m_clientTable.m_nTableIdx, nRecNo, nRecNo );

								aScaleCmds.Add( cmd );
							}
						}		// End for master table
					}							// End if table != images
					// A table is listed whenever it had rows, even if none was included. It then
					// still gets OnModifyEnd and UpdateChanges.
					ModifiedTables.Add( dbServerTable.m_clientTable.m_nTableIdx );
				}

				// Go thought deletions Table, and perform deletions on Server tables

				foreach( DataRow row in GetDeletionsDataTable().Rows )
				{
					serverTable = m_MasterDb.GetServerTable( GetDelTableId( row ) );
					DataTable masterTable = serverTable.GetDataTable();

					int nRecNo = GetDelRecNo( row );

					// The false flag matches the m_bIsUpdate value that RefreshBatchSummary stores
					// for deletion items, while updates pass true.
					if( batchSummary.IsIncluded( GetDelTableId( row ), nRecNo, false ) )
					{
						// Find this record in the table, and delete it
						DataRow delRow = masterTable.Rows.Find( nRecNo );
						// If the record is already gone from the master table, no row changes, but
						// the delete command below is still sent.
						if( delRow != null )
						{
							// DataRow.Delete only marks the row, or drops it if it was newly
							// added. RejectChanges in the catch block can therefore restore it.
							delRow.Delete();
							serverTable.m_clientTable.OnDeleteRow( sUserName, false, nRecNo );

							foreach( SlpDbServerTable childServerTable in serverTable.m_aChildTables )
							{
								childServerTable.DeleteChildRows( nRecNo, ref bUpdateManualPackLink );
							}
						}
						// The delete command uses the table id from the deletions row and covers
						// the single record nRecNo.
						cmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpDelete, GetDelTableId( row ), nRecNo, nRecNo );
						if ( ( ( GetDelTableId( row ) == 105 ) || ( SlpUtils.IsNzAust && GetDelTableId( row ) == 3 ) ) )
						{
							// Deleting from scale a preset Plu causes it to send the next preset Plu 
							// as soon as the preset records are re-indexed
							aScaleCmds.Add( cmd );
							cmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpSend, 1, nRecNo, nRecNo );
							aScaleCmds.Add( cmd );
						}
						else
						{
							aScaleCmds.Add( cmd );
						}

						// The Contains check keeps a table from being listed twice when several
						// deletions or updates touch it.
						if( !ModifiedTables.Contains( serverTable.m_clientTable.m_nTableIdx ) )
							ModifiedTables.Add( serverTable.m_clientTable.m_nTableIdx );
					}
				}

				// Call 'End' event on server tables, and clear modified flags
				foreach( int nTableId in ModifiedTables )
				{
					serverTable = m_MasterDb.GetServerTable( nTableId );
					serverTable.m_clientTable.OnModifyEnd( sUserName );
					serverTable.UpdateChanges( true, "", 0 );
				}
			}
			catch( Exception e )
			{
				// Rollback undoes the in-memory DataTable changes of the listed tables. It has its
				// own try block, so a rollback failure is only logged and the original exception
				// is still logged and reported.
				try
				{
					// Reject changes for all data tables
					foreach( int nTableId in ModifiedTables )
					{
						serverTable = m_MasterDb.GetServerTable( nTableId );
						serverTable.GetDataTable().RejectChanges();
					}
				}
				catch( Exception ex )
				{
					SlpApp.theApp.m_EventLog.LogException( ex );
				}

				errCode = SlpErrCode.BatchLoadError;

				SlpApp.theApp.m_EventLog.LogException( e );
			}
			return errCode;
		}

		public bool IsRecIncluded( SlpBatchSummary batchSummary, SlpDbServerTable table, int nRecNo )
		{
			// A child table's row is included or excluded according to its parent table's id,
			// looked up with the row's record number.
			if( table.IsChildTable )
				return batchSummary.IsIncluded( table.m_ParentTableId, nRecNo, true );

			return batchSummary.IsIncluded( table.m_clientTable.m_nTableIdx, nRecNo, true );
		}

		// Functions related to management of the summary
		public SlpErrCode RefreshBatchSummary()
		{
			// Rebuilds the summary from what the batch database actually holds. Each item's
			// include flag is copied from the existing summary. The new summary replaces the old
			// one only if the whole rebuild succeeds; on an exception the old summary stays and
			// InternalSoftError is returned.
			SlpErrCode errCode = SlpErrCode.OK;

			try
			{
				SlpDbServerTable serverTable;

				SlpBatchSummary batchSummary = SlpApp.theApp.theBatches.GetBatchSummary( m_BatchDef.m_nId );
				if( batchSummary == null )
					return SlpErrCode.BatchNotExist;

				// Create a new summary table
				SlpBatchSummary summary = new SlpBatchSummary();
				SlpBatchSummaryItem item;

				// Go through each data table in batch db
				foreach( SlpDbServerTable dbServerTable in m_BatchDb.m_aTables )
				{
					if( ( dbServerTable == null ) || ( dbServerTable.m_clientTable.m_nTableIdx == 0 ) )
						continue;

					DataTable batchTable = dbServerTable.GetDataTable();

					if( batchTable.Rows.Count <= 0 )
						continue;

					// Construct a summary entry for each record added or changed 
					// foreach record add it to the new summary

					foreach( DataRow row in batchTable.Rows )
					{
						item = new SlpBatchSummaryItem();
						item.m_nRecNo = (int) dbServerTable.m_clientTable.GetRecordNo( row );
						item.m_nTableId = dbServerTable.m_clientTable.m_nTableIdx;
						// Rows in data tables are always summarised as updates.
						item.m_bIsUpdate = true;
						item.m_sSummary = dbServerTable.m_clientTable.GetRowSummary( row );
						// The include setting carries over from the current summary for the same
						// table and record.
						item.m_bInclude = batchSummary.IsIncluded( dbServerTable.m_clientTable.m_nTableIdx, item.m_nRecNo, true );

						summary.AddSummaryItem( dbServerTable.m_clientTable.m_nTableIdx, item );
					}
				}

				// Go through deletions table, add deleted records to summary table
				foreach( DataRow row in GetDeletionsDataTable().Rows )
				{
					// The master table is read here only to describe the record that would be
					// deleted.
					serverTable = m_MasterDb.GetServerTable( GetDelTableId( row ) );
					DataTable masterTable = serverTable.GetDataTable();

					item = new SlpBatchSummaryItem();
					item.m_nRecNo = GetDelRecNo( row );
					item.m_nTableId = serverTable.m_clientTable.m_nTableIdx;
					item.m_bIsUpdate = false;
					item.m_bInclude = batchSummary.IsIncluded( serverTable.m_clientTable.m_nTableIdx, item.m_nRecNo, false );

					DataRow delRow = masterTable.Rows.Find( item.m_nRecNo );

					// When the record is no longer in the master table, the localized
					// LogDeleteSummary format is used with the record number as its first
					// argument.
					if( delRow != null )
						item.m_sSummary = serverTable.m_clientTable.GetRowSummary( delRow );
					else
						item.m_sSummary = string.Format( Slp.Resource.ResourceManage.GetString( "LogDeleteSummary" ), item.m_nRecNo );

					summary.AddSummaryItem( GetDelTableId( row ), item );
				}

				// After we have refreshed the summary table, replace the existing summary in the batch with the new summary
				SlpApp.theApp.theBatches.RefreshBatchSummary( m_BatchDef.m_nId, summary );
			}
			catch( Exception Ex )
			{
				errCode = SlpErrCode.InternalSoftError;

				SlpApp.theApp.m_EventLog.LogException( Ex );
			}

			return errCode;
		}

		public void OnEndBatch( string sUserName )
		{
			// Nothing happens unless the batch was marked modified. The batch definition is
			// stamped with the time, user and pending flag, the summary is rebuilt, and the batch
			// index is saved. The result of RefreshBatchSummary is not checked, so the save
			// happens even if the rebuild failed.
			if( m_bIsModified )
			{
				// Refresh the summary from the database.
				// This will remove any records that were not changed by the batch
				// This is done to make the summary correct and therefore complete

				SlpBatchDef modifyDef = SlpApp.theApp.theBatches.GetBatchDef( m_BatchDef.m_nId );
				modifyDef.m_dtDateModified = DateTime.Now;
				modifyDef.m_sModifyUser = sUserName;
				modifyDef.m_bIsPending = true;
				RefreshBatchSummary();
				SlpApp.theApp.theBatches.Save( SlpBatchIndex.IndexFileName );
			}
		}

		// Adding and removing records from the deletions table
		public SlpErrCode AddDeletion( int nTableId, int nRecNo, ref bool bNeedUpdateDeletions )
		{
			// The (table id, record number) pair is used as primary-key values for Contains and
			// Add, so the deletions table needs a two-column key. A duplicate is ignored and
			// leaves the flag unchanged. The flag is only ever set to true, so one flag can
			// collect results over many calls. An exception becomes DbUpdateError.
			SlpErrCode errCode = SlpErrCode.OK;

			try
			{
				DataTable pDelTable = GetDeletionsDataTable();

				object[] keyRow = { nTableId, nRecNo };

				// Add to deletions table if it is not there already
				if( !pDelTable.Rows.Contains( keyRow ) )
				{
					// Rows.Add fills columns in order: table id first, then record number.
					pDelTable.Rows.Add( keyRow );
					bNeedUpdateDeletions = true;
				}
			}
			catch( Exception Ex )
			{
				SlpApp.theApp.m_EventLog.LogException( Ex );
				errCode = SlpErrCode.DbUpdateError;
			}

			return errCode;
		}

		public SlpErrCode AddDeletion( int nTableId, string sKeyValue, ref bool bNeedUpdateDeletions )
		{
			// Same as the integer overload, except that a string key value goes in the
			// record-number position of the key.
			SlpErrCode errCode = SlpErrCode.OK;

			try
			{
				DataTable pDelTable = GetDeletionsDataTable();

				object[] keyRow = { nTableId, sKeyValue };

				// Add to deletions table if it is not there already
				if( !pDelTable.Rows.Contains( keyRow ) )
				{
					pDelTable.Rows.Add( keyRow );
					bNeedUpdateDeletions = true;
				}
			}
			catch( Exception Ex )
			{
				SlpApp.theApp.m_EventLog.LogException( Ex );
				errCode = SlpErrCode.DbUpdateError;
			}

			return errCode;
		}

		public SlpErrCode RemoveDeletion( int nTableId, int nRecNo, ref bool bNeedUpdateDeletions )
		{
			// Only marks the matching deletion row as deleted. A missing key is a no-op that
			// leaves the flag unchanged. Any exception is logged and returned as DbUpdateError.
			SlpErrCode errCode = SlpErrCode.OK;

			try
			{
				// Look up table and find server table
				DataTable pDelTable = GetDeletionsDataTable();

				object[] keyRow = { nTableId, nRecNo };

				// Remove from deletions table if it is not there already
				DataRow delRec = pDelTable.Rows.Find( keyRow );
				if( delRec != null )
				{
					delRec.Delete();
					bNeedUpdateDeletions = true;
				}
			}
			catch( Exception Ex )
			{
				SlpApp.theApp.m_EventLog.LogException( Ex );
				errCode = SlpErrCode.DbUpdateError;
			}

			return errCode;
		}

		public SlpErrCode RemoveDeletion( int nTableId, string sKeyValue, ref bool bNeedUpdateDeletions )
		{
			// String-key counterpart of the integer RemoveDeletion, with the same no-op and flag
			// rules.
			SlpErrCode errCode = SlpErrCode.OK;

			try
			{
				// Look up table and find server table
				DataTable pDelTable = GetDeletionsDataTable();

				object[] keyRow = { nTableId, sKeyValue };

				// Remove from deletions table if it is not there already
				DataRow delRec = pDelTable.Rows.Find( keyRow );
				if( delRec != null )
				{
					delRec.Delete();
					bNeedUpdateDeletions = true;
				}
			}
			catch( Exception Ex )
			{
				SlpApp.theApp.m_EventLog.LogException( Ex );
				errCode = SlpErrCode.DbUpdateError;
			}

			return errCode;
		}

		public SlpErrCode RemoveDeletions( int nTableId, ref DataTable dataTable )
		{
			// Marks deleted every row of dataTable whose record number appears in this batch's
			// deletions for nTableId. The lookup uses Rows.Find with a single int, so dataTable
			// needs a one-column record-number primary key. Deletions for records absent from
			// dataTable are skipped.
			SlpErrCode errCode = SlpErrCode.OK;

			try
			{
				foreach( DataRow row in GetDeletionsDataTable().Rows )
				{
					if( GetDelTableId( row ) == nTableId )
					{
						DataRow recRow = dataTable.Rows.Find( GetDelRecNo( row ) );
						if( recRow != null )
							recRow.Delete();
					}
				}
			}
			catch( Exception Ex )
			{
				SlpApp.theApp.m_EventLog.LogException( Ex );
				errCode = SlpErrCode.DbUpdateError;
			}

			return errCode;
		}
	}
}

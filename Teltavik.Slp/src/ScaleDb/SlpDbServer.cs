/*
 * Exposes the server's database operations to remote clients: attaching a database to a session,
 * reading, writing and deleting table rows, batch mode, backup and restore, the production and
 * sales-transaction stores, customer logs and file exports. The usual path for a table call is:
 * validate the session, resolve its database, batch and user through StartDbOp or one of its two
 * siblings, take the server table from the batch's database when a batch is active or from the
 * live one otherwise, delegate to that table, and log any exception as InternalSoftError. Shared
 * state is reached through theApp, and calls serialise by locking theApp.theDbs, theSTranDbs,
 * theProdDbs or theBatches, depending on the store they touch. Production and transaction stores
 * are found by the configured id of the session's database and held with the matching
 * AddRefFor...DbId call while in use. A session must first attach a database through OpenDb, since
 * StartDbOp returns BadSessionId for a session without one.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.ScaleDb
{
    /// <summary>
    /// Derives from MarshalByRefObject, so clients outside this application domain call it through
    /// a proxy and every call executes here against the state reached through theApp. The instance
    /// keeps nothing of its own apart from the SlpDbEvent subscriber list.
    /// </summary>
    public class SlpDbServer : MarshalByRefObject
    {

        #region interface

        /// <summary>
        /// Nothing to initialise: sessions, databases, batches and settings are all reached through
        /// theApp, so the instance only routes calls.
        /// </summary>
        public SlpDbServer()
        {
        }

        /// <summary>
        /// Returning null from InitializeLifetimeService gives the remoted object an unlimited
        /// lease, so client proxies are not disconnected after the default idle period.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Raises the schedule setup event only for a session that passes CheckSessionId. Any other
        /// session id makes the call return silently, and because the method is void the caller
        /// gets no error. SetBatchInfo calls it after changing a batch definition.
        /// </summary>
        public void OnModifiedSchedules(int nSessionId)
        {
            if (theApp.CheckSessionId(nSessionId) != SlpErrCode.OK)
                return;

            theApp.FireScheduleSetupEvent();
        }


        #endregion

        #region Events

        //----------------------------------------------------------------------------
        //
        // Events: Events that the server propogates to all clients
        //
        //----------------------------------------------------------------------------
        public delegate void SlpDbEventHandler(int nSessionId, SlpDbEventId nEventId, int nTableId);
        /// <summary>
        /// Raised only from NotifyUpdateEvent, which passes through the session id, event id and
        /// table id it was given; handlers run synchronously on the calling thread.
        /// </summary>
        public event SlpDbEventHandler SlpDbEvent;

        #endregion

        #region Db Operations

        //----------------------------------------------------------------------------
        //
        // Db Operations:
        //      OpenDb  - open a specified database for the client
        //      CloseDb - close the currently open database for the client
        //
        //----------------------------------------------------------------------------
        public SlpErrCode OpenDb(int nSessionId)
        {
            // Single-database variant. If a database is already loaded at index 0 of theDbs, the
            // session is joined to it. Otherwise the setup's single-file definition is loaded, its
            // tables are registered, and it is opened and attached. A failing session check is
            // returned before any lock is taken.
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            // This overload works only in single-database mode; department mode must use the
            // overload that takes a database id.
            if (theApp.theSetup.m_dbSettings.m_nMode != SlpDbMode.slpDbModeSingleDb)
                return SlpErrCode.OpNotOkInThisDbMode;

            // The existence check, the load and the attach all run under the theDbs lock, so two
            // sessions opening at the same moment cannot both see an empty list and each load a
            // copy. Early returns inside the try still release the lock.
            lock (theApp.theDbs)
            {
                try
                {
                    // A session holds at most one database. A second open is refused with
                    // AnotherDbIsOpen instead of replacing the first, so the client must call
                    // CloseDb before opening another.
                    if (theApp.GetDb(nSessionId) != null)
                        return SlpErrCode.AnotherDbIsOpen;

                    // Reusing the entry at index 0 means all sessions in single-database mode
                    // share one loaded database object and its in-memory tables.
                    if (theApp.theDbs.Count > 0 && theApp.theDbs[0] != null)
                    {
                        nErrCode = theApp.AddDbToSession(nSessionId, 0);
                    }
                    else
                    {
                        SlpDbDef theDb = theApp.theSetup.m_dbSettings.GetSingleFileDbDef();

                        if (theDb != null)
                        {
                            SlpAppDb appDb = new SlpAppDb(theDb);

                            // Tables are registered on the new database before Open is called; all
                            // three OpenDb overloads keep this order.
                            appDb.AddTables();

                            nErrCode = appDb.Open();

                            // The database is attached to the session only after Open reports OK.
                            // On failure the new object is not attached, and the session stays
                            // without a database, so a later call can try again.
                            if (nErrCode == SlpErrCode.OK)
                                nErrCode = theApp.AddDbToSession(nSessionId, appDb);
                        }
                        else
                        {
                            // When the setup has no single-file definition there is nothing to
                            // load, and this is reported as DbOpenError.
                            nErrCode = SlpErrCode.DbOpenError;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A code already set to something other than OK before the exception is kept.
                    // Only when the failure happened while the code was still OK does it become
                    // InternalSoftError. The exception is logged in both cases.
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = SlpErrCode.InternalSoftError;

                    theApp.m_EventLog.LogException(e);
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Single-database variant that targets a file named by the client. A database already
        /// loaded from that file is shared; otherwise a new Jet database object is built for the
        /// name, opened and attached.
        /// </summary>
        public SlpErrCode OpenDb(int nSessionId, string sFileName)
        {
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            if (theApp.theSetup.m_dbSettings.m_nMode != SlpDbMode.slpDbModeSingleDb)
                return SlpErrCode.OpNotOkInThisDbMode;

            lock (theApp.theDbs)
            {
                try
                {
                    if (theApp.GetDb(nSessionId) != null)
                        return SlpErrCode.AnotherDbIsOpen;

                    // GetDbIdx gives a non-negative index when a database with this file name is
                    // already in theDbs; a negative result means it has to be loaded here.
                    int nDbIdx = theApp.GetDbIdx(sFileName);
                    if (nDbIdx >= 0)
                    {
                        nErrCode = theApp.AddDbToSession(nSessionId, nDbIdx);
                    }
                    else
                    {
                        // The ad-hoc definition uses id -1 and the Jet engine instead of an entry
                        // from the setup, so the client's file name is what identifies this
                        // database.
                        SlpAppDb appDb = new SlpAppDb(new SlpDbDef() { m_nDbEngine = SlpDbEngine.Jet, m_nId = -1, m_sDbName = sFileName });

                        appDb.AddTables();

                        nErrCode = appDb.Open();

                        if (nErrCode == SlpErrCode.OK)
                            nErrCode = theApp.AddDbToSession(nSessionId, appDb);
                    }
                }
                catch (Exception e)
                {
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = SlpErrCode.InternalSoftError;

                    theApp.m_EventLog.LogException(e);
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Department-mode variant. The session is joined to the loaded database with this id, or
        /// the setup's definition for the id is loaded, opened and attached. An id with no
        /// definition yields DbOpenError.
        /// </summary>
        public SlpErrCode OpenDb(int nSessionId, int nDbId)
        {
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            if (theApp.theSetup.m_dbSettings.m_nMode != SlpDbMode.slpDbModeDepartment)
                return SlpErrCode.OpNotOkInThisDbMode;

            lock (theApp.theDbs)
            {
                try
                {
                    if (theApp.GetDb(nSessionId) != null)
                        return SlpErrCode.AnotherDbIsOpen;

                    // Lookup by configured id; a negative index means no database with that id is
                    // loaded yet.
                    int nDbIdx = theApp.GetDbIdx(nDbId);
                    if (nDbIdx >= 0)
                    {
                        nErrCode = theApp.AddDbToSession(nSessionId, nDbIdx);
                    }
                    else
                    {
                        SlpDbDef theDb = theApp.theSetup.m_dbSettings.GetDbDef(nDbId);

                        if (theDb != null)
                        {
                            SlpAppDb appDb = new SlpAppDb(theDb);

                            appDb.AddTables();

                            nErrCode = appDb.Open();

                            if (nErrCode == SlpErrCode.OK)
                                nErrCode = theApp.AddDbToSession(nSessionId, appDb);
                        }
                        else
                        {
                            nErrCode = SlpErrCode.DbOpenError;
                        }
                    }
                }
                catch (Exception e)
                {
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = SlpErrCode.InternalSoftError;

                    theApp.m_EventLog.LogException(e);
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// No session check is made here. Whatever RemoveDbFromSession reports for the id is
        /// returned, and the removal runs under the theDbs lock so it cannot interleave with an
        /// OpenDb.
        /// </summary>
        public SlpErrCode CloseDb(int nSessionId)
        {
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                nErrCode = theApp.RemoveDbFromSession(nSessionId);
            }

            return nErrCode;
        }

        /// <summary>
        /// No session check is made, so any caller can raise SlpDbEvent for any session id. The
        /// result is OK whether or not handlers are attached. An exception thrown by a handler is
        /// not caught here and reaches the caller.
        /// </summary>
        public SlpErrCode NotifyUpdateEvent(int nSessionId, SlpDbEventId nEventId, int nTableId)
        {
            if (SlpDbEvent != null)
            {
                SlpDbEvent(nSessionId, nEventId, nTableId);
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Returns a full copy of the session's dataset with the PLU rows the user may not see
        /// removed. The call is refused with OpNotOkInBatchMode while the session has a batch open.
        /// </summary>
        public SlpErrCode GetDataSet(int nSessionId, out DataSet dataSet)
        {
            dataSet = null;

            try
            {
                SlpDb theDb;
                SlpBatch theBatch;
                SlpUser theUser;

                SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                if (nErrCode != SlpErrCode.OK)
                    return nErrCode;

                if (theBatch != null)
                    return SlpErrCode.OpNotOkInBatchMode;

                lock (theApp.theDbs)
                {
                    // DataSet.Copy duplicates both schema and rows, so the client receives a
                    // snapshot. The lock covers only the copy, and the filtering that follows
                    // works on the snapshot without holding the lock.
                    dataSet = theDb.m_dataSet.Copy();
                }

                // Filtering is applied to the copy, found by the server table's name, so the
                // shared dataset keeps every row. Only the PLU table is filtered; the other tables
                // in the copy are returned as they are.
                SlpDbServerTable theTable = theDb.GetServerTable((int)SlpInternalDataTableId.PLU);
                // get the actual datatable for PLU
                DataTable dt = dataSet.Tables[theTable.m_sName];
                theTable.m_clientTable.RemoveExcludedRows(dt, theUser);
            }
            catch (System.Exception e)
            {
                theApp.m_EventLog.LogException(e);

                return SlpErrCode.InternalSoftError;
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Returns only the structure of the session's dataset: DataSet.Clone copies tables,
        /// columns and constraints but no rows. It calls GetDb directly instead of StartDbOp, so
        /// the user and batch are not looked up and no lock is taken. A session without a database
        /// gets BadSessionId.
        /// </summary>
        public SlpErrCode GetEmptyDataSet(int nSessionId, out DataSet dataSet)
        {
            dataSet = null;

            try
            {
                SlpDb theDb;

                theDb = theApp.GetDb(nSessionId);

                if (theDb == null)
                    return SlpErrCode.BadSessionId;

                dataSet = theDb.m_dataSet.Clone();
            }
            catch (System.Exception e)
            {
                theApp.m_EventLog.LogException(e);

                return SlpErrCode.InternalSoftError;
            }

            return SlpErrCode.OK;
        }
        
        /// <summary>
        /// Shared first step for table operations on the session's main database. It fills all
        /// three out parameters and fails only when the session has no database, returning
        /// BadSessionId. The batch is null outside batch mode. A session with no user still gets
        /// OK, with user left null for the caller.
        /// </summary>
        private SlpErrCode StartDbOp(int nSessionId, out SlpDb db, out SlpBatch batch, out SlpUser user)
        {
            // All three out parameters are assigned before the first possible return, as C#
            // requires; batch and db are set by the next two lines.
            user = null;

            batch = theApp.GetBatch(nSessionId);
            db = theApp.GetDb(nSessionId);

            if (db == null)
                return SlpErrCode.BadSessionId;

            user = theApp.GetUser(nSessionId);

            if (user == null)
                return SlpErrCode.OK;

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Same steps as StartDbOp, but resolves the session's sales-transaction database through
        /// GetSTranDb; the DeleteSTran overloads use it.
        /// </summary>
        private SlpErrCode StartSTranDbOp(int nSessionId, out SlpSTranDb db, out SlpBatch batch, out SlpUser user)
        {
            user = null;

            batch = theApp.GetBatch(nSessionId);
            db = theApp.GetSTranDb(nSessionId);

            if (db == null)
                return SlpErrCode.BadSessionId;

            user = theApp.GetUser(nSessionId);

            if (user == null)
                return SlpErrCode.OK;

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Same steps as StartDbOp for the session's production database through GetProdDb;
        /// DeleteProd uses it.
        /// </summary>
        private SlpErrCode StartProdDbOp(int nSessionId, out SlpProdDb db, out SlpBatch batch, out SlpUser user)
        {
            user = null;

            batch = theApp.GetBatch(nSessionId);
            db = theApp.GetProdDb(nSessionId);

            if (db == null)
                return SlpErrCode.BadSessionId;

            user = theApp.GetUser(nSessionId);

            if (user == null)
                return SlpErrCode.OK;

            return SlpErrCode.OK;
        }

        #endregion

        #region Data Interface

        //----------------------------------------------------------------------------
        //
        // Data Interface: interface methods only fully implemented in DataInterface
        //
        //----------------------------------------------------------------------------
        public SlpErrCode GetTables(int nSessionId, out ArrayList aTables)
        {
            // Lists the client-side table descriptors of the session's database in m_aTables
            // order. A null slot in m_aTables becomes a null entry instead of being skipped, so
            // each descriptor keeps the index of its table. No lock is taken.
            aTables = null;

            try
            {
                SlpDb theDb;
                SlpBatch theBatch;
                SlpUser theUser;

                SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                if (nErrCode != SlpErrCode.OK)
                    return nErrCode;

                aTables = new ArrayList();

                foreach (SlpDbServerTable theTable in theDb.m_aTables)
                {
                    if (theTable != null)
                        aTables.Add(theTable.m_clientTable);
                    else
                        aTables.Add(null);
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);

                return SlpErrCode.InternalSoftError;
            }

            return SlpErrCode.OK;
        }

        //----------------------------------------------------------------------------
        //
        // Retrieve data
        //
        //----------------------------------------------------------------------------
        public SlpErrCode Get(int nSessionId, SlpDataTableId nTableId, out DataTable newDataTable)
        {
            // Returns a whole table, filtered to the rows the user may see. The table is taken
            // from the live database even in batch mode; the batch is passed to the server table's
            // Get, which decides what to return for it.
            newDataTable = null;

            lock(theApp.theDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);
        
                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    // The client's table id is cast to an index into the database's server tables;
                    // an id with no table yields InvalidTableName.
                    SlpDbServerTable theTable = theDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    // An error from the server table is passed back unchanged, and the filtering
                    // step is then skipped.
                    nErrCode = theTable.Get(theBatch, out newDataTable);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    // Per-user row filtering runs on the table that Get produced, still under the
                    // theDbs lock.
                    theTable.m_clientTable.RemoveExcludedRows(newDataTable, theUser);
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Same as the whole-table Get, but limited to the record numbers from nStartRecNo to
        /// nEndRecNo as the server table reads them, and then filtered for the user.
        /// </summary>
        public SlpErrCode Get(int nSessionId,
                           SlpDataTableId nTableId,
                           long nStartRecNo,
                           long nEndRecNo,
                           out DataTable newDataTable)
        {
            newDataTable = null;

            lock (theApp.theDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable = theDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    nErrCode = theTable.Get(nStartRecNo, nEndRecNo, theBatch, out newDataTable);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    theTable.m_clientTable.RemoveExcludedRows(newDataTable, theUser);
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Range variant whose bounds are code strings instead of record numbers; the bounds are
        /// passed to the server table as given.
        /// </summary>
        public SlpErrCode Get(int nSessionId,
                           SlpDataTableId nTableId,
                           string sStartCode,
                           string sEndCode,
                           out DataTable newDataTable)
        {
            newDataTable = null;

            lock (theApp.theDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable = theDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    nErrCode = theTable.Get(sStartCode, sEndCode, theBatch, out newDataTable);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    theTable.m_clientTable.RemoveExcludedRows(newDataTable, theUser);
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }


        /// <summary>
        /// Range variant whose bounds are lists of key values, passed to the server table
        /// unchanged.
        /// </summary>
        public SlpErrCode Get(int nSessionId,
                           SlpDataTableId nTableId,
                           ArrayList aStartKeyValues, 
                           ArrayList aEndKeyValues,
                           out DataTable newDataTable)
        {
            newDataTable = null;

            lock (theApp.theDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable = theDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    nErrCode = theTable.Get(aStartKeyValues, aEndKeyValues, theBatch, out newDataTable);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    theTable.m_clientTable.RemoveExcludedRows(newDataTable, theUser);
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Returns the child rows of one record. Unlike the Get overloads, the result is not passed
        /// through RemoveExcludedRows, so no per-user row filtering happens here.
        /// </summary>
        public SlpErrCode GetChildRows(int nSessionId,
                           SlpDataTableId nTableId,
                           long nRecNo,
                           out DataTable newDataTable)
        {
            newDataTable = null;

            lock (theApp.theDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable = theDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    nErrCode = theTable.GetChildRows(nRecNo, theBatch, out newDataTable);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        //----------------------------------------------------------------------------
        //
        // Update data
        //
        //----------------------------------------------------------------------------
        public SlpErrCode Put(int nSessionId, SlpDataTableId nTableId, DataTable updates)
        {
            // Applies a client DataTable of changes to one table, recorded under the user's name.
            // In batch mode the table comes from the batch's own database, so the changes land in
            // the batch and not in the live data. The whole call runs under the theDbs lock.
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    // Every write and delete method below repeats this batch-or-live choice. The
                    // read methods instead always use the live table and pass the batch along.
                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    // Writing needs a user: theUser.m_sName is read here, and a session without a
                    // user throws at this point, which the catch reports as InternalSoftError.
                    nErrCode = theTable.Put(theUser.m_sName, theBatch, updates);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    // The exception sets the code here instead of returning, so the single return
                    // after the lock reports it.
                    nErrCode = SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Writes changes into the sales-transaction database that shares the configured id of the
        /// session's main database; it is reached by that id and not through the session. The
        /// reference from AddRefForSTranDbId is released after the write, and a failed AddRef is
        /// reported as DbOpenError.
        /// </summary>
        public SlpErrCode PutTrans(int nSessionId, SlpDataTableId nTableId, DataTable updates)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            // Serialised on theSTranDbs instead of theDbs because the target is the transaction
            // store; the session's main database is read only for its id.
            lock (theApp.theSTranDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    // Every AddRefForSTranDbId call in this file passes "", 0 and false in the
                    // same way.
                    if (theApp.AddRefForSTranDbId(theDb.m_dbDef.m_nId, "", 0, false))
                    {

                        SlpDbServerTable theTable = theApp.GetSTranDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        // The session's batch is passed to the transaction table's Put, although
                        // the table itself does not come from the batch database.
                        nErrCode = theTable.Put(theUser.m_sName, theBatch, updates);

                        theApp.RemoveRefForSTranDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        nErrCode = SlpErrCode.DbOpenError;
                    }
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    nErrCode = SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Put variant that also gives the server table a secondary index name and record number
        /// and a third record name and number. Batch selection and locking match the plain Put.
        /// </summary>
        public SlpErrCode Put(int nSessionId, 
                            SlpDataTableId nTableId, 
                            DataTable updates, 
                            string sSecIndexName, 
                            long nSecRecNo,
                            string sThirdRecName,
                            long nThirdRecNo)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock(theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    nErrCode = theTable.Put(theUser.m_sName, theBatch, updates, sSecIndexName, nSecRecNo, sThirdRecName, nThirdRecNo);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    // In this overload an exception returns InternalSoftError directly from the
                    // catch.
                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Put variant that names a secondary index for the server table; everything else follows
        /// the plain Put.
        /// </summary>
        public SlpErrCode Put(int nSessionId,
                            SlpDataTableId nTableId,
                            DataTable updates,
                            string sSecIndexName)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    nErrCode = theTable.Put(theUser.m_sName, theBatch, updates, sSecIndexName);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Put variant that passes bIsMultiKey to the server table; batch selection and locking
        /// match the plain Put.
        /// </summary>
        public SlpErrCode Put(int nSessionId,
                            SlpDataTableId nTableId,
                            DataTable updates,
                            bool bIsMultiKey)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    nErrCode = theTable.Put(theUser.m_sName, theBatch, updates, bIsMultiKey);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Writes child rows under the parent record nRecNo. The batch or live table is chosen the
        /// same way as in Put, and the result code of the server table is returned.
        /// </summary>
        public SlpErrCode PutChildRows(int nSessionId, SlpDataTableId nTableId, long nRecNo, DataTable updates)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    nErrCode = theTable.PutChildRows(theUser.m_sName, theBatch, nRecNo, updates);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    nErrCode = SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        //----------------------------------------------------------------------------
        //
        // Delete data
        //
        //----------------------------------------------------------------------------
        public SlpErrCode Delete(int nSessionId, SlpDataTableId nTableId, long nStartRecNo, long nEndRecNo)
        {
            // Deletes records nStartRecNo to nEndRecNo, but only the parts the user may touch. The
            // range is narrowed to permitted stretches, and each stretch is deleted in turn.
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    // The requested upper bound is saved because GetNextPermittedRecRange can
                    // lower nEndRecNo to the end of one permitted stretch, and each later search
                    // has to run up to the requested limit again.
                    long nSaveEndRecNo = nEndRecNo;

                    // delete selected records in several operations if necessary
                    theTable.m_clientTable.GetNextPermittedRecRange(theUser, ref nStartRecNo, ref nEndRecNo);

                    // The loop ends when narrowing leaves start above end. For a request of 1 to
                    // 30, if the first narrowing gives 1 to 10, those records are deleted, and the
                    // next search starts at 11 with the end reset to 30. nErrCode keeps only the
                    // last deletion's result. If the first narrowing already leaves start above
                    // end, nothing is deleted and the OK from StartDbOp is returned.
                    while (nStartRecNo <= nEndRecNo)
                    {
                        nErrCode = theTable.Delete(theUser.m_sName, theBatch, nStartRecNo, nEndRecNo);
                        nStartRecNo = nEndRecNo + 1;
                        nEndRecNo = nSaveEndRecNo;
                        theTable.m_clientTable.GetNextPermittedRecRange(theUser, ref nStartRecNo, ref nEndRecNo);
                    }
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    nErrCode = SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Deletes the record whose key matches sKeyValue. No range narrowing is done here; the
        /// server table receives the user name with the key.
        /// </summary>
        public SlpErrCode Delete(int nSessionId, SlpDataTableId nTableId, string sKeyValue)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    nErrCode = theTable.Delete(theUser.m_sName, theBatch, sKeyValue);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    nErrCode = SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Deletes by a composite key: aKeyFieldIds names the key fields and aKeyValues holds their
        /// values, and both are passed through unchanged.
        /// </summary>
        public SlpErrCode Delete(int nSessionId, SlpDataTableId nTableId, ArrayList aKeyFieldIds, ArrayList aKeyValues)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    nErrCode = theTable.Delete(theUser.m_sName, theBatch, aKeyFieldIds, aKeyValues);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Clears the whole table, or the batch's copy of it in batch mode, recorded under the
        /// user's name.
        /// </summary>
        public SlpErrCode DeleteAll(int nSessionId, SlpDataTableId nTableId)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    nErrCode = theTable.DeleteAll(theUser.m_sName, theBatch);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    nErrCode = SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Range delete in the session's sales-transaction database, reached through StartSTranDbOp
        /// under the theSTranDbs lock. The range goes to the server table as given, without the
        /// permitted-range loop that Delete uses.
        /// </summary>
        public SlpErrCode DeleteSTran(int nSessionId, SlpSTranTableId nTableId, long nStartRecNo, long nEndRecNo)
        {
            SlpSTranDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theSTranDbs)
            {
                try
                {
                    nErrCode = StartSTranDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    nErrCode = theTable.Delete(theUser.m_sName, theBatch, nStartRecNo, nEndRecNo);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    nErrCode = SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;

        }

        /// <summary>
        /// Range delete in the session's production database through StartProdDbOp under the
        /// theProdDbs lock, also without per-user range narrowing.
        /// </summary>
        public SlpErrCode DeleteProd(int nSessionId, SlpProdTableId nTableId, long nStartRecNo, long nEndRecNo)
        {
            SlpProdDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theProdDbs)
            {
                try
                {
                    nErrCode = StartProdDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    nErrCode = theTable.Delete(theUser.m_sName, theBatch, nStartRecNo, nEndRecNo);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    nErrCode = SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;

        }

        /// <summary>
        /// Range delete that also passes a selection record number and name to each server-table
        /// call. The range is split into permitted stretches the same way as in the first Delete
        /// overload.
        /// </summary>
        public SlpErrCode Delete(int nSessionId, 
                           SlpDataTableId nTableId, 
                           long nStartRecNo, 
                           long nEndRecNo,
                           long nSelRecNo, 
                           String sSelName)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    long nSaveEndRecNo = nEndRecNo;

                    // delete selected records in several operations if necessary
                    theTable.m_clientTable.GetNextPermittedRecRange(theUser, ref nStartRecNo, ref nEndRecNo);

                    while (nStartRecNo <= nEndRecNo)
                    {
                        nErrCode = theTable.Delete(theUser.m_sName, 
                                                   theBatch, 
                                                   nStartRecNo, 
                                                   nEndRecNo,  
                                                   nSelRecNo,
                                                   sSelName);
                        nStartRecNo = nEndRecNo + 1;
                        nEndRecNo = nSaveEndRecNo;
                        theTable.m_clientTable.GetNextPermittedRecRange(theUser, ref nStartRecNo, ref nEndRecNo);
                    }
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    nErrCode = SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Deletes one record together with a secondary and a third record, each given by name and
        /// number, matching the parameters of the corresponding Put overload.
        /// </summary>
        public SlpErrCode Delete(int nSessionId,
                            SlpDataTableId nTableId,
                            long nRecNo,
                            string sSecName,
                            long nSecNo,
                            string sThirdName,
                            long nThirdNo)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    nErrCode = theTable.Delete(theUser.m_sName, theBatch, nRecNo, sSecName, nSecNo, sThirdName, nThirdNo);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Deletes the main-database rows that meet the conditions in _aDeleteCondition, through
        /// the server table's DeleteSTran routine on the batch or live table.
        /// </summary>
        public SlpErrCode Delete(int nSessionId, SlpDataTableId nTableId, ArrayList _aDeleteCondition)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    nErrCode = theTable.DeleteSTran(theUser.m_sName, theBatch, _aDeleteCondition);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Condition-based delete on the session's sales-transaction database, reached through
        /// StartSTranDbOp under the theSTranDbs lock.
        /// </summary>
        public SlpErrCode DeleteSTran(int nSessionId, SlpSTranTableId nTableId, ArrayList _aDeleteCondition)
        {
            SlpSTranDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode;

            lock (theApp.theSTranDbs)
            {
                try
                {
                    nErrCode = StartSTranDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    nErrCode = theTable.DeleteSTran(theUser.m_sName, theBatch, _aDeleteCondition);
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Builds a sorted summary of the PLU records the user may see. Outside batch mode the live
        /// DataTable is read directly, not copied, and the whole scan stays under the theDbs lock;
        /// in batch mode the batch-aware Get supplies the rows.
        /// </summary>
        public SlpErrCode GetPluSummary(int nSessionId, out ArrayList aPluSummary)
        {
            aPluSummary = new ArrayList();
            int nCategoryNo = 0;


            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;

            lock (theApp.theDbs)
            {
                try
                {
                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    DataTable dtPluData;

                    SlpDbServerTable theTable = theDb.GetServerTable((int)SlpInternalDataTableId.PLU);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    if (theBatch == null)
                    {
                        dtPluData = theTable.GetDataTable();
                    }
                    else
                    {
                        nErrCode = theTable.Get(theBatch, out dtPluData);

                        if (nErrCode != SlpErrCode.OK)
                            return nErrCode;
                    }

                    // Deleted rows are skipped first because reading a field of a row in the
                    // Deleted state throws in ADO.NET.
                    foreach (DataRow theRow in dtPluData.Rows)
                    {
                        if (theRow.RowState == DataRowState.Deleted)
                            continue;

                        // The category is read for each row so that the profile check can filter
                        // by both record number and category.
                        nCategoryNo = theTable.m_clientTable.GetNumericValue(theRow, SlpFieldID.CATEGORY_NO);

                        if (!theUser.IsPermittedByProfile(theTable.m_clientTable.GetRecordNo(theRow), nCategoryNo))
                            continue;

                        PluSummary pluSummary = new PluSummary(theRow, theTable.m_clientTable);

                        aPluSummary.Add(pluSummary);
                    }

                    // Sorting happens after filtering, so the comparer sees only permitted
                    // entries.
                    PluSummaryComparer psComparer = new PluSummaryComparer();

                    aPluSummary.Sort(psComparer);
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Item version of GetPluSummary, built from the ITEM table and sorted with its own
        /// comparer. nCategoryNo is not updated inside this loop, so the profile check receives 0
        /// for every row.
        /// </summary>
        public SlpErrCode GetIzItemSummary(int nSessionId, out ArrayList aIzItemSummary)
        {
            aIzItemSummary = new ArrayList();

            int nCategoryNo = 0;


            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;

            lock (theApp.theDbs)
            {
                try
                {
                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    DataTable dtItemData;

                    SlpDbServerTable theTable = theDb.GetServerTable((int)SlpInternalDataTableId.ITEM);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    if (theBatch == null)
                    {
                        dtItemData = theTable.GetDataTable();
                    }
                    else
                    {
                        nErrCode = theTable.Get(theBatch, out dtItemData);

                        if (nErrCode != SlpErrCode.OK)
                            return nErrCode;
                    }

                    foreach (DataRow theRow in dtItemData.Rows)
                    {
                        if (theRow.RowState == DataRowState.Deleted)
                            continue;

                        if (!theUser.IsPermittedByProfileItem(theTable.m_clientTable.GetRecordNo(theRow), nCategoryNo))
                            continue;

                        IzItemSummary izItemSummary = new IzItemSummary(theRow, theTable.m_clientTable);

                        aIzItemSummary.Add(izItemSummary);
                    }

                    IzItemSummaryComparer isComparer = new IzItemSummaryComparer();

                    aIzItemSummary.Sort(isComparer);
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Returns the records of a main-database table as a list limited to the fields in
        /// aRecordFieldIds. The user and batch are passed to the server table's GetAllRecords,
        /// whose code is returned.
        /// </summary>
        public SlpErrCode GetAllRecords(int nSessionId, SlpDataTableId nTableId, ArrayList aRecordFieldIds, out ArrayList aRecords)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            aRecords = null;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable = theDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    nErrCode = theTable.GetAllRecords(theUser, theBatch, aRecordFieldIds, out aRecords);
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        //----------------------------------------------------------------------------
        //
        // SubmitRecordUpdates operations
        //
        //----------------------------------------------------------------------------
        public SlpErrCode SubmitRecordUpdates(int nSessionId,
                                              SlpDataTableId nTableId,
                                              ArrayList aRecordFieldIds,
                                              ArrayList aRecords,
                                              ArrayList aPriceZones,
                                              ArrayList aPriceZoneFlags,
                                              ArrayList aPriceMasters,
                                              ArrayList aOps,
                                              out ArrayList aModifiedRecords,
                                              out ArrayList aDeletedRecords,
                                              out int nModifiedRecCount,
                                              out int nDeletedRecCount)
        {
            // Applies a set of record changes from the client and returns the records that were
            // modified and deleted. There are three paths: price-zone updates when aPriceZones is
            // given for the PLU table, price-master updates when aPriceMasters is given for the
            // PLU table, and plain record updates in every other case.
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            aModifiedRecords = null;
            aDeletedRecords = null;
            nModifiedRecCount = 0;
            nDeletedRecCount = 0;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable;

                    if (theBatch == null)
                        theTable = theDb.GetServerTable((int)nTableId);
                    else
                        theTable = theBatch.m_BatchDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    // Zones take priority when both aPriceZones and aPriceMasters are given,
                    // because the first matching branch runs. For any table other than PLU, both
                    // lists are ignored.
                    if (aPriceZones != null && nTableId == SlpDataTableId.PLU)
                    {
                        nErrCode = theTable.ProcessZoneRecordUpdates(theUser.m_sName,
                                                                   theBatch,
                                                                   aRecordFieldIds,
                                                                   aRecords,
                                                                   aPriceZones,
                                                                   aPriceZoneFlags,
                                                                   aOps,
                                                                   out aModifiedRecords,
                                                                   out aDeletedRecords);
                    }
                    else if (aPriceMasters != null && nTableId == SlpDataTableId.PLU)
                    {
                        // Only the price-master path fills in the modified and deleted counts; on
                        // the other two paths both counts stay at the 0 set above.
                        nErrCode = theTable.ProcessPriceMasterRecordUpdates(theUser.m_sName,
                                                                   theBatch,
                                                                   aRecordFieldIds,
                                                                   aRecords,
                                                                   aPriceMasters,
                                                                   aOps,
                                                                   out aModifiedRecords,
                                                                   out aDeletedRecords,
                                                                   out nModifiedRecCount,
                                                                   out nDeletedRecCount);
                    }
                    else
                    {
                        // The plain path handles every non-PLU table, and PLU when neither zone
                        // nor master lists are given.
                        nErrCode = theTable.ProcessRecordUpdates(theUser.m_sName,
                                                             theBatch,
                                                             aRecordFieldIds,
                                                             aRecords,
                                                             aOps,
                                                             out aModifiedRecords,
                                                             out aDeletedRecords);
                    }
                }

                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Adds records to a production table. The session's main database is taken through
        /// StartDbOp, but the target is the production database with the same configured id, held
        /// with AddRefForProdDbId during the call. No batch is passed, so batch mode does not
        /// redirect these writes.
        /// </summary>
        public SlpErrCode SubmitRecordAddsIzProd(int nSessionId,
                                                 SlpProdTableId nTableId,
                                                 ArrayList aRecordFieldIds,
                                                 ArrayList aRecords,
                                                 ArrayList aOps,
                                                 out ArrayList aModifiedRecords,
                                                 out ArrayList aDeletedRecords)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            aModifiedRecords = null;
            aDeletedRecords = null;

            // Locks theProdDbs instead of theDbs because the production store is the one being
            // changed.
            lock (theApp.theProdDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theApp.AddRefForProdDbId(theDb.m_dbDef.m_nId))
                    {

                        // GetProdDbById is called only after AddRefForProdDbId has succeeded;
                        // every production-store method in this file uses this order.
                        SlpDbServerTable theTable = theApp.GetProdDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);
                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        nErrCode = theTable.ProcessRecordAddsIzProd(theUser.m_sName,
                                                                    aRecordFieldIds,
                                                                    aRecords,
                                                                    aOps,
                                                                    out aModifiedRecords,
                                                                    out aDeletedRecords);

                        theApp.RemoveRefForProdDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        nErrCode = SlpErrCode.DbOpenError;
                    }
                }
                catch (System.Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Returns both the client-side descriptor and the DataTable of a production table, so the
        /// caller can read the rows with it. The production database is found by the main
        /// database's id and is referenced only while the two are read.
        /// </summary>
        public SlpErrCode GetProdTable(int nSessionId, SlpProdTableId nTableId, out SlpDbTable clientTable, out DataTable newDataTable)
        {
            clientTable = null;
            newDataTable = null;

            lock (theApp.theProdDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theApp.AddRefForProdDbId(theDb.m_dbDef.m_nId))
                    {
                        SlpDbServerTable theTable = theApp.GetProdDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        clientTable = theTable.m_clientTable;
                        // The table from GetDataTable is returned without any per-user filtering.
                        newDataTable = theTable.GetDataTable();

                        theApp.RemoveRefForProdDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        return SlpErrCode.DbOpenError;
                    }
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Sales-transaction version of GetProdTable. It returns only the DataTable of the
        /// requested table from the transaction database that has the main database's id.
        /// </summary>
        public SlpErrCode GetsTran(int nSessionId, SlpSTranTableId nTableId, out DataTable newDataTable)
        {
            newDataTable = null;

            lock (theApp.theSTranDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theApp.AddRefForSTranDbId(theDb.m_dbDef.m_nId, "", 0, false))
                    {
                        SlpDbServerTable theTable = theApp.GetSTranDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        newDataTable = theTable.GetDataTable();

                        theApp.RemoveRefForSTranDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        return SlpErrCode.DbOpenError;
                    }
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Updates a production table in place. The table's DataTable is passed by ref to
        /// pluProdTable for editing, and UpdateChanges then writes the changes. IsExist selects
        /// ProdDateExistDeal or prodDateDeal.
        /// </summary>
        public SlpErrCode UpdateProdTable(int nSessionId, SlpProdTableId nTableId, PluProdTable pluProdTable, bool IsExist)
        {
            lock (theApp.theProdDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theApp.AddRefForProdDbId(theDb.m_dbDef.m_nId))
                    {

                        SlpDbServerTable theTable = theApp.GetProdDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        // The helpers edit this DataTable before UpdateChanges is called, and both
                        // steps run under the theProdDbs lock, so no other production call can run
                        // between them.
                        DataTable dt = theTable.GetDataTable();

                        if (IsExist)
                            pluProdTable.ProdDateExistDeal(ref dt);
                        else
                            pluProdTable.prodDateDeal(ref dt);

                        // false, "" and 0 are the same arguments used at the other UpdateChanges
                        // calls in this file.
                        theTable.UpdateChanges(false, "", 0);

                        theApp.RemoveRefForProdDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        return SlpErrCode.DbOpenError;
                    }
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Same sequence as UpdateProdTable with a TableTranProd helper: UpdateTransProdExist when
        /// IsExist is set, UpdateTransProd otherwise, then UpdateChanges.
        /// </summary>
        public SlpErrCode UpdateTransTable(int nSessionId, SlpProdTableId nTableId, TableTranProd transProdTable, bool IsExist)
        {
            lock (theApp.theProdDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theApp.AddRefForProdDbId(theDb.m_dbDef.m_nId))
                    {

                        SlpDbServerTable theTable = theApp.GetProdDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        DataTable dt = theTable.GetDataTable();

                        if (IsExist)
                            transProdTable.UpdateTransProdExist(ref dt);
                        else
                            transProdTable.UpdateTransProd(ref dt);

                        theTable.UpdateChanges(false, "", 0);

                        theApp.RemoveRefForProdDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        return SlpErrCode.DbOpenError;
                    }
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Production version of GetAllRecords. It reads from the production database that has the
        /// same configured id as the session's database.
        /// </summary>
        public SlpErrCode GetAllProdRecords(int nSessionId, SlpProdTableId nTableId, ArrayList aRecordFieldIds, out ArrayList aRecords)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            aRecords = null;

            lock (theApp.theProdDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theApp.AddRefForProdDbId(theDb.m_dbDef.m_nId))
                    {

                        SlpDbServerTable theTable = theApp.GetProdDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        nErrCode = theTable.GetAllRecords(theUser, theBatch, aRecordFieldIds, out aRecords);

                        theApp.RemoveRefForProdDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        nErrCode = SlpErrCode.DbOpenError;
                    }
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Returns production records between sStartDate and sEndDate. The date strings reach the
        /// server table unparsed, so their expected format is set by GetSelProdRecords.
        /// </summary>
        public SlpErrCode GetSelProdRecords(int nSessionId, SlpProdTableId nTableId, ArrayList aRecordFieldIds, String sStartDate, String sEndDate, out ArrayList aRecords)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            aRecords = null;

            lock (theApp.theProdDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theApp.AddRefForProdDbId(theDb.m_dbDef.m_nId))
                    {

                        SlpDbServerTable theTable = theApp.GetProdDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        nErrCode = theTable.GetSelProdRecords(theUser, theBatch, aRecordFieldIds, sStartDate, sEndDate, out aRecords);

                        theApp.RemoveRefForProdDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        nErrCode = SlpErrCode.DbOpenError;
                    }
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Same date-bounded selection from the production store, through the server table's
        /// GetSelIzProdRecords.
        /// </summary>
        public SlpErrCode GetSelIzProdRecords(int nSessionId, SlpProdTableId nTableId, ArrayList aRecordFieldIds, String sStartDate, String sEndDate, out ArrayList aRecords)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            aRecords = null;

            lock (theApp.theProdDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theApp.AddRefForProdDbId(theDb.m_dbDef.m_nId))
                    {

                        SlpDbServerTable theTable = theApp.GetProdDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        nErrCode = theTable.GetSelIzProdRecords(theUser, theBatch, aRecordFieldIds, sStartDate, sEndDate, out aRecords);

                        theApp.RemoveRefForProdDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        nErrCode = SlpErrCode.DbOpenError;
                    }
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Date-bounded selection from the sales-transaction database, under the theSTranDbs lock
        /// and held by AddRefForSTranDbId.
        /// </summary>
        public SlpErrCode GetSelSTranRecords(int nSessionId, SlpSTranTableId nTableId, ArrayList aRecordFieldIds, String sStartDate, String sEndDate, out ArrayList aRecords)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            aRecords = null;

            lock (theApp.theSTranDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theApp.AddRefForSTranDbId(theDb.m_dbDef.m_nId, "", 0, false))
                    {

                        SlpDbServerTable theTable = theApp.GetSTranDbById(theDb.m_dbDef.m_nId).GetServerTable((int)nTableId);

                        if (theTable == null)
                            return SlpErrCode.InvalidTableName;

                        nErrCode = theTable.GetSelSTranRecords(theUser, theBatch, aRecordFieldIds, sStartDate, sEndDate, out aRecords);

                        theApp.RemoveRefForSTranDbId(theDb.m_dbDef.m_nId);
                    }
                    else
                    {
                        nErrCode = SlpErrCode.DbOpenError;
                    }
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Date-bounded selection from a table of the session's main database. No AddRef is made
        /// here because the database is already attached to the session.
        /// </summary>
        public SlpErrCode GetSelRecords(int nSessionId, SlpDataTableId nTableId, ArrayList aRecordFieldIds, String sStartDate, String sEndDate, out ArrayList aRecords)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            aRecords = null;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    SlpDbServerTable theTable = theDb.GetServerTable((int)nTableId);

                    if (theTable == null)
                        return SlpErrCode.InvalidTableName;

                    nErrCode = theTable.GetSelRecords(theUser, theBatch, aRecordFieldIds, sStartDate, sEndDate, out aRecords);
                }
                catch (Exception e)
                {
                    theApp.m_EventLog.LogException(e);

                    return SlpErrCode.InternalSoftError;
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Purges every table of the production database linked to the session's database. Each
        /// step runs only while the code is still OK: a missing database gives DbNotOpen, and a
        /// failed AddRef gives DbOpenError, in both cases without purging anything.
        /// </summary>
        public SlpErrCode DeleteProdData(int nSessionId)
        {
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            lock (theApp.theProdDbs)
            {
                try
                {
                    SlpDb theDb = theApp.GetDb(nSessionId);

                    if (theDb == null)
                    {
                        nErrCode = SlpErrCode.DbNotOpen;
                    }

                    if (nErrCode == SlpErrCode.OK)
                    {
                        if (!theApp.AddRefForProdDbId(theDb.m_dbDef.m_nId))
                            nErrCode = SlpErrCode.DbOpenError;
                    }

                    if (nErrCode == SlpErrCode.OK)
                    {
                        // Null slots in m_aTables are skipped, and every other table is purged in
                        // list order.
                        foreach (SlpDbServerTable theTable in theApp.GetProdDbById(theDb.m_dbDef.m_nId).m_aTables)
                        {
                            if (theTable != null)
                                theTable.Purge();
                        }

                        theApp.RemoveRefForProdDbId(theDb.m_dbDef.m_nId);

                    }
                }
                catch (Exception e)
                {
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = SlpErrCode.InternalSoftError;

                    theApp.m_EventLog.LogException(e);
                }
            }
            return nErrCode;
        }
        #endregion

        #region Data Utility Interface

        //----------------------------------------------------------------------------
        //
        // DB Utility operations
        //
        //----------------------------------------------------------------------------
        public SlpErrCode BackupCurrencyConvertDb(int nSessionId, int nDbId)
        {
            // After the session check, the work is passed to BackupCurrencyConvertDatabase without
            // taking any lock.
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            return theApp.BackupCurrencyConvertDatabase(nDbId);
        }

        /// <summary>
        /// Backs up the database with configured id nDbId while holding the theDbs lock, so no
        /// other operation that locks theDbs runs during the backup.
        /// </summary>
        public SlpErrCode BackupDb(int nSessionId, int nDbId)
        {
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            lock (theApp.theDbs)
            {
                nErrCode = theApp.BackupDatabase(nDbId);
            }

            return nErrCode;
        }

        /// <summary>
        /// Replaces the contents of a department database with those of a Jet file and then reopens
        /// it. FindSession is used instead of CheckSessionId so that the session's batch-mode flag
        /// can also be read. Restore is refused in single-database mode and in batch mode.
        /// </summary>
        public SlpErrCode RestoreDb(int nSessionId, int nDbId, String sFileName, String sUserName, string sPassword)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            SlpSession theSession = theApp.FindSession(nSessionId);
            if (theSession == null)
            {
                return SlpErrCode.BadSessionId;
            }

            if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                return SlpErrCode.OpNotOkInThisDbMode;

            if (theSession.IsBatchMode)
                return SlpErrCode.OpNotOkInBatchMode;

            try
            {
                SlpDbDef theDbDef = null;

                // Single-database mode has already returned above, so a definition is found only
                // in department mode. Any other mode leaves it null and yields DbSetupError.
                if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                    theDbDef = theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
                else if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    theDbDef = theApp.theSetup.m_dbSettings.GetDbDef(nDbId);

                if (theDbDef == null)
                    return SlpErrCode.DbSetupError;

                // Restoring a Jet database from its own file is treated as already done: names are
                // compared without regard to case through ToUpper, and OK is returned without
                // touching the data.
                if (theDbDef.m_nDbEngine == SlpDbEngine.Jet && theDbDef.m_sDbName.ToUpper() == sFileName.ToUpper())
                    return nErrCode;

                lock (theApp.theDbs)
                {
                    SlpAppDb theDb = null;

                    // The reference keeps the database available during the restore, and GetDbById
                    // is tried only if AddRefForDbId succeeded.
                    if (theApp.AddRefForDbId(theDbDef.m_nId))
                        theDb = theApp.GetDbById(theDbDef.m_nId);

                    if (theDb == null)
                        return SlpErrCode.DbSetupError;

                    // LoadDbFromJet reads the file with the given user name and password. Only a
                    // successful load is written to the event log, with the database and file
                    // names.
                    nErrCode = theDb.LoadDbFromJet(sFileName, sUserName, sPassword);
                    if (nErrCode == SlpErrCode.OK)
                    {
                        string sMsg = String.Format(ResourceManage.GetString("LogDbRestore"),
                            theDbDef.m_sDbName, sFileName);
                        theApp.m_EventLog.LogMessage(sMsg);
                    }

                    // Open runs whether or not the load succeeded. The load's error takes
                    // priority: if the load fails and Open returns OK, the load error is returned,
                    // and Open's code becomes the result only when the load succeeded.
                    SlpErrCode nOpenErrCode = theDb.Open();
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = nOpenErrCode;
                    // After reopening, ConvertTableByRestore runs on the database, and then the
                    // reference taken above is released.
                    theDb.ConvertTableByRestore();

                    theApp.RemoveRefForDbId(theDbDef.m_nId);
                }            
            }

            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.InternalSoftError;

                theApp.m_EventLog.LogException(e);
            }


            return nErrCode;
        }

        /// <summary>
        /// Production version of RestoreDb that compares against ProdDbName. It checks the session
        /// with CheckSessionId and does not look at batch mode, and it makes no
        /// ConvertTableByRestore call after reopening.
        /// </summary>
        public SlpErrCode RestoreProdDb(int nSessionId, int nDbId, String sFileName, String sUserName, string sPassword)
        {
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                return SlpErrCode.OpNotOkInThisDbMode;

            try
            {
                SlpDbDef theDbDef = null;

                if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                    theDbDef = theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
                else if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    theDbDef = theApp.theSetup.m_dbSettings.GetDbDef(nDbId);

                if (theDbDef == null)
                    return SlpErrCode.DbSetupError;

                if (theDbDef.m_nDbEngine == SlpDbEngine.Jet && theDbDef.ProdDbName.ToUpper() == sFileName.ToUpper())
                    return nErrCode;

                lock (theApp.theProdDbs)
                {
                    SlpProdDb theDb = null;

                    if (theApp.AddRefForProdDbId(theDbDef.m_nId))
                        theDb = theApp.GetProdDbById(theDbDef.m_nId);

                    if (theDb == null)
                        return SlpErrCode.DbSetupError;

                    nErrCode = theDb.LoadDbFromJet(sFileName, sUserName, sPassword);
                    if (nErrCode == SlpErrCode.OK)
                    {
                        string sMsg = String.Format(ResourceManage.GetString("LogDbRestore"),
                            theDbDef.ProdDbName, sFileName);
                        theApp.m_EventLog.LogMessage(sMsg);
                    }

                    SlpErrCode nOpenErrCode = theDb.Open();
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = nOpenErrCode;

                    theApp.RemoveRefForProdDbId(theDbDef.m_nId);
                }
            }

            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.InternalSoftError;

                theApp.m_EventLog.LogException(e);
            }

            return nErrCode;
        }

        /// <summary>
        /// Opens the department database with this id and drops its sales-transaction table. The
        /// reference is released in the finally block, so it is returned even when Open or the drop
        /// throws.
        /// </summary>
        public SlpErrCode DropTransTable(int nSessionId, int nDbId, String sFileName)
        {
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                return SlpErrCode.OpNotOkInThisDbMode;

            try
            {
                SlpDbDef theDbDef = null;

                if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                    theDbDef = theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
                else if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    theDbDef = theApp.theSetup.m_dbSettings.GetDbDef(nDbId);

                if (theDbDef == null)
                    return SlpErrCode.DbSetupError;

                lock (theApp.theDbs)
                {
                    SlpAppDb theDb = null;

                    if (theApp.AddRefForDbId(theDbDef.m_nId))
                        theDb = theApp.GetDbById(theDbDef.m_nId);

                    if (theDb == null)
                        return SlpErrCode.DbSetupError;

                    try
                    {
                        // The drop runs whatever Open returned, and the value returned is Open's
                        // code, not the drop's.
                        nErrCode = theDb.Open();
                        theDb.DropSalesTranTable();
                    }
                    finally
                    {
                        theApp.RemoveRefForDbId(theDbDef.m_nId);
                    }
                }
            }

            catch
            {
            }


            // An exception from the try above is discarded without being logged, and the returned
            // code is whatever nErrCode held when it was thrown.
            return nErrCode;
        }

        /// <summary>
        /// Sales-transaction version of RestoreDb that compares against STranDbName. The load error
        /// still takes priority over Open's code in the same way.
        /// </summary>
        public SlpErrCode RestoreSTranDb(int nSessionId, int nDbId, String sFileName, String sUserName, string sPassword)
        {
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);

            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                return SlpErrCode.OpNotOkInThisDbMode;

            try
            {
                SlpDbDef theDbDef = null;

                if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                    theDbDef = theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
                else if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    theDbDef = theApp.theSetup.m_dbSettings.GetDbDef(nDbId);

                if (theDbDef == null)
                    return SlpErrCode.DbSetupError;

                if (theDbDef.m_nDbEngine == SlpDbEngine.Jet && theDbDef.STranDbName.ToUpper() == sFileName.ToUpper())
                    return nErrCode;

                lock (theApp.theSTranDbs)
                {
                    SlpSTranDb theDb = null;

                    if (theApp.AddRefForSTranDbId(theDbDef.m_nId, "", 0, false))
                        theDb = theApp.GetSTranDbById(theDbDef.m_nId);

                    if (theDb == null)
                        return SlpErrCode.DbSetupError;

                    nErrCode = theDb.LoadDbFromJet(sFileName, sUserName, sPassword);
                    if (nErrCode == SlpErrCode.OK)
                    {
                        string sMsg = String.Format(ResourceManage.GetString("LogDbRestore"),
                            theDbDef.STranDbName, sFileName);
                        theApp.m_EventLog.LogMessage(sMsg);
                    }

                    SlpErrCode nOpenErrCode = theDb.Open();
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = nOpenErrCode;
                    theApp.RemoveRefForSTranDbId(theDbDef.m_nId);
                }
            }

            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.InternalSoftError;

                theApp.m_EventLog.LogException(e);
            }

            return nErrCode;
        }

        /// <summary>
        /// Takes a reference on the sales-transaction database for nDbId. When the database is
        /// found, a completion message naming STranDbName is written to the event log; a definition
        /// or database that cannot be found gives DbSetupError.
        /// </summary>
        public SlpErrCode LoadSTranDb(int nSessionId, int nDbId, String sUserName, string sPassword)
        {
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);
            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                return SlpErrCode.OpNotOkInThisDbMode;

            try
            {
                SlpDbDef theDbDef = null;
                if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                    theDbDef = theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
                else if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                    theDbDef = theApp.theSetup.m_dbSettings.GetDbDef(nDbId);

                if (theDbDef == null)
                    return SlpErrCode.DbSetupError;

                lock (theApp.theSTranDbs)
                {
                    SlpSTranDb theDb = null;

                    if (theApp.AddRefForSTranDbId(theDbDef.m_nId, "", 0, false))
                        theDb = theApp.GetSTranDbById(theDbDef.m_nId);

                    if (theDb == null)
                        return SlpErrCode.DbSetupError;

                    String sMsg = String.Format("LoadSTranDb {0} finished!", theDbDef.STranDbName);
                    theApp.m_EventLog.LogMessage(sMsg);
                }
            }

            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.InternalSoftError;

                theApp.m_EventLog.LogException(e);
            }

            return nErrCode;
        }

        /// <summary>
        /// Production version of LoadSTranDb. It takes a reference through AddRefForProdDbId and
        /// logs a completion message with ProdDbName.
        /// </summary>
        public SlpErrCode LoadProdDb(int nSessionId, int nDbId, String sUserName, string sPassword)
        {
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);
            if (nErrCode != SlpErrCode.OK)
                return nErrCode;

            if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
                return SlpErrCode.OpNotOkInThisDbMode;

            try
            {
                SlpDbDef theDbDef = null;
	            if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeSingleDb)
	                theDbDef = theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
	            else if (theApp.theSetup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
	                theDbDef = theApp.theSetup.m_dbSettings.GetDbDef(nDbId);

	            if (theDbDef == null)
	                return SlpErrCode.DbSetupError;

				lock (theApp.theProdDbs)
				{
	                SlpProdDb theDb = null;

	                if (theApp.AddRefForProdDbId(theDbDef.m_nId))
	                    theDb = theApp.GetProdDbById(theDbDef.m_nId);

	                if (theDb == null)
	                    return SlpErrCode.DbSetupError;

	                String sMsg = String.Format("LoadProdDb {0} finished!", theDbDef.ProdDbName);
	                theApp.m_EventLog.LogMessage(sMsg);
	            }
            }

            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.InternalSoftError;

                theApp.m_EventLog.LogException(e);
            }

            return nErrCode;
        }

        /// <summary>
        /// Searches for a free record number starting from 1.
        /// </summary>
        public long GetUnusedRecordNo(int nSessionId, SlpDataTableId nTableId)
        {
            return GetNextUnusedRecordNo(nSessionId, nTableId, 1);
        }

        /// <summary>
        /// Probes upward, one number at a time, for the first record number at or above nStartRec
        /// that has no row. For example, with rows 1, 2 and 3 present and nStartRec = 1, FindRow
        /// succeeds three times and 4 is returned. Errors and a result above the table's MaxRecNo
        /// both return -1, and no lock is taken.
        /// </summary>
        public long GetNextUnusedRecordNo(int nSessionId, SlpDataTableId nTableId, long nStartRec)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;

            long nCurrentRec = nStartRec;

            try
            {
                SlpErrCode nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                if (nErrCode != SlpErrCode.OK)
                    return -1;

                SlpDbServerTable theTable = theDb.GetServerTable((int)nTableId);

                if (theTable == null)
                    return -1;

                DataTable theDataTable;

                // The probe uses the rows that Get returns for the session's batch, which are the
                // rows a client Get would see before per-user filtering.
                if (theTable.Get(theBatch, out theDataTable) != SlpErrCode.OK)
                    return -1;

                while (theTable.FindRow(theDataTable, nCurrentRec) != null)
                {
                    nCurrentRec++;
                }

                // The limit is checked once, after the probe. If every number up to MaxRecNo is
                // taken, the probe runs past it and -1 is returned.
                if (nCurrentRec > theTable.m_clientTable.MaxRecNo)
                    nCurrentRec = -1;
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);

                nCurrentRec = -1;
            }

            return nCurrentRec;
        }

        /// <summary>
        /// Puts the session into batch mode. nBatchId works both ways: a negative value asks for a
        /// new batch named sBatchName, and the new id is written back; a non-negative value reuses
        /// a batch already loaded elsewhere or opens the stored definition.
        /// </summary>
        public SlpErrCode StartBatchMode(int nSessionId, ref int nBatchId, String sBatchName)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;


            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    // Both the setup and the user must allow batch mode; if either refuses, the
                    // result is OperationNotAllowed.
                    if (!(theApp.theSetup.IsOperationSupported(SlpOperationId.BatchMode) &&
                        theUser.IsOperationSupported(SlpOperationId.BatchMode)))
                    {
                        return SlpErrCode.OperationNotAllowed;
                    }

                    // A session that already has a batch is refused with AnotherDbIsOpen instead
                    // of being switched to another batch.
                    if (theBatch != null)
                        return SlpErrCode.AnotherDbIsOpen;

                    if (nBatchId >= 0)
                    {
                        int nLoadedId;
                        // A batch already opened by another session is shared instead of being
                        // opened a second time.
                        theBatch = theApp.GetBatchById(nBatchId, out nLoadedId);
                    }

                    if (theBatch == null)
                    {
                        SlpBatchDef batchDef;

                        if (nBatchId < 0)
                        {
                            batchDef = new SlpBatchDef();
                            batchDef.m_sName = sBatchName;
                            batchDef.m_sCreateUser = theUser.m_sName;

                            // The new definition is added against the session's database, and the
                            // batch index is saved at once, so the id is stored before the batch
                            // is opened.
                            theApp.theBatches.AddBatchDef(batchDef, theDb);
                            theApp.theBatches.Save(SlpBatchIndex.IndexFileName);

                            nBatchId = batchDef.m_nId;
                        }
                        else
                        {
                            batchDef = theApp.theBatches.GetBatchDef(nBatchId);

                            if (batchDef == null)
                                return SlpErrCode.BatchNotExist;
                        }

                        // A new SlpBatch is opened before it is attached. A failed Open leaves the
                        // session without a batch and returns Open's code.
                        theBatch = new SlpBatch(batchDef, theDb);

                        nErrCode = theBatch.Open();
                    }

                    if (nErrCode == SlpErrCode.OK)
                        theApp.AddBatchToSession(nSessionId, theBatch);
                }
                catch (Exception e)
                {
                    // don't overwrite code set in Open()
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = SlpErrCode.InternalSoftError;

                    theApp.m_EventLog.LogException(e);
                }
            }

            return nErrCode;

        }

        /// <summary>
        /// Leaves batch mode. A session without a batch gets OK and nothing changes.
        /// </summary>
        public SlpErrCode EndBatchMode(int nSessionId)
        {
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            lock (theApp.theDbs)
            {
                try
                {
                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theBatch != null)
                    {
                        nErrCode = theApp.RemoveBatchFromSession(nSessionId);
                    }

                }
                catch (Exception e)
                {
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = SlpErrCode.InternalSoftError;

                    theApp.m_EventLog.LogException(e);
                }
            }

            return nErrCode;

        }

        /// <summary>
        /// Loads a stored batch for the session through theApp.LoadBatch and records the outcome on
        /// the batch definition. nRequestId is filled by LoadBatch and stays -1 when the call fails
        /// before that point.
        /// </summary>
        public SlpErrCode LoadBatch(int nSessionId, int nBatchId, out int nRequestId)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            nRequestId = -1;

            lock (theApp.theDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theDb == null)
                        return SlpErrCode.DbNotOpen;

                    if (!(theApp.theSetup.IsOperationSupported(SlpOperationId.BatchMode) &&
                        theUser.IsOperationSupported(SlpOperationId.BatchMode)))
                    {
                        return SlpErrCode.OperationNotAllowed;
                    }

                    // Loading is refused while the session itself has a batch open.
                    if (theBatch != null)
                        return SlpErrCode.AnotherDbIsOpen;

                    SlpBatchDef batchDef = theApp.theBatches.GetBatchDef(nBatchId);

                    if (batchDef == null)
                        return SlpErrCode.BatchNotExist;

                    nErrCode = theApp.LoadBatch(nSessionId, theUser.m_sName, theDb, batchDef, out nRequestId);

                    // Any result except DataIsLocked is recorded on the definition: load time,
                    // user, pending flag cleared and the result code, followed by a save of the
                    // batch index. After DataIsLocked the definition is left as it was.
                    if (nErrCode != SlpErrCode.DataIsLocked)
                    {
                        batchDef.m_dtDateLoaded = DateTime.Now;
                        batchDef.m_sLoadUser = theUser.m_sName;
                        batchDef.m_bIsPending = false;
                        batchDef.m_nLoadResult = nErrCode;

                        theApp.theBatches.Save(SlpBatchIndex.IndexFileName);
                    }
                }
                catch (Exception e)
                {
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = SlpErrCode.InternalSoftError;

                    theApp.m_EventLog.LogException(e);
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Returns batch definitions and summaries. A negative nBatchId returns all of them; any
        /// other value returns the single matching pair. The session is checked only for existence.
        /// </summary>
        public SlpErrCode GetBatchInfo(int nSessionId, int nBatchId,
                                       out ArrayList    aBatchDefs,
                                       out ArrayList    aBatchSummaries)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            aBatchDefs = null;
            aBatchSummaries = null;

            try
            {
                if (theApp.FindSession(nSessionId) == null)
                    return SlpErrCode.BadSessionId;

                if (nBatchId < 0)
                {
                    lock (theApp.theBatches)
                    {
                        // New ArrayLists are built under the theBatches lock, so later changes to
                        // the index lists do not change what the caller received. The entries are
                        // the same objects and are not copied.
                        aBatchDefs = new ArrayList(theApp.theBatches.m_aBatchDefs);
                        aBatchSummaries = new ArrayList(theApp.theBatches.m_aBatchSummaries);
                    }
                }
                else
                {
                    SlpBatchDef batchDef = theApp.theBatches.GetBatchDef(nBatchId);

                    if (batchDef != null)
                    {
                        aBatchDefs = new ArrayList();
                        aBatchDefs.Add(batchDef);
                        SlpBatchSummary batchSummary = theApp.theBatches.GetBatchSummary(nBatchId);

                        if (batchSummary != null)
                        {
                            aBatchSummaries = new ArrayList();
                            aBatchSummaries.Add(batchSummary);
                        }
                        else
                        {
                            // A definition without a summary gives InternalSoftError, but
                            // aBatchDefs is still returned filled.
                            nErrCode = SlpErrCode.InternalSoftError;
                        }
                    }
                    else
                    {
                        nErrCode = SlpErrCode.BatchNotExist;
                    }
                }
            }
            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.InternalSoftError;

                theApp.m_EventLog.LogException(e);
            }

            return nErrCode;
        }

        /// <summary>
        /// Stores a changed summary and/or definition sent by the client and saves the batch index.
        /// A definition change also raises the schedule setup event through OnModifiedSchedules.
        /// The index is saved even when both arguments are null.
        /// </summary>
        public SlpErrCode SetBatchInfo(int nSessionId, SlpBatchDef batchDef, SlpBatchSummary batchSummary)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            try
            {
                if (theApp.FindSession(nSessionId) == null)
                    return SlpErrCode.BadSessionId;

                lock (theApp.theBatches)
                {
                    if (batchSummary != null)
                    {
                        theApp.theBatches.UpdateBatchSummary(batchSummary);
                    }

                    if (batchDef != null)
                    {
                        nErrCode = theApp.theBatches.UpdateBatchDef(batchDef);

                        OnModifiedSchedules(nSessionId);
                    }

                    theApp.theBatches.Save(SlpBatchIndex.IndexFileName);
                }
            }
            catch (Exception e)
            {
                // Unlike most methods here, the code is replaced with InternalSoftError even if
                // UpdateBatchDef had already set another error.
                nErrCode = SlpErrCode.InternalSoftError;
                theApp.m_EventLog.LogException(e);
            }

            return nErrCode;
        }

        /// <summary>
        /// Removes a stored batch and logs its name with the session's user name. A batch that any
        /// session currently has loaded is refused with DataIsLocked. An id with no definition
        /// returns OK without changing anything.
        /// </summary>
        public SlpErrCode DeleteBatch(int nSessionId, int nBatchId)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;

            try
            {
                SlpSession theSession = theApp.FindSession(nSessionId);
                if (theSession == null)
                    return SlpErrCode.BadSessionId;

                lock (theApp.theBatches)
                {
                    int nLoadedId;
                    if (theApp.GetBatchById(nBatchId, out nLoadedId) != null)
                        return SlpErrCode.DataIsLocked;

                    SlpBatchDef batchDef = theApp.theBatches.GetBatchDef(nBatchId);

                    if (batchDef != null)
                    {
                        theApp.theBatches.RemoveBatchDef(nBatchId);
                        theApp.theBatches.Save(SlpBatchIndex.IndexFileName);

                        theApp.m_EventLog.LogMessage(ResourceManage.GetString("LogDeleteBatch"),
                                                        batchDef.m_sName,
                                                        theSession.m_sUserName,
                                                        "");
                    }
                }
            }
            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.InternalSoftError;

                theApp.m_EventLog.LogException(e);
            }

            return nErrCode;
        }

        /// <summary>
        /// Applies a stored price change through the PRICE_CHANGE table's client object, which also
        /// supplies both request ids. It requires setup support and user update permission for
        /// price changes, and it is refused in batch mode.
        /// </summary>
        public SlpErrCode LoadBatchPriceChange(int nSessionId, long nPriceChangeNo, out int nRequestId, out int nNet4RequestId)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            nRequestId = -1;
            nNet4RequestId = -1;

            lock (theApp.theDbs)
            {
                try
                {
                    SlpDb theDb;
                    SlpBatch theBatch;
                    SlpUser theUser;

                    nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                    if (nErrCode != SlpErrCode.OK)
                        return nErrCode;

                    if (theDb == null)
                        return SlpErrCode.DbNotOpen;

                    if (!(theApp.theSetup.IsDataSupported(SlpDataTableId.PriceChanges) &&
                          theUser.IsDataUpdateSupported(SlpDataTableId.PriceChanges)))
                    {
                        return SlpErrCode.OperationNotAllowed;
                    }

                    if (theBatch != null)
                        return SlpErrCode.OpNotOkInBatchMode;

                    SlpDbServerTable theTable = theDb.GetServerTable((int)SlpInternalDataTableId.PRICE_CHANGE);

                    // When the database has no PRICE_CHANGE table nothing is done, and OK is
                    // returned with both request ids still -1.
                    if (theTable != null)
                    {
                        // The client table is cast to PriceChangeTable; a table of another type
                        // throws InvalidCastException, which is reported as InternalSoftError.
                        nErrCode = ((PriceChangeTable)theTable.m_clientTable).DoPriceChange(nSessionId, theDb,
                                                                                        nPriceChangeNo,
                                                                                        out nRequestId,
                                                                                        out nNet4RequestId);
                    }
                }
                catch (Exception e)
                {
                    if (nErrCode == SlpErrCode.OK)
                        nErrCode = SlpErrCode.InternalSoftError;

                    theApp.m_EventLog.LogException(e);
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Fills two hashtables, one for campaign PLUs and one for price-change PLUs, from the
        /// session's database with its batch. The database is cast to SlpAppDb, and no lock is
        /// taken.
        /// </summary>
        public SlpErrCode GetPriceChangePlus(int nSessionId, out Hashtable htCampaignPlus, out Hashtable htPriceChangePlus)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            htCampaignPlus = null;
            htPriceChangePlus = null;

            try
            {
                SlpDb theDb;
                SlpBatch theBatch;
                SlpUser theUser;

                nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                if (nErrCode != SlpErrCode.OK)
                    return nErrCode;

                if (theDb == null)
                    return SlpErrCode.DbNotOpen;

                nErrCode = ((SlpAppDb)theDb).GetPriceChangePlus(theBatch, out htCampaignPlus, out htPriceChangePlus);
            }
            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.InternalSoftError;

                theApp.m_EventLog.LogException(e);
            }

            return nErrCode;
        }

        //----------------------------------------------------------------------------
        //
        // Data Set retrieval operations (from internal db)
        //
        //----------------------------------------------------------------------------
        public SlpErrCode GetDataSetId(int nSessionId, int nScaleId, bool bCreateIfMissing, out int nDataSetId)
        {
            // Finds, or with bCreateIfMissing creates, the configuration data set id for a
            // configured scale. A temporary scale object is built from the scale's definition only
            // to be passed to GetDataSetId. nDataSetId stays -1 on any failure.
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            nDataSetId = -1;

            try
            {
                nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                if (nErrCode != SlpErrCode.OK)
                    return nErrCode;

                SlpDbServerTable theTable = theDb.GetServerTable((int)SlpInternalDataTableId.CONFIG_DATASET);

                if (theTable == null)
                    return SlpErrCode.NoConfigDataSet;

                SlpScaleDef scaleDef = theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
                // Definitions of models UNI9, WMAI, UNI8, UNI10 and WMMICRO are cast to
                // SlpNet4ScaleDef and wrapped as SlpNet4Scale; every other model is cast to
                // Slp4000ScaleDef. A definition whose type does not match its model throws, and
                // this is reported as InternalSoftError.
                if (scaleDef.m_nModel == SlpScaleModel.UNI9 || 
                    scaleDef.m_nModel == SlpScaleModel.WMAI ||
                    scaleDef.m_nModel == SlpScaleModel.UNI8 ||
                    scaleDef.m_nModel == SlpScaleModel.UNI10 ||
                    scaleDef.m_nModel == SlpScaleModel.WMMICRO)
                {
                    SlpNet4Scale tmpScale = new SlpNet4Scale((SlpNet4ScaleDef)scaleDef, "", theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
                    nDataSetId = ((ConfigDataSetTable)theTable.m_clientTable).GetDataSetId(tmpScale, bCreateIfMissing);
                }
                else
                {
                    Slp4000Scale tmpScale = new Slp4000Scale((Slp4000ScaleDef)scaleDef, "", theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
                    nDataSetId = ((ConfigDataSetTable)theTable.m_clientTable).GetDataSetId(tmpScale, bCreateIfMissing);
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                nErrCode = SlpErrCode.InternalSoftError;
            }

            return nErrCode;
        }

        //----------------------------------------------------------------------------
        //
        // Same Interface for Sx
        //
        //----------------------------------------------------------------------------
        public SlpErrCode GetDataSetId(int nSessionId, SlpScaleModel nModel, bool bCreateIfMissing, out int nDataSetId)
        {
            // Same lookup starting from a bare scale model. Here the model is wrapped as an
            // Slp4000Scale whatever its family.
            SlpDb theDb;
            SlpBatch theBatch;
            SlpUser theUser;
            SlpErrCode nErrCode = SlpErrCode.OK;

            nDataSetId = -1;

            try
            {
                nErrCode = StartDbOp(nSessionId, out theDb, out theBatch, out theUser);

                if (nErrCode != SlpErrCode.OK)
                    return nErrCode;

                SlpDbServerTable theTable = theDb.GetServerTable((int)SlpInternalDataTableId.CONFIG_DATASET);

                if (theTable == null)
                    return SlpErrCode.NoConfigDataSet;

                Slp4000Scale tmpScale = new Slp4000Scale(new Slp4000ScaleDef(nModel), "", theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
                nDataSetId = ((ConfigDataSetTable)theTable.m_clientTable).GetDataSetId(tmpScale, bCreateIfMissing);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                nErrCode = SlpErrCode.InternalSoftError;
            }

            return nErrCode;
        }

        //----------------------------------------------------------------------------
        //
        // Import Log
        //
        //----------------------------------------------------------------------------
        public SlpErrCode WriteImportLog(SlpCustLogType type, ArrayList aAllRow, SlpArrayList scaleStsList)
        {
            // Sends an import or send log entry to the matching customer-log writer according to
            // type. Only the PLU_SEND and SCALE_STATUS writers return a code, and the other
            // writers' results are not checked. A type not listed returns OK without writing. No
            // session is needed.
            SlpErrCode nErrCode = SlpErrCode.OK;

            try
            {
                switch (type)
                {
                    case SlpCustLogType.PLU_IMPORT:
                        theApp.theSetup.m_CustLog.WriteImportPluLog(aAllRow);
                        break;
                    case SlpCustLogType.PLU_SEND:
                        nErrCode = theApp.theSetup.m_CustLog.WritePluSendLog(aAllRow);
                        break;
                    case SlpCustLogType.TEXT_IMPORT_SEND:
                        theApp.theSetup.m_CustLog.WriteImportSendLog(aAllRow, scaleStsList);
                        break;
                    case SlpCustLogType.SCALE_STATUS:
                        nErrCode = theApp.theSetup.m_CustLog.WriteScaleStatusLog(scaleStsList);
                        break;
                    case SlpCustLogType.ITEM_IMPORT:
                        theApp.theSetup.m_CustLog.WriteImportItemLog(aAllRow);
                        break;
                    case SlpCustLogType.ITEM_SEND:
                        theApp.theSetup.m_CustLog.WriteItemSendLog(aAllRow);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                    nErrCode = SlpErrCode.InternalSoftError;

                theApp.m_EventLog.LogException(e);
            }
            return nErrCode;
        }

        /// <summary>
        /// Passes the summary figures straight to the customer log. A failure is written to the
        /// event log and not reported to the caller.
        /// </summary>
        public void WriteImportSummaryLog(String sDbName, 
                                          String sImportFile, 
                                          int    nModifyCount, 
                                          int    nDeletionCount,
                                          SlpArrayList scaleStsList)
        {
            try
            {
                theApp.theSetup.m_CustLog.WriteImportSummaryLog(sDbName,
                                                                sImportFile,
                                                                nModifyCount,
                                                                nDeletionCount,
                                                                scaleStsList);
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
            }   
        }

        /// <summary>
        /// Backs up all customer logs. As with the other void log calls, an exception is logged and
        /// then swallowed.
        /// </summary>
        public void BackupAllLog()
        {
            try
            {
                theApp.theSetup.m_CustLog.BackupAllLog();
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
            }   
        }

        /// <summary>
        /// Compacts all customer log files; a failure is logged in the same way.
        /// </summary>
        public void CompactAllLogFile()
        {
            try
            {
                theApp.theSetup.m_CustLog.CompactAllLogFile();
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
            }
        }

        /// <summary>
        /// Removes sales-transaction rows older than the configured number of keep days. It runs
        /// only on a standalone server with at least one database loaded, and only on the first
        /// database in theDbs.
        /// </summary>
        public void CompactSalesTransData()
        {
            try
            {
                if (theApp.m_bStandAlone && theApp.theDbs.Count > 0)
                {
                    // theDbs[0] is cast to SlpAppDb, and its TRANSACTIONDATA server table is taken
                    // by position in m_aTables.
                    SlpAppDb db = (SlpAppDb)theApp.theDbs[0];
                    SlpDbTable tableDst = db.m_tableTableSalesTransactionData;
                    SlpDbServerTable tableSrc = (SlpDbServerTable)db.m_aTables[(int)SlpDataTableId.TRANSACTIONDATA];
                                                
                    int nKeepdays = theApp.theSetup.m_GeneralSettings.m_nTransactionDataKeepDays;
                    // The cutoff is today's date at midnight minus the keep days. With nKeepdays =
                    // 30, rows dated earlier than midnight 30 days ago are selected.
                    DateTime timepickerLimit = System.DateTime.Now.Date - new TimeSpan(nKeepdays, 0, 0, 0);
                    DataTable dt = tableSrc.GetDataTable();
                      
                    SlpDbField dbFieldSalsedatetime = tableDst.GetField(SlpFieldID.SALES_DATE_TIME);
                    // The column name comes from the field definition in
                    // m_tableTableSalesTransactionData, while the rows come from the
                    // TRANSACTIONDATA server table. The filter compares that column with the
                    // cutoff in short-date form.
                    string strExpression = String.Format("{0} < '{1}'", dbFieldSalsedatetime.m_sName, timepickerLimit.ToShortDateString());
                    DataRow[] arrRowsForDelete = dt.Select(strExpression);
                    if (arrRowsForDelete.Length == 0)
                        return;
                    
                    // Rows are only marked deleted here, and UpdateChanges below writes the
                    // deletions. The log entry is written only when at least one row was removed.
                    for (int i = 0; i < arrRowsForDelete.Length; i++) 
                    {
                        arrRowsForDelete[i].Delete();
                    }
                    tableSrc.UpdateChanges(false, "", 0); 
                    string sMsg = String.Format(ResourceManage.GetString("MsgLogCompactProdData"), tableDst.m_sName);
                    theApp.m_EventLog.LogMessage(sMsg);
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
            }
        }

        /// <summary>
        /// When the corresponding general setting is enabled, merges split meat-cut files in the
        /// TransactionData folder into two combined files. Pieces whose names start with INMCTSP_
        /// are appended to INMCTSP.DAT in the order GetFiles returned them and then deleted;
        /// INMCTBP_ pieces go to INMCTBP.DAT in the same way. A missing folder ends the call.
        /// </summary>
        public void ConvertMeatCutFile()
        {
            if (theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(SlpSlmsSetting.PRTY_ENABLE_TAIWANCOSTCO))
            {
                String sFileNameMCTSP = theApp.m_sWorkDirectory + "\\" + "TransactionData\\" +"INMCTSP.DAT";
                String sFileNameMCTBP = theApp.m_sWorkDirectory + "\\" + "TransactionData\\" + "INMCTBP.DAT";
                DirectoryInfo folder = new DirectoryInfo(theApp.m_sWorkDirectory + "\\" + "TransactionData\\");
                if (folder.Exists == false)
                    return;
                FileInfo[] fileDatFrom = folder.GetFiles();
                Boolean bIsMctspExist = false;
                Boolean bIsMctbpExist = false;
                if (fileDatFrom.Length != 0)
                {
                    // The combined file is deleted whenever at least one matching piece exists, so
                    // the append that follows starts from an empty file and ends up holding only
                    // the current pieces. File.Delete does not throw when the file is absent.
                    for (int i = 0; i < fileDatFrom.Length; i++)
                    {
                        string sFileName = fileDatFrom[i].Name.ToString();
                        if (sFileName.StartsWith("INMCTSP_", StringComparison.Ordinal))
                        {
                            File.Delete(sFileNameMCTSP);
                            bIsMctspExist = true;
                        }
                        if (sFileName.StartsWith("INMCTBP_", StringComparison.Ordinal))
                        {
                            File.Delete(sFileNameMCTBP);
                            bIsMctbpExist = true;
                        }
                    }
                    if (bIsMctspExist)
                    {
                        // The writer opens in append mode with the system default encoding. Each
                        // piece is read whole, appended and then deleted.
                        StreamWriter sw = new StreamWriter(sFileNameMCTSP, true, System.Text.Encoding.Default);
                        for (int i = 0; i < fileDatFrom.Length; i++)
                        {
                            string sFileName = fileDatFrom[i].Name.ToString();
                            if (sFileName.StartsWith("INMCTSP_", StringComparison.Ordinal))
                            {
                                string strLinetxt = System.IO.File.ReadAllText(folder.FullName + sFileName);
                                sw.Write(strLinetxt);
                                System.IO.File.Delete(folder.FullName + sFileName);
                            }
                        }
                        sw.Close();
                    }
                    if (bIsMctbpExist)
                    {
                        StreamWriter sw = new StreamWriter(sFileNameMCTBP, true, System.Text.Encoding.Default);
                        for (int i = 0; i < fileDatFrom.Length; i++)
                        {
                            string sFileName = fileDatFrom[i].Name.ToString();
                            if (sFileName.StartsWith("INMCTBP_", StringComparison.Ordinal))
                            {
                                string strLinetxt = System.IO.File.ReadAllText(folder.FullName + sFileName);
                                sw.Write(strLinetxt);
                                System.IO.File.Delete(folder.FullName + sFileName);
                            }
                        }
                        sw.Close();
                    }

                }
            }
        }

        /// <summary>
        /// Builds a meat-cut file from the transaction table definition and its rows through the
        /// meat-cut test writer, only when the matching SlpUtils flag is set; otherwise nothing
        /// happens. sOutputDir is passed through unchanged.
        /// </summary>
        public void ConvertMeatCutFileForTWCSTC(SlpDbTable tableTranProd, DataTable dtTranProd, string sOutputDir = "")
        {
            if (SlpUtils.IsTaiwanAlrezaMeatCutTest)
            {
                TWCSTC_MeatCutTest mctFile = new TWCSTC_MeatCutTest();
                mctFile.CreateTWCSTCFile(tableTranProd, dtTranProd, sOutputDir);
            }
        }
        #endregion

        #region Scale Rules Engine Interface
        //----------------------------------------------------------------------------
        //
        // Scale Rules Engine
        //
        //----------------------------------------------------------------------------
        public SlpErrCode SendToPricerEslAllPlus(int nSessionId, bool bIsFirstTime)
        {
            // Exports every non-deleted PLU of each configured database through the ESL export
            // class, one export per database. With bIsFirstTime set, the run happens only if the
            // first-time marker file exists in the work directory, and the marker is deleted once
            // the run completes.
            SlpErrCode nErrCode = theApp.CheckSessionId(nSessionId);
            if (nErrCode != SlpErrCode.OK)
                return nErrCode;
            string firstTimePath = string.Empty;
            if (bIsFirstTime)
            {
                firstTimePath = Path.Combine(theApp.m_sWorkDirectory, "PricerEslFirstTime.slp");
                // A first-time call with no marker file ends here with OK and sends nothing.
                if (!File.Exists(firstTimePath))
                    return nErrCode;
            }


            try
            {
                lock (theApp.theDbs)
                {
                    foreach (SlpDbDef dbDef in theApp.theSetup.m_dbSettings.m_aDbDefs)
                    {
                        bool bAdded = false;
                        // A database that is not already loaded is referenced just for this export
                        // and released at the end of its iteration. A database that is already
                        // loaded is used without adding a reference.
                        SlpAppDb theDb = theApp.GetDbById(dbDef.m_nId);
                        if (theDb == null && theApp.AddRefForDbId(dbDef.m_nId))
                        { 
                            bAdded = true;
                            theDb = theApp.GetDbById(dbDef.m_nId);
                        }
                        if (theDb != null)
                        {
                            // While its PLU rows are read and exported, each database is also
                            // locked on its own object, inside the theDbs lock.
                            lock (theDb)
                            {
                                SlpDbServerTable theTable = theDb.GetServerTable((int)SlpInternalDataTableId.PLU);
                                // A missing PLU table ends the whole run at once with DbTableFull,
                                // so later databases are not sent.
                                if (theTable == null)
                                    return SlpErrCode.DbTableFull;
                                DataTable pluDt;
                                nErrCode = theTable.Get((SlpBatch)null, out pluDt);

                                if (nErrCode != SlpErrCode.OK)
                                    return nErrCode;
                                                                
                                // An empty filter with the sort "Plu_No" returns the current rows
                                // ordered by PLU number, so each export lists PLUs in ascending
                                // order.
                                DataRow[] dr = pluDt.Select("", "Plu_No");

                                SlpPricerESL.EslSendData eslRow = null;
                                List<SlpPricerESL.EslSendData> eslSendList = new List<SlpPricerESL.EslSendData>();
                                foreach (DataRow row in dr)
                                {
                                    if (row.RowState != DataRowState.Deleted)
                                    {
                                        eslRow = new SlpPricerESL.EslSendData();
                                        eslRow.OpType = DataOpType.Update;
                                        // Fields are read by column position. These casts unbox,
                                        // so each column must hold exactly the int or byte written
                                        // here; any other stored type throws InvalidCastException
                                        // and ends the run as InternalSoftError.
                                        eslRow.PluNo = (int)row[0];
                                        eslRow.PosCode = row[92].ToString();
                                        eslRow.SaleMode = (byte)row[2];
                                        eslRow.FixPrice = (int)row[63];
                                        eslRow.UnitPrice = (int)row[62];
                                        eslRow.Description = row[94].ToString();
                                        eslRow.EslDispPattern = (int)row[177];
                                        eslSendList.Add(eslRow);
                                    }
                                }
                                // An empty list produces no export. A failed export sets the
                                // result to InvalidParameter, but the loop still moves on to the
                                // next database.
                                if (eslSendList.Count > 0 && !new SlpPricerESL(dbDef.m_nId).ExportFile(eslSendList))
                                {
                                    nErrCode = SlpErrCode.InvalidParameter;
                                }
                            }
                        }

                        if (bAdded)
                            theApp.RemoveRefForDbId(dbDef.m_nId);                        
                    }
                }

                // The marker is removed only when this point is reached, so an early return or an
                // exception leaves it in place for the next first-time call.
                if (!string.IsNullOrEmpty(firstTimePath))
                {
                    SlpUtils.DeleteFile(firstTimePath);
                }
            }
            catch (Exception e)
            {
                nErrCode = SlpErrCode.InternalSoftError;
                theApp.m_EventLog.LogException(e);
            }
            return nErrCode;
        }

        #endregion
    }
}

/*
 * Keeps an in-memory index of batch definitions and their per-batch summaries, serialized through
 * SlpArchive, and derives each batch's file path, status text and Jet database definition.
 * SlpBatchIndex holds two parallel lists, batch defs and summaries, which AddBatchDef and
 * RemoveBatchDef keep aligned by position and ordered by ascending batch id. A summary groups
 * SlpBatchSummaryItem records per table id in a second pair of parallel lists. RefreshBatchSummary
 * sorts each table's items by record number so that IsIncluded can binary search them with
 * BatchSummaryComparer. The index methods lock on the index object itself, and nested calls such
 * as AddBatchDef using UnusedBatchId re-enter that same lock.
 */
using System;
using System.Collections;
using System.IO;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.Setup
{
    /// <summary>
    /// Orders summary items by m_nRecNo alone, so table id and update flag play no part and items
    /// with equal record numbers compare as equal; both arguments must be SlpBatchSummaryItem or
    /// the casts throw.
    /// </summary>
    public class BatchSummaryComparer : IComparer // For sorting the items in the list by recno.
    {
        public BatchSummaryComparer()
        {
        }
        public int Compare(object x, object y)
        {
	        SlpBatchSummaryItem a = (SlpBatchSummaryItem)x;
	        SlpBatchSummaryItem b = (SlpBatchSummaryItem)y;
	        // Comparing rather than subtracting keeps the sign right even for extremes such as
	        // int.MinValue against int.MaxValue.
	        if ( a.m_nRecNo == b.m_nRecNo) return 0;
	        return ((a.m_nRecNo < b.m_nRecNo)? -1 : 1);
        }
    }

    [Serializable()]
    public class SlpBatchSummaryItem : ISlpSetupItem
    {
        public int m_nRecNo;
        public int m_nTableId;
        public bool m_bIsUpdate;
        public string m_sSummary;
		/// <summary>
		/// Starts true, so an item counts as included until something clears the flag.
		/// </summary>
		public bool m_bInclude = true;

        public SlpBatchSummaryItem()
        {
        }

        /// <summary>
        /// The fields pass by ref in a fixed order, and that order is the stored layout, so
        /// reordering these calls breaks existing archives.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);

            ar.SerializeInt32(ref m_nRecNo);
            ar.SerializeInt32(ref m_nTableId);
            ar.SerializeBoolean(ref m_bIsUpdate);
            ar.SerializeString(ref m_sSummary);
			ar.SerializeBoolean(ref m_bInclude);
        }
    }

    [Serializable()]
    public class SlpBatchSummary : ISlpSetupItem
    {
        /// <summary>
        /// Stays -1 until AddBatchDef or RefreshBatchSummary gives it the owning batch's id.
        /// </summary>
        public int m_nId = -1;
        /// <summary>
        /// Parallel to m_aTableSummaries: the table id at position i owns the SlpArrayList of items
        /// at position i.
        /// </summary>
        public SlpArrayList m_aTableIds = new SlpArrayList();
        public SlpArrayList m_aTableSummaries = new SlpArrayList(); 
        
        public SlpBatchSummary()
        {
        }

        public void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);

            ar.SerializeInt32(ref m_nId);
            m_aTableIds.SlpSerialize(ar);
            m_aTableSummaries.SlpSerialize(ar);
        }

		/// <summary>
		/// Answers true unless an item exists for the same table, the same record number and the
		/// same update flag, in which case that item's m_bInclude decides. Example: an unknown
		/// table gives true; a stored item (table 5, rec 12, update, excluded) queried as (5, 12,
		/// not update) also gives true, because the flags differ.
		/// </summary>
		public bool IsIncluded(int nTableId, int nRecNo, bool bIsUpdate)
		{
			int i = m_aTableIds.IndexOf(nTableId);
			if ( i < 0) return true;

			// A probe item: only m_nRecNo matters to the comparer.
			SlpBatchSummaryItem item = new SlpBatchSummaryItem();
			item.m_nRecNo = nRecNo;
			item.m_nTableId = nTableId;
			SlpArrayList aSummaries = (SlpArrayList)m_aTableSummaries[i];
			// Valid only while the list is sorted ascending by record number, as
			// RefreshBatchSummary leaves it; when several items share a record number, the search
			// may land on any one of them.
			i = aSummaries.BinarySearch(item, new BatchSummaryComparer() );
			if ( i < 0) return true;
			item = (SlpBatchSummaryItem)aSummaries[i];
			if ( item.m_bIsUpdate != bIsUpdate) return true;
			return item.m_bInclude;
		}

		/// <summary>
		/// Appends without sorting; an unseen table id gets a new empty list at the end of both
		/// parallel lists, so their positions stay aligned.
		/// </summary>
		public void AddSummaryItem(int nTableId, SlpBatchSummaryItem item)
		{
			int i = m_aTableIds.IndexOf(nTableId);
			if ( i < 0)
			{
				i = m_aTableIds.Count;
				m_aTableIds.Add(nTableId);
				m_aTableSummaries.Add(new SlpArrayList());
			}
			((SlpArrayList)m_aTableSummaries[i]).Add(item);
		}
    }

    [Serializable()]
    public class SlpBatchDef : ISlpSetupItem
    {
        /// <summary>
        /// -1 marks a def not yet registered; Status reports it as new, and AddBatchDef replaces
        /// it.
        /// </summary>
        public int    m_nId = -1;
        public string m_sName = "";
        public int    m_nDbId = -1;
        /// <summary>
        /// Defaults to pending. NextExecTime considers only pending defs, and UpdateBatchDef sets
        /// this back to true when scheduling changes.
        /// </summary>
        public bool   m_bIsPending = true;
        public bool   m_bScheduleLoad;
        public DateTime m_dtScheduleLoadTime = DateTime.Now;
        public string m_sCreateUser = "";
        public DateTime m_dtDateCreated;
        public string m_sModifyUser = "";
        public DateTime m_dtDateModified;
        public string m_sLoadUser = "";
        public DateTime m_dtDateLoaded = DateTime.MinValue;
        public SlpErrCode m_nLoadResult;

        /// <summary>
        /// Created and modified dates get the same instant.
        /// </summary>
        public SlpBatchDef()
        {
            m_dtDateCreated = DateTime.Now;
            m_dtDateModified = m_dtDateCreated;
        }

        /// <summary>
        /// The archive order differs from the declaration order; for example, m_bScheduleLoad comes
        /// after the load date. Only this sequence matters for compatibility.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);

            ar.SerializeInt32(ref m_nId);
            ar.SerializeString(ref m_sName);
            ar.SerializeInt32(ref m_nDbId);
            ar.SerializeString(ref m_sCreateUser);
            ar.SerializeDate(ref m_dtDateCreated);
            ar.SerializeString(ref m_sModifyUser);
            ar.SerializeDate(ref m_dtDateModified);
            ar.SerializeString(ref m_sLoadUser);
            ar.SerializeDate(ref m_dtDateLoaded);
            ar.SerializeBoolean(ref m_bScheduleLoad);
            ar.SerializeDate(ref m_dtScheduleLoadTime);
            ar.SerializeBoolean(ref m_bIsPending);
            // The enum goes through an int local because SerializeInt32 needs an Int32 ref, and it
            // is assigned back so that a read value reaches the field.
            int n = (int)m_nLoadResult;
            ar.SerializeInt32(ref n);
            m_nLoadResult = (SlpErrCode) n;
        }

        /// <summary>
        /// Copies every serialized field, the id included.
        /// </summary>
        public void Copy(SlpBatchDef src)
        {
            m_nId = src.m_nId;
            m_sName = src.m_sName;
            m_nDbId = src.m_nDbId;
            m_sCreateUser = src.m_sCreateUser;
            m_dtDateCreated = src.m_dtDateCreated;
            m_sModifyUser = src.m_sModifyUser;
            m_dtDateModified = src.m_dtDateModified;
            m_sLoadUser = src.m_sLoadUser;
            m_dtDateLoaded = src.m_dtDateLoaded;
            m_bScheduleLoad = src.m_bScheduleLoad;
            m_dtScheduleLoadTime = src.m_dtScheduleLoadTime;
            m_bIsPending = src.m_bIsPending;
			m_nLoadResult = src.m_nLoadResult;
        }

        public string BatchFileName
        {
            get
            {
                // For id 7 this yields "\SlpBatch7.bch", appended to BatchFolder, so the full path
                // ends in "\Batches\SlpBatch7.bch"; the leading backslash is needed because
                // BatchFolder has no trailing separator.
                string strFName = string.Format(@"\SlpBatch{0}.bch", m_nId);
                return SlpBatchIndex.BatchFolder + strFName;
            }
        }

        public string Status
        {
            get
            {
                // Order matters: a new def is also pending by default, so the id check must come
                // first. Any load result other than OK reports an error.
                if ( m_nId < 0) return Resource.ResourceManage.GetString("TitleNew");
                if ( m_bIsPending) return Resource.ResourceManage.GetString("TitlePending");
                if( m_nLoadResult == SlpErrCode.OK) return Resource.ResourceManage.GetString("TitleLoaded");
                return Resource.ResourceManage.GetString("TitleLoadError");
            }
        }

        public SlpDbDef DbDef
        {
            get
            {
                // A fresh SlpDbDef is built on every read, so changes to the returned object are
                // not kept on the batch def.
                SlpDbDef dbDef = new SlpDbDef();
                dbDef.m_nDbEngine = SlpDbEngine.Jet;
                dbDef.m_sName = m_sName;
                dbDef.m_sDbName = BatchFileName;
                dbDef.m_bIsBatchDb = true;
                return dbDef;
            }
        }
    }

    [Serializable()]
    public class SlpBatchIndex : SlpSetupContainer
    {
        /// <summary>
        /// Parallel to m_aBatchSummaries and kept sorted by ascending batch id.
        /// </summary>
        public SlpArrayList m_aBatchDefs = new SlpArrayList();
        public SlpArrayList m_aBatchSummaries = new SlpArrayList();

        public SlpBatchIndex()
        {
        }

        public override void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);

            m_aBatchDefs.SlpSerialize(ar);
            m_aBatchSummaries.SlpSerialize(ar);
        }

        public static string BatchFolder
        {
            get
            {
                return SlpApp.theApp.m_sWorkDirectory + @"\Batches";
            }
        }

        public static string IndexFileName
        {
            get
            {
                return BatchFolder + @"\BatchIndex.cfg";
            }
        }

        /// <summary>
        /// Get the next batch execution time.
        /// </summary>
        public DateTime NextExecTime
        {
            get
            {
                // MaxValue is a sentinel. The result is the earliest schedule time among defs that
                // are both pending and scheduled, or MinValue when there are none. Example:
                // pending scheduled times 10:00 and 09:30 give 09:30.
                DateTime dt = DateTime.MaxValue;
                lock(this)
                {
                    foreach(SlpBatchDef batchDef in m_aBatchDefs)
                    {
                        if ( batchDef.m_bIsPending && batchDef.m_bScheduleLoad && batchDef.m_dtScheduleLoadTime < dt)
                            dt = batchDef.m_dtScheduleLoadTime;
                    }
                }
                if ( dt == DateTime.MaxValue) 
                {                    
                    return DateTime.MinValue;
                }
                return dt;
            }
        }

        /// <summary>
        /// Find an unused batch id.
        /// </summary>
        public int UnusedBatchId
        {
            get
            {
                int nId;
                lock(this)
                {
                    // Relies on the list being sorted with ids starting at 0, so the first
                    // position whose id differs from its index is a free id. Ids 0,1,3 give 2; ids
                    // 0,1,2 give the count, 3; an empty list gives 0.
                    for( nId=0; nId<m_aBatchDefs.Count; nId++)
                    {
                        if ( ((SlpBatchDef)m_aBatchDefs[nId]).m_nId != nId)
                        {
                            return nId;
                        }
                    }
                }
                return nId;
            }
        }

        /// <summary>
        /// Add a batch def.
        /// </summary>
        /// <returns>New batch id.</returns>
        public int AddBatchDef(SlpBatchDef batchDef, SlpDb db)
        {
            // Reset so that a failure before the id is assigned returns -1.
            batchDef.m_nId = -1;
            lock(this)
            {
                try
                {
                    batchDef.m_nId = UnusedBatchId;
                    batchDef.m_nDbId = db.m_dbDef.m_nId;

                    int i;
                    SlpBatchDef curBatchDef;
                    SlpBatchSummary batchSummary = new SlpBatchSummary();
                    // The summary carries the same id, so GetBatchSummary can find it.
                    batchSummary.m_nId = batchDef.m_nId;

                    // Inserting before the first larger id keeps both lists sorted and at matching
                    // positions. For ids 0,1,3, a new id 2 lands at position 2.
                    for ( i=0; i<m_aBatchDefs.Count; i++)
                    {
                        curBatchDef = (SlpBatchDef)m_aBatchDefs[i];
                        if ( batchDef.m_nId < curBatchDef.m_nId)
                        {
                            m_aBatchDefs.Insert(i, batchDef);
                            m_aBatchSummaries.Insert(i, batchSummary);
                            return batchDef.m_nId;
                        }
                    }
                    m_aBatchDefs.Add(batchDef);
                    m_aBatchSummaries.Add(batchSummary);
                }
                catch( Exception ex)
                {
                    SlpApp.theApp.m_EventLog.LogException(ex);
                }
            }
            return batchDef.m_nId;
        }

        /// <summary>
        /// Remove the specified batch def from the index; also delete the batch DB file.
        /// </summary>
        public void RemoveBatchDef(int nBatchId)
        {
            // Removes the def and its summary at the same position, then deletes the batch file;
            // exceptions, including file errors, are logged and not rethrown.
            lock(this)
            {
                try
                {
                    for ( int i=0; i< m_aBatchDefs.Count; i++)
                    {
                        SlpBatchDef batchDef = (SlpBatchDef)m_aBatchDefs[i];
                        if ( batchDef.m_nId == nBatchId)
                        {
                            m_aBatchDefs.RemoveAt(i);
                            m_aBatchSummaries.RemoveAt(i);

                            // Also delete batch file itself, if it exists.
                            if ( File.Exists(batchDef.BatchFileName))
                                File.Delete(batchDef.BatchFileName);
                        }
                    }
                }
                catch( Exception ex)
                {
                    SlpApp.theApp.m_EventLog.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Retrieve the batch def.
        /// </summary>
        /// <returns>Batch def or null otherwise.</returns>
        public SlpBatchDef GetBatchDef(int nBatchId)
        {
            // Returns the registered instance itself, so any change a caller makes edits the index
            // directly.
            lock(this)
            {
                try
                {
                    foreach( SlpBatchDef batchDef in m_aBatchDefs)
                    {
                        if ( batchDef.m_nId == nBatchId) 
                        {
                            return batchDef;
                        }
                    }			
                }
                catch( Exception ex)
                {
                    SlpApp.theApp.m_EventLog.LogException(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Update the batch def.
        /// </summary>
        public SlpErrCode UpdateBatchDef(SlpBatchDef batchDef)
        {
            // Only the name, the schedule flag and the schedule time are copied. Pending is set
            // again when scheduling is switched on or its time changes; switching it off leaves
            // pending as it was.
            SlpErrCode eCode = SlpErrCode.OK;
            // An id that is not registered returns BatchNotExist.
            SlpBatchDef registeredDef = GetBatchDef(batchDef.m_nId);
            if ( registeredDef == null) return SlpErrCode.BatchNotExist;

            lock (this)
            {
                try
                {
                    if ( batchDef.m_bScheduleLoad)
                    {
                        if ( !registeredDef.m_bScheduleLoad)
                            registeredDef.m_bIsPending = true;
                        else if ( batchDef.m_dtScheduleLoadTime != registeredDef.m_dtScheduleLoadTime)
                            registeredDef.m_bIsPending = true;
                    }
                    registeredDef.m_sName = batchDef.m_sName;
                    registeredDef.m_bScheduleLoad = batchDef.m_bScheduleLoad;
                    registeredDef.m_dtScheduleLoadTime = batchDef.m_dtScheduleLoadTime;
                }
                catch( Exception ex)
                {
                    // Any exception becomes InternalSoftError after logging.
                    eCode = SlpErrCode.InternalSoftError;
                    SlpApp.theApp.m_EventLog.LogException(ex);
                }
            }
            return eCode;
        }

        /// <summary>
        /// Retrieve the batch summary.
        /// </summary>
        /// <returns>Batch summary or null otherwise.</returns>
        public SlpBatchSummary GetBatchSummary( int nBatchId)
        {
            lock(this)
            {
                try
                {
                    // Found by matching m_nId rather than by position.
                    for ( int i=0; i< m_aBatchSummaries.Count; i++)
                    {
                        if ( ((SlpBatchSummary)m_aBatchSummaries[i]).m_nId == nBatchId) 
                        {
                            return (SlpBatchSummary)m_aBatchSummaries[i];
                        }
                    }
                }
                catch( Exception ex)
                {
                    SlpApp.theApp.m_EventLog.LogException(ex);
                }
            }
            return null;
        }

		/// <summary>
		/// Update the batch summary; this updates only the "include" setting, a potentially important distinction.
		/// </summary>
		public void UpdateBatchSummary(SlpBatchSummary batchSummary)
		{
			// Only each registered item's include flag changes, and it takes the incoming
			// summary's IsIncluded answer. Items the incoming summary lacks therefore become
			// included, and its per-table lists must be sorted for the binary search to work.
			SlpBatchSummary registered = GetBatchSummary(batchSummary.m_nId);
			if ( registered == null) return;

			lock (this)
			{
				int nCnt = registered.m_aTableIds.Count;
				for ( int nTable=0; nTable< nCnt ; nTable++)
				{
					int nTableId = (int)registered.m_aTableIds[nTable];
					foreach( SlpBatchSummaryItem item in (SlpArrayList)registered.m_aTableSummaries[nTable])
					{
						item.m_bInclude = batchSummary.IsIncluded(nTableId, item.m_nRecNo, item.m_bIsUpdate);
					}
				}
			}
		}

        /// <summary>
        /// Add previously unregistered summary.
        /// </summary>
        public void RefreshBatchSummary(int nBatchId, SlpBatchSummary batchSummary)
        {
            // Replaces the summary only when a slot with this id already exists; otherwise nothing
            // is stored.
            lock(this)
            {
                for ( int i=0; i< m_aBatchSummaries.Count; i++)
                {
                    if ( ((SlpBatchSummary)m_aBatchSummaries[i]).m_nId == nBatchId) 
                    {
                        batchSummary.m_nId = nBatchId;
                        // The caller's object becomes the registered one by reference. Its
                        // per-table lists are then sorted so that IsIncluded can binary search
                        // them.
                        m_aBatchSummaries[i] = batchSummary;
                        // Sort the arrays by recno.
                        BatchSummaryComparer comp = new BatchSummaryComparer();
                        foreach(SlpArrayList subList in batchSummary.m_aTableSummaries)
                        {
                            subList.Sort(comp);
                        };

                        return;
                    }
                }
            }
        }
    }
}

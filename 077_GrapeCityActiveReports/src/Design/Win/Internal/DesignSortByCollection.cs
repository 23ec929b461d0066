/*
 * Keeps a list of DesignSortBy wrappers in step with a model sort collection. The constructor
 * wraps every existing entry with this collection as its owner. The Commit overrides copy inserts,
 * removals, replacements or a full rebuild onto the model collection, each unwrapping a
 * DesignSortBy to its model entry.
 */
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignSortByCollection : CompositeCollectionBase
    {
        private PageReportModel.SortByCollection wrappedCollection;

        public DesignSortByCollection(PageReportModel.SortByCollection wrappedCollection, string designStateName, object stateOwner)
            : base(wrappedCollection, designStateName, stateOwner)
        {
            this.wrappedCollection = wrappedCollection;
            foreach (PageReportModel.SortBy sortBy in wrappedCollection)
            {
                InnerList.Add(new DesignSortBy(this, sortBy));
            }
        }

        public DesignSortBy this[int index]
        {
            get { return List[index] as DesignSortBy; }
        }
        public int Add(PageReportModel.SortBy designSortBy)
        {
            return Add(new DesignSortBy(this, designSortBy));
        }
        public int Add(DesignSortBy sortBy)
        {
            return List.Add(sortBy);
        }

        protected override void CommitAll()
        {
            // Rebuilds the model collection in wrapper order, so both hold the same entries in the
            // same order.
            wrappedCollection.Clear();
            foreach (DesignSortBy sortBy in this)
            {
                PageReportModel.SortBy innerSortBy = (PageReportModel.SortBy)sortBy;
                wrappedCollection.Add(innerSortBy);
            }
        }

        protected override void CommitInsert(int index)
        {
            // The model entry is placed at the same index the wrapper occupies.
            wrappedCollection.Insert(index, (PageReportModel.SortBy)this[index]);
        }

        protected override void CommitRemove(object RemovedObject)
        {
            wrappedCollection.Remove((PageReportModel.SortBy)(DesignSortBy)RemovedObject);
        }

        protected override void CommitSet(int index)
        {
            // An index at or past the model count is skipped; for example, with three entries,
            // index 3 changes nothing.
            if (wrappedCollection.Count <= index)
                return;
            else
                wrappedCollection[index] = (PageReportModel.SortBy)this[index];
        }

        /// <summary>
        /// Unwraps to the model sort collection this object mirrors.
        /// </summary>
        public static explicit operator PageReportModel.SortByCollection(DesignSortByCollection designSortCollection)
        {
            return designSortCollection.wrappedCollection;
        }
    }
}

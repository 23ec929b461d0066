/*
 * Keeps a list of DesignFilter2 wrappers in step with a list of model filters. The constructor
 * wraps every existing filter, and the Commit overrides mirror inserts, removals, replacements or
 * a full rebuild onto the wrapped list, each unwrapping a DesignFilter2 to its model filter.
 * Disposing the collection disposes every wrapper, so they stop listening to their filter values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignFilterCollection : CompositeCollectionBase, IDisposable
    {
        private readonly IList<PageReportModel.Filter> wrappedCollection;
        private bool isDisposed;
        public DesignFilterCollection(IList<PageReportModel.Filter> wrappedCollection, string designStateName, object stateOwner)
            : base(wrappedCollection, designStateName, stateOwner)
        {
            this.wrappedCollection = wrappedCollection;
            foreach (PageReportModel.Filter filter in wrappedCollection)
            {
                // Each wrapper is given this collection as its owner, so its commits report back
                // here.
                InnerList.Add(new DesignFilter2(this, filter));
            }
        }
        public DesignFilter2 this[int index]
        {
            get { return List[index] as DesignFilter2; }
        }
        public int Add(PageReportModel.Filter designFilter)
        {
            return Add(new DesignFilter2(this, designFilter));
        }
        public int Add(DesignFilter2 filter)
        {
            return List.Add(filter);
        }
        protected override void CommitAll()
        {
            // Rebuilds the model list from scratch in wrapper order, so both lists end with the
            // same filters in the same order.
            wrappedCollection.Clear();
            foreach (DesignFilter2 filter in this)
            {
                PageReportModel.Filter innerFilter = (PageReportModel.Filter)filter;
                wrappedCollection.Add(innerFilter);
            }
        }

        protected override void CommitInsert(int index)
        {
            // The model filter goes into the same position the wrapper already holds in this
            // collection.
            wrappedCollection.Insert(index, (PageReportModel.Filter)this[index]);
        }

        protected override void CommitRemove(object RemovedObject)
        {
            wrappedCollection.Remove((PageReportModel.Filter)(DesignFilter2)RemovedObject);
        }

        protected override void CommitSet(int index)
        {
            // An index at or past the end of the model list is ignored; for example, with two
            // model filters, index 2 is skipped.
            if (wrappedCollection.Count <= index)
                return;
            else
                wrappedCollection[index] = (PageReportModel.Filter)this[index];
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // Each wrapper unhooks from its filter values; a second Dispose returns early.
            foreach (var designFilter in this)
            {
                ((DesignFilter2)designFilter).Dispose();
            }

            isDisposed = true;
        }

        #endregion
    }
}

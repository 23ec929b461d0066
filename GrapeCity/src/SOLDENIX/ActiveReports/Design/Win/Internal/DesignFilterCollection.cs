using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// DesignFilterCollection is a wrapper for the wrapped IList of <see cref="Filter"/>
    /// instances. comparable to <see cref="DesignGrouping"/>, this is a observable
    /// collectionwrapper which provides convenience APIs to the application and convenient synconization to the wrapped IList.
    /// </summary>
    internal sealed class DesignFilterCollection : CompositeCollection, IDisposable
	{
		#region --- private fields ---
		readonly IList<Filter> wrappedCollection;
		bool isDisposed;
		#endregion

		#region --- constructors ---

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignFilterCollection" /> class.
		/// </summary>
		/// <param name="filtersCollection">The filters collection.</param>
		/// <param name="wrappedPropertyName">Name of the wrapped property.</param>
		/// <param name="ownerInstance">The owner instance.</param>
		public DesignFilterCollection(IList<Filter> filtersCollection, string wrappedPropertyName, object ownerInstance)
			: base(filtersCollection, wrappedPropertyName, ownerInstance)
		{
			wrappedCollection = filtersCollection;
			// Filled through InnerList to load the existing filters without running the commit
			// overrides.
			foreach (var filter in filtersCollection)
				InnerList.Add(new DesignFilter2(this, filter));
		}
		#endregion

		#region --- public properties ---


		/// <summary>
		/// Gets the <see cref="DesignFilter2"/> at the specified index.
		/// </summary>
		public DesignFilter2 this[int index]
		{
			get { return this.List[index] as DesignFilter2; }
		}
		#endregion

		#region --- Add Methods ---

		/// <summary>
		/// Adds the specified filter to the collection.
		/// </summary>
		/// <param name="filter">The filter to add.</param>
		/// <returns>The index where the filter was added.</returns>
		public int Add(Filter filter)
		{
			return Add(new DesignFilter2(this, filter));
		}

		/// <summary>
		/// Add the specified filter wrapper to the collection.
		/// </summary>
		/// <param name="filter">The filter wrapper of the filter to add to the collection.</param>
		/// <returns>The index where the filter was added.</returns>
		public int Add(DesignFilter2 filter)
		{
			return this.List.Add(filter);
		} 
		#endregion

		#region --- CompositeCollection overrides ---

		protected override void CommitAll()
		{
			// A full commit rebuilds the model list from the wrappers, dropping any filter that
			// has no wrapper.
			wrappedCollection.Clear();
			foreach (DesignFilter2 filter in this)
				wrappedCollection.Add((Filter)filter);
		}

		protected override void CommitInsert(int index)
		{
			// Assumes the wrapper is already in this list at index, so both lists have the same
			// position.
			wrappedCollection.Insert(index, (Filter)this[index]);
		}

		protected override void CommitRemove(object item)
		{
			wrappedCollection.Remove((Filter)(DesignFilter2)item);
		}

		protected override void CommitSet(int index)
		{
			// An index past the end of the model list is ignored instead of throwing.
			if (wrappedCollection.Count <= index)
				return;
			wrappedCollection[index] = (Filter)this[index];
		}
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
            if (this.isDisposed)
				return;
			// Each filter wrapper is disposed so its handlers leave the model's value lists.
			foreach (DesignFilter2 filter in (IList)this)
				filter.Dispose();
            this.isDisposed = true;
		}

		#endregion
	}
}

using System;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// DesignSortByCollection is a wrapper for the wrapped IList of <see cref="SortBy"/>
	/// instances. Comparable to <see cref="DesignGrouping"/>, this is a observable
	/// collectionwrapper which provides convenience APIs to the application and convenient synconization to the wrapped IList.
	/// </summary>
	internal sealed class DesignSortByCollection : CompositeCollection
	{
		SortByCollection wrappedCollection;

		#region --- constructors ---

		/// <summary>
		/// Initializes a new instance of the <see cref="DesignSortByCollection" /> class.
		/// </summary>
		public DesignSortByCollection(SortByCollection sortBys, string wrappedPropertyName, object ownerInstance) 
			: base(sortBys, wrappedPropertyName, ownerInstance)
		{
			this.wrappedCollection = sortBys;
			// Filled through InnerList to load the existing entries without running the commit
			// overrides.
			foreach (SortBy info in sortBys)
				InnerList.Add(new DesignSortBy(this, info));
		}
		#endregion

		#region --- public properties ---


		/// <summary>
		/// Gets the <see cref="DesignSortBy"/> at the specified index.
		/// </summary>
		public DesignSortBy this[int index]
		{
			get { return this.List[index] as DesignSortBy; }
		}
		#endregion

		#region --- Add Methods ---

		/// <summary>
		/// Adds the specified SortBy to the collection.
		/// </summary>
		/// <param name="sortBy">the SortBy to add to the collection.</param>
		/// <returns>The index where to SortBy was added.</returns>
		public int Add(SortBy sortBy)
		{
			return Add(new DesignSortBy(this, sortBy));
		}

		/// <summary>
		/// Add the specified  SortBy wrapper to the collection.
		/// </summary>
		/// <param name="sortBy">The SortBy wrapper of the filter to add to the collection.</param>
		/// <returns>The index where the SortBy wrapper was added.</returns>
		public int Add(DesignSortBy sortBy)
		{
			return this.List.Add(sortBy);
		} 
		#endregion

		#region --- CompositeCollection overrides ---

		protected override void CommitAll()
		{
			// A full commit rebuilds the model collection in wrapper order.
			wrappedCollection.Clear();
			foreach (DesignSortBy filter in this)
				wrappedCollection.Add((SortBy)filter);
		}

		protected override void CommitInsert(int index)
		{
			wrappedCollection.Insert(index, (SortBy)this[index]);
		}

		protected override void CommitRemove(object item)
		{
			wrappedCollection.Remove((SortBy)(DesignSortBy)item);
		}

		protected override void CommitSet(int index)
		{
			// An index past the end of the model collection is ignored instead of throwing.
			if (wrappedCollection.Count <= index)
				return;
			wrappedCollection[index] = (SortBy)this[index];
		}
		#endregion

		public static explicit operator SortByCollection(DesignSortByCollection designSortCollection)
		{
			return designSortCollection.wrappedCollection;
		}
    }
}

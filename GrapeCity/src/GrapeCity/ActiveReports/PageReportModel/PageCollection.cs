using System.Collections;
using System.Collections.Generic;


namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines a collection of <see cref="Page"/> objects.
	/// </summary>
	/// <seealso cref="System.Collections.Generic.IList{Page}" />
	public sealed  class PageCollection: IList<Page>
	{
		/// <summary>
		/// The backing list is private. Every addition goes through Add, Insert or the indexer, and
		/// all three raise ItemAdded.
		/// </summary>
		private readonly List<Page> _list =new List<Page>();

		/// <summary>
		/// Occurs when an item is added to this collection.
		/// </summary>
		public event PageCollectionEventHandler ItemAdded;

		#region IList<Page> Members

		/// <summary>
		/// Gets or sets a <see cref="Page"/> object at the specified index.
		/// </summary>
		public Page this[int index]
		{
			get { return _list[index]; }
			// Replacing an entry raises ItemAdded for the new page. The page being replaced gets
			// no event.
			set { _list[index] = value; OnItemAdded(new PageCollectionEventArgs(value));}
		}

		/// <summary>
		/// Adds a page to the capacity of the collection.
		/// </summary>
		/// <param name="value">The value.</param>
		public void Add(Page value)
		{
			// The event fires after the list change, so handlers already see the page in the
			// collection.
			_list.Add(value);
			OnItemAdded(new PageCollectionEventArgs(value));
		}

		/// <summary>
		/// Determines the index of a specific item in the collection.
		/// </summary>
		/// <param name="item">The object to locate in the collection.</param>
		public int IndexOf(Page item)
		{
			return _list.IndexOf(item);
		}

		/// <summary>
		/// Inserts an item to the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="value">The object to insert into the collection.</param>
		public void Insert(int index, Page value)
		{
			// An invalid index makes List throw before the event is raised, so no notice goes out
			// for a failed insert.
			_list.Insert(index, value);
			OnItemAdded(new PageCollectionEventArgs(value));
		}

		/// <summary>
		/// Copies the elements of the <see cref="PageCollection"/> to an <see cref="T:Page[]"/>,
		/// starting at a particular <see cref="T:Page[]"/> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="T:Page[]"/> that is the destination of the elements copied.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Page[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the collection.
		/// </summary>
		/// <param name="value">The object to remove from the collection.</param>
		/// <returns>Returns true if item is successfully removed; otherwise, false. 
		/// This method also returns false if item was not found in the collection.</returns>
		public bool Remove(Page value)
		{
			// Remove, RemoveAt and Clear raise no event. Only additions are announced.
			return _list.Remove(value);
		}

		/// <summary>
		/// Copies the elements of the collection to a new array.
		/// </summary>
		/// <returns>An array containing copies of the elements of the collection.</returns>
		public Page[] ToArray()
		{
			return _list.ToArray();
		}

		#endregion

		#region IEnumerable<Page> Members

		/// <summary>
		/// Both enumerators come from the same List. Changing the collection while enumerating
		/// throws InvalidOperationException.
		/// </summary>
		IEnumerator<Page> IEnumerable<Page>.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through the collection.</returns>
		public IEnumerator GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		#endregion

		#region ICollection<Page> Members

		/// <summary>
		/// Gets the number of elements actually contained in this collection
		/// </summary>
		/// <value>The count.</value>
		public int Count
		{
			get
			{
				return _list.Count;
			}
		}

        /// <summary>
        /// Removes the <see cref="Page"/> object at the specified index of this collection.
        /// </summary>
        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

		/// <summary>
		/// Gets a value indicating whether this collection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				// The collection is always writable.
				return false;
			}
		}

		/// <summary>
		/// Removes all the <see cref="Page" /> objects from this collection.
		/// </summary>
		public void Clear()
		{
			_list.Clear();
		}

		/// <summary>
		/// Determines whether this collection contains a specified <see cref="Page"/> object.
		/// </summary>
		/// <param name="item">The object to locate in the collection.</param>
		public bool Contains(Page item)
		{
			return _list.Contains(item);
		}

		#endregion

		#region private void OnItemAdded(PageCollectionEventArgs val)
		private void  OnItemAdded(PageCollectionEventArgs args)
		{
			// The handler is copied to a local so that an unsubscribe between the null check and
			// the call cannot cause a null invocation.
			PageCollectionEventHandler changed = ItemAdded;
			if (changed != null)
				changed(this, args);
		}
		#endregion
		
	}
}

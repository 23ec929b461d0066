using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
	/// <summary>
	/// Collection of <see cref="DataObjectNavigator"/> objects.
	/// </summary>
	[Serializable]
	internal sealed class DataObjectNavigatorCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets an element at the specified index in collection.
		/// </summary>
		/// <param name="index"><see cref="int"/> value of index.</param>
		/// <returns><see cref="DataObjectNavigator"/> object.</returns>
		public DataObjectNavigator this[int index]
		{
			// The "as" cast gives null for an element that is not a DataObjectNavigator instead of
			// throwing.
			get { return this.List[index] as DataObjectNavigator; }
			set { this.List[index] = value; }
		}

		/// <summary>
		/// Determines whether the collection contains a specific element.
		/// </summary>
		/// <param name="value"><see cref="DataObjectNavigator"/> object.</param>
		/// <returns><b>true</b> if the collection contains the specified value; otherwise, <b>false</b>.</returns>
		public bool Contains(DataObjectNavigator value)
		{
			// Goes through InnerList, so no CollectionBase hooks run; Contains uses default
			// reference equality because DataObjectNavigator does not override Equals.
			return this.InnerList.Contains(value);
		}

		/// <summary>
		/// Adds an element to the end of the collection.
		/// </summary>
		/// <param name="value"><see cref="DataObjectNavigator"/> object.</param>
		/// <returns>The collection index at which the <i>value</i> has been added.</returns>
		public int Add(DataObjectNavigator value)
		{
			// Goes through List, so the CollectionBase insert hooks run; duplicates and null are
			// not rejected here.
			return this.List.Add(value);
		}

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index"><see cref="int"/> value of index.</param>
		/// <param name="value"><see cref="DataObjectNavigator"/> object to insert.</param>
		public void Insert(int index, DataObjectNavigator value)
		{
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Returns the index of a specific element in the collection.
		/// </summary>
		/// <param name="value"><see cref="DataObjectNavigator"/> object.</param>
		/// <returns>
		/// The index of <i>value</i> if found in the collection; otherwise, -1.
		/// </returns>
		public int IndexOf(DataObjectNavigator value)
		{
			// Returns -1 when the value is not found; matching uses the same reference equality as
			// Contains.
			return this.List.IndexOf(value);
		}

		/// <summary>
		/// Removes the specified element from the collection.
		/// </summary>
		/// <param name="value"><see cref="DataObjectNavigator"/> object.</param>
		public void Remove(DataObjectNavigator value)
		{
			// Removes only the first matching element; CollectionBase throws ArgumentException
			// when the value is absent.
			this.List.Remove(value);
		}
	}
}

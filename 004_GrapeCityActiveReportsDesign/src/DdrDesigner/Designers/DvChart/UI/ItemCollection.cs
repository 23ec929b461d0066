using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// Represents the collection of items.
	/// </summary>
	abstract class ItemCollection<T> : IItemCollection<T>
	{
		private List<T> _items;

		/// <summary>Initializes a new instance of the <see cref="ItemCollection{T}"/> class.</summary>
		/// <param name="items">The items.</param>
		protected ItemCollection(List<T> items)
		{
			// The list is kept as given, not copied, so later changes to it show through this
			// collection.
			_items = items;
		}

		#region IEnumerable<T> implementation

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			// Enumerating while the list is changed fails as it does for any List<T> enumerator.
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Gets the count of the collection.
		/// </summary>
		/// <value>
		/// The count.
		/// </value>
		public int Count => _items.Count;

		/// <summary>
		/// Gets the <typeparamref name="T" /> at the specified index.
		/// </summary>
		/// <value>
		/// The <typeparamref name="T" />.
		/// </value>
		/// <param name="index">The index.</param>
		public T this[int index] => _items[index];

		#endregion
	}
}

using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
	/// <summary>
	/// Represents ICoreContextBag collection.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ContextBagCollection : ReadOnlyCollectionBase
	{
		/// <summary>
		/// Creates new instance.
		/// </summary>
		public ContextBagCollection()
		{
		}

		/// <summary>
		/// Gets ICoreContextBag specified by index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		/// <returns></returns>
		public ICoreContextBag this[int index]
		{
			// An element of another type yields null; an index out of range throws.
			get => InnerList[index] as ICoreContextBag;
		}

		/// <summary>
		/// Determines whether bag is in collection.
		/// </summary>
		/// <param name="bag">ICoreContextBag object.</param>
		/// <returns></returns>
		public bool Contains(ICoreContextBag bag)
		{
			return InnerList.Contains(bag);
		}

		/// <summary>
		/// Searches for the specified ICoreContextBag and returns the zero-based index of the first 
		/// occurrence within the entire ContextBagCollection.
		/// </summary>
		/// <param name="bag">ICoreContextBag object.</param>
		/// <returns></returns>
		public int IndexOf(ICoreContextBag bag)
		{
			// Returns -1 when the bag is absent; matching uses Equals.
			return InnerList.IndexOf(bag);
		}

		/// <summary>
		/// Adds object to the end of the ContextBagCollection.
		/// </summary>
		/// <param name="bag">Object to add to collection.</param>
		/// <returns></returns>
		public int Add(ICoreContextBag bag)
		{
			// Null and duplicates are accepted; Remove takes out only the first occurrence.
			return InnerList.Add(bag);
		}

		/// <summary>
		/// Inserts item to the collection at the specified index.
		/// </summary>
		/// <param name="index">Zero-based index where object should be inserted.</param> 
		/// <param name="bag"> Object to insert</param> 
		public void Insert(int index, ICoreContextBag bag)
		{
			InnerList.Insert(index, bag);
		}

		/// <summary>
		/// Removes the first occurrence of the specified ICoreContextBag from the ContextBagCollection.
		/// </summary>
		/// <param name="bag">Object to remove from the ContextBagCollection.</param>
		public void Remove(ICoreContextBag bag)
		{
			InnerList.Remove(bag);
		}
	}
}

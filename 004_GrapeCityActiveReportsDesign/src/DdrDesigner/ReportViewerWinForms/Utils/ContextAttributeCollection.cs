using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
	/// <summary>
	/// Represents ContextAttributeCollection.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ContextAttributeCollection : ReadOnlyCollectionBase
	{
		/// <summary>
		/// Creates new instance.
		/// </summary>
		public ContextAttributeCollection()
		{
		}

		/// <summary>
		/// Gets ContextAttribute specified by index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		/// <returns></returns>
		public ContextAttribute this[int index]
		{
			// A non-ContextAttribute element yields null rather than throwing; an index out of
			// range throws ArgumentOutOfRangeException.
			get => InnerList[index] as ContextAttribute;
		}

		/// <summary>
		/// Gets ContextAttribute specified by name.
		/// </summary>
		/// <param name="name">Name of attribute.</param>
		/// <returns></returns>
		public ContextAttribute this[string name]
		{
			get
			{
				// Linear scan, so lookup cost grows with the count; with duplicate names the first
				// in list order is returned.
				foreach (ContextAttribute attribute in InnerList)
				{
					// Null entries are skipped, and the comparison is ordinal and case-sensitive.
					if (attribute != null && attribute.Name == name)
					{
						return attribute;
					}
				}

				// Null when no attribute has the name.
				return null;
			}
		}

		/// <summary>
		/// Determines whether attribute is in collection.
		/// </summary>
		/// <param name="attribute">ContextAttribute object.</param>
		/// <returns></returns>
		public bool Contains(ContextAttribute attribute)
		{
			return InnerList.Contains(attribute);
		}

		/// <summary>
		/// Searches for the specified ContextAttribute and returns the zero-based index of the first 
		/// occurrence within the entire ContextAttributeCollection.
		/// </summary>
		/// <param name="attribute">ContextAttribute object.</param>
		/// <returns></returns>
		public int IndexOf(ContextAttribute attribute)
		{
			return InnerList.IndexOf(attribute);
		}

		/// <summary>
		/// Adds an object to the end of the ContextAttributeCollection.
		/// </summary>
		/// <param name="attribute">Object to add to collection.</param>
		/// <returns></returns>
		public int Add(ContextAttribute attribute)
		{
			// Null is accepted and stored; the name indexer skips such entries.
			return InnerList.Add(attribute);
		}

		/// <summary>
		/// Inserts an item to the ContextAttributeCollection at the specified index.
		/// </summary>
		/// <param name="index">Zero-based index where object should be inserted.</param> 
		/// <param name="attribute"> Object to insert</param> 
		public void Insert(int index, ContextAttribute attribute)
		{
			InnerList.Insert(index, attribute);
		}

		/// <summary>
		/// Removes the first occurrence of the specified ContextAttribute from the ContextAttributeCollection.
		/// </summary>
		/// <param name="attribute">Object to remove from the ContextAttributeCollection.</param>
		public void Remove(ContextAttribute attribute)
		{
			// Does nothing when the attribute is absent.
			InnerList.Remove(attribute);
		}

		/// <summary>
		/// Adds the elements of type <see cref="ContextAttribute"/> to the end of the ContextAttributeCollection
		/// </summary>
		/// <param name="attributes">An ICollection whose elements should be added to the end of the collection</param>
		public void AddRange(ICollection attributes)
		{
			// Elements are not type-checked, so non-ContextAttribute items read back as null
			// through the int indexer.
			InnerList.AddRange(attributes);
		}
	}
}

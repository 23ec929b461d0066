using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    /// <summary>
    /// Represents a collection of adorners.
    /// This class can not be inherited.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class BehaviorServiceAdornerCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Default constructor of <see cref="BehaviorServiceAdornerCollection"/> class.
		/// </summary>
		public BehaviorServiceAdornerCollection()
            : base()
        {
            // TopLevel is a subset of the inner list. Adorners get into it only through
            // AddTopLevel, and Remove takes them out of both lists.
            this.TopLevel = new List<Adorner>();
        }

		/// <summary>
		/// Indexer for the collection.
		/// </summary>
		/// <param name="index">index of element</param>
		/// <returns>adorner with given index</returns>
		public Adorner this[int index]
        {
            get
            {
                // Returns null if the stored item is not an Adorner. An index out of range still
                // throws.
                return this.InnerList[index] as Adorner;
            }
        }

		/// <summary>
		/// Add an adornment object to the collection of adornments.
		/// </summary>
		/// <param name="newAdorner">The object that supplies glyphs.</param>
		/// <returns>The index of the newly added element.</returns>
		public int Add(Adorner newAdorner)
        {
            return this.InnerList.Add(newAdorner);
        }

		/// <summary>
		/// Remove an adorner from the collection of adorners.
		/// </summary>
		/// <param name="adorner">The object that supplies glyphs to remove.</param>
		public void Remove(Adorner adorner)
		{
            this.InnerList.Remove(adorner);
            // Removing from TopLevel is harmless when the adorner was never added as top level.
            this.TopLevel.Remove(adorner);
        }

		/// <summary>
		/// Determines if an adorner is in the collection.
		/// </summary>
		/// <param name="adorner">The object to search for.</param>
		/// <returns><value>true</value> if the adorner is in the collection; otherwise, <value>false</value>.</returns>
		public bool Contains(Adorner adorner)
		{
			return this.InnerList.Contains(adorner);
		}

		/// <summary>
		/// Determines the index of an adorner in the collection.
		/// </summary>
		/// <param name="adorner">The object to search for.</param>
		/// <returns>The index of adorner in the collection, or -1 if it's not present.</returns>
		public int IndexOf(Adorner adorner)
		{
			return InnerList.IndexOf(adorner);
		}

		/// <summary>
		/// Inserts an adorner object into the collection.
		/// </summary>
		/// <param name="index">The index at which to insert the element.</param>
		/// <param name="adorner">The adorner object to insert.</param>
		public void Insert(int index, Adorner adorner)
		{
			// Insert does not update TopLevel, even when the adorner is already in it.
			this.InnerList.Insert(index, adorner);
		}

        /// <summary>
        /// Copies elements from this collection to an array, starting at a specified index.
        /// </summary>
        /// <param name="adorners">The array to which to copy the elements.</param>
        /// <param name="index">The index in the array at which to start copying elements.</param>
        public void CopyTo(Adorner[] adorners, int index)
        {
            this.InnerList.CopyTo(adorners, index);
        }

        /// <summary>
        /// Internal view of the adorners added through AddTopLevel, in the order they were added.
        /// </summary>
        internal IList<Adorner> TopLevel { get; private set; }

        internal void AddTopLevel(Adorner newAdorner)
        {
            Add(newAdorner);
            // The adorner goes into the main list first, so TopLevel only ever holds adorners that
            // are also in the collection.
            TopLevel.Add(newAdorner);
        }
    }
}

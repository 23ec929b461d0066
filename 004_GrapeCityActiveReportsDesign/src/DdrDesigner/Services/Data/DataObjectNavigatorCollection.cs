namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
    using System;
    using System.Collections;

    /// <summary>
    /// Provides the typed collection of the <see cref="DataObjectNavigator"/> objects.
    /// </summary>
    [Serializable()]
    internal sealed class DataObjectNavigatorCollection : CollectionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataObjectNavigatorCollection"/> class.
        /// </summary>
        public DataObjectNavigatorCollection()
        {
        }

        /// <summary>
        /// Gets item in the collection.
        /// </summary>
        public DataObjectNavigator this[int index]
        {
            // Reading returns null if a non-navigator was stored; writing casts and throws for the
            // wrong type.
            get { return List[index] as DataObjectNavigator; }
            set { List[index] = (DataObjectNavigator)value; }
        }

        /// <summary>
        /// Gets a value indicating whether dataobjectnavigator is contained in the collection.
        /// </summary>
        /// <param name="dataObjectNavigator">An <see cref="DataObjectNavigator"/> object to check.</param>
        /// <returns>true if dataobjectnavigator is contained in the collection, else false.</returns>
        public bool Contains(DataObjectNavigator dataObjectNavigator)
        {
            // InnerList bypasses the CollectionBase hooks; Contains uses Equals on the navigator.
            return (InnerList.Contains(dataObjectNavigator));
        }

        /// <summary>
        /// Adds  the specified <see cref="DataObjectNavigator"/> object to the end of the collection.
        /// </summary>
        /// <param name="item">The <see cref="DataObjectNavigator"/> object to add.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        public int Add(DataObjectNavigator item)
        {
            // Goes through List so CollectionBase hooks run; a null item is accepted.
            return List.Add(item);
        }

        /// <summary>
        /// Inserts  the specified <see cref="DataObjectNavigator"/>
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The <see cref="DataObjectNavigator"/> object to insert.</param>
        public void Insert(int index, DataObjectNavigator item)
        {
            List.Insert(index, item);
        }

        /// <summary>
        /// Returns an index of the specified dataobjectnavigator.
        /// </summary>
        /// <param name="item">The <see cref="DataObjectNavigator"/> object to search for.</param>
        /// <returns>The zero-based index of the first occurrence of value within the entire CollectionBase, if found; otherwise, the lower bound of the collection minus 1.</returns>
        public int IndexOf(DataObjectNavigator item)
        {
            // Returns -1 when the item is not found.
            return List.IndexOf(item);
        }

        /// <summary>
        /// Removes a specific <see cref="DataObjectNavigator"/> object from the collection.
        /// </summary>
        /// <param name="item">The <see cref="DataObjectNavigator"/> object to remove.</param>
        public void Remove(DataObjectNavigator item)
        {
            // Throws ArgumentException if the item is not in the collection.
            List.Remove(item);
        }
    }
}

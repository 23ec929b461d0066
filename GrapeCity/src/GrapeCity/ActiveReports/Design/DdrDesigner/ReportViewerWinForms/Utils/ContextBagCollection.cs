using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
    /// <summary>
    /// Represents a collection of <see cref="ICoreContextBag"/>s.
    /// </summary>
    public sealed class ContextBagCollection : ReadOnlyCollectionBase
    {
        /// <summary>
        /// Initializes a <see cref="ContextBagCollection"/>.
        /// </summary>
        public ContextBagCollection()
        {
        }

        /// <summary>
        /// Gets <see cref="ICoreContextBag"/> at the specified index.
        /// </summary>
        public ICoreContextBag this[int index]
        {
            // The as cast gives null for entries that are not ICoreContextBag.
            get { return this.InnerList[index] as ICoreContextBag; }
        }

        /// <summary>
        /// Determines whether the collection contains a <see cref="ICoreContextBag"/>.
        /// </summary>
        public bool Contains(ICoreContextBag bag)
        {
            // Matches by Equals as defined by the bag implementation, which is reference identity
            // unless that type overrides it.
            return this.InnerList.Contains(bag);
        }

        /// <summary>
        /// Determines the index of a <see cref="ICoreContextBag"/>.
        /// </summary>
        public int IndexOf(ICoreContextBag bag)
        {
            return this.InnerList.IndexOf(bag);
        }

        /// <summary>
        /// Adds a <see cref="ICoreContextBag"/> to the collection.
        /// </summary>
        public int Add(ICoreContextBag bag)
        {
            // No null or duplicate check; returns the index of the new entry.
            return this.InnerList.Add(bag);
        }

        /// <summary>
        /// Inserts a <see cref="ICoreContextBag"/> into the collection at the specified index.
        /// </summary>
        public void Insert(int index, ICoreContextBag bag)
        {
            this.InnerList.Insert(index, bag);
        }

        /// <summary>
        /// Removes a <see cref="ICoreContextBag"/> from the collection.
        /// </summary>
        public void Remove(ICoreContextBag bag)
        {
            this.InnerList.Remove(bag);
        }
    }
}

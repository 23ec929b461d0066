using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
    /// <summary>
    /// Represents a collection of <see cref="ContextAttribute"/>s.
    /// </summary>
    public sealed class ContextAttributeCollection : ReadOnlyCollectionBase
    {
        /// <summary>
        /// Initializes a <see cref="ContextAttributeCollection"/>.
        /// </summary>
        public ContextAttributeCollection()
        {
        }

        /// <summary>
        /// Gets the <see cref="ContextAttribute"/> at the specified index.
        /// </summary>
        public ContextAttribute this[int index]
        {
            // The as cast yields null rather than throwing if a non-ContextAttribute entered the
            // list through AddRange.
            get { return this.InnerList[index] as ContextAttribute; }
        }

        /// <summary>
        /// Gets the <see cref="ContextAttribute"/> with the specified name.
        /// </summary>
        public ContextAttribute this[string name]
        {
            get
            {
                // Linear scan that returns the first match, so with duplicate names the earliest
                // added attribute wins; the comparison is ordinal and case-sensitive.
                foreach (ContextAttribute attribute in this.InnerList)
                {
                    // The null check skips entries that are null or were not ContextAttribute
                    // objects, which AddRange and Add(null) can both introduce.
                    if ((attribute != null) && (attribute.Name == name))
                        return attribute;
                }
                // Null, not an exception, signals that no attribute carries the name.
                return null;
            }
        }

        /// <summary>
        /// Determines whether the collection contains a <see cref="ContextAttribute"/>.
        /// </summary>
        public bool Contains(ContextAttribute attribute)
        {
            // ArrayList.Contains uses Equals, and ContextAttribute does not override it, so this
            // matches the same instance, not an equal name and value.
            return this.InnerList.Contains(attribute);
        }

        /// <summary>
        /// Determines the index of a <see cref="ContextAttribute"/>.
        /// </summary>
        public int IndexOf(ContextAttribute attribute)
        {
            return this.InnerList.IndexOf(attribute);
        }

        /// <summary>
        /// Adds a <see cref="ContextAttribute"/> to the collection.
        /// </summary>
        public int Add(ContextAttribute attribute)
        {
            // Returns the index at which the attribute was added; duplicates and null are
            // accepted.
            return this.InnerList.Add(attribute);
        }

        /// <summary>
        /// Inserts a <see cref="ContextAttribute"/> into the collection at the specified index.
        /// </summary>
        public void Insert(int index, ContextAttribute attribute)
        {
            this.InnerList.Insert(index, attribute);
        }

        /// <summary>
        /// Removes a <see cref="ContextAttribute"/> from the collection.
        /// </summary>
        public void Remove(ContextAttribute attribute)
        {
            this.InnerList.Remove(attribute);
        }

        /// <summary>
        /// Adds a collection of objects to the end of the collection.
        /// </summary>
        public void AddRange(ICollection attributes)
        {
            // Accepts any ICollection without type checks, so the collection may hold objects that
            // the indexers return as null.
            this.InnerList.AddRange(attributes);
        }
    }
}

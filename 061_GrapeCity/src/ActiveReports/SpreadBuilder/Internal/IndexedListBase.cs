using System.Collections.Generic;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// A list whose items are addressed by their index, as the style tables of the writers are.
    /// </summary>
    internal class IndexedListBase<T>
    {
        protected readonly List<T> items = new List<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }
    }
}

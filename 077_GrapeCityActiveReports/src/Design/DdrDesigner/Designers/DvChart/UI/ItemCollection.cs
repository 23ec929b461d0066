/*
 * A read-only, indexable view over a list supplied by a subclass constructor. Enumeration, Count
 * and the indexer all go straight to that list, and no member adds or removes items.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal abstract class ItemCollection<T> : IItemCollection<T>
    {
        private List<T> _items;

        /// <summary>
        /// The list reference is kept as given, not copied, so later changes to that list show
        /// through this view.
        /// </summary>
        protected ItemCollection(List<T> items)
        {
            _items = items;
        }
        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => _items.Count;

        public T this[int index] => _items[index];
    }
}

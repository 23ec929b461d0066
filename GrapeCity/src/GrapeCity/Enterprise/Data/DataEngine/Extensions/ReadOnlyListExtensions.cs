using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Collections;

namespace GrapeCity.Enterprise.Data.DataEngine.Extensions
{
    /// <summary>
    /// Turns a sequence into a list that can be counted and indexed but not changed. Written from
    /// its callers.
    /// </summary>
    public static class ReadOnlyListExtensions
    {
        public static Collections.IReadOnlyList<T> ToReadOnlyList<T>(this IEnumerable<T> source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (source is Collections.IReadOnlyList<T> list)
                return list;
            return new ReadOnlyArray<T>(source.ToArray());
        }

        private sealed class ReadOnlyArray<T> : Collections.IReadOnlyList<T>
        {
            private readonly T[] _items;

            public ReadOnlyArray(T[] items)
            {
                _items = items;
            }

            public int Count => _items.Length;

            public T this[int index] => _items[index];

            public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
        }
    }
}

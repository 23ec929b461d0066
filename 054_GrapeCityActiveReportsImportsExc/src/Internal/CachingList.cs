/*
 * Wraps a sequence so that items can be read by index, pulling from the source only as far as the
 * highest index asked for and keeping every pulled item in a list, so each source item is read
 * once. Enumerating it walks indexes 0, 1, 2 and so on through the indexer, with no stop condition
 * of its own.
 */
using System.Collections;
using System.Collections.Generic;

// This is a "rare" enumerable practice and should usually be avoided, but in this case we don't have linq method for this
namespace GrapeCity.ActiveReports.Imports.Excel.Internal
{
    internal class CachingList<T> : IEnumerable<T>
    {
        private readonly List<T> _enumerated;
        private readonly IEnumerator<T> _enumerator;

        public CachingList(IEnumerable<T> enumerable)
        {
            _enumerated = new List<T>();
            _enumerator = enumerable.GetEnumerator();
        }

        /// <summary>
        /// Reading index 3 when one item is cached moves the source three times (i = 1, 2, 3),
        /// caching each item, then returns the cached entry.
        /// </summary>
        public T this[uint index]
        {
            get
            {
                if (index >= _enumerated.Count)
                {
                    for (int i = _enumerated.Count; i <= index; i++)
                    {
                        _enumerator.MoveNext();
                        _enumerated.Add(_enumerator.Current);
                    }
                }
                return _enumerated[(int)index];
            }
        }

        private IEnumerable<T> Enumerate()
        {
            uint index = 0;
            // There is no end check, so a consumer has to bound the walk itself.
            while (true)
            {
                yield return this[index];
                index++;
            }
        }

        public IEnumerator<T> GetEnumerator() => Enumerate().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

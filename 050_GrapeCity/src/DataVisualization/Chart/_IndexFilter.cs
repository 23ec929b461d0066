/*
 * Selects at most one element by position, where a negative index counts back from the end; a null
 * list gives null and an empty list gives an empty list.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart{
    public class _IndexFilter<T> : IArrayFilter<T>{
		public _IndexFilter(double index) {
            this._index = index;
        }
        protected readonly double _index;
        public List<T> _filter(List<T> arr) {
            if (arr != null) {
                int index;
                // Out-of-range indexes are clamped, not dropped: with 3 items, -5 gives 0 and 7
                // gives 2, and a fraction such as 1.7 truncates to 1.
                if (this._index < 0) {
                    index = (int)Math.Max(0, this._index + arr.Count);
                } else {
                    index = (int)Math.Min(arr.Count - 1, this._index);
                }
                var results = new List<T>();
                if (0 <= index && index < arr.Count) {
                    results.Add(arr[index]);
                }
                return results;
            }

            return null;
        }

    }
}

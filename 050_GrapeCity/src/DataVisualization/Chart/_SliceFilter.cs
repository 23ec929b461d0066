/*
 * Returns the elements a slice with start, end and step selects, where negative bounds count back
 * from the end and both bounds are clamped to the list length. A null list gives null.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart{
    public class _SliceFilter<T> : IArrayFilter<T>{
		public _SliceFilter(double? start, double? end, double? step) {
            this._start = start;
            this._end = end;
            this._step = step;
        }
        protected readonly double? _start;
        protected readonly double? _end;
        protected readonly double? _step;
        public List<T> _filter(List<T> arr) {
            if (arr != null) {
              	double start;
                double end;
                // A missing, zero or NaN step falls back to 1, since a zero step would never
                // advance the loop.
                double step = _step.HasValue && _step.Value != 0 && !double.IsNaN(_step.Value) ? _step.Value : 1;

                if (_start.HasValue && !double.IsNaN(_start.Value)) {
                    start = _start.Value;
                } else {
                    start = 0;
                }
                if (start < 0) {
                    start = Math.Max(0, start + arr.Count);
                } else {
                    start = Math.Min(arr.Count, start);
                }
                // An end of 0 counts as no end, so it selects up to the full length rather than
                // nothing.
                if (_end.HasValue && _end.Value != 0 && !double.IsNaN(_end.Value)) {
                    end = _end.Value;
                } else {
                    end = arr.Count;
                }
                if (end < 0) {
                    end = Math.Max(0, end + arr.Count);
                } else {
                    end = Math.Min(arr.Count, end);
                }
                var results = new List<T>();
                // With 5 items, start -2 and no end, start becomes 3 and end 5, giving indexes 3
                // and 4.
                for (var index = start; index < end; index += step) {
                    // A negative step moves the index down from start, and the loop stops once it
                    // drops below 0: start 2, end 5 and step -1 give indexes 2, 1 and 0.
                    if (index < 0) {
                        break;
                    }
                    results.Add(TypeScript.ArrayExtension.get(arr, index));
                }
                return results;
            }

            return null;
        }      
    }
}

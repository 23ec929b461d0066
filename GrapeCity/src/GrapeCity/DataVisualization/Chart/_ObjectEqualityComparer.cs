/*
 * Generic comparer that handles nulls first, with two nulls equal and one null unequal, and then
 * defers to the item's own equalsWith.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ObjectEqualityComparer<T> : IEqualityComparer<T> where T : IEquatable<T>
    {
        public bool _equalsWith(T a, T b)
        {
            if ((a == null) && (b == null))
            {
                return true;
            }
            if (a == null)
            {
                return false;
            }
            if (b == null)
            {
                return false;
            }
            // Reached only when both are non-null, so calling a member on a cannot hit a null.
            return a.equalsWith(b);
        }
    }
}

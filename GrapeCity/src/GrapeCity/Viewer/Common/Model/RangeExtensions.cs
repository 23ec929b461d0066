/*
 * Adds set-like operations on Range values treated as inclusive integer spans: an overlap test,
 * the overlap itself, a shift, a difference and enumeration of members.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Viewer.Common.Model
{
    internal static class RangeExtensions
    {
        public static bool Intersects(this Range r1, Range r2)
        {
            // End is inclusive, so ranges where one Start equals the other End share that value
            // and intersect.
            return r1.Start <= r2.End && r2.Start <= r1.End;
        }

        /// <summary>
        /// Takes the larger Start and the smaller End; for disjoint inputs that pair is passed to
        /// Range.For unchanged.
        /// </summary>
        public static Range Intersect(this Range r1, Range r2)
        {
            return Range.For(Math.Max(r1.Start, r2.Start), Math.Min(r1.End, r2.End));
        }

        public static Range Shift(this Range r1, int d)
        {
            return Range.Translate(r1, d);
        }

        /// <summary>
        /// Returns the parts of r1 outside r2 as zero, one or two ranges, and Min and Max keep each
        /// piece inside r1. For example, [2..8] minus [4..5] gives [2..3] and [6..8], minus
        /// [10..12] gives [2..8], and minus [0..9] gives none.
        /// </summary>
        public static Range[] Subtract(this Range r1, Range r2)
        {
            var before = Range.Empty;
            var after = Range.Empty;

            if (r2.Start > r1.Start) // intersection starts after the first
            {
                before = Range.For(r1.Start, Math.Min(r1.End, r2.Start - 1));
            }
            if (r2.End < r1.End) // intersection ends before the first
            {
                after = Range.For(Math.Max(r1.Start, r2.End + 1), r1.End);
            }

            if (!before.IsEmpty)
            {
                return after.IsEmpty ? new[] { before } : new[] { before, after };
            }
            return after.IsEmpty ? new Range[0] : new[] { after };
        }

        public static IEnumerable<int> Points(this Range r)
        {
            return r.IsEmpty ? Enumerable.Empty<int>() : Enumerable.Range(r.Start, r.Length);
        }
    }
}

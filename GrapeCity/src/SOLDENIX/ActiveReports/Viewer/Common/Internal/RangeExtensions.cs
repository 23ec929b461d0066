/*
 * Set-style operations on Range built from Range.For and Range.Translate. Every end is treated as
 * inclusive, and a result with nothing left comes back as Empty.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal static class RangeExtensions
	{
		/// <summary>
		/// Inclusive overlap test: 2-6 and 6-9 intersect, while 2-6 and 7-9 do not.
		/// </summary>
		public static bool Intersects(this global::GrapeCity.Viewer.Common.Model.Range r1, global::GrapeCity.Viewer.Common.Model.Range r2)
		{
			return r1.Start <= r2.End && r2.Start <= r1.End;
		}

		/// <summary>
		/// Range.For returns Empty when the larger start passes the smaller end. For example, 2-6
		/// with 5-9 gives 5-6.
		/// </summary>
		public static global::GrapeCity.Viewer.Common.Model.Range Intersect(this global::GrapeCity.Viewer.Common.Model.Range r1, global::GrapeCity.Viewer.Common.Model.Range r2)
		{
			return global::GrapeCity.Viewer.Common.Model.Range.For(global::System.Math.Max(r1.Start, r2.Start), global::System.Math.Min(r1.End, r2.End));
		}

		public static global::GrapeCity.Viewer.Common.Model.Range Shift(this global::GrapeCity.Viewer.Common.Model.Range r1, int d)
		{
			return global::GrapeCity.Viewer.Common.Model.Range.Translate(r1, d);
		}

		/// <summary>
		/// Returns the parts of r1 lying outside r2 as zero, one or two ranges in start order. For
		/// example, 1-10 minus 4-6 gives 1-3 and 7-10. When r2 covers r1 the array is empty.
		/// </summary>
		public static global::GrapeCity.Viewer.Common.Model.Range[] Subtract(this global::GrapeCity.Viewer.Common.Model.Range r1, global::GrapeCity.Viewer.Common.Model.Range r2)
		{
			global::GrapeCity.Viewer.Common.Model.Range before = global::GrapeCity.Viewer.Common.Model.Range.Empty;
			global::GrapeCity.Viewer.Common.Model.Range after = global::GrapeCity.Viewer.Common.Model.Range.Empty;
			if (r2.Start > r1.Start)
			{
				before = global::GrapeCity.Viewer.Common.Model.Range.For(r1.Start, global::System.Math.Min(r1.End, r2.Start - 1));
			}
			if (r2.End < r1.End)
			{
				after = global::GrapeCity.Viewer.Common.Model.Range.For(global::System.Math.Max(r1.Start, r2.End + 1), r1.End);
			}
			if (!before.IsEmpty)
			{
				if (after.IsEmpty)
				{
					return new global::GrapeCity.Viewer.Common.Model.Range[] { before };
				}
				return new global::GrapeCity.Viewer.Common.Model.Range[] { before, after };
			}
			if (after.IsEmpty)
			{
				return new global::GrapeCity.Viewer.Common.Model.Range[0];
			}
			return new global::GrapeCity.Viewer.Common.Model.Range[] { after };
		}

		/// <summary>
		/// Yields each index from Start to End in turn; Empty yields nothing.
		/// </summary>
		public static global::System.Collections.Generic.IEnumerable<int> Points(this global::GrapeCity.Viewer.Common.Model.Range r)
		{
			if (!r.IsEmpty)
			{
				return global::System.Linq.Enumerable.Range(r.Start, r.Length);
			}
			return global::System.Linq.Enumerable.Empty<int>();
		}
	}
}

/*
 * Computes summary statistics over lists of nullable doubles, as used by chart aggregation. Sum,
 * Average, Max and Min skip null and NaN entries. The percentile and median methods sort the
 * values and treat null as 0 while comparing. Count counts every entry.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class Statics
    {
        public static double? PercentileINC(List<double?> array, double percentile)
        {
            // Percentiles below zero give NaN. Values up to 1 are read as fractions and scaled to
            // a 0 to 100 scale, so 0.5 and 50 both mean the median.
            if (percentile < 0)
                return double.NaN;
            if (percentile <= 1)
                percentile = percentile * 100;
            ArrayExtension.sort(array, (a, b) => (a ?? 0) - (b ?? 0));
            // The position runs from 0 to Count - 1. For example, 50 on five values gives index 2,
            // an exact element. On four values it gives 1.5, which is interpolated below.
            var index = percentile / 100 * (array.Count - 1);
            double? result;
            if (Math.floor(index) == index)
            {
                result = ArrayExtension.get(array, index);
            }
            else
            {
                var f1 = Math.floor(index);
                // q is the fractional part of the position. With index 1.5, the result is element
                // 1 plus half the gap to element 2.
                var q = index - f1;
                var p0 = ArrayExtension.get(array, f1);
                var p1 = ArrayExtension.get(array, f1 + 1);
                double? p0p1 = p1 - p0;
                double? temp = q * p0p1;
                result = temp + p0;
            }
            return result;
        }

        public static double? PercentileEXC(List<double?> ser, double q)
        {
            var sortSeries = ArrayExtension.sort(ser, (a, b) => (a ?? 0) - (b ?? 0));
            // Exclusive rank on a 0-based scale. For example, q = 0.25 on seven values gives r =
            // 0.25 * 8 - 1 = 1.
            double r = q * (ser.Count + 1) - 1;
            if (double.IsNaN(r))
                return double.NaN;
            double n = Math.floor(r);
            double? frn;
            double? sft;
            double? nextValue;
            double? tempNextValue;
            double? temp;
            double? result;

            // Ranks that fall before the first element or on or after the last one have no
            // neighbour pair to interpolate between, so null is returned.
            if (n < 0 || n >= sortSeries.Count() - 1)
                return null;
            else
            {
                frn = r - n;
                sft = ArrayExtension.get(sortSeries, n);
                nextValue = ArrayExtension.get(sortSeries, n + 1);
                tempNextValue = nextValue - sft;
                temp = frn * tempNextValue;
                result = sft + temp;
            }
            return result;
        }

        public static double Sum(List<double?> values)
        {
            // An empty input returns 0 before filtering and reducing.
            if (values.Count == 0)
                return 0;
            var nonNaN = values.Where(a => a != null && !double.IsNaN(a.Value)).ToList();
            double? initial = null;
            return ArrayExtension.reduce(nonNaN, delegate (double? a, double? b)
            {
                return a + b;
            }, initial).Value;
        }

        public static double Average(List<double?> values)
        {
            var filtered = new List<double?>(values).Where(a => a != null && !double.IsNaN(a.Value)).ToList();
            // If nothing is left after dropping null and NaN, the average is 0 rather than a
            // division by zero.
            if (filtered.Count == 0)
                return 0;
            return Sum(filtered) / filtered.Count;
        }

        public static double Max(List<double?> values)
        {
            var filtered = new List<double?>(values).Where(a => a != null && !double.IsNaN(a.Value));
            return Math.max(filtered.ToArray());
        }
        public static double Min(List<double?> values)
        {
            var filtered = new List<double?>(values).Where(a => a != null && !double.IsNaN(a.Value));
            return Math.min(filtered.ToArray());
        }

        public static double Median(List<double?> values)
        {
            if (values == null)
                return double.NaN;
            if (values.Count <= 0)
                return double.NaN;
            // The values are copied into a new list before the descending sort.
            var sort = new List<double?>();
            sort = ArrayExtension.concat(sort, values);
            ArrayExtension.sort(sort, (a, b) => (b ?? 0) - (a ?? 0));
            double middle = sort.Count - 1;
            // For an odd count, both lookups land on one element. Five values give middle / 2 = 2
            // twice, so the average is that element.
            double? temp = ArrayExtension.get(sort, Math.floor(middle / 2));
            double? temp_2 = ArrayExtension.get(sort, Math.round(middle / 2));
            if (temp != null && temp_2 != null)
                return (temp + temp_2).Value / 2.0;
            return double.NaN;
        }

        public static double Count(List<double?> values)
        {
            // Null and NaN entries are counted here, unlike in the other methods.
            return values.Count;
        }
    }
}

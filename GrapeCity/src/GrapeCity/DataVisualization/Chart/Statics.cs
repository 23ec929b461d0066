/*
 * Computes summary statistics over lists of nullable doubles: two percentile interpolations, sum,
 * average, max, min, median and count. Most methods first drop null and NaN entries, while the
 * percentile and median methods sort with nulls compared as 0 and return null or NaN when an
 * interpolation endpoint is null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class Statics
    {
        public static double? PercentileINC(List<double?> array, double percentile)
        {
            double index = 0;
            double? result = null;
            if (percentile < 0) return double.NaN;
            if (percentile > 1) return double.NaN;
            // Scaling to a percent here and dividing by 100 below cancels out, so the index is
            // simply percentile times (Count - 1).
            percentile = percentile * 100; // Make it 70 for 70%
            array.sort(delegate (double? a, double? b) { return (a ?? 0) - (b ?? 0); });
            // Example: 5 values at 0.7 give index 2.8, so i = 2, fraction 0.8, result = item2 +
            // 0.8 * (item3 - item2) after sorting.
            index = (percentile / 100) * (array.Count - 1);
            if (index == Math.floor(index))
            {
                result = array.get(index);
            }
            else
            {
                var i = Math.floor(index);
                var fractionPart = index - i;
                var item1 = array.get(i);
                var item2 = array.get(i + 1);
                if (item1 == null || item2 == null)
                    result = null;
                else
                    result = item1 + fractionPart * (item2 - item1);
            }
            return result;
        }

        public static double? PercentileEXC(List<double?> ser, double q)
        {
            List<double?> sorted = ser.sort(delegate (double? a, double? b) { return (a ?? 0) - (b ?? 0); });
            // Exclusive position: q = 0.25 over 7 values gives pos 1, offset 1, delta 0, so the
            // second sorted value is returned.
            var pos = q * (ser.Count + 1) - 1;
            if (Functions.isNaN(pos))
            {
                return double.NaN;
            }
            var offset = Math.floor(pos);
            // An offset below 0 or at the last index or beyond returns null, so the last value
            // itself can't be returned, since interpolation needs a next value.
            if (offset < 0 || offset >= sorted.Count - 1)
            {
                return null;
            }
            else
            {
                var delta = pos - offset;
                var sp0 = sorted.get(offset);
                var sp1 = sorted.get(offset + 1);
                if (sp0 != null && sp1 != null)
                {
                    return (sp0 ?? 0) + delta * ((sp1 ?? 0) - (sp0 ?? 0));
                }
                else
                {
                    return null;
                }
            }
        }

        public static double Sum(List<double?> values)
        {
            if (values.Count == 0)
                return 0;
            // Null and NaN entries are dropped before reduce, which starts from a null seed.
            return ((values.filter(delegate (double? value) { return value != null && !Functions.isNaN(value); })).reduce<double?>(delegate (double? a, double? b) { return a + b; }, null)).Value;
        }
        public static double Average(List<double?> values)
        {
            List<double?> notEmpty;
            notEmpty = values.filter(delegate (double? value) { return value != null && !Functions.isNaN(value); });
            if (notEmpty.Count == 0)
                return 0;
            // Average is taken over the filtered values only, so nulls and NaN do not count in the
            // divisor.
            return Sum(notEmpty) / notEmpty.Count;
        }
        public static double Max(List<double?> values)
        {
            return Math.max(values.filter(delegate (double? value) { return value != null && !Functions.isNaN(value); }).toArray());
        }
        public static double Min(List<double?> values)
        {
            return Math.min(values.filter(delegate (double? value) { return value != null && !Functions.isNaN(value); }).toArray());
        }
        public static double Median(List<double?> values)
        {
            double? n0 = null;
            double? n1 = null;
            if (values == null)
                return double.NaN;
            else if (values.Count > 0)
            {
                // Sorting works on a concatenated copy; the descending order still gives the same
                // middle values.
                List<double?> vc = new List<double?>().concat(values);
                List<double?> v = vc;
                v.sort(delegate (double? a, double? b) { return (b ?? 0) - (a ?? 0); });
                double h = vc.Count - 1;
                // For 4 values h = 3, so floor(1.5) = 1 and round(1.5) = 2 average the two middle
                // items; for odd counts both indexes coincide.
                n0 = v.get(Math.floor(h / 2));
                n1 = v.get(Math.round(h / 2));
                if (n0 == null || n1 == null)
                    return double.NaN;
                var median_ = (n0.Value + n1.Value) / 2;
                return median_;
            }
            return double.NaN;
        }
        public static double Count(List<double?> values)
        {
            // Counts every entry, including nulls and NaN.
            return values.Count;
        }
    }
}

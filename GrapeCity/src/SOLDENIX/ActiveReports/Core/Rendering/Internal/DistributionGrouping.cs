/*
 * Computes break values that split a set of numbers into a requested number of groups, returning
 * them in ascending order. Group validates the arguments, puts the bounds in order and hands off
 * to one of three algorithms: equal-width steps, an equal count of values per group, or a
 * dynamic-programming search that minimises the squared spread inside each group. A NaN start or
 * end means that bound comes from the data. GetGroups filters and sorts values for the last two
 * algorithms, and GetGroupEnd and Round trim breaks to short, readable numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Provides grouping algorithms for sets of numeric values.
    /// </summary>
    internal static class DistributionGrouping
    {
        /// <summary>
        /// Partitions the collection of values into the specified number of groups.
        /// </summary>
        /// <param name="values">Collection of values.</param>
        /// <param name="count">The quantity of groups to create.</param>
        /// <param name="start">The start value of the group range.</param>
        /// <param name="end">The end value of the group range.</param>
        /// <param name="distribution">The distribution method of the values across the groups.</param>
        public static IEnumerable<double> Group(IEnumerable<double> values, int count, double start, double end, GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType distribution)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            if (count <= 0)
            {
                throw new ArgumentException("The group quantity should be positive number.", nameof(count));
            }

            // Any comparison with NaN is false, so a NaN bound is never swapped and keeps its
            // meaning of "take from data".
            if (start > end)
            {
                var tmp = start;
                start = end;
                end = tmp;
            }

            IEnumerable<double> groups = null;
            switch (distribution)
            {
                case GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType.Optimal:
                    groups = OptimalGroup(values, count, start, end);
                    break;
                case GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType.EqualInterval:
                    groups = EqualIntervalGroup(values, count, start, end);
                    break;
                case GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType.EqualDistribution:
                    groups = EqualDistributionGroup(values, count, start, end);
                    break;
                default:
                    throw new NotSupportedException("The specified group type is not supported.");
            }

            // Group has no yield, so the checks above run at call time, while the chosen algorithm
            // and this sort run only when the result is enumerated.
            return groups.OrderBy(v => v);
        }

        private static IEnumerable<double> EqualIntervalGroup(IEnumerable<double> values, int count, double start, double end)
        {
            // The data is scanned only when a bound is missing; with both bounds given, the values
            // are ignored entirely.
            if (double.IsNaN(start) || double.IsNaN(end))
            {
                var aMin = double.PositiveInfinity;
                var aMax = double.NegativeInfinity;

                foreach (var value in values)
                {
                    aMin = Math.Min(value, aMin);
                    aMax = Math.Max(value, aMax);
                }

                Func<double, bool> convertNumber = v => !(double.IsInfinity(v) || v > double.MaxValue);

                // With no values, aMin stays positive infinity and the sequence ends before
                // yielding anything.
                if (!convertNumber(aMin) || !convertNumber(aMax))
                {
                    yield break;
                }

                if (double.IsNaN(start))
                {
                    start = aMin;
                }

                if (double.IsNaN(end))
                {
                    end = aMax;
                }
            }

            // Start is yielded even when the range is empty.
            yield return start;

            double scaleSize = (end - start) / count;
            // A zero-width range (start equals end) yields only start. For example, start 0, end
            // 10 and count 4 give a step of 2.5 and yield 0, 2.5, 5, 7.5 and 10.
            if (scaleSize < double.Epsilon)
            {
                yield break;
            }

            double length = start;

            for (var i = 1; i < count; i++)
            {
                yield return length += scaleSize;
            }

            // End is yielded directly rather than as start plus count steps, so accumulated
            // rounding cannot move the last break.
            yield return end;
        }

        /// <summary>
        /// Get equal distribution grouping 
        /// </summary>
        private static IEnumerable<double> EqualDistributionGroup(IEnumerable<double> values, int count, double start, double end)
        {
            var groups = GetGroups(values, start, end);
            var pl = groups.Length;
            // The count is capped at the number of values in range, so every group holds at least
            // one value.
            count = Math.Min(count, pl);

            if (count == 0)
            {
                yield break;
            }

            // The step is fractional. For 10 values and count 3 it is 3.33, so breaks fall between
            // the sorted values at indexes 2 and 3, then at 6 and 7 (6.67 rounds to 7).
            var labelsPerGroup = pl / (double)count;

            // A NaN start becomes the smallest value in range, and a NaN end becomes the largest.
            yield return SetValue(start, groups[0]);

            var ii = labelsPerGroup;
            for (var i = 1; i < count; i++)
            {
                yield return GetGroupEnd(groups[(int)Math.Round(ii - 1)], groups[(int)Math.Round(ii)], true);
                ii += labelsPerGroup;
            }

            yield return SetValue(end, groups[pl - 1]);
        }

        /// <summary>
        /// Bounds are inclusive, a NaN bound skips its filter, and the result is sorted ascending.
        /// </summary>
        private static double[] GetGroups(IEnumerable<double> values, double start, double end)
        {
            if (!double.IsNaN(start))
            {
                values = values.Where(a => a >= start);
            }

            if (!double.IsNaN(end))
            {
                values = values.Where(a => a <= end);
            }

            return values.OrderBy(a => a).ToArray();
        }

        private static double SetValue(double value, double next) => double.IsNaN(value) ? next : value;

        /// <summary>
        /// For example, 1234 gives magnitude 2 and 12.34, which rounds up to 1300 or down to 1200.
        /// Zero returns early because Log10(0) is negative infinity.
        /// </summary>
        private static double Round(double value, bool upper)
        {
            if (value == 0)
            {
                return value;
            }

            var magnitude = (int)Math.Floor(Math.Log10(Math.Abs(value)) - 1);
            var preResult = value / Math.Pow(10, magnitude);
            return ((upper ? Math.Ceiling(preResult) : Math.Floor(preResult)) * Math.Pow(10, magnitude));
        }

        /// <summary>
        /// The break is the midpoint of two neighbouring sorted values, trimmed to two significant
        /// digits for midpoints of 1 or more. For example, 123 and 128 give 125.5, which floors to
        /// 120 when upper is true.
        /// </summary>
        private static double GetGroupEnd(double fromValue, double toValue, bool upper)
        {
            double groupEnd = fromValue + (toValue - fromValue) / 2;
            double aMag = Math.Abs(groupEnd);

            // A midpoint near zero is returned as is, since its logarithm would not be finite.
            if (aMag < double.Epsilon)
            {
                return groupEnd;
            }

            var expMag = Math.Pow(10, (int)Math.Log10(aMag) - 1);
            return ((upper ? Math.Floor(groupEnd / expMag) : Math.Ceiling(groupEnd / expMag)) * expMag);
        }

        /// <summary>
        /// Perform optimal partitioning of data.
        /// </summary>
        private static IEnumerable<double> OptimalGroup(IEnumerable<double> values, int count, double start, double end)
        {
            var sorted = GetGroups(values, start, end);
            int dataSetLength = sorted.Length;
            count = Math.Min(count, dataSetLength);

            if (count == 0)
            {
                // no values to group
                return Enumerable.Empty<double>();
            }
            
            // ssq[i, j] holds the least total squared deviation for the first i sorted values
            // split into j groups. jll[i, j] holds the 1-based index of the first value of the
            // last group in that split.
            double[,] ssq = new double[dataSetLength + 1, count + 1];
            int[,] jll = new int[dataSetLength + 1, count + 1];

            // set up intial condition and first pass.
            for (int firstGroup = 1; firstGroup <= count; firstGroup++)
            {
                // A single value costs nothing in any number of groups. Longer prefixes start at
                // infinity so that any real split replaces them.
                jll[1, firstGroup] = 1;
                ssq[1, firstGroup] = 0;
                for (int dataCount = 2; dataCount <= dataSetLength; dataCount++)
                {
                    ssq[dataCount, firstGroup] = double.PositiveInfinity;
                }
            }

            // perform the total series of calculations
            for (int clusterCount = 2; clusterCount <= dataSetLength; clusterCount++)
            {
                double ssqj = 0d;
                double sumwx = 0d;
                double sumxx = 0d;

                // This walks backwards from value clusterCount, growing a candidate last group of
                // dataCount values from sorted[thisObs] up to sorted[clusterCount - 1].
                for (int dataCount = 1; dataCount <= clusterCount; dataCount++)
                {
                    // This is making the assertion that
                    // the weight of every element is 1.
                    int thisObs = clusterCount - dataCount;
                    double val = sorted[thisObs];
                    
                    // increment the number of weighted values
                    sumwx += val;
                    
                    // increment the weighted square sum
                    sumxx += (val * val);

                    // The group's squared deviation is sumxx minus sum squared over n. For
                    // example, values 2 and 4 give 20 - 36 / 2 = 2.
                    ssqj = sumxx - sumwx * sumwx / dataCount;

                    if (thisObs != 0)
                    {
                        for (int firstGroup = 2; firstGroup <= count; firstGroup++)
                        {
                            // Because of the >= test, a later candidate on a tie wins, and later
                            // candidates have longer last groups.
                            if (ssq[clusterCount, firstGroup] >= ssqj + ssq[thisObs, firstGroup - 1])
                            {
                                jll[clusterCount, firstGroup] = thisObs + 1;
                                ssq[clusterCount, firstGroup] = ssqj + ssq[thisObs, firstGroup - 1];
                            }
                        }
                    }
                }

                // With one group the cost is the squared deviation of all values so far, which is
                // ssqj after the loop.
                jll[clusterCount, 1] = 1;
                ssq[clusterCount, 1] = ssqj;
            }

            // Create return value. We need one more break than the groups, since the series starts
            // with the lower bound of the range
            var kll = new double[count + 1];
            // The top break is end, or the largest value if end is NaN, rounded up.
            kll[count] = Round(SetValue(end, sorted[dataSetLength - 1]), true);

            // Backtracking runs from the full set. jll gives the first value of each group, so k
            // is the 0-based index of the previous group's last value, and the break sits between
            // the two.
            int xFrom = dataSetLength;
            for (int xIndex = count; xIndex >= 2; xIndex--)
            {
                // If the backtrack reaches the first value before filling every slot, the unused
                // leading slots are dropped. When the last break found already equals the
                // rounded-down minimum, it is moved to slot 0, where the lower bound below
                // overwrites it so the value is not duplicated.
                if (xFrom <= 1)
                {
                    int upperIndex = DoubleExtensions.Equal(kll[xIndex], Round(sorted[0], false)) ? xIndex : xIndex - 1;
                    kll = CopyFrom(kll, upperIndex, kll.Length - upperIndex);
                    break;
                }

                int k = jll[xFrom, xIndex] - 2;
                kll[xIndex - 1] = GetGroupEnd(sorted[k], sorted[k + 1], true);

                xFrom = jll[xFrom, xIndex] - 1;
            }

            // The lower break is start, or the smallest value if start is NaN, rounded down.
            kll[0] = Round(SetValue(start, sorted[0]), false);

            return kll;
        }

        private static double[] CopyFrom(double[] array, int from, int length)
        {
            var result = new double[length];
            Array.Copy(array, from, result, 0, length);
            return result;
        }
    }
}

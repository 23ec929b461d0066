/*
 * Computes sorted break values that split a set of numbers into a requested number of groups,
 * using one of three strategies: evenly spaced bounds, groups holding about the same number of
 * values, or a dynamic-programming split that keeps the squared deviation inside each group low.
 * Group validates the arguments, puts start and end in order and dispatches to a strategy. The
 * strategies treat a NaN start or end as having no bound and take it from the data instead.
 * Helpers filter and sort the input and round each computed break to a few significant digits.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class MapRuleGrouping
    {
        /// <summary>
        /// Returns at most count + 1 breaks, and fewer or none when the data is empty, holds fewer
        /// than count values or spans no width. The argument and type checks run at call time
        /// because this method is not an iterator, but the equal-interval and equal-distribution
        /// work and the final sort run only when the result is enumerated.
        /// </summary>
        public static IEnumerable<double> Group(IEnumerable<double> values, int count, double start, double end, GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType groupType)
        {
            if (values == null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            if (count <= 0)
            {
                throw new ArgumentException("The group quantity should be positive number.", nameof(count));
            }

            // Reversed bounds are swapped; a NaN bound compares false here, so it stays NaN and is
            // resolved later by the strategy.
            if (start > end)
            {
                double newEnd = start;
                start = end;
                end = newEnd;
            }

            IEnumerable<double> steps = null;

            switch (groupType)
            {
                case GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType.Optimal:
                    steps = GetOptimalSteps(values, count, start, end);
                    break;
                case GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType.EqualInterval:
                    steps = GetEqualIntervalSteps(values, count, start, end);
                    break;
                case GrapeCity.ActiveReports.Rendering.Components.Map.MapRuleDistributionType.EqualDistribution:
                    steps = GetEqualDistributionSteps(values, count, start, end);
                    break;
                default:
                    throw new NotSupportedException("The specified group type is not supported.");
            }

            return steps.OrderBy(step => step);
        }

        /// <summary>
        /// Evenly spaced breaks: with bounds 0 and 10 and b = 4 the width is 2.5, giving 0, 2.5, 5,
        /// 7.5 and 10. A NaN bound is replaced by the data minimum or maximum, and an empty
        /// sequence then yields nothing.
        /// </summary>
        private static IEnumerable<double> GetEqualIntervalSteps(IEnumerable<double> a, int b, double c, double d)
        {
            double g = c;
            double h = d;
            if (double.IsNaN(g) || double.IsNaN(h))
            {
                double i = double.PositiveInfinity;
                double j = double.NegativeInfinity;
                foreach (var k in a)
                {
                    i = Math.Min(k, i);
                    j = Math.Max(k, j);
                }

                if (double.IsInfinity(i) || double.IsInfinity(j))
                {
                    yield break;
                }

                if (double.IsNaN(g))
                {
                    g = i;
                }

                if (double.IsNaN(h))
                {
                    h = j;
                }
            }

            yield return g;

            double l = (h - g) / b;
            // A zero-width or inverted range yields only the lower bound.
            if (l < double.Epsilon)
            {
                yield break;
            }

            for (int m = 1; m < b; ++m)
            {
                yield return g += l;
            }

            // The last break is h itself rather than the accumulated sum, so rounding drift in g
            // never moves the upper bound.
            yield return h;
        }

        /// <summary>
        /// Places breaks between groups of about f / b sorted values each, with b capped at the
        /// number of values. With six values and b = 3 the group size is 2, so the inner breaks
        /// fall between e[1] and e[2] and between e[3] and e[4]. The outer breaks are the given
        /// bounds or, where a bound is NaN, the smallest and largest values.
        /// </summary>
        private static IEnumerable<double> GetEqualDistributionSteps(IEnumerable<double> a, int b, double c, double d)
        {
            double[] e = PrepareData(a, c, d);
            int f = e.Length;
            b = Math.Min(b, f);
            if (b == 0)
            {
                yield break;
            }

            double g = (double)f / b;
            yield return BoundaryOrDefault(c, e[0]);
            double j = g;
            for (int i = 1; i < b; ++i)
            {
                yield return CalculateStepMiddle(e[(int)Math.Round(j - 1)], e[(int)Math.Round(j)], true);
                j += g;
            }

            yield return BoundaryOrDefault(d, e[f - 1]);
        }

        /// <summary>
        /// Splits the sorted values into b contiguous groups with the least total within-group sum
        /// of squared deviations. h[k, n] holds the least cost of putting the first k values into n
        /// groups, and g[k, n] holds the 1-based position of the first value in the last of those
        /// groups.
        /// </summary>
        private static IEnumerable<double> GetOptimalSteps(IEnumerable<double> a, int b, double c, double d)
        {
            double[] e = PrepareData(a, c, d);
            int f = e.Length;
            b = Math.Min(b, f);
            if (b == 0)
            {
                return Enumerable.Empty<double>();
            }

            int[,] g = new int[f + 1, b + 1];
            double[,] h = new double[f + 1, b + 1];

            // Initialize
            for (int i = 1; i <= b; ++i)
            {
                g[1, i] = 1;
                h[1, i] = 0;
                for (int j = 2; j <= f; ++j)
                {
                    h[j, i] = double.PositiveInfinity;
                }
            }

            // recurrentCalc
            for (int k = 2; k <= f; k++)
            {
                double cost = 0;
                double sum = 0;
                double squareSum = 0;
                // Grows the candidate last group backwards to cover e[m..k-1], keeping running
                // sums so that its cost, the sum of squares minus the square of the sum over l,
                // updates in constant time; for the values 2 and 4 this gives 20 - 36 / 2 = 2.
                for (int l = 1; l <= k; l++)
                {
                    int m = k - l;
                    double value = e[m];
                    sum += value;
                    squareSum += value * value;
                    cost = squareSum - (sum * sum) / l;
                    if (m != 0)
                    {
                        for (int n = 2; n <= b; n++)
                        {

                            // Because l grows as the loop runs, the >= lets a longer last group
                            // win ties.
                            if (h[k, n] >= cost + h[m, n - 1])
                            {
                                g[k, n] = m + 1;
                                h[k, n] = cost + h[m, n - 1];
                            }
                        }
                    }
                }

                // When the inner loop ends, cost covers all k values, which is exactly the
                // one-group cost.
                g[k, 1] = 1;
                h[k, 1] = cost;
            }

            double[] steps = new double[b + 1];
            steps[b] = RoundBoundary(BoundaryOrDefault(d, e[f - 1]), true);
            int o = f;
            // Walks back from the last group: g gives where each group starts, and each break is
            // the rounded-down middle of the value before that start and the first value of the
            // group.
            for (int i = b; i >= 2; i--)
            {
                // An o of 1 or less means no values are left for the remaining groups, so the
                // unused leading slots are cut off; one extra leading slot is kept for the lower
                // bound unless the current break already equals the rounded-down smallest value.
                if (o <= 1)
                {
                    int p = DoubleExtensions.Equal(steps[i], RoundBoundary(e[0], false)) ? i : i - 1;
                    steps = Copy(steps, p, steps.Length - p);
                    break;
                }

                int q = g[o, i] - 2;
                steps[i - 1] = CalculateStepMiddle(e[q], e[q + 1], true);
                o = g[o, i] - 1;
            }

            // The lower bound goes into slot 0, which also holds after trimming.
            steps[0] = RoundBoundary(BoundaryOrDefault(c, e[0]), false);
            return steps;
        }

        private static double[] Copy(double[] a, int b, int c)
        {
            double[] result = new double[c];
            Array.Copy(a, b, result, 0, c);
            return result;
        }

        /// <summary>
        /// Keeps the values inside the bounds, where a NaN bound does no filtering, and returns
        /// them sorted ascending as an array so that later indexing works on a fixed set.
        /// </summary>
        private static double[] PrepareData(IEnumerable<double> a, double b, double c)
        {
            var d = new { start = b, end = c };
            if (!double.IsNaN(d.start))
            {
                a = a.Where(v => v >= d.start);
            }

            if (!double.IsNaN(d.end))
            {
                a = a.Where(v => v <= d.end);
            }

            return a.OrderBy(p => p).ToArray();
        }

        private static double BoundaryOrDefault(double a, double b)
        {
            if (double.IsNaN(a))
            {
                return b;
            }

            return a;
        }

        /// <summary>
        /// Rounds to two significant digits, up when b is true and down otherwise: 1234 becomes
        /// 1300 up and 1200 down. Zero is returned as is, since its logarithm is not finite.
        /// </summary>
        private static double RoundBoundary(double a, bool b)
        {
            if (a == 0)
            {
                return a;
            }

            int c = (int)Math.Floor(Math.Log10(Math.Abs(a)) - 1);
            double d = a / Math.Pow(10, c);
            return (b ? Math.Ceiling(d) : Math.Floor(d)) * Math.Pow(10, c);
        }

        /// <summary>
        /// Takes the midpoint of a and b and rounds it, down when c is true and up otherwise, to
        /// the power of ten one below its own magnitude: 120 and 150 give 135, a step of 10 and a
        /// result of 130. A midpoint near zero is returned unrounded.
        /// </summary>
        private static double CalculateStepMiddle(double a, double b, bool c)
        {
            double d = a + ((b - a) / 2);
            double e = Math.Abs(d);
            if (e < double.Epsilon)
            {
                return d;
            }

            double f = Math.Pow(10, (int)Math.Log10(e) - 1);
            return (!c ? Math.Ceiling(d / f) : Math.Floor(d / f)) * f;
        }
    }
}

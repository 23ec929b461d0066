/*
 * Provides value series for chart calculations. WrappedSeries forwards reads to a replaceable data
 * provider and adds min/max and aggregate helpers. EmptySeries is a shared zero-length series that
 * replaces a missing provider, and RangeSeries generates evenly spaced values from a start, finish
 * and step. SeriesCollection2 is a typed list of wrapped series. Because a null provider is
 * swapped for EmptySeries, WrappedSeries members forward without null checks, and its DataProvider
 * getter turns EmptySeries back into null.
 */
using System;
using System.Collections;
using GrapeCity.ActiveReports.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class WrappedSeries : IChartValueSeries
    {
        /// <summary>
        /// Setting null stores EmptySeries.Instance and reading returns null again, so callers see
        /// null while Count, the indexer and IsEmpty still forward to a series with zero items.
        /// </summary>
        public IChartValueSeries DataProvider { get => !_dataProvider.Equals(EmptySeries.Instance) ? _dataProvider : (IChartValueSeries)null; set => _dataProvider = value == null ? EmptySeries.Instance : value; }

        private IChartValueSeries _dataProvider = EmptySeries.Instance;
        public WrappedSeries(IChartValueSeries dataProvider)
        {
            DataProvider = dataProvider;
        }

        internal virtual void GetMinMax(out double min, out double max)
        {
            // The bounds start inverted so the first non-empty value sets both of them. If every
            // point is empty or Count is 0, min stays double.MaxValue and max stays
            // double.MinValue, and callers must check for that.
            max = double.MinValue;
            min = double.MaxValue;
            int i = Count;
            while (--i >= 0)
            {
                if (IsEmpty(i))
                    continue;

                double d = this[i];
                if (d > max)
                    max = d;
                if (d < min)
                    min = d;
            }
        }

        /// <summary>
        /// Calculates aggregate value to the whole series
        /// </summary>
        /// <param name="aggrFunc"></param>
        /// <returns></returns>
        internal virtual double Aggregate(AggregateFunc aggrFunc)
        {
            // Passes Count as the length, so every index from 0 is covered.
            return Aggregate(aggrFunc, 0, Count);
        }
        /// <summary>
        /// Calculates aggregate value to specific part of the series.
        /// </summary>
        /// <param name="aggrFunc"></param>
        /// <param name="start"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        internal virtual double Aggregate(AggregateFunc aggrFunc, int start, int count)
        {
            // Count ignores start and count and returns the whole series length, including empty
            // points.
            if (aggrFunc == AggregateFunc.Count)
                return Count;
            double ret = 0;
            // clip the region
            start = Math.Max(0, start);
            // A count of -1 means "to the end", and the length is then cut to what fits. For
            // example, with Count 10, start 7 and count 5, count becomes 3 and indices 7, 8 and 9
            // are read.
            if (count == -1)
                count = Count - start;
            count = Math.Min(count, Count - start);
            switch (aggrFunc)
            {
                case AggregateFunc.Max:
                    // When no point in range is non-empty, Max returns double.MinValue and Min
                    // returns double.MaxValue.
                    ret = double.MinValue;
                    for (int i = count; --i >= 0;)
                    {
                        if (IsEmpty(i + start))
                            continue;
                        ret = Math.Max(ret, this[i + start]);
                    }
                    break;
                case AggregateFunc.Min:
                    ret = double.MaxValue;
                    for (int i = count; --i >= 0;)
                    {
                        if (IsEmpty(i + start))
                            continue;
                        ret = Math.Min(ret, this[i + start]);
                    }
                    break;

                case AggregateFunc.Sum:
                    for (int i = count; --i >= 0;)
                    {
                        if (IsEmpty(i + start))
                            continue;
                        ret += this[i + start];
                    }
                    break;
                // Negative values add 0, so the values 3, -2 and 5 give 8.
                case AggregateFunc.PosSum:
                    for (int i = count; --i >= 0;)
                    {
                        if (IsEmpty(i + start))
                            continue;
                        ret += Math.Max(0, this[i + start]);
                    }
                    break;
            }
            // Any other aggregate function leaves ret at 0.
            return ret;
        }

        public int Count { get => _dataProvider.Count; }

        public double this[int index] { get => _dataProvider[index]; }

        public int DataGeneration => _dataProvider.DataGeneration;
        public bool IsEmpty(int idx)
        {
            // Indices outside 0..Count-1 count as empty, so callers can probe them without
            // reaching the provider.
            if (0 > idx || idx >= Count)
                return true;
            return _dataProvider.IsEmpty(idx);
        }

        /// <summary>
        /// Null points and empty points are not told apart; both are reported through IsEmpty.
        /// </summary>
        public bool IsNull(int index)
        {
            return IsEmpty(index);
        }
        public bool IsDateTime => _dataProvider.IsDateTime;
    }
    /// <summary>
    /// Holds no data: it has zero items, every index is empty, and any index reads as 0. The single
    /// shared Instance is what WrappedSeries compares against to detect a missing provider.
    /// </summary>
    internal sealed class EmptySeries : IChartValueSeries
    {
        private EmptySeries()
        {
        }
        public int Count
        {
            get
            {
                return 0;
            }
        }
        public double this[int index]
        {
            get
            {
                return .0;
            }
        }
        public bool IsEmpty(int index)
        {
            return true;
        }
        public int DataGeneration => 0;
        public bool IsDateTime => false;
        public static readonly IChartValueSeries Instance = new EmptySeries();
    }
    internal sealed class RangeSeries : IChartValueSeries
    {
        double _start, _finish, _delta;
        public RangeSeries(double genS, double genF, double genDelta)
        {
            // A zero step is rejected because Count divides by it.
            if (genDelta == 0)
                throw new ArgumentException("delta shouldn't be equal to 0", "delta");
            _start = genS;
            _finish = genF;
            _delta = genDelta;
        }
        public RangeSeries(double genS, double genF) : this(genS, genF, 1)
        {
        }
        public int Count
        {
            get
            {
                // The quotient is rounded to 10 decimals before truncation so that floating-point
                // error does not drop a point. From 0 to 0.3 by 0.1, the quotient is
                // 2.9999999999999996; rounding gives 3, so Count is 4. A negative step works for
                // falling ranges: 5 to 1 by -1 gives 5 items.
                return 1 + (int)Math.Round((_finish - _start) / _delta, 10);
            }
        }
        public double this[int index]
        {
            get
            {
                // Computed on demand and not bounded by Count, so any index yields start plus step
                // times index.
                return _start + _delta * index;
            }
        }
        public int DataGeneration => 0;

        /// <summary>
        /// Every generated point is a real value, so none is reported as empty.
        /// </summary>
        public bool IsEmpty(int index) => false;
        public bool IsDateTime => false;
    }
    /// <summary>
    /// A CollectionBase list typed to WrappedSeries; the indexer casts each stored item back to
    /// that type.
    /// </summary>
    internal class SeriesCollection2 : CollectionBase
    {
        public int Add(WrappedSeries value)
        {
            return List.Add(value);
        }
        public void Remove(WrappedSeries value)
        {
            List.Remove(value);
        }
        public WrappedSeries this[int index]
        {
            get
            {
                return (WrappedSeries)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public int IndexOf(WrappedSeries value)
        {
            return List.IndexOf(value);
        }
    }
}

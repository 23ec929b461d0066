/*
 * Supplies chart data series for rendering: a shared series with no points, a series whose values
 * are computed from a start value and a step, and a wrapper that forwards to any series and adds
 * min/max and aggregate scans. The wrapper stores the empty singleton in place of null, so its
 * members can always call the provider without null checks. Its `IsEmpty` also reports
 * out-of-range indexes as empty. The aggregate loops depend on that check to skip anything that is
 * not a real value. Wrappers are kept in a typed collection built on `CollectionBase`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// A series with zero points that reports every index as empty. The constructor is private, so
    /// `Instance` is the only object of this type, and `DataSeriesWrapper` can recognise "no
    /// provider" by comparing against it.
    /// </summary>
    internal sealed class EmptyDataSeries : IChartDataSeries
    {
        private EmptyDataSeries()
        {
        }

        public int Count
        {
            get { return 0; }
        }

        public double this[int index]
        {
            get { return 0; }
        }

        public bool IsEmpty(int index)
        {
            return true;
        }

        public int DataGeneration => 0;

        public bool IsDateTime => false;

        public static readonly IChartDataSeries Instance = new EmptyDataSeries();
    }



    /// <summary>
    /// Stores no data: each value is computed from the start value and the step, so memory does not
    /// depend on the number of points.
    /// </summary>
    internal sealed class ArithmeticSeries : IChartDataSeries
    {
        private double _minValue;
        private double _maxValue;
        private double _delta;

        public ArithmeticSeries(double minValue, double maxValue, double delta)
        {
            // A zero step would make `Count` divide by zero, so it is rejected here.
            if (delta == 0)
                throw new ArgumentException("delta shouldn't be equal to 0", "delta");
            _minValue = minValue;
            _maxValue = maxValue;
            _delta = delta;
        }

        public ArithmeticSeries(double minValue, double maxValue)
            : this(minValue, maxValue, 1)
        {
        }

        public int Count
        {
            // Rounding to 10 decimals before truncating absorbs floating error, so a quotient such
            // as 2.9999999999999 counts as 3. Example: min 0, max 10, delta 2.5 gives 10 / 2.5 =
            // 4, so Count is 5 (0, 2.5, 5, 7.5, 10).
            get { return 1 + (int)Math.Round((_maxValue - _minValue) / _delta, 10); }
        }

        public double this[int index]
        {
            // Not checked against `Count`: any index returns the next term of the progression.
            get { return _minValue + _delta * index; }
        }

        public int DataGeneration => 0;

        public bool IsEmpty(int index)
        {
            return false;
        }

        public bool IsDateTime => false;
    }



    internal class DataSeriesWrapper : IChartDataSeries
    {
        public IChartDataSeries DataProvider
        {
            get
            {
                // Returns null while holding the empty singleton, so a null that was set reads
                // back as null.
                if (!_dataProvider.Equals(EmptyDataSeries.Instance))
                    return _dataProvider;
                else
                    return null;
            }
            set
            {
                // Null is swapped for the singleton so that `Count`, the indexer and `IsEmpty` can
                // call the provider unconditionally.
                if (value == null)
                    _dataProvider = EmptyDataSeries.Instance;
                else
                    _dataProvider = value;
            }
        }
        private IChartDataSeries _dataProvider = EmptyDataSeries.Instance;



        public DataSeriesWrapper(IChartDataSeries dataProvider)
        {
            this.DataProvider = dataProvider;
        }

        /// <summary>
        /// Scans from last to first and skips empty points. Example: 3, empty, -1 gives min -1 and
        /// max 3. With no non-empty points, min stays `Double.MaxValue` and max stays
        /// `Double.MinValue`, so min &gt; max.
        /// </summary>
        internal virtual void GetMinMax(out double min, out double max)
        {
            max = Double.MinValue;
            min = Double.MaxValue;
            int i = Count;
            while (--i >= 0)
                if (!IsEmpty(i))
                {
                    double d = this[i];
                    if (d > max)
                        max = d;
                    if (d < min)
                        min = d;
                }
        }

        internal virtual double GetAggregate(AggregateFunc afunc)
        {
            return GetAggregate(afunc, 0, Count);
        }

        /// <summary>
        /// `firstPoint` is raised to 0, `size` -1 means "to the end", and `size` is cut to the
        /// points left. Example: Count 10, firstPoint 4, size 20 covers indexes 4..9. `CountBrick`
        /// returns the whole `Count` regardless of the window. An empty window yields the seeds
        /// below for Max and Min, and 0 for Sum and PosSum; an unlisted function also returns 0.
        /// </summary>
        internal virtual double GetAggregate(AggregateFunc afunc, int firstPoint, int size)
        {
            if (afunc == AggregateFunc.CountBrick) return Count;
            double a = 0;
            firstPoint = Math.Max(0, firstPoint);
            if (size == -1)
                size = Count - firstPoint;
            size = Math.Min(size, Count - firstPoint);
            switch (afunc)
            {
                case AggregateFunc.Max:
                    a = Double.MinValue;
                    for (int i = size; --i >= 0; )
                        if (!IsEmpty(i + firstPoint))
                            a = Math.Max(a, this[i + firstPoint]);
                    break;
                case AggregateFunc.Min:
                    a = Double.MaxValue;
                    for (int i = size; --i >= 0; )
                        if (!IsEmpty(i + firstPoint))
                            a = Math.Min(a, this[i + firstPoint]);
                    break;
                case AggregateFunc.Sum:
                    for (int i = size; --i >= 0; )
                        if (!IsEmpty(i + firstPoint))
                            a += this[i + firstPoint];
                    break;
                // Negatives count as zero: 3, -2, 5 sums to 8.
                case AggregateFunc.PosSum:
                    for (int i = size; --i >= 0; )
                        if (!IsEmpty(i + firstPoint))
                            a += Math.Max(0, this[i + firstPoint]);
                    break;
            }
            return a;
        }

        public int Count
        {
            get { return _dataProvider.Count; }
        }

        public double this[int index]
        {
            get { return _dataProvider[index]; }
        }

        public int DataGeneration
        {
            get { return _dataProvider.DataGeneration; }
        }

        public bool IsEmpty(int index)
        {
            // Indexes below 0 or at or past `Count` are empty here without asking the provider.
            if (0 > index || index >= Count)
                return true;
            return _dataProvider.IsEmpty(index);
        }

        public bool IsNull(int index)
        {
            return IsEmpty(index);
        }

        public bool IsDateTime
        {
            get { return _dataProvider.IsDateTime; }
        }
    }


    /// <summary>
    /// Typed list of wrappers: `Add`, `Remove`, `IndexOf` and the indexer accept and return
    /// `DataSeriesWrapper`, and the getter casts each stored item back.
    /// </summary>
    internal class DataSeriesCollection : System.Collections.CollectionBase
    {
        public int Add(DataSeriesWrapper anObject)
        {
            return List.Add(anObject);
        }

        public void Remove(DataSeriesWrapper value)
        {
            List.Remove(value);
        }

        public DataSeriesWrapper this[int index]
        {
            get { return (DataSeriesWrapper)List[index]; }
            set { List[index] = value; }
        }

        public int IndexOf(DataSeriesWrapper value)
        {
            return List.IndexOf(value);
        }
    }
}

/*
 * Wraps an IGridSource as a read-only view of one series: count, values, offset and read-only
 * state are forwarded to the source. GetMinMax and the aggregates skip every index the source
 * reports as hidden by row or by column. The Source property maps null to the EmptySeries sentinel
 * on write and back to null on read, so code using the field never needs a null check. Aggregate
 * covers the whole series by delegating to AggregateRange, which clamps the requested window
 * before summing or taking extremes.
 */
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class SeriesView : IGridSource
    {
        /// <summary>
        /// ダミー参照を回避するための変換処理を含んだプロパティです
        /// </summary>
        public IGridSource Source
        {
            get
            {
                return source.Equals(EmptySeries.Instance) ? null : source;
            }
            set
            {
                source = value == null ? EmptySeries.Instance : value;
            }
        }

        private IGridSource source = EmptySeries.Instance;

        public SeriesView(IGridSource source)
        {
            this.source = source;
        }

        /// <summary>
        /// Scans every index and skips hidden ones. If none are visible, min stays double.MaxValue
        /// and max stays double.MinValue, so callers see min greater than max. For visible values
        /// 3, 7 and -1 the result is min -1, max 7.
        /// </summary>
        public void GetMinMax(out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;

            for (int i = Count - 1; i >= 0; --i)
            {
                if (IsColumnHidden(i))
                {
                    continue;
                }

                double value = this[i];

                if (value > max)
                {
                    max = value;
                }

                if (value < min)
                {
                    min = value;
                }
            }
        }

        public double Aggregate(GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc func)
        {
            return AggregateRange(func, 0, Count);
        }

        public double AggregateRange(GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc func, int startIndex, int length)
        {
            double result = 0;

            // The zero value of AggregateFunc returns Count, which includes hidden entries and
            // ignores startIndex and length.
            if (func == default(GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc))
            {
                return Count;
            }

            // Window clamping: a negative start becomes 0, a length of -1 means to the end, and
            // any length is cut to what remains. With Count 10 and start 3, both -1 and 20 become
            // 7. A start past the end gives a negative length and no iterations.
            startIndex = Math.Max(0, startIndex);

            if (length == -1)
            {
                length = Count - startIndex;
            }

            length = Math.Min(length, Count - startIndex);

            switch (func)
            {
                case (GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc.Min):
                    // If the window has no visible entries, Min returns double.MaxValue and Max
                    // returns double.MinValue.
                    result = double.MaxValue;

                    for (int i = length - 1; i >= 0; --i)
                    {
                        if (IsColumnHidden(i + startIndex))
                        {
                            continue;
                        }

                        result = Math.Min(result, this[i + startIndex]);
                    }

                    break;
                case (GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc.Max):
                    result = double.MinValue;

                    for (int i = length - 1; i >= 0; --i)
                    {
                        if (IsColumnHidden(i + startIndex))
                        {
                            continue;
                        }

                        result = Math.Max(result, this[i + startIndex]);
                    }

                    break;
                case (GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc.Sum):
                    result = 0;

                    for (int i = length - 1; i >= 0; --i)
                    {
                        if (IsColumnHidden(i + startIndex))
                        {
                            continue;
                        }

                        result += this[i + startIndex];
                    }

                    break;
                case (GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc.PosSum):
                    result = 0;

                    for (int i = length - 1; i >= 0; --i)
                    {
                        if (IsColumnHidden(i + startIndex))
                        {
                            continue;
                        }

                        // PosSum treats negative values as zero, so 4, -2 and 3 sum to 7.
                        result += Math.Max(0, this[i + startIndex]);
                    }

                    break;
                // Any other function leaves result at 0.
                default:
                    break;
            }

            return result;
        }

        public int Count
        {
            get
            {
                return source.Count;
            }
        }

        public double this[int index]
        {
            get
            {
                return source[index];
            }
        }

        public int Offset
        {
            get
            {
                return source.Offset;
            }
        }

        public bool IsRowHidden(int index)
        {
            if (index < 0 && index >= Count)
            {
                return true;
            }

            return source.IsRowHidden(index);
        }

        public bool IsColumnHidden(int index)
        {
            // An index counts as hidden for min/max and aggregation when either its row or its
            // column is hidden.
            return IsRowHidden(index) || source.IsColumnHidden(index);
        }

        public bool IsReadOnly
        {
            get
            {
                return source.IsReadOnly;
            }
        }
    }
}

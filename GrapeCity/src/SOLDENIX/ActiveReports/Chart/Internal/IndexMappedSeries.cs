/*
 * Derives reduced series from a source grid of values, pairing each output value with the source
 * position it came from. An abstract base computes the value and index arrays together on the
 * first read of either, through the subclass's ComputeSeries, caches them, and exposes them as
 * grid views and as a value source whose GetValue maps an output position back through the parent
 * formatter. The four subclasses build different reductions: turning points over sliding windows,
 * reversals beyond a fixed or percentage amount, range columns of whole boxes from high and low
 * grids, and fixed-size steps. Every non-empty result ends its index array with an extra 0, making
 * it one entry longer than the values.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// The computed arrays are never invalidated, so once either has been read, later changes in
    /// the source grid are not reflected.
    /// </summary>
    internal abstract class IndexMappedSeries : IValueSource
    {
        // ==================================================================
        protected readonly IGridSource sourceView;
        /// <summary>
        /// Used by GetValue to turn a source position into a display value.
        /// </summary>
        protected readonly IValueSource parentFormatter;

        public IndexMappedSeries(IValueSource formatter, IGridSource source)
        {
            sourceView = source;
            parentFormatter = formatter;
        }

        /// <summary>
        /// Must set both outputs to non-null arrays; returning empty arrays for too little input
        /// keeps the cache from recomputing on every read.
        /// </summary>
        protected abstract void ComputeSeries(out double[] values, out int[] indices);

        protected virtual IGridSource CreateValuesView()
        {
            return new RawValuesView(this);
        }

        protected virtual IGridSource CreateIndicesView()
        {
            return new IndexValuesView(this);
        }

        /// <summary>
        /// Looks up the index array at the given position and asks the parent formatter for that
        /// source position; positions outside the index array fall back to the position itself as
        /// text. With indices [0, 3, 3, 0], GetValue(1) formats source position 3, GetValue(3) hits
        /// the trailing 0 and formats source position 0, and GetValue(7) returns "7".
        /// </summary>
        public virtual object GetValue(int index)
        {
            int[] indices = IndexArray;

            if (indices == null || index < 0 || index >= IndexArray.Length)
            {
                return index.ToString();
            }

            return parentFormatter.GetValue(IndexArray[index]);
        }

        // ==================================================================
        private IGridSource valuesView;
        private IGridSource indicesView;

        /// <summary>
        /// Created once on first read and reused; reading its Count or an item is what triggers the
        /// series computation.
        /// </summary>
        public IGridSource Values
        {
            get
            {
                return valuesView ?? (valuesView = CreateValuesView());
            }
        }

        public IGridSource Indices
        {
            get
            {
                return indicesView ?? (indicesView = CreateIndicesView());
            }
        }

        public IValueSource AsSource
        {
            get
            {
                return this;
            }
        }

        // ==================================================================
        private double[] computedValues;
        private int[] computedIndices;

        /// <summary>
        /// The first access runs ComputeSeries, which fills both cache fields in one call.
        /// </summary>
        protected double[] ValueArray
        {
            get
            {
                if (computedValues == null)
                {
                    ComputeSeries(out computedValues, out computedIndices);
                }

                return computedValues;
            }
        }

        protected int[] IndexArray
        {
            get
            {
                if (computedIndices == null)
                {
                    // Reading the length is done only for its side effect of forcing the shared
                    // computation.
                    _ = ValueArray.Length;
                }

                return computedIndices;
            }
        }

        // ==================================================================
        private class RawValuesView : IGridSource
        {
            private readonly IndexMappedSeries owner;

            public RawValuesView(IndexMappedSeries owner)
            {
                this.owner = owner;
            }

            public int Count
            {
                get
                {
                    return owner.ValueArray.Length;
                }
            }

            public double this[int index]
            {
                get
                {
                    return owner.ValueArray[index];
                }
            }

            public int Offset
            {
                get
                {
                    return 0;
                }
            }

            public bool IsRowHidden(int index)
            {
                return false;
            }

            public bool IsColumnHidden(int index)
            {
                return false;
            }

            public bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }
        }

        private class IndexValuesView : IGridSource
        {
            private readonly IndexMappedSeries owner;

            public IndexValuesView(IndexMappedSeries owner)
            {
                this.owner = owner;
            }

            public int Count
            {
                get
                {
                    // Count comes from the value array, not the index array, so the trailing 0 in
                    // the indices is never exposed through this view.
                    return owner.ValueArray.Length;
                }
            }

            public double this[int index]
            {
                get
                {
                    return owner.IndexArray[index];
                }
            }

            public int Offset
            {
                get
                {
                    return 0;
                }
            }

            public bool IsRowHidden(int index)
            {
                return false;
            }

            public bool IsColumnHidden(int index)
            {
                return false;
            }

            public bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the first value and every value that breaks above the maximum of the highs window or
    /// below the minimum of the lows window; until a window has been pushed windowSize times only
    /// its latest entry is the threshold. windowSize must be at least 1, since the windows read
    /// their last slot.
    /// </summary>
    internal sealed class TurningPointSeries : IndexMappedSeries
    {
        private readonly int windowSize;

        public TurningPointSeries(int windowSize, IValueSource formatter, IGridSource source)
            : base(formatter, source)
        {
            this.windowSize = windowSize;
        }

        protected override void ComputeSeries(out double[] values, out int[] indices)
        {
            // Fewer than two source values give empty arrays; index 1 is read just below to seed
            // the direction.
            if (sourceView.Count < 2)
            {
                values = new double[0];
                indices = new int[0];
                return;
            }

            var points = new ArrayList(sourceView.Count);
            var pointIndices = new ArrayList(sourceView.Count);

            double first = sourceView[0];
            points.Add(first);
            pointIndices.Add(0);
            bool rising = Math.Sign(sourceView[1] - first) >= 0;
            // Both windows start filled with the first value but count as not full, so the first
            // windowSize breakouts compare against LastValue alone.
            var lows = new SlidingWindow(windowSize, first);
            var highs = new SlidingWindow(windowSize, first);

            for (int i = 1; i < sourceView.Count; i++)
            {
                double value = sourceView[i];

                // ---- wait until the internal 'poly' gets filled
                double upper = (highs.IsFull) ? highs.MaxValue : highs.LastValue;
                double lower = (lows.IsFull) ? lows.MinValue : lows.LastValue;

                // Example with windowSize 2 and source [5, 7, 6, 8, 3]: 7 beats 5 and is kept, 6
                // lies between 5 and 7 and is dropped, 8 beats 7 and is kept with both windows now
                // full, and 3 falls below the lows minimum 5 and is kept, giving values [5, 7, 8,
                // 3] and indices [0, 1, 3, 4, 0].
                if (value > upper)
                {
                    // An upward breakout moves the previous last high into the lows window and the
                    // new value into the highs window; the downward branch mirrors this, so every
                    // breakout advances both windows by one.
                    lows.Push(highs.LastValue);
                    highs.Push(value);

                    if (!rising)
                    {
                        // Trough has been reached.
                        rising = true;
                    }

                    points.Add(value);
                    pointIndices.Add(i);
                }
                else if (value < lower)
                {
                    highs.Push(lows.LastValue);
                    lows.Push(value);

                    if (rising)
                    {
                        // Peak has been reached.
                        rising = false;
                    }

                    points.Add(value);
                    pointIndices.Add(i);
                }
            }

            // The trailing 0 makes the index array one longer than the values, matching the other
            // series.
            pointIndices.Add(0);

            values = (double[])points.ToArray(typeof(double));
            indices = (int[])pointIndices.ToArray(typeof(int));
        }

        // ==================================================================
        private struct SlidingWindow
        {
            /// <summary>
            /// Counts pushes up to the buffer length, so IsFull turns true once every initial slot
            /// has been shifted out.
            /// </summary>
            private int filled;
            private double[] buffer;

            public SlidingWindow(int size, double initialValue)
            {
                filled = 0;
                buffer = new double[size];

                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = initialValue;
                }
            }

            /// <summary>
            /// Shifts every slot one place toward the front, dropping the oldest at index 0, and
            /// writes the new value into the last slot; the cost grows with the window size.
            /// </summary>
            public void Push(double value)
            {
                if (filled < buffer.Length)
                {
                    ++filled;
                }

                for (int i = 0; i < buffer.Length - 1; i++)
                {
                    buffer[i] = buffer[i + 1];
                }

                buffer[buffer.Length - 1] = value;
            }

            public double MaxValue
            {
                get
                {
                    double result = buffer[0];

                    for (int i = 1; i < buffer.Length; i++)
                    {
                        result = Math.Max(result, buffer[i]);
                    }

                    return result;
                }
            }

            public double MinValue
            {
                get
                {
                    double result = buffer[0];

                    for (int i = 1; i < buffer.Length; i++)
                    {
                        result = Math.Min(result, buffer[i]);
                    }

                    return result;
                }
            }

            public double LastValue
            {
                get
                {
                    return buffer[buffer.Length - 1];
                }
            }

            public bool IsFull
            {
                get
                {
                    return filled == buffer.Length;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the first value, every extreme that is followed by a move back of more than the
    /// reversal amount, and the last extreme reached; smaller moves are ignored. The amount is
    /// style.Factor, or in Percent mode that percentage of the current extreme.
    /// </summary>
    internal sealed class ChangeFilterSeries : IndexMappedSeries
    {
        private readonly ReversalStyle style;

        public ChangeFilterSeries(ReversalStyle style, IValueSource formatter, IGridSource source)
            : base(formatter, source)
        {
            this.style = style;
        }

        protected override void ComputeSeries(out double[] values, out int[] indices)
        {
            if (sourceView.Count < 2)
            {
                values = new double[0];
                indices = new int[0];
                return;
            }

            // When no value moves the required amount away from the first one, the result is empty
            // rather than just the first point.
            bool found = FindTrend(out bool rising);

            if (!found)
            {
                values = new double[0];
                indices = new int[0];
                return;
            }

            double amount = style.Factor;
            var points = new ArrayList();
            var pointIndices = new ArrayList();

            double first = sourceView[0];
            points.Add(first);
            pointIndices.Add(0);
            double last = first;

            int lastIndex = 0;

            // Example with amount 2 and source [10, 13, 12, 9, 10]: the trend starts rising, 13
            // becomes the extreme, 12 is skipped, 9 records 13 with index 3 and turns the trend,
            // 10 is skipped, and the final 9 is appended with index 3, giving values [10, 13, 9]
            // and indices [0, 3, 3, 0].
            for (int i = 1; i < sourceView.Count; i++)
            {
                double value = sourceView[i];

                // Percent mode recomputes the amount from the current extreme at every step, so an
                // extreme of 200 with Factor 5 gives 10.
                if (style.ReversalAmount == ReversalUnit.Percent)
                {
                    amount = last * style.Factor / 100.0;
                }

                if (rising)
                {
                    // While rising, a value within the amount below the extreme is skipped without
                    // moving the extreme; because this test includes the boundary, a reversal
                    // needs a value strictly below last minus amount, and any higher value becomes
                    // the new extreme.
                    if (last - amount <= value && value <= last)
                    {
                        continue;
                    }
                    if (value <= last - amount)
                    {
                        // The extreme is recorded with the index of the value that reversed away
                        // from it, not the index where the extreme occurred.
                        points.Add(last);
                        pointIndices.Add(i);

                        // Reverse the trend.
                        rising = false;
                    }
                }
                else
                {
                    // Falling mirrors the rising case: a value up to the amount above the extreme
                    // is skipped, a larger rise records the trough and flips the trend, and any
                    // lower or equal value becomes the new extreme.
                    if (last < value && value <= last + amount)
                    {
                        continue;
                    }
                    if (value >= last + amount)
                    {
                        points.Add(last);
                        pointIndices.Add(i);

                        // Reverse the trend.
                        rising = true;
                    }
                }

                last = value;
                lastIndex = i;
            }

            // Appends the final extreme unless it equals the last recorded value, so a sequence
            // without any reversal ends with the first value followed by its last extreme.
            if ((double)points[points.Count - 1] != last)
            {
                points.Add(last);
                pointIndices.Add(lastIndex);
            }

            pointIndices.Add(0);

            values = (double[])points.ToArray(typeof(double));
            indices = (int[])pointIndices.ToArray(typeof(int));
        }

        /// <summary>
        /// Scans from the start for the first value at least the amount below or above the first
        /// value and reports that direction; with a zero or negative amount the first value itself
        /// matches and the trend is reported as falling.
        /// </summary>
        private bool FindTrend(out bool rising)
        {
            rising = false;
            bool found = false;
            IGridSource source = sourceView;

            if (source.Count < 2)
            {
                return found;
            }

            double first = source[0];
            double amount = style.Factor;

            if (style.ReversalAmount == ReversalUnit.Percent)
            {
                amount = first * style.Factor / 100.0;
            }

            for (int i = 0; i < source.Count; i++)
            {
                double value = source[i];

                if (value <= first - amount)
                {
                    rising = false;
                    found = true;
                }
                else if (first + amount <= value)
                {
                    rising = true;
                    found = true;
                }

                if (found)
                {
                    break;
                }
            }

            return found;
        }
    }

    /// <summary>
    /// Builds columns of whole boxes from paired low (the base source) and high grids: a column
    /// grows while values keep moving by at least one box in its direction and closes when they
    /// turn back by reversalBoxes boxes. Values hold each column's low, Bins each column's high
    /// plus one box, and indices each column's starting source position.
    /// </summary>
    internal sealed class RangeBinSeries : IndexMappedSeries
    {
        private readonly float boxSize;
        private readonly int reversalBoxes;
        private readonly IGridSource highValues;
        private IGridSource binsView;
        private double[] binValues;

        public RangeBinSeries(ErrorBarStyle style, IValueSource formatter, IGridSource source, IGridSource highSource)
            : base(formatter, source)
        {
            highValues = highSource;

            // Spread is used as the box size and Segments as the number of boxes needed for a
            // reversal.
            boxSize = style.Spread;
            reversalBoxes = style.Segments;
        }

        protected override void ComputeSeries(out double[] values, out int[] indices)
        {
            IGridSource highs = highValues;
            IGridSource lows = sourceView;

            if (highs.Count < 2 || lows.Count < 2)
            {
                values = new double[0];
                indices = new int[0];
                // The bins array is set on this path too, so BinValues never returns null after
                // the computation.
                binValues = new double[0];
                return;
            }

            var lowList = new ArrayList();
            var highList = new ArrayList();
            var indexList = new ArrayList();

            double reversal = boxSize * reversalBoxes;
            // The direction comes from whether the second high exceeds the first by at least one
            // box; both sources need at least two entries.
            bool rising = highs[1] - highs[0] >= boxSize;
            bool initialRising;

            double top;
            double bottom;
            int start = 0;

            // Detect trend.
            if (!rising)
            {
                // A falling start puts the top at the first high and the bottom whole boxes below
                // it toward the second low; box 1, first high 10 and second low 7.4 give top 10
                // and bottom 8.
                top = highs[0];
                bottom = top - Math.Floor((highs[0] - lows[1]) / boxSize) * boxSize;
            }
            else
            {
                // A rising start puts the bottom at the first low and the top by the whole boxes
                // between the first two highs.
                bottom = lows[0];
                top = bottom + Math.Floor((highs[1] - highs[0]) / boxSize) * boxSize;
            }

            initialRising = rising;

            // Starts at 1 again, so the second point is applied to the seeded column as well.
            // Example with box 1, reversal 3, highs [10, 12, 14, 13] and lows [9, 11, 13, 10]: the
            // column rises 9 to 11, grows to 12 and 14, then low 10 is at most 14 - 3, so it
            // closes as 9 to 15 from position 0 and a falling column 10 to 14 starts at 3, giving
            // values [9, 10], bins [15, 14] and indices [0, 3, 0].
            for (int i = 1; i < highs.Count; i++)
            {
                double high = highs[i];
                double low = lows[i];

                if (!rising)
                {
                    // Going down.
                    double drop = bottom - low;

                    if (drop >= boxSize)
                    {
                        // Only whole boxes extend a column; a move of less than one box neither
                        // extends it nor, unless it reaches the reversal distance, turns it.
                        bottom -= boxSize * Math.Floor(drop / boxSize);
                    }
                    else if (high >= bottom + reversal)
                    {
                        // Direction reversed.
                        lowList.Add(bottom);
                        // Closed columns store their high as top plus one box.
                        highList.Add(top + boxSize);
                        indexList.Add(start);

                        top = high;
                        bottom += boxSize;

                        start = i;

                        rising = true;
                    }
                }
                else
                {
                    // Going up.
                    double rise = high - top;

                    if (rise >= boxSize)
                    {
                        top += boxSize * Math.Floor(rise / boxSize);
                    }
                    else if (low <= top - reversal)
                    {
                        // Direction reversed.
                        lowList.Add(bottom);
                        highList.Add(top + boxSize);
                        indexList.Add(start);

                        top -= boxSize;
                        bottom = low;

                        start = i;

                        rising = false;
                    }
                }
            }

            lowList.Add(bottom);
            highList.Add(top + boxSize);
            indexList.Add(start);

            indexList.Add(0);

            // After this swap Values hold the higher bound and Bins the lower bound for the first
            // column only.
            if (!initialRising)
            {
                // ---- swap the first element of the ticks label as it has not been swapped by the above loop
                double firstLow = (double)lowList[0];
                lowList[0] = (double)highList[0];
                highList[0] = firstLow;
            }

            values = (double[])lowList.ToArray(typeof(double));
            indices = (int[])indexList.ToArray(typeof(int));
            binValues = (double[])highList.ToArray(typeof(double));
        }

        public IGridSource Bins
        {
            get
            {
                if (binsView == null)
                {
                    binsView = new BinsView(this);
                }

                return binsView;
            }
        }

        /// <summary>
        /// Forces the shared computation when needed; ComputeSeries sets binValues on every path,
        /// so the result is non-null afterwards.
        /// </summary>
        private double[] BinValues
        {
            get
            {
                if (binValues == null)
                {
                    _ = ValueArray.Length;
                }

                return binValues;
            }
        }

        private class BinsView : IGridSource
        {
            private readonly RangeBinSeries owner;

            public BinsView(RangeBinSeries owner)
            {
                this.owner = owner;
            }

            public int Count
            {
                get
                {
                    // Same length as Values, since lows and highs are always added in pairs.
                    return owner.BinValues.Length;
                }
            }

            public double this[int index]
            {
                get
                {
                    return owner.BinValues[index];
                }
            }

            public int Offset
            {
                get
                {
                    return 0;
                }
            }

            public bool IsRowHidden(int index)
            {
                return false;
            }

            public bool IsColumnHidden(int index)
            {
                return false;
            }

            public bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Emits one point per whole step crossed: a rise of at least one step above the current high
    /// adds the high step by step, a drop of at least one step below the current low adds the low
    /// step by step, and each point carries the source position that produced it. The step is
    /// style.Weight and must be positive, since a zero step hands Convert.ToInt32 an infinite or
    /// NaN quotient, which throws OverflowException.
    /// </summary>
    internal sealed class FixedStepSeries : IndexMappedSeries
    {
        private readonly PlotAreaStyle style;

        public FixedStepSeries(PlotAreaStyle style, IValueSource formatter, IGridSource source)
            : base(formatter, source)
        {
            this.style = style;
        }

        protected override void ComputeSeries(out double[] values, out int[] indices)
        {
            if (sourceView.Count < 2)
            {
                values = new double[0];
                indices = new int[0];
                return;
            }

            float step = style.Weight;
            var points = new ArrayList();
            var pointIndices = new ArrayList();

            double first = sourceView[0];
            points.Add(first);
            pointIndices.Add(0);
            // low and high bracket the last box: after an up run the low trails the new high by
            // one step, after a down run the high leads the new low by one step, so the opposite
            // direction needs a full step beyond that bracket.
            double low = first;
            double high = first;

            // Example with step 2 and source [10, 15, 12, 9]: 15 is 5 above high 10, adding 12 and
            // 14 for position 1 and setting low 12; 12 moves neither way; 9 is 3 below low 12,
            // adding 10 for position 3; the result is values [10, 12, 14, 10] and indices [0, 1,
            // 1, 3, 0].
            for (int i = 1; i < sourceView.Count; i++)
            {
                double value = sourceView[i];

                // ---- up
                double difference = value - high;

                if (difference >= step)
                {
                    // Math.Floor counts full steps only; the partial remainder is not emitted but
                    // is measured again from the new high on the next value.
                    int steps = Convert.ToInt32(Math.Floor(difference / step));

                    for (int k = 1; k <= steps; k++)
                    {
                        high += step;

                        points.Add(high);
                        pointIndices.Add(i);
                    }

                    low = high - step;

                    // Skipping the down test means a value is never counted in both directions.
                    continue;
                }

                // ---- down
                difference = low - value;

                if (difference >= step)
                {
                    int steps = Convert.ToInt32(Math.Floor(difference / step));

                    for (int k = 1; k <= steps; k++)
                    {
                        low -= step;

                        points.Add(low);
                        pointIndices.Add(i);
                    }

                    high = low + step;
                }
            }

            // ---- Add terminal zero.
            pointIndices.Add(0);

            values = (double[])points.ToArray(typeof(double));
            indices = (int[])pointIndices.ToArray(typeof(int));
        }

        /// <summary>
        /// Unlike the base, positions outside the index array yield an empty string.
        /// </summary>
        public override object GetValue(int index)
        {
            int[] indices = IndexArray;

            if (indices == null || index < 0 || index >= IndexArray.Length)
            {
                return string.Empty;
            }

            // Within a run of points from the same source position, each point whose next point
            // shares that position gets a fixed resource string, so only the last point of the run
            // is formatted; in the example above position 1 gets the resource string and position
            // 2 formats source position 1. The index > 0 test keeps the first point formatted, and
            // the length test keeps the comparison from running past the terminal 0.
            if (index > 0 && index < IndexArray.Length - 1 && IndexArray[index] == IndexArray[index + 1])
            {
                return ResourceStringTable.GetResourceString(28878);
            }

            return parentFormatter.GetValue(IndexArray[index]);
        }
    }
}

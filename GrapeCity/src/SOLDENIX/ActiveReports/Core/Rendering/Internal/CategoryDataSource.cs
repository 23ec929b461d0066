/*
 * Adapts chart data into numeric series and label providers for chart rendering, and builds
 * reduced series for reversal-style charts. CategoryDataSource and PointDataSeries read category
 * labels and data point values from an IChart and turn them into doubles. CategoryLabelProvider
 * and PointNameProvider turn the same values into text through a formatting service that they look
 * up from the chart. DerivedSeriesBase runs a subclass's computation once, on first use, to get
 * reduced values plus the source index behind each one, and exposes them as two series views and
 * as a label provider that labels each derived point with its source category. The three
 * subclasses find swings with a rolling window, a reversal threshold, or point-and-figure boxes.
 * ControlMouseScope brackets a drawing block: construction refreshes the viewport and disposal
 * draws the interactive shape.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Exposes the chart's flat category members as a numeric series, so that category labels can
    /// act as X values.
    /// </summary>
    internal sealed class CategoryDataSource : IChartValueSeries
    {
        private readonly IChart chart;
        /// <summary>
        /// isDateTime holds the cached answer and isDateTimeResolved marks it as computed; nothing
        /// clears the cache, so later changes to the chart's categories are not picked up.
        /// </summary>
        private bool isDateTime;
        private bool isDateTimeResolved;
        public CategoryDataSource(IChart chart)
        {
            this.chart = chart;
        }
        public int DataGeneration
        {
            get
            {
                return 0;
            }
        }
        public int Count
        {
            get
            {
                return chart.PlainCategoryMembers.Length;
            }
        }
        public double this[int index]
        {
            get
            {
                // Starting from the index means that an out-of-range position, a null label or a
                // label that cannot be converted yields its own position: a label "abc" at index 3
                // gives 3.0.
                double value = index;
                if (index >= 0)
                {
                    if (index < chart.PlainCategoryMembers.Length)
                    {
                        object labelValue = chart.PlainCategoryMembers[index].LabelValue;
                        if (labelValue != null)
                        {
                            if (labelValue is DateTime)
                            {
                                // Dates become OLE Automation values (a day count, with the time
                                // of day as the fraction), so they can be scaled and compared like
                                // any other number.
                                value = ((DateTime) labelValue).ToOADate();
                            }
                            else
                            {
                                // Cast and format failures are caught so that the value keeps the
                                // index fallback set above.
                                try
                                {
                                    value = Convert.ToDouble(labelValue);
                                }
                                catch (InvalidCastException)
                                {
                                }
                                catch (FormatException)
                                {
                                }
                            }
                        }
                    }
                }
                return value;
            }
        }
        /// <summary>
        /// A position is empty when it lies outside the member array or its label is null. A label
        /// that is present but not numeric is not empty, even though the indexer falls back to its
        /// position.
        /// </summary>
        public bool IsEmpty(int index)
        {
            if (index >= 0)
            {
                if (index < chart.PlainCategoryMembers.Length)
                {
                    object labelValue = chart.PlainCategoryMembers[index].LabelValue;
                    return labelValue == null;
                }
            }
            return true;
        }
        public bool IsDateTime
        {
            get
            {
                // The first non-null label decides for the whole series; no members, or only null
                // labels, give false.
                if (!isDateTimeResolved)
                {
                    isDateTime = false;
                    for (int i = 0; i < chart.PlainCategoryMembers.Length; i++)
                    {
                        object labelValue = chart.PlainCategoryMembers[i].LabelValue;
                        if (labelValue != null)
                        {
                            isDateTime = labelValue is DateTime;
                            break;
                        }
                    }
                    isDateTimeResolved = true;
                }
                return isDateTime;
            }
        }
    }
    /// <summary>
    /// Reads a single value slot (valueIndex) of a single series from the chart's data point grid,
    /// with one entry per category.
    /// </summary>
    internal sealed class PointDataSeries : IChartValueSeries
    {
        private readonly IChart chart;
        private readonly int seriesIndex;
        private readonly int valueIndex;
        public PointDataSeries(IChart chart, int seriesIndex, int valueIndex)
        {
            this.chart = chart;
            this.seriesIndex = seriesIndex;
            this.valueIndex = valueIndex;
        }
        public int DataGeneration
        {
            get
            {
                return 0;
            }
        }
        public int Count
        {
            get
            {
                // Count is the category count, so the index walks along categories within the
                // fixed series.
                return chart.DataPointCategoryCount;
            }
        }
        public double this[int index]
        {
            get
            {
                // Conversion tries, in order, a boxed double, a value that IsNumber accepts,
                // invariant-culture number text and date text; if none of them succeeds the result
                // is 0.
                object value = chart.DataPointCollection[seriesIndex, index].DataValues[valueIndex];
                if (value is double)
                {
                    return (double) value;
                }
                else if (value.IsNumber())
                {
                    return Convert.ToDouble(value);
                }
                double result = 0;
                // Number text is parsed with the invariant culture and may contain group
                // separators: "1,234.5" gives 1234.5. A date is tried only when that parse fails,
                // with DateTime.TryParse and so the current culture. Empty text skips both steps
                // and gives 0.
                string text = (value != null) ? value.ToString() : string.Empty;
                if (!string.IsNullOrEmpty(text) && !double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                {
                    DateTime date;
                    if (DateTime.TryParse(text, out date))
                    {
                        return date.ToOADate();
                    }
                }
                // A failed double.TryParse leaves result at 0, so unparsable text that is not a
                // date also reads as 0.
                return result;
            }
        }
        public bool IsEmpty(int index)
        {
            // Only a null value counts as empty here; text that reads as 0 through the indexer is
            // still treated as a real point.
            return chart.DataPointCollection[seriesIndex, index].DataValues[valueIndex] == null;
        }
        public bool IsDateTime
        {
            get
            {
                // Only the first category's value is checked, and only a boxed DateTime counts;
                // date text that the indexer would parse does not make the series a date series.
                if (Count > 0)
                {
                    object value = chart.DataPointCollection[seriesIndex, 0].DataValues[valueIndex];
                    return value != null && value is DateTime;
                }
                return false;
            }
        }
    }
    /// <summary>
    /// Shared label formatting for the providers below, built on a text layout service that it
    /// looks up from the chart on first use.
    /// </summary>
    internal abstract class ChartLabelFormatterBase
    {
        protected readonly IChart chart;
        /// <summary>
        /// formattingService caches the resolved service, and serviceUnavailable records a failed
        /// lookup so that GetService is not called again for every label.
        /// </summary>
        private ITextLayoutService formattingService;
        private bool serviceUnavailable;
        protected ChartLabelFormatterBase(IChart chart)
        {
            this.chart = chart;
        }
        protected string FormatLabel(object value, string format)
        {
            IValueFormatter valueFormatter;
            // The lookup runs at most once: either the service is stored or the flag is set, and
            // both conditions above then stop a second attempt.
            if (formattingService == null && !serviceUnavailable)
            {
                ITextLayoutService service = (ITextLayoutService) chart.GetService(typeof(ITextLayoutService));
                if (service == null)
                {
                    serviceUnavailable = true;
                }
                else
                {
                    // The chart-level service hands out the service actually used, created for
                    // this chart.
                    formattingService = service.GetTextLayoutService(chart);
                }
            }
            if (formattingService == null)
            {
                // With no formatting service, the format string is ignored. A null value gives
                // empty text.
                return (value != null) ? value.ToString() : string.Empty;
            }
            // A formatter that implements IValueFormatter is preferred because it also receives
            // the chart's style; any other service formats with the value and format string only.
            valueFormatter = formattingService as IValueFormatter;
            if (valueFormatter != null)
            {
                return valueFormatter.Format(value, chart.Style, format);
            }
            return formattingService.Format(value, format);
        }
    }
    /// <summary>
    /// Supplies category axis labels, formatting each category's label value with a fixed format
    /// string.
    /// </summary>
    internal sealed class CategoryLabelProvider : ChartLabelFormatterBase, IChartLabelProvider
    {
        private readonly string format;
        public CategoryLabelProvider(IChart chart, string format)
            : base(chart)
        {
            this.format = format;
        }
        public string GetLabel(int index, int level)
        {
            // Out-of-range positions are labeled with the index number, matching the numeric
            // fallback in CategoryDataSource.
            if (index < 0 || index >= chart.PlainCategoryMembers.Length)
            {
                return index.ToString(CultureInfo.CurrentCulture);
            }
            IChartMember member = chart.PlainCategoryMembers[index];
            // level counts steps up the grouping tree: 0 is the leaf category, 1 its parent and so
            // on. Parent is not checked for null, so level is expected to stay within the grouping
            // depth that LevelCount reports.
            while (level-- > 0)
            {
                member = member.Parent;
            }
            return FormatLabel(member.LabelValue, format);
        }
        public string Format
        {
            get
            {
                return format;
            }
        }
        public int LevelCount
        {
            get
            {
                // The count excludes the leaf grouping and never goes below zero: 3 groupings give
                // 2 levels, and 0 or 1 grouping gives 0.
                return Math.Max(0, chart.CategoryGroupingsCount - 1);
            }
        }
    }
    /// <summary>
    /// Produces the data label text for each point of a single series, or an empty name when the
    /// label is hidden or has nothing to show.
    /// </summary>
    internal sealed class PointNameProvider : ChartLabelFormatterBase, IChartPointNamer
    {
        private readonly int seriesIndex;
        private readonly int valueIndex;
        public PointNameProvider(IChart chart, IChartDataSource dataSource, int seriesIndex, int valueIndex)
            : base(chart)
        {
            this.seriesIndex = seriesIndex;
            this.valueIndex = valueIndex;
        }
        public object GetPointName(int index)
        {
            IChartDataPoint dataPoint = chart.DataPointCollection[seriesIndex, index];
            string result = string.Empty;
            // A hidden data label always yields an empty string, whatever the point's value.
            if (dataPoint.DataLabel.Visible)
            {
                string labelText = dataPoint.DataLabel.Value;
                // Explicit label text takes precedence; when it is null or empty, the point's
                // value in slot valueIndex is used instead.
                object labelValue = (string.IsNullOrEmpty(labelText)) ? dataPoint.DataValues[valueIndex] : labelText;
                if (labelValue != null && labelValue.ToString() != string.Empty)
                {
                    string format = dataPoint.DataLabel.Style.Format;
                    // With no format string the value goes to the formatter unchanged, so text
                    // labels pass through without any conversion.
                    if (format == null || format.Length <= 0)
                    {
                        result = FormatLabel(labelValue, string.Empty);
                    }
                    else
                    {
                        try
                        {
                            // A format string is applied only after the value is converted to a
                            // date or a number. If conversion fails, explicit label text is shown
                            // as is; otherwise an empty name is returned rather than the raw value.
                            if (labelValue.GetType() == typeof(DateTime) || labelValue.GetType() == typeof(TimeSpan))
                                result = FormatLabel(Convert.ToDateTime(labelValue), format);
                            else
                                result = FormatLabel(Convert.ToDouble(labelValue), format);
                        }
                        catch (InvalidCastException)
                        {
                        }
                        catch (FormatException)
                        {
                            if (!string.IsNullOrEmpty(labelText))
                                result = labelText;
                        }
                    }
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Base for series derived from a source series. A subclass fills a values array and a parallel
    /// array of source indices, and this class serves them lazily through value, index and label
    /// views.
    /// </summary>
    internal abstract class DerivedSeriesBase : IChartLabelProvider
    {
        /// <summary>
        /// sourceData is the input series; labelProvider labels source positions, and GetLabel
        /// reaches it through the index mapping.
        /// </summary>
        protected readonly IChartValueSeries sourceData;
        protected readonly IChartLabelProvider labelProvider;
        /// <summary>
        /// Caches for the two views and the two computed arrays; each is filled once, on first
        /// access.
        /// </summary>
        private IChartValueSeries seriesData;
        private IChartValueSeries sourceIndexProvider;
        private double[] values;
        private int[] indices;
        /// <summary>
        /// Must assign both arrays in one call. Each entry of indices is the source position that
        /// labels the matching derived value, and an empty source is expected to give empty arrays.
        /// </summary>
        protected abstract void ComputeSeries(out double[] values, out int[] indices);
        public DerivedSeriesBase(IChartLabelProvider labelProvider, IChartValueSeries sourceData)
        {
            this.sourceData = sourceData;
            this.labelProvider = labelProvider;
        }
        /// <summary>
        /// Creates the value view on first access and then returns the same instance every time.
        /// </summary>
        public IChartValueSeries SeriesData
        {
            get
            {
                if (seriesData == null)
                {
                    seriesData = CreateSeriesData();
                }
                return seriesData;
            }
        }
        public IChartValueSeries SourceDataIndexProvider
        {
            get
            {
                if (sourceIndexProvider == null)
                {
                    sourceIndexProvider = CreateSourceIndexProvider();
                }
                return sourceIndexProvider;
            }
        }
        /// <summary>
        /// Returns the object itself, so derived points are labeled through GetLabel below rather
        /// than directly by the source provider.
        /// </summary>
        public IChartLabelProvider LabelData
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// The first access runs ComputeSeries, which fills both values and indices. Nothing
        /// recomputes them afterwards, so changes to the source after that point are not reflected.
        /// </summary>
        protected double[] Values
        {
            get
            {
                if (values == null)
                {
                    ComputeSeries(out values, out indices);
                }
                return values;
            }
        }
        protected int[] Indices
        {
            get
            {
                // Reading Values runs ComputeSeries when needed, and that call fills indices as
                // well.
                if (indices == null)
                {
                    int count = Values.Length;
                }
                return indices;
            }
        }
        /// <summary>
        /// Virtual so that a subclass can return a different view; the default reads the computed
        /// values.
        /// </summary>
        protected virtual IChartValueSeries CreateSeriesData()
        {
            return new ValueSeries(this);
        }
        protected virtual IChartValueSeries CreateSourceIndexProvider()
        {
            return new IndexSeries(this);
        }
        public string GetLabel(int index, int level)
        {
            // Maps the derived position to its source position before labeling. With indices {0,
            // 3, 7, 0}, GetLabel(2, 0) returns labelProvider.GetLabel(7, 0).
            return labelProvider.GetLabel(Indices[index], level);
        }
        public string Format
        {
            get
            {
                return labelProvider.Format;
            }
        }
        public int LevelCount
        {
            get
            {
                return labelProvider.LevelCount;
            }
        }
        /// <summary>
        /// Read-only view over the computed values; it never reports empty points or dates.
        /// </summary>
        private class ValueSeries : IChartValueSeries
        {
            private readonly DerivedSeriesBase owner;
            public ValueSeries(DerivedSeriesBase owner)
            {
                this.owner = owner;
            }
            public int Count
            {
                get
                {
                    // Count follows the values array, so any extra entry at the end of indices is
                    // never reached through these views.
                    return owner.Values.Length;
                }
            }
            public double this[int index]
            {
                get
                {
                    return owner.Values[index];
                }
            }
            public int DataGeneration
            {
                get
                {
                    return 0;
                }
            }
            public bool IsEmpty(int index)
            {
                return false;
            }
            public bool IsDateTime
            {
                get
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Exposes each derived point's source position as a double, using the same Count as the
        /// value view.
        /// </summary>
        private class IndexSeries : IChartValueSeries
        {
            private readonly DerivedSeriesBase owner;
            public IndexSeries(DerivedSeriesBase owner)
            {
                this.owner = owner;
            }
            public int Count
            {
                get
                {
                    return owner.Values.Length;
                }
            }
            public double this[int index]
            {
                get
                {
                    return owner.Indices[index];
                }
            }
            public int DataGeneration
            {
                get
                {
                    return 0;
                }
            }
            public bool IsEmpty(int index)
            {
                return false;
            }
            public bool IsDateTime
            {
                get
                {
                    return false;
                }
            }
        }
    }
    /// <summary>
    /// Keeps the points that break above the recent highs or below the recent lows, where "recent"
    /// spans the last windowSize breakouts.
    /// </summary>
    internal sealed class WindowedReversalSeries : DerivedSeriesBase
    {
        /// <summary>
        /// windowSize sets the array length of each RollingWindow; Put and LastValue index its last
        /// slot, so the size must be at least 1.
        /// </summary>
        private readonly int windowSize;
        public WindowedReversalSeries(int windowSize, IChartLabelProvider labelProvider, IChartValueSeries sourceData)
            : base(labelProvider, sourceData)
        {
            this.windowSize = windowSize;
        }
        protected override void ComputeSeries(out double[] values, out int[] indices)
        {
            IChartValueSeries source = sourceData;
            // With fewer than two source points there is nothing to compare, so both arrays are
            // empty.
            if (source.Count < 2)
            {
                values = new double[0];
                indices = new int[0];
                return;
            }
            List<double> resultValues = new List<double>(source.Count);
            List<int> resultIndices = new List<int>(source.Count);
            double first = source[0];
            resultValues.Add(first);
            resultIndices.Add(0);
            // The first move sets the starting direction; a flat first step counts as rising.
            bool rising = Math.Sign(source[1] - first) >= 0;
            // Both windows start filled with the first value but with a count of 0, so they do not
            // count as full until windowSize breakouts have been pushed.
            WindowedReversalSeries.RollingWindow lows = new WindowedReversalSeries.RollingWindow(windowSize, first);
            WindowedReversalSeries.RollingWindow highs = new WindowedReversalSeries.RollingWindow(windowSize, first);
            for (int i = 1; i < source.Count; i++)
            {
                double current = source[i];
                // Until a window is full, the limit is only its latest entry; after that it is the
                // extreme over the whole window.
                double highLimit = (highs.IsFull) ? highs.MaxValue : highs.LastValue;
                double lowLimit = (lows.IsFull) ? lows.MinValue : lows.LastValue;
                // Example with windowSize 2 and source 5, 6, 4, 7: 6 beats 5, 4 falls below the
                // low of 5, and 7 beats the full window's high of 6. All four points are kept, and
                // indices become 0, 1, 2, 3 plus the trailing 0.
                if (current > highLimit)
                {
                    // A new high pushes the previous high into the lows window, so the next
                    // downward break is measured against that earlier high.
                    lows.Put(highs.LastValue);
                    highs.Put(current);
                    if (!rising)
                    {
                        rising = true;
                    }

                    resultValues.Add(current);
                    resultIndices.Add(i);
                }
                else if (current < lowLimit)
                {
                    // Mirror of the high case: the previous low becomes a high limit before the
                    // new low is stored.
                    highs.Put(lows.LastValue);
                    lows.Put(current);
                    if (rising)
                    {
                        rising = false;
                    }

                    resultValues.Add(current);
                    resultIndices.Add(i);
                }
            }
            // A trailing 0 is appended, which makes indices one entry longer than values.
            resultIndices.Add(0);
            values = resultValues.ToArray();
            indices = resultIndices.ToArray();
        }
        /// <summary>
        /// Fixed-size shift buffer. Because it is a struct, the locals that hold it are updated in
        /// place by Put, and a copy would track its own separate state.
        /// </summary>
        private struct RollingWindow
        {
            private int count;
            private double[] items;
            public RollingWindow(int size, double initialValue)
            {
                count = 0;
                items = new double[size];
                {
                    int i = 0;
                    while (i < items.Length)
                    {
                        items[i] = initialValue;
                        i++;
                    }
                }
            }
            /// <summary>
            /// Drops the oldest entry at items[0], shifts the rest down one slot and stores the new
            /// value last; count stops rising at the array length. Each call costs time in
            /// proportion to the window size.
            /// </summary>
            public void Put(double value)
            {
                if (count < items.Length)
                {
                    count++;
                }

                for (int i = 0; i < items.Length - 1; i++)
                {
                    items[i] = items[i + 1];
                }

                items[items.Length - 1] = value;
            }
            /// <summary>
            /// Scans every slot, including initial fill values that have not yet been replaced.
            /// </summary>
            public double MaxValue
            {
                get
                {
                    double result = items[0];
                    for (int i = 1; i < items.Length; i++)
                    {
                        result = Math.Max(result, items[i]);
                    }
                    return result;
                }
            }
            public double MinValue
            {
                get
                {
                    double result = items[0];
                    for (int i = 1; i < items.Length; i++)
                    {
                        result = Math.Min(result, items[i]);
                    }
                    return result;
                }
            }
            public double LastValue
            {
                get
                {
                    return items[items.Length - 1];
                }
            }
            public bool IsFull
            {
                get
                {
                    return count == items.Length;
                }
            }
        }
    }
    /// <summary>
    /// Builds a zigzag line that keeps only the swing extremes, where a reversal must exceed a
    /// fixed amount or a percentage of the last value.
    /// </summary>
    internal sealed class ZigZagSeries : DerivedSeriesBase
    {
        private readonly ReversalStyle style;
        public ZigZagSeries(ReversalStyle style, IChartLabelProvider labelProvider, IChartValueSeries sourceData)
            : base(labelProvider, sourceData)
        {
            this.style = style;
        }
        protected override void ComputeSeries(out double[] values, out int[] indices)
        {
            IChartValueSeries source = sourceData;
            bool rising;
            // The series is empty unless some source value moves far enough from the first value
            // to set a starting direction.
            if (source.Count < 2 || !TryGetInitialDirection(out rising))
            {
                values = new double[0];
                indices = new int[0];
                return;
            }
            double reversal = style.ReversalAmount;
            List<double> resultValues = new List<double>();
            List<int> resultIndices = new List<int>();
            double first = source[0];
            resultValues.Add(first);
            resultIndices.Add(0);
            double last = first;
            int lastIndex = 0;
            for (int i = 1; i < source.Count; i++)
            {
                double current = source[i];
                // For a percentage style the threshold is recomputed at every step from the last
                // kept value: last 200 at 5% gives a reversal of 10.
                if (style.ReversalType == ReversalStyle.ReversalAmountType.Percentage)
                {
                    reversal = last * style.ReversalAmount / 100;
                }

                // While rising, a pullback within the reversal is skipped and last stays at the
                // peak. A deeper drop records the peak and turns the direction. A higher value
                // falls through and becomes the new last.
                if (rising)
                {
                    if (last - reversal <= current && current <= last)
                    {
                        continue;
                    }
                    else if (current <= last - reversal)
                    {
                        resultValues.Add(last);
                        resultIndices.Add(i);
                        rising = false;
                    }
                }
                else
                {
                    // Falling mirror: a bounce of up to the reversal amount is skipped, a larger
                    // one records the trough and turns the direction, and a lower value becomes
                    // the new last.
                    if (last < current && current <= last + reversal)
                    {
                        continue;
                    }
                    else if (current >= last + reversal)
                    {
                        resultValues.Add(last);
                        resultIndices.Add(i);
                        rising = true;
                    }
                }
                last = current;
                lastIndex = i;
            }
            // Appends the final value when it differs from the last stored pivot, so the line ends
            // at the latest value.
            if (resultValues[resultValues.Count - 1] != last)
            {
                resultValues.Add(last);
                resultIndices.Add(lastIndex);
            }
            // Trailing 0, as in the windowed series, so indices is one entry longer than values.
            resultIndices.Add(0);
            values = resultValues.ToArray();
            indices = resultIndices.ToArray();
        }
        /// <summary>
        /// Scans from the start for the first value that lies at least the threshold away from the
        /// first value. With first 100 at 10% (threshold 10) and values 100, 104, 95, 112, the
        /// value 112 reaches 110, so the start is rising. A threshold of 0 already matches at index
        /// 0 and gives falling.
        /// </summary>
        private bool TryGetInitialDirection(out bool rising)
        {
            rising = false;
            bool found = false;
            IChartValueSeries source = sourceData;
            if (source.Count < 2)
            {
                return found;
            }
            double first = source[0];
            double threshold = style.ReversalAmount;
            if (style.ReversalType == ReversalStyle.ReversalAmountType.Percentage)
            {
                // In percentage mode the threshold is based on the first value only and stays
                // fixed during the scan.
                threshold = first * style.ReversalAmount / 100;
            }
            for (int i = 0; i < source.Count; i++)
            {
                double value = source[i];
                if (value <= first - threshold)
                {
                    rising = false;
                    found = true;
                }
                else if (value >= first + threshold)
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
    /// Builds point-and-figure columns from paired low and high series: each column records a
    /// bottom, a top and the source index where it starts.
    /// </summary>
    internal sealed class PointAndFigureSeries : DerivedSeriesBase
    {
        /// <summary>
        /// boxSize is the price step of one box, and reversalBoxes is how many boxes a move against
        /// the column must cover to start a new column.
        /// </summary>
        private readonly float boxSize;
        private readonly int reversalBoxes;
        private readonly IChartValueSeries highData;
        private IChartValueSeries highSeries;
        /// <summary>
        /// Column tops, filled by ComputeSeries along with the base class's values (the bottoms)
        /// and indices (the start positions).
        /// </summary>
        private double[] highValues;
        /// <summary>
        /// lowData becomes the base class's sourceData, so the values view and the labels both come
        /// from the low side.
        /// </summary>
        public PointAndFigureSeries(TrendReversalStyle style, IChartLabelProvider labelProvider, IChartValueSeries lowData, IChartValueSeries highData)
            : base(labelProvider, lowData)
        {
            this.highData = highData;
            boxSize = style.BoxSize;
            reversalBoxes = style.ReversalAmount;
        }
        protected override void ComputeSeries(out double[] values, out int[] indices)
        {
            IChartValueSeries high = highData;
            IChartValueSeries low = sourceData;
            if (high.Count < 2 || low.Count < 2)
            {
                values = new double[0];
                indices = new int[0];
                highValues = new double[0];
                return;
            }
            List<double> bottoms = new List<double>();
            List<double> tops = new List<double>();
            List<int> startIndices = new List<int>();
            // Reversal distance in price: a box size of 1 with 3 boxes gives 3.
            double reversal = boxSize * reversalBoxes;
            // The first column rises when the second high is at least one box above the first.
            bool rising = high[1] - high[0] >= boxSize;
            bool initialRising = rising;
            double top, bottom;
            int startIndex = 0;
            if (!rising)
            {
                top = high[0];
                // A falling start spans whole boxes down from high[0]: high 10, low[1] 7.5 and box
                // 1 give a bottom of 10 - floor(2.5) = 8.
                bottom = top - (Math.Floor((high[0] - low[1]) / boxSize) * boxSize);
            }
            else
            {
                bottom = low[0];
                // A rising start spans whole boxes up from low[0]: low 5, highs 10 and 12.4 with
                // box 1 give a top of 5 + floor(2.4) = 7.
                top = bottom + (Math.Floor((high[1] - high[0]) / boxSize) * boxSize);
            }
            for (int i = 1; i < high.Count; i++)
            {
                double highValue = high[i];
                double lowValue = low[i];
                if (!rising)
                {
                    double drop = bottom - lowValue;
                    // New lows extend the column by whole boxes only: bottom 8 and low 6.4 with
                    // box 1 give a drop of 1.6 and a new bottom of 7.
                    if (drop >= boxSize)
                    {
                        bottom -= boxSize * Math.Floor(drop / boxSize);
                    }
                    else if (highValue >= bottom + reversal)
                    {
                        bottoms.Add(bottom);
                        tops.Add(top + boxSize);
                        startIndices.Add(startIndex);
                        top = highValue;
                        // The new rising column starts one box above the old bottom and at the
                        // current high.
                        bottom += boxSize;
                        startIndex = i;
                        rising = true;
                    }
                }
                else
                {
                    double rise = highValue - top;
                    // Rising mirror: whole-box extensions upward, and a low at or below top minus
                    // the reversal closes the column.
                    if (rise >= boxSize)
                    {
                        top += boxSize * Math.Floor(rise / boxSize);
                    }
                    else if (lowValue <= top - reversal)
                    {
                        bottoms.Add(bottom);
                        tops.Add(top + boxSize);
                        startIndices.Add(startIndex);
                        top -= boxSize;
                        bottom = lowValue;
                        startIndex = i;
                        rising = false;
                    }
                }
            }
            // The open column is always stored, so there is at least one column. startIndices then
            // gets the trailing 0.
            bottoms.Add(bottom);
            tops.Add(top + boxSize);
            startIndices.Add(startIndex);
            startIndices.Add(0);
            // For a falling first column, bottom and top are swapped, so values[0] holds its top
            // and the high view holds its bottom.
            if (!initialRising)
            {
                double swap = bottoms[0];
                bottoms[0] = tops[0];
                tops[0] = swap;
            }
            values = bottoms.ToArray();
            indices = startIndices.ToArray();
            highValues = tops.ToArray();
        }
        /// <summary>
        /// View over the column tops, created on first access; its values come from the same single
        /// computation as the bottoms.
        /// </summary>
        public IChartValueSeries HighSeriesData
        {
            get
            {
                if (highSeries == null)
                {
                    highSeries = new HighSeriesView(this);
                }
                return highSeries;
            }
        }
        private double[] HighValues
        {
            get
            {
                // Reading Values runs ComputeSeries when needed, and that call fills highValues.
                if (highValues == null)
                {
                    int count = Values.Length;
                }
                return highValues;
            }
        }
        private class HighSeriesView : IChartValueSeries
        {
            private readonly PointAndFigureSeries owner;
            public HighSeriesView(PointAndFigureSeries owner)
            {
                this.owner = owner;
            }
            public int Count
            {
                get
                {
                    return owner.HighValues.Length;
                }
            }
            public double this[int index]
            {
                get
                {
                    return owner.HighValues[index];
                }
            }
            public int DataGeneration
            {
                get
                {
                    return 0;
                }
            }
            public bool IsEmpty(int index)
            {
                return false;
            }
            public bool IsDateTime
            {
                get
                {
                    return false;
                }
            }
        }
    }
    /// <summary>
    /// Brackets drawing of an interactive shape: the constructor refreshes the viewport state and
    /// Dispose draws the shape, so it is meant to wrap the drawing code in a using block.
    /// </summary>
    internal sealed class ControlMouseScope : IDisposable
    {
        private readonly IMouseHandler2 handler;
        private readonly Viewport3D viewport;
        private readonly DrawParams2 drawParams;
        private readonly int itemIndex;
        /// <summary>
        /// hasItemIndex tells an explicit index 0 apart from no index being given at all.
        /// </summary>
        private readonly bool hasItemIndex;
        public ControlMouseScope(IMouseHandler2 handler, Viewport3D viewport)
        {
            this.handler = handler;
            this.viewport = viewport;
            // With a null handler or a null viewport the scope does nothing, either here or in
            // Dispose.
            if (this.handler != null && this.viewport != null)
            {
                viewport.RefreshState();
            }
        }
        public ControlMouseScope(IMouseHandler2 handler, Viewport3D viewport, int itemIndex)
            : this(handler, viewport)
        {
            this.itemIndex = itemIndex;
            hasItemIndex = true;
        }
        public ControlMouseScope(IMouseHandler2 handler, Viewport3D viewport, DrawParams2 drawParams)
            : this(handler, viewport)
        {
            this.drawParams = drawParams;
        }
        /// <summary>
        /// A null element gives a null handler, which makes the whole scope a no-op.
        /// </summary>
        public ControlMouseScope(InteractiveElement2 element, Viewport3D viewport)
            : this((element != null) ? element.ControlMouseHandler : null, viewport)
        {
        }
        public ControlMouseScope(InteractiveElement2 element, Viewport3D viewport, DrawParams2 drawParams)
            : this(element, viewport)
        {
            this.drawParams = drawParams;
        }
        public ControlMouseScope(InteractiveElement2 element, Viewport3D viewport, int itemIndex)
            : this(element, viewport)
        {
            this.itemIndex = itemIndex;
            hasItemIndex = true;
        }
        /// <summary>
        /// Picks the draw call by what the scope was built with: draw parameters first, then an
        /// item index, otherwise a plain shape draw. Each call to Dispose draws again.
        /// </summary>
        public void Dispose()
        {
            if (handler != null && viewport != null)
            {
                if (drawParams != null)
                {
                    viewport.DrawShape(handler, drawParams);
                }
                else if (hasItemIndex)
                {
                    viewport.DrawShapeItem(handler, itemIndex);
                }
                else
                {
                    viewport.DrawShape(handler);
                }
            }
        }
    }
}

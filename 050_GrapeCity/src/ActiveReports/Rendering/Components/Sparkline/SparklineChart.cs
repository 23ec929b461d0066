/*
 * Turns a sparkline's property-bag entries into the settings a renderer reads through
 * ISparklineChart. Initialize runs the base setup, then reads type, marker and range visibility,
 * and maximum column width once, falling back to defaults when entries are missing or invalid.
 * Series, marker colour, range, line style and fill style are built on first read and kept only
 * when their source entries are cacheable; otherwise they are rebuilt on every read. Equality and
 * hashing depend only on the item name and the data scope id.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Tools;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Rendering.Components.Sparkline
{
    /// <summary>
    /// Represents a sparkline chart component
    /// </summary>
    internal sealed class SparklineChart : Dashboard.DataRegionBase, ISparklineChart, ICustomReportItem, IAccessibleItem
    {
        #region Fields

        /// <summary>
        /// Set once by Initialize and never changed afterwards.
        /// </summary>
        private SparklineType _sparklineType;
        private Series? _series;
        private bool _markerVisibility;
        /// <summary>
        /// Null means no cacheable colour has been read yet; being nullable keeps "not cached"
        /// distinct from every colour.
        /// </summary>
        private Color? _markerColor;
        /// <summary>
        /// This field and the two style fields below stay null while their parsed value is not
        /// cacheable.
        /// </summary>
        private Range? _range;
        private bool _rangeVisibility;
        private LineStyle? _lineStyle;
        private FillStyle? _fillStyle;
        /// <summary>
        /// Zero when the entry is missing or not a valid length.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.Length _maxColumnWidth;
        #endregion

        #region Initialization
        /// <summary>
        /// Creates an instance of a <see cref="SparklineChart" /> component
        /// </summary>
        public SparklineChart() { }

        /// <inheritdoc />
        public override void Initialize(IDataScope dataContext, IPropertyBag properties)
        {
            // Runs first so that PropertyBag and DataScope are set before anything else reads
            // them.
            base.Initialize(dataContext, properties);

            // Line is used when the entry is missing or not a defined name.
            _sparklineType = SparklineType.Line;
            var value = properties.GetValue("sparkline:Type");
            // IsDefined compares names case-sensitively, so although Parse ignores case, only an
            // exact-case name gets through; "line" keeps the default.
            if (value != null && Enum.IsDefined(typeof(SparklineType), value))
            {
                _sparklineType = (SparklineType)Enum.Parse(typeof(SparklineType), value.ToString(), true);
            }
            // Markers are shown by default, while the range band below is hidden by default.
            _markerVisibility = true;
            value = properties.GetValue("sparkline:Marker.Visibility");
            if (value != null)
            {
                _markerVisibility = Convert.ToBoolean(value);
            }
            _rangeVisibility = false;
            value = properties.GetValue("sparkline:RangeVisibility");
            if (value != null)
            {
                _rangeVisibility = Convert.ToBoolean(value);
            }
            // Text such as "abc" gives an invalid Length, so the width stays 0pt.
            _maxColumnWidth = new Length("0pt");
            value = properties.GetValue("sparkline:MaximumColumnWidth");
            if (value != null)
            {
                var columnWidth = new Length(Convert.ToString(value));
                if (columnWidth.IsValid)
                {
                    _maxColumnWidth = columnWidth;
                }
            }
        }
        #endregion

        #region Properties
        /// <inheritdoc />
        SparklineType ISparklineChart.SparklineType => _sparklineType;
        /// <inheritdoc />
        Series ISparklineChart.Series
        {
            get
            {
                // The series is built from CustomData's row groupings; while CustomData is null,
                // null is returned and building is retried on the next read.
                if (_series == null)
                {
                    if (CustomData != null)
                    {
                        _series = Series.Create(CustomData.DataRowGroupings);
                    }
                }
                return _series;
            }
        }
        /// <inheritdoc />
        bool ISparklineChart.MarkerVisibility => _markerVisibility;
        /// <inheritdoc />
        Color ISparklineChart.MarkerColor
        {
            get
            {
                Color color;
                if (_markerColor != null)
                {
                    color = _markerColor.Value;
                }
                else
                {
                    var textValue = PropertyBag.GetValue("sparkline:Marker.Color");
                    // A missing entry yields black without caching, so the bag is read again on
                    // each access.
                    if (textValue == null)
                    {
                        color = Color.Black;
                    }
                    else
                    {
                        // Black is the fallback passed to ToColor for text it cannot read as a
                        // colour.
                        color = Convert.ToString(textValue).ToColor(Color.Black);
                        // Cached only when the entry is cacheable, so a colour from a changing
                        // expression is re-evaluated on every read.
                        if (Expressions.IsValueCacheable(PropertyBag, "sparkline:Marker.Color"))
                        {
                            _markerColor = color;
                        }
                    }
                }
                return color;
            }
        }
        /// <inheritdoc />
        Range ISparklineChart.Range
        {
            get
            {
                if (_range == null)
                {
                    // Entries prefixed "sparkline:Range" supply the band fill, with solid gray as
                    // the default.
                    var style =
                        FillStyle.Parse(PropertyBag, "sparkline:Range", new FillStyle(GradientType.None, Color.Gray, Color.White));
                    // The range is cacheable only if the fill entries and both Min and Max are.
                    var isCacheable = style.IsCacheable;
                    var substitution = Expressions.CombinePropertyName("sparkline:Range", "Min");
                    isCacheable &= Expressions.IsValueCacheable(PropertyBag, substitution);
                    var minimum = ConvertNumber.ToDouble(PropertyBag.GetValue(substitution));
                    substitution = Expressions.CombinePropertyName("sparkline:Range", "Max");
                    isCacheable &= Expressions.IsValueCacheable(PropertyBag, substitution);
                    var maximum = ConvertNumber.ToDouble(PropertyBag.GetValue(substitution));
                    var range = new Range(minimum, maximum, style);
                    // If any part can change, a fresh Range is returned each time and nothing is
                    // stored.
                    if (isCacheable)
                    {
                        _range = range;
                    }
                    return range;
                }
                return _range;
            }
        }
        /// <inheritdoc />
        bool ISparklineChart.RangeVisibility => _rangeVisibility;
        /// <inheritdoc />
        LineStyle ISparklineChart.LineStyle
        {
            get
            {
                if (_lineStyle == null)
                {
                    // Black line whose width is the 1pt default from LineStyle.
                    var defaultStyle = new LineStyle(Color.Black);
                    var style = LineStyle.Parse(PropertyBag, "sparkline:ChartStyle", defaultStyle);
                    if (style.IsCacheable)
                    {
                        _lineStyle = style;
                    }
                    return style;
                }
                return _lineStyle;
            }
        }
        /// <inheritdoc />
        FillStyle ISparklineChart.FillStyle
        {
            get
            {
                if (_fillStyle == null)
                {
                    var defaultStyle = new FillStyle(GradientType.None, Color.Black, Color.White);
                    // Fill and line styles both read the "sparkline:ChartStyle" prefix, so they
                    // share one set of entries; fill defaults to solid black.
                    var style = FillStyle.Parse(PropertyBag, "sparkline:ChartStyle", defaultStyle);
                    if (style.IsCacheable)
                    {
                        _fillStyle = style;
                    }
                    return style;
                }
                return _fillStyle;
            }
        }
        /// <inheritdoc />
        Length ISparklineChart.MaximumColumnWidth => _maxColumnWidth;
        /// <inheritdoc />
        CustomData ICustomReportItem.CustomData => CustomData;
        /// <inheritdoc />
        string ICustomReportItem.DataElementValue => string.Empty;
        
        /// <inheritdoc />
        public string? AccessibleDescription =>
            PropertyBag.GetValue("AccessibleDescription")?.ToString();

        #endregion

        #region Equality
        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes a string such as "Spark1.3" for name "Spark1" and scope id 3, so items that
            // Equals treats as equal hash alike.
            return (Name + "." + DataScope.Id).GetHashCode();
        }
        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            // Objects of any other type are never equal.
            var sparklineChart = obj as SparklineChart;
            if (sparklineChart == null)
            {
                return false;
            }
            bool isEqual = sparklineChart.Name == Name && sparklineChart.DataScope.Id == DataScope.Id;
            return isEqual;
        }
        #endregion
    }
}

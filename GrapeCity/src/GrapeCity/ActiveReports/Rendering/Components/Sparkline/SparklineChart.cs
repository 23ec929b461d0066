using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Sparkline
{
    /// <summary>
    /// Custom report item that is responsible for rendering sparkline chart.
    /// </summary>
    internal sealed class SparklineChart : DataRegionBase, ISparklineChart, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ICustomReportItem, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAccessibleItem
    {
        private SparklineType _sparklineType;
        private Series _series;
        private bool _markerVisibility;
        private Color? _markerColor;
        private Range _range;
        private bool _rangeVisibility;
        private LineStyle _lineStyle;
        private FillStyle _fillStyle;
        private Length _maxColumnWidth;

        /// <summary>
        /// Creates an instance of the custom report item.
        /// </summary>
        public SparklineChart() : base()
        {
        }

        /// <summary>
        /// Implements initialization requirements.
        /// </summary>
        /// <param name="scope">Data scope to use.</param>
        /// <param name="properties">Properties of the sparkline chart.</param>
        public override void Initialize(Extensibility.Rendering.Components.IDataScope scope, IPropertyBag properties)
        {
            base.Initialize(scope, properties);

            _sparklineType = SparklineType.Line;
            // Enum.IsDefined with a string is case-sensitive, so only exact names pass even though
            // Parse then ignores case; unknown values keep Line.
            var prop = properties.GetValue("sparkline:Type");
            if (prop != null && Enum.IsDefined(typeof(SparklineType), prop))
            {
                _sparklineType = (SparklineType)Enum.Parse(typeof(SparklineType), prop.ToString(), true);
            }

            // Markers are shown by default; the range is hidden by default.
            _markerVisibility = true;
            prop = properties.GetValue("sparkline:Marker.Visibility");
            if (prop != null)
            {
                _markerVisibility = Convert.ToBoolean(prop);
            }

            _rangeVisibility = false;
            prop = properties.GetValue("sparkline:RangeVisibility");
            if (prop != null)
            {
                _rangeVisibility = Convert.ToBoolean(prop);
            }

            // "0pt" stands for no maximum column width; an invalid Length string keeps this
            // default.
            _maxColumnWidth = new Length("0pt");
            prop = properties.GetValue("sparkline:MaximumColumnWidth");
            if (prop != null)
            {
                Length width = (Length)Convert.ToString(prop);
                if (width.IsValid)
                {
                    _maxColumnWidth = width;
                }
            }
        }



        #region ISparkline

        /// <summary>
        /// Gets sparkline chart type, e.g. Line, Bar, etc.
        /// </summary>
        SparklineType ISparklineChart.SparklineType
        {
            get
            {
                return _sparklineType;
            }
        }

        /// <summary>
        /// Gets the series of values which are the values to be rendered.
        /// </summary>
        Series ISparklineChart.Series
        {
            get
            {
                // Built on first use and reused; while CustomData is null it stays null and the
                // getter returns null.
                if (_series == null)
                {
                    var data = CustomData;
                    if (data != null)
                    {
                        _series = Series.Create(data.DataRowGroupings);
                    }
                }
                return _series;
            }
        }

        /// <summary>
        /// Gets flag if markers are to be rendered.
        /// </summary>
        bool ISparklineChart.MarkerVisibility
        {
            get
            {
                return _markerVisibility;
            }
        }

        /// <summary>
        /// Gets color used to render markers.
        /// </summary>
        Color ISparklineChart.MarkerColor
        {
            get
            {
                Color color;

                // The marker color is cached only when its expression is cacheable, so data-bound
                // colors are evaluated per call.
                if (_markerColor.HasValue)
                {
                    color = _markerColor.Value;
                }
                else
                {
                    var prop = PropertyBag.GetValue("sparkline:Marker.Color");
                    if (prop != null)
                    {
                        // Text that is not a color becomes black.
                        color = Convert.ToString(prop).ToColor(Color.Black);
                        if (ExpressionHelper.IsValueCacheable(PropertyBag, "sparkline:Marker.Color"))
                        {
                            _markerColor = color;
                        }
                    }
                    else
                    {
                        color = Color.Black;
                    }
                }
                return color;
            }
        }

        /// <summary>
        /// Gets Range object that defines background color for the room for "Off limits" values, e.g. unsafe zone.
        /// </summary>
        Range ISparklineChart.Range
        {
            get
            {
                if (_range == null)
                {
                    // The range backdrop defaults to solid gray; it is cached only when the fill,
                    // Min and Max are all cacheable.
                    FillStyle backdrop = FillStyle.Parse(PropertyBag, "sparkline:Range", new FillStyle(GradientType.None, Color.Gray, Color.White));
                    bool isCacheable = backdrop.IsCacheable;

                    string name = ExpressionHelper.CombinePropertyName("sparkline:Range", Range.MinPropertyName);
                    isCacheable &= ExpressionHelper.IsValueCacheable(PropertyBag, name);
                    // Min and Max go through ConvertNumber; unset bounds give an IsEmpty range if
                    // both convert to the same number.
                    var lowerBoundValue = ConvertNumber.ToDouble(PropertyBag.GetValue(name));

                    name = ExpressionHelper.CombinePropertyName("sparkline:Range", Range.MaxPropertyName);
                    isCacheable &= ExpressionHelper.IsValueCacheable(PropertyBag, name);
                    var upperBoundValue = ConvertNumber.ToDouble(PropertyBag.GetValue(name));

                    var rangeValue = new Range(lowerBoundValue, upperBoundValue, backdrop);

                    if (isCacheable)
                    {
                        _range = rangeValue;
                    }
                    return rangeValue;
                }

                return _range;
            }
        }

        /// <summary>
        /// Gets flag that indicates whether Range should be rendered.
        /// </summary>
        bool ISparklineChart.RangeVisibility
        {
            get
            {
                return _rangeVisibility;
            }
        }

        /// <summary>
        /// Gets LineStyle object which defines how lines should be rendered, e.g. line color.
        /// </summary>
        LineStyle ISparklineChart.LineStyle
        {
            get
            {
                if (_lineStyle == null)
                {
                    var style = new LineStyle(Color.Black);
                    // Line and fill both read the "sparkline:ChartStyle" prefix, so they share
                    // LineColor and FillColor keys under it.
                    var value = LineStyle.Parse(PropertyBag, "sparkline:ChartStyle", style);

                    if (value.IsCacheable)
                    {
                        _lineStyle = value;
                    }

                    return value;
                }
                else
                {
                    return _lineStyle;
                }
            }
        }

        /// <summary>
        /// Gets FillStyle object which defines how values are to be rendered, e.g. fill color.
        /// </summary>
        FillStyle ISparklineChart.FillStyle
        {
            get
            {
                if (_fillStyle == null)
                {
                    var chartStyle = new FillStyle(GradientType.None, Color.Black, Color.White);
                    var value = FillStyle.Parse(PropertyBag, "sparkline:ChartStyle", chartStyle);

                    if (value.IsCacheable)
                    {
                        _fillStyle = value;
                    }

                    return value;
                }
                else
                {
                    return _fillStyle;
                }
            }
        }


        #region Stacked bar

        /// <summary>
        /// Gets maximal column width in Length type.
        /// </summary>
        Length ISparklineChart.MaximumColumnWidth
        {
            get
            {
                return _maxColumnWidth;
            }
        }

        #endregion // Stacked bar

        #endregion // ISparkline

        #region ICustomReportItem

        /// <summary>
        /// Gets a CustomData object that is used for the container of the CustomReportItem.
        /// </summary>
        Extensibility.Rendering.CustomData Extensibility.Rendering.Components.ICustomReportItem.CustomData
        {
            get
            {
                return CustomData;
            }
        }

        /// <summary>
        /// Gets a value of DataElementValue that is given from CustomReportItem.
        /// This property is not used by SparklineChart.
        /// </summary>
        string Extensibility.Rendering.Components.ICustomReportItem.DataElementValue
        {
            get
            {
                // Always empty: sparklines carry no data element value.
                return string.Empty;
            }
        }
        /// <summary>
        /// Gets Accessible description used to provide PDF tags for the generated chart
        /// </summary>
        public string AccessibleDescription => PropertyBag.GetValue("AccessibleDescription")?.ToString();

        #endregion
        /// <summary>
        /// Returns a hash code for current SparklineChart instance.
        /// </summary>
        /// <returns>Hash code value.</returns>
        public override int GetHashCode()
        {
            // Hash and equality use only Name and DataScope.Id, so two instances in the same scope
            // with the same name are equal.
            return (Name + "." + DataScope.Id).GetHashCode();
        }

        /// <summary>
        /// Determines whether specified object is equal to this one.
        /// </summary>
        /// <param name="obj">Object to compare with.</param>
        /// <returns>True if SparklineChart instances are equal, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            var other = obj as SparklineChart;
            if (other == null)
            {
                return false;
            }
            else
            {
                // Matches GetHashCode: equal charts always share a hash code.
                return other.Name == Name && other.DataScope.Id == DataScope.Id;
            }
        }
    }
}

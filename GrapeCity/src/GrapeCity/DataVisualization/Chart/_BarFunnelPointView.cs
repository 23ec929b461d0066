/*
 * Lays out one point of a bar funnel chart as a rectangle centred on the value axis. The y domain
 * comes from the group view's scale value, and a missing lower bound on xy data is filled from
 * zero or the axis minimum. Layout then scales each point's span so that the widest span among the
 * series' bar point views fills the whole value-axis range. It converts the corners to pixels and
 * registers the view with the plot's visual views. Points with a missing, NaN or non-positive
 * extent are hidden instead.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using GrapeCity.DataVisualization.TypeScript;

    public class _BarFunnelPointView : _FunnelCartesianPointView, IBarFunnelPointView
    {
        public _BarFunnelPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
            : base(ownerView, data, index, pointStyleBuilder) { }

        /// <summary>
        /// The width comes from the owning plot view, which this cast requires to be a bar
        /// cartesian plot view.
        /// </summary>
        protected override double _getBarWidth()
        {
            return (this._getPlotView() as IBarCartesianPlotView)._barWidth();
        }
        public override IDataDomain _getYDomainValues()
        {
            var xData = this._getCartesianPointDataModel();
            var groupView = this._getCartesianGroupView();
            var yValue = groupView._getYScaleValue(this);
            if (xData is IXyValuePointDataModel)
            {
                // A null or NaN lower bound on xy data becomes the larger of 0 and the y axis
                // minimum. A bar with only an upper value therefore starts at zero, or at the axis
                // floor when that floor is above zero.
                if (!yValue.lowerY.HasValue || Functions.isNaN(yValue.lowerY))
                {
                    var yAxisView = groupView._yAxisView();
                    yValue.lowerY = GrapeCity.DataVisualization.TypeScript.Math.max(new double?[] { 0d, yAxisView._scaleModel._minimum });
                }
            }
            return new _DataDomain(yValue.lowerY, yValue.upperY);
        }


        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var xDomainValues = this._getXDomainValues(default(double?));
            var yDomainValues = this._getYDomainValues();
            // Any missing or NaN bound hides the point and ends layout, so the conversions below
            // only ever see real numbers.
            if (!xDomainValues._min.HasValue || !xDomainValues._max.HasValue
                || !yDomainValues._min.HasValue || !yDomainValues._max.HasValue
                || Functions.isNaN(xDomainValues._min) || Functions.isNaN(xDomainValues._max)
                || Functions.isNaN(yDomainValues._min) || Functions.isNaN(yDomainValues._max))
            {
                this._visible = false;
                return;
            }

            var min = _NativeExtension._toNonNullNumber(xDomainValues._min, 0d);
            var max = _NativeExtension._toNonNullNumber(xDomainValues._max, 0d);
            var yMin = _NativeExtension._toNonNullNumber(yDomainValues._min, 0d);
            var yMax = _NativeExtension._toNonNullNumber(yDomainValues._max, 0d);

            // The point is positioned at the middle of its x domain, for example 3 for a domain of
            // 2 to 4.
            this._setXPos(min + (max - min) / 2d);
            var group = this._getCartesianGroupView();
            var xAxis = group._xAxisView();
            var yAxis = group._yAxisView();
            var seriesView = this._getCartesianSeriesView();
            double sectionWidth = 0;
            // This finds the largest y span among the series' bar point views. That span is the
            // one stretched to fill the full axis range.
            foreach (var item in seriesView._getCartesianPointViews())
            {
                if (item is IBarCartesianPointView)
                {
                    var scaleModel = ((IBarCartesianPointView)item)._getYDomainValues();
                    var itemMax = scaleModel._max ?? 0d;
                    var itemMin = scaleModel._min ?? 0d;
                    if (itemMax - itemMin > sectionWidth)
                    {
                        sectionWidth = itemMax - itemMin;
                    }
                }
            }

            var valueRange = yAxis._scaleModel._scale._valueRange();
            var rangeMax = valueRange._max ?? 0d;
            var rangeMin = valueRange._min ?? 0d;
            // Worked example: an axis range of 0 to 100 and a largest span of 50 give a weight of
            // 2 and a center of 50. A point spanning 20 then gets a halfHeight of 20 and is drawn
            // from 30 to 70.
            var weight = sectionWidth != 0d ? (rangeMax - rangeMin) / sectionWidth : 1d;
            var center = (rangeMax - rangeMin) * 0.5 + rangeMin;
            var halfHeight = (yMax - yMin) * 0.5 * weight;
            // Written as a negated comparison so that zero, negative and NaN heights all hide the
            // point.
            if (!(halfHeight > 0d))
            {
                this._visible = false;
                return;
            }

            var upper = yAxis._scaleModel._value(center + halfHeight).Value;
            var lower = yAxis._scaleModel._value(center - halfHeight).Value;
            var xEnd = xAxis._scaleModel._value(max).Value;
            var xStart = xAxis._scaleModel._value(min).Value;
            var centerX = this._getXOffset(group, xEnd - xStart);
            var centerY = this._getYOffset(group);

            // With swapped axes the value-axis pixel becomes the first coordinate, so the same
            // corners serve a horizontal layout.
            var point1 = this._swapAxes() ? new Point(upper + centerY, xStart + centerX) : new Point(xStart + centerX, upper + centerY);
            var point2 = this._swapAxes() ? new Point(upper + centerY, xEnd + centerX) : new Point(xEnd + centerX, upper + centerY);
            var point4 = this._swapAxes() ? new Point(lower + centerY, xStart + centerX) : new Point(xStart + centerX, lower + centerY);
            var point3 = this._swapAxes() ? new Point(lower + centerY, xEnd + centerX) : new Point(xEnd + centerX, lower + centerY);

            // In unswapped layout the arguments trace top-left, top-right, top-right again,
            // bottom-right, bottom-left and back to top-left.
            var funnelPolygon = new _FunnelPolygon(point1, point2, point2, point3, point4, point1);
            this._setFunnelPolygon(funnelPolygon);

            this._refresh();
            // The view is added to the plot's visual views only after a successful layout. Points
            // hidden earlier in this method return before reaching this line.
            ArrayExtension.push<IView>(group._getCartesianPlotView()._visualViews, new IView[] { this });
            this._visible = true;
        }
    }
}

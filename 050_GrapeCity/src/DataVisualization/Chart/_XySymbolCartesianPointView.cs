/*
 * Positions a symbol point of a Cartesian series from its x value and upper y value. During
 * layout, both values are mapped through the axis scale models to pixels, swapped when the axes
 * are swapped, and given a square rectangle sized from the style symbol size. Points that lay out
 * successfully are added to the plot view's visual views. A lazily cached background rectangle
 * surrounds the point, and Auto trackers draw a line through the symbol's centre across the x axis
 * plot area.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;


namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 笛卡尔图符号点视图。
    /// </summary>
    public class _XySymbolCartesianPointView : _BaseSymbolCartesianPointView
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public _XySymbolCartesianPointView(ICartesianSeriesView plotView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder) : base(plotView, data, index, pointStyleBuilder)
        {
        }

        /// <summary>
        /// A new manager is built on each call, holding an auto-point agent and a rectangle agent
        /// in that order, both bound to this view.
        /// </summary>
        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            return new AttachmentAgentManager(new AttachmentAgent[] {
                    new _CartesianSymbolPointViewAutoPointAttachmentAgent(this),
                    new _CartesianSymbolPointViewRectangleAttachmentAgent(this)
                });
        }

        /// <summary>
        /// 创建Tracker。
        /// </summary>
        protected override ITracker _getTrackerWithOption(Options.ITrackerOption option)
        {
            return this.getTrackerWithOption(option);
        }

        /// <summary>
        /// Only the Auto tracker type is handled here, as a track line through the centre of the
        /// symbol rectangle bounded by the x axis plot rectangle; every other type is left to the
        /// base class.
        /// </summary>
        private ITracker getTrackerWithOption(Options.ITrackerOption a)
        {
            var t = this;
            var rect = t._rectangle();
            var xAxis = default(ILineAxisView);
            switch (a.type)
            {
                case Options.TrackerType.Auto:
                    xAxis = t._getCartesianGroupView()._xAxisView() as ILineAxisView;

                    if (!t._swapAxes())
                    {
                        // With unswapped axes the line is horizontal at the rectangle's vertical
                        // centre, for example top 40 and height 10 give y 45, running from the
                        // plot's left edge to its right edge.
                        var center = rect.top + rect.height / 2;
                        var start = new Point(xAxis._plotRect().left, center);
                        var end = new Point(xAxis._plotRect().right, center);

                        return new _CartesianTrackLine(a as Options.ITrackLineOption, start, end, t._rectangle());
                    }
                    else
                    {
                        // With swapped axes the line is vertical at the horizontal centre, for
                        // example right 120 and width 20 give x 110, running from the plot's top
                        // edge to its bottom edge.
                        var center = rect.right - rect.width / 2;
                        var start = new Point(center, xAxis._plotRect().top);
                        var end = new Point(center, xAxis._plotRect().bottom);

                        return new _CartesianTrackLine(a as Options.ITrackLineOption, start, end, t._rectangle());
                    }
                default:
                    return base._getTrackerWithOption(a);
            }
        }

        /// <summary>
        /// 背景图形。
        /// </summary>
        public override IShape _backgroundShape()
        {
            // The shape is computed once and stored in the field, so later calls return it without
            // re-reading the axes.
            if (___backgroundShape == null)
            {
                var xAxis = _getCartesianGroupView()._xAxisView();
                var yAxis = _getCartesianGroupView()._yAxisView();

                var minDistance = _getCartesianPlotView()._minDistanceInDimensionValues();

                // With no known minimum distance between dimension values, the band is one scale
                // unit wide.
                var size = minDistance.GetValueOrDefault(1);
                var xValue = _getCartesianGroupView()._getXScaleValue(this);

                var lowerBound = yAxis._scaleModel._minimum;
                var upperBound = yAxis._scaleModel._maximum;

                // For an ordinal y scale the band covers one category, for example upperY 3 gives
                // 2.5 to 3.5, clipped to the axis minimum and maximum. Otherwise it spans the
                // whole y axis range.
                if (yAxis._scaleModel._scale is IOrdinalAxisScale)
                {
                    var yValue = _getCartesianGroupView()._getYScaleValue(this).upperY;

                    if (yValue.HasValue && !TypeScript.Functions.isNaN(yValue))
                    {
                        lowerBound = TypeScript.Math.max(new[] { yValue - 0.5, yAxis._scaleModel._minimum });
                        upperBound = TypeScript.Math.min(new[] { yValue + 0.5, yAxis._scaleModel._maximum });
                    }
                }

                // The x band is centred on the x value and clamped to the axis range, for example
                // x 5 and size 2 give 4 to 6. A missing x value is treated as 0.
                var left = TypeScript.Math.max(new[] { xValue.GetValueOrDefault(0) - size * 0.5, xAxis._scaleModel._minimum });
                var right = TypeScript.Math.min(new[] { xValue.GetValueOrDefault(0) + size * 0.5, xAxis._scaleModel._maximum });

                double x1, x2, y1, y2;

                // With swapped axes the y scale supplies horizontal pixel positions and the x
                // scale supplies vertical ones.
                if (_swapAxes())
                {
                    var distanceStart = yAxis._scaleModel._value(lowerBound);
                    var distanceEnd = yAxis._scaleModel._value(upperBound);

                    var xLow = xAxis._scaleModel._value(left);
                    var xUpp = xAxis._scaleModel._value(right);

                    x1 = distanceStart.GetValueOrDefault(0);
                    x2 = distanceEnd.GetValueOrDefault(0);
                    y1 = xLow.GetValueOrDefault(0);
                    y2 = xUpp.GetValueOrDefault(0);
                }
                else
                {
                    var xLow = xAxis._scaleModel._value(left);
                    var xUpp = xAxis._scaleModel._value(right);

                    var distanceStart = yAxis._scaleModel._value(lowerBound);
                    var distanceEnd = yAxis._scaleModel._value(upperBound);

                    x1 = xLow.GetValueOrDefault(0);
                    x2 = xUpp.GetValueOrDefault(0);
                    y1 = distanceStart.GetValueOrDefault(0);
                    y2 = distanceEnd.GetValueOrDefault(0);
                }

                // The rectangle is given its centre point plus a width and height made positive by
                // abs, so it works whichever direction each scale maps.
                ___backgroundShape = new _RectangleShape((x1 + x2) / 2, (y1 + y2) / 2, TypeScript.Math.abs(x2 - x1), TypeScript.Math.abs(y2 - y1), 0);
            }
            return ___backgroundShape;
        }

        /// <summary>
        /// 布局。
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The base layout runs first, and the symbol rectangle is then set from the mapped
            // values.
            base._layoutContent(render, rectangle, context);

            var groupView = _getCartesianGroupView();
            var xAxis = groupView._xAxisView();
            var yAxis = groupView._yAxisView();
            var xValue = groupView._getXScaleValue(this);
            var yValue = groupView._getYScaleValue(this);
            var x = xAxis._scaleModel._value(xValue);
            var y = yAxis._scaleModel._value(yValue.upperY);

            // A point whose x or upper y maps to null or NaN is hidden and not added to the plot's
            // visual views.
            if (x == null || y == null || TypeScript.Functions.isNaN(x) || TypeScript.Functions.isNaN(y))
            {
                _visible = false;
            }
            else
            {
                if (_swapAxes())
                {
                    var temp = x;
                    x = y;
                    y = temp;
                }

                var size = this.size;
                var base0 = _getStyleSymbolSize();

                // The optional size value scales the style symbol size, for example style 10 and
                // size 1.5 give a 15-pixel square centred on the mapped point.
                var size0 = size.HasValue ? base0 * size.Value : base0;
                this._updateRectangle(new Rect(x.Value - size0 / 2, y.Value - size0 / 2, size0, size0));

                groupView._getCartesianPlotView()._visualViews.push(this);

                _visible = true;
            }
        }

        /// <summary>
        /// 创建数据标签视图。
        /// </summary>
        public override IDataLabelView _createDataLabelView(Options.IPlotConfigTextOption option)
        {
            var dataLabel = this._dataLabel();

            // Returns null when the point has no data label.
            if (dataLabel != null)
            {
                return new _CartesianSymbolDataLabelView(this, dataLabel, option);
            }
            return null;
        }

        /// <summary>
        /// 是否可见。
        /// </summary>
        public override bool _isVisible()
        {
            // A value outside the axes range hides the point whatever the base class reports.
            if (this.valueIsOutOfAxesRange)
            {
                return false;
            }
            return base._isVisible();
        }
    }
}

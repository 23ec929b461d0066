/*
 * Lays out a cartesian plot's axes and geometry. After the coordinate system is attached, it runs
 * percentage layout if set, then the base attach, then sends each overlay's range to the x and y
 * axes, then sets the vertical axis's expand flag from the axis mode. Requests for the x or y axis
 * go through the swap-axes setting to reach the horizontal or vertical axis. It also reads polar
 * and null-handling options from the plot config, finds the smallest gap between distinct x
 * values, and works out the pixel centre x for polygonal and radial modes.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> :
        _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>,
        ICartesianPlotView
        where TOwnerView : IPlotListLayoutView
        where TGroupView : ICartesianGroupView
        where TSeriesView : ICartesianSeriesView
        where TPointView : ICartesianPointView
    {
        protected override void _afterAttachCoordinateSystem()
        {
            // Percentage layout runs before the base attach. Overlay dimensions and axis expansion
            // run after it.
            if (_isPercentage())
            {
                _layoutPercentage();
            }
            base._afterAttachCoordinateSystem();
            this.ApplyOverlayDimensions();
            this._expandAxis();
        }

        /// <summary>
        /// Only polygonal and radial modes expand the axis. The axisView argument is not read here,
        /// so overrides can decide per axis.
        /// </summary>
        virtual protected Boolean _isExpandAxis(IAxisView axisView)
        {
            switch (_getAxisMode())
            {
                case AxisMode.Polygonal:
                case AxisMode.Radial:
                    return true;
                default:
                    return false;
            }
        }

        protected void _expandAxis()
        {
            // Only the vertical axis gets the expand flag. If there is no vertical axis, nothing
            // is set.
            var axisView = _verticalAxisView();
            if (axisView != null)
            {
                axisView._setExpand(_isExpandAxis(axisView));
            }
        }

        /// <summary>
        /// For each overlay that is an IOverlayRangeBuilder, the range is built with all four
        /// arguments null. Its X bounds go to the x axis and its Y bounds to the y axis, keyed by
        /// the overlay item. Overlays with no policy or no range are skipped, and a missing axis
        /// skips only that side.
        /// </summary>
        private void ApplyOverlayDimensions()
        {
            var xAxisView = this._xAxisView();
            var yAxisView = this._yAxisView();

            // handle _OverlayRanges
            foreach (var item in this._getOverlayViews())
            {
                if (item is IOverlayRangeBuilder)
                {
                    var rangeBuilder = item as IOverlayRangeBuilder;
                    var rangePolicy = rangeBuilder.buildRangePolicy();
                    if (rangePolicy == null)
                    {
                        continue;
                    }
                    var range = rangePolicy.getOverlayRange(null, null, null, null);
                    if (range == null)
                    {
                        continue;
                    }

                    // Because the axes come from _xAxisView and _yAxisView, the X range lands on
                    // the vertical axis when axes are swapped.
                    var xRange = new _OverlayDimension(range.minX, range.maxX);
                    if (xAxisView != null)
                    {
                        xAxisView._applyDimension(item, xRange);
                    }

                    var yRange = new _OverlayDimension(range.minY, range.maxY);
                    if (yAxisView != null)
                    {
                        yAxisView._applyDimension(item, yRange);
                    }

                    continue;
                }
            }
        }

        // Making the form of stacked graph
        protected ICartesianPlotLayout _getPlotLayout()
        {
            var plugins = this._definition._plotConfigOption.plugins;
            var pluginCollection = this._definition._pluginCollection;
            // A new layout is built from the built-in builders on every call, using the plot
            // config's plugins and the definition's plugin collection.
            return _BuildInCartesianPlotLayoutBuilderCollection.defaultBuildInCartesianPlotLayoutBuilders()._cartesianPlotLayout(this, plugins, pluginCollection);
        }
        protected void _layoutStack()
        {
            this._getPlotLayout()._layout(this);
        }
        protected void _layoutPercentage()
        {
            // Same layout object as _layoutStack, but it calls _percentagewise instead of _layout.
            this._getPlotLayout()._percentagewise(this);
        }

        protected virtual void _layoutGroupViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            foreach (var groupView in _groupViews)
            {
                groupView._layout(render, rectangle, context);
            }
        }

        public virtual ShowNulls _showNulls()
        {
            return this._definition._plotConfigOption.showNulls;
        }
        public virtual ShowNulls _showNaNs()
        {
            return this._definition._plotConfigOption.showNaNs;
        }

        public double _innerRadius()
        {
            // The innerRadius option is optional. When it holds no double, the inner radius is 0.
            if (this._definition._plotConfigOption.innerRadius is double innerRadius)
            {
                return innerRadius;
            }
            else
            {
                return 0;
            }
        }

        public double _sweep()
        {
            return this._definition._plotConfigOption.sweep;
        }
        public double _startAngle()
        {
            return this._definition._plotConfigOption.startAngle;
        }

        /// <summary>
        /// If the x axis scale model has a base value, that value is returned as is. Otherwise the
        /// x scale values of every point in non-ordinal groups are gathered without repeats, sorted
        /// ascending, and the smallest gap between neighbours is returned. For example, 6, 1, 4, 4
        /// becomes 1, 4, 6 with gaps 3 and 2, so the result is 2. Fewer than two distinct values
        /// gives null.
        /// </summary>
        protected double? _calculateMinDistanceInValues()
        {
            var xAxisView = this._xAxisView();
            if (xAxisView != null)
            {
                var baseValue = xAxisView._scaleModel._getBaseValue();
                if (baseValue.HasValue)
                {
                    return baseValue;
                }
            }

            var valueList = new List<double>();
            foreach (var groupView in _groupViews)
            {
                var model = groupView._getCartesianGroupDataModel();
                if (model.X() is IOrdinalDimension)
                {
                    continue;
                }
                foreach (var seriesView in groupView._getCartesianSeriesViews())
                {
                    foreach (var pointView in seriesView._getCartesianPointViews())
                    {
                        // Points whose scale value is not a double are ignored. Dropping repeats
                        // stops equal x values across series from producing a gap of zero.
                        if (groupView._getXScaleValue(pointView) is double value && ArrayExtension.indexOf(valueList, value) < 0)
                        {
                            ArrayExtension.push(valueList, value);
                        }
                    }
                }
            }
            // The sort must come first, because only adjacent pairs are compared below.
            ArrayExtension.sort(valueList, (a, b) => a - b);

            double? minDistance = null;
            for (var i = 0; i < valueList.Count - 1; i++)
            {
                var distance = Math.abs(valueList[i + 1] - valueList[i]);
                if (minDistance == null || minDistance > distance)
                {
                    minDistance = distance;
                }
            }
            return minDistance;
        }

        public IAxisView? _horizontalAxisView()
        {
            return horizontalAxis;
        }

        public IAxisView? _verticalAxisView()
        {
            return this.verticalAxis;
        }

        /// <summary>
        /// With swapped axes, x maps to the vertical axis and y to the horizontal axis.
        /// </summary>
        public IAxisView? _xAxisView()
        {
            if (_swapAxes())
            {
                return this._verticalAxisView();
            }
            else
            {
                return this._horizontalAxisView();
            }
        }

        public IAxisView? _yAxisView()
        {
            if (_swapAxes())
            {
                return this._horizontalAxisView();
            }
            else
            {
                return this._verticalAxisView();
            }
        }

        public IPoint? _getCenter()
        {
            return this.center;
        }
        public void _setCenter(IPoint value)
        {
            this.center = value;
        }

        /// <summary>
        /// In polygonal and radial modes, a centre that has been set overrides the rectangle
        /// midpoint. All other modes always use the midpoint, for example left 10 and width 200
        /// give 110.
        /// </summary>
        public double _cx()
        {
            switch (_getAxisMode())
            {
                case AxisMode.Polygonal:
                case AxisMode.Radial:
                    // if giving manual center, it is the actual pixel value, so we don't have to plus rectangle left.
                    return _getCenter() != null ? (double)_getCenter().x : _rectangle().left + _rectangle().width / 2;
                default:
                    return _rectangle().left + _rectangle().width / 2;
            }
        }
    }
}

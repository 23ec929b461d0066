/*
 * Runs the post-attach layout of a cartesian plot and exposes the geometry it needs. Once a
 * coordinate system is attached, percentage layout runs if enabled, then the base hook, then
 * overlay ranges are pushed onto the axes, and finally the vertical axis gets its expand flag. The
 * x and y axes resolve to the horizontal or vertical axis views depending on `_swapAxes()`.
 * Settings such as null/NaN display, inner radius, sweep and start angle come straight from the
 * definition's plot config, while the center and the smallest x spacing are worked out from the
 * axes and the point views.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents base cartesian plot view
    /// </summary>
    public abstract partial class _BaseCartesianPlotView<
        TOwnerView, TGroupView, TSeriesView, TPointView
        > :
        _BasePlotView<
            TOwnerView,
            ICartesianPlotDefinition,
            ICartesianPlotDataModel,
            TPointView
            >,
            ICartesianPlotView,
            IPlotView,
            IView,
            IQueryInterface,
            IIdentityView,
            IViewModel,
            IModel,
            ICartesianPlotModel,
            IPlotModel where
        TOwnerView : IPlotListLayoutView where
        TGroupView : ICartesianGroupView where
        TSeriesView : ICartesianSeriesView where
        TPointView : ICartesianPointView
    {
        protected override void _afterAttachCoordinateSystem()
        {
            // Percentage layout runs before the base hook, the overlays and axis expansion, so
            // each of those later steps runs after the percentage layout.
            if (_isPercentage())
            {
                _layoutPercentage();
            }

            base._afterAttachCoordinateSystem();

            _applyOverlay();

            _expandAxis();
        }

        /// <summary>
        /// Only the radial and polygonal axis modes give true. Every other mode gives false,
        /// whichever axis is passed in.
        /// </summary>
        protected virtual bool _isExpandAxis(IAxisView axisView)
        {
            switch (_getAxisMode())
            {
                case AxisMode.Radial:
                case AxisMode.Polygonal:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the vertical axis has its expand flag set here. A missing vertical axis is skipped
        /// and the horizontal axis is left untouched.
        /// </summary>
        protected void _expandAxis()
        {
            {
                var axisView = _verticalAxisView();
                if (axisView != null)
                {
                    axisView._setExpand(_isExpandAxis(axisView));
                }
            }
        }
        /// <summary>
        /// An overlay is skipped without any error if it is null, is not an `IOverlayRangeBuilder`,
        /// builds no policy or returns no range.
        /// </summary>
        private void _applyOverlay()
        {
            var x = _xAxisView();
            var y = _yAxisView();

            foreach (var overlay in _getOverlayViews())
            {
                if (overlay == null)
                {
                    continue;
                }

                var builder = overlay as IOverlayRangeBuilder;

                if (builder == null)
                {
                    continue;
                }

                var policy = builder.buildRangePolicy();
                if (policy == null)
                {
                    continue;
                }

                // The range is asked for with all four arguments null, so the policy has to
                // produce it without any context from this view.
                var range = policy.getOverlayRange(null, null, null, null);
                if (range == null)
                {
                    continue;
                }

                // Each dimension is built even when its axis is missing. It is only applied when
                // the resolved x or y axis exists.
                var xDimension = new _OverlayDimension(range.minX, range.maxX);
                if (x != null)
                {
                    x._applyDimension(overlay, xDimension);
                }

                var yDimension = new _OverlayDimension(range.minY, range.maxY);
                if (y != null)
                {
                    y._applyDimension(overlay, yDimension);
                }
            }
        }

        /// <summary>
        /// A new layout is built on every call from the default built-in builders, using the plot's
        /// plugin options and plugin collection.
        /// </summary>
        protected ICartesianPlotLayout _getPlotLayout()
        {
            var pluginOptions = _definition._plotConfigOption.plugins;
            var plugins = _definition._pluginCollection;
            return _BuildInCartesianPlotLayoutBuilderCollection.defaultBuildInCartesianPlotLayoutBuilders()._cartesianPlotLayout(this, pluginOptions, plugins);
        }

        protected void _layoutStack()
        {
            _getPlotLayout()._layout(this);
        }

        protected void _layoutPercentage()
        {
            _getPlotLayout()._percentagewise(this);
        }

        /// <summary>
        /// Every group is laid out with the same render, rectangle and context.
        /// </summary>
        protected virtual void _layoutGroupViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            foreach (var groupView in _groupViews)
            {
                groupView._layout(render, rectangle, context);
            }
        }

        public virtual ShowNulls _showNulls()
        {
            return _definition._plotConfigOption.showNulls;
        }

        public virtual ShowNulls _showNaNs()
        {
            return _definition._plotConfigOption.showNaNs;
        }

        /// <summary>
        /// A missing inner radius is read as 0.
        /// </summary>
        public double _innerRadius()
        {
            var radius = _definition._plotConfigOption.innerRadius;
            if (radius.HasValue)
            {
                return radius.Value;
            }
            return 0;
        }

        public double _sweep()
        {
            return _definition._plotConfigOption.sweep;
        }

        public double _startAngle()
        {
            return _definition._plotConfigOption.startAngle;
        }

        /// <summary>
        /// If the x axis scale model reports a base value, that value is returned as is. Otherwise
        /// the result is the smallest gap between distinct sorted x scale values across non-ordinal
        /// groups. For example, values 6, 1, 4, 4 give [1, 4, 6], gaps 3 and 2, and the result 2.
        /// With fewer than two distinct values the loop never runs and the result is null.
        /// </summary>
        protected double? _calculateMinDistanceInValues()
        {
            var x = _xAxisView();
            if (x != null)
            {
                var baseValue = x._scaleModel._getBaseValue();
                if (baseValue.HasValue)
                {
                    return baseValue;
                }
            }
            double? distance = null;
            var overallValues = new List<double>();
            foreach (var groupView in _groupViews)
            {
                var xm = groupView._getCartesianGroupDataModel()._x();
                // Groups whose x dimension is ordinal add no values at all.
                if (!(xm is IOrdinalDimension))
                {
                    foreach (var seriesView in groupView._getCartesianSeriesViews())
                    {
                        foreach (var pointView in seriesView._getCartesianPointViews())
                        {
                            var xv = groupView._getXScaleValue(pointView);
                            if (xv == null)
                            {
                                continue;
                            }
                            var v1 = xv.Value;
                            // Duplicate x values are kept only once, so several points at the same
                            // x do not make the smallest gap 0.
                            if (overallValues.indexOf(v1) < 0)
                            {
                                overallValues.push(v1);
                            }
                        }
                    }
                }
            }

            if (overallValues != null && overallValues.Count > 0)
            {
                overallValues.sort((a, b) => { return a - b; });
                distance = null;
                for (var i = 0; i < overallValues.Count - 1; i++)
                {
                    var v1 = Math.abs(overallValues[i + 1] - overallValues[i]);
                    if (distance == null)
                    {
                        distance = v1;
                    }
                    else
                    {
                        if (distance > v1)
                        {
                            distance = v1;
                        }
                    }
                }
            }

            return distance;
        }

        public IAxisView _horizontalAxisView()
        {
            return tbw;
        }

        public IAxisView _verticalAxisView()
        {
            return this.b;
        }

        /// <summary>
        /// When the axes are swapped, x resolves to the vertical axis and y to the horizontal one.
        /// </summary>
        public IAxisView _xAxisView()
        {
            return _swapAxes() ? _verticalAxisView() : _horizontalAxisView();
        }

        public IAxisView _yAxisView()
        {
            return _swapAxes() ? _horizontalAxisView() : _verticalAxisView();
        }

        public IPoint _getCenter()
        {
            return this.l;
        }

        public void _setCenter(IPoint value)
        {
            this.l = value;
        }

        /// <summary>
        /// In polygonal or radial mode with a center set, the center's x is returned. Otherwise, or
        /// when no center is set, it is the rectangle's horizontal midpoint, for example left 10
        /// and width 200 give 110.
        /// </summary>
        public double _cx()
        {
            var type = _getAxisMode();

            switch (type)
            {
                case AxisMode.Polygonal:
                case AxisMode.Radial:
                    if (_getCenter() != null)
                    {
                        return _getCenter().x;
                    }
                    break;
            }
            return _rectangle().left + _rectangle().width / 2.0;
        }
    }
}

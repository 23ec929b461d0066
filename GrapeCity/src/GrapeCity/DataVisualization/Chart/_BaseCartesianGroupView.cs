namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    /// <summary>
    /// Base Cartesian Group View.
    /// </summary>
    /// <typeparam name="TPlotView">The type of the plot view.</typeparam>
    /// <typeparam name="TSeriesView">The type of the series view.</typeparam>
    public abstract class _BaseCartesianGroupView<TPlotView, TSeriesView> : _BaseView<TPlotView>, ICartesianGroupView
                    where TPlotView : ICartesianPlotView
                    where TSeriesView : ICartesianSeriesView
    {
        #region fields

        /// <summary>
        /// The horizontal axis view.
        /// </summary>
        protected IAxisView ___horizontalAxisView;

        /// <summary>
        /// The vertical axis view.
        /// </summary>
        protected IAxisView ___verticalAxisView;

        /// <summary>
        /// The cartesian group data model.
        /// </summary>
        protected readonly ICartesianGroupDataModel _dataModel;

        /// <summary>
        /// The series views.
        /// </summary>
        protected readonly List<TSeriesView> _seriesViews;

        #endregion //fields

        /// <summary>
        /// Creates the cartesian series view.
        /// </summary>
        /// <param name="data">The cartesian series data model.</param>
        protected abstract TSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data);

        /// <summary>
        /// Initializes a new instance of the <see cref="_BaseCartesianGroupView{TPlotView,TSeriesView}"/> class.
        /// </summary>
        /// <param name="ownerView">The owner view.</param>
        /// <param name="dataModel">The data model.</param>
        public _BaseCartesianGroupView(TPlotView ownerView, ICartesianGroupDataModel dataModel)
            : base(ownerView)
        {
            this._dataModel = dataModel;
            this._seriesViews = this._createSeriesViews(dataModel);
        }

        /// <summary>
        /// Gets the axis mode.
        /// </summary>
        /// <returns>AxisMode.</returns>
        protected AxisMode _getAxisMode() { return this._ownerView._getCartesianPlotDefinition()._getAxisMode(); }

        /// <summary>
        /// SwapAxes.
        /// </summary>
        /// <returns>bool</returns>
        protected bool _swapAxes() { return this._ownerView._swapAxes(); }

        /// <summary>
        /// Creates the series views.
        /// </summary>
        /// <param name="a">The data model</param>
        /// <returns>The new series views.</returns>
        private List<TSeriesView> _createSeriesViews(ICartesianGroupDataModel a)
        {
            var by = new List<TSeriesView>();
            foreach (var cy in (a._filteredSeriesList()))
            {
                var cz = this._createCartesianSeriesView(cy);
                if (cz == null) { continue; }
                by.push(cz);
            }
            return by;
        }

        /// <summary>
        /// Gets the horizontal axis view.
        /// </summary>
        /// <returns>IAxisView.</returns>
        public IAxisView _horizontalAxisView()
        {
            return this.___horizontalAxisView;
        }

        /// <summary>
        /// Gets the vertical axis view.
        /// </summary>
        /// <returns>IAxisView</returns>
        public IAxisView _verticalAxisView()
        {
            return this.___verticalAxisView;
        }

        /// <summary>
        /// Gets the x axis view.
        /// </summary>
        /// <returns>IAxisView.</returns>
        public IAxisView _xAxisView()
        {
            return this._swapAxes() ? this._verticalAxisView() : this._horizontalAxisView();
        }

        /// <summary>
        /// Gets the y axis view.
        /// </summary>
        /// <returns>IAxisView.</returns>
        public IAxisView _yAxisView()
        {
            return this._swapAxes() ? this._horizontalAxisView() : this._verticalAxisView();
        }

        /// <summary>
        /// Gets the X Offset value.
        /// </summary>
        /// <returns>Value.</returns>
        public double? _getXOffset()
        {
            return this._ownerView._getXOffset();
        }

        /// <summary>
        /// Gets the Y offset value.
        /// </summary>
        /// <returns>Value.</returns>
        public double? _getYOffset()
        {
            return this._ownerView._getYOffset();
        }

        /// <summary>
        /// Whether the is group is reversed or not.
        /// </summary>
        /// <returns><c>true</c> if [is reversed]; otherwise, <c>false</c>.</returns>
        public bool _reversed()
        {
            return this._ownerView._reversed();
        }

        /// <summary>
        /// Gets the cx.
        /// </summary>
        /// <returns>Value.</returns>
        public double _cx()
        {
            return this._ownerView._cx();
        }

        /// <summary>
        /// Gets the cy.
        /// </summary>
        /// <returns>Value.</returns>
        public double _cy()
        {
            return this._ownerView.GetCenterY();
        }

        /// <summary>
        /// Is Percentage.
        /// </summary>
        /// <returns>Value.</returns>
        public bool _isPercentage()
        {
            return this._ownerView._isPercentage();
        }

        /// <summary>
        /// Is Stack.
        /// </summary>
        /// <returns>Value.</returns>
        public bool _isStack()
        {
            return this._ownerView._isStack();
        }

        /// <summary>
        /// Attaches the coordinate system.
        /// </summary>
        /// <param name="axisOptions">The axis options.</param>
        public virtual void _attachCoordinateSystem(List<IAxisOption> axisOptions)
        {
            ICoordinateSystemView a = this._ownerView._getLayoutView()._coordinateSystemView(this._ownerView._getDefinition().coordinateSystemDefinition);

            // Only a Cartesian coordinate system gets axes attached; for any other system both
            // axis fields stay unset and every later axis lookup returns null.
            if (a is ICartesianCoordinateSystemView)
            {
                var b = a as ICartesianCoordinateSystemView;
                var c = _Util.find(axisOptions, o => o.type == AxisType.X);
                var d = _Util.find(axisOptions, o => o.type == AxisType.Y);

                if (c == null)
                    throw new RuntimeError(ErrorCode.UnexpectedNullValue);
                if (d == null)
                    throw new RuntimeError(ErrorCode.UnexpectedNullValue);

                var plot = _getCartesianPlotView()._getDefinition();

                // Only mirror groups pass a direction to the attached axes; every other group
                // passes null.
                bool? isForwardDir = this._dataModel is ICartesianMirrorGroupDataModel ? (this._dataModel as ICartesianMirrorGroupDataModel)._isForwardDirection() : (bool?)null;
                var e = b._attachAxisView(c, plot, isForwardDir);
                var f = b._attachAxisView(d, plot, isForwardDir);

                // The X and Y options are placed by each axis's own orientation, not by option
                // type, so with swapped axes the X option can end up as the vertical axis. If both
                // axes share an orientation, the second one attached wins.
                if (e != null)
                {
                    if (e._getDefinition()._orientation == Orientation.Horizontal)
                    {
                        this.___horizontalAxisView = e;
                    }
                    else if (e._getDefinition()._orientation == Orientation.Vertical)
                    {
                        this.___verticalAxisView = e;
                    }
                }

                if (f != null)
                {
                    if (f._getDefinition()._orientation == Orientation.Horizontal)
                    {
                        this.___horizontalAxisView = f;
                    }
                    else if (f._getDefinition()._orientation == Orientation.Vertical)
                    {
                        this.___verticalAxisView = f;
                    }
                }

                var swapAxes = this._swapAxes();
                // Data dimensions are taken in screen terms: with swapped axes the horizontal axis
                // carries the Y dimension and the vertical axis carries the X dimension.
                IDimension h = swapAxes ? this._dataModel.Y() : this._dataModel.X();
                IDimension g = swapAxes ? this._dataModel.X() : this._dataModel.Y();

                if (this._horizontalAxisView() != null)
                {
                    // In Normal axis mode a mirror group shares its horizontal axis with its
                    // mirror group. Both groups' dimensions are applied to one axis, and the
                    // direction flag is set between the two calls.
                    if (this._dataModel is ICartesianMirrorGroupDataModel && this._getAxisMode() == AxisMode.Cartesian)
                    {
                        var i = (this._dataModel as ICartesianMirrorGroupDataModel);

                        IDimension j = swapAxes ? i._mirrorGroup.Y() : i._mirrorGroup.X();
                        var k = this._horizontalAxisView();
                        k._applyDimension(this, h);
                        k._setIsForwardDirection(i._isForwardDirection());
                        // If the mirror group's view is not found among the owner's group views,
                        // null is passed as the group here.
                        k._applyDimension(this._getCartesianGroupView(i._mirrorGroup), j);
                    }
                    else
                    {
                        this._horizontalAxisView()._applyDimension(this, h);
                    }
                }

                var n = this._verticalAxisView();
                if (n == null) return;

                // The vertical axis is shared with the mirror group only when the axis mode is not
                // Normal and axes are not swapped, so the mirror's Y dimension is always the one
                // applied here.
                if (this._dataModel is ICartesianMirrorGroupDataModel && this._getAxisMode() != AxisMode.Cartesian && !swapAxes)
                {
                    var m = (this._dataModel as ICartesianMirrorGroupDataModel);

                    IDimension l = m._mirrorGroup.Y();
                    n._applyDimension(this, g);
                    n._setIsForwardDirection(m._isForwardDirection());
                    n._applyDimension(this._getCartesianGroupView(m._mirrorGroup), l);
                }
                else
                {
                    n._applyDimension(this, g);
                }
            }
        }

        /// <summary>
        /// Returns matched data model's parent group.
        /// </summary>
        /// <param name="a">The IData model to be searched.</param>
        /// <returns>The <see cref="ICartesianGroupView"/> containing specified data model.</returns>
        private ICartesianGroupView _getCartesianGroupView(ICartesianGroupDataModel a)
        {
            ICartesianGroupView result = null;

            if (a == this._dataModel)
            {
                return this;
            }
            else
            {
                var allGroupViews = this._ownerView._getCartesianGroupViews();
                foreach (ICartesianGroupView groupView in allGroupViews)
                {
                    if (groupView._getCartesianGroupDataModel() == a)
                    {
                        result = groupView; break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the y scale value.
        /// </summary>
        /// <param name="pointView">The point view.</param>
        /// <returns>_YValueRange.</returns>
        public _YValueRange _getYScaleValue(GrapeCity.DataVisualization.Chart.ICartesianPointView pointView)
        {
            double? a = null;
            double? b = null;
            // A point without a display value gives a range of (null, null). The previous value is
            // the range's lower end, as with stacked values.
            var c = pointView._getDisplayValue();
            if (c != null)
            {
                a = c.previous;
                b = c.value;
            }
            return new _YValueRange(a, b);
        }

        /// <summary>
        /// Gets the x scale value.
        /// </summary>
        /// <param name="pointView">The point view.</param>
        /// <returns>System.Nullable&lt;System.Double&gt;.</returns>
        public double? _getXScaleValue(ICartesianPointView pointView)
        {
            var xAxisView = this._xAxisView();

            IAxisScale scale = null;
            if (xAxisView != null)
                scale = xAxisView._scaleModel._scale;

            // The raw X value is used only when it is numeric on a linear or log scale, or a Date
            // on a time scale. Any other combination, including having no X axis at all, falls
            // back to the point's category index.
            if (scale is ILinearAxisScale || scale is ILogAxisScale)
            {
                var type = pointView._getXValue();

                if (GrapeCity.DataVisualization.TypeScript.Functions.TypeOf(type) == "number")
                    return (double?)type;
            }
            else if (scale is ITimeAxisScale)
            {
                var type = pointView._getXValue();

                if (type != null && type.Value is GrapeCity.DataVisualization.TypeScript.Date)
                    return xAxisView._scaleModel._getActualValue(type.valueOf());
            }

            return pointView._getXValueIndex();
        }

        /// <summary>
        /// Layouts the specified render.
        /// </summary>
        /// <param name="render">The render.</param>
        /// <param name="rectangle">The rectangle.</param>
        /// <param name="context">The context.</param>
        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutContent(render, rectangle, context);
        }

        /// <summary>
        /// Layouts the content.
        /// </summary>
        /// <param name="render">The render.</param>
        /// <param name="rectangle">The rectangle.</param>
        /// <param name="context">The context.</param>
        protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutSeriesViews(render, rectangle, context);
        }

        /// <summary>
        /// Layouts the series views.
        /// </summary>
        /// <param name="render">The render.</param>
        /// <param name="rectangle">The rectangle.</param>
        /// <param name="context">The context.</param>
        protected virtual void _layoutSeriesViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            foreach (var i in this._seriesViews)
            {
                // The owner's visual view list is added to without duplicates, so laying out again
                // does not register a series view twice.
                var y = this._ownerView._visualViews;
                if (y.indexOf(i) < 0) y.push(i);
                i._layout(render, rectangle, context);
            }
        }

        /// <summary>
        /// Initializes the axis.
        /// </summary>
        public void _initAxis()
        {
            IAxisView xAxisView, yAxisView;
            double? xMin, xMax, yMin, yMax;

            var horizontalAxisView = this._horizontalAxisView();
            var verticalAxisView = this._verticalAxisView();
            // A polygonal horizontal axis needs to reference the vertical axis, and this has to
            // happen before the radial settings and padding below are applied.
            if (horizontalAxisView is IPolygonalAxisView)
                (horizontalAxisView as IPolygonalAxisView)._setOtherAxisView(verticalAxisView);

            xAxisView = this._xAxisView();
            yAxisView = this._yAxisView();

            // In radial and polygonal modes both axes must be radial axis views; the casts throw
            // otherwise. The sweep is turned from degrees into radians, for example 360 becomes
            // 2π.
            if (this._getAxisMode() == AxisMode.Polygonal || this._getAxisMode() == AxisMode.Radial)
            {
                IRadialAxisView horAxis = (IRadialAxisView)xAxisView;
                horAxis._setStartAngleDegree(this._ownerView._startAngle());
                horAxis._sweep = this._ownerView._sweep() * GrapeCity.DataVisualization.TypeScript.Math.PI / 180;
                horAxis._innerRadius = this._ownerView._innerRadius();
                IRadialAxisView vertAxis = (IRadialAxisView)yAxisView;
                vertAxis._setStartAngleDegree(this._ownerView._startAngle());
                vertAxis._sweep = this._ownerView._sweep() * GrapeCity.DataVisualization.TypeScript.Math.PI / 180;
                vertAxis._innerRadius = this._ownerView._innerRadius();
            }

            // Padding is set before the scale minimum and maximum are read, so clipping uses
            // bounds that already include the padding.
            this._initAxisDomainPadding();

            xMax = xAxisView != null ? xAxisView._scaleModel._maximum : null;
            xMin = xAxisView != null ? xAxisView._scaleModel._minimum : null;
            yMax = yAxisView != null ? yAxisView._scaleModel._maximum : null;
            yMin = yAxisView != null ? yAxisView._scaleModel._minimum : null;

            this._clippingPointViews(xMin, xMax, yMin, yMax);
        }

        /// <summary>
        /// Initializes the axis domain padding.
        /// </summary>
        protected void _initAxisDomainPadding()
        {
            var xAxisView = this._xAxisView();
            // This needs an X axis view; a null axis throws here. Padding only ever grows: each
            // side becomes the larger of the scale's padding and the owner's padding. With scale
            // padding [2, 0] and owner padding [1, 3], the result is [2, 3].
            var padding = xAxisView._scaleModel._getDomainPadding();
            if (padding == null) return;
            if (this._ownerView._xMinPadding() > padding[0])
                padding[0] = this._ownerView._xMinPadding();
            if (this._ownerView._xMaxPadding() > padding[1])
                padding[1] = this._ownerView._xMaxPadding();
            xAxisView._scaleModel._setDomainPadding(padding);
        }

        /// <summary>
        /// Clip points.
        /// </summary>
        /// <param name="xMin">The x minimum.</param>
        /// <param name="xMax">The x maximum.</param>
        /// <param name="yMin">The y minimum.</param>
        /// <param name="yMax">The y maximum.</param>
        public void _clippingPointViews(double? xMin, double? xMax, double? yMin, double? yMax)
        {
            // Every cartesian point is first reset to "in range" so that flags from an earlier run
            // do not remain, then evaluated again.
            foreach (var c in this._seriesViews)
            {
                foreach (var pv in c._getPointViews())
                {
                    if (!(pv is ICartesianPointView)) continue;

                    var cpv = pv as ICartesianPointView;
                    this._initValueIsOutOfAxesRange(cpv);
                    double? aValue = this._getXScaleValue(cpv);
                    // A missing or NaN X position cannot be tested against the X bounds, so only
                    // the Y values decide whether the point is out of range.
                    if (aValue == null || double.IsNaN(aValue.Value))
                    {
                        cpv.valueIsOutOfAxesRange = this._isValueIsOutOfRange(cpv._getYValues(true), yMin, yMax);
                    }
                    else if (xMax != null && aValue > xMax)
                    {
                        cpv.valueIsOutOfAxesRange = true;
                    }
                    else if (xMin != null && aValue < xMin)
                    {
                        cpv.valueIsOutOfAxesRange = true;
                    }
                    else
                    {
                        cpv.valueIsOutOfAxesRange = this._isValueIsOutOfRange(cpv._getYValues(true), yMin, yMax);
                    }
                }
            }
        }

        /// <summary>
        /// Whether the value is out of range.
        /// </summary>
        /// <param name="a">The values.</param>
        /// <param name="b">The minimum.</param>
        /// <param name="c">The maximum.</param>
        /// <returns><c>true</c> if [is value is out of range] [the specified a]; otherwise, <c>false</c>.</returns>
        private bool _isValueIsOutOfRange(List<double?> a, double? b, double? c)
        {
            foreach (var d in a)
            {
                // Null entries are skipped. A null bound never flags anything, because a lifted
                // comparison with null is false. An empty list returns false.
                if (d != null)
                {
                    if (d > c || d < b) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether value is out of range.
        /// </summary>
        /// <param name="a">The point view.</param>
        private void _initValueIsOutOfAxesRange(ICartesianPointView a)
        {
            a.valueIsOutOfAxesRange = false;
        }

        /// <summary>
        /// Returns the data model.
        /// </summary>
        /// <returns>The <see cref="ICartesianGroupDataModel"/> object.</returns>
        public ICartesianGroupDataModel _getCartesianGroupDataModel()
        {
            return this._dataModel;
        }

        /// <summary>
        /// Gets the cartesian plot view.
        /// </summary>
        /// <returns>The <see cref="ICartesianPlotView"/> object.</returns>
        public ICartesianPlotView _getCartesianPlotView()
        {
            return (ICartesianPlotView) this._ownerView;
        }

        /// <summary>
        /// Gets the series view count.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int _getCartesianSeriesViewCount()
        {
            return this._seriesViews.Count;
        }

        /// <summary>
        /// Traverses the series views.
        /// </summary>
        /// <typeparam name="TContext">The type of the t context.</typeparam>
        /// <param name="callback">The callback.</param>
        /// <param name="context">The context.</param>
        public void _traverseCartesianSeriesView<TContext>(ITraverseViewCallBack<ICartesianSeriesView, TContext> callback, TContext context)
        {
            foreach (var cartesianSeriesView in _seriesViews)
            {
                callback((ICartesianSeriesView)cartesianSeriesView, context);
            }
        }

        /// <summary>
        /// Has a selected point.
        /// </summary>
        /// <returns>bool</returns>
        public bool _hasSelectedPointView()
        {
            foreach (var cartesianSeriesView in _seriesViews)
            {
                if (cartesianSeriesView._hasSelectedPointView()) return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the cartesian series views.
        /// </summary>
        /// <returns>System.Collections.Generic.List&lt;ISeriesView&gt;.</returns>
        public List<ICartesianSeriesView> _getCartesianSeriesViews()
        {
            // Returns the series views typed as the interface list rather than the typed internal
            // list.
            return this._seriesViews.asArray<ICartesianSeriesView>();
        }

        /// <summary>
        /// Applies a group rule to each series view of the group.
        /// </summary>
        public void _apply(IConditionalFormattingRule rule)
        {
            foreach (var seriesView in this._getCartesianSeriesViews())
            {
                seriesView._applyConditionFormattingRule(rule);
            }
        }

        /// <summary>
        /// Lets each series view finish its rules.
        /// </summary>
        public void _internalAfterApplyConditionFormattingRules()
        {
            foreach (var seriesView in this._getCartesianSeriesViews())
            {
                seriesView._afterApplyConditionFormattingRules();
            }
        }

        /// <summary>
        /// Gets the data point axis value.
        /// </summary>
        /// <param name="dataPointXValue">The data point x value.</param>
        /// <param name="dataPointYValue">The data point y value.</param>
        /// <returns>GrapeCity.DataVisualization.Chart.IPoint.</returns>
        public IPoint _getDataPointAxisValue(double? dataPointXValue, double? dataPointYValue)
        {
            // Both axis views are required here; a null axis throws. A null input or a null or NaN
            // scaled value gives no point.
            if (dataPointXValue == null || dataPointYValue == null)
                return null;

            var swap = this._getCartesianPlotView()._getDefinition()._plotConfigOption.swapAxes;
            var xAxisView = this._xAxisView();
            var yAxisView = this._yAxisView();

            var xValue = xAxisView._scaleModel._value(dataPointXValue);
            var yValue = yAxisView._scaleModel._value(dataPointYValue);

            if (xValue == null || double.IsNaN(xValue.Value))
                return null;

            if (yValue == null || double.IsNaN(yValue.Value))
                return null;

            // The names r and theta hold polar meaning only in radial and polygonal modes; in
            // other modes they are plain X and Y coordinates.
            var r = xValue.Value;
            var theta = yValue.Value;

            // The swap flag is read straight from the plot's configuration, not through the
            // owner's swap query. Swapping exchanges radius and angle.
            if (swap)
            {
                var temp = r;
                r = theta;
                theta = temp;
            }

            if (this._getAxisMode() == AxisMode.Polygonal || this._getAxisMode() == AxisMode.Radial)
            {
                // This is a polar-to-Cartesian conversion around the plot centre, with theta in
                // radians. For example, r = 10 and theta = π/2 give (cx, cy + 10).
                var x2 = GrapeCity.DataVisualization.TypeScript.Math.cos(theta) * r + this._cx();
                var y2 = GrapeCity.DataVisualization.TypeScript.Math.sin(theta) * r + this._cy();

                return new Point(x2, y2);
            }

            return new Point(r, theta);
        }
    }
}

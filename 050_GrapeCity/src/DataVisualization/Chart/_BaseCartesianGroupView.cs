/*
 * Builds and coordinates the series views of one cartesian data group inside a plot, and binds
 * that group to the plot's axes. The constructor creates one view per filtered series.
 * `_attachCoordinateSystem` then picks the horizontal and vertical axis views and feeds them the
 * group's dimensions, including the paired group's dimensions for mirror groups. `_initAxis`
 * configures polar axes and domain padding, then marks points that fall outside the axis bounds.
 * Later calls such as layout, x/y value lookup and `_getDataPointAxisValue` read the axis fields
 * set during attach, so attach has to run first.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseCartesianGroupView<TPlotView, TSeriesView> : _BaseView<TPlotView>, ICartesianGroupView
        where TPlotView : ICartesianPlotView
        where TSeriesView : ICartesianSeriesView
    {
        /// <summary>
        /// Both axis fields stay null until `_attachCoordinateSystem` assigns them by the
        /// orientation each attached axis reports, not by whether it is the X or Y option.
        /// </summary>
        protected IAxisView ___horizontalAxisView;
        protected IAxisView ___verticalAxisView;
        protected readonly ICartesianGroupDataModel _dataModel;
        /// <summary>
        /// Built once in the constructor, and never rebuilt when the data model's filtered series
        /// change afterwards.
        /// </summary>
        protected readonly List<TSeriesView> _seriesViews;

        /// <summary>
        /// Series factory implemented by subclasses; returning null leaves that series out of
        /// `_seriesViews`.
        /// </summary>
        protected abstract TSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data);

        public _BaseCartesianGroupView(TPlotView ownerView, ICartesianGroupDataModel dataModel) : base(ownerView)
        {
            this._dataModel = dataModel;
            this._seriesViews = this._createCartesianSeriesViews(dataModel);
        }

        protected AxisMode _getAxisMode()
        {
            return this._ownerView._getCartesianPlotDefinition()._getAxisMode();
        }
        protected bool _swapAxes()
        {
            return this._ownerView._swapAxes();
        }

        /// <summary>
        /// Walks the data model's filtered series in order, keeping every non-null view the factory
        /// returns, so the list can be shorter than the series list.
        /// </summary>
        private List<TSeriesView> _createCartesianSeriesViews(ICartesianGroupDataModel dataModel)
        {
            TSeriesView view = default(TSeriesView);
            var views = new List<TSeriesView>();
            foreach (var sd in dataModel._filteredSeriesList())
            {
                view = this._createCartesianSeriesView(sd);

                if (view != null)
                {
                    views.push(view);
                }
            }
            return views;
        }

        public IAxisView _horizontalAxisView()
        {
            return this.___horizontalAxisView;
        }

        public IAxisView _verticalAxisView()
        {
            return this.___verticalAxisView;
        }

        /// <summary>
        /// Maps the logical x axis to a screen axis: with swapped axes the x axis is the vertical
        /// one, otherwise the horizontal one.
        /// </summary>
        public IAxisView _xAxisView()
        {
            if (this._swapAxes())
            {
                return this._verticalAxisView();
            }
            else
            {
                return this._horizontalAxisView();
            }
        }

        /// <summary>
        /// Mirror of `_xAxisView`: with swapped axes the y axis is the horizontal one.
        /// </summary>
        public IAxisView _yAxisView()
        {
            if (this._swapAxes())
            {
                return this._horizontalAxisView();
            }
            else
            {
                return this._verticalAxisView();
            }
        }

        public double? _getXOffset()
        {
            return this._ownerView._getXOffset();
        }
        public double? _getYOffset()
        {
            return this._ownerView._getYOffset();
        }
        public bool _reversed()
        {
            return this._ownerView._reversed();
        }
        public double _cx()
        {
            return this._ownerView._cx();
        }
        public double _cy()
        {
            return this._ownerView._cy();
        }
        public bool _isPercentage()
        {
            return this._ownerView._isPercentage();
        }
        public bool _isStack()
        {
            return this._ownerView._isStack();
        }

        /// <summary>
        /// Expects the owner's coordinate system to be cartesian and does nothing otherwise; once
        /// inside, a missing X or Y axis option raises `UnexpectedNullValue`.
        /// </summary>
        public virtual void _attachCoordinateSystem(List<IAxisOption> axisOptions)
        {
            IAxisView xAxis = default(IAxisView), yAxis = default(IAxisView);
            bool isXSwapped = default(bool);
            IDimension xDimension = default(IDimension), yDimension = default(IDimension);

            var ownerView = this._ownerView;

            var coordinateSystemView = ownerView._getLayoutView()._coordinateSystemView(ownerView._getDefinition().coordinateSystemDefinition);

            if (coordinateSystemView is ICartesianCoordinateSystemView cartesianCoordinateSystemView)
            {
                // `_Util.find` is given a predicate on the option type, so only the first X and
                // the first Y option take part.
                var xAxisOption = _Util.find(axisOptions, it => it.type == AxisType.X);
                var yAxisOption = _Util.find(axisOptions, it => it.type == AxisType.Y);

                if (xAxisOption == null)
                {
                    throw new RuntimeError(ErrorCode.UnexpectedNullValue);
                }
                if (yAxisOption == null)
                {
                    throw new RuntimeError(ErrorCode.UnexpectedNullValue);
                }

                var plotDefinition = this._getCartesianPlotView()._getDefinition();

                // Only mirror groups pass a direction to the axis; other groups pass null.
                bool? direction = this._dataModel is ICartesianMirrorGroupDataModel mirrorDataModel ?
                    mirrorDataModel._isForwardDirection()
                    : (bool?)null;

                xAxis = cartesianCoordinateSystemView._attachAxisView(xAxisOption, plotDefinition, direction);
                yAxis = cartesianCoordinateSystemView._attachAxisView(yAxisOption, plotDefinition, direction);

                // If both attached axes report the same orientation, the y axis is checked second
                // and overwrites the field.
                if (xAxis != null)
                {
                    if (xAxis._getDefinition()._orientation == Orientation.Horizontal)
                    {
                        this.___horizontalAxisView = xAxis;
                    }
                    else if (xAxis._getDefinition()._orientation == Orientation.Vertical)
                    {
                        this.___verticalAxisView = xAxis;
                    }
                }
                if (yAxis != null)
                {
                    if (yAxis._getDefinition()._orientation == Orientation.Horizontal)
                    {
                        this.___horizontalAxisView = yAxis;
                    }
                    else if (yAxis._getDefinition()._orientation == Orientation.Vertical)
                    {
                        this.___verticalAxisView = yAxis;
                    }
                }

                // `xDimension` is really the dimension for the horizontal axis: when swapped it
                // takes the data's y dimension, so a swapped bar chart shows values horizontally.
                isXSwapped = this._swapAxes();

                {
                    IDimension dimension;

                    if (isXSwapped)
                    {
                        dimension = this._dataModel._y();
                    }
                    else
                    {
                        dimension = this._dataModel._x();
                    }

                    xDimension = dimension;
                }

                {
                    IDimension dimension;

                    if (isXSwapped)
                    {
                        dimension = this._dataModel._x();
                    }
                    else
                    {
                        dimension = this._dataModel._y();
                    }

                    yDimension = dimension;
                }

                // A mirror group with AxisMode.Default shares the horizontal axis with its paired
                // group. The axis first receives this group's dimension, then the forward
                // direction, then the paired group's dimension together with that group's view.
                // All other groups apply only their own dimension.
                if (this.___horizontalAxisView != null)
                {
                    if (!(this._dataModel is ICartesianMirrorGroupDataModel cartesianMirrorGroupDataModel) ||
                            this._getAxisMode() != AxisMode.Default)
                    {
                        this.___horizontalAxisView._applyDimension(this, xDimension);
                    }
                    else
                    {
                        var mirrorGroup = cartesianMirrorGroupDataModel._mirrorGroup;

                        IDimension mirrorDimension;

                        if (isXSwapped)
                        {
                            mirrorDimension = mirrorGroup._y();
                        }
                        else
                        {
                            mirrorDimension = mirrorGroup._x();
                        }

                        this.___horizontalAxisView._applyDimension(this, xDimension);
                        this.___horizontalAxisView._setIsForwardDirection(cartesianMirrorGroupDataModel._isForwardDirection());
                        // The paired group's view is looked up among the owner's group views; the
                        // lookup can return null if no view holds that data model.
                        this.___horizontalAxisView._applyDimension(this._attachCoordinateSystemCartesianGroupView((ICartesianGroupDataModel)mirrorGroup), mirrorDimension);
                    }
                }

                if (this.___verticalAxisView != null)
                {
                    // The vertical axis takes the mirror path under different conditions than the
                    // horizontal one: a non-Default axis mode without swapped axes. Since
                    // `isXSwapped` is false here, the paired group's y dimension is the one
                    // applied.
                    if (this._dataModel is ICartesianMirrorGroupDataModel cartesianMirrorGroupDataModel &&
                            this._getAxisMode() != AxisMode.Default && !isXSwapped)
                    {
                        var mirrorGroup = cartesianMirrorGroupDataModel._mirrorGroup;

                        IDimension mirrorDimension;

                        if (isXSwapped)
                        {
                            mirrorDimension = mirrorGroup._x();
                        }
                        else
                        {
                            mirrorDimension = mirrorGroup._y();
                        }

                        var yAxisView = this.___verticalAxisView;

                        yAxisView._applyDimension(this, yDimension);
                        yAxisView._setIsForwardDirection(cartesianMirrorGroupDataModel._isForwardDirection());
                        yAxisView._applyDimension(this._attachCoordinateSystemCartesianGroupView((ICartesianGroupDataModel)mirrorGroup), mirrorDimension);
                    }
                    else
                    {
                        this.___verticalAxisView._applyDimension(this, yDimension);
                    }
                }
            }
        }

        /// <summary>
        /// Returns this view when the model is its own. Otherwise it returns the first owner group
        /// view whose data model is the same reference, or null when none matches.
        /// </summary>
        private ICartesianGroupView _attachCoordinateSystemCartesianGroupView(ICartesianGroupDataModel dataModel)
        {

            if (dataModel == this._dataModel)
            {
                return this;
            }

            var groupViews = this._ownerView._getCartesianGroupViews();
            ICartesianGroupView view = null;
            foreach (var groupView in groupViews)
            {
                if (groupView._getCartesianGroupDataModel() == dataModel)
                {
                    view = groupView;
                    break;
                }
            }
            return view;
        }

        /// <summary>
        /// Copies the previous and current values of the point's display value; both stay null when
        /// the point has no display value.
        /// </summary>
        public _YValueRange _getYScaleValue(ICartesianPointView pointView)
        {
            double? previous = default(double?), value = default(double?);

            var yScaleValue = pointView._getDisplayValue();

            if (yScaleValue != null)
            {
                previous = yScaleValue.previous;
                value = yScaleValue.value;
            }

            return new _YValueRange(previous, value);
        }

        /// <summary>
        /// Chooses how a point is positioned along x. On a linear or log scale a numeric x value is
        /// returned as is. On a time scale a Date value is passed through the scale model's
        /// `_getActualValue`. In every other case, including a category scale, a non-matching value
        /// type or no attached x axis, the point's x value index is returned.
        /// </summary>
        public double? _getXScaleValue(ICartesianPointView pointView)
        {
            var xAxisView = this._xAxisView();

            IAxisScale scale;

            if (xAxisView != null)
            {
                scale = xAxisView._scaleModel._scale;

            } else
            {
                scale = null;
            }

            DataValueType xValue = default(DataValueType);

            if (scale is ILinearAxisScale || scale is ILogAxisScale)
            {
                xValue = pointView._getXValue();

                // A non-number value on a numeric scale, such as a string, drops through to the
                // index fallback at the end.
                if (Functions.TypeOf(xValue) == "number")
                {
                    return (double?)xValue;
                }
            }
            else if (scale is ITimeAxisScale)
            {
                xValue = pointView._getXValue();

                if (xValue != null && xValue.Value is Date)
                {
                    return xAxisView._scaleModel._getActualValue(xValue.valueOf());
                }
            }

            return pointView._getXValueIndex();
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutContent(render, rectangle, context);
        }

        protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutSeriesViews(render, rectangle, context);
        }

        /// <summary>
        /// Series views are added to the owner's `_visualViews` only if absent, so repeated layouts
        /// do not duplicate entries. Each series is laid out in the same rectangle.
        /// </summary>
        protected virtual void _layoutSeriesViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var self = this._ownerView._visualViews;

            foreach (var view in this._seriesViews)
            {
                if (self.indexOf((IView)view) < 0)
                {
                    self.push((IView)view);
                }
                view._layout(render, rectangle, context);
            }
        }

        /// <summary>
        /// Call only after `_attachCoordinateSystem`: the polar casts and `_initAxisDomainPadding`
        /// use the attached axis views directly.
        /// </summary>
        public void _initAxis()
        {
            double? xMin = null, xMax = null, yMin = null, yMax = null;

            var horizontalAxisView = this._horizontalAxisView();
            var verticalAxisView = this._verticalAxisView();

            // A polygonal horizontal axis is given the vertical axis view as its other axis.
            if (horizontalAxisView is IPolygonalAxisView polygonalAxisView)
            {
                polygonalAxisView._setOtherAxisView(verticalAxisView);
            }

            var xAxisView = this._xAxisView();
            var yAxisView = this._yAxisView();

            // In polygonal and radial modes both axes are treated as radial. They share the
            // owner's start angle, inner radius and sweep, and the sweep is converted from degrees
            // to radians, e.g. 180 becomes π ≈ 3.1416.
            if (this._getAxisMode() == AxisMode.Polygonal || this._getAxisMode() == AxisMode.Radial)
            {
                var polarAxisView = (IRadialAxisView)xAxisView;
                polarAxisView._setStartAngleDegree(this._ownerView._startAngle());
                polarAxisView._sweep = this._ownerView._sweep() * Math.PI / 180;
                polarAxisView._innerRadius = this._ownerView._innerRadius();

                polarAxisView = (IRadialAxisView)yAxisView;
                polarAxisView._setStartAngleDegree(this._ownerView._startAngle());
                polarAxisView._sweep = this._ownerView._sweep() * Math.PI / 180;
                polarAxisView._innerRadius = this._ownerView._innerRadius();
            }

            // Padding is applied before the min/max values are read below, so clipping uses the
            // scale bounds as they stand after padding.
            this._initAxisDomainPadding();

            if (xAxisView != null)
            {
                xMax = xAxisView._scaleModel._maximum;
                xMin = xAxisView._scaleModel._minimum;
            }

            if (yAxisView != null)
            {
                yMax = yAxisView._scaleModel._maximum;
                yMin = yAxisView._scaleModel._minimum;
            }

            // Null bounds disable clipping on that side.
            this._clippingPointViews(xMin, xMax, yMin, yMax);
        }

        /// <summary>
        /// Can only widen the x scale's domain padding. Each side is raised to the owner's min/max
        /// padding when that is larger, then written back. Example: the scale reports [0.5, 0.5]
        /// and the owner's min padding is 1, so the result is [1, 0.5]. With no padding array
        /// reported, nothing changes.
        /// </summary>
        protected void _initAxisDomainPadding()
        {
            var xAxisView = this._xAxisView();

            var xDomainPadding = xAxisView._scaleModel._getDomainPadding();

            if (xDomainPadding != null)
            {
                var xMinPadding = this._ownerView._xMinPadding();
                if (xMinPadding > ArrayExtension.get(xDomainPadding, 0))
                {
                    ArrayExtension.set(xDomainPadding, 0, this._ownerView._xMinPadding());
                }

                var xMaxPadding = this._ownerView._xMaxPadding();
                if (xMaxPadding > ArrayExtension.get(xDomainPadding, 1))
                {
                    ArrayExtension.set(xDomainPadding, 1, this._ownerView._xMaxPadding());
                }
                xAxisView._scaleModel._setDomainPadding(xDomainPadding);
            }
        }

        /// <summary>
        /// Recomputes `valueIsOutOfAxesRange` for every cartesian point view. The flag is reset
        /// first, then the x position is checked against xMin/xMax. If x is outside, the point is
        /// marked and its y values are not examined. A NaN or null x counts as inside, and only
        /// then do the y values decide.
        /// </summary>
        public void _clippingPointViews(double? xMin, double? xMax, double? yMin, double? yMax)
        {
            if (this._seriesViews != null)
            {
                for (var i = 0; i < this._seriesViews.Count; ++i)
                {
                    var pointViews = this._seriesViews[i]._getPointViews();
                    for (var j = 0; j < pointViews.Count; ++j)
                    {
                        var pointView = pointViews[j];

                        if (pointView is ICartesianPointView cartesianPointView)
                        {
                            // The reset comes first so that a point flagged by an earlier pass is
                            // cleared when it is now inside.
                            this._setValueIsOutOfAxesRange(cartesianPointView);

                            var value = this._getXScaleValue(cartesianPointView);

                            if (value.HasValue && !Functions.isNaN(value) &&
                                    ((xMax.HasValue && value > xMax) || (xMin.HasValue && value < xMin)))
                            {
                                cartesianPointView.valueIsOutOfAxesRange = true;
                                continue;
                            }

                            // `_getYValues` is called with true for the point's y values.
                            cartesianPointView.valueIsOutOfAxesRange = this._valueIsOutOfAxesRange(cartesianPointView._getYValues(true), yMin, yMax);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any non-null value lies beyond a present bound; null entries are
        /// skipped and an empty list yields false. Example: values [2, null, 12] with yMax 10
        /// return true at 12.
        /// </summary>
        private bool _valueIsOutOfAxesRange(List<double?> yValues, double? yMin, double? yMax)
        {
            for (var i = 0; i < yValues.Count; ++i)
            {
                var value = yValues[i];

                if (!value.HasValue)
                {
                    continue;
                }

                if (yMax.HasValue && value > yMax)
                {
                    return true;
                }

                if (yMin.HasValue && value < yMin)
                {
                    return true;
                }
            }

            return false;
        }

        private void _setValueIsOutOfAxesRange(ICartesianPointView pointView)
        {
            pointView.valueIsOutOfAxesRange = false;
        }

        public ICartesianGroupDataModel _getCartesianGroupDataModel()
        {
            return _dataModel;
        }

        public ICartesianPlotView _getCartesianPlotView()
        {
            return (ICartesianPlotView)this._ownerView;
        }

        public int _getCartesianSeriesViewCount()
        {
            return this._seriesViews.Count;
        }

        /// <summary>
        /// Invokes the callback once per series view in list order, passing the same context each
        /// time.
        /// </summary>
        public void _traverseCartesianSeriesView<TContext>(ITraverseViewCallBack<ICartesianSeriesView, TContext> callback, TContext context)
        {
            foreach (var seriesView in this._seriesViews)
            {
                callback((ICartesianSeriesView)seriesView, context);
            }
        }

        /// <summary>
        /// Stops at the first series view that reports a selected point.
        /// </summary>
        public bool _hasSelectedPointView()
        {
            foreach (var view in this._seriesViews)
            {
                if (view._hasSelectedPointView())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Exposes the series views typed as `ICartesianSeriesView` through
        /// `ArrayExtension.asArray`.
        /// </summary>
        public List<ICartesianSeriesView> _getCartesianSeriesViews()
        {
            return ArrayExtension.asArray<ICartesianSeriesView>(this._seriesViews);
        }

        /// <summary>
        /// Converts a data-space (x, y) pair to a plot position through the x and y axis scale
        /// models. Returns null if either input is null or either scaled value is null or NaN.
        /// </summary>
        public IPoint _getDataPointAxisValue(double? dataPointXValue, double? dataPointYValue)
        {
            if (!dataPointXValue.HasValue)
            {
                return null;
            }

            if (!dataPointYValue.HasValue)
            {
                return null;
            }

            // The swap flag here is read from the plot configuration option, not from
            // `_swapAxes()`. When it is set, the scaled values trade places before the position is
            // built.
            var swapAxes = this._getCartesianPlotView()._getDefinition()._plotConfigOption.swapAxes;

            var xAxisView = this._xAxisView();
            var yAxisView = this._yAxisView();

            double? xValue = xAxisView._scaleModel._value(dataPointXValue);
            double? yValue = yAxisView._scaleModel._value(dataPointYValue);

            if (!xValue.HasValue || Functions.isNaN(xValue) || !yValue.HasValue || Functions.isNaN(yValue))
            {
                return null;
            }

            // Both values were checked non-null above, so the default of 0 is never used here.
            var x = _NativeExtension._toNonNullNumber(xValue, 0d);
            var y = _NativeExtension._toNonNullNumber(yValue, 0d);

            if (swapAxes)
            {
                var temp = x;
                x = y;
                y = temp;
            }

            switch (this._getAxisMode())
            {
                // Polar modes treat x as the radius and y as the angle in radians around the
                // centre (cx, cy). Example: x=50, y=0, cx=100, cy=100 gives (150, 100).
                case AxisMode.Polygonal:
                case AxisMode.Radial:

                    var polarX = Math.cos(y) * x + this._cx();
                    var polarY = Math.sin(y) * x + this._cy();

                    return new Point(polarX, polarY);

                default:

                    return new Point(x, y);
            }
        }

    }
}

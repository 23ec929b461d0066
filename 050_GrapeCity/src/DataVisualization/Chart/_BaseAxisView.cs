using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
#nullable disable
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>Abstract class for all the axis view implementations.</summary>
    /// <typeparam name="TDefinition">The type of axis definition that the view is made for.</typeparam>
    /// <typeparam name="TOwnerView">The type of coordinate system view that contains the view.</typeparam>
    public abstract partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder, IShapeModel where TDefinition : IAxisDefinition where TOwnerView : ICoordinateSystemView
    {
        private string _axisId;
        /// <summary>
        /// Starts as a read-only rectangle until _updateRectangle sets the laid-out one.
        /// </summary>
        private IRectangle _rect = Rect.ReadOnlyRect;
        private readonly IAxisTitleView _axisTitleView;
        private readonly IAxisUnitLabelView _axisUnitLabelView;
        private readonly List<IGridLineView> _majorGridLines = new List<IGridLineView>();
        private readonly List<IGridLineView> _minorGridLines = new List<IGridLineView>();

        // minor ticks should be separated from major ticks because major ticks can have its own labels.
        private readonly List<IAxisTickView> _majorTicks = new List<IAxisTickView>();
        private readonly List<IAxisTickView> _minorTicks = new List<IAxisTickView>();
        private bool _visible = false;

        /// <summary>
        /// Coefficient applied to the tick length for tick marks not handled explicitly in
        /// _getTickHeightBelowAxis.
        /// </summary>
        private readonly double _minorTickScaleWidth = 1D;

        /// <summary>
        /// Null means no override; _getAcutalOrigin then uses _origin().
        /// </summary>
        private double? _originOverride = null;
        /// <summary>
        /// Null means the overlap state has not been determined.
        /// </summary>
        private bool? _allItemsOverlap = null;
        private IMergedDimension _mergedDimension;

        /// <summary>The definition of the axis which has been used to contruct the view.</summary>
        protected readonly TDefinition _definition;

        /// <summary>An instance of <see cref="IAxisLabelLayoutPolicy" /> to create the layout style of the axis labels.</summary>
        protected readonly IAxisLabelLayoutPolicy _axisLabelLayoutPolicy;

        /// <summary>An instance of <see cref="IGridLineDisplayPolicy" /> to create a policy to whether render a collection of major/minor grid lines.</summary>
        protected readonly IGridLineDisplayPolicy _gridLineDisplayPolicy;

        private double? _autoAngleInCategoryValueViews;
        private TextOverflow? _autoOverflowInCategoryValueViews;

        private IAxisScaleModel _scaleModelValue;

        /// <summary>The list of views of category values which are applied to the target of the axis.</summary>
        protected List<ICategoryValueView> ___categoryValueViews = null;

        /// <summary>
        /// The angle (in degress) automatically calculated to be used when rendering tick labels, by measurements and the space available.
        /// </summary>
        public double? _autoAngle
        {
            get
            {
                return _autoAngleInCategoryValueViews;
            }
            set
            {
                _autoAngleInCategoryValueViews = value;
            }
        }

        /// <summary>
        /// The overflow setting automatically selected to be used when rendering tick labels, by measurements and the space available.
        /// </summary>
        public TextOverflow? _autoOverflow
        {
            get
            {
                return _autoOverflowInCategoryValueViews;
            }
            set
            {
                _autoOverflowInCategoryValueViews = value;
            }
        }

        /// <summary>The policy to determine how to calculate the minimum and maximum value.</summary>
        public IAxisScaleModel _scaleModel
        {
            get
            {
                return _scaleModelValue;
            }
            set
            {
                _scaleModelValue = value;
            }
        }

        /// <summary>Get the rectangle of the axis.</summary>
        /// <returns>The rectangle of the axis.</returns>
        public IRectangle _rectangle()
        {
            return _rect;
        }

        /// <summary>
        /// Update the rectangle
        /// </summary>
        protected void _updateRectangle(IRectangle value)
        {
            _rect = value;
        }

        /// <summary>
        /// Layout the elements of the view
        /// </summary>
        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        { }

        /// <summary>
        /// Measure a view and returns an instance of IAxisViewMetricsResult
        /// </summary>
        public abstract IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize);

        /// <summary>
        /// Render the content
        /// </summary>
        protected abstract void _renderContentGroup(IRender groupRender, IRenderContext context);

        /// <summary>
        /// Render the line
        /// </summary>
        protected abstract void _renderAxisLine(IRender render, IRenderContext context);

        /// <summary>
        /// Build the view of perticular tick and label
        /// </summary>
        protected abstract IAxisTickLabelView _createAxisTickLabelView(string label, double tick, DataValueType value);

        /// <inheritdoc />
        public _BaseAxisView(TOwnerView coordinateSystemView, TDefinition axisDefinition) : base(coordinateSystemView)
        {
            _definition = axisDefinition;

            // The title and unit label views are created before the scale model and policies
            // exist, so their factory methods cannot rely on those members.
            _axisTitleView = _createTitleView(); // build a title view.
            _axisUnitLabelView = _createUnitLabelView(); // build a unit label view.

            // Also reads _getDefinition(), which depends on _definition already being set above.
            this._mergedDimension = this._createMergedDimension();
            _scaleModel = new _AxisScaleModel(); // initialize the scale model.

            // Both policies read the definition's plugin options, so _definition must be assigned
            // before these lines.
            _axisLabelLayoutPolicy = _BuildInAxisLabelLayoutPolicyBuilderCollection.defaultBuildInAxisLabelLayoutPolicyBuilders()._axisLabelLayoutPolicy(this, _definition._option.plugins, _definition._pluginCollection);
            _gridLineDisplayPolicy = _BuildInGridLineDisplayPolicyBuilderCollection._defaultBuildInGridLineDisplayPolicyBuilders()._gridLineDisplayPolicy(_definition._option.plugins, _definition._pluginCollection);
        }

        /// <summary>
        /// Hit test the axis
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only hit-test at this axis's own z-level. Other levels are left to the caller's pass
            // for that level.
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            // Children are tested in a fixed priority: major grid lines, minor grid lines, labels,
            // unit label, title, then the axis itself. The first non-null result wins, so
            // reordering changes which element is reported where they overlap.
            HitTestResult result = null;
            foreach (var majorGridView in this._majorGridLineViews())
            {
                result = majorGridView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                    return result;
            }

            foreach (var minorGridView in this._minorGridLineViews())
            {
                result = minorGridView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                    return result;
            }

            foreach (IAxisLabelView labelView in _labelViews())
            {
                // Every label view is cast to _BaseAxisLabelView. A label view of another type
                // yields null here and the following call would throw.
                var axisLabelView = labelView as _BaseAxisLabelView;
                result = axisLabelView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                    return result;
            }

            var unitLabelView = _unitLabelView();
            if (unitLabelView != null)
            {
                result = unitLabelView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                    return result;
            }

            var titleView = _titleView();
            if (titleView != null)
            {
                result = titleView._hitTest(point, currentZLevel, prediction);
                if (result != null)
                    return result;
            }

            return base._hitTest(point, currentZLevel, prediction);
        }

        /// <summary>
        /// Create a merged dimension for a collection of series views.
        /// </summary>
        protected IMergedDimension _createMergedDimension()
        {
            return new _MergedDimension(_getDefinition()._option.plugins, _getDefinition()._pluginCollection);
        }

        /// <summary>
        /// Get the tick width below the axis, related to the axis rendering
        /// </summary>
        protected double _getTickHeightBelowAxis(TickMark tick, double ticksize)
        {
            double ret = 0D;
            // Starts at _minorTickScaleWidth (1), so any tick mark other than Outside, Inside or
            // Cross keeps the Outside length coefficient.
            double lengthCoef = this._minorTickScaleWidth;
            switch (tick)
            {
                case TickMark.Outside:
                    lengthCoef = 1D;
                    break;
                case TickMark.Inside:
                    lengthCoef = -1D;
                    break;
                case TickMark.Cross:
                    lengthCoef = 0D;
                    break;
            }
            if (tick != TickMark.None)
                ret += 0.5 * (1 + lengthCoef) * ticksize;
            return ret;
        }

        /// <summary>
        /// Get the angle to be rendered. This is different from _autoAngle.
        /// </summary>
        public double? _getCorrectAngle()
        {
            // An angle from d() takes precedence over the measured auto angle. Without either, the
            // angle is 0, so this never returns null.
            var angle = this.d();
            if (angle != null)
                return angle;
            if (_autoAngle == null)
                return 0;
            return _autoAngle;
        }

        private IAxisScaleBuilder _getAxisScaleBuilder(ValueScaleType scaleType)
        {
            switch (scaleType)
            {
                case ValueScaleType.Linear:
                    return _LinearAxisScaleBuilder.defaultLinearAxisScaleBuilder;
                case ValueScaleType.Logarithmic:
                    return _LogAxisScaleBuilder.defaultLogAxisScaleBuilder;
                case ValueScaleType.Date:
                    return _TimeAxisScaleBuilder.defaultTimeAxisScaleBuilder;
                case ValueScaleType.Ordinal:
                    return _OrdinalAxisScaleBuilder.defaultOrdinalAxisScaleBuilder;
            }
            // Any unlisted scale type gives no builder, and callers receive null.
            return null;
        }

        /// <inheritdoc />
        public double? _getAcutalOrigin()
        {
            // An origin override, when set, replaces the computed origin. A null override falls
            // back to _origin().
            return this._originOverride ?? _origin();
        }

        /// <summary>Gets the identifier of the axis view.</summary>
        public string _id()
        {
            // Built once and cached, so the identity stays stable for the view's lifetime. It is
            // the owner coordinate system's id followed by the identity content; subclasses that
            // override _createIdentityContent change the suffix only.
            return _axisId ?? (_axisId = _getCoordinateSystemView()._id() + _createIdentityContent());
        }

        /// <summary>Show create the content of identity based on</summary>
        protected virtual string _createIdentityContent()
        {
            return _Util.HashCode("axis");
        }

        /// <inheritdoc />
        public List<IShape> shapes => new List<IShape> { _shape() };

        /// <inheritdoc />
        public ITickValueModel _buildTickValue(double tick)
        {
            // The label text is built from the item value at this tick and the axis dimensions,
            // with no extra context passed.
            var itemValue = _itemValue(tick);
            var axisLabel = _AxisLabelBuilder.defaultAxisLabelBuilder().buildLabel(itemValue, this, _getDimensions(), null);
            // The tick label view carries the label, the raw tick position and its item value.
            return _createAxisTickLabelView(axisLabel, tick, itemValue);
        }

        /// <summary>
        /// Apply conditional format on the view.
        /// </summary>
        public void applyConditionalFormat()
        {
            new _AxisConditionalFormattingRuleRunner()._apply(this);
        }

        /// <inheritdoc />
        public ElementType type => ElementType.Axis;

        /// <inheritdoc />
        public IViewModel parent
        {
            get
            {
                // The parent model is the layout view of the owning coordinate system, not the
                // coordinate system itself.
                return _getCoordinateSystemView()._getLayoutView();
            }
        }
    }
}

/*
 * Base view for one series in a Cartesian plot: it creates its point views during construction,
 * lays out only the point views left after filtering and viewport scaling, and draws an optional
 * background shape. Styles are layered in a fixed order: defaults, color, configuration, series,
 * internal, then selection and hover. A hashed identity string is computed once and cached.
 * Connection logic decides whether a line may join two point views by checking every point between
 * them, wrapping past the end, under the plot's null and NaN display settings.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _BaseCartesianSeriesView<TOwnerView, TPointView> : _BaseSeriesView<TOwnerView, TPointView, ICartesianSeriesDataModel>,
        ICartesianSeriesView
         where TOwnerView : ICartesianGroupView
         where TPointView : ICartesianPointView
    {
        #region Fields

        /// <summary>
        /// Stays null until the first call to _createIdentityContent; afterwards the cached hash is
        /// returned unchanged, so later changes to the data model's definitions do not alter the
        /// identity.
        /// </summary>
        string _identityContent = null;
        /// <summary>
        /// Assigned from outside through _setBackgroundShape; while it is null, _renderBackground
        /// draws nothing.
        /// </summary>
        IShape _backgroundShape;

        #endregion

        #region Constructors

        public _BaseCartesianSeriesView(TOwnerView ownerView, ICartesianSeriesDataModel data) :
            base(ownerView, data)
        {
            // Point views are created during construction, so they exist before any layout or
            // style call reaches this view.
            _createCartesianPointViews();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Factory hook through which each subclass supplies its concrete point view type for one
        /// data point of the series.
        /// </summary>
        protected abstract TPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data);

        protected ICartesianPlotView _getCartesianPlotView()
        {
            return _getCartesianGroupView()._getCartesianPlotView();
        }

        protected AxisMode _getAxisMode()
        {
            return _ownerView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
        }

        protected bool _swapAxes()
        {
            return _ownerView._getCartesianPlotView()._swapAxes();
        }

        public string _getIdentityContent()
        {
            return _createIdentityContent();
        }

        public int _index()
        {
            return _getCartesianSeriesDataModel()._index();
        }

        /// <summary>
        /// Concatenates mirror key, detail, x field names, value identifier and aggregate, then
        /// hashes the result. For example, a detail "A", category fields "Year" and "Month" and
        /// identifier "Sales" give "AYear&gt;MonthSales" plus any aggregate text before hashing.
        /// </summary>
        protected override string _createIdentityContent()
        {
            if (_identityContent != null)
                return _identityContent;

            ICartesianSeriesDataModel data = _getCartesianSeriesDataModel();
            var content = "";

            // The mirror dimension key is added only when the owning group's data model is a
            // mirror group; for other groups this part contributes nothing.
            if (_getCartesianGroupView() != null)
            {
                var mirrorGroupDataModel = _getCartesianGroupView()._getCartesianGroupDataModel();
                if (mirrorGroupDataModel is ICartesianMirrorGroupDataModel)
                {
                    var mirrorGroup = mirrorGroupDataModel as ICartesianMirrorGroupDataModel;
                    content += mirrorGroup._mirrorDimension()._key();
                }
            }

            content += data._detail();

            var xDimension = data._group()._x();
            // X field names contribute only when the x dimension is bound to a data field.
            // Category encodings join their hierarchical grouping field names with ">", while
            // x-field encodings add a single field name.
            if (xDimension is IDataFieldDimension)
            {
                var xValueDef = data._group()._xValueDefinition();
                if (xValueDef is ICartesianCategoryEncodingDefinition)
                {
                    var categoryDef = xValueDef as ICartesianCategoryEncodingDefinition;
                    content += categoryDef._hierarchicalGroupingDefinitions.map(a => a._dataFieldDefinition._dataField._name).join(">");
                }
                else if (xValueDef is IXFieldEncodingDefinition)
                {
                    var xFieldDef = xValueDef as IXFieldEncodingDefinition;
                    content += xFieldDef._getXDataFieldDefinition()._dataField._name;
                }
            }

            var valueDef = data._valueDefinition();
            content += valueDef._getIdentifier();

            // For aggregate encodings the aggregate text is appended only when an aggregate is
            // set; the xy branch appends its aggregate without a HasValue check.
            if (valueDef is IAggregateValueEncodingDefinition)
            {
                var aggregate = (valueDef as IAggregateValueEncodingDefinition)._getAggregate();
                if (aggregate.HasValue)
                {
                    content += aggregate.Value.toAggregateString();
                }
            }
            else if (valueDef is IXyValueEncodingDefinition)
            {
                var xyValueDef = valueDef as IXyValueEncodingDefinition;
                content += xyValueDef._getAggregate().toAggregateString();
            }

            // content starts as "" and is only appended to, so the hash always gets a string; the
            // result becomes the cached identity.
            _identityContent = _Util.HashCode(content ?? "");
            return _identityContent;
        }

        #endregion

        #region Properties

        #region Override Methods

        public override IPlotView _getPlotView()
        {
            return _ownerView._getCartesianPlotView();
        }

        #endregion

        #region ICartesianSeriesModel Members

        public IAxisModel axisX
        {
            get { return _ownerView._xAxisView(); }
        }

        public IAxisModel axisY
        {
            get { return _ownerView._yAxisView(); }
        }

        public string valueDefinition
        {
            get { return _getCartesianSeriesDataModel()._valueDefinition()._getIdentifier(); }
        }

        public DataValueType detail
        {
            get
            {
                // Returns the key of the series' detail value, or null when the series has no
                // detail value.
                var detailValue = _getCartesianSeriesDataModel()._detailValue();
                if (detailValue != null)
                    return detailValue._key();
                return null;
            }
        }

        public IShape _getBackgroundShape()
        {
            return this._backgroundShape;
        }

        public void _setBackgroundShape(IShape value)
        {
            this._backgroundShape = value;
        }

        /// <summary>
        /// The style model is seeded from the series style. Its propertyChanged handler copies the
        /// changed property's new value onto every point view's style, ignoring a null property
        /// name and skipping point views whose style is null.
        /// </summary>
        protected override _DataPointStyleOptionModel _createStyleModel()
        {
            var model = new _DataPointStyleOptionModel(_getCartesianSeriesDataModel()._seriesStyle());

            model.propertyChanged = (sender, propertyName) =>
            {
                if (propertyName == null)
                    return;
                foreach (ICartesianPointView view in _pointViews)
                {
                    var style = view.style;
                    if (style != null)
                    {
                        _NativeExtension.setPropertyValue(style, propertyName, _NativeExtension.getPropertyValue(model, propertyName));
                    }
                }
            };

            return model;
        }

        #endregion

        #region ICartesianSeriesView Members

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // A clone of the rectangle is stored as the series rectangle, while the original
            // rectangle is passed on to each point view's layout.
            _updateRectangle(rectangle.clone());
            _layoutPointViews(render, rectangle, context);
        }

        protected void _layoutPointViews(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Only viewport point views are laid out; filtered point views and those marked
            // FilterOut by data scaling are skipped.
            foreach (ICartesianPointView pointView in _viewportPointViews())
            {
                pointView._layout(render, rectangle, context);
            }
        }

        public void _renderBackground(IRender render, IRenderContext context)
        {
            var fillStyle = _getStyleBackgroundColor();
            IShape shape = _getBackgroundShape();
            // Both a background shape and a resolved background color are required. The drawing
            // sits between beginTransform and restoreTransform so the applied fill does not carry
            // over into later drawing.
            if (shape != null && fillStyle != null)
            {
                render.beginTransform();
                _OptionUtility._applyFillOption(render, fillStyle);
                if (shape is _RectangleShape)
                {
                    // The rectangle shape is held by center and size, so the top-left corner is
                    // center minus half the size: center (50,30) and size 20x10 give drawRect(40,
                    // 25, 20, 10).
                    render.drawRect((shape as _RectangleShape).center.x - (shape as _RectangleShape).size.width / 2d, (shape as _RectangleShape).center.y - (shape as _RectangleShape).size.height / 2d, (shape as _RectangleShape).size.width, (shape as _RectangleShape).size.height, null, null);
                }
                else if (shape is _DonutShape)
                {
                    render.drawDonut((shape as _DonutShape).center.x, (shape as _DonutShape).center.y, (shape as _DonutShape).radius, (shape as _DonutShape).innerRadius, (shape as _DonutShape).startAngle, (shape as _DonutShape).sweepAngle, null, null);
                }
                render.restoreTransform();
            }
        }

        protected IStyle _defaultStyle()
        {
            return _ViewUtility._defaultStyle();
        }

        protected virtual void _applyColor(IStyle style)
        {
        }

        /// <summary>
        /// Each later option overrides the earlier ones: global configuration style, then plot
        /// configuration, then series style, then the internal style.
        /// </summary>
        protected virtual void _applyDataPointStyle(IStyle style, IRenderContext context)
        {
            _OptionUtility._applyStyleOption(style, _getDefinition()._dvConfigOption.style);
            _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._plotConfigOption.style);
            _OptionUtility._applyDataPointStyleOption(style, _getCartesianSeriesDataModel()._seriesStyle());
            _OptionUtility._applyDataPointStyleOption(style, _internalStyle());
        }

        /// <summary>
        /// Selection styles apply only when something in the plot area is selected. Selected series
        /// get the selected layers plus any API-supplied selected style last; all other series get
        /// the unselected layers. Hover is applied afterwards, so it overrides both.
        /// </summary>
        protected void _applyDataPointStyleContext(IStyle style, IRenderContext context)
        {
            if (context.hasSelectionInPlotArea)
            {
                if (_isSelected())
                {
                    _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._dvConfigOption.selectedStyle);
                    _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._plotConfigOption.selectedStyle);
                    _OptionUtility._applyDataPointStyleOption(style, _internalSelectedStyle());
                    if (context.apiSelectedStyle != null)
                    {
                        _OptionUtility._applyDataPointStyleOption(style, context.apiSelectedStyle);
                    }
                }
                else
                {
                    _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._dvConfigOption.unselectedStyle);
                    _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._plotConfigOption.unselectedStyle);
                    _OptionUtility._applyDataPointStyleOption(style, _internalUnselectedStyle());
                }
            }
            if (_isHover())
            {
                _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._plotConfigOption.hoverStyle);
            }
        }

        /// <summary>
        /// The order sets precedence: defaults first, then subclass color, then configured data
        /// point styles, then selection and hover, each able to override the one before.
        /// </summary>
        protected void _applyStyle(IStyle style, IRenderContext context)
        {
            _StyleUtility._applyStyle(style, _defaultStyle());
            _applyColor(style);
            _applyDataPointStyle(style, context);
            _applyDataPointStyleContext(style, context);
        }

        /// <summary>
        /// Background color precedence is internal style, then series style, then plot
        /// configuration style; the global configuration style is not consulted here. Returns null
        /// when none of them sets a color.
        /// </summary>
        public override IColorOption _getStyleBackgroundColor()
        {
            var internalOption = _internalStyle();
            if (internalOption != null && internalOption.backgroundColor != null)
            {
                return internalOption.backgroundColor;
            }

            var seriesOption = _getCartesianSeriesDataModel()._seriesStyle();
            if (seriesOption != null && seriesOption.backgroundColor != null)
            {
                return seriesOption.backgroundColor;
            }

            var definitionOption = _getDefinition()._plotConfigOption.style;
            if (definitionOption != null && definitionOption.backgroundColor != null)
            {
                return definitionOption.backgroundColor;
            }

            return null;
        }

        public ICartesianSeriesDataModel _getCartesianSeriesDataModel()
        {
            return _dataModel;
        }

        public ICartesianGroupView _getCartesianGroupView()
        {
            return _ownerView;
        }

        public List<ICartesianPointView> _getCartesianPointViews()
        {
            return _pointViews.asArray();
        }

        public List<ICartesianPointView> _filterPointViews()
        {
            // Keeps only point views that are not filtered out.
            return _getCartesianPointViews().filter(a => !a._isFiltered());
        }

        /// <summary>
        /// Further drops point views that data scaling has marked FilterOut from the visible range.
        /// </summary>
        public List<ICartesianPointView> _viewportPointViews()
        {
            // filter viewport point-views firstly to avoid useless computation
            return _filterPointViews().filter(a => a._dataScaleFilteredType != _DataScaleFilteredType.FilterOut);
        }

        /// <summary>
        /// With more than two viewport point views, reports whether the last one connects back to
        /// the first. With two or fewer it returns true without any check.
        /// </summary>
        public bool _canAppendPointView()
        {
            var pointViews = _viewportPointViews();
            if (pointViews.Count > 2)
            {
                var left = pointViews[0];
                var right = pointViews[pointViews.Count - 1];
                return _getConnectedStatus(right, left);
            }
            return true;
        }

        /// <summary>
        /// The indices returned by _index() are used directly as positions in _pointViews, so they
        /// must match that list's order. A negative index or an Empty endpoint gives false. Direct
        /// neighbours, or the pair last-to-first, give true without checking anything in between.
        /// </summary>
        public bool _getConnectedStatus(ICartesianPointView pointView, ICartesianPointView nextPointView)
        {
            var pointViews = _pointViews;

            ShowNulls showNulls, showNaNs;
            {
                var option = _ownerView._getCartesianPlotView();
                showNulls = option._showNulls();
                showNaNs = option._showNaNs();
            }
            var startIndex = pointView._index();
            var endIndex = nextPointView._index();
            if (startIndex < 0 || endIndex < 0)
                return false;
            if (pointViews[startIndex]._dataScaleFilteredType == _DataScaleFilteredType.Empty
                || pointViews[endIndex]._dataScaleFilteredType == _DataScaleFilteredType.Empty)
                return false;
            if (startIndex + 1 == endIndex)
                return true;
            if (startIndex == pointViews.Count - 1 && endIndex == 0)
                return true;

            List<int> indices = new List<int>();
            // When start is past end the range wraps: with 6 point views, start 4 and end 1
            // collect indices 5 and 0. Otherwise only the indices strictly between are collected:
            // start 1 and end 4 give 2 and 3.
            if (startIndex > endIndex)
            {
                for (var i = startIndex + 1; i < pointViews.Count; i++)
                    indices.push(i);
                for (var i = 0; i < endIndex; i++)
                    indices.push(i);
            }
            else
            {
                for (var i = startIndex + 1; i < endIndex; i++)
                    indices.push(i);
            }

            // Any point between the two that is Empty breaks the connection. A null value breaks
            // it only when nulls are shown as gaps, and a NaN only when NaNs are shown as gaps. A
            // point without a display value is skipped.
            foreach (int index in indices)
            {
                var view = pointViews[index];
                if (view._dataScaleFilteredType == _DataScaleFilteredType.Empty)
                    return false;
                var value = view._getDisplayValue();
                if (value == null)
                    continue;
                if (!value.value.HasValue && showNulls == ShowNulls.Gaps)
                    return false;
                if (Functions.isNaN(value.value) && showNaNs == ShowNulls.Gaps)
                    return false;
                // Range point views also hold a previous value, which must pass the same null and
                // NaN gap checks.
                if (!view._isRangePointView())
                    continue;
                if (!value.previous.HasValue && showNulls == ShowNulls.Gaps)
                    return false;
                if (Functions.isNaN(value.previous) && showNaNs == ShowNulls.Gaps)
                    return false;
            }
            return true;
        }

        #endregion

        #region ISeriesModel Members
        public override ISeriesStyleOption _getSeriesStyle()
        {
            return _dataModel._seriesStyle();
        }

        public override IDetailValue _getDetailValue()
        {
            return _dataModel._detailValue();
        }

        #endregion

        #region ISeriesView Members

        /// <summary>
        /// A filtered series is hidden, whatever the base class's visibility result would be.
        /// </summary>
        public override bool _isVisible()
        {
            if (_isFiltered())
                return false;
            return base._isVisible();
        }
        #endregion

        #region ICartesianSeriesModel Members

        /// <summary>
        /// Stops at the first selected point view; an empty series returns false.
        /// </summary>
        public bool _hasSelectedPointView()
        {
            foreach (TPointView pointView in _pointViews)
            {
                if (pointView._isSelected())
                    return true;
            }
            return false;
        }
        #endregion

        #region IQueryInterface Members
        /// <summary>
        /// Answers the "ICartesianSeriesModel" query with this view and passes every other name to
        /// the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "ICartesianSeriesModel")
                return this;
            else
                return base.queryInterface(name);
        }
        #endregion

        #endregion
    }
}

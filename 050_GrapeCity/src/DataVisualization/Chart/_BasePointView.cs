/*
 * Provides the shared behaviour of a chart data-point view: it holds the point's data model, its
 * computed coordinates and bounds, its selection, hover and legend-filter flags, and its lazily
 * built style option models. Rendering style is layered from the point style builder: base, then
 * selected or unselected, then hover. The single-value option getters fall back from the point's
 * own changed style model to definition-level options. Layout runs the content layout and then an
 * optional point layout list child, which is also what gets rendered as the child. Bounds updates
 * invalidate cached adorner corners, and the ID, tooltip info, model proxy and data label content
 * are each built on first request and then reused.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Subclasses supply the shape, parent, text and tooltip options and the owning plot view. They
    /// may also override content layout, the points rectangle, data label content, tooltip HTML,
    /// identity content and the containment test.
    /// </summary>
    public abstract class _BasePointView<TOwnerView> : _BaseView<TOwnerView>, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, IPointModel, IShapeModel, IShowTooltipModel, IQueryShowTooltipModel where TOwnerView : IView
    {
        /// <summary>
        /// Cached adorner corners; null means they must be rebuilt on the next _getAdornerLocations
        /// call. _afterShapeChanged resets it to null.
        /// </summary>
        private List<IPoint> _adornerLocations;
        private readonly IPointDataModel _dataModel;
        private readonly _PointLayoutListView _pointLayoutListViewCore;
        /// <summary>
        /// Built once by _id() from the plot view's ID, or copied from another point by cloneId.
        /// </summary>
        private string _idCore;
        /// <summary>
        /// Starts as the Rect.ReadOnlyRect sentinel for "no bounds yet". _boundRectangle and
        /// _createAdornerLocations treat that sentinel the same as null.
        /// </summary>
        private IRectangle _rectBounds;
        private bool _selected;
        private bool _hover;
        private IDataLabelView _dataLabelViewCore;
        /// <summary>
        /// The style getters create these three models lazily. The _internal* accessors expose them
        /// only after _isChanged reports true.
        /// </summary>
        private _DataPointStyleOptionModel _styleModel;
        private _DataPointSelectionStyleOptionModel _selectedStyleModel;
        private _DataPointSelectionStyleOptionModel _unselectedStyleModel;
        /// <summary>
        /// Cached result of _createDataLabelContent. While that method returns null, the field
        /// stays null and the factory is called again on every _dataLabel() request.
        /// </summary>
        private IDataLabelContent _dataLabelContent;
        private IModelProxy _modelProxyCore;
        private ITooltipInfo _tooltipInfo;
        /// <summary>
        /// Backing value for _legendFiltered. _isFiltered consults it only when the data model is
        /// not itself filtered.
        /// </summary>
        private bool _legendFilteredCore;

        protected IPointStyleBuilder _pointStyleBuilder;
        /// <summary>
        /// The base _layoutContent sets both lists to null. After a layout they hold whatever an
        /// override assigns, or null.
        /// </summary>
        protected List<double> _xs;
        protected List<double> _ys;
        protected IShape ___backgroundShape;
        protected Options.IPlotConfigTooltipOption ___tooltipOption;

        public abstract IShape _shape();

        public abstract IViewModel parent { get; }

        public abstract Options.IDataLabelOption text { get; }

        public abstract Options.IPlotConfigTooltipOption tooltip { get; }

        public abstract IPlotView _getPlotView();

        /// <summary>
        /// The last step calls _createPointLayoutListView, which reaches the abstract _getPlotView
        /// through _getDefinition. That override therefore runs before any subclass constructor
        /// body, so it must not rely on fields that the body sets.
        /// </summary>
        public _BasePointView(TOwnerView plotView, IPointDataModel data, IPointStyleBuilder pointStyleBuilder) : base(plotView)
        {
            _animationVisible = true;
            _rectBounds = Rect.ReadOnlyRect;
            _scale = 1;
            _externalStyle = null;
            _floated = false;
            _xs = new List<double>();
            _ys = new List<double>();
            _dataModel = data;
            // A null builder is replaced by a default _PointStyleBuilder, so _calculateStyle and
            // _getPointColor never see a null builder.
            _pointStyleBuilder = pointStyleBuilder ?? new _PointStyleBuilder<IPointView>(false, null);
            _legendColor = null;
            shape = null;
            size = null;
            backgroundColor = null;
            lightness = null;
            _legendFilteredCore = false;
            _pointLayoutListViewCore = _createPointLayoutListView();
        }

        public IStyle _externalStyle { get; set; }

        public double _scale { get; set; }

        public virtual List<double> _getXs()
        {
            return _xs;
        }

        public void _setXs(List<double> xs)
        {
            _xs = xs;
        }

        public virtual List<double> _getYs()
        {
            return _ys;
        }

        public void _setYs(List<double> ys)
        {
            _ys = ys;
        }

        public virtual IRectangle _rectangle()
        {
            return _rectBounds;
        }

        /// <summary>
        /// Changing the bounds clears the cached adorner corners, so the next _getAdornerLocations
        /// call rebuilds them from the new rectangle.
        /// </summary>
        public void _updateRectangle(IRectangle value)
        {
            _rectBounds = value;
            _afterShapeChanged();
        }

        public bool _floated { get; set; }

        /// <summary>
        /// The setter runs _onFilteredChanged only on an actual change. Assigning true twice
        /// notifies once.
        /// </summary>
        public bool _legendFiltered
        {
            get
            {
                return _legendFilteredCore;
            }
            set
            {
                if (_legendFilteredCore != value)
                {
                    _legendFilteredCore = value;
                    _onFilteredChanged(value);
                }
            }
        }

        /// <summary>
        /// Hook for subclasses; it runs after the new filter value is stored.
        /// </summary>
        protected virtual void _onFilteredChanged(bool filtered)
        {
        }

        protected void _onHoverChanged()
        {
        }

        protected void _onSelectedChanged()
        {
        }

        public virtual IShape _backgroundShape() { return ___backgroundShape; }

        protected void _afterShapeChanged()
        {
            _adornerLocations = null;
        }

        protected IPlotDefinition _getDefinition()
        {
            return _getPlotView()._getDefinition();
        }

        protected IPointDataModel _data()
        {
            return _dataModel;
        }

        /// <summary>
        /// The model and point interfaces resolve to this view. ITooltipInfo yields null when there
        /// is no data model; otherwise a single _DataPointTooltipInfo is created and reused. The
        /// model proxy is created on its first query, so _modelProxy() returns null until something
        /// has asked for IModelProxy. Any other name goes to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case nameof(IModel):
                case nameof(IViewModel):
                case nameof(IPointModel):
                case nameof(IShapeModel):
                case nameof(IShowTooltipModel):
                case nameof(IQueryShowTooltipModel):
                case nameof(IPointView):
                    return this;
                case nameof(ITooltipInfo):
                    if (_dataModel == null)
                        return null;
                    if (_tooltipInfo == null)
                        _tooltipInfo = new _DataPointTooltipInfo(this);
                    return _tooltipInfo;
                case nameof(IModelProxy):
                    if (_modelProxyCore == null)
                        _modelProxyCore = new ModelProxy(this);
                    return _modelProxyCore;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// _pointsRect is read only after _layoutContent has run, so an override may derive it from
        /// that layout. When the rectangle is null or there is no layout list, the child layout is
        /// skipped.
        /// </summary>
        public virtual void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _layoutContent(render, rectangle, context);
            var pointsRect = _pointsRect();
            if (_pointLayoutListViewCore != null && pointsRect != null)
                _pointLayoutListViewCore._layout(render, pointsRect, context);
        }

        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _xs = null;
            _ys = null;
        }

        protected virtual IRectangle _pointsRect()
        {
            return null;
        }

        /// <summary>
        /// Only the point layout list is rendered as a child. Without one, nothing is drawn here.
        /// </summary>
        protected override void _renderChildren(IRender render, IRenderContext context)
        {
            if (_pointLayoutListViewCore != null)
                _pointLayoutListViewCore._render(render, context);
        }

        /// <summary>
        /// A point answers only at its own z-level; at any other level the result is null without
        /// consulting the base. When the bounds are missing or do not contain the point, the base
        /// hit test decides. Otherwise a DataPoint hit is built. If a prediction is given, its
        /// predicate alone chooses between that hit and null, with no fallback to the base.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (_zLevel != currentZLevel)
                return null;
            var boundRect = _boundRectangle();
            if (boundRect == null || !boundRect.contains(point))
                return base._hitTest(point, currentZLevel, prediction);
            var hit = new HitTestResult(point, this, this, ElementType.DataPoint, null);
            if (prediction != null)
            {
                if (prediction.predicate(hit))
                    return hit;
                return null;
            }
            return hit;
        }

        public IColor _legendColor { get; set; }

        public virtual IDataLabelView _createDataLabelView(Options.IPlotConfigTextOption option)
        {
            return null;
        }

        /// <summary>
        /// The content is built on first request and kept for reuse.
        /// </summary>
        public IDataLabelContent _dataLabel()
        {
            if (_dataLabelContent == null)
            {
                _dataLabelContent = _createDataLabelContent();
            }

            return _dataLabelContent;
        }

        protected virtual IDataLabelContent _createDataLabelContent()
        {
            return null;
        }

        /// <summary>
        /// Returns the data label option's template when both the option and its template are set;
        /// otherwise null.
        /// </summary>
        protected virtual string _customDataLabelTemplate()
        {
            var text = this.text;

            if (text != null && text.template != null)
                return text.template;

            return null;
        }

        /// <summary>
        /// Builds one template section per distinct aggregate field name; non-aggregate encodings
        /// are skipped. For example, encodings on Sales, Profit and Sales again give two sections
        /// joined with "; ". The tooltip version below differs by passing true as the last argument
        /// and joining with a newline.
        /// </summary>
        protected virtual string _defaultDataLabelTemplate(List<IContentEncodingDefinition> contentEncodingDefinitions)
        {
            var formats = new List<string>();
            var names = new List<string>();
            foreach (var enc in contentEncodingDefinitions)
            {
                if (!(enc is IAggregateContentEncodingDefinition))
                {
                    continue;
                }

                var aggregateEncoding = enc as IAggregateContentEncodingDefinition;
                var name = aggregateEncoding._dataFieldDefinition._dataField._name;
                if (names.some(existing => existing == name))
                {
                    continue;
                }
                var format = aggregateEncoding._dataFieldDefinition._format;
                formats.push(_EscapedCharacterStringUtility.getTemplateValueSection(name, format, false));
                names.push(name);
            }

            return formats.join("; ");
        }

        /// <summary>
        /// Acts as both getter and setter. A non-null argument replaces the stored view, while null
        /// only reads, so this method cannot clear the stored view.
        /// </summary>
        public IDataLabelView _dataLabelView(IDataLabelView instance = null)
        {
            if (instance != null)
                this._dataLabelViewCore = instance;

            return this._dataLabelViewCore;
        }

        /// <summary>
        /// Returns the style model only once it exists and reports a change. Otherwise null, so the
        /// option getters fall back to definition-level options.
        /// </summary>
        public Options.IDataPointStyleOption _internalStyle()
        {
            if (this._styleModel != null && this._styleModel._isChanged())
            {
                return this._styleModel;
            }
            return null;
        }

        public Options.IDataPointStyleOption _internalSelectedStyle()
        {
            if (this._selectedStyleModel != null && this._selectedStyleModel._isChanged())
            {
                return _selectedStyleModel;
            }
            return null;
        }

        public Options.IDataPointStyleOption _internalUnselectedStyle()
        {
            if (this._unselectedStyleModel != null && this._unselectedStyleModel._isChanged())
            {
                return _unselectedStyleModel;
            }
            return null;
        }

        protected virtual void _applyDataPointExternalStyle(IStyle style)
        {
            _StyleUtility._applyAllStyle(style, _externalStyle);
        }

        /// <summary>
        /// Styles are applied onto an empty style in a fixed order: base, selected or unselected,
        /// then hover. A later layer overrides values set by an earlier one. Selection layers apply
        /// only when the plot area has a selection. A point that is selected, or that the context
        /// marks as selected, gets the selected style; every other point gets the unselected style.
        /// A selected, hovered point therefore ends as base, then selected, then hover.
        /// </summary>
        public virtual IStyle _calculateStyle(IRenderContext context)
        {
            IStyle pointStyle = _pointStyleBuilder._buildPointStyle(this);
            IStyle pointSelectedStyle = null;
            IStyle pointUnselectedStyle = null;
            IStyle pointHoverStyle = null;

            if (context.hasSelectionInPlotArea)
            {
                if (_isSelected() || context.selected)
                {
                    pointSelectedStyle = _pointStyleBuilder._buildSelectedPointStyle(this, context.apiSelectedStyle);
                }
                else
                {
                    pointUnselectedStyle = _pointStyleBuilder._buildUnselectedPointStyle(this);
                }
            }

            if (_isHover())
            {
                pointHoverStyle = _pointStyleBuilder._buildHoverPointStyle(this);
            }

            var result = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            _StyleUtility._applyAllStyle(result, pointStyle);
            _StyleUtility._applyAllStyle(result, pointSelectedStyle);
            _StyleUtility._applyAllStyle(result, pointUnselectedStyle);
            _StyleUtility._applyAllStyle(result, pointHoverStyle);
            return result;
        }

        /// <summary>
        /// Returns null when the subclass produces no HTML or an empty string.
        /// queryRelatedTooltipViewModel then treats the point as having no tooltip.
        /// </summary>
        public virtual ITooltipContent _tooltipContent()
        {
            var htmlContent = _createTooltipHtmlContent(tooltip);

            var style = _tooltipStyle();
            if (htmlContent != null && htmlContent.Length > 0)
            {
                return new _TextTooltipContent(htmlContent, style);
            }
            return null;
        }

        public virtual string _createTooltipHtmlContent(Options.IPlotConfigTooltipOption option)
        {
            return null;
        }

        /// <summary>
        /// A custom template counts only when the option's scope is exactly "DataPoint" and its
        /// template is non-empty.
        /// </summary>
        protected string _customTooltipTemplate(Options.IPlotConfigTooltipOption tooltipOption)
        {
            if (tooltipOption != null && tooltipOption.scope == "DataPoint")
            {
                if (tooltipOption.template != null && tooltipOption.template.Length > 0)
                {
                    return tooltipOption.template;
                }
            }

            return null;
        }

        protected virtual string _defaultTooltipTemplate(List<IContentEncodingDefinition> contentEncodingDefinitions)
        {
            var formats = new List<string>();
            var names = new List<string>();
            foreach (var enc in contentEncodingDefinitions)
            {
                if (!(enc is IAggregateContentEncodingDefinition))
                {
                    continue;
                }

                var aggregateEncoding = enc as IAggregateContentEncodingDefinition;
                var name = aggregateEncoding._dataFieldDefinition._dataField._name;
                if (names.some(existing => existing == name))
                {
                    continue;
                }
                var format = aggregateEncoding._dataFieldDefinition._format;
                formats.push(_EscapedCharacterStringUtility.getTemplateValueSection(name, format, true));
                names.push(name);
            }

            return formats.join("\n");
        }

        /// <summary>
        /// Starts from a clone of the default text style so the shared default is not modified. The
        /// dv config's fill, line and text style go on first, then the tooltip's fill and line,
        /// then the plot config text style, and last the tooltip text style, so the tooltip's own
        /// text settings win.
        /// </summary>
        protected IStyle _tooltipStyle()
        {
            var style = _StyleCloneMaker._styleCloneMaker._cloneOf(_ViewUtility._defaultTextStyle());
            var pointlabel = _getDefinition()._dvConfigOption;

            _OptionUtility._applyFillOption(style, pointlabel.style.backgroundColor);
            _OptionUtility._applyLineStyleFromStyleOption(style, pointlabel.style);
            _OptionUtility._applyTextStyleOption(style, pointlabel.textStyle);

            _OptionUtility._applyFillOption(style, this.tooltip.style.backgroundColor);
            _OptionUtility._applyLineStyleFromStyleOption(style, this.tooltip.style);

            _OptionUtility._applyTextStyleOption(style, _getDefinition()._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this.tooltip.textStyle);

            return style;
        }

        /// <summary>
        /// Returns the bounds' corners in the order top-left, top-right, bottom-right, bottom-left.
        /// Missing or sentinel bounds give an empty list; that list is still cached as non-null, so
        /// it is not rebuilt until the bounds change. Non-positive width or height is raised to 2
        /// on a clone, leaving the stored rectangle untouched.
        /// </summary>
        protected virtual List<IPoint> _createAdornerLocations()
        {
            var points = new List<IPoint>();
            var r = this._rectangle();
            if (r == null || r == Rect.ReadOnlyRect)
                return points;

            r = r.clone();
            if (r.width <= 0)
            {
                r.width = 2;
            }
            if (r.height <= 0)
            {
                r.height = 2;
            }

            points.push(new Point(r.left, r.top));
            points.push(new Point(r.right, r.top));
            points.push(new Point(r.right, r.bottom));
            points.push(new Point(r.left, r.bottom));

            return points;
        }

        /// <summary>
        /// Computed once and reused until _afterShapeChanged clears the cache.
        /// </summary>
        public virtual List<IPoint> _getAdornerLocations()
        {
            if (_adornerLocations == null)
            {
                _adornerLocations = _createAdornerLocations();
            }
            return _adornerLocations;
        }

        /// <summary>
        /// Lookup order: the point's own changed style, then the plot config style. Returns null
        /// when neither sets a background color.
        /// </summary>
        public virtual Options.IColorOption _getStyleBackgroundColor()
        {
            var internalStyle = _internalStyle();
            if (internalStyle != null && internalStyle.backgroundColor != null)
                return internalStyle.backgroundColor;

            var dataPointOption = _getDefinition()._plotConfigOption.style;
            if (dataPointOption != null && dataPointOption.backgroundColor != null)
            {
                return dataPointOption.backgroundColor;
            }

            return null;
        }

        /// <summary>
        /// Lookup order: the point's own changed selected style, then the dv config's
        /// selectedStyle, then the plot config's selectedStyle; the first non-null background color
        /// wins.
        /// </summary>
        public Options.IColorOption _getSelectedStyleBackgroundColor()
        {
            var internalSelectedStyle = _internalSelectedStyle();
            if (internalSelectedStyle != null && internalSelectedStyle.backgroundColor != null)
                return internalSelectedStyle.backgroundColor;

            var dataPointOption = _getDefinition()._dvConfigOption.selectedStyle;
            if (dataPointOption != null && dataPointOption.backgroundColor != null)
            {
                return dataPointOption.backgroundColor;
            }

            dataPointOption = _getDefinition()._plotConfigOption.selectedStyle;
            if (dataPointOption != null && dataPointOption.backgroundColor != null)
            {
                return dataPointOption.backgroundColor;
            }

            return null;
        }

        /// <summary>
        /// Same three-step lookup as the selected variant, but over the unselected styles.
        /// </summary>
        public Options.IColorOption _getUnselectedStyleBackgroundColor()
        {
            var internalUnselectedStyle = _internalUnselectedStyle();
            if (internalUnselectedStyle != null && internalUnselectedStyle.backgroundColor != null)
                return internalUnselectedStyle.backgroundColor;

            var dataPointOption = _getDefinition()._dvConfigOption.unselectedStyle;
            if (dataPointOption != null && dataPointOption.backgroundColor != null)
            {
                return dataPointOption.backgroundColor;
            }

            dataPointOption = _getDefinition()._plotConfigOption.unselectedStyle;
            if (dataPointOption != null && dataPointOption.backgroundColor != null)
            {
                return dataPointOption.backgroundColor;
            }

            return null;
        }

        /// <summary>
        /// Same two-step lookup as _getStyleBackgroundColor, applied to stroke width.
        /// </summary>
        public virtual Options.IStrokeWidthOption _getStyleStrokeWidth()
        {
            var internalStyle = _internalStyle();
            if (internalStyle != null && internalStyle.strokeWidth != null)
                return internalStyle.strokeWidth;

            var dataPointOption = _getDefinition()._plotConfigOption.style;
            if (dataPointOption != null && dataPointOption.strokeWidth != null)
            {
                return dataPointOption.strokeWidth;
            }

            return null;
        }

        /// <summary>
        /// Same three-step lookup as _getSelectedStyleBackgroundColor, applied to stroke width.
        /// </summary>
        public Options.IStrokeWidthOption _getSelectedStyleStrokeWidth()
        {
            var internalSelectedStyle = _internalSelectedStyle();
            if (internalSelectedStyle != null && internalSelectedStyle.strokeWidth != null)
                return internalSelectedStyle.strokeWidth;

            var dataPointOption = _getDefinition()._dvConfigOption.selectedStyle;
            if (dataPointOption != null && dataPointOption.strokeWidth != null)
            {
                return dataPointOption.strokeWidth;
            }

            dataPointOption = _getDefinition()._plotConfigOption.selectedStyle;
            if (dataPointOption != null && dataPointOption.strokeWidth != null)
            {
                return dataPointOption.strokeWidth;
            }

            return null;
        }

        /// <summary>
        /// Same three-step lookup as _getUnselectedStyleBackgroundColor, applied to stroke width.
        /// </summary>
        public Options.IStrokeWidthOption _getUnselectedStyleStrokeWidth()
        {
            var internalUnselectedStyle = _internalUnselectedStyle();
            if (internalUnselectedStyle != null && internalUnselectedStyle.strokeWidth != null)
                return internalUnselectedStyle.strokeWidth;

            var dataPointOption = _getDefinition()._dvConfigOption.unselectedStyle;
            if (dataPointOption != null && dataPointOption.strokeWidth != null)
            {
                return dataPointOption.strokeWidth;
            }

            dataPointOption = _getDefinition()._plotConfigOption.unselectedStyle;
            if (dataPointOption != null && dataPointOption.strokeWidth != null)
            {
                return dataPointOption.strokeWidth;
            }

            return null;
        }

        public IColor _getPointColor()
        {
            return _pointStyleBuilder._pointColorBuilder._buildColor(this);
        }

        /// <summary>
        /// Splits on "\n" and replaces each line with the concatenated values of its parsed string
        /// objects. A null input gives an empty list, and "a\nb" gives two entries.
        /// </summary>
        public List<string> _toLines(string str)
        {
            var lines = new List<string>();
            if (str == null)
                return lines;

            lines = str.split("\n");
            for (var index = 0; index < lines.Count; index++)
            {
                var line = "";
                foreach (var obj in StringObject._parse(lines[index]))
                {
                    line += obj.value;
                }
                lines[index] = line;
            }

            return lines;
        }

        /// <summary>
        /// Null or whitespace-only input returns an empty string. Otherwise each "\n"-separated
        /// line becomes one builder line holding that line's parsed objects.
        /// </summary>
        public string _toHtml(string str)
        {
            if (str == null || str.trim().Length <= 0)
                return "";

            var list = str.split("\n");
            var contentHtmlBuilder = new _ContentHtmlBuilder();
            foreach (var line in list)
            {
                contentHtmlBuilder._startLine();
                foreach (var obj in StringObject._parse(line))
                {
                    contentHtmlBuilder._append(obj);
                }
                contentHtmlBuilder._endLine();
            }
            return contentHtmlBuilder._html();
        }

        /// <summary>
        /// In this class contains() always returns true, so any coordinate matches unless a
        /// subclass overrides it. The view is returned only when it actually produces tooltip
        /// content.
        /// </summary>
        public IShowTooltipModel queryRelatedTooltipViewModel(double x, double y)
        {
            if (this.contains(new Point(x, y)))
            {
                if (_tooltipContent() != null)
                    return this;
            }

            return null;
        }

        /// <summary>
        /// Containment test used by queryRelatedTooltipViewModel; subclasses override it to
        /// restrict the area.
        /// </summary>
        public virtual bool contains(IPoint point)
        {
            return true;
        }

        public IPointLayoutListView _pointLayoutListView()
        {
            return _pointLayoutListViewCore;
        }

        /// <summary>
        /// Runs during construction. It returns null when the definition has no
        /// plotAreaDefinitionOfPoint, and layout and render then skip the child.
        /// </summary>
        private _PointLayoutListView _createPointLayoutListView()
        {
            var element = _getDefinition().plotAreaDefinitionOfPoint;
            if (element != null)
            {
                return new _PointLayoutListView(this, element);
            }
            return null;
        }

        public void _updateLegendColor(IColor color)
        {
            _legendColor = color;
        }

        public virtual ElementType type { get { return ElementType.DataPoint; } }

        /// <summary>
        /// The ID is the plot view's ID followed by the identity content. It is computed once and
        /// kept, unless cloneId overwrites it. With the base identity content, every point in the
        /// same plot view gets the same ID.
        /// </summary>
        public string _id()
        {
            if (_idCore == null)
            {
                this._idCore = _getPlotView()._id() + _createIdentityContent();
            }

            return _idCore;
        }

        protected virtual string _createIdentityContent()
        {
            return _Util.HashCode("point");
        }

        public void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            rule._evaluate(this);
        }

        public virtual void _afterApplyConditionFormattingRules()
        {
        }

        /// <summary>
        /// Filtering is checked first, then the base visibility, then the animation flag. Any one
        /// of them can hide the point.
        /// </summary>
        public override bool _isVisible()
        {
            if (_isFiltered())
                return false;
            if (!base._isVisible())
                return false;
            return _animationVisible;
        }

        public bool isVisible()
        {
            return _isVisible();
        }

        /// <summary>
        /// A filtered data model hides the point whatever the legend flag says; otherwise the
        /// legend flag decides.
        /// </summary>
        public virtual bool _isFiltered()
        {
            if (_dataModel != null && _dataModel._filtered)
                return true;
            return _legendFiltered;
        }

        /// <summary>
        /// Counts as empty both with no data model and with zero data slices.
        /// </summary>
        public bool _isEmptyModel()
        {
            if (_dataModel == null)
                return true;
            return _dataModel._dataSlices._length == 0;
        }

        /// <summary>
        /// Aggregates over _dataSlices, which is null when the point has no data model.
        /// </summary>
        public Options.DataValueType _getAggregateValue(IDataField dataField, Aggregate? aggregate, int? limit = null)
        {
            return _DataSlicesAggregate._defaultAggregate._aggregate(_dataSlices, dataField, aggregate, limit);
        }

        public IDataSlices _dataSlices
        {
            get
            {
                if (_dataModel == null)
                    return null;
                return _data()._dataSlices;
            }
        }

        /// <summary>
        /// Returns -1 when there is no data model.
        /// </summary>
        public double _dataIndex
        {
            get
            {
                if (_dataModel == null)
                    return -1;
                return _data()._dataIndex;
            }
        }

        public Options.IDataLabelOption _getTextOption()
        {
            return text;
        }

        public IModelProxy _modelProxy()
        {
            return _modelProxyCore;
        }

        public bool _animationVisible { get; set; }

        /// <summary>
        /// Takes the source's ID, computing it on the source if needed, and replaces any ID already
        /// cached here.
        /// </summary>
        public void cloneId(IPointView source)
        {
            this._idCore = source._id();
        }

        public virtual AttachmentAgentManager _getAttachmentAgentManager()
        {
            return null;
        }

        /// <summary>
        /// Returns a clone so callers can change it freely. Missing or sentinel bounds give null,
        /// which makes _hitTest defer to the base.
        /// </summary>
        public virtual IRectangle _boundRectangle()
        {
            var r = _rectangle();
            return r == null || r == Rect.ReadOnlyRect ? null : r.clone();
        }

        /// <summary>
        /// Reads and writes the same value as _legendColor and _updateLegendColor.
        /// </summary>
        public IColor color
        {
            get
            {
                return _legendColor;
            }
            set
            {
                _legendColor = value;
            }
        }

        public string shape { get; set; }
        public double? size { get; set; }
        public IColor backgroundColor { get; set; }
        public double? lightness { get; set; }

        /// <summary>
        /// Without a data model, reads give null and writes are ignored.
        /// </summary>
        public string additionalKind
        {
            get
            {
                if (_dataModel == null)
                    return null;
                return _dataModel.additionalKind;
            }
            set
            {
                if (_dataModel == null)
                    return;
                _dataModel.additionalKind = value;
            }
        }

        /// <summary>
        /// Uses the point's changed style first, then the plot config style, and falls back to 10
        /// when neither sets a size.
        /// </summary>
        public virtual double _getStyleSymbolSize()
        {
            var internalStyle = _internalStyle();
            if (internalStyle != null && internalStyle.symbolSize.HasValue)
                return (double)internalStyle.symbolSize.Value;

            var plotConfig = _getDefinition()._plotConfigOption.style;
            if (plotConfig != null && plotConfig.symbolSize.HasValue)
                return (double)plotConfig.symbolSize.Value;
            else
                return 10;
        }

        /// <summary>
        /// Null and empty shape names both count as unset. The result is null when no level
        /// provides a shape.
        /// </summary>
        public virtual string _getStyleSymbolShape()
        {
            var internalStyle = _internalStyle();
            if (internalStyle != null && internalStyle.symbolShape != null && internalStyle.symbolShape != "")
                return internalStyle.symbolShape;

            var plotConfig = _getDefinition()._plotConfigOption.style;

            if (plotConfig != null && plotConfig.symbolShape != null && plotConfig.symbolShape != "")
                return plotConfig.symbolShape;

            return null;
        }

        public void _updateLegendShape(string shape)
        {
            this.shape = shape;
        }

        public void _updateLegendSize(System.Nullable<double> size)
        {
            this.size = size;
        }

        public void _updateLegendBackgroundColor(IColor color)
        {
            this.backgroundColor = color;
        }

        public void _updateLegendLightness(double? lightness)
        {
            this.lightness = lightness;
        }

        /// <summary>
        /// Without a data model this is a new empty list; otherwise it is the data slices' own
        /// items list.
        /// </summary>
        public List<object> items
        {
            get
            {
                if (_dataModel == null)
                    return new List<object>();
                return _dataModel._dataSlices._items;
            }
        }

        public Dictionary<string, Options.DataValueType> item
        {
            get
            {
                if (_dataModel == null)
                    return null;
                return _dataModel._item();
            }
        }

        public IPlotModel plot { get { return _PlotViewModelUtility._toPlotModel(this._getPlotView()); } }

        /// <summary>
        /// Walks every plot area reachable from the owning dv view and collects the models of all
        /// plot views in each layout view, skipping null ones. A new list is built on each read.
        /// </summary>
        public System.Collections.Generic.List<IPlotModel> plots
        {
            get
            {
                var plotModels = new List<IPlotModel>();

                this._getPlotView()._getLayoutView()._getPlotAreaView()._getDvView()._traversePlotAreaView<ITraverseContext>((plotAreaView, traverseContext) =>
                {
                    foreach (var layoutView in plotAreaView._getLayoutViews())
                    {
                        foreach (var pv in layoutView._findAllPlotViews())
                        {
                            var plot = _PlotViewModelUtility._toPlotModel(pv);
                            if (plot != null)
                                plotModels.push(plot);
                        }
                    }
                }, null);

                return plotModels;
            }
        }

        public IPlotAreaModel plotArea { get { return _PlotAreaViewModelUtility._toPlotAreaModel(this._getPlotView()._getLayoutView()._getPlotAreaView()); } }

        /// <summary>
        /// Yields the stored data label view only when it also implements IDataLabelModel;
        /// otherwise null.
        /// </summary>
        public virtual IDataLabelModel dataLabel
        {
            get
            {
                switch (_dataLabelView())
                {
                    case IDataLabelView p when p is IDataLabelModel:
                        return (IDataLabelModel)p;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Created on first access, seeded from the plot config style. The point's own style counts
        /// only after this model reports a change.
        /// </summary>
        public IDataPointStyleOption style
        {
            get
            {
                if (this._styleModel == null)
                {
                    this._styleModel = _createStyleModel();
                }
                return this._styleModel;
            }
        }

        protected virtual _DataPointStyleOptionModel _createStyleModel()
        {
            return new _DataPointStyleOptionModel(_getDefinition()._plotConfigOption.style);
        }

        /// <summary>
        /// Built once: seeded from the dv config selectedStyle, then merged with the plot config
        /// selectedStyle.
        /// </summary>
        public ISelectionStyleOption selectedStyle
        {
            get
            {
                if (this._selectedStyleModel == null)
                {
                    var plotConfigOption = _getDefinition()._dvConfigOption.selectedStyle;
                    var styleModel = new _DataPointSelectionStyleOptionModel(plotConfigOption);
                    _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(styleModel, _getDefinition()._plotConfigOption.selectedStyle);
                    this._selectedStyleModel = styleModel;
                }
                return this._selectedStyleModel;
            }
        }

        /// <summary>
        /// Built once in the same way as selectedStyle, but from the unselected options.
        /// </summary>
        public ISelectionStyleOption unselectedStyle
        {
            get
            {
                if (this._unselectedStyleModel == null)
                {
                    var plotConfigOption = _getDefinition()._dvConfigOption.unselectedStyle;
                    var styleModel = new _DataPointSelectionStyleOptionModel(plotConfigOption);
                    _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(styleModel, _getDefinition()._plotConfigOption.unselectedStyle);
                    this._unselectedStyleModel = styleModel;
                }
                return this._unselectedStyleModel;
            }
        }

        /// <summary>
        /// Each read returns a new single-element list holding the current _shape() result.
        /// </summary>
        public List<IShape> shapes { get { return new List<IShape>() { this._shape() }; } }

        public bool selected
        {
            get
            {
                return _isSelected();
            }
            set
            {
                _updateSelected(value);
            }
        }

        public bool _isSelected()
        {
            return _selected;
        }

        /// <summary>
        /// Stores the value and calls _onSelectedChanged only when it differs from the current one.
        /// </summary>
        public void _updateSelected(bool value)
        {
            if (_selected != value)
            {
                _selected = value;
                _onSelectedChanged();
            }
        }

        public bool hover
        {
            get
            {
                return _isHover();
            }
            set
            {
                _updateHover(value);
            }
        }

        public bool _isHover()
        {
            return _hover;
        }

        /// <summary>
        /// Stores the value and calls _onHoverChanged only when it differs from the current one.
        /// The stored flag decides whether _calculateStyle adds the hover layer.
        /// </summary>
        public void _updateHover(bool value)
        {
            if (_hover != value)
            {
                _hover = value;
                _onHoverChanged();
            }
        }
    }
}

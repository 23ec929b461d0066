/*
 * Builds the view of one point in a cartesian series. When it is created, the point's x and y
 * values are added to its group's linear, modifiable dimensions. Plot settings and definitions are
 * reached through the series, group and plot views above it. The view also builds a hashed
 * identity string for the point. Data label and tooltip options are fetched from the plot on first
 * access and cached. Label lines and tooltip HTML come from running a custom or default template
 * through the shared template engine, with proxies that resolve tokens and formats for this point.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;
using TS = GrapeCity.DataVisualization.TypeScript;
using Options = GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a data point in a cartesian series.
    /// </summary>
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, ICartesianPointModel, IPointModel, IWaterfallPointModel, IQueryShowTooltipModel, IShowTrackerViewModel, IShowViewModel, IQueryShowTrackerViewModel, IQueryShowViewModel<IShowTrackerViewModel>, IPointPathExpressionAdapter, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
{
        private readonly List<IOverlayItemView> OverlayItems;
        int pointIndex;
        double? pointValueCache;
        Options.IDataLabelOption dataLabelOption;
        double? Offset;
        string cachedString;
        double? previousDisplayValue;
        double? cachedDisplayValue;
        /// <summary>
        /// baseDimensionValue is used as the x value when building the identity if the point has no
        /// cartesian point data model.
        /// </summary>
        IDimensionValue baseDimensionValue, categoryValue, displayDimensionValue;
        bool filteredFlag;
        ICartesianSeriesView seriesView;
        bool hasXPosOverride;
        _DataScaleFilteredType? dataScaleFilter;

        /// <summary>
        /// Creates the view of the point at the given index of its series view.
        /// </summary>
        protected _CartesianPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
            : base(ownerView, data, pointStyleBuilder)
        {
            this.OverlayItems = new List<IOverlayItemView>();
            this.pointIndex = index;
            this.seriesView = ownerView;
            // The point's x and y values go into its group's linear dimensions, so the axes scale
            // to the data; filtering later removes and adds them again.
            var pointData = this._getCartesianPointDataModel();
            // A point without a cartesian point data model adds nothing to the group's dimensions.
            if (pointData != null)
            {
                var groupData = this._getCartesianGroupView()._getCartesianGroupDataModel();
                // The x value goes into the group's X dimension, and each of the point's y values
                // goes into the group's Y dimension.
                AddDimensionValue(groupData.X(), pointData._xValue());
                foreach (var yValue in pointData._yValues())
                    AddDimensionValue(groupData.Y(), yValue);
            }
        }

/// <summary>
/// Only dimensions that are both linear and value-modifiable take the value; for example, an
/// ordinal dimension ignores it.
/// </summary>
void AddDimensionValue(IDimension dimension, IDimensionValue value)
{
    if (dimension is ILinearDimension)
    {
        if (dimension is IValueModifiableDimension)
        {
            ((IValueModifiableDimension)dimension)._addValue(value);
        }
    }
}

/// <summary>
/// The plot and group are reached upward from the owning series view, so these accessors depend on
/// that chain being set up.
/// </summary>
protected ICartesianPlotView _getCartesianPlotView() => this._getCartesianGroupView()._getCartesianPlotView();

protected ICartesianGroupView _getCartesianGroupView() => this._getCartesianSeriesView()._getCartesianGroupView();

protected bool _swapAxes() => this._getCartesianPlotView()._swapAxes();
        /// <summary>
        /// Returns the key of the series' detail value, or null when the series has no detail
        /// value.
        /// </summary>
        Options.DataValueType GetDetailKey()
        {
            var detailValue = _getCartesianSeriesView()._getCartesianSeriesDataModel()._detailValue();
            if (detailValue != null)
                return detailValue._key();
            return null;
        }

        /// <summary>
        /// The identity string is built from the x part, then the mirror dimension key, x value,
        /// detail key, y definition identifier and aggregate, and the result is hashed.
        /// </summary>
        protected override string _createIdentityContent()
        {
            var result = "";
            var pointDataModel = _getCartesianPointDataModel();

            var xValue = pointDataModel != null ? pointDataModel._xValue() : baseDimensionValue;
            if (xValue is IOrdinalDimensionValue)
            {
                var hierarchicalKeys = ((IOrdinalDimensionValue)xValue)._hierarchicalKeys;
                int l1 = hierarchicalKeys.Count;
                // Null keys are skipped, but the dash depends only on the position. Keys ["2020",
                // null, "Q1"] give "2020-Q1", while ["A", "B", null] give "A-B-".
                for (int i = 0; i < l1; i++)
                {
                    if (hierarchicalKeys[i] != (Options.DataValueType)null)
                    {
                        result = result + hierarchicalKeys[i].toString();
                        if (i < l1 - 1) result = result + '-';
                    }
                }
            }
            else
            {
                // Without ordinal keys, the point's position among all of the plot's cartesian
                // point views stands for its x part.
                result = result + _getCartesianPlotView()._getCartesianPointViews().indexOf(this).toString();
            }

            if (_getCartesianGroupView() != null)
            {
                var cartesianGroupDataModel = _getCartesianGroupView()._getCartesianGroupDataModel();
                var cartesianMirrorGroupDataModel = cartesianGroupDataModel as ICartesianMirrorGroupDataModel;
                // For a mirror group, the mirror dimension key is appended, so points in a
                // mirrored layout get different identities.
                if (cartesianMirrorGroupDataModel != null)
                {
                    result = result + cartesianMirrorGroupDataModel._mirrorDimension()._key();
                }
            }

            result = result + _getXValue();

            result = result + GetDetailKey();

            IValueEncodingDefinition yValueDefinition = _getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            result = result + yValueDefinition._getIdentifier();

            // For aggregate definitions, the aggregate is appended only when one is set. For xy
            // definitions, it is always appended.
            if(yValueDefinition is IAggregateValueEncodingDefinition aggregateValueEncodingDefinition)
            {
                var aggregate = aggregateValueEncodingDefinition._getAggregate();
                if (aggregate != null)
                {
                    result = result + aggregate.Value.toAggregateString();
                }
            }
            else
            if (yValueDefinition is IXyValueEncodingDefinition xyValueEncodingDefinition)
            {
                result = result + xyValueEncodingDefinition._getAggregate().toAggregateString();
            }

            // The "point" prefix is added before hashing the composed string.
            return _Util.HashCode("point" + result);
        }

        /// <summary>
        /// Gets the index of the point in series view.
        /// </summary>
        public int _index() => pointIndex;
        /// <summary>
        /// Gets data label object of a data point.
        /// </summary>
        public override Options.IDataLabelOption text
        {
            get
            {
                // The plot's data point label option goes through the clone marker once. The
                // result is cached, so later reads return the same object.
                if (this.dataLabelOption == null)
                {
                    this.dataLabelOption = _getPlotView()._textDefinition().dataLabelCloneMarker._cloneOf(_getPlotView()._dataPointDataLabelOption());
                }
                return this.dataLabelOption;
            }
        }

        /// <summary>
        /// Gets tooltip object of a data point.
        /// </summary>
        public override Options.IPlotConfigTooltipOption tooltip
        {
            get
            {
                // The tooltip option is fetched the same way on first access and cached in the
                // inherited field.
                if (___tooltipOption == null)
                {
                    ___tooltipOption = _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(_getPlotView()._dataPointTooltipOption());
                }
                return ___tooltipOption;
            }
        }

        protected override IDataLabelContent _createDataLabelContent()
        {
            var contentDefinitions = _getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._textEncodingDefinitions;
            string template = null;

            // Without text encodings in the plot definition, the point has no data label.
            if (contentDefinitions is null)
                return null;
            if (contentDefinitions.Count <= 0)
                return null;

            if (template == null)
            {
                // A template set on the point's text option comes first. Otherwise a default
                // template is built from the text encodings.
                template = _customDataLabelTemplate();
                if (template == null)
                    template = _defaultDataLabelTemplate(contentDefinitions);
            }

            if (template is null)
                return null;
            // An empty template, whether custom or default, also produces no label.
            if (template == "")
                return null;
            var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var stx = engine.parse(template);
            var plugins = _getDefinition()._plotConfigOption.plugins;
            var pluginCollection = _getDefinition()._pluginCollection;

            // The token proxy resolves template tokens against the text encodings using the plot's
            // string formatting. The format proxy applies text.format.
            var tokenProxy = new _PointViewTokenProxy(this, contentDefinitions, _getCartesianPlotView()._stringFormatting(), this);
            var textFormatProxy = new _PointViewTextFormatProxy(text.format, this);
            // The plot config's plugins and the definition's plugin collection are passed into
            // evaluation along with the proxies.
            var html = engine.evaluate(stx, new _TemplateProxyAgent(tokenProxy, this, textFormatProxy), plugins, pluginCollection);
            var lines = _toLines(html);
            // The evaluated output is split into lines, and if there are none, no label content is
            // created.
            if (lines is null)
                return null;
            if (lines.Count <= 0)
                return null;
            return new _DataLabelContent(lines, this);
        }

        /// <summary>
        /// 사용자가 입력한 data label template
        /// </summary>
        protected override string _customDataLabelTemplate()
        {
            // Reads the text property, which creates the cached label option on first use.
            var text = this.text;
            if (text == null)
                return null;
            if (text.template != null)
                return text.template;
            return null;
        }
        
        /// <summary>
        /// 사용자가 입력한 data label template이 없을때 디폴트 data label template
        /// </summary>
        protected override string _defaultDataLabelTemplate(List<IContentEncodingDefinition> contentDefinitions)
        {
            // Builds one template section per distinct aggregate content field and skips other
            // definition kinds. Fields Sales, Profit, Sales give two sections joined by "; ".
            var tokens = new List<string>();
            var names = new List<string>();
            foreach (var def in contentDefinitions)
            {
                var def2 = def as IAggregateContentEncodingDefinition;
                if (def2 != null)
                {
                    var token = def2._dataFieldDefinition._dataField._name;

                    // Duplicate field names are matched by name, so the format of the first
                    // occurrence is the one used.
                    if (names.some(name => name == token))
                        continue;
                    var format = def2._dataFieldDefinition._format;
                    tokens.push(_EscapedCharacterStringUtility.getTemplateValueSection(token, format, false));
                    names.push(token);
                }
            }

            return tokens.join("; ");
        }

        /// <summary>
        /// 사용자가 입력한 tooltip 내용
        /// </summary>
        public override string _createTooltipHtmlContent(Options.IPlotConfigTooltipOption option)
        {
            var contentDefinitions = _getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._tooltipEncodingDefinitions;
            string template = null;

            // The custom tooltip template from the given option is tried first, and the default
            // template is built only when it returns null. Both steps happen only when tooltip
            // encodings exist.
            if (contentDefinitions != null && contentDefinitions.Count > 0)
            {
                template = _customTooltipTemplate(option);
                if (template is null)
                {
                    template = _defaultTooltipTemplate(contentDefinitions);
                }
            }

            var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var stx = engine.parse(template);
            var plugins = _getDefinition()._plotConfigOption.plugins;
            var pluginCollection = _getDefinition()._pluginCollection;

            var tokenProxy = new _PointViewTokenProxy(this, contentDefinitions, _getCartesianPlotView()._stringFormatting(), this);
            // Unlike the data label path, this view itself serves as the text format proxy, and
            // the result is converted with _toHtml rather than split into lines.
            var html = engine.evaluate(stx, new _TemplateProxyAgent(tokenProxy, this, this), plugins, pluginCollection);
            return _toHtml(html);
        }
    }

}

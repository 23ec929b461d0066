/*
 * Holds the shared logic for one point of a series that belongs to a parallel plot view; concrete
 * subclasses fill in location and layout. Style lookups cascade from the point to its series view,
 * then the series data model, then the plot config, and the first set value wins. The data label
 * and tooltip options are cloned from the plot on first read and cached. Label and tooltip text
 * come from parsing a template and evaluating it through proxies that call back into
 * getTokenValue, getIdentifierValue and the data label format. The single formatter built in the
 * constructor is used for every value this class produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// TOwnerView supplies the parallel plot and the series data model, and TPointDataModel is the
    /// data this point reads its category and value from.
    /// </summary>
    public abstract class _BaseParallelPointView<TOwnerView, TPointDataModel> : _BasePointView<TOwnerView>, IParallelPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, IParallelPointModel, IPointModel, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
        where TOwnerView : IParallelSeriesView
        where TPointDataModel : IParallelPointDataModel
    {
        /// <summary>
        /// Built once per point and reused by every _DataValueInfo and token proxy created here, so
        /// all token values of a point format the same way.
        /// </summary>
        private readonly IStringFormatting strFmt;
        /// <summary>
        /// Backing field for text; stays null until the first read of the property.
        /// </summary>
        private IDataLabelOption _text;

        /// <summary>
        /// Creates the view of a point of a parallel series; the formatter is built from the
        /// plot's plugins.
        /// </summary>
        protected _BaseParallelPointView(TOwnerView seriesView, TPointDataModel model, IPointStyleBuilder pointStyleBuilder)
            : base(seriesView, model, pointStyleBuilder)
        {
            // The formatter combines the default built-in format builders with the plugin
            // collection of the plot definition reached through the series view.
            this.strFmt = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, seriesView._getParallelPlotView()._getDefinition()._pluginCollection);
        }

        protected IParallelPointDataModel _getParallelPointDataModel()
        {
            // The as cast yields null when the data model is not an IParallelPointDataModel.
            return _data() as IParallelPointDataModel;
        }

        public IParallelSeriesView _getParallelSeriesView()
        {
            return _ownerView;
        }

        public override IDataLabelOption text
        {
            get
            {
                // The clone is made only on the first read; later reads return the same cached
                // object, so edits to it persist for this point.
                if (this._text == null)
                {
                    this._text = this._getPlotView()._textDefinition().dataLabelCloneMarker._cloneOf(this._getPlotView()._dataPointDataLabelOption());
                }
                return this._text;
            }
        }

        public override IPlotConfigTooltipOption tooltip
        {
            get
            {
                // Same lazy caching as text, but it stores into the tooltip field inherited from
                // the base view.
                if (this.___tooltipOption == null)
                {
                    this.___tooltipOption = _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(this._getPlotView()._dataPointTooltipOption());
                }
                return this.___tooltipOption;
            }
        }

        /// <summary>
        /// Read from the plot config on every call, not cached, so a changed swapAxes setting is
        /// seen at once.
        /// </summary>
        protected bool _getSwapAxes()
        {
            return this._getParallelSeriesView()._getParallelPlotView()._getDefinition()._plotConfigOption.swapAxes;
        }

        /// <summary>
        /// The order of lookup is the point style, then the series view style, then the series data
        /// model style, then the plot style. For example, if the point sets nothing, the series
        /// view sets 6 and the plot sets 12, the result is 6. When none sets a size the result is
        /// 10.
        /// </summary>
        public override double _getStyleSymbolSize()
        {
            IDataPointStyleOption style = this._internalStyle();
            if (style != null && style.symbolSize.HasValue)
            {
                return style.symbolSize.Value;
            }
            style = this._ownerView._internalStyle();
            if (style != null && style.symbolSize.HasValue)
            {
                return style.symbolSize.Value;
            }
            style = this._ownerView._getParallelSeriesDataModel()._getSeriesStyle();
            if (style != null && style.symbolSize.HasValue)
            {
                return style.symbolSize.Value;
            }
            style = this._getDefinition()._plotConfigOption.style;
            if (style != null && style.symbolSize.HasValue)
            {
                return style.symbolSize.Value;
            }
            return 10;
        }

        /// <summary>
        /// Uses the same order as _getStyleSymbolSize, but a null or empty shape counts as unset.
        /// When no level sets a shape it returns null rather than a default.
        /// </summary>
        public override string _getStyleSymbolShape()
        {
            IDataPointStyleOption style = this._internalStyle();
            if (style != null && style.symbolShape != null && style.symbolShape != "")
            {
                return style.symbolShape;
            }
            style = this._ownerView._internalStyle();
            if (style != null && style.symbolShape != null && style.symbolShape != "")
            {
                return style.symbolShape;
            }
            style = this._ownerView._getParallelSeriesDataModel()._getSeriesStyle();
            if (style != null && style.symbolShape != null && style.symbolShape != "")
            {
                return style.symbolShape;
            }
            style = this._getDefinition()._plotConfigOption.style;
            if (style != null && style.symbolShape != null && style.symbolShape != "")
            {
                return style.symbolShape;
            }
            return null;
        }

        public override IShape _shape()
        {
            // The rectangle is rebuilt from the center, width and height of _rectangle(), which is
            // called once per argument.
            return new _RectangleShape(this._rectangle().center.x, this._rectangle().center.y, this._rectangle().width, this._rectangle().height, 0);
        }

        protected override IDataLabelContent _createDataLabelContent()
        {
            // A template is looked for only when text encodings exist. A custom template takes
            // priority, and the default is built from the encodings when there is none.
            var encodings = this._getPlotView()._getDefinition()._getEncodingsDefinition()._textEncodingDefinitions;
            string template = null;
            if (encodings != null && encodings.Count > 0)
            {
                template = this._customDataLabelTemplate();
                if (template == null)
                {
                    template = this._defaultDataLabelTemplate(encodings);
                }
            }
            // A null or empty template, including the case with no text encodings, means the point
            // gets no data label.
            if (template == null || template == "")
            {
                return null;
            }
            var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var expression = engine.parse(template);
            var plugins = this._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = this._getDefinition()._pluginCollection;
            // The agent routes token lookups to the token proxy, identifier lookups to this view,
            // and formatting to the data label format. Reading this.text here may trigger its lazy
            // clone.
            var tokenProxy = new _PointViewTokenProxy(this, encodings, this.strFmt, this);
            var textFormatProxy = new _PointViewTextFormatProxy(this.text.format, this);
            var result = engine.evaluate(expression, new _TemplateProxyAgent(tokenProxy, this, textFormatProxy), plugins, pluginCollection);
            // An evaluation that yields no lines also means no label.
            List<string> templateLines = this._toLines(result);
            if (templateLines == null || templateLines.Count <= 0)
            {
                return null;
            }
            return new _DataLabelContent(templateLines, this);
        }

        /// <summary>
        /// Builds the tooltip in the same way as _createDataLabelContent, with two differences.
        /// There is no early return for a null or empty template, so the template goes to the
        /// parser as is. The text format proxy still uses the data label format, not the tooltip
        /// option passed in.
        /// </summary>
        public override string _createTooltipHtmlContent(IPlotConfigTooltipOption option)
        {
            var encodings = this._getPlotView()._getDefinition()._getEncodingsDefinition()._tooltipEncodingDefinitions;
            string template = null;
            if (encodings != null && encodings.Count > 0)
            {
                template = this._customTooltipTemplate(option);
                if (template == null)
                {
                    template = this._defaultTooltipTemplate(encodings);
                }
            }
            var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var expression = engine.parse(template);
            var plugins = this._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = this._getDefinition()._pluginCollection;
            var tokenProxy = new _PointViewTokenProxy(this, encodings, this.strFmt, this);
            var textFormatProxy = new _PointViewTextFormatProxy(this.text.format, this);
            var result = engine.evaluate(expression, new _TemplateProxyAgent(tokenProxy, this, textFormatProxy), plugins, pluginCollection);
            return this._toHtml(result);
        }

        public override IPlotView _getPlotView()
        {
            return this._ownerView._getParallelPlotView();
        }

        public override IViewModel parent
        {
            get
            {
                return this._getParallelSeriesView();
            }
        }

        /// <summary>
        /// The category value of the point as a string, or an empty string when that value is null.
        /// </summary>
        public string dimension
        {
            get
            {
                var categoryField = this._getParallelPointDataModel()._getCategoryValue()._getValue();
                if (categoryField != null)
                {
                    return categoryField.toString();
                }
                return "";
            }
        }

        /// <summary>
        /// Answers the properties of the valueField token. "name" is the label of the field
        /// definition of the category value, "value" is the raw value, and "aggregate" is the
        /// aggregate name taken from the series value definition. Any other property, or a missing
        /// field definition, gives null.
        /// </summary>
        private IValue _getFieldValue(string a)
        {
            var field = this._getCategoryValue()._getDataFieldDefinition();
            if (field == null)
                return null;
            if (a == "name")
            {
                var a2 = field._label;
                if (a2 == null)
                    return null;
                return new _DataValueInfo(a2, this.strFmt);
            }
            if (a == "value")
            {
                var rawValue = this._getParallelPointDataModel()._getValue().rawValue;
                if (rawValue == null)
                    return null;
                return new _DataValueInfo(rawValue, this.strFmt);
            }
            if (a == "aggregate")
            {
                var encoding = this._ownerView._getParallelSeriesDataModel()._getValueDefinition();
                // When the value definition is not an aggregate encoding, the enum default is what
                // gets turned into a string.
                Aggregate aggregate = default(Aggregate);
                if (encoding is IAggregateValueEncodingDefinition)
                {
                    aggregate = ((IAggregateValueEncodingDefinition)encoding)._getAggregate().Value;
                }
                return new _DataValueInfo(_CastExtension.toAggregateString(aggregate), this.strFmt);
            }
            return null;
        }

        /// <summary>
        /// Answers the properties of the categoryField token, but only when the plot's category
        /// encoding is a parallel category encoding.
        /// </summary>
        private IValue _getCategoryFieldValue(string a)
        {
            var encoding = this._getPlotView()._getDefinition()._getEncodingsDefinition()._getCategoryEncodingDefinition();
            if (!(encoding is IParallelCategoryEncodingDefinition))
                return null;
            var field = encoding as IParallelCategoryEncodingDefinition;
            if (a == "name")
            {
                var a2 = field._getDataFieldDefinition()._label;
                if (a2 == null)
                    return null;
                return new _DataValueInfo(a2, this.strFmt);
            }
            if (a == "value")
            {
                var categoryValue = this._getParallelPointDataModel()._getCategoryValue();
                // The List aggregate of the category data field serves only as a gate: if it is
                // null, no value is returned. When it is not null, the point's own category value
                // is returned, not the aggregate.
                if (this._getAggregateValue(field._getDataFieldDefinition()._dataField, Aggregate.List, null) == null)
                    return null;
                return new _DataValueInfo(categoryValue._getValue(), this.strFmt);
            }
            return null;
        }

        /// <summary>
        /// Answers the properties of the detailFields token. It gives null when the series has no
        /// detail value or that value has no definition. "name" is the field label and "value" is
        /// the detail key.
        /// </summary>
        private IValue _getDetailFieldValue(string a)
        {
            var detailField = this._ownerView._getParallelSeriesDataModel()._getDetailValue();
            if (detailField == null)
            {
                return null;
            }
            if (detailField._definition() == null)
                return null;
            if (a == "name")
            {
                var s = detailField._definition()._dataFieldDefinition._label;
                if (s == null)
                    return null;
                return new _DataValueInfo(s, this.strFmt);
            }
            if (a == "value")
            {
                var key = detailField._key();
                if (key == null)
                    return null;
                return new _DataValueInfo(key, this.strFmt);
            }
            return null;
        }

        /// <summary>
        /// Entry point used by the token proxy during template evaluation, with an unknown token
        /// giving null.
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index)
        {
            if (token == null)
                return null;
            // Only the first dot-separated segment is passed to the local resolvers. For example,
            // the path "name.x" becomes "name". The color, shape and size utilities receive the
            // full path instead.
            var property = ArrayExtension.get(StringExtension.split(path, "."), 0);
            switch (token)
            {
                case "valueField":
                    return this._getFieldValue(property);
                case "colorField":
                    return _PointViewTokenProxyUtility._getColorFieldProperty(this, this.strFmt, path);
                case "shapeField":
                    return _PointViewTokenProxyUtility._getShapeFieldProperty(this, this.strFmt, path);
                case "sizeField":
                    return _PointViewTokenProxyUtility._getSizeFieldProperty(this, this.strFmt, path);
                case "categoryField":
                    return this._getCategoryFieldValue(property);
                case "detailFields":
                    return this._getDetailFieldValue(property);
                default:
                    return null;
            }
        }

        /// <summary>
        /// No default format or format type is supplied for any expression.
        /// </summary>
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            return null;
        }

        public string _getDefaultFormatType()
        {
            return null;
        }

        public IStringFormatting _getStringFormatting()
        {
            return this.strFmt;
        }

        /// <summary>
        /// Identifier lookups during template evaluation are delegated to the shared point-view
        /// utility.
        /// </summary>
        public object getIdentifierValue(string identifier)
        {
            return _PointViewIdentifierProxyUtility.getIdentifierValue(this, identifier);
        }

        /// <summary>
        /// Interfaces are looked up by string name. Only "IParallelPointModel" is answered here,
        /// and every other name goes to the base view.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IParallelPointModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// Default of no location; subclasses override this to place the point.
        /// </summary>
        public virtual IPoint _getLocation()
        {
            return null;
        }

        /// <summary>
        /// Empty hook that subclasses can override to mark their layout for recomputation.
        /// </summary>
        public virtual void _dirtyLayout()
        {
        }

        /// <summary>
        /// Passes through to the parallel point data model, as _getValue does below.
        /// </summary>
        public IParallelCategoryValueModel _getCategoryValue()
        {
            return this._getParallelPointDataModel()._getCategoryValue();
        }

        public IDimensionValue _getValue()
        {
            return this._getParallelPointDataModel()._getValue();
        }
    }
}

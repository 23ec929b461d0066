/*
 * Presents one stock data point, with high, low, open and close prices, as a cartesian point view.
 * It reads the four prices from the point's data model and treats the point as alternate when open
 * is below close, which selects between the plot's altStyle and style. It also resolves template
 * tokens such as date, high, low, open, close, xField, valueField and categoryField into formatted
 * values. Data labels and tooltips both use a custom template if there is one and otherwise a
 * default template built from encoding definitions. The default template engine parses and
 * evaluates it, and its token proxy calls back into getTokenValue here.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using tsm = GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StockPointView : _CartesianPointView, IStockPointView, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, IRectangleViewUpdater, IStockValuePointModel, ICartesianPointModel, IPointModel, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
    {
        /// <summary>
        /// Casts the point's data with `as`, so it yields null when the data is not a stock value
        /// model; the price accessors below call through it without a null check.
        /// </summary>
        protected IStockValuePointDataModel _getStockValuePointDataModel()
        {
            return this._data() as IStockValuePointDataModel;
        }

        /// <summary>
        /// Each price property reads through the data model on every access and is null when that
        /// price is missing.
        /// </summary>
        public double? high
        {
            get { return this._getStockValuePointDataModel()._getHigh(); }
        }

        public double? low
        {
            get { return this._getStockValuePointDataModel()._getLow(); }
        }

        public double? open
        {
            get { return this._getStockValuePointDataModel()._getOpen(); }
        }

        public double? close
        {
            get { return this._getStockValuePointDataModel()._getClose(); }
        }

        /// <summary>
        /// Returns the four prices in the fixed order high, low, open, close whatever isDisplayed
        /// is; any entry may be null.
        /// </summary>
        public override List<double?> _getYValues(bool isDisplayed)
        {
            var d = this._getStockValuePointDataModel();
            return new List<double?> { d._getHigh(), d._getLow(), d._getOpen(), d._getClose() };
        }

        /// <summary>
        /// Stock points never report themselves as the maximum or minimum point.
        /// </summary>
        public override bool isMax
        {
            get { return false; }
        }

        public override bool isMin
        {
            get { return false; }
        }

        /// <summary>
        /// Alternate only when both open and close are present and open is strictly below close:
        /// open 10, close 12 gives true; open 12, close 10, equal values, or a missing price give
        /// false.
        /// </summary>
        public bool _isAlternate()
        {
            var d = this._getStockValuePointDataModel();
            double? open = d._getOpen(), close = d._getClose();
            if (open.HasValue && close.HasValue)
            {
                return open < close;
            }

            return false;
        }

        /// <summary>
        /// Alternate points use altStyle when it is set; non-alternate points, and alternate points
        /// without altStyle, use the regular style.
        /// </summary>
        private IDataPointStyleOption _getStyleOption()
        {
            if (this._isAlternate() && this._getDefinition()._plotConfigOption.altStyle != null)
            {
                return this._getDefinition()._plotConfigOption.altStyle;
            }
            return this._getDefinition()._plotConfigOption.style;
        }

        /// <summary>
        /// Builds the style model from the chosen option, then merges the series style of the
        /// owning series into it.
        /// </summary>
        protected override _DataPointStyleOptionModel _createStyleModel()
        {
            var m = new _DataPointStyleOptionModel(this._getStyleOption());

            // An alternate point with no altStyle was built from the regular style, so its fill is
            // cleared here and it does not carry the regular style's fill; the series style merge
            // that follows runs after this.
            if (this._isAlternate() && this._getDefinition()._plotConfigOption.altStyle == null)
            {
                m.fill = null;
            }

            var d = this._getCartesianSeriesView()._getCartesianSeriesDataModel();
            _DataPointStyleOptionExtension._mergeToInternalDataPointStyleOption(m, d._seriesStyle());
            return m;
        }

        protected override IDataLabelContent _createDataLabelContent()
        {
            // Only text encoding definitions drive labels; when there are none the template stays
            // null and no label is produced.
            var encodingDefinitions = this._getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._textEncodingDefinitions;
            string template = null;

            if (encodingDefinitions != null && encodingDefinitions.Count > 0)
            {
                // A custom template takes precedence; the default one is derived from the encoding
                // definitions only when no custom template is returned.
                template = this._customDataLabelTemplate();
                if (template == null)
                {
                    template = this._defaultDataLabelTemplate(encodingDefinitions);
                }
            }

            // Null and empty templates both mean the point has no data label.
            if (template == null || template == "")
            {
                return null;
            }

            var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var ast = engine.parse(template);
            var plugins = this._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = this._getDefinition()._pluginCollection;
            // The token proxy resolves token references in the template, ending in getTokenValue
            // below, using the plot's string formatting.
            var tokenProxy = new _PointViewTokenProxy(this, encodingDefinitions, this._getCartesianPlotView()._stringFormatting(), this);
            var textFormatProxy = new _PointViewTextFormatProxy(text.format, this);
            var result = engine.evaluate(ast, new _TemplateProxyAgent(tokenProxy, this, textFormatProxy), plugins, pluginCollection);
            // The evaluated result is split into lines; a null or empty line list also means no
            // label.
            var lines = this._toLines(result);

            if (lines == null || lines.Count <= 0)
            {
                return null;
            }

            return new _DataLabelContent(lines, this);
        }

        public override string _createTooltipHtmlContent(IPlotConfigTooltipOption option)
        {
            // Tooltips follow the same custom-then-default template choice as data labels, but
            // read the tooltip encoding definitions, and the evaluated text is converted to HTML.
            var encodingDefinitions = this._getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._tooltipEncodingDefinitions;
            string template = null;

            if (encodingDefinitions != null && encodingDefinitions.Count > 0)
            {
                template = this._customTooltipTemplate(option);
                if (template == null)
                {
                    template = this._defaultTooltipTemplate(encodingDefinitions);
                }
            }

            var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var ast = engine.parse(template);
            var plugins = this._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = this._getDefinition()._pluginCollection;
            var tokenProxy = new _PointViewTokenProxy(this, encodingDefinitions, this._getCartesianPlotView()._stringFormatting(), this);
            // In the tooltip path this point view itself acts as the text format proxy, where data
            // labels use a separate _PointViewTextFormatProxy.
            var text = engine.evaluate(ast, new _TemplateProxyAgent(tokenProxy, this, this), plugins, pluginCollection);
            var html = this._toHtml(text);

            return html;
        }

        /// <summary>
        /// Starts with a fixed "{date.name}: {date.value}" line, then adds one line for each
        /// distinct data field name among aggregate encodings, in encounter order. Non-aggregate
        /// definitions add nothing. Encodings on fields A, B and A give three lines, for date, A
        /// and B. The lines are joined with "\n".
        /// </summary>
        protected override string _defaultTooltipTemplate(List<IContentEncodingDefinition> contentDefinitions)
        {
            var lines = new List<string>();
            var commonValueLabels = new List<string>();
            tsm.ArrayExtension.push(lines, new[] { "{date.name}: {date.value}" });

            foreach (var d in contentDefinitions)
            {
                if (d is IAggregateContentEncodingDefinition)
                {
                    var d1 = d as IAggregateContentEncodingDefinition;
                    var valueLabel = d1._dataFieldDefinition._dataField._name;
                    // commonValueLabels records field names already written, so a second encoding
                    // on the same field adds no duplicate line.
                    if (!tsm.ArrayExtension.some(commonValueLabels, val => val == valueLabel))
                    {
                        var df = d1._dataFieldDefinition._format;
                        tsm.ArrayExtension.push(lines, new[] { _EscapedCharacterStringUtility.getTemplateValueSection(valueLabel, df, true) });
                        tsm.ArrayExtension.push(commonValueLabels, new[] { valueLabel });
                    }
                }
            }

            return tsm.ArrayExtension.join(lines, "\n");
        }

        /// <summary>
        /// Builds the background shape on first request and caches it in ___backgroundShape; later
        /// calls return the cached shape.
        /// </summary>
        public override IShape _backgroundShape()
        {
            if (this.___backgroundShape == null)
            {
                this.___backgroundShape = this._buildCartesianBackgroundShape();
            }
            return this.___backgroundShape;
        }

        /// <summary>
        /// Rectangle updates are passed straight to _updateRectangle.
        /// </summary>
        public void _update(IRectangle rectangle)
        {
            this._updateRectangle(rectangle);
        }

        /// <summary>
        /// The resolvers below share one pattern: "name" returns a label, "value" returns the
        /// current value wrapped with the plot's string formatting, and any other path or a missing
        /// value returns null. For date the label is the literal "date" and the value is the x
        /// value.
        /// </summary>
        private IValue _getDateProperty(string property)
        {
            switch (property)
            {
                case "name":
                    return new _DataValueInfo((DataValueType)"date", this._getCartesianPlotView()._stringFormatting());
                case "value":
                    var value = this._getXValue();
                    if (value != null)
                    {
                        return new _DataValueInfo(value, this._getCartesianPlotView()._stringFormatting());
                    }
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Label is the literal "high"; the value path returns null when high is missing rather
        /// than a wrapped null.
        /// </summary>
        private IValue _getHighProperty(string property)
        {
            switch (property)
            {
                case "name":
                    return new _DataValueInfo((DataValueType)"high", this._getCartesianPlotView()._stringFormatting());
                case "value":
                    var value = this.high;
                    if (value.HasValue)
                    {
                        return new _DataValueInfo((DataValueType)value, this._getCartesianPlotView()._stringFormatting());
                    }
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Same as high, for the low price.
        /// </summary>
        private IValue _getLowProperty(string property)
        {
            switch (property)
            {
                case "name":
                    return new _DataValueInfo((DataValueType)"low", this._getCartesianPlotView()._stringFormatting());
                case "value":
                    var value = this.low;
                    if (value.HasValue)
                    {
                        return new _DataValueInfo((DataValueType)value, this._getCartesianPlotView()._stringFormatting());
                    }
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Same pattern for open; this one is protected rather than private.
        /// </summary>
        protected IValue _getOpenProperty(string property)
        {
            switch (property)
            {
                case "name":
                    return new _DataValueInfo((DataValueType)"open", this._getCartesianPlotView()._stringFormatting());
                case "value":
                    var a = this.open;
                    if (a.HasValue)
                    {
                        return new _DataValueInfo((DataValueType)a, this._getCartesianPlotView()._stringFormatting());
                    }
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Same pattern for close, also protected.
        /// </summary>
        protected IValue _getCloseProperty(string property)
        {
            switch (property)
            {
                case "name":
                    return new _DataValueInfo((DataValueType)"close", this._getCartesianPlotView()._stringFormatting());
                case "value":
                    var a = this.close;
                    if (a.HasValue)
                    {
                        return new _DataValueInfo((DataValueType)a, this._getCartesianPlotView()._stringFormatting());
                    }
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Handles three cases. "name" gives the label of the group's y value encoding, or null
        /// when there is no encoding or label. "value" gives all four prices together as one HLOC
        /// value. Any other path, such as "open", is read from the HLOC value through
        /// _AnyValueBinding and converted to a data value type, giving null if nothing results.
        /// </summary>
        private IValue _getValueFieldProperty(string property)
        {
            IValueEncodingDefinition valueDefinition = this._getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();

            if (property == "name")
            {
                if (valueDefinition == null)
                {
                    return null;
                }
                var label = valueDefinition._getLabel();
                if (label != null)
                {
                    return new _DataValueInfo((DataValueType)label, this._getCartesianPlotView()._stringFormatting());
                }
                return null;
            }

            // Built once so that both the whole-value path and the single-property path read the
            // same four prices.
            IHLOCValue hloc = new _HLOCValueInfo(this.high, this.low, this.open, this.close, this._getCartesianPlotView()._stringFormatting());
            if (property == "value")
            {
                return new _HLOCValueInfo(hloc.high, hloc.low, hloc.open, hloc.close, this._getCartesianPlotView()._stringFormatting());
            }

            var value = _DataValueTypeExtension._toDataValueType(new _AnyValueBinding(property)._getValue(hloc));
            if (value != null)
            {
                return new _DataValueInfo(value, this._getCartesianPlotView()._stringFormatting());
            }
            return null;
        }

        /// <summary>
        /// xField returns the same x value as date for "value", but takes its name from the x
        /// encoding's label instead of a fixed literal.
        /// </summary>
        private IValue _getXFieldProperty(string property)
        {
            switch (property)
            {
                case "name":
                    IValueEncodingDefinition b = this._getCartesianGroupView()._getCartesianGroupDataModel()._xValueDefinition();
                    if (b == null)
                    {
                        return null;
                    }
                    var c = b._getLabel();
                    if (c != null)
                    {
                        return new _DataValueInfo((DataValueType)c, this._getCartesianPlotView()._stringFormatting());
                    }
                    return null;
                case "value":
                    var d = this._getXValue();
                    if (d != null)
                    {
                        return new _DataValueInfo(d, this._getCartesianPlotView()._stringFormatting());
                    }
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Works only when the x encoding is a category encoding. index selects one of its category
        /// fields and defaults to 0 when absent. An index outside 0..Count-1 gives null, so with
        /// two category fields, index 2 or -1 returns null.
        /// </summary>
        private IValue _getCategoryFieldProperty(string property, double? index)
        {
            IValueEncodingDefinition c = this._getCartesianGroupView()._getCartesianGroupDataModel()._xValueDefinition();

            if (!(c is ICartesianCategoryEncodingDefinition))
            {
                return null;
            }

            if (!index.HasValue)
            {
                index = 0d;
            }

            var categoryFields = (c as ICartesianCategoryEncodingDefinition)._dataFieldDefinitions;
            if (categoryFields == null)
            {
                return null;
            }

            if (index < 0 || index >= categoryFields.Count)
            {
                return null;
            }

            switch (property)
            {
                case "name":
                    // Returns null when the selected category field has no label.
                    var categoryLabel = tsm.ArrayExtension.get(categoryFields, index)._label;
                    if (categoryLabel == null)
                    {
                        return null;
                    }
                    return new _DataValueInfo((DataValueType)categoryLabel, this._getCartesianPlotView()._stringFormatting());
                case "value":
                    // The category value is that field's data aggregated with Aggregate.List for
                    // this point.
                    var d1 = _getAggregateValue(tsm.ArrayExtension.get(categoryFields, index)._dataField, Aggregate.List, null);
                    if (d1 != null)
                    {
                        return new _DataValueInfo(d1, this._getCartesianPlotView()._stringFormatting());
                    }
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Dispatches a template token to its resolver, passing path on as the property to read.
        /// The default tooltip's {date.value} arrives as token "date" with path "value". Unknown
        /// tokens return null, and only categoryField uses index.
        /// </summary>
        public override IValue getTokenValue(string token, string path, double? index)
        {
            switch (token)
            {
                case "categoryField":
                    return this._getCategoryFieldProperty(path, index);
                case "valueField":
                    return this._getValueFieldProperty(path);
                case "xField":
                    return this._getXFieldProperty(path);
                case "high":
                    return this._getHighProperty(path);
                case "low":
                    return this._getLowProperty(path);
                case "open":
                    return this._getOpenProperty(path);
                case "close":
                    return this._getCloseProperty(path);
                case "date":
                    return this._getDateProperty(path);
            }

            return null;
        }

        /// <summary>
        /// Answers a query for "IStockValuePointModel" with this view; every other name goes to the
        /// base implementation.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IStockValuePointModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}

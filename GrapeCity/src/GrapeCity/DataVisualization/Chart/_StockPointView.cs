/*
 * Represents one point of a stock (high/low/open/close) series in a cartesian chart, reading its
 * four values from the point's data model through a cast to the stock data-model interface. Those
 * values become the point's y values and choose its style: the alternate style applies when open
 * is below close. Data-label and tooltip text come from templates parsed and evaluated by the
 * default template syntax engine. Tokens in those templates are resolved by calling back into
 * getTokenValue, which sends each token name to a private helper that answers "name" or "value"
 * paths with an IValue or null. The background shape is built on first request and cached.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StockPointView : _CartesianPointView, IStockPointView
    {
        public _StockPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
            : base(ownerView, data, index, pointStyleBuilder)
        {
        }

        /// <summary>
        /// The point's data model must implement IStockValuePointDataModel; otherwise `as` yields
        /// null and every accessor below that dereferences it throws NullReferenceException.
        /// </summary>
        protected IStockValuePointDataModel _getStockValuePointDataModel()
        {
            return _data() as IStockValuePointDataModel;
        }

        public double? high
        {
            get
            {
                return _getStockValuePointDataModel()._getHigh();
            }
        }
        public double? low
        {
            get
            {
                return _getStockValuePointDataModel()._getLow();
            }
        }
        public double? open
        {
            get
            {
                return _getStockValuePointDataModel()._getOpen();
            }
        }
        public double? close
        {
            get
            {
                return _getStockValuePointDataModel()._getClose();
            }
        }

        /// <summary>
        /// Always returns four entries in the fixed order high, low, open, close, including nulls
        /// for missing values. The isDisplayed flag is not consulted.
        /// </summary>
        public override List<double?> _getYValues(bool isDisplayed)
        {
            var dm = _getStockValuePointDataModel();
            return new List<double?>() { dm._getHigh(), dm._getLow(), dm._getOpen(), dm._getClose() };
        }

        /// <summary>
        /// A stock point is never reported as the series maximum or minimum, whatever its values.
        /// </summary>
        public override bool isMax
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Same rule as isMax: always false for stock points.
        /// </summary>
        public override bool isMin
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True only when both open and close are present and open is strictly below close.
        /// Example: open 10, close 12 gives true; open 12, close 10 or open 10, close 10 gives
        /// false; a missing open or close gives false.
        /// </summary>
        public bool _isAlternate()
        {
            var dm = _getStockValuePointDataModel();
            var open = dm._getOpen();
            var close = dm._getClose();
            if (!open.HasValue || !close.HasValue)
            {
                return false;
            }

            var open2 = open.GetValueOrDefault();
            var close2 = close.GetValueOrDefault();
            return open2 < close2;
        }

        /// <summary>
        /// The alternate style wins only when it is configured and the point is alternate. In every
        /// other case, including an alternate point with no altStyle, the plain style option is
        /// returned.
        /// </summary>
        IDataPointStyleOption _getStockPointStyleOption()
        {
            if ((_getDefinition()._plotConfigOption.altStyle != null) && _isAlternate())
            {
                return _getDefinition()._plotConfigOption.altStyle;
            }
            else
            {
                return _getDefinition()._plotConfigOption.style;
            }
        }
        /// <summary>
        /// The model starts from the option chosen by _getStockPointStyleOption, then the series
        /// style is merged into it, so point-level choices are made first.
        /// </summary>
        protected override _DataPointStyleOptionModel _createStyleModel()
        {
            var styleModel = new _DataPointStyleOptionModel(_getStockPointStyleOption());
            // With no altStyle configured, an alternate point falls back to the plain style. Its
            // fill is cleared here so such points still differ visually from the others.
            if (_isAlternate() && (_getDefinition()._plotConfigOption.altStyle == null))
            {
                styleModel.fill = null;
            }

            var view = _getCartesianSeriesView();
            var seriesModel = view._getCartesianSeriesDataModel();
            _DataPointStyleOptionExtension._mergeToInternalDataPointStyleOption(styleModel, seriesModel._seriesStyle());
            return styleModel;
        }

        /// <summary>
        /// Builds label text only when the plot has text encodings. An explicit label template is
        /// preferred, and the default template built from the encodings is used only when none is
        /// set.
        /// </summary>
        protected override IDataLabelContent _createDataLabelContent()
        {
            List<string> lines;

            var definition = _getCartesianPlotView()._getCartesianPlotDefinition();
            List<IContentEncodingDefinition> encodings = definition._encodingsDefinition._textEncodingDefinitions;
            string customTemplate = null;
            if ((encodings != null) && (encodings.Count > 0))
            {
                customTemplate = _customDataLabelTemplate();
                if (customTemplate == null)
                {
                    customTemplate = _defaultDataLabelTemplate(encodings);
                }
            }
            // A null or empty template means no label at all, and null is returned before the
            // syntax engine is touched.
            if ((customTemplate != null) && (customTemplate != ""))
            {
                var syntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
                var expression = syntaxEngine.parse(customTemplate);
                var plugins = _getDefinition()._plotConfigOption.plugins;
                var pluginInstances = _getDefinition()._pluginCollection;
                // The token proxy is given this view, so tokens in the template resolve through
                // getTokenValue below. Numbers and dates are formatted with the plot's string
                // formatting.
                var tokenProxy = new _PointViewTokenProxy(this, encodings, _getCartesianPlotView()._stringFormatting(), this);
                // Label text uses a text-format proxy built from the label's format option. The
                // tooltip path instead passes this view as the format source.
                var textFormatProxy = new _PointViewTextFormatProxy(text.format, this);
                var str = syntaxEngine.evaluate(expression, new _TemplateProxyAgent(tokenProxy, this, textFormatProxy), plugins, pluginInstances);
                lines = _toLines(str);
            }
            else
            {
                return null;
            }

            // An evaluated template that yields no lines also produces no label rather than an
            // empty one.
            if ((lines != null) && (lines.Count > 0))
            {
                return new _DataLabelContent(lines, this);
            }
            return null;
        }
        /// <summary>
        /// Mirrors _createDataLabelContent, but reads the tooltip encodings and the tooltip
        /// option's template and converts the evaluated text to HTML rather than splitting it into
        /// lines.
        /// </summary>
        public override string _createTooltipHtmlContent(IPlotConfigTooltipOption option)
        {
            var syntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();

            var plotView = _getCartesianPlotView();
            var plotDef = plotView._getCartesianPlotDefinition();
            var encodings = plotDef._encodingsDefinition._tooltipEncodingDefinitions;

            string customTemplate = null;
            if ((encodings != null) && (encodings.Count > 0))
            {
                customTemplate = _customTooltipTemplate(option);
                if (customTemplate == null)
                {
                    customTemplate = _defaultTooltipTemplate(encodings);
                }
            }
            var expression = syntaxEngine.parse(customTemplate);
            var plugins = _getDefinition()._plotConfigOption.plugins;
            var pluginInstances = _getDefinition()._pluginCollection;
            var tokenProxy = new _PointViewTokenProxy(this, encodings, plotView._stringFormatting(), this);
            var str = syntaxEngine.evaluate(expression, new _TemplateProxyAgent(tokenProxy, this, this), plugins, pluginInstances);
            return _toHtml(str);
        }
        /// <summary>
        /// The first line always shows the date token's name and value. After it comes one value
        /// section per distinct aggregate data field, in encoding order, and the lines are joined
        /// with newlines.
        /// </summary>
        protected override string _defaultTooltipTemplate(List<IContentEncodingDefinition> contentDefinitions)
        {
            var lines = new List<string>();
            var usedProperties = new List<string>();

            lines.push("{date.name}: {date.value}");
            foreach (var contentDefinition in contentDefinitions)
            {
                // Only aggregate encodings contribute lines; any other kind of content encoding is
                // skipped silently.
                switch (contentDefinition)
                {
                    case IAggregateContentEncodingDefinition aggregateDefinition:
                        {
                            var property = aggregateDefinition._dataFieldDefinition._dataField._name;
                            // Duplicate field names are skipped. Example: aggregate encodings on
                            // fields "price", "price" and "volume" yield three lines: the date
                            // line, one for price and one for volume.
                            if (!usedProperties.some(usedProperty => usedProperty == property))
                            {
                                var format = aggregateDefinition._dataFieldDefinition._format;
                                lines.push(_EscapedCharacterStringUtility.getTemplateValueSection(property, format, true));
                                usedProperties.push(property);
                            }
                            break;
                        }
                }
            }
            return lines.join("\n");
        }

        /// <summary>
        /// Built lazily on first call and stored in ___backgroundShape. Later calls return that
        /// same instance for as long as the field stays set.
        /// </summary>
        public override IShape _backgroundShape()
        {
            if (___backgroundShape == null)
            {
                ___backgroundShape = _buildCartesianBackgroundShape();
            }
            return ___backgroundShape;

        }

        /// <summary>
        /// Passes the new bounds straight to the base rectangle update.
        /// </summary>
        public void _update(IRectangle rectangle)
        {
            _updateRectangle(rectangle);
        }

        /// <summary>
        /// Backs the "date" token. "name" yields the literal label "date", "value" yields the
        /// point's x value, or null when it has none, and any other path yields null.
        /// </summary>
        private IValue _getDateProperty(string property)
        {
            switch (property)
            {
                case "name":
                    {
                        return new _DataValueInfo((DataValueType)"date", _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        var value = _getXValue();
                        if (value == null)
                        {
                            return null;
                        }
                        return new _DataValueInfo(value, _getCartesianPlotView()._stringFormatting());
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Backs the "high" token with the same name/value pattern as the date token. A missing
        /// high value returns null rather than an empty value.
        /// </summary>
        private IValue _getHighProperty(string property)
        {
            switch (property)
            {
                case "name":
                    {
                        return new _DataValueInfo((DataValueType)"high", _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        double? value = high;
                        if (value != null)
                        {
                            return new _DataValueInfo((DataValueType)value, _getCartesianPlotView()._stringFormatting());
                        }
                        return null;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Backs the "low" token; a missing low value gives null for "value".
        /// </summary>
        private IValue _getLowProperty(string property)
        {
            switch (property)
            {
                case "name":
                    {
                        return new _DataValueInfo((DataValueType)"low", _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        double? value = low;
                        if (value != null)
                        {
                            return new _DataValueInfo((DataValueType)value, _getCartesianPlotView()._stringFormatting());
                        }
                        return null;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Backs the "open" token; a missing open value gives null for "value".
        /// </summary>
        protected IValue _getOpenProperty(string property)
        {
            switch (property)
            {
                case "name":
                    {
                        return new _DataValueInfo((DataValueType)"open", _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        double? value = open;
                        if (value != null)
                        {
                            return new _DataValueInfo((DataValueType)value, _getCartesianPlotView()._stringFormatting());
                        }
                        return null;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Backs the "close" token; a missing close value gives null for "value".
        /// </summary>
        protected IValue _getCloseProperty(string property)
        {
            switch (property)
            {
                case "name":
                    {
                        return new _DataValueInfo((DataValueType)"close", _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        double? value = close;
                        if (value != null)
                        {
                            return new _DataValueInfo((DataValueType)value, _getCartesianPlotView()._stringFormatting());
                        }
                        return null;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Backs the "valueField" token. "name" yields the label of the group's y value definition,
        /// or null when the definition or its label is absent. "value" yields a composite object
        /// holding all four prices.
        /// </summary>
        private IValue _getHLOCProperty(string property)
        {
            var definition = _getCartesianSeriesView()._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            switch (property)
            {
                case "name":
                    {
                        if (definition == null)
                        {
                            return null;
                        }
                        var label = definition._getLabel();
                        if (label == null)
                        {
                            return null;
                        }
                        return new _DataValueInfo((DataValueType)label, _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        var hlocValue = new _HLOCValueInfo(high, low, open, close, _getCartesianPlotView()._stringFormatting());
                        return hlocValue;
                    }
                // Any other path is evaluated by _AnyValueBinding against the composite four-price
                // value and converted to a data value. A null result gives null rather than an
                // empty value.
                default:
                    {
                        IHLOCValue hlocValue = new _HLOCValueInfo(high, low, open, close, _getCartesianPlotView()._stringFormatting());
                        var value = _DataValueTypeExtension._toDataValueType(new _AnyValueBinding(property)._getValue(hlocValue));
                        if (value == null)
                        {
                            return null;
                        }
                        return new _DataValueInfo(value, _getCartesianPlotView()._stringFormatting());
                    }
            }
        }

        /// <summary>
        /// Backs the "xField" token. It gives the same value as the date token, but its name is the
        /// x value definition's label instead of the literal "date", and null when either is
        /// missing.
        /// </summary>
        private IValue _getXFieldProperty(string property)
        {
            switch (property)
            {
                case "name":
                    {
                        var valueDefinition = _getCartesianGroupView()._getCartesianGroupDataModel()._xValueDefinition();
                        if (valueDefinition == null)
                        {
                            return null;
                        }
                        var label = valueDefinition._getLabel();
                        if (label == null)
                        {
                            return null;
                        }
                        return new _DataValueInfo((DataValueType)label, _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        var value = _getXValue();
                        if (value == null)
                        {
                            return null;
                        }
                        return new _DataValueInfo(value, _getCartesianPlotView()._stringFormatting());
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Backs the "categoryField" token. It answers only when the group's x value definition is
        /// a category encoding, and the index picks one of that encoding's data fields.
        /// </summary>
        private IValue _getProperty(string property, double? index)
        {
            var valueDefinition = _getCartesianGroupView()._getCartesianGroupDataModel()._xValueDefinition();
            if (valueDefinition == null || !(valueDefinition is ICartesianCategoryEncodingDefinition))
            {
                return null;
            }
            // A missing index defaults to the first data field.
            if (!index.HasValue)
            {
                index = 0;
            }
            var definition = valueDefinition as ICartesianCategoryEncodingDefinition;
            var dataFieldDefs = definition._dataFieldDefinitions;
            if (dataFieldDefs == null)
            {
                return null;
            }
            // Out-of-range indices return null. Example: with two data fields, index 0 or 1 is
            // accepted and index 2 or -1 gives null.
            if (!((0 <= index) && (index < dataFieldDefs.Count)))
            {
                return null;
            }
            switch (property)
            {
                case "name":
                    {
                        var dataFieldDef = dataFieldDefs.get(index);
                        var label = dataFieldDef._label;
                        if (label == null)
                        {
                            return null;
                        }
                        return new _DataValueInfo((DataValueType)label, _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        var dataFieldDef = dataFieldDefs.get(index);
                        // The field's value for this point is gathered with the List aggregate,
                        // and the result is wrapped unchanged.
                        var value = _getAggregateValue(dataFieldDef._dataField, Aggregate.List);
                        if (value == null)
                        {
                            return null;
                        }
                        return new _DataValueInfo(value, _getCartesianPlotView()._stringFormatting());
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Entry point used by the template token proxy. Each known token goes to its helper with
        /// the path ("name", "value" or another path). Only categoryField uses the index, and
        /// unknown or null tokens give null.
        /// </summary>
        public override IValue getTokenValue(string token, string path, double? index)
        {
            switch (token)
            {
                case "date":
                    {
                        return _getDateProperty(path);
                    }
                case "xField":
                    {
                        return _getXFieldProperty(path);
                    }
                case "valueField":
                    {
                        return _getHLOCProperty(path);
                    }
                case "low":
                    {
                        return _getLowProperty(path);
                    }
                case "high":
                    {
                        return _getHighProperty(path);
                    }
                case "open":
                    {
                        return _getOpenProperty(path);
                    }
                case "close":
                    {
                        return _getCloseProperty(path);
                    }
                case "categoryField":
                    return _getProperty(path, index);
                case null:
                    return null;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Asking for "IStockValuePointModel" returns this view itself. All other interface names
        /// are resolved by the base point view.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IStockValuePointModel":
                    return this;
                default:
                    return base.queryInterface(name);
            }
        }
    }
}

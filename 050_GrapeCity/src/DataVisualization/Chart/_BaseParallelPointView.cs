/*
 * Provides the shared behaviour of a point view in a parallel series: style lookups, the point's
 * shape, its data label and tooltip text, and access to its category and value. Symbol size and
 * shape fall back in order from the point's own style to the owner series view, then the series
 * data model and then the plot configuration. Label and tooltip text are built by parsing a
 * template and evaluating it against proxy objects that call back into getTokenValue,
 * getIdentifierValue and the formatting members. The label and tooltip options are cloned from the
 * plot view the first time they are read and then kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Generic base for parallel point views, with the owner constrained to a parallel series view.
    /// It implements the template, token, identifier and text-format proxy interfaces itself, so
    /// one instance can answer every lookup made while a label or tooltip template is evaluated.
    /// </summary>
    public abstract class _BaseParallelPointView<TOwnerView, TPointDataModel> : _BasePointView<TOwnerView>, IParallelPointView, IParallelPointModel, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
        where TOwnerView : IParallelSeriesView
        where TPointDataModel : IParallelPointDataModel
    {
        /// <summary>
        /// Formatting service handed to every _DataValueInfo and token proxy this view creates, so
        /// all values produced here are formatted through the same instance.
        /// </summary>
        private readonly IStringFormatting _stringFormatting;
        /// <summary>
        /// Cached data label option, filled on the first read of text and returned unchanged after
        /// that.
        /// </summary>
        private GrapeCity.DataVisualization.Options.IDataLabelOption __textOption;

        /// <summary>
        /// Because of the "as" cast, this returns null when the underlying data is not a parallel
        /// point data model.
        /// </summary>
        protected IParallelPointDataModel _getParallelPointDataModel()
        {
            return _data() as IParallelPointDataModel;
        }
        public IParallelSeriesView _getParallelSeriesView()
        {
            return _ownerView;
        }

        public override GrapeCity.DataVisualization.Options.IDataLabelOption text
        {
            get
            {
                // The plot view's data point label option is cloned once through the definition's
                // clone marker, and each later read reuses that copy.
                if (__textOption == null)
                {
                    __textOption = this._getPlotView()._textDefinition().dataLabelCloneMarker._cloneOf(this._getPlotView()._dataPointDataLabelOption());
                }
                return __textOption;
            }
        }

        public override GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption tooltip
        {
            get
            {
                // The tooltip option is built the same way: one clone of the plot's data point
                // tooltip option, kept for later reads.
                if (___tooltipOption == null)
                {
                    ___tooltipOption = _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(this._getPlotView()._dataPointTooltipOption());
                }
                return ___tooltipOption;
            }
        }

        /// <summary>
        /// Reads the swapAxes flag from the plot configuration, reaching the definition through the
        /// owner series view's parallel plot view.
        /// </summary>
        protected bool _getSwapAxes()
        {
            return this._getParallelSeriesView()._getParallelPlotView()._getDefinition()._plotConfigOption.swapAxes;
        }

        /// <summary>
        /// The first level that has a symbolSize value wins. For example, a point style with no
        /// size and a series view style with size 6 gives 6. If no level sets a size, the result is
        /// 10.
        /// </summary>
        public override double _getStyleSymbolSize()
        {
            var dataPointStyle = this._internalStyle();
            if (dataPointStyle != null && dataPointStyle.symbolSize.HasValue)
            {
                return dataPointStyle.symbolSize.Value;
            }
            var ownerStyle = this._ownerView._internalStyle();
            if (ownerStyle != null && ownerStyle.symbolSize.HasValue)
            {
                return ownerStyle.symbolSize.Value;
            }
            var seriesStyle = this._ownerView._getParallelSeriesDataModel()._getSeriesStyle();
            if (seriesStyle != null && seriesStyle.symbolSize.HasValue)
            {
                return seriesStyle.symbolSize.Value;
            }
            var plotStyle = this._getDefinition()._plotConfigOption.style;
            if (plotStyle != null && plotStyle.symbolSize.HasValue)
            {
                return plotStyle.symbolSize.Value;
            }
            return 10;
        }

        /// <summary>
        /// Uses the same fallback order as _getStyleSymbolSize, but a null or empty shape at one
        /// level counts as unset and moves the lookup on. If no level sets a shape, the result is
        /// null.
        /// </summary>
        public override string _getStyleSymbolShape()
        {
            var dataPointStyle = this._internalStyle();
            if (dataPointStyle != null && dataPointStyle.symbolShape != null && dataPointStyle.symbolShape != "")
            {
                return dataPointStyle.symbolShape;
            }
            var ownerStyle = this._ownerView._internalStyle();
            if (ownerStyle != null && ownerStyle.symbolShape != null && ownerStyle.symbolShape != "")
            {
                return ownerStyle.symbolShape;
            }
            var seriesStyle = this._ownerView._getParallelSeriesDataModel()._getSeriesStyle();
            if (seriesStyle != null && seriesStyle.symbolShape != null && seriesStyle.symbolShape != "")
            {
                return seriesStyle.symbolShape;
            }
            var plotStyle = this._getDefinition()._plotConfigOption.style;
            if (plotStyle != null && plotStyle.symbolShape != null && plotStyle.symbolShape != "")
            {
                return plotStyle.symbolShape;
            }
            return null;
        }

        public override IShape _shape()
        {
            // The shape matches the point's layout rectangle, passing the rectangle's center
            // point, width and height to _RectangleShape.
            return new _RectangleShape(this._rectangle().center.x, this._rectangle().center.y, this._rectangle().width, this._rectangle().height, 0);
        }

        override protected IDataLabelContent _createDataLabelContent()
        {
            // Text encodings decide whether a label exists at all. Without any, no template is
            // looked up and the method returns null.
            var t = this._getPlotView()._getDefinition()._getEncodingsDefinition()._textEncodingDefinitions;
            string template = null;
            if (t != null && t.Count > 0)
            {
                // A custom template takes priority. The default template, built from the text
                // encodings, is used only when there is no custom one.
                template = this._customDataLabelTemplate();
                if (template == null)
                {
                    template = this._defaultDataLabelTemplate(t);
                }
            }
            // Both null and empty templates mean the point has no data label.
            if (template == null || template == "")
            {
                return null;
            }
            var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var expression = engine.parse(template);
            var plugins = _getDefinition()._plotConfigOption.plugins;
            var pluginCollection = _getDefinition()._pluginCollection;
            // This view is passed to the token proxy and to the agent, so tokens met during
            // evaluation are resolved through this class's lookup members, formatted with the
            // shared formatting instance.
            var tokenProxy = new _PointViewTokenProxy(this, t, this._stringFormatting, this);
            // Number and date formats come from the cloned label option's format. Reading text
            // here creates that clone if it does not exist yet.
            var textFormatProxy = new _PointViewTextFormatProxy(this.text.format, this);
            var agent = new _TemplateProxyAgent(tokenProxy, this, textFormatProxy);
            var result = engine.evaluate(expression, agent, plugins, pluginCollection);

            // The evaluated result is split into label lines. If there are no lines, the method
            // returns null instead of an empty label.
            var lines = this._toLines(result);

            if (lines == null || lines.Count <= 0)
            {
                return null;
            }
            return new _DataLabelContent(lines, this);
        }

        public override string _createTooltipHtmlContent(GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption option)
        {
            // Tooltip templates follow the same rule as labels: tooltip encodings first, then the
            // custom template for the given option, then the default built from the encodings.
            var t = this._getPlotView()._getDefinition()._getEncodingsDefinition()._tooltipEncodingDefinitions;
            string template = null;
            if (t != null && t.Count > 0)
            {
                template = this._customTooltipTemplate(option);
                if (template == null)
                {
                    template = this._defaultTooltipTemplate(t);
                }
            }
            // Unlike the label path, there is no early exit on a missing template here. The
            // evaluated result is turned into HTML by _toHtml instead of being split into lines.
            var engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var expression = engine.parse(template);
            var plugins = _getDefinition()._plotConfigOption.plugins;
            var pluginCollection = _getDefinition()._pluginCollection;
            var tokenProxy = new _PointViewTokenProxy(this, t, this._stringFormatting, this);
            // Tooltips also take their format from the data label option's format, not from the
            // tooltip option.
            var textFormatProxy = new _PointViewTextFormatProxy(this.text.format, this);
            var agent = new _TemplateProxyAgent(tokenProxy, this, textFormatProxy);
            var result = engine.evaluate(expression, agent, plugins, pluginCollection);

            return this._toHtml(result);
        }

        public override IPlotView _getPlotView()
        {
            // The plot view is always the one owning this point's series view.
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
        /// The category value of the point as text. A null category value gives an empty string.
        /// </summary>
        public string dimension
        {
            get
            {
                GrapeCity.DataVisualization.Options.DataValueType dataValueType = this._getParallelPointDataModel()._getCategoryValue()._getValue();
                if (dataValueType != null)
                {
                    return dataValueType.toString();
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Resolves a valueField token section. "name" gives the data field's label, "value" gives
        /// the point's raw value, and "aggregate" gives the aggregate's name. Any other section, or
        /// a missing data field definition, gives null.
        /// </summary>
        private GrapeCity.DataVisualization.Chart.IValue __getDimensionValue(string a)
        {
            IDataFieldDefinition dataFieldDef = this._getCategoryValue()._getDataFieldDefinition();
            if (dataFieldDef == null)
            {
                return null;
            }
            switch (a)
            {
                case "name":
                    {
                        string n = dataFieldDef._label;
                        if (n == null)
                        {
                            return null;
                        }
                        return new _DataValueInfo(n, this._stringFormatting);
                    }
                case "value":
                    {
                        GrapeCity.DataVisualization.Options.DataValueType dataValueType = this._getParallelPointDataModel()._getValue().rawValue;
                        if (dataValueType == null)
                        {
                            return null;
                        }
                        return new _DataValueInfo(dataValueType, this._stringFormatting);
                    }
                case "aggregate":
                    {
                        var t = this._ownerView._getParallelSeriesDataModel()._getValueDefinition();
                        // When the series value definition is not an aggregate encoding, the
                        // default Aggregate value is the one named.
                        var aggregate = default(GrapeCity.DataVisualization.Options.Aggregate);
                        if (t is IAggregateValueEncodingDefinition)
                        {
                            aggregate = ((IAggregateValueEncodingDefinition)t)._getAggregate().Value;
                        }
                        return new _DataValueInfo(_CastExtension.toAggregateString(aggregate), this._stringFormatting);
                    }
                default:
                    return null;
            }
        }
        /// <summary>
        /// Resolves a categoryField token section, but only when the plot's category encoding is a
        /// parallel category encoding. Otherwise it returns null.
        /// </summary>
        private GrapeCity.DataVisualization.Chart.IValue __getDimensionCategoryValue(string a)
        {
            var t = this._getPlotView()._getDefinition()._getEncodingsDefinition()._getCategoryEncodingDefinition();
            if (t is IParallelCategoryEncodingDefinition)
            {
                var s = (IParallelCategoryEncodingDefinition)t;
                switch (a)
                {
                    case "name":
                        {
                            string n = s._getDataFieldDefinition()._label;
                            if (n == null)
                            {
                                return null;
                            }
                            return new _DataValueInfo(n, this._stringFormatting);
                        }
                    case "value":
                        {
                            var idw = this._getParallelPointDataModel()._getCategoryValue();
                            // The List aggregate over the category data field serves only as a
                            // presence check: a null result makes "value" null. The value actually
                            // returned is the point's own category value.
                            var z = this._getAggregateValue(s._getDataFieldDefinition()._dataField, GrapeCity.DataVisualization.Options.Aggregate.List, null);
                            if (z == null)
                            {
                                return null;
                            }
                            return new _DataValueInfo(idw._getValue(), this._stringFormatting);
                        }
                    default:
                        return null;
                }
            }
            
            return null;
        }
        /// <summary>
        /// Resolves a detailFields token section from the series' detail value. "name" gives its
        /// field label and "value" gives its key. It returns null when there is no detail value or
        /// no definition.
        /// </summary>
        private GrapeCity.DataVisualization.Chart.IValue __getBubbleColorValue(string a)
        {
            var t = this._ownerView._getParallelSeriesDataModel()._getDetailValue();
            if (t != null && t._definition() != null)
            {
                switch (a)
                {
                    case "name":
                        {
                            string n = t._definition()._dataFieldDefinition._label;
                            if (n == null)
                            {
                                return null;
                            }
                            return new _DataValueInfo(n, this._stringFormatting);
                        }
                    case "value":
                        {
                            GrapeCity.DataVisualization.Options.DataValueType k = t._key();
                            if (k == null)
                            {
                                return null;
                            }
                            return new _DataValueInfo(k, this._stringFormatting);
                        }
                    default:
                        return null;
                }
            }
            return null;
        }


        public IValue getTokenValue(string token, string path, double? index)
        {
            if (token == null)
            {
                return null;
            }
            // Only the first dot-separated segment of the path picks the property. For example,
            // "name.first" is treated as "name". The color, shape and size tokens instead pass the
            // full path on to the shared utility.
            var section = ArrayExtension.get(StringExtension.split(path, "."), 0);
            // Token names are matched exactly. Unknown tokens, like a null token, resolve to null.
            switch (token)
            {
                case "valueField":
                    return this.__getDimensionValue(section);
                case "colorField":
                    return _PointViewTokenProxyUtility._getColorFieldProperty(this, this._stringFormatting, path);
                case "shapeField":
                    return _PointViewTokenProxyUtility._getShapeFieldProperty(this, this._stringFormatting, path);
                case "sizeField":
                    return _PointViewTokenProxyUtility._getSizeFieldProperty(this, this._stringFormatting, path);
                case "categoryField":
                    return this.__getDimensionCategoryValue(section);
                case "detailFields":
                    return this.__getBubbleColorValue(section);
                default:
                    return null;
            }
        }

        /// <summary>
        /// This view offers no default format, so formatting relies on formats set explicitly in
        /// the template or option.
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
            return this._stringFormatting;
        }

        public object getIdentifierValue(string identifier)
        {
            return _PointViewIdentifierProxyUtility.getIdentifierValue(this, identifier);
        }

        /// <summary>
        /// Queries for "IParallelPointModel" are answered by this view itself. Every other name
        /// goes to the base class.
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
        /// There is no location by default. Subclasses that place points override this.
        /// </summary>
        public virtual IPoint _getLocation()
        {
            return null;
        }

        /// implements <see cref="IParallelPointModel"/>.<see cref="IParallelPointModel._dirtyLayout"/>
        public virtual void _dirtyLayout()
        {
        }

        /// implements <see cref="IParallelPointModel"/>.<see cref="IParallelPointModel._getCategoryValue"/>
        public IParallelCategoryValueModel _getCategoryValue()
        {
            return this._getParallelPointDataModel()._getCategoryValue();
        }

        /// implements <see cref="IParallelPointModel"/>.<see cref="IParallelPointModel._getValue"/>
        public IDimensionValue _getValue()
        {
            return this._getParallelPointDataModel()._getValue();
        }
    }
}

/*
 * Provides the shared behaviour of a cartesian chart point: a hashed identity, lazily cached label
 * and tooltip options, and label and tooltip text built from templates. Most helpers walk the
 * chain from the series view to its group view and then to the plot view, so a series view must be
 * reachable before identity, label or tooltip methods run. Label and tooltip text follow one path:
 * take the option's custom template, else build a default from the plot's encoding definitions.
 * The template is then parsed and evaluated with the default template engine, the plot's plugins
 * and point-bound token proxies. The result becomes label lines or tooltip HTML.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView
    {
        private readonly List<IOverlayItemView> _overlayItemViews = new List<IOverlayItemView>();

        private System.Nullable<double> _value;

        private IDataLabelOption _dataLabelOption;

        /// <summary>
        /// Starts at 0 and is what _index() reports.
        /// </summary>
        private int _pointIndex = 0;

        private System.Nullable<double> _xNumericValue;

        private string _label;

        private System.Nullable<double> _lowValue;

        private System.Nullable<double> _highValue;

        private IDimensionValue _xDimensionValue;

        private IDimensionValue _yDimensionValue;

        private IDimensionValue _secondaryDimensionValue;

        private bool _isHidden;

        private ICartesianSeriesView _seriesView;

        private bool _isMirrored;

        private _DataScaleFilteredType? _dataScaleFilteredType;

        /// <summary>
        /// Only a dimension that is both linear and value-modifiable receives the value; for any
        /// other dimension the call does nothing.
        /// </summary>
        private void _addDimensionValue(IDimension dimension, IDimensionValue value)
        {
            if (dimension is ILinearDimension && dimension is IValueModifiableDimension)
            {
                ((IValueModifiableDimension)dimension)._addValue(value);
            }
        }

        /// <summary>
        /// Resolves through the group view, which itself resolves through the series view.
        /// </summary>
        protected ICartesianPlotView _getCartesianPlotView()
        {
            return this._getCartesianGroupView()._getCartesianPlotView();
        }

        protected ICartesianGroupView _getCartesianGroupView()
        {
            return this._getCartesianSeriesView()._getCartesianGroupView();
        }

        /// <summary>
        /// Reports the plot's setting, so the answer is the same for every point in one plot.
        /// </summary>
        protected bool _swapAxes()
        {
            return this._getCartesianPlotView()._swapAxes();
        }

        /// <summary>
        /// Returns null when the series data model has no detail value; that null is still
        /// concatenated into the identity.
        /// </summary>
        private DataValueType _getDetailValueKey()
        {
            IDetailValue detailValue = this._getCartesianSeriesView()._getCartesianSeriesDataModel()._detailValue();
            if (detailValue != null)
            {
                return detailValue._key();
            }
            return null;
        }

        protected override string _createIdentityContent()
        {
            string content = "";
            ICartesianPointDataModel pointDataModel = this._getCartesianPointDataModel();
            // The data model's x value wins; the stored _xDimensionValue is used only when no
            // point data model exists.
            IDimensionValue xValue = pointDataModel != null ? pointDataModel._xValue() : this._xDimensionValue;
            // Ordinal x values contribute their hierarchical keys joined by "-", skipping null
            // keys; keys ["2020", "Q1"] give "2020-Q1".
            if (xValue is IOrdinalDimensionValue)
            {
                List<DataValueType> keys = ((IOrdinalDimensionValue)xValue)._hierarchicalKeys;
                int count = keys.Count;
                for (int index = 0; index < count; index++)
                {
                    if (keys[index] != (DataValueType)null)
                    {
                        content += keys[index].toString();
                        if (index < count - 1)
                        {
                            content += "-";
                        }
                    }
                }
            }
            else
            {
                // Other x values use this point's position in the plot's point view list, so the
                // identity depends on that list's order.
                content += Extensions.toString((object)ArrayExtension.indexOf<ICartesianPointView>(this._getCartesianPlotView()._getCartesianPointViews(), this));
            }
            if (this._getCartesianGroupView() != null)
            {
                ICartesianGroupDataModel groupDataModel = this._getCartesianGroupView()._getCartesianGroupDataModel();
                // Mirrored groups append the mirror dimension key, so points on the two mirrored
                // sides with the same x get different identities.
                if (groupDataModel is ICartesianMirrorGroupDataModel)
                {
                    ICartesianMirrorGroupDataModel mirrorGroupDataModel = (ICartesianMirrorGroupDataModel)groupDataModel;
                    content = (DataValueType)content + mirrorGroupDataModel._mirrorDimension()._key();
                }
            }
            content = (DataValueType)content + _getXValue();
            content = (DataValueType)content + this._getDetailValueKey();
            // The y encoding identifier and, when present, its aggregate name separate points that
            // share x and detail keys but show different measures or aggregations.
            IValueEncodingDefinition yValueDefinition = this._getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition();
            content += yValueDefinition._getIdentifier();
            if (yValueDefinition is IAggregateValueEncodingDefinition)
            {
                System.Nullable<Aggregate> aggregate = ((IAggregateValueEncodingDefinition)yValueDefinition)._getAggregate();
                if (aggregate.HasValue)
                {
                    content += _CastExtension.toAggregateString(aggregate.Value);
                }
            }
            else if (yValueDefinition is IXyValueEncodingDefinition)
            {
                IXyValueEncodingDefinition xyDefinition = (IXyValueEncodingDefinition)yValueDefinition;
                content += _CastExtension.toAggregateString(xyDefinition._getAggregate());
            }
            // The "point" prefix is added before hashing the assembled string into the final
            // identity.
            return _Util.HashCode("point" + content);
        }

        public int _index()
        {
            return this._pointIndex;
        }

        public override IDataLabelOption text
        {
            get
            {
                // Built once on first read from the plot's data point label option through the
                // text definition's clone marker, then cached; later reads return the same
                // instance.
                if (this._dataLabelOption == null)
                {
                    this._dataLabelOption = this._getPlotView()._textDefinition().dataLabelCloneMarker._cloneOf(this._getPlotView()._dataPointDataLabelOption());
                }
                return this._dataLabelOption;
            }
        }

        public override IPlotConfigTooltipOption tooltip
        {
            get
            {
                // Same lazy pattern as the label option, cached in the inherited tooltip field.
                if (this.___tooltipOption == null)
                {
                    this.___tooltipOption = _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(this._getPlotView()._dataPointTooltipOption());
                }
                return this.___tooltipOption;
            }
        }

        protected override IDataLabelContent _createDataLabelContent()
        {
            List<IContentEncodingDefinition> definitions = this._getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._textEncodingDefinitions;
            string template = null;
            // With no text encoding definitions the template stays null, so no label is produced
            // even when the option carries a custom template.
            if (definitions != null && definitions.Count > 0)
            {
                template = this._customDataLabelTemplate();
                if (template == null)
                {
                    template = this._defaultDataLabelTemplate(definitions);
                }
            }
            // An empty template is treated the same as a missing one: no label content.
            if (template == null || template == "")
            {
                return null;
            }
            _TemplateSyntaxEngine engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            ITemplateSyntaxExpression expression = engine.parse(template);
            List<IConfigPluginOption> plugins = this._getDefinition()._plotConfigOption.plugins;
            PluginCollection pluginCollection = this._getDefinition()._pluginCollection;
            // The token proxy resolves template tokens against this point's encodings using the
            // plot's string formatting; the format proxy applies the label option's format.
            _PointViewTokenProxy tokenProxy = new _PointViewTokenProxy(this, definitions, this._getCartesianPlotView()._stringFormatting(), this);
            _PointViewTextFormatProxy textFormatProxy = new _PointViewTextFormatProxy(this.text.format, this);
            string content = engine.evaluate(expression, new _TemplateProxyAgent(tokenProxy, this, textFormatProxy), plugins, pluginCollection);
            // If evaluation yields no lines the point gets no label rather than an empty one.
            List<string> lines = this._toLines(content);
            if (lines == null || lines.Count <= 0)
            {
                return null;
            }
            return new _DataLabelContent(lines, this);
        }

        /// <summary>
        /// Returns the label option's template or null, which tells the caller to fall back to the
        /// default template.
        /// </summary>
        protected override string _customDataLabelTemplate()
        {
            IDataLabelOption option = this.text;
            if (option == null || option.template == null)
            {
                return null;
            }
            return option.template;
        }

        /// <summary>
        /// Adds one section per distinct field name among aggregate definitions, and the first
        /// definition's format wins; aggregates on "Sales", "Sales" and "Profit" give two sections
        /// joined by "; ". Non-aggregate definitions add nothing.
        /// </summary>
        protected override string _defaultDataLabelTemplate(List<IContentEncodingDefinition> contentDefinitions)
        {
            List<string> sections = new List<string>();
            List<string> names = new List<string>();
            foreach (IContentEncodingDefinition definition in contentDefinitions)
            {
                if (definition is IAggregateContentEncodingDefinition)
                {
                    IAggregateContentEncodingDefinition aggregateDefinition = (IAggregateContentEncodingDefinition)definition;
                    string name = aggregateDefinition._dataFieldDefinition._dataField._name;
                    // Name comparison uses plain string equality, so names differing only in case
                    // count as distinct.
                    if (!names.some(existing => existing == name))
                    {
                        string format = aggregateDefinition._dataFieldDefinition._format;
                        sections.push(_EscapedCharacterStringUtility.getTemplateValueSection(name, format, false));
                        names.push(name);
                    }
                }
            }
            return sections.join("; ");
        }

        public override string _createTooltipHtmlContent(IPlotConfigTooltipOption option)
        {
            List<IContentEncodingDefinition> definitions = this._getCartesianPlotView()._getCartesianPlotDefinition()._encodingsDefinition._tooltipEncodingDefinitions;
            string template = null;
            // Template selection mirrors the label path but uses the tooltip encoding definitions
            // and the option passed in.
            if (definitions != null && definitions.Count > 0)
            {
                template = this._customTooltipTemplate(option);
                if (template == null)
                {
                    template = this._defaultTooltipTemplate(definitions);
                }
            }
            _TemplateSyntaxEngine engine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            ITemplateSyntaxExpression expression = engine.parse(template);
            List<IConfigPluginOption> plugins = this._getDefinition()._plotConfigOption.plugins;
            PluginCollection pluginCollection = this._getDefinition()._pluginCollection;
            _PointViewTokenProxy tokenProxy = new _PointViewTokenProxy(this, definitions, this._getCartesianPlotView()._stringFormatting(), this);
            // The point itself fills the text format slot here, unlike the label path, which
            // passes a format proxy.
            string content = engine.evaluate(expression, new _TemplateProxyAgent(tokenProxy, this, this), plugins, pluginCollection);
            // The evaluated text is converted by _toHtml before it is returned.
            return this._toHtml(content);
        }
    }
}

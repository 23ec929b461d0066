using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _SankeyFlowView : _BasePointView<ISankeyPlotView>, ISankeyFlowView, ISankeyFlowModel, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
    {
        #region 属性

        public override GrapeCity.DataVisualization.Options.ElementType type
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ElementType.Flow;
            }
        }

        public override IViewModel parent
        {
            get
            {
                return this._getPlotView();
            }
        }

        public Double? value
        {
            get
            {
                return this._weight;
            }
        }

        public Double? _weight {get;private set;}
        #endregion

        #region 方法

        public abstract ISankeyPlotView _getSankeyPlotView();

        public abstract ISankeyNodeView _getSourceNodeView();

        public abstract ISankeyNodeView _getTargetNodeView();

        public abstract int _getIndex();

        public ISankeyFlowModel _toSankeyFlowModel()
        {
            return this;
        }

        public double _getShowWeight()
        {
            return this._showWeight;
        }

        public override IPlotView _getPlotView()
        {
            return this._ownerView;
        }
        #endregion

        #region 非公开
        private readonly GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption _tooltipOption;
        private readonly IStringFormatting _stringFormatting;
        protected IPath _flowPath;
        private Double _showWeight;
        private IColor _colorValue;

        public IColor _color {
            get{ return this._colorValue; }
            set{ this._colorValue = value; }
        }

        public override GrapeCity.DataVisualization.Options.IDataLabelOption text {
            get{ return null; }
        }

        public override GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption tooltip {
            get{ return this._tooltipOption; }
        }

        public override ITooltipContent _tooltipContent()
        {
            string tooltipText = this._customTooltip(this, this._tooltipOption);
            if (tooltipText == null || tooltipText.Length <= 0)
            {
                return null;
            }
            IStyle tooltipStyle = this._tooltipStyle();
            return new _TextTooltipContent(tooltipText, tooltipStyle);
        }

        public override IQueryInterface queryInterface(string name)
        {
            do
            {
                if ((name == "ISankeyFlowModel"))
                {
                    return this;
                }
                if ((name == "ISankeyFlowView"))
                {
                    return this;
                }
            }while(false);
            return base.queryInterface(name);
        }

        protected override _DataPointStyleOptionModel _createStyleModel()
        {
            return new _DataPointStyleOptionModel(this._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.style);
        }

        #endregion

        private GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption _cloneFlowTooltipOption(ISankeyPlotDefinition sankeyPlotDefinition)
        {
            var flowTooltipOption = sankeyPlotDefinition._getFlowTooltipOption();
            if (flowTooltipOption != null)
            {
                return _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(flowTooltipOption);
            }
            return null;
        }

        private string _customTooltip(ISankeyFlowView view, GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption flowTooltipOption)
        {
            var sankeyPlotDefinition = view._getSankeyPlotView()._getSankeyPlotDefinition();
            var tooltipTemplate = this._tooltipTemplate(flowTooltipOption, sankeyPlotDefinition._encodingsDefinition._tooltipEncodingDefinitions);
            if (tooltipTemplate == null)
            {
                return null;
            }

            var templateSyntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var tooltipConfigExp = templateSyntaxEngine.parse(tooltipTemplate);
            var pluginConfigs = sankeyPlotDefinition._plotConfigOption.plugins;
            var pluginFunctions = sankeyPlotDefinition._pluginCollection;
            var pointViewDataSource = this._getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition._tooltipEncodingDefinitions;
            var proxy = new _PointViewTokenProxy(this, pointViewDataSource, this._stringFormatting, this);
            var value = templateSyntaxEngine.evaluate(tooltipConfigExp, new _TemplateProxyAgent(proxy, this, this), pluginConfigs, pluginFunctions);

            return this._toHtml(value);
        }

        private string _tooltipTemplate(GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption flowBoxTooltipOption, List<IContentEncodingDefinition> tooltipEncodingDefinitions)
        {
            if (tooltipEncodingDefinitions == null || tooltipEncodingDefinitions.Count <= 0)
            {
                return null;
            }

            if (flowBoxTooltipOption != null && flowBoxTooltipOption.template != null)
            {
                return flowBoxTooltipOption.template;
            }

            return this._defaultTooltipTemplate(tooltipEncodingDefinitions);
        }

        private string _defaultTooltipTemplate(List<IContentEncodingDefinition> tooltipEncodingDefinitions)
        {
            var templateItems = new List<string>();
            templateItems.push("{sourceNode} -> {targetNode}: {valueField.value}");

            var measures = new List<string>();

            foreach (var e in tooltipEncodingDefinitions)
            {
                if ((e is IAggregateContentEncodingDefinition))
                {
                    var aggregateFieldEncodingDefinition = (e as IAggregateContentEncodingDefinition);
                    var valueFieldName = aggregateFieldEncodingDefinition._dataFieldDefinition._dataField._name;

                    if (measures.some(measure => measure == valueFieldName))
                    {
                        continue;
                    }

                    var valueFormat = aggregateFieldEncodingDefinition._dataFieldDefinition._format;
                    templateItems.push(_EscapedCharacterStringUtility.getTemplateValueSection(valueFieldName, valueFormat, true));
                    measures.push(valueFieldName);
                }
            }

            return templateItems.join("\n");
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            do
            {
                if ((this._zLevel != currentZLevel))
                {
                    return null;
                }
                var pathUtil = new _PathUtil();
                var styleInfo = this._pointStyleBuilder._buildPointStyle(this);
                var strokeWidth = this._getLineWidthPixel(styleInfo.strokeWidth);
                if ((this._flowPath != null && (pathUtil.contain(this._flowPath, point.x, point.y) || pathUtil.containStroke(this._flowPath, strokeWidth, point.x, point.y))))
                {
                    var hitTestResult = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.Flow, null);
                    if ((prediction == null))
                    {
                        return hitTestResult;
                    }
                    else if ((prediction.predicate(hitTestResult)))
                    {
                        return hitTestResult;
                    }
                    return null;
                }
            }while(false);
            return base._hitTest(point, currentZLevel, prediction);
        }

        private double _getLineWidthPixel(double? lineWidth)
        {
            if (!lineWidth.HasValue)
            {
                lineWidth = 1;
            }
            if (lineWidth < 10)
            {
                return 5;
            }
            return lineWidth.Value / 2;
        }

        private double _getLineWidthPixel(Double? lineWidth, IPlotDefinition plotDefinition)
        {
            var showNulls = plotDefinition._plotOption.config.showNulls;
            var showNaNs = plotDefinition._plotOption.config.showNaNs;

            if (!lineWidth.HasValue && showNulls == GrapeCity.DataVisualization.Options.ShowNulls.Zeros)
            {
                return (double)0;
            }
            if (Functions.isNaN(lineWidth) && showNaNs == GrapeCity.DataVisualization.Options.ShowNulls.Zeros)
            {
                return (double)0;
            }
            return (double)lineWidth.Value;
        }

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            if (!(syntaxExpression is ITokenSyntaxExpression))
            {
                return null;
            }
            var token = (syntaxExpression as ITokenSyntaxExpression).token;
            var path = (syntaxExpression as ITokenSyntaxExpression).path;
            var encodingsDefinition = this._getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition;
            if ((token == "sourceNode"))
            {
                return encodingsDefinition._getSankeyCategoryEncodingDefinition()._fromFieldDefinition._format;
            }
            if ((token == "targetNode"))
            {
                return encodingsDefinition._getSankeyCategoryEncodingDefinition()._toFieldDefinition._format;
            }
            if ((token == "valueField" && path == "value"))
            {
                return (encodingsDefinition._valueEncodingDefinitions.get(0) as IAggregateValueEncodingDefinition)._getDataFieldDefinition()._format;
            }
            foreach (var encodingDefinition in encodingsDefinition._tooltipEncodingDefinitions)
            {
                if ((encodingDefinition is IAggregateContentEncodingDefinition))
                {
                    var dataFieldDefinition = (encodingDefinition as IAggregateContentEncodingDefinition)._dataFieldDefinition;
                    if ((token == dataFieldDefinition._dataField._name))
                    {
                        return dataFieldDefinition._format;
                    }
                }
            }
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

        private IValue _getMeasureNameValueFromTooltipTemplate(List<string> path)
        {
            var field = path.shift();
            var fieldDefinition = this._getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition._valueEncodingDefinitions.get(0) as IAggregateValueEncodingDefinition;
            switch (field)
            {
                case "name":
                    var valueName = fieldDefinition._getLabel();
                    if (valueName != null)
                    {
                        return new _DataValueInfo((GrapeCity.DataVisualization.Options.DataValueType)valueName, this._stringFormatting);
                    }
                    break;
                case "value":
                    var aggregateType = fieldDefinition._getAggregate();
                    if (!aggregateType.HasValue)
                    {
                        aggregateType = GrapeCity.DataVisualization.Options.Aggregate.List;
                    }

                    var dataValue = this._getAggregateValue(fieldDefinition._getDataFieldDefinition()._dataField, aggregateType, null);
                    if (dataValue != (GrapeCity.DataVisualization.Options.DataValueType)null)
                    {
                        return new _DataValueInfo(dataValue, this._stringFormatting);
                    }
                    break;
                case "aggregate":
                    var aggregate = fieldDefinition._getAggregate();
                    if (aggregate.HasValue)
                    {
                        var aggregateString = _CastExtension.toAggregateString(aggregate.Value);
                        if (aggregateString != null)
                        {
                            return new _DataValueInfo((GrapeCity.DataVisualization.Options.DataValueType)aggregateString, this._stringFormatting);
                        }
                    }
                    break;
                default:

                    break;
            }
            return null;
        }


        private IValue _getTwoMeasuresValueFromTooltipTemplate(List<string> path)
        {
            var field = path.shift();
            var encodings = this._getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition;
            var fromSankeyFieldDefinition = encodings._getSankeyCategoryEncodingDefinition()._fromFieldDefinition;
            var toSankeyFieldDefinition = encodings._getSankeyCategoryEncodingDefinition()._toFieldDefinition;
            switch (field)
            {
                case "name":
                    var nameText = fromSankeyFieldDefinition._label + "-" + toSankeyFieldDefinition._label;
                    return new _DataValueInfo((GrapeCity.DataVisualization.Options.DataValueType)nameText, this._stringFormatting);
                case "value":
                    var sourceNodeValue = this._getAggregateValue(fromSankeyFieldDefinition._dataField, GrapeCity.DataVisualization.Options.Aggregate.List, null);
                    var targetNodeValue = this._getAggregateValue(toSankeyFieldDefinition._dataField, GrapeCity.DataVisualization.Options.Aggregate.List, null);
                    if (sourceNodeValue != (GrapeCity.DataVisualization.Options.DataValueType)null && targetNodeValue != (GrapeCity.DataVisualization.Options.DataValueType)null)
                    {
                        var temp = this._stringFormatting.format(fromSankeyFieldDefinition._format, sourceNodeValue, null);
                        var temp2 = this._stringFormatting.format(toSankeyFieldDefinition._format, targetNodeValue, null);
                        return new _DataValueInfo((GrapeCity.DataVisualization.Options.DataValueType)(temp + ", " + temp2), this._stringFormatting);
                    }
                    break;
                default:

                    break;
            }
            return null;
        }

        public IValue getTokenValue(string token, string path, double? index)
        {
            List<string> pathArray = null;
            do
            {
                if ((token == null))
                {
                    break;
                }
                switch (token)
                {
                    case "sourceNode":
                        return new _DataValueInfo(this._getSourceNodeView()._value, this._stringFormatting);
                    case "targetNode":
                        GrapeCity.DataVisualization.Options.DataValueType dataValueType = null;
                        if (this._getTargetNodeView() != null)
                        {
                            dataValueType = this._getTargetNodeView()._value;
                        }
                        return new _DataValueInfo(dataValueType, this._stringFormatting);
                    default:
                        pathArray = path.split(".");
                        if (token == "valueField")
                        {
                            return this._getMeasureNameValueFromTooltipTemplate(pathArray);
                        }
                        if (token == "categoryField")
                        {
                            return this._getTwoMeasuresValueFromTooltipTemplate(pathArray);
                        }
                        break;
                }

            }while(false);
            return null;
        }

        public object getIdentifierValue(string identifier)
        {
            return _PointViewIdentifierProxyUtility.getIdentifierValue(this, identifier);
        }
    }
}

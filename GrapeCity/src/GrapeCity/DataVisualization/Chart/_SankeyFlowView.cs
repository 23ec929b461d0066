/*
 * Models one flow (link) between two Sankey nodes. It keeps the flow's weight, builds the flow's
 * tooltip text from a template, hit-tests the flow's path, and resolves template tokens such as
 * sourceNode, targetNode, valueField and categoryField. The constructor captures the weight, the
 * flow tooltip option and a string formatter. When a tooltip is requested, the flow picks a
 * template (the option's own, or a default built from the tooltip encodings), parses it and
 * evaluates it with this view acting as token, identifier and format provider. Subclasses supply
 * the plot view, the source and target node views and the index, and may set _flowPath for
 * hit-testing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _SankeyFlowView : _BasePointView<ISankeyPlotView>, ISankeyFlowView, ISankeyFlowModel, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
	{
		private readonly IPlotConfigTooltipOption _flowTooltipOption;
		private readonly IStringFormatting _stringFormatting;
		/// <summary>
		/// Outline of the drawn flow, assigned by derived classes; while it stays null, hit-testing
		/// defers entirely to the base point view.
		/// </summary>
		protected IPath _flowPath = null;
		/// <summary>
		/// Weight used for display, with a missing weight mapped to 0; value and _weight keep the
		/// raw nullable weight.
		/// </summary>
		private double _showWeight;

		/// <summary>
		/// Creates the view of one flow. The weight comes from the flow data; the tooltip option is
		/// a clone of the plot's flow tooltip option, and the formatter is built from the plot's
		/// plugins.
		/// </summary>
		protected _SankeyFlowView(ISankeyPlotView plotView, ISankeyFlowDataModel data, IPointStyleBuilder pointStyleBuilder)
			: base(plotView, data, pointStyleBuilder)
		{
			this._weight = data._weight;
			// Example: a flow whose data weight is null gets _weight null but _showWeight 0.
			this._showWeight = data._weight ?? 0d;
			// Null when the plot defines no flow tooltip option; tooltip then returns null, and
			// the default template is used.
			this._flowTooltipOption = this._cloneFlowTooltipOption(plotView._getSankeyPlotDefinition());
			// Built once per flow from the plot's plugins, and reused for every token value and
			// format call below.
			this._stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, plotView._getDefinition()._pluginCollection);
		}

		/// <summary>
		/// 值。
		/// </summary>
		public double? value
		{
			// Raw weight, which can be null, unlike _getShowWeight.
			get
			{
				return _weight;
			}
		}

		/// <summary>
		/// 权重。
		/// @ignore
		/// </summary>
		public double? _weight
		{
			get;
			private set;
		}

		/// <summary>
		/// The view is its own flow model, so it returns itself.
		/// </summary>
		public ISankeyFlowModel _toSankeyFlowModel()
		{
			return this;
		}

		public abstract ISankeyPlotView _getSankeyPlotView();

		public abstract ISankeyNodeView _getSourceNodeView();

		public abstract ISankeyNodeView _getTargetNodeView();

		public abstract int _getIndex();

		public IColor _color { get; set; } = null;

		public double _getShowWeight()
		{
			return this._showWeight;
		}

		public override ElementType ElementKind
		{
			get
			{
				return ElementType.Flow;
			}
		}

		/// <summary>
		/// A flow's parent in the view tree is the owning plot view, not a node.
		/// </summary>
		public override IViewModel parent
		{
			get
			{
				return _getPlotView();
			}
		}

		public override IPlotView _getPlotView()
		{
			return _ownerView;
		}

		/// <summary>
		/// Flows carry no data label, so no label option is exposed.
		/// </summary>
		public override IDataLabelOption text
		{
			get
			{
				return null;
			}
		}

		public override IPlotConfigTooltipOption tooltip
		{
			get
			{
				return this._flowTooltipOption;
			}
		}

		/// <summary>
		/// Returns null when no template is available or the template evaluates to an empty string,
		/// so no tooltip is shown for this flow.
		/// </summary>
		public override ITooltipContent _tooltipContent()
		{
			var html = this._buildTooltipHtml(this, this._flowTooltipOption);

			if (html != null && html.Length > 0)
			{
				IStyle tooltipStyle = _tooltipStyle();
				return new _TextTooltipContent(html, tooltipStyle);
			}

			return null;
		}

		/// <summary>
		/// Both Sankey flow interface names resolve to this object; any other name goes to the base
		/// lookup.
		/// </summary>
		public override IQueryInterface queryInterface(string name)
		{
			if (name == "ISankeyFlowModel")
			{
				return this;
			}
			else if (name == "ISankeyFlowView")
			{
				return this;
			}

			return base.queryInterface(name);
		}

		/// <summary>
		/// Every flow reads its style from the plot's flow style option, so all flows share one
		/// style source.
		/// </summary>
		protected override _DataPointStyleOptionModel _createStyleModel()
		{
			return new _DataPointStyleOptionModel(_getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().flow.style);
		}

		private IPlotConfigTooltipOption _cloneFlowTooltipOption(ISankeyPlotDefinition plotDefinition)
		{
			var flowTooltipOption = plotDefinition._getFlowTooltipOption();
			if (flowTooltipOption != null)
			{
				return _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(flowTooltipOption);
			}
			return null;
		}

		/// <summary>
		/// Picks a template, parses it, evaluates it against this flow with the plot's plugins, and
		/// converts the result to HTML. The node argument is used only to reach the plot
		/// definition; token values come from this instance.
		/// </summary>
		private string _buildTooltipHtml(ISankeyFlowView node, IPlotConfigTooltipOption tooltipOption)
		{
			var plotDefinition = node._getSankeyPlotView()._getSankeyPlotDefinition() as ISankeyPlotDefinition;

			// Null when the plot has no tooltip encodings, which suppresses the tooltip even if a
			// custom template is set.
			var template = this._getTooltipTemplate(tooltipOption, plotDefinition._encodingsDefinition._tooltipEncodingDefinitions);

			if (template == null)
				return null;

			var templateEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();

			var templateSyntaxExpression = templateEngine.parse(template);

			var plugins = plotDefinition._plotConfigOption.plugins;
			var pluginCollection = plotDefinition._pluginCollection;

			var tooltipEncodingDefinitions = _getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition._tooltipEncodingDefinitions;

			var templateProxy = new _PointViewTokenProxy(this, tooltipEncodingDefinitions, _stringFormatting, this);

			var content = templateEngine.evaluate(templateSyntaxExpression, new _TemplateProxyAgent(templateProxy, this, this), plugins, pluginCollection);

			return _toHtml(content);
		}

		private string _getTooltipTemplate(IPlotConfigTooltipOption tooltip, List<IContentEncodingDefinition> tooltipEncodingDefinitions)
		{
			// Encodings are checked before the custom template, so an empty encoding list always
			// yields no tooltip.
			if (tooltipEncodingDefinitions == null || tooltipEncodingDefinitions.Count <= 0)
			{
				return null;
			}

			if (tooltip != null && tooltip.template != null)
			{
				return tooltip.template;
			}

			return this._buildDefaultTooltipTemplate(tooltipEncodingDefinitions);
		}

		/// <summary>
		/// The first line shows source, target and aggregated value; each distinct aggregate
		/// tooltip field then adds a line. Example: encodings on fields A, B, A give three lines:
		/// the header, A, then B.
		/// </summary>
		private string _buildDefaultTooltipTemplate(List<IContentEncodingDefinition> tooltipEncodingDefinitions)
		{
			var strings = new List<string>();
			strings.push("{sourceNode} -> {targetNode}: {valueField.value}");

			var fieldNames = new List<string>();

			foreach (var tooltipEncoding in tooltipEncodingDefinitions)
			{
				if (tooltipEncoding is IAggregateContentEncodingDefinition)
				{
					var item = new { fieldName = (tooltipEncoding as IAggregateContentEncodingDefinition)._dataFieldDefinition._dataField._name };
					// Fields are deduplicated by name, so the format of the first encoding for a
					// field wins.
					if (!fieldNames.some(g => g == item.fieldName))
					{
						var format = (tooltipEncoding as IAggregateContentEncodingDefinition)._dataFieldDefinition._format;
						strings.push(_EscapedCharacterStringUtility.getTemplateValueSection(item.fieldName, format, true));
						fieldNames.push(item.fieldName);
					}
				}
			}

			return strings.join("\n");
		}

		/// <summary>
		/// Only a flow on the current z-level can be hit. A point inside the path or within the
		/// stroke tolerance gives a Flow result. If the prediction rejects that result, null is
		/// returned rather than falling back to the base test.
		/// </summary>
		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (this._zLevel == currentZLevel)
			{
				var pathUtil = new _PathUtil();
				var style = this._pointStyleBuilder._buildPointStyle(this);
				// Tolerance depends on the stroke width of the style built for this flow, so wide
				// flows are easier to hit.
				var contailnerSize = _getStrokeHitTolerance(style.strokeWidth);

				if (this._flowPath == null)
				{
					return base._hitTest(point, currentZLevel, prediction);
				}

				if (pathUtil.contain(this._flowPath, point.x, point.y) || pathUtil.containStroke(this._flowPath, contailnerSize, point.x, point.y))
				{
					var result = new HitTestResult(point, this, this, ElementType.Flow, null);

					if (prediction == null || prediction.predicate(result))
					{
						return result;
					}

					return null;
				}

				return base._hitTest(point, currentZLevel, prediction);
			}

			return null;
		}

		/// <summary>
		/// Half the stroke width, with a floor of 5. Examples: a null width counts as 1 and gives
		/// 5, a width of 4 gives 5, and a width of 20 gives 10.
		/// </summary>
		private double _getStrokeHitTolerance(double? strokeWidth)
		{
			if (strokeWidth == null)
			{
				strokeWidth = 1;
			}

			if (strokeWidth < 10)
			{
				return 5;
			}

			return strokeWidth.Value / 2;
		}

		private double _getValueOrZero(double? value, IPlotDefinition plotDefinition)
		{
			var showNulls = plotDefinition._plotOption.config.showNulls;
			var showNaNs = plotDefinition._plotOption.config.showNaNs;

			if (value == null && showNulls == ShowNulls.Zeros)
			{
				return 0;
			}

			if (TypeScript.Functions.isNaN(value) && showNaNs == ShowNulls.Zeros)
			{
				return 0;
			}

			return value.Value;
		}

		/// <summary>
		/// Lookup order: sourceNode uses the from-field format, targetNode uses the to-field
		/// format, and valueField.value uses the first value encoding's format. Otherwise the
		/// format of the aggregate tooltip field named like the token is used. Expressions that are
		/// not tokens get null.
		/// </summary>
		public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
		{
			if (syntaxExpression is ITokenSyntaxExpression)
			{
				var token = (syntaxExpression as ITokenSyntaxExpression).token;

				var path = (syntaxExpression as ITokenSyntaxExpression).path;

				var config = _getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition;

				if (token == "sourceNode")
				{
					return config._getSankeyCategoryEncodingDefinition()._fromFieldDefinition._format;
				}
				else if (token == "targetNode")
				{
					return config._getSankeyCategoryEncodingDefinition()._toFieldDefinition._format;
				}
				else if (token == "valueField" && path == "value")
				{
					// Only the first value encoding is consulted; Sankey flows use a single value.
					return (config._valueEncodingDefinitions.get(0) as IAggregateValueEncodingDefinition)._getDataFieldDefinition()._format;
				}

				foreach (var item in config._tooltipEncodingDefinitions)
				{
					if (item is IAggregateContentEncodingDefinition)
					{
						var dataFieldDefinition = (item as IAggregateContentEncodingDefinition)._dataFieldDefinition;
						if (token == dataFieldDefinition._dataField._name)
						{
							var format = dataFieldDefinition._format;
							return format;
						}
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
			return _stringFormatting;
		}

		/// <summary>
		/// Node tokens return the node views' raw values, and a missing target view yields a null
		/// value. For valueField and categoryField, the path is split on dots and only its first
		/// segment is used. Unknown tokens, or a null token, give null.
		/// </summary>
		public IValue getTokenValue(string token, string path, double? index)
		{
			if (token != null)
			{
				if (token == "sourceNode")
				{
					return new _DataValueInfo(_getSourceNodeView()._value, _stringFormatting);
				}
				else if (token == "targetNode")
				{
					DataValueType targetValue = null;
					if (_getTargetNodeView() != null)
					{
						targetValue = _getTargetNodeView()._value;
					}
					return new _DataValueInfo(targetValue, _stringFormatting);
				}

				var keys = StringExtension.split(path, ".");

				if (token == "valueField")
				{
					return _getValueFieldTokenValue(keys);
				}
				else if (token == "categoryField")
				{
					return _getCategoryFieldTokenValue(keys);
				}
			}
			return null;
		}

		public object getIdentifierValue(string identifier)
		{
			return _PointViewIdentifierProxyUtility.getIdentifierValue(this, identifier);
		}

		/// <summary>
		/// With the path name, returns the two field labels joined by a hyphen, e.g. "From-To".
		/// With the path value, returns this flow's from and to values, each formatted with its own
		/// field format and joined by ", ". Returns null if either value is missing or the path is
		/// anything else.
		/// </summary>
		private IValue _getCategoryFieldTokenValue(List<string> keys)
		{
			var path = keys.shift();

			var plot = this._getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition._getSankeyCategoryEncodingDefinition();
			var fromFieldDefinition = plot._fromFieldDefinition;
			var toFieldDefinition = plot._toFieldDefinition;

			if (path == "name")
			{
				string value = fromFieldDefinition._label + "-" + toFieldDefinition._label;
				return new _DataValueInfo((DataValueType)value, _stringFormatting);
			}
			else if (path == "value")
			{
				var fromValue = _getAggregateValue(fromFieldDefinition._dataField, Aggregate.List, null);
				var toValue = _getAggregateValue(toFieldDefinition._dataField, Aggregate.List, null);
				if (fromValue != null && toValue != null)
				{
					var formatFrom = _stringFormatting.format(fromFieldDefinition._format, fromValue, null);
					var formatTo = _stringFormatting.format(toFieldDefinition._format, toValue, null);
					return new _DataValueInfo((DataValueType)(formatFrom + ", " + formatTo), _stringFormatting);
				}
			}
			return null;
		}

		/// <summary>
		/// With the path name, returns the value encoding's label. With value, returns the
		/// aggregated data value. With aggregate, returns the aggregate's name. Each case returns
		/// null when its result is missing.
		/// </summary>
		private IValue _getValueFieldTokenValue(List<string> keys)
		{
			var path = keys.shift();

			var valueExpression = this._getSankeyPlotView()._getSankeyPlotDefinition()._encodingsDefinition._valueEncodingDefinitions.get(0) as IAggregateValueEncodingDefinition;

			if (path == "name")
			{
				string label = valueExpression._getLabel();
				if (label != null)
				{
					return new _DataValueInfo((DataValueType)label, _stringFormatting);
				}
			}
			else if (path == "value")
			{
				// With no explicit aggregate, the values are listed rather than combined.
				var aggregate = valueExpression._getAggregate() != null ? valueExpression._getAggregate() : Aggregate.List;
				var dataValueType = valueExpression._getDataFieldDefinition()._dataField;
				var value = _getAggregateValue(dataValueType, aggregate, null);
				if (value != null)
				{
					return new _DataValueInfo(value, _stringFormatting);
				}
			}
			else if (path == "aggregate")
			{
				// Unlike the value path, no default applies here: a missing aggregate gives null.
				var aggregate = valueExpression._getAggregate();
				if (aggregate != null)
				{
					string aggregateString = _CastExtension.toAggregateString(aggregate.Value);
					if (aggregateString != null)
					{
						return new _DataValueInfo((DataValueType)aggregateString, _stringFormatting);
					}
				}
			}

			return null;
		}
	}
}

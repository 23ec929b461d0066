/*
 * Builds the rendered form of a map vector layer from its report definition. One spatial element
 * is created per entry of the spatial data provider, by the derived class's CreateElement, and
 * only when Elements is first read. Color, size and marker rules are built from the definition and
 * fed the values computed over the data entries' scopes; each element's scope is later matched
 * against them through LookupRuleValue. CreateMarker combines a marker template with those rules
 * into a marker whose properties are evaluated on first read. ProcessRule and CreateLegendItem
 * turn a rule's ranges into legend items, picking the item shape by the rule's value type.
 */
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Map;

[EditorBrowsable(EditorBrowsableState.Never)]
public abstract class MapVectorLayer : MapLayer, IMapVectorLayer
{
	/// <summary>
	/// Passed in unevaluated and exposed to derived classes as the same Lazy, so the value is
	/// computed at most once and only if some code reads it.
	/// </summary>
	private readonly Lazy<double> _shadowIntensity;

	private readonly ISpatialDataProvider _dataProvider;

	private readonly IStyleFactory _styleFactory;

	private readonly IMapImageLocator _imageLocator;

	private readonly IActionFactory _actionFactory;

	/// <summary>
	/// Built on first read of Elements, so the provider's Data is enumerated then, not during
	/// construction.
	/// </summary>
	private readonly Lazy<IItemCollection<IMapSpatialElement>> _elements;

	public IEnumerable<IMapSpatialElement> Elements => _elements.Value;

	public string? DataElementName { get; private set; }

	public abstract IEnumerable<IMapColorScaleElement> ColorScaleElements { get; }

	public DataElementOutput DataElementOutput { get; private set; }

	protected Lazy<double> ShadowIntensity => _shadowIntensity;

	internal ISpatialDataProvider DataProvider => _dataProvider;

	protected IStyleFactory StyleFactory => _styleFactory;

	internal MapVectorLayer(GrapeCity.ActiveReports.PageReportModel.MapVectorLayer definition, IExpressionEvaluatorService scope, ISpatialDataProvider dataProvider, IStyleFactory styleFactory, IMapImageLocator imageLocator, IActionFactory actionFactory, Lazy<double> shadowIntensity)
		: base(definition, scope)
	{
		// Only these two dependencies are checked; actionFactory and imageLocator are stored as
		// given.
		if (dataProvider == null)
		{
			throw new ArgumentNullException("dataProvider");
		}
		if (styleFactory == null)
		{
			throw new ArgumentNullException("styleFactory");
		}
		_dataProvider = dataProvider;
		_styleFactory = styleFactory;
		_actionFactory = actionFactory;
		_shadowIntensity = shadowIntensity;
		_imageLocator = imageLocator;
		// The index handed to CreateElement is the entry's position in Data, so the third data
		// entry gets index 2.
		_elements = new Lazy<IItemCollection<IMapSpatialElement>>(() => _dataProvider.Data.Select((SpatialData data, int index) => CreateElement(data, index)).ToItemCollection());
		DataElementName = definition.DataElementName;
		DataElementOutput = RenderTools.ConvertRdlDataElementOutput(definition.DataElementOutput, null);
	}

	public abstract IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend);

	protected IAction? CreateAction(MapSpatialElementTemplate template, IExpressionEvaluatorService evaluator)
	{
		if (template == null)
		{
			throw new ArgumentNullException("template");
		}
		// Only the first action is used; a missing ActionInfo, a null action list or an empty one
		// all yield no action.
		if (template.ActionInfo?.Actions == null || template.ActionInfo.Actions.Count <= 0)
		{
			return null;
		}
		return _actionFactory.CreateAction(template.ActionInfo.Actions[0], evaluator);
	}

	protected abstract IMapSpatialElement CreateElement(SpatialData data, int index);

	/// <summary>
	/// Only palette, range and custom color rules produce a scale; a null definition or any other
	/// rule subclass returns null.
	/// </summary>
	internal MapColorScaleBase? CreateRule(MapColorRule? definition, IExpressionEvaluatorService evaluator)
	{
		switch (definition)
		{
		case MapColorPaletteRule mapColorPaletteRule:
			return new PaletteColorRule(mapColorPaletteRule, CalculateRuleValues(mapColorPaletteRule), evaluator);
		case MapColorRangeRule mapColorRangeRule:
			return new MapColorRangeScale(mapColorRangeRule, CalculateRuleValues(mapColorRangeRule), evaluator);
		case MapCustomColorRule mapCustomColorRule:
			return new MapCustomColorScale(mapCustomColorRule, CalculateRuleValues(mapCustomColorRule), evaluator);
		default:
			return null;
		}
	}

	internal MapSizeSteps? CreateRule(MapSizeRule? definition, IExpressionEvaluatorService evaluator)
	{
		if (definition == null)
		{
			return null;
		}
		return new MapSizeSteps(definition, CalculateRuleValues(definition), evaluator);
	}

	internal MapMarkerScale? CreateRule(MapMarkerRule? definition, IExpressionEvaluatorService evaluator)
	{
		if (definition == null)
		{
			return null;
		}
		return new MapMarkerScale(definition, CalculateRuleValues(definition), evaluator, _imageLocator);
	}

	/// <summary>
	/// Without a DataValue, the scope object itself is handed to GetValue in place of an evaluated
	/// value. A null rule, a null scope or a null evaluated value all give defaultValue.
	/// </summary>
	internal static T? LookupRuleValue<T>(MapRuleBase<T>? rule, IExpressionEvaluatorService? scope, T? defaultValue)
	{
		if (rule == null || scope == null)
		{
			return defaultValue;
		}
		object obj = (rule.DataValue.IsNullOrEmpty() ? ((object)scope) : ((object)scope.Evaluate(rule.DataValue)));
		if (obj == null)
		{
			return defaultValue;
		}
		return rule.GetValue(obj);
	}

	/// <summary>
	/// Returns a deferred sequence that reads the provider's Data each time it is enumerated,
	/// skipping null entries. Without a DataValue the scopes themselves are the values, which
	/// mirrors how LookupRuleValue passes the scope to the rule. With a DataValue, null scopes are
	/// also dropped and each remaining scope evaluates the expression.
	/// </summary>
	private IEnumerable<object?> CalculateRuleValues(MapAppearanceRule definition)
	{
		IEnumerable<IExpressionEvaluatorService> evaluators = from data in _dataProvider.Data
			where data != null
			select data.Scope;
		ExpressionInfo valueTemplate = definition.DataValue;
		if (valueTemplate.IsNullOrEmpty())
		{
			return evaluators.Cast<object>();
		}
		return from evaluator in evaluators.Where((IExpressionEvaluatorService item) => item != null).Select((IExpressionEvaluatorService item) => new
		{
			scope = item,
			evaluator = item
		})
			select evaluator.evaluator.Evaluate(valueTemplate);
	}

	/// <summary>
	/// Yields at most one pair: the rule's DataElementName with its DataValue evaluated in scope.
	/// Nothing is yielded when the rule or scope is null, the rule's output converts to NoOutput,
	/// or DataValue is empty.
	/// </summary>
	protected static IEnumerable<KeyValuePair<string, object?>> ProcessRuleDataValue(MapAppearanceRule rule, IExpressionEvaluatorService scope)
	{
		if (rule == null || scope == null || RenderTools.ConvertRdlDataElementOutput(rule.DataElementOutput, null) == DataElementOutput.NoOutput)
		{
			yield break;
		}
		ExpressionInfo valueTemplate = rule.DataValue;
		if (!valueTemplate.IsNullOrEmpty())
		{
			yield return new KeyValuePair<string, object?>(rule.DataElementName, scope.Evaluate(valueTemplate));
		}
	}

	internal MapMarker2 CreateMarker(string name, MapMarkerTemplate template, IExpressionEvaluatorService evaluator, MapColorScaleBase? colorRule, MapSizeSteps? sizeRule, MapMarkerScale? markerRule)
	{
		// The background color comes from the color rule when it applies, falling back to the
		// style's own background. The style is null when the template has no Style.
		Lazy<IStyle> style = new Lazy<IStyle>(() =>
		{
			IStyle st = StyleFactory.Create(template.Style, evaluator);
			return template.Style != null ? new StyleOverride(st, LookupRuleValue(colorRule, evaluator, st.BackgroundColor)) : null;
		});
		Lazy<bool> hidden = new Lazy<bool>(() => evaluator.Evaluate<bool>(template.Hidden));
		Lazy<string> label = new Lazy<string>(() => evaluator.Evaluate<string>(template.Label));
		Lazy<string> toolTip = new Lazy<string>(() => evaluator.Evaluate<string>(template.ToolTip));
		Lazy<double> offsetX = new Lazy<double>(() => evaluator.Evaluate(template.OffsetX, 0.0));
		Lazy<double> offsetY = new Lazy<double>(() => evaluator.Evaluate(template.OffsetY, 0.0));
		// The Size expression defaults to 5.25pt, and that length is in turn only the fallback
		// when a size rule supplies a value.
		Lazy<global::GrapeCity.ActiveReports.PageReportModel.Length> size = new Lazy<global::GrapeCity.ActiveReports.PageReportModel.Length>(() => LookupRuleValue(sizeRule, evaluator, (global::GrapeCity.ActiveReports.PageReportModel.Length)evaluator.EvaluateLength(template.Size, "5.25pt")));
		Lazy<MapMarkerLabelPlacement> labelPlacement = new Lazy<MapMarkerLabelPlacement>(() => evaluator.Evaluate(template.LabelPlacement, MapMarkerLabelPlacement.Bottom));
		// These defaults stand when the template has no MapMarker: no marker style and no image.
		Lazy<MapMarkerStyle> markerStyle = new Lazy<MapMarkerStyle>(() => MapMarkerStyle.None);
		Lazy<IMapMarkerImage> markerImage = new Lazy<IMapMarkerImage>(() => null);
		if (template.MapMarker != null)
		{
			// With a MapMarker present, an unset style becomes Circle.
			markerStyle = new Lazy<MapMarkerStyle>(() => evaluator.Evaluate(template.MapMarker.MapMarkerStyle, MapMarkerStyle.Circle));
			global::GrapeCity.ActiveReports.PageReportModel.MapMarkerImage markerImageRdl = template.MapMarker.MapMarkerImage;
			if (markerImageRdl != null)
			{
				// Unset parts default to an External source, an empty value expression, the
				// "Transparent" color and AutoFit resizing.
				markerImage = new Lazy<IMapMarkerImage>(() => new MapMarkerImageSource(_imageLocator, evaluator.Evaluate(markerImageRdl.Source, ImageSource.External), evaluator.Evaluate<string>(markerImageRdl.MIMEType), evaluator.Evaluate(markerImageRdl.Value ?? (ExpressionInfo)string.Empty), evaluator.Evaluate(markerImageRdl.TransparentColor, "Transparent"), evaluator.Evaluate(markerImageRdl.ResizeMode, MapImageResizeMode.AutoFit)));
			}
		}
		// The marker rule is looked up now rather than lazily. A non-null result replaces both the
		// style and the image from the template, even when the template defines its own MapMarker.
		if (markerRule != null)
		{
			IMapMarkerSettings? markerValue = LookupRuleValue(markerRule, evaluator, (IMapMarkerSettings?)null);
			if (markerValue != null)
			{
				markerStyle = new Lazy<MapMarkerStyle>(() => markerValue.MarkerStyle);
				markerImage = new Lazy<IMapMarkerImage>(() => markerValue.MarkerImage);
			}
		}
		// The action is created at once, unlike the lazily evaluated marker properties.
		return new MapMarker2(name, label, labelPlacement, markerStyle, markerImage, offsetX, offsetY, size, style, toolTip, hidden)
		{
			Action = CreateAction(template, evaluator)
		};
	}

	internal static IEnumerable<IMapLegendItem> ProcessRule<T>(string name, MapRuleBase<T>? rule, MapLegendMarkerStyle symbol, IMapMarkerImage markerImage, global::GrapeCity.ActiveReports.PageReportModel.Length size, IStyle markerStyle)
	{
		// Gives items only for the legend whose name matches the rule's LegendName, one per range,
		// built when the sequence is enumerated.
		if (rule != null && rule.LegendName == name)
		{
			return rule.Ranges.Select((ValueRange<T> range) => CreateLegendItem(range, rule.LegendText, markerStyle, symbol, markerImage, size));
		}
		return Enumerable.Empty<IMapLegendItem>();
	}

	internal static IMapLegendItem CreateLegendItem<T>(ValueRange<T> range, string format, IStyle? markerStyle, MapLegendMarkerStyle symbol, IMapMarkerImage markerImage, global::GrapeCity.ActiveReports.PageReportModel.Length size)
	{
		string text = MapValueRangeFormatter.Format(format, range);
		// For a string rule the range value overrides the marker style's color; for a Length rule
		// it becomes the item size.
		if (typeof(T) == typeof(string))
		{
			return new MapLegendItem(text, size, symbol, markerImage, new StyleOverride(markerStyle, (string?)(object)range.Value));
		}
		if (typeof(T) == typeof(global::GrapeCity.ActiveReports.PageReportModel.Length))
		{
			return new MapLegendItem(text, (global::GrapeCity.ActiveReports.PageReportModel.Length)(object)range.Value, symbol, markerImage, markerStyle);
		}
		// For a marker rule the range's settings supply the symbol and image; null settings give
		// the default symbol and no image. Any other value type throws.
		if (typeof(T) == typeof(IMapMarkerSettings))
		{
			IMapMarkerSettings ruleValueMarker = (IMapMarkerSettings)(object)range.Value;
			MapLegendMarkerStyle symbol2 = ((ruleValueMarker != null) ? ((MapLegendMarkerStyle)EnumConverter2.Convert(ruleValueMarker.MarkerStyle)) : default(MapLegendMarkerStyle));
			IMapMarkerImage markerImage2 = ruleValueMarker?.MarkerImage;
			return new MapLegendItem(text, size, symbol2, markerImage2, markerStyle);
		}
		throw new NotSupportedException();
	}
}

/*
 * Provides the shared machinery for map layers that draw spatial data as vector elements such as
 * markers. The element collection is built once, on first access to Elements, by passing each item
 * from the data provider to the subclass's CreateElement together with its index. Color, size and
 * marker rules are bound by computing rule values over the scope of every data item. Each element
 * then reads its own value through LookupRuleValue, falling back to the template's settings.
 * CreateMarker defers almost every marker property to Lazy evaluations against the element's
 * evaluator, and the static legend helpers turn a rule's ranges into legend items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using rdl = GrapeCity.ActiveReports.PageReportModel;
using rt = GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.Enterprise.Data.Expressions;


namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class MapVectorLayer : MapLayer, IMapVectorLayer
	{
		private readonly ISpatialDataProvider _dataProvider;
		private readonly IStyleFactory _styleFactory;
		private readonly IActionFactory _actionFactory;
		/// <summary>
		/// Kept as a Lazy and handed to subclasses without being evaluated here.
		/// </summary>
		private readonly Lazy<double> _shadowIntensity;
		private readonly IMapImageLocator _imageLocator;
		private readonly Lazy<IItemCollection<IMapSpatialElement>> _elements;

		protected abstract IMapSpatialElement CreateElement(SpatialData data, int index);

		public abstract IEnumerable<IMapColorScaleElement> ColorScaleElements { get; }

		public abstract IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend);

		internal MapVectorLayer(
			rdl.MapVectorLayer definition,
			rt.IExpressionEvaluatorService layerScope,
			ISpatialDataProvider dataProvider,
			IStyleFactory styleFactory,
			IMapImageLocator imageLocator,
			IActionFactory actionFactory,
			Lazy<double> shadowIntensity)
				: base(definition, layerScope)
		{
			// Only the data provider and style factory are required. The action factory and image
			// locator may be null, and CreateAction copes with a missing action factory.
			this._dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
			this._styleFactory = styleFactory ?? throw new ArgumentNullException(nameof(styleFactory));
			this._actionFactory = actionFactory;
			this._shadowIntensity = shadowIntensity;
			this._imageLocator = imageLocator;
			// Deferring the build keeps the abstract CreateElement from running during base
			// construction, when derived-class fields are not yet assigned. Data is enumerated
			// only once, on first access.
			this._elements = new Lazy<IItemCollection<IMapSpatialElement>>(() => _dataProvider.Data.Select((el, i) => CreateElement(el, i)).ToItemCollection());

			this.DataElementName = definition.DataElementName;
			this.DataElementOutput = RenderTools.ConvertRdlDataElementOutput(definition.DataElementOutput, null);
		}

		protected Lazy<double> ShadowIntensity { get { return this._shadowIntensity; } }

		protected IStyleFactory StyleFactory { get { return this._styleFactory; } }

		public IEnumerable<IMapSpatialElement> Elements { get { return _elements.Value; } }
		public string DataElementName { get; private set; }
		public DataElementOutput DataElementOutput { get; private set; }

		internal ISpatialDataProvider DataProvider { get { return this._dataProvider; } }

		protected IAction CreateAction(rdl.MapSpatialElementTemplate template, rt.IExpressionEvaluatorService evaluator)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			// Only the first action of the template is used. A missing or empty action list yields
			// no action.
			if (template.ActionInfo?.Actions == null || template.ActionInfo.Actions.Count == 0)
				return null;
			// Returns null when no action factory was supplied.
			return _actionFactory?.CreateAction(template.ActionInfo.Actions[0], evaluator);
		}

		internal ColorRuleBinding CreateRule(rdl.MapColorRule rule, rt.IExpressionEvaluatorService layerScope)
		{
			// Dispatch is by the rule's runtime type. A null rule or an unrecognised subtype
			// matches no type pattern and falls to default, returning null.
			switch (rule)
			{
				case rdl.MapColorPaletteRule paletteRule:
					return new PaletteRuleBinding(paletteRule, CalculateRuleValues(paletteRule), layerScope);
				case rdl.MapColorRangeRule rangeRule:
					return new RangeRuleBinding(rangeRule, CalculateRuleValues(rangeRule), layerScope);
				case rdl.MapCustomColorRule customRule:
					return new CustomColorRuleBinding(customRule, CalculateRuleValues(customRule), layerScope);
				default:
					return null;
			}
		}

		internal MapSizeRuleLengths CreateRule(rdl.MapSizeRule rule, rt.IExpressionEvaluatorService layerScope)
		{
			return rule == null ? null : new MapSizeRuleLengths(rule, CalculateRuleValues(rule), layerScope);
		}

		internal MarkerRuleBinding CreateRule(rdl.MapMarkerRule rule, rt.IExpressionEvaluatorService layerScope)
		{
			return rule == null ? null : new MarkerRuleBinding(rule, CalculateRuleValues(rule), layerScope, this._imageLocator);
		}

		internal static T LookupRuleValue<T>(MapRuleBase<T> rule, rt.IExpressionEvaluatorService evaluator, T fallback)
		{
			if (rule == null || evaluator == null)
				return fallback;
			// With no DataValue, the evaluator itself is the value handed to the rule. This
			// mirrors CalculateRuleValues, which yields the scopes themselves in that case, so
			// lookups match the precomputed values.
			object ruleValue = rule.DataValue.IsNullOrEmpty() ? evaluator : evaluator.Evaluate(rule.DataValue);
			// A null result, for example a data value that evaluates to nothing, uses the caller's
			// fallback.
			if (ruleValue == null)
				return fallback;
			return rule.GetValue(ruleValue);
		}

		private IEnumerable<Object> CalculateRuleValues(rdl.MapAppearanceRule rule)
		{
			// Data items that are null are skipped, but their scopes may still be null.
			var scopes = from data in _dataProvider.Data where data != null select data.Scope;
			var valueTemplate = rule.DataValue;
			if (valueTemplate.IsNullOrEmpty())
				return scopes.Cast<Object>();
			// The query is lazy, so DataValue is evaluated in each non-null scope only when the
			// rule binding enumerates the result.
			return from scope in scopes where scope != null select (scope: scope, evaluator: scope) into a select a.evaluator.Evaluate(valueTemplate);
		}

		protected static IEnumerable<KeyValuePair<String, Object>> ProcessRuleDataValue(rdl.MapAppearanceRule rule, rt.IExpressionEvaluatorService scope)
		{
			if (rule == null || scope == null)
				yield break;
			// A rule whose output is NoOutput contributes nothing to data export.
			if (RenderTools.ConvertRdlDataElementOutput(rule.DataElementOutput, null) == DataElementOutput.NoOutput)
				yield break;
			var ruleValue = rule.DataValue;
			if (ruleValue.IsNullOrEmpty())
				yield break;
			// Yields at most one pair, keyed by the rule's DataElementName.
			yield return new KeyValuePair<String, Object>(rule.DataElementName, scope.Evaluate(ruleValue));
		}

		internal MapMarker2 CreateMarker(String name,
			rdl.MapMarkerTemplate template,
			rt.IExpressionEvaluatorService evaluator,
			ColorRuleBinding colorRule,
			MapSizeRuleLengths sizeRule,
			MarkerRuleBinding markerRule)
		{
			// Returns a null style when the template has no Style. Otherwise the background color
			// comes from the color rule, with the style's own background color as the fallback.
			var style = new Lazy<IStyle>(() =>
			{
				var styleResult = this.StyleFactory.Create(template.Style, evaluator);
				return template.Style == null ? null : new BackgroundColorStyle(styleResult, LookupRuleValue(colorRule, evaluator, styleResult.BackgroundColor));
			});
			var hidden = new Lazy<bool>(() => evaluator.Evaluate<bool>(template.Hidden));
			var label = new Lazy<string>(() => evaluator.Evaluate<string>(template.Label));
			var tooltip = new Lazy<string>(() => evaluator.Evaluate<string>(template.ToolTip));
			var offsetX = new Lazy<double>(() => evaluator.Evaluate(template.OffsetX, 0d));
			var offsetY = new Lazy<double>(() => evaluator.Evaluate(template.OffsetY, 0d));
			// A value from the size rule takes precedence. The template Size, evaluated with
			// 5.25pt as its default, serves only as the fallback, but it is still evaluated first
			// because it is passed as an argument.
			var markerSize = new Lazy<rdl.Length>(() => LookupRuleValue(sizeRule, evaluator, (rdl.Length)evaluator.EvaluateLength(template.Size, "5.25pt")));

			var labelPlacement = new Lazy<MapMarkerLabelPlacement>(() => evaluator.Evaluate(template.LabelPlacement, MapMarkerLabelPlacement.Bottom));

			// Without a MapMarker in the template, the marker has no style and no image.
			var markerStyle = new Lazy<MapMarkerStyle>(() => MapMarkerStyle.None);
			var markerImg = new Lazy<IMapMarkerImage>(() => null);
			if (template.MapMarker != null)
			{
				// When a MapMarker is present, the style defaults to Circle if its expression
				// gives no value.
				markerStyle = new Lazy<MapMarkerStyle>(() => evaluator.Evaluate(template.MapMarker.MapMarkerStyle, MapMarkerStyle.Circle));

				var markerImageRdl = template.MapMarker.MapMarkerImage;
				if (markerImageRdl != null)
				{
					markerImg = new Lazy<IMapMarkerImage>(() =>
					{
						var source = evaluator.Evaluate(markerImageRdl.Source, rdl.ImageSource.External);
						var mimeType = evaluator.Evaluate<string>(markerImageRdl.MIMEType);
						var value = evaluator.Evaluate(markerImageRdl.Value ?? String.Empty);
						var transparentColor = evaluator.Evaluate(markerImageRdl.TransparentColor, "Transparent");
						var resizeMode = evaluator.Evaluate(markerImageRdl.ResizeMode, MapImageResizeMode.AutoFit);

						return new MapMarkerImage2(_imageLocator, source, mimeType, value, transparentColor, resizeMode);
					});
				}
			}

			// The marker rule is looked up now rather than lazily. A non-null result replaces both
			// the template's style and its image.
			if (markerRule != null)
			{
				var markerValue = LookupRuleValue(markerRule, evaluator, (IMapMarkerAppearance)null);
				if (markerValue != null)
				{
					markerStyle = new Lazy<MapMarkerStyle>(() => markerValue.MarkerStyle);
					markerImg = new Lazy<IMapMarkerImage>(() => markerValue.MarkerImage);
				}
			}

			// Unlike the other properties, the action is created eagerly at this point.
			var result = new MapMarker2(name, label,
				labelPlacement,
				markerStyle,
				markerImg,
				offsetX,
				offsetY,
				markerSize,
				style,
				tooltip,
				hidden
			)
			{
				Action = CreateAction(template, evaluator),
			};
			return result;
		}

		internal static IEnumerable<IMapLegendItem> ProcessRule<T>(String legendName,
			MapRuleBase<T> rule,
			MapLegendMarkerStyle symbol,
			IMapMarkerImage markerImage,
			rdl.Length size,
			IStyle markerStyle)
		{
			// A rule adds items only to the legend whose name it names, giving one item per range.
			// Any other legend gets an empty sequence.
			if (rule != null && rule.LegendName == legendName)
				return rule.Ranges.Select(r => CreateLegendItem(r, rule.LegendText, markerStyle, symbol, markerImage, size));
			return Enumerable.Empty<IMapLegendItem>();
		}

		internal static IMapLegendItem CreateLegendItem<T>(RangeBoundary<T> range,
			String legendFormat,
			IStyle markerStyle,
			MapLegendMarkerStyle symbol,
			IMapMarkerImage markerImage,
			rdl.Length markerSize)
		{
			var text = MapValueRangeFormatter.Format(legendFormat, range);
			// The type argument decides which visual property the range varies: a string is a
			// color, a Length is a marker size, and a marker appearance is the symbol and image.
			switch (Type.GetTypeCode(typeof(T)))
			{
				case TypeCode.String:
					// The range value is used as the background color over the supplied marker
					// style.
					return new LegendItem(text, markerSize, symbol, markerImage, new BackgroundColorStyle(markerStyle, (String)(Object)range.Value));
				case TypeCode.Object when typeof(T) == typeof(rdl.Length):
					return new LegendItem(text, (rdl.Length)(Object)range.Value, symbol, markerImage, markerStyle);
				case TypeCode.Object when typeof(T) == typeof(IMapMarkerAppearance):
					var markerValue = (IMapMarkerAppearance)(Object)range.Value;
					// A null marker appearance gives the enum value 0 as the symbol and no image.
					var markerStl = markerValue != null ? (MapLegendMarkerStyle)LegendMarkerStyleConverter.Convert(markerValue.MarkerStyle) : 0;
					var markerImg = markerValue?.MarkerImage;
					return new LegendItem(text, markerSize, markerStl, markerImg, markerStyle);
				default:
					// Rules with any other value type cannot produce legend items.
					throw new NotSupportedException();
			}
		}
	}
}

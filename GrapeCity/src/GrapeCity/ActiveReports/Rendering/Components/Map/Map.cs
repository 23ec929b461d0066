/*
 * Exposes a map report item to renderers, building its viewport, color and distance scales,
 * titles, legends and layers from the report definition on first access. Each part is created
 * lazily through one style factory and one action factory, and shares the lazily evaluated shadow
 * intensity. Layers get a data scope and, for vector layers, a spatial data provider picked by the
 * kind of spatial data, optionally wrapped to simplify shapes at the viewport's resolution. Clicks
 * resolve a dotted id path through layers, titles, legends, scales, spatial elements and markers
 * to the action to run.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Core.Rendering.Expressions;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using GrapeCity.ActiveReports.Core.Rendering.Internal;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
	using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
	using AntiAliasing = GrapeCity.ActiveReports.Extensibility.Rendering.Components.AntiAliasing;
	using TextAntiAliasingQuality = GrapeCity.ActiveReports.Extensibility.Rendering.Components.TextAntiAliasingQuality;


	internal class Map : ReportItemProgramBase, IMap
	{
		/// <summary>
		/// Nothing is evaluated here: every lambda runs on first access, after construction ends.
		/// So lambdas may pass _shadowIntensity even though it is assigned later in this
		/// constructor, because the field is read when the lambda runs.
		/// </summary>
		public Map(IReportItemProgram<ReportItem> program, IDataScopeInternal dataScope, IMapImageLocator imageLocator,
			IDictionary<string, IDataScopeInternal> mapDataScopes, string mapLicenseBanner) : base(program, dataScope)
		{
			// Swapping a null dictionary for an empty one lets Create and CreateDataProvider look
			// up keys without null checks.
			this._mapDataScopes = mapDataScopes ?? new Dictionary<string, IDataScopeInternal>();
			PageReportModel.Map definition = (PageReportModel.Map)program.Definition;
			var renderingContext = program.RenderingContext;
			var styleFactory = new StyleFactory(renderingContext, this);
			var actionFactory = new ActionFactoryImpl(renderingContext, this, dataScope);
			_viewport = new Lazy<IMapViewport>(() =>
				definition.MapViewport != null
					? new MapViewport(this, definition.MapViewport, this.ExpressionEvaluator, styleFactory, _shadowIntensity)
					: null);
			_mapColorScale = new Lazy<MapColorScale>(() =>
				definition.MapColorScale != null
					? new MapColorScale(definition.MapColorScale, this.ExpressionEvaluator, styleFactory, actionFactory, this, _shadowIntensity)
					: null);
			// The distance scale gets the viewport Lazy itself, not its value, so reading the
			// scale does not by itself force the viewport to be built.
			_mapDistanceScale = new Lazy<MapDistanceScaleItem>(() =>
				definition.MapDistanceScale != null
					? new MapDistanceScaleItem(definition.MapDistanceScale, this.ExpressionEvaluator, styleFactory, actionFactory, _viewport, _shadowIntensity)
					: null);
			_mapTitles = new Lazy<IItemCollection<IMapTitle>>(() =>
				definition.MapTitles.Select(mapTitle => new MapTitleItem(mapTitle, this.ExpressionEvaluator, styleFactory, actionFactory, _shadowIntensity))
					.Cast<IMapTitle>().ToList().ToItemCollection());
			_mapLegends = new Lazy<IItemCollection<IMapLegend>>(() =>
				definition.MapLegends.Select<PageReportModel.MapLegend, IMapLegend>(mapLegend => new MapLegendElement(mapLegend, this.ExpressionEvaluator, styleFactory, actionFactory, this, _shadowIntensity))
				.ToItemCollection());
			// Building layers reads Viewport for the simplification resolution, so the first read
			// of Layers also builds the viewport. Create returns null for layer kinds it does not
			// handle; those are dropped.
			_mapLayers = new Lazy<IItemCollection<IMapLayer>>(() =>
				definition.MapLayers.Select(mapLayer => Create(mapLayer, styleFactory, actionFactory, imageLocator))
				.ToList().Where(x => x != null).ToItemCollection());
			_antiAliasing =
				new Lazy<AntiAliasing>(() => this.ExpressionEvaluator.Evaluate(definition.AntiAliasing, AntiAliasing.All));
			_textAntiAliasingQuality =
				new Lazy<TextAntiAliasingQuality>(() => this.ExpressionEvaluator.Evaluate(definition.TextAntiAliasingQuality, TextAntiAliasingQuality.High));
			_shadowIntensity = new Lazy<double>(() => this.ExpressionEvaluator.Evaluate(definition.ShadowIntensity, 25d));
			_maximumSpatialElementCount = new Lazy<int>(() => definition.MaximumSpatialElementCount);
			_maximumTotalPointCount = new Lazy<int>(() => definition.MaximumTotalPointCount);
			// A null or empty evaluated TileLanguage falls back to the style's Language; for
			// example "" gives Style.Language, while "de" is kept.
			_tileLanguage = new Lazy<string>(() => this.ExpressionEvaluator.Evaluate(definition.TileLanguage, String.Empty) is { Length: > 0 } language
				? language : Style.Language);
			MapLicenseBanner = mapLicenseBanner;
		}

		public IMapViewport Viewport => _viewport.Value;

		public IMapColorScale ColorScale => _mapColorScale.Value;

		public IMapDistanceScale DistanceScale => _mapDistanceScale.Value;

		public IEnumerable<IMapTitle> Titles => _mapTitles.Value;

		public IEnumerable<IMapLegend> Legends => _mapLegends.Value;

		IEnumerable<IMapLayer> IMap.Layers => _mapLayers.Value;

		public AntiAliasing AntiAliasing => _antiAliasing.Value;

		public TextAntiAliasingQuality TextAntiAliasingQuality => _textAntiAliasingQuality.Value;

		public double ShadowIntensity => _shadowIntensity.Value;

		public string TileLanguage => _tileLanguage.Value;

		/// <summary>
		/// The backing lazies hold plain ints, so these nullable properties never return null from
		/// this class.
		/// </summary>
		public int? MaximumSpatialElementCount => _maximumSpatialElementCount.Value;

		public int? MaximumTotalPointCount => _maximumTotalPointCount.Value;

		/// <summary>
		/// Unlike the other properties, this is evaluated again on every read and is not cached.
		/// </summary>
		public string AccessibleDescription => ExpressionEvaluator.Evaluate(((PageReportModel.Map)this.ReportItemDefinition).AccessibleDescription)?.ToString();

		private IMapLayer Create(PageReportModel.MapLayer layer, IStyleFactory styleFactory, IActionFactory actionFactory, IMapImageLocator imageLocator)
		{
			// A vector layer whose MapDataRegionName is a key in the dictionary uses that scope.
			// Tile layers, unnamed regions and unknown names fall back to the map's own DataScope.
			var dataScope = layer is PageReportModel.MapVectorLayer mvLayer && this._mapDataScopes != null &&
							!string.IsNullOrEmpty(mvLayer.MapDataRegionName) &&
							_mapDataScopes.ContainsKey(mvLayer.MapDataRegionName)
				? _mapDataScopes[mvLayer.MapDataRegionName]
				: DataScope;

			// Without a viewport the resolution is 0, which makes CreateDataProvider skip
			// simplification.
			var resolution = Viewport?.SimplificationResolution ?? 0d;
			switch (layer)
			{
				case PageReportModel.MapPolygonLayer polygonLayer:
					return new MapPolygonLayer(polygonLayer, dataScope, CreateDataProvider(polygonLayer, dataScope, resolution),
						styleFactory, imageLocator, actionFactory, _shadowIntensity);
				case PageReportModel.MapLineLayer lineLayer:
					return new MapLineLayer(lineLayer, dataScope, CreateDataProvider(lineLayer, dataScope, resolution),
						styleFactory, imageLocator, actionFactory, _shadowIntensity);
				case PageReportModel.MapPointLayer pointLayer:
					return new MapPointLayer(pointLayer, dataScope, CreateDataProvider(pointLayer, dataScope, resolution),
						styleFactory, imageLocator, actionFactory, _shadowIntensity);
				case PageReportModel.MapTileLayer tileLayer:
					return new MapTileLayer(tileLayer, dataScope, TileLanguage);
				default:
					return null;
			}
		}

		private ISpatialDataProvider CreateDataProvider(PageReportModel.MapVectorLayer layer, IDataScopeInternal dataScope, double resolution)
		{
			ISpatialDataProvider provider;
			switch (layer.MapSpatialData)
			{
				case MapSpatialDataRegion region:
					provider = new ScopeSpatialDataProvider(dataScope, region.VectorData);
					break;
				case MapShapefile shapefile:
					provider = new EsriSpatialData(layer, shapefile, evaluator: null, dataScope);
					break;
				case MapSpatialDataSet dataset:

					// The key is the layer name, a dot and the evaluated dataset name; layer
					// "States" with dataset "Geo" looks up "States.Geo". A missing key passes a
					// null spatial scope on. The cast requires dataScope to implement
					// IExpressionEvaluatorService, or it throws.
					var spatialDataScope = this._mapDataScopes.TryGetValue(layer.Name + "." + ((IExpressionEvaluatorService)dataScope).Evaluate<string>(dataset.DataSetName), out var scope) ? scope : null;

					provider = new LayerSpatialDataProvider(layer.MapBindingFieldPairs, spatialDataScope, dataScope, dataset.SpatialField, GetFieldNames((string)dataset.DataSetName));
					break;

				default:
					provider = new EmbeddedSpatialData(layer, dataScope);
					break;
			}

			// Only a positive resolution wraps the chosen provider, so every spatial data kind can
			// be simplified the same way.
			if (resolution > 0d)
			{
				provider = new SimplifiedSpatialData(provider, resolution);
			}

			return provider;
		}

		/// <summary>
		/// Returns, lazily, the names of Field entries in every dataset of the report whose name
		/// matches exactly. It is empty when no report is found.
		/// </summary>
		private IEnumerable<string> GetFieldNames(string dataSetName)
		{
			var report = RomUtils.GetReportFrodalteVik(ReportItemDefinition);
			return report == null ? Enumerable.Empty<string>() :
				report.DataSets.Where(set => set.Name == dataSetName)
					.SelectMany(set => set.Fields.OfType<Field>())
					.Select(field => field.Name);
		}

		public override ChangeResult OnClick(IReportItem clickedItem, int x, int y, string id, MouseButton button)
		{
			// When more than one theme is in use, clicks on the map produce no change.
			if (Program?.Services?.ThemeCount > 1)
			{
				return ChangeResult.None;
			}

			// If no map part matches the id, the base class handles the click.
			var action = LookupAction(id);
			return action != null
				? new ChangeResult(action, ChangeType.Action)
				: base.OnClick(clickedItem, x, y, id, button);
		}

		/// <summary>
		/// Walks the id one dotted segment at a time, each step searching only the children of the
		/// previous match. For "Layer1.Pt7", the first step finds the part named Layer1 among the
		/// map's parts, and the second finds Pt7 among that vector layer's elements and markers.
		/// Any segment without a match makes the whole lookup return null.
		/// </summary>
		public IAction LookupAction(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				throw new ArgumentException("The id cannot be null or empty.", nameof(id));
			}

			object current = this;
			object result = null;
			var ids = id.Split('.');
			for (int i = 0; i < ids.Length; ++i)
			{
				var currentId = ids[i];
				// FirstOrDefault means that when names repeat, the first part in Visit order wins.
				result = Visit(current).FirstOrDefault(element => ResolveElementName(element) == currentId);
				if (result == null)
				{
					break;
				}

				current = result;
			}

			return result != null ? ResolveElementAction(result) : null;
		}

		/// <summary>
		/// Only the map and vector layers have children; any other part, including tile layers and
		/// spatial elements, yields nothing, so a path cannot go deeper through them.
		/// </summary>
		private static IEnumerable<object> Visit(object element) => element switch
		{
			IMap map => Visit(map),
			IMapVectorLayer mapLayer => Visit(mapLayer),
			_ => Enumerable.Empty<object>()
		};

		/// <summary>
		/// The order here (layers, titles, legends, color scale, distance scale) decides which part
		/// wins when names repeat.
		/// </summary>
		private static IEnumerable<object> Visit(IMap map)
		{
			foreach (var item in map.Layers)
			{
				yield return item;
			}

			foreach (var item in map.Titles)
			{
				yield return item;
			}

			foreach (var item in map.Legends)
			{
				yield return item;
			}

			if (map.ColorScale != null)
			{
				yield return map.ColorScale;
			}

			if (map.DistanceScale != null)
			{
				yield return map.DistanceScale;
			}
		}

		private static IEnumerable<object> Visit(IMapVectorLayer element) =>
			element.Elements.SelectMany(spatialElement => Visit(spatialElement));

		/// <summary>
		/// A marker is yielded beside its element, not beneath it, so "Layer1.MarkerName" reaches
		/// the marker directly.
		/// </summary>
		private static IEnumerable<object> Visit(IMapSpatialElement element)
		{
			yield return element;

			if (element is IMapPointElement { Marker: { } ptMarker })
			{
				yield return ptMarker;
			}

			if (element is IMapPolygonElement { Marker: { } polygonMarker })
			{
				yield return polygonMarker;
			}
		}

		/// <summary>
		/// Switch arms are tried in order, so an object matching several interfaces takes the first
		/// name. The scales use fixed names, so their path segment is "ColorScale" or
		/// "DistanceScale". Unknown types give null, which never equals a segment from Split.
		/// </summary>
		public static string ResolveElementName(object element) => element switch
		{
			null => throw new ArgumentNullException(nameof(element)),
			IMapTitle title => title.Name,
			IMapLegend legend => legend.Name,
			IMapColorScale colorScale => "ColorScale",
			IMapDistanceScale distanceScale => "DistanceScale",
			IMapLayer layer => layer.Name,
			IMapSpatialElement spatialElement => spatialElement.Name,
			IMapMarker marker => marker.Name,
			_ => null
		};

		/// <summary>
		/// As with names, the first matching arm decides; unknown types yield no action.
		/// </summary>
		public static IAction ResolveElementAction(object element) => element switch
		{
			null => throw new ArgumentNullException(nameof(element)),
			IMapDockableSubItem subItem => subItem.Action,
			IMapSpatialElement spatialElement => spatialElement.Action,
			IMapMarker marker => marker.Action,
			_ => null
		};

		/// <summary>
		/// Each call builds a fresh service container over the rendering context that registers the
		/// map's DataScope and the caller's evaluator, so style expressions are evaluated against
		/// them. The context must implement IServiceProvider, or the cast throws.
		/// </summary>
		private sealed class StyleFactory : IStyleFactory
		{
			private readonly IReportRenderingContext _context;
			private readonly IReportItedalteVik _map;

			public StyleFactory(IReportRenderingContext context, IReportItedalteVik map)
			{
				_context = context;
				_map = map;
			}

			public IStyle Create(Style style, IExpressionEvaluatorService eval)
			{
				var services = new ServiceContainer((IServiceProvider)_context);
				services.AddService(typeof(IDataScopeInternal), _map.DataScope);
				services.AddService(typeof(IExpressionEvaluatorService), eval);

				return _context.CreateStyle(style, services);
			}
		}

		/// <summary>
		/// Actions are always bound to this map and to the data scope passed to the map's
		/// constructor, even for layers with their own scope; only the evaluator varies per call.
		/// </summary>
		private sealed class ActionFactoryImpl : IActionFactory
		{
			private readonly IReportRenderingContext _context;
			private readonly IMap _map;
			private readonly IDataScopeInternal _dataScope;

			public ActionFactoryImpl(IReportRenderingContext context, IMap map, IDataScopeInternal dataScope)
			{
				_context = context;
				_map = map;
				_dataScope = dataScope;
			}

			public IAction CreateAction(PageReportModel.Action action, IExpressionEvaluatorService eval)
			{
				return _context.CreateAction(_map, action, _dataScope, eval);
			}
		}

		/// <summary>
		/// Stored as passed to the constructor; nothing in this class reads it.
		/// </summary>
		public readonly string MapLicenseBanner;
		private readonly Lazy<IMapViewport> _viewport;
		private readonly Lazy<MapColorScale> _mapColorScale;
		private readonly Lazy<MapDistanceScaleItem> _mapDistanceScale;
		private readonly Lazy<IItemCollection<IMapTitle>> _mapTitles;
		private readonly Lazy<IItemCollection<IMapLegend>> _mapLegends;
		private readonly Lazy<IItemCollection<IMapLayer>> _mapLayers;
		private readonly Lazy<AntiAliasing> _antiAliasing;
		private readonly Lazy<TextAntiAliasingQuality> _textAntiAliasingQuality;
		private readonly Lazy<double> _shadowIntensity;
		private readonly Lazy<string> _tileLanguage;
		private readonly Lazy<int> _maximumSpatialElementCount;
		private readonly Lazy<int> _maximumTotalPointCount;
		/// <summary>
		/// Never null after construction, because the constructor replaces null with an empty
		/// dictionary.
		/// </summary>
		private readonly IDictionary<string, IDataScopeInternal> _mapDataScopes;
	}
}

/*
 * Builds the rendering-side model of a map report item from its page-report definition and lets
 * renderers find the action behind a clicked map part. The constructor sets up only lazy
 * factories, so viewport, scales, titles, legends, layers and evaluated settings are built or
 * evaluated on first property access and then reused. Layer creation picks a data scope per layer
 * and wraps its spatial data in a provider chosen by the kind of spatial source. Clicks arrive as
 * dotted image-map ids, which LookupAction resolves by walking the map's children by name. Two
 * nested factories give every sub-item the same style and action creation bound to this map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rdl;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    internal class Map : ReportItem, IMap
    {
        private readonly Lazy<IMapViewport> _viewport;
        private readonly Lazy<MapColorScale> _mapColorScale;
        private readonly Lazy<DistanceScaleItem> _mapDistanceScale;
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
        /// Scopes keyed either by a data region name (used to pick a vector layer's scope) or by
        /// "layerName.dataSetName" (used for dataset-backed spatial data); never null after
        /// construction.
        /// </summary>
        private readonly IDictionary<string, IDataScopeInternal> _mapDataScopes;
        public readonly string MapLicenseBanner;
        public Map(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope, IMapImageLocator imageLocator, IDictionary<string, IDataScopeInternal> mapDataScopes, string mapLicenseBanner) : base(program, dataScope)
        {
            // A missing dictionary is replaced with an empty one, so later lookups need no null
            // check on the dictionary itself.
            _mapDataScopes = mapDataScopes ?? new Dictionary<string, IDataScopeInternal>();
            var definition = (PageReportModel.Map)program.Definition;

            var context = program.RenderingContext;
            var actionFactory = new ActionFactoryImpl(context, this, dataScope);
            var styleFactory = new StyleFactory(context, this);

            // The lambdas read fields such as _shadowIntensity and _viewport only when they run,
            // so declaring them before those fields are assigned is fine as long as nothing reads
            // a Value inside the constructor.
            _viewport = new Lazy<IMapViewport>(() =>
            {
                // Null when the definition has no viewport; the same pattern makes ColorScale and
                // DistanceScale null when absent.
                return definition.MapViewport != null ? new MapViewport(this, definition.MapViewport, ExpressionEvaluator, styleFactory, _shadowIntensity) : null;
            });

            _mapColorScale = new Lazy<MapColorScale>(() =>
            {
                return definition.MapColorScale != null ? new MapColorScale(definition.MapColorScale, ExpressionEvaluator, styleFactory, actionFactory, this, _shadowIntensity) : null;
            });

            _mapDistanceScale = new Lazy<DistanceScaleItem>(() =>
            {
                // The distance scale gets the lazy viewport itself rather than its value, so
                // building the scale does not force the viewport to be built.
                return definition.MapDistanceScale != null ? new DistanceScaleItem(definition.MapDistanceScale, ExpressionEvaluator, styleFactory, actionFactory, _viewport, _shadowIntensity) : null;
            });

            _mapTitles = new Lazy<IItemCollection<IMapTitle>>(() =>
            {
                return new List<IMapTitle>(definition.MapTitles.Select(t => new MapTitleItem(t, ExpressionEvaluator, styleFactory, actionFactory, _shadowIntensity)).Cast<IMapTitle>()).ToItemCollection();
            });

            _mapLegends = new Lazy<IItemCollection<IMapLegend>>(() =>
            {
                return definition.MapLegends.Select(l => (IMapLegend)new MapLegendItem(l, ExpressionEvaluator, styleFactory, actionFactory, this, _shadowIntensity)).ToItemCollection();
            });

            _mapLayers = new Lazy<IItemCollection<IMapLayer>>(() =>
            {
                // Create returns null for layer kinds it does not handle, and those entries are
                // dropped here so consumers see only built layers.
                return new List<IMapLayer>(definition.MapLayers.Select(l => Create(l, styleFactory, actionFactory, imageLocator))).Where(x => x != null).ToItemCollection();
            });

            // Defaults apply when the expression gives no value: AntiAliasing.All here, and a
            // shadow intensity of 25 below.
            _antiAliasing = new Lazy<AntiAliasing>(() => ExpressionEvaluator.Evaluate(definition.AntiAliasing, AntiAliasing.All));
            _textAntiAliasingQuality = new Lazy<TextAntiAliasingQuality>(() => ExpressionEvaluator.Evaluate(definition.AntiAliasing, TextAntiAliasingQuality.High));
            _shadowIntensity = new Lazy<double>(() => ExpressionEvaluator.Evaluate(definition.ShadowIntensity, 25D));
            _maximumSpatialElementCount = new Lazy<int>(() => definition.MaximumSpatialElementCount);
            _maximumTotalPointCount = new Lazy<int>(() => definition.MaximumTotalPointCount);

            // An empty or missing tile language falls back to the map style's language, so "" and
            // an unset expression behave alike.
            _tileLanguage = new Lazy<string>(() =>
            {
                var language = ExpressionEvaluator.Evaluate<string>(definition.TileLanguage, string.Empty);
                return string.IsNullOrEmpty(language) ? Style.Language : language;
            });
            this.MapLicenseBanner = mapLicenseBanner;
        }

        #region IMap

        public IMapViewport Viewport
        {
            get { return _viewport.Value; }
        }

        public IMapColorScale ColorScale
        {
            get { return _mapColorScale.Value; }
        }

        public IMapDistanceScale DistanceScale
        {
            get { return _mapDistanceScale.Value; }
        }

        public IEnumerable<IMapTitle> Titles
        {
            get { return _mapTitles.Value; }
        }

        public IEnumerable<IMapLegend> Legends
        {
            get { return _mapLegends.Value; }
        }

        IEnumerable<IMapLayer> IMap.Layers
        {
            get { return _mapLayers.Value; }
        }

        public AntiAliasing AntiAliasing
        {
            get { return _antiAliasing.Value; }
        }

        public TextAntiAliasingQuality TextAntiAliasingQuality
        {
            get { return _textAntiAliasingQuality.Value; }
        }

        public double ShadowIntensity
        {
            get { return _shadowIntensity.Value; }
        }

        public string TileLanguage
        {
            get { return _tileLanguage.Value; }
        }

        public int? MaximumSpatialElementCount
        {
            get { return _maximumSpatialElementCount.Value; }
        }

        public int? MaximumTotalPointCount
        {
            get { return _maximumTotalPointCount.Value; }
        }

        #endregion

        #region IAccessibleItem

        public string AccessibleDescription
        {
            get
            {
                // Evaluated on every read rather than cached; yields null when the expression
                // evaluates to null.
                return ExpressionEvaluator.Evaluate(((PageReportModel.Map)ReportItemDefinition).AccessibleDescription)?.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Builds one layer; the vector layer kinds get a spatial data provider, tile layers only
        /// the resolved tile language, and any other kind gives null.
        /// </summary>
        private IMapLayer Create(PageReportModel.MapLayer definition, IStyleFactory styleFactory, IActionFactory actionFactory, IMapImageLocator imageLocator)
        {
            // A vector layer naming a data region found in the dictionary is bound to that
            // region's scope; otherwise, and for tile layers, the map's own scope is used.
            IDataScopeInternal dataScope = definition is PageReportModel.MapVectorLayer vector && _mapDataScopes != null && !string.IsNullOrEmpty(vector.MapDataRegionName) && _mapDataScopes.ContainsKey(vector.MapDataRegionName)
                ? _mapDataScopes[vector.MapDataRegionName]
                : DataScope;

            // Reading the viewport here forces it to be built before the first vector or tile
            // layer.
            var resolution = Viewport.SimplificationResolution;
            switch (definition)
            {
                case PageReportModel.MapPolygonLayer polygon:
                    return new MapPolygonLayer(polygon, dataScope, CreateDataProvider(polygon, dataScope, resolution), styleFactory, imageLocator,
                        actionFactory, _shadowIntensity);
                case PageReportModel.MapLineLayer line:
                    return new MapLineLayer(line, dataScope, CreateDataProvider(line, dataScope, resolution), styleFactory, imageLocator,
                        actionFactory, _shadowIntensity);
                case PageReportModel.MapPointLayer point:
                    return new MapPointLayer(point, dataScope, CreateDataProvider(point, dataScope, resolution), styleFactory, imageLocator,
                        actionFactory, _shadowIntensity);
                case PageReportModel.MapTileLayer tile:
                    return new MapTileLayer(tile, dataScope, TileLanguage);
            }
            return null;
        }

        /// <summary>
        /// Chooses the provider by the kind of spatial source: a data region's vector data, a
        /// dataset read lazily, a shapefile, or otherwise data embedded in the layer definition.
        /// </summary>
        private ISpatialDataProvider CreateDataProvider(PageReportModel.MapVectorLayer definition, IDataScopeInternal scope, double resolution)
        {
            var evaluator = scope;
            var spatialData = definition.MapSpatialData;

            IDataScopeInternal additionalDataScope = null;

            ISpatialDataProvider provider;
            switch (spatialData)
            {
                case MapSpatialDataRegion region:
                    provider = new SpatialDataSource(scope, region.VectorData);
                    break;
                case MapSpatialDataSet dataSet:
                    // The extra scope is looked up under "layerName.dataSetName" with the dataset
                    // name evaluated first; for layer "States" and dataset "Pop" the key is
                    // "States.Pop", and a miss passes null.
                    provider = new LazySpatialDataProvider(
                        definition.MapBindingFieldPairs,
                        _mapDataScopes.TryGetValue($"{definition.Name}.{evaluator.Evaluate<string>(dataSet.DataSetName)}", out additionalDataScope) ? additionalDataScope : null,
                        scope,
                        dataSet.SpatialField,
                        GetFieldNames(dataSet.DataSetName)
                        );
                    break;
                case MapShapefile shapefile:
                    provider = new EsriSpatialData(definition, shapefile, null, scope);
                    break;
                default:
                    provider = new EmbeddedSpatialData(definition, scope);
                    break;
            }
            // Any positive resolution wraps the chosen provider for simplification; zero or below
            // leaves it as is.
            if (resolution > 0D)
            {
                provider = new SimplifiedSpatialData(provider, resolution);
            }
            return provider;
        }

        /// <summary>
        /// Collects the field names of every dataset in the report with the given name; an empty
        /// sequence results when no report definition is found.
        /// </summary>
        private IEnumerable<string> GetFieldNames(string dataSetName)
        {
            var report = ReportItemDefinition.GetReportFrodalteVik();
            if (report == null)
            {
                return Enumerable.Empty<string>();
            }
            return report.DataSets.Where(dataSet => dataSet.Name == dataSetName).SelectMany(x => x.Fields.OfType<PageReportModel.Field>()).Select(f => f.Name);
        }

        public override ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
        {
            // With more than one theme the click is ignored; if Program or Services is null the
            // comparison is false and the click is handled as usual.
            if (Program?.Services?.ThemeCount > 1)
                return ChangeResult.None;

            var action = LookupAction(imageMapId);
            // Only when no map part with an action matches does the click go to the base item
            // handling.
            return action != null ? new ChangeResult(action, ChangeType.Action) : base.OnClick(reportItem, xPosition, yPosition, imageMapId, button);
        }

        /// <summary>
        /// Walks a dotted id one segment at a time, each segment naming a child of the previous
        /// match. For "Layer1.Poly3" the first step finds the layer named Layer1 among the map's
        /// children, the second finds element or marker Poly3 in that layer, and its action is
        /// returned.
        /// </summary>
        public IAction LookupAction(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("The id cannot be null or empty.", nameof(id));
            
            object root = this, current = null;
            foreach (var currentId in id.Split('.'))
            {
                // FirstOrDefault takes the first child with that name, so when names repeat the
                // earlier one in Visit order wins.
                current = Visit(root).FirstOrDefault(x => ResolveElementName(x) == currentId);
                // An unmatched segment stops the walk with current null, so the whole lookup
                // returns null rather than a partial match.
                if (current == null)
                    break;
                root = current;
            }

            return current != null ? ResolveElementAction(current) : null;
        }

        /// <summary>
        /// Only maps and vector layers have children here; any other object, tile layers included,
        /// yields nothing, so an id cannot go deeper than a layer's elements and their markers.
        /// </summary>
        private static IEnumerable<object> Visit(object container)
        {
            switch (container)
            {
                case IMap map:
                    return Visit(map);
                case IMapVectorLayer layer:
                    return Visit(layer);
            }

            return Enumerable.Empty<object>();
        }

        /// <summary>
        /// Children are yielded in a fixed order (layers, titles, legends, color scale, distance
        /// scale), and this order decides which one wins on duplicate names.
        /// </summary>
        private static IEnumerable<object> Visit(IMap map)
        {
            foreach (var childMapLayer in map.Layers)
                yield return childMapLayer;
            foreach (var childTitle in map.Titles)
                yield return childTitle;
            foreach (var childLegend in map.Legends)
                yield return childLegend;
            if (map.ColorScale != null)
                yield return map.ColorScale;
            if (map.DistanceScale != null)
                yield return map.DistanceScale;
        }

        private static IEnumerable<object> Visit(IMapVectorLayer layer)
            => layer.Elements.SelectMany(el => Visit(el));

        /// <summary>
        /// An element and its marker are siblings at the same level of the walk, so a marker is
        /// reached as "Layer.MarkerName" rather than through its element.
        /// </summary>
        private static IEnumerable<object> Visit(IMapSpatialElement element)
        {
            yield return element;
            if (element is IMapPointElement point && point.Marker != null)
                yield return point.Marker;
            else if (element is IMapPolygonElement polygon && polygon.Marker != null)
                yield return polygon.Marker;
        }

        /// <summary>
        /// Title, legend, layer, element and marker use their own names, while the single color
        /// scale and distance scale use the fixed names "ColorScale" and "DistanceScale"; any other
        /// object gives null.
        /// </summary>
        public static string ResolveElementName(object element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            string result = null;
            // Checks run in this order, so an object implementing several of these interfaces
            // takes the name of the first match.
            if (element is IMapTitle)
                result = (element as IMapTitle).Name;
            else if (element is IMapLegend)
                result = (element as IMapLegend).Name;
            else if (element is IMapColorScale)
                result = "ColorScale";
            else if (element is IMapDistanceScale)
                result = "DistanceScale";
            else if (element is IMapLayer)
                result = (element as IMapLayer).Name;
            else if (element is IMapSpatialElement)
                result = (element as IMapSpatialElement).Name;
            else if (element is IMapMarker)
                result = (element as IMapMarker).Name;
            return result;
        }

        /// <summary>
        /// Dockable sub-items are checked first, then spatial elements, then markers; objects with
        /// none of these interfaces, such as layers, have no action and give null.
        /// </summary>
        public static IAction ResolveElementAction(object element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (element is IMapDockableSubItem)
                return (element as IMapDockableSubItem).Action;
            if (element is IMapSpatialElement)
                return (element as IMapSpatialElement).Action;
            if (element is IMapMarker)
                return (element as IMapMarker).Action;
            return null;
        }

        /// <summary>
        /// Creates styles that are evaluated in the map's data scope with whatever evaluator the
        /// calling sub-item passes in.
        /// </summary>
        private class StyleFactory : IStyleFactory
        {
            private readonly IReportRenderingContext _context;
            private readonly IReportItemRender _map;

            public StyleFactory(IReportRenderingContext context, IReportItemRender map)
            {
                _context = context;
                _map = map;
            }

            public IStyle Create(PageReportModel.Style style, IExpressionEvaluatorService evaluator)
            {
                // A new container per call keeps one sub-item's evaluator from leaking into styles
                // made for another.
                var container = new ServiceContainer(_context);
                container.AddService(typeof(IDataScopeInternal), _map.DataScope);
                container.AddService(typeof(IExpressionEvaluatorService), evaluator);
                return _context.CreateStyle(style, container);
            }
        }

        /// <summary>
        /// Binds action creation to this map and the scope given at construction, so every
        /// sub-item's action targets the map as a whole.
        /// </summary>
        private class ActionFactoryImpl : IActionFactory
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

            public IAction CreateAction(PageReportModel.Action action, IExpressionEvaluatorService evaluator)
            {
                return _context.CreateAction(_map, action, _dataScope, evaluator);
            }
        }
    }
}

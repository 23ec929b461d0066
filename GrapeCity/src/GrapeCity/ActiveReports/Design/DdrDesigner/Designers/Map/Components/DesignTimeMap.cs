/*
 * Renders a report map definition at design time into a cached bitmap, using random sample
 * geometry and placeholder legend and color-scale entries wherever real data would come from a
 * dataset. DesignTimeMap owns the cache: Render builds a DesignMap from the definition, draws it
 * through MapRenderer on a GDI-backed Device, and keeps the bitmap until Invalidate or Reset
 * clears it. The provider cache outlives each DesignMap, so stub data for region-bound layers
 * stays the same across redraws until Reset. GetLoadedTiles reuses the map and bounds of the last
 * render, so it yields nothing until a Render of at least 10×10 pixels has built a map.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Drawing.Imaging;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignMessages = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using GraphicsCanvasFactory = GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory;
using IDrawingCanvas = GrapeCity.ActiveReports.Drawing.IDrawingCanvas;
using IFontsFactory = GrapeCity.ActiveReports.Drawing.Core.IFontsFactory;
using Image = System.Drawing.Image;
using ITextMetricsProvider = GrapeCity.ActiveReports.Drawing.ITextMetricsProvider;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using MapDistanceScale = GrapeCity.ActiveReports.PageReportModel.MapDistanceScale;
using MapDockableSubItem = GrapeCity.ActiveReports.PageReportModel.MapDockableSubItem;
using MapLayer = GrapeCity.ActiveReports.PageReportModel.MapLayer;
using MapLegendTitle = GrapeCity.ActiveReports.PageReportModel.MapLegendTitle;
using MapShapefile = GrapeCity.ActiveReports.PageReportModel.MapShapefile;
using MapSpatialDataRegion = GrapeCity.ActiveReports.PageReportModel.MapSpatialDataRegion;
using MapSubItem = GrapeCity.ActiveReports.PageReportModel.MapSubItem;
using MapTile = GrapeCity.ActiveReports.PageReportModel.MapTile;
using MapTileLayer = GrapeCity.ActiveReports.PageReportModel.MapTileLayer;
using MapVectorLayer = GrapeCity.ActiveReports.PageReportModel.MapVectorLayer;
using TargetDeviceKind = GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Components
{
    using ProductVersion = GrapeCity.ActiveReports.Design.Win.Internal.ProductInfo;
    /// <summary>
    /// Design-surface wrapper around one map definition. It caches both the rendered bitmap and the
    /// spatial data providers, and it rebuilds the render-time map objects on every fresh draw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class DesignTimeMap
    {
        /// <summary>
        /// Formatted together with the major version into the license banner text that each
        /// MapLicenseProvider carries.
        /// </summary>
        private const string MailTo = "sales@vendor.example";

        /// <summary>
        /// Read once, when the type is first used, from a fresh PageReport. RenderToImage uses this
        /// level, while RenderMap takes the level from the map's IReport service instead.
        /// </summary>
        private static readonly LicenseLevel LicenseLevel = new PageReport().LicenseLevel;

        /// <summary>
        /// Keyed by vector layer definition and handed by reference to every DesignMap. Stub data
        /// created for a layer therefore survives CreateMap calls and is dropped only by Reset.
        /// </summary>
        private readonly Dictionary<MapVectorLayer, ISpatialDataProvider> _providerCache = new Dictionary<MapVectorLayer, ISpatialDataProvider>();
        private readonly PageReportModel.Map _definition;
        private readonly IExpressionEvaluatorService _evaluator;
        private readonly IMapImageLocator _imageService;
        private readonly IConfigurationManager _configurationManager;
        private readonly IFontsFactory _fontsFactory;
        private readonly ITextMetricsProvider _metricsProvider;
        private readonly ResourceLocator _resourceLocator;

        /// <summary>
        /// Cached result of RenderToImage; null means the next Render must redraw.
        /// </summary>
        private Image _renderedImage;
        /// <summary>
        /// Map and bounds from the last RenderToImage, reused by GetLoadedTiles so tile capture
        /// sees the same layout as the visible drawing.
        /// </summary>
        private DesignMap _renderedMap;
        private RectangleF _bounds;

        /// <summary>
        /// The definition and services are required. The evaluator and image locator may come back
        /// null from the provider. The configuration manager falls back to the global one when the
        /// service provider has none.
        /// </summary>
        public DesignTimeMap(PageReportModel.Map definition, IFontsFactory fontsFactory, ITextMetricsProvider metricsProvider, ResourceLocator resourceLocator, IServiceProvider services)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            _definition = definition;
            _evaluator = (IExpressionEvaluatorService)services.GetService(typeof(IExpressionEvaluatorService));
            _imageService = (IMapImageLocator)services.GetService(typeof(IMapImageLocator));
            _configurationManager = (IConfigurationManager)services.GetService(typeof(IConfigurationManager)) ??
                                    GlobalServices.Instance.EnsureConfigurationManager(null);
            _fontsFactory = fontsFactory;
            _metricsProvider = metricsProvider;
            _resourceLocator = resourceLocator;
        }

        /// <summary>
        /// Drops only the bitmap; cached spatial data is kept, so the next Render redraws with the
        /// same stub shapes.
        /// </summary>
        public void Invalidate()
        {
            ResetImage();
        }

        /// <summary>
        /// Clears the provider cache before the image, so the next Render regenerates random stub
        /// data as well as the bitmap.
        /// </summary>
        public void Reset()
        {
            ResetDataCache();
            Invalidate();
        }

        /// <summary>
        /// Re-renders the last map through a MapTileCapturer restricted to the tile layer whose
        /// name matches, and turns each tile reported to the callback into an embedded MapTile. The
        /// key comes from EmbeddedTileProvider.EncodeTileKey and the data is the Base64 of the tile
        /// image stream.
        /// </summary>
        public IEnumerable<MapTile> GetLoadedTiles(MapTileLayer layer)
        {
            // No map exists before the first successful RenderToImage, and there are no bounds
            // either, so nothing can be captured.
            if (_renderedMap == null)
            {
                return Enumerable.Empty<MapTile>();
            }

            var loadedTiles = new List<MapTile>();
            var capturer = new MapTileCapturer(_renderedMap, m => m.Name == layer.Name, (l, tile) => loadedTiles.Add(new MapTile
            {
                Name = EmbeddedTileProvider.EncodeTileKey(tile.Id, l),
                TileData = Convert.ToBase64String(tile.Image.Stream.ToArray()),
                MIMEType = "image/bmp"
            }));
            // Called before rendering so the capturer has the requested layer definition and
            // evaluator when RenderMap walks it.
            capturer.EnsureTileLayerIsInMap(layer, _evaluator);
            RenderMap(capturer, _fontsFactory, _metricsProvider);

            // Holds whatever tiles the callback added while RenderMap ran.
            return loadedTiles;
        }

        /// <summary>
        /// Drives a full render only to trigger side effects such as the capturer's tile callback.
        /// The drawing goes to a 1×1 bitmap and is thrown away.
        /// </summary>
        private void RenderMap(IMap map, IFontsFactory factory, ITextMetricsProvider metricsProvider)
        {
            var graphics = System.Drawing.Graphics.FromImage(new Bitmap(1, 1));
            // When the map yields no IReport service, the license level passed on is null, and
            // MapLicenseProvider then reports the map as unlicensed.
            var context = new Device(graphics,
                factory,
                metricsProvider,
                new MapLicenseProvider(map.GetService(typeof(IReport)) is IReport report ? report.LicenseLevel : (LicenseLevel?)null,
                    string.Format(DesignMessages.MapLicenseBanner, ProductVersion.MajorVersion, MailTo)),
                _resourceLocator);
            MapRenderer.Render(map, context, _bounds);
        }

        private void ResetDataCache()
        {
            _providerCache.Clear();
        }

        private void ResetImage()
        {
            _renderedImage = null;
        }

        /// <summary>
        /// Draws from the cached bitmap, building it first when absent. The cached image keeps its
        /// pixel size and is stretched to the given bounds, so a resize is not picked up until
        /// Invalidate or Reset.
        /// </summary>
        public void Render(System.Drawing.Graphics g, IFontsFactory fontsFactory, ITextMetricsProvider metricsProvider, Rectangle bounds, float scale, Brush background, ImageAttributes imageAttributes)
        {
            if (_renderedImage == null)
            {
                RenderToImage(fontsFactory, metricsProvider, bounds, scale, background);
            }
            if (_renderedImage == null)
            {
                return;
            }
            g.DrawImage(_renderedImage, bounds, 0, 0, _renderedImage.Width, _renderedImage.Height, GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>
        /// Creates the bitmap at the pixel size of the bounds and draws the map into it in twips.
        /// Any exception is written as text into the same bitmap, so the error stays visible until
        /// the cache is cleared.
        /// </summary>
        private void RenderToImage(IFontsFactory fontsFactory, ITextMetricsProvider metricsProvider, Rectangle bounds, float scale, Brush background)
        {
            // Bitmap rejects zero or negative dimensions, so each side is clamped to at least 1.
            // The image is cached before drawing starts, so even a skipped or failed draw is not
            // retried on every paint.
            Image image = _renderedImage = new Bitmap(Math.Max(1, bounds.Width), Math.Max(1, bounds.Height), PixelFormat.Format32bppArgb);

            // Below 10 pixels on either side the map is not drawn and the blank bitmap stays
            // cached; _renderedMap also keeps its previous value.
            if (bounds.Width < 10 || bounds.Height < 10)
            {
                return;
            }

            var g = System.Drawing.Graphics.FromImage(image);
            try
            {
                // PageUnit Point with PageScale 1/20 makes one unit one twip, 1/1440 inch. The
                // scale transform applied first enlarges everything by the zoom factor.
                g.ScaleTransform(scale, scale);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.PageUnit = GraphicsUnit.Point;
                g.PageScale = 1F / 20;
                // Pixels-to-twips factors. At 96 DPI each is 1440 / 96 = 15.
                float widthFactor = 1440.0F / g.DpiX;
                float heightFactor = 1440.0F / g.DpiY;
                bounds.X = 0;
                bounds.Y = 0;
                // Converts the pixel size into twips and divides by the zoom, so the drawing fills
                // the bitmap once the scale transform enlarges it. For example, 200 px at 96 DPI
                // and scale 2 gives 200 × 15 / 2 = 1500 twips, which scales back to 200 px.
                bounds.Width = (int)(bounds.Width * widthFactor / scale);
                bounds.Height = (int)(bounds.Height * heightFactor / scale);
                g.FillRectangle(background, bounds);
                // A new DesignMap is built on every redraw, but it shares _providerCache, so
                // region-bound layers get the same stub data as before.
                _renderedMap = CreateMap();
                _bounds = new RectangleF(0, 0, bounds.Width, bounds.Height);
                var context = new Device(g,
                    fontsFactory,
                    metricsProvider,
                    new MapLicenseProvider(LicenseLevel, string.Format(DesignMessages.MapLicenseBanner, ProductVersion.MajorVersion, MailTo)),
                    _resourceLocator);
                MapRenderer.Render(_renderedMap, context, _bounds);
            }
            catch (Exception ex)
            {
                // The error text is drawn inside the twip bounds computed above, in a small font,
                // over whatever part of the map was already painted.
                using (var font = new Font("Arial", 7))
                {
                    g.DrawString(ex.ToString(), font, SystemBrushes.WindowText, bounds);
                }
            }
            finally
            {
                g.Dispose();
            }
        }

        /// <summary>
        /// The width and height are copied from the definition as Length values; the drawing area
        /// itself comes from _bounds at render time.
        /// </summary>
        private DesignMap CreateMap()
        {
            return new DesignMap(_definition, _providerCache, _evaluator, _imageService, _configurationManager)
            {
                Width = _definition.Width,
                Height = _definition.Height
            };
        }

        /// <summary>
        /// Render device handed to MapRenderer. It wraps a GDI Graphics in a drawing canvas, uses
        /// invariant culture, and ignores interactive regions.
        /// </summary>
        private class Device : IMapRenderDevice
        {
            public Device(System.Drawing.Graphics g,
            IFontsFactory fontsFactory,
            ITextMetricsProvider metricsProvider,
            IMapLicenseProvider mapLicenseProvider,
                ResourceLocator resourceLocator)
            {
                TextMetricsProvider = metricsProvider;
                // Line-breaking settings come from the global configuration manager, not from the
                // one DesignTimeMap was built with.
                var configurationManager = GlobalServices.Instance.EnsureConfigurationManager(null);
                // When no fonts factory is given, the shared FontsFactoryProvider instance is
                // used.
                Canvas = GraphicsCanvasFactory.Create(g, fontsFactory ?? FontsFactoryProvider.Instance,
                    new GraphicsCanvasFactory.CanvasSettings {LineBreaking = configurationManager.GetLineBreaking()});
                Culture = CultureInfo.InvariantCulture;
                LicenseProvider = mapLicenseProvider;
                ResourceLocator = resourceLocator;
            }

            public ITextMetricsProvider TextMetricsProvider { get; private set; }
            public ResourceLocator ResourceLocator { get; }
            public IDrawingCanvas Canvas { get; private set; }
            public IFormatProvider Culture { get; private set; }
            public IMapLicenseProvider LicenseProvider { get; private set; }

            /// <summary>
            /// Interactive areas have no meaning on the design surface, so each tracking call
            /// returns a scope whose Dispose does nothing.
            /// </summary>
            public IInteractiveScope TrackInteractiveArea(object item, bool isClickable)
            {
                return new Scope();
            }

            public IInteractiveScope TrackInteractiveArea(object item, bool isClickable, RectangleF boundingBox)
            {
                return new Scope();
            }

            private class Scope : IInteractiveScope
            {
                public void Dispose()
                {
                }
            }
        }

        /// <summary>
        /// Carries the banner text and a licensed flag for the map renderer.
        /// </summary>
        internal class MapLicenseProvider : IMapLicenseProvider
        {
            public MapLicenseProvider(LicenseLevel? licenseLevel, string banner)
            {
                // True only for the Professional and ProfessionalTrial levels; a null level
                // compares unequal to both and gives false.
                IsLicensed = licenseLevel == LicenseLevel.Professional || licenseLevel == LicenseLevel.ProfessionalTrial;
                MapLicenseBanner = banner;
            }

            public bool IsLicensed { get; private set; }
            public string MapLicenseBanner { get; private set; }
        }

        /// <summary>
        /// Design-time IMap built from the definition. Each property is evaluated with a default,
        /// sample data replaces dataset-bound data, and tile services are created lazily from the
        /// configuration manager.
        /// </summary>
        private class DesignMap : IMap
        {
            private readonly IDictionary<MapVectorLayer, ISpatialDataProvider> _dataCache;
            private readonly IConfigurationManager _configurationManager;
            private IMapTileProviderFactory _tileProviderFactory;
            private ITileProvidersManager _tileProvidersManager;

            public DesignMap(PageReportModel.Map map,
                IDictionary<MapVectorLayer, ISpatialDataProvider> dataCache,
                IExpressionEvaluatorService evaluator,
                IMapImageLocator imageService,
                IConfigurationManager configurationManager)
            {
                // This is the DesignTimeMap provider cache itself, not a copy, so entries added
                // here persist after this map is discarded.
                _dataCache = dataCache;
                _configurationManager = configurationManager;
                Style = map.Style != null ? new DesignStyle(map.Style, evaluator) : null;
                // Shadow intensity defaults to 25 when the expression gives no value. The Lazy
                // wrappers passed below read the property later rather than capturing it now.
                ShadowIntensity = evaluator.Evaluate(map.ShadowIntensity, 25D);
                GetService(typeof(IReport));
                Viewport = new MapViewport(this, map.MapViewport, evaluator, StyleFactory.Instance, new Lazy<double>(() => ShadowIntensity));
                // Select is deferred, so CreateLayer runs each time Layers is enumerated, after
                // the constructor has also set TileLanguage. Every enumeration creates new layer
                // objects and new non-cached data providers.
                Layers = map.MapLayers.Select(l => CreateLayer(l, evaluator, StyleFactory.Instance, imageService));
                ColorScale = new DesignColorScale(map.MapColorScale, evaluator, StyleFactory.Instance, ActionFactory.Instance, this, new Lazy<double>(() => ShadowIntensity));
                // Needs Viewport, which is why the viewport is created before the distance scale.
                DistanceScale = new DistanceScale(map.MapDistanceScale, evaluator, Viewport);
                Titles = map.MapTitles.Select(t => new Title(t, evaluator, ShadowIntensity));
                Legends = map.MapLegends.Select(l => new Legend(l, evaluator, ShadowIntensity));
                AntiAliasing = evaluator.Evaluate(map.AntiAliasing, AntiAliasing.None);
                TextAntiAliasingQuality = evaluator.Evaluate(map.TextAntiAliasingQuality, TextAntiAliasingQuality.Normal);
                TileLanguage = evaluator.Evaluate(map.TileLanguage, CultureInfo.InvariantCulture.Name);
                StyleName = (string)map.Style.StyleName;
                Name = map.Name;

                TargetDevice = PageReportModel.RomUtils.GetTargetDevice(map);
            }

            public IMapViewport Viewport { get; private set; }
            public IEnumerable<IMapLayer> Layers { get; private set; }
            public IMapColorScale ColorScale { get; private set; }
            public IMapDistanceScale DistanceScale { get; private set; }
            public IEnumerable<IMapTitle> Titles { get; private set; }
            public IEnumerable<IMapLegend> Legends { get; private set; }
            public string TileLanguage { get; private set; }
            public double ShadowIntensity { get; private set; }
            public AntiAliasing AntiAliasing { get; private set; }
            public TextAntiAliasingQuality TextAntiAliasingQuality { get; private set; }
            /// <summary>
            /// Null leaves spatial element and point counts unlimited.
            /// </summary>
            public int? MaximumSpatialElementCount => null;
            public int? MaximumTotalPointCount => null;

            /// <summary>
            /// Maps each model layer type to its render-time counterpart. Vector layers get a data
            /// provider from CreateDataProvider, and tile layers get the map's TileLanguage. Any
            /// other layer type throws ArgumentOutOfRangeException.
            /// </summary>
            private IMapLayer CreateLayer(MapLayer layer, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory, IMapImageLocator imageService)
            {
                switch (layer)
                {
                    case PageReportModel.MapLineLayer lineLayer:
                        return new MapLineLayer(lineLayer, evaluator, CreateDataProvider(lineLayer, evaluator), styleFactory, imageService, ActionFactory.Instance, new Lazy<double>(() => ShadowIntensity));
                    case PageReportModel.MapPointLayer pointLayer:
                        return new MapPointLayer(pointLayer, evaluator, CreateDataProvider(pointLayer, evaluator), styleFactory, imageService, ActionFactory.Instance, new Lazy<double>(() => ShadowIntensity));
                    case PageReportModel.MapPolygonLayer polyLayer:
                        return new MapPolygonLayer(polyLayer, evaluator, CreateDataProvider(polyLayer, evaluator), styleFactory, imageService, ActionFactory.Instance, new Lazy<double>(() => ShadowIntensity));
                    case MapTileLayer tileLayer:
                        return new GrapeCity.ActiveReports.Rendering.Components.Map.MapTileLayer(tileLayer, evaluator, TileLanguage);
                    default:
                        throw new ArgumentOutOfRangeException(nameof(layer));
                }
            }

            /// <summary>
            /// Chooses spatial data by source. Region-bound layers get cached random stub data,
            /// shapefile sources get an EsriSpatialData reader, and all other sources get
            /// EmbeddedSpatialData. Each provider is then wrapped for simplification when the
            /// viewport asks for it.
            /// </summary>
            private ISpatialDataProvider CreateDataProvider(MapVectorLayer definition, IExpressionEvaluatorService evaluator)
            {
                // A new SimplifiedSpatialData wrapper is made on every call, around either the
                // cached stub or a fresh provider, only when the viewport resolution is above
                // zero; otherwise the provider is returned unchanged.
                Func<ISpatialDataProvider, ISpatialDataProvider> smplfr = p =>
                {
                    if (!(Viewport.SimplificationResolution > 0)) return p;
                    var sprovider = new SimplifiedSpatialData(p, Viewport.SimplificationResolution);
                    return sprovider;
                };

                // Region data would come from a dataset, which the designer does not query, so a
                // stub is generated once per layer definition and reused until Reset clears the
                // cache.
                if (definition.MapSpatialData is MapSpatialDataRegion)
                {
                    if (!_dataCache.TryGetValue(definition, out var stub)) _dataCache[definition] = stub = new StubProvider(definition, evaluator);
                    return smplfr(stub);
                }
                var source = definition.MapSpatialData as MapShapefile;
                var provider = source == null
                    ? (ISpatialDataProvider)new EmbeddedSpatialData(definition, null)
                    : new EsriSpatialData(definition, source, evaluator, null);
                return smplfr(provider);
            }

            /// <summary>
            /// Creates the tile providers manager on first request and keeps it, so the factory and
            /// a direct request share one instance. Any other service type, IReport included,
            /// yields null.
            /// </summary>
            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IMapTileProviderFactory))
                {
                    var providersManager = _tileProvidersManager ?? (_tileProvidersManager = new ConfigurableTileProvidersManager(_configurationManager));
                    return _tileProviderFactory ?? (_tileProviderFactory = new MapTileProviderFactory(providersManager, null));

                }

                if (serviceType == typeof(ITileProvidersManager))
                {
                    return _tileProvidersManager ?? (_tileProvidersManager = new ConfigurableTileProvidersManager(_configurationManager));
                }

                return null;
            }

            public string Name { get; private set; }
            public string DataElementName { get; private set; }
            public DataElementOutput DataElementOutput { get; private set; }
            public Length Top { get; set; }
            public Length Left { get; set; }
            public Length Width { get; set; }
            public Length Height { get; set; }
            public string Bookmark { get; private set; }
            public string ToolTip { get; private set; }
            public string Label { get; private set; }
            public int ZIndex { get; private set; }
            public IStyle Style { get; private set; }
            public bool Hidden { get; private set; }
            public IAction Action { get; private set; }
            public string ToggleItem { get; private set; }
            /// <summary>
            /// The map is fully built from the definition in the constructor; data-scope
            /// initialization and click handling are not supported here.
            /// </summary>
            public void Initialize(IDataScope scope, IPropertyBag properties)
            {
                throw new NotSupportedException();
            }

            public ChangeResult OnClick(IReportItem clickedControl, int x, int y, string href, MouseButton button)
            {
                throw new NotSupportedException();
            }

            public bool IsDynamicallyHidden { get; private set; }
            public string StyleName { get; private set; }
            public TargetDeviceKind TargetDevice { get; private set; }
            public bool KeepTogether { get { return false; } }
            public IEnumerable<IRenderComponent> RenderComponents => Enumerable.Empty<IRenderComponent>();

            /// <summary>
            /// Fake spatial data spread over the whole globe: 20 points, 15 lines or one 50-vertex
            /// polygon, depending on the layer type.
            /// </summary>
            private class StubProvider : ISpatialDataProvider
            {
                /// <summary>
                /// Longitude and latitude ranges in degrees for the generated coordinates.
                /// </summary>
                private const float MinX = -180;
                private const float MaxX = 180;
                private const float MinY = -90;
                private const float MaxY = 90;

                /// <summary>
                /// Lazy so the Random is created only on first use by a generator.
                /// </summary>
                private readonly Lazy<Random> _random;
                private readonly IExpressionEvaluatorService _layerEvaluator;

                public StubProvider(MapVectorLayer definition, IExpressionEvaluatorService evaluator)
                {
                    _layerEvaluator = evaluator;
                    _random = new Lazy<Random>(() => new Random());
                    IEnumerable<SpatialData> data;
                    switch (definition)
                    {
                        case PageReportModel.MapPointLayer _:
                            data = GeneratePoints(20);
                            break;
                        case PageReportModel.MapLineLayer _:
                            data = GenerateLines(15, 5);
                            break;
                        case PageReportModel.MapPolygonLayer _:
                            data = GeneratePolygons(50);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(definition));
                    }
                    // ToArray runs the lazy generators once. Without it every enumeration of Data
                    // would draw new random shapes.
                    Data = data.ToArray();
                }

                private Random Random => _random.Value;

                private float NextLongitude()
                {
                    // Scales NextDouble from [0, 1) onto the range; 0.25 gives −180 + 0.25 × 360 =
                    // −90.
                    return (float)(MinX + Random.NextDouble() * (MaxX - MinX));
                }
                private float NextLatitude()
                {
                    return (float)(MinY + Random.NextDouble() * (MaxY - MinY));
                }

                private IEnumerable<SpatialData> GeneratePoints(int count)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        yield return new SpatialData(new GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoPoint(NextLongitude(), NextLatitude()), new StubExpressionEvaluator(_layerEvaluator), _layerEvaluator != null);
                    }
                }

                private IEnumerable<SpatialData> GenerateLines(int count, int segments)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        var points = new List<GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoPoint>();
                        // The bound is evaluated again on each pass. Because it never drops below
                        // 2, every line gets at least two points, and Random.Next(segments) stays
                        // below segments, so with segments 5 no line has more than four.
                        for (int j = 0; j < Math.Max(2, Random.Next(segments)); ++j)
                        {
                            points.Add(new GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoPoint(NextLongitude(), NextLatitude()));
                        }
                        yield return new SpatialData(new GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoLineString(points), new StubExpressionEvaluator(_layerEvaluator), _layerEvaluator != null);
                    }
                }

                /// <summary>
                /// Builds one polygon, not count polygons: count random angles are sorted so the
                /// ring goes around in order, each is given a radius factor in [0.5, 1), and the
                /// result is projected onto an ellipse of 180 by 90 degrees.
                /// </summary>
                private IEnumerable<SpatialData> GeneratePolygons(int count)
                {
                    var rands = new List<double>(count);
                    for (int j = 0; j < count; ++j)
                    {
                        rands.Add(Random.NextDouble() * 2 * Math.PI);
                    }
                    // Example: angle 0 with factor 0.75 gives x = 180 × 0.75 × cos 0 = 135 and y =
                    // 90 × 0.75 × sin 0 = 0.
                    var points = rands
                        .OrderBy(a => a)
                        .Select(a => (a: a, r: (1 + Random.NextDouble()) / 2)).
                        Select(a => (v: a, x: MaxX * a.r * Math.Cos(a.a))).
                        Select(a => (v: a, y: MaxY * a.v.r * Math.Sin(a.v.a))).
                        Select(a => new GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoPoint(a.v.x, a.y));
                    yield return new SpatialData(new GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoPolygon(new[]
                    {
                        new GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoLinearRing(points)
                    }),
                    new StubExpressionEvaluator(_layerEvaluator), _layerEvaluator != null);
                }

                public IEnumerable<SpatialData> Data { get; private set; }
            }

            /// <summary>
            /// Wraps the layer evaluator for stub features. Without an inner evaluator, Evaluate
            /// returns a new plain object and IsValid reports true.
            /// </summary>
            private class StubExpressionEvaluator : IExpressionEvaluatorService
            {
                private readonly IExpressionEvaluatorService _evaluator;

                public StubExpressionEvaluator(IExpressionEvaluatorService evaluator)
                {
                    _evaluator = evaluator;
                }

                public object Evaluate(ExpressionInfo expr)
                {
                    if (_evaluator == null) return new object();
                    return _evaluator.Evaluate(expr);
                }

                public bool IsValid(ExpressionInfo expr)
                {
                    return _evaluator == null || _evaluator.IsValid(expr);
                }
            }

            /// <summary>
            /// Shared factory that wraps model styles in DesignStyle for layers, the viewport and
            /// the color scale.
            /// </summary>
            private class StyleFactory : IStyleFactory
            {
                public static readonly IStyleFactory Instance = new StyleFactory();

                public IStyle Create(PageReportModel.Style style, IExpressionEvaluatorService evaluator)
                {
                    return new DesignStyle(style, evaluator);
                }
            }

            /// <summary>
            /// Returns no action for any definition, so nothing on the design-time map is
            /// clickable.
            /// </summary>
            private class ActionFactory : IActionFactory
            {
                public static readonly IActionFactory Instance = new ActionFactory();

                public IAction CreateAction(PageReportModel.Action action, IExpressionEvaluatorService evaluator)
                {
                    return null;
                }
            }

            private class DesignColorScale : MapColorScale
            {
                public DesignColorScale(PageReportModel.MapColorScale mapColorScale, IExpressionEvaluatorService evaluator,
                    IStyleFactory styleFactory, IActionFactory actionFactory, IMap map, Lazy<double> shadowIntensity)
                    : base(mapColorScale, evaluator, styleFactory, actionFactory, map, shadowIntensity)
                {
                }

                /// <summary>
                /// Falls back to five sample bands when the definition yields none. The bands run
                /// 0–10, 10–20, 20–30, 30–40 and 40–50, and each takes "White" and (end − start) /
                /// 2 = 5 as its second argument.
                /// </summary>
                public override IEnumerable<IMapColorScaleElement> Elements
                {
                    get
                    {
                        // Materialized once so the count check and the returned value use the same
                        // elements.
                        var elements = base.Elements.ToItemCollection();

                        if (elements.Count == 0)
                        {
                            return Enumerable.Range(0, 5).Select(a => (a: a, start: a * 10)).
                                Select(a => (v: a, end: a.start + 10)).
                                Select(a => (ov: a, middle: (a.end - a.v.start) / 2)).
                                Select(a => new MapColorScaleElement(a.ov.v.start, a.middle, a.ov.end, "White", true));
                        }

                        return elements;
                    }
                }
            }
        }

        /// <summary>
        /// Distance scale defaulting to 80 × 40 points, with a white scale and a dark gray border.
        /// Its scale factor is read live from the viewport.
        /// </summary>
        private class DistanceScale : DockableSubItem, IMapDistanceScale
        {
            private readonly MapDistanceScale _scale;
            private readonly IMapViewport _viewport;

            public DistanceScale(MapDistanceScale definition, IExpressionEvaluatorService evaluator, IMapViewport viewport)
                : base(definition, evaluator, new MapSize { Width = 80, Height = 40, Unit = MapUnit.Point }, viewport.ShadowIntensity)
            {
                _scale = definition;
                _viewport = viewport;
            }

            public Color ScaleColor => Evaluate(_scale.ScaleColor, "White").ToColor();
            public Color ScaleBorderColor => Evaluate(_scale.ScaleBorderColor, "DarkGray").ToColor();
            public double ScaleFactor => _viewport.ScaleFactor;
        }

        /// <summary>
        /// Adds docking properties to SubItem: no action, TopCenter position, docked inside the
        /// viewport, visible and without a tooltip unless the definition says otherwise.
        /// </summary>
        private abstract class DockableSubItem : SubItem, IMapDockableSubItem
        {
            private readonly MapDockableSubItem _item;

            protected DockableSubItem(MapDockableSubItem definition, IExpressionEvaluatorService evaluator, MapSize defSize, double shadowIntensity)
                : base(definition, evaluator, defSize, shadowIntensity)
            {
                _item = definition;
            }

            public IAction Action => null;
            /// <summary>
            /// The default is converted from the model enum to the rendering enum by member name,
            /// so both must define TopCenter.
            /// </summary>
            public MapPosition Position => Evaluate(_item.Position, (MapPosition)Enum.Parse(typeof(MapPosition), MapDockableSubItem.MapPosition.TopCenter.ToString()));
            public bool DockOutsideViewport => Evaluate(_item.DockOutsideViewport, false);
            public bool Hidden => Evaluate(_item.Hidden, false);
            public string ToolTip => Evaluate(_item.ToolTip, "");
        }

        /// <summary>
        /// Legend defaulting to 20% × 20% of the map, captioned "Legend", with five fixed sample
        /// items instead of data-driven entries.
        /// </summary>
        private class Legend : DockableSubItem, IMapLegend
        {
            private const string CaptionDefaultValue = "Legend";
            private readonly PageReportModel.MapLegend _legend;

            private readonly DesignStyle _designStyle;
            public Legend(PageReportModel.MapLegend definition, IExpressionEvaluatorService evaluator, double shadowIntensity)
                : base(definition, evaluator, new MapSize { Width = 20, Height = 20, Unit = MapUnit.Percentage }, shadowIntensity)
            {
                _legend = definition;
                TitleStyle = new DesignStyle(definition.MapLegendTitle.Style, evaluator);
                // Shared by all sample items: a white background with no gradient.
                _designStyle = new DesignStyle(new PageReportModel.Style { BackgroundColor = "White", BackgroundGradientType = "None" }, evaluator);
            }

            public string Name => _legend.Name;
            public string Caption => Evaluate(_legend.MapLegendTitle.Caption, CaptionDefaultValue);
            /// <summary>
            /// Converted by name like Position, so both enums must define None.
            /// </summary>
            public MapLegendTitleSeparator TitleSeparator => Evaluate(_legend.MapLegendTitle.TitleSeparator, (MapLegendTitleSeparator)Enum.Parse(typeof(MapLegendTitleSeparator), MapLegendTitle.LegendTitleSeparator.None.ToString()));
            public string TitleSeparatorColor => Evaluate(_legend.MapLegendTitle.TitleSeparatorColor, "Gray");
            public MapLegendLayout LegendLayout => Evaluate(_legend.Layout, MapLegendLayout.Column);
            public bool InterlacedRows => Evaluate(_legend.InterlacedRows, false);
            public string InterlacedRowsColor => Evaluate(_legend.InterlacedRowsColor, "LightGray");
            public int TextWrapThreshold => Evaluate(_legend.TextWrapThreshold, 25);
            /// <summary>
            /// The model stores the negated flag, so auto-fit is on unless disabled.
            /// </summary>
            public bool AutoFitText => !Evaluate(_legend.AutoFitTextDisabled, false);
            public Length MinFontSize => EvaluateLength(_legend.MinFontSize, "7pt");
            public bool EquallySpacedItems => Evaluate(_legend.EquallySpacedItems, false);
            public IStyle TitleStyle { get; private set; }

            /// <summary>
            /// A new array of five circle markers, each 10pt in size, is returned on every read.
            /// </summary>
            public IEnumerable<IMapLegendItem> LegendItems
            {
                get
                {
                    var size = "10pt";
                    return new IMapLegendItem[]
                    {
                        new MapLegendItem("label 1", size, MapLegendMarkerStyle.Circle, null, _designStyle),
                        new MapLegendItem("label 2", size, MapLegendMarkerStyle.Circle, null, _designStyle),
                        new MapLegendItem("label 3", size, MapLegendMarkerStyle.Circle, null, _designStyle),
                        new MapLegendItem("label 4", size, MapLegendMarkerStyle.Circle, null, _designStyle),
                        new MapLegendItem("label 5", size, MapLegendMarkerStyle.Circle, null, _designStyle)
                    };
                }
            }

            private sealed class MapLegendItem : IMapLegendItem
            {
                public MapLegendItem(string label, Length size, MapLegendMarkerStyle marker, IMapMarkerImage image, IStyle style)
                {
                    Label = label;
                    Size = size;
                    MarkerStyle = marker;
                    MarkerImage = image;
                    Style = style;
                }

                public Length Size { get; private set; }
                public MapLegendMarkerStyle MarkerStyle { get; private set; }
                public IMapMarkerImage MarkerImage { get; private set; }
                public IStyle Style { get; private set; }
                public string Label { get; private set; }
            }
        }

        /// <summary>
        /// Base for titles, legends and the distance scale: it evaluates margins, z-order, location
        /// and size against the given evaluator with fixed defaults.
        /// </summary>
        private abstract class SubItem : IMapSubItem
        {
            /// <summary>
            /// Applied to each margin that the definition leaves without a value.
            /// </summary>
            private const string DefaultMargin = "2pt";
            private readonly MapSubItem _item;
            private readonly MapSize _defSize;
            private readonly IExpressionEvaluatorService _evaluator;

            protected SubItem(MapSubItem definition, IExpressionEvaluatorService evaluator, MapSize defSize, double shadowIntensity)
            {
                _item = definition;
                _evaluator = evaluator;
                _defSize = defSize;
                ShadowIntensity = shadowIntensity;
                Style = new DesignStyle(definition.Style, evaluator);
            }

            public IStyle Style { get; private set; }
            public Length LeftMargin => Evaluate(_item.LeftMargin, DefaultMargin);
            public Length RightMargin => Evaluate(_item.RightMargin, DefaultMargin);
            public Length TopMargin => Evaluate(_item.TopMargin, DefaultMargin);
            public Length BottomMargin => Evaluate(_item.BottomMargin, DefaultMargin);
            public int ZIndex => Evaluate(_item.ZIndex, 0);
            /// <summary>
            /// Null when the definition has no location element. Otherwise each part falls back
            /// separately: 0 for Left and Top, and Percentage for the unit.
            /// </summary>
            public MapLocation MapLocation
            {
                get
                {
                    if (_item.MapLocation != null)
                    {
                        return new MapLocation
                        {
                            Left = Evaluate(_item.MapLocation.Left, 0D),
                            Top = Evaluate(_item.MapLocation.Top, 0D),
                            Unit = Evaluate(_item.MapLocation.Unit, MapUnit.Percentage)
                        };
                    }
                    return null;
                }
            }
            /// <summary>
            /// Null when the definition has no size element, so the type's default size is used
            /// only to fill missing fields of an existing size. For example, a Title with only
            /// Width set to 50 gets 50 × 100 points.
            /// </summary>
            public MapSize MapSize
            {
                get
                {
                    if (_item.MapSize != null)
                    {
                        return new MapSize
                        {
                            Width = Evaluate(_item.MapSize.Width, _defSize.Width),
                            Height = Evaluate(_item.MapSize.Height, _defSize.Height),
                            Unit = Evaluate(_item.MapSize.Unit, _defSize.Unit)
                        };
                    }
                    return null;
                }
            }

            public double ShadowIntensity { get; private set; }

            /// <summary>
            /// Thin pass-throughs so subclasses evaluate through the same evaluator with a default
            /// value.
            /// </summary>
            protected T Evaluate<T>(ExpressionInfo info, T defVal)
            {
                return _evaluator.Evaluate(info, defVal);
            }

            protected string EvaluateLength(ExpressionInfo info, string defVal)
            {
                return _evaluator.EvaluateLength(info, defVal);
            }
        }

        /// <summary>
        /// Title defaulting to 100 × 100 points, no rotation, empty text and no text shadow offset.
        /// </summary>
        private class Title : DockableSubItem, IMapTitle
        {
            private readonly PageReportModel.MapTitle _title;

            public Title(PageReportModel.MapTitle definition, IExpressionEvaluatorService evaluator, double shadowIntensity) : base(definition, evaluator, new MapSize { Width = 100, Height = 100, Unit = MapUnit.Point }, shadowIntensity)
            {
                _title = definition;
            }

            public string Name => _title.Name;
            public double Angle => Evaluate(_title.Angle, 0D);
            public string Text => Evaluate(_title.Text, "");
            public Length TextShadowOffset => EvaluateLength(_title.TextShadowOffset, "0pt");
        }
    }
}

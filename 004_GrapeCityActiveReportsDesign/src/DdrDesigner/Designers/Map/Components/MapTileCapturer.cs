/*
 * Wraps a map and forwards almost all map, report-item and rendering members to it unchanged,
 * while intercepting layers and tile fetching. Layers returns the wrapped map's layers plus extra
 * tile layers added by EnsureTileLayerIsInMap, filtered through the caller's predicate on each
 * enumeration. GetService hands out a wrapping tile-provider factory. Every tile its providers
 * fetch is passed to the caller's callback, together with its layer, before being returned.
 * TargetDevice is copied once in the constructor, and KeepTogether is fixed to false rather than
 * forwarded.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using AntiAliasing = GrapeCity.ActiveReports.Extensibility.Rendering.Components.AntiAliasing;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using TextAntiAliasingQuality = GrapeCity.ActiveReports.Extensibility.Rendering.Components.TextAntiAliasingQuality;
using MapTileLayer = GrapeCity.ActiveReports.PageReportModel.MapTileLayer;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Components
{
    internal partial class MapTileCapturer : IMap, IStaticItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem
    {
        /// <summary>
        /// The layer filter and tile callback are stored for later use by Layers and GetService.
        /// TargetDevice is read from the wrapped map only at this point.
        /// </summary>
        public MapTileCapturer(IMap map, Func<IMapLayer, bool> layerFilter, Action<IMapTileLayer, IMapTile> tileProviderCallback)
        {
            _tileLayers = new List<IMapLayer>();
            _map = map;
            _layerFilter = layerFilter;
            _tileProviderCallback = tileProviderCallback;
            TargetDevice = ((IReportItem)_map).TargetDevice;
        }

        public object GetService(Type service)
        {
            // Only IMapTileProviderFactory is intercepted. The wrapper is created on the first
            // request around the map's own factory and reused afterwards. Every other service type
            // is answered by the wrapped map.
            if (service == typeof(IMapTileProviderFactory))
            {
                if (_tileProviderFactory == null)
                {
                    var tileProviderFactory = (IMapTileProviderFactory)((IServiceProvider)_map).GetService(service);
                    _tileProviderFactory = new MapTileProviderWithCallbackFactory(tileProviderFactory, _tileProviderCallback);
                }
                return _tileProviderFactory;
            }
            return ((IServiceProvider)_map).GetService(service);
        }
        public void EnsureTileLayerIsInMap(MapTileLayer layer, IExpressionEvaluatorService evaluatorService)
        {
            // A layer is added only when no layer, either in the map or added earlier, has the
            // same name. Repeating a call with the same name adds nothing.
            if (_map.Layers.Concat(_tileLayers).All(c => c.Name != layer.Name))
            {
                // The new rendering tile layer uses the wrapped map's TileLanguage.
                _tileLayers.Add(new GrapeCity.ActiveReports.Rendering.Components.Map.MapTileLayer(layer, evaluatorService, TileLanguage));
            }
        }

        /// <summary>
        /// The filter runs lazily each time the sequence is enumerated, so layers added later also
        /// pass through it.
        /// </summary>
        public IEnumerable<IMapLayer> Layers => _map.Layers.Concat(_tileLayers).Where(_layerFilter);

        public IEnumerable<IRenderComponent> RenderComponents => _map.RenderComponents;
        public string Name => _map.Name;
        public string DataElementName => _map.DataElementName;
        public DataElementOutput DataElementOutput => _map.DataElementOutput;
        public Length Top => _map.Top;
        public Length Left => _map.Left;
        public Length Width => _map.Width;
        public Length Height => _map.Height;
        public string Bookmark => _map.Bookmark;
        public string ToolTip => _map.ToolTip;
        public string Label => _map.Label;
        public int ZIndex => _map.ZIndex;
        public IStyle Style => _map.Style;
        public bool Hidden => _map.Hidden;
        public IAction Action => _map.Action;
        public string ToggleItem => _map.ToggleItem;

        public void Initialize(IDataScope scope, IPropertyBag propertyBag) => _map.Initialize(scope, propertyBag);
        public ChangeResult OnClick(IReportItem defaultAction, int x, int y, string docMapKey, MouseButton button) => _map.OnClick(defaultAction, x, y, docMapKey, button);

        public bool IsDynamicallyHidden => _map.IsDynamicallyHidden;
        public TargetDeviceKind TargetDevice { get; private set; }
        /// <summary>
        /// Fixed to false regardless of the wrapped map.
        /// </summary>
        public bool KeepTogether => false;
        public IMapViewport Viewport => _map.Viewport;
        public IMapColorScale ColorScale => _map.ColorScale;
        public IMapDistanceScale DistanceScale => _map.DistanceScale;
        public IEnumerable<IMapTitle> Titles => _map.Titles;
        public IEnumerable<IMapLegend> Legends => _map.Legends;
        public AntiAliasing AntiAliasing => _map.AntiAliasing;
        public TextAntiAliasingQuality TextAntiAliasingQuality => _map.TextAntiAliasingQuality;
        public double ShadowIntensity => _map.ShadowIntensity;
        public string TileLanguage => _map.TileLanguage;
        public int? MaximumSpatialElementCount => _map.MaximumSpatialElementCount;
        public int? MaximumTotalPointCount => _map.MaximumTotalPointCount;
        public string StyleName { get => _map.StyleName; }

        private partial class MapTileProviderWithCallbackFactory : IMapTileProviderFactory
        {
            public MapTileProviderWithCallbackFactory(IMapTileProviderFactory factory, Action<IMapTileLayer, IMapTile> callback)
            {
                _factory = factory;
                _providerCallback = callback;
            }
            public IMapTileProviderInternal CreateProvider(IMapTileLayer layer)
            {
                // The closure binds each provider to its layer, so the shared callback receives
                // (layer, tile) pairs.
                return new MapTileProviderWithCallback(_factory.CreateProvider(layer), (IMapTile tile) => _providerCallback(layer, tile));
            }

            private partial class MapTileProviderWithCallback : IMapTileProviderInternal
            {
                public MapTileProviderWithCallback(IMapTileProviderInternal provider, Action<IMapTile> callback)
                {
                    _provider = provider;
                    _callback = callback;
                    Copyright = provider.Copyright;
                }
                public IMapTile GetTile(MapTileKey key)
                {
                    // The callback receives exactly what the inner provider returned before the
                    // tile reaches the renderer.
                    var tile = _provider.GetTile(key);
                    _callback(tile);
                    return tile;
                }
                public string Copyright { get; }
            }
        }
    }
}

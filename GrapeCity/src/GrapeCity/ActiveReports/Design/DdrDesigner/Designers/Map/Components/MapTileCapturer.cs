/*
 * Wraps an existing map so that every tile it loads is reported to a callback, together with the
 * tile layer that requested it, while the map is otherwise presented unchanged. The wrapper can
 * also carry extra tile layers built from model definitions, and Layers exposes the map's layers
 * plus these extras after passing them through the supplied filter. Tile interception works
 * through GetService. The first request for IMapTileProviderFactory wraps the map's factory, each
 * provider it creates wraps the real provider, and each GetTile call hands the fetched tile to the
 * callback before returning it. Most other members read straight through to the wrapped map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using IPropertyBag = GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using TargetDeviceKind = GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.Components
{
  internal class MapTileCapturer : IMap, IStaticItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem
  {
    private readonly IMap _map;
    private readonly Func<IMapLayer, bool> _layerFilter;
    private readonly Action<IMapTileLayer, IMapTile> _tileProviderCallback;
    private IMapTileProviderFactory _tileProviderFactory;
    /// <summary>
    /// Extra layers added by EnsureTileLayerIsInMap; they are kept here and never written to the
    /// wrapped map.
    /// </summary>
    private readonly List<IMapLayer> _tileLayers = new List<IMapLayer>();

    public MapTileCapturer(IMap map, Func<IMapLayer, bool> layerFilter, Action<IMapTileLayer, IMapTile> tileProviderCallback)
    {
      _map = map;
      _layerFilter = layerFilter;
      _tileProviderCallback = tileProviderCallback;
      // TargetDevice is copied once here, so later changes on the wrapped map are not reflected.
      TargetDevice = _map.TargetDevice;
    }

    public object GetService(Type serviceType)
    {
      if (serviceType == typeof(IMapTileProviderFactory))
      {
        // The wrapping factory is built on the first request and reused afterwards. Requests for
        // any other service type go straight to the wrapped map.
        if (_tileProviderFactory == null)
        {
          var factory = (IMapTileProviderFactory)_map.GetService(serviceType);
          _tileProviderFactory = new MapTileProviderWithCallbackFactory(factory, _tileProviderCallback);
        }
        return _tileProviderFactory;
      }
      return _map.GetService(serviceType);
    }

    public void EnsureTileLayerIsInMap(GrapeCity.ActiveReports.PageReportModel.MapTileLayer layer, IExpressionEvaluatorService evaluatorService)
    {
      // A layer is added only when neither the wrapped map nor an earlier extra has a layer with
      // the same name. Names compare case-sensitively with !=, so "Tiles" and "tiles" would both
      // be kept.
      if (_map.Layers.Concat(_tileLayers).All(existing => existing.Name != layer.Name))
      {
        // The new rendering layer takes the map's TileLanguage.
        _tileLayers.Add(new GrapeCity.ActiveReports.Rendering.Components.Map.MapTileLayer(layer, evaluatorService, TileLanguage));
      }
    }

    public IEnumerable<IMapLayer> Layers
    {
      // The sequence is evaluated lazily each time it is enumerated, so layers added after this
      // property is read still appear, and the filter is reapplied on every enumeration.
      get { return _map.Layers.Concat(_tileLayers).Where(_layerFilter); }
    }

    public IEnumerable<IRenderComponent> RenderComponents
    {
      get { return _map.RenderComponents; }
    }

    public string Name
    {
      get { return _map.Name; }
    }

    public string DataElementName
    {
      get { return _map.DataElementName; }
    }

    public DataElementOutput DataElementOutput
    {
      get { return _map.DataElementOutput; }
    }

    public Length Top
    {
      get { return _map.Top; }
    }

    public Length Left
    {
      get { return _map.Left; }
    }

    public Length Width
    {
      get { return _map.Width; }
    }

    public Length Height
    {
      get { return _map.Height; }
    }

    public string Bookmark
    {
      get { return _map.Bookmark; }
    }

    public string ToolTip
    {
      get { return _map.ToolTip; }
    }

    public string Label
    {
      get { return _map.Label; }
    }

    public int ZIndex
    {
      get { return _map.ZIndex; }
    }

    public IStyle Style
    {
      get { return _map.Style; }
    }

    public bool Hidden
    {
      get { return _map.Hidden; }
    }

    public IAction Action
    {
      get { return _map.Action; }
    }

    public string ToggleItem
    {
      get { return _map.ToggleItem; }
    }

    public void Initialize(IDataScope dataScope, IPropertyBag propertyBag)
    {
      _map.Initialize(dataScope, propertyBag);
    }

    public ChangeResult OnClick(IReportItem item, int x, int y, string imageMapId, MouseButton button)
    {
      return _map.OnClick(item, x, y, imageMapId, button);
    }

    public bool IsDynamicallyHidden
    {
      get { return _map.IsDynamicallyHidden; }
    }

    public string StyleName
    {
      get { return _map.StyleName; }
    }

    public TargetDeviceKind TargetDevice { get; private set; }

    public bool KeepTogether
    {
      // Always false, whatever the wrapped map's own setting.
      get { return false; }
    }

    public IMapViewport Viewport
    {
      get { return _map.Viewport; }
    }

    public IMapColorScale ColorScale
    {
      get { return _map.ColorScale; }
    }

    public IMapDistanceScale DistanceScale
    {
      get { return _map.DistanceScale; }
    }

    public IEnumerable<IMapTitle> Titles
    {
      get { return _map.Titles; }
    }

    public IEnumerable<IMapLegend> Legends
    {
      get { return _map.Legends; }
    }

    public AntiAliasing AntiAliasing
    {
      get { return _map.AntiAliasing; }
    }

    public TextAntiAliasingQuality TextAntiAliasingQuality
    {
      get { return _map.TextAntiAliasingQuality; }
    }

    public double ShadowIntensity
    {
      get { return _map.ShadowIntensity; }
    }

    public string TileLanguage
    {
      get { return _map.TileLanguage; }
    }

    public int? MaximumSpatialElementCount
    {
      get { return _map.MaximumSpatialElementCount; }
    }

    public int? MaximumTotalPointCount
    {
      get { return _map.MaximumTotalPointCount; }
    }

    private class MapTileProviderWithCallbackFactory : IMapTileProviderFactory
    {
      private readonly IMapTileProviderFactory _factory;
      private readonly Action<IMapTileLayer, IMapTile> _providerCallback;

      public MapTileProviderWithCallbackFactory(IMapTileProviderFactory factory, Action<IMapTileLayer, IMapTile> providerCallback)
      {
        _factory = factory;
        _providerCallback = providerCallback;
      }

      public IMapTileProviderInternal CreateProvider(IMapTileLayer layer)
      {
        // The layer is captured in the lambda, so the callback receives the layer alongside each
        // tile that this provider returns.
        return new MapTileProviderWithCallback(_factory.CreateProvider(layer), tile => _providerCallback(layer, tile));
      }

      private class MapTileProviderWithCallback : IMapTileProviderInternal
      {
        private readonly IMapTileProviderInternal _provider;
        private readonly Action<IMapTile> _callback;

        public MapTileProviderWithCallback(IMapTileProviderInternal provider, Action<IMapTile> callback)
        {
          _provider = provider;
          _callback = callback;
          Copyright = provider.Copyright;
        }

        public IMapTile GetTile(MapTileKey key)
        {
          // The callback runs after the inner fetch and before the tile is returned, and it
          // receives whatever GetTile produced.
          IMapTile tile = _provider.GetTile(key);
          _callback(tile);
          return tile;
        }

        public string Copyright { get; }
      }
    }
  }
}

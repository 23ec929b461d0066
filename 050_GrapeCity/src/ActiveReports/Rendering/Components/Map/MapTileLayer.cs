/*
 * Exposes a tile map layer to the renderer, with layer-wide evaluation handled by the MapLayer
 * base constructor. Provider, tile style and the secure-connection flag are evaluated from the
 * definition on first read, and the tile language is stored as given. Tiles embedded in the
 * definition are wrapped once, on first access, as IEmbeddedMapTile objects and then reused. Each
 * wrapper decodes its base64 data into an ImageInfo only when its Image is first read, and keeps
 * that result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using MapLayer = GrapeCity.ActiveReports.Rendering.Components.Map.MapLayer;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    /// <summary>
    /// Tile layer for 2D Map.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MapTileLayer : MapLayer, IMapTileLayer
    {
        /// <summary>
        /// Kept so EmbeddedTiles can read MapTiles later; the other definition values are captured
        /// by the Lazy closures instead.
        /// </summary>
        private readonly PageReportModel.MapTileLayer _definition;
        private readonly Lazy<Extensibility.Rendering.Components.Map.MapTileStyle> _tileStyle;
        private readonly Lazy<string> _provider;
        private readonly Lazy<bool> _useSecureConnection;
        private IList<IEmbeddedMapTile> _embeddedTiles;

        /// <inheritdoc />
        public string Provider => _provider.Value;

        /// <inheritdoc />
        public string TileLanguage { get; private set; }

        /// <inheritdoc />
        public Extensibility.Rendering.Components.Map.MapTileStyle TileStyle => _tileStyle.Value;

        /// <inheritdoc />
        public bool UseSecureConnection => _useSecureConnection.Value;
        
        /// <inheritdoc />
        public IEnumerable<IEmbeddedMapTile> EmbeddedTiles
        {
            get
            {
                // The list is built from the definition only once. Tiles added to the definition
                // afterwards do not appear, and each entry is the same EmbeddedTile on every read,
                // so its cached image persists.
                if (_embeddedTiles == null)
                {
                    _embeddedTiles = new List<IEmbeddedMapTile>();
                    foreach (var mapTile in _definition.MapTiles)
                    {
                        _embeddedTiles.Add(new EmbeddedTile(mapTile));
                    }
                }
                return _embeddedTiles;
            }
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="definition">Definition to generate the layer from.</param>
        /// <param name="layerScope">Evaluation scope.</param>
        /// <param name="tileLanguage">The language of the tile.</param>
        public MapTileLayer(PageReportModel.MapTileLayer definition, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService layerScope, string tileLanguage) : 
            base(definition, layerScope)
        {
            _definition = definition;
            // Defaults passed to the evaluator are Road for the tile style, false for a secure
            // connection and a fixed provider name string.
            _tileStyle = new Lazy<Extensibility.Rendering.Components.Map.MapTileStyle>(()=> layerScope.Evaluate(definition.TileStyle, Extensibility.Rendering.Components.Map.MapTileStyle.Road));
            // The language arrives as a plain value, not an expression, so it is stored without
            // evaluation.
            TileLanguage = tileLanguage;
            _useSecureConnection = new Lazy<bool>(() => layerScope.Evaluate(definition.UseSecureConnection, false));
            _provider = new Lazy<string>(() => layerScope.Evaluate(definition.Provider, "Bing"));
        }


        /// <summary>
        /// Tile embedded into ROM and using within Preloaded tiles only.
        /// </summary>
        private class EmbeddedTile : IEmbeddedMapTile
        {
            private readonly PageReportModel.MapTile _romTile;
            private ImageInfo _cachedImageInfo;

            /// <summary>
            /// Ctor.
            /// </summary>
            /// <param name="romTile">ROM description of the tile.</param>
            public EmbeddedTile(PageReportModel.MapTile romTile)
            {
                _romTile = romTile;
            }

            /// <inheritdoc />
            public ImageInfo Image
            {
                get
                {
                    if (_cachedImageInfo == null)
                    {
                        // Null or empty TileData gives Stream.Null, an empty stream. Otherwise the
                        // base64 text is decoded to bytes, and malformed text makes
                        // Convert.FromBase64String throw a FormatException on this first read.
                        var stream = string.IsNullOrEmpty(_romTile.TileData)
                            ? Stream.Null
                            : new MemoryStream(Convert.FromBase64String(_romTile.TileData));
                        // The ImageInfo is cached, so later reads return the same object and the
                        // same stream rather than decoding again.
                        _cachedImageInfo = new ImageInfo(stream, _romTile.MIMEType);
                    }
                    return _cachedImageInfo;
                }
            }

            /// <inheritdoc />
            public string Name => _romTile.Name;
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using Convert = System.Convert;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	/// <summary>
	/// Represents the tile layer of a map.
	/// </summary>
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	public class MapTileLayer : MapLayer, IMapTileLayer
	{
		#region fields

		private readonly PageReportModel.MapTileLayer _definition;
		private readonly Lazy<MapTileStyle> _tileStyle;
		private readonly Lazy<string> _provider;
		private readonly Lazy<bool> _useSecureConnection;
		private IList<IEmbeddedMapTile> _embeddedTiles;
		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MapTileLayer"/> class.
		/// </summary>
		/// <param name="definition">Definition of the tile layer.</param>
		/// <param name="layerScope">Scope of the layer.</param>
		/// <param name="tileLanguage">Language for existing tiles.</param>
		public MapTileLayer(PageReportModel.MapTileLayer definition, IExpressionEvaluatorService layerScope, string tileLanguage)
			: base(definition, layerScope)
		{
			// The definition is kept so the embedded tile list can be built from it later on
			// demand.
			_definition = definition;
			// Each setting falls back when its expression is empty: Road style, no secure
			// connection and the "Bing" provider.
			_tileStyle = new Lazy<MapTileStyle>(() => layerScope.Evaluate(definition.TileStyle, MapTileStyle.Road));
			// The language is taken as given rather than evaluated from the definition.
			TileLanguage = tileLanguage;
			_useSecureConnection = new Lazy<bool>(() => layerScope.Evaluate(definition.UseSecureConnection, false));
			_provider = new Lazy<string>(() => layerScope.Evaluate(definition.Provider, "Bing"));
		}
		#endregion

		#region properties

		/// <summary>
		/// Gets the tile provider.
		/// </summary>
		public string Provider
		{
			get { return _provider.Value; }
		}

		/// <summary>
		/// Gets the tile style.
		/// </summary>
		public MapTileStyle TileStyle
		{
			get { return _tileStyle.Value; }
		}

		/// <summary>
		/// Gets the tile language.
		/// </summary>
		public string TileLanguage { get; private set; }

		/// <summary>
		/// Gets a value indicating whether connection is secure.
		/// </summary>
		public bool UseSecureConnection
		{
			get { return _useSecureConnection.Value; }
		}

		/// <inheritdoc />
		public IEnumerable<IEmbeddedMapTile> EmbeddedTiles
		{
			get
			{
				// The list is built once on first enumeration and reused afterwards. There is no
				// locking, so two threads reading at the same time may each build a list. Tiles
				// added to the definition after the first read are not picked up.
				if (_embeddedTiles == null)
				{
					_embeddedTiles = new List<IEmbeddedMapTile>();
					foreach (var item in _definition.MapTiles)
					{
						_embeddedTiles.Add(new EmbeddedTile(item));
					}
				}

				return _embeddedTiles;
			}
		}
		#endregion

		#region inner classes

		private class EmbeddedTile : IEmbeddedMapTile
		{
			private readonly MapTile _romTile;

			private ImageInfo _cachedImageInfo;

			public EmbeddedTile(MapTile item)
			{
				_romTile = item;
			}

			public ImageInfo Image
			{
				get
				{
					if (_cachedImageInfo == null)
					{
						// Empty or missing tile data gives an empty stream instead of an
						// exception. Data that is present but not valid base64 makes
						// Convert.FromBase64String throw a FormatException.
						Stream stream = string.IsNullOrEmpty(_romTile.TileData)
							? Stream.Null
							: new MemoryStream(Convert.FromBase64String(_romTile.TileData));

						// The image is decoded once and cached, so repeated reads share one
						// ImageInfo and one stream.
						_cachedImageInfo = new ImageInfo(stream, _romTile.MIMEType);
					}

					return _cachedImageInfo;
				}
			}
			public string Name
			{
				get { return _romTile.Name; }
			}
		}
		#endregion
	}
}

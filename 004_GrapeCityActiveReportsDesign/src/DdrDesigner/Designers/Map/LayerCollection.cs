/*
 * Holds a map's layers for the designer and offers polygon, line, point and tile layers as addable
 * types. New sets Site before it passes the map's MapLayers list to Initialize. CreateItem styles
 * and names each new layer. CreateDesigner picks the designer class that matches the layer's
 * runtime type.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using Map = GrapeCity.ActiveReports.PageReportModel.Map;
	internal sealed class LayerCollection : DesignCollection<MapLayer, LayerDesigner>
	{
		private LayerCollection(Map map, MapDesigner mapDesigner)
		{
			Map = map;
			Title = Resources.Ddr.Resources.LayerDesigner_CollectionEditorTitle;
			MapDesigner = mapDesigner;
		}

		public static LayerCollection New(Map map, MapDesigner mapDesigner, ISite site)
		{
			var collection = new LayerCollection(map, mapDesigner)
			{
				Site = site
			};
			collection.Initialize(map.MapLayers);
			return collection;
		}

		private Map Map { get; set; }
		private MapDesigner MapDesigner { get; set; }

		protected override MapLayer CreateItem(Type type)
		{
			var item = base.CreateItem(type);
			// Default styles from the owning map designer are applied before the layer is named.
			MapDesigner.DefaultStyles.Apply(item);
			var prefix = GetPrefix(type);
			int i = 1;
			string newName;
			// Numbering restarts at 1 for every call, and the prefix depends on the type. If
			// PointLayer1 exists, a new point layer becomes PointLayer2.
			do
			{
				newName = prefix + i++;
			}while(Map.MapLayers.Any(x=>x.Name.Equals(newName)));
			item.Name = newName;
			return item;
		}

		private static string GetPrefix(Type type)
		{
			if (type == typeof(MapPointLayer))
			{
				return "PointLayer";
			}
			if (type == typeof(MapLineLayer))
			{
				return "LineLayer";
			}
			if (type == typeof(MapPolygonLayer))
			{
				return "PolygonLayer";
			}
			if (type == typeof(MapTileLayer))
			{
				return "TileLayer";
			}
			// Any other layer type falls back to its bare class name as the prefix.
			return type.Name;
		}

		public override LayerDesigner CreateDesigner(MapLayer item)
		{
			var point = item as MapPointLayer;
			if (!(point is null))
				return new PointLayerDesigner(point, Map);
			var line = item as MapLineLayer;
			if (!(line is null))
				return new LineLayerDesigner(line, Map);
			var polygon = item as MapPolygonLayer;
			if (!(polygon is null))
				return new PolygonLayerDesigner(polygon, Map);
			var tile = item as MapTileLayer;
			// Unlike the other three designers, the tile designer receives the map designer rather
			// than the map.
			if (!(tile is null))
				return new TileLayerDesigner(MapDesigner, tile);
			// Any type other than these four yields null.
			return null;
		}

		public override Type[] ItemTypes =>
			new Type[]
			{
				typeof(MapPolygonLayer),
				typeof(MapLineLayer),
				typeof(MapPointLayer),
				typeof(MapTileLayer),
			};

	}
}

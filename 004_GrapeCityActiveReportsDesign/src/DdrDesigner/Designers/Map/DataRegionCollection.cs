/*
 * Holds a map's data regions for the designer and pairs each MapDataRegion with a
 * DataRegionDesigner; New sets Site before it hands the map's list to Initialize.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using Map = GrapeCity.ActiveReports.PageReportModel.Map;
	internal sealed class DataRegionCollection : DesignCollection<MapDataRegion, DataRegionDesigner>
	{
		internal DataRegionCollection(Map map)
		{
			Map = map;
		}

		public static DataRegionCollection New(Map map, ISite site)
		{
			var collection = new DataRegionCollection(map)
			{
				Site = site
			};
			collection.Initialize(map.MapDataRegions);
			return collection;
		}

		private Map Map { get; set; }

		protected override MapDataRegion CreateItem(Type type)
		{
			var item = base.CreateItem(type);
			const string prefix = "MapDataRegion";
			int i = 1;
			string newName;
			// Counts up from 1 until no existing region has the name. With MapDataRegion1 and
			// MapDataRegion2 taken, the new item gets MapDataRegion3. The comparison is
			// case-sensitive.
			do
			{
				newName = prefix + i++;
			}while(Map.MapDataRegions.Any(x=>x.Name.Equals(newName)));
			item.Name = newName;
			return item;
		}

		public override DataRegionDesigner CreateDesigner(MapDataRegion item)
		{
			return new DataRegionDesigner(item);
		}
	}
}

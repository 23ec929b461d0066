/*
 * Design-time collection of a map's titles, filled from map.MapTitles through New. It creates each
 * new title with a name no existing title uses and wraps every title in a MapTitleDesigner.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class MapTitleCollection : DesignCollection<MapTitle, MapTitleDesigner>
	{
		private global::GrapeCity.ActiveReports.PageReportModel.Map Map { get; set; }

		private MapTitleCollection(global::GrapeCity.ActiveReports.PageReportModel.Map map)
		{
			Map = map;
		}

		public static MapTitleCollection New(global::GrapeCity.ActiveReports.PageReportModel.Map map)
		{
			MapTitleCollection mapTitleCollection = new MapTitleCollection(map);
			mapTitleCollection.Initialize(map.MapTitles);
			return mapTitleCollection;
		}

		/// <summary>
		/// Tries Title1, Title2 and so on, and takes the first name that is not exactly equal to an
		/// existing title's name. For example, with Title1 and Title3 present it picks Title2; the
		/// text always starts as "Title".
		/// </summary>
		protected override MapTitle CreateItem(global::System.Type type)
		{
			int i = 1;
			string newName;
			do
			{
				newName = "Title" + i++;
			}
			while (Map.MapTitles.Any((MapTitle a) => a.Name.Equals(newName)));
			return new MapTitle
			{
				Name = newName,
				Text = "Title"
			};
		}

		public override MapTitleDesigner CreateDesigner(MapTitle mapTitle)
		{
			return new MapTitleDesigner(mapTitle);
		}
	}
}

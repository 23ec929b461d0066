/*
 * Backs the map titles collection editor. New builds the collection and then loads it with the
 * map's existing titles. CreateItem gives each new title a name not yet used in the map.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using static GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal sealed class MapTitleCollection : DesignCollection<MapTitle, MapTitleDesigner>
    {
        private MapTitleCollection(Map map)
        {
            Title = MapTitleDesigner_CollectionEditorTitle;
            Map = map;
        }

        public static MapTitleCollection New(Map map)
        {
            var collection = new MapTitleCollection(map);
            collection.Initialize(map.MapTitles);
            return collection;
        }

        private Map Map { get; set; }

        protected override MapTitle CreateItem(Type type)
        {
            // Probes Title1, Title2 and so on with a case-sensitive match. If Title1 and Title2
            // exist, the loop returns Title3.
            var index = 1;
            string newName;
            do
            {
                newName = $"Title{index++}";
            }
            while (Map.MapTitles.Any(x => x.Name.Equals(newName)));
            return new MapTitle
            {
                Name = newName,
                Text = "Title"
            };
        }

        public override MapTitleDesigner CreateDesigner(MapTitle item)
        {
            return new MapTitleDesigner(item);
        }
    }
}

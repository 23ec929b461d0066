using System;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
  /// <summary>
  /// A collection of map legends
  /// </summary>
  internal sealed class LegendCollection : DesignCollection<MapLegend, LegendDesigner>
  {
    private LegendCollection(Map map)
    {
      Title = Resources.Ddr.Resources.LegendDesigner_CollectionEditorTitle;
      Map = map;
    }

    /// <summary>
    /// Creates and initializes a new collection for the legends of the specified map.
    /// </summary>
    /// <returns>The newly constructed instance of a <see cref="LegendCollection"/></returns>
    public static LegendCollection New(Map map)
    {
      var designCollection = new LegendCollection(map);
      // The collection is filled from the map's current legends before it is returned, so callers
      // never see an empty, uninitialized instance.
      designCollection.Initialize(map.MapLegends);
      return designCollection;
    }

    private Map Map { get; set; }

    protected override MapLegend CreateItem(Type type)
    {
      var id = 1;
      // Probes Legend1, Legend2, ... and takes the first name no existing legend uses, so gaps are
      // reused: with Legend1 and Legend3 present the new item gets Legend2. The comparison is
      // case-sensitive.
      while (Map.MapLegends.Any(x => x.Name == "Legend" + id))
        id++;
      return new MapLegend
      {
        Name = "Legend" + id
      };
    }

    /// <summary>
    /// Creates the designer for the specified legend.
    /// </summary>
    public override LegendDesigner CreateDesigner(MapLegend item)
    {
      return new LegendDesigner(item);
    }
  }

}

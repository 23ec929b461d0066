/*
 * Keeps the layers of one plot area: every layer inserted is pointed at that plot area, and
 * AutoLayoutZ spreads layers without a Z value evenly up to 1.
 */
using System;
using System.Collections;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;


namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  internal class ChartLayerCollection :
    System.Collections.CollectionBase
  {
    /// <summary>
    /// Plot area handed to every layer as it is inserted.
    /// </summary>
    private GrapeCity.ActiveReports.Core.Rendering.Tablix2.BoundedRegion m_plotArea;

    public ChartLayerCollection(GrapeCity.ActiveReports.Core.Rendering.Tablix2.BoundedRegion parent)
    {
      this.m_plotArea = parent;
    }

    public int Add(GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer newLayer)
    {
      return base.List.Add(newLayer);
    }

    public void Remove(GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer layer)
    {
      base.List.Remove(layer);
    }

    public GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer Item(int index)
    {
      return (GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer) base.List[index];
    }

    public int IndexOf(GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer layer)
    {
      return base.List.IndexOf(layer);
    }

    /// <summary>
    /// Runs after any insert through the inner list; inserted objects that are not layers are
    /// ignored.
    /// </summary>
    protected override void OnInsertComplete(int index, object value)
    {
      GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer l_layer = value as ChartLayer;
      if (l_layer != null)
        l_layer.PlotArea = m_plotArea;
    }

    /// <summary>
    /// Only layers whose Z is NaN are placed, in collection order; layers with a set Z keep it.
    /// </summary>
    public void AutoLayoutZ()
    {
      System.Collections.ArrayList layers = new System.Collections.ArrayList();
            foreach (GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer layer in this)
        if (float.IsNaN(layer.Z))
          layers.Add(layer);
      // With no unset layers it returns before the division, so a zero count never divides.
      if (layers.Count == 0)
        return;
      // Example: three unset layers get Z values 1/3, 2/3 and 1, so the first starts one sector
      // up, not at 0.
      float sectorLength = 1.0f / (float) layers.Count;
      for (int i = 0; i < layers.Count; ++i)
      {
        ((GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer) layers[i]).Z =
          sectorLength*(i + 1);
      }
    }
  }
}

/*
 * Copies a chart element by testing its runtime type and passing it to the shared instance of the
 * matching series, axis, legend or title cloner.
 */
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
  using System;
  using GrapeCity.DataVisualization.Chart;
  
  internal class ColorOptionCloner : ChartCloner<ChartElement>
  {
    public ChartElement _cloneOf(ChartElement element)
    {
      // Tests run in this order, and the first matching type picks the cloner.
      if ((element as ChartSeriesItem) != null)
        return SeriesCloner.Instance._cloneOf(element as ChartSeriesItem);
      if ((element as ChartAxisItem) != null)
        return AxisCloner.Instance._cloneOf(element as ChartAxisItem);
      if ((element as ChartLegendItem) != null)
        return LegendCloner.Instance._cloneOf(element as ChartLegendItem);
      if ((element as ChartTitleItem) != null)
        return TitleCloner.Instance._cloneOf(element as ChartTitleItem);
      // Elements of any other kind raise a ChartErrorException.
      throw new ChartErrorException((ErrorCode)ChartMath.Value(6), Array.Empty<object>());
    }
    
    public static readonly ColorOptionCloner _colorOptionCloneMarker = new ColorOptionCloner();
  }
}

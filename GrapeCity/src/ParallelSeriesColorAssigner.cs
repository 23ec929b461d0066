/// <summary>
/// Gives default colors to the series of parallel plots. AssignColors visits each plot view and
/// skips any that is not a parallel plot view. Each remaining series view takes the next color from
/// the iterator, unless it already has a color or its data model has a gradient color scale. The
/// iterator's position carries over, so the color sequence continues across plot views and across
/// calls.
/// </summary>
internal class ParallelSeriesColorAssigner
{
    private readonly GrapeCity.DataVisualization.Chart.IColorIterator colorIterator;
    public ParallelSeriesColorAssigner(GrapeCity.DataVisualization.Chart.IColorIterator iterator)
    {
        colorIterator = iterator;
    }
    public void AssignColors(System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPlotView> plotViews)
    {
        foreach (GrapeCity.DataVisualization.Chart.IPlotView plotView in plotViews)
        {
            if (plotView is GrapeCity.DataVisualization.Chart.IParallelPlotView)
            {
                var seriesViews = (plotView as GrapeCity.DataVisualization.Chart.IParallelPlotView)._getParallelSeriesViews();
                for (int i = 0; i < seriesViews.Length; i++)
                {
                    GrapeCity.DataVisualization.Chart.IParallelSeriesView seriesView = seriesViews[i];
                    if (seriesView.color != null)
                    {
                        continue;
                    }
                    if (seriesView._getParallelSeriesDataModel()._getGradientColorScale() != null)
                    {
                        continue;
                    }
                    seriesView.color = this.NextColor();
                }
            }
        }
    }
    private GrapeCity.DataVisualization.Chart.IColor NextColor()
    {
        return colorIterator.NextColor(true);
    }
}

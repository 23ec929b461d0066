/*
 * Default builder that offers the default sunburst layout for any non-null plot view and answers
 * interface queries by exact name.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using GrapeCity.DataVisualization.Options;

  public class _DefaultSunburstPlotViewLayoutBuilder : ISunburstPlotViewLayoutBuilder, IQueryInterface
  {
    public IQueryInterface queryInterface(string name)
    {
      if ((name == "ISunburstPlotViewLayoutBuilder"))
        return this;
      return null;
    }

    public ISunburstPlotViewLayout _buildPlotViewLayout(ISunburstPlotView plotView, IConfigPluginOption option)
    {
      // Null tells the collection to try its next builder.
      return (plotView != null) ? new _DefaultSunburstPlotViewLayout() : null;
    }
  }
}

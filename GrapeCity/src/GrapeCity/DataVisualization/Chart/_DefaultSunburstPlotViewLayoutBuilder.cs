/*
 * A default builder plugin that answers the interface query only for
 * "ISunburstPlotViewLayoutBuilder". It builds a new default sunburst layout for any non-null plot
 * view and ignores the option. A null plot view yields null, so the collection can try another
 * builder.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultSunburstPlotViewLayoutBuilder : ISunburstPlotViewLayoutBuilder, IQueryInterface
    {
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ISunburstPlotViewLayoutBuilder")
            {
                return this;
            }
            return null;
        }
        public ISunburstPlotViewLayout _buildPlotViewLayout(ISunburstPlotView plotView, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
        {
            if (plotView != null)
            {
                return new _DefaultSunburstPlotViewLayout();
            }
            return null;
        }
    }
}

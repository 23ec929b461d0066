/*
 * Sets the area fill for the series. It first applies the plot palette's default color, and if the
 * series has its own color, that color replaces it.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.ComponentModel;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public partial class _AreaRadialParallelSeriesView
    {
        /// <param name="style"></param>
        protected override void _applyColor(IStyle style)
        {
            _StyleUtility._applyFill(style, _getParallelPlotView()._getDefinition()._paletteColorProvider._defaultColor());

            if (color != null)
            {
                style.fill = color;
            }
        }
    }
}

/*
 * For Source and Gradient flow color modes, drop-off flow points take the source node's internal
 * style color instead of the inherited node-color handling.
 */
using GrapeCity.DataVisualization.Basic;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
  public class _SankeyDropOffPointStyleBuilder : _SankeyFlowPointStyleBuilder
  {
    protected override void _applyNodeInternalColor(IStyle style, ISankeyFlowView pointView, SankeyColorMode colorMode, IDataPointStyleOption nodeStyleOption)
    {
      // Any other color mode leaves the style untouched.
      if (colorMode == SankeyColorMode.Source || colorMode == SankeyColorMode.Gradient)
      {
        _applyNodeColorOption(style, pointView._getSourceNodeView()._internalStyle());
      }
    }
  }
}

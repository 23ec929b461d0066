/*
 * A legend encoding definition with the fixed name "Empty" that passes null for the fourth base
 * argument.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
  public class _EmptyLegendDefinition :_LegendEncodingDefinition
  {
    public _EmptyLegendDefinition(IPlotDefinition plotDefinition,LegendType legendType,ILegendDataModelBuilder? legendDataModelBuilder = null)
    :base(plotDefinition,legendType,"Empty",null,legendDataModelBuilder)
    {

    }
  }
}

/*
 * A plot data model whose flows are listed as ISankeyFlowDataModel items.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyPlotDataModel : IPlotDataModel, IDataModel, IQueryInterface
    {
        List<ISankeyFlowDataModel> _flows { get; }
    }
}

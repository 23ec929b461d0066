/*
 * A plot view model listing its node models and its flow models.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyPlotModel : IPlotModel, IViewModel, IModel, IQueryInterface
    {
        List<ISankeyNodeModel> nodes { get; }

        List<ISankeyFlowModel> flows { get; }
    }
}

/*
 * The view model of a flow, exposing its value as a nullable double.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyFlowModel : IPointModel, IViewModel, IModel, IQueryInterface
    {
        double? value { get; }
    }
}

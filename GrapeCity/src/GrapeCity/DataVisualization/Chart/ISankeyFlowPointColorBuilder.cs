/*
 * A point color builder that also makes a gradient color from a flow's source and target colors.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyFlowPointColorBuilder : IPointColorBuilder
    {
        IColor _createFlowGradientColor(IColor sourceColor, IColor targetColor);
    }
}

/*
 * A legend data model that exposes its legend definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 图例标识数据模型。
    /// </summary>
    public interface ISingleLegendDataModel : ILegendDataModel, IQueryInterface
    {
        ILegendDefinition _definition
        {
            get;
        }
    }
}

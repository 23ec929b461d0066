/*
 * Holds a stock point's data. High, low, open and close appear as raw DataValueType values, each
 * paired with a getter that returns a nullable double, so a missing value can come back as null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 股票图的点数据模型。
    /// </summary>
    public interface IStockValuePointDataModel : ICartesianPointDataModel, IPointDataModel, IDataModel, IQueryInterface
    {
        DataValueType high { get; }
        DataValueType low { get; }
        DataValueType open { get; }
        DataValueType close { get; }
        double? _getHigh();
        double? _getLow();
        double? _getOpen();
        double? _getClose();
    }
}

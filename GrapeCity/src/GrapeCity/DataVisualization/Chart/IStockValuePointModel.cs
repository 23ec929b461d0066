namespace GrapeCity.DataVisualization.Chart
{
    public interface IStockValuePointModel:ICartesianPointModel,IPointModel
    {
        /// <summary>
        /// 最高值。
        /// </summary>
        double? high { get; }

        /// <summary>
        /// 最低值。
        /// </summary>
        double? low { get; }

        /// <summary>
        /// 开始值。
        /// </summary>
        double? open { get; }

        /// <summary>
        /// 结束值。
        /// </summary>
        double? close { get; }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 序列化设置类，弱化版。因为原始的js类涉及许多language语言特性，在c#里不好模拟，只能用弱类型泛泛各种情况。
    /// </summary>
    public class JsonSerializerSettings
    {
        /// <summary>
        /// 预留
        /// </summary>
        public bool? strictMode { get; set; }
    }
}

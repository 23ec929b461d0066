
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Vertical text runs from top to bottom.
    /// </summary>
    public enum TextWritingMode
    {
        /// <summary>
        /// 文本书写模式：水平.
        /// </summary>
        Horizontal,
        /// <summary>
        /// 文本书写模式：垂直，从上到下.
        /// </summary>
        Vertical
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Member order sets the values: Horizontal is 0 and Vertical is 1.
    /// </summary>
    public enum Orientation
    {
        /// <summary>
        /// 水平
        /// </summary>
        Horizontal,
        /// <summary>
        /// 垂直
        /// </summary>
        Vertical
    }
}

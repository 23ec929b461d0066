namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// NoSpace and Overlap both mean the label element should not be shown; only Success keeps it.
    /// </summary>
    public enum PositionLabelResultCode
    {
        /// <summary>
        /// 成功执行.
        /// </summary>
        Success,
        /// <summary>
        /// 空间不足，该元素应当消失.
        /// </summary>
        NoSpace,
        /// <summary>
        /// 与其他元素相交，该元素应当消失.
        /// </summary>
        Overlap
    }
}

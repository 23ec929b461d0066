namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Layout shape of sankey radial flow item.
    /// </summary>
    public interface ISankeyRadialFlowViewLayouter
    {
        /// <summary>
        /// Get start point on source node of given flow item.
        /// </summary>
        /// <param name="flowView">Flow item.</param>
        /// <returns>Start point coordinate.</returns>
        IPolarCoordinateValue _getStartCoordinateValue(ISankeyRadialFlowView flowView);

        /// <summary>
        /// Get end point on target node of given flow item.
        /// </summary>
        /// <param name="flowView">Flow item.</param>
        /// <returns>End point coordinate.</returns>
        IPolarCoordinateValue _getEndCoordinateValue(ISankeyRadialFlowView flowView);

        /// <summary>
        /// Get flow thickness of given flow item.
        /// </summary>
        /// <param name="flowView">Flow item.</param>
        /// <returns>Flow thickness in radian.</returns>
        double _getCurveWidthInRadian(ISankeyRadialFlowView flowView);
    }
}

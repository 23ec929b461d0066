namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// @exclude .
    /// </summary>
    public delegate void QueryGroupingNodeTraverseCallback(IQueryGrouping node, double level);
}

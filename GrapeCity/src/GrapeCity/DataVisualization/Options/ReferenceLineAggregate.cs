namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Aggregate that places a reference line.
    /// </summary>
    public enum ReferenceLineAggregate
    {
        Sum,
        Count,
        Average,
        Max,
        Min,
        Median,
        Percentile
    }
}

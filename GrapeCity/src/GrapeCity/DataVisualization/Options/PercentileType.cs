namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Whether a percentile is computed inclusive or exclusive of the ends.
    /// </summary>
    public enum PercentileType
    {
        Inclusive,
        Exclusive
    }
}

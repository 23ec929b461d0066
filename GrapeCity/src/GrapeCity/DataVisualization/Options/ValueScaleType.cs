namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Kind of scale an axis or value encoding uses.
    /// </summary>
    public enum ValueScaleType
    {
        Linear,
        Logarithmic,
        Ordinal,
        Date,
        Percentage
    }
}

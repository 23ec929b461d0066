namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Kind of data transform.
    /// </summary>
    public enum TransformType
    {
        Aggregate,
        Bin,
        Calculate,
        Unpivot
    }
}

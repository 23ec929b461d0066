namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// How null values of a series are drawn.
    /// </summary>
    public enum ShowNulls
    {
        Gaps,
        Zeros,
        Connected
    }
}

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Where the tick marks of an axis are drawn relative to its line.
    /// </summary>
    public enum TickMark
    {
        None,
        Inside,
        Outside,
        Cross
    }
}

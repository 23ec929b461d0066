namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Order in which legend items are listed.
    /// </summary>
    public enum SortOrder
    {
        None,
        Ascending,
        Descending,
        Reversed
    }
}

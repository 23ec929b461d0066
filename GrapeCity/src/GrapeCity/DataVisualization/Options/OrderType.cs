namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Direction of a sort encoding; None means no sort.
    /// </summary>
    public enum OrderType
    {
        None,
        Ascending,
        Descending
    }
}

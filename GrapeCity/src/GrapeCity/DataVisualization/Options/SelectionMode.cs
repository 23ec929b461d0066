namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// How points of the chart can be selected.
    /// </summary>
    public enum SelectionMode
    {
        None
    }
}

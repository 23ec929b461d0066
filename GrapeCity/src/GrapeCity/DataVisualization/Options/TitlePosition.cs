namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Where the title of a parallel axis sits along the axis.
    /// </summary>
    public enum TitlePosition
    {
        Start,
        End
    }
}

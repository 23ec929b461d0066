namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Where a data label or annotation sits relative to its anchor.
    /// </summary>
    public enum Placement
    {
        Auto,
        Top,
        Bottom,
        Left,
        Right
    }
}

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Where a text line is placed along its line.
    /// </summary>
    public enum LinePosition
    {
        Auto,
        Center
    }
}

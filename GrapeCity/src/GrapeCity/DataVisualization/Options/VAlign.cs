namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Vertical alignment of a header, footer or zoom button.
    /// </summary>
    public enum VAlign
    {
        Top,
        Middle,
        Bottom
    }
}

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// What a legend encodes; each legend option names one.
    /// </summary>
    public enum LegendType
    {
        Color,
        Shape,
        Size,
        Lightness,
        BackgroundColor,
        Overlay
    }
}

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Corner style where two stroked segments meet.
    /// </summary>
    public enum LineJoin
    {
        Miter,
        Round,
        Bevel
    }
}

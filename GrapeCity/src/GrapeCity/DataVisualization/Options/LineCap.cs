namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// End style of a stroked line.
    /// </summary>
    public enum LineCap
    {
        Butt,
        Round,
        Square
    }
}

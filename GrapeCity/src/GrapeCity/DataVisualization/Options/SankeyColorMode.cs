namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// How the flows of a sankey plot take their colour.
    /// </summary>
    public enum SankeyColorMode
    {
        None,
        Source,
        Target,
        Gradient,
        Iterator
    }
}

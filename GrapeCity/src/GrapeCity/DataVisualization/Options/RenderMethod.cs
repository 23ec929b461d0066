namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// How the chart is rendered, as read from the option's "renderMethod" value. No code names a
    /// method yet, so no value is listed; the option keeps whatever the converter reads.
    /// </summary>
    public enum RenderMethod
    {
    }
}

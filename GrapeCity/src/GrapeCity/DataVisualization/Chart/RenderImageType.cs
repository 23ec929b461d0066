namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Kind of image a render pass produces (written from its callers: axis views leave the
    /// title out when rendering to PDF).
    /// </summary>
    public enum RenderImageType
    {
        pdf,
    }
}

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Whether an overlay is drawn in front of or behind the plot.
    /// </summary>
    public enum OverlayDisplay
    {
        Front,
        Back,
        FrontOfPlot,
        BackOfPlot
    }
}

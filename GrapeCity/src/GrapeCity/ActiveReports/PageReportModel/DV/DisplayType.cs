namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Where an overlay is drawn; the renderer maps it by name onto DataVisualization's OverlayDisplay.
    /// </summary>
    public enum DisplayType
    {
        Front,
        Back,
        FrontOfPlot,
        BackOfPlot
    }
}

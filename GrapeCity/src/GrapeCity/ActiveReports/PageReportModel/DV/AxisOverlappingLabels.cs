namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// How an axis treats overlapping labels; cast by value onto DataVisualization's OverlappingLabels, so the order is the same.
    /// </summary>
    public enum AxisOverlappingLabels
    {
        Auto,
        Show,
        Hide,
        HideAll,
        Smart
    }
}

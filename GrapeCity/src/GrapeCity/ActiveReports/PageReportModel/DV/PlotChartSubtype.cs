namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// The subtype of a plot's chart type.
    /// </summary>
    public enum PlotChartSubtype
    {
        Plain,
        Clustered,
        Stacked
    }
}

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// The shape of a plot's symbols; Default leaves the shape to the chart (StyleOptionFactory passes no shape), the other names go to the chart as they are.
    /// </summary>
    public enum SymbolShape
    {
        Default,
        Auto,
        Box,
        Diamond,
        Dot,
        Triangle,
        X
    }
}

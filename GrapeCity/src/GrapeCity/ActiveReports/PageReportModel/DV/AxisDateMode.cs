namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// The date unit of an axis; Default leaves it to the chart, the other names are mapped by name onto DataVisualization's DateMode.
    /// </summary>
    public enum AxisDateMode
    {
        Default,
        MilliSecond,
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year
    }
}

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// How a reference line's value is aggregated; the renderer maps it by name onto DataVisualization's ReferenceLineAggregate.
    /// </summary>
    public enum ReferenceLineAggregateType
    {
        Sum,
        Count,
        Average,
        Max,
        Min,
        Median,
        Percentile
    }
}

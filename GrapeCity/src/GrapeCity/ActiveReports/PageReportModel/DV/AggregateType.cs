namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// The aggregate of an encoding; None leaves it to the chart, the other names are mapped by name onto DataVisualization's Aggregate.
    /// </summary>
    public enum AggregateType
    {
        None,
        List,
        Sum,
        Count,
        CountDistinct,
        Average,
        Max,
        Min,
        StandardDeviation,
        Variance,
        PopulationStandardDeviation,
        PopulationVariance
    }
}

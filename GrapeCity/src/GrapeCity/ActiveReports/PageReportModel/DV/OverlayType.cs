namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// The kind of a chart overlay: a reference line or band, or a trend line (names as the serializers, mappers and renderer use them).
    /// </summary>
    public enum OverlayType
    {
        ReferenceLine,
        ReferenceBand,
        LinearTrendline,
        ExponentialTrendline,
        LogarithmicTrendline,
        PolynomialTrendline,
        PowerTrendline,
        FourierTrendline,
        MovingAverageTrendline,
        CumulativeMovingAverageTrendline,
        ExponentialMovingAverageTrendline,
        WeightedMovingAverageTrendline,
        MovingAnnualTotalTrendline
    }
}

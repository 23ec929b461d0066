namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// The plot property that a rule property sets.
    /// </summary>
    public enum TargetProperty
    {
        BackgroundColor,
        LineColor,
        LineStyle,
        LineWidth,
        SymbolBackgroundColor,
        SymbolLineColor,
        SymbolLineStyle,
        SymbolLineWidth,
        LabelTemplate,
        TooltipTemplate
    }
}

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Where a text encoding is shown.
    /// </summary>
    public enum TextEncodingTarget
    {
        Label,
        ToolTip
    }
}

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// An axis that can step its labels by a date unit (AxisAdapter implements it; the chart's
    /// axis option builder reads the mode).
    /// </summary>
    public interface IDateAxis
    {
        /// <summary>
        /// The date unit of the axis; Default leaves the choice to the chart engine.
        /// </summary>
        PageReportModel.DV.AxisDateMode DateMode { get; }
    }
}

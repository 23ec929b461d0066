namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The plot configuration.
    /// </summary>
    public interface IPlotConfig2 : IPlotConfig
    {
        /// <summary>
        /// Line style for bar chart.
        /// </summary>
        IStyle BarLineStyle { get; }
    }
}

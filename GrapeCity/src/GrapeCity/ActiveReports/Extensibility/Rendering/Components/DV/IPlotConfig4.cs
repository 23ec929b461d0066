namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The plot configuration.
    /// </summary>
    public interface IPlotConfig4: IPlotConfig3
    {
        /// <summary>
        /// Symbol size.
        /// </summary>
        int SymbolSize { get; }
    }
}

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The range legend options.
    /// </summary>
    public interface ILegendRangeOption
    {
        /// <summary>
        /// The end of range.
        /// </summary>
        double To { get; }
        /// <summary>
        /// Title
        /// </summary>
        string Title { get; }
    }
}

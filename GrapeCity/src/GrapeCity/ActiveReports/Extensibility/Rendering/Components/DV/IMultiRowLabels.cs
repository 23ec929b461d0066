namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The multi rows labels.
    /// </summary>
    public interface IMultiRowLabels
    {
        /// <summary>
        /// The row count.
        /// </summary>
        int RowsCount { get; }
    }
}

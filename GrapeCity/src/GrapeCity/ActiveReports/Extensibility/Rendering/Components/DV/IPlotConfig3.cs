namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The plot configuration.
    /// </summary>
    public interface IPlotConfig3 : IPlotConfig2
    {
        /// <summary>
        /// Gets the gauge pointers.
        /// </summary>
        IItemCollection<IPointer> Pointers { get; }

        /// <summary>
        /// Gets the custom labels.
        /// </summary>
        IItemCollection<ICustomLabel> CustomLabels { get; }
    }
}

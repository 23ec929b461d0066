namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// Plot area.
    /// </summary>
    public interface IPlotArea
    {
        /// <summary>
        /// Gets the axes.
        /// </summary>
        /// <value>
        /// The axes.
        /// </value>
        IItemCollection<IAxis> Axes { get; }

        /// <summary>
        /// Gets the legends.
        /// </summary>
        /// <value>
        /// The legends.
        /// </value>
        IItemCollection<ILegendOption> Legends { get; }

        /// <summary>
        /// Gets the style.
        /// </summary>
        /// <value>
        /// The style.
        /// </value>
        IStyle Style { get; }
    }
}

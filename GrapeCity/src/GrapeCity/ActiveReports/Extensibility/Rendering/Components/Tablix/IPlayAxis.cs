namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a PlayAxis properties.
    /// </summary>
    public interface IPlayAxis
    {
        /// <summary>
        /// Gets ISlider.
        /// </summary>
        ISlider Slider { get; }

        /// <summary>
        /// Gets DockingOptions.
        /// </summary>
        string DockingOption { get; }
    }
}

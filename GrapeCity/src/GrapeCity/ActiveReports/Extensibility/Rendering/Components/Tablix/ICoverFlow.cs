namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a Cover and Flow properties.
    /// </summary>
    public interface ICoverFlow
    {
        /// <summary>
        /// Gets navigation item.
        /// </summary>
        INavigationItem NavigationItem { get; }

        /// <summary>
        /// Gets slider.
        /// </summary>
        ISlider Slider { get; }
    }
}

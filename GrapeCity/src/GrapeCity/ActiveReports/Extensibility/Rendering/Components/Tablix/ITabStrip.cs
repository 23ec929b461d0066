namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a Tab strip properties.
    /// </summary>
    public interface ITabStrip
    {
        /// <summary>
        /// Gets INavigationItem.
        /// </summary>
        INavigationItem NavigationItem { get; }

        /// <summary>
        /// Gets slider.
        /// </summary>
        ISlider Slider { get; }
    }
}

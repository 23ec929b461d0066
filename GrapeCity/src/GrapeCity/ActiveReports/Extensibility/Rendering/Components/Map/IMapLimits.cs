namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represents Map Limits values.
    /// </summary>
    public interface IMapLimits
    {
        /// <summary>
        /// Gets a maximum Y value.
        /// </summary>
        double MaximumY { get; }

        /// <summary>
        /// Gets a minimum Y value.
        /// </summary>
        double MinimumY { get; }

        /// <summary>
        /// Gets a maximum X value.
        /// </summary>
        double MaximumX { get; }

        /// <summary>
        /// Gets a minimum X value.
        /// </summary>
        double MinimumX { get; }
    }
}

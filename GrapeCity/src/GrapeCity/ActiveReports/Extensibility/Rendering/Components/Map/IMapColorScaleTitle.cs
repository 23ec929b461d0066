namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represents a title for MapElement.
    /// </summary>
    public interface IMapColorScaleTitle
    {
        /// <summary>
        /// Gets caption.
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// Gets style.
        /// </summary>
        IStyle Style { get; }
    }
}

using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represents a distance scale for Map.
    /// </summary>
    public interface IMapDistanceScale : IMapDockableSubItem
    {
        /// <summary>
        /// Gets scale color.
        /// </summary>
        Color ScaleColor { get; }

        /// <summary>
        /// Gets border color.
        /// </summary>
        Color ScaleBorderColor { get; }

        /// <summary>
        /// Gets overall scale factor.
        /// </summary>
        double ScaleFactor { get; }
    }
}

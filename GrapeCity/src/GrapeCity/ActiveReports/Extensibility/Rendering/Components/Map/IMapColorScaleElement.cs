using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represents an element of color scale for MAP.
    /// </summary>
    public interface IMapColorScaleElement
    {
        /// <summary>
        /// Gets start value.
        /// </summary>
        object Start { get; }

        /// <summary>
        /// Gets middle value.
        /// </summary>
        object Middle { get; }

        /// <summary>
        /// Gets end value.
        /// </summary>
        object End { get; }

        /// <summary>
        /// Gets style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// Gets a value indicating whether start, middle and end values is scalar.
        /// </summary>
        bool IsScalar { get; }
    }
}

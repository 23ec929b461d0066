using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represents properties for Map title.
    /// </summary>
    public interface IMapTitle : IMapDockableSubItem
    {
        /// <summary>
        /// Gets name of the title.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets title angle.
        /// </summary>
        double Angle { get; }

        /// <summary>
        /// Gets title text.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Gets offset of the shadow in both X and Y directions. Used by ShadowIntensity.
        /// </summary>
        Length TextShadowOffset { get; }
    }
}

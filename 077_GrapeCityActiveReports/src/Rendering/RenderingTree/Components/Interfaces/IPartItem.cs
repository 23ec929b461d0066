using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces
{
    /// <summary>
    /// Defines the method for all renderers that process report items in parts.
    /// </summary>
    public interface IPartItem
    {
        /// <summary>
        /// Gets report item for this part.
        /// </summary>
        IReportItem ReportItem { get; }
    }
}

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a Tablix column.
    /// </summary>
    public interface ITablixColumn
    {
        /// <summary>
        /// Gets Width.
        /// </summary>
        Length Width { get; }
    }
}

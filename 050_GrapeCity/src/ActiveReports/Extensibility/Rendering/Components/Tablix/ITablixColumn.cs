using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a tablix column.
    /// </summary>
    public interface ITablixColumn
    {
        /// <summary>
        /// Returns the column width.
        /// </summary>
        Length Width { get; }
    }
}

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents table band properties.
    /// </summary>
    public interface IBandLayoutOptions
    {
        /// <summary>
        /// Gets the number of rows.
        /// </summary>
        int RowCount { get; }

        /// <summary>
        /// Gets the number of columns
        /// </summary>
        int ColumnCount { get; }

        /// <summary>
        /// Gets a Cover flow layout properties.
        /// </summary>
        ICoverFlow CoverFlow { get; }

        /// <summary>
        /// Gets a Play axis layout properties.
        /// </summary>
        IPlayAxis PlayAxis { get; }

        /// <summary>
        /// Gets a Tab strip layout properties.
        /// </summary>
        ITabStrip TabStrip { get; }
    }
}

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
    /// <summary>
    /// Table column.
    /// </summary>
    public interface ITableColumn : IToggleReceiver
    {
        /// <summary>
        /// Gets the Width of Column.
        /// </summary>
        Length Width { get; }

        /// <summary>
        /// Gets the value determines whether row heights can grow to accommodate a contained item.
        /// </summary>
        AutoWidth AutoWidth { get; }
    }
}

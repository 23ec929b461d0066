using System;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
    /// <summary>
    /// Describe the table detail rows.
    /// </summary>
    public interface ITableDetail : IRenderComponent, IServiceProvider, IToggleReceiver, ISectionRegion
    {
        /// <summary>
        /// The detail row of the table.
        /// </summary>
        IItemCollection<ITableRow> Rows { get; }

        /// <summary>
        /// Page break.
        /// </summary>
        PageBreakLocation PageBreak { get; }

        /// <summary>
        /// Gets the EndSection.
        /// </summary>
        EndSection EndSection { get; }

        /// <summary>
        /// Gets a value indicating whether table should keep together.
        /// </summary>
        bool KeepTogether { get; }
    }
}

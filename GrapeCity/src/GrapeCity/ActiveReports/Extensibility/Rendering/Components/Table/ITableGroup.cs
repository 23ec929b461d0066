using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
    /// <summary>
    /// Table group.
    /// </summary>
    public interface ITableGroup : IToggleReceiver, IDocumentMapItem, ISectionRegion
    {
        /// <summary>
        /// the containing table.
        /// </summary>
        ITable Table { get; }

        /// <summary>
        /// Sub groups.
        /// </summary>
        IItemCollection<ITableGroup> SubGroups { get; }

        /// <summary>
        /// Gets the header of the table.
        /// </summary>
        ITableHeaderFooterRows Header { get; }

        /// <summary>
        /// Gets the footer of the table group.
        /// </summary>
        ITableHeaderFooterRows Footer { get; }

        /// <summary>
        /// Details of table.
        /// </summary>
        IItemCollection<ITableDetail> Details { get; }

        /// <summary>
        /// Gets the DataCollectionName.
        /// </summary>
        string DataCollectionName { get; }

        /// <summary>
        /// Gets the DataElementName.
        /// </summary>
        string DataElementName { get; }

        /// <summary>
        /// Gets information about a page break.
        /// </summary>
        PageBreakLocation PageBreak { get; }

        /// <summary>
        /// End of section information for this table group.
        /// </summary>
        EndSection EndSection { get; }

        /// <summary>
        /// Detail data element output.
        /// </summary>
        DataElementOutput DetailDataElementOutput { get; }

        /// <summary>
        /// Detail data collection name.
        /// </summary>
        string DetailDataCollectionName { get; }

        /// <summary>
        /// Detail data element name.
        /// </summary>
        string DetailDataElementName { get; }

        /// <summary>
        /// Gets a value indicating whether table should keep together.
        /// </summary>
        bool KeepTogether { get; }

        /// <summary>
        /// Gets a value indicating whether to prevent orphaned footer.
        /// </summary>
        bool PreventOrphanedFooter { get; }
    }
}

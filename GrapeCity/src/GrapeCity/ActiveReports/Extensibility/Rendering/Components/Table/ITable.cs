using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
    /// <summary>
    /// Table report elements.
    /// </summary>
    public interface ITable : IDataRegion, IOverflowItem, IReportItem, IRenderComponent, System.IServiceProvider, IDocumentMapItem, ISectionRegion, IPageRegion, IFixedSizeItem
    {
        /// <summary>
        /// Gets Header of table.
        /// </summary>
        ITableHeaderFooterRows Header { get; }

        /// <summary>
        /// Gets Footer of table.
        /// </summary>
        ITableHeaderFooterRows Footer { get; }

        /// <summary>
        /// Gets Groups of table.
        /// </summary>
        IItemCollection<ITableGroup> TableGroups { get; }

        /// <summary>
        /// Gets Details of table.
        /// </summary>
        IItemCollection<ITableDetail> Details { get; }

        /// <summary>
        /// Gets Columns of table.
        /// </summary>
        IItemCollection<ITableColumn> Columns { get; }

        /// <summary>
        /// Gets DetailDataElementOutput of table.
        /// </summary>
        DataElementOutput DetailDataElementOutput { get; }

        /// <summary>
        /// Gets DetailDataCollectionName of table.
        /// </summary>
        string DetailDataCollectionName { get; }

        /// <summary>
        /// Gets DetailDataElementName of table.
        /// </summary>
        string DetailDataElementName { get; }

        /// <summary>
        /// Gets a value indicating whether each grouping is on new section.
        /// </summary>
        bool NewGroupingSection { get; }

        /// <summary>
        /// Gets a value indicating whether table can grow horizontally.
        /// </summary>
        bool CanGrowHorizontally { get; }

        /// <summary>
        /// Obsolete. Gets a value indicating whether table should repeat to fill.
        /// </summary>
        [System.Obsolete("This property is obsolete. Use RepeatBlankRows instead.")]
        bool RepeatToFill { get; }

        /// <summary>
        /// Gets a value indicating whether to prevent orphaned footer.
        /// </summary>
        bool PreventOrphanedFooter { get; }
    }
}

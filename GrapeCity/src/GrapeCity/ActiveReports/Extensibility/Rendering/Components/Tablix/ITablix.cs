namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a properties for tablix reportItem.
    /// </summary>
    public interface ITablix : IDataRegion, IOverflowItem, IReportItem, IRenderComponent, System.IServiceProvider, IDocumentMapItem, ISectionRegion, IPageRegion, IFixedSizeItem
    {
        /// <summary>
        /// Gets BandLayoutOption.
        /// </summary>
        IBandLayoutOptions BandLayoutOptions { get; }

        /// <summary>
        /// Gets LayoutDirection.
        /// </summary>
        TablixLayoutDirection LayoutDirection { get; }

        /// <summary>
        /// Gets Columns.
        /// </summary>
        int Columns { get; }

        /// <summary>
        /// Gets Rows.
        /// </summary>
        int Rows { get; }

        /// <summary>
        /// Gets Corner.
        /// </summary>
        ITablixCorner Corner { get; }

        /// <summary>
        /// Gets ColumnHierarchy.
        /// </summary>
        ITablixHierarchy ColumnHierarchy { get; }

        /// <summary>
        /// Gets RowHierarchy.
        /// </summary>
        ITablixHierarchy RowHierarchy { get; }

        /// <summary>
        /// Gets Body.
        /// </summary>
        ITablixBody Body { get; }

        /// <summary>
        /// Gets BottomMargin.
        /// </summary>
        GrapeCity.ActiveReports.PageReportModel.Length BottomMargin { get; }

        /// <summary>
        /// Gets LeftMargin.
        /// </summary>
        GrapeCity.ActiveReports.PageReportModel.Length LeftMargin { get; }

        /// <summary>
        /// Gets RightMargin.
        /// </summary>
        GrapeCity.ActiveReports.PageReportModel.Length RightMargin { get; }

        /// <summary>
        /// Gets TopMargin.
        /// </summary>
        GrapeCity.ActiveReports.PageReportModel.Length TopMargin { get; }

        /// <summary>
        /// Gets FixedColumnHeaders.
        /// </summary>
        bool FixedColumnHeaders { get; }

        /// <summary>
        /// Gets FixedRowHeaders.
        /// </summary>
        bool FixedRowHeaders { get; }

        /// <summary>
        /// Gets GroupsBeforeRowHeaders.
        /// </summary>
        int GroupsBeforeRowHeaders { get; }

        /// <summary>
        /// Gets CanScroll.
        /// </summary>
        bool CanScroll { get; }

        /// <summary>
        /// Gets HideStaticsIfNoRows.
        /// </summary>
        bool HideStaticsIfNoRows { get; }

        /// <summary>
        /// Gets OmitBorderOnPageBreak.
        /// </summary>
        bool OmitBorderOnPageBreak { get; }

        /// <summary>
        /// Gets RepeatColumnHeaders.
        /// </summary>
        bool RepeatColumnHeaders { get; }

        /// <summary>
        /// Gets RepeatRowHeaders.
        /// </summary>
        bool RepeatRowHeaders { get; }

        /// <summary>
        /// Gets RepeatToFill.
        /// </summary>
        bool RepeatToFill { get; }
    }
}

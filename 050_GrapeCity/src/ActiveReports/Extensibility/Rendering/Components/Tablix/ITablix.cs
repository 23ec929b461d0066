using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the Tablix interface. This interface defines properties that return a Tablix object.
    /// </summary>
    public interface ITablix : IDataRegion, IOverflowItem, IFixedSizeItem
    {
        /// <summary>
        /// Returns the band layout options of the tablix.
        /// </summary>
        [System.Obsolete("This is not used anywhere, and should be removed")]
        IBandLayoutOptions BandLayoutOptions { get; }

        /// <summary>
        /// Returns the layout direction of the tablix.
        /// </summary>
        TablixLayoutDirection LayoutDirection { get; }

        /// <summary>
        /// Returns the number of columns.
        /// </summary>
        int Columns { get; }

        /// <summary>
        /// Returns the number of rows.
        /// </summary>
        int Rows { get; }

        /// <summary>
        /// Returns the tablix corner.
        /// </summary>
        ITablixCorner Corner { get; }

        /// <summary>
        /// Returns the column hierarchy.
        /// </summary>
        ITablixHierarchy ColumnHierarchy { get; }

        /// <summary>
        /// Returns the row hierarchy.
        /// </summary>
        ITablixHierarchy RowHierarchy { get; }

        /// <summary>
        /// Returns the tablix body.
        /// </summary>
        ITablixBody Body { get; }

        /// <summary>
        /// Returns the bottom margin.
        /// </summary>
        Length BottomMargin { get; }

        /// <summary>
        /// Returns the left margin.
        /// </summary>
        Length LeftMargin { get; }

        /// <summary>
        /// Returns the right margin.
        /// </summary>
        Length RightMargin { get; }

        /// <summary>
        /// Returns the top margin.
        /// </summary>
        Length TopMargin { get; }

        /// <summary>
        /// Returns the value of the FixedColumnHeaders property. This property is true, the fixed column headers.
        /// </summary>
        bool FixedColumnHeaders { get; }

        /// <summary>
        /// Returns the value of the FixedRowHeaders property. This property is true, the fixed row headers are frozen.
        /// This means that the tablix columns are frozen while scrolling horizontally.
        /// </summary>
        bool FixedRowHeaders { get; }

        /// <summary>
        /// Returns the number of groups.
        /// </summary>
        int GroupsBeforeRowHeaders { get; }

        /// <summary>
        /// Returns whether the tablix can scroll.
        /// </summary>
        bool CanScroll { get; }
        

        /// <summary>
        /// Returns whether the static cells will be hidden if there are no rows in the tablix.
        /// </summary>
        bool HideStaticsIfNoRows { get; }

        /// <summary>
        /// Returns whether the tablix omits a border on a new page.
        /// </summary>
        bool OmitBorderOnPageBreak { get; }

        /// <summary>
        /// Returns the state of the header settings value. This value is true, the headers are repeated
        /// on the columns.
        /// </summary>
        bool RepeatColumnHeaders { get; }

        /// <summary>
        /// Returns the state of the header settings value. This value is true, the headers are repeated
        /// on the rows.
        /// This value is false, the headers are not persisted across new pages. This value is the default setting.
        /// </summary>
        bool RepeatRowHeaders { get; }

        /// <summary>
        /// Returns whether the tablix body should repeat every row until it fills the tablix with rows.
        /// </summary>
        bool RepeatToFill { get; }
    }
}

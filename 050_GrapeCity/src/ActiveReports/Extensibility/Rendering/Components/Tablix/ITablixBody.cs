namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the ITablixBody interface. This interface defines properties that return a
    ///  ITablixBody object.
    /// </summary>
    public interface ITablixBody
    {
        /// <summary>
        /// Returns the ITablixColumn object to get the properties of the column.
        /// </summary>
        IItemCollection<ITablixColumn> ColumnCollection { get; }

        /// <summary>
        /// Returns the ITablixRow object to get the properties of the row.
        /// </summary>
        IItemCollection<ITablixRow> RowCollection { get; }

        /// <summary>
        /// Returns true or false to indicate whether the tablix ignores the page breaks for the cells.
        /// </summary>
        bool IgnoreCellPageBreaks { get; }
    }
}

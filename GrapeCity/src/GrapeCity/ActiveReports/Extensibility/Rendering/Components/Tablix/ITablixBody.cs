namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a Tablix Body.
    /// </summary>
    public interface ITablixBody
    {
        /// <summary>
        /// Gets ColumnCollection.
        /// </summary>
        IItemCollection<ITablixColumn> ColumnCollection { get; }

        /// <summary>
        /// Gets RowCollection.
        /// </summary>
        IItemCollection<ITablixRow> RowCollection { get; }

        /// <summary>
        /// Gets a value indicating whether it is IgnoreCellPageBreaks.
        /// </summary>
        bool IgnoreCellPageBreaks { get; }
    }
}

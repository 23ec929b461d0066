namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the tablix corner.
    /// </summary>
    public interface ITablixCorner
    {
        /// <summary>
        /// Returns the collection of rows.
        /// </summary>
        IItemCollection<ITablixCornerRow> RowCollection { get; }
    }
}

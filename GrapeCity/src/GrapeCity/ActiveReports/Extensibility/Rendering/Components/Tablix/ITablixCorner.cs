namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a Tablix corner.
    /// </summary>
    public interface ITablixCorner
    {
        /// <summary>
        /// Gets RowCollection.
        /// </summary>
        IItemCollection<ITablixCornerRow> RowCollection { get; }
    }
}

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a Tablix corner cell.
    /// </summary>
    public interface ITablixCornerCell
    {
        /// <summary>
        /// Gets CellContents.
        /// </summary>
        ICellContents CellContents { get; }
    }
}

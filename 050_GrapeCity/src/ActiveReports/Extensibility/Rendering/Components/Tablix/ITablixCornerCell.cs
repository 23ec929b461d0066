namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the ITablixCornerCell interface. This interface defines properties that return a
    ///  ITablixCornerCell object.
    /// </summary>
    public interface ITablixCornerCell
    {
        /// <summary>
        /// Returns the cell content.
        /// </summary>
        ICellContents CellContents { get; }
    }
}

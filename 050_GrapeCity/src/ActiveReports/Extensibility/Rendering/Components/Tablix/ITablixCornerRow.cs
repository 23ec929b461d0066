namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the ITablixCornerRow interface. This interface defines properties that return a
    ///  ItablixCornerRow object.
    /// </summary>
    public interface ITablixCornerRow
    {
        /// <summary>
        /// Returns the ITablixCornerCell object define the properties of the corner cell.
        /// </summary>
        IItemCollection<ITablixCornerCell> CellCollection { get; }
    }
}

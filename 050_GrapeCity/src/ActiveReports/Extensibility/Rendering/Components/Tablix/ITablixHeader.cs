using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the ITablixHeader interface. This interface defines properties that return a
    ///  ITablixHeader object.
    /// </summary>
    public interface ITablixHeader
    {
        /// <summary>
        /// Returns the cell content.
        /// </summary>
        ICellContents CellContents { get; }

        /// <summary>
        /// Returns the cell size.
        /// </summary>
        Length Size { get; }

        /// <summary>
        /// Returns the number of columns or rows that the cell spans.
        /// </summary>
        int SpanCount { get; }
    }
}

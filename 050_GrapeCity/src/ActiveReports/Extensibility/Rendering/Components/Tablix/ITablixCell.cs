using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a tablix cell.
    /// </summary>
    public interface ITablixCell : IRenderComponent, IServiceProvider
    {
        /// <summary>
        /// Returns the cell contents.
        /// </summary>
        ICellContents CellContents { get; }

        /// <summary>
        /// The name of the data element for the cell.
        /// </summary>
        string DataElementName { get; }


        /// <summary>
        /// Indicates whether the cell appears in the data rendering output.
        /// </summary>
        DataElementOutput DataElementOutput { get; }

        /// <summary>
        /// Returns MergePolicy for the cell.
        /// </summary>
        MergePolicy AutoMerge { get; }
    }
}

using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents a Tablix cell.
    /// </summary>
    public interface ITablixCell : IRenderComponent, IServiceProvider
    {
        /// <summary>
        /// Gets CellContents.
        /// </summary>
        ICellContents CellContents { get; }

        /// <summary>
        /// Gets DataElementName.
        /// </summary>
        string DataElementName { get; }

        /// <summary>
        /// Gets DataElementOutput.
        /// </summary>
        DataElementOutput DataElementOutput { get; }

        /// <summary>
        /// Gets AutoMerge.
        /// </summary>
        MergePolicy AutoMerge { get; }
    }
}

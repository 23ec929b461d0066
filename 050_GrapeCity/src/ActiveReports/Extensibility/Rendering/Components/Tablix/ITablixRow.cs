using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the ITablixRow interface. This interface defines properties that return a
    ///  ITablixRow object.
    /// </summary>
    public interface ITablixRow : IRenderComponent, IServiceProvider
    {
        /// <summary>
        /// Returns the collection of cells containing the ITablixCell object.
        /// </summary>
        IItemCollection<ITablixCell> Cells { get; }

        /// <summary>
        /// Returns the row height.
        /// </summary>
        Length Height { get; }
    }
}

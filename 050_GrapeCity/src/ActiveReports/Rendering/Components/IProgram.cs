using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    ///<summary>
    ///Provides access to the report and the reporting context.
    ///</summary>
    public interface IProgram
    {
        /// <summary>
        /// Gets the report rendering context.
        /// </summary>
        Interfaces.IReportRenderingContext RenderingContext { get; }

        /// <summary>
        /// Gets the report.
        /// </summary>
        IReport Report { get; }

        /// <summary>
        /// Indicates whether the program does not depend on the data and can be evaluated once for all rendering instances.
        /// </summary>
        bool IsStatic { get; }
    }
}

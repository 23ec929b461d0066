using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Provides access to the run-time property programs of a report item.
    /// </summary>
    public interface IReportItemProgram<out T> : IProgram
    {
        /// <summary>
        /// Gets the definition. T is covariant, so a program for a derived item type can be passed
        /// where IReportItemProgram&lt;ReportItem&gt; is expected, as CreateCustomReportItem takes.
        /// </summary>
        T Definition { get; }
        EvalFunc<string> Bookmark { get; }
        EvalFunc<string> ToolTip { get; }
        EvalFunc<string> Label { get; }
        EvalFunc<bool> Hidden { get; }
        StyleProgram Style { get; }
        ActionProgram Action { get; }
        bool RequiresRenderingServices { get; }
        bool IsDynamicallyHidden { get; }
        bool IsDelayedHidden { get; }
        Length Width { get; }
        Length Height { get; }

        /// <summary>
        /// For sub-report. Gets the target device used when rendering a sub-report for a particular page type in a Matrix.
        /// </summary>
        TargetDeviceKind TargetDevice { get; }

        IProgramServices Services { get; }
    }
}

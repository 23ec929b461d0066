#if ReportDesign || RdlCompiler
using GrapeCity.ActiveReports.PageReportModel;
#endif
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Base class for actions produced by rendering extension.
    /// Actions are used to implement URL-like mechanism for interactivity on the report.
    /// </summary>
    public abstract class ActionBase
    {
        /// <summary>
        /// Protected constructor to disallow instantiation of this class out of this assembly.
        /// </summary>
        protected internal ActionBase()
        {
        }

        /// <summary>
        /// Returns <see langword="true"/> if the context contains no actions
        /// and <see langword="false"/> if the context defines at least one action.
        /// </summary>
        internal abstract bool IsEmpty { get; }
    }
}

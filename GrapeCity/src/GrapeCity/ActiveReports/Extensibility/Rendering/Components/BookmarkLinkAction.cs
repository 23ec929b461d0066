using System;
#if ReportDesign || RdlCompiler
using GrapeCity.ActiveReports.PageReportModel;

#endif

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Defines action that refers to a destination within the report.
    /// </summary>
    public abstract class BookmarkLinkAction : ActionBase
    {
        /// <summary>
        /// Protected constructor to disallow instantiation of this class out of this assembly.
        /// </summary>
        protected internal BookmarkLinkAction()
        {
        }

        /// <summary>
        /// String constant that refers to a destination within the report. Use '#' character as a first symbol(e.g. "#details")
        /// to ensure that style sheet will be loaded when the report navigates to a certain location.
        /// </summary>
        public abstract string Link { get; }
    }
}

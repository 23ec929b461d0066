using System;
#if ReportDesign || RdlCompiler
using GrapeCity.ActiveReports.PageReportModel;
#endif

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Defines action that refers to a URL.
    /// </summary>
    public abstract class HyperLinkAction : ActionBase
    {
        /// <summary>
        /// Protected constructor to disallow instantiation of this class out of this assembly.
        /// </summary>
        protected internal HyperLinkAction()
        {
        }

        /// <summary>
        /// String constant that refers to a URL. The URL, like any other, may be an absolute URL or a relative URL. If the target URL is
        /// the same as the URL of the page in which the hot-spot appears, the link may be represented as an intra-document link, as described
        /// by the HTML 4.0 spec. For example, use  '#details' to point to the element with 'details' id in a report displayed by html viewer.
        /// </summary>
        public abstract string Link { get; }
    }
}

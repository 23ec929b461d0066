using System.Collections.Generic;
#if ReportDesign || RdlCompiler
using GrapeCity.ActiveReports.PageReportModel;

#endif

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Defines action that refers to another report.
    /// </summary>
    public abstract class DrillthroughAction : ActionBase
    {
        /// <summary>
        /// Protected constructor to disallow instantiation of this class out of this assembly.
        /// </summary>
        protected internal DrillthroughAction()
        {
        }

        /// <summary>
        /// The target of this DrillthroughAction.
        /// </summary>
        public abstract string ReportName { get; }

        /// <summary>
        /// List of drillthrough parameter values.
        /// </summary>
        public abstract DrillthroughParameter[] Parameters { get; }
    }
}

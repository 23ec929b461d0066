using System.Collections.Generic;
#if ReportDesign || RdlCompiler
using GrapeCity.ActiveReports.PageReportModel;
#endif
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Defines slice action. This action is used to implement interactive slicers for data visualization controls
    /// (tables, matrices, charts, gauges, maps).
    /// </summary>
    public abstract class SliceAction : ActionBase
    {
        /// <summary>
        /// Protected constructor to disallow instantiation of this class out of this assembly.
        /// </summary>
        protected internal SliceAction()
        {
        }

        /// <summary>
        /// List of FieldName/FieldValue used to modify multiple slicers at once.
        /// </summary>
        public abstract SlicerActionValue[] Slicers { get; }
    }
}

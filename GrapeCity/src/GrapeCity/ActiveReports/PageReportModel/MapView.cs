using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// The view of a map viewport: the base of the custom, data-bound and element views, holding
    /// the zoom they share (written from its callers: the views, MapReportSerializer, MapViewport
    /// and ReportBuilder).
    /// </summary>
    public abstract class MapView
    {
        /// <summary>
        /// Specifies the zoom level of the view, in percent.
        /// </summary>
        [ExpressionBaseType(typeof(double))]
        public ExpressionInfo Zoom { get; set; }

        /// <summary>
        /// Gets the expressions of this view.
        /// </summary>
        internal virtual IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return Zoom;
        }
    }
}

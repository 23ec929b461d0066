using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Defines the methods for <see cref="IReportItem"/> objects creation.
    /// </summary>
    public interface IRenderReportItemFactory
    {
        /// <summary>
        /// Creates instance of IReportItem type depending on type of ReportItem.
        /// </summary>
        /// <param name="reportRenderingContext">Context of report rendering.</param>
        /// <param name="rdlItem">ReportItem property.</param>
        /// <param name="currentDataContext">Data context with items in current scope.</param>
        /// <returns>Return Hierarchy member instance or null if ReportItem is not from Tablix member list.</returns>
        IReportItem Create(
            IReportRenderingContext reportRenderingContext,
            ReportItem rdlItem,
            IDataScopeInternal currentDataContext);

        /// <summary>
        /// Create custom report item instance
        /// </summary>
        /// <param name="context">Context of report rendering</param>
        /// <param name="definition">Item definition</param>
        /// <param name="dataContext">Data context with items in current scope</param>
        /// <param name="program">Item run-time program</param>
        IReportItem CreateCustomReportItem(IReportRenderingContext context, CustomReportItem definition,
            IDataScopeInternal dataContext, IReportItemProgram<ReportItem> program);
    }
}

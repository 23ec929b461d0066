using System.Collections.Generic;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using PageReportReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Extensibility
{
    /// <summary>
    /// Provides methods to create instances of report items.
    /// </summary>
    public interface IReportItemFactory : GrapeCity.ActiveReports.Extensibility.Rendering.IRenderersFactory
    {
        /// <summary>
        /// Creates a report item on the basis of a page report model.
        /// </summary>
        /// <remarks>
        /// The method is capable of paginating and calculating/rendering expressions in the report item's properties,
        /// and all the properties of the created report item are readonly.
        /// </remarks>
        /// <param name="program">A program that contains all code to calculate the report item properties.</param>
        /// <param name="context">A data context.</param>
        /// <returns>Report item.</returns>
        GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem CreateItem(IReportItemProgram<PageReportReportItem> program, IDataScopeInternal context);

        /// <summary>
        /// Creates a report item on the basis of a page report model.
        /// </summary>
        /// <remarks>
        /// The method is capable of paginating and calculating/rendering expressions in the report item's properties,
        /// and all the properties of the created report item are readonly.
        /// </remarks>
        /// <typeparam name="TReportItemDef">A type that represents report item in <see cref="Content"/>.</typeparam>
        /// <param name="services">A services provider.</param>
        /// <param name="item">A report item in the document model.</param>
        /// <param name="content">A documents model.</param>
        /// <returns>Report item program.</returns>
        IReportItemProgram<TReportItemDef> CreateProgram<TReportItemDef>(IProgramServices services, PageReportReportItem item, Content content);

        /// <summary>
        /// Generates a <see cref="Region"/> structure from a page report report item.
        /// </summary>
        /// <param name="ctx">Data processing context.</param>
        /// <param name="reportItem">Report item instance.</param>
        /// <returns>Region</returns>
        Region BuildQuery(ReportBuilder.Context ctx, PageReportReportItem reportItem);

        /// <summary>
        /// Returns collection of all <see cref="ExpressionInfo"/> instances used in the given <see cref="PageReportReportItem"/> and its childs.
        /// </summary>
        /// <param name="item"><see cref="PageReportReportItem"/> to search in.</param>
        /// <returns>Collection of all <see cref="ExpressionInfo"/> instances used in the given <see cref="PageReportReportItem"/> and its childs.</returns>
        IEnumerable<ExpressionInfo> GetItemExpressions(PageReportReportItem item);
    }
}

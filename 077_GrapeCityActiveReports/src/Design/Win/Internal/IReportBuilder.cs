using GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Declares interface for an component that builds a report item.
    /// </summary>
    /// <typeparam name="T">Type of an object that is to build.</typeparam>
    interface IBuilder<T>
    {
        /// <summary>
        /// Builds an objects with defined parameters.
        /// </summary>
        /// <returns>Instance of a report item of the specified type.</returns>
        T Build();
    }

    /// <summary>
    /// ApplyStyle takes no arguments, so the implementation must already hold its target.
    /// </summary>
    internal interface IStyleApplier
    {
        void ApplyStyle();
    }

    /// <summary>
    /// Declares interface for an component that adds report item of a specified type to the report.
    /// </summary>
    internal interface IReportItemBuilder
    {
        /// <summary>
        /// Appends report item of the specified type to the report.
        /// </summary>
        /// <param name="report">Report that is to contain a new report item.</param>
        /// <param name="context">Data provides logic</param>
        /// <returns>Just created ReportItem</returns>
        ReportItem Build(Report report, ItemCreationRequest context);
    }

    internal interface ITableGroupBuilder
    {
        /// <summary>
        /// CreateSummaryRows returns the same IEnumerable&lt;TableRow&gt; type that CreateGroups
        /// and CreateFooter accept, so its result can be passed straight on.
        /// </summary>
        IEnumerable<TableGroup> CreateGroups(TableDataSettings tablixItem, Table table, IEnumerable<TableRow> tableRows);

        IEnumerable<TableRow> CreateSummaryRows(TableDataSettings tablixItem);

        Details CreateDetails(TableDataSettings tablixItem, Report report, Table table, Length height);

        /// <summary>
        /// isEmbedded defaults to false, and that default is compiled into each caller.
        /// </summary>
        Header CreateHeader(Table table, TableDataSettings tablixItem, Report report, Length height, bool isEmbedded = false);

        Footer CreateFooter(IEnumerable<TableRow> rows);
    }
}

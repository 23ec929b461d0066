/*
 * Contract for building a table's parts from a table definition: header, details, summary rows,
 * groups and footer. The output of CreateSummaryRows is an input to both CreateGroups and
 * CreateFooter, so it has to be produced before them.
 */
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;
using TableGroup = GrapeCity.ActiveReports.PageReportModel.TableGroup;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal interface ITableStructureBuilder
{
    IEnumerable<TableGroup> CreateGroups(
        TableDefinition tableDefinition,
        Table table,
        IEnumerable<TableRow> footerSummaryRows);

    IEnumerable<TableRow> CreateSummaryRows(TableDefinition tableDefinition);

    Details CreateDetails(TableDefinition tableDefinition, Table table);

    Header CreateHeader(Table table, TableDefinition tableDefinition, string dataSetName);

    Footer CreateFooter(IEnumerable<TableRow> footerSummaryRows);
}

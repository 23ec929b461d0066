/*
 * Produces the table parts for the columns-type layout. Details, groups, header and summary rows
 * are each delegated to the builders of the ColumnsType core, while the footer comes straight from
 * the factory. The same TableElementsFactory is passed to every builder so that all parts are
 * created by one factory. The group and footer methods take summary rows as input, which
 * CreateSummaryRows produces.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.Cores.ColumnsType
{
    internal class ColumnsLayoutCore : ILayoutCore
    {
        private readonly TableElementsFactory _tableElementsFactory;

        public ColumnsLayoutCore(TableElementsFactory tableElementsFactory)
        {
            _tableElementsFactory = tableElementsFactory;
        }

        public Details CreateDetails(
            TableWizardModel tableWizardSettings,
            Report report,
            Table table,
            Length initialWidth)
        {
            // No check on the column settings is made here; any empty case is left to
            // TableDetailsBuilder.
            return TableDetailsBuilder.Build(tableWizardSettings, report, table, initialWidth, _tableElementsFactory);
        }

        public IEnumerable<TableGroup> CreateGroups(TableWizardModel tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows)
        {
            return TableGroupBuilder.Build(tableWizardSettings, table, footerSummaryRows, _tableElementsFactory);
        }

        public Header CreateHeader(Table table, TableWizardModel tableWizardSettings, Report report, Length initialWidth, bool limitColumnMaxSize = false)
        {
            // limitColumnMaxSize is passed through unchanged to the header builder.
            return TableHeaderBuilder.Build(table, tableWizardSettings, report, initialWidth, _tableElementsFactory, limitColumnMaxSize);
        }

        public Footer CreateFooter(IEnumerable<TableRow> footerSummaryRows)
        {
            return _tableElementsFactory.CreateTableFooter(footerSummaryRows);
        }

        public IEnumerable<TableRow> CreateSummaryRows(TableWizardModel tableWizardSettings)
        {
            // The name is qualified so that the columns-layout summary builder is chosen
            // explicitly.
            return LayoutCores.ColumnsType.Core.TableSummaryBuilder.CreateSummaryRows(tableWizardSettings, _tableElementsFactory);
        }
    }
}

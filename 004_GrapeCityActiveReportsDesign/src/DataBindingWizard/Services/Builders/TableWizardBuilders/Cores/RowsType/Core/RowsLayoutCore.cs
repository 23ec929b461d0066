/*
 * Produces the table parts for the rows-type layout. The header, details and footer are created
 * directly by the shared TableElementsFactory. Groups and summary rows are built by the
 * TableGenerator builders. Details get expand/collapse toggles after they are created. Summary
 * rows feed both the group and the footer methods.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.Cores.RowsType.Core
{
    internal class RowsLayoutCore : ILayoutCore
    {
        private readonly TableElementsFactory _tableElementsFactory;

        public RowsLayoutCore(TableElementsFactory tableElementsFactory)
        {
            _tableElementsFactory = tableElementsFactory;
        }

        public Details CreateDetails(
            TableWizardModel tableWizardSettings,
            Report report,
            Table table,
            Length initialWidth)
        {
            // A missing or empty column list returns null, so callers must accept a table with no
            // details. Count() enumerates the sequence once for this check.
            if (tableWizardSettings.TableColumnsSettings?.Columns == null ||
                tableWizardSettings.TableColumnsSettings.Columns.Count() <= 0)
            {
                return null;
            }

            Details details = _tableElementsFactory.CreateTableDetails(
                table, tableWizardSettings.TableColumnsSettings.Columns, report, initialWidth);
            // Toggles are attached only after the details exist, since the call needs the created
            // details instance along with the table.
            TableToggleActions.AddExpandCollapseToDetails(tableWizardSettings, table, details);
            return details;
        }

        public IEnumerable<TableGroup> CreateGroups(TableWizardModel tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows)
        {
            return TableGroupsBuilder.CreateTableGroups(tableWizardSettings, table, footerSummaryRows, _tableElementsFactory);
        }

        public Header CreateHeader(Table table, TableWizardModel tableWizardSettings, Report report, Length initialWidth, bool limitColumnMaxSize = false)
        {
            // Unlike CreateDetails, this reads TableFieldsSettings and TableColumnsSettings
            // without null checks, so both must be set before it is called.
            return _tableElementsFactory.CreateTableHeader(table, tableWizardSettings.TableFieldsSettings.DataSetName, tableWizardSettings.TableColumnsSettings.Columns, report, initialWidth, limitColumnMaxSize);
        }

        public Footer CreateFooter(IEnumerable<TableRow> footerSummaryRows)
        {
            return _tableElementsFactory.CreateTableFooter(footerSummaryRows);
        }

        public IEnumerable<TableRow> CreateSummaryRows(TableWizardModel tableWizardSettings)
        {
            return TableSummaryBuilder.CreateSummaryRows(tableWizardSettings, _tableElementsFactory);
        }
    }
}

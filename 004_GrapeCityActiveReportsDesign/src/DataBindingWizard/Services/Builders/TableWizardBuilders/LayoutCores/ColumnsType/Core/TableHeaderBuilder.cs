/*
 * Builds the table header from the same combined column list that the details use: group columns
 * first, in grouping order, then data columns. Unlike the details builder, it converts groupings
 * with MergePolicy.None. The factory also receives the data set name and the limitColumnMaxSize
 * flag, which TableBuilder sets whenever explicit wizard settings are supplied.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Converters;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Core
{
    internal static class TableHeaderBuilder
    {
        public static GrapeCity.ActiveReports.PageReportModel.Header Build(GrapeCity.ActiveReports.PageReportModel.Table table, TableWizardModel tableWizardSettings, Report report, Length initialWidth, TableElementsFactory tableElementsFactory, bool limitColumnMaxSize = false)
        {
            var columns = new List<ColumnSettings>();

            if (tableWizardSettings.TableColumnsSettings?.Columns != null)
            {
                columns.AddRange(tableWizardSettings.TableColumnsSettings.Columns);
            }

            // Iterating in reverse while inserting at position 0 keeps the groupings in their
            // original order. When there are no groupings the start index is -1 and nothing is
            // inserted.
            for (var i = (tableWizardSettings.TableGroupingsSettings?.TableGroupings?.Count() ?? 0) - 1; i >= 0; i--)
            {
                columns.Insert(0, (ColumnSettings)
                    TableGroupColumnConverter.Convert(tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(i), MergePolicy.None));
            }

            return tableElementsFactory.CreateTableHeader(
                table, 
                tableWizardSettings.TableFieldsSettings.DataSetName, 
                columns,
                report, 
                initialWidth,
                limitColumnMaxSize);
        }
    }
}

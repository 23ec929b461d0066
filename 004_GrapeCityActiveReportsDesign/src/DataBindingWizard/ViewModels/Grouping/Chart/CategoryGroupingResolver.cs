/*
 * Picks a default category grouping field for a chart from the available schema fields and the
 * plot type. Column and bar plots get the first schema field that is not already chosen as a value
 * field. Every other plot type, and a column or bar plot with no field left over, gets the shared
 * None placeholder.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart
{
    internal static class CategoryGroupingResolver
    {
        public static ISchemaField ResolveGrouping(IEnumerable<ISchemaField> selectedValueFields,
            ISchemaField[] allSchemaFields, DvChartTemplateType plotType)
        {
            switch (plotType)
            {
                case DvChartTemplateType.Column:
                case DvChartTemplateType.Bar:
                    // Except also drops duplicate fields. For example, with fields A, B and C and
                    // value field B, the result is A and C, so A is returned.
                    IEnumerable<ISchemaField> nonValueFields = allSchemaFields.Except(selectedValueFields);
                    if (nonValueFields.Count() > 0)
                    {
                        return nonValueFields.FirstOrDefault();
                    }

                    return ChartDataGroupingsBaseViewModel.SchemaField.None;
                default:
                    return ChartDataGroupingsBaseViewModel.SchemaField.None;
            }
        }
    }
}

/*
 * Picks the default category field for a new chart: for None and Bar plot types it is the first
 * schema field not already chosen as a value; for any other plot type, or when every field is a
 * value, it is NoneField.None.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ChartGroupingResolver
    {
        public static ISchemaField ResolveGrouping(IEnumerable<ISchemaField> selectedValueFields, ISchemaField[] allSchemaFields, DvChartTemplateType plotType)
        {
            switch (plotType)
            {
                case DvChartTemplateType.None:
                case DvChartTemplateType.Bar:
                    // Example: fields A, B and C with B selected as a value leave A and C, so A is
                    // returned.
                    var possibleCategories = allSchemaFields.Except(selectedValueFields);
                    if (possibleCategories.Count() > 0)
                    {
                        return possibleCategories.FirstOrDefault();
                    }
                    return ChartFieldContext.NoneField.None;

                default: return ChartFieldContext.NoneField.None;
            }
        }
    }
}

/*
 * Turns the selections held in an AIBasedViewModel into report items. It passes each selected
 * table, chart and tablix through an IReportItemCloner and collects the clones in one list.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased
{
    internal static class AIDataRegionItemsBuilder
    {
        /// <summary>
        /// Returns tables first, then charts, then tablixes, and keeps each group's order. All
        /// three selection sequences must be non-null, because Any on a null sequence throws.
        /// </summary>
        internal static IEnumerable<ReportItem> BuildAIDataRegions(Report report, AIBasedViewModel model, IReportItemCloner cloner)
        {
            var result = new List<ReportItem>();

            if (model.SelectedTables.Any())
            {
                // ToList runs the cloner once per item here, so adding the list to the result does
                // not call the cloner again.
                var tables = model.SelectedTables
                                    .Select(cloner.Clone)
                                    .ToList();
                if (tables.Any())
                {
                    result.AddRange(tables);
                }
            }

            if (model.SelectedCharts.Any())
            {
                var charts = model.SelectedCharts
                                    .Select(cloner.Clone)
                                    .ToList();
                if (charts.Any())
                {
                    result.AddRange(charts);
                }
            }

            if (model.SelectedTablixes.Any())
            {
                var tablixes = model.SelectedTablixes
                                    .Select(cloner.Clone)
                                    .ToList();
                if (tablixes.Any())
                {
                    result.AddRange(tablixes);
                }
            }

            return result;
        }
    }
}

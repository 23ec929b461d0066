/*
 * Turns the tables, charts and tablixes chosen in an AI data region model into new report items,
 * each passed through the supplied cloner. The result holds all cloned tables first, then charts,
 * then tablixes, each group in its source order.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static class AIDataRegionBuilder
  {
    /// <summary>
    /// Each of the three selection collections must be non-null, since the LINQ Any call on a null
    /// sequence throws. Empty selections simply add nothing.
    /// </summary>
    internal static IEnumerable<ReportItem> BuildAIDataRegions(Report report, AIDataRegionModel model, ReportItemCloner cloner)
    {
      var result = new List<ReportItem>();

      if (model.SelectedTables.Any())
      {
        // ToList runs the clones right away, so the returned list does not depend on later changes
        // to the model's selections.
        var newTables = model.SelectedTables.Select<Table, ReportItem>(cloner.Clone).ToList();
        if (newTables.Any())
        {
          result.AddRange(newTables);
        }
      }

      if (model.SelectedCharts.Any())
      {
        var newCharts = model.SelectedCharts.Select<GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart, ReportItem>(cloner.Clone).ToList();
        if (newCharts.Any())
        {
          result.AddRange(newCharts);
        }
      }
      if (model.SelectedTablixes.Any())
      {
        var newTablixes = model.SelectedTablixes.Select<Tablix, ReportItem>(cloner.Clone).ToList();
        if (newTablixes.Any())
        {
          result.AddRange(newTablixes);
        }
      }

      return result;
    }
  }
}

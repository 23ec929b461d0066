/*
 * Settings for the AI-based data region path of the wizard. They carry the chosen dataset field
 * settings and the tables, tablixes and charts picked for cloning.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
  internal class AIDataRegionModel : ReportWizardSettings
  {
    public DataSetSettings FieldsSettingsModel { get; set; }
    /// <summary>
    /// Read by AIDataRegionBuilder, which calls Any on each selection, so these must be set to a
    /// sequence, even an empty one, before building.
    /// </summary>
    public IEnumerable<Chart> SelectedCharts { get; set; }
    public IEnumerable<Tablix> SelectedTablixes { get; set; }
    public IEnumerable<Table> SelectedTables { get; set; }

    /// <summary>
    /// Always AIBased, so callers that branch on the region type send this model down the AI path.
    /// </summary>
    public override DataRegionType? DataRegionType => DataBindingWizard.ViewModels.DataRegionType.AIBased;
  }
}

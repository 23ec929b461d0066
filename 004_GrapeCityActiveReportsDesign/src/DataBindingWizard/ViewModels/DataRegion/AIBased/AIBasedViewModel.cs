/*
 * Carries the AI-based wizard's result: the schema field settings plus the selected tables, charts
 * and tablixes, which AIDataRegionItemsBuilder clones into report items. Its data-region type is
 * always AIBased.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased
{
    using Tablix = GrapeCity.ActiveReports.PageReportModel.Tablix;
    internal class AIBasedViewModel : WizardBaseModel
    {
        public override DataRegionType? DataRegionType => ViewModels.DataRegionType.AIBased;

        public FieldsSettingsModel FieldsSettingsModel { get; set; }

        public IEnumerable<PageReportModel.DV.Chart> SelectedCharts { get; set; }

        public IEnumerable<Tablix> SelectedTablixes { get; set; }

        public IEnumerable<PageReportModel.Table> SelectedTables { get; set; }
    }
}

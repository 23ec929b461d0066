/*
 * Common base of the wizard models, holding the report type, page settings and an optional data
 * region type. DataRegionType is null when none has been chosen.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class WizardModelBase : IReportWizardModel
    {
        public ReportWizardReportType ReportType { get; set; }
        public PageSettingsModel PageSettings { get; set; }
        public DataRegionType? DataRegionType { get; set; }
    }
}

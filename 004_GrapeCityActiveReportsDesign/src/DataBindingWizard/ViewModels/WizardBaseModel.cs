/*
 * Holds the answers every wizard model shares: report type, page settings, a data region type that
 * derived models may override, and a description. All are plain settable properties with no
 * checks.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class WizardBaseModel
        : IWizardModel
    {
        public ReportWizardReportType ReportType { get; set; }
        public PageSettings PageSettings { get; set; }
        public virtual DataRegionType? DataRegionType { get; set; }
        public string Description { get; set; }
    }
}

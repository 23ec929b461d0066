/*
 * Builds a new cross-platform section report with one detail section, named from the shared
 * resources, and then adds page header and footer sections through InsertPageHF.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class SectionReportBuilder : IReportBuilder
    {
        public object Build(ReportWizardReportType reportType)
        {
            var rpt = new SectionReport() { CompatibilityMode = Document.CompatibilityModes.CrossPlatform };
            rpt.Sections.Add(new Detail() { Name = Resources.CommonResources.DefaultSectionReportDetailName });
            rpt.Sections.InsertPageHF();

            return rpt;
        }
    }
}

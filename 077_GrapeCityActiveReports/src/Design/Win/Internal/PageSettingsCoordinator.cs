/*
 * Chooses a page settings processor once, from the report type, and applies it to a report when
 * asked. Multi-section and dashboard RDL reports use ReportPageSettingsBuilder, Page reports use
 * PageSettingsProcessor, and any other type gets no processor.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class PageSettingsCoordinator 
    {
        private PageSettingsProcessorBase _pageSettingsConfigurator;

        public PageSettingsCoordinator(ReportWizardReportType baseDefinition, PageSettingsModel settings)
        {
            _pageSettingsConfigurator = GetReportConfigurator(baseDefinition, settings);
        }

        private PageSettingsProcessorBase GetReportConfigurator(ReportWizardReportType baseDefinition, PageSettingsModel reportSettings)
        {
            if (baseDefinition == ReportWizardReportType.RdlMultiSection ||
                baseDefinition == ReportWizardReportType.RdlDashboard)
            {
                return new ReportPageSettingsBuilder(reportSettings, baseDefinition);
            }
            else if (baseDefinition == ReportWizardReportType.Page)
            {
                return new PageSettingsProcessor(reportSettings);
            }

            // Other report types get no processor, so ConfigurePageSettings hands the report back
            // untouched.
            return null;
        }

        public Report ConfigurePageSettings(Report report)
        {
            if (_pageSettingsConfigurator == null)
            {
                return report;
            }

            // Returns the processor's result rather than the input report.
            return _pageSettingsConfigurator.SetupPageSettings(report);
        }

    }
}

/*
 * Chooses a page-settings configurator for the wizard's report type and applies it to a Report.
 * Each constructor picks an RDLX or Page configurator once, passing the page settings, a section
 * count and the name creation service. ConfigurePageSettings later delegates to that configurator.
 * When no configurator fits, the report passes through unchanged.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal sealed class PageSettingsConfigurator
    {
        private PageSettingsBaseConfigurator _pageSettingsConfigurator;
        /// <summary>
        /// Defaults to one section. Only the constructor taking countSections changes it, and it
        /// assigns the count before GetReportConfigurator reads it.
        /// </summary>
        private int _countSections = 1;

        public PageSettingsConfigurator(WizardModel settings, IReportWizardNameCreationService nameCreationService)
        { 
            // Takes the WizardModel path, where only report-from-image settings produce a
            // configurator.
            _pageSettingsConfigurator = GetReportConfigurator(settings, _countSections, nameCreationService);
            
        }

        public PageSettingsConfigurator(ReportWizardReportType reportType, PageSettings settings, int countSections, IReportWizardNameCreationService nameCreationService)
        {
            _countSections = countSections;
            _pageSettingsConfigurator = GetReportConfigurator(reportType, settings, _countSections, nameCreationService);
        }

        public PageSettingsConfigurator(ReportWizardReportType reportType, PageSettings settings, IReportWizardNameCreationService nameCreationService)
        {
            _pageSettingsConfigurator = GetReportConfigurator(reportType, settings, _countSections, nameCreationService);
        }

        private PageSettingsBaseConfigurator GetReportConfigurator(WizardModel settings, int countSections,
            IReportWizardNameCreationService nameCreationService)
        {
            // Only ReportFromImage with its settings present qualifies. Page targets get a Page
            // configurator, and RDLX targets are configured as RdlMultiSection. Every other
            // combination returns null.
            if (settings.ReportType == ReportWizardReportType.ReportFromImage && settings.ReportFromImageSettings != null)
            {
                if (settings.ReportFromImageSettings.TargetReportType == ReportFromImageReportType.Page)
                {
                    return new PageReportConfigurator(settings.PageSettings, countSections, nameCreationService);
                }
                else if (settings.ReportFromImageSettings.TargetReportType == ReportFromImageReportType.RDLX)
                {
                    return new RdlxReportConfigurator(settings.PageSettings, ReportWizardReportType.RdlMultiSection, countSections, nameCreationService);
                }
            }
            return null;
        }

        private PageSettingsBaseConfigurator GetReportConfigurator(ReportWizardReportType reportType, PageSettings settings,
                                                                   int countSections, IReportWizardNameCreationService nameCreationService)
        {
            // Multi-section and dashboard RDL reports share the RDLX configurator, which is given
            // the report type.
            if (reportType == ReportWizardReportType.RdlMultiSection || reportType == ReportWizardReportType.RdlDashboard)
                return new RdlxReportConfigurator(settings, reportType, countSections, nameCreationService);

            else if (reportType == ReportWizardReportType.Page)
                return new PageReportConfigurator(settings, countSections, nameCreationService);

            return null;
        }

        public Report ConfigurePageSettings(Report report)
        {
            // A null configurator means none was chosen for the report type, so the same Report
            // instance is returned.
            if (_pageSettingsConfigurator == null)
                return report;
            else
                return _pageSettingsConfigurator.SetupPageSettings(report);
        }
    }
}

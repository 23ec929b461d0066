/*
 * Chooses a page-settings setup object once, at construction, and later applies it to a report.
 * Multi-section and dashboard types get a section layout setup, and page reports get a page layout
 * setup. Reports built from an image choose by their target format. In any other case there is no
 * setup, and ConfigurePageSettings returns the report unchanged.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	sealed class ReportPageConfigurator
	{
		private PageSettingsSetupBase _pageSettingsConfigurator;

		/// <summary>
		/// The section count handed to the setup. It stays 1 unless the constructor that takes a
		/// count sets it.
		/// </summary>
		private int _countSections = 1;

		public ReportPageConfigurator(DataBindingSettings settings, NameCreationService2 nameCreationService)
		{
			_pageSettingsConfigurator = GetReportConfigurator(settings, _countSections, nameCreationService);
		}

		public ReportPageConfigurator(ReportWizardReportType reportType, PageLayoutSettings settings, int countSections, NameCreationService2 nameCreationService)
		{
			_countSections = countSections;
			_pageSettingsConfigurator = GetReportConfigurator(reportType, settings, _countSections, nameCreationService);
		}

		public ReportPageConfigurator(ReportWizardReportType reportType, PageLayoutSettings settings, NameCreationService2 nameCreationService)
		{
			_pageSettingsConfigurator = GetReportConfigurator(reportType, settings, _countSections, nameCreationService);
		}

		private PageSettingsSetupBase GetReportConfigurator(DataBindingSettings settings, int countSections, NameCreationService2 nameCreationService)
		{
			// Only image-based reports that carry image settings are handled here; everything else
			// gets no setup.
			if (settings.ReportType != ReportWizardReportType.ReportFromImage || settings.ReportFromImageSettings == null)
				return null;
			if (settings.ReportFromImageSettings.TargetReportType == ReportFromImageReportType.RDL)
				return new PageLayoutSetup(settings.PageSettings, countSections, nameCreationService);
			if (settings.ReportFromImageSettings.TargetReportType == ReportFromImageReportType.RDLX)
				return new SectionLayoutSetup(settings.PageSettings, ReportWizardReportType.RdlMultiSection, countSections, nameCreationService);
			return null;
		}

		private PageSettingsSetupBase GetReportConfigurator(ReportWizardReportType reportType, PageLayoutSettings settings, int countSections,
			NameCreationService2 nameCreationService)
		{
			if (reportType == ReportWizardReportType.RdlMultiSection || reportType == ReportWizardReportType.RdlDashboard)
			{
				return new SectionLayoutSetup(settings, reportType, countSections, nameCreationService);
			}
			if (reportType == ReportWizardReportType.Page)
			{
				return new PageLayoutSetup(settings, countSections, nameCreationService);
			}

			return null;
		}

		public Report ConfigurePageSettings(Report report)
		{
			if (_pageSettingsConfigurator == null)
			{
				return report;
			}
			// Delegates to the chosen setup and returns its result.
			return _pageSettingsConfigurator.SetupPageSettings(report);
		}
	}
}

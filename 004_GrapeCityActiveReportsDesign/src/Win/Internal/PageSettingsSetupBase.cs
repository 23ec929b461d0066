/*
 * Base for the steps that apply page layout settings to a report: it stores the settings for
 * subclasses and forwards the naming service to ReportItemFactory.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class PageSettingsSetupBase : ReportItemFactory
	{
		internal abstract GrapeCity.ActiveReports.PageReportModel.Report SetupPageSettings(GrapeCity.ActiveReports.PageReportModel.Report report);

		protected PageSettingsSetupBase(PageLayoutSettings pageSettings, NameCreationService2 nameCreationService) : base(nameCreationService) => PageSettings = pageSettings;

		protected PageLayoutSettings PageSettings { get; private set; }
	}
}

/*
 * Abstract base for report item builders, leaving each subclass to create the item from the report
 * and wizard settings.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Settings;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders
{
	internal abstract class ReportItemBuilderBase : IReportItemBuilder
	{
		public abstract ReportItem Build(Report report, ReportItemWizardSettings settings);
	}
}

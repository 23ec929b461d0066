/*
 * Declares a builder that produces a report item from wizard settings, given the report the item
 * is built for.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Settings;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders
{
	internal interface IReportItemBuilder
	{
		ReportItem Build(Report report, ReportItemWizardSettings settings);
	}
}

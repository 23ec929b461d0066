/*
 * Base for builders that create one report item for a given report from the wizard's creation
 * settings.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class ReportItemBuilder : BuilderBase
	{
		public abstract ReportItem Build(Report report, ReportItemCreationArgs2 settings);
	}
}

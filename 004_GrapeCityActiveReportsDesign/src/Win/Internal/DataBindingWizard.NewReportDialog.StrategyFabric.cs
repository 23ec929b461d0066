/*
 * Settings a new-report wizard collects, with a virtual data region type that derived settings can
 * replace.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportWizardSettings : DataRegionModel
	{
		public ReportWizardReportType ReportType { get; set; }
		public PageLayoutSettings PageSettings { get; set; }
		public virtual DataRegionType? DataRegionType { get; set; }
		public string? Description { get; set; }
	}
}

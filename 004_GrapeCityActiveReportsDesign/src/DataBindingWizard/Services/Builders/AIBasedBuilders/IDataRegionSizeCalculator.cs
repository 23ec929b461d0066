/*
 * Declares sizing helpers for generated data regions. One gives a component size for each data
 * region kind, and the other normalizes the row sizes of a report item and returns a report item.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders
{
	internal interface IDataRegionSizeCalculator
	{
		ComponentSize GetComponentSize(DataRegionBuilderType dataRegionType);

		ReportItem NormalizeRowSizes(ReportItem item);
	}
}

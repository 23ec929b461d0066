/*
 * Declares the parts a table wizard layout produces: groups, summary rows, details, header and
 * footer. Every method except CreateFooter takes the same table wizard model.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.Cores
{
	internal interface ILayoutCore
	{
		/// <summary>
		/// The footerSummaryRows parameter has the type that CreateSummaryRows returns and
		/// CreateFooter takes, so one sequence can feed all three.
		/// </summary>
		IEnumerable<TableGroup> CreateGroups(
			TableWizardModel tableWizardSettings,
			Table table,
			IEnumerable<TableRow> footerSummaryRows);

		IEnumerable<TableRow> CreateSummaryRows(TableWizardModel tableWizardSettings);

		Details CreateDetails(
			TableWizardModel tableWizardSettings,
			Report report,
			Table table,
			Length initialWidth);

		/// <summary>
		/// limitColumnMaxSize defaults to false, so a caller that omits it leaves the limit off.
		/// </summary>
		Header CreateHeader(
			Table table,
			TableWizardModel tableWizardSettings,
			Report report,
			Length initialWidth,
			bool limitColumnMaxSize = false);

		Footer CreateFooter(IEnumerable<TableRow> footerSummaryRows);
	}
}

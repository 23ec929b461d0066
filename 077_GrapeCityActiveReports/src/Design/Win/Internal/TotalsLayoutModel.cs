/*
 * Holds the selected fields and a collection of totals groups. Each group is created by a factory
 * that passes the same fields and report type, and the groups are exposed through the
 * grouping-provider interface.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TotalsLayoutModel : ActiveModel, WizardModel2.IGroupingsProvider
	{
		public GroupingCollectionViewModel<TotalsGroup> Groupings { get; }
		IEnumerable<IGroupItem> WizardModel2.IGroupingsProvider.Groupings => Groupings?.Items;
		public IEnumerable<ISchemaField> Fields { get; }

		public TotalsLayoutModel(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType)
		{
			Fields = selectedFields;
			Groupings = new GroupingCollectionViewModel<TotalsGroup>(() => new TotalsGroup(selectedFields, reportType));
		}
	}
}

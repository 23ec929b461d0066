/*
 * Owns the collection of tablix value groups and exposes it through the grouping-provider
 * interface.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixValuesModel : ActiveModel, WizardModel2.IGroupingsProvider
	{
		public GroupingCollectionViewModel<TablixValueGroup> Groupings { get; }
		IEnumerable<IGroupItem> WizardModel2.IGroupingsProvider.Groupings => Groupings?.Items;

		public TablixValuesModel(IEnumerable<ISchemaField> selectedFields)
		{
			// The factory captures the field list, so every group created later offers the same
			// fields.
			Groupings = new GroupingCollectionViewModel<TablixValueGroup>(() => new TablixValueGroup(selectedFields));
		}
	}
}

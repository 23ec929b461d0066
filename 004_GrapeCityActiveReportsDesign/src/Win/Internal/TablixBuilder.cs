using GroupsHierarchy = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups.GroupValue;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixBuilder
	{
		/// <summary>
		/// Redefines Tablix.TablixRows to match a certain hierarchy.
		/// </summary>
		internal static IStyleApplicable SetValues(
			GrapeCity.ActiveReports.PageReportModel.Tablix tablix,
			GroupsHierarchy rowGroupsHierarchy,
			GroupsHierarchy columnGroupsHierarchy,
			IEnumerable<TablixValue> tablixValues,
			GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups.TypeOrderGroup typeOrderGroup,
			Length rowHeight,
			TablixFactory factory)
		{
			var valuesWorker = new ValuesMapBuilder(tablixValues, tablix.Name, rowGroupsHierarchy, columnGroupsHierarchy, typeOrderGroup);
			IBuilder<IEnumerable<TablixRow>> rowReconstructor = new TablixRowsBuilder(valuesWorker.Build(), rowHeight, factory);
			// Materialized once so the row builder runs a single time. Rows the body already holds
			// are replaced by the built rows, in build order.
			var tablixRows = rowReconstructor.Build().ToList();
			tablix.TablixBody.TablixRows.Clear();
			for (int i = 0; i < tablixRows.Count(); i++)
			{
				tablix.TablixBody.TablixRows.Add(tablixRows.ElementAt(i));
			}

			// The "as" cast yields null when the row builder does not implement IStyleApplicable.
			return rowReconstructor as IStyleApplicable;
		}
	}
}

/*
 * Fills a tablix body with value rows. TablixCellMatrixBuilder arranges the values against the row
 * and column group trees and the group order. ValueRowsBuilder turns that matrix into rows of the
 * given height, which are appended in order. The rows builder is returned through an `as` cast to
 * the style-patch interface, giving null if it does not implement it.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IStyleApplier = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.IStylePatch;
	internal class TablixValueBuilder
	{
		internal static IStyleApplier SetValues(
			Tablix tablix,
			GroupDefinition rowGroupsHierarchy,
			GroupDefinition columnGroupsHierarchy,
			IEnumerable<TablixValue> tablixValues,
			TypeOrderGroup typeOrderGroup,
			Length rowHeight,
			TablixFactory factory)
		{
			var valuesLayout = new TablixCellMatrixBuilder(tablixValues, tablix.Name, rowGroupsHierarchy, columnGroupsHierarchy, typeOrderGroup);

			IBuilder<IEnumerable<TablixRow>> rowsBuilder = new ValueRowsBuilder(valuesLayout.Build(), rowHeight, factory);

			var rows = rowsBuilder.Build().ToList();

			for (int i = 0; i < rows.Count; i++)
			{
				tablix.TablixBody.TablixRows.Add(rows.ElementAt(i));
			}

			return rowsBuilder as IStyleApplier;
		}
	}
}

/*
 * Shows the table's filters on a smart panel page, using the default filters provider for the
 * designer's report item.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableFiltersPage : FiltersPageBase
	{
		public TableFiltersPage(TableDesigner designer)
			: base(designer.ReportItem.Site, new DefaultFiltersPropertyProvider(designer.ReportItem))
		{
		}

		/// <inheritdoc/>
		public override Guid UserContext => SmartPanelContexts.TableSPFiltersContext;
	}
}

/*
 * Filters smart-panel page for a table: it gives the base filter editor the table's site and a
 * default filter provider, and reports a fixed user context.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableFiltersPage : FiltersPageBase
	{
		public TableFiltersPage( TableDesigner designer )
			: base( designer.ReportItem.Site, new DefaultFiltersPropertyProvider( designer.ReportItem ) )
		{
		}

		public override System.Guid UserContext
		{
			get
			{
				return ChartUserContexts.TableSPFiltersContext;
			}
		}
	}
}
